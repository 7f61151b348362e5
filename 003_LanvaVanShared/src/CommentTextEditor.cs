/*
 * Shows a resizable comment box whose text is set and read through Comment. When the dialog closes
 * without OK, the box gets back the text last given, so reading Comment afterwards yields the old
 * text. Enter adds a line in the box, because AcceptsReturn is set and there is no AcceptButton.
 */
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Shared.Properties;

namespace LanvaVan.Shared
{
    /// <summary>
    /// Dialog with a multi-line text box for a comment. Cancel puts back the text the dialog was
    /// given, so Comment then returns it unchanged.
    /// </summary>
    public class CommentTextEditor : Form
    {
        private readonly TextBox _commentTextBox;
        /// <summary>
        /// The text last set through Comment, never null, which is restored when the dialog closes
        /// without OK.
        /// </summary>
        private string _originalComment = string.Empty;

        public CommentTextEditor()
        {
            Text = "Comment";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(400, 260);

            _commentTextBox = new TextBox
            {
                Multiline = true,
                AcceptsReturn = true,
                ScrollBars = ScrollBars.Vertical,
                Bounds = new Rectangle(8, 8, 384, 210),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
            };

            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(236, 226, 75, 25) };
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            var cancelButton = new Button { Text = Resources.ButtonCancel, DialogResult = DialogResult.Cancel, Bounds = new Rectangle(317, 226, 75, 25) };
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // Escape now closes the dialog with Cancel, which OnFormClosed then undoes.
            CancelButton = cancelButton;

            Controls.AddRange(new Control[] { _commentTextBox, okButton, cancelButton });
        }

        public string Comment
        {
            get { return _commentTextBox.Text; }
            set
            {
                // A null value is kept as an empty string, so a later restore never writes null
                // into the box.
                _originalComment = value ?? string.Empty;
                _commentTextBox.Text = _originalComment;
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Any result other than OK restores the text: Cancel, Escape or the title bar close.
            // It runs before the base call, so FormClosed handlers already see the restored text.
            if (DialogResult != DialogResult.OK)
                _commentTextBox.Text = _originalComment;
            base.OnFormClosed(e);
        }
    }
}
