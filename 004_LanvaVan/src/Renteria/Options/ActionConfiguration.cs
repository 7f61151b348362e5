/*
 * Conditions for an action: comparisons with a check value, always, at the start of, while, and
 * while not.
 */
using System.ComponentModel;

namespace LanvaVan.Renteria.Options
{
    [TypeConverter(typeof(ActionConfigurationTypeConverter))]
    public enum ActionConfiguration
    {
        ValueEqualsCheckValue,
        ValueGreaterThenCheckValue,
        ValueSmallerThenCheckValue,
        Always,
        StartOf,
        While,
        WhileNot
    }
}
