namespace LanvaVan.Shared.Analysis.NoiseAnalysis
{
    /// <summary>
    /// How the noise spectrum is calculated: by Fourier transform or by the maximum entropy
    /// method.
    /// </summary>
    public enum NoiseAnalysisMethod
    {
        FFT,
        MEM
    }
}
