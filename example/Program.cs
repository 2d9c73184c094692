/*
 * Starts a window with two buttons that each throw an ApplicationException wrapping an
 * InvalidOperationException that carries the chosen message. One button throws on the UI thread
 * and the other on a new worker thread. Before that, it constructs a GlobalException with an
 * injector that supplies ykiho and user values, and a callback that prints each released table
 * name. The GlobalException instance is not kept in a variable.
 */
using cspMiddleware.Exceptions;
using System;
using System.Threading;
using System.Windows.Forms;

namespace example
{
    /// <summary>
    /// Throws, from a click, on the UI thread or a worker thread; args[0] is the inner message.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // The default message has the exact "Table '…' is read only" shape that the tests show
            // ExtractReadOnlyTableName accepting.
            string message = args.Length > 0 ? args[0] : "Table 'Orders' is read only";
            new GlobalException(new GlobalExceptionInjector
            {
                GetYkiho = () => "12345678",
                GetUserId = () => Environment.UserName,
                GetUserName = () => "Example User"
            }, tableName => Console.WriteLine("Read-only table released: " + tableName));

            var form = new Form { Text = "cspMiddleware example" };
            var uiThread = new Button { Text = "Throw on the UI thread", Dock = DockStyle.Top };
            var workerThread = new Button { Text = "Throw on a worker thread", Dock = DockStyle.Top };
            uiThread.Click += (sender, e) => Throw(message);
            // Nothing catches the exception on this thread, so it reaches
            // AppDomain.UnhandledException rather than Application.ThreadException.
            workerThread.Click += (sender, e) => new Thread(() => Throw(message)).Start();
            // Top-docked controls added later are docked first, so uiThread, added last, sits
            // above workerThread.
            form.Controls.Add(workerThread);
            form.Controls.Add(uiThread);
            Application.Run(form);
        }

        static void Throw(string message)
        {
            // Throwing the inner exception before wrapping it gives it a stack trace, so
            // GetInnermostException later returns both its message and its trace.
            try { throw new InvalidOperationException(message); }
            catch (Exception inner) { throw new ApplicationException("The operation failed.", inner); }
        }
    }
}
