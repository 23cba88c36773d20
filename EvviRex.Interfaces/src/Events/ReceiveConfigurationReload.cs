/*
 * Lets a transmitter ask receivers to reload configuration; the ConfigurationChange argument
 * carries the cause, one of FSVersionChanged, AttributeDictChanged or ReloadSteps.
 */
namespace EvviRex.Interfaces.Events
{
    public delegate void TriggerConfigurationReload(ConfigurationChange change);

    public interface IReceiveTriggerConfigurationReload
    {
        public void OnTriggerConfigurationReload(ConfigurationChange change);
    }

    public interface ITransmitTriggerConfigurationReload
    {
        public event TriggerConfigurationReload TriggerConfigurationReload;
    }

    public enum ConfigurationChange
    {
        FSVersionChanged,
        AttributeDictChanged,
        ReloadSteps,
    }
}
