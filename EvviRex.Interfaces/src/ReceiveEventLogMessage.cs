/*
 * Declares a callback taking a message, a sender string, a DateTime and an EventLogLevel.
 */
using System;
namespace EvviRex.Interfaces
{
    public interface ReceiveEventLogMessage
    {
        void OnEventLogMessage(String message, string sender, DateTime time, EventLogLevel level);
    }
}
