/*
 * An EXIT_WORKER message carrying no data; the wire text is just its name, and parsing restores
 * only the topic.
 */
namespace EvviRex.scenProc.Messages;

public class ExitWorker : WorkerMessage
{
    public ExitWorker(string topic) : base("EXIT_WORKER", topic)
    {
    }

    public override string ToString()
    {
        return Name;
    }

    public override WorkerMessage FromString(string msg, string topic)
    {
        return new ExitWorker(topic);
    }
}
