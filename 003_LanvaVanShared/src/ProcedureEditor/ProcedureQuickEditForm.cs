/*
 * Shows a procedure description in a setup tree inside a modal dialog and lets the user write it
 * to its file. The constructor hands the description to the tree control. The Save button finishes
 * any pending cell edit, saves that same description object under the file name given at
 * construction, and clears the control's changed flag. Close ends the dialog with OK and does not
 * save.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using LanvaVan.Shared.ProcedureSetup;
using LanvaVan.Shared.Properties;

namespace LanvaVan.Shared.ProcedureEditor
{
    /// <summary>
    /// Modal editor for one procedure outside the main window. The tree works on the commands of
    /// the given description; the file is written only by the Save button.
    /// </summary>
    public class ProcedureQuickEditForm : Form
    {
        private readonly string _fileName;
        private readonly ProcedureDescription _procedureDescription;
        private readonly ProcedureSetupControl _procedureSetupControl;

        public ProcedureQuickEditForm(string fileName, ProcedureDescription procedureDescription)
        {
            _fileName = fileName;
            _procedureDescription = procedureDescription;

            // Without a file name the title falls back to the description's text. Otherwise it
            // shows only the file name without its folder.
            Text = string.IsNullOrEmpty(fileName) ? procedureDescription.Text : Path.GetFileName(fileName);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(640, 560);
            MinimumSize = new Size(400, 300);

            _procedureSetupControl = new ProcedureSetupControl();
            // At (8, 8) with size 624x508 the tree leaves 8-pixel side margins in the 640-wide
            // client area. Its bottom edge sits at 516, above the buttons at y 526, which end at
            // 551.
            _procedureSetupControl.SetBounds(8, 8, 624, 508);
            _procedureSetupControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _procedureSetupControl.ProcedureDescription = procedureDescription;

            var saveButton = new Button { Text = "Save", Bounds = new Rectangle(476, 526, 75, 25) };
            saveButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // Without a file there is nothing to write to.
            saveButton.Enabled = !string.IsNullOrEmpty(fileName);
            saveButton.Click += SaveButton_Click;

            var closeButton = new Button { Text = "Close", DialogResult = DialogResult.OK, Bounds = new Rectangle(557, 526, 75, 25) };
            closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // Close is both accept and cancel button, so Enter and Escape both end the dialog with
            // OK.
            AcceptButton = closeButton;
            CancelButton = closeButton;

            Controls.AddRange(new Control[] { _procedureSetupControl, saveButton, closeButton });
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            // A pending cell edit is taken over before the procedure is written.
            _procedureSetupControl.CompleteEdit();
            try
            {
                ProcedureDescription.UnsafeLoader.Save(_procedureDescription, _fileName);
                // The changed flag is cleared only when Save returns without throwing. On failure
                // the flag stays set and the message is shown.
                _procedureSetupControl.IsChanged = false;
            }
            catch (Exception exception)
            {
                MessageBox.Show(this, exception.Message, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
