/*
 * Appends to a scene node one animation item for each channel, across all glTF animations, that
 * targets the given node index, built from that channel's sampler index and target path with the
 * supplied transformation.
 */
using EvviRex.Interfaces;
using EvviRex.Geometry;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using Assimp;
using Newtonsoft.Json.Linq;

using EvviRex.XPUtils;
using System.Collections.Concurrent;

namespace EvviRex.ObjectReader
{
    public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {
        /// <summary>
        /// Parsed glTF document read through dynamic access, so property names are resolved only at
        /// runtime.
        /// </summary>
        dynamic glTF;
        void AttachAnimations(
            int nodeIndex,
            SceneGraphNode scenNode,
            Transformation trans
            )
        {
            // A document without animations leaves the node's transform items unchanged.
            if (glTF.animations != null)
            {
                foreach (var a in glTF.animations)
                {
                    foreach (var channel in a.channels)
                    {
                        if (channel.target.node == nodeIndex)
                        {
                            scenNode.TransformItems.Add(CreateAnimation(a, (int)channel.sampler, (string)channel.target.path, trans));
                        }
                    }
                }
            }
        }
    }
}
