/*
 * Normal or ECD operation, converted by OperationModeTypeConverter.
 */
using System.ComponentModel;

namespace LanvaVan.Renteria
{
    [TypeConverter(typeof(OperationModeTypeConverter))]
    public enum OperationMode
    {
        Mode_Normal = 0,
        Mode_ECD = 1
    }
}
