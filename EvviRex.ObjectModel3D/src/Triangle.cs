namespace EvviRex.ObjectModel3D
{
    using System;

    /// <summary>
    /// A triangle with three vertices
    /// </summary>
    public class Triangle
    {
        private Vertex[] m_points;

        #region public functions

        /// <summary>
        /// Create a new triangle - uninitialized
        /// </summary>
        public Triangle()
        {
            m_points = new Vertex[3];
            for (int i = 0; i < 3; i++)
            {
                m_points[i] = new Vertex();
            }
        }

        /// <summary>
        /// Create new triangle
        /// </summary>
        /// <param name="v1">first vertex</param>
        /// <param name="v2">second vertex</param>
        /// <param name="v3">third vertex</param>
        public Triangle(Vertex v1, Vertex v2, Vertex v3) : this()
        {
            // Vertices are copied so the triangle never shares vertex objects with the caller.
            m_points[0] = v1.Copy();
            m_points[1] = v2.Copy();
            m_points[2] = v3.Copy();
        }

        /// <summary>
        /// Create new triangle
        /// </summary>
        /// <param name="v1">first vertex</param>
        /// <param name="v2">second vertex</param>
        /// <param name="v3">third vertex</param>
        public Triangle(Vertex v1, Vertex v2, Vertex v3, Vector3d normal) : this()
        {
            m_points[0] = v1.Copy();
            m_points[1] = v2.Copy();
            m_points[2] = v3.Copy();

            // Every vertex gets its own clone of the normal, so changing one vertex normal leaves
            // the others and the argument unchanged.
            foreach (Vertex v in m_points)
            {
                v.Normal = normal.Clone();
                v.Normal.Type = Vector3d.VectorType.Normal;
            }

            // make sure the normal is in the right direction
            if (this.GetNormal().Dot(normal) < 0)
            {
                this.Flip();
            }
        }

        /// <summary>
        /// Clone this triangle, create exact a copy
        /// </summary>
        /// <returns></returns>
        public Triangle Clone()
        {
            Triangle t = new Triangle();
            for (int i = 0; i < 3; i++)
            {
                // Copies each vertex so the clone and the original can be edited independently.
                t.Vertices[i] = this.m_points[i].Copy();
            }
            return t;
        }

        /// <summary>
        /// Scale the triangle by the factor defined by the parameter
        /// </summary>
        /// <param name="scale">the scale factor</param>
        public void Scale(double scale)
        {
            foreach (Vertex v in this.Vertices)
            {
                // Scales about the origin, not about the triangle centre.
                v.Coor *= scale;
            }
        }

        /// <summary>
        /// Returns the bounding box enclosing this triangle
        /// </summary>
        /// <returns></returns>
        public BoundingBox GetBoundingBox()
        {
            BoundingBox result = new BoundingBox();
            // Each component is taken separately, so the box is axis aligned; e.g. points (0,2,0),
            // (3,1,0), (1,5,0) give min (0,1,0) and max (3,5,0).
            result.min.x =      Math.Min(m_points[0].Coor.x, Math.Min(m_points[1].Coor.x, m_points[2].Coor.x));
            result.min.y =      Math.Min(m_points[0].Coor.y, Math.Min(m_points[1].Coor.y, m_points[2].Coor.y));
            result.min.z =      Math.Min(m_points[0].Coor.z, Math.Min(m_points[1].Coor.z, m_points[2].Coor.z));
            result.max.x =      Math.Max(m_points[0].Coor.x, Math.Max(m_points[1].Coor.x, m_points[2].Coor.x));
            result.max.y =      Math.Max(m_points[0].Coor.y, Math.Max(m_points[1].Coor.y, m_points[2].Coor.y));
            result.max.z =      Math.Max(m_points[0].Coor.z, Math.Max(m_points[1].Coor.z, m_points[2].Coor.z));
            return result;
        }

        /// <summary>
        /// index based retrieval of a vertex.
        /// </summary>
        /// <param name="index">the index of the vertex to retrieve</param>
        /// <returns>the specified vertex, null if the index is invalid</returns>
        public Vertex vertex(int index)
        {
            if (index >= 0 && index < 3)
            {
                // Returns the stored vertex itself, so changes through it alter this triangle.
                return this.Vertices[index];
            }
            return null;
        }

        /// <summary>
        /// Get all the vertices of this triangle
        /// </summary>
        public Vertex[] Vertices
        {
            get
            {
                // Returns the internal array, so callers can replace or change vertices directly.
                return m_points;
            }
        }

        /// <summary>
        /// Calculate face normal for this triangle
        /// </summary>
        /// <returns></returns>
        public Vector3d GetNormal()
        {
            Vector3d vecA = m_points[1].Coor - m_points[0].Coor;
            Vector3d vecB = m_points[2].Coor - m_points[0].Coor;
            // The cross product of the two edges from vertex 0 follows the winding order; for
            // colocated or collinear vertices its length is zero, so the normalized result depends
            // on Normalize.
            Vector3d result = vecA.Cross(vecB).Normalize();
            result.Type = Vector3d.VectorType.Normal;

            return result;
        }

        /// <summary>
        /// Flip triangle so the faces that would otherwise point inwards, now point outwards
        /// </summary>
        public void Flip()
        {
            // Swapping vertices 0 and 2 reverses the winding and so the face normal; vertex
            // normals are not changed.
            Vertex temp = m_points[0];
            m_points[0] = m_points[2];
            m_points[2] = temp;
        }

        /// <summary>
        /// Returns twice the area of the triangle.
        /// </summary>
        public double GetArea()
        {
            Vector3d t, t1, t2;
            double ac2;

            // Sum of edge cross products equals twice the signed area vector; dotting with the
            // unit normal gives twice the area, e.g. (0,0,0), (1,0,0), (0,1,0) gives 1.
            t = m_points[0].Coor.Cross(m_points[1].Coor);
            t1 = m_points[1].Coor.Cross(m_points[2].Coor);
            t2 = m_points[2].Coor.Cross(m_points[0].Coor);
            ac2 = GetNormal().Dot(t + t1 + t2);

            return ac2;
        }

        /// <summary>
        /// True when any two vertices have equal coordinates, which leaves the triangle with no
        /// area.
        /// </summary>
        public bool ContainsColocatedVertices()
        {
            if (m_points[0].Coor == m_points[1].Coor || m_points[0].Coor == m_points[2].Coor || m_points[1].Coor == m_points[2].Coor)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the coefficient of the plane equation Ax + By + Cz + D = 0
        /// </summary>
        /// <returns></returns>
        public double[] GetPlaneEquationCoefficient()
        {
            double[] result = new double[4];
            Vector3d normal = this.GetNormal();
            result[0] = normal.x;
            result[1] = normal.y;
            result[2] = normal.z;
            // D places the plane through vertex 0; with normal (0,0,1) and vertex (5,5,2), D is
            // -2.
            result[3] = - m_points[0].Coor.Dot(normal);
            return result;
        }

        /// <summary>
        /// Converts this triangle to a polygon
        /// </summary>
        /// <returns></returns>
        public Polygon AsPolygon()
        {
            Polygon result = new Polygon();
            // Adds the triangle's own vertex objects, not copies.
            result.AddVertex(this.Vertices[0]);
            result.AddVertex(this.Vertices[1]);
            result.AddVertex(this.Vertices[2]);
            return result;
        }

        #endregion
    }
}
