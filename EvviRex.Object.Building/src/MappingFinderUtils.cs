/*
 * Shared helpers for mapping finders over one building texture, in a 0..1 space. GetMappingZone is
 * the core: it starts from a fully allowed MappingZone and disallows, along X or Y, the span of
 * each texture semantic that meets a given rectangle, optionally widened by the texture's
 * SemanticOffset or limited to one semantic type. GetMappingZoneX, GetMappingZoneY and the
 * empty-strip and buffer checks build on it, and GetPossibleScalingValues supplies the width
 * factors that finders try.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace EvviRex.Object.Building
{
    public abstract class MappingFinderUtils
    {
        protected readonly BuildingTexture Texture;
        /// <summary>
        /// Ground-floor height as a fraction of the maximum segment height; 3 over 12 gives 0.25.
        /// </summary>
        internal float GroundFloorY => Convert.ToSingle(Texture.GroundFloorHeight / Texture.MaximumSegmentHeight);
        protected MappingFinderUtils(BuildingTexture texture)
        {
            Texture = texture;
        }
        /// <summary>
        /// True when no semantic, at its raw position without SemanticOffset, meets the rectangle,
        /// since any such semantic cuts a gap into the full X zone.
        /// </summary>
        protected bool RectangleIsEmpty(RectangleF rectangle)
        {
            return GetMappingZone(rectangle, MappingDirection.X, applySemanticOffset: false).GetDisallowedSegments().Count == 0;
        }
        protected bool BuffersSatisfied(RectangleF rectangle, float sideBuffer, float topBuffer)
        {
            // Zero side and top buffers skip all checks.
            if (sideBuffer == 0f && topBuffer == 0f)
            {
                return true;
            }
            // The rectangle plus its buffers must first fit inside [0, 1] at the left, the right
            // and past Bottom.
            if (rectangle.Left < sideBuffer || rectangle.Right + sideBuffer > 1f || rectangle.Bottom + topBuffer > 1f)
            {
                return false;
            }
            RectangleF leftStrip = new RectangleF(rectangle.X - sideBuffer, rectangle.Y, sideBuffer, rectangle.Height);
            RectangleF rightStrip = new RectangleF(rectangle.Right, rectangle.Y, sideBuffer, rectangle.Height);
            // The topBuffer strip lies past Bottom (Y + Height) and spans the rectangle's width.
            RectangleF bottomStrip = new RectangleF(rectangle.X, rectangle.Bottom, rectangle.Width, topBuffer);
            bool leftEmpty = RectangleIsEmpty(leftStrip);
            bool rightEmpty = RectangleIsEmpty(rightStrip);
            bool bottomEmpty = RectangleIsEmpty(bottomStrip);
            return leftEmpty && rightEmpty && bottomEmpty;
        }
        /// <summary>
        /// Returns 1 first, then the pair 1 + 0.02i and 1 - 0.02i for i from 1 to numScales - 1;
        /// the default gives 11 values from 0.90 to 1.10, and numScales of 1 or less gives only 1.
        /// </summary>
        protected static List<float> GetPossibleScalingValues(int numScales = 6)
        {
            List<float> scales = [1f];
            for (int i = 1; i < numScales; i++)
            {
                float step = 0.02f * i;
                scales.Add(1f + step);
                scales.Add(1f - step);
            }
            return scales;
        }
        protected MappingZone GetMappingZoneX(RectangleF zoneRect, bool applySemanticOffset = true)
        {
            // The band spans the full width, so the zone covers all of X whatever zoneRect's X and
            // Width are; only its vertical extent selects semantics.
            RectangleF rect = new RectangleF(0f, zoneRect.Y, 1f, zoneRect.Height);
            return GetMappingZone(rect, MappingDirection.X, applySemanticOffset);
        }
        protected MappingZone GetMappingZoneY(bool filterSemanticType = false, TextureSemanticType semanticType = TextureSemanticType.Other)
        {
            RectangleF zoneRect = new RectangleF(0f, 0f, 1f, 1f);
            return GetMappingZone(zoneRect, MappingDirection.Y, applySemanticOffset: true, filterSemanticType, semanticType);
        }
        private MappingZone GetMappingZone(RectangleF zoneRect, MappingDirection mappingDirection, bool applySemanticOffset = true, bool filterSemanticType = false, TextureSemanticType semanticType = TextureSemanticType.Other)
        {
            MappingZone mappingZone = new MappingZone();
            foreach (TextureSemantic semantic in Texture.Semantics)
            {
                RectangleF r = semantic.Position;
                // Inflate grows the rectangle by the offset on both sides of each axis, so the
                // blocked span is twice the offset wider or taller than the semantic.
                if (applySemanticOffset)
                {
                    r.Inflate(Texture.SemanticOffset.X, Texture.SemanticOffset.Y);
                }
                // A semantic that only shares an edge with the rectangle is not counted, because
                // IntersectsWith needs a positive overlap on both axes.
                if (zoneRect.Contains(r) || zoneRect.IntersectsWith(r))
                {
                    if (!filterSemanticType || semantic.Type == semanticType)
                    {
                        if (mappingDirection == MappingDirection.X)
                        {
                            // DisallowZone clamps to [0, 1], so spans widened past the texture
                            // edge are cut off there.
                            mappingZone.DisallowZone(r.Left, r.Right);
                        }
                        else
                        {
                            mappingZone.DisallowZone(r.Top, r.Bottom);
                        }
                    }
                }
            }
            return mappingZone;
        }
    }
}
