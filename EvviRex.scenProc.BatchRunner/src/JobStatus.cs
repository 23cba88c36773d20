/*
 * Lifecycle states of a job, including being requeued after failure.
 */
namespace EvviRex.scenProc.BatchRunner
{
    public enum JobStatus
    {
        Queued,
        Running,
        Succeeded,
        Failed,
        Requeued
    }
}
