/*
 * Builds geometry in code: a tiny single triangle, closed boxes as lists of twelve Triangle
 * objects, and a packed float-and-index form of a box for bulk buffers. The public Box overloads
 * turn a size or a BoundingBox into min and max extents for the private Box, which reads X, Y and
 * Z as width, length and height. BoxWireframe writes into caller-owned arrays, one box per offset
 * slot, so many boxes can share two arrays.
 */
using EvviRex.Geometry;
using System;
using System.Collections.Generic;

namespace EvviRex.Object.DataModel
{
    public static class ObjectCreator
    {
        public static Triangle TinyTriangle()
        {
            // The triangle is 0.002 wide in the Y=0 plane, and its winding matches the +Y normal:
            // (v1-v0)×(v2-v0) = (0.002,0,0)×(0.001,0,-0.001) = (0, 0.000002, 0).
            Triangle t = new();
            Vector3D n = new(0, 1, 0, Vector3D.VectorType.Normal);
            t.Vertices[0].Coor = new(-0.001, 0, 0);
            t.Vertices[1].Coor = new(0.001, 0, 0);
            t.Vertices[2].Coor = new(0, 0, -0.001);
            // Each vertex receives its own Clone of n rather than one shared instance.
            t.Vertices[0].Normal = n.Clone();
            t.Vertices[1].Normal = n.Clone();
            t.Vertices[2].Normal = n.Clone();
            return t;
        }

        // Positions: 8 vertices x 3 floats per bbox
        // Indices: 36 per bbox (12 triangles x 3 vertices)
        // Very memory optimized
        public static void BoxWireframe(BoundingBox bbox, uint offset, uint[] indices, float[] positions)
        {
            // Corners as floats
            float minX = Convert.ToSingle(bbox.Min.X);
            // Box number offset owns 24 floats starting at 24*offset and 36 indices starting at
            // 36*offset. Its index values are raised by 8*offset so they point at its own corners.
            // For offset 2 that is positions 48..71, indices 72..107 and values 16..23. The arrays
            // must hold at least 24 and 36 entries per box.
            float maxX = Convert.ToSingle(bbox.Max.X);
            float minY = Convert.ToSingle(bbox.Min.Y);
            float maxY = Convert.ToSingle(bbox.Max.Y);
            float minZ = Convert.ToSingle(bbox.Min.Z);
            float maxZ = Convert.ToSingle(bbox.Max.Z);

            // 8 corners
            positions[24 * offset + 0] = minX; positions[24 * offset + 1] = minY; positions[24 * offset + 2] = minZ;
            // Corners 0 to 3 go around the minZ face as (minX,minY), (maxX,minY), (maxX,maxY),
            // (minX,maxY), and corners 4 to 7 repeat that order at maxZ. Corner k+4 therefore sits
            // directly above corner k, and the index triples below depend on this numbering.
            positions[24 * offset + 3] = maxX; positions[24 * offset + 4] = minY; positions[24 * offset + 5] = minZ;
            positions[24 * offset + 6] = maxX; positions[24 * offset + 7] = maxY; positions[24 * offset + 8] = minZ;
            positions[24 * offset + 9] = minX; positions[24 * offset + 10] = maxY; positions[24 * offset + 11] = minZ;
            positions[24 * offset + 12] = minX; positions[24 * offset + 13] = minY; positions[24 * offset + 14] = maxZ;
            positions[24 * offset + 15] = maxX; positions[24 * offset + 16] = minY; positions[24 * offset + 17] = maxZ;
            positions[24 * offset + 18] = maxX; positions[24 * offset + 19] = maxY; positions[24 * offset + 20] = maxZ;
            positions[24 * offset + 21] = minX; positions[24 * offset + 22] = maxY; positions[24 * offset + 23] = maxZ;

            // 12 triangles (36 indices per bbox)
            indices[36 * offset + 0] = 8*offset; indices[36 * offset + 1] = 8 * offset + 1; indices[36 * offset + 2] = 8 * offset + 2; // bottom
            // Each face is two triangles sharing a diagonal. The bottom face uses 0-1-2 and 0-2-3
            // along corner 0 to corner 2, and the top face uses 4-1-5 style pairs split along 4 to
            // 6.
            indices[36 * offset + 3] = 8 * offset; indices[36 * offset + 4] = 8 * offset + 2; indices[36 * offset + 5] = 8 * offset + 3;

            indices[36 * offset + 6] = 8 * offset + 4; indices[36 * offset + 7] = 8 * offset + 5; indices[36 * offset + 8] = 8 * offset + 6; // top
            indices[36 * offset + 9] = 8 * offset + 4; indices[36 * offset + 10] = 8 * offset + 6; indices[36 * offset + 11] = 8 * offset + 7;

            indices[36 * offset + 12] = 8 * offset; indices[36 * offset + 13] = 8 * offset + 1; indices[36 * offset + 14] = 8 * offset + 5; // front
            indices[36 * offset + 15] = 8 * offset; indices[36 * offset + 16] = 8 * offset + 5; indices[36 * offset + 17] = 8 * offset + 4;

            indices[36 * offset + 18] = 8 * offset + 1; indices[36 * offset + 19] = 8 * offset + 2; indices[36 * offset + 20] = 8 * offset + 6; // right
            indices[36 * offset + 21] = 8 * offset + 1; indices[36 * offset + 22] = 8 * offset + 6; indices[36 * offset + 23] = 8 * offset + 5;

            indices[36 * offset + 24] = 8 * offset + 2; indices[36 * offset + 25] = 8 * offset + 3; indices[36 * offset + 26] = 8 * offset + 7; // back
            indices[36 * offset + 27] = 8 * offset + 2; indices[36 * offset + 28] = 8 * offset + 7; indices[36 * offset + 29] = 8 * offset + 6;

            indices[36 * offset + 30] = 8 * offset + 3; indices[36 * offset + 31] = 8 * offset + 0; indices[36 * offset + 32] = 8 * offset + 4; // left
            indices[36 * offset + 33] = 8 * offset + 3; indices[36 * offset + 34] = 8 * offset + 4; indices[36 * offset + 35] = 8 * offset + 7;
        }


        private static List<Triangle> Box(double minWidth, double maxWidth, double minLength, double maxLength, double minHeight, double maxHeight)
        {
            // Two triangles are built for each of the six faces, X spanning minWidth..maxWidth, Y
            // spanning minLength..maxLength and Z spanning minHeight..maxHeight. Every vertex
            // normal is its face's axis direction: negative on the min side and positive on the
            // max side.
            List<Triangle> result = [];
            // n1, n2 and n3 are the Z, Y and X axes. The bottom and top faces use n1.
            Vector3D n1 = new(0, 0, 1);
            Vector3D n2 = new(0, 1, 0);
            Vector3D n3 = new(1, 0, 0);
            Triangle t = new();
            t.Vertices[0] = new(minWidth, minLength, minHeight);
            t.Vertices[1] = new(minWidth, maxLength, minHeight);
            t.Vertices[2] = new(maxWidth, maxLength, minHeight);
            // Each vertex gets its own result of -1 * n1.Clone() instead of a shared vector.
            t.Vertices[0].Normal = -1 * n1.Clone();
            t.Vertices[1].Normal = -1 * n1.Clone();
            t.Vertices[2].Normal = -1 * n1.Clone();
            result.Add(t);
            Triangle t2 = new();
            t2.Vertices[0] = new(minWidth, minLength, minHeight);
            t2.Vertices[1] = new(maxWidth, maxLength, minHeight);
            t2.Vertices[2] = new(maxWidth, minLength, minHeight);
            t2.Vertices[0].Normal = -1 * n1.Clone();
            t2.Vertices[1].Normal = -1 * n1.Clone();
            t2.Vertices[2].Normal = -1 * n1.Clone();
            result.Add(t2);
            Triangle t3 = new();
            // Filling slots 2, 1, 0 reverses the vertex order here. With every min below its max,
            // each of the twelve triangles is wound so that (v1-v0)×(v2-v0) points along its
            // normal. Taking dx and dy as the width and length spans, t3's edges (-dx,0,0) and
            // (-dx,-dy,0) give +dx·dy on Z, matching +n1.
            t3.Vertices[2] = new(minWidth, minLength, maxHeight);
            t3.Vertices[1] = new(minWidth, maxLength, maxHeight);
            t3.Vertices[0] = new(maxWidth, maxLength, maxHeight);
            t3.Vertices[0].Normal = 1 * n1.Clone();
            t3.Vertices[1].Normal = 1 * n1.Clone();
            t3.Vertices[2].Normal = 1 * n1.Clone();
            result.Add(t3);
            Triangle t4 = new();
            t4.Vertices[2] = new(minWidth, minLength, maxHeight);
            t4.Vertices[1] = new(maxWidth, maxLength, maxHeight);
            t4.Vertices[0] = new(maxWidth, minLength, maxHeight);
            t4.Vertices[0].Normal = 1 * n1.Clone();
            t4.Vertices[1].Normal = 1 * n1.Clone();
            t4.Vertices[2].Normal = 1 * n1.Clone();
            result.Add(t4);

            // t5 and t6 lie at minLength with normal -Y, and t7 and t8 lie at maxLength with +Y.
            Triangle t5 = new();
            t5.Vertices[0] = new(minWidth, minLength, minHeight);
            t5.Vertices[1] = new(maxWidth, minLength, minHeight);
            t5.Vertices[2] = new(maxWidth, minLength, maxHeight);
            t5.Vertices[0].Normal = -1 * n2.Clone();
            t5.Vertices[1].Normal = -1 * n2.Clone();
            t5.Vertices[2].Normal = -1 * n2.Clone();
            result.Add(t5);
            Triangle t6 = new();
            t6.Vertices[0] = new(maxWidth, minLength, maxHeight);
            t6.Vertices[1] = new(minWidth, minLength, maxHeight);
            t6.Vertices[2] = new(minWidth, minLength, minHeight);
            t6.Vertices[0].Normal = -1 * n2.Clone();
            t6.Vertices[1].Normal = -1 * n2.Clone();
            t6.Vertices[2].Normal = -1 * n2.Clone();
            result.Add(t6);
            Triangle t7 = new();
            t7.Vertices[2] = new(minWidth, maxLength, minHeight);
            t7.Vertices[1] = new(maxWidth, maxLength, minHeight);
            t7.Vertices[0] = new(maxWidth, maxLength, maxHeight);
            t7.Vertices[0].Normal = 1 * n2.Clone();
            t7.Vertices[1].Normal = 1 * n2.Clone();
            t7.Vertices[2].Normal = 1 * n2.Clone();
            result.Add(t7);
            Triangle t8 = new();
            t8.Vertices[2] = new(maxWidth, maxLength, maxHeight);
            t8.Vertices[1] = new(minWidth, maxLength, maxHeight);
            t8.Vertices[0] = new(minWidth, maxLength, minHeight);
            t8.Vertices[0].Normal = 1 * n2.Clone();
            t8.Vertices[1].Normal = 1 * n2.Clone();
            t8.Vertices[2].Normal = 1 * n2.Clone();
            result.Add(t8);

            // t9 and t10 lie at minWidth with normal -X, and t11 and t12 lie at maxWidth with +X.
            Triangle t9 = new();
            t9.Vertices[2] = new(minWidth, minLength, minHeight);
            t9.Vertices[1] = new(minWidth, maxLength, minHeight);
            t9.Vertices[0] = new(minWidth, maxLength, maxHeight);
            t9.Vertices[0].Normal = -1 * n3.Clone();
            t9.Vertices[1].Normal = -1 * n3.Clone();
            t9.Vertices[2].Normal = -1 * n3.Clone();
            result.Add(t9);
            Triangle t10 = new();
            t10.Vertices[2] = new(minWidth, maxLength, maxHeight);
            t10.Vertices[1] = new(minWidth, minLength, maxHeight);
            t10.Vertices[0] = new(minWidth, minLength, minHeight);
            t10.Vertices[0].Normal = -1 * n3.Clone();
            t10.Vertices[1].Normal = -1 * n3.Clone();
            t10.Vertices[2].Normal = -1 * n3.Clone();
            result.Add(t10);
            Triangle t11 = new();
            t11.Vertices[0] = new(maxWidth, minLength, minHeight);
            t11.Vertices[1] = new(maxWidth, maxLength, minHeight);
            t11.Vertices[2] = new(maxWidth, maxLength, maxHeight);
            t11.Vertices[0].Normal = 1 * n3.Clone();
            t11.Vertices[1].Normal = 1 * n3.Clone();
            t11.Vertices[2].Normal = 1 * n3.Clone();
            result.Add(t11);
            Triangle t12 = new();
            t12.Vertices[0] = new(maxWidth, maxLength, maxHeight);
            t12.Vertices[1] = new(maxWidth, minLength, maxHeight);
            t12.Vertices[2] = new(maxWidth, minLength, minHeight);
            t12.Vertices[0].Normal = 1 * n3.Clone();
            t12.Vertices[1].Normal = 1 * n3.Clone();
            t12.Vertices[2].Normal = 1 * n3.Clone();
            result.Add(t12);
            return result;
        }
        
        public static List<Triangle> Box(double width, double length, double height)
        {
            // The box is centered on the origin in X and Y and stands on Z=0. Width 2, length 4
            // and height 3 give X -1..1, Y -2..2 and Z 0..3.
            return Box(-0.5 * width, 0.5 * width, -0.5 * length, 0.5 * length, 0, height);
        }

        public static List<Triangle> Box(BoundingBox boundingBox)
        {
            // The bounding box extents are used unchanged, so the triangles lie exactly on its
            // faces.
            return Box(boundingBox.Min.X, boundingBox.Max.X, boundingBox.Min.Y, boundingBox.Max.Y, boundingBox.Min.Z, boundingBox.Max.Z);
        }
    }
}
