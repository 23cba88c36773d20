/*
 * Places a rectangle around the disallowed Y segments of the window zone. For each scale from
 * GetPossibleScalingValues(21), the requested height is scaled and every such segment is tried in
 * turn, so the first scale that fits sets the result's height. A segment qualifies when it starts
 * above GroundFloorY and is shorter than the scaled height. The rectangle is then centered on it,
 * and StartFinderMaximumSemantic picks its X start.
 */
using EvviRex.Geometry;

namespace EvviRex.Object.Building;

public class MappingFinderSemanticFocus : MappingFinder
{
    public MappingFinderSemanticFocus(BuildingTexture texture) : base(texture)
    {
    }

    public override ResultingMapping FindMapping(RequestedMapping requestedMapping)
    {
        var mappingZoneY = GetMappingZoneY(true, TextureSemanticType.Window);
        // RectangleF is a struct, so changing this copy's Height leaves requestedMapping
        // unchanged.
        var rectangle = requestedMapping.Rectangle;
        foreach (var heightScale in GetPossibleScalingValues(21))
        {
            rectangle.Height = heightScale * requestedMapping.Height;
            foreach (var segment in mappingZoneY.GetDisallowedSegments())
            {
                var mapping = FindMappingSegment(requestedMapping, rectangle, segment);
                if (mapping.Valid)
                {
                    return mapping;
                }
            }
        }

        return new(false, requestedMapping);
    }

    private ResultingMapping FindMappingSegment(RequestedMapping requestedMapping,
                                                System.Drawing.RectangleF mappingRect,
                                                MappingZoneSegment segment)
    {
        if (segment.Start <= GroundFloorY || segment.Length() >= mappingRect.Height)
        {
            return new(false, requestedMapping);
        }

        // Example: a segment from 2 to 3 with height 2 gives centerY 1.5, a band from 1.5 to 3.5
        // with the segment in its middle.
        var centerY = (segment.Start + segment.End) / 2.0f - 0.5f * mappingRect.Height;
        var stripY = new System.Drawing.RectangleF(0, centerY, 1, mappingRect.Height);
        var startFinder = new StartFinderMaximumSemantic(GetMappingZoneX(stripY, false),
                                                         mappingRect.Width,
                                                         requestedMapping.SideBuffer);

        if (startFinder.Success == false)
        {
            return new ResultingMapping(false, requestedMapping);
        }

        var mappingRectX = new System.Drawing.RectangleF(startFinder.Start,
                                                         centerY,
                                                         mappingRect.Width,
                                                         mappingRect.Height);

        return BuffersSatisfied(mappingRectX, requestedMapping.SideBuffer, requestedMapping.TopBuffer)
            ? new ResultingMapping(true, mappingRectX)
            : new ResultingMapping(false, requestedMapping);
    }
}
