/*
 * Declares callback signatures for exception handling, string providers and table-name
 * notification.
 */
using System;

namespace cspMiddleware.Exceptions
{
    public delegate void GlobalExceptionHandler(Exception ex, string logLevel);
    public delegate void InjectExceptionDataDelegate(Func<string> setYkiho,Func<string> setUserId);
    public delegate void ReadOnlyTableDelegate(string tableName);
}
