/*
 * A RUNNER_EXITED message with no payload; it serializes to its name, and parsing only carries
 * over the topic.
 */
namespace EvviRex.scenProc.Messages;

public class RunnerExited : WorkerMessage
{
    public RunnerExited(string topic) : base("RUNNER_EXITED", topic)
    {
    }

    public override string ToString()
    {
        return Name;
    }

    public override WorkerMessage FromString(string msg, string topic)
    {
        return new RunnerExited(topic);
    }
}
