/*
 * Adc10M drives the 10M variant of the high-speed ADC on top of Adc750. It translates between
 * generic HighSpeedAdcGain and HighSpeedAdcChannelSelection values and this device's byte register
 * codes, which it stores in the base Channel1_Gain, Channel2_Gain, Channel1_Selection and
 * Channel2_Selection members. The filter, bandwidth and lock flags live on the device side and are
 * reached by numeric value id through GetValue and SetValue. Settings snapshots pass through
 * DataSource as Adc10MStoreObject, which Load fills from XML, and Adc10MGainTypeConverter supplies
 * text labels for the gain codes.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Diagnostics;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;
using System.ComponentModel;
using System.Threading;

namespace LanvaVan.Renteria
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Adc10M : Adc750
	{
		/// <summary>
		/// Register codes written as bytes. They are not in gain order (Gain_5 is 3, after Gain_20
		/// at 2), so compare gains through the mapping methods, not by numeric value.
		/// </summary>
		public enum ADC10MGain : byte
		{
			Gain_1 = 0,
			Gain_10 = 1,
			Gain_20 = 2,
			Gain_5 = 3,
		}
		public enum ADC10MChannel1 : byte
		{
			E_Internal = 0,
			V_Ext1 = 1,
		}
		public enum ADC10MChannel2 : byte
		{
			I_Internal = 0,
			V_Ext2 = 1,
		}

		/// <summary>
		/// Value ids passed to GetValue and SetValue. HAdc10MSettings keys its property elements
		/// with these same constants, so changing a number here changes both sides.
		/// </summary>
		internal const int ValueId_10MChannel1FilterOn = 42;
		internal const int ValueId_10MChannel2FilterOn = 43;
		internal const int ValueId_10MHighBandwidthOn = 44;
		internal const int ValueId_10MAddsPerPointsLocked = 45;




		public Adc10M(FunctionCallLayer fcl)
			: base(fcl)
		{
		}
		public Adc10M(FunctionCallLayer fcl, byte deviceNum) : base(fcl, deviceNum)
		{
		}

        /// <summary>
        /// Both shorter overloads funnel into Initialize(type, initTrimDacs). This one fixes the
        /// type to Adc10M, and the next one defaults initTrimDacs to true.
        /// </summary>
        public override void Initialize(bool initTrimDacs)
        {
            Initialize(HighSpeedAdcType.Adc10M, initTrimDacs);
        }
		public override void Initialize(HighSpeedAdcType type)
		{
			Initialize(type, true);
		}

		/// <summary>
		/// Runs the base initialization first. Then, only for the Adc10M type, it raises the
		/// requested point count to MaxPoints_max, and it resets the memory pointer when the device
		/// reports adds-per-point as locked.
		/// </summary>
		public override void Initialize(HighSpeedAdcType type, bool initTrimDacs)
		{
			base.Initialize(type, initTrimDacs);

			if (type == HighSpeedAdcType.Adc10M)
			{
				NrOfDataPointsRequested = MaxPoints_max;//Set default NrOfDataPointsRequested to what can be expected, namely MaxPoints_max

				if (AddsPerPointLocked)
					ResetMemoryPointer();
			}
		}

		/// <summary>
		/// After the base interrupt, polls IsMeasuringBusy up to 100 times with 1 ms sleeps.
		/// Thread.Sleep(1) can sleep longer, so the timeout is at least about 100 ms rather than
		/// exactly that.
		/// </summary>
		public override void InterruptMeasurement()
		{
			base.InterruptMeasurement();

			int i = 0;
			for (; i < 100; i++)//wait till measuring is false or for 100 polls
			{
				if (!IsMeasuringBusy)
					break;
				Thread.Sleep(1);
			}
			// The break leaves i below 100, so i reaches 100 only when no poll saw the device
			// idle.
			if (i == 100)
				throw new Exception("Adc10M InterruptMeasurement TimeOut");
		}

		[Category("AD Conversion internal")]
		[Description("(Register) Gain setting ADC channel #1. [Gain_1, Gain_2andHalf, Gain_5, Gain_10]")]
		public ADC10MGain GainAdc1
		{
			get { return (ADC10MGain)Channel1_Gain; }
			set { Channel1_Gain = (byte)value; }
		}
        [Category("AD Conversion internal")]
        [Description("(Register) Gain setting ADC channel #2. [Gain_1, Gain_2andHalf, Gain_5, Gain_10]")]
		public ADC10MGain GainAdc2
		{
			get { return (ADC10MGain)Channel2_Gain; }
			set { Channel2_Gain = (byte)value; }
		}

        [Category("AD Conversion internal")]
		[Description("Channel setting ADC channel #1.")]
		public ADC10MChannel1 ChannelAdc1
		{
			get { return (ADC10MChannel1)Channel1_Selection; }
			set { Channel1_Selection = (byte)value; }
		}
        [Category("AD Conversion internal")]
		[Description("Channel setting ADC channel #2.")]
        [DefaultValue(true)]
		public ADC10MChannel2 ChannelAdc2
		{
			get { return (ADC10MChannel2)Channel2_Selection; }
			set { Channel2_Selection = (byte)value; }
		}

        [Category("AD Conversion")]
		[DefaultValue(true)]
		[Description("Gain setting ADC channel #1.")]
		public override HighSpeedAdcGain GainAdcChannel1
		{
			get { return RegisterGainToGain(GainAdc1); }
			set { GainAdc1 = GainToRegisterGain(value); }
		}

        [Category("AD Conversion")]
		[DefaultValue(true)]
		[Description("Gain setting ADC channel #2.")]
		public override HighSpeedAdcGain GainAdcChannel2
		{
			get { return RegisterGainToGain(GainAdc2); }
			set { GainAdc2 = GainToRegisterGain(value); }
		}

		/// <summary>
		/// Maps generic gains onto the four register codes. Gain_100 and any unlisted value are
		/// rejected with an exception.
		/// </summary>
		public static ADC10MGain GainToRegisterGain(HighSpeedAdcGain gain)
		{
			switch (gain)
			{
				case HighSpeedAdcGain.Gain_1: return ADC10MGain.Gain_1;
				case HighSpeedAdcGain.Gain_20: return ADC10MGain.Gain_20;
				case HighSpeedAdcGain.Gain_5: return ADC10MGain.Gain_5;
				case HighSpeedAdcGain.Gain_10: return ADC10MGain.Gain_10;
				case HighSpeedAdcGain.Gain_100: throw new Exception("Gain 100 not supported");
				default: throw new Exception("Unknown gain");
			}
		}

		private HighSpeedAdcGain RegisterGainToGain(ADC10MGain gain)
		{
			switch (gain)
			{
				case ADC10MGain.Gain_1: return HighSpeedAdcGain.Gain_1;
				case ADC10MGain.Gain_20: return HighSpeedAdcGain.Gain_20;
				case ADC10MGain.Gain_5: return HighSpeedAdcGain.Gain_5;
				case ADC10MGain.Gain_10: return HighSpeedAdcGain.Gain_10;
				default: throw new Exception("Unknown gain");
			}
		}

        [Category("AD Conversion")]
		[DefaultValue(true)]
		[Description("Channel setting ADC channel #1.")]
		public override HighSpeedAdcChannelSelection SelectionAdcChannel1
		{
			get { return RegisterSelectionToSelection1(ChannelAdc1); }
			set { ChannelAdc1 = SelectionToRegisterSelection1(value); }
		}

		[Category("AD Conversion")]
		[DefaultValue(true)]
		[Description("Channel setting ADC channel #2.")]
		public override HighSpeedAdcChannelSelection SelectionAdcChannel2
		{
			get { return RegisterSelectionToSelection2(ChannelAdc2); }
			set { ChannelAdc2 = SelectionToRegisterSelection2(value); }
		}



		[DefaultValue(true), Category("AD Conversion"),
			Description("Switch filter on of ADC channel #1.")]
		public bool FilterChannel1
		{
			// No local field backs this. Each get and set is a GetValue or SetValue call with the
			// channel's value id.
			get { return GetValue(ValueId_10MChannel1FilterOn).boolVal; }
			set { SetValue(ValueId_10MChannel1FilterOn, new EmbValue(value)); }
		}

		[DefaultValue(true),
				Category("AD Conversion"),
				Description("Switch filter on of ADC channel #2.")]
		public bool FilterChannel2
		{
			get { return GetValue(ValueId_10MChannel2FilterOn).boolVal; }
			set { SetValue(ValueId_10MChannel2FilterOn, new EmbValue(value)); }
		}

		[DefaultValue(false), Category("AD Conversion"),
				Description("Switch high bandwidth on of ADC.")]
		public bool HighBandwidth
		{
			get { return GetValue(ValueId_10MHighBandwidthOn).boolVal; }
			set { SetValue(ValueId_10MHighBandwidthOn, new EmbValue(value)); }
		}

		/// <summary>
		/// frequency is not used, so the cap depends only on the requested count and on
		/// AdcAddsPerPoint ordering. For example, Adds_2048 or Adds_4096 become Adds_1024, while
		/// Adds_0512 passes through unchanged; this matches the converter, which has no frequency
		/// entry above Adds_1024.
		/// </summary>
		public override AdcAddsPerPoint GetMaxAddsPerPoint(double frequency, AdcAddsPerPoint addsPerPoint)
		{
			if (addsPerPoint >= AdcAddsPerPoint.Adds_2048)
				return AdcAddsPerPoint.Adds_1024;
			return addsPerPoint;
		}


		[DefaultValue(false),
			Description("Check if the AddsPerPoints setting is locked")]
		public bool AddsPerPointLocked
		{
			get { return GetValue(ValueId_10MAddsPerPointsLocked).boolVal; }
		}



		/// <summary>
		/// Maps channel 1 register codes back to generic selections, and unknown codes throw.
		/// </summary>
		private HighSpeedAdcChannelSelection RegisterSelectionToSelection1(ADC10MChannel1 setting)
		{
			switch (setting)
			{
				case ADC10MChannel1.E_Internal:
					return HighSpeedAdcChannelSelection.InternalE;
				case ADC10MChannel1.V_Ext1:
					return HighSpeedAdcChannelSelection.ExternalV1;
				default:
					throw new Exception("Unknown value");
			}
		}

		private HighSpeedAdcChannelSelection RegisterSelectionToSelection2(ADC10MChannel2 setting)
		{
			switch (setting)
			{
				case ADC10MChannel2.I_Internal:
					return HighSpeedAdcChannelSelection.InternalI;
				case ADC10MChannel2.V_Ext2:
					return HighSpeedAdcChannelSelection.ExternalV2;
				default:
					throw new Exception("Unknown value");
			}
		}

		private ADC10MChannel1 SelectionToRegisterSelection1(HighSpeedAdcChannelSelection setting)
		{
			switch (setting)
			{
				case HighSpeedAdcChannelSelection.InternalE:
					return ADC10MChannel1.E_Internal;
				case HighSpeedAdcChannelSelection.ExternalV1:
					return ADC10MChannel1.V_Ext1;
				default:
					throw new Exception("Not supported for this channel");
			}
		}

		private ADC10MChannel2 SelectionToRegisterSelection2(HighSpeedAdcChannelSelection setting)
		{
			switch (setting)
			{
				case HighSpeedAdcChannelSelection.InternalI:
					return ADC10MChannel2.I_Internal;
				case HighSpeedAdcChannelSelection.ExternalV2:
					return ADC10MChannel2.V_Ext2;
				default:
					throw new Exception("Not supported for this channel");
			}
		}

		[Browsable(false)]
		public override AdcStoreObject DataSource
		{
			// Each get builds a new Adc10MStoreObject from the current state. Set passes this
			// instance to the object's RestoreSettings, so assigning a snapshot applies it here.
			get { return new Adc10MStoreObject(this); }
			set { value.RestoreSettings(this); }
		}

        public override void Load(string fileName)
        {
            Load(this, fileName);
        }
        /// <summary>
        /// Opens the file read-only and deserializes it. Any failure, including a missing file or
        /// malformed XML, is rethrown as ApkException with the original as the inner exception, and
        /// the stream is closed in every case.
        /// </summary>
        public static void Load(Adc10M adc10M, string fileName)
        {
            System.IO.FileStream fileStream = null;
            try
            {
                fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                Load(adc10M, fileStream);
            }
            catch (Exception ex)
            {
                throw new ApkException("Settings cannot be deserialized. ", ex);
            }
            finally
            {
                if (fileStream != null)
                    fileStream.Close();
            }
        }
        /// <summary>
        /// The XML must have an Adc10MStoreObject root. The result goes through the DataSource
        /// setter, which restores the settings on adc10M.
        /// </summary>
        protected static void Load(Adc10M adc10M, System.IO.Stream stream)
        {
            System.Xml.Serialization.XmlSerializer xmlSer = new System.Xml.Serialization.XmlSerializer(typeof(Adc10MStoreObject));
            adc10M.DataSource = (Adc10MStoreObject)xmlSer.Deserialize(stream);
        }



		/// <summary>
		/// Uses the same minimum frequency as HAdc10M.GetSettingsConverter and the converter's
		/// parameterless constructor.
		/// </summary>
		public static HighSpeedSettingsConverter GetHighSpeedSettingsConverter()
		{
			return new Adc10MSettingsConverter(91.554);
		}
	}

	/// <summary>
	/// Adds the display labels "1", "5", "10" and "20" to the base dictionary. Dictionary.Add
	/// throws if the base already holds any of these keys.
	/// </summary>
	public class Adc10MGainTypeConverter : EnumTypeConverter<Adc10M.ADC10MGain>
	{
		protected override Dictionary<string, Adc10M.ADC10MGain> GetDictionary()
		{
			Dictionary<string, Adc10M.ADC10MGain> ret = base.GetDictionary();
			ret.Add("1", Adc10M.ADC10MGain.Gain_1);
			ret.Add("5", Adc10M.ADC10MGain.Gain_5);
			ret.Add("10", Adc10M.ADC10MGain.Gain_10);
			ret.Add("20", Adc10M.ADC10MGain.Gain_20);
			return ret;
		}
	}
}
