/*
 * Declares a callback that receives a SceneryChangeLevel together with a Scenery instance.
 */
using EvviRex.ObjectModel3D;

namespace EvviRex.Interfaces
{
    public interface ReceiveSceneryChanged
    {
        void OnSceneryChanged(SceneryChangeLevel level, Scenery scen);
    }
}
