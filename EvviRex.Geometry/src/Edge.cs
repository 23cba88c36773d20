/*
 * Represents a directed segment between two vertices, with coordinate-based equality tests in both
 * directions and a lazily cached bounding box. Replacing a vertex through StartVertex or EndVertex
 * makes the next GetBoundingBox call rebuild the box. Reverse needs no rebuild, because the box
 * doesn't depend on direction.
 */
using System;

namespace EvviRex.Geometry
{
    public class Edge
    {
        private readonly Vertex[] _vertices;

        private BoundingBox _boundingBox;

        /// <summary>
        /// Only the setters raise this flag, so moving a vertex's Coor directly leaves the cached
        /// box as it was.
        /// </summary>
        private bool _updateBoundingBox;

        /// <summary>
        /// Stores the given vertices as they are, without copying them.
        /// </summary>
        public Edge(Vertex v1, Vertex v2){
            _vertices = new Vertex[2];
            _vertices[0] = v1;
            _vertices[1] = v2;
            _updateBoundingBox = true;
        }

        /// <summary>
        /// Wraps each coordinate in a new Vertex.
        /// </summary>
        public Edge(Vector3D v1, Vector3D v2){
            _vertices = new Vertex[2];
            _vertices[0] = new Vertex(v1);
            _vertices[1] = new Vertex(v2);
            _updateBoundingBox = true;
        }

        /// <summary>
        /// A new Line is built from the current coordinates on each access.
        /// </summary>
        public Line Line => new Line(_vertices[0].Coor, _vertices[1].Coor);

        public Vertex StartVertex
        {
            get => _vertices[0];
            set
            {
                _vertices[0] = value;
                _updateBoundingBox = true;
            }
        }

        public Vertex EndVertex
        {
            get => _vertices[1];
            set
            {
                _vertices[1] = value;
                _updateBoundingBox = true;
            }
        }

        public void Reverse (){
            var temp = _vertices[1];
            var v2 = _vertices[0];
            _vertices[0] = temp;
            _vertices[1] = v2;
        }

        /// <summary>
        /// True when this edge joins the same two points in the opposite direction; e.g.
        /// (0,0)→(1,0) against (1,0)→(0,0).
        /// </summary>
        public bool IsReverseOf(Edge withEdge)
        {
            return StartVertex.Coor == withEdge.EndVertex.Coor && EndVertex.Coor == withEdge.StartVertex.Coor;
        }

        public bool IsEqualTo(Edge withEdge)
        {
            return StartVertex.Coor == withEdge.StartVertex.Coor && EndVertex.Coor == withEdge.EndVertex.Coor;
        }

        /// <summary>
        /// The box uses the coordinates as they are at the time of the rebuild.
        /// </summary>
        public BoundingBox GetBoundingBox()
        {
            if (_updateBoundingBox){
                _boundingBox = new BoundingBox();
                _updateBoundingBox = false;
                Vector3D start = StartVertex.Coor;
                Vector3D end = EndVertex.Coor;
                _boundingBox.Min.X = Math.Min(start.X, end.X);
                _boundingBox.Max.X = Math.Max(start.X, end.X);
                _boundingBox.Min.Y = Math.Min(start.Y, end.Y);
                _boundingBox.Max.Y = Math.Max(start.Y, end.Y);
                _boundingBox.Min.Z = Math.Min(start.Z, end.Z);
                _boundingBox.Max.Z = Math.Max(start.Z, end.Z);
            }
            return _boundingBox;
        }
    }
}
