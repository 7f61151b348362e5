/*
 * An empty placeholder type that is shown as an expandable node in property grids.
 */
using System.ComponentModel;

namespace LanvaVan.Renteria.Ats
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class EEPromCabinetType
    {
    }

}
