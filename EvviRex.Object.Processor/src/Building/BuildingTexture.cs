/*
 * Describes one area of a texture sheet used on building faces and finds where on the sheet a wall
 * or gable can be mapped. Every position is a fraction of the sheet from 0 to 1. The Windows
 * rectangles feed MappingZone objects: GetMappingZoneX blocks the horizontal spans of windows
 * crossing a band, and GetMappingZoneY blocks the vertical spans of windows crossing a strip.
 * FindSuitableMapping first pulls a request inside the sheet and, at Y 0, snaps its height to
 * window rows. It then chooses by MappingMode between the two gable finders and a width-varying
 * search for walls. The finders build their zones afresh on each call and never change the
 * texture.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms.Design;

namespace EvviRex.Object.Processor.Building
{
	/// <summary>
	/// With an empty Namespace the elements carry no XML namespace. Only DataMember members are
	/// stored, so DiffuseTexture and the X/Y convenience properties are not written to .btc files.
	/// </summary>
	[DataContractAttribute(Name = "BuildingTexture", Namespace = "")]
	public class BuildingTexture
	{
		#region properties

		/// <summary>
		/// Full path of the diffuse texture; DiffuseTexture shows and edits only its file name.
		/// </summary>
		[DataMemberAttribute()]
		[Browsable(false)]
		public string File
		{
			get;
			set;
		}

		[Description("The diffuse texture file to use.")]
		[Category("Material")]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		public string DiffuseTexture
		{
			get
			{
				return System.IO.Path.GetFileName(File);
			}
			set
			{
				// A bare file name keeps the directory of the current File; an empty value or an
				// unset File is taken as it is.
				if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(File) && System.IO.Path.GetDirectoryName(value) == string.Empty)
				{
					// Example: File "tex\old.png" with value "new.png" gives "tex\new.png".
					File = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(File), value);
				}
				else
				{
					File = value;
				}
			}
		}

		/// <summary>
		/// This member is private but still serialized, because DataContractSerializer honours
		/// DataMember on private members; it holds a file name without a directory.
		/// </summary>
		[DataMemberAttribute()]
		private string EmissiveTextureInternal
		{
			get;
			set;
		}

		[Description("The emissive texture file to use.")]
		[Category("Material")]
		[Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
		public string EmissiveTexture
		{
			get
			{
				return EmissiveTextureInternal;
			}
			set
			{
				// Any directory in value is dropped, so "maps\glow.png" is stored as "glow.png".
				EmissiveTextureInternal = System.IO.Path.GetFileName(value);
			}
		}

		[DataMemberAttribute()]
		[Browsable(false)]
		public PointF Offset
		{
			get;
			set;
		}

		/// <summary>
		/// Margin that Inflate adds on each side of every window wherever a search includes the
		/// offset.
		/// </summary>
		[DataMemberAttribute()]
		[Browsable(false)]
		public PointF WindowOffset
		{
			get;
			set;
		}

		/// <summary>
		/// Window rectangles in sheet fractions; every mapping search tests against these.
		/// </summary>
		[DataMemberAttribute]
		[Browsable(false)]
		public List<RectangleF> Windows
		{
			get;
			set;
		}

		[DataMemberAttribute()]
		[Browsable(false)]
		public PointF Size
		{
			get;
			set;
		}

		[Description("The maximum length in meters that a building segment can have with this texture.")]
		[Category("Texture characteristics")]
		[DataMemberAttribute()]
		public double MaximumSegmentLength
		{
			get;
			set;
		}

		[Description("The maximum height in meters that a building segment can have with this texture.")]
		[Category("Texture characteristics")]
		[DataMemberAttribute()]
		public double MaximumSegmentHeight
		{
			get;
			set;
		}

		[Description("The height of the ground floor segment of the texture. For tall buildings the texture is applied multiple times, but the ground floor will be cut off.")]
		[Category("Texture characteristics")]
		[DataMemberAttribute()]
		public double GroundFloorHeight
		{
			get;
			set;
		}

		[Description("The X size (width) of the texture segment, specified as ratio of the total texture width.")]
		[Category("Texture area")]
		public float SizeX
		{
			get { return Size.X; }
			// PointF is a struct, so Size.X cannot be assigned through the property; each of these
			// setters builds a new point that keeps the other part.
			set { Size = new PointF(value, Size.Y); }
		}

		[Description("The Y size (height) of the texture segment, specified as ratio of the total texture height.")]
		[Category("Texture area")]
		public float SizeY
		{
			get { return Size.Y; }
			set { Size = new PointF(Size.X, value); }
		}

		[Description("The X offset of the texture segment from the bottom left corner of the texture sheet, specified as a floating point numner (1.0,1.0 is top right of the texture sheet).")]
		[Category("Texture area")]
		public float OffsetX
		{
			get { return Offset.X; }
			set { Offset = new PointF(value, Offset.Y); }
		}

		[Description("The Y offset of the texture segment from the bottom left corner of the texture sheet, specified as a floating point numner (1.0,1.0 is top right of the texture sheet).")]
		[Category("Texture area")]
		public float OffsetY
		{
			get { return Offset.Y; }
			set { Offset = new PointF(Offset.X, value); }
		}

		[Description("Addition X offset to apply around windows when mapping the texture, specified relative to the width of the texture segment.")]
		[Category("Texture characteristics")]
		public float WindowOffSetX
		{
			get { return WindowOffset.X; }
			set { WindowOffset = new PointF(value, WindowOffset.Y); }
		}

		[Description("Addition Y offset to apply around windows when mapping the texture, specified relative to the height of the texture segment.")]
		[Category("Texture characteristics")]
		public float WindowOffsetY
		{
			get { return WindowOffset.Y; }
			set { WindowOffset = new PointF(WindowOffset.X, value); }
		}

		[DataMemberAttribute()]
		[Description("The percetange of gabled windows that should get a window. 0.0 means no gables should have windows, 1.0 means all gables should have a window.")]
		[Category("Texture characteristics")]
		public float WindowedGablePercentage
		{
			get;
			set;
		}

		#endregion

		#region product requirements

		/// <summary>
		/// The Wall mode indicates that the texture does not contain any windows/gables and as such can be placed on all walls.
		/// 
		/// The Gable_NoWindow mode indicates that the texture contains at least one window, and as such windows should be avoided
		/// on non-ground-level gables. Only the ground gables should contain a window.
		/// 
		/// The Gable_Window mode indicates that the texture contains a window and should be placed on all the gables that have a 
		/// matching size for the window.
		/// </summary>
		public enum MappingMode
		{
			Wall,
			Gable_NoWindow,
			Gable_Window
		}

		#endregion

		/// <summary>
		/// DataContractSerializer does not run this constructor when reading, so these defaults
		/// apply only to textures built in code or by the XML loader.
		/// </summary>
		public BuildingTexture()
		{
			MaximumSegmentLength = 32;
			MaximumSegmentHeight = 32;

			Size = new PointF(1, 1);
			Offset = new PointF(0, 0);
			WindowOffset = new PointF(0, 0);
			Windows = new List<RectangleF>();
		}

		/// <summary>
		/// The window rectangles go into the new texture's own list, so later edits to either list
		/// do not reach the other.
		/// </summary>
		public BuildingTexture Clone()
		{
			BuildingTexture texture = new BuildingTexture()
			{
				Size = Size,
				Offset = Offset,
				WindowOffset = WindowOffset,
				File = File,
				MaximumSegmentLength = MaximumSegmentLength,
				MaximumSegmentHeight = MaximumSegmentHeight,
				GroundFloorHeight = GroundFloorHeight,
				WindowedGablePercentage = WindowedGablePercentage
			};
			texture.Windows.AddRange(Windows);

			return texture;
		}

		/// <summary>
		/// Returns true at the first window, grown by WindowOffset, that intersects rectangle; an
		/// empty Windows list gives false.
		/// </summary>
		public bool OverlapsWithWindow(RectangleF rectangle, bool canContain)
		{
			foreach (RectangleF window in Windows)
			{
				RectangleF area = window;
				// Inflate grows both sides: window (0.4,0.2,0.1,0.1) with offset (0.01,0.02)
				// becomes (0.39,0.18,0.12,0.14).
				area.Inflate(WindowOffset.X, WindowOffset.Y);

				// With canContain set, a window lying wholly inside the rectangle is ignored, so
				// only windows cut by its edges count.
				if (!canContain || (canContain && !rectangle.Contains(area)))
				{
					// IntersectsWith is false for rectangles that only touch along an edge.
					if (rectangle.IntersectsWith(area))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Builds the allowed zone along X for the band from y to y + height; each window crossing
		/// the band blocks the range from its Left to its Right.
		/// </summary>
		private MappingZone GetMappingZoneX(float y, float height, bool includeOffset = true)
		{
			MappingZone zone = new MappingZone();

			RectangleF limit = new RectangleF(0, y, 1, height);
			
			foreach (RectangleF window in Windows)
			{
				RectangleF area = window;
				if (includeOffset) area.Inflate(WindowOffset.X, WindowOffset.Y);

				if (limit.Contains(area) || limit.IntersectsWith(area))
				{
					zone.DisallowZone(area.Left, area.Right);
				}
			}

			return zone;
		}

		/// <summary>
		/// Builds the allowed zone along Y for the strip from x to x + width, which defaults to the
		/// full sheet width; each window crossing the strip blocks its range from Top to Bottom.
		/// </summary>
		private MappingZone GetMappingZoneY(float x = 0, float width = 1, bool includeOffset = true)
		{
			MappingZone zone = new MappingZone();

			RectangleF limit = new RectangleF(x, 0, width, 1);

			foreach (RectangleF window in Windows)
			{
				RectangleF area = window;
				if (includeOffset) area.Inflate(WindowOffset.X, WindowOffset.Y);

				if (limit.Contains(area) || limit.IntersectsWith(area))
				{
					zone.DisallowZone(area.Top, area.Bottom);
				}
			}

			return zone;
		}

		/// <summary>
		/// In case a region does not come out inside the texture sheet, this method will correct for any
		/// overshot so that it is applied within the range.
		/// </summary>
		public RectangleF EnsureWithinBounds(RectangleF area)
		{
			RectangleF rectFinal = area;

			// Example: X 0.9 with width 0.3 gives Right 1.2, so X becomes 0.7; a negative X or Y
			// is kept as it is.
			if (rectFinal.Right > 1)
			{
				rectFinal.X -= (rectFinal.Right - 1);
			}
			if (rectFinal.Bottom > 1)
			{
				rectFinal.Y -= (rectFinal.Bottom - 1);
			}

			return rectFinal;
		}


		/// <summary>
		/// Each window that fits inside width by height is tried as the centre of a mapping 4 ×
		/// width wide and 1.33333 × height tall. The mapping is centred on the window along X, with
		/// the window centre 0.5 × height past the mapping's top. A candidate counts only if no
		/// other window lies beside it within the band or past it in the centre strip. Of the
		/// candidates, the one whose top is nearest bottom wins.
		/// </summary>
		public bool FindWindowGable(float bottom, float width, float height, out RectangleF mapping)
		{
			List<PointF> mappings = new List<PointF>();

			foreach (RectangleF window in Windows)
			{
				if (window.Width > width || window.Height > height)
				{
					continue;
				}

				// Example: window (0.4,0.2,0.1,0.1) with width 0.2 and height 0.3 gives left 0.05,
				// right 0.35, leftStretch 0.85, top 0.1, bottomStart 0.4 and bottomStretch 0.5, so
				// the mapping is (0.05,0.1,0.8,0.4).
				float left = window.X + (0.5f) * window.Width - (2f) * width;
				float right = window.X + (0.5f) * (window.Width - width);
				float leftStretch = window.X + (0.5f) * window.Width + (2f) * width;
				float top = window.Y + (0.5f) * (window.Height - height);
				float bottomStart = window.Y + (0.5f) * (window.Height + height);
				float bottomStretch = window.Y + (0.5f) * window.Height + 0.83333f * height;

				MappingZone mappingZoneXStretch = GetMappingZoneX(top, height, false);

				// The window's own span is blocked in this zone. These checks therefore pass only
				// if the stretch from left to the window and the stretch from the window to
				// leftStretch are both window-free and lie inside 0 to 1.
				if (!mappingZoneXStretch.IsAllowed(left, window.Left)) continue;
				if (!mappingZoneXStretch.IsAllowed(window.Right, leftStretch)) continue;

				MappingZone mappingZoneYStretch = GetMappingZoneY(right, width, false);

				// The strip one width wide, centred on the window, must be window-free from the
				// band's Bottom to the mapping's Bottom.
				if (!mappingZoneYStretch.IsAllowed(bottomStart, bottomStretch)) continue;

				mappings.Add(new PointF(left, top));
			}

			if (mappings.Count == 0)
			{
				mapping = RectangleF.Empty;
				return false;
			}

			float minDistance = float.MaxValue;
			PointF optimal = new PointF();

			foreach (PointF point in mappings)
			{
				// Strict less-than keeps the first of several equally near candidates.
				if (Math.Abs(point.Y -bottom) < minDistance)
				{
					minDistance = Math.Abs(point.Y - bottom);
					optimal = point;
				}
			}

			mapping = new RectangleF(optimal.X, optimal.Y, 4 * width, 1.33333f * height);
			return true;
		}

		/// <summary>
		/// Passes a quarter of the width and three quarters of the height, so the 4 × and 1.33333 ×
		/// of FindWindowGable give back about the requested size. Candidates are ranked by their
		/// distance to the request's Top. On failure mappingRect is the request unchanged.
		/// </summary>
		private bool FindGabledWindowMapping(RectangleF requestedMapping, out RectangleF mappingRect)
		{
			RectangleF tempMappingRect;
			bool result = FindWindowGable(requestedMapping.Top, 0.25f * requestedMapping.Width, 0.75f * requestedMapping.Height, out tempMappingRect);

			if (result)
			{
				mappingRect = tempMappingRect;
			}
			else
			{
				mappingRect = requestedMapping;
			}

			return result;
		}

		/// <summary>
		/// Keeps Y and the size and moves only X, onto a span of the band free of uninflated
		/// windows; GetNonWindowStart decides both the start and the success.
		/// </summary>
		private bool FindNonWindowGable(RectangleF requestedMapping, out RectangleF mappingRect)
		{
			MappingZone mapping = GetMappingZoneX(requestedMapping.Y, requestedMapping.Height, false);

			float actualStart = 0f;

			mappingRect = requestedMapping;
			bool res = mapping.GetNonWindowStart(requestedMapping.Left, requestedMapping.Width, out actualStart);

			mappingRect.X = actualStart;
			return res;
		}

		/// <summary>
		/// Tries the request as given, then scans Y from 0 in steps of 1/16 with the size scaled by
		/// multiplier. When the band would pass 1, Y restarts at 0 and the size shrinks by 2 %. The
		/// result carries the Y and size of the attempt that succeeded.
		/// </summary>
		private bool FindGabledNonWindowMapping(RectangleF requestedMapping, out RectangleF mappingRect)
		{
			float yStart = 0f;
			float multiplier = 1f;
			float originalWidth = requestedMapping.Width;
			float originalHeight = requestedMapping.Height;

			bool res = FindNonWindowGable(requestedMapping, out mappingRect);

			while (!res)
			{
				requestedMapping.Y = yStart;
				requestedMapping.Width = originalWidth * multiplier;
				requestedMapping.Height = originalHeight * multiplier;

				res = FindNonWindowGable(requestedMapping, out mappingRect);
				yStart += (1f / 16f);

				// Example with height 0.25: Y values from 0 to 0.75 are tried, then 0.8125 + 0.25
				// passes 1 and the next pass uses 98 %.
				if (yStart + requestedMapping.Height > 1)
				{ 
					yStart = 0;
					multiplier -= 0.02f;

					// Gives up once the scale drops below 0.8; res is then false and mappingRect
					// holds the last attempt.
					if (multiplier < .8f) break;
				}
			}

			return res;
		}

		/// <summary>
		/// Returns true with an adjusted rectangle when a placement is found; otherwise returns
		/// false with the request after the bounds and height corrections.
		/// </summary>
		public bool FindSuitableMapping(RectangleF requestedMapping, MappingMode mappingMode, out RectangleF mappingRect)
		{
			requestedMapping = EnsureWithinBounds(requestedMapping);

			// Example: with windows blocking Y 0.3 to 0.5, a height of 0.35 becomes 0.3 and a
			// height of 0.45 becomes 0.5.
			if (requestedMapping.Y == 0)
			{
				// check if the height of this portion is valid
				requestedMapping = GetMappingZoneY().ApplyScaling(requestedMapping);
			}

			// Searches only when the request touches an inflated window; a window-free placement
			// is tried first, with a placement centred on a window as the fallback.
			if (mappingMode == MappingMode.Gable_NoWindow && OverlapsWithWindow(requestedMapping, false))
			{
				RectangleF tempMappingRect;
				if (FindGabledNonWindowMapping(requestedMapping, out tempMappingRect))
				{
					mappingRect = tempMappingRect;
					return true;
				}

				if (FindGabledWindowMapping(requestedMapping, out tempMappingRect))
				{ 
					mappingRect = tempMappingRect;
					return true;
				}

				mappingRect = requestedMapping;
				return false;			
			}

			// The reverse order: a window gable is tried first and a window-free one is the
			// fallback.
			if (mappingMode == MappingMode.Gable_Window)
			{
				RectangleF tempMappingRect;
				if (FindGabledWindowMapping(requestedMapping, out tempMappingRect))
				{
					mappingRect = tempMappingRect;
					return true;
				}

				if (FindGabledNonWindowMapping(requestedMapping, out tempMappingRect))
				{
					mappingRect = tempMappingRect;
					return true;
				}

				mappingRect = requestedMapping;
				return false;
			}

			// canContain is true here, so only windows cut by the rectangle's edges start the
			// search.
			if (mappingMode == MappingMode.Wall && OverlapsWithWindow(requestedMapping, true))
			{
				// try to adjust the width to see if we can find a valid width that does not have window overlaps
				// by a small margin.
				for (int i = 0; i < 11; i++)
				{
					// i from 0 to 10 gives the multipliers 1, 1.02, 0.98, 1.04, 0.96, and so on,
					// up to 1.10 and 0.90.
					float multiplier = Convert.ToSingle(1 + Math.Ceiling(i / 2.0) * 0.02 * ((i % 2 == 1) ? 1 : -1));

					MappingZone mappingZone = GetMappingZoneX(requestedMapping.Y, requestedMapping.Height);
					mappingZone.RestrictTextureSize(multiplier * requestedMapping.Width);

					float optimalStart = 0;
					// GetOptimalStart succeeds whenever the restricted zone has any segment, so
					// the next width is tried only when no start fits the current one.
					if (mappingZone.GetOptimalStart(requestedMapping.Left, out optimalStart))
					{
						requestedMapping.X = optimalStart;
						// Width changes only on success, so every trial scales the original width.
						requestedMapping.Width = multiplier * requestedMapping.Width;

						mappingRect = requestedMapping;
						return true;
					}
				}
			}

			// Reached by a Wall or Gable_NoWindow request that cuts no window, or by a Wall
			// request that no width trial could place.
			mappingRect = requestedMapping;
			return false;
		}

		/// <summary>
		/// For Wall, returns the share of horizontal starts in the band that avoid inflated
		/// windows, from 0 to 1. For the gable modes, returns 1 or 0 depending on whether the
		/// matching finder succeeds for a request at the sheet origin.
		/// </summary>
		public double GetMappingXPossiblePercentage(MappingMode mode, float y, float height, float width)
		{
			MappingZone zone = GetMappingZoneX(y, height);

			double percentage = 0;

			switch (mode)
			{
				case MappingMode.Wall:
					zone.RestrictTextureSize(width);
					percentage = zone.GetAllowedLength();
					// Example: width 0.25 leaves at most 0.75 of start range, so 0.75 allowed
					// gives 1.0. A width of 1 leaves only the start 0.
					double maxLen = 1 - width;
					if (maxLen == 0)
					{
						// With width 1 there is only the start 0, which counts only if the whole
						// band is window-free.
						return GetMappingZoneX(y, height).IsAllowed(0, width) ? 1 : 0;
					}
					return Math.Min(1.0, percentage/maxLen);

				case MappingMode.Gable_Window:
					RectangleF gableMappingRect;
					RectangleF gableRequest = new RectangleF(0, 0, width, height);
					if (!FindGabledWindowMapping(gableRequest, out gableMappingRect))
					{
						return 0;
					}
					return 1;

				case MappingMode.Gable_NoWindow:
					RectangleF gableMappingRect2;
					RectangleF gableRequest2 = new RectangleF(0, 0, width, height);
					if (!FindGabledNonWindowMapping(gableRequest2, out gableMappingRect2))
					{
						return 0;
					}
					return 1;
			}

			return 0;
		}
	}
}
