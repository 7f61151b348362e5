/*
 * Shows a command collection as a count of its levels when converted to a string. Commands that
 * are not levels are skipped, a null value becomes "null", and other conversions are left to the
 * base converter.
 */
using System;
using System.Globalization;
using System.ComponentModel;

using LanvaVan.Utils;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.ComponentModel;

namespace LanvaVan.Renteria.Levels
{
    class LevelCommandCollectionTypeConverter : CommandCollectionTypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value == null)
                    return "null";
                CommandCollection cc = value as CommandCollection;
                if (cc != null)
                {
                    int levelCount = 0;
                    // Only LevelBase entries count. For example, a collection with two levels and
                    // one other command gives "2 levels.".
                    foreach (ICommand command in cc)
                    {
                        if (command is LevelBase) levelCount++;
                    }
                    if (levelCount == 0)
                        return "no levels.";
                    if (levelCount == 1)
                        return "1 level.";
                    return levelCount + " levels.";
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
