/*
 * Classifies how two 3D lines relate and where they come closest. The constructor runs
 * CheckCoAligned, then CalculateClosestsPoints, then CheckIntersect, and that order matters
 * because CheckIntersect reads both the co-alignment flag and the closest points. One threshold
 * serves three roles: the parallel tolerance, the gap below which the lines count as meeting, and
 * the slack on segment factors, where 0 is a line's start and 1 its end.
 */
using System;

namespace EvviRex.Geometry
{
    /// <summary>
    /// Computes both constructs' results once; all properties just read cached values from the
    /// constructor, except that the segment tests of co-aligned lines check the overlap when read.
    /// </summary>
    public class LineIntersection
    {
        private bool _doIntersect;
        private bool _areCoaligned;
        private readonly Line _lineA;
        private readonly Line _lineB;

        private Vector3D _closestsPointOnA;
        /// <summary>
        /// The position along A in units of A's full Direction, so 0 is A's start, 1 its end, and
        /// values outside that range lie beyond the segment.
        /// </summary>
        private double _closestsPointFactorOnA;

        private Vector3D _closestsPointOnB;
        private double _closestsPointFactorOnB;

        /// <summary>
        /// This default tolerance is replaced by the three-argument constructor before any check
        /// runs.
        /// </summary>
        private readonly double _intersectionThresholdDistance = 0.00000001;

        public LineIntersection(Line lineA, Line lineB)
        {
            _lineA = lineA;
            _lineB = lineB;

            CheckCoAligned();
            CalculateClosestsPoints();
            CheckIntersect();
        }

        public LineIntersection(Line lineA, Line lineB, double eps)
        {
            _intersectionThresholdDistance = eps;

            _lineA = lineA;
            _lineB = lineB;

            CheckCoAligned();
            CalculateClosestsPoints();
            CheckIntersect();
        }

        private void CheckIntersect()
        {
            // Co-aligned lines count as meeting here whether or not they overlap; the segment
            // properties narrow that down when read.
            if (AreCoAlighed)
            {
                _doIntersect = true;
                return;
            }

            // Non-parallel lines meet when the gap between their closest points is below the
            // threshold, measured in length units rather than as a factor.
            if (ShortestDistance() < _intersectionThresholdDistance)
            {
                _doIntersect = true;
                return;
            }

            _doIntersect = false;
        }

        public bool IntersectsOnA
        {
            get
            {
                if (_doIntersect)
                {
                    if (_areCoaligned)
                    {
                        return SegmentsOverlap();
                    }

                    // Accepts factors from -eps to 1 + eps, so a touch at either end of A counts.
                    // With the default eps, 0.5 passes and 1.00000002 fails.
                    if (_closestsPointFactorOnA >= -1 * _intersectionThresholdDistance && _closestsPointFactorOnA <= 1 + _intersectionThresholdDistance)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool IntersectsOnCornerA
        {
            get
            {
                if (_doIntersect)
                {
                    if (_areCoaligned)
                    {
                        return SegmentsOverlap();
                    }

                    // True only when the meeting point lies within eps of A's start (factor 0) or
                    // end (factor 1). A crossing at factor 0.5 gives false here even though
                    // IntersectsOnA is true.
                    if (Math.Abs(_closestsPointFactorOnA) < _intersectionThresholdDistance || Math.Abs(_closestsPointFactorOnA - 1) < _intersectionThresholdDistance)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool IntersectsOnB
        {
            get
            {
                if (_doIntersect)
                {
                    if (_areCoaligned)
                    {
                        return SegmentsOverlap();
                    }

                    if (_closestsPointFactorOnB >= -1 * _intersectionThresholdDistance && _closestsPointFactorOnB <= 1 + _intersectionThresholdDistance)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool IntersectsOnCornerB
        {
            get
            {
                if (_doIntersect)
                {
                    if (_areCoaligned)
                    {
                        return SegmentsOverlap();
                    }

                    if (Math.Abs(_closestsPointFactorOnB) < _intersectionThresholdDistance || Math.Abs(_closestsPointFactorOnB - 1) < _intersectionThresholdDistance)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Returns the closest point on line A only, even when it lies outside the segment; check
        /// IntersectsOnA or IntersectsOnB for the segment range. Co-aligned lines give the start
        /// point of line A.
        /// </summary>
        public Vector3D Intersection
        {
            get
            {
                if (!_doIntersect)
                {
                    return null;
                }

                return _areCoaligned ? _lineA.StartPoint.Clone() : _closestsPointOnA;
            }
        }

        /// <summary>
        /// Returns the factor exactly as computed, whether or not DoIntersect is true.
        /// </summary>
        public double IntersectionFactorA
        {
            get
            {
                return _closestsPointFactorOnA;
            }
        }

        public double IntersectionFactorB
        {
            get
            {
                return _closestsPointFactorOnB;
            }
        }

        /// <summary>
        /// Co-aligned segments meet only where the factors of B's end points along A overlap
        /// A's range from 0 to 1, widened by the threshold like the factor tests above.
        /// </summary>
        private bool SegmentsOverlap()
        {
            // Dividing by the squared length turns each dot product into a factor rather than a
            // distance. For A from (0,0,0) to (10,0,0) and B from (20,0,0) to (30,0,0), the
            // factors are 2 and 3; the smaller one exceeds 1 + eps, so the result is false.
            double lengthSquared = _lineA.Direction.Dot(_lineA.Direction);
            double startB = (_lineB.StartPoint - _lineA.StartPoint).Dot(_lineA.Direction) / lengthSquared;
            double endB = (_lineB.EndPoint - _lineA.StartPoint).Dot(_lineA.Direction) / lengthSquared;
            return Math.Max(startB, endB) >= -1 * _intersectionThresholdDistance && Math.Min(startB, endB) <= 1 + _intersectionThresholdDistance;
        }

        private void CalculateClosestsPoints()
        {
            // Called twice with the roles swapped, so each line gets its own factor and closest
            // point.
            ShortestDistancePoint(_lineA, _lineB, out _closestsPointOnA, out _closestsPointFactorOnA);
            ShortestDistancePoint(_lineB, _lineA, out _closestsPointOnB, out _closestsPointFactorOnB);
        }

        /// <summary>
        /// Solves for the factor s on line1 at its closest approach to line2 as det[start2 -
        /// start1; d2; d1 x d2] / |d1 x d2|^2, using unnormalized directions so s counts in whole
        /// segments. For line1 (0,0,0) to (10,0,0) and line2 (5,-5,0) to (5,5,0), the rows are
        /// (5,-5,0), (0,10,0) and (0,0,100). The determinant is 5000 and the divisor 10000, so s =
        /// 0.5 and the point is (5,0,0). Exactly parallel directions make the divisor zero.
        /// </summary>
        private static void ShortestDistancePoint(Line line1, Line line2, out Vector3D point, out double s)
        {
            var m = new Matrix(3, 3);
            m.Data[0, 0] = line2.StartPoint.X - line1.StartPoint.X;
            m.Data[0, 1] = line2.StartPoint.Y - line1.StartPoint.Y;
            m.Data[0, 2] = line2.StartPoint.Z - line1.StartPoint.Z;

            m.Data[1, 0] = line2.Direction.X;
            m.Data[1, 1] = line2.Direction.Y;
            m.Data[1, 2] = line2.Direction.Z;

            m.Data[2, 0] = line1.Direction.Cross(line2.Direction).X;
            m.Data[2, 1] = line1.Direction.Cross(line2.Direction).Y;
            m.Data[2, 2] = line1.Direction.Cross(line2.Direction).Z;

            s = m.Determinant() / Math.Pow(line1.Direction.Cross(line2.Direction).Length(), 2);

            point = line1.StartPoint + line1.Direction * s;
        }

        private double ShortestDistance()
        {
            if (AreCoAlighed)
            {
                return 0;
            }
            return (_closestsPointOnA - _closestsPointOnB).Length();
        }

        private void CheckCoAligned()
        {
            Vector3D dir1 = _lineA.Direction.Normalize();
            Vector3D dir2 = _lineB.Direction.Normalize();
            _areCoaligned = false;

            // Parallel when the cross product of the unit directions is within the tolerance.
            if (dir1.Cross(dir2).Length() < _intersectionThresholdDistance)
            {
                // Identical start points give a zero vector here, and such lines are co-aligned.
                Vector3D pointDir = _lineA.StartPoint - _lineB.StartPoint;
                // The offset between the start points must itself run along the direction. For A
                // (0,0,0) to (10,0,0) and B (20,0,0) to (30,0,0), the offset is (-20,0,0) with dot
                // -1, so the lines are co-aligned. For B (0,1,0) to (10,1,0), the dot is 0, so the
                // lines are only parallel.
                if (pointDir.Length() == 0 || Math.Abs(dir1.Dot(pointDir.Normalize())) == 1)
                {
                    _areCoaligned = true;
                }
            }
        }

        public bool AreCoAlighed
        {
            get
            {
                return _areCoaligned;
            }
        }

        public bool DoIntersect
        {
            get
            {
                return _doIntersect;
            }
        }

    }
}
