using System;
using System.Diagnostics;

namespace BRILATO.MicrocellHC.Stability
{
    /// <summary>
    /// Checks stability by calculating the derivative of the process value over a time
    /// and adding limits to the deviation from the setpoint and the maximal slope.
    /// </summary>
    public class DerivativeStability : EquiMaxTimeStabilityCheck
    {
        /// <summary>
        /// Measures minutes since the last setpoint. It supplies the X values for the slope and is
        /// separate from the base class's own setpoint timer.
        /// </summary>
        private readonly Stopwatch setpointTime;
        /// <summary>
        /// Measures how long the difference and slope limits have held without a break.
        /// </summary>
        private readonly Stopwatch derivativeTime;
        private readonly RollingDerivative rollingDerivative;
        private bool isstable;
        private double setpoint;

        private double lastPV;
        private double lastDerivative;

        /// <summary>
        /// Initializes a new instance of the <see cref="DerivativeStability"/> class.
        /// </summary>
        public DerivativeStability()
        {
            // The slope is taken over the last five registered PVs.
            this.rollingDerivative = new RollingDerivative(5);
            this.setpointTime = new Stopwatch();
            this.derivativeTime = new Stopwatch();

            // MaximumDerivative is compared against a slope in PV units per minute, because the X
            // values are minutes.
            this.MaximumDerivative = 0.5;
            this.MaximumDifference = 0.3;
            this.DerivativeTime = TimeSpan.FromSeconds(30);
            this.EquilibrationTime = TimeSpan.FromMinutes(5);
            this.isstable = false;

            this.lastPV = double.NaN;
            this.lastDerivative = double.NaN;
        }

        /// <summary>
        /// Gets or sets the maximum difference to the setpoint, which is considered STABLE. 
        /// </summary>
        /// <remarks>Example: if difference ist 0.3 it will be considered STABLE, even if the setpoint is 80.3 or 79.7.</remarks>
        public double MaximumDifference { get; set; }

        /// <summary>
        /// Gets or sets the maximum time derivative, which is still considered STABLE.
        /// </summary>
        public double MaximumDerivative { get; set; }

        /// <summary>
        /// Gets or sets the minimum time to wait on the setpoint, before considering the value STABLE, if all other conditions are met.
        /// </summary>
        public TimeSpan DerivativeTime { get; set; }

        protected override bool ChildIsStable
        {
            get { return UpdateCheckStability(); }
        }

        protected override void ChildRegisterNewProcessValue(double value)
        {
            // Non-finite PVs are dropped without touching the history, so the last good PV and
            // slope stay in effect.
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return; // weird data
            }

            // Before the first setpoint this stopwatch is not running, so every X is 0 and the
            // slope comes out as PositiveInfinity, which never passes.
            var minutes = this.setpointTime.Elapsed.TotalMinutes;
            this.rollingDerivative.EnqueueValue(minutes, value);
            // Absolute value: rising and falling slopes are limited alike.
            this.lastDerivative = Math.Abs(this.rollingDerivative.Derivative);
            this.lastPV = value;

            Logger.WriteLine($"DerivativeStability: PV {value:0.00} registered, derivative is {this.lastDerivative:0.0000}.", TraceLogLevel.Debug);
        }

        protected override void ChildRegisterNewSetpoint(double value)
        {
            this.isstable = false;
            this.setpoint = value;
            this.rollingDerivative.Reset();
            this.lastDerivative = double.NaN;
            this.lastPV = double.NaN;
            this.setpointTime.Restart();
            this.derivativeTime.Reset();
        }

        private bool UpdateCheckStability()
        {
            // Latched: once stable, this stays stable until the next setpoint.
            if (this.isstable) return true;

            // At least two PVs since the setpoint are needed before a slope exists.
            if (double.IsNaN(this.lastPV) || double.IsNaN(this.lastDerivative)) return false;

            // Both limits are strict. With setpoint 80 and MaximumDifference 0.3, a PV of 80.2
            // passes and 80.4 does not.
            var conditionsMet = Math.Abs(this.lastPV - this.setpoint) < this.MaximumDifference && this.lastDerivative < this.MaximumDerivative;

            if (!conditionsMet)
            {
                // Any failed check starts the hold time over from zero.
                this.derivativeTime.Reset();
            }
            else
            {
                if (this.derivativeTime.IsRunning)
                {
                    if (this.derivativeTime.Elapsed >= this.DerivativeTime)
                    {
                        this.isstable = true;

                        Logger.WriteLine("DerivativeStability: Conditions met, value stable.", TraceLogLevel.Debug);

                        return true;
                    }

                    Logger.WriteLine($"DerivativeStability: Conditions met, timer is {this.derivativeTime.Elapsed.TotalSeconds:0.00} s.", TraceLogLevel.Debug);
                    return false;
                }
                else if (conditionsMet)
                {
                    // The first passing check only starts the timer and reports false. Stability
                    // needs a later passing check at least DerivativeTime afterwards. Limits are
                    // tested only when checked, so excursions between checks go unseen.
                    this.derivativeTime.Restart();
                }
            }

            return false;
        }
    }
}
