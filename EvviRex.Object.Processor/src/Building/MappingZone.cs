/*
 * Tracks which parts of the range 0 to 1 along one sheet axis are allowed, as a list of segments
 * kept in ascending order. The zone starts fully allowed, and DisallowZone cuts spans out of it.
 * RestrictTextureSize turns the allowed spans into the set of starts where a texture of a given
 * size fits. The query methods then snap a requested start or height onto the segments, measure
 * them or test a span, without changing them.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Drawing;

namespace EvviRex.Object.Processor.Building
{
	public class MappingZone
	{
		/// <summary>
		/// Allowed spans in ascending order; an empty list means nothing is allowed.
		/// </summary>
		private readonly List<MappingZoneSegment> segments;

		public MappingZone()
		{
			segments = new List<MappingZoneSegment>();

			segments.Add(new MappingZoneSegment(0, 1));
		}

		/// <summary>
		/// Example: a fresh zone with [0.4,0.6] disallowed becomes [0,0.4] and [0.6,1]; the span is
		/// clamped to 0..1 first.
		/// </summary>
		public void DisallowZone(float start, float end)
		{
			MappingZoneSegment disallowSegment = new MappingZoneSegment(Math.Max(0, start), Math.Min(1, end));

			for (int i = 0; i < segments.Count; i++)
			{
				MappingZoneSegment segment = segments[i];

				if (segment.Overlaps(disallowSegment))
				{
					if (disallowSegment.IsInside(segment)) // the disallowed zone cuts the segment in two
					{
						MappingZoneSegment segment2 = new MappingZoneSegment(disallowSegment.End, segment.End);
						segment.End = disallowSegment.Start;
						segments.Insert(i + 1, segment2);
					}
					else if (segment.IsInsideOrEdge(disallowSegment)) // the segment falls apart
					{
						segments.RemoveAt(i);
						i--;
					}
					else if (disallowSegment.End >= segment.End) // the segment gets shortened at the end
					{
						segment.End = disallowSegment.Start;
					}
					else // the segment gets shortened at the beginning
					{
						segment.Start = disallowSegment.End;
					}
				}
			}

			RemoveEmptySegments();
		}

		private void RemoveEmptySegments()
		{
			for (int i = segments.Count - 1; i >= 0; i--)
			{
				if (segments[i].IsEmpty())
				{
					segments.RemoveAt(i);
				}
			}
		}

		public void Shift(float offset)
		{
			foreach (MappingZoneSegment segment in segments)
			{
				segment.Shift(offset);
			}

			RemoveEmptySegments();
		}

		public void RestrictTextureSize(float size)
		{
			// The gaps are taken before shifting, so they can be blocked again afterwards at their
			// original place, widened left by the size so no start spans a gap.
			List<MappingZoneSegment> disallowedSements = GetDisallowedSegments();

			// Example: allowed [0,0.4] and [0.6,1] with size 0.2. The gap [0.4,0.6] is noted, the
			// shift gives [0,0.2] and [0.4,0.8], and blocking [0.2,0.6] leaves the starts [0,0.2]
			// and [0.6,0.8].
			Shift(-size);

			foreach (MappingZoneSegment segment in disallowedSements)
			{
				DisallowZone(segment.Start - size, segment.End);
			}

			RemoveEmptySegments();
		}

		/// <summary>
		/// Works on unrestricted spans and checks the width itself: only segments at least width
		/// long are used, and when start lies in one of them the result keeps start..start+width
		/// inside it.
		/// </summary>
		public bool GetNonWindowStart(float start, float width, out float optimal_start)
		{
			if (segments.Count == 0)
			{
				optimal_start = start;
				return false;
			}

			if (start + width > 1)
			{
				// Example: width 0.3 with start 0.8 becomes start 0.7.
				start = 1f - width;
			}

			List<MappingZoneSegment> suitableSegments = GetSuitableSegments(width);
			if (suitableSegments.Count == 0)
			{
				optimal_start = start;
				return false;
			}

			foreach (MappingZoneSegment segment in suitableSegments)
			{
				if (start >= segment.Start && start <= segment.End)
				{
					if (start + width > segment.End)
					{
						optimal_start = segment.End - width;
						return true;
					}
					else
					{
						optimal_start = start;
						return true;
					}
				}
			}

			// With only one segment wide enough, or a start before the first or after the last,
			// start snaps to the nearer end.
			if (suitableSegments.Count == 1 || start < suitableSegments[0].Start || start > suitableSegments[suitableSegments.Count - 1].End)
			{
				if (start < suitableSegments[0].Start)
				{
					optimal_start = suitableSegments[0].Start;
					return true;
				}
				else
				{
					optimal_start = suitableSegments[suitableSegments.Count - 1].End - width;
					return true;
				}

			}

			for (int i = 1; i < suitableSegments.Count; i++)
			{
				if (suitableSegments[i - 1].End < start && suitableSegments[i].Start > start)
				{
					// Example: suitable [0,0.3] and [0.6,1], width 0.2, start 0.4. The left end is
					// 0.1 away and the right start is 0.2 away, so the result is 0.3 − 0.2 = 0.1.
					if ((start - suitableSegments[i - 1].End) < (suitableSegments[i].Start - start))
					{
						optimal_start = suitableSegments[i - 1].End - width;
						return true;
					}
					else
					{
						optimal_start = suitableSegments[i].Start;
						return true;
					}
				}
			}

			optimal_start = start;
			return false;
		}

		public List<MappingZoneSegment> GetSuitableSegments(float width)
		{
			List<MappingZoneSegment> result = new List<MappingZoneSegment>();

			foreach (MappingZoneSegment segment in segments)
			{
				if ((segment.End - segment.Start) >= width)
				{
					result.Add(segment);
				}
			}

			return result;
		}

		/// <summary>
		/// Suits a zone passed through RestrictTextureSize, whose segments are valid starts. A
		/// request inside a segment is kept, one before the first or after the last goes to the
		/// outer edge, and one in a gap goes to the nearer edge of the gap. The result is true
		/// whenever any segment exists.
		/// </summary>
		public bool GetOptimalStart(float requested, out float start)
		{
			if (segments.Count == 0)
			{
				start = requested;
				return false;
			}

			if (requested < segments[0].Start)
			{
				start = segments[0].Start;
				return true;
			}

			if (requested > segments[segments.Count-1].End)
			{
				start = segments[segments.Count - 1].End;
				return true;
			}

			// current is the end of the previous segment, beginning at 0 for the first gap.
			float current = 0f;

			foreach (MappingZoneSegment segment in segments)
			{
				if (requested >= segment.Start && requested <= segment.End)
				{
					start = requested;
					return true;
				}

				if (requested < segment.Start)
				{
					// Example: segments [0,0.2] and [0.6,0.8] with request 0.35 give (0.35 − 0.2)
					// / 0.4 = 0.375, so the start is 0.2.
					if ((requested - current) / (segment.Start - current) < 0.5)
					{
						start = current;
						return true;
					}
					else
					{
						start = segment.Start;
						return true;
					}
				}
				
				current = segment.End;
			}

			start = requested;
			return false;
		}

		public ReadOnlyCollection<MappingZoneSegment> GetAllowedSegments()
		{
			return segments.AsReadOnly();
		}

		/// <summary>
		/// Returns the gaps inside 0 to 1. The leading and trailing gaps are added before the inner
		/// ones, so the list is not in position order. An empty zone gives the whole range.
		/// </summary>
		public List<MappingZoneSegment> GetDisallowedSegments()
		{
			List<MappingZoneSegment> disallowedSegments = new List<MappingZoneSegment>();

			if (segments.Count == 0)
			{
				disallowedSegments.Add(new MappingZoneSegment(0, 1));
			}
			else
			{ 
				if (segments[0].Start > 0)
				{
					disallowedSegments.Add(new MappingZoneSegment(0, segments[0].Start));
				}

				if (segments[segments.Count - 1].End < 1)
				{
					disallowedSegments.Add(new MappingZoneSegment(segments[segments.Count - 1].End, 1));
				}

				if (segments.Count > 1)
				{
					for (int i = 0; i < segments.Count - 1; i++)
					{
						disallowedSegments.Add(new MappingZoneSegment(segments[i].End, segments[i + 1].Start));
					}
				}
			}

			return disallowedSegments;
		}

		/// <summary>
		/// Reads Height as a coordinate on this zone's axis, which for a rectangle at Y 0 is its
		/// far edge.
		/// </summary>
		public RectangleF ApplyScaling(RectangleF area)
		{
			area.Height = GetScaledHeight(area.Height);
			return area;
		}

		private float GetScaledHeight(float height)
		{
			float current = 0f;

			foreach (MappingZoneSegment segment in segments)
			{
				// A height inside an allowed span is kept, one in a gap goes to the nearer gap
				// edge, and one past the last segment is returned unchanged.
				if (height >= segment.Start && height <= segment.End)
				{
					return height;
				}
				else if (height > current && height < segment.Start)
				{
					if ((height - current) / (segment.Start - current) < 0.5)
					{
						return current;
					}
					else
					{
						return segment.Start;
					}
				}

				current = segment.End;
			}

			return height;
		}

		/// <summary>
		/// Example: segments of length 0.3 and 0.1 give 0.1 with minLen 0.2 and 0.4 with the
		/// default 0.
		/// </summary>
		public float GetAllowedLength(float minLen = 0f)
		{
			float totalLength = 0f;

			foreach(MappingZoneSegment segment in segments)
			{
				float segmentLength = segment.End - segment.Start;
				if (segmentLength > minLen)
				{
					totalLength += segmentLength - minLen;
				}
			}

			return totalLength;
		}

		/// <summary>
		/// True only when start..end fits inside a single segment, ends included; a span crossing a
		/// gap fails.
		/// </summary>
		public bool IsAllowed(float start, float end)
		{
			foreach(MappingZoneSegment segment in segments)
			{
				if (start >= segment.Start && end <= segment.End)
				{
					return true;
				}
			}

			return false;
		}
	}
}
