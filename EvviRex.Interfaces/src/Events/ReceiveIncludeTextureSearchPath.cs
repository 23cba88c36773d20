/*
 * Passes a list of extra folders to search for textures, the same List of string shape that
 * ITextureCache and ITextureSearcher take in AddTempSearchPath.
 */
namespace EvviRex.Interfaces.Events
{
    public delegate void IncludeTextureSearchPath(List<string> folders);

    public interface IReceiveIncludeTextureSearchPath
    {
        public void OnIncludeTextureSearchPath(List<string> folders);
    }

    public interface ITransmitIncludeTextureSearchPath
    {
        public event IncludeTextureSearchPath IncludeTextureSearchPath;
    }
}
