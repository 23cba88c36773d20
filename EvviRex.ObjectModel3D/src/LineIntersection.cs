using System;
using Utils;

namespace EvviRex.ObjectModel3D
{
	/// <summary>
	/// LineIntersection calculates if and where two lines intersect.
	/// It states if they intersect and if they do it will return the coordinates of the intersection
	/// as well as the factors along each line.
	/// </summary>
	public class LineIntersection
	{
		#region Variables

		#region Intersection with Other Line

		// Indicates if they intersect
		private bool doIntersect;
		private bool areCoaligned;

		#endregion

		#region Specifics

		/// <summary>
		/// this is the distance that is used as the threshold to know is two object instersected.
		/// </summary>
		private double intersectionThresholdDistance = 0.00000001;

		/// <summary>
		/// Defines the first Line.
		/// </summary>
		private Line a;

		/// <summary>
		/// Defines the second Line.
		/// </summary>
		private Line b;

		#endregion

		#region Closests Points

		private Vector3d closestsPointOnA;

		private double closestsPointFactorOnA;

		private Vector3d closestsPointOnB;

		private double closestsPointFactorOnB;

		#endregion

		#endregion

		#region Methods

		public LineIntersection(Line lineA, Line lineB)
		{
			a=lineA;
			b=lineB;

			// Order matters: CheckIntersect reads areCoaligned and the closest points, so both
			// must be set before it runs.
			CheckCoAligned();
			CalculateClosestsPoints();
			CheckIntersect();
		}

		/// <summary>
		/// eps replaces the default threshold for both the distance test and the factor tests.
		/// </summary>
		public LineIntersection(Line lineA, Line lineB, double eps) {

			this.intersectionThresholdDistance=eps;

			a = lineA;
			b = lineB;

			CheckCoAligned();
			CalculateClosestsPoints();
			CheckIntersect();
		}

		private void CheckIntersect()
		{
			if(AreCoAlighed)
			{
				doIntersect=true;
			}
			else
			{
				double s = ShortestDistance();

				// The comparison is strict, so a distance equal to the threshold counts as no
				// intersection.
				if(s<intersectionThresholdDistance) {
					doIntersect=true;
				}
				else
				{
					doIntersect=false;
				}

			}
		}

		#region Properties (Readonly)


		public bool IntersectsOnA
		{
			get
			{
				if(doIntersect)
				{
					// Co-aligned lines report a hit on any segment test where the segments
					// overlap, without checking the factors.
					if(areCoaligned)
						return SegmentsOverlap();
					else
					{
						// The same threshold widens the factor range [0,1] at both ends, so a
						// point just outside the segment still counts. The threshold is in factor
						// units here, not distance.
						if(closestsPointFactorOnA>=-intersectionThresholdDistance && closestsPointFactorOnA<=1+intersectionThresholdDistance)
							return true;
						else
							return false;
					 }
				}
				else
					return false;
			}
		}

		public bool IntersectsOnCornerA
		{
			get
			{
				if(doIntersect)
				{
					if(areCoaligned)
						return SegmentsOverlap();
					else
					{
						// The factor lies within the threshold of 0 or 1, that is at the start or
						// end of A.
						if(Math.Abs(closestsPointFactorOnA)<intersectionThresholdDistance || Math.Abs(closestsPointFactorOnA-1)<intersectionThresholdDistance)
							return true;
						else
							return false;
					}
				}
				else
					return false;
			}
		}

		public bool IntersectsOnB
		{
			get
			{
				if(doIntersect)
				{
					if(areCoaligned)
						return SegmentsOverlap();
					else
					{
						if(closestsPointFactorOnB>=-intersectionThresholdDistance && closestsPointFactorOnB<=1+intersectionThresholdDistance)
							return true;
						else
							return false;
					}
				}
				else
					return false;
			}
		}

		public bool IntersectsOnCornerB
		{
			get
			{
				if(doIntersect)
				{
					if(areCoaligned)
						return SegmentsOverlap();
					else
					{
						if(Math.Abs(closestsPointFactorOnB)<intersectionThresholdDistance || Math.Abs(closestsPointFactorOnB-1)<intersectionThresholdDistance)
							return true;
						else
							return false;
					}
				}
				else
					return false;
			}
		}


		/// <summary>
		/// The coordinates of the intersection.
		/// </summary>
		public Vector3d Intersection
		{
			get
			{
				// The point on A is returned. Within the threshold it lies close to the point on
				// B.
				if(doIntersect)
					return areCoaligned ? a.StartPoint + a.Direction * 0.0 : closestsPointOnA;
				else return null;
			}
		}

		/// <summary>
		/// The factor that gives the closests position along line a.
		/// </summary>
		public double IntersectionFactorA {
			get {
				// This is set even when the lines do not intersect. Check DoIntersect first.
				return closestsPointFactorOnA;
			}
		}

		/// <summary>
		/// The factor that gives the closests position along line b.
		/// </summary>
		public double IntersectionFactorB {
			get {
				return closestsPointFactorOnB;
			}
		}

		#endregion
		#region Calculate Intersection

		/// <summary>
		/// Co-aligned segments meet only where the factors of b's end points along a overlap a's
		/// range from 0 to 1, widened by the threshold like the factor tests above.
		/// </summary>
		private bool SegmentsOverlap()
		{
			double lengthSquared = a.Direction.Dot(a.Direction);
			double startB = (b.StartPoint - a.StartPoint).Dot(a.Direction) / lengthSquared;
			double endB = startB + b.Direction.Dot(a.Direction) / lengthSquared;
			return Math.Max(startB, endB) >= -intersectionThresholdDistance && Math.Min(startB, endB) <= 1 + intersectionThresholdDistance;
		}

		/// <summary>
		/// Calculates the closest points on both lines.
		/// </summary>
		private void CalculateClosestsPoints()
		{
			ShortestDistancePoint(a, b, out closestsPointOnA, out closestsPointFactorOnA);
			// The same routine with the lines swapped gives the matching point on B. The order of
			// the arguments decides which line the point and factor belong to.
			ShortestDistancePoint(b, a, out closestsPointOnB, out closestsPointFactorOnB);
		}




		/// <summary>
		/// Finds the point on the first line that is closest to the second line, both defined by a direction and a start-point.
		/// </summary>
		/// <param name="line1">First lines defined by a starting point and a direction.</param>
		/// <param name="line2">Second lines defined by a starting point and a direction.</param>
		/// <param name="point">The point on the first line closest to the second line.</param>
		/// <param name="s">The factor along the first line at which the closest point lies.</param>
		private static void ShortestDistancePoint(Line line1, Line line2, out Vector3d point,  out double s)
		{
			Matrix A1 = new Matrix(3,3);

			A1.Data[0,0] = line2.StartPoint.x-line1.StartPoint.x;
			A1.Data[0,1] = line2.StartPoint.y-line1.StartPoint.y;
			A1.Data[0,2] = line2.StartPoint.z-line1.StartPoint.z;

			A1.Data[1,0] = line2.Direction.x;
			A1.Data[1,1] = line2.Direction.y;
			A1.Data[1,2] = line2.Direction.z;
			
			A1.Data[2,0] = line1.Direction.Cross(line2.Direction).x;
			A1.Data[2,1] = line1.Direction.Cross(line2.Direction).y;
			A1.Data[2,2] = line1.Direction.Cross(line2.Direction).z;

			// Scalar triple product over squared cross length gives the factor along line1, e.g.
			// the lines (0,0,0)+s(1,0,0) and (2,1,0)+t(0,0,1) give det 2 over 1, so s = 2.
			// Parallel directions make the divisor zero, so s is not finite.
			s = A1.Determinant() / Math.Pow(line1.Direction.Cross(line2.Direction).Length(), 2);


			// Calculate points
			point = line1.StartPoint + line1.Direction * s;
		}

		/// <summary>
		/// Finds the smallest distance between two lines, defined by a direction and a start-point.
		/// </summary>
		/// <returns>The shortest distance.</returns>
		private double ShortestDistance()
		{
			if(AreCoAlighed)
				return 0;
			else
			{
				Vector3d vector = closestsPointOnA - closestsPointOnB;
				return vector.Length();
			}
		}

		#endregion

		/// <summary>
		/// Checks if the two lines are oriented in the same or oppsite direction and if the lines are parallel to each other and eventually on the same axis.
		/// </summary>
		private void CheckCoAligned()
		{
			// lineA
			Vector3d Pa = a.Direction.Normalize();

			// lineB
			Vector3d Pb = b.Direction.Normalize();

			areCoaligned = false;

			// Parallel when the cross product of the unit directions is within the tolerance.
			if(Pa.Cross(Pb).Length() < intersectionThresholdDistance)
			{
				// When the start points coincide, this difference has zero length before it is
				// normalized.
				Vector3d Pab = a.StartPoint - b.StartPoint;

				if(Pab.Length() == 0 || Math.Abs(Pa.Dot(Pab.Normalize())) == 1)
				{
					areCoaligned = true;
				}
			}
		}

		/// <summary>
		/// Returns true if the lines are parallel to each other and eventually on the same axis.
		/// </summary>
		public bool AreCoAlighed
		{
			get
			{
				return areCoaligned;
			}
		}

		public bool DoIntersect
		{
			get
			{
				return doIntersect;
			}
		}

		#endregion
	}
}
