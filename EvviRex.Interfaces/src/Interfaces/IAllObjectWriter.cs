/*
 * Writes a dynamic object model in a chosen ShortFormat, asynchronously by default, and lists the
 * formats it supports.
 */
using EvviRex.Interfaces.Events;

namespace EvviRex.Interfaces.Interfaces
{
    public interface IAllObjectWriter
    {
        void Write(dynamic objectModel, string filename, ShortFormat format, bool asynchronous = true);
        List<ShortFormat> GetShortFormats();
    }
}
