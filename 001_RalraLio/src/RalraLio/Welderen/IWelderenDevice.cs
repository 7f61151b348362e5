namespace RalraLio.Welderen
{
    /// <summary>
    /// The settings of a spectrometer that a hardware setup keeps.
    /// </summary>
    public interface IWelderenDevice
    {
        string Name { get; }
        float IntegrationDelay { get; }
        byte DarkCorrectionEnable { get; }
        byte DarkCorrectionForgetPercentage { get; }
        byte SmoothingSmoothModel { get; }
        ushort SmoothingSmoothPix { get; }
        bool UseHighResAdc { get; }
    }
}
