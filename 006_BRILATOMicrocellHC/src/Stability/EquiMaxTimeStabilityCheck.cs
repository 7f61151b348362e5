using System;
using System.Diagnostics;

namespace BRILATO.MicrocellHC.Stability
{
    /// <summary>
    /// Implements the IStabilityCheck by registering maximum and equilibration times.
    /// </summary>
    public abstract class EquiMaxTimeStabilityCheck : IStabilityCheck
    {
        /// <summary>
        /// Runs from the last setpoint. MaximumTime is measured against it.
        /// </summary>
        private readonly Stopwatch setpointTimer;
        /// <summary>
        /// Starts when the child first reports stable. EquilibrationTime is measured against it.
        /// </summary>
        private readonly Stopwatch equilibrationTimer;

        private bool forceStable; // throw the check NOW

        /// <summary>
        /// Gets a value indicating whether this instance is stable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is stable; otherwise, <c>false</c>.
        /// </value>
        protected abstract bool ChildIsStable { get; }

        /// <summary>
        /// Registers the new setpoint.
        /// </summary>
        /// <param name="value">The new setpoint.</param>
        protected abstract void ChildRegisterNewSetpoint(double value);

        /// <summary>
        /// Registers the new process value.
        /// </summary>
        /// <param name="value">The new PV.</param>
        protected abstract void ChildRegisterNewProcessValue(double value);

        /// <summary>
        /// Initializes a new instance of the <see cref="EquiMaxTimeStabilityCheck"/> class.
        /// </summary>
        public EquiMaxTimeStabilityCheck()
        {
            this.forceStable = false;

            this.setpointTimer = new Stopwatch();
            this.equilibrationTimer = new Stopwatch();

            this.EquilibrationTime = TimeSpan.FromSeconds(300);
            this.MaximumTime = TimeSpan.FromHours(12);
        }

        /// <summary>
        /// The maximum time after which the value is recognised as STABLE (default: 12 h).
        /// </summary>
        public TimeSpan MaximumTime { get; set; }

        /// <summary>
        /// Time that PV has be be in range while <see cref="IStabilityCheck.IsStable"/> == true before value is recognized as STABLE (default: 300 s).
        /// </summary>
        public TimeSpan EquilibrationTime { get; set; }

        /// <summary>
        /// Gets a value indicating whether this value is stable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is stable; otherwise, <c>false</c>.
        /// </value>
        public bool IsStable { get { return this.CheckStability(); } }

        /// <summary>
        /// Registers a new PV.
        /// </summary>
        /// <param name="value">The value.</param>
        public void RegisterNewProcessValue(double value)
        {
            this.ChildRegisterNewProcessValue(value);
        }

        /// <summary>
        /// Registers a new setpoint.
        /// </summary>
        /// <param name="value">The value.</param>
        public void RegisterNewSetpoint(double value)
        {
            // Base timers and the latch are reset before the child resets its own state, so every
            // stage restarts from the same setpoint.
            this.setpointTimer.Restart();
            this.equilibrationTimer.Reset();
            this.forceStable = false;

            this.ChildRegisterNewSetpoint(value);
        }

        private bool CheckStability()
        {
            // forceStable stays true until the next RegisterNewSetpoint.
            if (this.forceStable) return true;

            // This timer is not running before the first setpoint, so MaximumTime cannot fire
            // until a setpoint is registered.
            if (this.setpointTimer.IsRunning && this.setpointTimer.Elapsed >= this.MaximumTime)
            {
                Logger.WriteLine("DerivativeStability: Maximum time constraints reached.", TraceLogLevel.Debug);

                this.forceStable = true;
                return true;
            }

            // Once started, equilibration is not stopped by the child turning unstable. Only a new
            // setpoint resets it.
            if (this.equilibrationTimer.IsRunning)
            {
                var equilibrated = this.equilibrationTimer.Elapsed >= this.EquilibrationTime;
                if (equilibrated) this.forceStable = true;

                Logger.WriteLine($"Stability: Equilibration {this.equilibrationTimer.Elapsed.TotalSeconds:0.00} s of {this.EquilibrationTime.TotalSeconds:0.00} s elapsed.", TraceLogLevel.Debug);
                return equilibrated;
            }
            else
            {
                // The child is consulted only while equilibration has not started. Its first true
                // starts the timer, yet this call still returns false. With
                // TimeOnSetpointStability defaults, STABLE comes at least 20 s + 300 s after the
                // PV enters tolerance, and only while IsStable is polled.
                if (this.ChildIsStable)
                {
                    Logger.WriteLine("Stability: Equilibration time started.", TraceLogLevel.Debug);
                    this.equilibrationTimer.Restart();
                }
            }

            return false;
        }
    }
}
