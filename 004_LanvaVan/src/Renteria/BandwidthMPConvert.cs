/*
 * Converts multi-channel bandwidth settings among three forms: PGSTATMP_BANDWIDTH codes,
 * BandwidthMP and the general Bandwidth enum. Low speed pairs with High_Stability, normal speed
 * with High_Speed, and high speed with UltraHigh_Speed. ToAdkMP(Bandwidth) chains ToBandwidthMP
 * and ToAdkMP(BandwidthMP), so those two conversions must stay consistent with each other.
 */
using LanvaVan.Renteria;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    public class BandwidthMPConvert
    {
        public enum PGSTATMP_BANDWIDTH : int
        {
            MP_HIGH_SPEED = 0,
			MP_NORMAL_SPEED = 1,
			MP_LOW_SPEED = 2
        }

        /// <summary>
        /// The numeric order runs against the Bandwidth names. MP_HIGH_SPEED (0) maps to
        /// UltraHigh_Speed and MP_LOW_SPEED (2) maps to High_Stability. Undefined codes throw
        /// ApkException.
        /// </summary>
        public static Bandwidth ToBandwidth(PGSTATMP_BANDWIDTH bandwidthAdkMP)
        {
            switch (bandwidthAdkMP)
            {
                case (PGSTATMP_BANDWIDTH.MP_LOW_SPEED):
                    return Bandwidth.High_Stability;

                case (PGSTATMP_BANDWIDTH.MP_NORMAL_SPEED):
                    return Bandwidth.High_Speed;

                case (PGSTATMP_BANDWIDTH.MP_HIGH_SPEED):
                    return Bandwidth.UltraHigh_Speed;

                default:
                    throw new ApkException("Cannot convert to adk bandwidthMP");
            }
        }

        public static Bandwidth ToBandwidth(BandwidthMP bandwidthMP)
        {
            switch (bandwidthMP)
            {
                case BandwidthMP.Low_Speed:
                    return Bandwidth.High_Stability;
                case BandwidthMP.Normal_Speed:
                    return Bandwidth.High_Speed;
                case BandwidthMP.High_Speed:
                    return Bandwidth.UltraHigh_Speed;
                default:
                    throw new ApkException("Cannot convert bandwidthMP");
            }
        }

        /// <summary>
        /// This is the inverse of ToBandwidth(BandwidthMP). For example, High_Speed gives
        /// Normal_Speed, which ToAdkMP then turns into MP_NORMAL_SPEED (1).
        /// </summary>
        public static BandwidthMP ToBandwidthMP(Bandwidth bandwidth)
        {
            switch (bandwidth)
            {
                case Bandwidth.High_Stability:
                    return BandwidthMP.Low_Speed;
                case Bandwidth.High_Speed:
                    return BandwidthMP.Normal_Speed;
                case Bandwidth.UltraHigh_Speed:
                    return BandwidthMP.High_Speed;
                default:
                    throw new ApkException("Cannot convert to bandwidthMP");
            }
        }

        public static PGSTATMP_BANDWIDTH ToAdkMP(BandwidthMP bandwidthMP)
        {
            switch (bandwidthMP)
            {
                case (BandwidthMP.Low_Speed):
                    return PGSTATMP_BANDWIDTH.MP_LOW_SPEED;

                case (BandwidthMP.Normal_Speed):
                    return PGSTATMP_BANDWIDTH.MP_NORMAL_SPEED;

                case (BandwidthMP.High_Speed):
                    return PGSTATMP_BANDWIDTH.MP_HIGH_SPEED;

                default:
                    throw new ApkException("Cannot convert to adk MP bandwidthMP");
            }
        }

        /// <summary>
        /// Converts in two steps, so UltraHigh_Speed becomes BandwidthMP.High_Speed and then
        /// MP_HIGH_SPEED. An unmapped Bandwidth throws from the first step.
        /// </summary>
        public static PGSTATMP_BANDWIDTH ToAdkMP(Bandwidth bandwidth)
        {
            return ToAdkMP(ToBandwidthMP(bandwidth));
        }
    }
}
