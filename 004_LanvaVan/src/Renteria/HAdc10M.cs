/*
 * HAdc10M is the host-side wrapper for the 10M ADC. It creates an Adc10M as its embedded object,
 * reports the device limits, and supplies the matching settings converter and HAdc10MSettings.
 * HAdc10MSettings holds the three filter and bandwidth flags as property elements keyed by
 * Adc10M's value ids, and it exposes the base channel and gain bytes through Adc10M's register
 * enums.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization.Formatters.Soap;
using System.Xml.Serialization;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
	[Serializable()]
	[DefaultPropertyAttribute("HAdc10M")]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class HAdc10M : HAdc750
	{
		public HAdc10M(int index) : base(index)
		{
		}

		public HAdc10M()
			: this(0)
		{
		}

		protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
		{
			// The Adc10M property casts the embedded object back with as, so it yields the device
			// only because this factory returns an Adc10M.
			return new Adc10M(fcl);
		}

		[Category("Embedded")]
		[DefaultValue(true)]
		[Description("Adc10M")]
		public Adc10M Adc10M
		{
			get { return EObjectBase as Adc10M; }
		}

		protected override void OnInitialize()
		{
			Adc10M.Initialize();
		}

		public override bool IsAvailable()
		{
			return IsAvailable(7);
		}

		public override RenteriaModule RenteriaModule
		{
			get { return RenteriaModule.ADC10M; }
		}

		public override double MaxConversionFrequency
		{
			// Equals the Adds_0001 entry in Adc10MSettingsConverter.MaxAdFrequencyForAddition.
			get { return 1e7; }
		}


		public override string ToString()
		{
			return "HAdc10M";
		}

		public override HighSpeedSettingsConverter GetSettingsConverter()
		{
			return new Adc10MSettingsConverter(91.554);
		}

		public override HighSpeedAdcSettings CreateHighSpeedSettings()
		{
			return new HAdc10MSettings();
		}

		public override ushort MaxAdWord
		{
			get { return 65532; }
		}

		public override int MaxPointsMemory
		{
			// 1048576 is 2^20 points.
			get { return 1048576; }
		}
	}

	[Serializable]
	public class HAdc10MSettings : HighSpeedAdcSettings
	{
		private const int channel1FilterOn = 11;
		private const int channel2FilterOn = 12;
		private const int highBandwidthOn = 13;

		/// <summary>
		/// The three flags start false, the channels default to the internal inputs, and both gains
		/// default to register code Gain_1.
		/// </summary>
		public HAdc10MSettings()
		{
			Add(new HPropertyElement(Adc10M.ValueId_10MChannel1FilterOn, new EmbValue(false)));
			Add(new HPropertyElement(Adc10M.ValueId_10MChannel2FilterOn, new EmbValue(false)));
			Add(new HPropertyElement(Adc10M.ValueId_10MHighBandwidthOn, new EmbValue(false)));

			Adc10MChannelAdc1 = Adc10M.ADC10MChannel1.E_Internal;
			Adc10MChannelAdc2 = Adc10M.ADC10MChannel2.I_Internal;
			Adc10MGainAdc1 = Adc10M.ADC10MGain.Gain_1;
			Adc10MGainAdc2 = Adc10M.ADC10MGain.Gain_1;
		}

		protected override void GetPropertiesToHide(List<string> propertiesToHide)
		{
			// Hides the register-level enum properties, then lets the base add its own entries.
			propertiesToHide.Add("Adc10MChannelAdc1");
			propertiesToHide.Add("Adc10MChannelAdc2");
			propertiesToHide.Add("Adc10MGainAdc1");
			propertiesToHide.Add("Adc10MGainAdc2");
			base.GetPropertiesToHide(propertiesToHide);
		}

		public override GainChannelSelector<GainChannelSelector.Channel1SelectUser> GetGainChannel1Selector()
		{
			// Adc10MSettingsConverter.CalculateGainChannel1 casts this result to
			// Adc10MGainChannel1Selector, so it must stay that concrete type.
			return new Adc10MGainChannel1Selector(Channel1Selection, Channel1Gain);
		}

		public Adc10M.ADC10MGain Adc10MGainAdc1
		{
			get { return (Adc10M.ADC10MGain)Channel1Gain; }
			set { Channel1Gain = Convert.ToByte(value); }
		}

		public Adc10M.ADC10MChannel1 Adc10MChannelAdc1
		{
			get { return (Adc10M.ADC10MChannel1)Channel1Selection; }
			set { Channel1Selection = Convert.ToByte(value); }
		}

		public override GainChannelSelector<GainChannelSelector.Channel2SelectUser> GetGainChannel2Selector()
		{
			return new Adc10MGainChannel2Selector(Channel2Selection, Channel2Gain);
		}


		public Adc10M.ADC10MGain Adc10MGainAdc2
		{
			get { return (Adc10M.ADC10MGain)Channel2Gain; }
			set { Channel2Gain = Convert.ToByte(value); }
		}

		public Adc10M.ADC10MChannel2 Adc10MChannelAdc2
		{
			get { return (Adc10M.ADC10MChannel2)Channel2Selection; }
			set { Channel2Selection = Convert.ToByte(value); }
		}

		public bool FilterChannel1On
		{
			// Reads by position in HostList (index 11, and 12 and 13 below), not by the value ids
			// 42 to 44 used when the elements were added.
			get { return ((HPropertyElement)HostList[channel1FilterOn]).Value.boolVal; }
			set { ((HPropertyElement)HostList[channel1FilterOn]).Value = new EmbValue(value); }
		}

		public bool FilterChannel2On
		{
			get { return ((HPropertyElement)HostList[channel2FilterOn]).Value.boolVal; }
			set { ((HPropertyElement)HostList[channel2FilterOn]).Value = new EmbValue(value); }
		}

		public bool HighBandwidthOn
		{
			get { return ((HPropertyElement)HostList[highBandwidthOn]).Value.boolVal; }
			set { ((HPropertyElement)HostList[highBandwidthOn]).Value = new EmbValue(value); }
		}
	}
}
