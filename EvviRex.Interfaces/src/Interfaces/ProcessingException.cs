/*
 * Defines a general processing exception that adds no data of its own. Its constructors only pass
 * the message and inner exception on to Exception.
 */
using System;

namespace EvviRex.Interfaces.Interfaces
{
    [Serializable]
    public class ProcessingException : Exception
    {
        public ProcessingException(string message, Exception error) : base(message, error)
        {
        }
        public ProcessingException()
        {
        }
        public ProcessingException(string? message) : base(message)
        {
        }
    }
}
