using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace LanvaVan.Shared.Analysis.FitAndSimulation
{
    /// <summary>
    /// Shows a circuit (a copy, in DataSource) as a tree of its elements with their parameter
    /// values, and the chi-square and iteration count of the fit. When the circuit shown is the
    /// fit result (EditResult), it can be taken as the start circuit of the next fit
    /// (UseAsCircuit).
    /// </summary>
    public class CircuitDialog : Form
    {
        private readonly TreeView _tree;
        private readonly Label _fitLabel;
        private readonly CheckBox _useAsCircuitCheckBox;
        private Connection _dataSource;
        private double _chiSquare = double.NaN;
        private int _iterations;

        public CircuitDialog()
        {
            Text = "Circuit";
            Size = new Size(420, 460);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;

            _tree = new TreeView { Dock = DockStyle.Fill };
            _fitLabel = new Label { Dock = DockStyle.Top, Height = 36, Padding = new Padding(4) };
            _useAsCircuitCheckBox = new CheckBox
            {
                Text = "Use as circuit",
                Dock = DockStyle.Left,
                AutoSize = true,
                Enabled = false
            };

            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right, Width = 80 };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right, Width = 80 };
            var buttonPanel = new Panel { Dock = DockStyle.Bottom, Height = 32, Padding = new Padding(4) };
            buttonPanel.Controls.Add(_useAsCircuitCheckBox);
            buttonPanel.Controls.Add(okButton);
            buttonPanel.Controls.Add(cancelButton);

            Controls.Add(_tree);
            Controls.Add(_fitLabel);
            Controls.Add(buttonPanel);

            AcceptButton = okButton;
            CancelButton = cancelButton;
            UpdateFitLabel();
        }

        /// <summary>
        /// The circuit shown; the dialog reads it, the caller takes it back after OK.
        /// </summary>
        public Connection DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                _tree.Nodes.Clear();
                if (_dataSource != null)
                {
                    TreeNode node = _dataSource.BuildTree(xElement.TextFormatFlags.All);
                    if (node != null)
                    {
                        _tree.Nodes.Add(node);
                        _tree.ExpandAll();
                    }
                    Text = "Circuit " + _dataSource.BuildStringRepresentation();
                }
            }
        }

        /// <summary>
        /// True when the circuit shown is the result of the last fit; only then can it be used as
        /// the circuit.
        /// </summary>
        public bool EditResult
        {
            get { return _useAsCircuitCheckBox.Enabled; }
            set
            {
                _useAsCircuitCheckBox.Enabled = value;
                if (!value)
                    _useAsCircuitCheckBox.Checked = false;
            }
        }

        public bool UseAsCircuit
        {
            get { return _useAsCircuitCheckBox.Checked; }
            set { _useAsCircuitCheckBox.Checked = value; }
        }

        public double ChiSquare
        {
            get { return _chiSquare; }
            set
            {
                _chiSquare = value;
                UpdateFitLabel();
            }
        }

        public int Iterations
        {
            get { return _iterations; }
            set
            {
                _iterations = value;
                UpdateFitLabel();
            }
        }

        private void UpdateFitLabel()
        {
            _fitLabel.Text = string.Format(CultureInfo.CurrentCulture, "χ² = {0:G4}{1}Iterations = {2}",
                                           _chiSquare, Environment.NewLine, _iterations);
        }
    }
}
