/*
 * Turns one glTF primitive's accessor data, already unpacked into arrays of boxed values, into the
 * flat arrays that a MeshPart takes. ConstructPart checks the index and position data first. It
 * then builds indices through ConstructPartIndices, plus position, normal, texture coordinate and
 * color arrays sized by the position count, and passes them to SetGeometry. Invalid input is only
 * logged, and the part is left unchanged. GetPrimitiveMaterial resolves a primitive's material
 * index through ProcessMaterial and otherwise returns a default Material.
 */
using EvviRex.Interfaces;
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.Utils.FS;
using EvviRex.Utils.glTf;
using System;
using System.Numerics;

namespace EvviRex.Object.Reader.glTF
{
    public partial class GlTfReader : ObjectReader
    {
        private Material GetPrimitiveMaterial(dynamic primitive)
        {
            Material material = new Material();
            // A primitive without a material index keeps the freshly constructed default Material.
            if (primitive.material != null)
            {
                material = this.ProcessMaterial(this._glTf.materials[(int)primitive.material]);
            }
            return material;
        }

        private void ConstructPart(ModelPart part, object[] indices, object[] position, object[] normal, object[] texCoor, object[] texCoor2 , object[] color, int start, int count, uint offset)
        {
            // Indices must be a flat list of scalars, so a nested array as the first element
            // rejects the data.
            if (indices != null && position != null && indices.Length > 0 && !(indices[0] is object[]))
            {
                // A count of -1 means every index from start onward; otherwise count is a number
                // of triangles, so 3 * count indices must fit, e.g. start 6 with count 2 needs at
                // least 12 indices.
                if (count == -1 || indices.Length >= start + 3 * count)
                {
                    uint[] vertIndices = this.ConstructPartIndices(indices, start, count, offset);

                    // The position count sets the vertex count for every attribute. Missing
                    // normals or first texture coordinates become zero-filled arrays of that size,
                    // while a missing second texture coordinate or color stays null.
                    int numPosition = position.Length;

                    float[] vertPosition = ConstructPartPosition(position, numPosition);
                    float[] vertNormal = ConstructPartNormal(normal, numPosition);
                    float[] vertTexCoor = ConstructPartTexCoor(texCoor, numPosition);
                    float[] vertTexCoor2 = null;
                    if (texCoor2 !=null)
                    {
                        vertTexCoor2 = ConstructPartTexCoor(texCoor2, numPosition);
                    }
                    
                    float[] vertColor = ConstructPartColor(color, numPosition);
                    ((MeshPart)part).SetGeometry(vertIndices, vertPosition, vertNormal, vertTexCoor, null, null, vertTexCoor2, vertColor);
                    return;
                }
            }

            // Reached whenever either validity check fails; nothing is passed to SetGeometry.
            this.RaiseLogEvent("Part data invalid, skipping part", EventLogLevel.ERROR);
        }

        private uint[] ConstructPartIndices(object[] indices, int start, int count, uint offset)
        {
            int end = indices.Length;
            if (count != -1)
            {
                // Each triangle contributes three indices.
                end = start + count * 3;
            }
            uint[] indicesData = new uint[end - start];
            for (int i = start; i < end; i++)
            {
                // The offset shifts every index into a shared vertex range, e.g. offset 100 turns
                // index 2 into 102.
                indicesData[i - start] = offset + Convert.ToUInt32(indices[i], null);
            }
            // Swapping the first and third index of each triangle reverses its winding, so (0,1,2)
            // becomes (2,1,0). Leftover indices that do not complete a triangle are not touched.
            if (this._isAsoboOptimized)
            {
                for (int j = 0; j < indicesData.Length / 3; j++)
                {
                    uint indicesTemp = indicesData[3 * j + 2];
                    indicesData[3 * j + 2] = indicesData[3 * j];
                    indicesData[3 * j] = indicesTemp;
                }
            }

            return indicesData;
        }

        private static float[] ConstructPartColor(object[] color, int numPosition)
        {
            float[] colorData = null;
            if (color != null)
            {
                colorData = new float[4 * numPosition];
                for (int i = 0; i < numPosition; i++)
                {
                    object[] colorArray = (object[])color[i];
                    colorData[4 * i] = Convert.ToSingle(colorArray[0], null);
                    colorData[4 * i + 1] = Convert.ToSingle(colorArray[1], null);
                    colorData[4 * i + 2] = Convert.ToSingle(colorArray[2], null);
                    // Colors without alpha get alpha 1, so the output always holds four floats per
                    // vertex.
                    if (colorArray.Length > 3)
                    {
                        colorData[4 * i + 3] = Convert.ToSingle(colorArray[3], null);
                    }
                    else
                    {
                        colorData[4 * i + 3] = 1f;
                    }
                }
            }

            return colorData;
        }

        private static float[] ConstructPartTexCoor(object[] texCoor, int numPosition)
        {
            float[] texCoorData = new float[2 * numPosition];
            if (texCoor != null)
            {
                for (int i = 0; i < numPosition; i++)
                {
                    object[] texCoorArray = (object[])texCoor[i];
                    texCoorData[2 * i] = Convert.ToSingle(texCoorArray[0]);
                    // The V coordinate is flipped, so a value of 0.25 is stored as 0.75.
                    texCoorData[2 * i + 1] = 1f - Convert.ToSingle(texCoorArray[1]);
                }
            }

            return texCoorData;
        }

        private static float[] ConstructPartNormal(object[] normal, int numPosition)
        {
            float[] normalData = new float[3 * numPosition];
            if (normal != null)
            {
                for (int i = 0; i < numPosition; i++)
                {
                    object[] normalArray = (object[])normal[i];
                    normalData[3 * i] = Convert.ToSingle(normalArray[0]);
                    normalData[3 * i + 1] = Convert.ToSingle(normalArray[1]);
                    normalData[3 * i + 2] = Convert.ToSingle(normalArray[2]);
                }
            }

            return normalData;
        }

        private static float[] ConstructPartPosition(object[] position, int numPosition)
        {
            float[] positionData = new float[3 * numPosition];
            for (int i = 0; i < numPosition; i++)
            {
                object[] positionArray = (object[])position[i];
                positionData[3 * i] = Convert.ToSingle(positionArray[0]);
                positionData[3 * i + 1] = Convert.ToSingle(positionArray[1]);
                positionData[3 * i + 2] = Convert.ToSingle(positionArray[2]);
            }

            return positionData;
        }
    }
}
