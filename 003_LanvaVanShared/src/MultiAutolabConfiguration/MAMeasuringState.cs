using System.ComponentModel;

namespace LanvaVan.Shared.MultiAutolabConfiguration
{
    /// <summary>
    /// Where an instrument of the multi-instrument configuration is in its run.
    /// </summary>
    [TypeConverter(typeof(MAMeasuringStateTypeConverter))]
    public enum MAMeasuringState
    {
        Idle,
        Preparing,
        Waiting,
        Measuring,
        Paused,
        Finishing
    }
}
