/*
 * Maps the CurrentRange enum to display strings, scaling multipliers and decimal exponents, and
 * builds the list of ranges offered between two limits. CurrentRangeTypeConverterEx extends the
 * generic enum converter so each range can also be parsed from its display text, and it accepts
 * "uA" in place of "µA". CurrentRangeConverter is a set of static lookups: ConvertToMultiplier and
 * ConvertToLogFactor turn a range into a number, ConvertFromLogFactor goes back, and CreateRange
 * filters the enum through CurrentSupportCurrentrange and the booster rules. A range without an
 * entry in a lookup makes that lookup throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using LanvaVan.Renteria;

namespace LanvaVan.Utils
{
    public class CurrentRangeTypeConverterEx : EnumTypeConverter<CurrentRange> 
    {

        protected override Dictionary<string, CurrentRange> GetDictionary()
        {
 	        // The base dictionary is extended, not replaced. Dictionary.Add throws if a display
 	        // string is already a key, so two ranges that both fall to the default case would make
 	        // it throw.
 	        Dictionary<string, CurrentRange> dict = base.GetDictionary();
            //in the ECM setting file characters as 'µ' and 'é' are stored wrongly -> all increasing results in AD-Errors
            foreach (CurrentRange value in Enum.GetValues(typeof(CurrentRange))) 
            {
                dict.Add(GetRepresentationString(value), value);
            }
            return dict;
        }

        /// <summary>
        /// Display text for each range. Booster and ECD notes are part of the text, so parsing
        /// needs the full string, for example "50 A (booster on)" rather than "50 A".
        /// </summary>
        string GetRepresentationString(CurrentRange enumValue)
        {
            switch (enumValue)
            { 
                case CurrentRange.CR00_1000A:
                    return "1000 A";
                case CurrentRange.CR01_100A:
                    return "100 A";                
				case CurrentRange.CR02_80A:
					return "80 A";
                case CurrentRange.CR03_50A:
                    return "50 A (booster on)";
                case CurrentRange.CR04_40A:
                    return "40 A";
                case CurrentRange.CR05_20A:
                    return "20 A (booster on)";
                case CurrentRange.CR06_10A:
                    return "10 A (booster on)";
                case CurrentRange.CR06A_5A:
                    return "5 A (booster on)";
                case CurrentRange.CR07_1A:
                    return "1 A";
                case CurrentRange.CR07A_500mA:
                    return "500 mA (booster on)";
                case CurrentRange.CR08_100mA:
                    return "100 mA";
                case CurrentRange.CR09_10mA:
                    return "10 mA";
                case CurrentRange.CR10_1mA:
                    return "1 mA";
                case CurrentRange.CR11_100uA:
                    return "100 µA";
                case CurrentRange.CR12_10uA:
                    return "10 µA";
                case CurrentRange.CR13_1uA:
                    return "1 µA";
                case CurrentRange.CR14_100nA:
                    return "100 nA";
                case CurrentRange.CR15_10nA:
                    return "10 nA";
                case CurrentRange.CR16_1nA:
                    return "1 nA (ECD only)";
                case CurrentRange.CR17_100pA:
                    return "100 pA (ECD only)";
                case CurrentRange.CR18_10pA:
                    return "10 pA";
                case CurrentRange.CR19_1pA:
                    return "1 pA";
                case CurrentRange.AUTO:
                    return "Auto";
                case CurrentRange.ILIMIT:
                    return "Current limit";
                case CurrentRange.m15:
                    return "Lowest";
                default:
                    return "Unsupported current range";
            }
        }
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
//in the ECM setting file characters as 'µ' and 'é' are stored wrongly -> all increasing results in AD-Errors
            string currentRange = value as string;
            // Only string input is rewritten: "10 uA" becomes "10 µA" and then matches the key
            // added by GetDictionary. Other values pass to the base unchanged.
            if (!string.IsNullOrEmpty(currentRange) && currentRange.Contains("uA")) 
            {
                value = currentRange.Replace("uA", "µA");
            }
            return base.ConvertFrom(context, culture, value);
        }

        protected override IComparer<CurrentRange> GetComparer()
        {
            return new CurrentRangeComparer();
        }

        /// <summary>
        /// Orders ranges by enum member name using culture-aware string comparison, not by
        /// underlying value, so the zero-padded number after CR sets the order of the CR ranges.
        /// </summary>
        protected class CurrentRangeComparer : Comparer<CurrentRange>
        {
            public override int Compare(CurrentRange x, CurrentRange y)
            {
                string sx = x.ToString();
                string sy = y.ToString();
                return sx.CompareTo(sy);
            }
        }
    }

    public class CurrentRangeConverter
    {
        /// <summary>
        /// Most ranges return their nominal current in amperes, so 10 mA gives 0.01. The booster
        /// ranges differ: 50 A and 20 A give 5, 5 A gives 0.5, 500 mA gives 0.05, and 10 A is read
        /// from the MultipleBoosters singleton on every call. AUTO, ILIMIT, m15 and any other
        /// unlisted range throw.
        /// </summary>
        public static double ConvertToMultiplier(CurrentRange currentRange)
        {
            switch (currentRange)
            {
                case CurrentRange.CR00_1000A:
                    return 1000.0;
                case CurrentRange.CR01_100A:
                    return 100.0;
                case CurrentRange.CR02_80A:
                    return 80.0;    //use only in setting file
                case CurrentRange.CR03_50A:
                    return 5.0;     // booster on
                case CurrentRange.CR04_40A:
                    return 40.0;    // Autolab 100
                case CurrentRange.CR05_20A:
                    return 5;       // booster on
                case CurrentRange.CR06_10A:
                    return LanvaVan.Renteria.MultipleBoosters.Instance().GetCurrentMultiplierFor10A;// booster on
                case CurrentRange.CR06A_5A:
                    return 0.5;     // booster on
                case CurrentRange.CR07_1A:
                    return 1.0;
                case CurrentRange.CR07A_500mA:
                    return 0.05;    // booster on
                case CurrentRange.CR08_100mA:
                    return 0.1;
                case CurrentRange.CR09_10mA:
                    return 0.01;
                case CurrentRange.CR10_1mA:
                    return 0.001;
                case CurrentRange.CR11_100uA:
                    return 0.0001;
                case CurrentRange.CR12_10uA:
                    return 0.00001;
                case CurrentRange.CR13_1uA:
                    return 0.000001;
                case CurrentRange.CR14_100nA:
                    return 0.0000001;
                case CurrentRange.CR15_10nA:
                    return 0.00000001;
                case CurrentRange.CR16_1nA:
                    return 0.000000001;
                case CurrentRange.CR17_100pA:
					return 0.0000000001;
				case CurrentRange.CR18_10pA:
					return 0.00000000001;
                case CurrentRange.CR19_1pA:
                    return 0.000000000001;            
                default:
                    throw new NotImplementedException(string.Format("Not a supported current range {0}",currentRange));
            }
        }

        public static double ConvertToMultiplierApplied(CurrentRange currentRange)
        {
            // This is the same lookup except for 10 A, which always gets 10.0 here rather than the
            // booster-dependent value from ConvertToMultiplier.
            if( currentRange == CurrentRange.CR06_10A )
            {
                return 10.0;
            }
            return ConvertToMultiplier(currentRange);
        }

        /// <summary>
        /// Returns the power of ten of the range in amperes, so 1 mA gives -3. 20 A and 10 A both
        /// give 1. The 80 A, 50 A, 40 A, 5 A and 500 mA ranges and the special values throw.
        /// </summary>
        public static int ConvertToLogFactor(CurrentRange currentRange)
        {
        	switch (currentRange)
        	{
                case CurrentRange.CR00_1000A:
					return 3;//"Log1000 A";
				case CurrentRange.CR01_100A:
	        		return 2;//"100 A";
				case CurrentRange.CR06_10A:
				case CurrentRange.CR05_20A:
                	return 1;//"10 A(Booster)";
				case CurrentRange.CR07_1A:
					return 0;//"1 A";
				case CurrentRange.CR08_100mA:
					return -1;//"100 mA";
				case CurrentRange.CR09_10mA:
					return -2;//"10 mA";
				case CurrentRange.CR10_1mA:
					return -3;//"1 mA";
				case CurrentRange.CR11_100uA:
					return -4;//"100 µA";
				case CurrentRange.CR12_10uA:
					return -5;//"10 µA";
				case CurrentRange.CR13_1uA:
					return -6;//"1 µA";
				case CurrentRange.CR14_100nA:
					return -7;//"100 nA";
				case CurrentRange.CR15_10nA:
					return -8;//"10 nA";
				case CurrentRange.CR16_1nA:
					return -9;//"1 nA (ECD only)";
				case CurrentRange.CR17_100pA:
					return -10;//"100 pA (ECD only)";
				case CurrentRange.CR18_10pA:
					return -11;//"10 pA";
				case CurrentRange.CR19_1pA:
					return -12;//"1 pA";		
			default:
				throw new NotImplementedException("Not supported");
			}
        }

        /// <summary>
        /// This is the inverse of ConvertToLogFactor, so 1 always maps back to 10 A and never to 20
        /// A.
        /// </summary>
        public static CurrentRange ConvertFromLogFactor(int logFactor)
        {
            switch (logFactor)
            {
                case 3:
                    return CurrentRange.CR00_1000A;
                case 2:
                    return CurrentRange.CR01_100A;
                case 1:
                    return CurrentRange.CR06_10A;
                case 0:
                    return CurrentRange.CR07_1A;
                case -1:
                    return CurrentRange.CR08_100mA;
                case -2:
                    return CurrentRange.CR09_10mA;
                case -3:
                    return CurrentRange.CR10_1mA;
                case -4:
                    return CurrentRange.CR11_100uA;
                case -5:
                    return CurrentRange.CR12_10uA;
                case -6:
                    return CurrentRange.CR13_1uA;
                case -7:
                    return CurrentRange.CR14_100nA;
                case -8:
                    return CurrentRange.CR15_10nA;
                case -9:
                    return CurrentRange.CR16_1nA;
                case -10:
                    return CurrentRange.CR17_100pA;
                case -11:
                    return CurrentRange.CR18_10pA;
                case -12:
                    return CurrentRange.CR19_1pA;
                default:
                    // Exponents outside the table are clamped: anything below -12, such as -15,
                    // gives 1 pA, and anything above 3, such as 5, gives 10 A rather than the
                    // highest range.
                    if( logFactor < - 12)
                    {
                        return CurrentRange.CR19_1pA;
                    }
                    return CurrentRange.CR06_10A;
            }
        }

        /// <summary>
        /// Returns false for the 1000 A, 100 A, 80 A and 40 A ranges, which CreateRange never
        /// offers. Every other value, including AUTO and the special ranges, counts as supported.
        /// </summary>
        private static bool CurrentSupportCurrentrange(CurrentRange cr)
        {
            CurrentRange[] CurrentNotSupportedRange = new CurrentRange[] { CurrentRange.CR01_100A, CurrentRange.CR00_1000A, CurrentRange.CR04_40A, CurrentRange.CR02_80A };
            for (int i = 0; i < CurrentNotSupportedRange.Length; i++)
            {
                if (cr == CurrentNotSupportedRange[i])
                    return false;
            }
            return true;
        }

        static public List<CurrentRange> CreateRange(CurrentRange highestCr, CurrentRange lowestCr)
        {
            List<CurrentRange> allCr = new List<CurrentRange>();
            // Enum.GetValues lists members in ascending underlying value, and the bounds compare
            // underlying values. So highestCr must not be numerically below lowestCr, or the
            // result is empty.
            foreach (CurrentRange cr in Enum.GetValues(typeof(CurrentRange)))
            {
                if (CurrentSupportCurrentrange(cr) &&
                    cr <= highestCr &&
                    cr >= lowestCr)
                {
                    // The booster exclusions depend on the upper limit. With 20 A on top, 10 A, 5
                    // A and 500 mA are dropped; with 10 A on top, 5 A and 500 mA are dropped; with
                    // 50 A on top, 10 A and 20 A are dropped.
                    if ((highestCr == CurrentRange.CR05_20A) && ((cr == CurrentRange.CR06_10A) || (cr == CurrentRange.CR06A_5A) || (cr == CurrentRange.CR07A_500mA)))
                        continue; // CurrentRange not possible when booster On
                    if ((highestCr == CurrentRange.CR06_10A) && ((cr == CurrentRange.CR06A_5A) || (cr == CurrentRange.CR07A_500mA)))
                        continue; // CurrentRange not possible when booster On
                    if ((highestCr == CurrentRange.CR03_50A) && ((cr == CurrentRange.CR06_10A) || (cr == CurrentRange.CR05_20A)) )
                        continue; // CurrentRange not possible when booster
                    allCr.Add(cr);
                }
            }
            // Sort uses the default enum comparer, not CurrentRangeComparer, so after Reverse the
            // list runs from the largest underlying value down.
            allCr.Sort();
            allCr.Reverse();
            return allCr;
        }
    }
}
