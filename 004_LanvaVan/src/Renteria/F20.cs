/*
 * Maps the filter setting to a typed RCTime property on F20. The getter and setter move one byte
 * through the inherited GetValue/SetValue under FI20_GetSet_FilterControl, and
 * F20FilterTimeTypeConverter pairs localized texts with each value.
 */
using System.Collections.Generic;
using System.ComponentModel;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;
namespace LanvaVan.Renteria
{
	[TypeConverter(typeof(ExpandableObjectConverter))]

	public class F20 : FI20
	{
		public F20( FunctionCallLayer fcl ) : base( fcl )
		{
		}

		#region Value Definitions 
        [TypeConverter(typeof(F20FilterTimeTypeConverter))]
		public enum RCTime : byte
		{
			RC10ms = 0,
			RC100ms,
            RC500ms,
			NoFilter,
		}		
		#endregion

		#region Properties
		/// <summary>
		/// A stored byte above 3 is cast without a range check and gives an unnamed RCTime.
		/// </summary>
		public RCTime FilterRCTime
		{
		    get
		    {
		        return (RCTime) GetValue( (short)ValueId.FI20_GetSet_FilterControl ).byteVal;
		    }
		    set
		    {
		        SetValue( (short)ValueId.FI20_GetSet_FilterControl, (byte)value );
		    }
		}
		#endregion
	}
	public class F20FilterTimeTypeConverter : EnumTypeConverter<F20.RCTime>
	{
        protected override System.Collections.Generic.Dictionary<string, F20.RCTime> GetDictionary()
        {
            // Add throws on a repeated key, so the four resource texts must all differ from each
            // other and from any key the base dictionary already holds.
            Dictionary<string, F20.RCTime> dict = base.GetDictionary();
            dict.Add(Properties.Resource.F20Filter_Off, F20.RCTime.NoFilter);
            dict.Add(Properties.Resource.F20FilterTime_10ms, F20.RCTime.RC10ms);
            dict.Add(Properties.Resource.F20FilterTime_100ms, F20.RCTime.RC100ms);
            dict.Add(Properties.Resource.F20FilterTime_500ms, F20.RCTime.RC500ms);
            return dict;
        }

	}
}
