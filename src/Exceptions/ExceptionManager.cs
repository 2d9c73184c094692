/*
 * Hooks process-wide unhandled-exception events at construction. Each exception is reduced to its
 * innermost exception and a stack trace, then passed to ExceptionLogService along with values read
 * from the injector's callbacks. UI-thread exceptions are logged as ERROR without waiting, can
 * release a read-only table through the optional callback, and then show an error box.
 * Domain-level exceptions are logged as CRITICAL and waited on synchronously. Each instance adds
 * its own handlers, so two instances would log every exception twice.
 */
using cspLogs.Exceptions;
using DevExpressLib.Controls;
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace cspMiddleware.Exceptions
{
    /// <summary>
    /// Holds optional value providers. Any provider left null produces a null field in the log
    /// arguments, because each one is called through ?.Invoke.
    /// </summary>
    public class GlobalExceptionInjector
    {
        public Func<string> GetYkiho;
        public Func<string> GetUserId;
        public Func<string> GetUserName;

    }
    public class GlobalException
    {
        private readonly GlobalExceptionInjector _injectCallback;
        private readonly ReadOnlyTableDelegate _readOnlyCallback;
        /// <summary>
        /// injectCallback must not be null, because LoggingExceptionAsync dereferences it without a
        /// check.
        /// </summary>
        public GlobalException(GlobalExceptionInjector injectCallback) 
        {
            
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            this._injectCallback = injectCallback;
        }

        public GlobalException(GlobalExceptionInjector injectCallback, ReadOnlyTableDelegate readOnlyCallback)
            : this(injectCallback)
        {
            this._readOnlyCallback = readOnlyCallback;
        }

        void ShowErrorMessage(string logLevel, string message , string stackTrace)
        {


            ErrorMessageBox.Show(
                    $"응용 프로그램 오류({logLevel})",
                    message,
                    stackTrace
                );
        }






        async Task LoggingExceptionAsync(Exception ex, string logLevel,string stackTrace)
        {
            await new ExceptionLogService().LoggingExceptionAsync(new LoggingExceptionArgs() 
            {
                Ex= ex,
                LogLevel= logLevel,
                StackTrace= stackTrace,
                Ykiho = _injectCallback.GetYkiho?.Invoke(),
                UserId = _injectCallback.GetUserId?.Invoke(),
                UserName = _injectCallback.GetUserName?.Invoke()
            });
        }
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var logLevel = "CRITICAL";

            Exception innermostException = ExceptionLogService.GetInnermostException(e.ExceptionObject as Exception, out string stackTrace);
            // Blocks until the log call finishes, since the process normally terminates once this
            // event's handlers return.
            LoggingExceptionAsync(innermostException, logLevel, stackTrace).GetAwaiter().GetResult();
        }

        void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            var logLevel = "ERROR";

            Exception innermostException = ExceptionLogService.GetInnermostException(e.Exception, out string stackTrace);
            // This call is not awaited, so logging runs while the message box is shown. Any
            // failure inside that task is not observed here.
            LoggingExceptionAsync(innermostException,logLevel,stackTrace);



            // The table name is extracted only when a read-only callback was supplied through the
            // two-argument constructor.
            if (_readOnlyCallback != null)
            {
                string tableName = ExtractReadOnlyTableName(innermostException.Message);

                if (tableName != null)
                {
                    // 추출한 테이블 이름을 사용해 읽기 전용 상태를 해제
                    _readOnlyCallback.Invoke(tableName);
                }
            }

            //오류메세지창 출력
            ShowErrorMessage(logLevel,innermostException.Message,stackTrace);
            
        }
        public string ExtractReadOnlyTableName(string errorMessage)
        {
 
            // The pattern is anchored at both ends. For example, "Table 'Orders' is read only"
            // yields "Orders", while the same text followed by anything else yields null.
            string pattern = @"^Table '([^']*)' is read only$";
            // errorMessage must not be null, because Regex.Match throws on null input.
            Match match = Regex.Match(errorMessage, pattern);

            if (match.Success)
            {
                return match.Groups[1].Value;
            }

            return null;  // "is read only" 형태가 아니면 null 반환
        }

        

        

    }
    
}
