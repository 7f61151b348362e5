namespace LanvaVan.Utils
{
    /// <summary>
    /// One DoControlStep works the loop once: it measures, computes the error and drives the
    /// process input.
    /// </summary>
    public interface IProcessControl
    {
        /// <summary>
        /// Get a reference to the underlying process
        /// </summary>
        IControllableProcess Process { get; set; }
        /// <summary>
        /// Get a reference to the control algroithm
        /// </summary>
        IProcessControllerCalculation ProcessControlCalculation { get; set; }

        /// <summary>
        /// The setpoint to be controlled to.
        /// </summary>
        double Setpoint { get; set; }

        /// <summary>
        /// The normal error is the difference between the setpoint and the processvariable.
        /// </summary>
        double Error { get; set; }

        /// <summary>
        /// One iteration of the process control.
        /// </summary>
        void DoControlStep();
    }
}
