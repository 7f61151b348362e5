/*
 * Converts high-speed ADC gain and channel choices between the user-facing enums and the driver
 * enums of the Adc750 and Adc10M, with one selector class per converter channel. The generic base
 * keeps the driver values as plain ints in the inherited DriverChannel and DriverGain, and it
 * exposes typed views of them through DriverChannelT and DriverGainT using the subclass
 * converters. CalculateUserSettings fills UserChannel and UserGain from the driver values, and
 * CalculateDriverSettings goes the other way. The Adc750 channel 1 selector overrides both
 * directions because it realises Gain25 and Gain5 through the driver channel instead of the driver
 * gain. AllowableGains tells callers which user gains each channel accepts.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;

namespace LanvaVan.Renteria
{
	/// <summary>
	/// Each subclass supplies eight converters: int to and from the driver enums, used for storage,
	/// and driver to and from the user enums, used by the Calculate methods.
	/// </summary>
	[Serializable()]
	public abstract class GainChannelSelector<TChannelSelect, TdriverGain, TdriverChannel>
		: GainChannelSelector<TChannelSelect>
	{
		#region Converters
		protected abstract TdriverGain FromIntToDriverGain(int value);
		protected abstract int FromDriverGainToInt(TdriverGain driverGain);
		protected abstract TdriverChannel FromIntToDriverChannel(int value);
		protected abstract int FromDriverChannelToInt(TdriverChannel driverChannel);
		protected abstract GainSelectUser FromDriverToUserGain(TdriverGain driverGain);
		protected abstract TChannelSelect FromDriverToUserChannel(TdriverChannel driverChannel);
		protected abstract TdriverChannel FromUserToDriverChannel(TChannelSelect channelSelect);
        protected abstract TdriverGain FromUserToDriverGain(GainSelectUser gainSelect);
        #endregion
        protected GainChannelSelector(int driverChannel, int driverGain)
			: base(driverChannel, driverGain)
		{
		}

		/// <summary>
		/// Gives a typed view of the stored int: reading applies FromIntToDriverGain and writing
		/// stores FromDriverGainToInt, so no typed value is kept here.
		/// </summary>
		internal TdriverGain DriverGainT
		{
			get
			{
				return FromIntToDriverGain(DriverGain);
			}
			set
			{
				DriverGain = FromDriverGainToInt(value);
			}
		}

		internal TdriverChannel DriverChannelT
		{
			get
			{
				return FromIntToDriverChannel(DriverChannel);
			}
			set
			{
				DriverChannel = FromDriverChannelToInt(value);
			}
		}

		/// <summary>
		/// Converts in the driver-to-user direction; CalculateDriverSettings is its inverse.
		/// </summary>
		public override void CalculateUserSettings()
		{
			UserChannel = FromDriverToUserChannel(DriverChannelT);
			UserGain = FromDriverToUserGain(DriverGainT);
		}

		/// <summary>
		/// Converts in the user-to-driver direction and writes the channel before the gain, so a
		/// gain that the subclass converter rejects throws ArgumentException after the channel has
		/// already been updated.
		/// </summary>
		public override void CalculateDriverSettings()
		{
			DriverChannelT = FromUserToDriverChannel(UserChannel);
			DriverGainT = FromUserToDriverGain(UserGain);
		}

		public override string ToString()
		{
			// Shows the user values and then the typed driver values, each pair as [channel,gain].
			return String.Format("[{0},{1}] - [{2},{3}]", UserChannel, UserGain, DriverChannelT, DriverGainT);
		}
	}

	[Serializable()]
	public class Adc750GainChannel1Selector
		: GainChannelSelector<GainChannelSelector.Channel1SelectUser, Adc750.ADC750Gain, Adc750.ADC750Channel1>
	{
		public Adc750GainChannel1Selector(int driverChannel, int driverGain)
			: base(driverChannel, driverGain)
		{
		}

		/// <summary>
		/// Starts from stored zeros and then overwrites both ints through the typed setters.
		/// </summary>
		public Adc750GainChannel1Selector(Adc750.ADC750Channel1 driverChannel, Adc750.ADC750Gain driverGain)
			: this(0, 0)
		{
			DriverChannelT = driverChannel;
			DriverGainT = driverGain;
		}

		#region Converters
		/// <summary>
		/// Only the low 8 bits of value survive the byte cast, so 258 is read as driver gain 2.
		/// </summary>
		protected override Adc750.ADC750Gain FromIntToDriverGain(int value)
		{
			return (Adc750.ADC750Gain)(byte)value;
		}

		protected override int FromDriverGainToInt(Adc750.ADC750Gain driverGain)
		{
			return (byte)driverGain;
		}

		protected override int FromDriverChannelToInt(Adc750.ADC750Channel1 driverChannel)
		{
			return (byte)driverChannel;
		}

		protected override Adc750.ADC750Channel1 FromIntToDriverChannel(int value)
		{
			return (Adc750.ADC750Channel1)(byte)value;
		}

		/// <summary>
		/// A raw zero maps to Gain1, Gain_10 and Gain_100 map to their user counterparts, and any
		/// other driver gain maps to none; CalculateUserSettings may then replace this result based
		/// on the driver channel.
		/// </summary>
		protected override GainSelectUser FromDriverToUserGain(Adc750.ADC750Gain driverGain)
		{
			if ((byte)driverGain == 0)
				return GainSelectUser.Gain1;

			if (driverGain == Adc750.ADC750Gain.Gain_10)
				return GainSelectUser.Gain10;
			
            if (driverGain == Adc750.ADC750Gain.Gain_100)
				return GainSelectUser.Gain100;

            return GainSelectUser.none;
		}

		/// <summary>
		/// Only V_Ext1 counts as external; E_Internal, E_GainQuarter, E_GainHalf and any other
		/// value read as Internal.
		/// </summary>
		protected override Channel1SelectUser FromDriverToUserChannel(Adc750.ADC750Channel1 driverChannel)
		{
			if (driverChannel == Adc750.ADC750Channel1.V_Ext1)
				return Channel1SelectUser.External;

			return Channel1SelectUser.Internal;
		}

		/// <summary>
		/// Tests External first, so a value that is neither named user channel becomes E_Internal
		/// here, whereas the other selectors test Internal first and send such a value to their
		/// external channel.
		/// </summary>
		protected override Adc750.ADC750Channel1 FromUserToDriverChannel(Channel1SelectUser channelSelect)
		{
			if (channelSelect == Channel1SelectUser.External)
				return Adc750.ADC750Channel1.V_Ext1;
			return Adc750.ADC750Channel1.E_Internal;
		}

		/// <summary>
		/// Zero, Gain10 and Gain100 are the only user gains with a direct driver gain, and any
		/// other gain throws ArgumentException; this class's CalculateDriverSettings maps gains
		/// without calling this method.
		/// </summary>
		protected override Adc750.ADC750Gain FromUserToDriverGain(GainSelectUser gainSelect)
		{
			if ((int)gainSelect == 0)
				return Adc750.ADC750Gain.Gain_1;
            
			if (gainSelect == GainSelectUser.Gain10)
				return Adc750.ADC750Gain.Gain_10;
            
			if (gainSelect == GainSelectUser.Gain100)
				return Adc750.ADC750Gain.Gain_100;

            throw new ArgumentException("Adc750.ADC750Gain ConvertFrom invalid gainSelect");
		}

        /// <summary>
        /// Gain25 and Gain5 have no driver gain of their own and are stored as Gain_10 with the
        /// channel E_GainQuarter or E_GainHalf. Example: driver channel E_GainQuarter with gain
        /// Gain_10 first yields Internal and Gain10, and then the channel check replaces the gain
        /// with Gain25.
        /// </summary>
        public override void CalculateUserSettings()
        {
            UserChannel = FromDriverToUserChannel(DriverChannelT);
            UserGain = FromDriverToUserGain(DriverGainT);
            if (DriverChannelT == Adc750.ADC750Channel1.E_GainQuarter)
                UserGain = GainSelectUser.Gain25;
            else if (DriverChannelT == Adc750.ADC750Channel1.E_GainHalf)
                UserGain = GainSelectUser.Gain5;
        }

        /// <summary>
        /// Picks both driver values from the user gain, and then an external user channel
        /// overwrites the channel with V_Ext1. Example: External with Gain100 gives Gain_100 and
        /// V_Ext1, while Internal with Gain5 gives Gain_10 and E_GainHalf. Gain25 or Gain5 on
        /// External throws ArgumentException before anything is written, and a user gain with no
        /// case leaves the driver gain as it was.
        /// </summary>
        public override void CalculateDriverSettings()
        {
            switch (UserGain)
            {
                case GainSelectUser.Gain1:
                    DriverGainT = Adc750.ADC750Gain.Gain_1;
                    DriverChannelT = Adc750.ADC750Channel1.E_Internal;
                    break;
                case GainSelectUser.Gain10:
                    DriverGainT = Adc750.ADC750Gain.Gain_10;
                    DriverChannelT = Adc750.ADC750Channel1.E_Internal;
                    break;
                case GainSelectUser.Gain100:
                    DriverGainT = Adc750.ADC750Gain.Gain_100;
                    DriverChannelT = Adc750.ADC750Channel1.E_Internal;
                    break;
                case GainSelectUser.Gain25:
                    if (UserChannel == Channel1SelectUser.External)
                        throw new ArgumentException("Invalid channel/gain combination");
                    DriverGainT = Adc750.ADC750Gain.Gain_10;
                    DriverChannelT = Adc750.ADC750Channel1.E_GainQuarter;
                    break;
                case GainSelectUser.Gain5:
                    if (UserChannel == Channel1SelectUser.External)
                        throw new ArgumentException("Invalid channel/gain combination");
                    DriverGainT = Adc750.ADC750Gain.Gain_10;
                    DriverChannelT = Adc750.ADC750Channel1.E_GainHalf;
                    break;
            }
            if (UserChannel == Channel1SelectUser.External)
            {
                DriverChannelT = Adc750.ADC750Channel1.V_Ext1;
            } 
        }

        /// <summary>
        /// Mirrors the checks in CalculateDriverSettings: Gain25 and Gain5 are offered only for
        /// Internal, so External gets Gain1, Gain10 and Gain100.
        /// </summary>
        public override List<GainSelectUser> AllowableGains(Channel1SelectUser channelSelect)
        {
            List<GainSelectUser> result = new List<GainSelectUser>();
            result.Add(GainSelectUser.Gain1);
            if (channelSelect == Channel1SelectUser.Internal)
            {
                result.Add(GainSelectUser.Gain25);
                result.Add(GainSelectUser.Gain5);
            }
            result.Add(GainSelectUser.Gain10);
            result.Add(GainSelectUser.Gain100);
            return result;
        }

        protected override int ChannelNumber
        {
            get
            {
                return 1;
            }
        }
        #endregion
    }

    /// <summary>
    /// Channel 2 of the Adc750 relies on the generic Calculate methods, so CalculateDriverSettings
    /// throws ArgumentException for any user gain that FromUserToDriverGain does not accept.
    /// </summary>
    [Serializable()]
    public class Adc750GainChannel2Selector
        : GainChannelSelector<GainChannelSelector.Channel2SelectUser, Adc750.ADC750Gain, Adc750.ADC750Channel2>
    {
        public Adc750GainChannel2Selector(int driverChannel, int driverGain)
            : base(driverChannel, driverGain)
        {
        }

        protected override int ChannelNumber
        {
            get
            {
                return 2;
            }
        }

        #region Converters
        protected override Adc750.ADC750Gain FromIntToDriverGain(int value)
        {
            return (Adc750.ADC750Gain)(byte)value;
        }

        protected override int FromDriverGainToInt(Adc750.ADC750Gain driverGain)
        {
            return (byte)driverGain;
        }

        protected override int FromDriverChannelToInt(Adc750.ADC750Channel2 driverChannel)
        {
            return (byte)driverChannel;
        }

        protected override Adc750.ADC750Channel2 FromIntToDriverChannel(int value)
        {
            return (Adc750.ADC750Channel2)(byte)value;
        }

        protected override GainSelectUser FromDriverToUserGain(Adc750.ADC750Gain driverGain)
        {
            if ((byte)driverGain == 0)
                return GainSelectUser.Gain1;

            if (driverGain == Adc750.ADC750Gain.Gain_10)
                return GainSelectUser.Gain10;

            if (driverGain == Adc750.ADC750Gain.Gain_100)
                return GainSelectUser.Gain100;

            return GainSelectUser.none;
        }

        protected override Channel2SelectUser FromDriverToUserChannel(Adc750.ADC750Channel2 driverChannel)
        {
            if (driverChannel == Adc750.ADC750Channel2.V_Ext2)
                return Channel2SelectUser.External;

            return Channel2SelectUser.Internal;
        }

        /// <summary>
        /// Internal maps to I_Internal, and every other value maps to V_Ext2.
        /// </summary>
        protected override Adc750.ADC750Channel2 FromUserToDriverChannel(Channel2SelectUser channelSelect)
        {
            if (channelSelect == Channel2SelectUser.Internal)
                return Adc750.ADC750Channel2.I_Internal;
            return Adc750.ADC750Channel2.V_Ext2;
        }

        protected override Adc750.ADC750Gain FromUserToDriverGain(GainSelectUser gainSelect)
        {
            if ((int)gainSelect == 0)
                return Adc750.ADC750Gain.Gain_1;

            if (gainSelect == GainSelectUser.Gain10)
                return Adc750.ADC750Gain.Gain_10;

            if (gainSelect == GainSelectUser.Gain100)
                return Adc750.ADC750Gain.Gain_100;

            throw new ArgumentException("Adc750.ADC750Gain ConvertFrom invalid gainSelect");
        }
        /// <summary>
        /// Returns the same three gains for both channel choices; the argument is ignored.
        /// </summary>
        public override List<GainSelectUser> AllowableGains(Channel2SelectUser channelSelect)
        {
            return new List<GainSelectUser>(new GainSelectUser[] { GainSelectUser.Gain1, GainSelectUser.Gain10, GainSelectUser.Gain100 });
        }
        #endregion
    }

    /// <summary>
    /// Adc10M channel 1 maps four gains directly and has no channel-based gains, so the generic
    /// Calculate methods are enough.
    /// </summary>
    [Serializable()]
    public class Adc10MGainChannel1Selector
        : GainChannelSelector<GainChannelSelector.Channel1SelectUser, Adc10M.ADC10MGain, Adc10M.ADC10MChannel1>
    {
        public Adc10MGainChannel1Selector(int driverChannel, int driverGain)
            : base(driverChannel, driverGain)
        {
        }

        protected override int ChannelNumber
        {
            get
            {
                return 1;
            }
        }

        #region Converters
        protected override Adc10M.ADC10MGain FromIntToDriverGain(int value)
        {
            return (Adc10M.ADC10MGain)(byte)value;
        }

        protected override int FromDriverGainToInt(Adc10M.ADC10MGain driverGain)
        {
            return (byte)driverGain;
        }

        protected override int FromDriverChannelToInt(Adc10M.ADC10MChannel1 driverChannel)
        {
            return (byte)driverChannel;
        }

        protected override Adc10M.ADC10MChannel1 FromIntToDriverChannel(int value)
        {
            return (Adc10M.ADC10MChannel1)(byte)value;
        }

        /// <summary>
        /// Unrecognised driver gains become none instead of throwing, so a stored raw value outside
        /// the enum can still be converted to user settings.
        /// </summary>
        protected override GainSelectUser FromDriverToUserGain(Adc10M.ADC10MGain driverGain)
        {
            if ((byte)driverGain == 0)
                return GainSelectUser.Gain1;
            
            if (driverGain == Adc10M.ADC10MGain.Gain_20)
                return GainSelectUser.Gain20;

            if (driverGain == Adc10M.ADC10MGain.Gain_5)
                return GainSelectUser.Gain5;

            if (driverGain == Adc10M.ADC10MGain.Gain_10)
                return GainSelectUser.Gain10;

            return GainSelectUser.none;
        }

        protected override Channel1SelectUser FromDriverToUserChannel(Adc10M.ADC10MChannel1 driverChannel)
        {
            if (driverChannel == Adc10M.ADC10MChannel1.V_Ext1)
                return Channel1SelectUser.External;

            return Channel1SelectUser.Internal;
        }

        protected override Adc10M.ADC10MChannel1 FromUserToDriverChannel(Channel1SelectUser channelSelect)
        {
            if (channelSelect == Channel1SelectUser.Internal)
                return Adc10M.ADC10MChannel1.E_Internal;
            return Adc10M.ADC10MChannel1.V_Ext1;
        }

        /// <summary>
        /// Accepts the zero user gain, Gain20, Gain5 and Gain10; any other user gain throws
        /// ArgumentException.
        /// </summary>
        protected override Adc10M.ADC10MGain FromUserToDriverGain(GainSelectUser gainSelect)
        {
            if ((int)gainSelect == 0)
                return Adc10M.ADC10MGain.Gain_1;
            
            if (gainSelect == GainSelectUser.Gain20)
                return Adc10M.ADC10MGain.Gain_20;
           
            if (gainSelect == GainSelectUser.Gain5)
                return Adc10M.ADC10MGain.Gain_5;
           
            if (gainSelect == GainSelectUser.Gain10)
                return Adc10M.ADC10MGain.Gain_10;

            throw new ArgumentException("Adc10M.ADC10MGain ConvertFrom invalid gainSelect");
        }
        /// <summary>
        /// Offers the same four gains for both channels, matching the named gains that
        /// FromUserToDriverGain checks.
        /// </summary>
        public override List<GainSelectUser> AllowableGains(Channel1SelectUser channelSelect)
        {
            return new List<GainSelectUser>(new GainSelectUser[] { GainSelectUser.Gain1, GainSelectUser.Gain5, GainSelectUser.Gain10, GainSelectUser.Gain20 });
        }

        #endregion
    }

    /// <summary>
    /// Adc10M channel 2 uses the same gain mapping as channel 1 and differs only in its channel
    /// enum and ChannelNumber.
    /// </summary>
    [Serializable()]
    public class Adc10MGainChannel2Selector : GainChannelSelector<GainChannelSelector.Channel2SelectUser, Adc10M.ADC10MGain, Adc10M.ADC10MChannel2>
    {
        public Adc10MGainChannel2Selector(int driverChannel, int driverGain)
            : base(driverChannel, driverGain)
        {
        }

        protected override int ChannelNumber
        {
            get
            {
                return 2;
            }
        }

        #region Converters
        protected override Adc10M.ADC10MGain FromIntToDriverGain(int value)
        {
            return (Adc10M.ADC10MGain)(byte)value;
        }

        protected override int FromDriverGainToInt(Adc10M.ADC10MGain driverGain)
        {
            return (byte)driverGain;
        }

        protected override int FromDriverChannelToInt(Adc10M.ADC10MChannel2 driverChannel)
        {
            return (byte)driverChannel;
        }

        protected override Adc10M.ADC10MChannel2 FromIntToDriverChannel(int value)
        {
            return (Adc10M.ADC10MChannel2)(byte)value;
        }

        protected override GainSelectUser FromDriverToUserGain(Adc10M.ADC10MGain driverGain)
        {
            if ((byte)driverGain == 0)
                return GainSelectUser.Gain1;
            
            if (driverGain == Adc10M.ADC10MGain.Gain_20)
                return GainSelectUser.Gain20;
           
            if (driverGain == Adc10M.ADC10MGain.Gain_5)
                return GainSelectUser.Gain5;
           
            if (driverGain == Adc10M.ADC10MGain.Gain_10)
                return GainSelectUser.Gain10;

            return GainSelectUser.none;
        }

        protected override Channel2SelectUser FromDriverToUserChannel(Adc10M.ADC10MChannel2 driverChannel)
        {
            if (driverChannel == Adc10M.ADC10MChannel2.V_Ext2)
                return Channel2SelectUser.External;

            return Channel2SelectUser.Internal;
        }

        /// <summary>
        /// Internal maps to I_Internal, and anything else maps to V_Ext2.
        /// </summary>
        protected override Adc10M.ADC10MChannel2 FromUserToDriverChannel(Channel2SelectUser channelSelect)
        {
            if (channelSelect == Channel2SelectUser.Internal)
                return Adc10M.ADC10MChannel2.I_Internal;
            return Adc10M.ADC10MChannel2.V_Ext2;
        }

        protected override Adc10M.ADC10MGain FromUserToDriverGain(GainSelectUser gainSelect)
        {
            if ((int)gainSelect == 0)
                return Adc10M.ADC10MGain.Gain_1;
           
            if (gainSelect == GainSelectUser.Gain20)
                return Adc10M.ADC10MGain.Gain_20;
           
            if (gainSelect == GainSelectUser.Gain5)
                return Adc10M.ADC10MGain.Gain_5;
           
            if (gainSelect == GainSelectUser.Gain10)
                return Adc10M.ADC10MGain.Gain_10;

            throw new ArgumentException("Adc10M.ADC10MGain ConvertFrom invalid gainSelect");
        }
        /// <summary>
        /// Ignores the channel argument.
        /// </summary>
        public override List<GainSelectUser> AllowableGains(Channel2SelectUser channelSelect)
        {
            return new List<GainSelectUser>(new GainSelectUser[] { GainSelectUser.Gain1, GainSelectUser.Gain5, GainSelectUser.Gain10, GainSelectUser.Gain20 });
        }
        #endregion
    }
}
