/*
 * Gathers graded vertices into one cluster and reduces them to a single position, weighting each
 * vertex by its grade.
 */
using EvviRex.Geometry;
using System;
using System.Collections.Generic;

namespace EvviRex.Object.Processor
{
    public class VertexCluster
    {
        public List<VertexGrade> Vertices { get; } = new List<VertexGrade>();

        public void AddVertex(VertexGrade vertex)
        {
            this.Vertices.Add(vertex);
        }

        /// <summary>
        /// Example: grade 1 at (0,0,0) and grade 3 at (4,0,0) give a sum of (12,0,0) divided by 4,
        /// so the result is (3,0,0).
        /// </summary>
        public Vector3D ClusteredVertex()
        {
            Vector3D sum = new Vector3D();

            // Accumulate grade weighted vertices
            double grade = 0;
            foreach (VertexGrade vg in this.Vertices)
            {
                sum += vg.Grade * vg.Vertex;
                grade += vg.Grade;
            }

            // Return grade-weighted centroid position
            return sum / grade;
        }
    }
}
