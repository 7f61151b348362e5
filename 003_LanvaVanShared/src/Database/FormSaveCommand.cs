/*
 * Builds a fixed dialog for the name, remarks and folder, with the folder preset to the command
 * database location. Callers read CommandName, Remarks and CommandPath once the dialog returns OK.
 * The OK button does not close the dialog by itself: its handler checks the trimmed name and the
 * folder, and sets DialogResult only when both pass. Otherwise it shows a message and the dialog
 * stays open. Cancel and Escape close it without any check.
 */
namespace LanvaVan.Shared.Database
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using LanvaVan.Shared.Properties;

    /// <summary>
    /// Asks the name, remarks and folder under which a command is saved in the command database.
    /// </summary>
    public class FormSaveCommand : Form
    {
        private readonly TextBox _nameTextBox = new TextBox();
        private readonly TextBox _remarksTextBox = new TextBox();
        private readonly TextBox _locationTextBox = new TextBox();

        public FormSaveCommand()
        {
            Text = "Save command";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 250);

            var nameLabel = new Label { Text = Resources.Name, Location = new Point(12, 15), AutoSize = true };
            _nameTextBox.SetBounds(100, 12, 308, 20);
            var remarksLabel = new Label { Text = Resources.Remarks, Location = new Point(12, 45), AutoSize = true };
            _remarksTextBox.Multiline = true;
            _remarksTextBox.ScrollBars = ScrollBars.Vertical;
            _remarksTextBox.SetBounds(100, 42, 308, 110);
            var locationLabel = new Label { Text = "Folder", Location = new Point(12, 167), AutoSize = true };
            _locationTextBox.SetBounds(100, 164, 270, 20);
            // The location is read once, when the dialog is built.
            _locationTextBox.Text = CommandDatabase.Instance.Location;
            var browseButton = new Button { Text = "...", Bounds = new Rectangle(376, 163, 32, 22) };
            browseButton.Click += BrowseButton_Click;

            // Unlike Cancel, this button has no DialogResult, so a failed check in OkButton_Click
            // leaves the dialog open.
            var okButton = new Button { Text = "OK", Bounds = new Rectangle(252, 212, 75, 25) };
            okButton.Click += OkButton_Click;
            var cancelButton = new Button { Text = Resources.ButtonCancel, DialogResult = DialogResult.Cancel, Bounds = new Rectangle(333, 212, 75, 25) };
            // Enter runs the same checks as a click on OK.
            AcceptButton = okButton;
            CancelButton = cancelButton;

            Controls.AddRange(new Control[] { nameLabel, _nameTextBox, remarksLabel, _remarksTextBox, locationLabel, _locationTextBox, browseButton, okButton, cancelButton });
        }

        public string CommandName
        {
            // The name is trimmed, so "  pump  " gives "pump" and a name of only spaces becomes
            // empty.
            get { return _nameTextBox.Text.Trim(); }
            set { _nameTextBox.Text = value; }
        }

        public string[] Remarks
        {
            get { return _remarksTextBox.Lines; }
            set { _remarksTextBox.Lines = value ?? new string[0]; }
        }

        /// <summary>
        /// The file the command is saved to: the command name in the chosen folder, with the
        /// extension of the command database.
        /// </summary>
        public string CommandPath
        {
            // With folder "C:\cmds" and name "pump" this gives "C:\cmds\pump.noi". The property is
            // not checked here; only a dialog closed with OK has passed the checks.
            get { return Path.Combine(_locationTextBox.Text, CommandName + ".noi"); }
        }

        private void BrowseButton_Click(object sender, EventArgs e)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                // The browser opens on the folder typed so far.
                dialog.SelectedPath = _locationTextBox.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    _locationTextBox.Text = dialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// The dialog closes only with a usable file name and an existing folder.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            // An empty name is refused, and so is a name holding any character from
            // Path.GetInvalidFileNameChars, such as "a/b".
            if (string.IsNullOrEmpty(CommandName) || CommandName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                MessageBox.Show(this, Resources.CanNotSave, Text);
                return;
            }
            // Directory.Exists is false for an empty or missing folder, and no folder is created.
            // Both checks show the same message.
            if (!Directory.Exists(_locationTextBox.Text))
            {
                MessageBox.Show(this, Resources.CanNotSave, Text);
                return;
            }
            // Setting DialogResult closes the modal dialog, and ShowDialog returns OK.
            DialogResult = DialogResult.OK;
        }
    }
}
