/*
 * Tests whether a position lies on water by sampling a bitmap picked once, in the constructor, by
 * level of detail. X spanning -180..180 maps to pixel columns and Y spanning 90 down to -90 maps
 * to rows, and a dark pixel counts as water.
 */
using System;
using System.Drawing;
using EvviRex.Geometry;

namespace EvviRex.scenProc.BatchRunner
{
    public class WaterMask
    {
        private readonly Bitmap waterMask;

        public WaterMask(int lod)
        {
            waterMask = GetWaterMask(lod);
        }

        public bool IsWater(Vector3D pos)
        {
            // Example: with a 16-pixel-wide mask, X = 0 gives floor(180 * 16 / 360) = 8, and X =
            // 180 gives 16, which Math.Min clamps to the last column, 15.
            var x = Math.Min(Convert.ToInt32(Math.Floor((pos.X + 180.0) * waterMask.Width / 360.0)), waterMask.Width - 1);
            // Rows count from the top, so Y = 90 lands on row 0.
            var y = Math.Min(Convert.ToInt32(Math.Floor((90.0 - pos.Y) * waterMask.Height / 180.0)), waterMask.Height - 1);
            var value = waterMask.GetPixel(x, y);

            return value.R < 128 && value.G < 128 && value.B < 128;
        }

        private static Bitmap GetWaterMask(int lod)
        {
            // LOD 3 through 9 each pick their own resource, and any other value, including values
            // below 3, falls back to watermask_2048.
            switch (lod)
            {
                case 3:
                    return WaterMaskResource.watermask_16;
                case 4:
                    return WaterMaskResource.watermask_32;
                case 5:
                    return WaterMaskResource.watermask_64;
                case 6:
                    return WaterMaskResource.watermask_128;
                case 7:
                    return WaterMaskResource.watermask_256;
                case 8:
                    return WaterMaskResource.watermask_512;
                case 9:
                    return WaterMaskResource.watermask_1024;
                default:
                    return WaterMaskResource.watermask_2048;
            }
        }
    }
}
