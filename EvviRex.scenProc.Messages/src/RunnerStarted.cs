/*
 * A RUNNER_STARTED message without fields: the wire text is its name alone, and FromString keeps
 * just the topic.
 */
namespace EvviRex.scenProc.Messages;

public class RunnerStarted : WorkerMessage
{
    public RunnerStarted(string topic) : base("RUNNER_STARTED", topic)
    {
    }

    public override string ToString()
    {
        return Name;
    }

    public override WorkerMessage FromString(string msg, string topic)
    {
        return new RunnerStarted(topic);
    }
}
