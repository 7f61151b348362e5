/*
 * Shows a command parameter as a tree node with text in the form Name (=Value), updated when the
 * parameter's Text or Value changes. The constructor also asks the factory for a child node built
 * from the parameter's value, unless that value is a command.
 */
using System;
using LanvaVan.Utils.Sequencer;
namespace LanvaVan.Utils.Controls.ProcedureTreeview
{
    public class ParameterTreeNode : EcoTreeNode
    {
        public ParameterTreeNode(ICommandParameter parameter, bool autoUpdate, ITreenodeFactory treenodeFactory) : base(autoUpdate, treenodeFactory)
        {
            DataSource = parameter;
            // Any exception from building the text is swallowed, so construction continues.
            try
            {
                RefreshText();
            }
            catch
            {
            }
            // parameter must not be null here, since its Parameter property is read directly.
            if(parameter.Parameter != null)
            {
                if (!(parameter.Parameter.Value is ICommand))
                {
                    EcoTreeNode node = treenodeFactory.CreateEcoTreeNode(parameter.Parameter.Value);
                    if (node != null)
                    {
                        EcoTreeNodes.Add(node); 
                    }
                }
            }
        }
        public ICommandParameter CommandParameter
        {
            get
            {
                return DataSource as ICommandParameter;
            }
            set
            {
                DataSource = value;
            }
        }

        protected override void OnSubscribeToDataSourceEvents(object dataSource)
        {
            ICommandParameter p = dataSource as  ICommandParameter;
            if(p != null)
            {
                p.ValueChanged += new ValueChangeEventHandler(CommandParameter_ValueChanged);
                p.TextChanged += new ValueChangeEventHandler(CommandParameter_TextChanged);                
            }
            base.OnSubscribeToDataSourceEvents(dataSource);

        }

        protected override void OnUnsubscribeToDataSourceEvents(object dataSource)
        {
            ICommandParameter p = dataSource as  ICommandParameter;
            if(p != null)
            {
                // Detaches both handlers added on subscribe; newly created delegates for the same
                // methods compare equal.
                p.ValueChanged -= new ValueChangeEventHandler(CommandParameter_ValueChanged);
                p.TextChanged -= new ValueChangeEventHandler(CommandParameter_TextChanged);                
            }
            base.OnUnsubscribeToDataSourceEvents(dataSource);
        }
        protected override string GetNodeText()
        {
            string parName = "no name";
            string parValue = "null";
            if (this.CommandParameter != null)
            {
                parName = CommandParameter.Text;
                parValue = CommandParameter.ValueAsString;
            }
            // Example: Text Speed with ValueAsString 10 gives Speed (=10); with no parameter the
            // text is no name (=null).
            return String.Format("{0} (={1})", parName, parValue);
        }
        private void CommandParameter_TextChanged(object sender, ValueChangeEventArgs e)
        {
            RefreshText();
        }

        private void CommandParameter_ValueChanged(object sender, ValueChangeEventArgs e)
        {
           // Formats the event's new value directly rather than reading ValueAsString, but uses
           // the same pattern as GetNodeText.
           RefreshText(String.Format("{0} (={1})", CommandParameter.Text, e.Value)); 
        }
    }
}
