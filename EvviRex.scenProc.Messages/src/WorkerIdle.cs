/*
 * A WORKER_IDLE message with no payload: its text is the bare name, and FromString keeps only the
 * topic.
 */
namespace EvviRex.scenProc.Messages;

public class WorkerIdle : WorkerMessage
{
    public WorkerIdle(string topic) : base("WORKER_IDLE", topic)
    {
    }

    public override string ToString()
    {
        return Name;
    }

    public override WorkerMessage FromString(string msg, string topic)
    {
        return new WorkerIdle(topic);
    }
}
