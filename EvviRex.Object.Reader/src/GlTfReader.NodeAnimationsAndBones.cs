/*
 * Links glTF animation and skin data onto a scene graph node identified by its glTF node index.
 * Matching animation channels become transform items on the node, and a node listed in the bone
 * index mapping gets a Bone child.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.Object.DataModel;
using System.Dynamic;


namespace EvviRex.Object.Reader
{
    public partial class GlTfReader:ObjectReader
    {
        #region private methods

        private void AttachAnimations(int nodeIndex, SceneGraphNode node, Transformation trans)
        {
            if (_glTf.animations is not null)
            {
                foreach (var animation in _glTf.animations)
                {
                    foreach (var channel in animation.channels)
                    {
                        // Each matching channel adds its own item, so translation and rotation
                        // channels both targeting node 3 add two items, in channel order.
                        if (channel.target.node == nodeIndex)
                        {
                            node.TransformItems.Add(CreateAnimation(animation,
                                                                              (int)channel.sampler,
                                                                              (string)channel.target.path,
                                                                              trans));
                        }
                    }
                }
            }
        }

            private void AttachBones(int nodeIndex, SceneGraphNode node)
        {            
            // Nodes absent from the mapping are not bones and are left without a Bone child.
            if (!_boneIndexMapping.TryGetValue(nodeIndex, out int boneIndex))
            {
                return;
            }
            Bone bone = new Bone { Index = boneIndex };
            node.AddChild(bone);
        }


        #endregion
    }
}
