/*
 * A scene graph node subclass whose only member is a constructor calling its base.
 */
using EvviRex.FSUtils;
using EvviRex.Utils;
using EvviRex.Geometry;
using EvviRex.TextureObject;

namespace EvviRex.ObjectModel3D
{
    public class ShadowModel : SceneGraphNode
    {
        public ShadowModel() : base()
        {
        }
    }
}
