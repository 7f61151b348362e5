using System.ComponentModel;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Options;
using LanvaVan.Shared.ViewData;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.ProcedureSetup
{
    /// <summary>
    /// Makes the tree node that shows an item of the procedure: a command, a sequence, a command
    /// parameter or a property of a command.
    /// </summary>
    internal static class ItemNodeFactory
    {
        /// <summary>
        /// Returns null for items the tree doesn't show.
        /// </summary>
        internal static ItemNodeBase CreateNode(object item)
        {
            var commandParameter = item as ICommandParameter;
            if (commandParameter != null)
            {
                return CreateParameterNode(commandParameter);
            }
            if (item is ExtendedSequence)
            {
                return new ExtendedSequenceNode((ExtendedSequence)item);
            }
            if (item is IExecSequence)
            {
                return new SequenceNode((IExecSequence)item);
            }
            if (item is IExecCommand)
            {
                return new ExecCommandNode((IExecCommand)item);
            }
            return null;
        }

        /// <summary>
        /// Node for a property of the command that the view data lists: a sampler and an option
        /// list get their own nodes. Null when the command has no such property.
        /// </summary>
        internal static ItemNodeBase CreateNode(IExecCommand execCommand, string propertyName, ViewDataElement viewData)
        {
            if (execCommand == null || propertyName == null)
            {
                return null;
            }
            PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(execCommand)[propertyName];
            if (propertyDescriptor == null)
            {
                return null;
            }
            if (typeof(HEISampler).IsAssignableFrom(propertyDescriptor.PropertyType))
            {
                return new SamplerNode(execCommand, propertyName, propertyDescriptor.GetValue(execCommand) as HEISampler, viewData);
            }
            if (typeof(HOptionList).IsAssignableFrom(propertyDescriptor.PropertyType))
            {
                return new OptionListNode(execCommand, propertyName, viewData);
            }
            return new PropertyDescriptorNode(execCommand, propertyName, viewData);
        }

        /// <summary>
        /// The view data of the parameter is looked up under its command. Dynamic parameters, which
        /// the view data doesn't describe, are edited as text; signal parameters are set by linking.
        /// </summary>
        private static ItemNodeBase CreateParameterNode(ICommandParameter commandParameter)
        {
            ParameterViewDataElement viewData = null;
            if (commandParameter.Parent != null && commandParameter.Name != null)
            {
                ViewDataElement commandViewData = ViewDataElementHelper.FindViewDataElement(commandParameter.Parent.ViewDataID);
                if (commandViewData != null)
                {
                    viewData = commandViewData.FindParameterSubElement(commandParameter.Name);
                }
            }
            if ((commandParameter.ParameterType & ParameterType.Signal) == ParameterType.Signal)
            {
                return new SignalParameterNode(commandParameter, viewData);
            }
            return new CommandParameterNode(commandParameter, viewData, true);
        }
    }
}
