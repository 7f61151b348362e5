/*
 * USB driver kinds numbered 0 to 4. _797LOAD has a leading underscore because an identifier cannot
 * start with a digit.
 */
using System.ComponentModel;


namespace LanvaVan.Renteria
{
    [TypeConverter(typeof(UsbDriverTypeConverter))]
    public enum UsbDriverType
    {        
        ECOUSB=0,
        ECOLOAD=1,
        _797LOAD=2,
        CYUSB=3,
        WINUSB=4
    }
}
