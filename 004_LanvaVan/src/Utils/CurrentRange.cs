using System.ComponentModel;
using System.Runtime.InteropServices;

namespace LanvaVan.Utils
{
    /// <summary>
    /// Represents all current ranges in EA / CV technique and their values.
    /// The lowest and the most higher I ranges has no high/low R5 sense related values by design.
    /// The I control and I measure in the CR00_1000A CR01_100A ranges are 
    /// not fixed to the values of the lower known current ranges for some reason!
    /// </summary>
    [ComVisible(true)]
    [TypeConverter(typeof(CurrentRangeTypeConverterEx))]
    public enum CurrentRange
    {
        // This is the word 'dynamic' which means device current ranging. There is no listing in the ecDef.h for this parameter.
        CR02_80A    = 80,
        /// <summary>
        /// Values are not a clean decade scale above 0, so do not derive amperes from them.
        /// </summary>
        CR03_50A    = 60,
        CR04_40A    = 40,
        CR05_20A    = 20,
        CR06A_5A    = 15,
        CR07A_500mA = 10,
        CR00_1000A  = 3,
        CR01_100A   = 2,
        CR06_10A    = 1,
        CR07_1A     = 0,
        /// <summary>
        /// From 0 (1 A) downward, each step is one decade: value n means 10 to the power n amperes,
        /// so -3 is 1 mA.
        /// </summary>
        CR08_100mA  = -1,
        CR09_10mA   = -2,
        CR10_1mA    = -3,
        CR11_100uA  = -4,
        CR12_10uA   = -5,
        CR13_1uA    = -6,
        CR14_100nA  = -7,
        CR15_10nA   = -8,
        CR16_1nA    = -9,
        CR17_100pA  = -10,
        CR18_10pA   = -11,
        CR19_1pA    = -12,
        // Not a range: marks a highest/lowest range that is not known yet.
        Invalid     = 81,
        // The next three are no range of their own either; the constant power and resistance
        // procedures hold them, and the interface's get/set value resolves them, when it is
        // written to the instrument or its simulator, to a range the interface offers (the power
        // booster's where it has one): AUTO, automatic ranging, starts on the highest range;
        // ILIMIT, the current limit, is the highest range; m15 (10^-15 A, named as the 1 mA range
        // is m3) is below every range, so the lowest.
        AUTO        = 82,
        ILIMIT      = 83,
        m15         = -15,
    }
}
