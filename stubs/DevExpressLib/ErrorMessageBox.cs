// Stand-in for the maker's DevExpressLib control library, which can't be had: a plain Windows Forms
// error dialog holding only the member that cspMiddleware calls.
using System.Windows.Forms;

namespace DevExpressLib.Controls
{
    public static class ErrorMessageBox
    {
        /// <summary>
        /// Opens a modal dialog titled with the caption that shows the message, and the stack trace in
        /// a read-only scrolling text box, until OK is clicked.
        /// </summary>
        public static void Show(string caption, string message, string stackTrace)
        {
            using (var form = new Form { Text = caption, Width = 640, Height = 400 })
            {
                var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                form.Controls.Add(new TextBox { Text = stackTrace, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill });
                form.Controls.Add(new Label { Text = message, Dock = DockStyle.Top, Height = 40 });
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                form.ShowDialog();
            }
        }
    }
}
