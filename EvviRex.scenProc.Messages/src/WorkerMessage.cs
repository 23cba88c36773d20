/*
 * Base for all messages: Name leads the wire text and selects the parser, while Topic travels as a
 * separate frame.
 */
namespace EvviRex.scenProc.Messages;

public abstract class WorkerMessage
{
    protected WorkerMessage(string name, string topic)
    {
        Name = name;
        Topic = topic;
    }

    public string Topic { get; set; }

    public string Name { get; set; }

    public abstract override string ToString();

    public abstract WorkerMessage FromString(string msg, string topic);
}
