/*
 * Buffer kinds: word, long, their setpoint forms, sample, and CrSample.
 */
namespace LanvaVan.Renteria
{
    public enum buffertypes
    {
        WordBuffer,
        LongBuffer,
        SetpointWordBuffer,
        SetpointLongBuffer,
        SampleBuffer,
        CrSampleBuffer
    }
}
