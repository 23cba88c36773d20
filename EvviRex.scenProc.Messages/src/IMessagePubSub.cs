/*
 * Contract for publishing worker messages and receiving parsed ones through an event.
 */
namespace EvviRex.scenProc.Messages;

public interface IMessagePubSub
{
    event WorkerMessageReceived MessageReceived;
    void Subscribe(int subPort, string topic = "", string topic2 = "");
    void PublishMessage(WorkerMessage message);
}
