namespace EvviRex.Interfaces
{
    /// <summary>
    /// The change value tells listeners what kind of configuration reload to perform.
    /// </summary>
    public delegate void TriggerConfigurationReload(ConfigurationChange change);

    public interface ITransmitTriggerConfigurationReload
    {
        event TriggerConfigurationReload TriggerConfigurationReload;
    }
}
