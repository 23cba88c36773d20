namespace EvviRex.Interfaces
{
    /// <summary>
    /// Requests that the named file be loaded as the current object.
    /// </summary>
    public delegate void ImportObject(string filename);

    public interface ITransmitImportObject
    {
        event ImportObject ImportObject;
    }
}
