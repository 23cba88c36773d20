/*
 * Marks a scene-graph node as holding content: HasContent returns true, and the base class's
 * representation filters compare Representation.
 */
using System.ComponentModel;
using EvviRex.Geometry;

namespace EvviRex.Object.DataModel;

public class SceneGraphNodeContent : SceneGraphNode
{
    [Browsable(false)] 
    public NodeRepresentation Representation { get; set; }

    /// <summary>
    /// Hides the non-virtual base method, so Representation is copied only when the call goes
    /// through a SceneGraphNodeContent reference.
    /// </summary>
    public void CopyAttributesChildrenTransforms(SceneGraphNode toNode, bool copyChildren = true, bool copyLod = true)
    {
        base.CopyAttributesChildrenTransforms(toNode, copyChildren, copyLod);
            
        if (toNode is SceneGraphNodeContent)
        {
            ((SceneGraphNodeContent)toNode).Representation = Representation;
        }
    }
        
    public override bool HasContent()
    {
        return true;
    }
}
