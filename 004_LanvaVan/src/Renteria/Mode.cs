using System.ComponentModel;
using System.Runtime.InteropServices;


namespace LanvaVan.Renteria
{
	/// <summary>
	/// ComVisible exposes this enum to COM; keep numeric values stable.
	/// </summary>
	[TypeConverter(typeof(ModeTypeConverter))]
    [ComVisible(true)] // Required for Global Application Integration
    public enum Mode
	{
		Potentiostatic = 0,
		Galvanostatic = 1,
		Constant_Power=2,
        Constant_Resistance = 3,
        Cell = 4,
        Calibration = 5,
        Zra = 6
    }
}
