/*
 * Reads a KTX2 texture file into a TextureImage, decoding each mip level to raw pixel data. Read
 * opens the file and parses the fixed header, the section index and one level index entry per mip
 * level. It rejects supercompressed files, then dispatches on the Vulkan format code to one of
 * three level decoders. Each decoder seeks to every level's byte offset and stores the decoded
 * pixels with SetMipData. The reader field is shared across these private steps, so they only work
 * inside a single Read call, in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EvviRex.Texture.Object;
using EvviRex.Interfaces.Interfaces;
using JeremyAnsel.BcnSharp;

namespace EvviRex.Texture.Reader;

/*
 * Implements KTX format 2 as needed.
 * Notably, currently only supports regularly used formats.
 */

/// <summary>
///     Reader for KTX2 textures.
/// </summary>
public class Ktx2Loader : ITextureFormatReader
{
    /// <summary>
    /// Opened by Read and closed at the end of Read; CleanUp closes it again if a read threw before
    /// that point.
    /// </summary>
    private BinaryReader _ktx2Reader;

    // Optional header and level index data:
    private Ktx2Header _header;
    /// <summary>
    /// One entry per mip level, in file order, so index i describes mip level i.
    /// </summary>
    private List<Ktx2LevelIndex> _levelIndices;
    /// <summary>
    /// Level 0 dimensions; every mip size is derived from these by halving.
    /// </summary>
    private int _width, _height;
    private TextureImage _textureImage;

    #region ITextureFormatReader Members

    /// <summary>
    ///     Closes the reader used during texture read.
    /// </summary>
    public void CleanUp()
    {
        _ktx2Reader?.Close();
    }

    /// <summary>
    ///     Read the given KTX format 2 file.
    /// </summary>
    /// <param name="filename">
    ///     The path and name of the KTX to read.
    /// </param>
    /// <returns>
    ///     The loaded texture image.
    /// </returns>
    public ITextureImage Read(string filename)
    {
        // BinaryReader reads the header integers as little-endian; the ASCII encoding only affects
        // character reads.
        _ktx2Reader = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read), Encoding.ASCII);

        //Read fixed header
        _header = ReadHeader();

        // Convert.ToInt32 throws an OverflowException for sizes above int.MaxValue.
        _width = Convert.ToInt32(_header.PixelWidth);
        _height = Convert.ToInt32(_header.PixelHeight);

        // This one value is checked first so it gets its own message; the next check rejects every
        // other nonzero scheme.
        if (_header.SuperCompressionScheme == 0x10000)
        {
            throw new NotSupportedException(
                "Texture " + filename + " can not be read because it uses KTX_SS_PROPRIETARY_ASOBO compression.");
        }

        if (_header.SuperCompressionScheme > 0)
        {
            throw new NotSupportedException(
                $"Texture {filename} can not be read due to unsupported super compression scheme {_header.SuperCompressionScheme}.");
        }

        //Read optional header
        Ktx2Index index = ReadIndex();

        // The ReadIndex call above consumes the 32-byte section index, so the stream now sits at
        // the level index array, whose 24-byte entries are read back to back.
        _levelIndices = new List<Ktx2LevelIndex>();
        for (int i = 0; i < _header.LevelCount; i++)
        {
            _levelIndices.Add(ReadLevelIndex());
        }

        // Sized to level 0; the decoders below add each level's pixels through SetMipData.
        _textureImage = new TextureImage(_width, _height);

        // See https://registry.khronos.org/DataFormat/specs/1.3/dataformat.1.3.html
        // for interpretations of the various formats.
        switch (_header.VkFormat)
        {
            case 0x5B: // VK_FORMAT_R16G16B16A16_UNORM
                Read16BitData();
                break;
            case 0x83: // VK_FORMAT_BC1_RGB_UNORM_BLOCK
            case 0x84: // VK_FORMAT_BC1_RGB_SRGB_BLOCK
            case 0x85: // VK_FORMAT_BC1_RGBA_UNORM_BLOCK
            case 0x86: // VK_FORMAT_BC1_RGBA_SRGB_BLOCK
            case 0x89: // VK_FORMAT_BC3_UNORM_BLOCK
            case 0x8A: // VK_FORMAT_BC3_SRGB_BLOCK
            case 0x8D: // VK_FORMAT_BC5_UNORM_BLOCK
            case 0x8E: // VK_FORMAT_BC5_SNORM_BLOCK
                ReadDxtCompressedData();
                break;
            case 0x91: // VK_FORMAT_BC7_UNORM_BLOCK
            case 0x92: // VK_FORMAT_BC7_SRGB_BLOCK
                ReadBc7CompressedData();
                break;
            default:
                throw new NotSupportedException($"Unexpected vkFormat {_header.VkFormat}");
        }

        // The mip count comes from the level index entries, not from what the decoders produced.
        _textureImage.NumberOfMips = _levelIndices.Count;
        _textureImage.SourceFormat = TextureFormatRead.KTX2;

        _ktx2Reader.Close();

        // The reader is already closed, so only the in-memory image is flipped and returned.
        return _textureImage.VerticalFlip();
    }

    private void ReadBc7CompressedData()
    {
        for (int i = 0; i < _header.LevelCount; i++)
        {
            // Seeking to the absolute offset from the level index means levels can be stored in
            // any order in the file.
            _ktx2Reader.BaseStream.Position = Convert.ToInt64(_levelIndices[i].ByteOffset);
            byte[] levelData = _ktx2Reader.ReadBytes(Convert.ToInt32(_levelIndices[i].ByteLength));
            // Integer halving per level: a 256x128 texture at level 2 gives 256/4 = 64 by 128/4 =
            // 32.
            int levelWidth = _width / Convert.ToInt32(Math.Pow(2, i));
            int levelHeight = _height / Convert.ToInt32(Math.Pow(2, i));
            // Bc7Sharp turns the level's compressed blocks into uncompressed pixels for that
            // level's size.
            byte[] pixels = Bc7Sharp.Decode(levelData, levelWidth, levelHeight);
            _textureImage.SetMipData(i, pixels);
        }

        _textureImage.ColorDepthBit = 16;
        _textureImage.TextureCompression = TextureCompressionType.BC7;
    }

    private void Read16BitData()
    {
        //Read mip levels, sized in powers of two 
        for (int i = 0; i < _header.LevelCount; i++)
        {
            _ktx2Reader.BaseStream.Position = Convert.ToInt64(_levelIndices[i].ByteOffset);
            // Same halving as the BC7 path, so at level 1 a 100x60 texture becomes 50x30.
            int mipWidth = _width / Convert.ToInt32(Math.Pow(2, i));
            int mipHeight = _height / Convert.ToInt32(Math.Pow(2, i));
            int mipPixels = mipWidth * mipHeight;

            // Eight bytes per pixel: four 16-bit channels.
            byte[] mipData = _ktx2Reader.ReadBytes(8 * mipPixels);
            byte[] mipDataRgba = new byte[4 * mipPixels];
            for (int row = 0; row < mipHeight; ++row)
            {
                for (int col = 0; col < mipWidth; ++col)
                {
                    // Only the odd bytes, the high byte of each little-endian 16-bit channel, are
                    // kept, so each channel drops to 8 bits and is written in the order third,
                    // second, first, fourth. Rows are reversed while copying: for a 4x2 mip,
                    // source row 0 column 1 at byte 8 lands at destination offset 4*(1*4+1) = 20.
                    mipDataRgba[(4 * (((mipHeight - 1 - row) * mipWidth) + col)) + 0] = mipData[(8 * ((row * mipWidth) + col)) + 5];
                    mipDataRgba[(4 * (((mipHeight - 1 - row) * mipWidth) + col)) + 1] = mipData[(8 * ((row * mipWidth) + col)) + 3];
                    mipDataRgba[(4 * (((mipHeight - 1 - row) * mipWidth) + col)) + 2] = mipData[(8 * ((row * mipWidth) + col)) + 1];
                    mipDataRgba[(4 * (((mipHeight - 1 - row) * mipWidth) + col)) + 3] = mipData[(8 * ((row * mipWidth) + col)) + 7];
                }
            }

            _textureImage.SetMipData(i, mipDataRgba);
        }

        // Set after all levels are stored, once per read.
        _textureImage.ColorDepthBit = 64;
    }

    private void ReadDxtCompressedData()
    {
        // A single decompressor instance handles every level.
        DxtDecompressor decomp = new DxtDecompressor();

        //Read mip levels, sized in powers of two 
        for (int i = 0; i < _header.LevelCount; i++)
        {
            //Not all formats follow the repeated size rule!
            _ktx2Reader.BaseStream.Position = Convert.ToInt64(_levelIndices[i].ByteOffset);

            // Base dimensions and the level number are passed rather than level sizes, so the
            // decompressor derives each level's size itself.
            decomp.ReadDxtData(_ktx2Reader, _textureImage, GetDxtCompression(_header.VkFormat), _width, _height, i, true);
        }

        _textureImage.ColorDepthBit = 16;
    }

    /// <summary>
    /// Maps the Vulkan block formats accepted by Read's switch to the compression type the DXT
    /// decompressor expects; all four BC1 variants become DXT1.
    /// </summary>
    private static TextureCompressionType GetDxtCompression(uint vkFormat)
    {
        switch (vkFormat)
        {
            case 0x83: // VK_FORMAT_BC1_RGB_UNORM_BLOCK
            case 0x84: // VK_FORMAT_BC1_RGB_SRGB_BLOCK
            case 0x85: // VK_FORMAT_BC1_RGBA_UNORM_BLOCK
            case 0x86: // VK_FORMAT_BC1_RGBA_SRGB_BLOCK
                return TextureCompressionType.DXT1;
            case 0x89: // VK_FORMAT_BC3_UNORM_BLOCK
            case 0x8A: // VK_FORMAT_BC3_SRGB_BLOCK
                return TextureCompressionType.DXT5_COLOR;
            case 0x8D: // VK_FORMAT_BC5_UNORM_BLOCK
                return TextureCompressionType.DXT5_COLOR;
            case 0x8E: // VK_FORMAT_BC5_SNORM_BLOCK
                return TextureCompressionType.DXT5_SNORM;
            default:
                throw new NotSupportedException($"Unexpected vkFormat {vkFormat}");
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Initializer fields are read in declaration order, matching the 48-byte KTX2 header: a
    /// 12-byte identifier followed by nine 32-bit values.
    /// </summary>
    private Ktx2Header ReadHeader()
    {
        return new Ktx2Header
        {
            Identifier = _ktx2Reader.ReadBytes(12),
            VkFormat = _ktx2Reader.ReadUInt32(),
            TypeSize = _ktx2Reader.ReadUInt32(),
            PixelWidth = _ktx2Reader.ReadUInt32(),
            PixelHeight = _ktx2Reader.ReadUInt32(),
            PixelDepth = _ktx2Reader.ReadUInt32(),
            LayerCount = _ktx2Reader.ReadUInt32(),
            FaceCount = _ktx2Reader.ReadUInt32(),
            LevelCount = _ktx2Reader.ReadUInt32(),
            SuperCompressionScheme = _ktx2Reader.ReadUInt32()
        };
    }

    /// <summary>
    /// Four 32-bit values then two 64-bit values, 32 bytes in total.
    /// </summary>
    private Ktx2Index ReadIndex()
    {
        return new Ktx2Index
        {
            DfdByteOffset = _ktx2Reader.ReadUInt32(),
            DfdByteLength = _ktx2Reader.ReadUInt32(),
            KvdByteOffset = _ktx2Reader.ReadUInt32(),
            KvdByteLength = _ktx2Reader.ReadUInt32(),
            SgdByteOffset = _ktx2Reader.ReadUInt64(),
            SgdByteLength = _ktx2Reader.ReadUInt64()
        };
    }

    /// <summary>
    /// Three 64-bit values, 24 bytes per level entry.
    /// </summary>
    private Ktx2LevelIndex ReadLevelIndex()
    {
        return new Ktx2LevelIndex
        {
            ByteOffset = _ktx2Reader.ReadUInt64(),
            ByteLength = _ktx2Reader.ReadUInt64(),
            UncompressedByteLength = _ktx2Reader.ReadUInt64()
        };
    }

    /// <summary>
    ///     Validate a given filename as a KTX file.
    /// </summary>
    /// <param name="filename">
    ///     The path and name of the file to validate.
    /// </param>
    /// <returns>
    ///     <code>true</code> if the file is a valid KTX file; <code>false</code> otherwise.
    /// </returns>
    public bool Validate(string filename)
    {
        bool valid = false;

        if (File.Exists(filename))
        {
            BinaryReader reader = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read), Encoding.ASCII);

            // At least 8 bytes are required before reading the 7 bytes below.
            if (reader.BaseStream.Length >= 8)
            {
                // The first identifier byte is skipped; only the next six characters are compared.
                reader.ReadByte();
                valid = new string(reader.ReadChars(6)) == "KTX 20";
            }

            // The reader is closed whether or not the identifier matched.
            reader.Close();
        }

        return valid;
    }

    #endregion

    /// <summary>
    /// Holds the fixed header fields in the order ReadHeader reads them.
    /// </summary>
    private struct Ktx2Header
    {
        public byte[] Identifier;
        public uint VkFormat;
        public uint TypeSize;
        public uint PixelWidth;
        public uint PixelHeight;
        public uint PixelDepth;

        public uint LayerCount;
        public uint FaceCount;
        public uint LevelCount;
        public uint SuperCompressionScheme;
    }

    /// <summary>
    /// Offsets and lengths of the data format descriptor, key/value data and supercompression
    /// global data sections.
    /// </summary>
    private struct Ktx2Index
    {
        public uint DfdByteOffset;
        public uint DfdByteLength;
        public uint KvdByteOffset;
        public uint KvdByteLength;
        public ulong SgdByteOffset;
        public ulong SgdByteLength;
    }

    /// <summary>
    /// Where one mip level's data sits in the file and how many bytes it occupies.
    /// </summary>
    private struct Ktx2LevelIndex
    {
        public ulong ByteOffset;
        public ulong ByteLength;
        public ulong UncompressedByteLength;
    }
}
