/*
 * Maps a gable wall by fitting only its central part. The middle third of the width and the first
 * two thirds of the height are searched with the semantic or non-semantic finder, with the outer
 * parts acting as side and top buffers. A valid result is widened back to the full requested size.
 * The one-argument overload uses GableWindow, and unless useFallback is false a failed search is
 * retried in the other gable mode.
 */
using EvviRex.Geometry;

namespace EvviRex.Object.Building;

public class MappingFinderGable : MappingFinder
{
    public MappingFinderGable(BuildingTexture texture) : base(texture)
    {

    }

    public override ResultingMapping FindMapping(RequestedMapping requestedMapping)
    {
        return FindMapping(requestedMapping, TextureMappingMode.GableWindow);
    }

    public ResultingMapping FindMapping(RequestedMapping requestedMapping, TextureMappingMode mappingMode, bool useFallback = true)
    {
        var mapping = FindMappingGable(requestedMapping, mappingMode);
        if (mapping.Valid || useFallback == false)
        {
            return mapping;
        }

        return FindMappingGable(requestedMapping, GetGableFallback(mappingMode));
    }

    private ResultingMapping FindMappingGable(RequestedMapping requestedMapping, TextureMappingMode mappingMode)
    {
        var innerMapping = GetInnerGableMapping(requestedMapping);
        switch (mappingMode)
        {
            case TextureMappingMode.GableNoSemantics:
            {
                var mapping = new MappingFinderNoSemanticFocus(Texture).FindMapping(innerMapping);
                if (mapping.Valid)
                {
                    // The found X is moved left by the side buffer so the inner part stays in
                    // place inside the full-size rectangle, while Y is kept as found.
                    mapping.Rectangle = new(mapping.X - innerMapping.SideBuffer,
                                            mapping.Y,
                                            requestedMapping.Width,
                                            requestedMapping.Height);
                }
                return mapping;
            }
            case TextureMappingMode.GableWindow:
            {
                var mapping = new MappingFinderSemanticFocus(Texture).FindMapping(innerMapping);
                if (mapping.Valid)
                {
                    mapping.Rectangle = new(mapping.X - innerMapping.SideBuffer,
                                            mapping.Y,
                                            requestedMapping.Width,
                                            requestedMapping.Height);
                }
                return mapping;
            }
            default:
                throw new NotSupportedException($"Mapping mode {mappingMode} is not supported.");
        }
    }

    /// <summary>
    /// Example: X 0, Y 0, width 6 and height 3 give an inner rectangle at X 2, Y 0 of size 2 by 2,
    /// with side buffer 2 and top buffer 1.
    /// </summary>
    private static RequestedMapping GetInnerGableMapping(RequestedMapping totalMapping)
    {
        var rectangle = new System.Drawing.RectangleF(
            totalMapping.X + totalMapping.Width / 3.0f,
            totalMapping.Y,
            totalMapping.Width / 3.0f,
            2.0f * totalMapping.Height / 3.0f);

        var sideBuffer = totalMapping.Width / 3.0f;
        var topBuffer = totalMapping.Height / 3.0f;

        return new RequestedMapping(rectangle, sideBuffer, topBuffer);
    }

    private static TextureMappingMode GetGableFallback(TextureMappingMode mappingMode)
    {
        return mappingMode switch
        {
            TextureMappingMode.GableNoSemantics => TextureMappingMode.GableWindow,
            TextureMappingMode.GableWindow => TextureMappingMode.GableNoSemantics,
            _ => throw new NotSupportedException($"Mapping mode {mappingMode} is not supported"),
        };
    }
}
