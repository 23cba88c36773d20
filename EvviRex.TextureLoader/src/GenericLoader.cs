/*
 * Loads JPEG, PNG and TIFF files through System.Drawing and converts them to a TextureImage,
 * recording colour depth, source format and path. Acceptance depends only on the file existing and
 * having one of the listed extensions, so content is not examined until Bitmap.FromFile runs.
 */
using EvviRex.TextureObject;

using System;
using System.Drawing;
using System.IO;

namespace EvviRex.TextureLoader
{
    public class GenericLoader : ITextureLoader
    {
        public void CleanUp()
        {
        }

        public EValidTexture Validate(string filename)
        {
            EValidTexture valid = EValidTexture.No;

            if (File.Exists(filename))
            {
                // The comparison is case-insensitive through ToLower, and .jpeg is not in the
                // list.
                if (Path.GetExtension(filename).ToLower() == ".jpg" ||
                    Path.GetExtension(filename).ToLower() == ".png" ||
                    Path.GetExtension(filename).ToLower() == ".tif" ||
                    Path.GetExtension(filename).ToLower() == ".tiff"
                    )
                {
                    valid = EValidTexture.Yes;
                }
            }

            return valid;
        }

        public TextureImage Read(string filename)
        {
            if (Validate(filename) != EValidTexture.No)
            {
                Bitmap bitmap;

                try
                {
                    // Decoding errors become null so AllTextureLoader can move on to the next
                    // loader.
                    bitmap = (Bitmap)Bitmap.FromFile(filename);
                }
                catch
                {
                    return null;
                }

                TextureImage tex = TextureImage.FromBitmap(bitmap);

                // Bits per pixel of the loaded pixel format, e.g. 24 for a 24-bit RGB bitmap and
                // 32 for ARGB.
                tex.ColorDepthBit = Image.GetPixelFormatSize(bitmap.PixelFormat);

                // Released after conversion and the depth lookup; the bitmap is not touched past
                // this point.
                bitmap.Dispose();

                // The source format is chosen by extension again, matching the list accepted by
                // Validate.
                if (Path.GetExtension(filename).ToLower() == ".jpg")
                {
                    tex.SourceFormat = TextureFormatRead.JPG;
                }
                else if (Path.GetExtension(filename).ToLower() == ".png")
                {
                    tex.SourceFormat = TextureFormatRead.PNG;
                }
                else if (Path.GetExtension(filename).ToLower() == ".tif" ||
                         Path.GetExtension(filename).ToLower() == ".tiff")
                {
                    tex.SourceFormat = TextureFormatRead.TIFF;
                }

                tex.Path = filename;

                return tex;
            }

            return null;
        }
    }
}
