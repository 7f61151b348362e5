/*
 * Holds high-speed ADC settings as a property bag whose typed properties read and write
 * HPropertyElement values at fixed HostList positions given by the constants at the top. Setting
 * Adc750ConvSpeed fans out into the three frequency elements, and the SetGainChannel selector
 * methods copy a selector's driver-side gain and channel ints into the per-channel elements.
 * Settings can be filled from an Adc750 device property by property, or from another settings
 * object element by element, matched by element Index. Derived classes supply the typed gain and
 * channel selectors.
 */
namespace LanvaVan.Renteria
{
	using System;
    using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing.Design;

	/// <summary>
	/// HighSpeedAdcSettings
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	[Editor(typeof(HighSpeedAdcEditorDataSourceTypeEditor), typeof(UITypeEditor))]
	[Description("Gain, channel and advanced settings for the highspeed ADC.")] 
	[DisplayName("ADC settings")]	
	public abstract class HighSpeedAdcSettings : HPropertyBag
	{
		/// <summary>
		/// These are positions in HostList used by the property accessors; the gain and channel
		/// positions are protected so that derived classes can reach the same elements.
		/// </summary>
		private const int lowConvFreq = 0;
		private const int highConvFreq = 1;
		private const int highFreq = 2;
		private const int scangenControl = 3;
		private const int addsPerPoint = 4;
		private const int dataMemoryRead = 5;
		protected const int gainAdc1 = 6;
		protected const int gainAdc2 = 7;
		protected const int channelAdc1 = 8;
		protected const int channelAdc2 = 9;
		private const int softReg = 10;

		#region Abstracts
		public abstract GainChannelSelector<GainChannelSelector.Channel1SelectUser> GetGainChannel1Selector();
		public abstract GainChannelSelector<GainChannelSelector.Channel2SelectUser> GetGainChannel2Selector();
		#endregion

		/// <summary>
		/// Only the Adc750ConvSpeed setter writes the divisors into the elements, so this initial
		/// value is not written into them.
		/// </summary>
		private Adc750ConvSpeed _adc750ConvSpeed = new Adc750ConvSpeed(100);

		/// <summary>
		/// HighSpeedAdcSettings constructor
		/// </summary>
		protected HighSpeedAdcSettings()
		{
            // The accessors read HostList by position 0 to 10, so this constructor adds eleven
            // elements, and their order matters.
            Add(new HPropertyElement(highFreq, new EmbValue((UInt16)0)));
			Add(new HPropertyElement(scangenControl, new EmbValue((byte)0)));
			Add(new HPropertyElement(11, new EmbValue(true)));
			Add(new HPropertyElement(15, new EmbValue(true)));
            Add(new HPropertyElement(addsPerPoint, new EmbValue((byte)0)));
			Add(new HPropertyElement(21, new EmbValue(false)));
            Add(new HPropertyElement(dataMemoryRead, new EmbValue((byte)0)));
            Add(new HPropertyElement(gainAdc1, new EmbValue((byte)0)));          
			Add(new HPropertyElement(33, new EmbValue((byte)0))); 
            Add(new HPropertyElement(34, new EmbValue((byte)0)));          
            Add(new HPropertyElement(channelAdc2, new EmbValue((byte)0))); 
		}
		
		#region Properties

        /// <summary>
        /// Setting this also writes LowDiv, HighDiv and HighFrequency into LowConvFreq,
        /// HighConvFreq and HighFreq; the getter returns the stored object without reading those
        /// elements back.
        /// </summary>
        public Adc750ConvSpeed Adc750ConvSpeed
        {
            get
            {
                return _adc750ConvSpeed;
            }
            set
            {
                _adc750ConvSpeed = value;
                LowConvFreq = _adc750ConvSpeed.LowDiv;
                HighConvFreq = _adc750ConvSpeed.HighDiv;
                HighFreq = _adc750ConvSpeed.HighFrequency;
            }
        }

        /// <summary>
        /// Adds these twelve property names to the hide list before the base adds its own names.
        /// </summary>
        protected override void GetPropertiesToHide(List<string> propertiesToHide)
        {
            propertiesToHide.Add("Adc750ConvSpeed");
            propertiesToHide.Add("Channel1Selection");
            propertiesToHide.Add("Channel2Selection");
            propertiesToHide.Add("Channel1Gain");
            propertiesToHide.Add("Channel2Gain");
            propertiesToHide.Add("SoftReg");
            propertiesToHide.Add("AddsPerPoint");
            propertiesToHide.Add("DataMemoryRead");
            propertiesToHide.Add("ScangenControl");
            propertiesToHide.Add("HighFreq");
            propertiesToHide.Add("HighConvFreq");
            propertiesToHide.Add("LowConvFreq");
            base.GetPropertiesToHide(propertiesToHide);
        }

        /// <summary>
        /// Each accessor replaces the element's Value with a new EmbValue built from the property's
        /// type, and reads back the matching typed field.
        /// </summary>
        public UInt16 LowConvFreq
		{
			get
			{
                return ((HPropertyElement)HostList[lowConvFreq]).Value.wordVal;
			}
			set
			{
                ((HPropertyElement)HostList[lowConvFreq]).Value = new  EmbValue(value);
			}
		}

		public byte HighConvFreq
		{
			get
			{
				return ((HPropertyElement)HostList[highConvFreq]).Value.byteVal;
			}
			set
			{
				((HPropertyElement)HostList[highConvFreq]).Value = new EmbValue(value);
			}
		}

		/// <summary>
		/// High or low base conversion frequency select flag. Together with multiplication factor determines converting speed
		/// </summary>
        public bool HighFreq
		{
			get
			{
                return ((HPropertyElement)HostList[highFreq]).Value.boolVal;
			}
			set
			{
                ((HPropertyElement)HostList[highFreq]).Value = new EmbValue(value);
			}
		}

		/// <summary>
		/// Software flag for support of automatic interval (continuous conversion) mode
		/// </summary>
		public bool ScangenControl
		{
			get
			{
				return ((HPropertyElement)HostList[scangenControl]).Value.boolVal;
			}
			set
			{
				((HPropertyElement)HostList[scangenControl]).Value = new EmbValue(value);
			}
		}

		/// <summary>
		/// Data Memory Read Flag
		/// </summary>
		public bool DataMemoryRead
		{
			get
			{
				return ((HPropertyElement)HostList[dataMemoryRead]).Value.boolVal;
			}
			set
			{
				((HPropertyElement)HostList[dataMemoryRead]).Value = new EmbValue(value);
			}
		}

		public Adc750.AdcAddsPerPoint AddsPerPoint
		{
			get
			{
                return (Adc750.AdcAddsPerPoint)((HPropertyElement)HostList[addsPerPoint]).Value.byteVal;
			}
			set
			{
                ((HPropertyElement)HostList[addsPerPoint]).Value = new EmbValue((byte)value);
			}
		}

		/// <summary>
		/// Convert.ToByte in the setter throws OverflowException for values outside 0 to 255, and
		/// the getter widens the stored byte back to int.
		/// </summary>
		[TypeConverter(typeof(HighspeedSettingsGainTypeConverter))]
        public virtual int Channel1Gain
        {
            get
            {
                return Convert.ToInt32(((HPropertyElement)HostList[gainAdc1]).Value.byteVal);
            }
            set
            {
                ((HPropertyElement)HostList[gainAdc1]).Value = new EmbValue(Convert.ToByte(value));
            }
        }
        
		[TypeConverter(typeof(HighspeedSettingsChannel1TypeConverter))]
		public virtual int Channel1Selection
		{
			get
			{
                return Convert.ToInt32(((HPropertyElement)HostList[channelAdc1]).Value.byteVal);
			}
			set
			{
                ((HPropertyElement)HostList[channelAdc1]).Value = new EmbValue(Convert.ToByte(value));
			}
		}

		/// <summary>
		/// Copies the driver-side ints, so a selector changed on the user side must have
		/// CalculateDriverSettings run first, or stale driver values are stored.
		/// </summary>
		public void SetGainChannel1Selector(GainChannelSelector gcs)
		{
			Channel1Gain = gcs.DriverGain;
			Channel1Selection = gcs.DriverChannel;
		}

		public void SetGainChannel2Selector(GainChannelSelector gcs)
		{
			Channel2Gain = gcs.DriverGain;
			Channel2Selection = gcs.DriverChannel;
		}

		[TypeConverter(typeof(HighspeedSettingsGainTypeConverter))]
        public virtual int Channel2Gain
        {
            get
            { 
                return Convert.ToInt32(((HPropertyElement)HostList[gainAdc2]).Value.byteVal);
            }
            set
            {
                ((HPropertyElement)HostList[gainAdc2]).Value = new EmbValue(Convert.ToByte(value));      
            }
        }

		[TypeConverter(typeof(HighspeedSettingsChannel2TypeConverter))]
        public virtual int Channel2Selection
		{
            get
			{
				return Convert.ToInt32(((HPropertyElement)HostList[channelAdc2]).Value.byteVal);
			}
			set
			{
				((HPropertyElement)HostList[channelAdc2]).Value = new EmbValue(Convert.ToByte(value));
			}
		}
		
        public byte SoftReg
        {
            get
		    {
                return Convert.ToByte(((HPropertyElement)HostList[softReg]).Value.byteVal);
            }

            set
		    {
			    if (softReg >= HostList.Count)
			    {
                    Add(new HPropertyElement(9, new EmbValue((byte)0)));
			    }
			    ((HPropertyElement)HostList[softReg]).Value = new EmbValue(Convert.ToByte(value));
            }
		}

		#endregion

        /// <summary>
        /// Assigns the conversion speed first through its setter, which also fills the three
        /// frequency elements; DataMemoryRead is not copied and keeps its current value.
        /// </summary>
        public virtual void CopySettingsFrom(Adc750 highSpeedAdc)
        {
            Adc750ConvSpeed = highSpeedAdc.ConversionSpeed;
            AddsPerPoint = highSpeedAdc.AddsPerPoint;
            Channel1Selection = highSpeedAdc.Channel1_Selection;
            Channel2Selection = highSpeedAdc.Channel2_Selection;
            Channel1Gain = highSpeedAdc.Channel1_Gain;
            Channel2Gain = highSpeedAdc.Channel2_Gain;
            ScangenControl = highSpeedAdc.ScanGenControl;
            SoftReg = highSpeedAdc.SoftReg;
        }
        /// <summary>
        /// Copies properties from another HighSpeedAdcSettings device.
        /// </summary>
        /// <remarks>
        /// This method is very high-level, i.e. no work is done on the low-level representation.
        /// </remarks>
        public virtual void CopySettingsFrom(HighSpeedAdcSettings highSpeedAdcSettings)
        {
            // Matches elements by Index, not by position: source elements with no match are
            // skipped, target elements missing from the source keep their values, and the
            // _adc750ConvSpeed object is not copied.
            foreach (HPropertyElement elem in highSpeedAdcSettings.HostList)
            {
                HPropertyElement myelem = FindElement(elem.Index);
                if (myelem != null)
                {
                    myelem.Value = elem.Value;
                }
            }
        }
        /// <summary>
        /// Searches linearly and returns the first element with that Index, or null when none has
        /// it.
        /// </summary>
        private HPropertyElement FindElement(int index)
        {
            foreach (HPropertyElement elem in this.HostList)
            {
                if (elem.Index == index)
                    return elem;
            }
            return null;
        }
		
		/// <summary>
		/// Returns a string representation of the settings
		/// </summary>
		public override string ToString()
		{
			return "Gain and channel settings";
		}

        /// <summary>
        /// Builds a new settings object from highspeedAdc's factory and then copies hsAdcSettings
        /// into it element by element.
        /// </summary>
        internal static HighSpeedAdcSettings CopyHighSpeedSettings(HAdc750 highspeedAdc, HighSpeedAdcSettings hsAdcSettings)
        { 
            HighSpeedAdcSettings newHsAdcSettings = highspeedAdc.CreateHighSpeedSettings();
            newHsAdcSettings.CopySettingsFrom(hsAdcSettings);
            return newHsAdcSettings;
        }
	}
}
