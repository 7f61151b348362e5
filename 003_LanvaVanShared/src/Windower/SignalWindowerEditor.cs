namespace LanvaVan.Shared.Windower
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using LanvaVan.Shared.Properties;
    using LanvaVan.Utils.Sequencer;

    /// <summary>
    /// Dialog that sets up a new signal windower for a step: the signal to window (from the step
    /// and the commands below it) and the windowing configuration. On OK the source of
    /// <see cref="Windower"/> is linked to the chosen signal; adding it to the step is left to
    /// the caller.
    /// </summary>
    public class SignalWindowerEditor : Form
    {
        private readonly bool _allowUnlinkedParameters;
        private readonly SignalWindowerCommand _windower = new SignalWindowerCommand();
        private readonly TreeView _signalsTreeView;

        public SignalWindowerEditor(IExecCommand command, bool allowUnlinkedParameters)
        {
            _allowUnlinkedParameters = allowUnlinkedParameters;

            Text = "Signal windower";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(400, 480);
            MinimumSize = new Size(300, 360);

            var sourceLabel = new Label { Text = "Source signal", AutoSize = true, Location = new Point(8, 8) };
            _signalsTreeView = new TreeView
            {
                Bounds = new Rectangle(8, 26, 384, 200),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                HideSelection = false
            };
            if (command != null)
            {
                _signalsTreeView.Nodes.Add(CreateNode(command));
                _signalsTreeView.ExpandAll();
            }

            var propertyGrid = new PropertyGrid
            {
                Bounds = new Rectangle(8, 234, 384, 204),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                ToolbarVisible = false,
                HelpVisible = false,
                BrowsableAttributes = new AttributeCollection(new CategoryAttribute("Configuration")),
                SelectedObject = _windower
            };

            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(236, 446, 75, 25) };
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            var cancelButton = new Button { Text = Resources.ButtonCancel, DialogResult = DialogResult.Cancel, Bounds = new Rectangle(317, 446, 75, 25) };
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            AcceptButton = okButton;
            CancelButton = cancelButton;

            Controls.AddRange(new Control[] { sourceLabel, _signalsTreeView, propertyGrid, okButton, cancelButton });
        }

        /// <summary>
        /// The windower being set up.
        /// </summary>
        public SignalWindowerCommand Windower
        {
            get { return _windower; }
        }

        /// <summary>
        /// A node per command with its linkable signals; commands without signals anywhere below
        /// them get no node.
        /// </summary>
        private static TreeNode CreateNode(IExecCommand command)
        {
            var node = new TreeNode(command.Text);
            foreach (ICommandParameter signal in ContextualActions.ContextualActions.GetAllLinkableSignals(command))
            {
                node.Nodes.Add(signal.Text).Tag = signal;
            }

            foreach (IExecCommand subCommand in command.Commands.OfType<IExecCommand>())
            {
                var subNode = CreateNode(subCommand);
                if (subNode.Nodes.Count > 0)
                    node.Nodes.Add(subNode);
            }

            return node;
        }

        /// <summary>
        /// OK links the source to the selected signal. Without one, OK is refused, or with
        /// unlinked parameters allowed, taken after the user accepts the warning.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (DialogResult != DialogResult.OK || e.Cancel)
                return;

            var signal = _signalsTreeView.SelectedNode != null ? _signalsTreeView.SelectedNode.Tag as ICommandParameter : null;
            if (signal != null)
            {
                _windower.CommandParameters13[SignalWindowerCommand.ParameterNames.Source].LinkTo(signal);
            }
            else if (_allowUnlinkedParameters)
            {
                if (MessageBox.Show(this, Resources.WarningUnlinkedParameters, Resources.Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                    e.Cancel = true;
            }
            else
            {
                MessageBox.Show(this, Resources.LinkAllParameters, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
            }
        }
    }
}
