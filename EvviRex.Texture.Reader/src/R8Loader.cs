/*
 * Loads a raw file of one byte per pixel as a square 8-bit texture, turning each byte into a
 * colour from three consecutive entries of a lookup table, with full alpha. Read first calls
 * Validate, which opens and closes the shared reader just to check the size, then reopens the file
 * and fills the image row by row.
 */
using EvviRex.Interfaces.Interfaces;
using EvviRex.Texture.Object;
using EvviRex.Utils.FS;
using System.Text;

namespace EvviRex.Texture.Reader;

public class R8Loader : ITextureFormatReader
{
    private BinaryReader? _r8Reader;

    public void CleanUp()
    {
        _r8Reader?.Close();
    }

    public bool Validate(string filename)
    {
        var res = false;
        if (File.Exists(filename))
        {
            _r8Reader = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read), Encoding.ASCII);
            // Side length is the truncated square root of the byte count and must be a nonzero
            // power of two, e.g. 65536 bytes gives 256, and 256 & 255 is 0.
            var size = (int)Math.Sqrt(_r8Reader.BaseStream.Length);
            if (size > 0 && (size & (size - 1)) == 0)
            {
                res = true;
            }

            _r8Reader.Close();
        }

        return res;
    }

    public ITextureImage? Read(string filename)
    {
        if (Validate(filename))
        {
            _r8Reader = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read), Encoding.ASCII);
            var size = (int)Math.Sqrt(_r8Reader.BaseStream.Length);
            TextureImage tex = new TextureImage(size, size)
            {
                ColorDepthBit = 8,
                SourceFormat = TextureFormatRead.R8,
                Path = filename
            };
            ReadR8Data(tex, size);
            _r8Reader.Close();
            return tex;
        }

        return null;
    }

    private void ReadR8Data(TextureImage tex, int size)
    {
        for (var y = 0; y < size; y++)
        {
            for (var x = 0; x < size; x++)
            {
                int val = _r8Reader!.ReadByte();
                tex.SetPixel(y, x, FSUtilsResource.fs5[(val * 3)], FSUtilsResource.fs5[(val * 3 + 1)],
                    FSUtilsResource.fs5[(val * 3 + 2)], (byte)255);
            }
        }
    }
}
