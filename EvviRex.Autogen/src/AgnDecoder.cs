/*
 * Reads an autogen tile file into a new AgnTile, taking LOD and variant from the file name and the
 * placed objects and density settings from the binary body. Decode picks one of two layouts from
 * the first 12 bytes: a RIFF "AGNX" file is walked chunk by chunk through ParseAGN, and anything
 * else is rewound and read as the fixed FS2004 sequence through ParseAGN9. Every reader shares the
 * binReader and tile fields set by Decode, so they are only valid during a Decode call. The
 * Decode* flags filter which object kinds are added, but every record is still read so the stream
 * stays aligned.
 */
using System;
using System.IO;
using System.Text;
using EvviRex.Geometry;
using EvviRex.Utils;
using EvviRex.Utils.FS;

namespace EvviRex.Autogen
{
	public class AgnDecoder
	{
		private BinaryReader binReader;
		private AgnTile tile;
		public bool DecodeGenBuild { get; set; }
		public bool DecodeLibObj { get; set; }
		public bool DecodeRectVeg { get; set; }
		public bool DecodePolyVeg { get; set; }
		public bool DecodePolyBuild { get; set; }
		public bool DecodeRowHouse { get; set; }

		public AgnDecoder()
		{
			DecodeGenBuild = true;
			DecodeLibObj = true;
			DecodeRectVeg = true;
			DecodePolyVeg = true;
			DecodePolyBuild = true;
			DecodeRowHouse = true;
		}

		/// <summary>
		/// Returns a new tile on every call. Any exception, including a short file or a bad name,
		/// ends parsing but still returns the partly filled tile, and the finally block closes the
		/// reader.
		/// </summary>
		public AgnTile Decode(string filename)
		{
			tile = new AgnTile();

			try
			{
				// This runs inside the try, so an empty file name (whose Substring(-1) throws)
				// only leaves the tile empty.
				SetLODAndVariantFromFilename(tile, filename);

				// The reader uses ASCII, so each ReadChars(n) below consumes exactly n bytes.
				binReader = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read), Encoding.ASCII);

				// check for RIFF header
				string typeOfFile = new string(binReader.ReadChars(4));
				binReader.ReadInt32(); // filesize-8
				string type = new string(binReader.ReadChars(4));
				if (typeOfFile == "RIFF" && type == "AGNX")
				{
					ParseAGN();
					tile.FsVersion = FsVersion.MSFS2020;
				}
				else
				{
					// AGN 9
					binReader.BaseStream.Position = 0;
					// The legacy layout has no header, so the 12 bytes just read are part of its
					// data and must be read again.
					ParseAGN9();
					tile.FsVersion = FsVersion.FS2004;
				}
			}
			catch
			{
				// Silently catch all exceptions
			}
			finally
			{
				binReader?.Close();
			}

			return tile;
		}

		/// <summary>
		/// Example: "ABCDAN3.agn" becomes "abcdan3". Its last char "3" is hex, so Variant = 3, and
		/// the first "an" is at index 4, so LOD = "abcd". If the last char is not hex, Variant
		/// keeps its prior value.
		/// </summary>
		private static void SetLODAndVariantFromFilename(AgnTile tile, string filename)
		{
			// Setting the LOD and Variant
			string justfilename = Path.GetFileNameWithoutExtension(filename)
				.ToLower();
			int endfilename = justfilename.Length;
			string variant = justfilename.Substring(endfilename - 1);
			if (IsHex.OnlyHexInString(variant))
			{
				tile.Variant = int.Parse(variant, System.Globalization.NumberStyles.HexNumber);
			}

			int findanindex = justfilename.IndexOf("an");
			if (findanindex == -1)
			{
				tile.LOD = "unspecified";
			}
			else
			{
				tile.LOD = justfilename.Substring(0, findanindex);
			}
		}

		/// <summary>
		/// The order of reads matches AgnEncoder9.Encode. The skipped float is the vegetation area
		/// that the encoder writes, and the int after the vegetation records is a flag: 0 ends the
		/// file, and any other value means a row-house texture, row houses and library object
		/// groups follow.
		/// </summary>
		private void ParseAGN9()
		{
			ReadBuildingSettings9();
			int numHouses = binReader.ReadInt32();
			int numVegetation = binReader.ReadInt32();
			binReader.ReadSingle();

			int textureLength = binReader.ReadInt32();
			if (textureLength > 0)
			{
				tile.GenericBuildingTexture = new string(binReader.ReadChars(textureLength));
			}

			ReadVegetationSettings9();
			ReadBuildings9(numHouses);
			ReadVegetation9(numVegetation);

			if (binReader.ReadInt32() != 0)
			{
				// Padding
				int textLength = binReader.ReadInt32();
				if (textLength > 0)
				{
					tile.RowHouseTexture = new string(binReader.ReadChars(textLength));
				}

				int numRowHouses = binReader.ReadInt32();
				ReadRowHouses9(numRowHouses);

				int numGuid = binReader.ReadInt32(); // roadside objects
				ReadLibraryObject9(numGuid);
			}
		}

		private void ReadBuildingSettings9()
		{
			// Stored as twentieths: 10 becomes 0.5.
			tile.Percentage12Floor = Convert.ToDouble(binReader.ReadInt32()) / 20d;
			tile.Percentage35Floor = Convert.ToDouble(binReader.ReadInt32()) / 20d;
			tile.Percentage68Floor = Convert.ToDouble(binReader.ReadInt32()) / 20d;
			tile.Percentage912Floor = Convert.ToDouble(binReader.ReadInt32()) / 20d;
		}

		private void ReadVegetationSettings9()
		{
			tile.VegetationClass1 = binReader.ReadInt32();
			tile.VegetationClass2 = binReader.ReadInt32();
			// In this layout the two vegetation ratios are hundredths (50 becomes 0.5), unlike the
			// twentieths used by the VGRD chunk.
			tile.PercentageVegetationClass1 = Convert.ToDouble(binReader.ReadInt32()) / 100d;
			tile.MaximumVegetationDensity = Convert.ToDouble(binReader.ReadInt32()) / 100d;
			tile.VegetationClass1MinHeight = binReader.ReadSingle();
			tile.VegetationClass1MaxHeight = binReader.ReadSingle();
			tile.VegetationClass2MinHeight = binReader.ReadSingle();
			tile.VegetationClass2MaxHeight = binReader.ReadSingle();
		}

		/// <summary>
		/// Each group is a 16-byte GUID, an int count and count records of 24 bytes, and every
		/// object in the group shares the GUID.
		/// </summary>
		private void ReadLibraryObject9(int numGuid)
		{
			for (int i = 0; i < numGuid; i++)
			{
				Guid guid = new Guid(binReader.ReadBytes(16));
				int numObjects = binReader.ReadInt32();
				for (int j = 0; j < numObjects; j++)
				{
					var o = new AgnLibraryObject();
					o.GUID = guid;
					o.Position = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0);
					o.Direction = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0);
					o.Offset = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0);
					// The record has already been read, so skipping the add keeps the stream
					// aligned.
					if (DecodeLibObj)
					{
						tile.AddObject(o);
					}
				}
			}
		}

		private void ReadRowHouses9(int numRowHouses)
		{
			for (int i = 0; i < numRowHouses; i++)
			{
				var rh = new AgnRowHouse();
				rh.Position = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0);
				rh.Direction = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0);
				rh.Offset = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0);
				if (DecodeRowHouse)
				{
					tile.AddObject(rh);
				}
			}
		}

		/// <summary>
		/// Each record is 16 bytes, position and size only, with no direction or GUID.
		/// </summary>
		private void ReadVegetation9(int numVegetation)
		{
			for (int i = 0; i < numVegetation; i++)
			{
				var rv = new AgnRectangularVegetation();
				rv.Position = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0);
				rv.Offset = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0);
				if (DecodeRectVeg)
				{
					tile.AddObject(rv);
				}
			}
		}

		private void ReadBuildings9(int numHouses)
		{
			for (int i = 0; i < numHouses; i++)
			{
				var gb = new AgnGenericBuilding()
				{
					Position = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0),
					Direction = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0),
					Offset = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0)
				};
				if (DecodeGenBuild)
				{
					tile.AddObject(gb);
				}
			}
		}

		/// <summary>
		/// Loops while more than 8 bytes remain after the current position. Names in the empty case
		/// list have their size read but their body not skipped, so the bytes after their header
		/// are read as further chunks. Unknown chunks are skipped whole by their size.
		/// </summary>
		private void ParseAGN()
		{
			while (binReader.BaseStream.Position + 8 < binReader.BaseStream.Length)
			{
				string chunkName = new string(binReader.ReadChars(4));
				int size = binReader.ReadInt32();
				switch (chunkName)
				{
					case "VERS":
						// VERS, GBDD and VGRD ignore the size and read a fixed 4, 16 and 32 bytes.
						ReadVERS();
						break;
					case "GBDD":
						ReadGBDD();
						break;
					case "GBLR":
						ReadGBLR(size);
						break;
					case "VGRE":
						ReadVGRE(size);
						break;
					case "PRDE":
						ReadPRDE(size);
						break;
					case "ROWH":
						ReadROWH(size);
						break;
					case "PBDE":
						ReadPDBE(size);
						break;
					case "A2GE":
						ReadA2GE(size);
						break;
					case "GBTE":
						ReadGBTE(size);
						break;
					case "RHTE":
						ReadRHTE(size);
						break;
					case "VGRD":
						ReadVGRD();
						break;
					case "VGRO":
						ReadVGRO(size);
						break;
					case "GBLD":
					case "VGRG":
					case "PREG":
					case "PBLD":
					case "AGN2":
						break;
					default:
						Console.WriteLine(@"# Unsupported section {0}, skipping!", chunkName);
						binReader.ReadBytes(size);
						break;
				}
			}
		}

		/// <summary>
		/// Records are 16 bytes with no leading GUID, so count is length / 16, truncated: a length
		/// of 32 gives 2 records.
		/// </summary>
		private void ReadVGRO(int length)
		{
			int count = length / 16;
			for (int i = 0; i < count; i++)
			{
				var o = new AgnRectangularVegetation();
				o.Position = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0);
				o.Offset = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0);
				if (DecodeRectVeg)
				{
					tile.AddObject(o);
				}
			}
		}

		private void ReadVGRD()
		{
			tile.VegetationClass1 = binReader.ReadInt32();
			tile.VegetationClass2 = binReader.ReadInt32();
			// Twentieths here: 10 becomes 0.5.
			tile.PercentageVegetationClass1 = Convert.ToDouble(binReader.ReadInt32()) / 20d;
			tile.MaximumVegetationDensity = (double)binReader.ReadInt32() / 20d;
			tile.VegetationClass1MinHeight = binReader.ReadSingle();
			tile.VegetationClass1MaxHeight = binReader.ReadSingle();
			tile.VegetationClass2MinHeight = binReader.ReadSingle();
			tile.VegetationClass2MaxHeight = binReader.ReadSingle();
		}

		private void ReadRHTE(int length)
		{
			// Trim removes NUL characters from both ends of the fixed-size field.
			tile.RowHouseTexture = new string(binReader.ReadChars(length)).Trim('\0');
		}

		private void ReadGBTE(int length)
		{
			tile.GenericBuildingTexture = new string(binReader.ReadChars(length)).Trim('\0');
		}

		private void ReadA2GE(int length)
		{
			var guid = new Guid(binReader.ReadBytes(16));
			// A 16-byte GUID precedes 24-byte records: a length of 88 gives (88 - 16) / 24 = 3
			// objects.
			int count = (length - 16) / 24;

			for (int i = 0; i < count; i++)
			{
				var o = new AgnLibraryObject();
				o.GUID = guid;
				o.Position = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0);
				o.Direction = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0);
				o.Offset = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0);
				if (DecodeLibObj)
				{
					tile.AddObject(o);
				}
			}
		}

		private void ReadPDBE(int length)
		{
			// The chunk end is taken before the GUID is read. Records vary in length, so the loop
			// runs until the stream reaches this end instead of counting records.
			long endOfChunk = binReader.BaseStream.Position + length;
			var guid = new Guid(binReader.ReadBytes(16));
			while (binReader.BaseStream.Position < endOfChunk)
			{
				var pb = new AgnPolyBuilding();
				pb.GUID = guid;
				// Only the value 1 sets Closed. Each record is a closed flag, an extrusion float,
				// a vertex count and 8 bytes per vertex.
				pb.Closed = binReader.ReadInt32() == 1;
				pb.ExtrusionDepth = binReader.ReadSingle();
				int numVertices = binReader.ReadInt32();
				for (int i = 0; i < numVertices; i++)
				{
					pb.AddVertex(new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0));
				}
				if (DecodePolyBuild)
				{
					tile.AddObject(pb);
				}
			}
		}

		private void ReadROWH(int length)
		{
			// No GUID prefix, so count is length / 24.
			int count = length / 24;
			for (int i = 0; i < count; i++)
			{
				var ro = new AgnRowHouse();
				ro.Position = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0);
				ro.Direction = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0);
				ro.Offset = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0);
				if (DecodeRowHouse)
				{
					tile.AddObject(ro);
				}
			}
		}

		private void ReadPRDE(int length)
		{
			// The records have variable length (vertex count plus 8 bytes per vertex), so the loop
			// stops at the chunk end computed before the GUID.
			long endOfChunk = binReader.BaseStream.Position + length;
			var guid = new Guid(binReader.ReadBytes(16));
			while (binReader.BaseStream.Position < endOfChunk)
			{
				var pv = new AgnPolyVegetation();
				pv.GUID = guid;

				int numVertices = binReader.ReadInt32();
				for (int i = 0; i < numVertices; i++)
				{
					pv.AddVertex(new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0));
				}
				if (DecodePolyVeg)
				{
					tile.AddObject(pv);
				}
			}
		}

		private void ReadVGRE(int length)
		{
			var guid = new Guid(binReader.ReadBytes(16));
			// A 16-byte GUID, then 16-byte records: a length of 48 gives 2.
			int count = (length - 16) / 16;

			for (int i = 0; i < count; i++)
			{
				var o = new AgnRectangularVegetation();
				o.GUID = guid;
				o.Position = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0);
				o.Offset = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0);
				if (DecodeRectVeg)
				{
					tile.AddObject(o);
				}
			}
		}

		private void ReadGBLR(int length)
		{
			var guid = new Guid(binReader.ReadBytes(16));
			// A 16-byte GUID, then 24-byte records of position, direction and offset.
			int count = (length - 16) / 24;

			for (int i = 0; i < count; i++)
			{
				var o = new AgnGenericBuilding();
				o.GUID = guid;
				o.Position = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0);
				o.Direction = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0);
				o.Offset = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), 0);
				if (DecodeGenBuild)
				{
					tile.AddObject(o);
				}
			}
		}

		private void ReadGBDD()
		{
			tile.Percentage12Floor = (double)binReader.ReadInt32() / 20d;
			tile.Percentage35Floor = (double)binReader.ReadInt32() / 20d;
			tile.Percentage68Floor = (double)binReader.ReadInt32() / 20d;
			tile.Percentage912Floor = (double)binReader.ReadInt32() / 20d;
		}

		private void ReadVERS()
		{
			// The 4-byte value is consumed only to advance the stream.
			binReader.ReadUInt32();
		}
	}
}
