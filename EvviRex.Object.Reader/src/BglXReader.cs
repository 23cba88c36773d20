/*
 * Parses a BGL file's section table and builds a Scenery from its records: scenery-object sections
 * give library, sim-object, effect and car-parking placements, model sections pass each embedded
 * model blob to the MdlReader, and exclusion sections give rectangles. All parsing shares one
 * BinaryReader field that ReadFormat opens and the Parse helpers read from, so each helper depends
 * on the position its caller left. Every nested table is read by saving the position, jumping to
 * an offset and restoring it. An optional TXT file beside the BGL maps GUIDs to names, which are
 * applied to unnamed models.
 */
using EvviRex.FSUtils;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EvviRex.Object.Reader
{
    public class BglXReader : ObjectReader
    {
        /// <summary>
        /// Bits of the 16-bit flags word in each placement; ParseSceneryObject tests each bit into
        /// its own boolean, so a word of 5 sets AltIsAgl and NoCrash.
        /// </summary>
        [Flags]
        private enum SceneryObjectFlags : ushort
        {
            AltIsAgl = 1,
            NoAutogenSuppression = 2,
            NoCrash = 4,
            NoFog = 8,
            NoShadow = 16,
            NoZWrite = 32,
            NoZTest = 64
        }

        /// <summary>
        /// Record opcodes used inside scenery-object sections; 2 and 4 are layouts without the
        /// 16-byte instance GUID, while 11 and 13 carry one. BEACON is handled only among attached
        /// objects.
        /// </summary>
        private enum BglCompOpcodes
        {
            LIBRARYOBJECT_FS2004 = 2,
            EFFECT_FS2004 = 4,
            LIBRARYOBJECT = 11,
            EFFECT = 13,
            BEACON = 17,
            CARPARKING = 22,
            SIMOBJECT = 25
        }

        /// <summary>
        /// Shared by CanRead, ReadFormat and the Parse helpers; each helper reads at whatever
        /// position the caller left it.
        /// </summary>
        private BinaryReader binReader;
        /// <summary>
        /// GUID-to-name map from the companion TXT file; set to null when reading that file failed,
        /// so fallback names are used.
        /// </summary>
        private Dictionary<Guid, string> nameDict;
        private readonly MdlReader _mdlReader;

        public override bool CanRead(string filename)
        {
            if (Path.GetExtension(filename.ToLower()) == ".bgl")
            {
                // Both words stay 0 for files of 4 bytes or less, so such files are rejected.
                int magic1 = 0, magic2 = 0;

                // Opened read-only with ReadWrite sharing so files held open elsewhere can still
                // be probed; BinaryReader reads the two words little-endian.
                binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);

                if (binReader.BaseStream.Length > 4)
                {
                    magic1 = binReader.ReadUInt16();
                    magic2 = binReader.ReadUInt16();
                }

                binReader.Close();

                // The file is accepted only when both header words equal these constants;
                // ReadFormat repeats the same test.
                if ((magic1 == 0x0201) && (magic2 == 0x1992))
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        public override void CleanUp()
        {
            // Also closes a BinaryReader left open, for example when ReadFormat returned early on
            // a corrupt section table.
            _mdlReader.CleanUp();

            if (binReader != null)
            {
                binReader.Close();
            }

            binReader = null;
        }

        internal BglXReader(MdlReader mdlReader) : base(true, new string[] { "bgl" }, new string[] { "BGLComp BGL file" }, new ShortFormat[] { ShortFormat.BglX }, new ObjectProcessorType[] { }, true, default(TextureLayoutStyle))
        {
            _mdlReader = mdlReader;
        }

        /// <summary>
        /// Builds nameDict from the companion TXT file: each line that starts with a 32-digit hex
        /// GUID is split at its first space into the GUID and the rest as the name. The GUID text
        /// goes through GuidConverter before parsing, and only the first name seen for a GUID is
        /// kept. Any exception logs a warning and sets nameDict to null, so model names fall back
        /// to file-based names.
        /// </summary>
        private void ReadNameDict(string filename)
        {
            try
            {
                string nameFile = FindNameTXT(filename);

                if (nameFile != null)
                {
                    nameDict = new Dictionary<Guid, string>();
                    StreamReader nameReader = new StreamReader(nameFile);

                    while (!nameReader.EndOfStream)
                    {
                        string line = nameReader.ReadLine();
                        line = line.Trim();

                        if (StartsWithGUID(line))
                        {
                            int delim = line.IndexOf(' ');
                            string sGid = line.Substring(0, delim);
                            string name = line.Substring(delim + 1);
                            Guid fsxGuid = new Guid(GuidConverter.FS2004toFSX(sGid));
                            if (!nameDict.ContainsKey(fsxGuid))
                            {
                                nameDict.Add(fsxGuid, name);
                            }
                        }
                    }

                    nameReader.Close();
                }
            }
            catch
            {
                RaiseLogEvent("Reading of library name TXT file failed, some object names might be incorrect", EventLogLevel.LOG_WARNING);
                nameDict = null;
            }
        }

        /// <summary>
        /// Uppercases the line, then requires more than 32 characters, no leading '#', and each of
        /// the first 32 characters in '0'-'9' or 'A'-'F' (':' and 'G' are the characters just past
        /// those ranges). A line of 32 hex digits followed by " Tower" passes, while a '#' comment
        /// line fails.
        /// </summary>
        private bool StartsWithGUID(string line)
        {
            string uppercaseLine = line.ToUpper();

            if ((uppercaseLine.Length > 32) && (!uppercaseLine.StartsWith("#")))
            {
                for (int idx = 0; idx < 32; idx++)
                {
                    if (((uppercaseLine[idx] < '0') || (uppercaseLine[idx] >= ':')) && ((uppercaseLine[idx] < 'A') || (uppercaseLine[idx] >= 'G')))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Tries the BGL path with a .txt extension, e.g. "my scene.bgl" gives "my scene.txt", then
        /// the same path with every space in it replaced by '+' ("my+scene.txt"); returns null when
        /// neither exists.
        /// </summary>
        private string FindNameTXT(string filename)
        {
            string path = Path.ChangeExtension(filename, ".txt");
            if (File.Exists(path))
            {
                return path;
            }
            string pathAlt = path.Replace(' ', '+');
            if (File.Exists(pathAlt))
            {
                return pathAlt;
            }
            return null;
        }

        /// <summary>
        /// Opens the file, checks the header words, then walks the section table. Each section
        /// header points to a list of 16-byte sub-section headers, and each of those points to its
        /// records. Unknown section opcodes are passed over once their header is read.
        /// </summary>
        internal override Scenery ReadFormat(string filename, List<string> liveries = null)
        {
            if (ObjectReaderSettings.Default.SaveMDLFiles)
            {
                RaiseLogEvent("The option to decompile the BGL file into MDL files is enabled", EventLogLevel.LOG_WARNING);
            }

            var scene = new Scenery();

            // Names must be loaded before any model is read, since unnamed models are named from
            // nameDict as they are added.
            ReadNameDict(filename);

            binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);

            var magic1 = binReader.ReadUInt16();
            var magic2 = binReader.ReadUInt16();
            if ((magic1 == 0x0201) && (magic2 == 0x1992))
            {
                // Header layout: two magic words, a revision, 12 skipped bytes, the section count
                // at byte 20 and 32 more skipped bytes, so the section table starts at byte 56.
                var revision = binReader.ReadUInt32();
                binReader.BaseStream.Position += 8 + 4; // filedate + padding
                var sectionCount = binReader.ReadUInt32();
                binReader.BaseStream.Position += 32; // padding

                for (int index = 0; index < sectionCount; index++)
                {
                    // Each section header is 20 bytes (opcode, revision, sub-section count, offset
                    // and one more word); with fewer bytes left, reading stops and whatever was
                    // parsed so far is returned.
                    if (binReader.BaseStream.Length - binReader.BaseStream.Position < 20)
                    {
                        RaiseLogEvent("BGL file is corrupt, will stop reading", EventLogLevel.LOG_ERROR);

                        return scene;
                    }
                    var sectionOpcode = binReader.ReadUInt32();
                    binReader.BaseStream.Position += 4; // revision
                    var subSectionCount = binReader.ReadUInt32();
                    var sectionOffset = binReader.ReadUInt32();
                    binReader.ReadUInt32();
                    // Points just past this section header; it is restored after the section so
                    // the loop reads the next header.
                    long oldSectionPosition = binReader.BaseStream.Position;
                    if (sectionOpcode == 0x0025)
                    {
                        // Scenery object sub-section
                        binReader.BaseStream.Position = sectionOffset;
                        // Each 16-byte sub-section header gives an item count and an absolute
                        // offset to its records; the first and last words are not used here.
                        for (int idx = 0; idx < subSectionCount; idx++)
                        {
                            binReader.ReadUInt32();
                            var subSectionItems = binReader.ReadUInt32();
                            var subSectionOffset = binReader.ReadUInt32();
                            binReader.ReadUInt32();
                            long oldSubSectionPosition = binReader.BaseStream.Position;
                            binReader.BaseStream.Position = subSectionOffset;
                            // Each record begins with a 16-bit opcode and a 16-bit length that
                            // includes those 4 bytes; known records are read field by field, and
                            // other records are skipped by their length.
                            for (int subIdx = 0; subIdx < subSectionItems; subIdx++)
                            {
                                int opcode = binReader.ReadInt16();
                                int opcodeLength = binReader.ReadInt16();
                                if ((opcode == (int)BglCompOpcodes.LIBRARYOBJECT) || (opcode == (int)BglCompOpcodes.LIBRARYOBJECT_FS2004))
                                {
                                    var oi = new ObjectPlacement();
                                    // Only the newer opcode carries the 16-byte instance GUID
                                    // after the common fields.
                                    ParseSceneryObject(oi, opcode == (int)BglCompOpcodes.LIBRARYOBJECT);
                                    oi.GUID = ParseGuid();
                                    oi.Scale = binReader.ReadSingle();
                                    // Attached objects, if present, follow the library object
                                    // directly, so this must run after the scale is read.
                                    TryParseAttachedObject(oi);
                                    scene.AddItem(oi);
                                }
                                else if (opcode == (int)BglCompOpcodes.SIMOBJECT)
                                {
                                    var so = new SimObjectPlacement();
                                    ParseSceneryObject(so, true);
                                    so.Scale = binReader.ReadSingle();
                                    // The two 16-bit values, plus one, are used as the character
                                    // counts of the title string and then the path string, which
                                    // are read back to back.
                                    int titleOffset = binReader.ReadInt16();
                                    int filePathOffset = binReader.ReadInt16();
                                    so.ContainerTitle = ParseString(titleOffset + 1);
                                    so.ContainerPath = ParseString(filePathOffset + 1);
                                    scene.AddItem(so);
                                }
                                else if ((opcode == (int)BglCompOpcodes.EFFECT) || (opcode == (int)BglCompOpcodes.EFFECT_FS2004))
                                {
                                    bool useInstanceId = opcode == (int)BglCompOpcodes.EFFECT;
                                    var ef = new EffectPlacement();
                                    ParseSceneryObject(ef, useInstanceId);
                                    ef.EffectName = ParseString(80);
                                    // The fixed part of an effect record is 124 bytes with an
                                    // instance GUID (4 header + 40 placement + 80 name) or 108
                                    // without, and the rest is the parameter string; a length of
                                    // 140 with an instance GUID leaves 16 characters.
                                    int length = opcodeLength - (useInstanceId ? 124 : 108);
                                    if (length > 0)
                                    {
                                        ef.EffectParam = ParseString(length);
                                    }
                                    scene.AddItem(ef);
                                }
                                else if (opcode == (int)BglCompOpcodes.CARPARKING)
                                {
                                    var cp = new CarParking();
                                    ParseSceneryObject(cp, true);
                                    // Vertices are stored latitude first, but the vector takes
                                    // longitude as X and latitude as Y, with zero height.
                                    int vertices = binReader.ReadInt16();
                                    for (int vertIdx = 0; vertIdx < vertices; vertIdx++)
                                    {
                                        double lat = binReader.ReadDouble();
                                        double lon = binReader.ReadDouble();
                                        cp.AddVertex(new Vector3D(lon, lat, 0));
                                    }
                                    scene.AddItem(cp);
                                }
                                else
                                {
                                    // A length under 4 could not move past the record header, so
                                    // the loop would read the same bytes again; the rest of this
                                    // sub-section is abandoned instead.
                                    if (opcodeLength < 4)
                                    {
                                        RaiseLogEvent("BGL file contains an invalid record length, skipping the rest of the subsection", EventLogLevel.LOG_WARNING);
                                        break;
                                    }
                                    // The 4 header bytes are already consumed, so skipping length
                                    // - 4 lands on the next record.
                                    binReader.BaseStream.Position += opcodeLength - 4;
                                }
                            }
                            binReader.BaseStream.Position = oldSubSectionPosition;
                        }
                        binReader.BaseStream.Position = oldSectionPosition;
                    }
                    else if (sectionOpcode == 0x002b)
                    {
                        // Model data sub-section
                        binReader.BaseStream.Position = sectionOffset;
                        for (int idx = 0; idx < subSectionCount; idx++)
                        {
                            // Each model entry is 24 bytes: a 16-byte GUID, an offset relative to
                            // the sub-section start and a data length.
                            binReader.ReadUInt32();
                            var subSectionItems = binReader.ReadUInt32();
                            var subSectionOffset = binReader.ReadUInt32();
                            binReader.ReadUInt32();
                            long oldSubSectionPosition = binReader.BaseStream.Position;

                            // An offset past the end of the file stops the remaining sub-sections
                            // of this section only; later sections are still read.
                            if (subSectionOffset < (uint)binReader.BaseStream.Length)
                            {
                                binReader.BaseStream.Position = subSectionOffset;
                            }
                            else
                            {
                                RaiseLogEvent("Failed to read subsection, stopping!", EventLogLevel.LOG_WARNING);
                                break;
                            }

                            for (int subIdx = 0; subIdx < subSectionItems; subIdx++)
                            {
                                Guid objectId = new Guid(binReader.ReadBytes(0x10));
                                var fileOffset = binReader.ReadUInt32();
                                var dataLength = binReader.ReadUInt32();
                                if (ObjectReaderSettings.Default.DebugMode)
                                {
                                    RaiseLogEvent($"[{scene.ObjectModelList.Count}] Starting reading object {objectId} with length {dataLength}", EventLogLevel.LOG_INFO);
                                }
                                long oldObjPosition = binReader.BaseStream.Position;
                                // For example, a sub-section at 0x1000 with an entry offset of
                                // 0x40 places the model data at 0x1040.
                                binReader.BaseStream.Position = (long)subSectionOffset + fileOffset;

                                // Keeps ReadBytes from returning a short blob; the entry is
                                // skipped, and the next entry header is read from the saved
                                // position.
                                if (dataLength > binReader.BaseStream.Length - binReader.BaseStream.Position)
                                {
                                    RaiseLogEvent($"Object {objectId} extends beyond the end of the BGL file and is skipped", EventLogLevel.LOG_WARNING);
                                    binReader.BaseStream.Position = oldObjPosition;
                                    continue;
                                }

                                // Progress is the fraction of the file reached at this model's
                                // start.
                                RaiseProgressEvent((double)binReader.BaseStream.Position / binReader.BaseStream.Length);

                                // Copying the blob into its own MemoryStream confines the
                                // MdlReader to this model's bytes.
                                var memStream = new MemoryStream(binReader.ReadBytes(Convert.ToInt32(dataLength)));
                                // When saving is enabled the blob is written out first, and
                                // memStream is rewound afterwards so the same bytes can still be
                                // parsed; without the import option the model is not parsed at
                                // all.
                                if (ObjectReaderSettings.Default.SaveMDLFiles)
                                {
                                    // Each model is saved as <GUID>.mdl next to the package;
                                    // FileMode.Create truncates an older, longer file.
                                    BinaryWriter writer = new BinaryWriter(new FileStream(Path.Combine(Path.GetDirectoryName(filename), $"{objectId}.mdl"), FileMode.Create));
                                    byte[] byteArray = new byte[(int)dataLength];
                                    memStream.Read(byteArray, 0, Convert.ToInt32(dataLength));
                                    writer.Write(byteArray);
                                    writer.Close();
                                    memStream.Position = 0;
                                    if (!ObjectReaderSettings.Default.ImportWhileSaveMDLFiles)
                                    {
                                        binReader.BaseStream.Position = oldObjPosition;
                                        continue;
                                    }
                                }
                                // CheckVersion runs before ReadStream on the same reader, and the
                                // MdlReader is cleaned after each model. Any exception is logged
                                // and that model is dropped without stopping the file.
                                using (var objReader = new BinaryReader(memStream))
                                {
                                    ObjectModel om;
                                    FsVersion version = FsVersion.Undefined;
                                    try
                                    {
                                        version = _mdlReader.CheckVersion(objReader);
                                        om = _mdlReader.ReadStream(objReader, dataLength, filename);
                                        _mdlReader.CleanUp();
                                    }
                                    catch
                                    {
                                        RaiseLogEvent($"Failed to read MDL object from BGL file", EventLogLevel.LOG_WARNING);
                                        om = null;
                                    }

                                    if (om != null)
                                    {
                                        om.GUID = objectId;

                                        // Only models whose detected version equals this value get
                                        // the source path and post-processing; the others are
                                        // added as read.
                                        if (version == FsVersion.FSX)
                                        {
                                            om.FilePath = filename;
                                            PerformPostProcessing(om);
                                        }

                                        scene.AddItem(om);

                                        // Naming happens after AddItem. A model without a name
                                        // takes its name from nameDict, or else from the BGL base
                                        // name plus ObjectModelList.Count in at least three
                                        // digits, so "hangar" with a count of 7 gives "hangar007".
                                        if (string.IsNullOrEmpty(om.Name))
                                        {
                                            if ((nameDict != null) && nameDict.ContainsKey(om.GUID))
                                            {
                                                om.Name = nameDict[om.GUID];
                                            }
                                            else
                                            {
                                                om.Name = Path.GetFileNameWithoutExtension(filename) + scene.ObjectModelList.Count.ToString("000");
                                            }
                                        }
                                    }

                                }
                                binReader.BaseStream.Position = oldObjPosition;
                            }

                            binReader.BaseStream.Position = oldSubSectionPosition;
                        }

                        binReader.BaseStream.Position = oldSectionPosition;
                    }
                    else if (sectionOpcode == 0x002e)
                    {
                        // Exclusion rectangles
                        binReader.BaseStream.Position = sectionOffset;
                        // The fourth header word is only tested for zero; when it is zero, none of
                        // the sub-section's records are read.
                        for (int idx = 0; idx < subSectionCount; idx++)
                        {
                            binReader.ReadUInt32();
                            var subSectionItems = binReader.ReadUInt32();
                            var subSectionOffset = binReader.ReadUInt32();
                            var exclPtHeaderOffset = binReader.ReadUInt32();
                            long oldSubSectionPosition = binReader.BaseStream.Position;

                            binReader.BaseStream.Position = subSectionOffset;

                            if (exclPtHeaderOffset > 0)
                            {
                                for (int subIdx = 0; subIdx < subSectionItems; subIdx++)
                                {
                                    var excl = new ExclusionRectangle();
                                    // Each rectangle record is 20 bytes: a flags word, a skipped
                                    // 16-bit value and four 32-bit coordinates.
                                    excl.ExclusionFlags = (ExclusionRectangle.EExclusionFlags)binReader.ReadUInt16();
                                    binReader.ReadInt16();
                                    // Same encodings as placements: longitude runs from -180 at
                                    // raw 0 to +180 at 0x30000000, and latitude from +90 at raw 0
                                    // down to -90 at 0x20000000, so the northern edge holds the
                                    // smaller raw latitude.
                                    excl.LongitudeMinimum = binReader.ReadInt32() * 360.0 / 0x30000000 - 180.0;
                                    excl.LatitudeMaximum = (90.0 - (binReader.ReadInt32() * 180.0 / 0x20000000));
                                    excl.LongitudeMaximum = binReader.ReadInt32() * 360.0 / 0x30000000 - 180.0;
                                    excl.LatitudeMinimum = (90.0 - (binReader.ReadInt32() * 180.0 / 0x20000000));
                                    scene.AddItem(excl);
                                }
                            }

                            binReader.BaseStream.Position = oldSubSectionPosition;
                        }

                        binReader.BaseStream.Position = oldSectionPosition;
                    }
                }
            }
            else
            {
                RaiseLogEvent("This is not a supported BGL file", EventLogLevel.LOG_ERROR);
            }

            binReader.Close();

            // The summary counts cover the whole file, including items from every section type.
            RaiseLogEvent($"Read {scene.ObjectModelList.Count} object models, {scene.PlacementList.Count} object placements, {scene.EffectList.Count} effect placements", EventLogLevel.LOG_INFO);
            RaiseProgressEvent(1);
            return scene;
        }


        /// <summary>
        /// Reads the 24-byte common placement block, then the 16-byte instance GUID when requested.
        /// The block holds three 32-bit position values, the flags word, three 16-bit angles, the
        /// complexity value and 2 padding bytes, and callers rely on the reader being left right
        /// after it.
        /// </summary>
        private void ParseSceneryObject(GenericPlacement place, bool readInstanceId)
        {
            // Longitude: raw 0 gives -180 and 0x18000000 gives 0. Latitude: raw 0x10000000 gives
            // 0. Altitude is stored in thousandths, so 12500 gives 12.5.
            place.Longitude = binReader.ReadInt32() * 360.0 / 0x30000000 - 180.0;
            place.Latitude = (90.0 - (binReader.ReadInt32() * 180.0 / 0x20000000));
            place.Altitude = binReader.ReadInt32() / 1000.0;
            var flags = (SceneryObjectFlags)binReader.ReadUInt16();
            place.AltIsAgl = (flags & SceneryObjectFlags.AltIsAgl) == SceneryObjectFlags.AltIsAgl;
            place.NoAutogenSuppresion = (flags & SceneryObjectFlags.NoAutogenSuppression) == SceneryObjectFlags.NoAutogenSuppression;
            place.NoCrash = (flags & SceneryObjectFlags.NoCrash) == SceneryObjectFlags.NoCrash;
            place.NoFog = (flags & SceneryObjectFlags.NoFog) == SceneryObjectFlags.NoFog;
            place.NoShadow = (flags & SceneryObjectFlags.NoShadow) == SceneryObjectFlags.NoShadow;
            place.NoZTest = (flags & SceneryObjectFlags.NoZTest) == SceneryObjectFlags.NoZTest;
            place.NoZWrite = (flags & SceneryObjectFlags.NoZWrite) == SceneryObjectFlags.NoZWrite;
            // Angles are signed 16-bit fractions of a full turn: 16384 gives 90 degrees and -16384
            // gives -90.
            place.Pitch = binReader.ReadInt16() * 360.0 / 65536.0;
            place.Roll = binReader.ReadInt16() * 360.0 / 65536.0;
            place.Heading = binReader.ReadInt16() * 360.0 / 65536.0;
            place.Complexity = (ImageComplexity)binReader.ReadInt16();
            binReader.ReadBytes(2); // Padding
            if (readInstanceId)
            {
                place.InstanceID = new Guid(binReader.ReadBytes(16));
            }
        }

        private Guid ParseGuid()
        {
            return new Guid(binReader.ReadBytes(16));
        }

        /// <summary>
        /// Reads exactly length characters through the ASCII reader and strips NUL padding from
        /// both ends, so fixed-width fields such as the 80-character effect name come back
        /// unpadded.
        /// </summary>
        private string ParseString(int length)
        {
            return (new string(binReader.ReadChars(length))).Trim('\0');
        }

        /// <summary>
        /// Peeks at the record after a library object: an opcode 0x1002 with length 4 opens a list
        /// of attached-object records that ends with 0x1003. Anything else is rewound so the main
        /// loop reads it. Each attached record is parsed by type and then skipped by its length, so
        /// unhandled types are passed over.
        /// </summary>
        private void TryParseAttachedObject(ObjectPlacement place)
        {
            long oldPosition = binReader.BaseStream.Position;
            // Fewer than 4 bytes left means no record header can follow.
            if (oldPosition > binReader.BaseStream.Length - 4)
            {
                return;
            }

            int opcode = binReader.ReadInt16();
            int length = binReader.ReadInt16();

            if ((opcode == 0x1002) && (length == 4))
            {
                opcode = binReader.ReadInt16();
                length = binReader.ReadInt16();

                // The loop also ends on a length below 4, which could not advance past the header;
                // when 0x1003 ends it, the end marker's 4 bytes are already consumed.
                while ((opcode != 0x1003) && (length >= 4))
                {
                    long oldOpcodePosition = binReader.BaseStream.Position;

                    if (opcode == (int)BglCompOpcodes.LIBRARYOBJECT)
                    {
                        var attach = new BglXAttachedObjectLibrary();
                        ParseAttachedObject(attach, length);
                        attach.GUID = ParseGuid();
                        attach.Scale = binReader.ReadSingle();
                        place.AttachedObjects.Add(attach);
                    }
                    else if (opcode == (int)BglCompOpcodes.EFFECT)
                    {
                        var attach = new BglXAttachedObjectEffect();
                        var strOffset = ParseAttachedObject(attach, length);
                        attach.EffectName = ParseString(80);
                        // The parameter fills the gap between the 80-character name, which ends at
                        // byte 124, and the attach-point name at strOffset; a strOffset of 140
                        // leaves 16 characters.
                        var effectParamLength = strOffset - 124;
                        if (effectParamLength > 0)
                        {
                            attach.EffectParam = ParseString(effectParamLength);
                        }
                        place.AttachedObjects.Add(attach);
                    }
                    else if (opcode == (int)BglCompOpcodes.BEACON)
                    {
                        var attach = new BglXAttachedObjectBeacon();
                        ParseAttachedObject(attach, length);
                        attach.SetBeaconType(binReader.ReadInt32());
                        place.AttachedObjects.Add(attach);
                    }

                    // oldOpcodePosition is 4 bytes into the record, so this lands at record start
                    // plus length, however much the parser consumed.
                    binReader.BaseStream.Position = oldOpcodePosition + length - 4;
                    opcode = binReader.ReadInt16();
                    length = binReader.ReadInt16();
                }
            }
            else
            {
                binReader.BaseStream.Position = oldPosition;
            }
        }

        /// <summary>
        /// strOffset is the attach-point name's offset from the record start. After reading it the
        /// reader is 6 bytes in, hence the jump of strOffset - 6, and the name runs to the record
        /// end as size - strOffset characters. The reader then returns to read the fixed fields,
        /// and strOffset is returned so the effect case can size its parameter string.
        /// </summary>
        private int ParseAttachedObject(BglXAttachedObject attach, int size)
        {
            int strOffset = binReader.ReadUInt16();

            long oldPosition = binReader.BaseStream.Position;
            binReader.BaseStream.Position += strOffset - 6;
            attach.AttachPointName = ParseString(size - strOffset);
            binReader.BaseStream.Position = oldPosition;

            // The fixed fields after strOffset take 38 bytes: three 16-bit angles on the same turn
            // scale as placements, a three-float bias, the instance GUID, and the 16-bit
            // probability and randomness.
            attach.Pitch = binReader.ReadInt16() * 360.0 / 65536.0;
            attach.Bank = binReader.ReadInt16() * 360.0 / 65536.0;
            attach.Heading = binReader.ReadInt16() * 360.0 / 65536.0;
            attach.Bias = new Vector3D(binReader.ReadSingle(), binReader.ReadSingle(), binReader.ReadSingle());
            attach.InstanceId = new Guid(binReader.ReadBytes(16));
            attach.Probability = binReader.ReadUInt16();
            attach.Randomness = binReader.ReadUInt16();
            return strOffset;
        }
    }
}
