using System;
using System.IO;
using System.Text;
using EvviRex.TextureObject;
using EvviRex.Utils;
using EvviRex.FSUtils;


//Loads an .r8 file as a texture coloured through the fs5 palette
namespace EvviRex.TextureLoader
{
	public class R8Loader : ITextureLoader
	{
		private int mWidth, mHeight;
		private BinaryReader mR8Reader;
		private TextureImage mTex;

		public void CleanUp()
		{
			//Maybe garbage collection is enough...
			if (mR8Reader != null) {
				mR8Reader.Close ();
			}
		}

		public EValidTexture Validate(string filename)
		{
			EValidTexture ret = EValidTexture.No;

			if (File.Exists(filename)) {
				mR8Reader = new BinaryReader (File.Open (filename, FileMode.Open, FileAccess.Read), Encoding.ASCII);
				// The file holds one byte per pixel of a square image, so the side is the square
				// root of the length; a 65536-byte file gives 256.
				int side = (int)Math.Sqrt (mR8Reader.BaseStream.Length);
				// Only the size is checked, hence Maybe rather than Yes; an empty file gives side
				// 0, which also passes.
				if ((side & (side - 1)) == 0) ret = EValidTexture.Maybe;	//checks whether the side length is a power of 2
				mR8Reader.Close ();
			}

			return ret;
		}

		public TextureImage Read(string filename)
		{
			TextureImage ret = null;

			if (Validate (filename) != EValidTexture.No) {
				mR8Reader = new BinaryReader (File.Open (filename, FileMode.Open, FileAccess.Read), Encoding.ASCII);
				mWidth = (int)Math.Sqrt (mR8Reader.BaseStream.Length);
				mHeight = mWidth;
				mTex = new TextureImage (mWidth, mHeight);
				mTex.ColorDepthBit = 8;

				ReadR8Data ();

				mR8Reader.Close ();

				mTex.SourceFormat = TextureFormatRead.R8;
				mTex.Path = filename;
				ret = mTex;
			}

			return ret;
		}

		private void ReadR8Data()
		{
			for (int i = 0; i < mHeight; i++) {
				for (int j = 0; j < mWidth; j++) {
					// Each byte indexes the fs5 palette, three entries per colour: index 10 reads
					// entries 30, 31 and 32.
					int colorIndex = mR8Reader.ReadByte ();
					mTex.SetPixel (i, j, FSUtilsResource.fs5 [colorIndex * 3], FSUtilsResource.fs5 [colorIndex * 3 + 1], FSUtilsResource.fs5 [colorIndex * 3 + 2], 0xFF);	//remember fs5 is in the range 0-255 no need for conversion to bytes
				}
			}
		}
	}
}
