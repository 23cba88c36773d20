/*
 * Signals that a model cannot be read because its author does not allow it; Message always returns
 * one fixed text, whatever message a constructor was given.
 */
namespace EvviRex.Interfaces.Events
{
    public class NotAllowedReadException : Exception
    {
        // Constructors
        public NotAllowedReadException() : base() { }
        public NotAllowedReadException(string message) : base(message) { }
        public NotAllowedReadException(string message, Exception innerException) : base(message, innerException) { }

        public override string Message => "ModelConverterX can not read this model, because the author does not want ModelConverterX to be able to do so.";
    }
}
