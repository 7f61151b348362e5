/*
 * Type converters that turn OperationMode, FI20Mode, OnOff and Mode to and from text through
 * dictionaries keyed by localized resource strings. The first three extend the base dictionary and
 * ModeTypeConverter replaces it. OnOffTypeConverter also converts to and from bool, and
 * ModeTypeConverter maps each mode to a unit symbol.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    public class OperationModeTypeConverter : EnumTypeConverter<OperationMode>
    {
        protected override Dictionary<string, OperationMode> GetDictionary()
        {
            Dictionary<String, OperationMode> dictionary =
                base.GetDictionary();

            dictionary.Add(Properties.Resource.OperationMode_Normal, OperationMode.Mode_Normal);
            dictionary.Add(Properties.Resource.OperationMode_ECD, OperationMode.Mode_ECD);

            return dictionary;
        }
    }

    public class FI20ModeTypeConverter : EnumTypeConverter<FI20Mode>
    {
        protected override Dictionary<string, FI20Mode> GetDictionary()
        {
            Dictionary<String, FI20Mode> dictionary =
                base.GetDictionary();

            dictionary.Add(Properties.Resource.FI20Mode_OFF, FI20Mode.ModeFI20_Off);
            dictionary.Add(Properties.Resource.FI20Mode_ON, FI20Mode.ModeFI20_On);

            return dictionary;
        }
    }

    public class OnOffTypeConverter : EnumTypeConverter<OnOff>
    {
        protected override Dictionary<string, OnOff> GetDictionary()
        {
            Dictionary<String, OnOff> dictionary =
                base.GetDictionary();

            dictionary.Add(Properties.Resource.OnOff_Off, OnOff.Off);
            dictionary.Add(Properties.Resource.OnOff_On, OnOff.On);

            return dictionary;
        }

		/// <summary>
		/// Adds bool to the accepted source types; every other type is left to the base converter.
		/// CanConvertTo below does the same for the target type.
		/// </summary>
		public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(bool))
				return true;

			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(bool))
				return true;

			return base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Works by casting rather than by name: true becomes the OnOff with numeric value 1 and
		/// false the one with value 0. Values that are not bool go to the base dictionary lookup.
		/// </summary>
		public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			if (value is bool) {
				return (OnOff)((bool)value ? 1 : 0);
			}

			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Unboxes value to OnOff and compares it with On, so any other member gives false and a
		/// null value throws. Non-bool targets go to the base converter.
		/// </summary>
		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(bool)) {
				return ((OnOff)value) == OnOff.On;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
    }

    public class ModeTypeConverter : EnumTypeConverter<Mode>
    {
        protected override Dictionary<string, Mode> GetDictionary()
        {
            // Unlike the other converters, this starts from an empty dictionary and does not
            // extend the base one, so only these names are recognized.
            Dictionary<String, Mode> dictionary =
                new Dictionary<string,Mode>();

            dictionary.Add(Properties.Resource.Mode_Potentiostatic, Mode.Potentiostatic);
            dictionary.Add(Properties.Resource.Mode_Galvanostatic, Mode.Galvanostatic);
            dictionary.Add(Properties.Resource.Mode_Constant_Power, Mode.Constant_Power);
            dictionary.Add(Properties.Resource.Mode_Constant_Resistance, Mode.Constant_Resistance);
            dictionary.Add(Properties.Resource.Mode_Cell, Mode.Cell);
            dictionary.Add(Properties.Resource.Mode_Calibration, Mode.Calibration);
            dictionary.Add(Properties.Resource.Mode_Zra, Mode.Zra);

            return dictionary;
        }

        /// <summary>
        /// Returns the unit of the quantity each mode controls: volts, amperes, watts or the Ohm
        /// symbol. A Mode value with no case returns an empty string rather than throwing.
        /// </summary>
        public static string ToUnit(Mode mode)
        {
            switch (mode)
            {
                case Mode.Potentiostatic:
                // Cell (against the reference potential it is given), calibration and ZRA (held
                // at a potential difference) set a potential as the potentiostatic mode does.
                case Mode.Cell:
                case Mode.Calibration:
                case Mode.Zra:
                    return "V";
                case Mode.Galvanostatic:
                    return "A";
                case Mode.Constant_Power:
                    return "W";
                case Mode.Constant_Resistance:
                    return Symbols.Ohm;
                default:
                    return String.Empty;
            }
        }
    }
}
