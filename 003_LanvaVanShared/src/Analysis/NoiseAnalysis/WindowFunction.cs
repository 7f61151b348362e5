namespace LanvaVan.Shared.Analysis.NoiseAnalysis
{
    /// <summary>
    /// The window applied to the time records before the noise spectrum is calculated; Square
    /// leaves them as they are.
    /// </summary>
    public enum WindowFunction
    {
        Square,
        Bartlett,
        Hamming,
        Hanning,
        Blackman
    }
}
