/*
 * Event contract announcing scenery changes: clearing, new scenery, or an object added or removed.
 */
using System;

namespace EvviRex.Interfaces
{
    public enum SceneryChangeLevel
    {
        Clear,
        NewScenery,
        ObjectAdded,
        ObjectRemoved
    }

    public interface ITransmitSceneryChanged
    {
        event SceneryChanged SceneryChanged;
    }
}
