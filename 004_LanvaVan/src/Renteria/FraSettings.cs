using System;
using System.ComponentModel;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Shows and parses the DSG wave types of the FRA2 by member name.
    /// </summary>
    public class WaveTypeTypeConverter : EnumConverter
    {
        public WaveTypeTypeConverter()
            : base(typeof(Fra2.WaveType))
        {
        }
    }

    /// <summary>
    /// Base of the FRA2 register settings. A setting does not talk to the device itself: a change
    /// raises DataChanged, on which the owning Fra2 writes the registers (and reads them back),
    /// and every read first raises RequestRetrieveData, on which the Fra2 loads the registers from
    /// the device. A setting not assigned to a Fra2 just keeps its values.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class FraSetting
    {
        internal event EventHandler DataChanged;

        internal event EventHandler RequestRetrieveData;

        /// <summary>
        /// Writes the values of this setting to the device.
        /// </summary>
        internal void SetEmbeddedValues()
        {
            EventHandler handler = DataChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Loads the values of this setting from the device.
        /// </summary>
        protected void Refresh()
        {
            EventHandler handler = RequestRetrieveData;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// A value of this setting, after loading the setting from the device.
        /// </summary>
        protected T Get<T>(ref T field)
        {
            Refresh();
            return field;
        }

        /// <summary>
        /// Sets a value of this setting and writes the setting to the device.
        /// </summary>
        protected void Set<T>(ref T field, T value)
        {
            field = value;
            SetEmbeddedValues();
        }
    }

    /// <summary>
    /// VCO of the DSG: a PLL whose frequency is the variable divider over 2^16 of the 32 MHz
    /// maximum, so divider 32768 gives 16 MHz and 65536 gives 32 MHz.
    /// </summary>
    public class FraVco : FraSetting
    {
        private const double MAX_VCO_FREQ = 32000000.0;
        private const double VCO_REF_DIV = 65536.0;

        internal int _div;

        /// <summary>
        /// The lowest VCO frequency, 16 MHz.
        /// </summary>
        public FraVco()
            : this(32768)
        {
        }

        public FraVco(int div)
        {
            _div = div;
        }

        /// <summary>
        /// VCO frequency for the given PLL variable divider.
        /// </summary>
        public static double CalculateFrequency(int div)
        {
            return MAX_VCO_FREQ * div / VCO_REF_DIV;
        }

        [Description("PLL variable divider. [32768..65536]")]
        public int Div
        {
            get { return Get(ref _div); }
            set { Set(ref _div, value); }
        }

        [Description("VCO frequency. [16 MHz..32 MHz]")]
        public double Frequency
        {
            get { return CalculateFrequency(Div); }
            set { Div = Convert.ToInt32(value * VCO_REF_DIV / MAX_VCO_FREQ); }
        }

        public override string ToString()
        {
            return string.Format("{0} Hz", CalculateFrequency(_div));
        }
    }

    /// <summary>
    /// Step and divider of the DSG signal table (see <see cref="Fra2.CalcDsgFrequency"/>).
    /// </summary>
    public class FraStepDiv : FraSetting
    {
        internal short _step;
        internal short _div;

        public FraStepDiv()
            : this(0, 0)
        {
        }

        public FraStepDiv(short step, short div)
        {
            _step = step;
            _div = div;
        }

        [Description("DSG step. [0..10]")]
        public short Step
        {
            get { return Get(ref _step); }
            set { Set(ref _step, value); }
        }

        [Description("DSG divider. [0..5]")]
        public short Div
        {
            get { return Get(ref _div); }
            set { Set(ref _div, value); }
        }

        public override string ToString()
        {
            return string.Format("{0}; {1}", _step, _div);
        }
    }

    /// <summary>
    /// The two memory clock dividers of the DSG (used with DSG divider 3 and 4).
    /// </summary>
    public class FraMemclkDivs : FraSetting
    {
        internal int _div1;
        internal int _div2;

        public FraMemclkDivs()
            : this(2, 2)
        {
        }

        public FraMemclkDivs(int div1, int div2)
        {
            _div1 = div1;
            _div2 = div2;
        }

        [Description("First memory clock divider. [2..65536]")]
        public int Div1
        {
            get { return Get(ref _div1); }
            set { Set(ref _div1, value); }
        }

        [Description("Second memory clock divider. [2..65536]")]
        public int Div2
        {
            get { return Get(ref _div2); }
            set { Set(ref _div2, value); }
        }

        public override string ToString()
        {
            return string.Format("{0}; {1}", _div1, _div2);
        }
    }

    /// <summary>
    /// AD conversion speed of the FRA2: the ADC samples at the VCO frequency divided by the CIC
    /// pre-divider and the decimator divider.
    /// </summary>
    public class FraConvSpeed : FraSetting
    {
        private readonly Fra2 _fra2;
        internal short _preDiv;
        internal int _div;

        public FraConvSpeed(Fra2 fra2, short preDiv, int div)
        {
            _fra2 = fra2;
            _preDiv = preDiv;
            _div = div;
        }

        /// <summary>
        /// ADC sampling frequency for a VCO frequency and the two dividers.
        /// </summary>
        public static double CalcADCSamplingFrequency(double vcoFrequency, int preDiv, int div)
        {
            return vcoFrequency / (preDiv * div);
        }

        [Description("CIC pre-divider.")]
        public short PreDiv
        {
            get { return Get(ref _preDiv); }
            set { Set(ref _preDiv, value); }
        }

        [Description("Decimator divider.")]
        public int Div
        {
            get { return Get(ref _div); }
            set { Set(ref _div, value); }
        }

        /// <summary>
        /// ADC sampling frequency with the current VCO frequency of the Fra2.
        /// </summary>
        [Description("ADC sampling frequency.")]
        public double SamplingFrequency
        {
            get { return CalcADCSamplingFrequency(_fra2.Vco.Frequency, PreDiv, Div); }
        }

        /// <summary>
        /// Duration of one acquisition: every period holds PointsPerPeriod points of AddsPerPoint
        /// samples each.
        /// </summary>
        [Description("Duration of the acquisition of the signal.")]
        public double SampleTime
        {
            get { return (double)_fra2.AddsPerPoint * _fra2.PointsPerPeriod * _fra2.NrOfPeriods / SamplingFrequency; }
        }

        public override string ToString()
        {
            return string.Format("{0}; {1}", _preDiv, _div);
        }
    }

    /// <summary>
    /// Pre-divider and divider of the low frequency filter of the FRA2.
    /// </summary>
    public class FraLowFreqFilter : FraSetting
    {
        internal short _preDiv;
        internal int _div;

        public FraLowFreqFilter()
            : this(0, 0)
        {
        }

        public FraLowFreqFilter(short preDiv, int div)
        {
            _preDiv = preDiv;
            _div = div;
        }

        [Description("Low frequency filter pre-divider.")]
        public short PreDiv
        {
            get { return Get(ref _preDiv); }
            set { Set(ref _preDiv, value); }
        }

        [Description("Low frequency filter divider.")]
        public int Div
        {
            get { return Get(ref _div); }
            set { Set(ref _div, value); }
        }

        public override string ToString()
        {
            return string.Format("{0}; {1}", _preDiv, _div);
        }
    }
}
