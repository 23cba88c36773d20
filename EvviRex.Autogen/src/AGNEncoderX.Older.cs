/*
 * Serializes an AGNTile into a RIFF file with form type AGNX. Encode stores the tile in a field
 * and calls BuildSections, which turns the tile's settings and objects into an ordered list of
 * RiffSection buffers filled in memory. Only then does OpenOutputStream create the output file,
 * and WriteFile emits the RIFF header followed by every section. Object kinds that carry a GUID
 * are grouped by GUID and written as one nested subsection per group inside a container section.
 * Rectangular vegetation is split: objects with an empty GUID go to the VGRD and VGRO sections,
 * and the rest go to VGRG.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvviRex.FSUtils;
using EvviRex.Utils;

namespace EvviRex.Autogen
{
    /// <summary>
    /// One RIFF chunk built in memory. It has a four-character name and a payload that grows as
    /// AddContent calls append little-endian values. WriteToStream later frames it as name, 32-bit
    /// length and payload.
    /// </summary>
    internal class RiffSection
    {
        /// <summary>
        /// Writer over a private MemoryStream that holds the payload only; the chunk header is
        /// added only when the chunk is written out.
        /// </summary>
        private readonly BinaryWriter content;

        public RiffSection(string name)
        {
            content = new BinaryWriter(new MemoryStream());
            Name = name;
        }

        /// <summary>
        /// Exposes the payload writer so a container chunk can receive nested chunks through
        /// WriteToStream.
        /// </summary>
        public BinaryWriter Stream => content;

        /// <summary>
        /// Written as raw characters with no length check, so Length and the framing assume a name
        /// of exactly four single-byte characters.
        /// </summary>
        public string Name { get; set; }

        public void AddContent(float value)
        {
            content.Write(value);
        }

        /// <summary>
        /// Doubles are narrowed to 32-bit floats, so each real value in the payload takes four
        /// bytes and keeps only float precision.
        /// </summary>
        public void AddContent(double value)
        {
            AddContent(Convert.ToSingle(value));
        }

        public void AddContent(string value)
        {
            // The string is NUL-terminated, then padded with more NULs until the character count
            // is a multiple of four. "abc" becomes four characters with no padding; "abcde"
            // becomes six characters and gains two more to reach eight. A null value ends up as
            // four NULs, because null plus "\0" is "\0".
            value += "\0";

            var appendix = value.Length % 4;
            if (appendix > 0)
            {
                for (var i = 0; i < 4 - appendix; i++)
                {
                    value += "\0";
                }
            }
            // Written as characters with no length prefix, unlike Write(string). The character
            // count equals the byte count only for characters that encode to one byte under the
            // writer's default UTF-8 encoding.
            content.Write(value.ToCharArray());
        }

        public void AddContent(Guid value)
        {
            // Sixteen bytes, in the byte order produced by Guid.ToByteArray.
            content.Write(value.ToByteArray());
        }

        public void AddContent(int value)
        {
            content.Write(value);
        }

        public void AddContent(uint value)
        {
            content.Write(value);
        }

        /// <summary>
        /// Full chunk size including the 8-byte header (4 name characters plus the 32-bit length);
        /// WriteFile sums these values. A VERS chunk holding one int gives 4 + 8 = 12.
        /// </summary>
        public int Length => Convert.ToInt32(content.BaseStream.Length) + 8;

        public void WriteToStream(BinaryWriter stream)
        {
            stream.Write(Name.ToCharArray());
            // The length field counts payload bytes only, not the 8-byte header.
            var length = Convert.ToInt32(content.BaseStream.Length);
            stream.Write(length);
            var buffer = new byte[length];
            // Rewind, because the writer left the position at the end of the payload and Read
            // would otherwise return nothing. After the copy the position is back at the end, so
            // later AddContent calls still append.
            content.BaseStream.Position = 0;
            content.BaseStream.Read(buffer, 0, length);
            stream.Write(buffer);
        }
    }


    /// <summary>
    /// The tile, the section list and the output writer live in fields shared by all steps of one
    /// Encode call.
    /// </summary>
    public class AGNEncoderX
    {
        private BinaryWriter binWriter;
        private AGNTile tile;
        private List<RiffSection> sections;

        /// <summary>
        /// Returns false, with nothing created, when the output path is reported as locked;
        /// otherwise it writes and closes the file and returns true. Sections are built before the
        /// file is opened, so an exception while building leaves any existing file untouched.
        /// </summary>
        public bool Encode(AGNTile autogenTile, string outputFolder)
        {
            tile = autogenTile;
            BuildSections();
            if (OpenOutputStream(outputFolder) == false)
            {
                return false;
            }
            WriteFile();
            // Closing the writer also closes the underlying FileStream, which pushes the written
            // bytes to the file.
            binWriter.Close();
            return true;
        }

        private void WriteFile()
        {
            // The RIFF size field is the sum of all chunk sizes plus 4 for the AGNX form type.
            // VERS (12) and GBDD (24) are always present, so the minimum is 36 + 4 = 40, giving a
            // 48-byte file.
            var totalFilesize = 0;
            foreach (var section in sections)
            {
                totalFilesize += section.Length;
            }
            binWriter.Write("RIFF".ToCharArray());
            binWriter.Write(totalFilesize + 4);
            binWriter.Write("AGNX".ToCharArray());
            foreach (var section in sections)
            {
                section.WriteToStream(binWriter);
            }
        }

        private bool OpenOutputStream(string outputFolder)
        {
            string filename;
            if (tile.Variant > -1)
            {
                // Variant is written in lowercase hex after "an". With LOD "123", Variant 10 gives
                // "123ana.agn", Variant 0 gives "123an0.agn", and the default -1 gives
                // "123an.agn".
                filename = string.Format("{0}an{1}.agn", tile.LOD, tile.Variant.ToString("x"));
            }
            else
            {
                filename = string.Format("{0}an.agn", tile.LOD);
            }
            var outputPath = Path.Combine(outputFolder, filename);
            // A path reported as locked for writing ends the encode before any file is created or
            // truncated.
            if (FileLocked.IsFileLocked(outputPath, FileAccess.Write))
            {
                return false;
            }
            // FileMode.Create replaces any existing file of the same name.
            binWriter = new BinaryWriter(File.Open(outputPath, FileMode.Create));
            return true;
        }

        private void BuildSections()
        {
            // Chunk order in the file follows the call order below. VERS and GBDD are always
            // present, and every other section appears only when it has content. VGRO comes last,
            // after all other object sections.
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
        /// Only rectangular vegetation with an empty GUID triggers this section. The collected list
        /// is used just for the count; the chunk carries tile-wide vegetation settings, not
        /// per-object data.
        /// </summary>
        private void AddVegetationDefFS9Section()
        {
            var objects = new List<AGNObject>();

            foreach (var obj in tile.GetObjects<AGNRectangularVegetation>())
            {
                if (obj.GUID == Guid.Empty)
                {
                    objects.Add(obj);
                }
            }
            if (objects.Count > 0)
            {
                var section = new RiffSection("VGRD");
                sections.Add(section);
                section.AddContent(tile.VegetationClass1);
                section.AddContent(tile.VegetationClass2);
                // Fractions are scaled to integers out of 20 with Convert.ToInt32, which rounds
                // half to even: 0.35 gives 7, and 0.125 gives 2.5, which rounds to 2.
                section.AddContent(Convert.ToInt32(tile.PercentageVegetationClass1 * 20));
                section.AddContent(Convert.ToInt32(tile.MaximumVegetationDensity * 20));
                // Heights pass through the double overload and are stored as floats.
                section.AddContent(tile.VegetationClass1MinHeight);
                section.AddContent(tile.VegetationClass1MaxHeight);
                section.AddContent(tile.VegetationClass2MinHeight);
                section.AddContent(tile.VegetationClass2MaxHeight);
            }
        }

        /// <summary>
        /// Uses the same empty-GUID filter as AddVegetationDefFS9Section. It writes a flat run of
        /// position x/y and offset x/y per object, with no GUID and no subsections.
        /// </summary>
        private void AddRectangularVegetationFS9Section()
        {
            var objects = new List<AGNObject>();

            foreach (var obj in tile.GetObjects<AGNRectangularVegetation>())
            {
                if (obj.GUID == Guid.Empty)
                {
                    objects.Add(obj);
                }
            }
            if (objects.Count > 0)
            {
                var section = new RiffSection("VGRO");
                sections.Add(section);
                foreach (var o in objects)
                {
                    var obj = o as AGNRectangularVegetation;
                    section.AddContent(obj.Position.x);
                    section.AddContent(obj.Position.y);
                    section.AddContent(obj.Offset.x);
                    section.AddContent(obj.Offset.y);
                }
            }
        }

        /// <summary>
        /// A texture equal to "Default" (ordinal, case-sensitive) omits its chunk; any other value
        /// is written as a padded, NUL-terminated string.
        /// </summary>
        private void AddTextureInformation()
        {
            if (tile.GenericBuildingTexture != "Default")
            {
                var section = new RiffSection("GBTE");
                sections.Add(section);
                section.AddContent(tile.GenericBuildingTexture);
            }

            if (tile.RowHouseTexture != "Default")
            {
                var section = new RiffSection("RHTE");
                sections.Add(section);
                section.AddContent(tile.RowHouseTexture);
            }
        }

        /// <summary>
        /// Always written, even for a default tile, where the fractions 1.0, 0, 0, 0 become 20, 0,
        /// 0, 0 through the out-of-20 scaling.
        /// </summary>
        private void AddBuildingInformation()
        {
            var section = new RiffSection("GBDD");
            sections.Add(section);
            section.AddContent(Convert.ToInt32(tile.Percentage12Floor * 20));
            section.AddContent(Convert.ToInt32(tile.Percentage35Floor * 20));
            section.AddContent(Convert.ToInt32(tile.Percentage68Floor * 20));
            section.AddContent(Convert.ToInt32(tile.Percentage912Floor * 20));
        }

        private void AddVersionSection()
        {
            var section = new RiffSection("VERS");
            sections.Add(section);
            // A single fixed 32-bit value, so VERS is always 12 bytes including its header.
            section.AddContent(0x41333333);
        }

        /// <summary>
        /// AGN2 is a container with one A2GE subsection per distinct GUID. Each subsection holds
        /// the 16-byte GUID, then position, direction and offset x/y for every object of that GUID.
        /// Subsections are fully built first and then framed into the container's payload, so the
        /// container's Length already includes their headers.
        /// </summary>
        private void AddLibraryObjectSection()
        {
            var objectLists = SplitByGUID(tile.GetObjects<AGNLibraryObject>());

            if (objectLists.Count > 0)
            {
                var section = new RiffSection("AGN2");
                sections.Add(section);
                var subSections = new List<RiffSection>();
                foreach (var list in objectLists)
                {
                    var subSection = new RiffSection("A2GE");
                    subSections.Add(subSection);
                    // Every group from SplitByGUID holds at least one object, so index 0 always
                    // exists and its GUID is the group key.
                    subSection.AddContent(list.Value[0].GUID);
                    foreach (var l in list.Value)
                    {
                        var obj = l as AGNLibraryObject;
                        subSection.AddContent(obj.Position.x);
                        subSection.AddContent(obj.Position.y);
                        subSection.AddContent(obj.Direction.x);
                        subSection.AddContent(obj.Direction.y);
                        subSection.AddContent(obj.Offset.x);
                        subSection.AddContent(obj.Offset.y);
                    }
                }

                foreach (var subSection in subSections)
                {
                    subSection.WriteToStream(section.Stream);
                }
            }
        }

        private void AddRowHouseSection()
        {
            // ROWH has no GUIDs or subsections: the groups are flattened back into one run of six
            // values per row house. AGNRowHouse.Parse never sets GUID, so parsed row houses all
            // share Guid.Empty and form a single group.
            var objectLists = SplitByGUID(tile.GetObjects<AGNRowHouse>());
            if (objectLists.Count > 0)
            {
                var section = new RiffSection("ROWH");
                sections.Add(section);

                foreach (var list in objectLists)
                {
                    foreach (var o in list.Value)
                    {
                        var obj = o as AGNRowHouse;
                        section.AddContent(obj.Position.x);
                        section.AddContent(obj.Position.y);
                        section.AddContent(obj.Direction.x);
                        section.AddContent(obj.Direction.y);
                        section.AddContent(obj.Offset.x);
                        section.AddContent(obj.Offset.y);
                    }
                }
            }
        }

        /// <summary>
        /// Each PBDE record holds the closed flag as int 1 or 0, the extrusion depth as a float,
        /// the vertex count as an int, then x/y per vertex. A reader needs the count to find where
        /// the next polygon starts.
        /// </summary>
        private void AddPolyBuildingSection()
        {
            var objectLists = SplitByGUID(tile.GetObjects<AGNPolyBuilding>());

            if (objectLists.Count > 0)
            {
                var section = new RiffSection("PBLD");
                sections.Add(section);
                var subSections = new List<RiffSection>();
                foreach (var list in objectLists)
                {
                    var subSection = new RiffSection("PBDE");
                    subSections.Add(subSection);
                    subSection.AddContent(list.Value[0].GUID);
                    foreach (var l in list.Value)
                    {
                        var obj = l as AGNPolyBuilding;
                        subSection.AddContent(obj.Closed ? 1 : 0);
                        subSection.AddContent(obj.ExtrusionDepth);
                        subSection.AddContent(obj.NumVertices);
                        foreach (var vertex in obj.Vertices)
                        {
                            subSection.AddContent(vertex.x);
                            subSection.AddContent(vertex.y);
                        }
                    }
                }

                foreach (var subSection in subSections)
                {
                    subSection.WriteToStream(section.Stream);
                }
            }
        }

        /// <summary>
        /// Same container layout as AGN2: GBLD holds one GBLR subsection per GUID, with six values
        /// per building.
        /// </summary>
        private void AddGenericBuildingSection()
        {
            var objectLists = SplitByGUID(tile.GetObjects<AGNGenericBuilding>());

            if (objectLists.Count > 0)
            {
                var section = new RiffSection("GBLD");
                sections.Add(section);
                var subSections = new List<RiffSection>();
                foreach (var list in objectLists)
                {
                    var subSection = new RiffSection("GBLR");
                    subSections.Add(subSection);
                    subSection.AddContent(list.Value[0].GUID);
                    foreach (var l in list.Value)
                    {
                        var obj = l as AGNGenericBuilding;
                        subSection.AddContent(obj.Position.x);
                        subSection.AddContent(obj.Position.y);
                        subSection.AddContent(obj.Direction.x);
                        subSection.AddContent(obj.Direction.y);
                        subSection.AddContent(obj.Offset.x);
                        subSection.AddContent(obj.Offset.y);
                    }
                }

                foreach (var subSection in subSections)
                {
                    subSection.WriteToStream(section.Stream);
                }
            }
        }

        /// <summary>
        /// PREG holds one PRDE subsection per GUID. Each polygon is its vertex count followed by
        /// its x/y pairs, with no closed flag or depth.
        /// </summary>
        private void AddPolyVegetationSection()
        {
            var objectLists = SplitByGUID(tile.GetObjects<AGNPolyVegetation>());

            if (objectLists.Count > 0)
            {
                var section = new RiffSection("PREG");
                sections.Add(section);
                var subSections = new List<RiffSection>();
                foreach (var list in objectLists)
                {
                    var subSection = new RiffSection("PRDE");
                    subSections.Add(subSection);
                    subSection.AddContent(list.Value[0].GUID);
                    foreach (var l in list.Value)
                    {
                        var obj = l as AGNPolyVegetation;
                        subSection.AddContent(obj.NumVertices);
                        foreach (var vertex in obj.Vertices)
                        {
                            subSection.AddContent(vertex.x);
                            subSection.AddContent(vertex.y);
                        }
                    }
                }

                foreach (var subSection in subSections)
                {
                    subSection.WriteToStream(section.Stream);
                }
            }
        }

        /// <summary>
        /// This filter is the complement of the FS9 one: only non-empty GUIDs are kept. Each
        /// rectangular vegetation object therefore lands in exactly one of VGRE or VGRO.
        /// </summary>
        private void AddRectangularVegetationSection()
        {
            var objects = new List<AGNObject>();

            foreach (var obj in tile.GetObjects<AGNRectangularVegetation>())
            {
                if (obj.GUID != Guid.Empty)
                {
                    objects.Add(obj);
                }
            }
            var objectLists = SplitByGUID(objects);

            if (objectLists.Count > 0)
            {
                var section = new RiffSection("VGRG");
                sections.Add(section);
                var subSections = new List<RiffSection>();
                foreach (var list in objectLists)
                {
                    var subSection = new RiffSection("VGRE");
                    subSections.Add(subSection);
                    subSection.AddContent(list.Value[0].GUID);
                    foreach (var l in list.Value)
                    {
                        var obj = l as AGNRectangularVegetation;
                        subSection.AddContent(obj.Position.x);
                        subSection.AddContent(obj.Position.y);
                        subSection.AddContent(obj.Offset.x);
                        subSection.AddContent(obj.Offset.y);
                    }
                }

                foreach (var subSection in subSections)
                {
                    subSection.WriteToStream(section.Stream);
                }
            }
        }

        /// <summary>
        /// Groups objects by GUID and keeps input order within each group. Every list created holds
        /// at least one object. An empty input gives an empty dictionary, which makes the callers
        /// skip their section.
        /// </summary>
        private Dictionary<Guid, List<AGNObject>> SplitByGUID(List<AGNObject> objects)
        {
            var result = new Dictionary<Guid, List<AGNObject>>();
            foreach (var obj in objects)
            {
                if (result.ContainsKey(obj.GUID) == false)
                {
                    result.Add(obj.GUID, new List<AGNObject>());
                }
                result[obj.GUID].Add(obj);
            }
            return result;
        }
    }
}
