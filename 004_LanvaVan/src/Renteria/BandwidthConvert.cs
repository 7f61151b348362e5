/*
 * Maps potentiostat bandwidth between the PGSTAT_BANDWIDTH codes and the Bandwidth enum in both
 * directions. It also supplies the localized display names that a type converter uses to parse and
 * show Bandwidth values. The two switches mirror each other, so each of the three codes pairs with
 * exactly one Bandwidth member.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Renteria;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    public class BandwidthConvert
    {
        public enum PGSTAT_BANDWIDTH
        {
            ULTRAHIGHSPEED = 0,
            HIGHSPEED = 1,
            HIGHSTAB = 2
        }

        /// <summary>
        /// An undefined code, such as 3, throws ApkException instead of picking a default
        /// bandwidth.
        /// </summary>
        public static Bandwidth ToNet(PGSTAT_BANDWIDTH adkBandwidth)
        {
            switch (adkBandwidth)
            {
                case PGSTAT_BANDWIDTH.HIGHSTAB:
                    return Bandwidth.High_Stability;
                case PGSTAT_BANDWIDTH.HIGHSPEED:
                    return Bandwidth.High_Speed;
                case PGSTAT_BANDWIDTH.ULTRAHIGHSPEED:
                    return Bandwidth.UltraHigh_Speed;
                default:
                    throw new ApkException("Unknown ADK Bandwidth");
            }
        }

        /// <summary>
        /// This is the exact inverse of ToNet, so for example High_Stability becomes HIGHSTAB (2);
        /// unmapped values throw ApkException.
        /// </summary>
        public static PGSTAT_BANDWIDTH ToAdk(Bandwidth netBandwidth)
        {
            switch (netBandwidth)
            {
                case Bandwidth.High_Stability:
                    return PGSTAT_BANDWIDTH.HIGHSTAB;
                case Bandwidth.High_Speed:
                    return PGSTAT_BANDWIDTH.HIGHSPEED;
                case Bandwidth.UltraHigh_Speed:
                    return PGSTAT_BANDWIDTH.ULTRAHIGHSPEED;
                default:
                    throw new ApkException("Unknown net Bandwidth");
            }
        }
    }

    public class BandwidthTypeConverter : EnumTypeConverter<Bandwidth>
    {
        /// <summary>
        /// Adds the resource strings as keys on top of the base dictionary. Dictionary.Add throws
        /// ArgumentException if a resource text equals a key that is already present.
        /// </summary>
        protected override Dictionary<string, Bandwidth> GetDictionary()
        {
            Dictionary<String, Bandwidth> dictionary =
                base.GetDictionary();

            dictionary.Add(Properties.Resource.Bandwidth_UltraHigh_Speed, Bandwidth.UltraHigh_Speed);
            dictionary.Add(Properties.Resource.Bandwidth_High_Speed, Bandwidth.High_Speed);
            dictionary.Add(Properties.Resource.Bandwidth_High_Stability, Bandwidth.High_Stability);

            return dictionary;
        }
    }
}
