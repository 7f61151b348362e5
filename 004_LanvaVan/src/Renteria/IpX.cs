/*
 * Pre- and post-calibration steps, writing calibration data, and reading pXCalibrationData.
 */
namespace LanvaVan.Renteria
{
    public interface IpX
    {
        void PreCalibrate();
        void PostCalibrate();
        void WriteCalibrationData();
        pXCalibrationData pXCalibrationData { get; }
    }
}
