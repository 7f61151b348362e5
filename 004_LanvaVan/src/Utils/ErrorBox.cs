using System;
using System.Windows.Forms;

namespace LanvaVan.Utils
{
    /// <summary>
    /// Shows an error to the user in a message box over the main window.
    /// </summary>
    public static class ErrorBox
    {
        private const string DefaultCaption = "Error";

        public static void Show(Exception ex)
        {
            Show(DefaultCaption, ex.Message);
        }

        public static void Show(string text)
        {
            Show(DefaultCaption, text);
        }

        /// <summary>
        /// Shows a text that says what failed, followed by the message of the exception.
        /// </summary>
        public static void Show(string text, Exception ex)
        {
            Show(DefaultCaption, text + Environment.NewLine + ex.Message);
        }

        public static void Show(string caption, string text)
        {
            Form owner = EcoEnvironment.MainForm;
            if (owner != null && !owner.IsDisposed && !owner.InvokeRequired)
            {
                MessageBox.Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
