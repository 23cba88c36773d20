/*
 * A JOB_FAILED message without fields: ToString yields only the name, and FromString ignores the
 * text beyond taking the topic.
 */
namespace EvviRex.scenProc.Messages;

public class JobFailed : WorkerMessage
{
    public JobFailed(string topic) : base("JOB_FAILED", topic)
    {
    }

    public override string ToString()
    {
        return Name;
    }

    public override WorkerMessage FromString(string msg, string topic)
    {
        return new JobFailed(topic);
    }
}
