namespace EvviRex.Interfaces
{
    /// <summary>
    /// Requests export of the current object to a file in the given format.
    /// </summary>
    public delegate void ExportObject(string filename, ShortFormat type);

    public interface ITransmitExportObject
    {
        event ExportObject ExportObject;
    }
}
