/*
 * Declares ShadowModel as a SceneGraphNode subclass that adds no members.
 */
namespace EvviRex.Object.DataModel;

public class ShadowModel : SceneGraphNode
{
}
