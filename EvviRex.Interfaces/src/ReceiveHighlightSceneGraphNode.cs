/*
 * Declares a callback that receives a single SceneGraphNode through
 * OnHighlightSceneGraphNodeChanged.
 */
using EvviRex.ObjectModel3D;
namespace EvviRex.Interfaces
{
    public interface ReceiveHighlightSceneGraphNode
    {
        void OnHighlightSceneGraphNodeChanged(SceneGraphNode node);
    }
}
