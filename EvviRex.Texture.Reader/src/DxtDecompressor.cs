using System;
using System.IO;
using System.Runtime.Versioning;
using EvviRex.Texture.Object;
using EvviRex.Interfaces.Interfaces;

/* Much of the decompression code applies to DXT/BCn
 * decompression in general.
 */

namespace EvviRex.Texture.Reader;

/// <summary>
///     Contains routines for decompressing DXT texture data to raw textures.
///     Supports DXT1, DXT3 and DXT5.
/// </summary>
public class DxtDecompressor
{
    private BinaryReader _dxtReader;
    private byte[] _texData;

    /// <summary>
    ///     Reads data from a DXT file.
    /// </summary>
    /// <param name="dxt">A BinaryReader instance based on the stream of a DDS or KTX file.</param>
    /// <param name="tex">The ITextureImage instance to write to.</param>
    /// <param name="compressionType">The compression type.</param>
    /// <param name="totalWidth">The total width of the source image.</param>
    /// <param name="totalHeight">The total height of the source image.</param>
    /// <param name="mipLevel">The mip pyramid level to read.</param>
    /// <param name="storeData">Whether the decompressed blocks are stored to the buffer.</param>
    public void ReadDxtData(BinaryReader dxt, ITextureImage tex, TextureCompressionType compressionType, int totalWidth,
        int totalHeight, int mipLevel, bool storeData)
    {
        _dxtReader = dxt;
        TextureSize size = new TextureSize(totalWidth, totalHeight).GetMipSize(mipLevel);
        int width = size.Width;
        int height = size.Height;

        _texData = new byte[width * height * 4];
        tex.TextureCompression = compressionType;

        //DXT stores image data in 4x4 blocks
        for (int row = 0; row < height; row += 4)
        {
            for (int col = 0; col < width; col += 4)
            {
                byte[] currentBlock = new byte[64];
                switch (compressionType)
                {
                    case TextureCompressionType.DXT5_SNORM:
                        currentBlock = ReadDxt5NormalBlock();
                        break;
                    case TextureCompressionType.DXT1:
                        currentBlock = ReadDxt1Block();
                        break;
                    case TextureCompressionType.DXT3:
                        currentBlock = ReadDxt3Block();
                        break;
                    case TextureCompressionType.DXT5_COLOR:
                        currentBlock = ReadDxt5ColorBlock();
                        break;
                }

                if (storeData)
                {
                    StoreBlockData(currentBlock, row, col, width, height);
                }
            }
        }

        tex.SetMipData(mipLevel, _texData);
    }

    /// <summary>
    ///     Decompresses a block of image data and stores it to the raw data buffer.
    /// </summary>
    /// <param name="blockData">The block data.</param>
    /// <param name="row">First pixel row in buffer to store the data.</param>
    /// <param name="col">First pixel column in buffer to store the data.</param>
    private void StoreBlockData(byte[] blockData, int row, int col, int width, int height)
    {
        for (int i = 0; i < 4; ++i) // "inside block row"
        {
            for (int j = 0; j < 4; ++j) // "inside block column"
            {
                if ((row + i < height) && (col + j < width))
                {
                    int index = (((width * (row + i)) + col + j) * 4);
                    int index2 = ((4 * i) + j) * 4;
                    _texData[index] = blockData[index2];
                    _texData[index + 1] = blockData[index2 + 1];
                    _texData[index + 2] = blockData[index2 + 2];
                    _texData[index + 3] = blockData[index2 + 3];
                }
            }
        }
    }

    /// <summary>
    ///     Determines the color lookup table in a DXT block.
    /// </summary>
    /// <param name="color0">First block color.</param>
    /// <param name="color1">Second block color.</param>
    /// <param name="alphaInColor">
    ///     Boolean value that determines if alpha is stored inside the color tables instead of
    ///     elsewhere.
    /// </param>
    /// <returns>A two dimensional array (lookup table).</returns>
    private static byte[,] GetColors(ushort color0, ushort color1, bool alphaInColor)
    {
        byte[,] colors = new byte[4, 4];

        colors[0, 0] = (byte)((color0 & 0x1F) << 3); //B
        colors[0, 1] = (byte)((color0 & 0x7E0) >> 3); //G
        colors[0, 2] = (byte)((color0 & 0xF800) >> 8); //R
        colors[0, 3] = 255; //A
        colors[1, 0] = (byte)((color1 & 0x1F) << 3); //B
        colors[1, 1] = (byte)((color1 & 0x7E0) >> 3); //G
        colors[1, 2] = (byte)((color1 & 0xF800) >> 8); //R
        colors[1, 3] = 255; //A
        for (int i = 0; i < 4; ++i)
        {
            if (alphaInColor && (color0 <= color1))
            {
                colors[2, i] = (byte)((colors[0, i] + colors[1, i]) / 2);
                colors[3, i] = 0;
            }
            else
            {
                colors[2, i] = (byte)(((2 * colors[0, i]) + colors[1, i]) / 3);
                colors[3, i] = (byte)((colors[0, i] + (2 * colors[1, i])) / 3);
            }
        }

        return colors;
    }

    private static byte[] GetDxt1BlockData(uint texels, byte[,] colors)
    {
        byte[] blockData = new byte[64];
        for (int i = 0; i < 4; ++i)
        {
            for (int j = 0; j < 4; ++j)
            {
                int k = (4 * j) + i;
                int index = (int)(((texels & (3 * (int)Math.Pow(4, k))) >> (2 * k)) & 0x3);
                blockData[k * 4] = colors[index, 0];
                blockData[(k * 4) + 1] = colors[index, 1];
                blockData[(k * 4) + 2] = colors[index, 2];
                blockData[(k * 4) + 3] = colors[index, 3];
            }
        }

        return blockData;
    }

    /// <summary>
    ///     Decompresses a DXT1 block.
    /// </summary>
    /// <returns>The block data as a 64-byte array.</returns>
    private byte[] ReadDxt1Block()
    {
        ushort colorValue0 = _dxtReader.ReadUInt16();
        ushort colorValue1 = _dxtReader.ReadUInt16();
        uint texels = _dxtReader.ReadUInt32();
        byte[,] colors = GetColors(colorValue0, colorValue1, true);

        return GetDxt1BlockData(texels, colors);
    }

    private static byte[] GetDxt3BlockData(uint texels, ulong alpha, byte[,] colors)
    {
        byte[] blockData = new byte[64];
        for (int i = 0; i < 4; ++i)
        {
            for (int j = 0; j < 4; ++j)
            {
                int k = (4 * j) + i;
                int index = (int)(((texels & (3 * (int)Math.Pow(4, k))) >> (2 * k)) & 0x3);
                byte a = (byte)(17 * ((alpha & (15 * (ulong)Math.Pow(16, k))) >> (4 * k)));
                blockData[k * 4] = colors[index, 0];
                blockData[(k * 4) + 1] = colors[index, 1];
                blockData[(k * 4) + 2] = colors[index, 2];
                blockData[(k * 4) + 3] = a;
            }
        }

        return blockData;
    }

    /// <summary>
    ///     Reads and decompresses a DXT3 block.
    /// </summary>
    /// <returns>The block data as a 64-byte array.</returns>
    private byte[] ReadDxt3Block()
    {
        ulong alpha = _dxtReader.ReadUInt64();
        ushort colorValue0 = _dxtReader.ReadUInt16();
        ushort colorValue1 = _dxtReader.ReadUInt16();
        uint texels = _dxtReader.ReadUInt32();
        byte[,] colors = GetColors(colorValue0, colorValue1, false);

        return GetDxt3BlockData(texels, alpha, colors);
    }

    private static byte[] GetAlphas(ulong alpha)
    {
        byte[] alphaData = new byte[8];
        alphaData[0] = (byte)(alpha & 0xFF);
        alphaData[1] = (byte)((alpha & 0xFF00) >> 8);
        if (alphaData[0] > alphaData[1])
        {
            alphaData[2] = (byte)(((6.0 * alphaData[0]) + (1.0 * alphaData[1])) / 7.0);
            alphaData[3] = (byte)(((5.0 * alphaData[0]) + (2.0 * alphaData[1])) / 7.0);
            alphaData[4] = (byte)(((4.0 * alphaData[0]) + (3.0 * alphaData[1])) / 7.0);
            alphaData[5] = (byte)(((3.0 * alphaData[0]) + (4.0 * alphaData[1])) / 7.0);
            alphaData[6] = (byte)(((2.0 * alphaData[0]) + (5.0 * alphaData[1])) / 7.0);
            alphaData[7] = (byte)(((1.0 * alphaData[0]) + (6.0 * alphaData[1])) / 7.0);
        }
        else
        {
            alphaData[2] = (byte)(((4.0 * alphaData[0]) + (1.0 * alphaData[1])) / 5.0);
            alphaData[3] = (byte)(((3.0 * alphaData[0]) + (2.0 * alphaData[1])) / 5.0);
            alphaData[4] = (byte)(((2.0 * alphaData[0]) + (3.0 * alphaData[1])) / 5.0);
            alphaData[5] = (byte)(((1.0 * alphaData[0]) + (4.0 * alphaData[1])) / 5.0);
            alphaData[6] = 0;
            alphaData[7] = 255;
        }

        return alphaData;
    }

    private byte[] GetNormals(ulong alpha)
    {
        sbyte[] normalData = new sbyte[8];
        normalData[0] = (sbyte)(alpha & 0xFF);
        normalData[1] = (sbyte)((alpha & 0xFF00) >> 8);
        if (normalData[0] > normalData[1])
        {
            normalData[2] = (sbyte)(((6.0 * normalData[0]) + (1.0 * normalData[1])) / 7.0);
            normalData[3] = (sbyte)(((5.0 * normalData[0]) + (2.0 * normalData[1])) / 7.0);
            normalData[4] = (sbyte)(((4.0 * normalData[0]) + (3.0 * normalData[1])) / 7.0);
            normalData[5] = (sbyte)(((3.0 * normalData[0]) + (4.0 * normalData[1])) / 7.0);
            normalData[6] = (sbyte)(((2.0 * normalData[0]) + (5.0 * normalData[1])) / 7.0);
            normalData[7] = (sbyte)(((1.0 * normalData[0]) + (6.0 * normalData[1])) / 7.0);
        }
        else
        {
            normalData[2] = (sbyte)(((4.0 * normalData[0]) + (1.0 * normalData[1])) / 5.0);
            normalData[3] = (sbyte)(((3.0 * normalData[0]) + (2.0 * normalData[1])) / 5.0);
            normalData[4] = (sbyte)(((2.0 * normalData[0]) + (3.0 * normalData[1])) / 5.0);
            normalData[5] = (sbyte)(((1.0 * normalData[0]) + (4.0 * normalData[1])) / 5.0);
            normalData[6] = -127;
            normalData[7] = 127;
        }

        return SbyteToByte(normalData);
    }

    private static byte[] SbyteToByte(sbyte[] inValues)
    {
        byte[] outValues = new byte[inValues.Length];
        for (int i = 0; i < inValues.Length; ++i)
        {
            outValues[i] = Convert.ToByte((inValues[i] + 128));
        }
        return outValues;
    }

    private static byte[] GetDxt5ColorBlockData(uint texels, ulong alpha, byte[,] colors, byte[] alphas)
    {
        byte[] blockData = new byte[64];
        for (int i = 0; i < 4; ++i)
        {
            for (int j = 0; j < 4; ++j)
            {
                int k = (4 * j) + i;
                int index1 = (int)(((texels & (3 * (int)Math.Pow(4, k))) >> (2 * k)) & 0x3);
                byte index2 = (byte)((alpha & (458752 * (ulong)Math.Pow(8, k))) >> (16 + (3 * k)));
                blockData[k * 4] = colors[index1, 0];
                blockData[(k * 4) + 1] = colors[index1, 1];
                blockData[(k * 4) + 2] = colors[index1, 2];
                blockData[(k * 4) + 3] = alphas[index2];
            }
        }

        return blockData;
    }

    /// <summary>
    ///     Reads and decompresses a DXT5 block.
    /// </summary>
    /// <returns>The block data as a 64-byte array.</returns>
    private byte[] ReadDxt5ColorBlock()
    {
        ulong alpha = _dxtReader.ReadUInt64();
        ushort colorValue0 = _dxtReader.ReadUInt16();
        ushort colorValue1 = _dxtReader.ReadUInt16();
        uint texels = _dxtReader.ReadUInt32();
        byte[,] colors = GetColors(colorValue0, colorValue1, false);
        byte[] alphas = GetAlphas(alpha);

        return GetDxt5ColorBlockData(texels, alpha, colors, alphas);
    }

    private static byte[] GetDxt5NormalBlockData(ulong x, ulong y, byte[] xValues, byte[] yValues)
    {
        byte[] blockData = new byte[64];
        for (int i = 0; i < 4; ++i)
        {
            for (int j = 0; j < 4; ++j)
            {
                int k = (4 * j) + i;
                byte xi = (byte)((x & (458752 * (ulong)Math.Pow(8, k))) >> (16 + (3 * k)));
                byte yi = (byte)((y & (458752 * (ulong)Math.Pow(8, k))) >> (16 + (3 * k)));
                blockData[k * 4] = 255;
                blockData[(k * 4) + 1] = yValues[yi];
                blockData[(k * 4) + 2] = xValues[xi];
                blockData[(k * 4) + 3] = 255;
            }
        }

        return blockData;
    }

    /// <summary>
    ///     Reads and decompresses a block of normal data from the DXT5 normal format.
    /// </summary>
    /// <returns>The normal data block in a 64-byte array.</returns>
    private byte[] ReadDxt5NormalBlock()
    {
        ulong x = _dxtReader.ReadUInt64();
        ulong y = _dxtReader.ReadUInt64();

        byte[] xData = GetNormals(x);
        byte[] yData = GetNormals(y);

        return GetDxt5NormalBlockData(x, y, xData, yData);
    }
}
