/*
 * A JOB_SUCCEEDED message with no payload; its text is the bare name, and parsing keeps just the
 * topic.
 */
namespace EvviRex.scenProc.Messages;

public class JobSucceeded : WorkerMessage
{
    public JobSucceeded(string topic) : base("JOB_SUCCEEDED", topic)
    {
    }

    public override string ToString()
    {
        return Name;
    }

    public override WorkerMessage FromString(string msg, string topic)
    {
        return new JobSucceeded(topic);
    }
}
