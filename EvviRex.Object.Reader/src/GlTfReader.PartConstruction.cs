/*
 * Turns a glTF primitive's decoded accessor data into the flat typed arrays that a MeshPart's
 * geometry takes. The data arrives as arrays of boxed values, one entry per vertex. ConstructPart
 * checks the indices and positions first. It then sizes every per-vertex attribute by the position
 * count and passes the flattened arrays to SetGeometry; if the data is invalid, it logs a warning
 * instead. Along the way, indices are offset and may have their winding reversed, texture V is
 * flipped, colors are wrapped into 0..1 and weights are normalized. GetPrimitiveMaterial
 * separately resolves a primitive's material index through ProcessMaterial.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.Utils.glTf;
using System;
using System.Linq;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        /// <summary>
        /// Returns a default Material when the primitive has no material property; otherwise it
        /// indexes _glTf.materials and converts that entry with ProcessMaterial.
        /// </summary>
        private Material GetPrimitiveMaterial(dynamic primitive)
        {
            var material = new Material();
            dynamic primitiveMaterialIndex = primitive.material;
            if (primitiveMaterialIndex != null)
            {
                var materialIndex = (int)primitiveMaterialIndex;
                material = ProcessMaterial(_glTf.materials[materialIndex]);
            }
            return material;
        }

        private void ConstructPart(ModelPart part, object[] indices, object[] position, object[] normal, object[] texCoord, object[] texCoord2, object[] color, object[] joint, object[] weight, int start, int count, uint offset)
        {
            // The test on indices[0] rejects nested index arrays, so only a flat list of scalar
            // indices is accepted.
            if (indices != null && position != null && indices.Length > 0 && !(indices[0] is object[]))
            {
                // A count of -1 means all indices from start onward are used; otherwise the array
                // must hold start + 3 * count entries, so start 6 with count 2 needs at least 12.
                var check = count == -1 || indices.Length >= start + 3 * count;
                if (check)
                {
                    var indicesForPart = ConstructPartIndices(indices, start, count, offset);
                    // Every attribute is read for position.Length vertices, so each non-null
                    // attribute array must have at least that many entries or indexing throws.
                    var vertCount = position.Length;
                    var positionForPart = ConstructPartPosition(position, vertCount);
                    var normalForPart = ConstructPartNormal(normal, vertCount);
                    var texCoordForPart = ConstructPartTexCoord(texCoord, vertCount);
                    // The second UV set stays null when absent, whereas the first is always
                    // allocated and zero-filled by ConstructPartTexCoord.
                    float[] texCoord2ForPart = null;
                    if (texCoord2 != null)
                    {
                        texCoord2ForPart = ConstructPartTexCoord(texCoord2, vertCount);
                    }
                    var colorForPart = ConstructPartColor(color, vertCount);
                    var weightForPart = ConstructPartWeight(weight, vertCount);
                    var jointForPart = ConstructPartBoneIndex(joint, vertCount);
                    ((MeshPart)part).SetGeometry(indicesForPart, positionForPart, normalForPart, texCoordForPart, weightForPart, jointForPart, texCoord2ForPart, colorForPart);
                    return;
                }
            }
            // Reached only when a check above fails, so the part is left without geometry.
            RaiseLogEvent("Part data invalid, skipping part", EventLogLevel.Warning);
        }

        private uint[] ConstructPartIndices(object[] indices, int start, int count, uint offset)
        {
            var numIndex = indices.Length;
            // With count -1, every index from start to the end is copied; otherwise exactly 3 *
            // count indices are copied, so start 6 and count 2 copy indices 6 to 11 into a
            // six-element array.
            if (count != -1)
            {
                numIndex = start + count * 3;
            }

            var resultIndices = new uint[numIndex - start];
            for (var i = start; i < numIndex; i++)
            {
                // Each index is shifted by offset, so offset 100 turns index 5 into 105.
                resultIndices[i - start] = offset + Convert.ToUInt32(indices[i]);
            }

            // Swaps the first and third index of each triangle, which reverses winding: (0, 1, 2)
            // becomes (2, 1, 0). Any indices left over after the last full triangle are not
            // touched.
            if (_isAsoboOptimized)
            {
                for (var i = 0; i < resultIndices.Length / 3; i++)
                {
                    var buffer = resultIndices[3 * i + 2];
                    resultIndices[3 * i + 2] = resultIndices[3 * i];
                    resultIndices[3 * i] = buffer;
                }
            }

            return resultIndices;
        }

        private static float[] ConstructPartColor(object[] color, int numPosition)
        {
            if (color == null)
            {
                return null;
            }

            // The output is always RGBA, four floats per vertex; alpha is 1.0 when the source
            // gives only three components.
            var colorForPart = new float[4 * numPosition];
            for (var i = 0; i < numPosition; i++)
            {
                var colorArray = (object[])color[i];
                colorForPart[4 * i] = NormalizeZeroToOne(Convert.ToSingle(colorArray[0]));
                colorForPart[4 * i + 1] = NormalizeZeroToOne(Convert.ToSingle(colorArray[1]));
                colorForPart[4 * i + 2] = NormalizeZeroToOne(Convert.ToSingle(colorArray[2]));
                if (colorArray.Length > 3)
                {
                    colorForPart[4 * i + 3] = NormalizeZeroToOne(Convert.ToSingle(colorArray[3]));
                }
                else
                {
                    colorForPart[4 * i + 3] = 1.0f;
                }

            }
            return colorForPart;
        }

        /// <summary>
        /// Values already in 0..1 pass through unchanged; others are wrapped to their fractional
        /// part, so 1.25 gives 0.25, -0.25 gives 0.75 and 2.0 gives 0.
        /// </summary>
        private static float NormalizeZeroToOne(float value)
        {
            if (value >= 0.0 && value <= 1.0) return value;
            var result = value % 1;
            if (result < 0)
            {
                return result + 1;
            }
            return result;
        }

        private static float[] ConstructPartWeight(object[] weight, int numPosition)
        {
            if (weight == null)
            {
                return null;
            }
            // Four weights per vertex are scaled so they sum to one, so 2, 1, 1, 0 becomes 0.5,
            // 0.25, 0.25, 0; with a zero sum, float division yields NaN.
            var weightForPart = new float[4 * numPosition];
            for (var i = 0; i < numPosition; i++)
            {
                var weightArray = GetWeights(weight[i]);
                var weightValues = new float[4];
                for (var s = 0; s < 4; s++)
                {
                    weightValues[s] = Convert.ToSingle(weightArray[s]);
                }
                var totalWeight = weightValues.Sum();
                weightForPart[4 * i] = weightValues[0] / totalWeight;
                weightForPart[4 * i + 1] = weightValues[1] / totalWeight;
                weightForPart[4 * i + 2] = weightValues[2] / totalWeight;
                weightForPart[4 * i + 3] = weightValues[3] / totalWeight;
            }
            return weightForPart;
        }

        private static object[] GetWeights(object weight)
        {
            // A scalar weight is wrapped as [weight, 0, 0, 0], so after normalization a single
            // non-zero influence gets full weight 1.
            if (!(weight is object[] weightArray))
            {
                return [weight, 0, 0, 0];
            }
            return weightArray;
        }

        private static int[] ConstructPartBoneIndex(object[] boneIndices, int numPosition)
        {
            if (boneIndices == null)
            {
                return null;
            }
            var jointForPart = new int[4 * numPosition];
            for (var i = 0; i < numPosition; i++)
            {
                // Each joint entry must be an array of at least four values; unlike weights, a
                // scalar entry is not wrapped, and the cast throws.
                var jointArray = (object[])boneIndices[i];
                jointForPart[4 * i] = Convert.ToInt32(jointArray[0]);
                jointForPart[4 * i + 1] = Convert.ToInt32(jointArray[1]);
                jointForPart[4 * i + 2] = Convert.ToInt32(jointArray[2]);
                jointForPart[4 * i + 3] = Convert.ToInt32(jointArray[3]);
            }
            return jointForPart;
        }

        private static float[] ConstructPartTexCoord(object[] texCoord, int numPosition)
        {
            // Missing UVs give a zero-filled array of two floats per vertex rather than null.
            var texCoordForPart = new float[2 * numPosition];
            if (texCoord != null)
            {
                for (var i = 0; i < numPosition; i++)
                {
                    var texCoordArray = (object[])texCoord[i];
                    texCoordForPart[2 * i] = Convert.ToSingle(texCoordArray[0]);
                    // V is flipped, so 0.2 becomes 0.8, moving glTF's top-left UV origin to a
                    // bottom-left one.
                    texCoordForPart[2 * i + 1] = 1.0f - Convert.ToSingle(texCoordArray[1]);
                }
            }
            return texCoordForPart;
        }

        private static float[] ConstructPartNormal(object[] normal, int numPosition)
        {
            // Missing normals give a zero-filled array of three floats per vertex rather than
            // null.
            var normalForPart = new float[3 * numPosition];
            if (normal != null)
            {
                for (var i = 0; i < numPosition; i++)
                {
                    var normalArray = (object[])normal[i];
                    normalForPart[3 * i] = Convert.ToSingle(normalArray[0]);
                    normalForPart[3 * i + 1] = Convert.ToSingle(normalArray[1]);
                    normalForPart[3 * i + 2] = Convert.ToSingle(normalArray[2]);
                }
            }
            return normalForPart;
        }

        /// <summary>
        /// Positions are required and read as three floats per vertex; any further components are
        /// ignored.
        /// </summary>
        private static float[] ConstructPartPosition(object[] position, int numPosition)
        {
            var positionForPart = new float[3 * numPosition];
            for (var i = 0; i < numPosition; i++)
            {
                var positionArray = (object[])position[i];
                positionForPart[3 * i] = Convert.ToSingle(positionArray[0]);
                positionForPart[3 * i + 1] = Convert.ToSingle(positionArray[1]);
                positionForPart[3 * i + 2] = Convert.ToSingle(positionArray[2]);
            }
            return positionForPart;
        }
    }
}
