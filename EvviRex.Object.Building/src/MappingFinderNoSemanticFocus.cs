/*
 * Finds a texture rectangle without regard to semantic content, in two passes. The first tries the
 * allowed Y segments of the Other-type zone at the requested X. The second tries the disallowed Y
 * segments, searching each one's X zone for a gap wide enough for the width plus both side
 * buffers. Placement never starts below GroundFloorY, the first fit wins, and an invalid result
 * comes back when both passes fail.
 */
using EvviRex.Geometry;

namespace EvviRex.Object.Building;

public class MappingFinderNoSemanticFocus : MappingFinder
{
    public MappingFinderNoSemanticFocus(BuildingTexture texture) : base(texture)
    {
    }

    public override ResultingMapping FindMapping(RequestedMapping requestedMapping)
    {
        var mapping = FindMappingNoSemanticAllowedY(requestedMapping);
        if (mapping.Valid)
        {
            return mapping;
        }

        mapping = FindMappingNoSemanticDisallowedX(requestedMapping);
        if (mapping.Valid)
        {
            return mapping;
        }

        return new(false, requestedMapping);
    }

    /// <summary>
    /// Holds the end of the previous disallowed Y segment and is reset to 0 at the start of each
    /// pass. FindMappingSegment places rectangles at this height rather than at the segment start.
    /// </summary>
    private float _prevEnd;

    private ResultingMapping FindMappingNoSemanticAllowedY(RequestedMapping requestedMapping)
    {
        foreach (var segment in GetMappingZoneY(false, TextureSemanticType.Other).GetAllowedSegments())
        {
            // Example: GroundFloorY 1, a segment from 0.5 to 4, height 2 and top buffer 0.5 give
            // start 1; 4 − 1 = 3 is at least 2.5, so it fits.
            float start = Convert.ToSingle(Math.Max(GroundFloorY, segment.Start));
            if (segment.End > GroundFloorY &&
                segment.End - start >= requestedMapping.Height + requestedMapping.TopBuffer)
            {
                return new(true, requestedMapping.X, start, requestedMapping.Width, requestedMapping.Height);
            }
        }

        return new(false, requestedMapping);
    }

    private ResultingMapping FindMappingNoSemanticDisallowedX(RequestedMapping requestedMapping)
    {
        _prevEnd = 0;
        foreach (var segment in GetMappingZoneY(false, TextureSemanticType.Other).GetDisallowedSegments())
        {
            var mapping = FindMappingSegment(requestedMapping, segment);
            if (mapping.Valid)
            {
                return mapping;
            }

            _prevEnd = segment.End;
        }

        return new(false, requestedMapping);
    }

    private ResultingMapping FindMappingSegment(RequestedMapping requestedMapping, MappingZoneSegment segmentY)
    {
        if (segmentY.End <= GroundFloorY)
        {
            return new(false, requestedMapping);
        }

        float start = Convert.ToSingle(Math.Max(GroundFloorY, segmentY.Start));
        var allowedSegmentsX = GetMappingZoneX(new(0, start, 1, segmentY.Length()), true).GetAllowedSegments();
        foreach (var segmentX in allowedSegmentsX)
        {
            // A gap must hold the width plus one side buffer on each side. The rectangle starts
            // one side buffer in, and it must cover an empty area and satisfy both buffers.
            if (segmentX.Length() < requestedMapping.Width + 2 * requestedMapping.SideBuffer)
            {
                continue;
            }

            var rect = new System.Drawing.RectangleF(segmentX.Start + requestedMapping.SideBuffer,
                                                     Convert.ToSingle(Math.Max(_prevEnd, GroundFloorY)),
                                                     requestedMapping.Width,
                                                     requestedMapping.Height);
            if (RectangleIsEmpty(rect) == false || BuffersSatisfied(rect, requestedMapping.SideBuffer, requestedMapping.TopBuffer) == false)
            {
                continue;
            }

            return new ResultingMapping(true, rect);
        }

        return new ResultingMapping(false, requestedMapping);
    }
}
