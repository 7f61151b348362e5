/*
 * Shows one sequencer command as a tree node whose text is the command's Text, kept current
 * through its TextChanged event, with one child node per command parameter when ShowParameters is
 * set. The EcoTreeNode base drives the hooks below. Subscribe and unsubscribe attach and detach
 * the text handler. The before-change hook drops old children, and the changed hook rebuilds them
 * from the factory.
 */
namespace LanvaVan.Utils.Controls.ProcedureTreeview
{
    public class CommandTreeNode : EcoTreeNode
    {
        private readonly bool _showParameters;
        
        public CommandTreeNode(Utils.Sequencer.IExecCommand command, bool showParameters, bool autoUpdate, ITreenodeFactory treenodeFactory)
            : base(autoUpdate, treenodeFactory)
        {
            // Assigned before DataSource. OnDataSourceChanged reads ShowParameters to decide
            // whether parameter children are built.
            _showParameters = showParameters;
            DataSource = command;
            RefreshText();
        }
        public bool ShowParameters
        {
            get { return _showParameters; }
        }
        protected override string GetNodeText()
        {
            if (ExecCommand != null)
            {
                return ExecCommand.Text;
            }
            // A node with no command, or whose data source isn't an IExecCommand, shows the
            // literal text null.
            return "null";
        }
        private void ExecCommand_TextChanged(object sender, ValueChangeEventArgs e)
        {
            RefreshText();
        }

        public Utils.Sequencer.IExecCommand ExecCommand
        {
            get { return DataSource as Utils.Sequencer.IExecCommand; }
        }

        protected override void OnSubscribeToDataSourceEvents(object dataSource)
        {
            Utils.Sequencer.IExecCommand execCommand = dataSource as  Utils.Sequencer.IExecCommand;
            if (execCommand != null)
            {
                execCommand.TextChanged += new ValueChangeEventHandler(ExecCommand_TextChanged); 
            }
            base.OnSubscribeToDataSourceEvents(dataSource);
        }

        protected override void OnUnsubscribeToDataSourceEvents(object dataSource)
        {
            Utils.Sequencer.IExecCommand execCommand = dataSource as Utils.Sequencer.IExecCommand;
            if (execCommand != null)
            {
                // Removing a freshly created delegate still detaches the handler, because
                // delegates compare equal by target and method.
                execCommand.TextChanged -= new ValueChangeEventHandler(ExecCommand_TextChanged); 
            }
            base.OnUnsubscribeToDataSourceEvents(dataSource);
        }
        protected override void OnDataSourceBeforeChange(object dataSource)
        {
            // Old children are cleared first, so a new data source never shows the previous
            // command's parameters.
            EcoTreeNodes.Clear();
            base.OnDataSourceBeforeChange(dataSource);
        }
        protected override void OnDataSourceChanged(object dataSource)
        {
            Utils.Sequencer.IExecCommand execCommand = dataSource as  Utils.Sequencer.IExecCommand;
            if (execCommand != null)
            {
                
                EcoTreeNode childNode = null;
                if (ShowParameters)
                {
                    bool showTypeName = true;
                    foreach (Utils.Sequencer.CommandParameter p in execCommand.CommandParameters13)
                    {

                        // Nodes the factory returns as null are skipped, and showTypeName is
                        // always true here.
                        if((childNode = TreenodeFactory.CreateEcoTreeNode(p, ShowParameters, showTypeName, AutoUpdate, TreenodeFactory)) != null)
                        {
                            EcoTreeNodes.Add(childNode); 
                        }
                    }
                }
  
            }
            base.OnDataSourceChanged(dataSource);
        }
    }
}
