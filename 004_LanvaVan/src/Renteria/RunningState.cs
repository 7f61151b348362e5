/*
 * Run states: running, finished, aborted and paused.
 */
namespace LanvaVan.Renteria
{
    public enum RunningState
    {
        Running = 0,
        Finished = 1,
        Aborted = 2,
        Paused = 3
    }
}
