/*
 * Works out where a texture region can be placed on a sheet so that it avoids, or frames, the
 * window rectangles painted on it. MappingZone holds a sorted set of allowed intervals within 0..1
 * along one axis. It starts fully allowed and is cut down by DisallowZone, then queried to snap a
 * requested position into an allowed interval. Texture builds such zones from its Windows: a
 * horizontal zone for a band of rows, or a vertical zone for a strip of columns.
 * FindSuitableMapping uses these zones to move or resize a requested wall or gable rectangle, and
 * GetMappingXPossiblePercentage uses them to rate how much room a texture leaves. Each query
 * builds fresh zones because Shift, DisallowZone and RestrictTextureSize change a zone in place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;

namespace EvviRex.ObjectEditor.Building
{
	/// <summary>
	/// Segments stay in ascending order and do not overlap. The constructor starts with one segment
	/// 0..1, and DisallowZone only trims, removes or splits a segment, inserting the right half
	/// directly after the left. GetDisallowedSegments and the snapping queries depend on this
	/// order.
	/// </summary>
	public class MappingZone
	{
		private List<MappingZoneSegment> segments;

		public MappingZone()
		{
			segments = new List<MappingZoneSegment>();

			segments.Add(new MappingZoneSegment(0.0f, 1.0f));
		}

		/// <summary>
		/// Clamps the range to 0..1, then for each overlapping segment splits, drops or trims it,
		/// and finally removes zero-length leftovers. Example: on 0..1, disallowing 0.3..0.5 leaves
		/// 0..0.3 and 0.5..1; disallowing 0.2..0.6 afterwards leaves 0..0.2 and 0.6..1.
		/// </summary>
		public void DisallowZone(float start, float end)
		{
			MappingZoneSegment disallowedSegment = new MappingZoneSegment(Math.Max(0.0f, start), Math.Min(1.0f, end));

			for(int i = 0; i < segments.Count; i++)
			{
				MappingZoneSegment segment = segments[i];
				// Touching ends count as overlap. Such a segment reaches the trim branch, which
				// sets the touching end to the value it already has, so nothing changes.
				if(segment.Overlaps(disallowedSegment))
				{
					// The range lies strictly inside this segment without sharing either end, so
					// the segment is split around it.
					if(disallowedSegment.IsInside(segment))
					{
						// Split into 2 segments

						MappingZoneSegment newSegment = new MappingZoneSegment(disallowedSegment.End, segment.End);

						// The left part keeps this object. The right part is inserted at i + 1 so
						// the order holds. The loop visits that new part next, but it only touches
						// the range and is left as it is.
						segment.End = disallowedSegment.Start;

						segments.Insert(i + 1, newSegment);
					}
					else if(segment.IsInsideOrEdge(disallowedSegment))
					{
						// Remove
						segments.RemoveAt(i);
						// Steps back so that the segment which slid into index i is not skipped.
						i--;
					}
					else
					{
						// Shorten
						if(disallowedSegment.End >= segment.End)
						{
							segment.End = disallowedSegment.Start;
						}
						else
						{
							segment.Start = disallowedSegment.End;
						}
					}
				}
			}

			// Drops any zero-length segment left behind by the steps above.
			RemoveEmptySegments();
		}

		private void RemoveEmptySegments()
		{
			// Walks backwards so that removing an element does not shift indices not yet visited.
			for(int i = segments.Count - 1; i >=0; i--)
			{
				if(segments[i].IsEmpty())
				{
					segments.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Each segment is moved and clamped to 0..1, so a segment pushed past an end collapses to
		/// zero length and is removed. Example: shifting by -0.2 turns 0..0.1 into 0..0 (dropped)
		/// and 0.5..1 into 0.3..0.8.
		/// </summary>
		public void Shift(float offset)
		{
			foreach(MappingZoneSegment segment in segments)
			{
				segment.Shift(offset);
			}

			RemoveEmptySegments();
		}

		/// <summary>
		/// Turns "allowed positions for a texture" into "allowed start positions for a texture of
		/// this size". Shifting left by the size and then disallowing each old gap widened left by
		/// the size means a start is kept only if start..start+size fits. Example: allowed 0..0.6, size 0.2 gives
		/// starts 0..0.4.
		/// </summary>
		public void RestrictTextureSize(float size)
		{
			// The gaps are taken before Shift because Shift changes the segments they are derived
			// from.
			List<MappingZoneSegment> disallowedInverted = GetDisallowedSegments();

			Shift(-size);

			foreach(MappingZoneSegment segment in disallowedInverted)
			{
				// Example: allowed 0..0.3 and 0.5..1, size 0.2. The gap is 0.3..0.5. After the
				// shift the segments are 0..0.1 and 0.3..0.8, and disallowing 0.1..0.5 leaves
				// 0..0.1 and 0.5..0.8. Every start in these keeps start..start+0.2 out of the gap.
				DisallowZone(segment.Start - size, segment.End);
			}

			RemoveEmptySegments();
		}

		/// <summary>
		/// Looks for a start where the span of the given width lies wholly inside one allowed
		/// segment, moving the start as little as the cases below allow. It returns false when the
		/// zone is empty or no segment is wide enough, and then hands back the start as clamped
		/// below.
		/// </summary>
		public bool GetNonWindowStart(float start, float width, out float optimal_start)
		{
			if(segments.Count == 0)
			{
				optimal_start = start;
				return false;
			}

			// Keeps the span inside 1. Example: start 0.9 with width 0.3 becomes 0.7.
			if(start + width > 1.0f)
			{
				start = 1.0f - width;
			}

			List<MappingZoneSegment> suitableSegments = GetSuitableSegments(width);
			if(suitableSegments.Count == 0)
			{
				optimal_start = start;
				return false;
			}

			// If the start already lies in a wide-enough segment, it is kept, or pulled back so
			// the span ends at the segment's end. Example: segment 0.2..0.6, width 0.3, start 0.5
			// gives 0.3.
			foreach(MappingZoneSegment segment in suitableSegments)
			{
				if(start >= segment.Start && start <= segment.End)
				{
					if(start + width > segment.End)
					{
						optimal_start = segment.End - width;
						return true;
					}
					optimal_start = start;
					return true;
				}
			}

			// A start before the first or after the last suitable segment goes to the nearer outer
			// segment: the first one's start, or the last one's end minus the width.
			if(suitableSegments.Count == 1 || start < suitableSegments[0].Start || start > suitableSegments[suitableSegments.Count - 1].End)
			{
				if(start < suitableSegments[0].Start)
				{
					optimal_start = suitableSegments[0].Start;
					return true;
				}
				optimal_start = suitableSegments[suitableSegments.Count - 1].End - width;
				return true;
			}

			// A start in a gap between two suitable segments moves to the nearer side. Example:
			// segments 0..0.3 and 0.6..1 with width 0.2: start 0.35 gives 0.1 (the span ends at
			// 0.3), and start 0.5 gives 0.6.
			for(int i = 1; i < suitableSegments.Count; i++)
			{
				if(suitableSegments[i - 1].End < start && suitableSegments[i].Start > start)
				{
					if(start - suitableSegments[i - 1].End < suitableSegments[i].Start - start)
					{
						optimal_start = suitableSegments[i - 1].End - width;
						return true;
					}
					optimal_start = suitableSegments[i].Start;
					return true;
				}
			}

			optimal_start = start;
			return false;
		}

		/// <summary>
		/// Returns the zone's own segment objects rather than copies, so changing one of them
		/// changes the zone.
		/// </summary>
		public List<MappingZoneSegment> GetSuitableSegments(float width)
		{
			List<MappingZoneSegment> suitableSegments = new List<MappingZoneSegment>();

			foreach(MappingZoneSegment segment in segments)
			{
				if(segment.End - segment.Start >= width)
				{
					suitableSegments.Add(segment);
				}
			}

			return suitableSegments;
		}

		/// <summary>
		/// Snaps a position into the allowed set. Positions before or after all segments go to the
		/// outer ends, positions inside a segment stay, and positions in a gap go to the nearer
		/// edge, with exactly halfway going right. Example: gap 0.2..0.6, requested 0.3 gives a
		/// ratio of 0.25 and returns 0.2; requested 0.5 gives 0.75 and returns 0.6.
		/// </summary>
		public bool GetOptimalStart(float requested, out float start)
		{
			if(segments.Count == 0)
			{
				start = requested;
				return false;
			}

			if(requested < segments[0].Start)
			{
				start = segments[0].Start;
				return true;
			}

			if(requested > segments[segments.Count - 1].End)
			{
				// Returns End itself rather than End minus a width. After RestrictTextureSize the
				// segments hold start positions, so End is itself a valid start.
				start = segments[segments.Count - 1].End;
				return true;
			}

			// The leading-gap case has already returned, so when a gap is reached here, lastEnd
			// holds the previous segment's end rather than this initial 0.
			float lastEnd = 0.0f;
			foreach(MappingZoneSegment segment in segments)
			{
				if(requested >= segment.Start && requested <= segment.End)
				{
					start = requested;
					return true;
				}
				
				if(requested < segment.Start)
				{
					if((requested - lastEnd) / (segment.Start - lastEnd) < 0.5)
					{
						start = lastEnd;
						return true;
					}

					start = segment.Start;
					return true;
				}

				lastEnd = segment.End;
			}

			start = requested;
			return false;
		}

		/// <summary>
		/// AsReadOnly wraps the live list without copying it, and the segments inside remain
		/// mutable.
		/// </summary>
		public System.Collections.ObjectModel.ReadOnlyCollection<MappingZoneSegment> GetAllowedSegments()
		{
			return segments.AsReadOnly();
		}

		/// <summary>
		/// Builds the complement within 0..1 in this order: leading gap, trailing gap, then inner
		/// gaps. The inner gaps assume sorted segments. Example: allowed 0.1..0.3 and 0.5..0.9
		/// gives 0..0.1, 0.9..1 and 0.3..0.5.
		/// </summary>
		public List<MappingZoneSegment> GetDisallowedSegments()
		{
			List<MappingZoneSegment> disallowedSegments = new List<MappingZoneSegment>();

			if(segments.Count == 0)
			{
				// Everything is disallowed
				disallowedSegments.Add(new MappingZoneSegment(0.0f, 1.0f));
			}
			else
			{
				if(segments[0].Start > 0.0)
				{
					disallowedSegments.Add(new MappingZoneSegment(0.0f, segments[0].Start));
				}
				
				if(segments[segments.Count - 1].End < 1.0)
				{
					disallowedSegments.Add(new MappingZoneSegment(segments[segments.Count - 1].End, 1.0f));
				}
				
				if(segments.Count > 1)
				{
					for(int i = 0; i < (segments.Count - 1); i++)
					{
						disallowedSegments.Add(new MappingZoneSegment(segments[i].End, segments[i + 1].Start));
					}
				}
			}

			return disallowedSegments;
		}

		/// <summary>
		/// Treats the height as a position on this zone's axis and snaps it; X, Y and Width are
		/// unchanged.
		/// </summary>
		public RectangleF ApplyScaling(RectangleF area)
		{
			area.Height = GetScaledHeight(area.Height);
			return area;
		}

		/// <summary>
		/// A height inside a segment, or past the last segment, is returned unchanged. One in a gap
		/// goes to the nearer edge. Before the first segment lastEnd is 0: with a first segment
		/// 0.2..1, a height of 0.05 gives 0.
		/// </summary>
		private float GetScaledHeight(float height)
		{
			float lastEnd = 0.0f;
			foreach(MappingZoneSegment segment in segments)
			{
				if(height >= segment.Start && height <= segment.End)
				{
					return height;
				}

				if(height > lastEnd && height < segment.Start)
				{
					if((height - lastEnd) / (segment.Start - lastEnd) < 0.5)
					{
						return lastEnd;
					}
					return segment.Start;
				}
				
				lastEnd = segment.End;
			}

			return height;
		}

		/// <summary>
		/// Sums, over all segments, how much each one exceeds minLen. Example: lengths 0.3 and 0.1
		/// with minLen 0.2 give 0.1. With the default of 0, this is the total allowed length.
		/// </summary>
		public float GetAllowedLength(float minLen = 0.0f)
		{
			float allowedLen = 0.0f;

			foreach(MappingZoneSegment segment in segments)
			{
				float len = (segment.End - segment.Start);
				if(len > minLen)
				{
					allowedLen += (len - minLen);
				}
			}

			return allowedLen;
		}

		/// <summary>
		/// True only when start..end fits within a single segment, ends included. A range spread
		/// over two segments is not allowed.
		/// </summary>
		public bool IsAllowed(float start, float end)
		{
			foreach(MappingZoneSegment segment in segments)
			{
				if(start >= segment.Start && end <= segment.End)
				{
					return true;
				}
			}

			return false;
		}
	}

	/// <summary>
	/// Interval with public setters; MappingZone changes these objects in place.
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

		public void Shift(float offset)
		{
			// Each end is clamped separately, so the length shrinks, possibly to 0, at the edges
			// of 0..1.
			Start = Math.Max(0.0f, Math.Min(1.0f, Start + offset));
			End = Math.Max(0.0f, Math.Min(1.0f, End + offset));
		}

		public bool IsEmpty()
		{
			// Exact float equality: only zero-length segments count as empty, and very short ones
			// are kept.
			return Start == End;
		}

		public bool Overlaps(MappingZoneSegment other)
		{
			// Inclusive: segments that only touch at an end count as overlapping.
			return other.Start <= End && other.End >= Start;
		}

		public bool IsInside(MappingZoneSegment other)
		{
			// Strict: this segment lies inside other without sharing either end. IsInsideOrEdge
			// below is the inclusive version.
			return Start > other.Start && End < other.End;
		}

		public bool IsInsideOrEdge(MappingZoneSegment other)
		{
			return Start >= other.Start && End <= other.End;
		}
	}

	/// <summary>
	/// Windows are rectangles in the same 0..1 space that the mapping zones cover. Offsets and
	/// sizes place this region on the texture sheet.
	/// </summary>
	[DataContract]
	public class Texture
	{
		[Description("The filename of the texture to use.")]
		[DataMember]
		public string File { get; set; }

		/// <summary>
		/// The PointF members are what gets serialized. The float wrapper properties below carry no
		/// DataMember and only expose the single axes for editing.
		/// </summary>
		[DataMember]
		[Browsable(false)]
		public PointF Offset { get; set; }

		[DataMember]
		[Browsable(false)]
		public PointF WindowOffset { get; set; }

		[DataMember]
		[Browsable(false)]
		public List<RectangleF> Windows { get; set; }

		[DataMember]
		[Browsable(false)]
		public PointF Size { get; set; }

		[Description("The maximum length in meters that a building segment can have with this texture.")]
		[DataMember]
		public double MaximumSegmentLength { get; set; }

		[Description("The height of the ground floor segment of the texture. For tall buildings the texture is applied multiple times, but the ground floor will be cut off.")]
		[DataMember]
		public double GroundFloorHeight { get; set; }

		[Description("The X size (width) of the texture segment, specified as ratio of the total texture width.")]
		public float SizeX
		{
			get { return Size.X; }
			// PointF is a value type, so changing one axis means storing a new PointF. Assigning
			// Size.X through the property would not compile.
			set { Size = new PointF(value, Size.Y); }
		}

		[Description("The Y size (height) of the texture segment, specified as ratio of the total texture height.")]
		public float SizeY
		{
			get { return Size.Y; }
			set { Size = new PointF(Size.X, value); }
		}

		[Description("The X offset of the texture segment from the bottom left corner of the texture sheet, specified as a floating point numner (1.0,1.0 is top right of the texture sheet).")]
		public float OffsetX
		{
			get { return Offset.X; }
			set { Offset = new PointF(value, Offset.Y); }
		}

		[Description("The Y offset of the texture segment from the bottom left corner of the texture sheet, specified as a floating point numner (1.0,1.0 is top right of the texture sheet).")]
		public float OffsetY
		{
			get { return Offset.Y; }
			set { Offset = new PointF(Offset.X, value); }
		}

		[Description("Addition X offset to apply around windows when mapping the texture, specified relative to the width of the texture segment.")]
		public float WindowOffSetX
		{
			get { return WindowOffset.X; }
			set { WindowOffset = new PointF(value, WindowOffset.Y); }
		}

		[Description("Addition Y offset to apply around windows when mapping the texture, specified relative to the height of the texture segment.")]
		public float WindowOffsetY
		{
			get { return WindowOffset.Y; }
			set { WindowOffset = new PointF(WindowOffset.X, value); }
		}

		[DataMember]
		[Description("The percetange of gabled windows that should get a window. 0.0 means no gables should have windows, 1.0 means all gables should have a window.")]
		public float WindowedGablePercentage { get; set; }

		/// <summary>
		/// DataContractSerializer does not run this constructor when reading. A file that lacks a
		/// member therefore leaves it at zero or null instead of these defaults.
		/// </summary>
		public Texture()
		{
			MaximumSegmentLength = 32;

			Size = new PointF(1.0f, 1.0f);
			Offset = new PointF(0.0f, 0.0f);
			WindowOffset = new PointF(0.0f, 0.0f);

			Windows = new List<RectangleF>();
		}

		/// <summary>
		/// The new Windows list receives copies of the rectangles, since RectangleF is a struct, so
		/// editing either list leaves the other alone.
		/// </summary>
		public Texture Clone()
		{
			Texture newTex = new Texture()
			{
				Size = this.Size,
				Offset = this.Offset,
				WindowOffset = this.WindowOffset,
				File = this.File,
				MaximumSegmentLength = this.MaximumSegmentLength,
				GroundFloorHeight = this.GroundFloorHeight,
				WindowedGablePercentage = this.WindowedGablePercentage
			};

			newTex.Windows.AddRange(Windows);

			return newTex;
		}

		/// <summary>
		/// Each window is first grown by WindowOffset on every side. With canContain set, windows
		/// wholly inside the rectangle are ignored, so only windows the rectangle cuts through
		/// count.
		/// </summary>
		public bool OverlapsWithWindow(RectangleF rectangle, bool canContain)
		{
			foreach(RectangleF window in Windows)
			{
				// The foreach variable is read-only, so Inflate has to be called on this local
				// copy for the change to take effect.
				RectangleF cachedWindow = window;

				cachedWindow.Inflate(WindowOffset.X, WindowOffset.Y);

				if(canContain)
				{
					// Only overlap the window if the rectangle does not contain it
					if(!rectangle.Contains(cachedWindow))
					{
						if(rectangle.IntersectsWith(cachedWindow))
						{
							return true;
						}
					}
				}
				else
				{
					if(rectangle.IntersectsWith(cachedWindow))
					{
						return true;
					}
				}
			}

			return false;
		}
		
		// Get zone allowed between top and bottom (0 means we are at the bottom)
		private MappingZone GetMappingZoneX(float y, float height, bool includeOffset = true)
		{
			MappingZone zone = new MappingZone();

			RectangleF requested = new RectangleF(0, y, 1.0f, height);

			foreach(RectangleF window in Windows)
			{
				RectangleF cachedWindow = window;
				if(includeOffset)
				{
					cachedWindow.Inflate(WindowOffset.X, WindowOffset.Y);
				}

				if(requested.Contains(cachedWindow) || requested.IntersectsWith(cachedWindow))
				{
					zone.DisallowZone(cachedWindow.Left, cachedWindow.Right);
				}
			}

			return zone;
		}

		// Get zone allowed between left and right (0 means we are at the left)
		private MappingZone GetMappingZoneY(float x = 0.0f, float width = 1.0f, bool includeOffset = true)
		{
			MappingZone zone = new MappingZone();

			RectangleF requested = new RectangleF(x, 0.0f, width, 1.0f);

			foreach(RectangleF window in Windows)
			{
				RectangleF cachedWindow = window;
				if(includeOffset)
				{
					cachedWindow.Inflate(WindowOffset.X, WindowOffset.Y);
				}

				if(requested.Contains(cachedWindow) || requested.IntersectsWith(cachedWindow))
				{
					zone.DisallowZone(cachedWindow.Top, cachedWindow.Bottom);
				}
			}

			return zone;
		}

		/// <summary>
		/// Only slides the area left or down; its size is kept. Example: X 0.9 with width 0.3
		/// becomes X 0.7.
		/// </summary>
		public RectangleF EnsureWithinBounds(RectangleF area)
		{
			RectangleF result = area;

			if(result.Right > 1.0f)
			{
				result.X -= (result.Right - 1.0f);
			}

			if(result.Bottom > 1.0f)
			{
				result.Y -= (result.Bottom - 1.0f);
			}

			return result;
		}

		/// <summary>
		/// For each window that fits, builds a frame 4 × width wide, centred on the window, and
		/// 1.33333 × height tall, starting half a height below the window's centre. The frame is
		/// kept only if no other window crosses its sides or the strip above. The candidate whose
		/// bottom is nearest the requested bottom wins. Example: window (0.4, 0.2, 0.1, 0.1) with
		/// width 0.2 and height 0.3 gives (0.05, 0.1, 0.8, 0.4).
		/// </summary>
		public bool FindWindowGable(float bottom, float width, float height, out RectangleF mapping)
		{
			List<PointF> validGableOffsets = new List<PointF>();

			foreach(RectangleF window in Windows)
			{
				if(window.Width <= width && window.Height <= height)
				{
					float centerX = window.X + 0.5f * window.Width;
					float left = centerX - 2.0f * width;
					// Left edge of a column of the given width, centred on the window.
					float gableLeft = window.X + 0.5f * (window.Width - width);
					float winLeft = window.X;
					float winRight = window.X + window.Width;
					float gableRight = window.X + 0.5f * window.Width + 2.0f * width;

					float gableBottom = window.Y + 0.5f * (window.Height - height);
					float gableTop = window.Y + 0.5f * (window.Height + height);

					// Top of the returned frame: half a height below the centre plus 0.83333 above
					// it spans 1.33333 × height.
					float gabledWindowSegmentTop = window.Y + 0.5f * window.Height + 0.83333f * height;
					
					MappingZone x_in_y = GetMappingZoneX(gableBottom, height, false);
					// Both side strips of the band, up to the window's own edges, must be free of
					// other windows.
					bool xMappable = x_in_y.IsAllowed(left, winLeft) && x_in_y.IsAllowed(winRight, gableRight);
					// The strip above the window, up to the frame's top, must be free within the
					// centred column.
					bool yMappable = GetMappingZoneY(gableLeft, width, false).IsAllowed(gableTop, gabledWindowSegmentTop);

					if(xMappable && yMappable)
					{
						validGableOffsets.Add(new PointF(left, gableBottom));
					}
				}
			}

			if(validGableOffsets.Count == 0)
			{
				mapping = RectangleF.Empty;
				return false;
			}

			float sel_diff = float.MaxValue;
			PointF selOffset = new PointF();

			foreach(PointF gableOffset in validGableOffsets)
			{
				// The strict comparison means ties keep the earlier window in the list.
				if(Math.Abs(gableOffset.Y - bottom) < sel_diff)
				{
					sel_diff = Math.Abs(gableOffset.Y - bottom);
					selOffset = gableOffset;
				}
			}

			mapping = new RectangleF(selOffset.X, selOffset.Y, 4.0f * width, 1.33333f * height);

			return true;
		}

		private bool FindGabledWindowMapping(RectangleF requestedMapping, out RectangleF mappingRect)
		{
			// Asks for a quarter of the width and three quarters of the height, so
			// FindWindowGable's 4× and 1.33333× expansion gives back roughly the requested size.
			// Top is the rectangle's Y.
			bool found = FindWindowGable(requestedMapping.Top, 0.25f * requestedMapping.Width, 0.75f * requestedMapping.Height, out RectangleF extendedMapping);

			if(found)
			{
				mappingRect = extendedMapping;
				return found;
			}

			mappingRect = requestedMapping;
			return found;
		}

		private bool FindNonWindowGable(RectangleF requestedMapping, out RectangleF mappingRect)
		{
			// Zone for the rectangle's rows, built without window offsets.
			MappingZone disallowedX = GetMappingZoneX(requestedMapping.Y, requestedMapping.Height, false);

			mappingRect = requestedMapping;

			// Only X is changed. On failure it takes the fallback start that GetNonWindowStart
			// reports.
			bool found = disallowedX.GetNonWindowStart(requestedMapping.Left, requestedMapping.Width, out float start);
			mappingRect.X = start;
			return found;
		}

		/// <summary>
		/// Tries the request as given first. It then scans Y upward from 0 in steps of 0.0625. Each
		/// time the next band would pass 1, it restarts at 0 with the size shrunk by another 2%,
		/// and gives up once the scale drops below 0.8.
		/// </summary>
		private bool FindGabledNonWindowMapping(RectangleF requestedMapping, out RectangleF mappingRect)
		{
			float lastBottom = 0.0f;
			float spanScale = 1.0f;
			float originalWidth = requestedMapping.Width;
			float originalHeight = requestedMapping.Height;

			bool found = FindNonWindowGable(requestedMapping, out mappingRect);

			while(!found)
			{
				requestedMapping.Y = lastBottom;
				requestedMapping.Width = originalWidth * spanScale;
				requestedMapping.Height = originalHeight * spanScale;

				found = FindNonWindowGable(requestedMapping, out mappingRect);

				lastBottom += 0.0625f;

				if(lastBottom + requestedMapping.Height > 1.0f)
				{
					lastBottom = 0.0f;
					spanScale -= 0.02f;
					if(spanScale < 0.8f)
					{
						break;
					}
				}
			}

			return found;
		}

		public enum MappingMode
		{
			Wall = 0,
			Gable_NoWindow = 1,
			Gable_Window = 2
		}

		public bool FindSuitableMapping(RectangleF requestedMapping, MappingMode mappingMode, out RectangleF mappingRect)
		{
			// Pulls the area back inside the sheet before any zone is built.
			requestedMapping = EnsureWithinBounds(requestedMapping);
			
			// Center on bottom
			if(requestedMapping.Y == 0.0f)
			{
				// A mapping at the bottom has its height snapped by a zone over the full width, so
				// its top edge does not stop inside a window row.
				requestedMapping = GetMappingZoneY(0.0f).ApplyScaling(requestedMapping);
			}

			// A gable without a window is searched for only when any window, even one wholly
			// inside, touches the request. Framing a window is the fallback.
			if(mappingMode == MappingMode.Gable_NoWindow && OverlapsWithWindow(requestedMapping, false))
			{
				bool foundMapping = FindGabledNonWindowMapping(requestedMapping, out mappingRect);
  
				if(foundMapping)
				{
					return true;
				}

				foundMapping =FindGabledWindowMapping(requestedMapping, out mappingRect);
				
				if(foundMapping)
				{
					return true;
				}

				mappingRect = requestedMapping;
				return false;
			}

			// A gable with a window tries to frame a window first, then falls back to a
			// window-free spot.
			if(mappingMode == MappingMode.Gable_Window)
			{
				bool foundMapping = FindGabledWindowMapping(requestedMapping, out mappingRect);

				if(foundMapping)
				{
					return true;
				}

				foundMapping = FindGabledNonWindowMapping(requestedMapping, out mappingRect);

				if(foundMapping)
				{
					return true;
				}

				mappingRect = requestedMapping;
				return false;
			}

			// A wall only needs moving when a window is cut rather than fully contained.
			if(mappingMode == MappingMode.Wall && OverlapsWithWindow(requestedMapping, true))
			{
				for(int i = 0; i < 11; i++)
				{
					// Width factors for i = 0..10 are 1.0, 1.02, 0.98, 1.04, 0.96 … down to 0.90,
					// alternating around the requested width.
					float width = Convert.ToSingle(1.0 + Math.Ceiling(((double)i) / 2.0) * 0.02 * (((i % 2) == 1) ? 1.0 : -1.0));

					// Rebuilt on each pass because RestrictTextureSize changes the zone in place.
					MappingZone zoneX = GetMappingZoneX(requestedMapping.Y, requestedMapping.Height);

					zoneX.RestrictTextureSize(width * requestedMapping.Width);

					if(zoneX.GetOptimalStart(requestedMapping.Left, out float newMappingX))
					{
						requestedMapping.X = newMappingX;
						// Width is only written on success, so each factor applies to the original
						// width.
						requestedMapping.Width = width * requestedMapping.Width;

						mappingRect = requestedMapping;
						return true;
					}
				}
			}
			
			// Reached when the wall needs no change, or when no factor works. The returned
			// rectangle carries the bounds and height adjustments either way.
			mappingRect = requestedMapping;
			return false;
		}

		public double GetMappingXPossiblePercentage(MappingMode mode, float y, float height, float width)
		{
			MappingZone zone = GetMappingZoneX(y, height);

			double possible = 0.0;

			switch(mode)
			{
				case MappingMode.Wall:
					// Example: a window with offset covering 0.4..0.6, width 0.2. The starts left
					// are 0..0.2 and 0.6..0.8, so possible is 0.4 and the result is 0.4 / 0.8 =
					// 0.5.
					zone.RestrictTextureSize(width);
					possible = zone.GetAllowedLength();

					// The fraction of all possible start positions that avoid windows, capped at
					// 1. A width of 1 leaves only the start 0.
					double textureLen = 1.0 - width;
					if(textureLen == 0.0)
					{
						return GetMappingZoneX(y, height).IsAllowed(0.0f, width) ? 1.0 : 0.0;
					}

					return Math.Min(1.0, possible / textureLen);
				case MappingMode.Gable_Window:
					// Gable modes ignore y and test a single request at the bottom left, yielding
					// 1 or 0.
					RectangleF requestedMapping = new RectangleF(0.0f, 0.0f, width, height);
					RectangleF mappingRect;
					bool found = FindGabledWindowMapping(requestedMapping, out mappingRect);

					if(!found)
					{
						return 0.0;
					}

					return 1.0;
				case MappingMode.Gable_NoWindow:
					requestedMapping = new RectangleF(0.0f, 0.0f, width, height);
					found = FindGabledNonWindowMapping(requestedMapping, out mappingRect);

					if(!found)
					{
						return 0.0;
					}

					return 1.0;
			}

			return 0.0;
		}
	}
}
