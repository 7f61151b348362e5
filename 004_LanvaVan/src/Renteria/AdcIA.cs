/*
 * Wraps an IA instance and exposes its AdcMode value as one enum property, which
 * ExpandableObjectConverter lets a property grid show as a nested object.
 */
using System;
using System.ComponentModel;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Adc measurement auxiliary class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class AdcIA
    {
        private readonly IA _ia;

        public AdcIA(IA ia)
        {
            _ia = ia;
        }

        /// <summary>
        /// Get/Set the adc measurement mode.
        /// </summary>
        [Description("Sets ADC measurement mode [Stop/Run/Pause/Continue]")]
        public AdcGetModeIA Mode
        {
            get
            {
                // Reads the stored value's byte field and casts it straight to the enum; the
                // setter writes the enum back as a byte under the same id.
                return (AdcGetModeIA)((EmbObjectBase)this._ia).GetValue((int)IA.ValueId.AdcMode).byteVal;
            }
            set { this._ia.SetValue((int)IA.ValueId.AdcMode, (byte)value); }
        }
    }
}
