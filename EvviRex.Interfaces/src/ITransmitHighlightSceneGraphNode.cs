/*
 * Declares HighlightSceneGraphNodeChanged, typed by the HighlightSceneGraphNode delegate, for
 * subscribing listeners.
 */
namespace EvviRex.Interfaces
{
    public interface ITransmitHighlightSceneGraphNode
    {
        event HighlightSceneGraphNode HighlightSceneGraphNodeChanged;
    }
}
