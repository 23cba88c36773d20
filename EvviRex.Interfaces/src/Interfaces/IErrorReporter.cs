/*
 * Takes an exception to report; each implementation decides how to report it.
 */
using System;

namespace EvviRex.Interfaces.Interfaces
{
    public interface IErrorReporter
    {
        public void ReportError(Exception exception);
    }
}
