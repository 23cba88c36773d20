/*
 * Saves a texture as a planar image file: Write opens the file into the shared rgbWriter field,
 * then WriteHeader and WriteData write through it in that order before the file is closed.
 */
using EvviRex.TextureObject;
using EvviRex.Utils;
using System.Text;

namespace EvviRex.TextureWriter
{
	internal class RGBWriter : ITextureWriter
	{
		/// <summary>
		/// Replaced by each Write call; the private helpers expect it to be open already.
		/// </summary>
		private BigEndianBinaryWriter rgbWriter;

		public TextureFormatWrite[] Extension()
		{
			return new TextureFormatWrite[]
			{
				TextureFormatWrite.RGB
			};
		}

		public bool WriterReady()
		{
			return true;
		}

		public void Write(TextureImage tex, string filename, TextureFormatWrite format)
		{
			// FileMode.Create overwrites any existing file of the same name.
			this.rgbWriter = new BigEndianBinaryWriter(System.IO.File.Open(filename, System.IO.FileMode.Create), new ASCIIEncoding());
			this.WriteHeader(tex.Size.Width, tex.Size.Height, tex.HasAlphaChannel());
			this.WriteData(tex);
			this.rgbWriter.Close();
		}

		private void WriteData(TextureImage tex)
		{
			int num = 3;
			if (tex.HasAlphaChannel())
			{
				num = 4;
			}
			// Maps each plane to a byte offset within a 4-byte source pixel, so plane 0 reads
			// offset 2 and plane 3 reads offset 3.
			int[] array = new int[]
			{
				2,
				1,
				0,
				3
			};
			// Planes are outermost, so every value of one channel is written before the next
			// channel starts.
			for (int i = 0; i < num; i++)
			{
				for (int j = 0; j < tex.Size.Height; j++)
				{
					for (int k = 0; k < tex.Size.Width; k++)
					{
						// Example: width 10, plane 0, row 1, column 2 reads index 1*10*4 + 2*4 + 2
						// = 50.
						this.rgbWriter.Write(tex.Data[j * tex.Size.Width * 4 + k * 4 + array[i]]);
					}
				}
			}
		}

		private void WriteHeader(int width, int height, bool alpha)
		{
			this.rgbWriter.Write((short)474);
			this.rgbWriter.Write((byte)0);
			this.rgbWriter.Write((byte)1);
			this.rgbWriter.Write((ushort)3);
			this.rgbWriter.Write((ushort)width);
			this.rgbWriter.Write((ushort)height);
			// This channel count matches the number of planes WriteData writes.
			if (alpha)
			{
				this.rgbWriter.Write((ushort)4);
			}
			else
			{
				this.rgbWriter.Write((ushort)3);
			}
			this.rgbWriter.Write(0);
			this.rgbWriter.Write(255);
			this.rgbWriter.Write(0);
			for (int i = 0; i < 80; i++)
			{
				this.rgbWriter.Write((byte)0);
			}
			this.rgbWriter.Write(0);
			for (int i = 0; i < 404; i++)
			{
				this.rgbWriter.Write((byte)0);
			}
		}
	}
}
