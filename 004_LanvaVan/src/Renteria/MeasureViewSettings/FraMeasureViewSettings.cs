/*
 * Holds one display mode for frequency-response measurement views and turns it into a localized
 * caption; ToString returns that caption, so anything that lists an instance shows the translated
 * mode name.
 */
using System;
using LanvaVan.Properties;
using LanvaVan.Utils.ComponentModel;

namespace LanvaVan.Renteria.MeasureViewSettings
{
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(ExpandableNullObjectConverter))]
    public class FraMeasureViewSettings
    {
        public enum ViewMode { Lissajous, Bode, Nyquist, RawData, FraAdcData, ChannelData, AdcResolution }

        /// <summary>
        /// The Nyquist initializer is always overwritten by the only constructor, so each instance
        /// starts with the mode it was given.
        /// </summary>
        private ViewMode _measurementViewMode=ViewMode.Nyquist;


        public FraMeasureViewSettings(ViewMode mode)
        {
            MeasurementViewMode = mode;
        }

        public ViewMode MeasurementViewMode
        {
            get { return _measurementViewMode; }
            set
            {
                _measurementViewMode = value;
            }
        }
        
        public static string ConvertViewModeToString(ViewMode mode)
        {
            switch (mode)
            {
                case ViewMode.Lissajous:
                    return Resource.ViewModeLissajous;
                case ViewMode.Bode:
                    return Resource.ViewModeBode;
                case ViewMode.Nyquist:
                    return Resource.ViewModeNyquist;
                case ViewMode.RawData:
                    return Resource.ViewModeRawData;
                case ViewMode.ChannelData:
                    return Resource.ViewModeChannels;
                case ViewMode.FraAdcData:
                    return Resource.ViewModeFraAdc;
                case ViewMode.AdcResolution:
                    return Resource.ViewModeAdcResolution;
                default:
                    // Values outside the seven named members, such as an integer cast to ViewMode,
                    // fall back to the enum's own name.
                    return mode.ToString();
            }
        }

        public override string ToString()
        {
            return ConvertViewModeToString(MeasurementViewMode);
        }
    }
}
