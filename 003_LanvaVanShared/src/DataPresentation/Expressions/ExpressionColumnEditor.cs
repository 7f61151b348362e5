/*
 * Shows the MathParser children of the selected command as rows of name, expression and unit. Each
 * row's Tag holds its parser, so Remove works on the parser objects and not on the row text. After
 * a successful add, or after a remove, the rows are rebuilt from the command and
 * ExpressionsChanged is raised. Nothing here watches the command's list, so changes made elsewhere
 * only show once CommandData is set again.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.DataPresentation.Expressions
{
    /// <summary>
    /// Lists the calculated signals (expression columns) of the selected data: the math parser
    /// commands below its command, with their name, expression and unit. New ones are added
    /// through the calculate-signal dialog and selected ones removed; each change raises
    /// ExpressionsChanged so the data is calculated again.
    /// </summary>
    public class ExpressionColumnEditor : UserControl
    {
        private readonly ListView _listView = new ListView();
        private readonly Button _addButton = new Button();
        private readonly Button _removeButton = new Button();
        private CommandData _commandData;

        public ExpressionColumnEditor()
        {
            _listView.View = View.Details;
            _listView.FullRowSelect = true;
            // Keeps the selected rows marked while the focus moves to the Remove button.
            _listView.HideSelection = false;
            _listView.Dock = DockStyle.Fill;
            _listView.Columns.Add(Properties.Resources.Name, 100);
            _listView.Columns.Add("Expression", 160);
            _listView.Columns.Add("Unit", 60);
            // Each change of selection enables or disables Remove.
            _listView.SelectedIndexChanged += (sender, e) => UpdateButtons();

            var buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 30, FlowDirection = FlowDirection.LeftToRight };
            _addButton.Text = "Add...";
            _addButton.Click += AddButton_Click;
            _removeButton.Text = "Remove";
            _removeButton.Click += RemoveButton_Click;
            buttonPanel.Controls.Add(_addButton);
            buttonPanel.Controls.Add(_removeButton);

            Controls.Add(_listView);
            Controls.Add(buttonPanel);
            // No CommandData is set yet, so both buttons start disabled.
            UpdateButtons();
        }

        /// <summary>
        /// Raised after an expression column was added or removed.
        /// </summary>
        public event EventHandler ExpressionsChanged;

        public CommandData CommandData
        {
            get { return _commandData; }
            set
            {
                _commandData = value;
                // Setting the value rebuilds the rows even when it is the same object. Setting
                // null clears them.
                RefreshList();
            }
        }

        private IExecCommand Command
        {
            // Null when there is no data or its Command is not an IExecCommand. Every action
            // checks this first.
            get { return _commandData == null ? null : _commandData.Command as IExecCommand; }
        }

        private void RefreshList()
        {
            _listView.Items.Clear();
            if (Command != null)
            {
                // Only direct children of type MathParser get a row, in the order of Commands. All
                // other commands are skipped.
                foreach (MathParser parser in Command.Commands.OfType<MathParser>())
                {
                    // A null name, function or unit shows as an empty cell.
                    var item = new ListViewItem(new[] { parser.DestinationName ?? string.Empty, parser.Function ?? string.Empty, parser.DestinationUnit ?? string.Empty });
                    item.Tag = parser;
                    _listView.Items.Add(item);
                }
            }
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            _addButton.Enabled = Command != null;
            _removeButton.Enabled = Command != null && _listView.SelectedItems.Count > 0;
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            if (Command == null)
            {
                return;
            }
            // A null result leaves the rows as they are and raises no event.
            if (ContextualActions.ContextualActions.AddCalculateSignal(Command) != null)
            {
                RefreshList();
                OnExpressionsChanged();
            }
        }

        private void RemoveButton_Click(object sender, EventArgs e)
        {
            if (Command == null || _listView.SelectedItems.Count == 0)
            {
                return;
            }
            // Removing from Commands inside this loop is fine: the loop runs over the view's
            // selected rows, and they are only rebuilt afterwards.
            foreach (ListViewItem item in _listView.SelectedItems)
            {
                // Taking the parser from its target removes its calculated signal there too.
                Command.Commands.Remove((MathParser)item.Tag);
            }
            // The rows are rebuilt once, after all removals.
            RefreshList();
            OnExpressionsChanged();
        }

        private void OnExpressionsChanged()
        {
            ExpressionsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
