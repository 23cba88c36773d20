/*
 * Requires implementers to expose a SceneryChanged event, of delegate type SceneryChanged, for
 * subscribers.
 */
namespace EvviRex.Interfaces
{
    public interface TransmitSceneryChanged
    {
        event SceneryChanged SceneryChanged;
    }
}
