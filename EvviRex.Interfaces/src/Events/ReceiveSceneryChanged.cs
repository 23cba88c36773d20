/*
 * Broadcasts scenery changes with a dynamic scenery object and a SceneryChangeLevel: Clear,
 * NewScenery, or an object added to or removed from the scenery.
 */
namespace EvviRex.Interfaces.Events
{
    public delegate void SceneryChanged(SceneryChangeLevel level, dynamic scenery);

    public interface IReceiveSceneryChanged
    {
        public void OnSceneryChanged(SceneryChangeLevel level, dynamic scenery);
    }

    public interface ITransmitSceneryChanged
    {
        public event SceneryChanged SceneryChanged;
    }

    public enum SceneryChangeLevel
    {
        Clear,
        NewScenery,
        ObjectAdded,
        ObjectRemoved
    }
}
