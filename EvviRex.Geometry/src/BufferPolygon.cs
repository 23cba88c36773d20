/*
 * Offsets a polygon's outline by a fixed distance. Every edge is shifted sideways within the
 * polygon's plane, and each vertex of a copy is moved to where the shifted lines of its two
 * neighbouring edges meet. AddBuffer sets the shared fields and runs these two steps in order,
 * then returns the modified clone.
 */
using System.Collections.Generic;

namespace EvviRex.Geometry
{
    public class BufferPolygon
    {
        private List<Line> _offsetLines;

        private Vector3D _direction;

        private Polygon _inPolygon;

        private Polygon _outPolygon;

        public Polygon AddBuffer(Polygon polygon, double size)
        {
            _inPolygon = polygon;
            _outPolygon = polygon.Clone();
            _direction = polygon.GetNormal();
            CalculateOffsetEdges(size);
            UpdateOutPolygonVertices();
            return _outPolygon;
        }

        private void CalculateOffsetEdges(double size)
        {
            _offsetLines = new List<Line>();
            foreach (var edge in _inPolygon.Edges)
            {
                var edgeDirection = edge.Line.NormalizedDirection;
                // The side is edge direction × normal. For a counter-clockwise square with normal
                // +Z, direction (1,0,0) gives (0,−1,0), which points outward, so a positive size
                // grows such a polygon.
                var tmp = edgeDirection.Cross(_direction) * size;
                var coor1 = edge.StartVertex.Coor + tmp;
                var coor2 = edge.EndVertex.Coor + tmp;
                var ll = new Line(coor1, coor2);
                _offsetLines.Add(ll);
            }
        }

        private void UpdateOutPolygonVertices()
        {
            for (var i = 0; i < _outPolygon.NumberOfVertices; ++i)
            {
                var edgeLine1 = GetOffsetLine(i - 1);
                var edgeLine2 = GetOffsetLine(i);
                var lineIntersection = new LineIntersection(edgeLine1, edgeLine2);

                // When consecutive offset lines already meet end-to-start, as with collinear edges
                // whose offset lines are parallel, that shared point is used instead of an
                // intersection.
                if (edgeLine1.EndPoint == edgeLine2.StartPoint)
                    _outPolygon.GetVertex(i).Coor = edgeLine2.StartPoint.Clone();
                else
                    _outPolygon.GetVertex(i).Coor = lineIntersection.Intersection;
            }
        }

        private Line GetOffsetLine(int index)
        {
            // C# % keeps the sign of the left operand, so −1 with 4 vertices stays −1 and is
            // lifted to 3, the edge before vertex 0.
            index %= _outPolygon.NumberOfVertices;
            if (index < 0)
                index += _outPolygon.NumberOfVertices;
            return _offsetLines[index];
        }
    }
}
