/*
 * Defines the single callback a component implements to receive event log messages.
 */
namespace EvviRex.Interfaces.Events {
    using System;
    public interface IReceiveEventLogMessage {
        void OnEventLogMessage(string message, string sender, DateTime time, EventLogLevel level, string action);
    }
}
