/*
 * Supplies property grid dropdowns and string conversions for high speed ADC channel and gain
 * selections, using the enum for the device in the grid's current object. Each converter first
 * checks that context.Instance is a supported type, maps it to Adc10M or Adc750, and then picks
 * the channel 1, channel 2 or gain enum for that device. Numeric values are shown as enum names,
 * and typed names are parsed back with Enum.Parse. The Settings variants also accept
 * HighSpeedAdcSettings objects and map the 10M and 750 settings types to their devices.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria
{
    #region HighSpeedADC Gain TypeConverter

    /// <summary>
    /// Base for the channel converters; subclasses choose the enum per device and how a numeric
    /// selection becomes an enum value.
    /// </summary>
    abstract internal class HighspeedChannelTypeConverter : TypeConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            // Without a supported instance the base TypeConverter's values are used; otherwise the
            // dropdown lists every member of the device's channel enum.
            if (context == null || !SupportContextInstance(context.Instance))
                return base.GetStandardValues(context);

            object adc = GetHighSpeedAdc(context.Instance);
            Type type = GetHighSpeedAdcType(adc);

            return new EnumConverter(GetEnumType(type)).GetStandardValues(context);
        }

        protected abstract Type GetEnumType(Type adctype);

        internal abstract string GetDisplayName(HAdc750 hAdc750, int channelSelection);

        /// <summary>
        /// The Settings converters extend this check; GetHighSpeedAdc returns the instance itself,
        /// so the grid's object is used directly for the type lookup.
        /// </summary>
        protected virtual bool SupportContextInstance(object instance)
        {
            if (instance is HAdc750)
                return true;

            if(instance is Adc750)
                return true;

            return false;
        }
        protected virtual object GetHighSpeedAdc(object instance)
        {
            return instance;
        }
        public virtual Type GetHighSpeedAdcType(object instance)
        {
            // The 10M tests come before the 750 ones, so an instance matching both is classed as
            // Adc10M; any other instance throws ArgumentException with the instance in its
            // message.
            if (instance is HAdc10M)
                return typeof(Adc10M);

            if (instance is HAdc750)
                return typeof(Adc750);

            if (instance is Adc10M)
                return typeof(Adc10M);

            if (instance is Adc750)
                return typeof(Adc750);

            throw new ArgumentException(string.Format("HighSpeedChannelTypeConverter.GetHighSpeedAdcType({0})", instance) );
        }

        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Type destinationType)
        {
            if (context != null && SupportContextInstance(context.Instance)  && destinationType == typeof(string))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public string ConvertToEnumString(Type adcType, object value)
        {
            // Formats the enum name; the numeric value goes through Convert.ToByte in
            // ConvertToEnum.
            return this.ConvertToEnum(adcType, value).ToString();

        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Only string output is handled here, using the device type of the grid's current
            // object; other destinations go to the base converter.
            if (context != null && SupportContextInstance(context.Instance) && destinationType == typeof(string))
            {
                object adc = GetHighSpeedAdc(context.Instance);
                Type type = GetHighSpeedAdcType(adc);

                return ConvertToEnumString(type, value);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public abstract object ConvertToEnum(Type adcType, object value);

        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Type sourceType)
        {
            if (context != null && SupportContextInstance(context.Instance) && sourceType == typeof(string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }


        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            
            if (context != null && SupportContextInstance(context.Instance))
            {
                
                // A non-string or empty value is parsed as E_Internal; Enum.Parse throws
                // ArgumentException for a name that is not in the device's enum.
                string text = value as string;
                if (string.IsNullOrEmpty(text))
                    text = "E_Internal";

                object adc = GetHighSpeedAdc(context.Instance);
                Type type = GetHighSpeedAdcType(adc);

                return Enum.Parse(GetEnumType(type), text);
            }
            return base.ConvertFrom(context, culture, value);
        }
    }

    internal class HighspeedChannel1TypeConverter : HighspeedChannelTypeConverter
    {
        /// <summary>
        /// Any device type other than Adc10M gets the 750 enum.
        /// </summary>
        protected override Type GetEnumType(Type adctype)
        {
            if (adctype.Equals(typeof(Adc10M)))
                return typeof(Adc10M.ADC10MChannel1);

            return typeof(Adc750.ADC750Channel1);
        }
        
        /// <summary>
        /// Convert.ToByte throws OverflowException for values outside 0 to 255; a byte with no
        /// named member still casts and prints as its number.
        /// </summary>
        public override object ConvertToEnum(Type adcType, object value)
        {
            object res = null;
            if (adcType.Equals(typeof(Adc10M)))
                res = (Adc10M.ADC10MChannel1)Convert.ToByte(value);
            if (adcType.Equals(typeof(Adc750)))
                res = (Adc750.ADC750Channel1)Convert.ToByte(value);

            return res;
        }

        internal override string GetDisplayName(HAdc750 hAdc750, int channelSelection)
        {
            var adcChannel = ConvertToEnum(GetHighSpeedAdcType(hAdc750), channelSelection);
            // The external channel is shown with a resource text instead of its enum name; each
            // Equals matches only an enum of the same type, so both devices are covered.
            if (adcChannel.Equals(Adc10M.ADC10MChannel1.V_Ext1)
                || adcChannel.Equals(Adc750.ADC750Channel1.V_Ext1)
                )
                return Properties.Resource.AdcHsExternal1;
            return adcChannel.ToString();
        }
    }

    /// <summary>
    /// Mirror of the channel 1 converter for the channel 2 enums and the second external input.
    /// </summary>
    internal class HighspeedChannel2TypeConverter : HighspeedChannelTypeConverter
    {       
        protected override Type GetEnumType(Type adctype)
        {
            if (adctype.Equals(typeof(Adc10M)))
                return typeof(Adc10M.ADC10MChannel2);

            return typeof(Adc750.ADC750Channel2);
        }

        public override object ConvertToEnum(Type adcType, object value)
        {
            object res = null;
            if (adcType.Equals(typeof(Adc10M)))
                res = (Adc10M.ADC10MChannel2)Convert.ToByte(value);
            if (adcType.Equals(typeof(Adc750)))
                res = (Adc750.ADC750Channel2)Convert.ToByte(value);

            return res;
        }

        internal override string GetDisplayName(HAdc750 hAdc750, int channelSelection)
        {
            var adcChannel = ConvertToEnum(GetHighSpeedAdcType(hAdc750), channelSelection);
            if (adcChannel.Equals(Adc10M.ADC10MChannel2.V_Ext2)
                || adcChannel.Equals(Adc750.ADC750Channel2.V_Ext2)
                )
                return Properties.Resource.AdcHsExternal2;
            return adcChannel.ToString();
        }
    }

    internal class HighspeedSettingsChannel1TypeConverter : HighspeedChannel1TypeConverter
    {
        /// <summary>
        /// Accepts HighSpeedAdcSettings objects as well as the ADC objects. A settings type other
        /// than HAdc10MSettings or HAdc750Settings falls back to the base checks, which throw
        /// unless it also matches an ADC type.
        /// </summary>
        protected override bool SupportContextInstance(object instance)
        {
            if (instance is HighSpeedAdcSettings)
                return true;

            return base.SupportContextInstance(instance);
        }

        public override Type GetHighSpeedAdcType(object instance)
        {
            if (instance is HAdc10MSettings)
                return typeof(Adc10M);

            if (instance is HAdc750Settings)
                return typeof(Adc750);

            return base.GetHighSpeedAdcType(instance);
        }
    }

    internal class HighspeedSettingsChannel2TypeConverter : HighspeedChannel2TypeConverter
    {
        /// <summary>
        /// Same settings handling for channel 2.
        /// </summary>
        protected override bool SupportContextInstance(object instance)
        {
            if (instance is HighSpeedAdcSettings)
                return true;

            return base.SupportContextInstance(instance);
        }

        public override Type GetHighSpeedAdcType(object instance)
        {      
            if (instance is HAdc10MSettings)
                return typeof(Adc10M);

            if (instance is HAdc750Settings)
                return typeof(Adc750);

            return base.GetHighSpeedAdcType(instance);
        }
    }

    /// <summary>
    /// Gain converter built like the channel converters, but with one fixed gain enum per device
    /// and no abstract hooks.
    /// </summary>
    public class HighspeedGainTypeConverter : TypeConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (context == null)
                return base.GetStandardValues(context);

            if (!SupportContextInstance(context.Instance))
                return base.GetStandardValues(context);

            object adc = GetHighSpeedAdc(context.Instance);
            Type type = GetHighSpeedAdcType(adc);

            return new EnumConverter(GetEnumType(type)).GetStandardValues(context);
        }

        protected virtual bool SupportContextInstance(object instance)
        {
            if (instance is HAdc750)
                return true;

            if(instance is Adc750)
                return true;

            return false;
        }
        protected virtual object GetHighSpeedAdc(object instance)
        {
            return instance;
        }

        protected virtual Type GetHighSpeedAdcType(object instance)
        {
            if (instance is HAdc10M)
                return typeof(Adc10M);

            if (instance is HAdc750)
                return typeof(Adc750);

            if (instance is Adc10M)
                return typeof(Adc10M);

            if (instance is Adc750)
                return typeof(Adc750);

            throw new ArgumentException(string.Format("HighSpeedGainTypeConverter.GetHighSpeedAdcType({0})", instance));
        }

        Type GetEnumType(Type adctype)
        {
            // Any device type other than Adc10M gets ADC750Gain.
            if (adctype.Equals(typeof(Adc10M)))
                return typeof(Adc10M.ADC10MGain);

            return typeof(Adc750.ADC750Gain);
        }

        protected virtual System.Collections.IList GetStandardValues(Type type)
        {
            return new ArrayList();
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (context != null && SupportContextInstance(context.Instance) && destinationType == typeof(string))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (context != null && SupportContextInstance(context.Instance) && destinationType == typeof(string))
            {
                // Converts the value with Convert.ToByte and returns the name of the device's gain
                // enum member.
                Type type = GetHighSpeedAdcType(GetHighSpeedAdc(context.Instance));

                object gain = null;
                if (type.Equals(typeof(Adc10M)))
                    gain = ((Adc10M.ADC10MGain)Convert.ToByte(value)).ToString();
                if (type.Equals(typeof(Adc750)))
                    gain = ((Adc750.ADC750Gain)Convert.ToByte(value)).ToString();

                return gain;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Type sourceType)
        {
            if (context != null && SupportContextInstance(context.Instance) && sourceType == typeof(string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (context != null && SupportContextInstance(context.Instance))
            {
                string text = value as string;
                // Only an empty string defaults to Gain_1; other text must name a member of the
                // device's gain enum.
                if (text == "")
                    text = "Gain_1";

                object adc = GetHighSpeedAdc(context.Instance);
                Type type = GetHighSpeedAdcType(adc);

                return Enum.Parse(GetEnumType(type), text);
            }
            return base.ConvertFrom(context, culture, value);

        }
    }

    public class HighspeedSettingsGainTypeConverter : HighspeedGainTypeConverter
    {
        /// <summary>
        /// Adds HighSpeedAdcSettings support in the same way as the settings channel converters.
        /// </summary>
        protected override bool SupportContextInstance(object instance)
        {
            if (instance is HighSpeedAdcSettings)
                return true;

            return base.SupportContextInstance(instance);
        }

        protected override Type GetHighSpeedAdcType(object instance)
        {
            if(instance is HAdc10MSettings)
                return typeof (Adc10M);

            if (instance is HAdc750Settings)
                return typeof(Adc750);

            return base.GetHighSpeedAdcType(instance);
        }
    }

    #endregion // adc750 ADC Gain TypeConverter
}
