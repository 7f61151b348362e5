/*
 * A command parameter whose value object is created as a ParameterObject<T> from a typed initial
 * value. It restricts linking to sources whose current value can convert to T.
 */
using System;
using System.ComponentModel;


namespace LanvaVan.Utils.Sequencer
{
    [Serializable]
    public class CommandParameter<T> : CommandParameter
    {
        public CommandParameter(IExecCommand parent, string name, string propertyName, T value,
                                IParameterDirection direction, string unit, ParameterType parameterType)
            : base(parent, name, propertyName, new ParameterObject<T>(value), direction, unit, parameterType)
        {
        }

        public override bool CanLink(ICommandParameter sourceParameter)
        {
            // The converter check runs before the base check, so the source must have a non-null
            // Value for the check to proceed.
            return TypeDescriptor.GetConverter(sourceParameter.Value.GetType()).CanConvertTo(typeof(T)) &&
                base.CanLink(sourceParameter);
        }
    }
}
