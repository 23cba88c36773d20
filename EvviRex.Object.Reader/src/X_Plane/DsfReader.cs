/*
 * Reads an X-Plane DSF scenery file into a Scenery that holds object placements, the object models
 * they use, and exclusion rectangles. ReadFormat first builds a name-to-file map from library.txt
 * files in the configured library folders. It then walks the file's atoms in order: PROP yields
 * exclusion rectangles, OBJT loads each named object through the inner object reader and records
 * its Guid, POOL and SCAL build scaled coordinate pools, and CMDS turns placement commands into
 * ObjectPlacement items. The atom handlers share the reader fields as per-read state, so pools and
 * the object list must be read before the CMDS atom that uses them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Utils;
using EvviRex.Uilts.XPlane;
using EvviRex.Interfaces.Events;

namespace EvviRex.Object.Reader.X_Plane
{
    public class DsfReader : ObjectReader
    {
        /// <summary>
        /// Shared stream for the whole read; every atom handler advances it, so each handler must
        /// consume exactly its own bytes or later atoms are misaligned.
        /// </summary>
        private BinaryReader dsfReader;

        /// <summary>
        /// Reads each object file named in OBJT; CleanUp is called on it after every single read.
        /// </summary>
        private readonly ObjectReader _xobjReader;

        /// <summary>
        /// Guid of each OBJT entry in file order, so a definition index from CMDS maps directly to
        /// a list position; unresolved entries hold Guid.Empty to keep positions aligned.
        /// </summary>
        private List<Guid> objGuidList;

        /// <summary>
        /// Coordinate pools in the order their POOL atoms appear; CMDS pool indexes and SCAL
        /// pairing both rely on this order.
        /// </summary>
        private List<CoordinatePool> poolList;

        private Scenery scen;

        /// <summary>
        /// Base folder for relative object names, three directory levels above the DSF file.
        /// </summary>
        private string objPath;

        /// <summary>
        /// Position of the next pool to receive a SCAL atom, so the n-th SCAL scales the n-th POOL.
        /// </summary>
        private int scalIndex;

        /// <summary>
        /// Maps an exported library name to a file path; the first folder in the settings list that
        /// exports a name wins.
        /// </summary>
        private Dictionary<string, string> libraryDict;

        internal DsfReader(ObjectReader xobjReader) : base(false, new string[1] { "dsf" }, new string[1] { "X-Plane DSF file" }, new Interfaces.Interfaces.ShortFormat[1]
        {
            Interfaces.Interfaces.ShortFormat.DSF
        }, Array.Empty<ObjectProcessorType>(), false, TextureLayoutStyle.XPlane)
        {
            // Kept separate from base reader state so object files are parsed without disturbing
            // this reader's fields.
            _xobjReader = xobjReader;
        }

        public override bool CanRead(string filename)
        {
            // The extension is compared in lower case, so ".DSF" is accepted too.
            if (Path.GetExtension(filename.ToLower()) == ".dsf")
            {
                dsfReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
                // More than 12 bytes are needed to hold the 8-character signature plus the 4-byte
                // version.
                if (dsfReader.BaseStream.Length > 12)
                {
                    string result = new string(dsfReader.ReadChars(8));
                    uint version = dsfReader.ReadUInt32();
                    dsfReader.Close();
                    // Only the "XPLNEDSF" signature with version 1 is accepted; any other header
                    // returns false.
                    if (result == "XPLNEDSF" && version == 1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        internal override void CleanUp()
        {
            // Releases the inner reader too, then drops the per-read state so a later read starts
            // fresh.
            _xobjReader.CleanUp();
            dsfReader = null;
            objGuidList = null;
            poolList = null;
            scen = null;
            libraryDict = null;
        }

        private void ProcessLibrary(string libraryPath)
        {
            string path = Path.Combine(libraryPath, "library.txt");
            // A missing library.txt is logged and that folder is skipped; other folders are still
            // processed.
            if (!File.Exists(path))
            {
                RaiseLogEvent("Failed to find library.txt in folder " + libraryPath, EventLogLevel.Error);
                return;
            }
            using StreamReader streamReader = new StreamReader(path);
            while (!streamReader.EndOfStream)
            {
                string line = streamReader.ReadLine();
                ParseLibraryLine(libraryPath, line);
            }
        }

        private void ParseLibraryLine(string libraryPath, string line)
        {
            // Only lines starting with EXPORT add entries; every other line is ignored without a
            // message.
            if (line != null && line.StartsWith("EXPORT"))
            {
                // Splitting on spaces and tabs with empty entries removed means "EXPORT lib/a.obj
                // objects/a.obj" gives parts[1] = "lib/a.obj" and parts[2] = "objects/a.obj",
                // whatever the spacing.
                string[] parts = line.Split(new string[2] { " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 2)
                {
                    // Duplicate names keep the first mapping, so earlier folders and earlier lines
                    // take precedence.
                    if (!libraryDict.ContainsKey(parts[1]))
                    {
                        libraryDict.Add(parts[1], Path.Combine(libraryPath, parts[2]));
                    }
                }
                else
                {
                    RaiseLogEvent("Failed to parse line from library.txt: " + line, EventLogLevel.Error);
                }
            }
        }

        private void PrepareLibraryDict()
        {
            libraryDict = new Dictionary<string, string>();
            // Library folders come from one setting separated by ';'; an empty setting leaves the
            // dictionary empty.
            string[] libraryPaths = ObjectReaderSettings.Default.LibraryList.Split(new string[1] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string libraryPath in libraryPaths)
            {
                ProcessLibrary(libraryPath);
            }
        }

        internal override Scenery ReadFormat(string filename, List<string> liveries = null)
        {
            // Three parent steps from "A/B/C/D/f.dsf" give "A/B"; a path too short to go up three
            // levels yields null, which becomes an empty string.
            objPath = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(filename)));
            if (objPath == null)
            {
                objPath = string.Empty;
            }
            scen = new Scenery();
            poolList = new List<CoordinatePool>();
            // Resetting the counter lets SCAL atoms in a new read start with pool 0.
            scalIndex = 0;
            PrepareLibraryDict();
            dsfReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
            // Skips the 8-character signature and the version already checked by CanRead.
            dsfReader.ReadChars(8);
            dsfReader.ReadUInt32();
            // Atoms are read while more than 24 bytes remain; the last 24 bytes are never parsed
            // as an atom.
            while (dsfReader.BaseStream.Length - dsfReader.BaseStream.Position > 24)
            {
                char[] atomId = dsfReader.ReadChars(4);
                // Atom ids are stored reversed, so the bytes "DAEH" become "HEAD" before the
                // switch.
                Array.Reverse(atomId);
                string atomType = new string(atomId);
                uint atomLength = dsfReader.ReadUInt32();
                switch (atomType)
                {
                    case "TERT":
                    case "POLY":
                    case "NETW":
                    case "DEMN":
                    case "PO32":
                    case "SC32":
                        // The atom length includes its own 8-byte header already read, so only
                        // length minus 8 bytes are skipped.
                        dsfReader.ReadBytes(Convert.ToInt32(atomLength - 8));
                        break;
                    // GEOD, HEAD and DEFN consume only their header, so the next loop pass reads
                    // their contents as further atoms.
                    case "GEOD":
                        break;
                    case "HEAD":
                        break;
                    case "PROP":
                        // Handlers get the length without the 8-byte header, which is the byte
                        // count they must consume.
                        ReadPROP(atomLength - 8);
                        break;
                    case "OBJT":
                        ReadOBJT(atomLength - 8);
                        break;
                    case "CMDS":
                        ReadCMDS(atomLength - 8);
                        break;
                    case "POOL":
                        // POOL and SCAL are read through their own field counts rather than the
                        // atom length, so those counts must match the atom exactly.
                        ReadPOOL();
                        break;
                    case "SCAL":
                        ReadSCAL();
                        break;
                    default:
                        RaiseLogEvent("Unsupported atom " + atomType, EventLogLevel.Error);
                        dsfReader.ReadBytes(Convert.ToInt32(atomLength - 8));
                        break;
                    case "DEFN":
                        break;
                }
            }
            dsfReader.Close();
            RaiseLogEvent("Finished reading of file " + filename, EventLogLevel.Information);
            RaiseProgressEvent(1.0);
            return scen;
        }

        private void ReadPOOL()
        {
            // Each plane of the pool holds this many 16-bit values, one per point.
            int pointCount = dsfReader.ReadInt32();
            byte planeCount = dsfReader.ReadByte();
            CoordinatePool pool = new CoordinatePool(planeCount);
            poolList.Add(pool);
            for (int i = 0; i < planeCount; i++)
            {
                // Encoding 0 and 2 store values directly, 1 and 3 pass difference = true to the
                // pool; 2 and 3 use run-length packing, and any other value aborts the read.
                byte encoding = dsfReader.ReadByte();
                switch (encoding)
                {
                    case 0:
                        ReadPointsRaw(pool, pointCount, i, false);
                        break;
                    case 1:
                        ReadPointsRaw(pool, pointCount, i, true);
                        break;
                    case 2:
                        ReadPointsRLE(pool, pointCount, i, false);
                        break;
                    default:
                        if (encoding == 3)
                        {
                            ReadPointsRLE(pool, pointCount, i, true);
                            break;
                        }
                        throw new InvalidDataException("Unsupported encoding " + encoding);
                }
            }
        }

        private void ReadPointsRaw(CoordinatePool pool, int count, int plane, bool difference)
        {
            // Raw planes are exactly count consecutive unsigned 16-bit values.
            for (int i = 0; i < count; i++)
            {
                pool.AddPoint(plane, i, dsfReader.ReadUInt16(), difference);
            }
        }

        private void ReadPointsRLE(CoordinatePool pool, int count, int plane, bool difference)
        {
            int index = 0;
            while (index < count)
            {
                byte runLength = dsfReader.ReadByte();
                bool repeated = false;
                // A set high bit marks a run of one repeated value: 131 gives a run of 3 from one
                // value, while 5 gives 5 separately stored values.
                if (runLength > 127)
                {
                    repeated = true;
                    runLength = (byte)(runLength - 128);
                }
                if (repeated)
                {
                    int value = dsfReader.ReadUInt16();
                    for (int i = 0; i < runLength; i++)
                    {
                        pool.AddPoint(plane, index, value, difference);
                        index++;
                    }
                    // Skips the literal branch so a repeated run reads only its single value.
                    continue;
                }
                for (int j = 0; j < runLength; j++)
                {
                    pool.AddPoint(plane, index, dsfReader.ReadUInt16(), difference);
                    index++;
                }
            }
        }

        private void ReadSCAL()
        {
            // Pairs this SCAL with the pool at the same ordinal position; more SCAL atoms than
            // pools would index past the list.
            CoordinatePool pool = poolList[scalIndex];
            for (int i = 0; i < pool.NumberOfPlanes; i++)
            {
                // Each plane stores two floats; the second read value is passed to
                // SetScaleAndOffset before the first.
                double firstValue = dsfReader.ReadSingle();
                double secondValue = dsfReader.ReadSingle();
                pool.SetScaleAndOffset(i, secondValue, firstValue);
            }
            scalIndex++;
        }

        private void ReadCMDS(uint len)
        {
            // Pool and definition selection start at 0 for every CMDS atom and persist across
            // commands until changed.
            int currentPool = 0;
            int currentDefinition = 0;
            long start = dsfReader.BaseStream.Position;
            // Commands are decoded until len bytes have been consumed from the atom's start.
            while (dsfReader.BaseStream.Position - start < len)
            {
                // Only commands 7 and 8 create placements; the other known commands are read only
                // to skip their operands.
                byte command = dsfReader.ReadByte();
                switch (command)
                {
                    case 1:
                        // Selects which pool later placement indexes refer to.
                        currentPool = dsfReader.ReadUInt16();
                        break;
                    case 2:
                        dsfReader.ReadBytes(4);
                        break;
                    case 3:
                        // Commands 3, 4 and 5 select the object definition with an 8-, 16- or
                        // 32-bit index.
                        currentDefinition = dsfReader.ReadByte();
                        break;
                    case 4:
                        currentDefinition = dsfReader.ReadUInt16();
                        break;
                    case 5:
                        currentDefinition = Convert.ToInt32(dsfReader.ReadUInt32());
                        break;
                    case 6:
                        dsfReader.ReadByte();
                        break;
                    case 7:
                        {
                            int index = dsfReader.ReadUInt16();
                            CreateObjectPlacement(currentPool, index, currentDefinition);
                            break;
                        }
                    case 8:
                        {
                            int first = dsfReader.ReadUInt16();
                            int last = dsfReader.ReadUInt16();
                            // The range includes first but not last, so first 2 and last 5 place
                            // points 2, 3 and 4.
                            for (int index = first; index < last; index++)
                            {
                                CreateObjectPlacement(currentPool, index, currentDefinition);
                            }
                            break;
                        }
                    case 9:
                        {
                            byte count = dsfReader.ReadByte();
                            for (int i = 0; i < count; i++)
                            {
                                dsfReader.ReadUInt16();
                            }
                            break;
                        }
                    case 10:
                        dsfReader.ReadBytes(4);
                        break;
                    case 11:
                        {
                            byte count = dsfReader.ReadByte();
                            for (int i = 0; i < count; i++)
                            {
                                dsfReader.ReadUInt32();
                            }
                            break;
                        }
                    case 12:
                        {
                            dsfReader.ReadUInt16();
                            byte count = dsfReader.ReadByte();
                            for (int i = 0; i < count; i++)
                            {
                                dsfReader.ReadUInt16();
                            }
                            break;
                        }
                    case 13:
                        dsfReader.ReadBytes(6);
                        break;
                    case 14:
                        {
                            dsfReader.ReadUInt16();
                            byte count = dsfReader.ReadByte();
                            for (int i = 0; i < count; i++)
                            {
                                byte innerCount = dsfReader.ReadByte();
                                for (int j = 0; j < innerCount; j++)
                                {
                                    dsfReader.ReadUInt16();
                                }
                            }
                            break;
                        }
                    case 15:
                        {
                            dsfReader.ReadUInt16();
                            byte count = dsfReader.ReadByte();
                            for (int i = 0; i < count; i++)
                            {
                                dsfReader.ReadUInt16();
                            }
                            break;
                        }
                    case 16:
                        break;
                    case 17:
                        dsfReader.ReadByte();
                        break;
                    case 18:
                        dsfReader.ReadBytes(9);
                        break;
                    case 23:
                        {
                            byte count = dsfReader.ReadByte();
                            for (int i = 0; i < count; i++)
                            {
                                dsfReader.ReadUInt16();
                            }
                            break;
                        }
                    case 24:
                        {
                            byte count = dsfReader.ReadByte();
                            for (int i = 0; i < count; i++)
                            {
                                dsfReader.ReadUInt16();
                                dsfReader.ReadUInt16();
                            }
                            break;
                        }
                    case 25:
                        dsfReader.ReadBytes(4);
                        break;
                    case 26:
                        {
                            byte count = dsfReader.ReadByte();
                            for (int i = 0; i < count; i++)
                            {
                                dsfReader.ReadUInt16();
                            }
                            break;
                        }
                    case 27:
                        {
                            byte count = dsfReader.ReadByte();
                            for (int i = 0; i < count; i++)
                            {
                                dsfReader.ReadUInt16();
                                dsfReader.ReadUInt16();
                            }
                            break;
                        }
                    case 28:
                        dsfReader.ReadBytes(4);
                        break;
                    case 29:
                        {
                            byte count = dsfReader.ReadByte();
                            for (int i = 0; i < count; i++)
                            {
                                dsfReader.ReadUInt16();
                            }
                            break;
                        }
                    case 30:
                        {
                            byte count = dsfReader.ReadByte();
                            for (int i = 0; i < count; i++)
                            {
                                dsfReader.ReadUInt16();
                                dsfReader.ReadUInt16();
                            }
                            break;
                        }
                    case 31:
                        dsfReader.ReadBytes(4);
                        break;
                    case 32:
                        {
                            byte length = dsfReader.ReadByte();
                            dsfReader.ReadBytes(length);
                            break;
                        }
                    case 33:
                        {
                            int length = dsfReader.ReadUInt16();
                            dsfReader.ReadBytes(length);
                            break;
                        }
                    case 34:
                        {
                            uint length = dsfReader.ReadUInt32();
                            // The operand is a 32-bit byte count, consumed one byte at a time.
                            for (uint i = 0u; i < length; i++)
                            {
                                dsfReader.ReadByte();
                            }
                            break;
                        }
                    default:
                        RaiseLogEvent(string.Format("Unsupported command {0}, stopping reading", command), EventLogLevel.Warning);
                        // An unknown command's operand size is unknown, so the rest of the atom is
                        // skipped and the loop ends.
                        dsfReader.ReadBytes(Convert.ToInt32(len - (dsfReader.BaseStream.Position - start)));
                        break;
                }
            }
        }

        private void CreateObjectPlacement(int currentPool, int index, int currentDefinition)
        {
            // Definition indexes past the OBJT list are logged and skipped instead of failing the
            // read.
            if (currentDefinition >= objGuidList.Count)
            {
                RaiseLogEvent($"No object with index {currentDefinition} defined, skipping", EventLogLevel.Error);
                return;
            }
            // The pool turns the stored point into a coordinate and heading for the given index.
            Coordinate coordinate = poolList[currentPool].GetCoordinate(index);
            ObjectPlacement objectPlacement = new ObjectPlacement(coordinate.Latitude, coordinate.Longitude, objGuidList[currentDefinition]);
            objectPlacement.Heading = poolList[currentPool].GetHeading(index);
            // A definition that resolved to Guid.Empty still yields a placement, carrying that
            // empty Guid.
            scen.AddItem(objectPlacement);
        }

        private void ReadPROP(uint len)
        {
            List<string> properties = new List<string>();
            string current = string.Empty;
            // The property block is a run of null-terminated strings; text after the last null is
            // dropped.
            for (uint i = 0u; i < len; i++)
            {
                char c = dsfReader.ReadChar();
                if (c == '\0')
                {
                    properties.Add(current);
                    current = string.Empty;
                }
                else
                {
                    current += c;
                }
            }
            ParseExcludes(properties);
        }

        private void ParseExcludes(List<string> propList)
        {
            // Properties alternate name and value, so only even positions are checked as names and
            // the next entry is their value.
            for (int i = 0; i < propList.Count; i += 2)
            {
                if (propList[i].StartsWith("sim/exclude_"))
                {
                    // The value holds four '/'-separated numbers in the order longitude min,
                    // latitude min, longitude max, latitude max, such as "-122/37/-121/38".
                    string[] bounds = propList[i + 1].Split('/');
                    ExclusionRectangle exclusionRectangle = new ExclusionRectangle();
                    exclusionRectangle.LongitudeMinimum = Converter.ToDouble(bounds[0]);
                    exclusionRectangle.LatitudeMinimum = Converter.ToDouble(bounds[1]);
                    exclusionRectangle.LongitudeMaximum = Converter.ToDouble(bounds[2]);
                    exclusionRectangle.LatitudeMaximum = Converter.ToDouble(bounds[3]);
                    // Each exclusion found here is marked as excluding library objects, whatever
                    // the specific exclude_ name.
                    exclusionRectangle.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.LibraryObjects;
                    scen.AddItem(exclusionRectangle);
                }
            }
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            // An empty or null folder is treated as the current directory before resolving.
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            string relative = Path.GetRelativePath(baseFull, Path.GetFullPath(path));
            // A relative path of "..", one starting with "../", or a rooted result means the path
            // leaves the folder: with folder "/a/b", "/a/c/x.obj" gives "../c/x.obj" and is
            // rejected.
            return relative != ".."
                && !relative.StartsWith(".." + Path.DirectorySeparatorChar)
                && !Path.IsPathRooted(relative);
        }

        private void ReadOBJT(uint len)
        {
            // The list is rebuilt on every OBJT atom, so only the last OBJT defines the indexes
            // CMDS uses.
            objGuidList = new List<Guid>();
            string name = string.Empty;
            for (uint i = 0u; i < len; i++)
            {
                char c = dsfReader.ReadChar();
                if (c == '\0')
                {
                    // Names are first looked up relative to the scenery base folder, then in the
                    // library map.
                    string fullPath = Path.Combine(objPath, name);
                    // Paths escaping the base folder are not loaded directly and fall through to
                    // the library lookup.
                    if (IsInsideFolder(objPath, fullPath) && File.Exists(fullPath))
                    {
                        Scenery scenery = _xobjReader.Read(fullPath);
                        // Cleaning the inner reader after each object keeps one object's state
                        // from leaking into the next.
                        _xobjReader.CleanUp();
                        objGuidList.Add(scenery.ActiveObjectModel.Guid);
                        // The object's scenery is merged so its model is available alongside the
                        // placements that refer to its Guid.
                        scen.InsertScenery(scenery);
                    }
                    else if (libraryDict.ContainsKey(name))
                    {
                        Scenery libraryScenery = _xobjReader.Read(libraryDict[name]);
                        _xobjReader.CleanUp();
                        objGuidList.Add(libraryScenery.ActiveObjectModel.Guid);
                        scen.InsertScenery(libraryScenery);
                    }
                    else
                    {
                        RaiseLogEvent("Failed to find object " + fullPath, EventLogLevel.Error);
                        // Guid.Empty keeps later definition indexes aligned with their OBJT
                        // positions.
                        objGuidList.Add(Guid.Empty);
                    }
                    name = string.Empty;
                }
                else
                {
                    name += c;
                }
            }
        }
    }
}
