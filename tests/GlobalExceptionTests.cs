/*
 * Tests GlobalException through one static instance. Its injector reads the static userId and its
 * release callback fills the static released list, so a test changes these fields to steer what
 * gets logged. CatchPost opens an HttpListener at the ErrorLogUrl setting's host, runs an action,
 * and returns the single JSON body posted there. The UI-thread test closes the modal error dialog
 * from a Forms timer, and the unhandled test reaches a private handler by reflection.
 */
using cspMiddleware.Exceptions;
using cspMiddleware.Properties;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace cspMiddleware.Tests
{
    // A GlobalException stays subscribed for the life of the process, so the tests share one.
    public class GlobalExceptionTests
    {
        /// <summary>
        /// Shared across tests; the UI test expects exactly ["T"], so it alone may cause a release.
        /// </summary>
        static readonly List<string> released = new List<string>();
        /// <summary>
        /// The injector lambda reads this at log time, so the UI test's assignment of "second" is
        /// what gets posted.
        /// </summary>
        static string userId = "first";
        static readonly GlobalException handler = new GlobalException(
            new GlobalExceptionInjector { GetYkiho = () => "12345678", GetUserId = () => userId }, released.Add);

        /// <summary>
        /// The throw gives the inner exception a stack trace naming Wrapped, which the UI test
        /// looks for in stackTrace.
        /// </summary>
        static Exception Wrapped(string message)
        {
            try { throw new InvalidOperationException(message); }
            catch (Exception inner) { return new Exception("outer", inner); }
        }

        // Returns the body posted to the ErrorLogUrl setting's address while raise runs, or, with
        // postedOnReturn, before it returns.
        static JObject CatchPost(Action raise, bool postedOnReturn)
        {
            var listener = new HttpListener();
            // Listens on the scheme, host and port only, so a post to any path on that address is
            // caught.
            listener.Prefixes.Add(new Uri(Settings.Default.ErrorLogUrl).GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();
            string posted = null;
            // Accepts exactly one request, then closes its response.
            Task server = Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                posted = new StreamReader(context.Request.InputStream).ReadToEnd();
                context.Response.Close();
            });
            raise();
            // With postedOnReturn, the body must already have arrived when raise returns;
            // otherwise the test waits up to 10 seconds for it.
            Assert.True(postedOnReturn ? posted != null : server.Wait(10000));
            listener.Close();
            return JObject.Parse(posted);
        }

        [Fact]
        public void UiThreadErrorIsLoggedShownAndReleasesTheReadOnlyTable()
        {
            userId = "second";
            string title = null, shown = null;
            // A Forms timer ticks on the message loop that runs inside the modal dialog, so it can
            // close the dialog while OnThreadException is still blocked.
            var timer = new Timer { Interval = 300 };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                // Assumes the error dialog is the only open form.
                Form dialog = Application.OpenForms[0];
                title = dialog.Text;
                shown = dialog.Controls.OfType<Label>().Single().Text;
                dialog.Close();
            };
            timer.Start();

            // The post is not required before OnThreadException returns, so CatchPost waits for
            // the server.
            JObject log = CatchPost(() => Application.OnThreadException(Wrapped("Table 'T' is read only")), false);

            // The logged type and message are the inner exception's, not the wrapper's "outer".
            Assert.Equal(new[] { "ERROR", "System.InvalidOperationException", "Table 'T' is read only", "12345678", "second" },
                new[] { log["logLevel"], log["exceptionType"], log["errorMessage"], log["ykiho"], log["additionalData"]["userId"] }.Select(value => (string)value));
            Assert.Contains(nameof(Wrapped), (string)log["stackTrace"]);
            Assert.Equal(new[] { "T" }, released);
            Assert.Equal("응용 프로그램 오류(ERROR)", title);
            Assert.Equal("Table 'T' is read only", shown);
        }

        [Fact]
        public void UnhandledErrorIsLoggedAsCriticalBeforeTheHandlerReturns()
        {
            // Bound by its private name, so renaming that method breaks this test.
            var unhandled = typeof(GlobalException).GetMethod("CurrentDomain_UnhandledException", BindingFlags.NonPublic | BindingFlags.Instance);
            // The second case passes a non-Exception object as the unhandled value, which must
            // still log CRITICAL with a null message.
            foreach (object thrown in new object[] { Wrapped("disk full"), "no exception" })
            {
                JObject log = CatchPost(() => unhandled.Invoke(handler, new object[] { null, new UnhandledExceptionEventArgs(thrown, true) }), true);
                Assert.Equal("CRITICAL", (string)log["logLevel"]);
                Assert.Equal(thrown is Exception ? "disk full" : null, (string)log["errorMessage"]);
            }
        }

        [Fact]
        public void ReadOnlyTableNameNeedsAnExactMatch()
        {
            Assert.Equal("T", handler.ExtractReadOnlyTableName("Table 'T' is read only"));
            // A trailing period or a different first word yields null, so the match covers the
            // whole message.
            Assert.Null(handler.ExtractReadOnlyTableName("Table 'T' is read only."));
            Assert.Null(handler.ExtractReadOnlyTableName("Column 'T' is read only"));
        }
    }
}
