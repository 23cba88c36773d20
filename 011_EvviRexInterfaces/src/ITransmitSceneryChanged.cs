using System;

namespace EvviRex.Interfaces
{
    /// <summary>
    /// Lets scenery listeners tell a full reset from a single object added or removed.
    /// </summary>
    public enum SceneryChangeLevel
    {
        Clear,
        NewScenery,
        ObjectAdded,
        ObjectRemoved
    }

    /// <summary>
    /// The scenery is passed untyped, so listeners must cast it.
    /// </summary>
    public delegate void SceneryChanged(SceneryChangeLevel level, Object scenery);

    public interface ITransmitSceneryChanged
    {
        event SceneryChanged SceneryChanged;
    }
}
