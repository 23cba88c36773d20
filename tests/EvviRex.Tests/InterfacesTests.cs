/*
 * Checks the event hub's basic contract. After a reset, a registered transmitter's messages reach
 * a registered receiver, and they stop reaching it once the receiver is unregistered.
 */
using EvviRex.Interfaces.Events;
using Xunit;

namespace EvviRex.Tests
{
    public class InterfacesTests
    {
        private class Sender : ITransmitEventLogMessages
        {
            public event EventLogMessages EventLogMessages;
            public void Send(string text) => EventLogMessages?.Invoke(new List<EventLogMessage> { new EventLogMessage(text, "test", DateTime.Now, EventLogLevel.Warning, "") });
        }

        private class Receiver : IReceiveEventLogMessages
        {
            public List<string> Got = new List<string>();
            public void OnEventLogMessages(List<EventLogMessage> logMessages) => Got.AddRange(logMessages.Select(m => m.Message));
        }

        [Fact]
        public void NewHubDeliversFromTransmitterToReceiverUntilUnregistered()
        {
            // A fresh instance, so components registered by other tests cannot send or receive
            // here.
            EventDistributor.ResetInstance();
            Sender sender = new Sender();
            Receiver receiver = new Receiver();
            EventDistributor.Instance.RegisterComponent(sender);
            EventDistributor.Instance.RegisterComponent(receiver);
            sender.Send("one");
            EventDistributor.Instance.UnRegisterComponent(receiver);
            sender.Send("two");
            Assert.Equal(new[] { "one" }, receiver.Got);
        }
    }
}
