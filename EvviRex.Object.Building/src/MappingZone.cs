/*
 * Keeps the allowed parts of the 0..1 line as a list of MappingZoneSegment intervals and edits
 * that list in place. Finders start from a full or empty zone, cut spans out with DisallowZone or
 * add them with AllowZone, call RestrictTextureSize to turn allowed positions into allowed starts
 * for a region of some size, and then read a start with GetOptimalStart or the gaps with
 * GetDisallowedSegments. The ends of a cut stay allowed, so a region may start exactly at a
 * blocked span's edge. The start search and the gap list rely on the segments being in ascending
 * order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace EvviRex.Object.Building
{
    public class MappingZone
    {
        private readonly List<MappingZoneSegment> _segments;
        /// <summary>
        /// With allowAll false the zone is empty and nothing is allowed.
        /// </summary>
        public MappingZone(bool allowAll = true)
        {
            _segments = [];
            if (allowAll)
            {
                _segments.Add(new MappingZoneSegment(0f, 1f));
            }
        }
        public void AllowZone(float start, float end)
        {
            // The new span is clamped to [0, 1] and appended at the end when it touches no
            // existing segment.
            MappingZoneSegment allowed = new MappingZoneSegment(Math.Max(0f, start), Math.Min(1f, end));
            if (_segments.Count == 0 || !OverlapsWithAnySegment(allowed))
            {
                _segments.Add(allowed);
                return;
            }
            // A span already inside or at the edge of a segment changes nothing; otherwise the
            // segments are stretched to it and the list is tidied.
            if (!IsInsideAnySegment(allowed))
            {
                AdjustSegmentsForAllow(allowed);
                RemoveDuplicateSegments();
                RemoveSegmentsInsideSegments();
                RemoveEmptySegments();
            }
        }
        /// <summary>
        /// Stretches segments toward the allowed span: for [0.2, 0.4], allowing [0.1, 0.3] moves
        /// its start to 0.1, allowing [0.3, 0.6] moves its end to 0.6, and a span covering the
        /// whole segment replaces it.
        /// </summary>
        private void AdjustSegmentsForAllow(MappingZoneSegment allow)
        {
            for (int i = 0; i < _segments.Count; i++)
            {
                MappingZoneSegment segment = _segments[i];
                if (allow.Start < segment.Start && allow.End < segment.End && allow.End >= segment.Start)
                {
                    segment.Start = allow.Start;
                }
                if (allow.Start > segment.Start && allow.Start < segment.End)
                {
                    segment.End = allow.End;
                }
                if (allow.Start < segment.Start && allow.End > segment.End)
                {
                    // The same allow instance can end up in several slots; RemoveDuplicateSegments
                    // later drops the repeats.
                    _segments[i] = allow;
                }
            }
        }
        private bool IsInsideAnySegment(MappingZoneSegment testedSegment)
        {
            foreach (MappingZoneSegment segment in _segments)
            {
                // Reference comparison skips the segment itself, so no segment counts as inside
                // itself; two distinct segments with equal bounds each count as inside the other,
                // which is why duplicates are removed before inner segments.
                if (segment != testedSegment && testedSegment.IsInsideOrEdge(segment))
                {
                    return true;
                }
            }
            return false;
        }
        private bool OverlapsWithAnySegment(MappingZoneSegment testedSegment)
        {
            return _segments.Exists(segment => segment.Overlaps(testedSegment));
        }
        /// <summary>
        /// For example, cutting [0.4, 0.6] from [0, 1] leaves [0, 0.4] and [0.6, 1], with 0.4 and
        /// 0.6 still allowed as segment ends.
        /// </summary>
        public void DisallowZone(float start, float end)
        {
            MappingZoneSegment disallowed = new MappingZoneSegment(Math.Max(0f, start), Math.Min(1f, end));
            // A segment that only touches the cut counts as overlapping, but it is trimmed to the
            // bounds it already has, so only a real overlap changes it.
            for (int i = 0; i < _segments.Count; i++)
            {
                MappingZoneSegment segment = _segments[i];
                if (!segment.Overlaps(disallowed))
                {
                    continue;
                }
                if (disallowed.IsInside(segment))
                {
                    MappingZoneSegment upperPart = new MappingZoneSegment(disallowed.End, segment.End);
                    segment.End = disallowed.Start;
                    // The upper part goes right after the lower one so the order holds; the loop
                    // then visits it, finds it only touching the cut, and leaves it as is.
                    _segments.Insert(i + 1, upperPart);
                }
                else if (segment.IsInsideOrEdge(disallowed))
                {
                    _segments.RemoveAt(i);
                    // Stepping back keeps the loop from skipping the segment that moves into this
                    // slot.
                    i--;
                }
                else if (disallowed.End >= segment.End)
                {
                    segment.End = disallowed.Start;
                }
                else
                {
                    segment.Start = disallowed.End;
                }
            }
            // Drops segments that trimming left with equal ends.
            RemoveEmptySegments();
        }
        private void RemoveDuplicateSegments()
        {
            // Walks from the end and keeps the earliest copy of any bounds that occur more than
            // once.
            for (int index = _segments.Count - 1; index >= 0; index--)
            {
                for (int i = 0; i < _segments.Count - 1; i++)
                {
                    if (index != i && _segments[index].Start == _segments[i].Start && _segments[index].End == _segments[i].End)
                    {
                        _segments.RemoveAt(index);
                        break;
                    }
                }
            }
        }
        private void RemoveSegmentsInsideSegments()
        {
            for (int index = _segments.Count - 1; index >= 0; index--)
            {
                if (IsInsideAnySegment(_segments[index]))
                {
                    _segments.RemoveAt(index);
                }
            }
        }
        private void RemoveEmptySegments()
        {
            for (int index = _segments.Count - 1; index >= 0; index--)
            {
                if (_segments[index].IsEmpty())
                {
                    _segments.RemoveAt(index);
                }
            }
        }
        /// <summary>
        /// Segments moved past 0 or 1 are clamped to that edge, collapse to equal ends and are
        /// removed.
        /// </summary>
        public void Shift(float offset)
        {
            foreach (MappingZoneSegment segment in _segments)
            {
                segment.Shift(offset);
            }
            RemoveEmptySegments();
        }
        /// <summary>
        /// Turns allowed positions into allowed starts for a region of the given size. Shifting
        /// every segment left by size lets a start sit size before a segment's end, and cutting
        /// each former gap widened by size on its left keeps shifted starts from running into a
        /// gap. Allowed [0, 0.4] and [0.6, 1] with size 0.3 become [0, 0.1] and [0.6, 0.7]. A size
        /// of 1 or more leaves the zone unchanged.
        /// </summary>
        public void RestrictTextureSize(float size)
        {
            if (size < 1f)
            {
                // The gaps are read before shifting, while they still describe the unshifted
                // positions.
                List<MappingZoneSegment> disallowedSegments = GetDisallowedSegments();
                Shift(-size);
                foreach (MappingZoneSegment item in disallowedSegments)
                {
                    DisallowZone(item.Start - size, item.End);
                }
                RemoveEmptySegments();
            }
        }
        /// <summary>
        /// Before the first segment a request snaps to that segment's start, after the last it
        /// snaps to the last end, inside a segment it is kept, and in a gap it goes to the nearer
        /// side, with exactly half going to the later side. With segments [0, 0.1] and [0.6, 0.7],
        /// requested 0.3 lies 0.2 / 0.5 = 0.4 across the gap and gives 0.1, while 0.4 lies 0.6
        /// across and gives 0.6.
        /// </summary>
        public bool GetOptimalStart(float requested, out float start)
        {
            // An empty zone returns false with start set to the request.
            if (_segments.Count == 0)
            {
                start = requested;
                return false;
            }
            if (requested < _segments[0].Start)
            {
                start = _segments[0].Start;
                return true;
            }
            if (requested > _segments[^1].End)
            {
                start = _segments[^1].End;
                return true;
            }
            float previousEnd = 0f;
            foreach (MappingZoneSegment segment in _segments)
            {
                if (requested >= segment.Start && requested <= segment.End)
                {
                    start = requested;
                    return true;
                }
                if (requested < segment.Start)
                {
                    if ((requested - previousEnd) / (segment.Start - previousEnd) < 0.5)
                    {
                        start = previousEnd;
                        return true;
                    }
                    start = segment.Start;
                    return true;
                }
                previousEnd = segment.End;
            }
            start = requested;
            return false;
        }
        public ReadOnlyCollection<MappingZoneSegment> GetAllowedSegments()
        {
            return _segments.AsReadOnly();
        }
        /// <summary>
        /// Lists the leading gap, then the trailing gap, then the gaps between neighbours, so the
        /// result is not in ascending order. An empty zone yields all of [0, 1] and a full zone
        /// yields nothing.
        /// </summary>
        public List<MappingZoneSegment> GetDisallowedSegments()
        {
            List<MappingZoneSegment> disallowed = [];
            if (_segments.Count == 0)
            {
                disallowed.Add(new MappingZoneSegment(0f, 1f));
            }
            else
            {
                if (_segments[0].Start > 0f)
                {
                    disallowed.Add(new MappingZoneSegment(0f, _segments[0].Start));
                }
                if (_segments[^1].End < 1f)
                {
                    disallowed.Add(new MappingZoneSegment(_segments[^1].End, 1f));
                }
                if (_segments.Count > 1)
                {
                    for (int i = 0; i < _segments.Count - 1; i++)
                    {
                        disallowed.Add(new MappingZoneSegment(_segments[i].End, _segments[i + 1].Start));
                    }
                }
            }
            return disallowed;
        }
        /// <summary>
        /// Only Height changes; X, Y and Width are kept.
        /// </summary>
        public RectangleF ApplyScaling(RectangleF area)
        {
            area.Height = GetScaledHeight(area.Y, area.Height);
            return area;
        }
        /// <summary>
        /// Moves the far edge y + height out of a gap to the nearer allowed side, with exactly half
        /// going to the later side. With allowed [0, 0.3] and [0.5, 1], y 0.1 and height 0.25 put
        /// the edge at 0.35, 0.25 across the gap, so it goes back to 0.3 and the height becomes
        /// 0.2. An edge inside a segment or past the last one keeps the height.
        /// </summary>
        private float GetScaledHeight(float y, float height)
        {
            float previousEnd = 0f;
            foreach (MappingZoneSegment segment in _segments)
            {
                if (y + height >= segment.Start && y + height <= segment.End)
                {
                    return height;
                }
                if (y + height > previousEnd && y + height < segment.Start)
                {
                    return ((y + height - previousEnd) / (segment.Start - previousEnd) >= 0.5) ? (segment.Start - y) : (previousEnd - y);
                }
                previousEnd = segment.End;
            }
            return height;
        }
        /// <summary>
        /// Sums how far each segment exceeds minLen, so segments of minLen or shorter add nothing:
        /// lengths 0.3 and 0.1 with minLen 0.2 give 0.1.
        /// </summary>
        public float GetAllowedLength(float minLen = 0f)
        {
            float total = 0f;
            foreach (MappingZoneSegment segment in _segments)
            {
                float length = segment.End - segment.Start;
                if (length > minLen)
                {
                    total += length - minLen;
                }
            }
            return total;
        }
        /// <summary>
        /// True only when one segment holds the whole span, ends included; a span across two
        /// touching segments is rejected.
        /// </summary>
        public bool IsAllowed(float start, float end)
        {
            foreach (MappingZoneSegment segment in _segments)
            {
                if (start >= segment.Start && end <= segment.End)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Zones change these instances in place, so segments read through GetAllowedSegments follow
    /// the zone's later edits, and setting them changes the zone.
    /// </summary>
    public class MappingZoneSegment
    {
        public float Start { get; set; }
        public float End { get; set; }

        public MappingZoneSegment(float start, float end)
        {
            Start = start;
            End = end;
        }
        /// <summary>
        /// Each end is clamped to [0, 1] on its own, so a segment shifted fully past an edge ends
        /// with equal ends.
        /// </summary>
        public void Shift(float offset)
        {
            Start = Math.Max(0f, Math.Min(1f, Start + offset));
            End = Math.Max(0f, Math.Min(1f, End + offset));
        }
        public bool IsEmpty()
        {
            // Uses exact float equality.
            return Start == End;
        }
        public bool Overlaps(MappingZoneSegment other)
        {
            // Inclusive, so segments that only share an endpoint overlap.
            return other.Start <= End && other.End >= Start;
        }
        public bool IsInside(MappingZoneSegment other)
        {
            // Strict at both ends, unlike IsInsideOrEdge.
            return Start > other.Start && End < other.End;
        }
        public bool IsInsideOrEdge(MappingZoneSegment other)
        {
            return Start >= other.Start && End <= other.End;
        }
        public float Length()
        {
            return End - Start;
        }
    }
}
