/*
 * Turns glTF accessor data, handed in as nested object arrays, into flat typed arrays and passes
 * them to a mesh part's geometry. The slice of indices to use is picked by start and triangle
 * count and shifted by an offset. When isAsoboOptimized is set, the winding of each triangle is
 * reversed. Positions, normals, texture coordinates and colours are then flattened one vertex at a
 * time. Missing normals and texture coordinates become zero-filled arrays, while missing colours
 * stay null.
 */
using EvviRex.FSUtils;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using Newtonsoft.Json;
using System;

namespace EvviRex.ObjectReader
{
    public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {
        private void ConstructPart(ModelPart part, object[] indices, object[] position, object[] normal,object[] texcoor, object[] color, int start, int count, uint offset)
        {
            if (indices != null && position != null)
            {
                int istop = indices.Length;
                // count is a number of triangles, and -1 means every index from start to the end.
                // For example, start=6 and count=2 give istop=12, so six indices are read.
                if (count != -1) istop = start + (count * 3);

                uint[] intarr = new uint[istop-start];
                // offset rebases the indices, so with offset 100, index 3 becomes 103.
                for (int i = start; i < istop; i++) intarr[i - start] = offset + Convert.ToUInt32(indices[i]);
                if (isAsoboOptimized)
                {
                    // Swaps the first and third index of each full triangle, (a,b,c) to (c,b,a),
                    // which flips its winding. A trailing partial triangle is left as it is.
                    for (int i = 0; i < intarr.Length / 3; i++)
                    {
                        uint aux = intarr[3 * i + 2];
                        intarr[3 * i + 2] = intarr[3 * i];
                        intarr[3 * i] = aux;
                    }
                }
                // The vertex count comes from position alone, so normal, texcoor and color need at
                // least cc entries.
                int cc = position.Length;
                float[] posarr = new float[3 * cc];
                for (int i = 0; i < cc; i++)
                {
                    object[] pos = (object[])position[i];
                    posarr[3 * i] = Convert.ToSingle(pos[0]);
                    posarr[3 * i + 1] = Convert.ToSingle(pos[1]);
                    posarr[3 * i + 2] = Convert.ToSingle(pos[2]);
                }
                 
                 // This is allocated even without normals, so SetGeometry gets zeros instead of
                 // null.
                 float[] norarr = new float[3 * cc];
                if (normal != null)
                {
                    for (int i = 0; i < cc; i++)
                    {
                        object[] nor = (object[])normal[i];
                        norarr[3 * i] = Convert.ToSingle(nor[0]);
                        norarr[3 * i + 1] = Convert.ToSingle(nor[1]);
                        norarr[3 * i + 2] = Convert.ToSingle(nor[2]);
                    }
                }

                float[] texarr = new float[2 * cc];
                if (texcoor != null)
                {
                    for (int i = 0; i < cc; i++)
                    {
                        object[] tex = (object[])texcoor[i];
                        texarr[2 * i] = Convert.ToSingle(tex[0]);
                        texarr[2 * i + 1] = Convert.ToSingle(tex[1]);
                    }
                }

                float[] colarr = null;
                if (color != null)
                {
                    colarr = new float[4 * cc];
                    for (int i = 0; i < cc; i++)
                    {
                        object[] tex = (object[])color[i];
                        colarr[4 * i] = Convert.ToSingle(tex[0]);
                        colarr[4 * i + 1] = Convert.ToSingle(tex[1]);
                        colarr[4 * i + 2] = Convert.ToSingle(tex[2]);
                        colarr[4 * i + 3] = Convert.ToSingle(tex[3]);
                    }
                }
                ((MeshPart)part).SetGeometry(intarr, posarr, norarr, texarr, null, null, null, colarr);
            }
        }
    }
}
