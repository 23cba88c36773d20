using System;
using System.Collections.Generic;
using System.IO;
using EvviRex.Utils;

namespace EvviRex.Autogen
{
	// This class encodes the AGN data for a whole tile.

	// Encoded data consists of Riff Sections. Each Riff Section starts with the marker RIFF, followed by 4 bytes of size information
	// and then the marker type, e.g. VGRD.
	//
	// Then follows the Riff Section content. For more details, see function RiffSection.AddContent.
    
	public class AgnEncoderX
	{
		/// <summary>
		/// Builds all sections in memory first, so nothing is written and no file is created when
		/// the output file is locked. Returns false only in that case; the writer is closed on
		/// success only.
		/// </summary>
		public bool Encode(AgnTile autogenTile, string outputFolder)
		{
			tile = autogenTile;
			BuildSections();

			if (!OpenOutputStream(outputFolder))
			{
				return false;
			}

			WriteFile();

			binWriter.Close();
			return true;
		}

		private void WriteFile()
		{
			// Sum of the full on-disk length of every section, as reported by RiffSection.Length.
			int length = 0;
			foreach (RiffSection sec in sections) {
				length += sec.Length;
			}
			// ToCharArray writes the four ASCII bytes without the length prefix
			// BinaryWriter.Write(string) would add.
			binWriter.Write("RIFF".ToCharArray());
			// The size field counts everything after itself: the 4-byte "AGNX" marker plus all
			// sections. With sections of 20 and 36 bytes the value written is 60.
			binWriter.Write(length + 4);
			binWriter.Write("AGNX".ToCharArray());
			foreach (RiffSection sec in sections) {
				sec.WriteToStream(binWriter);
			}
		}

		bool OpenOutputStream(string outputFolder)
		{
			string fileName;
			// A negative Variant means no variant suffix. Otherwise the variant is written in
			// lowercase hex, so LOD "0" with variant 10 gives "0ana.agn".
			if (tile.Variant > -1) {
				fileName = $"{tile.LOD}an{tile.Variant:x}.agn";
			} else {
				fileName = $"{tile.LOD}an.agn";
			}
			var outputFileName = System.IO.Path.Combine(outputFolder, fileName);
			// Gives up instead of throwing when another process holds the file; Encode then
			// returns false.
			if (FileLocked.IsFileLocked(outputFileName, FileAccess.Write)) {
				return false;
			}

			// FileMode.Create truncates an existing file, so a shorter tile never leaves stale
			// bytes behind.
			binWriter = new BinaryWriter(File.Open(outputFileName, FileMode.Create));
			return true;
		}

		void BuildSections()
		{
			// Sections are written in the order added here, so the order of these calls is the
			// order in the file. VERS is always first, and GBDD is always present even for an
			// empty tile.
			sections = new List<RiffSection>();

			AddVersionSection();

			AddTextureInformation();
			AddBuildingInformation();
			AddVegetationDefFS9Section();

			AddGenericBuildingSection();
			AddRectangularVegetationSection();
			AddRowHouseSection();
			AddLibraryObjectSection();
			AddPolyBuildingSection();
			AddPolyVegetationSection();
			AddRectangularVegetationFS9Section();
		}

		/// <summary>
		/// RiffSection VGRD:
		/// Description: VeGetation Rectangle Definition. Obsolete after FS9. References to BGL files are replaced
		/// with GUIDs; the declaration section for AGNX version FS2004 uses tokens from the BGL file (&lt; &quot; &gt; etc.)
		/// Some renderers may need this as a fallback for missing asset libraries.
		/// </summary>
		void AddVegetationDefFS9Section()
		{
			// Only vegetation without a GUID goes to the FS9 sections; rectangles with a GUID go
			// to VGRG instead, so every rectangle ends up in exactly one of the two.
			var rects = new List<AgnObject>();
			foreach (var obj in tile.GetObjects<AgnRectangularVegetation>()) {
				if (obj.GUID == Guid.Empty) {
					rects.Add(obj);
				}
			}

			// no content unless there is rectangular vegetation with no GUID
			if (rects.Count > 0) {
				var riffsection = new RiffSection("VGRD");
				sections.Add(riffsection);
				riffsection.AddContent(tile.VegetationClass1);
				riffsection.AddContent(tile.VegetationClass2);
				// Fractions are stored as integers in steps of 1/20, so 0.5 becomes 10.
				// Convert.ToInt32 rounds half to even, so 0.125 * 20 = 2.5 becomes 2.
				riffsection.AddContent(Convert.ToInt32(tile.PercentageVegetationClass1 * 20));
				riffsection.AddContent(Convert.ToInt32(tile.MaximumVegetationDensity * 20));
				riffsection.AddContent(tile.VegetationClass1MinHeight);
				riffsection.AddContent(tile.VegetationClass1MaxHeight);
				riffsection.AddContent(tile.VegetationClass2MinHeight);
				riffsection.AddContent(tile.VegetationClass2MaxHeight);
			}
		}

		/// <summary>
		/// RiffSection VGRO:
		/// Description: VeGetation Rectangle definitiOns. Obsolete after FS9. References to BGL files are replaced with GUIDs; the
		/// declaration section for AGNX version FS2004 uses tokens from the BGL file (&lt; &quot; &gt; etc.) Some renderers may need
		/// this as a fallback for missing asset libraries. This section holds the actual group.
		/// </summary>
		void AddRectangularVegetationFS9Section()
		{
			var rects = new List<AgnObject>();
			foreach (var obj in tile.GetObjects<AgnRectangularVegetation>()) {
				if (obj.GUID == Guid.Empty) {
					rects.Add(obj);
				}
			}

			// no content unless there is rectangular vegetation with no GUID
			if (rects.Count > 0) {
				RiffSection riffsection = new RiffSection("VGRO");
				sections.Add(riffsection);
				foreach (AgnObject obj in rects) {
					var rect = obj as AgnRectangularVegetation;
					riffsection.AddContent(rect.Position.X);
					riffsection.AddContent(rect.Position.Y);
					riffsection.AddContent(rect.Offset.X);
					riffsection.AddContent(rect.Offset.Y);
				}
			}
		}

		/// <summary>
		/// RiffSection GBTE:
		/// Description: Generic Building Texture. Texture filename for all generic buildings within file
		/// </summary>
		/// RiffSection RHTE:
		/// Description: Row House Texture. Texture filename for all row houses within file
		void AddTextureInformation()
		{
			// The literal "Default" means the stock texture, and the section is then left out. The
			// comparison is case sensitive.
			if (tile.GenericBuildingTexture != "Default") {
				var riffsection = new RiffSection("GBTE");
				sections.Add(riffsection);
				riffsection.AddContent(tile.GenericBuildingTexture);
			}

			if (tile.RowHouseTexture != "Default") {
				var riffsection = new RiffSection("RHTE");
				sections.Add(riffsection);
				riffsection.AddContent(tile.RowHouseTexture);
			}
		}

		/// <summary>
		/// RiffSection GBDD:
		/// Description: Generic Building Distribution Defintion.  Percentages of 1-2, 3-5, 6-8 and 9-12 story buildings within file
		/// </summary>
		void AddBuildingInformation()
		{
			var riffsection = new RiffSection("GBDD");
			sections.Add(riffsection);
			// Same 1/20 scaling as in VGRD: 0.25 becomes 5. The four values are not checked to add
			// up to 20.
			riffsection.AddContent(Convert.ToInt32(tile.Percentage12Floor * 20));
			riffsection.AddContent(Convert.ToInt32(tile.Percentage35Floor * 20));
			riffsection.AddContent(Convert.ToInt32(tile.Percentage68Floor * 20));
			riffsection.AddContent(Convert.ToInt32(tile.Percentage912Floor * 20));
		}

		void AddVersionSection()
		{
			var riffsection = new RiffSection("VERS");
			sections.Add(riffsection);
			// The version value is fixed and written as a 4-byte int.
			riffsection.AddContent(1091777331);
		}

		/// <summary>
		/// RiffSection AGN2
		/// A group of RiffSection. Takes the place and fills the role of “LBOD”, Library Object Data, applicable only for AGNX 3.x.
		/// 
		/// Content is nested RiffSections with 4-character tags A2GE. Each of these is a group subsection containing a GUID
		/// </summary>
		/// <para>RiffSection A2GE:
		/// <br></br>Description: AGNX 2 Library Object GUID Entry.Identifies and locates all instances of an AGN version 3
		/// library object of the identified kind.
		/// </para>
		void AddLibraryObjectSection()
		{
			// split by GUID
			var splitByGUID = SplitByGUID(tile.GetObjects<AgnLibraryObject>());

			// Nothing to do unless there are Library Objects
			if (splitByGUID.Count > 0) {
				var agn2Section = new RiffSection("AGN2");
				sections.Add(agn2Section);

				var subSections = new List<RiffSection>();

				foreach (var item in splitByGUID) {
					var a2geSection = new RiffSection("A2GE");
					subSections.Add(a2geSection);

					// Every group came from SplitByGUID, so it holds at least one object and index
					// 0 is safe. All objects in it share this GUID, which is written once ahead of
					// their records.
					a2geSection.AddContent(item.Value[0].GUID);
					foreach (AgnObject obj in item.Value) {
						var lib = obj as AgnLibraryObject;
						a2geSection.AddContent(lib.Position.X);
						a2geSection.AddContent(lib.Position.Y);
						a2geSection.AddContent(lib.Direction.X);
						a2geSection.AddContent(lib.Direction.Y);
						a2geSection.AddContent(lib.Offset.X);
						a2geSection.AddContent(lib.Offset.Y);
					}
				}

				// write the A2GE subsections to stream of the Agn2Section
				foreach (var section in subSections) {
					// Subsections are serialised into the parent's own stream, so the parent's
					// length includes them when WriteToStream is called in WriteFile.
					section.WriteToStream(agn2Section.Stream);
				}
			}
		}

		/// <summary>
		/// RiffSection ROWH:
		/// Description: Row House definition. Position, Direction and Offset vectors
		/// </summary>
		void AddRowHouseSection()
		{
			// split by GUID
			var splitByGUID = SplitByGUID(tile.GetObjects<AgnRowHouse>());

			// Nothing to do unless there is Row House data
			if (splitByGUID.Count > 0) {
				var rowHouseSection = new RiffSection("ROWH");
				sections.Add(rowHouseSection);

				// iterate through each GUID entry in the dictionary
				foreach (var kvp in splitByGUID) {
					// Row houses are grouped by GUID but the GUID is never written, so the
					// grouping only changes record order.
					foreach (AgnObject obj in kvp.Value) {
						AgnRowHouse rh = obj as AgnRowHouse;
						rowHouseSection.AddContent(rh.Position.X);
						rowHouseSection.AddContent(rh.Position.Y);
						rowHouseSection.AddContent(rh.Direction.X);
						rowHouseSection.AddContent(rh.Direction.Y);
						rowHouseSection.AddContent(rh.Offset.X);
						rowHouseSection.AddContent(rh.Offset.Y);
					}
				}
			}
		}

		/// <summary>
		/// RiffSection PBLD:
		/// Description: Poly Building definitions. A group of Riff Sections. These objects replace footprint
		/// and building-related objects for AGNX v3.0, which is simpler and smaller.
		/// </summary>
		void AddPolyBuildingSection()
		{
			// split by GUID
			var splitByGUID = SplitByGUID(tile.GetObjects<AgnPolyBuilding>());

			// Nothing to do unless there are PolyBuildings
			if (splitByGUID.Count > 0) {
				var pblSection = new RiffSection("PBLD");
				sections.Add(pblSection);

				var subSections = new List<RiffSection>();

				foreach (var item in splitByGUID) {
					var pbdeSection = new RiffSection("PBDE");
					subSections.Add(pbdeSection);
					pbdeSection.AddContent(item.Value[0].GUID);

					foreach (AgnObject obj in item.Value) {
						var poly = obj as AgnPolyBuilding;
						// Closed is written as an int, 1 or 0, rather than a bool byte.
						pbdeSection.AddContent(poly.Closed ? 1 : 0);
						pbdeSection.AddContent(poly.ExtrusionDepth);
						// The vertex count comes before the vertex pairs so a reader knows where
						// the next building starts.
						pbdeSection.AddContent(poly.NumVertices);

						foreach (var pos in poly.Vertices) {
							pbdeSection.AddContent(pos.X);
							pbdeSection.AddContent(pos.Y);
						}
					}
				}

				// write the PBDE subsections to stream of the PBLD section
				foreach (var section in subSections) {
					section.WriteToStream(pblSection.Stream);
				}
			}
		}

		/// <summary>
		/// RiffSection GBLD
		/// Description: Generic Building definitions. A variable content group of Riff Sections. Position, direction
		/// and offset of every generic building, grouped by GUID in nested Riff Sections 'GBLR', so that 'GBLD'
		/// is the parent section.
		/// </summary>
		void AddGenericBuildingSection()
		{
			// split by GUID
			var splitByGUID = SplitByGUID(tile.GetObjects<AgnGenericBuilding>());

			// Nothing to do unless there are Generic Buildings
			if (splitByGUID.Count > 0) {
				var gbldSection = new RiffSection("GBLD");
				sections.Add(gbldSection);

				var subSections = new List<RiffSection>();

				foreach (var item in splitByGUID) {
					var gblrSection = new RiffSection("GBLR");
					subSections.Add(gblrSection);
					gblrSection.AddContent(item.Value[0].GUID);

					foreach (AgnObject obj in item.Value) {
						var gbl = obj as AgnGenericBuilding;
						gblrSection.AddContent(gbl.Position.X);
						gblrSection.AddContent(gbl.Position.Y);
						gblrSection.AddContent(gbl.Direction.X);
						gblrSection.AddContent(gbl.Direction.Y);
						gblrSection.AddContent(gbl.Offset.X);
						gblrSection.AddContent(gbl.Offset.Y);
					}
				}

				// write the GBLR subsections to stream of the GBLD section
				foreach (var section in subSections) {
					section.WriteToStream(gbldSection.Stream);
				}
			}
		}

		/// <summary>
		/// RiffSection PREG:
		/// Description: Poly Vegetation Eegion definitions. A group of Riff Sections. These objects
		/// perform the same function as raster vegetation definitions in older versions of the AGN
		/// file format. Unlike the raster AGN datasets however, object based descriptions can take
		/// optional GUID values to reference a known 3D object in an asset library.
		/// </summary>
		void AddPolyVegetationSection()
		{
			// split by GUID
			var splitByGUID = SplitByGUID(tile.GetObjects<AgnPolyVegetation>());

			// Nothing to do unless there are Poly Vegetation (Polygons)
			if (splitByGUID.Count > 0) {
				var pvgSection = new RiffSection("PREG");
				sections.Add(pvgSection);

				var subSections = new List<RiffSection>();

				foreach (var item in splitByGUID) {
					var prdeSection = new RiffSection("PRDE");
					subSections.Add(prdeSection);
					prdeSection.AddContent(item.Value[0].GUID);

					foreach (AgnObject obj in item.Value) {
						var poly = obj as AgnPolyVegetation;
						prdeSection.AddContent(poly.NumVertices);

						foreach (var pos in poly.Vertices) {
							prdeSection.AddContent(pos.X);
							prdeSection.AddContent(pos.Y);
						}
					}
				}

				// write the PRDE subsections to stream of the PREG section
				foreach (var section in subSections) {
					section.WriteToStream(pvgSection.Stream);
				}
			}
		}

		/// <summary>
		/// RiffSection VGRG:
		/// Description: VeGetation Rectangular Grouping. A variable content group of Riff Sections. Locates
		/// rectangular regions that use the same model - with a group name and group number to identify related
		/// regions. These objects are similar to the raster AGN formats that were widely used in FS2002/2004,
		/// although the quantity of data is much reduced. Instead of specifying vegetation type, the user
		/// specifies a GUID that identifies a known 3D object within an asset library.
		/// </summary>
		void AddRectangularVegetationSection()
		{
			// create a List of rects only
			var rects = new List<AgnObject>();
			foreach (var obj in tile.GetObjects<AgnRectangularVegetation>()) {
				// The opposite filter from the FS9 sections: only rectangles with a GUID.
				if (obj.GUID != Guid.Empty) {
					rects.Add(obj);
				}
			}

			// split by GUID
			var splitByGUID = SplitByGUID(rects);

			// Nothing to do unless there are Rect Vegetation (Rects)
			if (splitByGUID.Count > 0) {
				var vgrdSection = new RiffSection("VGRG");
				sections.Add(vgrdSection);

				var subSections = new List<RiffSection>();

				foreach (var item in splitByGUID) {
					var vgreSection = new RiffSection("VGRE");
					subSections.Add(vgreSection);
					vgreSection.AddContent(item.Value[0].GUID);

					foreach (AgnObject obj in item.Value) {
						var rect = obj as AgnRectangularVegetation;
						vgreSection.AddContent(rect.Position.X);
						vgreSection.AddContent(rect.Position.Y);
						vgreSection.AddContent(rect.Offset.X);
						vgreSection.AddContent(rect.Offset.Y);
					}
				}

				// write the VGRE subsections to stream of the VGRG section
				foreach (var section in subSections) {
					section.WriteToStream(vgrdSection.Stream);
				}
			}
		}

		/// <summary>
		/// Split a list of AgnObjects up by GUID into a Dictionary, with the GUID of an item as the key and a list of all AgnObjects with that GUID as the value
		/// </summary>
		/// <param name="objects">A list of AgnObjects to split</param>
		private static Dictionary<Guid, List<AgnObject>> SplitByGUID(List<AgnObject> objects)
		{
			var splitByGUID = new Dictionary<Guid, List<AgnObject>>();
			foreach (AgnObject obj in objects) {
				// Dictionary order follows first insertion here, so groups come out in the order
				// their GUID first appears. Objects keep their input order within a group. An
				// empty input gives an empty dictionary, so the caller adds no section.
				if (!splitByGUID.ContainsKey(obj.GUID)) {
					splitByGUID.Add(obj.GUID, new List<AgnObject>());
				}
				splitByGUID[obj.GUID].Add(obj);
			}

			return splitByGUID;
		}

		#region Private Stuff
		#region Instance Variables

		BinaryWriter binWriter;
		AgnTile tile;
		List<RiffSection> sections;
		
		#endregion

		#endregion
	}
}
