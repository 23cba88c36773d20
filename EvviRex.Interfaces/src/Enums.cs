/*
 * Enumerations carried by the events and texture code; EventLogLevel goes with EventLogMessage,
 * and ConfigurationChange goes with TriggerConfigurationReload.
 */
namespace EvviRex.Interfaces
{
    public enum EventLogLevel
    {
        None,
        Information,
        Warning,
        Error,
    }

    public enum AlphaType
    {
        White,
        Black,
        BlackWhite,
        Gradient,
    }

    public enum DxtCompression
    {
        None = 0,
        DXT1 = 827611204,
        DXT3 = 861165636,
        DXT5 = 894720068
    }

    public enum ConfigurationChange
    {
        FSVersionChanged,
        AttributeDictChanged,
        ReloadSteps
    }

}
