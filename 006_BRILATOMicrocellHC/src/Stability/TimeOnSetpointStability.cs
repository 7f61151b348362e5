using System;
using System.Diagnostics;

namespace BRILATO.MicrocellHC.Stability
{
    /// <summary>
    /// Judges the stability of the system by the time that is spent on the setpoint.
    /// </summary>
    public class TimeOnSetpointStability : EquiMaxTimeStabilityCheck
    {
        private readonly Stopwatch onSetpointTime;
        private double setpoint;

        private bool isstable;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeOnSetpointStability"/> class.
        /// </summary>
        public TimeOnSetpointStability()
        {
            this.isstable = false;

            this.onSetpointTime = new Stopwatch();
            // Until a setpoint is registered, PVs are compared against 0.
            this.setpoint = 0;

            this.Tolerance = 0.1;
            this.TimeOnSetpoint = TimeSpan.FromSeconds(20);
        }

        /// <summary>
        /// Gets or sets the tolerance, the deviation from the setpoint which is still considered STABLE.
        /// </summary>
        public double Tolerance { get; set; }

        /// <summary>
        /// Gets or sets the time that PV has to be STABLE and within tolerance before value is recognized as STABLE (default: 20 s).
        /// </summary>
        public TimeSpan TimeOnSetpoint { get; set; }

        protected override bool ChildIsStable
        {
            get { return this.UpdateCheckStability(); }
        }

        protected override void ChildRegisterNewProcessValue(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                // A non-finite PV counts as leaving the setpoint.
                this.onSetpointTime.Reset();
                return; // weird data
            }

            // The comparison is strict, and the sign of Tolerance is ignored. Start on a running
            // stopwatch keeps it counting, so the time runs from the first in-tolerance PV until a
            // PV falls outside.
            if (Math.Abs(value - this.setpoint) < Math.Abs(this.Tolerance))
            {
                this.onSetpointTime.Start();
            }
            else
            {
                this.onSetpointTime.Reset();
            }
        }

        protected override void ChildRegisterNewSetpoint(double value)
        {
            this.isstable = false;
            this.setpoint = value;
            // Time spent on the old setpoint does not count toward the new one.
            this.onSetpointTime.Reset();

            Logger.WriteLine($"TimeOnSetpointStability: New Setpoint registered: {value}", TraceLogLevel.Debug);
        }

        private bool UpdateCheckStability()
        {
            // Latched until the next setpoint.
            if (this.isstable) return true;

            // Elapsed must strictly exceed TimeOnSetpoint. The stopwatch runs on between PVs, so
            // it measures wall time, not a count of samples.
            if (this.onSetpointTime.IsRunning && this.onSetpointTime.Elapsed > this.TimeOnSetpoint)
            {
                this.isstable = true;

                Logger.WriteLine("TimeOnSetpointStability: Stability reached.", TraceLogLevel.Debug);

                return true;
            }
            else if (this.onSetpointTime.IsRunning)
            {
                Logger.WriteLine($"TimeOnSetpointStability: On setpoint, for currently {this.onSetpointTime.Elapsed.TotalSeconds} s.", TraceLogLevel.Debug);

                return false;
            }
            else return false;
        }
    }
}
