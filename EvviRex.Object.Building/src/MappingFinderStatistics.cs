/*
 * Estimates how much of the texture can take a region of a given size under a mapping mode. For
 * walls, it builds an X zone from the semantics in the region's vertical band, reduces it to valid
 * left edges, and divides the allowed length by the full range of starts. For gable modes, it runs
 * one gable search at the origin and reports only success (1) or failure (0). The texture
 * inherited from the base class is the only state.
 */
using System;
using System.Drawing;

namespace EvviRex.Object.Building
{
    public class MappingFinderStatistics : MappingFinderUtils
    {
        public MappingFinderStatistics(BuildingTexture texture) : base(texture)
        {
        }
        /// <summary>
        /// Returns a fraction from 0 to 1. Gable modes give only 0 or 1, and modes not listed give
        /// 0.
        /// </summary>
        public double GetMappingXPossiblePercentage(TextureMappingMode mode, float y, float height, float width)
        {
            return mode switch
            {
                TextureMappingMode.NoPreference => GetMappingPercentageWall(y, width, height),
                TextureMappingMode.GableWindow => GetMappingPercentageGableSemantics(width, height),
                TextureMappingMode.GableNoSemantics => GetMappingPercentageGableNoSemantics(width, height),
                _ => 0.0
            };
        }
        private double GetMappingPercentageWall(float y, float width, float height)
        {
            // X is 0 because GetMappingZoneX always spans the full width and only uses Y and
            // height.
            RectangleF zoneRect = new RectangleF(0f, y, width, height);
            // Semantics are inflated by the texture's SemanticOffset here, so padded margins also
            // block starts.
            MappingZone mappingZoneX = GetMappingZoneX(zoneRect);
            mappingZoneX.RestrictTextureSize(width);
            // Allowed length counts valid left edges, which span at most 1 - width. Example: width
            // 0.25 and allowed 0.6 gives 0.8.
            double allowedLength = mappingZoneX.GetAllowedLength();
            double startRange = 1.0 - width;
            // A width of 1 or more leaves only the start 0 (the zone is then not restricted).
            if (startRange <= 0.0)
            {
                return mappingZoneX.IsAllowed(0f, width) ? 1.0 : 0.0;
            }
            // The ratio is capped at 1.
            return Math.Min(1.0, allowedLength / startRange);
        }
        private double GetMappingPercentageGableNoSemantics(float width, float height)
        {
            MappingFinderGable mappingFinderGable = new MappingFinderGable(Texture);
            // This is a single search at X and Y 0 with useFallback false, so only the requested
            // gable mode decides the result.
            if (!mappingFinderGable.FindMapping(new RequestedMapping(0f, 0f, width, height),
                    TextureMappingMode.GableNoSemantics, useFallback: false).Valid)
            {
                return 0.0;
            }
            return 1.0;
        }
        private double GetMappingPercentageGableSemantics(float width, float height)
        {
            MappingFinderGable mappingFinderGable = new MappingFinderGable(Texture);
            // This matches the no-semantics case except that it uses the GableWindow mode.
            if (!mappingFinderGable.FindMapping(new RequestedMapping(0f, 0f, width, height),
                    TextureMappingMode.GableWindow, useFallback: false).Valid)
            {
                return 0.0;
            }
            return 1.0;
        }
    }
}
