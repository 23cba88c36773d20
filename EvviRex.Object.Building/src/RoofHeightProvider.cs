/*
 * Reads roof heights from an object model by casting vertical lines onto its upward-facing
 * triangles, collected once at construction.
 */
using System.Collections.Generic;
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using EvviRex.Utils;

namespace EvviRex.Object.Building
{
    public class RoofHeightProvider
    {
        private readonly List<Triangle> _roofTriangles = [];

        public RoofHeightProvider(ObjectModel objectModel)
        {
            GetRoofTriangles(objectModel);
        }

        private void GetRoofTriangles(ObjectModel objectModel)
        {
            foreach (MeshPart meshPart in objectModel.ModelPartList)
            {
                List<Triangle> triangles = meshPart.GetTriangles();
                foreach (Triangle triangle in triangles)
                {
                    // Keeps only triangles whose normal points strictly upward, so vertical and
                    // downward faces are skipped.
                    if (!(triangle.GetNormal().Dot(Vector3D.Up) > 0.0))
                        continue;
                    _roofTriangles.Add(triangle);
                }
            }
        }
        /// <summary>
        /// Tests the vertical line through the position between Z 1000 and Z 0 and returns the Z of
        /// the first collected triangle it hits, not necessarily the highest, or 0 when none is
        /// hit. Clones keep the input's Z untouched.
        /// </summary>
        private double GetRoofHeight(Vector3D position)
        {
            Vector3D vector3D = position.Clone();
            Vector3D vector3D2 = position.Clone();
            vector3D.Z = 1000.0;
            vector3D2.Z = 0.0;
            Line line = new Line(vector3D, vector3D2);
            foreach (Triangle roofTriangle in _roofTriangles)
            {
                if (roofTriangle.GetIntersection(line, out var point))
                {
                    return point.Z;
                }
            }
            return 0.0;
        }
        public void AssignRoofHeights(Polygon polygon)
        {
            for (int i = 0; i < polygon.NumberOfVertices; i++)
            {
                Vertex vertex = polygon.GetVertex(i);
                // Overwrites each vertex's Z in place.
                vertex.Coor.Z = GetRoofHeight(vertex.Coor);
            }
        }
    }
}
