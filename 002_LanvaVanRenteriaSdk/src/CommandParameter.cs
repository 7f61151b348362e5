using LanvaVan.Shared;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Sdk
{
    public interface ICommandParameter1
    {
        /// <summary>
        /// Untyped access; the value must match the parameter's underlying type.
        /// </summary>
        object ValueAsObject { get; set; }
    }

    /// <summary>
    /// Wraps a parameter while hiding the conversion to an int.
    /// </summary>
    public interface ICommandParameterBool
    {
        /// <summary>
        /// Maps true and false onto the underlying int.
        /// </summary>
        bool Value { get; set; }
    }

    /// <summary>
    /// Wraps a parameter while hiding the conversion to an int.
    /// </summary>
    public interface ICommandParameterDouble
    {
        double Value { get; set; }
    }
    public interface ICommandParameterDoubleList
    {
        double[] Value { get; set; }
    }
    public interface ICommandParameterInt
    {
        int Value { get; set; }
    }

    public interface ICommandParameterIntList
    {
        int[] Value { get; set; }
    }

    public interface ICommandParameter<T>
    {
        T Value { get; set; }
    }

    public interface ICommandParameterObjectList
    {
        double[] Value { get; set; }
    }

    public interface ICommandParameterString
    {
        string Value { get; set; }
    }
}
