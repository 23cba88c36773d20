/*
 * Carries one log entry's message, sender, time, level and action as event data; the constructor
 * sets each property once, and none has a setter afterward.
 */
using System;
using EvviRex.Interfaces.Events;

namespace EvviRex.EventLog
{
    public class EventLogArgs : EventArgs
    {
        public string Message { get; }
        public DateTime Time { get; }
        public EventLogLevel Level { get; }
        public string Sender { get; }
        public string Action { get; }

        /// <summary>
        /// Parameter order differs from property order: sender comes second, before time, so
        /// positional calls must follow this order.
        /// </summary>
        public EventLogArgs(string message, string sender, DateTime time, EventLogLevel level, string action)
        {
            Message = message;
            Sender = sender;
            Time = time;
            Level = level;
            Action = action;
        }
    }
}
