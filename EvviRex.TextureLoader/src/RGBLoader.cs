/*
 * Loads a planar image file whose first big-endian 16-bit value is 474 into a TextureImage.
 * Validate checks only that value. Read validates, reopens the file and parses the 512-byte
 * header. It then fills one byte buffer, channel by channel, either by copying raw bytes or by
 * run-length decoding each row. The offset and length tables tell the decoder where each
 * compressed row is. SetPixelData finally combines the channel planes into RGBA pixels. Steps
 * share state through fields, so ReadHeader must run before any data read, and ReadOffsetTables
 * before ReadCompressedData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EvviRex.TextureObject;
using EvviRex.Utils;

namespace EvviRex.TextureLoader
{
	//Loads a .rgb file as texture
	public class RGBLoader : ITextureLoader
	{
		// define the header (512 bytes)
		private struct RGBHeader
		{
			public ushort magic;                 // Must be 474
			public byte storage_format;          // 0 => uncompressed, 1 => RLE compressed
			public byte nr_bytes_pixel_channel;  // Either 1 or 2
			public ushort nr_dimensions;
			public ushort x_size;                // Total image width
			public ushort y_size;                // Total image height
			public ushort nr_channels;           // 1 => greyscale here is enough. 2.. => then also an alpha channel exists here
			public int min_pixel_value;          // Lowest pixel value (R, G, B or A) in the file
			public int max_pixel_value;          // Highest pixel value (R, G, B or A) in the file
			public string image_name;            // The original image file name
			public int colormap_id;              // Determines how to interpret the data in the image (normal, dither, screen, compressed, sgigrey16, sgigrey)
		}

		/// <summary>
		/// Validate and Read each open their own reader on this field, and Validate closes its
		/// reader before Read reopens the file.
		/// </summary>
		private BigEndianBinaryReader rgbReader;
		private RGBHeader rgbHeader;
		/// <summary>
		/// Holds one entry per (channel, row) pair, at index channel * y_size + row.
		/// </summary>
		private List<int> tableOffset, tableLength;
		private TextureImage tex;
		/// <summary>
		/// Holds the pixel data plane after plane: channel c starts at c * x_size * y_size.
		/// </summary>
		private byte[] data;

		public void CleanUp()
		{
			//Maybe garbage collection is enough...
			if (rgbReader != null) {
				rgbReader.Close ();
			}
		}

		public EValidTexture Validate(string filename)
		{
			EValidTexture ret = EValidTexture.No;

			if (File.Exists(filename)) {
				rgbReader = new BigEndianBinaryReader (File.Open (filename, FileMode.Open, FileAccess.Read), Encoding.ASCII);
				// Only the first two bytes are read. Any other value gives No, and a match gives
				// Yes rather than Maybe.
				if (rgbReader.ReadUInt16() == 474) ret = EValidTexture.Yes;
				rgbReader.Close ();
			}

			return ret;
		}

		public TextureImage Read(string filename)
		{
			TextureImage ret = null;

			if (Validate (filename) != EValidTexture.No) {
				rgbReader = new BigEndianBinaryReader (File.Open (filename, FileMode.Open, FileAccess.Read), Encoding.ASCII);
				rgbHeader = ReadHeader ();

				tex = new TextureImage (rgbHeader.x_size, rgbHeader.y_size);
				// For example, 4 channels give 32 bits.
				tex.ColorDepthBit = rgbHeader.nr_channels * 8;	//1 == greyscale no alpha, 2 == greyscale with alpha, 3-4 == RGB or RGBA

				if (rgbHeader.storage_format == 0) {
					ReadUncompressedData ();
				} else {
					ReadOffsetTables ();
					ReadCompressedData ();
				}

				rgbReader.Close ();

				tex.SourceFormat = TextureFormatRead.RGB;
				tex.Path = filename;
				ret = tex;
			}

			return ret;
		}

		private void ReadUncompressedData()
		{
			// For example, a 64x64 image with 3 channels needs 12288 bytes. If the file is
			// shorter, ReadBytes returns fewer bytes and the rest of data stays zero.
			int length = rgbHeader.x_size * rgbHeader.y_size * rgbHeader.nr_channels;
			data = new byte[length];
			byte[] read = rgbReader.ReadBytes(length);
			Array.Copy (read, data, read.Length);
			SetPixelData ();
		}

		private RGBHeader ReadHeader()
		{
			RGBHeader ret = new RGBHeader();

			// The header fields take 2+1+1+2+2+2+2+4+4+4+80+4+404 = 512 bytes, so the stream ends
			// at byte 512 where the offset tables start.
			ret.magic                = rgbReader.ReadUInt16 ();
			ret.storage_format       = rgbReader.ReadByte ();
			ret.nr_bytes_pixel_channel = rgbReader.ReadByte ();
			ret.nr_dimensions        = rgbReader.ReadUInt16 ();
			ret.x_size               = rgbReader.ReadUInt16 ();
			ret.y_size               = rgbReader.ReadUInt16 ();
			ret.nr_channels          = rgbReader.ReadUInt16 ();
			ret.min_pixel_value       = rgbReader.ReadInt32 ();
			ret.max_pixel_value      = rgbReader.ReadInt32 ();

			// With ASCII encoding each char consumes one byte.
			rgbReader.ReadChars (4); // dummy bytes

			ret.image_name = new string (rgbReader.ReadChars (80));
			ret.colormap_id = rgbReader.ReadInt32 ();

			rgbReader.ReadChars (404);

			return ret;
		}

		private void ReadOffsetTables()
		{
			tableOffset = new List<int> ();
			tableLength = new List<int> ();

			// All offsets come first, then all lengths, each y_size * nr_channels big-endian
			// 32-bit values.
			int offsetTableLength = rgbHeader.y_size * rgbHeader.nr_channels;

			for (int i = 0; i < offsetTableLength; i++) {
				tableOffset.Add (rgbReader.ReadInt32 ());
			}

			for (int i = 0; i < offsetTableLength; i++) {
				tableLength.Add (rgbReader.ReadInt32 ());
			}
		}

		private void ReadCompressedData()
		{
			int length = rgbHeader.x_size * rgbHeader.y_size * rgbHeader.nr_channels;
			data = new byte[length];

			for (int i = 0; i < rgbHeader.y_size; i++) {
				for (int j = 0; j < rgbHeader.nr_channels; j++) {
					// The table index channel * y_size + row matches the order in which
					// ReadOffsetTables stored the entries.
					DecompressRow (rgbHeader.y_size * j + i, i, j);
				}
			}

			SetPixelData ();
		}

		private void DecompressRow(int offset, int row, int channel)
		{
			long streamLength = rgbReader.BaseStream.Length;
			int start = tableOffset [offset];
			// An offset outside the file leaves that row's bytes at zero.
			if (start < 0 || start >= streamLength) return;

			// The length is clamped between 0 and the bytes left after start. Reading seeks to an
			// absolute position, so rows can be decoded in any order.
			int rowLength = (int)Math.Min (Math.Max (tableLength [offset], 0), streamLength - start);
			rgbReader.BaseStream.Position = start;
			byte[] compressedRow = rgbReader.ReadBytes (rowLength);
			if (compressedRow.Length == 0) return;

			int totalLength = rgbHeader.x_size * rgbHeader.y_size;
			int iterator = 0;
			// For example, in a 64x64 image, channel 2, row 5 starts at 8192 + 320 = 8512.
			int pixel = totalLength * channel + row * rgbHeader.x_size;
			// Stops writes from spilling into the next row or past the buffer.
			int rowEnd = Math.Min (pixel + rgbHeader.x_size, data.Length);
			// In each control byte the low 7 bits give the run count, and a count of 0 ends the
			// row.
			int count = compressedRow [iterator] & 0x7F;

			while (count != 0) {
				// With the high bit set, the next count bytes are copied as they are; with it
				// clear, the single following byte is repeated count times.
				int copy = compressedRow [iterator] & 0x80;
				iterator++;

				if (copy == 0x80) {
					// Next copy 'count' pixels sequentially:
					for (int i = 0; i < count && iterator < compressedRow.Length && pixel < rowEnd; i++) {
						data [pixel] = compressedRow [iterator];
						iterator++;
						pixel++;
					}
				} else {
					// Pixel value = next pixel:
					if (iterator >= compressedRow.Length) break;
					byte pixelValue = compressedRow [iterator];
					iterator++;

					for (int i = 0; i < count && pixel < rowEnd; i++) {
						data [pixel] = pixelValue;
						pixel++;
					}
				}
				// Ends decoding if the data runs out before a zero count.
				if (iterator >= compressedRow.Length) break;
				count = compressedRow [iterator] & 0x7F;
			}
		}

		private void SetPixelData()
		{
			int w = rgbHeader.x_size;
			int h = rgbHeader.y_size;
			int tot = w * h;
		
			for (int i = 0; i < h; i++) {
				for (int j = 0; j < w; j++) {
					// Pixels are passed to SetPixel as (row, column).
					int index_R = i*w + j;
					int index_G = tot + i*w + j;
					int index_B = 2 * tot + i*w + j;
					int index_A = 3 * tot + i*w + j;

					// Four channels give RGBA and three give opaque RGB. Two channels mean grey
					// plus alpha, and any other count is treated as opaque grey.
					if (rgbHeader.nr_channels == 4) {
						tex.SetPixel(i, j, data[index_R], data[index_G], data[index_B], data[index_A]);
					} else if (rgbHeader.nr_channels == 3) {
						tex.SetPixel(i, j, data[index_R], data[index_G], data[index_B], 0xFF);
					} else if (rgbHeader.nr_channels == 2) {
						tex.SetPixel(i, j, data[index_R], data[index_R], data[index_R], data[index_G]);
					} else {
						tex.SetPixel(i, j, data[index_R], data[index_R], data[index_R], 0xFF);
					}
				}
			}

		}
	}
}
