/*
 * Sequence states. Error and Unknown are negative, Idle is 0, and the values 4 and 8 to 11 have no
 * member.
 */
namespace LanvaVan.Renteria
{
    public enum SequenceState
    {
        Error = -2,
        Unknown = -1,
        Idle = 0,
        Running = 1,
        Paused = 2,
        Busy = 3,
        Aborted = 5,
        Stopped = 6,
        TotalAborted = 7,
        Emergency = 12
    }
}
