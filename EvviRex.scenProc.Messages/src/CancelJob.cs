/*
 * A CANCEL_JOB message with no payload: it serializes to its name alone, and parsing keeps only
 * the topic.
 */
namespace EvviRex.scenProc.Messages;

public class CancelJob : WorkerMessage
{
    public CancelJob(string topic) : base("CANCEL_JOB", topic)
    {
    }

    public override string ToString()
    {
        return Name;
    }

    public override WorkerMessage FromString(string msg, string topic)
    {
        return new CancelJob(topic);
    }
}
