/*
 * Pairs of interfaces split settings-change and trigger-configuration-reload notices into a sender
 * side, which exposes an event, and a receiver side, which has a handler method.
 */
namespace EvviRex.Interfaces
{
    public interface TransmitSettingsChanged
    {
        event SettingsChanged SettingsChanged;
    }

    public interface ReceiveSettingsChanged
    {
        void OnSettingsChanged();
    }

    /// <summary>
    /// This takes no arguments, so handlers learn only that settings changed, not which ones.
    /// </summary>
    public delegate void SettingsChanged();

    public interface TransmitTriggerConfigurationReload
    {
        event TriggerConfigurationReload TriggerConfigurationReload;
    }

    public interface ReceiveTriggerConfigurationReload
    {
        void OnTriggerConfigurationReload(ConfigurationChange change);
    }
}
