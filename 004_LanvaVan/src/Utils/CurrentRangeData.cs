/*
 * Looks up, for one current range, the number format, unit name and two scale factors used to show
 * a current in that range. The constructor fills the public fields through InitCurrentRangeData.
 * Ranges without a case, such as 100 A or AUTO, leave the strings null and both factors zero.
 */
namespace LanvaVan.Utils
{
	public class CurrentRangeData
	{
		public CurrentRangeData(CurrentRange cr )
		{
			switch (cr) 
			{
				case CurrentRange.CR05_20A:
					InitCurrentRangeData("##0.00","A",5,1.0);
					break; 
				case CurrentRange.CR06_10A:
					InitCurrentRangeData("##.00","A",10.0,1.0);
					break;
				case CurrentRange.CR07_1A:
					InitCurrentRangeData("##.000","A",1.0,1.0);
					break;
				case CurrentRange.CR08_100mA:
					InitCurrentRangeData("####.0","mA",100.0,1000.0);
					break;
				case CurrentRange.CR09_10mA:
					// mMultiplierInSI converts amperes to the unit: 0.0042 A times 1000 is 4.2 mA,
					// which "###.00" prints as 4.20. mMultiplierInUnits is the range size in that
					// unit, except for 20 A, which stores 5.
					InitCurrentRangeData("###.00","mA",10.0,1000.0);
					break;
				case CurrentRange.CR10_1mA:
					InitCurrentRangeData("##.000","mA",1.0,1000.0);
					break;
				case CurrentRange.CR11_100uA:
					InitCurrentRangeData("####.0","µA",100.0,1000000.0);
					break;
				case CurrentRange.CR12_10uA:
					InitCurrentRangeData("###.00","µA",10.0,1000000.0);
					break;
				case CurrentRange.CR13_1uA:
					InitCurrentRangeData("##.000","µA",1.0,1000000.0);
					break;
				case CurrentRange.CR14_100nA:
					InitCurrentRangeData("####.0","nA",100.0,1000000000.0);
					break;
				case CurrentRange.CR15_10nA:
					InitCurrentRangeData("###.00","nA",10.0,1000000000.0);
					break;
				case CurrentRange.CR16_1nA:
					InitCurrentRangeData("##.000","nA",1.0,1000000000.0);
					break;
				case CurrentRange.CR17_100pA:
					InitCurrentRangeData("####.0","pA",100.0,1000000000000.0);
					break;
				case CurrentRange.CR18_10pA:
					InitCurrentRangeData("###.00","pA",10.0,1000000000000.0);
					break;
				case CurrentRange.CR19_1pA:
					InitCurrentRangeData("##.00","pA",1.0,1000000000000.0);
					break;
			}
		}

		//
		// defines the methods and data needed to work with this data
		//
		private void InitCurrentRangeData(string FormatString,string UnitString, double MultiplierinUnit,double MultiplierinSI)
		{
			mFormatString= FormatString;
			mUnitString=UnitString;
			mMultiplierInUnits = MultiplierinUnit;
			mMultiplierInSI = MultiplierinSI;
		}

		// data that appears to be needed.

		public string mFormatString;
		public string mUnitString;
		public double mMultiplierInUnits;
		public double mMultiplierInSI;

	}
}
