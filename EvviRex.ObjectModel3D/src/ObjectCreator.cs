/*
 * Builds basic geometry: a single triangle, a solid axis-aligned box as twelve triangles, and a
 * bounding box written as corners and triangle indices into flat arrays supplied by the caller.
 * The methods share no state. Each call either builds new objects or writes only its own slot of
 * the arrays. Box with three sizes centres the box on x and y, then calls Box with explicit
 * bounds. Calling BoxWireframe once per box with an increasing offset packs many boxes into one
 * pair of buffers.
 */
using EvviRex.Geometry;
using System;
using System.Collections.Generic;

namespace EvviRex.ObjectModel3D
{
    public class ObjectCreator
    {
        /// <summary>
        /// Returns one triangle whose corners all lie in the y = 0 plane. Each vertex normal is set
        /// to its own clone of (0, 0, 1). It writes into the vertices that the new Triangle already
        /// holds, so it relies on Triangle() filling Vertices.
        /// </summary>
        public static Triangle SimpleTriangle()
        {
            Triangle tri = new Triangle();
            Vector3d v_n = new Vector3d(0, 0, 1, Vector3d.VectorType.Vector);
            tri.Vertices[0].Coor = new Vector3d(-1, 0, 0);
            tri.Vertices[1].Coor = new Vector3d(1, 0, 0);
            tri.Vertices[2].Coor = new Vector3d(0, 0, -1);
            tri.Vertices[0].Normal = v_n.Clone();
            tri.Vertices[1].Normal = v_n.Clone();
            tri.Vertices[2].Normal = v_n.Clone();
            return tri;
        }

        /// <summary>
        /// Writes box number offset into shared flat buffers. The 8 corners go in as 24 floats
        /// starting at positions[offset * 24], and 12 triangles go in as 36 indices starting at
        /// indices[offset * 36]. The index values are shifted by 8 * offset so they point at this
        /// box's own corners. For example, offset 2 fills positions 48 to 71 and indices 72 to 107
        /// with values 16 to 23. Each array must hold at least (offset + 1) times its stride, or
        /// the writes throw IndexOutOfRangeException.
        /// </summary>
        public static void BoxWireframe(BoundingBox bbox, uint offset, uint[] indices,
            float[] positions)
        {
            // The bounds are narrowed from double to float to fit the float position buffer.
            float x_min = Convert.ToSingle(bbox.min.x);
            float x_max = Convert.ToSingle(bbox.max.x);
            float y_min = Convert.ToSingle(bbox.min.y);
            float y_max = Convert.ToSingle(bbox.max.y);
            float z_min = Convert.ToSingle(bbox.min.z);
            float z_max = Convert.ToSingle(bbox.max.z);

            // vertex 1 - x_min, y_min, z_min
            positions[offset * 24] = x_min;
            // The corner labelled vertex n is index n - 1 in the index buffer. Corners 0 to 3 lie
            // on z_min and corners 4 to 7 on z_max.
            positions[offset * 24 + 1] = y_min;
            positions[offset * 24 + 2] = z_min;
            // vertex 2 - x_max, y_min, z_min
            positions[offset * 24 + 3] = x_max;
            positions[offset * 24 + 4] = y_min;
            positions[offset * 24 + 5] = z_min;
            // vertex 3 - x_max, y_max, z_min
            positions[offset * 24 + 6] = x_max;
            positions[offset * 24 + 7] = y_max;
            positions[offset * 24 + 8] = z_min;
            // vertex 4 - x_min, y_max, z_min
            positions[offset * 24 + 9] = x_min;
            positions[offset * 24 + 10] = y_max;
            positions[offset * 24 + 11] = z_min;
            // vertex 5 - x_min, y_min, z_max
            positions[offset * 24 + 12] = x_min;
            positions[offset * 24 + 13] = y_min;
            positions[offset * 24 + 14] = z_max;
            // vertex 6 - x_max, y_min, z_max
            positions[offset * 24 + 15] = x_max;
            positions[offset * 24 + 16] = y_min;
            positions[offset * 24 + 17] = z_max;
            // vertex 7 - x_max, y_max, z_max
            positions[offset * 24 + 18] = x_max;
            positions[offset * 24 + 19] = y_max;
            positions[offset * 24 + 20] = z_max;
            // vertex 8 - x_min, y_max, z_max
            positions[offset * 24 + 21] = x_min;
            positions[offset * 24 + 22] = y_max;
            positions[offset * 24 + 23] = z_max;


            // There are two triangles per face, in this order: z_min (0,1,2 and 0,2,3), z_max,
            // y_min, x_max, y_max and x_min. Different offsets get separate ranges of index
            // values.
            indices[offset * 36] = 8 * offset;
            indices[offset * 36 + 1] = 8 * offset + 1;
            indices[offset * 36 + 2] = 8 * offset + 2;
            indices[offset * 36 + 3] = 8 * offset;
            indices[offset * 36 + 4] = 8 * offset + 2;
            indices[offset * 36 + 5] = 8 * offset + 3;
            indices[offset * 36 + 6] = 8 * offset + 4;
            indices[offset * 36 + 7] = 8 * offset + 5;
            indices[offset * 36 + 8] = 8 * offset + 6;
            indices[offset * 36 + 9] = 8 * offset + 4;
            indices[offset * 36 + 10] = 8 * offset + 6;
            indices[offset * 36 + 11] = 8 * offset + 7;
            indices[offset * 36 + 12] = 8 * offset;
            indices[offset * 36 + 13] = 8 * offset + 1;
            indices[offset * 36 + 14] = 8 * offset + 5;
            indices[offset * 36 + 15] = 8 * offset;
            indices[offset * 36 + 16] = 8 * offset + 5;
            indices[offset * 36 + 17] = 8 * offset + 4;
            indices[offset * 36 + 18] = 8 * offset + 1;
            indices[offset * 36 + 19] = 8 * offset + 2;
            indices[offset * 36 + 20] = 8 * offset + 6;
            indices[offset * 36 + 21] = 8 * offset + 1;
            indices[offset * 36 + 22] = 8 * offset + 6;
            indices[offset * 36 + 23] = 8 * offset + 5;
            indices[offset * 36 + 24] = 8 * offset + 2;
            indices[offset * 36 + 25] = 8 * offset + 3;
            indices[offset * 36 + 26] = 8 * offset + 7;
            indices[offset * 36 + 27] = 8 * offset + 2;
            indices[offset * 36 + 28] = 8 * offset + 7;
            indices[offset * 36 + 29] = 8 * offset + 6;
            indices[offset * 36 + 30] = 8 * offset + 3;
            indices[offset * 36 + 31] = 8 * offset;
            indices[offset * 36 + 32] = 8 * offset + 4;
            indices[offset * 36 + 33] = 8 * offset + 3;
            indices[offset * 36 + 34] = 8 * offset + 4;
            indices[offset * 36 + 35] = 8 * offset + 7;
        }

        /// <summary>
        /// Builds a closed box spanning x in [w_min, w_max], y in [l_min, l_max] and z in [h_min,
        /// h_max], using two triangles per face. Every vertex of a face gets that face's flat
        /// normal. No vertex is shared between triangles. When each min is below its max, every
        /// triangle's order 0, 1, 2 turns counterclockwise seen from outside, which matches its
        /// normal.
        /// </summary>
        public static List<Triangle> Box(double w_min, double w_max, double l_min, double l_max,
            double h_min, double h_max)
        {
            List<Triangle> tris = new List<Triangle>();

            // v_n is the z axis, v_p the y axis and v_l the x axis. Each face normal is one of
            // these times +1 or -1.
            Vector3d v_n = new Vector3d(0, 0, 1);
            Vector3d v_p = new Vector3d(0, 1, 0);
            Vector3d v_l = new Vector3d(1, 0, 0);

            // planes
            Triangle t0 = new Triangle();
            // This is the bottom face, z = h_min, with normal -z. For width W and length L, t0's
            // edges (0, L, 0) and (W, L, 0) cross to (0, 0, -LW), which points the same way as the
            // normal.
            t0.Vertices[0] = new Vertex(w_min, l_min, h_min);
            t0.Vertices[1] = new Vertex(w_min, l_max, h_min);
            t0.Vertices[2] = new Vertex(w_max, l_max, h_min);
            t0.Vertices[0].Normal = -1 * v_n.Clone();
            t0.Vertices[1].Normal = -1 * v_n.Clone();
            t0.Vertices[2].Normal = -1 * v_n.Clone();
            tris.Add(t0);

            Triangle t1 = new Triangle();
            t1.Vertices[0] = new Vertex(w_min, l_min, h_min);
            t1.Vertices[1] = new Vertex(w_max, l_max, h_min);
            t1.Vertices[2] = new Vertex(w_max, l_min, h_min);
            t1.Vertices[0].Normal = -1 * v_n.Clone();
            t1.Vertices[1].Normal = -1 * v_n.Clone();
            t1.Vertices[2].Normal = -1 * v_n.Clone();
            tris.Add(t1);

            Triangle t2 = new Triangle();
            // This is the top face, z = h_max. Its corners are assigned from index 2 down to 0,
            // which reverses the bottom face's order and so reverses the winding to match +z.
            t2.Vertices[2] = new Vertex(w_min, l_min, h_max);
            t2.Vertices[1] = new Vertex(w_min, l_max, h_max);
            t2.Vertices[0] = new Vertex(w_max, l_max, h_max);
            t2.Vertices[0].Normal = 1 * v_n.Clone();
            t2.Vertices[1].Normal = 1 * v_n.Clone();
            t2.Vertices[2].Normal = 1 * v_n.Clone();
            tris.Add(t2);

            Triangle t3 = new Triangle();
            t3.Vertices[2] = new Vertex(w_min, l_min, h_max);
            t3.Vertices[1] = new Vertex(w_max, l_max, h_max);
            t3.Vertices[0] = new Vertex(w_max, l_min, h_max);
            t3.Vertices[0].Normal = 1 * v_n.Clone();
            t3.Vertices[1].Normal = 1 * v_n.Clone();
            t3.Vertices[2].Normal = 1 * v_n.Clone();
            tris.Add(t3);

            Triangle t4 = new Triangle();
            // This is the face y = l_min, with normal -y.
            t4.Vertices[0] = new Vertex(w_min, l_min, h_min);
            t4.Vertices[1] = new Vertex(w_max, l_min, h_min);
            t4.Vertices[2] = new Vertex(w_max, l_min, h_max);
            t4.Vertices[0].Normal = -1 * v_p.Clone();
            t4.Vertices[1].Normal = -1 * v_p.Clone();
            t4.Vertices[2].Normal = -1 * v_p.Clone();
            tris.Add(t4);

            Triangle t5 = new Triangle();
            t5.Vertices[0] = new Vertex(w_max, l_min, h_max);
            t5.Vertices[1] = new Vertex(w_min, l_min, h_max);
            t5.Vertices[2] = new Vertex(w_min, l_min, h_min);
            t5.Vertices[0].Normal = -1 * v_p.Clone();
            t5.Vertices[1].Normal = -1 * v_p.Clone();
            t5.Vertices[2].Normal = -1 * v_p.Clone();
            tris.Add(t5);

            Triangle t6 = new Triangle();
            // This is the face y = l_max, with normal +y. As on the top face, the vertices are
            // filled from index 2 down.
            t6.Vertices[2] = new Vertex(w_min, l_max, h_min);
            t6.Vertices[1] = new Vertex(w_max, l_max, h_min);
            t6.Vertices[0] = new Vertex(w_max, l_max, h_max);
            t6.Vertices[0].Normal = 1 * v_p.Clone();
            t6.Vertices[1].Normal = 1 * v_p.Clone();
            t6.Vertices[2].Normal = 1 * v_p.Clone();
            tris.Add(t6);

            Triangle t7 = new Triangle();
            t7.Vertices[2] = new Vertex(w_max, l_max, h_max);
            t7.Vertices[1] = new Vertex(w_min, l_max, h_max);
            t7.Vertices[0] = new Vertex(w_min, l_max, h_min);
            t7.Vertices[0].Normal = 1 * v_p.Clone();
            t7.Vertices[1].Normal = 1 * v_p.Clone();
            t7.Vertices[2].Normal = 1 * v_p.Clone();
            tris.Add(t7);

            Triangle t8 = new Triangle();
            // This is the face x = w_min, with normal -x.
            t8.Vertices[2] = new Vertex(w_min, l_min, h_min);
            t8.Vertices[1] = new Vertex(w_min, l_max, h_min);
            t8.Vertices[0] = new Vertex(w_min, l_max, h_max);
            t8.Vertices[0].Normal = -1 * v_l.Clone();
            t8.Vertices[1].Normal = -1 * v_l.Clone();
            t8.Vertices[2].Normal = -1 * v_l.Clone();
            tris.Add(t8);

            Triangle t9 = new Triangle();
            t9.Vertices[2] = new Vertex(w_min, l_max, h_max);
            t9.Vertices[1] = new Vertex(w_min, l_min, h_max);
            t9.Vertices[0] = new Vertex(w_min, l_min, h_min);
            t9.Vertices[0].Normal = -1 * v_l.Clone();
            t9.Vertices[1].Normal = -1 * v_l.Clone();
            t9.Vertices[2].Normal = -1 * v_l.Clone();
            tris.Add(t9);

            Triangle t10 = new Triangle();
            // This is the face x = w_max, with normal +x.
            t10.Vertices[0] = new Vertex(w_max, l_min, h_min);
            t10.Vertices[1] = new Vertex(w_max, l_max, h_min);
            t10.Vertices[2] = new Vertex(w_max, l_max, h_max);
            t10.Vertices[0].Normal = 1 * v_l.Clone();
            t10.Vertices[1].Normal = 1 * v_l.Clone();
            t10.Vertices[2].Normal = 1 * v_l.Clone();
            tris.Add(t10);

            Triangle t11 = new Triangle();
            t11.Vertices[0] = new Vertex(w_max, l_max, h_max);
            t11.Vertices[1] = new Vertex(w_max, l_min, h_max);
            t11.Vertices[2] = new Vertex(w_max, l_min, h_min);
            t11.Vertices[0].Normal = 1 * v_l.Clone();
            t11.Vertices[1].Normal = 1 * v_l.Clone();
            t11.Vertices[2].Normal = 1 * v_l.Clone();
            tris.Add(t11);

            // The list always holds exactly 12 triangles, in face order -z, +z, -y, +y, -x, +x.
            return tris;
        }

        public static List<Triangle> Box(double w, double l, double h)
        {
            // Width along x and length along y are centred on 0, and height runs up from 0. For
            // example, Box(2, 4, 3) spans x from -1 to 1, y from -2 to 2 and z from 0 to 3.
            return Box(-0.5 * w, 0.5 * w, -0.5 * l, 0.5 * l, 0, h);
        }
    }
}
