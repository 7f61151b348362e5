/*
 * Adds integrator controls to the FI20 base. Each property reads or writes one ValueId through the
 * inherited GetValue and SetValue, using the EmbValue member that fits its width: WordValue,
 * BooleanValue or DoubleValue. I20IntegratorTimeTypeConverter pairs localized texts with the six
 * IntegrationTimeDef values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;
namespace LanvaVan.Renteria
{
	[TypeConverter(typeof(ExpandableObjectConverter))]

	public class I20 : FI20
	{
		public I20( FunctionCallLayer fcl ) : base( fcl )
		{
		}

		/// <summary>
		/// The firmware takes the ordinal, so Hold must stay 0, I10s 1, I1s 2, I100ms 3 and I10ms
		/// 4; Time20_48 (20.48 ms, the integration procedure's) follows as 5.
		/// </summary>
		[TypeConverter(typeof(I20IntegratorTimeTypeConverter))]
		public enum IntegrationTimeDef : ushort
		{
			Hold = 0,
			I10s,
			I1s,
			I100ms,
			I10ms,
			Time20_48,
		}
		public IntegrationTimeDef IntegrationTime
		{
			get
			{
				// WordValue is cast straight to the enum, so a word above 5 comes back as an
				// unnamed value.
				return (IntegrationTimeDef)GetValue( (short)ValueId.FI20_GetSet_IntegratorControl ).WordValue;
			}
			set
			{
				// The value passes through ushort to int, so the ordinal is sent as an int; for
				// example, I100ms goes out as 3.
				SetValue( (short)ValueId.FI20_GetSet_IntegratorControl, (int)(ushort)value );
			}
		}

		public void Reset()
		{
			// Writes byte 1 to FI20_Set_IntegratorReset, an id that has no getter in this class.
			SetValue((short)ValueId.FI20_Set_IntegratorReset,(byte)1);
		}

		public bool Discharge
		{
			get
			{
				return GetValue((short)ValueId.FI20_GetSet_Discharge ).BooleanValue;
			}
			set
			{
				SetValue((short)ValueId.FI20_GetSet_Discharge, value);
			}

		}

		public double Drift
		{
			get
			{
				return GetValue((short)ValueId.FI20_GetSet_IntegratorDrift ).DoubleValue;
			}
			set
			{
				SetValue((short)ValueId.FI20_GetSet_IntegratorDrift, new EmbValue(value));
			}
		}

		public UInt16 ADChannel
		{
			set
			{
				// Only a setter exists; it widens the UInt16 to int before the write.
				SetValue((short)ValueId.FI20_GetSet_ADChannel, (int)value);
			}
		}

		public UInt16 ResetDelayTime
		{
			get
			{
				return GetValue((short)ValueId.FI20_GetSet_ResetDelay ).WordValue;
			}
			set
			{
				SetValue((short)ValueId.FI20_GetSet_ResetDelay, (int)value);
			}
		}
	}
	public class I20IntegratorTimeTypeConverter : EnumTypeConverter<I20.IntegrationTimeDef>
	{
        protected override System.Collections.Generic.Dictionary<string, I20.IntegrationTimeDef> GetDictionary()
        {
            Dictionary<string, I20.IntegrationTimeDef> dict = base.GetDictionary();
            // Six texts for six values; Add throws on a repeated key, so the resource strings must
            // all differ.
            dict.Add(Properties.Resource.I20IntegrationTime_10ms, I20.IntegrationTimeDef.I10ms);
            dict.Add(Properties.Resource.I20IntegrationTime_100ms, I20.IntegrationTimeDef.I100ms);
            dict.Add(Properties.Resource.I20IntegrationTime_1S, I20.IntegrationTimeDef.I1s);
            dict.Add(Properties.Resource.I20IntegrationTime_20_48ms, I20.IntegrationTimeDef.Time20_48);
            dict.Add(Properties.Resource.I20IntegrationTime_10S, I20.IntegrationTimeDef.I10s);
            dict.Add(Properties.Resource.I20IntegrationTime_Hold, I20.IntegrationTimeDef.Hold);
            return dict;
        }

	}
}
