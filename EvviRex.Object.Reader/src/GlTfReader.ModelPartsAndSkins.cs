/*
 * Turns a glTF node's mesh into model parts attached to a scene graph node, and when the node
 * references a skin, gives each part one inverse bind matrix per joint and then remaps its bone
 * indices. Each matrix arrives as 16 boxed numbers and is converted to a 4x4 Transformation. Each
 * joint is looked up in _boneIndexMapping.
 */
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using EvviRex.Utils.glTf;
using System.Dynamic;
using System.IO.Compression;
using System.Numerics;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        private void AttachModelParts(dynamic glTtNode, SceneGraphNode sceneGraphNode)
        {
            int meshIndex = glTtNode.mesh;
            List<ModelPart> parts = ProcessMesh(_glTf.meshes[meshIndex]);
            sceneGraphNode.AddChild(parts);
            // Nodes without a skin keep their parts unskinned; otherwise the same skin goes to
            // every part of the mesh.
            if(glTtNode.skin == null)
            {
                return;
            }
            int skin = glTtNode.skin;
            foreach(var part in parts)
            {
                AddSkin(part, skin);
            }
        }

        private void AddSkin(ModelPart part, int skinIndex)
        {
            // A skin index with no skins array is ignored, leaving the part without bone poses.
            if(_glTf.skins == null)
            {
                return;
            }
            var skin = _glTf.skins[skinIndex];
            // The accessor holds one 4x4 inverse bind matrix per joint, in the same order as
            // skin.joints.
            // Without the accessor every joint uses the identity matrix.
            object[] invMat = null;
            if (skin.inverseBindMatrices != null)
            {
                int invIndex = (int)skin.inverseBindMatrices;
                invMat = ReadAccessor(invIndex, false, false);
            }
            var boneJoins = new List<int>();
            // k counts joints, so each joint reads the matrix at its own position in invMat.
            var k = 0;
            foreach (var join in skin.joints)
            {
                int join1 = (int)join;
                var invMatVal = invMat == null
                    ? ConvertTransformation(new object[] { 1.0, 0.0, 0.0, 0.0, 0.0, 1.0, 0.0, 0.0, 0.0, 0.0, 1.0, 0.0, 0.0, 0.0, 0.0, 1.0 })
                    : ConvertTransformation((object[])invMat[k]);
                ((MeshPart)part).SetBonePoseTransformation(_boneIndexMapping[join1], invMatVal);
                // boneJoins keeps the joint node indices in skin order, so position i holds the
                // node of skin joint i.
                boneJoins.Add(join1);
                k++;
            }
            ((MeshPart)part).ReMapBoneIndices(boneJoins, _boneIndexMapping);
        }

        private static Transformation ConvertTransformation(object[] matrix)
        {
            var mat = new double[16];
            // The 16 values are copied in the order given, so glTF's column-major layout reaches
            // Matrix unchanged.
            for(var i = 0; i < 16; i++)
            {
                mat[i] = Convert.ToDouble(matrix[i]);
            }

            Transformation trans = new Transformation();
            trans.Matrix = new Geometry.Matrix(mat, 4, 4);
            return trans;
        }
    }
}
