/*
 * Represents one undirected mesh edge for quadric error simplification. It holds the endpoints, an
 * accumulated 4x4 quadric, the surrounding triangles and materials, and the best contraction
 * position with its cost. A quadric must be set with SetQ, and optionally grown with AddQ, before
 * CalculateError. CalculateError evaluates the candidates enabled in QemSettings and keeps the
 * lowest in OptimalVertex and Error.
 */
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvviRex.Object.Processor
{
    public class QemEdge : IEquatable<QemEdge>
    {
        private readonly QemSettings _qemSettings;

        public int NumberOfTriangles => _triangleList.Count;
        public int NumberOfMaterials => _materialList.Count;

        public double Error { get; private set; }
        public Vector3D StartVertex { get; private set; }
        public Vector3D EndVertex { get; private set; }
        public Vector3D OptimalVertex { get; private set; }
        private Vector3D AverageVertex => (StartVertex + EndVertex) / 2.0;
        private Vector3D MinimumErrorVertex
        {
            get
            {
                // Replacing the bottom row with (0,0,0,1) and inverting solves for the point where
                // the quadric's gradient is zero; the inverse's fourth column is that point.
                Matrix Q_ = _Q.Clone();
                Q_.Data[3, 0] = 0;
                Q_.Data[3, 1] = 0;
                Q_.Data[3, 2] = 0;
                Q_.Data[3, 3] = 1;
                Matrix Q_inverse = Q_.Inverse();

                if (Q_inverse != null)
                {
                    Vector3D vOpt = new Vector3D(Q_inverse.Data[0, 3], Q_inverse.Data[1, 3], Q_inverse.Data[2, 3]);
                    // The solution is accepted only when its distances to both endpoints add up
                    // exactly to the edge length, i.e. it lies on the segment. Otherwise, or when
                    // Q cannot be inverted, null is returned and the candidate is skipped.
                    if ((vOpt - StartVertex).Length() + (vOpt - EndVertex).Length() == (StartVertex - EndVertex).Length())
                        return vOpt;
                }

                return null;
            }
        }

        /// <summary>
        /// A, b and c split Q so that the error of point v is v^T A v + 2 b·v + c, equal to [v,1]^T
        /// Q [v,1].
        /// </summary>
        private Matrix A => _Q.SubMatrix(3, 3);
        private Vector b => new Vector(new double[] { _Q.Data[0, 3], _Q.Data[1, 3], _Q.Data[2, 3] });
        private double c => _Q.Data[3, 3];

        private Dictionary<Vector3D, double> _vertexErrors;
        private Matrix _Q;

        private readonly List<Material> _materialList = [];
        private readonly List<Triangle> _triangleList = [];
        private readonly Matrix _additionalQPenalties = new Matrix(4, 4);



        public QemEdge(Vector3D v1, Vector3D v2, QemSettings settings)
        {
            _qemSettings = settings;
            StartVertex = v1;
            EndVertex = v2;
        }

        public void SetQ(Matrix q)
        {
            _Q = q;
            // Setting the quadric keeps the edge's penalty matrix added, whereas AddQ accumulates
            // onto the current quadric without it.
            _Q += _additionalQPenalties;
        }

        public void AddQ(Matrix q) => _Q += q;

        public void UpdateVertex(Vector3D from, Vector3D to)
        {
            // Both ends are checked, so an edge with both endpoints equal to from has both moved.
            if (StartVertex == from)
                StartVertex = to;

            if (EndVertex == from)
                EndVertex = to;
        }

        public void AddTriangle(Triangle t, Material m)
        {
            _triangleList.Add(t);

            if (!_materialList.Contains(m))
                _materialList.Add(m);
        }

        public static Matrix GetQMatrix(Triangle t) => GetQMatrix(t.GetPlaneEquationCoefficient());

        /// <summary>
        /// Outer product of plane coefficients [a,b,c,d]. For example, plane z = 0 gives (0,0,1,0)
        /// and a Q whose only nonzero entry is [2,2] = 1, so a vertex's error is z squared.
        /// </summary>
        private static Matrix GetQMatrix(double[] coefficients)
        {
            Matrix Q = new Matrix(4, 4);

            for (int ii = 0; ii < 4; ii++)
                for (int jj = 0; jj < 4; jj++)
                    Q.Data[ii, jj] = coefficients[ii] * coefficients[jj];

            return Q;
        }

        public Matrix GetPerpendicularPenaltyQ(double weight)
        {
            Matrix m = new Matrix(4, 4);
            Vector3D edge = (EndVertex - StartVertex).Normalize();

            foreach (Triangle t in _triangleList)
            {
                // The triangle normal crossed with the edge direction is the normal of a plane
                // through the edge at right angles to the triangle. Its weighted quadric grows
                // with distance from that plane.
                var penaltyPlane = t.GetNormal().Cross(edge);
                double[] coefficients = new double[] { penaltyPlane.X, penaltyPlane.Y, penaltyPlane.Z, -penaltyPlane.Dot(StartVertex) };
                m += GetQMatrix(coefficients) * weight;
            }

            return m;
        }

        private double CalculateVertexError(Vector3D vertex)
        {
            Vector v = new Vector(vertex);
            return v.Dot(A.Multiply(v)) + 2 * b.Dot(v) + c;
        }

        private void AddVertexError(Vector3D vertex)
        {
            // Null candidates, such as a missing minimum error vertex, and vertices already
            // present are skipped.
            if (vertex != null && !_vertexErrors.ContainsKey(vertex))
                _vertexErrors.Add(vertex, CalculateVertexError(vertex));
        }

        public void CalculateError()
        {
            _vertexErrors = [];

            if (_qemSettings.ConsiderStartVertex)
                AddVertexError(StartVertex);

            if (_qemSettings.ConsiderEndVertex)
                AddVertexError(EndVertex);

            if (_qemSettings.ConsiderAverageVertex)
                AddVertexError(AverageVertex);

            if (_qemSettings.ConsiderOptimalVertex)
                AddVertexError(MinimumErrorVertex);

            // First throws if no candidate was added, for example when every Consider setting is
            // off.
            var minimumError = _vertexErrors.OrderBy(kvp => kvp.Value).First();

            OptimalVertex = minimumError.Key;
            Error = minimumError.Value;
        }

        public void AddTriangles(QemEdge copyFrom, QemEdge excludeFrom)
        {
            // Adds triangles of copyFrom that this edge lacks and that excludeFrom does not
            // contain.
            foreach (var t in copyFrom._triangleList)
                if (!excludeFrom._triangleList.Contains(t) && !_triangleList.Contains(t))
                    _triangleList.Add(t);
        }

        private bool ContainsTriangle(Triangle triangle)
        {
            return _triangleList.Contains(triangle);
        }
        public void RemoveTriangles(QemEdge removeMatchingFrom)
        {
            // Walking backwards keeps the remaining indexes valid while removing.
            for (var iter = _triangleList.Count - 1; iter >= 0; iter--)
            {
                Triangle t = _triangleList[iter];
                if (removeMatchingFrom.ContainsTriangle(t))
                    _triangleList.Remove(t);
            }
        }

        /// <summary>
        /// True for exactly two triangles whose normals point almost opposite ways; for unit
        /// normals, -0.98 means more than about 168 degrees apart.
        /// </summary>
        public bool HasTwoDoubleSidedTriangles() => NumberOfTriangles == 2 && _triangleList[0].GetNormal().Dot(_triangleList[1].GetNormal()) < -0.98;

        #region IEquatable<QemEdge> Members

        public static bool operator ==(QemEdge lhs, QemEdge rhs)
        {
            if (rhs is null)
                return lhs is null;

            if (lhs is null)
                return false;

            // Endpoints match in either order, so (a,b) equals (b,a).
            return ((lhs.StartVertex == rhs.StartVertex && lhs.EndVertex == rhs.EndVertex) ||
                (lhs.StartVertex == rhs.EndVertex && lhs.EndVertex == rhs.StartVertex));
        }

        public static bool operator !=(QemEdge lhs, QemEdge rhs)
        {
            return !(lhs == rhs);
        }
        public bool Equals(QemEdge other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            if (obj is not QemEdge qemEdge2)
            {
                return false;
            }

            return this == qemEdge2;
        }

        public override int GetHashCode()
        {
            // The sum is symmetric, so a reversed edge gets the same hash, as the equality
            // requires.
            return StartVertex.GetHashCode() + EndVertex.GetHashCode();
        }
        #endregion
    }
}
