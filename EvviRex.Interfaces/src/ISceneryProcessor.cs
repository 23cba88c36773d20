/*
 * Scenery processor contract; because it is an ITransmitEventLogMessage, registering it with
 * EventDistributor relays its log messages.
 */
using System.Collections.Generic;

namespace EvviRex.Interfaces
{
    public interface ISceneryProcessor : ITransmitEventLogMessage
    {
        void ProcessConfig(string filename, List<string> commands = null);

        void SetBatchVariables(string[] variables);
        void CleanBatchVariables();
    }
}
