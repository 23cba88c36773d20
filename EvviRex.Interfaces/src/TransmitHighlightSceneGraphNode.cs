/*
 * Requires implementers to expose a HighlightSceneGraphNodeChanged event, of delegate type
 * HighlightSceneGraphNode, for subscribers.
 */
namespace EvviRex.Interfaces
{
    public interface TransmitHighlightSceneGraphNode
    {
        event HighlightSceneGraphNode HighlightSceneGraphNodeChanged;
    }
}
