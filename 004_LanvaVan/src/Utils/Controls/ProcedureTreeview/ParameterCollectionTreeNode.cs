/*
 * A parameter node whose value is a collection of command parameters, with one child node per
 * item; its text is the parameter's Text alone. Children are disposed and cleared before the data
 * source changes. They are rebuilt from the new value afterwards, before the base hook runs.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Controls;

namespace LanvaVan.Utils.Controls.ProcedureTreeview
{
    public class ParameterCollectionTreeNode : ParameterTreeNode
    {
        public ParameterCollectionTreeNode(ICommandParameter parameter, bool autoUpdate, ITreenodeFactory treenodeFactory)
            : base(parameter, autoUpdate, treenodeFactory)
        {
        }
        private IEnumerable<ICommandParameter> GetCommandParameterCollection()
        {
            ICommandParameter commandParameter = CommandParameter;
            if (commandParameter == null)
            {
                return null;
            }
            if (commandParameter.Parameter == null)
            {
                return null;
            }
            // Null when the parameter or its inner Parameter is missing, or when the value isn't
            // an enumerable of ICommandParameter, so no children are added.
            return commandParameter.Parameter.Value as  IEnumerable<ICommandParameter>;
        }

        protected override void OnDataSourceChanged(object dataSource)
        {
            AddChildParameterNodes();
            base.OnDataSourceChanged(dataSource);
        }
        private void AddChildParameterNodes()
        {
            IEnumerable<ICommandParameter> commandParameterCollection = GetCommandParameterCollection();
            if (commandParameterCollection == null)
            {
                return;
            }

            EcoTreeNode childNode = null;

            // Each item must be a CommandParameter, or the loop's cast throws
            // InvalidCastException.
            foreach (CommandParameter p in commandParameterCollection)
            {
                if ((childNode = CreateChildEcoTreeNode(p, true, AutoUpdate) ) != null)
                {
                    EcoTreeNodes.Add(childNode);
                }
            }
        }
        protected override void OnDataSourceBeforeChange(object dataSource)
        {
            DisposeChildParameterNodes();
            base.OnDataSourceBeforeChange(dataSource);
        }
        private void DisposeChildParameterNodes()
        {
            // Children are disposed and removed from EcoTreeNodes.
            foreach (EcoTreeNode node in EcoTreeNodes)
            {
                node.Dispose();
            }
            EcoTreeNodes.Clear();
        }
        protected override string GetNodeText()
        {
            if (CommandParameter == null)
            {
                // A missing parameter gives empty text, unlike the base class's placeholder.
                return "";
            }
            return CommandParameter.Text;
        }
    }
}
