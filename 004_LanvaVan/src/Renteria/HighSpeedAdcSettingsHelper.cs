/*
 * Base for objects that translate between driver-level channel and gain codes and user-facing
 * choices, plus a type converter that reports which ADC class a selector belongs to. The
 * constructor stores the driver channel and gain through the virtual setters and then calls
 * CalculateUserSettings. The enums list the user-facing channel and gain choices.
 */
using System;
using System.Resources;
using System.ComponentModel;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class GainChannelSelector
    {
        private GainSelectUser _userGain;
        private int _driverChannel;
        private int _driverGain;

        /// <summary>
        /// The virtual setters and the abstract CalculateUserSettings both run during base
        /// construction, before any derived constructor body, so overrides must not depend on state
        /// that a derived constructor sets.
        /// </summary>
        public GainChannelSelector(int driverChannel, int driverGain)
        {
            DriverChannel = driverChannel;
            DriverGain = driverGain;
            CalculateUserSettings();
        }

        public GainSelectUser UserGain
        {
            get
            {
                return _userGain;
            }
            set
            {
                _userGain = value;
            }
        }

        public virtual int DriverChannel
        {
            get
            {
                return _driverChannel;
            }
            set
            {
                _driverChannel = value;
            }
        }

        [TypeConverter(typeof(GainChannelSelectorGainTypeConverter))]
        public virtual int DriverGain
        {
            get
            {
                return _driverGain;
            }
            set
            {
                _driverGain = value;
            }
        }

        public abstract void CalculateUserSettings();
        public abstract void CalculateDriverSettings();

        public enum Channel1SelectUser : int
        {
            Internal = 0,
            External
        }

        public enum Channel2SelectUser : int
        {
            Internal = 0,
            External
        }

        /// <summary>
        /// The values are numbered 0 to 6 in order, so none is 6.
        /// </summary>
        public enum GainSelectUser: int
        {
            Gain1 = 0,
            Gain25,
            Gain5,
            Gain10,
            Gain20,
            Gain100,
            none
        }
    }

    class GainChannelSelectorGainTypeConverter : HighspeedGainTypeConverter
    {
        /// <summary>
        /// Accepts any GainChannelSelector as the context instance and otherwise defers to the base
        /// check.
        /// </summary>
        protected override bool SupportContextInstance(object instance)
        {
            if (instance is GainChannelSelector)
            {
                return true;
            }
            return base.SupportContextInstance(instance);
        }

        /// <summary>
        /// ADC750 channel-1 and channel-2 selectors map to Adc750, the 10M selectors map to Adc10M,
        /// and any other instance goes to the base class.
        /// </summary>
        protected override Type GetHighSpeedAdcType(object instance)
        {
            if (instance is Adc750GainChannel1Selector)
            {
                return typeof(Adc750);
            }
            if (instance is Adc750GainChannel2Selector)
            {
                return typeof(Adc750);
            }
            if (instance is Adc10MGainChannel1Selector)
            {
                return typeof(Adc10M);
            }
            if (instance is Adc10MGainChannel2Selector)
            {
                return typeof(Adc10M);
            }
            return base.GetHighSpeedAdcType(instance);
        }
    }
}
