/*
 * Reads DDS textures into a TextureImage when they carry no compression code or one of three
 * block-compressed codes, and reads six consecutive faces as a cube map. Validate and the private
 * Read each open the file into _ddsReader and fill the shared _ddsHeader. Read walks the faces in
 * storage order, decoding every mip level of each but keeping pixels only for the requested face.
 * The result is flipped vertically when the global read origin setting is Top.
 */
using System.Text;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Texture.Object;

namespace EvviRex.Texture.Reader;

public class DdsLoader : ITextureFormatReader, ICubeTextureReader
{
    private BinaryReader? _ddsReader;
    private DdsHeader _ddsHeader;

    public void CleanUp()
    {
        _ddsReader?.Close();
    }

    public bool Validate(string filename)
    {
        var validate = false;
        if (File.Exists(filename))
        {
            _ddsReader = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read), Encoding.ASCII);
            if (_ddsReader.BaseStream.Length > 128)
            {
                _ddsHeader = ReadHeader();
                // Accepts the file only when it exceeds 128 bytes, its first four bytes equal the
                // fixed magic value and its compression code is zero or one of the three passed to
                // the decompressor.
                if (_ddsHeader.Magic == 0x20534444)
                {
                    if (_ddsHeader.PixelFormat.FourCc == 0 ||
                        _ddsHeader.PixelFormat.FourCc == TextureCompressionType.DXT1 ||
                        _ddsHeader.PixelFormat.FourCc == TextureCompressionType.DXT3 ||
                        _ddsHeader.PixelFormat.FourCc == TextureCompressionType.DXT5_COLOR)
                        validate = true;
                }
            }

            _ddsReader.Close();
        }

        return validate;
    }

    private struct DdsHeader
    {
        public uint Magic;
        public int Height;
        public int Width;
        public int MipmapCount;
        public DdsPixelFormat PixelFormat;
    }

    private struct DdsPixelFormat
    {
        public TextureCompressionType FourCc;
        public int RgbBitCount;
    }

    /// <summary>
    /// Each face reopens the file and reads it from the start, skipping the faces stored before it,
    /// so face 6 passes over five earlier faces. Any exception while reading yields null for the
    /// whole cube.
    /// </summary>
    public List<ITextureImage>? ReadCube(string filename)
    {
        try
        {
            return
            [
                Read(filename, 1)!,
                Read(filename, 2)!,
                Read(filename, 3)!,
                Read(filename, 4)!,
                Read(filename, 5)!,
                Read(filename, 6)!
            ];
        }
        catch
        {
            return null;
        }
    }

    public ITextureImage? Read(string filename)
    {
        return Read(filename, 1);
    }

    private ITextureImage? Read(string filename, int numImage)
    {
        if (Validate(filename))
        {
            _ddsReader = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read), Encoding.ASCII);
            _ddsHeader = ReadHeader();
            // Uses the same bound as BmpLoader: four bytes per pixel, computed in long, must stay
            // within the limit.
            if (_ddsHeader.Width <= 0 || _ddsHeader.Height <= 0 ||
                4L * _ddsHeader.Width * _ddsHeader.Height > 0x7FFFFFC7)
                return null;
            ITextureImage tex = new TextureImage(_ddsHeader.Width, _ddsHeader.Height);
            var decomp = new DxtDecompressor();
            // A header mip count of zero still reads one level.
            tex.NumberOfMips = Math.Max(1, _ddsHeader.MipmapCount);
            // Faces are stored one after the other, each with all its mip levels.
            for (var j = 0; j < numImage; j++)
            {
                for (var i = 0; i < tex.NumberOfMips; i++)
                {
                    // Earlier faces are decoded only to move the stream past them. With numImage
                    // 3, faces 0 and 1 are skipped and only face 2 is stored.
                    var store = j == numImage - 1;
                    // Any positive code takes the compressed path; because Validate admits only
                    // zero or the three codes, a positive value is one of those three.
                    if ((int)_ddsHeader.PixelFormat.FourCc > 0)
                    {
                        decomp.ReadDxtData(_ddsReader, tex, _ddsHeader.PixelFormat.FourCc, _ddsHeader.Width,
                            _ddsHeader.Height, i, store);
                        tex.ColorDepthBit = 16;
                    }
                    else
                    {
                        ReadUncompressedPixelData(tex, i, store);
                        tex.ColorDepthBit = _ddsHeader.PixelFormat.RgbBitCount;
                    }
                }
            }

            _ddsReader.Close();

            if (TextureSettingsWrapper.TextureOriginRead == TextureOrigin.Top)
                tex = tex.VerticalFlip();

            tex.SourceFormat = TextureFormatRead.DDS;
            tex.Path = filename;

            return tex;
        }

        return null;
    }

    /// <summary>
    /// Reads three bytes per pixel when the header gives 24 bits and four otherwise, limited to
    /// what remains. Four-byte data is stored as read, and three-byte data is widened to four bytes
    /// per pixel with alpha 255.
    /// </summary>
    private void ReadUncompressedPixelData(ITextureImage tex, int mipLevel, bool storeData)
    {
        //uncompressed data
        var channel = 4;
        if (_ddsHeader.PixelFormat.RgbBitCount == 24) channel = 3;
        var actSize = new TextureSize(_ddsHeader.Width, _ddsHeader.Height).GetMipSize(mipLevel);
        var width = actSize.Width;
        var height = actSize.Height;
        var remaining = Math.Max(0L, _ddsReader!.BaseStream.Length - _ddsReader.BaseStream.Position);
        var data = _ddsReader.ReadBytes((int)Math.Min((long)channel * width * height, remaining));


        // When storeData is false the bytes are still consumed, which is what moves the stream
        // past a skipped face.
        if (storeData)
        {
            if (channel == 4)
            {
                tex.SetMipData(mipLevel, data);
            }
            else
            {
                var newData = new byte[4 * _ddsHeader.Width * _ddsHeader.Height];
                for (var y = 0; y < height; y++)
                for (var x = 0; x < width; x++)
                {
                    var index = (y * width + x) * 4;
                    var rgbindex = (y * width + x) * 3;
                    newData[index] = data[rgbindex];
                    newData[index + 1] = data[rgbindex + 1];
                    newData[index + 2] = data[rgbindex + 2];
                    newData[index + 3] = 255;
                }

                tex.SetMipData(mipLevel, newData);
            }
        }
    }

    /// <summary>
    /// Consumes exactly 128 bytes: the magic value, then the header body with its embedded pixel
    /// format and caps blocks, so pixel data starts immediately after.
    /// </summary>
    private DdsHeader ReadHeader()
    {
        DdsHeader ddsHeader;
        ddsHeader.Magic = _ddsReader!.ReadUInt32();
        _ddsReader.ReadInt32();
        _ddsReader.ReadInt32();
        ddsHeader.Height = _ddsReader.ReadInt32();
        ddsHeader.Width = _ddsReader.ReadInt32();
        _ddsReader.ReadInt32();
        _ddsReader.ReadInt32();
        ddsHeader.MipmapCount = _ddsReader.ReadInt32();
        _ddsReader.ReadBytes(44);
        ddsHeader.PixelFormat = ReadPixelFormat(_ddsReader);
        ReadCaps(_ddsReader);
        _ddsReader.ReadBytes(4);

        return ddsHeader;
    }

    /// <summary>
    /// Of the eight 32-bit pixel format fields, only the compression code (third) and the bit count
    /// (fourth) are kept.
    /// </summary>
    private static DdsPixelFormat ReadPixelFormat(BinaryReader ddsReader)
    {
        DdsPixelFormat pixelFormat;
        ddsReader.ReadInt32();
        ddsReader.ReadInt32();
        pixelFormat.FourCc = (TextureCompressionType)ddsReader.ReadUInt32();
        pixelFormat.RgbBitCount = ddsReader.ReadInt32();
        ddsReader.ReadInt32();
        ddsReader.ReadInt32();
        ddsReader.ReadInt32();
        ddsReader.ReadInt32();

        return pixelFormat;
    }

    private static void ReadCaps(BinaryReader ddsReader)
    {
        ddsReader.ReadInt32();
        ddsReader.ReadInt32();
        ddsReader.ReadBytes(8);
    }
}
