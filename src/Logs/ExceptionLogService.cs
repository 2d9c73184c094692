/*
 * Turns an exception plus caller-supplied level, stack trace and user values into a
 * SaveErrorLogDto. It adds the machine name and the entry assembly's name and version. It posts
 * the result as JSON through one shared HttpClient and deserializes the reply into a
 * SaveErrorLogResponse. GetInnermostException is a separate static helper whose result and trace a
 * caller can place in LoggingExceptionArgs.
 */
using cspMiddleware.Dto;
using cspMiddleware.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace cspLogs.Exceptions
{
    /// <summary>
    /// StackTrace is kept apart from Ex, so it can hold the innermost exception's trace while Ex is
    /// any exception in the chain.
    /// </summary>
    public class LoggingExceptionArgs
    {
        public Exception Ex { get; set; }
        public string LogLevel { get; set; }
        public string StackTrace { get; set; }
        public string Ykiho { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
    }

    /// <summary>
    /// Posts error-log entries as JSON to the ErrorLogUrl setting.
    /// </summary>
    public class ExceptionLogService
    {
        /// <summary>
        /// Static, so every instance and call posts through the same client.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();

        /// <summary>
        /// Follows InnerException to the end of the chain: for A wrapping B wrapping C, it returns
        /// C and C's trace. A null input returns null with a null trace.
        /// </summary>
        public static Exception GetInnermostException(Exception exception, out string stackTrace)
        {
            while (exception?.InnerException != null)
            {
                exception = exception.InnerException;
            }
            // Null when the innermost exception was created but never thrown.
            stackTrace = exception?.StackTrace;
            return exception;
        }

        /// <summary>
        /// Uses ConfigureAwait(false), since the CRITICAL handler blocks on this task.
        /// </summary>
        public async Task<SaveErrorLogResponse> LoggingExceptionAsync(LoggingExceptionArgs args)
        {
            // Null-conditional, because there may be no entry assembly; ModuleName and
            // ClientVersion then go out as null.
            AssemblyName module = Assembly.GetEntryAssembly()?.GetName();
            var dto = new SaveErrorLogDto
            {
                Ykiho = args.Ykiho,
                ComputerName = Environment.MachineName,
                ModuleName = module?.Name,
                ClientVersion = module?.Version.ToString(),
                LogLevel = args.LogLevel,
                StackTrace = args.StackTrace,
                ExceptionType = args.Ex?.GetType().FullName,
                ErrorMessage = args.Ex?.Message,
                Source = args.Ex?.Source,
                AdditionalData = new Dictionary<string, object> { { "userId", args.UserId }, { "userName", args.UserName } }
            };
            var content = new StringContent(JsonConvert.SerializeObject(dto), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await _httpClient.PostAsync(Settings.Default.ErrorLogUrl, content).ConfigureAwait(false);
            // A non-success status throws here, faulting the returned task before any body is
            // read.
            response.EnsureSuccessStatusCode();
            string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            return JsonConvert.DeserializeObject<SaveErrorLogResponse>(body);
        }
    }
}
