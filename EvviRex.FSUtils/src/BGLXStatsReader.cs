/*
 * Collects per-object statistics from a scenery BGL file by walking its section, subsection and
 * object tables and passing each embedded model's bytes to MDLStatsReader. ReadStatistics first
 * calls CanRead to check the signature, then ReadNameDict to load an optional text file of
 * GUID-to-name pairs into nameDict, and only then opens the binary stream held in binReader.
 * Objects whose statistics come back without a name get one from nameDict, or else a name built
 * from the BGL file name and their list index.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace EvviRex.FSUtils
{
    public class BGLXStatsReader
    {
        /// <summary>
        /// Opened inside ReadStatistics after the name lookup and closed before it returns.
        /// </summary>
        private BinaryReader binReader;
        /// <summary>
        /// Maps parsed GUIDs to the rest of their text line; set to null if reading the text file
        /// throws.
        /// </summary>
        private Dictionary<Guid, string> nameDict;

        /// <summary>
        /// Accepts a file only if its extension is .bgl in any letter case and its first two
        /// little-endian UInt16 values are 0x201 and 0x1992. A file of four bytes or fewer leaves
        /// both values at zero and is rejected. FileShare.ReadWrite lets the check run while
        /// another process has the file open for writing.
        /// </summary>
        public bool CanRead(string filename)
        {
            bool result = false;

            if (Path.GetExtension(filename.ToLower()) == ".bgl")
            {
                ushort magic1 = 0;
                ushort magic2 = 0;
                BinaryReader br = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), System.Text.Encoding.ASCII);
                if (br.BaseStream.Length > 4)
                {
                    magic1 = br.ReadUInt16();
                    magic2 = br.ReadUInt16();
                }
                br.Close();

                if ((magic1 == 0x201) && (magic2 == 0x1992))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        private void ReadNameDict(string filename)
        {
            try
            {
                string nameTXT = FindNameTXT(filename);
                if (nameTXT != null)
                {
                    nameDict = new Dictionary<Guid, string>();
                    StreamReader sr = new StreamReader(nameTXT);
                    while (!sr.EndOfStream)
                    {
                        string nextLine = sr.ReadLine();
                        nextLine = nextLine.Trim();
                        // Lines are trimmed first so leading whitespace does not hide a GUID;
                        // comment lines and short lines fail StartsWithGUID.
                        if (StartsWithGUID(nextLine))
                        {
                            // The GUID is everything before the first space and the name is
                            // everything after it, so names may contain spaces. Any exception,
                            // such as a line with no space or a GUID part that is not 32
                            // characters, lands in the catch and discards the whole dictionary.
                            int sep = nextLine.IndexOf(' ');
                            string guid = nextLine.Substring(0, sep);
                            string name = nextLine.Substring(sep + 1);

                            // The text file uses the compact 32-digit form, so each GUID is
                            // converted to the dashed form before parsing; the first entry for a
                            // GUID wins.
                            Guid key = new Guid(GUIDConverter.FS2004toFSX(guid));
                            if (!nameDict.ContainsKey(key))
                            {
                                nameDict.Add(key, name);
                            }
                        }
                    }
                    sr.Close();
                }
            }
            catch
            {
                nameDict = null;
            }
        }

        /// <summary>
        /// True only for lines longer than 32 characters, not starting with '#', whose first 32
        /// characters are hex digits in either case; 58 is the character code just after '9'.
        /// </summary>
        private bool StartsWithGUID(string line)
        {
            string ucl = line.ToUpper();
            if ((ucl.Length > 32) && (!ucl.StartsWith("#")))
            {
                for (int i = 0; i < 32; i++)
                {
                    if (!(((ucl[i] >= '0') && (ucl[i] < 58)) || ((ucl[i] >= 'A') && (ucl[i] < 'G'))))
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        private string FindNameTXT(string filename)
        {
            // Tries the BGL path with a .txt extension, then the same path with every space
            // replaced by '+', so "my scenery.bgl" gives "my scenery.txt" and then
            // "my+scenery.txt"; returns null if neither exists.
            string nameTXT = Path.ChangeExtension(filename, ".txt");
            if (File.Exists(nameTXT))
            {
                return nameTXT;
            }
            else
            {
                string nameTXT2 = nameTXT.Replace(' ', '+');
                if (File.Exists(nameTXT2))
                {
                    return nameTXT2;
                }
                else
                {
                    return null;
                }
            }
        }

        public List<ObjectStatistics> ReadStatistics(string filename)
        {
            List<ObjectStatistics> result = new List<ObjectStatistics>();
            if (!CanRead(filename)) { return result; }
            ReadNameDict(filename);
            binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), System.Text.Encoding.ASCII);
             ushort magic1 = binReader.ReadUInt16();
             int magic2 = (int)binReader.ReadUInt16();
             if ((magic1 == 0x201) && (magic2 == 0x1992))
            {
                // Past the 4-byte signature and 4-byte length, 12 bytes are skipped, so the
                // section count is read at offset 20; skipping the next 32 bytes puts the first
                // section header at offset 56.
                uint fileLength = binReader.ReadUInt32();
                binReader.BaseStream.Position += 12; // skip BGL file header
                uint numSections = binReader.ReadUInt32(); // read number of sections
                binReader.BaseStream.Position += 32; // skip section header

                for (int section = 0; section < numSections; section++)
                {
                    // Each section header is five UInt32 values (20 bytes). The position after the
                    // header is saved so the loop can come back to the next header after jumping
                    // into the section.
                    uint sectionType = binReader.ReadUInt32();
                    uint nextSectionOffset = binReader.ReadUInt32();
                    uint numSubSections = binReader.ReadUInt32();
                    uint firstSubSectionOffset = binReader.ReadUInt32();
                    binReader.ReadUInt32();
                    long sectionPos = binReader.BaseStream.Position;
                    // Sections of any other type are passed over after their header alone.
                    if (sectionType == 0x2B)
                    {
                        // static objects
                        binReader.BaseStream.Position = firstSubSectionOffset;
                        for (int subsection = 0; subsection < numSubSections; subsection++)
                        {
                            // A subsection header is 16 bytes: an unused value, the object count,
                            // the absolute offset of the object table and another unused value.
                            binReader.ReadUInt32();
                            uint numObjects = binReader.ReadUInt32();
                            uint firstObjectOffset = binReader.ReadUInt32();
                            binReader.ReadUInt32();
                            long subSectionPos = binReader.BaseStream.Position;

                            binReader.BaseStream.Position = firstObjectOffset;
                            for (int obj = 0; obj < numObjects; obj++)
                            {
                                // Each object entry is 24 bytes: a 16-byte GUID in Guid(byte[])
                                // byte order, then the object's start offset and length.
                                Guid objGuid = new Guid(binReader.ReadBytes(16));

                                uint objectStartOffset = binReader.ReadUInt32();
                                uint objectLength = binReader.ReadUInt32();

                                long objectPos = binReader.BaseStream.Position;
                                // The start offset is relative to the object table, so
                                // firstObjectOffset 1000 and objectStartOffset 48 put the model
                                // bytes at 1048. Convert.ToInt32 throws OverflowException for
                                // lengths above int.MaxValue.
                                binReader.BaseStream.Position = firstObjectOffset + objectStartOffset;
                                // Copying the model into its own MemoryStream lets MDLStatsReader
                                // read from position 0 without moving the main reader.
                                using (BinaryReader objReader = new BinaryReader(new MemoryStream(binReader.ReadBytes(Convert.ToInt32(objectLength)))))
                                {
                                    MDLStatsReader sr = new MDLStatsReader();
                                    ObjectStatistics stats = sr.GetStatistics(objReader, filename);
                                    if (stats != null)
                                    {
                                        stats.GUID = objGuid;
                                        result.Add(stats);
                                        if (stats.Name == null)
                                        {
                                            if ((nameDict != null) && (nameDict.ContainsKey(stats.GUID)))
                                            {
                                                stats.Name = nameDict[stats.GUID];
                                            }
                                            else
                                            {
                                                // For example, the third object added from
                                                // "airport.bgl" becomes "airport02"; an index of 100
                                                // or more prints three digits.
                                                stats.Name = Path.GetFileNameWithoutExtension(filename) + result.IndexOf(stats).ToString("00");
                                            }
                                        }
                                    }
                                }
                                // Restoring the saved positions after each object, subsection and
                                // section keeps each table walk independent of where the nested
                                // reads left the stream.
                                binReader.BaseStream.Position = objectPos;
                            }
                            binReader.BaseStream.Position = subSectionPos;
                        }
                        binReader.BaseStream.Position = sectionPos;
                    }
                }
            }
            binReader.Close();

            return result;
        }
    }
}
