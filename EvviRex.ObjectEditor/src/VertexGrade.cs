/*
 * Pairs a vertex position with a mutable grade: the LOD creator accumulates weight into it,
 * VertexCluster averages positions by it, and GradeComparison orders grades ascending for
 * List.Sort.
 */
using EvviRex.ObjectModel3D;

namespace EvviRex.ObjectEditor
{
    public class VertexGrade
    {
        private Vector3d mVertex;
        private double mGrade;

        public VertexGrade(Vector3d v, double g)
        {
            mVertex = v;
            mGrade = g;
        }

        public Vector3d Vertex
        { get { return mVertex; } }

        public double Grade
        {
            get
            {
                return mGrade;
            }
            set
            {
                mGrade = value;
            }
        }

        public static System.Comparison<VertexGrade> GradeComparison = ((VertexGrade v1, VertexGrade v2) => {
            return v1.Grade.CompareTo(v2.Grade);
        });
    }
}
