using System.Windows.Forms;

namespace LanvaVan.Utils
{
    /// <summary>
    /// A message box that stays on top of all windows, also when shown from a thread that has no
    /// window of its own.
    /// </summary>
    public static class TopMostMessageBox
    {
        /// <summary>
        /// What to do once the user has closed the box.
        /// </summary>
        public delegate void ExecuteIt();

        public static void Show(string text, ExecuteIt executeIt)
        {
            Show(text, string.Empty, executeIt);
        }

        public static void Show(string text, string caption, ExecuteIt executeIt)
        {
            Show(text, caption, MessageBoxButtons.OK);
            if (executeIt != null)
            {
                executeIt();
            }
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            using (Form topMost = new Form())
            {
                topMost.TopMost = true;
                topMost.ShowInTaskbar = false;
                topMost.FormBorderStyle = FormBorderStyle.None;
                topMost.StartPosition = FormStartPosition.Manual;
                topMost.Size = new System.Drawing.Size(1, 1);
                topMost.Location = new System.Drawing.Point(-100, -100);
                topMost.Show();
                topMost.Focus();
                return MessageBox.Show(topMost, text, caption, buttons);
            }
        }
    }
}
