using LanvaVan.Maths;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Callers should check Valid before using either Z value below.
    /// </summary>
    public interface ImpedanceAnalyzerConnection
    {
        Complex GetZAdmittance(double frequency);
        Complex GetZImpedance(double frequency);

        // Precondition: 
        // implementation checks if precondition is satisfied
        bool Valid { get; }
    }
}
