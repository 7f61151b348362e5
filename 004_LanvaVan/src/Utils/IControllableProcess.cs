namespace LanvaVan.Utils
{
    /// <summary>
    /// A controller reads ProcessVariable and writes ProcessInput.
    /// </summary>
    public interface IControllableProcess
    {
        /// <summary>
        /// Measured process variable.
        /// </summary>
        double ProcessVariable { get; set; }
        /// <summary>
        /// This is the manipulated variable.
        /// </summary>
        double ProcessInput { get; set; }
    }
}
