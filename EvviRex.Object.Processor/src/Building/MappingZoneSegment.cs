/*
 * A closed span of the range 0 to 1 used by MappingZone, with helpers to shift it and compare it
 * with another span.
 */
using System;

namespace EvviRex.Object.Processor.Building
{
	public class MappingZoneSegment
	{
		public float Start { get; set; }
		public float End { get; set; }

		public MappingZoneSegment(float start, float end)
		{
			Start = start;
			End = end;
		}

		public void Shift(float offset)
		{
			// Both ends are clamped to 0..1, so a segment shifted past an edge collapses to zero
			// length and counts as empty.
			Start = Math.Max(0, Math.Min(1, Start + offset));
			End = Math.Max(0, Math.Min(1, End + offset));
		}

		public bool IsEmpty()
		{
			return Start == End;
		}

		public bool Overlaps(MappingZoneSegment other)
		{
			// Touching ends count as overlapping.
			return (other.Start <= End && other.End >= Start);
		}

		public bool IsInside(MappingZoneSegment other)
		{
			// Strict: shared ends fail here, but pass IsInsideOrEdge.
			return Start > other.Start && End < other.End;
		}

		public bool IsInsideOrEdge(MappingZoneSegment other)
		{
			return Start >= other.Start && End <= other.End;
		}

	}
}
