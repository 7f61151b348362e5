using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.Serialization;
using LanvaVan.Renteria.Options;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Utils.Sequencer.Simulation;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.Apk;
using LanvaVan.Maths;

namespace LanvaVan.Renteria.FunctionHandlers
{
    /// <summary>
    /// Function handler for a linear sweep voltammetry
    /// </summary>
    [Serializable()]
    [DefaultProperty("StartValue")]
    public class FHLinearSweep : FHCyclicVoltammetry2
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public FHLinearSweep() : this("FHLinearSweep") { }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">name</param>
        protected FHLinearSweep(string name)
        {
            this.FunctionID = 196869;
            this.LocalizedText = this.Name = name;
            this.ViewDataID = this.Name;
            // Set through base because this class's NrofStopCrossings setter always throws; a
            // linear sweep stops at the first crossing of the stop value.
            base.NrofStopCrossings = 1;

            this.StartValue = 0.0; 
            this.StopValue = 1.00;
            this.Step = 2.44 / 1000;          // 2.44 mV
            this.IntervalTime = 24.4 / 1000;  // 24.4 ms
            this.InitialDirectionDependancy = null;
        }
        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        protected FHLinearSweep(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }


        /// <summary>
        /// Gets the number of stop crossings; it cannot be set.
        /// </summary>
        [Browsable(false)]
        public override int NrofStopCrossings
        {
            get { return base.NrofStopCrossings; }
            // Fixed at one by the constructor. Callers that copy settings generically must skip
            // this property or catch ApkException.
            set { throw new ApkException("Cannot set NrofStopCrossings"); }
        }

        /// <summary>
        /// Gets or sets the stop potential.
        /// </summary>
        [Description("value at which the sweep should stop"), Category("Configuration")]
        public override double StopValue
        {
            get { return base.StopValue; }
            set { base.StopValue = value; }
        }
        /// <summary>
        /// Gets or sets the upper vertex potential.
        /// </summary>
        [Browsable(false)]
        public override double UpperVertex
        {
            get { return base.UpperVertex; }
            set { base.UpperVertex = value; }
        }
        /// <summary>
        /// Gets or sets the start potential.
        /// </summary>
        [Description("value at which the sweep should start"), Category("Configuration")]
        public override double StartValue
        {
            get { return base.StartValue; }
            set { base.StartValue = value; }
        }
        /// <summary>
        /// Gets or sets the lower vertex potential.
        /// </summary>
        [Browsable(false)]
        public override double LowerVertex
        {
            get { return base.LowerVertex; }
            set { base.LowerVertex = value; }
        }


        /// <summary>
        /// Gets the calculated number of points.
        /// </summary>
        /// <remarks>
        /// This value is calculated from the sweep ranges and stepsize. The machines may create one extra point.
        /// </remarks>
        public override int CalculatedNrOfPoints
        {
            get
            {
                double start = this.GetDiscreteValue(this.StartValue);
                double stop = this.GetDiscreteValue(this.StopValue);
                double step = this.GetDiscreteValue(this.Step);
                // A zero step returns 0 rather than dividing. Infinity or NaN would make
                // Convert.ToInt32 throw OverflowException.
                if (step == 0) return 0;
                // Direction does not matter because both differences are absolute. If the discrete
                // values equal the defaults, start 0, stop 1 and step 0.00244 give 1 / 0.00244 =
                // 409.8, rounded up to 410. Start equal to stop gives 0.
                return Convert.ToInt32(Math.Ceiling(Math.Abs((start - stop)) / Math.Abs(step)));
            }
        }

        /// <summary>
        /// Returns false.
        /// </summary>
        /// <returns>false.</returns>
        public override bool IsScanSupported()
        {
            return false;
        }


        /// <summary>
        /// Returns the display name.
        /// </summary>
        public override string ToString()
        {
            return "Linear sweep";
        }

        internal override double MaxAppliedValue()
        {
            // Only start and stop bound a linear sweep. The hidden vertex values are not counted.
            return Statistics.MaxAbs(new double[] {StartValue, StopValue});
        }

        /// <summary>
        /// Return a simulator of this FH.
        /// </summary>
        /// <returns>SimFHLinearSweep</returns>
        public override SimulatorBase GetSimulator()
        {
            return new SimFHLinearSweep(this);
        }

        /// <summary>
        /// See base.
        /// </summary>
        public override IEnumerable<ICommandParameter> GetRealtimeParameters()
        {
            // These keys must exist in CommandParameters13. Only stop value, step and scan rate
            // are offered as realtime parameters.
            yield return this.CommandParameters13["Stop value"];
            yield return this.CommandParameters13["Step"];
            yield return this.CommandParameters13["Scanrate"];
        }
    }

}
