/*
 * Whether a worker is waiting for work or executing one.
 */
namespace EvviRex.scenProc.BatchRunner
{
    public enum WorkerStatus
    {
        Idle,
        Running
    }
}
