/*
 * Off and On as 0 and 1. ComVisible exposes the enum to COM, so these numbers must stay stable.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace LanvaVan.Renteria
{
    [TypeConverter(typeof(OnOffTypeConverter))]
    [ComVisible(true)] // Required for Global Application Integration
    public enum OnOff
    {
        Off=0,
        On=1
    }
}
