using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EvviRex.Texture.Object;
using EvviRex.Interfaces.Interfaces;
using System.IO;



namespace EvviRex.TextureLoader
{
    /// <summary>
    /// Class to load .tga texture files
    /// </summary>
    public class TGALoader: ITextureLoader
    {
        /// <summary>
        /// Structure to record data from the .tga file
        /// </summary>
        private struct TGAHeader
        {
            public byte identsize; // Size of ID field that follows 18 byte header (0 usually)
            public byte colourmaptype; // Type of colour map 0=none, 1=has palette
            public byte imagetype; // Type of image 0=none,1=indexed,2=rgb,3=grey,+8=rle packed

            public short colourmapstart; // First colour map entry in palette
            public short colourmaplength; // Number of colours in palette
            public byte colourmapbits; // Number of bits per palette entry 15,16,24,32

            public short xstart; // Image x origin
            public short ystart; // Image y origin
            public short width; // Image width in pixels
            public short height; // Image height in pixels
            public byte bits; // Image bits per pixel 8,16,24,32
            public byte descriptor; // Image descriptor bits (vh flip bits)
        }

        /// <summary>
        /// Reader to read a .tga file
        /// </summary>
        BinaryReader mTGAReader = null;
        /// <summary>
        /// The TGA header data
        /// </summary>
        TGAHeader mTGAHeader;
        /// <summary>
        /// The tex image being loaded into
        /// </summary>
        TextureImage mTex = null;

        /// <summary>
        /// Free the loaded data
        /// </summary>
        public void CleanUp()
        {
            // This closes the reader from the last Read call, if one was opened.
            if (mTGAReader != null)
            {
                mTGAReader.Close();
            }
        }

        /// <summary>
        /// Validate whether this is a tga file or not
        /// </summary>
        /// <param name="filename">The filename of the file being validated</param>
        /// <returns>An enumeration of the possible validity states</returns>
        public EValidTexture Validate(string filename)
        {
            EValidTexture valid = EValidTexture.No;

            // The extension is lower-cased first, so ".TGA" and ".Tga" are accepted too.
            if(File.Exists(filename) == true &&
                Path.GetExtension(filename).ToLower() == ".tga")
            {
                valid = EValidTexture.Maybe;
            }

            return valid;
        }

        /// <summary>
        /// This will read all possible Cubemaps from a tga file
        /// </summary>
        /// <param name="filename">The filename/path of loading tga file</param>
        /// <returns>The list of possible texture read in or an empty list on failure</returns>
        public List<TextureImage> ReadCubeMap(string filename)
        {
            List<TextureImage> faces = new List<TextureImage>();
            // Only one face is ever added. Read can return null, so the list may hold a single
            // null entry rather than being empty.
            faces.Add(Read(filename));

            return faces;
        }

        /// <summary>
        /// Reads a TGA from a file
        /// </summary>
        /// <param name="filename">The filename/path of loading tga file</param>
        /// <returns>A TextureImage containing the tga data or null on failure</returns>
        public TextureImage Read(string filename)
        {
            // Validate only checks that the file exists and has a .tga extension. A Maybe result
            // still goes on to header parsing.
            if (Validate(filename) == EValidTexture.No)
                return null;

            // Open the .tga file
            mTGAReader = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read), Encoding.ASCII);

            // Read the first header
            mTGAHeader = ReadHeader();

            // Skip the image ID field and any colour map to reach the pixel data
            int colourMapBytes = mTGAHeader.colourmaptype == 1 ? (ushort)mTGAHeader.colourmaplength * ((mTGAHeader.colourmapbits + 7) / 8) : 0;
            mTGAReader.BaseStream.Seek(mTGAHeader.identsize + colourMapBytes, SeekOrigin.Current);

            // Setup the loaded tex info
            mTex = new TextureImage(mTGAHeader.width, mTGAHeader.height);
            mTex.SourceFormat = TextureFormatRead.TGA;
            mTex.Path = filename;


            // If we have trouble reading the data mark a failure and
            // throw away the image
            bool success = (mTGAHeader.imagetype & 8) == 0 && ReadTGAData(mTGAHeader.bits);

            // On an unsupported depth or run-length packed data the half-built texture is dropped, but the stream below is
            // still closed.
            if (success == false)
            {
                // Free the loaded image and pointer
                mTex = null;
            }

            // Close the stream
            mTGAReader.Close();
            
            // Return the image or null on failure
            return mTex;
        }

        /// <summary>
        /// Read the image data
        /// </summary>
        /// <param name="num_bits_pixel">The number of bits per pixel (usually takes the value of 24 or 32)</param>
        /// <returns>True if the tga data loaded successfully, false on failure</returns>
        private bool ReadTGAData(int num_bits_pixel)
        {
            byte[] pixel_data;

            // Only 24 and 32 bits per pixel are handled. Any other depth returns false, which Read
            // turns into a null texture.
            if (num_bits_pixel == 24) // Process if the image is R8G8B8 format
            {
                pixel_data = new byte[3];

                // The first file row is the bottom row (row 0), or the top row when descriptor
                // bit 5 (top origin) is set. SetPixel takes the row first and the column second.
                for (int y = 0; y < mTGAHeader.height; y++)
                {
                    for (int x = 0; x < mTGAHeader.width; x++)
                    {
                        pixel_data = mTGAReader.ReadBytes(3);
                        // TGA stores each 24-bit pixel as blue, green, red, so bytes 2,1,0 are
                        // passed to SetPixel as red, green, blue. Alpha is set to 0xFF so the
                        // pixel is fully opaque.
                        mTex.SetPixel((mTGAHeader.descriptor & 0x20) != 0 ? mTGAHeader.height - 1 - y : y, x, pixel_data[2], pixel_data[1], pixel_data[0], 0xFF);
                    }
                }

                return true;
            }
            else if (num_bits_pixel == 32) // Process if the image is A8R8G8B8 format
            {
                pixel_data = new byte[4];

                for (int y = 0; y < mTGAHeader.height; y++)
                {
                    for (int x = 0; x < mTGAHeader.width; x++)
                    {
                        pixel_data = mTGAReader.ReadBytes(4);
                        // A 32-bit pixel is stored as blue, green, red, alpha. The colour bytes
                        // are swapped as for 24-bit, and byte 3 is kept as alpha.
                        mTex.SetPixel((mTGAHeader.descriptor & 0x20) != 0 ? mTGAHeader.height - 1 - y : y, x, pixel_data[2], pixel_data[1], pixel_data[0], pixel_data[3]);
                    }
                }

                return true;
            }

            // All other bit depths are not supported
            return false;
        }
        
        /// <summary>
        /// Read in a TGA header
        /// </summary>
        /// <returns>The header data</returns>
        private TGAHeader ReadHeader()
        {
            // Fields are read in file order, little-endian as BinaryReader reads them, which adds
            // up to the 18-byte header (3+5+10). The ID field and colour map are skipped straight after, so the order
            // and sizes here must not change.
            TGAHeader header = new TGAHeader
            {
                identsize = mTGAReader.ReadByte(),
                colourmaptype = mTGAReader.ReadByte(),
                imagetype = mTGAReader.ReadByte(),
                colourmapstart = mTGAReader.ReadInt16(),
                colourmaplength = mTGAReader.ReadInt16(),
                colourmapbits = mTGAReader.ReadByte(),
                xstart = mTGAReader.ReadInt16(),
                ystart = mTGAReader.ReadInt16(),
                width = mTGAReader.ReadInt16(),
                height = mTGAReader.ReadInt16(),
                bits = mTGAReader.ReadByte(),
                descriptor = mTGAReader.ReadByte()
            };

            return header;
        }
    }
}
