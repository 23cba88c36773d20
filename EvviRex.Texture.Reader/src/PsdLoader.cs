/*
 * Reads a version-1 PSD file into a texture from its big-endian header and its merged image data
 * section. Validate and Read each open their own reader into a shared field, and CleanUp closes
 * whichever reader was assigned last. The channel planes are stored one after another, either raw
 * or run-length coded per row. They are merged into BGRA pixels, and the result is flipped
 * vertically.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Texture.Object;
using EvviRex.Utils;
using Color = System.Drawing.Color;

namespace EvviRex.Texture.Reader;

/// <summary>
///     Texture reader for PSD files.
/// </summary>
public class PsdLoader : ITextureFormatReader
{
    /// <summary>
    /// Assigned by both Validate and Read, and each of them closes it before returning, so CleanUp
    /// only ever closes the most recently opened reader again.
    /// </summary>
    private BigEndianBinaryReader _psdReader;
    private PsdHeader _psdHeader;

    #region ITextureFormatReader Members

    /// <summary>
    ///     Closes the reader used during texture read.
    /// </summary>
    public void CleanUp()
    {
        _psdReader?.Close();
    }

    /// <summary>
    ///     Validate a given filename as a PSD file.
    /// </summary>
    /// <param name="filename">
    ///     The path and name of the PSD to validate.
    /// </param>
    /// <returns>
    ///     <code>true</code> if the file is a valid PSD file; <code>false</code> otherwise.
    /// </returns>
    public bool Validate(string filename)
    {
        if (!File.Exists(filename))
        {
            return false;
        }

        _psdReader = new BigEndianBinaryReader(filename);

        string type = string.Empty;
        int version = 0;

        // A file of six bytes or fewer leaves type empty and version zero, so the check below
        // fails instead of reading past the end of the stream.
        if (_psdReader.BaseStream.Length > 6)
        {
            type = new string(_psdReader.ReadChars(4));
            version = _psdReader.ReadInt16();
        }

        _psdReader.Close();

        return type == "8BPS" && version == 1;
    }

    /// <summary>
    ///     Read the given PSD file.
    /// </summary>
    /// <param name="filename">
    ///     The path and name of the PSD to read.
    /// </param>
    /// <returns>
    ///     The loaded texture image.
    /// </returns>
    public ITextureImage Read(string filename)
    {
        _psdReader = new BigEndianBinaryReader(filename);

        _psdHeader = ReaderHeader();

        // The product uses long so a large width and height cannot overflow int. 20000 x 20000
        // gives 1.6e9 and passes, while 30000 x 30000 gives 3.6e9 and is rejected. Passing also
        // keeps every Width * Height channel buffer within int range.
        if (_psdHeader.Width < 0 || _psdHeader.Height < 0 ||
            4L * _psdHeader.Width * _psdHeader.Height > 0x7FFFFFC7)
        {
            throw new InvalidDataException(
                $"Unexpected image size: {_psdHeader.Width} x {_psdHeader.Height}");
        }

        // The three length-prefixed blocks between the header and the image data are skipped. Only
        // the Int32 length and its bytes are consumed, so the stream ends up at the compression
        // code.
        for (int i = 0; i < 3; ++i)
        {
            int sectionLength = _psdReader.ReadInt32();
            if (sectionLength > 0)
            {
                _psdReader.ReadBytes(sectionLength);
            }
        }

        ITextureImage tex = ReadImageDataSection();

        _psdReader.Close();

        // ColorDepth is bits per channel, so 8-bit data with 4 channels reports 32.
        tex.ColorDepthBit = _psdHeader.ColorDepth * _psdHeader.NumberOfChannels;
        tex.SourceFormat = TextureFormatRead.PSD;
        tex.Path = filename;

        return tex;
    }

    private PsdHeader ReaderHeader()
    {
        PsdHeader header = new PsdHeader();
        _psdReader.ReadChars(4); //signature
        _psdReader.ReadInt16(); //Version
        _psdReader.ReadBytes(6); //Reserved
        header.NumberOfChannels = _psdReader.ReadInt16();
        header.Height = _psdReader.ReadInt32();
        header.Width = _psdReader.ReadInt32();
        header.ColorDepth = _psdReader.ReadInt16();
        _psdReader.ReadInt16(); //Color Mode
        return header;
    }

    private ITextureImage ReadImageDataSection()
    {
        int compression = _psdReader.ReadInt16();
        ITextureImage tex = new TextureImage(_psdHeader.Width, _psdHeader.Height);

        // Any compression code other than 0 or 1 leaves tex with the data it was constructed with.
        if (compression == 0)
        {
            //not compressed
            ReadUncompressedData(tex);
        }
        else if (compression == 1)
        {
            // RLE compressed
            ReadRleCompressedData(tex);
        }
        else if (compression == 2)
        {
            // ZIP compressed
        }

        //Flip image
        return tex.VerticalFlip();
    }

    private void ReadUncompressedData(ITextureImage tex)
    {
        byte[] r = _psdReader.ReadBytes(_psdHeader.Width * _psdHeader.Height);
        // With one or two channels the first plane is reused for green and blue, giving a grey
        // image. Planes are read in file order, so this order must not change.
        byte[] g = _psdHeader.NumberOfChannels >= 3 ? _psdReader.ReadBytes(_psdHeader.Width * _psdHeader.Height) : r;
        byte[] b = _psdHeader.NumberOfChannels >= 3 ? _psdReader.ReadBytes(_psdHeader.Width * _psdHeader.Height) : r;
        byte[] a = null;
        // Only the fourth plane becomes alpha, and any further planes are never read.
        if (_psdHeader.NumberOfChannels > 3)
        {
            a = _psdReader.ReadBytes(_psdHeader.Width * _psdHeader.Height);
        }

        tex.Data = CombineChannelBytes(r, g, b, a);
    }

    private byte[] CombineChannelBytes(byte[] red, byte[] green, byte[] blue, byte[] alpha)
    {
        // Pixels are written as B, G, R, A. For width 10, pixel x=2, y=1 has its output at i=48
        // and its source at ci=12.
        byte[] rgb = new byte[4 * _psdHeader.Width * _psdHeader.Height];

        for (int y = 0; y < _psdHeader.Height; y++)
        {
            for (int x = 0; x < _psdHeader.Width; x++)
            {
                int i = (y * _psdHeader.Width * 4) + (x * 4);
                int ci = (y * _psdHeader.Width) + x;
                rgb[i + 0] = blue[ci];
                rgb[i + 1] = green[ci];
                rgb[i + 2] = red[ci];
                if (alpha != null)
                {
                    rgb[i + 3] = alpha[ci];
                }
                else
                {
                    rgb[i + 3] = Color.White.A;
                }
            }
        }

        return rgb;
    }

    private void ReadRleCompressedData(ITextureImage tex)
    {
        // The file stores one Int16 byte count per row for every channel, all before any row data.
        // This list is read in full first, and the shared count then walks through it across
        // successive DecompressChannel calls.
        List<int> byteCounts = new List<int>();
        for (int i = 0; i < _psdHeader.NumberOfChannels; ++i)
        {
            for (int j = 0; j < _psdHeader.Height; ++j)
            {
                byteCounts.Add(_psdReader.ReadInt16());
            }
        }

        int count = 0;
        byte[] r = DecompressChannel(byteCounts, ref count);
        byte[] g = _psdHeader.NumberOfChannels >= 3 ? DecompressChannel(byteCounts, ref count) : r;
        byte[] b = _psdHeader.NumberOfChannels >= 3 ? DecompressChannel(byteCounts, ref count) : r;
        byte[] a = null;
        if (_psdHeader.NumberOfChannels > 3)
        {
            a = DecompressChannel(byteCounts, ref count);
        }

        tex.Data = CombineChannelBytes(r, g, b, a);
    }

    private byte[] DecompressChannel(List<int> byteCounts, ref int count)
    {
        byte[] data = new byte[_psdHeader.Width * _psdHeader.Height];

        for (int row = 0; row < _psdHeader.Height; ++row)
        {
            byte[] rowData = _psdReader.ReadBytes(byteCounts[count]);
            int c = 0;
            int p = 0;
            while (c < rowData.Length)
            {
                // A header byte below 128 copies that many plus one literal bytes, above 128
                // repeats the next byte, and 128 itself is skipped. p restarts at zero for each
                // row, and a row that decodes short leaves its remaining bytes zero.
                int headerByte = rowData[c++];
                if (headerByte == 128)
                {
                    continue;
                }

                if (headerByte < 128)
                {
                    DecompressData1(headerByte, data, row, ref p, rowData, ref c);
                }
                else
                {
                    DecompressData2(headerByte, rowData, ref c, data, row, ref p);
                }
            }

            count++;
        }

        return data;
    }

    private void DecompressData1(int headerByte, byte[] data, int row, ref int p, byte[] rowData, ref int c)
    {
        int theCount = 1 + headerByte;
        // Copying stops with an exception if the run would pass the row width or the end of the
        // row's bytes. For example, header 2 copies 3 bytes.
        if (theCount > _psdHeader.Width - p || theCount > rowData.Length - c)
        {
            throw new InvalidDataException($"Run length exceeds row bounds in row {row}");
        }

        for (int i = 0; i < theCount; ++i)
        {
            data[(row * _psdHeader.Width) + p++] = rowData[c++];
        }
    }

    private void DecompressData2(int headerByte, byte[] rowData, ref int c, byte[] data, int row, ref int p)
    {
        // A header of 254 gives 3 copies of the following byte. The check covers both the row
        // width and the presence of that following byte.
        int theCount = 257 - headerByte;
        if (theCount > _psdHeader.Width - p || c >= rowData.Length)
        {
            throw new InvalidDataException($"Run length exceeds row bounds in row {row}");
        }

        byte val = rowData[c++];
        for (int i = 0; i < theCount; ++i)
        {
            data[(row * _psdHeader.Width) + p++] = val;
        }
    }

    #endregion

    private struct PsdHeader
    {
        public int NumberOfChannels;
        public int Height;
        public int Width;
        public int ColorDepth;
    }
}
