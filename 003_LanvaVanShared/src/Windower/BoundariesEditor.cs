namespace LanvaVan.Shared.Windower
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using LanvaVan.Shared.Properties;

    /// <summary>
    /// Dialog with the boundaries of the signal windower, one row per range from Begin to End.
    /// On OK, Bounderies holds a new list built from the rows; rows with an empty cell are left
    /// out.
    /// </summary>
    public class BoundariesEditor : Form
    {
        private readonly DataGridView _grid;

        public BoundariesEditor()
        {
            Text = "Boundaries";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(320, 300);

            _grid = new DataGridView
            {
                Bounds = new Rectangle(8, 8, 304, 250),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AllowUserToAddRows = true,
                AllowUserToDeleteRows = true,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                RowHeadersWidth = 24
            };
            _grid.Columns.Add("Begin", "Begin");
            _grid.Columns.Add("End", "End");

            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(156, 266, 75, 25) };
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            var cancelButton = new Button { Text = Resources.ButtonCancel, DialogResult = DialogResult.Cancel, Bounds = new Rectangle(237, 266, 75, 25) };
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            AcceptButton = okButton;
            CancelButton = cancelButton;

            Controls.AddRange(new Control[] { _grid, okButton, cancelButton });
        }

        public List<SignalBoundary> Bounderies
        {
            get
            {
                var boundaries = new List<SignalBoundary>();
                foreach (DataGridViewRow row in _grid.Rows)
                {
                    if (row.IsNewRow)
                        continue;

                    var begin = Convert.ToString(row.Cells[0].Value);
                    var end = Convert.ToString(row.Cells[1].Value);
                    if (string.IsNullOrWhiteSpace(begin) || string.IsNullOrWhiteSpace(end))
                        continue;

                    // The values stay text; the windower converts them to the signal's type.
                    boundaries.Add(new SignalBoundary(begin.Trim(), end.Trim()));
                }
                return boundaries;
            }

            set
            {
                _grid.Rows.Clear();
                if (value == null)
                    return;

                foreach (SignalBoundary boundary in value)
                {
                    _grid.Rows.Add(Convert.ToString(boundary.Begin), Convert.ToString(boundary.End));
                }
            }
        }

        /// <summary>
        /// Ends a pending cell edit, so OK takes the value still being typed.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            _grid.EndEdit();
            base.OnClosing(e);
        }
    }
}
