/*
 * Writes an AgnTile in the FS2004 layout that AgnDecoder.ParseAGN9 reads back, into a file named
 * from the tile's LOD and variant. Encode sets the shared tile and binWriter fields, then writes
 * the header, generic buildings, rectangular vegetation, the optional row-house and library-object
 * section, and 24 zero bytes. Only those four object kinds are fetched from the tile, so polygon
 * objects are not written. Coordinates are narrowed from the vector components to 4-byte floats.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvviRex.Utils;
using EvviRex.Utils.FS;

namespace EvviRex.Autogen
{
	public class AgnEncoder9
	{
		private BinaryWriter binWriter;
		private AgnTile tile;

		/// <summary>
		/// Returns false, writing nothing, only when the target file is reported locked for
		/// writing.
		/// </summary>
		public bool Encode(AgnTile autogenTile, string outputFolder)
		{
			tile = autogenTile;
			if (!OpenOutputStream(outputFolder))
			{
				return false;
			}

			List<AgnObject> houses = tile.GetObjects<AgnGenericBuilding>();
			List<AgnObject> vegetation = tile.GetObjects<AgnRectangularVegetation>();
			List<AgnObject> rowHouses = tile.GetObjects<AgnRowHouse>();
			List<AgnObject> objects = tile.GetObjects<AgnLibraryObject>();

			WriteHeader(houses.Count, vegetation.Count);
			WriteHouses(houses);
			WriteVegetation(vegetation);
			WriteFS2004Header(rowHouses, objects);
			WritePadding();
			binWriter.Close();

			return true;
		}

		private void WritePadding()
		{
			// The trailing 24 zero bytes come after everything the decoder reads.
			for (int i = 0; i < 24; i++)
			{
				binWriter.Write((byte)0);
			}
		}

		private void WriteFS2004Header(List<AgnObject> rowHouses, List<AgnObject> objects)
		{
			// The first int is the flag that the decoder tests: nonzero means the texture, row
			// houses and library groups follow, and 0 ends the data.
			if (rowHouses.Count > 0 || objects.Count > 0)
			{
				binWriter.Write(1985229328); // Padding!?... whatever this is used for in FS2004
				// "Default" is written as length 0, so on reading, RowHouseTexture is not set.
				// Length counts chars, which equals bytes only for ASCII names, because the
				// decoder reads ASCII.
				if (tile.RowHouseTexture != "Default")
				{
					binWriter.Write(tile.RowHouseTexture.Length);
					binWriter.Write(tile.RowHouseTexture.ToCharArray());
				}
				else
				{
					binWriter.Write(0);
				}
				WriteRowHouses(rowHouses);
				WriteLibraryObjects(objects);
			}
			else
			{
				binWriter.Write(0);
			}
		}

		private void WriteVegetation(List<AgnObject> vegetation)
		{
			// 16 bytes per item, in the same order that ReadVegetation9 reads them.
			foreach (AgnRectangularVegetation rv in vegetation)
			{
				binWriter.Write(Convert.ToSingle(rv.Position.X));
				binWriter.Write(Convert.ToSingle(rv.Position.Y));
				binWriter.Write(Convert.ToSingle(rv.Offset.X));
				binWriter.Write(Convert.ToSingle(rv.Offset.Y));
			}
		}

		private void WriteHouses(List<AgnObject> houses)
		{
			foreach (AgnGenericBuilding gb in houses)
			{
				binWriter.Write(Convert.ToSingle(gb.Position.X));
				binWriter.Write(Convert.ToSingle(gb.Position.Y));
				binWriter.Write(Convert.ToSingle(gb.Direction.X));
				binWriter.Write(Convert.ToSingle(gb.Direction.Y));
				binWriter.Write(Convert.ToSingle(gb.Offset.X));
				binWriter.Write(Convert.ToSingle(gb.Offset.Y));
			}
		}

		private void WriteLibraryObjects(List<AgnObject> objects)
		{
			// Groups are written as GUID bytes, count and 24-byte records, which is the layout
			// ReadLibraryObject9 expects.
			Dictionary<Guid, List<AgnObject>> agnObjects = SplitByGUID(objects);

			binWriter.Write(agnObjects.Count);
			foreach (KeyValuePair<Guid, List<AgnObject>> entry in agnObjects)
			{
				binWriter.Write(entry.Key.ToByteArray());
				binWriter.Write(entry.Value.Count);
				foreach (var o in entry.Value)
				{
					AgnLibraryObject a = (AgnLibraryObject)o;
					binWriter.Write(Convert.ToSingle(a.Position.X));
					binWriter.Write(Convert.ToSingle(a.Position.Y));
					binWriter.Write(Convert.ToSingle(a.Direction.X));
					binWriter.Write(Convert.ToSingle(a.Direction.Y));
					binWriter.Write(Convert.ToSingle(a.Offset.X));
					binWriter.Write(Convert.ToSingle(a.Offset.Y));
				}
			}
		}

		private void WriteRowHouses(List<AgnObject> rowHouses)
		{
			binWriter.Write(rowHouses.Count);
			foreach (AgnRowHouse rh in rowHouses)
			{
				binWriter.Write(Convert.ToSingle(rh.Position.X));
				binWriter.Write(Convert.ToSingle(rh.Position.Y));
				binWriter.Write(Convert.ToSingle(rh.Direction.X));
				binWriter.Write(Convert.ToSingle(rh.Direction.Y));
				binWriter.Write(Convert.ToSingle(rh.Offset.X));
				binWriter.Write(Convert.ToSingle(rh.Offset.Y));
			}
		}

		private void WriteHeader(int numHouses, int numVegetation)
		{
			// Percentages become twentieths, rounded by Convert.ToInt32 to the nearest value with
			// ties to even: 0.125 * 20 = 2.5 is written as 2.
			binWriter.Write(Convert.ToInt32(tile.Percentage12Floor * 20d));
			binWriter.Write(Convert.ToInt32(tile.Percentage35Floor * 20d));
			binWriter.Write(Convert.ToInt32(tile.Percentage68Floor * 20d));
			binWriter.Write(Convert.ToInt32(tile.Percentage912Floor * 20d));
			binWriter.Write(Convert.ToInt32(numHouses));
			binWriter.Write(Convert.ToInt32(numVegetation));
			// The decoder reads and discards this float.
			binWriter.Write(Convert.ToSingle(CalculateVegetationArea()));

			if (tile.GenericBuildingTexture != "Default")
			{
				binWriter.Write(tile.GenericBuildingTexture.Length);
				binWriter.Write(tile.GenericBuildingTexture.ToCharArray());
			}
			else
			{
				binWriter.Write(0);
			}
			binWriter.Write(tile.VegetationClass1);
			binWriter.Write(tile.VegetationClass2);
			// Vegetation ratios become hundredths here, matching ReadVegetationSettings9.
			binWriter.Write(Convert.ToInt32(tile.PercentageVegetationClass1 * 100d));
			binWriter.Write(Convert.ToInt32(tile.MaximumVegetationDensity * 100d));
			binWriter.Write(Convert.ToSingle(tile.VegetationClass1MinHeight));
			binWriter.Write(Convert.ToSingle(tile.VegetationClass1MaxHeight));
			binWriter.Write(Convert.ToSingle(tile.VegetationClass2MinHeight));
			binWriter.Write(Convert.ToSingle(tile.VegetationClass2MaxHeight));
		}

		/// <summary>
		/// Sums width times height of each rectangle: offsets (10, 20) and (5, 4) give 200 + 20 =
		/// 220.
		/// </summary>
		private double CalculateVegetationArea()
		{
			List<AgnObject> vegetation = tile.GetObjects<AgnRectangularVegetation>();
			double combinedArea = 0;
			foreach (AgnRectangularVegetation v in vegetation)
			{
				combinedArea += v.Offset.X * v.Offset.Y;
			}
			return combinedArea;
		}

		private bool OpenOutputStream(string outputFolder)
		{
			string filename;
			// This is the inverse of the decoder's name parsing: LOD "abcd" with Variant 11 gives
			// "abcdanb.agn", and a negative Variant gives "abcdan.agn".
			if (tile.Variant > -1)
			{
				// ReSharper disable once RedundantStringFormatCall
				filename = string.Format("{0}an{1}.agn", tile.LOD, tile.Variant.ToString("x"));
			}
			else
			{
				// ReSharper disable once RedundantStringFormatCall
				filename = string.Format("{0}an.agn", tile.LOD);
			}

			string filepath = $"{outputFolder}\\{filename}";
			if (FileLocked.IsFileLocked(filepath, FileAccess.Write))
			{
				return false;
			}

			// FileMode.Create overwrites any existing file.
			binWriter = new BinaryWriter(File.Open(filepath, FileMode.Create));
			return true;
		}

		/// <summary>
		/// Objects keep their input order within each GUID list. The group order is whatever the
		/// Dictionary enumeration yields.
		/// </summary>
		private static Dictionary<Guid, List<AgnObject>> SplitByGUID(List<AgnObject> objects)
		{
			var split = new Dictionary<Guid, List<AgnObject>>();
			foreach (var o in objects)
			{
				if (!split.ContainsKey(o.GUID))
				{
					split.Add(o.GUID, []);
				}
				split[o.GUID].Add(o);
			}

			return split;
		}
	}
}
