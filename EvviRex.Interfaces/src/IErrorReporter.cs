using System;

namespace EvviRex.Interfaces
{
    /// <summary>
    /// Takes the exception object itself, so callers pass the original exception, not text.
    /// </summary>
    public interface IErrorReporter
    {
        /// <summary>
        /// Reports a custom error message that may be disposed depending on caller-specified settings
        /// </summary>
        /// <param name="exception"></param>
        void ReportError(Exception exception);
    }

}
