/*
 * Reads summary statistics from a RIFF-structured model file. Each GetStatistics overload stores a
 * reader in mdlReader and calls ReadStats. ReadStats checks the RIFF header and form type, then
 * walks the chunks in file order. Chunks holding a GUID, a name, a bounding box, texture names,
 * materials, LOD parts or an animation marker fill an ObjectStatistics, and other chunks are
 * skipped through ReadUnknownSection using the table built in the constructor. Part textures are
 * resolved through a material-to-texture list, so a part gets a texture only when the TEXT and
 * MATE chunks come before its LODE chunk.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using EvviRex.FSUtils;
using EvviRex.ErrorHandler;
using EvviRex.ObjectModel3D;

namespace EvviRex.ObjectReader
{
    public class MDLStatsReader
    {
        /// <summary>
        /// Shared by ReadStats, ClampToRemaining and ReadUnknownSection; each GetStatistics call
        /// replaces it, so one instance reads one stream at a time.
        /// </summary>
        private BinaryReader mdlReader;
        /// <summary>
        /// Maps a chunk tag to how ReadUnknownSection consumes it: tags with HasChild consume only
        /// DataLength bytes, so the chunks nested inside are then read by the main loop as if they
        /// were top-level chunks.
        /// </summary>
        private Dictionary<string, RIFFSectionInfo> sectionInfoDict;

        public MDLStatsReader()
        {
            // Tags missing from this table, such as MAT3, are skipped by their full declared
            // length.
            this.sectionInfoDict = new Dictionary<string, RIFFSectionInfo>();
            this.sectionInfoDict.Add("RIFF", new RIFFSectionInfo(true,4));
            this.sectionInfoDict.Add("MDLH", new RIFFSectionInfo(false,0));
            this.sectionInfoDict.Add("MDLG", new RIFFSectionInfo(false,0));
            this.sectionInfoDict.Add("MDLN", new RIFFSectionInfo(false,0));
            this.sectionInfoDict.Add("SMAP", new RIFFSectionInfo(false,0));
            this.sectionInfoDict.Add("PARA", new RIFFSectionInfo(false,0));
            this.sectionInfoDict.Add("CRAS", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("BBOX", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("RADI", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("MDLD", new RIFFSectionInfo(true, 0));
            this.sectionInfoDict.Add("TEXT", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("MATE", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("INDE", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("VERB", new RIFFSectionInfo(true, 0));
            this.sectionInfoDict.Add("VERT", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("TANS", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("BMAP", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("SKIN", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("TRAN", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("IKJC", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("VISL", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("MREC", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("MREI", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("AMAP", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("SCEN", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("SGAL", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("SGVL", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("SGJC", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("SGBR", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("LODT", new RIFFSectionInfo(true, 0));
            this.sectionInfoDict.Add("LODE", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("ANIB", new RIFFSectionInfo(true, 8));
            this.sectionInfoDict.Add("SHAM", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("XANH", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("XANL", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("REFL", new RIFFSectionInfo(true, 0));
            this.sectionInfoDict.Add("REFP", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("ATTO", new RIFFSectionInfo(false, 0));
            this.sectionInfoDict.Add("PLAL", new RIFFSectionInfo(true, 0));
            this.sectionInfoDict.Add("PLAT", new RIFFSectionInfo(false, 0));
        }

        /// <summary>
        /// Reading starts at the stream's current position, which must be the start of the RIFF
        /// header; if the header or form type does not match, an ObjectStatistics holding only
        /// FilePath is returned.
        /// </summary>
        private ObjectStatistics ReadStats(string filename)
        {
            ObjectStatistics result = new ObjectStatistics();
            result.FilePath = filename;
            string header,type;
            int length,sectionOffset;
            List<string> textures = new List<string>();
            List<int> textureIndeces = new List<int>();

            // Saved so that the end of the outer chunk can be computed as this start plus the size
            // read next.
            long sectionStart = mdlReader.BaseStream.Position;
            header = new string(mdlReader.ReadChars(4));
            sectionOffset = mdlReader.ReadInt32();
            type = new string(mdlReader.ReadChars(4));
            // The form type selects the version: MDLX gives FS2004, PV20 gives FSX and MDL9 gives
            // FS98, and the version later sets the material record size.
            if (header == "RIFF" && (type == "MDLX" || type == "PV20" || type == "MDL9"))
            {
                if (type == "MDLX")
                {
                    result.Version = FSVersion.FS2004;
                }
                else if (type == "PV20")
                {
                    result.Version = FSVersion.FSX;
                }
                else
                {
                    result.Version = FSVersion.FS98;
                }
                
                // The 8 is the size of a chunk header (a 4-char tag plus a 4-byte length), so a
                // new chunk is read only while a whole header still fits below the declared end.
                while (mdlReader.BaseStream.Position + 8 < sectionStart + sectionOffset)
                {
                    // With the ASCII reader each char is one byte, so this steps over zero padding
                    // one byte at a time; at the end of the stream PeekChar gives -1 and the skip
                    // stops.
                    while (mdlReader.PeekChar() == 0x00)//skip empty bytes
                        mdlReader.BaseStream.Position += 1;
                    header = new string(mdlReader.ReadChars(4));
                    // Stops when no 4-byte length field is left after the tag.
                    if (mdlReader.BaseStream.Length - mdlReader.BaseStream.Position < 4)
                        break;
                    // Example: if 100 bytes remain and the chunk claims 500, length becomes 100.
                    length = ClampToRemaining(mdlReader.ReadInt32());
                    switch (header)
                    {
                        case "MDLG":
                            // Guid(byte[]) needs exactly 16 bytes, so this chunk is expected to
                            // hold exactly the GUID.
                            result.GUID = new Guid(mdlReader.ReadBytes(length));
                            break;
                        case "MDLN":
                            result.Name = new string(mdlReader.ReadChars(length));
                            result.Name = result.Name.Trim(new char[] { '\0' });
                            break;
                        case "BBOX":
                            // Reads six floats (24 bytes), minimum corner then maximum corner,
                            // whatever the declared length is.
                            result.BoundingBox.min = new Vector3d(mdlReader.ReadSingle(), mdlReader.ReadSingle(), mdlReader.ReadSingle());
                            result.BoundingBox.max = new Vector3d(mdlReader.ReadSingle(), mdlReader.ReadSingle(), mdlReader.ReadSingle());
                            break;
                        case "TEXT":
                            // Each texture name is a fixed 64-byte field padded with NULs; a
                            // 192-byte chunk gives three names.
                            for (int i = 0; i < length / 64; i++)
                            {
                                string t = new string(mdlReader.ReadChars(64));
                                string tt = t.Trim(new char[] {'\0'});
                                textures.Add(tt);
                                result.TextureList.Add(tt);
                            }
                            break;
                        case "MATE":
                        case "MAT3":
                            // A material record is 120 bytes, or 124 for FSX: 4 flags, 4 skipped,
                            // 4 texture index, 24 skipped, 16 ambient, 16 diffuse and 52 skipped,
                            // plus 4 for FSX. A 240-byte FS2004 chunk gives two materials.
                            int matLength = 120;
                            if (result.Version == FSVersion.FSX)
                                matLength = 124;
                            for (int i = 0; i < length/matLength; i++)
                            {
                                // Bit 0x2 of these flags decides below whether the texture index
                                // is kept or replaced with -1.
                                int flags1 = mdlReader.ReadInt32();
                                mdlReader.ReadInt32();
                                int textureIndex = mdlReader.ReadInt32();
                                mdlReader.ReadBytes(24); // unknown data
                                Color amb = new Color(mdlReader.ReadSingle(), mdlReader.ReadSingle(), mdlReader.ReadSingle(), mdlReader.ReadSingle(),Color.colorType.RGBA);
                                Color diff = new Color(mdlReader.ReadSingle(), mdlReader.ReadSingle(), mdlReader.ReadSingle(), mdlReader.ReadSingle(), Color.colorType.ARGB);
                                mdlReader.ReadBytes(52); // unknown data
                                if (result.Version == FSVersion.FSX)
                                {
                                    mdlReader.ReadBytes(4);
                                }
                                // just to keep the list parallel to material list
                                if ((flags1 & 0x2) == 0x2)//textured (bool)
                                    textureIndeces.Add(textureIndex);
                                else
                                    textureIndeces.Add(-1);
                            }
                            break;
                        case "LODE":
                            StatisticsLOD stlod = new StatisticsLOD();
                            stlod.Value = mdlReader.ReadInt32();
                            // After the 4-byte LOD value, records are 44 bytes each (a 4-char tag
                            // plus ten int32 values); only records tagged PART are decoded.
                            for (int i = 0; i < (length-4) / 44; i++)
                            {
                                type = new string(mdlReader.ReadChars(4));
                                if (type == "PART")
                                {
                                    StatisticsPart stp = new StatisticsPart();
                                    mdlReader.ReadInt32();
                                    mdlReader.ReadInt32();
                                    mdlReader.ReadInt32();
                                    int partMat = mdlReader.ReadInt32();
                                    mdlReader.ReadInt32();
                                    mdlReader.ReadInt32();
                                    int partVCount = mdlReader.ReadInt32();
                                    mdlReader.ReadInt32();
                                    // The count read here is of indices, three per triangle, so 36
                                    // indices give 12 triangles.
                                    int partPCount = mdlReader.ReadInt32()/3;
                                    mdlReader.ReadInt32();
                                    stp.Triangles = partPCount;
                                    stp.Vertices = partVCount;
                                    // Both lookups are bounds-checked, so an untextured material
                                    // (-1) or a material read before any MATE or TEXT data leaves
                                    // the part's Texture unset.
                                    if (partMat >= 0 && partMat < textureIndeces.Count)
                                    {
                                        int texIndex = textureIndeces[partMat];
                                        if (texIndex >= 0 && texIndex < textures.Count)
                                            stp.Texture = textures[texIndex];
                                    }
                                    stlod.PartList.Add(stp);
                                }
                            }
                            result.LOD.Add(stlod);
                            break;
                        case "XANH":
                            // Only the presence of this chunk is recorded; its contents are
                            // skipped.
                            result.HasAnimations = true;
                            ReadUnknownSection(header, length);
                            break;
                        default:
                            // A negative length makes ReadUnknownSection return false, which ends
                            // parsing and returns whatever has been gathered so far.
                            bool success = ReadUnknownSection(header, length);
                            if (success)
                                continue;
                            else
                                return result;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the caller's reader from its current position and leaves it open; filename is only
        /// stored as FilePath, and no fallback name is filled in.
        /// </summary>
        public ObjectStatistics GetStatistics(BinaryReader reader, string filename)
        {
            this.mdlReader = reader;
            return ReadStats(filename);
        }

        public ObjectStatistics GetStatistics(string filename)
        {
            // FileShare.ReadWrite lets the file be read while other handles have it open, and
            // ASCII decoding makes each ReadChars call read one char per byte, which the 4-char
            // tags and fixed-size fields depend on.
            this.mdlReader = 
                new BinaryReader(
                    new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite),
                    System.Text.Encoding.ASCII);
            ObjectStatistics result = ReadStats(filename);
            // Files without an MDLN chunk get the file name without its extension as their name.
            if (result.Name == null)
            {
                result.Name = Path.GetFileNameWithoutExtension(filename);
            }

            this.mdlReader.Close();
            return result;
        }

        /// <summary>
        /// Limits a declared chunk length to the bytes left after the length field; negative
        /// lengths pass through unchanged, and ReadUnknownSection returns false for them.
        /// </summary>
        private int ClampToRemaining(int length)
        {
            long remaining = Math.Max(0L, this.mdlReader.BaseStream.Length - this.mdlReader.BaseStream.Position);
            return length > remaining ? (int)remaining : length;
        }

        /// <summary>
        /// Advances past a chunk by reading into a throwaway buffer and reports whether parsing may
        /// go on.
        /// </summary>
        private bool ReadUnknownSection(string name, int length)
        {
            if (length < 0)
                return false;

            RIFFSectionInfo info;
            if (this.sectionInfoDict.TryGetValue(name, out info))
            {
                // A plain chunk is skipped by its whole length, while a container chunk consumes
                // only its DataLength bytes so its children come next in the main loop.
                if (!info.HasChild)
                {
                    byte[] data = new byte[length];
                    this.mdlReader.Read(data, 0, length);
                    return true;
                }
                else
                {
                    byte[] data = new byte[info.DataLength];
                    this.mdlReader.Read(data, 0, info.DataLength);
                    return true;
                }
            }
            else
            {
                byte[] data = new byte[length];
                this.mdlReader.Read(data, 0, length);
                return true;
            }
        }
    }
}
