using EvviRex.Interfaces.Interfaces;

namespace EvviRex.Texture.Object;

public static class TexturePath
{
    /// <summary>
    /// Joins with the platform separator and replaces the extension, so "a\b", "x.png" and DDS
    /// give "a\b\x.dds" (a native image writer would take a backslash literally under Mono).
    /// </summary>
    public static string ConstructTexturePath(string folder, string filename, TextureFormatWrite format)
    {
        var extension = GetExtension(format);
        return Path.Combine(folder, $"{Path.GetFileNameWithoutExtension(filename)}.{extension}");
    }

    /// <summary>
    /// The lowercased format name, except DXTBMP, which maps to "bmp" too.
    /// </summary>
    public static string GetExtension(TextureFormatWrite format)
    {
        return format is TextureFormatWrite.BMP or TextureFormatWrite.DXTBMP ? "bmp" : format.ToString().ToLower();
    }
}
