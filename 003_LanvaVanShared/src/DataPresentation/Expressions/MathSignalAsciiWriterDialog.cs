/*
 * Builds a fixed dialog on a table with a label column, a stretching control column and an
 * optional extra column, filled from the given writer's settings. OK copies the controls' values
 * onto that same writer object, and Cancel leaves it untouched. The file is edited as one full
 * path: it starts as the writer's folder and file joined by Filepath, and on OK the whole path
 * goes into Filename. OK stays disabled while the path box is empty or only white space.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.Maths.Commands.Generators;

namespace LanvaVan.Maths.ComponentModel
{
    /// <summary>
    /// Asks for the file and the format of an ASCII export done through a MathSignalAsciiWriter:
    /// file name, column delimiter, decimal separator, file mode and whether column headers are
    /// written. The writer's settings are shown at start and written back only on OK.
    /// </summary>
    public class MathSignalAsciiWriterDialog : Form
    {
        private readonly MathSignalAsciiWriter _writer;
        private readonly TextBox _fileTextBox;
        private readonly ComboBox _delimiterComboBox;
        private readonly ComboBox _separatorComboBox;
        private readonly ComboBox _fileModeComboBox;
        private readonly CheckBox _headersCheckBox;
        private readonly Button _okButton;

        public MathSignalAsciiWriterDialog(MathSignalAsciiWriter writer)
        {
            _writer = writer;

            Text = "Export ASCII data";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(440, 200);

            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 6, Padding = new Padding(6) };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

            // The folder and file name are joined into one editable path through
            // MathSignalAsciiWriter.Filepath.
            _fileTextBox = new TextBox { Dock = DockStyle.Fill, Text = MathSignalAsciiWriter.Filepath(writer.Foldername, writer.Filename) };
            // Each edit of the path enables or disables OK.
            _fileTextBox.TextChanged += (sender, e) => UpdateOkButton();
            var browseButton = new Button { Text = "...", Width = 30 };
            browseButton.Click += browseButton_Click;
            AddRow(layout, 0, "File", _fileTextBox, browseButton);

            // Each combo box lists every value of its enum and preselects the writer's current
            // value.
            _delimiterComboBox = CreateComboBox(typeof(DelimiterType), writer.Delimiter);
            AddRow(layout, 1, "Delimiter", _delimiterComboBox, null);

            _separatorComboBox = CreateComboBox(typeof(DecimalSeparator), writer.DecimalSeparator);
            AddRow(layout, 2, "Decimal separator", _separatorComboBox, null);

            _fileModeComboBox = CreateComboBox(typeof(AsciiFileMode), writer.FileMode);
            AddRow(layout, 3, "File mode", _fileModeComboBox, null);

            _headersCheckBox = new CheckBox { Text = "Write column headers", AutoSize = true, Checked = writer.WriteColumnHeaders };
            layout.Controls.Add(_headersCheckBox, 1, 4);

            // The button's DialogResult closes the dialog with OK. Its Click handler runs first,
            // so the writer is updated before ShowDialog returns.
            _okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
            _okButton.Click += okButton_Click;
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            // The flow runs right to left and Cancel is added first, so Cancel sits at the right
            // edge with OK just left of it.
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill, AutoSize = true };
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(_okButton);
            layout.Controls.Add(buttons, 0, 5);
            layout.SetColumnSpan(buttons, 3);

            Controls.Add(layout);
            AcceptButton = _okButton;
            CancelButton = cancelButton;
            // Sets the OK state for the path the dialog starts with.
            UpdateOkButton();
        }

        /// <summary>
        /// DropDownList limits the choice to the enum values. The boxed enum values are matched by
        /// Equals, so the writer's current value selects the equal item.
        /// </summary>
        private static ComboBox CreateComboBox(Type enumType, object selected)
        {
            var comboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
            foreach (object value in Enum.GetValues(enumType))
                comboBox.Items.Add(value);
            comboBox.SelectedItem = selected;
            return comboBox;
        }

        /// <summary>
        /// The label goes in column 0 and the control in column 1, which takes all spare width. The
        /// optional extra control, such as the browse button, goes in the auto-sized column 2.
        /// </summary>
        private static void AddRow(TableLayoutPanel layout, int row, string label, Control control, Control extra)
        {
            layout.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            layout.Controls.Add(control, 1, row);
            if (extra != null)
                layout.Controls.Add(extra, 2, row);
        }

        private void UpdateOkButton()
        {
            // A path of only spaces counts as empty, so "   " keeps OK disabled.
            _okButton.Enabled = !string.IsNullOrWhiteSpace(_fileTextBox.Text);
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            using (var dlg = new SaveFileDialog())
            {
                dlg.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
                dlg.FileName = _fileTextBox.Text;
                // Choosing an existing file asks no overwrite question.
                dlg.OverwritePrompt = false;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    _fileTextBox.Text = dlg.FileName;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The folder is cleared because Filename now receives the whole path. The path typed
            // or browsed is then the only location the writer holds.
            _writer.Foldername = string.Empty;
            _writer.Filename = _fileTextBox.Text;
            // These casts unbox the selected enum items back into the writer's property types.
            _writer.Delimiter = (DelimiterType)_delimiterComboBox.SelectedItem;
            _writer.DecimalSeparator = (DecimalSeparator)_separatorComboBox.SelectedItem;
            _writer.FileMode = (AsciiFileMode)_fileModeComboBox.SelectedItem;
            _writer.WriteColumnHeaders = _headersCheckBox.Checked;
        }
    }
}
