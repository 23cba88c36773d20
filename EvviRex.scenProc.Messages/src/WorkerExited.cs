/*
 * A WORKER_EXITED message carrying no data; ToString returns the name, and parsing restores only
 * the topic.
 */
namespace EvviRex.scenProc.Messages;

public class WorkerExited : WorkerMessage
{
    public WorkerExited(string topic) : base("WORKER_EXITED", topic)
    {
    }

    public override string ToString()
    {
        return Name;
    }

    public override WorkerMessage FromString(string msg, string topic)
    {
        return new WorkerExited(topic);
    }
}
