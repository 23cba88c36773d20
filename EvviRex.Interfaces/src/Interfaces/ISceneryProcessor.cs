/*
 * Processes a configuration file, optionally with a list of commands, and reports through the
 * inherited EventLogMessages event; batch variables are set and cleaned by separate calls.
 */
using EvviRex.Interfaces.Events;

namespace EvviRex.Interfaces.Interfaces
{
    public interface ISceneryProcessor : ITransmitEventLogMessages
    {
        void ProcessConfig(string filename, List<string> commands = null);
        void SetBatchVariables(string[] variables);
        void CleanBatchVariables();
    }
}
