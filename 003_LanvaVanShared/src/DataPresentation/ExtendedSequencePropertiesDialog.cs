/*
 * Builds a sizable tool window with a one-line name box and a multi-line remarks box. Callers fill
 * the boxes and read them back through NameString and RemarksArray around ShowDialog. The boxes
 * keep whatever was typed whatever the result, so callers check for OK before reading them.
 */
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Shared.Properties;

namespace LanvaVan.Shared.DataPresentation
{
    /// <summary>
    /// Edits the name and the remarks of a procedure (or of several at once).
    /// </summary>
    public class ExtendedSequencePropertiesDialog : Form
    {
        private readonly TextBox _nameTextBox = new TextBox();
        private readonly TextBox _remarksTextBox = new TextBox();

        public ExtendedSequencePropertiesDialog()
        {
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 260);
            MinimumSize = new Size(300, 200);

            var nameLabel = new Label { Text = Resources.Name, Location = new Point(12, 15), AutoSize = true };
            _nameTextBox.SetBounds(100, 12, 308, 20);
            // On resize the name box grows in width only and the remarks box in both directions.
            // The buttons stay at the bottom right, so extra space goes to the remarks.
            _nameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            var remarksLabel = new Label { Text = Resources.Remarks, Location = new Point(12, 45), AutoSize = true };
            _remarksTextBox.Multiline = true;
            _remarksTextBox.AcceptsReturn = true;
            _remarksTextBox.ScrollBars = ScrollBars.Vertical;
            _remarksTextBox.SetBounds(100, 42, 308, 170);
            _remarksTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(252, 224, 75, 25) };
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            var cancelButton = new Button { Text = Resources.ButtonCancel, DialogResult = DialogResult.Cancel, Bounds = new Rectangle(333, 224, 75, 25) };
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // Enter in the name box presses OK. In the remarks box, AcceptsReturn makes Enter
            // start a new line instead.
            AcceptButton = okButton;
            CancelButton = cancelButton;

            Controls.AddRange(new Control[] { nameLabel, _nameTextBox, remarksLabel, _remarksTextBox, okButton, cancelButton });
        }

        public string NameString
        {
            get { return _nameTextBox.Text; }
            // A null name gives an empty box.
            set { _nameTextBox.Text = value; }
        }

        /// <summary>
        /// The remarks, one line an element.
        /// </summary>
        public string[] RemarksArray
        {
            get { return _remarksTextBox.Lines; }
            // Null is stored as an empty array, which leaves the remarks box empty.
            set { _remarksTextBox.Lines = value ?? new string[0]; }
        }
    }
}
