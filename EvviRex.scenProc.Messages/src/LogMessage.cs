/*
 * Log message whose text follows its name and a '|' separator.
 */
namespace EvviRex.scenProc.Messages;

public class LogMessage : WorkerMessage
{
    public string Message { get; set; }

    public LogMessage(string topic) : base("EVENT_LOG_MESSAGE", topic)
    {
    }

    public override string ToString()
    {
        return Name + "|" + Message;
    }

    public override WorkerMessage FromString(string msg, string topic)
    {
        // Everything after the first '|' is kept whole, so further '|' characters in the text
        // survive a round trip.
        return new LogMessage(topic) { Message = msg.Substring(msg.IndexOf('|') + 1) };
    }
}
