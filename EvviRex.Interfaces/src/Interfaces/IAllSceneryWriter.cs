/*
 * Same contract as IAllObjectWriter, but writes a dynamic scenery instead.
 */
namespace EvviRex.Interfaces.Interfaces
{
    public interface IAllSceneryWriter
    {
        void Write(dynamic scenery, string filename, ShortFormat format, bool asynchronous = true);
        List<ShortFormat> GetShortFormats();
    }
}
