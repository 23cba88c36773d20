/*
 * Contract for converting an object model between detail levels, plus a name.
 */
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor
{
    public interface ILodCreator
    {
        ObjectModel GetLOD(ObjectModel obj, int fromLOD, int toLOD);

        string GetName();
    }
}
