/*
 * Type converters that turn options and option collections into short summary strings for property
 * grids. A null value gives Option_NoXXX formatted with the Options text. An option list gives its
 * child count. The cut-off and automatic-current-ranging variants count only children of their
 * option type, using CollectOptions. Subclasses override the protected ConvertTo overloads, while
 * the public ConvertTo handles only null and type dispatch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using LanvaVan.Renteria.FIA;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.Options;

namespace LanvaVan.Renteria.Options
{
    public class HOptionTypeConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo
            (ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // A string is returned whatever destinationType is requested.
            if (value == null)
                return String.Format(Properties.Resource.Option_NoXXX, Properties.Resource.Options);

            var option = value as HOption;
            // Values that are not options fall back to the base TypeConverter.
            if (option == null)
                return base.ConvertTo(context, culture, value, destinationType);

            return ConvertTo(option);
        }

        protected virtual string ConvertTo(HOption option)
        {
            return option.ToString();
        }
    }

    public class HOptionListTypeConverter : HOptionTypeConverter
    {
        protected override string ConvertTo(HOption option)
        {
            // An HOption that is not a list becomes null here and is shown with the no-options
            // text.
            return ConvertTo(option as HOptionList);
        }

        protected virtual string ConvertTo(HOptionList optionList)
        {
            if (optionList == null)
                return String.Format(Properties.Resource.Option_NoXXX, Properties.Resource.Options);

            var nr = optionList.OnAction.Count;
            // For three children the result is "3 " followed by the Options text.
            return String.Format("{0} {1}", nr, Properties.Resource.Options);
        }
    }

    public class HOptionListCutOffTypeConverter : HOptionListTypeConverter
    {
        protected override string ConvertTo(HOptionList optionList)
        {
            if (optionList == null)
                return String.Format(Properties.Resource.Option_NoXXX, Properties.Resource.Option_CutOff);

            // Only cut-off options are counted; other children are ignored.
            return ConvertTo(optionList.OnAction.CollectOptions<HOptionCutoffOnCalculatedProperty>());
        }

        protected virtual string ConvertTo(List<HOptionCutoffOnCalculatedProperty> cutOffs)
        {
            return ConvertToString(cutOffs);
        }

        /// <summary>
        /// Shared with HOptionCollectionCutoffTypeConverter, so lists and collections are described
        /// the same way.
        /// </summary>
        public static string ConvertToString(List<HOptionCutoffOnCalculatedProperty> cutOffs)
        {
            var nr = cutOffs.Count;
            if (nr == 0)
                return String.Format(Properties.Resource.Option_NoXXX, Properties.Resource.Option_CutOff);

            // For two cut-offs the result is 2, the Option_CutOff text and the lower-cased Options
            // text, separated by spaces.
            return String.Format("{0} {1} {2}", nr, Properties.Resource.Option_CutOff, Properties.Resource.Options.ToLower());
        }
    }

    public class HOptionCollectionTypeConverter : HOptionTypeConverter
    {
        public override object ConvertTo
            (ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Repeated here because this override replaces the base null handling.
            if (value == null)
                return String.Format(Properties.Resource.Option_NoXXX, Properties.Resource.Options);

            var options = value as HOptionCollection;
            if (options == null)
                return base.ConvertTo(context, culture, value, destinationType);

            return ConvertTo(options);
        }

        protected virtual string ConvertTo(HOptionCollection optionCollection)
        {
            var nr = optionCollection.Count;
            if (nr == 0)
                return String.Format(Properties.Resource.Option_NoXXX, Properties.Resource.Options);

            return String.Format("{0} {1}", nr, Properties.Resource.Options);
        }
    }

    public class HOptionCollectionCutoffTypeConverter : HOptionCollectionTypeConverter
    {
        protected override string ConvertTo(HOptionCollection optionCollection)
        {
            // Null never reaches this point, because the public ConvertTo handles it first.
            return HOptionListCutOffTypeConverter.ConvertToString(optionCollection.CollectOptions<HOptionCutoffOnCalculatedProperty>());
        }
    }

    public class HOptionListAcrTypeConverter : HOptionListTypeConverter
    {
        protected override string ConvertTo(HOptionList optionList)
        {
            if (optionList == null)
                return string.Format(Properties.Resource.Option_NoXXX, Properties.Resource.Option_AutomaticCurrentRanging);

            // Counts only automatic current ranging options, in the same way as the cut-off
            // converter.
            return ConvertTo(optionList.OnAction.CollectOptions<HOptionAutomaticCurrentRanging>());
        }

        protected virtual string ConvertTo(List<HOptionAutomaticCurrentRanging> acrs)
        {
            return ConvertToString(acrs);
        }

        public static string ConvertToString(List<HOptionAutomaticCurrentRanging> acrs)
        {
            var nr = acrs.Count;
            if (nr == 0)
                return string.Format(Properties.Resource.Option_NoXXX, Properties.Resource.Option_AutomaticCurrentRanging);

            // For one option the result is 1, the Option_AutomaticCurrentRanging text and the
            // lower-cased Options text.
            return string.Format("{0} {1} {2}", nr, Properties.Resource.Option_AutomaticCurrentRanging,
                Properties.Resource.Options.ToLower());
        }
    }
}
