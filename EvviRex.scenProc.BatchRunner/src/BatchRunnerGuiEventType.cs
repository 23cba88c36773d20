/*
 * Names the add, remove, refresh and clear notifications for both job lists.
 */
namespace EvviRex.scenProc.BatchRunner
{
    public enum BatchRunnerGuiEventType
    {
        JobQueueAddItem,
        JobQueueRemoveItem,
        JobQueueRefresh,
        JobQueueCleared,
        JobsDoneAddItem,
        JobsDoneRefresh,
        JobsDoneCleared
    }
}
