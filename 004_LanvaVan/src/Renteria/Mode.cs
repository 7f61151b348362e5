using System.ComponentModel;
using System.Runtime.InteropServices;


namespace LanvaVan.Renteria
{
	/// <summary>
	/// ComVisible exposes this enum to COM; keep numeric values stable. Cell (the reference
	/// potential is entered), Calibration and Zra follow the first four; the interface's mode
	/// setter sends the number as it is, and the setpoint calculator treats them as the
	/// potentiostatic mode (a potential setpoint).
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
