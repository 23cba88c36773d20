/*
 * Builds an output file path from a folder, a source file name and a write format, with the
 * extension chosen from the format.
 */
using System.IO;

namespace EvviRex.TextureObject
{
    public static class TexturePath
    {
        /// <summary>
        /// Joins with a backslash and drops the old extension, e.g. folder out, file wall.png and
        /// format BMP give out\wall.bmp.
        /// </summary>
        public static string ConstructTexturePath(string folder, string filename, TextureFormatWrite format)
        {
            string extension = GetExtension(format);
            return folder + "\\" + Path.GetFileNameWithoutExtension(filename) + "." + extension;
        }

        private static string GetExtension(TextureFormatWrite format)
        {
            string extension;
            switch (format)
            {
                // Both bitmap formats share the bmp extension; any other format uses its enum name
                // in lower case.
                case TextureFormatWrite.BMP:
                case TextureFormatWrite.DXTBMP:
                    extension = "bmp";
                    break;
                default:
                    extension = format.ToString().ToLower();
                    break;
            }
            return extension;
        }
    }
}
