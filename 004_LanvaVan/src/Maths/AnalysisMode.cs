/*
 * Analysis runs either automatically or manually, and Automatic is the zero default value.
 */
namespace LanvaVan.Maths
{
    public enum AnalysisMode { Automatic, Manual }
}
