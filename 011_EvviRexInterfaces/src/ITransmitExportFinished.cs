namespace EvviRex.Interfaces
{
    /// <summary>
    /// Raised after an export, with the config used and whether it succeeded.
    /// </summary>
    public delegate void ExportFinished(AbstractReadConfigFile config, bool success);

    public interface ITransmitExportFinished
    {
        event ExportFinished ExportFinished;
    }
}
