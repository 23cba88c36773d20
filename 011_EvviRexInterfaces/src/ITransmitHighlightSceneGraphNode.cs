namespace EvviRex.Interfaces
{
    /// <summary>
    /// The flag switches the highlight on the given scene graph node on or off.
    /// </summary>
    public delegate void HighlightSceneGraphNode(BaseAbstractSceneGraphNode node, bool enable);

    public interface ITransmitHighlightSceneGraphNode
    {
        event HighlightSceneGraphNode HighlightSceneGraphNodeChanged;
    }
}
