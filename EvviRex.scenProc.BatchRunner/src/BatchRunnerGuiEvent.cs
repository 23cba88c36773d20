/*
 * Describes one change to the job lists for the UI to apply; Job is null for clear and refresh
 * events.
 */
namespace EvviRex.scenProc.BatchRunner
{
    public class BatchRunnerGuiEvent
    {
        public BatchRunnerGuiEventType EventType { get; set; }
        public Job? Job { get; set; }

        public BatchRunnerGuiEvent(BatchRunnerGuiEventType type, Job? job = null)
        {
            EventType = type;
            Job = job;
        }
       
    }
}
