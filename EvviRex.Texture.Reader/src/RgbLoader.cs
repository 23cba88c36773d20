/*
 * Reads an image stored as channel planes behind a fixed header into a texture. Read calls
 * Validate, which opens and closes the shared reader to check the magic value, then reopens the
 * file, parses the header into a shared field and takes a raw or run-length path by its storage
 * byte. Both paths fill one planar buffer that SetPixelData maps to RGBA pixels.
 */
using EvviRex.Interfaces.Interfaces;
using EvviRex.Texture.Object;
using EvviRex.Utils;
using System.Text;

namespace EvviRex.Texture.Reader;

public class RgbLoader : ITextureFormatReader
{
    private BigEndianBinaryReader? _rgbReader;

    /// <summary>
    /// Set by ReadHeader; every later helper relies on it.
    /// </summary>
    private RgbHeader _rgbHeader;

    public void CleanUp()
    {
        _rgbReader?.Close();
    }

    public bool Validate(string filename)
    {
        if (!File.Exists(filename))
        {
            return false;
        }

        _rgbReader = new BigEndianBinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read), Encoding.ASCII);
        var magicNumber = 0;
        // Files of two bytes or fewer keep magicNumber at 0 and fail.
        if (_rgbReader.BaseStream.Length > 2)
        {
            magicNumber = _rgbReader.ReadUInt16();
        }
        
        _rgbReader.Close();
        return magicNumber == 0x1DA;
    }

    public ITextureImage? Read(string filename)
    {
        if (Validate(filename))
        {
            _rgbReader = new BigEndianBinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read), Encoding.ASCII);
            _rgbHeader = ReadHeader();
            var tex = new TextureImage((int)_rgbHeader.XSize, (int)_rgbHeader.YSize)
            {
                ColorDepthBit = _rgbHeader.NumberOfChannels * 8,
            };
            // Storage byte 0 means raw planes follow the header; any other value selects
            // run-length rows with offset tables.
            if (_rgbHeader.StorageFormat == 0)
            {
                ReadUncompressedData(tex);
            }
            else
            {
                ReadCompressedData(tex);
            }

            _rgbReader.Close();
            tex.SourceFormat = TextureFormatRead.RGB;
            tex.Path = filename;
            return tex;
        }

        return null;
    }

    private void ReadCompressedData(TextureImage tex)
    {
        ReadOffsetTables(out var tableOffset, out var tableLength);
        var data = new byte[_rgbHeader.XSize * _rgbHeader.YSize * _rgbHeader.NumberOfChannels];
        for (var row = 0; row < _rgbHeader.YSize; row++)
        {
            for (var channel = 0; channel < _rgbHeader.NumberOfChannels; channel++)
            {
                // Tables list every row of channel 0, then channel 1 and so on, so with YSize 4,
                // channel 2 row 1 uses entry 9.
                DecompressRow(data, tableOffset, tableLength, _rgbHeader.YSize * channel + row, row, channel);
            }
        }

        SetPixelData(_rgbHeader, tex, data);
    }


    private void DecompressRow(byte[] data, List<int> tableOffset, List<int> tableLength, int offset, int row,
        int channel)
    {
        var rowStart = tableOffset[offset];
        var rowLength = tableLength[offset];
        var streamLength = _rgbReader!.BaseStream.Length;
        // Entries that are negative, empty or past the stream end are skipped, leaving that row
        // zero.
        if (rowStart < 0 || rowLength <= 0 || rowStart > streamLength || rowLength > streamLength - rowStart)
        {
            return;
        }

        _rgbReader.BaseStream.Position = rowStart;
        var rleData = _rgbReader.ReadBytes(rowLength);
        var rleOffset = 0;
        var bufferSize = _rgbHeader.XSize * _rgbHeader.YSize;
        // data holds one XSize * YSize plane per channel; rowEnd caps writes to this row.
        var bufferOffset = bufferSize * channel + row * _rgbHeader.XSize;
        var rowEnd = Math.Min(bufferOffset + _rgbHeader.XSize, data.Length);
        if (bufferOffset < 0)
        {
            return;
        }

        while (rleOffset < rleData.Length)
        {
            // Count sits in the low seven bits and kind in the high bit; count 0 ends the row.
            var cmd = rleData[rleOffset] & 0x7F;
            if (cmd == 0)
            {
                break;
            }

            var type = rleData[rleOffset] & 0x80;
            rleOffset++;

            // High bit set: copy the next count bytes, e.g. 0x83 copies three; bytes past rowEnd
            // are consumed but not stored.
            if (type == 0x80)
            {
                /* Uncompressed RLE block */
                for (var i = 0; i < cmd && rleOffset < rleData.Length; i++)
                {
                    if (bufferOffset < rowEnd)
                    {
                        data[bufferOffset] = rleData[rleOffset];
                    }

                    rleOffset++;
                    bufferOffset++;
                }
            }
            else
            {
                /* Compressed RLE block */
                if (rleOffset >= rleData.Length)
                {
                    break;
                }

                // High bit clear: repeat this one byte count times up to rowEnd, e.g. 0x05 writes
                // it five times.
                var value = rleData[rleOffset];
                rleOffset++;

                for (var i = 0; i < cmd && bufferOffset < rowEnd; i++)
                {
                    data[bufferOffset] = value;
                    bufferOffset++;
                }
            }
        }
    }

    private void ReadOffsetTables(out List<int> tableOffset, out List<int> tableLength)
    {
        tableOffset = new List<int>();
        tableLength = new List<int>();

        // One 32-bit entry per row per channel, all offsets first, then all lengths, read right
        // after the header.
        var tableSize = _rgbHeader.YSize * _rgbHeader.NumberOfChannels;
        for (var i = 0; i < tableSize; i++)
        {
            tableOffset.Add(_rgbReader!.ReadInt32());
        }

        for (var i = 0; i < tableSize; i++)
        {
            tableLength.Add(_rgbReader!.ReadInt32());
        }
    }

    /// <summary>
    /// Walks the header field by field so the stream ends where offset tables or raw planes begin;
    /// only storage kind, sizes and channel count are kept.
    /// </summary>
    private RgbHeader ReadHeader()
    {
        RgbHeader header;
        _rgbReader!.ReadUInt16(); // skip magic number, already checked in validation
        header.StorageFormat = _rgbReader.ReadByte();
        _rgbReader.ReadByte(); // skip BPC
        _rgbReader.ReadUInt16(); // skip DIM
        header.XSize = _rgbReader.ReadUInt16();
        header.YSize = _rgbReader.ReadUInt16();
        header.NumberOfChannels = _rgbReader.ReadUInt16();
        _rgbReader.ReadInt32(); // skip PIXMIN
        _rgbReader.ReadInt32(); // skip PIXMAX
        _rgbReader.ReadChars(4); // skip dummy
        _rgbReader.ReadChars(80); // skip imagename
        _rgbReader.ReadInt32(); // skip colormap
        _rgbReader.ReadChars(404); // skip dummy
        return header;
    }

    private void ReadUncompressedData(TextureImage tex)
    {
        // Raw data is all planes back to back, read in one block.
        var size = _rgbHeader.XSize * _rgbHeader.YSize * _rgbHeader.NumberOfChannels;
        var data = _rgbReader!.ReadBytes(size);
        SetPixelData(_rgbHeader, tex, data);
    }

    private static void SetPixelData(RgbHeader rgbHeader, TextureImage tex, byte[] data)
    {
        var xSize = rgbHeader.XSize;
        var ySize = rgbHeader.YSize;
        // row is one channel plane's length, so each channel sits one plane further: in a 2 x 2
        // image, x 0 y 1 reads indexes 2, 6, 10 and 14.
        var row = xSize * ySize;
        for (var y = 0; y < ySize; y++)
        {
            for (var x = 0; x < xSize; x++)
            {
                var redPixel = y * xSize + x;
                var greenPixel = row + y * xSize + x;
                var bluePixel = 2 * row + y * xSize + x;
                var alphaPixel = 3 * row + y * xSize + x;
                if (rgbHeader.NumberOfChannels == 4)
                {
                    tex.SetPixel(y, x, data[redPixel], data[greenPixel], data[bluePixel], data[alphaPixel]);
                }
                else if (rgbHeader.NumberOfChannels == 3)
                {
                    tex.SetPixel(y, x, data[redPixel], data[greenPixel], data[bluePixel], 0xFF);
                }
                else if (rgbHeader.NumberOfChannels == 2)
                {
                    // Two channels: the first plane gives grey, the second alpha.
                    tex.SetPixel(y, x, data[redPixel], data[redPixel], data[redPixel], data[greenPixel]);
                }
                else
                {
                    // Any other count uses the first plane as opaque grey.
                    tex.SetPixel(y, x, data[redPixel], data[redPixel], data[redPixel], 0xFF);
                }
            }
        }
    }
    
    private struct RgbHeader
    {
        public byte StorageFormat;
        public ushort XSize;
        public ushort YSize;
        public ushort NumberOfChannels;
    }
}
