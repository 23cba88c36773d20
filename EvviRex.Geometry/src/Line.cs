/*
 * Represents a straight 3D segment by its two end points, with Direction fixed at construction as
 * end minus start. The distance and closest-point methods share one scalar parameter along the
 * unit direction: the restricted variants clamp it to the segment, and the unrestricted one leaves
 * it on the infinite line.
 */
using System;

namespace EvviRex.Geometry
{
    public class Line
    {
        private readonly Vector3D[] _points;

        public Line(Vector3D p1, Vector3D p2)
        {
            _points = new Vector3D[2];
            _points[0] = p1;
            _points[1] = p2;

            // Direction is assigned only here, so it always spans start to end and its length
            // equals Length.
            Direction = p2 - p1;
        }

        public Vector3D StartPoint
        {
            get
            {
                return _points[0];
            }
        }

        public Vector3D EndPoint
        {
            get
            {
                return _points[1];
            }
        }

        public Vector3D MidPoint
        {
            get { return (_points[0] + _points[1]) / 2; }
        }

        public Vector3D Direction { get; private set; }

        public Vector3D NormalizedDirection { get { return Direction.Normalize(); } }

        public double Length
        {
            get
            {
                return (EndPoint - StartPoint).Length();
            }
        }

        public BoundingBox GetBoundingBox()
        {
            // The nested initializers set coordinates on the Min and Max objects the new
            // BoundingBox already holds instead of assigning new ones, so both must be non-null
            // after construction.
            return new BoundingBox()
            {
                Min = {X = Math.Min(StartPoint.X, EndPoint.X),
                Y = Math.Min(StartPoint.Y, EndPoint.Y),
                Z = Math.Min(StartPoint.Z, EndPoint.Z)
                },
                Max =
                {
                    X = Math.Max(StartPoint.X, EndPoint.X),
                    Y = Math.Max(StartPoint.Y, EndPoint.Y),
                    Z = Math.Max(StartPoint.Z, EndPoint.Z)
                }
            };
        }

        public double DistanceFromPoint(Vector3D point)
        {
            double param = ShortestDistanceParameter(point);

            return (this.StartPoint - point - param * NormalizedDirection).Length();
        }

        public double DistanceFromPointUnrestricted(Vector3D point)
        {
            double param = ShortestDistanceParameterUnrestricted(point);

            return (this.StartPoint - point - param * NormalizedDirection).Length();
        }

        public Vector3D PointClosestToPoint(Vector3D point)
        {
            double param = ShortestDistanceParameter(point);
            return this.StartPoint - param * NormalizedDirection;
        }

        /// <summary>
        /// The parameter is the negated distance from StartPoint along the unit direction, so
        /// clamping it to [-Length, 0] keeps the point on the segment. For segment (0,0,0) to
        /// (10,0,0) and point (15,3,0), the raw value -15 clamps to -10. The closest point is then
        /// (10,0,0) and DistanceFromPoint is sqrt(34), while the unrestricted distance is 3.
        /// </summary>
        private double ShortestDistanceParameter(Vector3D point)
        {
            return Math.Min(Math.Max(ShortestDistanceParameterUnrestricted(point), -1 * Direction.Length()), 0);
        }

        private double ShortestDistanceParameterUnrestricted(Vector3D point)
        {
            return (StartPoint - point).Dot(NormalizedDirection);
        }
    }
}
