/*
 * Reads a binary BGL scenery file whose first two 16-bit words match a fixed signature and turns
 * it into a Scenery of library object and effect placements, embedded MDL object models and
 * exclusion rectangles. Read opens the file into the shared binReader field, walks the section
 * table and, for each known section type, jumps to subsection and record offsets, then returns to
 * saved positions so the table walk can go on. The private Parse helpers all consume bytes from
 * that same binReader at its current position, so the order they are called in follows the record
 * layout. Model records are copied into memory and handed to an MDLReader, and unnamed models are
 * named from an optional TXT file loaded by ReadNameDict. Progress and log messages go out through
 * events, and CleanUp closes a reader left open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EvviRex.ObjectModel3D;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.FSUtils;

namespace EvviRex.ObjectReader
{
    /// <summary>
    /// BGLReader creates one of these and tries it before its older-format reader, forwarding its
    /// progress events.
    /// </summary>
    public class BGLXReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {
        /// <summary>
        /// Cursor over the file being read; Read sets it and every Parse helper reads from it, so
        /// it is only meaningful during Read. Read closes it at the end, and CleanUp closes it if a
        /// failure left it open.
        /// </summary>
        private BinaryReader binReader;
        /// <summary>
        /// Maps library object GUIDs to display names from the companion TXT file; ReadNameDict
        /// sets it, and it is null after reading the TXT failed.
        /// </summary>
        private Dictionary<Guid, string> nameDict;

        public event EventLogMessage EventLogMessage;
        public event ProgressMessage ProgressMessage;

        /// <summary>
        /// Gets the filetypes that can be exported by this class
        /// </summary>
        /// <returns>File extension</returns>
        public string[] GetExtension()
        {
            return new string[] { "bgl" };
        }

        /// <summary>
        /// Gets the description of the formats that can be exported by this class
        /// </summary>
        /// <returns>File description</returns>
        public string[] GetDescription()
        {
            return new string[] { "BGLComp BGL file" };
        }

        /// <summary>
        /// Returns true, where the BGLReader wrapper returns false for itself.
        /// </summary>
        public bool HasParentReader()
        {
            return true;
        }

        /// <summary>
        /// Can this reader read/import the specified file?
        /// </summary>
        /// <param name="filename">The filename to check</param>
        /// <returns>True if the reader can read the specified file.</returns>
        public bool CanRead(string filename)
        {
            // Only a .bgl extension, in any case, is opened; other names return false without
            // touching the disk.
            if (Path.GetExtension(filename.ToLower()) == ".bgl")
            {
                ushort headerOne = 0;
                int headerTwo = 0;
                // FileShare.ReadWrite lets the check open a file that another process has open for
                // writing.
                BinaryReader reader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
                // Both words stay zero when the file is 4 bytes or shorter, which fails the
                // signature test below.
                if (reader.BaseStream.Length > 4)
                {
                    headerOne = reader.ReadUInt16();
                    headerTwo = reader.ReadUInt16();
                }
                reader.Close();
                // The signature is the first word equal to 0x201 and the second to 0x1992, the
                // same test Read repeats before parsing.
                if (headerOne == 0x201 && headerTwo == 0x1992)
                {
                    //FSX or P3D file
                    return true;
                }
                else
                {
                    return false;
                }
            }
            //probably not a bgl
            return false;
        }

        /// <summary>
        /// Clear any temporary files or data after export/save or when there is an error
        /// </summary>
        public void CleanUp()
        {
            // Setting the field to null afterwards makes a second CleanUp call do nothing.
            if (binReader != null)
            {
                binReader.Close();
            }
            binReader = null;
        }

        /// <summary>
        /// Log an event message through an event
        /// </summary>
        /// <param name="message">Log message</param>
        /// <param name="level">Log eventlevel</param>
        private void RaiseLogEvent(string message, EventLogLevel level)
        {
            if (EventLogMessage != null)
            {
                // Messages are tagged with the source name BGLXReader; with no subscribers nothing
                // is sent.
                EventLogMessage(message, "BGLXReader", DateTime.Now, level);
            }
        }

        /// <summary>
        /// Raise a progress message
        /// </summary>
        /// <param name="progress">Value between 0.0f and 1.0f</param>
        private void RaiseProgressEvent(double progress)
        {
            if (ProgressMessage != null)
            {
                // The activity text is fixed; BGLReader subscribes and forwards the value under
                // its own ProgressMessage event.
                ProgressMessage(progress, "Reading BGLX");
            }
        }

        /// <summary>
        /// BGL compiler record opcodes
        /// </summary>
        private enum BglCompOpcodes : int
        {
            /// <summary>
            /// The _FS2004 opcodes carry the same records without the 16-byte instance GUID, which
            /// is why Read passes false to ParseSceneryObject for them.
            /// </summary>
            LIBRARYOBJECT_FS2004 = 2,
            EFFECT_FS2004 = 4,
            LIBRARYOBJECT = 11,
            EFFECT = 13,
            /// <summary>
            /// Recognised only inside attached-object lists by TryParseAttachedObject.
            /// </summary>
            BEACON = 17
        }

        /// <summary>
        /// Scenery object flags
        /// </summary>
        [Flags]
        private enum SceneryObjectFlags : ushort
        {
            /// <summary>
            /// Altitude  is the height AGL
            /// </summary>
            AltIsAgl = 1,
            /// <summary>
            /// Exclude this scenery object from any potential creation of any of the layered, concentric, autogen files that
            /// would normally be created to receive the autogen that should be there.
            /// </summary>
            NoAutogenSuppression = 2,
            /// <summary>
            /// Each bit is tested on its own in ParseSceneryObject, so several can be set together;
            /// e.g. raw 0x0009 gives AltIsAgl and NoFog.
            /// </summary>
            NoCrash = 4,
            /// <summary>
            /// Object is unaffected by current visibility environment.
            /// </summary>
            NoFog = 8,
            /// <summary>
            /// Object will not contribute to the color or shape of any shadows in the sim
            /// </summary>
            NoShadow = 16,
            NoZWrite = 32,
            NoZTest = 64
        }

        public BGLXReader()
        {
            // Registers with the EventDistributor singleton on construction; the finalizer undoes
            // it.
            EventDistributor.Instance.RegisterComponent(this);
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the instance, so unregistering is not
        /// tied to CleanUp.
        /// </summary>
        ~BGLXReader()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        /// <summary>
        /// Builds nameDict from a TXT next to the BGL: each line whose first 32 characters are hex
        /// digits is split at its first space into a GUID token and a name. Any exception,
        /// including a GUID line with no space, where IndexOf gives -1 and Substring throws, drops
        /// the whole dictionary and logs a warning, so naming falls back to the file-based scheme
        /// in Read.
        /// </summary>
        private void ReadNameDict(string filename)
        {
            try
            {
                //find the txt file first
                string txtname = FindNameTXT(filename);
                //Loaded from TXT with same name
                if (txtname != null)
                {
                    nameDict = new Dictionary<Guid, string>();

                    StreamReader sr = new StreamReader(txtname);

                    while (!sr.EndOfStream)
                    {
                        string line = sr.ReadLine();
                        // Trimming first means leading indentation does not hide a GUID and a
                        // trailing space is not taken as the separator.
                        line = line.Trim();
                        if (StartsWithGUID(line))
                        {
                            int whitespace = line.IndexOf(' ');
                            string first = line.Substring(0, whitespace);
                            string second = line.Substring(whitespace + 1);
                            // The token is passed through GUIDConverter.FS2004toFSX and the result
                            // parsed as a Guid; a string the Guid constructor cannot parse throws
                            // into the catch below.
                            Guid guid = new Guid(GUIDConverter.FS2004toFSX(first));
                            // With duplicate GUIDs the first line wins and later ones are ignored.
                            if (!nameDict.ContainsKey(guid))
                            {
                                nameDict.Add(guid, second);
                            }
                        }
                    }
                    sr.Close();
                }
            }
            catch
            {
                RaiseLogEvent("Reading of library name TXT file failed, some object names might be incorrect", EventLogLevel.WARNING);
                nameDict = null;
            }
        }

        /// <summary>
        /// Can the line start with a GUID?
        /// </summary>
        /// <param name="line">Text Line</param>
        private bool StartsWithGUID(string line)
        {
            // Upper-casing lets lower-case hex pass the A–F test; 58 and 71 are the character
            // codes just past '9' and 'F'.
            string str = line.ToUpper();
            // More than 32 characters are required, so a line of exactly 32 hex digits with
            // nothing after it is rejected, as is any line starting with #.
            if (str.Length > 32 && !str.StartsWith("#"))
            {
                for (int i = 0; i < 32; i++)
                {
                    if (!(str[i] >= '0' && str[i] < 58) && !(str[i] >= 'A' && str[i] < 71))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Find a name txt file with a name similar to the specified filename
        /// </summary>
        /// <param name="filename">BGL filename</param>
        /// <returns>Name of a valid txt file or null if not found</returns>
        private string FindNameTXT(string filename)
        {
            //Same filename but with .txt extension
            string txtname = Path.ChangeExtension(filename, ".txt");
            if (File.Exists(txtname))
            {
                return txtname;
            }

            //Same filename but with .txt extension, spaces replaced by plus sign
            string txtname2 = txtname.Replace(' ', '+');
            // The second try replaces every space in the whole path, directory included, with '+';
            // e.g. My Town.bgl is looked up as My+Town.txt.
            if (File.Exists(txtname2))
            {
                return txtname2;
            }
            //return null if not found
            return null;
        }

        /// <summary>
        /// Read the specified file
        /// </summary>
        /// <param name="filename">Filename to read</param>
        /// <returns>Scenery read from the file</returns>
        public Scenery Read(string filename)
        {
            RaiseLogEvent(String.Concat("Starting reading of file ", filename), EventLogLevel.INFORMATION);
            RaiseProgressEvent(0);
            if (ObjectReaderSettings.Default.SaveMDLFiles)
            {
                RaiseLogEvent("The option to decompile the BGL file into MDL files is enabled", EventLogLevel.WARNING);
            }
            // Returned even when the header is bad, so callers get an empty Scenery rather than
            // null.
            Scenery scen = new Scenery();
            // One MDLReader serves every model record; its CleanUp runs after each successful
            // model read.
            MDLReader mdlReader = new MDLReader();

            // Must run before the model section is reached so unnamed models can be looked up.
            ReadNameDict(filename);

            binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
            // Read checks the signature itself and does not depend on CanRead having been called.
            ushort headerOne = binReader.ReadUInt16();
            int headerTwo = binReader.ReadUInt16();

            //Found valid header
            if (headerOne == 0x201 && headerTwo == 0x1992)
            {
                // Four bytes after the signature are discarded; with the 12 and 32 reserved bytes
                // below, the section count sits at offset 20 and the first section header at 56.
                binReader.ReadInt32();

                //Reserved 12 bytes
                binReader.BaseStream.Position += 12;

                //Number of sections
                uint sectionCount = binReader.ReadUInt32();

                //Reserved 32 bytes
                binReader.BaseStream.Position += 32;

                // Each section header is 20 bytes: type, skipped size, subsection count, absolute
                // offset of the first subsection and 4 reserved bytes; unknown types are passed
                // over without moving the cursor.
                for (int spos = 0; spos < sectionCount; spos++)
                {
                    uint sectionType = binReader.ReadUInt32();
                    //Skip the section size
                    binReader.BaseStream.Position += 4;
                    uint subsectionCount = binReader.ReadUInt32();
                    uint firstSubsectionOffset = binReader.ReadUInt32();
                    //Reserved 4 bytes
                    binReader.ReadUInt32();

                    //Save current position
                    long savedPosition = binReader.BaseStream.Position;

                    //This is a static object
                    if (sectionType == 37)
                    {
                        // Subsection headers are 16 bytes: record type, ignored here, record
                        // count, absolute offset of the first record and a record size that this
                        // section ignores.
                        binReader.BaseStream.Position = firstSubsectionOffset;
                        for (int n = 0; n < subsectionCount; n++)
                        {
                            //recordType == 0xBC67, normal subsection
                            binReader.ReadUInt32();
                            uint recordCnt = binReader.ReadUInt32();
                            uint firstRecordOffset = binReader.ReadUInt32();
                            //recordSize
                            binReader.ReadUInt32();
                            // recordPosition is the next subsection header; restoring it after the
                            // records lets headers be read back to back while their records live
                            // elsewhere.
                            long recordPosition = binReader.BaseStream.Position;
                            binReader.BaseStream.Position = firstRecordOffset;
                            for (int i = 0; i < recordCnt; i++)
                            {
                                //Read structure GenericSceneryObject
                                int innerOpcode = binReader.ReadInt16();
                                // length is the whole record size including these 4 header bytes,
                                // which the skip in the else branch relies on.
                                int length = binReader.ReadInt16();
                                if (innerOpcode == (int)BglCompOpcodes.LIBRARYOBJECT || innerOpcode == (int)BglCompOpcodes.LIBRARYOBJECT_FS2004)
                                {
                                    ObjectPlacement op = new ObjectPlacement();
                                    // Opcode 11 reads the instance GUID and opcode 2 does not;
                                    // afterwards the cursor sits on the object GUID.
                                    ParseSceneryObject(op, innerOpcode == (int)BglCompOpcodes.LIBRARYOBJECT);
                                    //Read structure ObjectRecord
                                    op.GUID = ParseGuid();
                                    op.Scale = binReader.ReadSingle();
                                    // Consumes a trailing attached-object list if one follows,
                                    // otherwise leaves the cursor where the next record starts.
                                    TryParseAttachedObject(op);
                                    scen.AddItem(op);
                                }
                                else if (innerOpcode == (int)BglCompOpcodes.EFFECT || innerOpcode == (int)BglCompOpcodes.EFFECT_FS2004)
                                {
                                    bool isFSXMode = innerOpcode == (int)BglCompOpcodes.EFFECT;
                                    //Read structure EffectSceneryObject
                                    EffectPlacement ep = new EffectPlacement();
                                    ParseSceneryObject(ep, isFSXMode);
                                    //Read structure EffectRecord
                                    ep.EffectName = ParseString(80);
                                    //unknown - 124 for FSX/P3D, 108 for FS9
                                    int len = (length - (isFSXMode ? (124 - 12 - 4) : (108 - 12 - 4))) - (12 + 4);
                                    // len works out to length minus 124 for FSX and length minus
                                    // 108 for FS9, that is the 4-byte header plus the placement
                                    // block of 40 or 24 bytes plus the 80-byte name; e.g. an FSX
                                    // record of length 140 leaves 16 bytes of parameter text, and
                                    // one of exactly 124 leaves none.
                                    if (len > 0)
                                    {
                                        // No skip to length follows, so the next record is read
                                        // from where the parameter text ends.
                                        ep.EffectParam = ParseString(len);
                                    }
                                    scen.AddItem(ep);
                                }
                                else
                                {
                                    // A length under 4 cannot cover its own header and would move
                                    // the skip backwards, so the rest of this subsection's records
                                    // are abandoned.
                                    if (length < 4)
                                    {
                                        RaiseLogEvent("Failed to read subsection, stopping!", EventLogLevel.WARNING);
                                        break;
                                    }
                                    // The 4 header bytes are already consumed, so only length - 4
                                    // remain; e.g. length 20 skips 16 bytes.
                                    binReader.BaseStream.Position += length - 4;
                                }
                            }
                            binReader.BaseStream.Position = recordPosition;
                        }
                        // Back to just after this section's 20-byte header, which is where the
                        // next section header starts.
                        binReader.BaseStream.Position = savedPosition;
                    }
                    //Model data
                    else if (sectionType == 43)
                    {
                        binReader.BaseStream.Position = firstSubsectionOffset;
                        for (int n = 0; n < subsectionCount; n++)
                        {
                            //recordType == 0xBC71, normal subsection
                            binReader.ReadUInt32();
                            uint recordCnt = binReader.ReadUInt32();
                            uint firstRecordOffset = binReader.ReadUInt32();
                            //recordSize
                            binReader.ReadUInt32();
                            long recordPosition = binReader.BaseStream.Position;
                            // An out-of-file record offset ends this section's subsection loop;
                            // the section's saved position is still restored below.
                            if (firstRecordOffset < binReader.BaseStream.Length)
                            {
                                binReader.BaseStream.Position = firstRecordOffset;
                            }
                            else
                            {
                                RaiseLogEvent("Failed to read subsection, stopping!", EventLogLevel.WARNING);
                                break;
                            }
                            // Each model record is 24 bytes: a 16-byte GUID, then an offset
                            // relative to firstRecordOffset and the byte size of the MDL data.
                            for (int i = 0; i < recordCnt; i++)
                            {
                                Guid guid = new Guid(binReader.ReadBytes(16));
                                uint subrecordOffset = binReader.ReadUInt32();
                                uint subrecordSize = binReader.ReadUInt32();
                                if (ObjectReaderSettings.Default.DebugMode)
                                {
                                    RaiseLogEvent(String.Format("[{2}] Starting reading object {0} with length {1}", guid, subrecordSize, scen.ObjectModelList.Count), EventLogLevel.INFORMATION);
                                }
                                // The cast makes the sum a long, so large uint values do not wrap;
                                // a model reaching past the end of the file is logged and skipped.
                                if ((long)firstRecordOffset + subrecordOffset + subrecordSize > binReader.BaseStream.Length)
                                {
                                    RaiseLogEvent("Failed to read MDL object from BGL file", EventLogLevel.WARNING);
                                    continue;
                                }
                                //Save current position
                                long oldPosition = binReader.BaseStream.Position;
                                // The MDL data starts at firstRecordOffset + subrecordOffset; e.g.
                                // 0x2000 + 0x40 puts it at 0x2040.
                                binReader.BaseStream.Position = firstRecordOffset + subrecordOffset;

                                // Progress is the fraction of the file before this model's data.
                                RaiseProgressEvent(((double)binReader.BaseStream.Position / binReader.BaseStream.Length));

                                // Copying the MDL bytes into a MemoryStream keeps MDLReader off
                                // the BGL stream, so its reads cannot move binReader's position.
                                MemoryStream ms = new MemoryStream(binReader.ReadBytes(Convert.ToInt32(subrecordSize)));
                                //Save MDL to harddrive
                                if (ObjectReaderSettings.Default.SaveMDLFiles)
                                {
                                    // Writes {guid}.mdl beside the BGL, replacing any existing
                                    // file of that name.
                                    BinaryWriter writer = new BinaryWriter(new FileStream(Path.Combine(Path.GetDirectoryName(filename), string.Format("{0}.mdl", guid)), FileMode.Create));
                                    byte[] buffer = new byte[subrecordSize];
                                    ms.Read(buffer, 0, Convert.ToInt32(subrecordSize));
                                    writer.Write(buffer);
                                    writer.Close();
                                    // Rewinds the memory stream after the copy so the import below
                                    // reads the MDL from its start.
                                    ms.Position = 0;
                                    // With import switched off the model is only saved: the cursor
                                    // is restored and the model never reaches the Scenery.
                                    if (ObjectReaderSettings.Default.ImportWhileSaveMDLFiles == false)
                                    {
                                        binReader.BaseStream.Position = oldPosition;
                                        continue;
                                    }
                                }

                                using (BinaryReader mdlReaderInner = new BinaryReader(ms))
                                {
                                    ObjectModel mdlModel;
                                    FSVersion version = FSVersion.FS9;
                                    try
                                    {
                                        // CheckVersion runs first on the same reader, then
                                        // ReadStream parses the model; an exception from either
                                        // discards only this model.
                                        version = mdlReader.CheckVersion(mdlReaderInner);
                                        mdlModel = mdlReader.ReadStream(mdlReaderInner, subrecordSize);
                                        mdlReader.CleanUp();
                                    }
                                    catch
                                    {
                                        //Something went really wrong while reading this mdl, but we don't want to stop the whole file
                                        RaiseLogEvent("Failed to read MDL object from BGL file", EventLogLevel.WARNING);
                                        mdlModel = null;
                                    }
                                    
                                    if (mdlModel != null)
                                    {
                                        mdlModel.GUID = guid;
                                        mdlModel.FilePath = filename;
                                        // Models with complex animations are flagged so animation
                                        // export is disallowed for them.
                                        mdlModel.DisallowAnimationExport = mdlModel.HasComplexAnimations();
                                        //apply FS2002 semi transparency processing
                                        if (version == FSVersion.FS2002)
                                        {
                                            // Only models reported as FS2002 get SetAlphaTextures.
                                            mdlModel.SetAlphaTextures();
                                        }
                                        // The model is added before naming; the name set below
                                        // goes onto the same object.
                                        scen.AddItem(mdlModel);
                                        if (String.IsNullOrEmpty(mdlModel.Name))
                                        {
                                            //Add name from TXT with similar filename if present
                                            if (nameDict != null && nameDict.ContainsKey(mdlModel.GUID))
                                            {
                                                mdlModel.Name = nameDict[mdlModel.GUID];
                                            }
                                            else
                                            {
                                                // The count is read after AddItem, so if AddItem
                                                // appends to ObjectModelList, a model that makes the
                                                // list three long in Town.bgl becomes Town003.
                                                mdlModel.Name = String.Concat(Path.GetFileNameWithoutExtension(filename), scen.ObjectModelList.Count.ToString("000"));
                                            }
                                        }
                                    }
                                }

                                // Back to the next 24-byte model record.
                                binReader.BaseStream.Position = oldPosition;
                            }
                            binReader.BaseStream.Position = recordPosition;
                        }
                        binReader.BaseStream.Position = savedPosition;
                    }
                    //Exclusion rectangles
                    else if (sectionType == 46)
                    {
                        binReader.BaseStream.Position = firstSubsectionOffset;
                        for (int n = 0; n < subsectionCount; n++)
                        {
                            //recordType == 0xBC74, normal subsection
                            binReader.ReadUInt32();
                            uint recordCnt = binReader.ReadUInt32();
                            uint firstRecordOffset = binReader.ReadUInt32();
                            // Here the record size is used as a guard: a zero size means this
                            // subsection's records are not read.
                            uint subrecordSize = binReader.ReadUInt32();
                            long recordPosition = binReader.BaseStream.Position;
                            binReader.BaseStream.Position = firstRecordOffset;
                            if (subrecordSize > 0)
                            {
                                for (int i = 0; i < recordCnt; i++)
                                {
                                    // Each exclusion record is 20 bytes: flags, 2 reserved bytes
                                    // and four packed 32-bit coordinates in the order min
                                    // longitude, max latitude, max longitude, min latitude.
                                    ExclusionRectangle er = new ExclusionRectangle();
                                    er.ExclusionFlags = (ExclusionRectangle.EExclusionFlags)binReader.ReadUInt16();
                                    //Reserved 2 bytes
                                    binReader.ReadInt16();
                                    // Longitude packs 360 degrees into 3 × 2^28 steps starting at
                                    // -180; e.g. raw 0 is -180 and raw 402653184 is 0.
                                    er.LongitudeMinimum = (binReader.ReadInt32() * 360.0) / (3 * 0x10000000) - 180.0;
                                    // Latitude counts 180 degrees down from +90 over 2 × 2^28
                                    // steps; e.g. raw 268435456 is 0 and raw 536870912 is -90.
                                    er.LatitudeMaximum = 90.0 - (binReader.ReadInt32() * 180.0) / (2 * 0x10000000);
                                    er.LongitudeMaximum = (binReader.ReadInt32() * 360.0) / (3 * 0x10000000) - 180.0;
                                    er.LatitudeMinimum = 90.0 - (binReader.ReadInt32() * 180.0) / (2 * 0x10000000);
                                    scen.AddItem(er);
                                }
                            }
                            binReader.BaseStream.Position = recordPosition;
                        }
                        binReader.BaseStream.Position = savedPosition;
                    }
                }
            }
            else
            {
                // With a bad signature nothing else is read and the empty Scenery is returned.
                RaiseLogEvent("This is not a supported BGL file", EventLogLevel.ERROR);
            }
            // binReader keeps this closed reader until CleanUp sets it to null.
            binReader.Close();
            RaiseLogEvent(String.Format("Read {0} object models, {1} object placements, {2} effect placements", scen.ObjectModelList.Count, scen.PlacementList.Count, scen.EffectList.Count), EventLogLevel.INFORMATION);
            RaiseProgressEvent(1.0);
            return scen;
        }

        /// <summary>
        /// Reads the placement block shared by object and effect records, 24 bytes or 40 when
        /// readInstanceId adds the 16-byte instance GUID, and leaves the cursor on the
        /// record-specific data that follows.
        /// </summary>
        private void ParseSceneryObject(GenericPlacement place, bool readInstanceId)
        {
            // Same packed coordinate encoding as the exclusion rectangles in Read.
            place.Longitude = (binReader.ReadInt32() * 360.0) / (3 * 0x10000000) - 180.0;
            place.Latitude = 90.0 - (binReader.ReadInt32() * 180.0) / (2 * 0x10000000);
            // Altitude is stored in thousandths; e.g. raw 12500 becomes 12.5.
            place.Altitude = binReader.ReadInt32() / 1000.0;
            SceneryObjectFlags flags = (SceneryObjectFlags)binReader.ReadUInt16();
            place.AltIsAgl = (flags & SceneryObjectFlags.AltIsAgl) == SceneryObjectFlags.AltIsAgl;
            place.NoAutogenSuppresion = (flags & SceneryObjectFlags.NoAutogenSuppression) == SceneryObjectFlags.NoAutogenSuppression;
            place.NoCrash = (flags & SceneryObjectFlags.NoCrash) == SceneryObjectFlags.NoCrash;
            place.NoFog = (flags & SceneryObjectFlags.NoFog) == SceneryObjectFlags.NoFog;
            place.NoShadow = (flags & SceneryObjectFlags.NoShadow) == SceneryObjectFlags.NoShadow;
            place.NoZTest = (flags & SceneryObjectFlags.NoZTest) == SceneryObjectFlags.NoZTest;
            place.NoZWrite = (flags & SceneryObjectFlags.NoZWrite) == SceneryObjectFlags.NoZWrite;
            // Angles map the signed 16-bit range onto 360 degrees; e.g. 16384 is 90 and -16384 is
            // -90.
            place.Pitch = (binReader.ReadInt16() * 360.0) / 65536.0;
            place.Roll = (binReader.ReadInt16() * 360.0) / 65536.0;
            place.Heading = (binReader.ReadInt16() * 360.0) / 65536.0;
            // Cast straight to ImageComplexity; values outside its named members are kept as they
            // are.
            place.Complexity = (ImageComplexity)binReader.ReadInt16();
            //reserved 2 bytes
            binReader.ReadBytes(2);
            if (readInstanceId == true)
            {
                place.InstanceID = new Guid(binReader.ReadBytes(16));
            }
        }

        /// <summary>
        /// Reads 16 raw bytes in the byte order the Guid(byte[]) constructor expects.
        /// </summary>
        private Guid ParseGuid()
        {
            return new Guid(binReader.ReadBytes(16));
        }

        private string ParseString(int length)
        {
            // Reads length characters with the ASCII encoding binReader was opened with and strips
            // NUL padding from both ends.
            return new String(binReader.ReadChars(length)).Trim('\0');
        }

        /// <summary>
        /// Looks ahead after a library object's scale: if the next record is the open record, type
        /// 0x1002 with size 4, it reads records until type 0x1003; otherwise it rewinds so the
        /// caller sees no bytes consumed.
        /// </summary>
        private void TryParseAttachedObject(ObjectPlacement place)
        {
            long currentPosition = binReader.BaseStream.Position;
            // Fewer than 4 bytes left means no record header can follow.
            if (currentPosition > binReader.BaseStream.Length - 4)
            {
                return;
            }
            int openType = binReader.ReadInt16();
            int openSize = binReader.ReadInt16();
            //attached objects open record
            if (openType == 0x1002 && openSize == 0x4)
            {
                openType = binReader.ReadInt16();
                openSize = binReader.ReadInt16();
                //until the attached objects close record
                while (openType != 0x1003)
                {
                    // innerPosition is just past this record's 4-byte header, so the record ends
                    // at innerPosition + openSize - 4.
                    long innerPosition = binReader.BaseStream.Position;
                    // Stops on a size too small for the header or a record that would run past the
                    // file, since the jump at the loop end would otherwise leave the file.
                    if (openSize < 4 || innerPosition + openSize - 4 > binReader.BaseStream.Length - 4)
                    {
                        RaiseLogEvent("Failed to read attached objects", EventLogLevel.WARNING);
                        break;
                    }
                    if (openType == (int)BglCompOpcodes.LIBRARYOBJECT)
                    {
                        BglXAttachedObjectLibrary obj = new BglXAttachedObjectLibrary();
                        ParseAttachedObject(obj, openSize);
                        //Read structure ObjectRecord
                        obj.GUID = ParseGuid();
                        obj.Scale = binReader.ReadSingle();
                        place.AttachedObjects.Add(obj);
                    }
                    else if (openType == (int)BglCompOpcodes.EFFECT)
                    {
                        BglXAttachedObjectEffect obj = new BglXAttachedObjectEffect();
                        // ParseAttachedObject returns the record's first UInt16, which sets the
                        // parameter length here.
                        int len = ParseAttachedObject(obj, openSize);
                        //Read structure EffectRecord
                        obj.EffectName = ParseString(80);
                        //unknown - 124 for FSX/P3D
                        int total = len - 124;
                        // total is that value minus 124; e.g. 150 leaves 26 bytes of parameter
                        // text.
                        if (total > 0)
                        {
                            obj.EffectParam = ParseString(total);
                        }
                        place.AttachedObjects.Add(obj);
                    }
                    else if (openType == (int)BglCompOpcodes.BEACON)
                    {
                        BglXAttachedObjectBeacon obj = new BglXAttachedObjectBeacon();
                        ParseAttachedObject(obj, openSize);
                        // Only the 4-byte beacon type follows the shared attached-object fields.
                        obj.SetBeaconType(binReader.ReadInt32());
                        place.AttachedObjects.Add(obj);
                    }
                    // Jumping to the computed end skips any unread tail and any opcode not handled
                    // above; after the close record is read, the cursor sits just past it.
                    binReader.BaseStream.Position = innerPosition + openSize - 4;
                    openType = binReader.ReadInt16();
                    openSize = binReader.ReadInt16();
                }
                return;
            }
            // No open record was found, so the 4 peeked bytes are given back.
            binReader.BaseStream.Position = currentPosition;
        }

        /// <summary>
        /// Reads the fields every attached-object record shares and returns the first UInt16, len.
        /// When 6 &lt;= len &lt;= size it also reads the attach point name by skipping len - 6
        /// bytes past that UInt16 and reading size - len characters, then rewinds; e.g. size 150
        /// and len 130 skip 124 bytes and read a 20-character name.
        /// </summary>
        private int ParseAttachedObject(BglXAttachedObject attach, int size)
        {
            int len = binReader.ReadUInt16();
            long position = binReader.BaseStream.Position;
            // Outside that range the attach point name is left unset.
            if (len >= 6 && len <= size)
            {
                //skip to the attach point name
                binReader.BaseStream.Position += len - 6;
                //read the attach point name
                attach.AttachPointName = ParseString(size - len);
            }

            //reset position
            binReader.BaseStream.Position = position;
            // Same 16-bit angle encoding as ParseSceneryObject.
            attach.Pitch = (binReader.ReadInt16() * 360.0) / 65536.0;
            attach.Bank = (binReader.ReadInt16() * 360.0) / 65536.0;
            attach.Heading = (binReader.ReadInt16() * 360.0) / 65536.0;
            //Location in meters
            attach.Bias = new Vector3d(binReader.ReadSingle(), binReader.ReadSingle(), binReader.ReadSingle());
            // After the 12-byte bias comes the 16-byte instance GUID, read in Guid(byte[]) byte
            // order.
            attach.InstanceId = new Guid(binReader.ReadBytes(16));
            //Probability to generate in percent
            attach.Probability = binReader.ReadUInt16();
            //Size variability in percent
            attach.Randomness = binReader.ReadUInt16();
            // The cursor now sits on the record-specific data that the caller reads next.
            return len;
        }
    }
}
