/*
 * Holds the ADC750 conversion speed as divider registers and derives the effective frequency from
 * them. A requested frequency goes through SetFreq, which picks a divider set with
 * CalculateNearestRegister, stores it in the three divider fields and recomputes _frequency. Every
 * public getter first calls Refresh, which raises RequestRetrieveData and then recomputes
 * _frequency from the fields, and every setter raises DataChanged after updating them. Requests
 * above 1 MHz use the 60 MHz reference with HighDiv, and lower ones use the 6 MHz reference with
 * LowDiv.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Property-grid converter that shows an Adc750ConvSpeed as its Frequency, formatted by
    /// SIFormat with the "$Hz" format; other conversions go to ExpandableObjectConverter.
    /// </summary>
    internal class Adc750ConvSpeedConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(Adc750ConvSpeed))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if ((destinationType == typeof(string)) && (value is Adc750ConvSpeed))
            {
                Adc750ConvSpeed spd = (Adc750ConvSpeed)value;
                return string.Format(new SIFormat(), "{0:$Hz}", spd.Frequency);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

    }

    [Serializable, DefaultProperty("Conversion Speed. r5: [91.554 Hz .. 10 MHz], r4: [ 91.554 Hz .. 750 kHz] Typical values r4/r5: [91.554 Hz .. 750 kHz]"),
    TypeConverter(typeof(Adc750ConvSpeedConverter))]
    public class Adc750ConvSpeed
    {
        #region Constructor
        public Adc750ConvSpeed(double frequency)
        {
            SetFreq(frequency);
        }

        /// <summary>
        /// Starts at 123456 Hz, which is below 1 MHz, so LowDiv becomes (ushort)(6e6/123456 + 0.5)
        /// = 49 and the effective frequency is 6e6/49, about 122449 Hz.
        /// </summary>
        public Adc750ConvSpeed():this(123456)
        {
        }
        #endregion

        #region Structs and enums
        public struct Registers
        {
            public byte HighDiv;
            public ushort LowDiv;
            public bool HighFreq;
        }
        #endregion

        #region Constants
        const double refLowFreq = 6.0e6;
        const ushort MIN_LOW_DIV_R5 = 6;
        const ushort MIN_LOW_DIV_R4 = 8;
        const ushort MAX_LOW_DIV = 65535;
        const double refHighFreq = 60.0e6;
        const byte MIN_HIGH_DIV = 5;
        const byte MAX_HIGH_DIV = 59;
        /// <summary>
        /// Lowest accepted request: 6e6/91.554 is about 65535.09, so even after the +0.5 rounding
        /// LowDiv truncates to 65535 and still fits a ushort.
        /// </summary>
        const double MIN_FREQ = 91.554;
        #endregion

        #region Private data
        private double _frequency;
        /// <summary>
        /// Current divider state. The setters and SetFreq write these fields, ReCalcFrequency reads
        /// them, and _frequency matches them only after it has run.
        /// </summary>
        public byte _highDiv = MIN_HIGH_DIV;
        public ushort _lowDiv = MIN_LOW_DIV_R4;
        public bool _highFreq;
        #endregion

        #region PrivateMethods

        /// <summary>
        /// Truncating variant, used only by the public CalculateFrequency(double). For example, 100
        /// kHz gives LowDiv 60 and back 100 kHz, while 7 MHz gives HighDiv (byte)(8.57 - 1) = 7 and
        /// back 60e6/8 = 7.5 MHz.
        /// </summary>
        static Registers CalculateRegister(double frequency)
        {
            Registers r;

            if (frequency > 1.0E6)
            {
                r.HighDiv = (byte)((refHighFreq / frequency) - 1);
                r.LowDiv = MIN_LOW_DIV_R5;
                r.HighFreq = true;
            }
            else
            {
                r.HighDiv = MIN_HIGH_DIV;
                r.HighFreq = false;
                r.LowDiv = (ushort)((refLowFreq / frequency));
            }
            return r;
        }

        /// <summary>
        /// Splits at 1 MHz like CalculateRegister, but rounds LowDiv to the nearest value: 130 kHz
        /// gives 46.15 + 0.5, so LowDiv is 46 and the frequency is about 130.43 kHz. A request of
        /// exactly 1 MHz takes the low path with LowDiv 6.
        /// </summary>
        static Registers CalculateNearestRegister(double frequency)
        {
            Registers r;

            if (frequency > 1.0E6)
            {
                // HighDiv is still truncated here, but never below MIN_HIGH_DIV, so a request
                // above 10 MHz gives 10 MHz.
                r.HighDiv = (byte)Math.Max((refHighFreq / frequency) - 1, MIN_HIGH_DIV);
                r.LowDiv = MIN_LOW_DIV_R5;
                r.HighFreq = true;
            }
            else
            {
                r.HighDiv = MIN_HIGH_DIV;
                r.HighFreq = false;
                r.LowDiv = (ushort)((refLowFreq / frequency)+.5);
            }
            return r;
        }

        /// <summary>
        /// If HighFreq is set the result is 60 MHz / (HighDiv + 1), otherwise 6 MHz / LowDiv; so
        /// HighDiv 5 gives 10 MHz and LowDiv 8 gives 750 kHz.
        /// </summary>
        static double CalculateFrequency(Registers r)
        {
            double calcFreq = 0;

            if (r.HighFreq)
                calcFreq = refHighFreq / (r.HighDiv + 1);
            else
                calcFreq = refLowFreq / r.LowDiv;

            return calcFreq;
        }

        public static double CalculateFrequency(double frequency)
        {
            return CalculateFrequency(CalculateRegister(frequency));
        }

        /// <summary>
        /// Only the lower bound is checked here; requests above 10 MHz pass and are held at 10 MHz
        /// by the HighDiv minimum in CalculateNearestRegister.
        /// </summary>
        private void SetFreq(double frequency)
        {
            if (frequency < MIN_FREQ)
            {
                throw new ApkException("Not a valid value for Frequency. Must be larger than " + MIN_FREQ + " Hz");
            }

            // Update the registers
            Registers reg = CalculateNearestRegister(frequency);
            _highDiv = reg.HighDiv;
            _lowDiv = reg.LowDiv;
            _highFreq = reg.HighFreq;
            // calcualte the effective frequency based in the registers 
            ReCalcFrequency();
        }

        internal void ReCalcFrequency()
        {
            if (_highFreq)
            {
                _frequency = refHighFreq / (_highDiv + 1);
            }
            else
            {
                _frequency = refLowFreq / _lowDiv;
            }
        }

        #endregion

        #region Events
        internal event EventHandler DataChanged;

        protected virtual void OnDataChanged(EventArgs e)
        {
            if (DataChanged != null) DataChanged(this, e);
        }
        #endregion

        #region Communication
        private void SetEmbeddedValues()
        {
            OnDataChanged(EventArgs.Empty);
        }

        internal event EventHandler RequestRetrieveData;

        protected virtual void OnRequestRetrieveData(EventArgs e)
        {
            if (RequestRetrieveData != null) RequestRetrieveData(this, e);
        }

        /// <summary>
        /// The retrieve request is raised before the recalculation, so _frequency reflects the
        /// divider fields as they stand once the handlers have returned.
        /// </summary>
        private void Refresh()
        {
            OnRequestRetrieveData(EventArgs.Empty);
            ReCalcFrequency();
        }
        #endregion

        #region Public properties
        [DefaultValue(true), Description("Conversion speed low frequency divider. R5:[6 .. 65535], R4:[8 .. 65535]")]
        public ushort LowDiv
        {
            get
            {
                Refresh();
                return _lowDiv;
            }
            set
            {
                // Accepts 6 through 65535 and throws ApkException below that; the assignment also
                // switches to the low-frequency path so the new divider takes effect.
                if (value>65535 || value < 6)
                {
                    throw new ApkException("Not a valid value for LowDiv.");
               }
                _lowDiv = value;
                _highFreq = false;
                ReCalcFrequency();
                SetEmbeddedValues();
            }
        }

        [DefaultValue(true), Description("Conversion speed high frequency divider. [0..255] Valid values are [5..59]. Applicable to rev5 and higher only.")]
        public byte HighDiv
        {
            get
            {
                Refresh();
                return _highDiv;
            }
            set
            {
                // HighDiv has no range check here, and setting it selects the 60 MHz path; for
                // example, 29 gives 60e6/30 = 2 MHz.
                _highDiv = value;
                _highFreq = true;
                ReCalcFrequency();
                SetEmbeddedValues();
            }
        }

        [DefaultValue(true), Description("Conversion speed high frequency operation indicator. Applicable to rev5 only.")]
        public bool HighFrequency
        {
            get
            {
                Refresh();
                return _highFreq;
            }
            set
            {
                // Only the path flag changes here; _frequency is recomputed by the Refresh inside
                // the next getter call.
                _highFreq = value;
                SetEmbeddedValues();
            }
        }

        [DefaultValue(true), Description("750r5/10M:[91.554 Hz .. 10 MHz], 750r4:[91.554 Hz .. 750 kHz]. Typical values r4/r5:[91.554 Hz .. 750 kHz]")]
        public double Frequency
        {
            get
            {
                Refresh();
                // Each read passes the value through RoundSignificant with 5 digits, while
                // _frequency itself keeps full precision.
                return Utils.Round.RoundSignificant(_frequency, 5);
            }
            set
            {
                // Validation and divider selection run first, so an ApkException for a value that
                // is too low leaves the fields unchanged and raises no DataChanged.
                SetFreq(value);
                SetEmbeddedValues();
            }
        }
        #endregion

    }
}
