/*
 * Implementers expose TriggerConfigurationReload, a single event subscribers attach handlers to.
 */
namespace EvviRex.Interfaces
{
    public interface ITransmitTriggerConfigurationReload
    {
        event TriggerConfigurationReload TriggerConfigurationReload;
    }
}
