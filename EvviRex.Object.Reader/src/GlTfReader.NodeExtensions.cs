/*
 * Adds a light child to a scene graph node when the parsed glTF node carries one of three light
 * extensions. The checks run in a fixed order and stop at the first match, so each node gains at
 * most one light.
 */
using EvviRex.Object.DataModel;
using EvviRex.Utils.glTf;
using System.IO.Compression;
using File = System.IO.File;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        private void ProcessExtensions(dynamic glTtNode, SceneGraphNode sceneGraphNode)
        {
            // A node with no extensions object gets no child.
            if (glTtNode.extensions != null)
            {
                if (glTtNode.extensions.ASOBO_macro_light != null)
                {
                    sceneGraphNode.AddChild(ReadLight(glTtNode.extensions.ASOBO_macro_light));
                    return;
                }

                if (glTtNode.extensions.ASOBO_street_light != null)
                {
                    sceneGraphNode.AddChild(ReadLight(glTtNode.extensions.ASOBO_street_light));
                    return;
                }

                if (glTtNode.extensions.ASOBO_advanced_light != null)
                {
                    // Advanced lights are read by a separate reader from the other two kinds.
                    sceneGraphNode.AddChild(ReadAdvancedLight(glTtNode.extensions.ASOBO_advanced_light));
                }
            }
        }
    }
}
