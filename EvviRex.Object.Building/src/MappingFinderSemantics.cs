/*
 * Places a requested rectangle horizontally on a building texture so that the texture's window,
 * door and other regions suit a mapping mode, all in a 0..1 coordinate space. FindMapping first
 * moves the rectangle back inside the right and bottom edges and adjusts its height against the
 * semantics' vertical spans. It then tries the requested mode, a fallback mode from a table, and
 * finally NoPreference, stopping at the first valid result. Each attempt tries widths near the
 * requested one, builds a zone of allowed left edges, narrows it by forbidden and required
 * semantics, and picks the start nearest the requested X.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using EvviRex.Utils;

namespace EvviRex.Object.Building
{
    public class MappingFinderSemantics : MappingFinder
    {
        /// <summary>
        /// Semantic types a region may cross in each mode; a semantic of any other type in the
        /// region's vertical band blocks every start that would overlap it. For example, Door lists
        /// Door and Other, so a Window in the band is forbidden, while NoPreference and DoorWindow
        /// list all three types. A mode with no entry here makes the lookup in
        /// IsDisallowedSemanticInMappingMode throw KeyNotFoundException once a semantic lies in the
        /// band.
        /// </summary>
        private readonly Dictionary<TextureMappingMode, List<TextureSemanticType>> _allowedSemantics = new Dictionary<TextureMappingMode, List<TextureSemanticType>>
        {
            { TextureMappingMode.NoPreference, [TextureSemanticType.Window, TextureSemanticType.Door, TextureSemanticType.Other ] },
            { TextureMappingMode.Door, [TextureSemanticType.Door, TextureSemanticType.Other] },
            { TextureMappingMode.Window, [TextureSemanticType.Window, TextureSemanticType.Other]},
            { TextureMappingMode.DoorWindow, [TextureSemanticType.Window, TextureSemanticType.Door, TextureSemanticType.Other ]},
            { TextureMappingMode.NoSemantics, [TextureSemanticType.Other] },
        };

        /// <summary>
        /// Second mode tried when the first finds no start: Window and Door widen to DoorWindow,
        /// DoorWindow drops to Door, and NoSemantics tries Window. NoPreference has no entry, so a
        /// failed NoPreference attempt goes straight to the final NoPreference attempt.
        /// </summary>
        private readonly Dictionary<TextureMappingMode, TextureMappingMode> _fallBackMappingMode = new Dictionary<TextureMappingMode, TextureMappingMode>
                                                                {
                                                                    { TextureMappingMode.Window, TextureMappingMode.DoorWindow },
                                                                    { TextureMappingMode.Door, TextureMappingMode.DoorWindow },
                                                                    { TextureMappingMode.DoorWindow, TextureMappingMode.Door },
                                                                    { TextureMappingMode.NoSemantics, TextureMappingMode.Window}
                                                                };
        public MappingFinderSemantics(BuildingTexture texture) : base(texture)
        {
        }
        /// <summary>
        /// NoPreference forbids none of Window, Door or Other and requires nothing, so only the
        /// base X zone built from the semantics in the band limits the start.
        /// </summary>
        public override ResultingMapping FindMapping(RequestedMapping requestedMapping)
        {
            return FindMapping(requestedMapping, TextureMappingMode.NoPreference);
        }
        public ResultingMapping FindMapping(RequestedMapping requestedMapping, TextureMappingMode textureMappingMode)
        {
            // Runs once before every attempt and writes the shifted, height-adjusted rectangle
            // back into requestedMapping, so all attempts, and the invalid result if they all
            // fail, use the prepared rectangle.
            PrepareMapping(requestedMapping);
            ResultingMapping resultingMapping = FindMappingWithSemantics(requestedMapping, textureMappingMode);
            if (!resultingMapping.Valid && _fallBackMappingMode.TryGetValue(textureMappingMode, out var value))
            {
                resultingMapping = FindMappingWithSemantics(requestedMapping, value);
            }
            if (!resultingMapping.Valid)
            {
                // Last resort; it still fails when the base X zone leaves no room at any tried
                // width, and then the invalid result holding the prepared rectangle is returned.
                resultingMapping = FindMappingWithSemantics(requestedMapping, TextureMappingMode.NoPreference);
            }
            return resultingMapping;
        }
        private ResultingMapping FindMappingWithSemantics(RequestedMapping requestedMapping, TextureMappingMode textureMappingMode)
        {
            // RectangleF is a struct, so zoneRect is a copy: changing its width and X leaves
            // requestedMapping.Rectangle untouched, and X keeps the requested left edge until a
            // start is found.
            RectangleF zoneRect = requestedMapping.Rectangle;
            // Widths are tried at 1, 1.02, 0.98, 1.04, ... 1.10, 0.90 times the requested width,
            // so the first fit is the one closest to the requested size; the height is not
            // rescaled here.
            foreach (float possibleScalingValue in MappingFinderUtils.GetPossibleScalingValues())
            {
                zoneRect.Width = possibleScalingValue * requestedMapping.Width;
                MappingZone mappingZoneX = GetMappingZoneX(zoneRect);
                // Turns allowed positions into allowed left edges for a region of this width, so a
                // remaining start keeps the whole region clear of the band's semantics, each
                // widened by the texture's SemanticOffset.
                mappingZoneX.RestrictTextureSize(zoneRect.Width);
                DisallowSemantics(mappingZoneX, zoneRect, textureMappingMode);
                float start;
                // Takes the allowed start closest to the requested left edge; the call returns
                // false when no segment is left in the zone.
                if (mappingZoneX.GetOptimalStart(zoneRect.Left, out start))
                {
                    zoneRect.X = start;
                    return new ResultingMapping(valid: true, zoneRect);
                }
            }
            return new ResultingMapping(valid: false, requestedMapping);
        }
        private void DisallowSemantics(MappingZone zone, RectangleF zoneRect, TextureMappingMode mappingMode)
        {
            // Both steps cut from the same zone, so what remains is what the base zone, the mode's
            // allowed types and its required types all permit.
            DisallowNotAllowedSemantics(zone, zoneRect, mappingMode);
            DisallowRequiredSemanticsNotPresent(zone, zoneRect, mappingMode);
        }
        /// <summary>
        /// Forbids every start whose region would overlap or touch a semantic of a type the mode
        /// does not allow. Only semantics that overlap the region's vertical band count.
        /// </summary>
        private void DisallowNotAllowedSemantics(MappingZone zone, RectangleF zoneRect, TextureMappingMode mappingMode)
        {
            RectangleF r = new RectangleF(0f, zoneRect.Y, 1f, zoneRect.Height);

            foreach (TextureSemantic semantic in Texture.Semantics)
            {
                RectangleF r2 = semantic.Position;
                if (r.Contains(r2) || r.IntersectsWith(r2))
                {
                    if (IsDisallowedSemanticInMappingMode(semantic.Type, mappingMode))
                    {
                        // A start in [Left - width, Right] puts the region across part of the
                        // semantic. Bounds are clamped to [0, 1] by DisallowZone.
                        zone.DisallowZone(r2.Left - zoneRect.Width, r2.Right);
                    }
                }
            }
        }
        private void DisallowRequiredSemanticsNotPresent(MappingZone zone, RectangleF zoneRect, TextureMappingMode mappingMode)
        {
            // Every gap of the required zone is cut out of the zone being built, leaving only
            // starts that the required zone allows.
            foreach (MappingZoneSegment disallowedSegment in GetRequiredSemanticsMapping(zoneRect, mappingMode).GetDisallowedSegments())
            {
                zone.DisallowZone(disallowedSegment.Start, disallowedSegment.End);
            }
        }
        private MappingZone GetRequiredSemanticsMapping(RectangleF zoneRect, TextureMappingMode mappingMode)
        {
            // NoPreference and NoSemantics require nothing; their fully allowed zone has no gaps,
            // so the caller removes nothing.
            switch (mappingMode)
            {
                case TextureMappingMode.NoPreference:
                case TextureMappingMode.NoSemantics:
                    return new MappingZone(true);
                case TextureMappingMode.Window:
                    return GetMappingForSemanticType(zoneRect, TextureSemanticType.Window);
                case TextureMappingMode.Door:
                    return GetMappingForSemanticType(zoneRect, TextureSemanticType.Door);
                case TextureMappingMode.DoorWindow:
                    return GetMappingForSemanticType(zoneRect, TextureSemanticType.Window, TextureSemanticType.Door);
                default:
                    throw new NotSupportedException($"Mapping model {mappingMode} is not supported");
            }
        }
        /// <summary>
        /// Starts from an empty zone and, for each semantic of the type in the band at its raw
        /// position, allows starts from Right - width to Right, which are the starts whose span
        /// contains that semantic's right edge. With width 0.3 and a window ending at 0.6, starts
        /// 0.3 to 0.6 are allowed. With no matching semantic the zone stays empty, and its gap list
        /// covers all of [0, 1].
        /// </summary>
        private MappingZone GetMappingForSemanticType(RectangleF zoneRect, TextureSemanticType semanticType)
        {
            RectangleF r = new RectangleF(0f, zoneRect.Y, 1f, zoneRect.Height);
            MappingZone mappingZone = new MappingZone(false);
            foreach (TextureSemantic semantic in Texture.Semantics)
            {
                if (semantic.Type != semanticType) continue;

                RectangleF r2 = semantic.Position;
                if (r.Contains(r2) || r.IntersectsWith(r2))
                {
                    mappingZone.AllowZone(r2.Right - zoneRect.Width, r2.Right);;
                }
            }
            return mappingZone;
        }
        private MappingZone GetMappingForSemanticType(RectangleF zoneRect, TextureSemanticType semanticType1,
            TextureSemanticType semanticType2)
        {
            // Keeps only starts allowed for both types: the second type's gaps are cut out of the
            // first type's zone, so one start must reach a window's right edge and a door's right
            // edge.
            MappingZone mappingForSemanticType = GetMappingForSemanticType(zoneRect, semanticType1);
            foreach (MappingZoneSegment item in GetMappingForSemanticType(zoneRect, semanticType2).GetDisallowedSegments()
                    )
            {
                mappingForSemanticType.DisallowZone(item.Start, item.End);
            }
            return mappingForSemanticType;
        }
        private void PrepareMapping(RequestedMapping requestedMapping)
        {
            // Corrects overflow past the right and bottom edges first, so the height adjustment
            // works on the position that is finally used.
            RectangleF requestedMapping2 = EnsureMappingWithinBounds(requestedMapping.Rectangle);
            requestedMapping.Rectangle = AlignYPositionScaling(requestedMapping2);
        }
        private RectangleF AlignYPositionScaling(RectangleF requestedMapping)
        {
            // The Y zone blocks the vertical span, widened by SemanticOffset, of every semantic on
            // the texture; ApplyScaling then moves Y + Height out of such a span while keeping Y.
            return GetMappingZoneY().ApplyScaling(requestedMapping);
        }
        private bool IsDisallowedSemanticInMappingMode(TextureSemanticType semanticType, TextureMappingMode mappingMode)
        {
            return !_allowedSemantics[mappingMode].Contains(semanticType);
        }
        /// <summary>
        /// Only overflow past 1 on the right or bottom is corrected, by moving X or Y back while
        /// size is kept: X 0.8 with Width 0.3 gives Right 1.1, so X becomes 0.7. Values below 0 are
        /// left as they are.
        /// </summary>
        public static RectangleF EnsureMappingWithinBounds(RectangleF area)
        {
            RectangleF result = area;
            if (result.Right > 1.0)
            {
                result.X -= result.Right - 1f;
            }
            if (result.Bottom > 1.0)
            {
                result.Y -= result.Bottom - 1f;
            }
            return result;
        }
    }
}
