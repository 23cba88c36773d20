/*
 * Contract for writing a Scenery to a filename in a chosen format.
 */
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Writer
{
    public interface ISceneryWriter
    {
        void Write(string filename, Scenery scenery, EvviRex.Interfaces.Interfaces.ShortFormat format);
    }
}
