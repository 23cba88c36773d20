/*
 * Decodes a bitmap file into a TextureImage. It handles 1- and 8-bit palette pixels, 16-bit masked
 * pixels, 24- and 32-bit pixels, and block-compressed data passed to DxtDecompressor. Validate and
 * Read each open the file into the shared _bmpReader field. Read parses the header, reads the
 * palette that follows it, seeks to the pixel data, estimates the mip count from the stored data
 * size and decodes each level in turn. Output has four bytes per pixel, with alpha set to 255
 * wherever the file supplies none.
 */
using System.Collections;
using System.Text;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Texture.Object;

namespace EvviRex.Texture.Reader;

public class BmpLoader : ITextureFormatReader
{
    /// <summary>
    /// Shared by Validate, Read, the helpers that receive it and CleanUp; every call to Validate or
    /// Read replaces it with a freshly opened stream.
    /// </summary>
    private BinaryReader? _bmpReader;

    /// <summary>
    /// Returns true only when the file exists, is longer than four bytes and its first two bytes,
    /// read little-endian, equal the fixed signature value; the stream is closed before returning.
    /// </summary>
    public bool Validate(string filename)
    {
        var validate = false;
        if (File.Exists(filename))
        {
            _bmpReader = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read), Encoding.ASCII);
            if (_bmpReader.BaseStream.Length > 4)
            {
                var first = _bmpReader.ReadUInt16();
                if (first == 19778) validate = true;
            }

            _bmpReader.Close();
        }

        return validate;
    }

    /// <summary>
    /// Keeps only the header fields the decoder uses; the three masks are filled only when the
    /// compression value is 3 and otherwise stay zero.
    /// </summary>
    private struct BmpHeader
    {
        public uint OffsetImageData;
        public int Width;
        public int Height;
        public ushort NBitsPixel;
        public uint CompressionType;
        public uint ImageDataSizeBytes;
        public uint MaskR;
        public uint MaskG;
        public uint MaskB;
    };

    /// <summary>
    /// Counts stored mip levels by adding level sizes, each a quarter of the one before, while the
    /// running total fits in ImageDataSizeBytes. For a 24-bit 4x4 image with a size field of 48,
    /// the top level is 48 bytes and the next 12 would make 60, so the count is 1. A size field of
    /// zero counts no level, which Math.Max raises to one.
    /// </summary>
    private static void CheckMipMaps(BmpHeader bmpHeader, ITextureImage tex)
    {
        int mipSize;
        // The first compression code counts half a byte per pixel and the other two one byte per
        // pixel; any other value is treated as uncompressed rows padded to four bytes.
        if (bmpHeader.CompressionType == 827611204)
            mipSize = bmpHeader.Width * bmpHeader.Height / 2;
        else if (bmpHeader.CompressionType == 861165636 ||
                 bmpHeader.CompressionType == 894720068)
            mipSize = bmpHeader.Width * bmpHeader.Height;
        else
        {
            var bytePixel = bmpHeader.NBitsPixel / 8;
            var rowSize = 0;
            // Pads each row to a multiple of four bytes, so three bytes per pixel at width 5 gives
            // 15-byte rows plus 1 padding byte.
            if (bytePixel * bmpHeader.Width % 4 != 0) rowSize = 4 - bytePixel * bmpHeader.Width % 4;

            mipSize = bmpHeader.Width * bmpHeader.Height * bytePixel + rowSize * bmpHeader.Height;
        }

        var image = mipSize;
        var numMips = 0;
        for (; image <= bmpHeader.ImageDataSizeBytes && mipSize > 0; mipSize /= 4, image += mipSize) numMips++;

        tex.NumberOfMips = Math.Max(1, numMips);
    }

    public void CleanUp()
    {
        _bmpReader?.Close();
    }

    /// <summary>
    /// The stream opened here is closed at the end of a successful read, and by CleanUp if the
    /// method returns early or throws.
    /// </summary>
    public ITextureImage? Read(string filename)
    {
        if (Validate(filename))
        {
            _bmpReader = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read), Encoding.ASCII);
            var bmpHeader = ReadHeader();
            // Rejects non-positive dimensions and any image whose four-byte-per-pixel buffer
            // exceeds the bound. The product is computed in long so it cannot overflow int.
            if (bmpHeader.Width <= 0 || bmpHeader.Height <= 0 ||
                4L * bmpHeader.Width * bmpHeader.Height > 0x7FFFFFC7)
                return null;
            byte[,]? colors = null;
            // The palette is read straight after the header, before the seek to OffsetImageData.
            if (bmpHeader.NBitsPixel is 1 or 8) colors = ReadBmpColors(bmpHeader);

            _bmpReader.BaseStream.Position = bmpHeader.OffsetImageData;
            var tex = new TextureImage(bmpHeader.Width, bmpHeader.Height)
            {
                ColorDepthBit = bmpHeader.NBitsPixel,
                Path = filename
            };
            CheckMipMaps(bmpHeader, tex);
            // The raw header value is cast to the enum, so the compressed branch is taken only
            // when it equals one of the three named members.
            var compType = (TextureCompressionType)bmpHeader.CompressionType;
            for (int i = 0; i < tex.NumberOfMips; i++)
            {
                // Each pass decodes the next level from the current stream position, so mip levels
                // must follow one another directly in the file.
                if (compType is TextureCompressionType.DXT1 or TextureCompressionType.DXT3 or TextureCompressionType.DXT5_COLOR)
                {
                    tex.SourceFormat = TextureFormatRead.DXTBMP;
                    var deComp = new DxtDecompressor();
                    deComp.ReadDxtData(_bmpReader, tex, compType, bmpHeader.Width, bmpHeader.Height, i, true);
                    continue;
                }

                tex.SourceFormat = TextureFormatRead.BMP;
                // An unsupported bit depth abandons the whole read with null.
                if (!ReadBmpData(bmpHeader, tex, colors, i)) return null;
            }

            _bmpReader.Close();

            return tex;
        }

        return null;
    }

    private byte[,]? ReadBmpColors(BmpHeader bmpHeader)
    {
        // Reads 2^bits four-byte entries, 2 for 1-bit and 256 for 8-bit images. If every entry's
        // fourth byte is zero, the palette is taken to carry no alpha and all entries become
        // opaque.
        var colCount = (int)Math.Pow(2.0, bmpHeader.NBitsPixel);
        byte[,] colors = new byte[colCount, 4];
        var valid = false;
        for (var i = 0; i < colCount; i++)
        {
            var data = _bmpReader!.ReadBytes(4);
            for (var j = 0; j < 4; j++) colors[i, j] = data[j];

            if (colors[i, 3] != 0) valid = true;
        }

        if (!valid)
            for (var i = 0; i < colCount; i++)
                colors[i, 3] = 255;

        return colors;
    }

    private bool ReadBmpData(BmpHeader bmpHeader, TextureImage tex, byte[,]? colors, int mipLevel)
    {
        var actSize = new TextureSize(bmpHeader.Width, bmpHeader.Height).GetMipSize(mipLevel);
        var width = actSize.Width;
        var height = actSize.Height;
        switch (bmpHeader.NBitsPixel)
        {
            case 1:
                return ReadBmpData1Bit(_bmpReader!, width, height, mipLevel, tex, colors);
            case 8:
                return ReadBmpData8Bit(_bmpReader!, width, height, mipLevel, tex, colors);
            case 16:
                return ReadBmpData16Bit(_bmpReader!, width, height, bmpHeader, mipLevel, tex);
            case 24:
                return ReadBmpData24Bit(_bmpReader!, width, height, mipLevel, bmpHeader.NBitsPixel, tex);
            case 32:
                return ReadBmpData32Bit(_bmpReader!, width, height, mipLevel, tex);
            default:
                return false;
        }
    }

    /// <summary>
    /// Clamps at zero so a position past the end never gives a negative count.
    /// </summary>
    private static long RemainingBytes(BinaryReader reader)
    {
        return Math.Max(0L, reader.BaseStream.Length - reader.BaseStream.Position);
    }

    /// <summary>
    /// Sums the fourth byte of every pixel and sets alpha to 255 everywhere only when that sum is
    /// zero, so any image with real alpha keeps it.
    /// </summary>
    private static void SetAlphaWhiteWhenZero(byte[] data)
    {
        int check = 0;
        for (int j = 0; j < data.Length; j += 4)
            check += data[3 + j];
        if (check == 0)
        {
            for (int j = 0; j < data.Length; j += 4)
                data[3 + j] = 255;
        }
    }
    
    /// <summary>
    /// Takes the bytes unchanged without row padding handling, reading at most what remains, so a
    /// truncated file yields a shorter buffer.
    /// </summary>
    private static bool ReadBmpData32Bit(BinaryReader bmpReader, int width, int height, int mipLevel, TextureImage tex)
    {
        //normale bmps, 4 bytes per pixel
        var data = bmpReader.ReadBytes((int)Math.Min(4L * height * width, RemainingBytes(bmpReader)));

        SetAlphaWhiteWhenZero(data);
        tex.SetMipData(mipLevel, data);

        return true;
    }

    private static bool ReadBmpData24Bit(BinaryReader bmpReader, int width, int height, int mipLevel, int bitPixel, TextureImage tex)
    {
        //bitpix 24
        int rowSize = 0;
        var bytePixel = bitPixel / 8;
        // Padding is applied only at the top level, because lower mip levels are read tightly
        // packed.
        if (mipLevel == 0 && width * bytePixel % 4 != 0) rowSize = 4 - width * bytePixel % 4;

        // Reads at most what remains. On a truncated file the indexing below throws, and
        // AllTextureReader's catch then moves on to the next reader.
        var numBytes = (int)Math.Min(3L * width * height + (long)rowSize * height, RemainingBytes(bmpReader));
        var data = bmpReader.ReadBytes(numBytes);
        var dataList = new byte[4 * width * height];
        for (var y = 0; y < height; y++)
        for (var x = 0; x < width; x++)
        {
            var index = (y * width + x) * 4;
            // Skips the padding of each earlier row: pixel (x, y) starts at y * (3 * width +
            // rowSize) + 3 * x.
            var index2 = y * (3 * width + Convert.ToInt32(rowSize)) + 3 * x;
            dataList[index + 3] = 255;
            dataList[index + 2] = data[index2 + 2];
            dataList[index + 1] = data[index2 + 1];
            dataList[index] = data[index2];
        }

        tex.SetMipData(mipLevel, dataList);
        return true;


    }
    
    private static bool ReadBmpData16Bit(BinaryReader bmpReader, int width, int height, BmpHeader bmpHeader, int mipLevel, TextureImage tex)
    {
        // Compression 0 selects five bits each for blue, green and red from the low bits upward;
        // only this method's copy of the struct is changed.
        if (bmpHeader.CompressionType == 0)
        {
            bmpHeader.MaskB = 31;
            bmpHeader.MaskG = 31 << 5;
            bmpHeader.MaskR = 31 << 10;
        }

        //Bitpix 16
        var extra = (uint)(ushort.MaxValue &
                           ~(bmpHeader.MaskB | bmpHeader.MaskG | bmpHeader.MaskR));

        // Each shift is the mask's top bit index minus 7, which aligns that bit with bit 7 of a
        // byte. For red mask 31 << 10 the top bit is 14, so it shifts right by 7; blue's shift is
        // -3, applied as a left shift of 3.
        var rShift = (int)Math.Floor(Math.Log(bmpHeader.MaskR) / Math.Log(2.0)) - 7;
        var gshift = (int)Math.Floor(Math.Log(bmpHeader.MaskG) / Math.Log(2.0)) - 7;
        var bshift = (int)Math.Floor(Math.Log(bmpHeader.MaskB) / Math.Log(2.0)) - 7;

        var eShift = 0;
        // Bits outside all three color masks are read as alpha, using the same top-bit alignment.
        if (extra > 0) eShift = (int)Math.Floor(Math.Log(extra) / Math.Log(2.0)) - 7;

        // Rows of the top level are padded to four bytes, as in ReadBmpData24Bit.
        var rowSize = mipLevel == 0 ? (4 - 2 * width % 4) % 4 : 0;
        // For width 3, rows hold 6 bytes plus 2 padding bytes. The check allows the final row to
        // omit its padding and fails up front instead of partway through.
        if (RemainingBytes(bmpReader) < (2L * width + rowSize) * height - rowSize) throw new EndOfStreamException();

        var dataList = new byte[4 * width * height];
        for (var y = 0; y < height; y++)
        for (var x = 0; x < width; x++)
        {
            var pixel = bmpReader.ReadUInt16();
            var b = (byte)((pixel & bmpHeader.MaskB) << Math.Abs(bshift));
            var g = (byte)((pixel & bmpHeader.MaskG) >> gshift);
            var r = (byte)((pixel & bmpHeader.MaskR) >> rShift);
            byte a = 255;
            if (extra > 0)
            {
                a = (byte)((pixel & extra) >> eShift);
                // Stretches the alpha field to fill the byte. With the default layout the lone top
                // bit gives a = 128, then 127 * 128 / 128 = 127 is added, so alpha ends as 0 or
                // 255.
                a += (byte)((ushort)((ushort)~extra >> eShift) * a / (ushort)(extra >> eShift));
            }

            dataList[4 * (y * width + x)] = b;
            dataList[4 * (y * width + x) + 1] = g;
            dataList[4 * (y * width + x) + 2] = r;
            dataList[4 * (y * width + x) + 3] = a;
            if (x == width - 1) bmpReader.ReadBytes(rowSize);
        }

        // A 16-bit image whose alpha bits are all clear therefore comes out opaque rather than
        // invisible.
        SetAlphaWhiteWhenZero(dataList);
        tex.SetMipData(mipLevel, dataList);

        return true;
    }

    private static bool ReadBmpData8Bit(BinaryReader bmpReader, int width, int height, int mipLevel, TextureImage tex, byte[,]? colors)
    {
        // Bitpix 8
        // Rows of the top level are padded to four bytes, as in ReadBmpData24Bit.
        var rowSize = mipLevel == 0 ? (4 - width % 4) % 4 : 0;
        // Each byte is a palette index; width 5 gives 3 padding bytes per row, and the final row
        // need not carry them.
        if (RemainingBytes(bmpReader) < ((long)width + rowSize) * height - rowSize) throw new EndOfStreamException();

        var data = new byte[4 * width * height];
        for (var y = 0; y < height; y++)
        for (var x = 0; x < width; x++)
        {
            var number = bmpReader.ReadByte();
            // Any byte value is a valid index into the 256-entry palette that Read loads for 8-bit
            // images.
            data[4 * (y * width + x)] = colors![number, 0];
            data[4 * (y * width + x) + 1] = colors[number, 1];
            data[4 * (y * width + x) + 2] = colors[number, 2];
            data[4 * (y * width + x) + 3] = colors[number, 3];
            if (x == width - 1) bmpReader.ReadBytes(rowSize);
        }

        tex.SetMipData(mipLevel, data);
        return true;
    }

    private static bool ReadBmpData1Bit(BinaryReader bmpReader, int width, int height, int mipLevel, TextureImage tex, byte[,]? colors)
    {
        //bitpix 1
        // Rows of the top level are padded to four bytes, as in ReadBmpData24Bit.
        var rowSize = mipLevel == 0 ? (4 - (width + 7) / 8 % 4) % 4 : 0;
        // Rows hold (width + 7) / 8 bytes, so width 20 gives 3 bytes plus 1 padding byte.
        if (RemainingBytes(bmpReader) < ((width + 7L) / 8 + rowSize) * height - rowSize) throw new EndOfStreamException();

        var data = new byte[4 * width * height];
        for (var y = 0; y < height; y++)
        for (var x = 0; x < width; x += 8)
        {
            var intData = bmpReader.ReadByte();
            var bits = new BitArray(new[] { intData });
            // The leftmost pixel is the most significant bit; the last byte of a row may hold fewer than eight.
            for (var z = 0; z < 8 && x + z < width; z++)
            {
                // BitArray index 0 is the least significant bit, so 7 - z selects the z-th pixel,
                // and its bit picks palette entry 0 or 1.
                var number = bits[7 - z] ? 1 : 0;
                data[4 * (y * width + x + z)] = colors![number, 0];
                data[4 * (y * width + x + z) + 1] = colors[number, 1];
                data[4 * (y * width + x + z) + 2] = colors[number, 2];
                data[4 * (y * width + x + z) + 3] = colors[number, 3];
            }
            // Padding is consumed after the byte covering the row's last pixel; for width 9 that
            // is the byte at x = 8.
            if (x + 8 >= width) bmpReader.ReadBytes(rowSize);
        }

        tex.SetMipData(mipLevel, data);
        
        return true;
    }

    /// <summary>
    /// Reads the 14-byte file header and the 40-byte information header in order, keeping only the
    /// needed fields. When the compression value is 3, the three masks follow directly and the
    /// stream ends 12 bytes further on.
    /// </summary>
    private BmpHeader ReadHeader()
    {
        BmpHeader bmp = default;
        _bmpReader!.ReadUInt16();
        _bmpReader.ReadUInt32();
        _bmpReader.ReadUInt16();
        _bmpReader.ReadUInt16();
        bmp.OffsetImageData = _bmpReader.ReadUInt32();
        _bmpReader.ReadUInt32();
        bmp.Width = _bmpReader.ReadInt32();
        bmp.Height = _bmpReader.ReadInt32();
        _bmpReader.ReadUInt16();
        bmp.NBitsPixel = _bmpReader.ReadUInt16();
        bmp.CompressionType = _bmpReader.ReadUInt32();
        bmp.ImageDataSizeBytes = _bmpReader.ReadUInt32();
        _bmpReader.ReadSingle();
        _bmpReader.ReadSingle();
        _bmpReader.ReadUInt32();
        _bmpReader.ReadUInt32();
        if (bmp.CompressionType == 3)
        {
            bmp.MaskR = _bmpReader.ReadUInt32();
            bmp.MaskG = _bmpReader.ReadUInt32();
            bmp.MaskB = _bmpReader.ReadUInt32();
        }

        return bmp;
    }
}
