/*
 * Builds a tube of triangles around a chain of lines. ExtrudeAlongLine first makes a closed circle
 * profile, then places two rings of that profile for each line, one at each end, with outward
 * normals. It then joins the rings of consecutive lines where their side lines intersect and
 * stitches each line's two rings into triangles. Rings and normals are kept in fields between
 * these steps and cleared at the start of each call.
 */
using System.Collections.Generic;

namespace EvviRex.Geometry
{
    public class Extruder
    {
        private List<Vector3D> _circleList;
        private int _numVertices;
        /// <summary>
        /// Holds two rings per line, start then end, so entries 2k and 2k+1 belong to line k. Each
        /// ring has numVertices + 1 points, the last repeating the first.
        /// </summary>
        private readonly List<List<Vector3D>> _gridList = new List<List<Vector3D>>();
        /// <summary>
        /// Holds one ring of unit radial normals per line, shared by that line's start and end
        /// rings.
        /// </summary>
        private readonly List<List<Vector3D>> _normalList = new List<List<Vector3D>>();

        public List<Triangle> ExtrudeAlongLine(List<Line> lineList, double radius, int numVertices)
        {
            _numVertices = numVertices;
            _gridList.Clear();
            _normalList.Clear();
            _circleList = GetExtrudeShape(radius);
            foreach (var line in lineList) ExtrudeVertex(line);
            WeldMatchingVertices();
            return ConstructTriangles();
        }

        private List<Triangle> ConstructTriangles()
        {
            var triangles = new List<Triangle>();
            // Each quad between points j and j+1 of a line's two rings becomes two triangles, so a
            // line gives 2 × numVertices triangles; e.g. 3 lines with 8 segments give 48. Points
            // and normals are cloned, so no triangle shares a vector with the grid.
            for (var i = 0; i < _gridList.Count; i += 2){
                var l1 = _gridList[i];
                var l2 = _gridList[i + 1];
                for (var j = 0; j < _numVertices; ++j){
                    var t1 = new Triangle();
                    var t2 = new Triangle();
                    t1.Vertices[2].Coor = l1[j + 1].Clone();
                    t1.Vertices[1].Coor = l1[j].Clone();
                    t1.Vertices[0].Coor = l2[j].Clone();
                    t1.Vertices[2].Normal = _normalList[i / 2][j + 1].Clone();
                    t1.Vertices[1].Normal = _normalList[i / 2][j].Clone();
                    t1.Vertices[0].Normal = _normalList[i / 2][j].Clone();
                    triangles.Add(t1);
                    t2.Vertices[2].Coor = l2[j + 1].Clone();
                    t2.Vertices[1].Coor = l1[j + 1].Clone();
                    t2.Vertices[0].Coor = l2[j].Clone();
                    t2.Vertices[2].Normal = _normalList[i / 2][j + 1].Clone();
                    t2.Vertices[1].Normal = _normalList[i / 2][j + 1].Clone();
                    t2.Vertices[0].Normal = _normalList[i / 2][j].Clone();
                    triangles.Add(t2);
                }
            }

            return triangles;
        }

        private void WeldMatchingVertices()
        {
            // For each pair of consecutive lines, side line j of the first (start ring j to end
            // ring j) is intersected with side line j of the second. Where they meet, the first
            // line's end point and the second's start point both move there, closing the joint.
            // Pairs that don't intersect are left alone, and normals are not changed.
            for (var i = 0; i < _gridList.Count - 2; i += 2){
                for (var j = 0; j < _numVertices + 1; ++j){
                    var l1 = new Line(_gridList[i][j], _gridList[i + 1][j]);
                    var l2 = new Line(_gridList[i + 2][j], _gridList[i + 3][j]);
                    var line = new LineIntersection(l1, l2);
                    if (!line.DoIntersect)
                        continue;
                    var coor = line.Intersection;
                    _gridList[i + 1][j] = coor.Clone();
                    _gridList[i + 2][j] = coor.Clone();
                }
            }
        }

        private void ExtrudeVertex(Line line)
        {
            // Builds a local frame with Z along the line, X any perpendicular and Y completing it;
            // the profile's X is laid along dirY and its Y along dirX.
            var dirZ = line.Direction.Normalize();
            var dirX = dirZ.GetPerpendicularVector();
            var dirY = dirZ.Cross(dirX);
            var l1 = new List<Vector3D>();
            var l2 = new List<Vector3D>();
            var l3 = new List<Vector3D>();
            for (var i = 0; i < _numVertices + 1; ++i){
                var ray = _circleList[i].X * dirY + _circleList[i].Y * dirX;
                // The offset from the line is radial, so its unit vector serves as the surface
                // normal at both ends.
                var normal = ray.Normalize();
                l3.Add(normal);
                var sc = line.StartPoint + ray;
                var ec = line.EndPoint + ray;
                l1.Add(sc);
                l2.Add(ec);
            }

            _gridList.Add(l1);
            _gridList.Add(l2);
            _normalList.Add(l3);
        }

        private List<Vector3D> GetExtrudeShape(double radius)
        {
            var extrudeShape = new List<Vector3D>();
            for (var i = 0; i < _numVertices; ++i){
                // Angles are in radians at equal steps; e.g. numVertices 4 gives 0°, 90°, 180° and
                // 270°.
                var angle = i * (360.0 / _numVertices) * System.Math.PI / 180;
                extrudeShape.Add(new Vector3D(radius * System.Math.Cos(angle), radius * System.Math.Sin(angle), 0));
            }

            // Repeating the first point closes the ring, so index j + 1 exists for every segment
            // j.
            extrudeShape.Add(extrudeShape[0].Clone());
            return extrudeShape;
        }
    }
}
