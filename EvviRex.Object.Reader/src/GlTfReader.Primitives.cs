/*
 * Turns one glTF mesh primitive into model-part data. It first obtains optimization parameters,
 * then reads the index accessor and each present vertex attribute accessor into object arrays.
 * Finally it passes all of these to ConstructPart.
 */
using EvviRex.Utils;
using EvviRex.Utils.FS;
using EvviRex.Utils.glTf;
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using System;
using System.IO.Compression;
using System.Numerics;
using Newtonsoft.Json;
using EvviRex.Utils.Properties;
using System.Dynamic;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        private void ProcessPrimitive(dynamic primitive, ModelPart part)
        {
            int attributeIndicesCount;
            int indicesCount;
            uint primitiveMode;

            // The three out values come only from this call and reach ConstructPart unchanged.
            GetAsoboOptimizationParameters(primitive,
                                            out attributeIndicesCount,
                                            out indicesCount,
                                            out primitiveMode);

            // Each array stays null when the primitive lacks the matching accessor, so
            // ConstructPart receives null for any missing index or attribute data.
            object[] indices = null; 
            object[] vertices = null;
            object[] normals = null; 
            object[] uvs = null;
            object[] uvs2= null;
            object[] colors = null;
            object[] jointIndices = null; 
            object[] weights = null;

            /* *************** */
            /* Parse primitive */
            /* *************** */
            if (primitive.indices != null)
            {
                // The dynamic JSON value is cast to int to select which accessor to read.
                indices = this.ReadAccessor((int)primitive.indices, false, false);
            }

            if (primitive.attributes != null)
            {
                if (primitive.attributes.POSITION != null)
                {
                    vertices = this.ReadAccessor((int)primitive.attributes.POSITION, false, false);
                }

                if (primitive.attributes.NORMAL != null)
                {
                    // Normals, both texture coordinate sets, colors and weights pass true as the
                    // second ReadAccessor flag, while indices, positions and joint indices pass
                    // false.
                    normals = this.ReadAccessor((int)primitive.attributes.NORMAL, true, false);
                }

                if (primitive.attributes.TEXCOORD_0 != null)
                {
                    // Only the texture coordinate and color reads forward _isAsoboOptimized as the
                    // third flag; every other read passes false.
                    uvs = this.ReadAccessor((int)primitive.attributes.TEXCOORD_0, true, _isAsoboOptimized);
                }

                if (primitive.attributes.TEXCOORD_1 != null)
                {
                    uvs2 = this.ReadAccessor((int)primitive.attributes.TEXCOORD_1, true, _isAsoboOptimized);
                }

                if (primitive.attributes.COLOR_0 != null)
                {
                    colors = this.ReadAccessor((int)primitive.attributes.COLOR_0, true, _isAsoboOptimized);
                }

                if (primitive.attributes.JOINTS_0 != null)
                {
                    jointIndices = this.ReadAccessor((int)primitive.attributes.JOINTS_0, false, false);
                }

                if (primitive.attributes.WEIGHTS_0 != null)
                {
                    weights = this.ReadAccessor((int)primitive.attributes.WEIGHTS_0, true, false);
                }
            }

            // The arrays are passed in a fixed positional order, so the two texture coordinate
            // sets must not be swapped.
            ConstructPart(part, indices, vertices, normals, uvs, uvs2, colors, jointIndices, weights,
                          attributeIndicesCount, indicesCount, primitiveMode);
        }
    }
}
