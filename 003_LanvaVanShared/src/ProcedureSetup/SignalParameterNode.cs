/*
 * Shows a signal command parameter in a virtual tree, labelling it from its view data or the
 * parameter itself and converting its value cell through a signal converter.
 */
using LanvaVan.Shared.ViewData;
using Infralution.Controls.VirtualTree;
using LanvaVan.Utils.Sequencer;
using System.ComponentModel;

namespace LanvaVan.Shared.ProcedureSetup
{
    internal class SignalParameterNode : CommandParameterNode
    {
        public SignalParameterNode(ICommandParameter cp, ParameterViewDataElement viewData)
            : base(cp, viewData)
        {

        }

        internal override string Text
        {
            get
            {
                // Without view data, the parameter's own text is the label.
                if (ViewDataElement == null)
                {

                    return CommandParameter.Text;
                }

                return base.Text;
            }
        }

        internal override void GetCellDataForValueColumn(CellData cellData)
        {
            base.GetCellDataForValueColumn(cellData);
            
            // Each call builds a converter bound to this node's parameter.
            SignalNodeTypeConverter converter = new SignalNodeTypeConverter();
            converter.CommandParameter = this.CommandParameter;

            cellData.TypeConverter = converter;

            // This runs after the base call, so it clears any format the base set.
            cellData.Format = null;
        }
    }
}
