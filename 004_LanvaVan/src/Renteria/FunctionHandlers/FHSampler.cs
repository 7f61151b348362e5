using System;
using System.ComponentModel;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.FunctionHandlers
{
    /// <summary>
    /// FunctionHandler that holds the interface at its last point and samples the signals of its
    /// sampler at the sampler's rate (see <see cref="Function.Autolab_Sample"/>).
    /// </summary>
    [Serializable]
    public class FHSampler : FunctionHandler
    {
        /// <summary>
        /// Id the embedded function handler is created from.
        /// </summary>
        private const int FunctionIdSample = 0x30201;

        /// <summary>
        /// Initializes a new instance of the <see cref="FHSampler"/> class with a single segment
        /// sampler (current, potential and time at the line period) of the given instrument.
        /// </summary>
        /// <param name="instrument">An available <see cref="Renteria.Instrument" />, or null for no sampler.</param>
        public FHSampler(Instrument instrument)
            : base("FHSampler", FunctionIdSample)
        {
            ViewDataID = "FHSampler";

            CommandParameters13.Add(new CommandHParameter(ParameterNames.Sampler, "Sampler", new HObjectParameter(null), true));
            CommandParameters13.SetParent(this);

            // Without a registered instrument the step has no sampler until one is set.
            if (instrument != null && TheRenteria.FindInstance(instrument) != null)
            {
                Sampler = HEISampler.CreateSingleSegmentSampler(instrument, true, true, true);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FHSampler"/> class on the default instrument.
        /// </summary>
        public FHSampler()
            : this(TheRenteria.DefaultInstance.GetInstrument())
        {
        }

        /// <summary>
        /// Holds the sampler.
        /// </summary>
        [Category("Configuration"), Description("Sampler settings.")]
        public HEISampler Sampler
        {
            get
            {
                return CommandParameters13[ParameterNames.Sampler].Value as HEISampler;
            }
            set
            {
                CommandParameters13[ParameterNames.Sampler].Value = value;
                if (value != null)
                {
                    value.Parent = this;
                }
            }
        }

        /// <summary>
        /// Parameter names associated with inputs and outputs.
        /// </summary>
        public class ParameterNames
        {
            /// <summary>
            /// Parameter name for the <see cref="FHSampler.Sampler"/>.
            /// </summary>
            public const string Sampler = "Signals sampler";
        }
    }
}
