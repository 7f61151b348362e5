using System.Collections.Generic;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// These keys are the driver names as text. They are fixed strings rather than resources, so
    /// they do not change with the UI language.
    /// </summary>
    public class UsbDriverTypeConverter : LanvaVan.Utils.EnumTypeConverter<UsbDriverType>
    {
        protected override Dictionary<string, UsbDriverType> GetDictionary()
        {
            Dictionary<string, UsbDriverType> dictionary = 
                new Dictionary<string,UsbDriverType>();
            dictionary.Add("ECOUSB", UsbDriverType.ECOUSB);
            dictionary.Add("ECOLOAD", UsbDriverType.ECOLOAD);
            // The text "RenteriaUSB" maps to the CYUSB member, so the shown name and the enum name
            // differ.
            dictionary.Add("RenteriaUSB", UsbDriverType.CYUSB);
            dictionary.Add("WINUSB", UsbDriverType.WINUSB);

            return dictionary;
        }
    }
}
