/*
 * Loads a raster file through RasterFeature and returns its pixels as an 8-bit RGBA Emgu image,
 * optionally together with the raster's bounding box.
 */
using EvviRex.Geometry;
using System.IO;
using Emgu.CV;
using Emgu.CV.Structure;

namespace EvviRex.scenProc.DataModel;

public static class ImageHelper
{
    public static Image<Rgba, byte> ReadImage(string imageFile)
    {
        // Same load, with the bounding box discarded.
        return ReadImage(imageFile, out _);
    }

    public static Image<Rgba, byte> ReadImage(string imageFile, out BoundingBox bbox)
    {
        if (File.Exists(imageFile))
        {
            var raster = new RasterFeature();
            if (raster.SetRasterFile(imageFile))
            {
                var image = raster.GetRasterData();
                bbox = raster.GetBoundingBox();
                // DisposeGdalObject runs after both pixels and bounding box are read and before
                // the type checks, so it also runs when the throw below is reached.
                raster.DisposeGdalObject();
                    
                if (image is Image<Rgba, byte> img)
                {
                    return img;
                }

                if (image is Image<Rgb, byte> rgbImg)
                {
                    return rgbImg.Convert<Rgba, byte>();
                }

                throw new InvalidDataException($"image type {image.GetType()} not expected");
            }
        }

        // A missing file, or one that SetRasterFile rejects, gives null for both the image and the
        // box.
        bbox = null;
        return null;
    }
}
