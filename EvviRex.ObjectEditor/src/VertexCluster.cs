/*
 * Collects the graded vertex positions assigned to one cluster and reduces them to a single point,
 * the grade-weighted mean of their positions, which the LOD creator then moves every member to.
 */
using System.Collections.Generic;

using EvviRex.ObjectModel3D;

namespace EvviRex.ObjectEditor
{
    public class VertexCluster
    {
        private List<VertexGrade> mVertices;

        public VertexCluster()
        {
            mVertices = new List<VertexGrade>();
        }

        public void AddVertex(VertexGrade vertex)
        {
            mVertices.Add(vertex);
        }

        public List<VertexGrade> Vertices
        { get { return mVertices; } }

        public Vector3d ClusteredVertex()
        {
            Vector3d v = new Vector3d();
            double weightSum = 0;

            foreach (VertexGrade vertex in mVertices)
            {
                // Example: grade 3 at (0,0,0) and grade 1 at (4,0,0) give (4,0,0)/4 = (1,0,0).
                v += vertex.Grade * vertex.Vertex;
                weightSum += vertex.Grade;
            }

            if (weightSum == 0 && mVertices.Count > 0)
            {
                // all weights are zero: use the plain average
                v = new Vector3d();
                foreach (VertexGrade vertex in mVertices)
                {
                    v += vertex.Vertex;
                }
                return v / mVertices.Count;
            }

            return v /= weightSum;
        }
    }
}
