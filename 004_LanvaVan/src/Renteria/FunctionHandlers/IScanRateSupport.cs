/*
 * Reports a scan rate and an interval time, and whether scanning is supported.
 */
namespace LanvaVan.Renteria.FunctionHandlers
{
    public interface IScanRateSupport
    {
        double GetScanRate();
        double GetIntervalTime();
        bool IsScanSupported();
    }
}
