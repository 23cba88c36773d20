/*
 * Loads an X-Plane DSF scenery tile into a Scenery holding object placements, the objects they
 * reference and object exclusion rectangles. CanRead checks the 12-byte file header, and Read then
 * walks the atoms in sequence, skipping several atom types unread and handing the rest to the
 * Read* methods. These methods share state through fields. POOL and SCAL atoms fill poolList in
 * matching order, OBJT fills objGuidList with one GUID per object definition, PROP adds
 * exclusions, and CMDS combines pool points and definitions into placements. Because CMDS looks up
 * pools and definitions by index, those atoms must come earlier in the file than the commands that
 * use them.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using EvviRex.XPUtils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EvviRex.ObjectReader
{
    /// <summary>
    /// Keeps all per-file state in fields that Read resets at its start, so one Read must finish
    /// before the next begins on the same instance.
    /// </summary>
    public class DSFReader : ISceneryReader, TransmitEventLogMessage
    {
        /// <summary>
        /// Opened separately by CanRead and by Read, and closed at the end of each.
        /// </summary>
        private BinaryReader dsfReader;
        /// <summary>
        /// Object GUIDs in definition order from the last OBJT atom. CMDS definition numbers index
        /// into it, and objects that were not found hold Guid.Empty so that later indices still
        /// line up.
        /// </summary>
        private List<Guid> objGuidList;
        /// <summary>
        /// Coordinate pools in the order their POOL atoms appear. Both the pool number in CMDS
        /// command 1 and the SCAL counter index this list.
        /// </summary>
        private List<CoordinatePool> poolList;
        private Scenery scen;
        /// <summary>
        /// Scenery package root, three folders above the DSF file. Object paths from OBJT are
        /// resolved against it first.
        /// </summary>
        private string objPath;
        /// <summary>
        /// Index of the pool that the next SCAL atom belongs to, so the nth SCAL atom scales the
        /// nth pool.
        /// </summary>
        private int scalIndex;
        /// <summary>
        /// Maps an exported virtual object path to a file inside a library folder. It is filled
        /// before any atom is read and is used when a path does not exist under objPath.
        /// </summary>
        private Dictionary<string, string> libraryDict;
        /// <summary>
        /// Reused for every object file. CleanUp is called on it after each object is read, so no
        /// state carries over between objects.
        /// </summary>
        private readonly XOBJReader objReader = new XOBJReader();

        public event EventLogMessage EventLogMessage;
        public event ProgressMessage ProgressMessage;

        /// <summary>
        /// Does nothing when no handler is attached. The source name is always DSFReader.
        /// </summary>
        private void RaiseLogEvent(string message, EventLogLevel level)
        {
            if (EventLogMessage != null)
                EventLogMessage(message, "DSFReader", DateTime.Now, level);
        }

        /// <summary>
        /// Read raises only the values 0 and 1, at its start and its end.
        /// </summary>
        private void RaiseProgressEvent(double progress)
        {
            if (ProgressMessage != null)
                ProgressMessage(progress, "Reading DSF");
        }

        /// <summary>
        /// Registers with the shared EventDistributor, and the finalizer unregisters.
        /// </summary>
        public DSFReader()
        {
            EventDistributor.Instance.RegisterComponent(this);
        }

        ~DSFReader()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        public bool HasParentReader()
        {
            return false;
        }

        public string[] GetExtension()
        {
            return new string[] { "dsf" };
        }

        public string[] GetDescription()
        {
            return new string[] { "X-Plane DSF file" };
        }

        /// <summary>
        /// Opens the file only when its extension is .dsf in any letter case. It returns true when
        /// the first 8 bytes spell XPLNEDSF and the next 4, read as a little-endian unsigned
        /// integer, equal 1. Files of 12 bytes or fewer are rejected without reading, because the
        /// check requires more than 12.
        /// </summary>
        public bool CanRead(string filename)
        {
            filename.ToLower();
            if (Path.GetExtension(filename.ToLower()) == ".dsf")
            {
                dsfReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
                if (dsfReader.BaseStream.Length > 12)
                {
                    string header = new string(dsfReader.ReadChars(8));
                    uint version = dsfReader.ReadUInt32();
                    dsfReader.Close();
                    return (header == "XPLNEDSF" && version == 1);
                }
                dsfReader.Close();
            }
            return false;
        }

        /// <summary>
        /// Releases per-file data between reads. The next Read rebuilds all of it except
        /// objGuidList, which is rebuilt only when an OBJT atom is met.
        /// </summary>
        public void CleanUp()
        {
            dsfReader = null;
            objReader.CleanUp();
            objGuidList = null;
            poolList = null;
            scen = null;
            libraryDict = null;
        }

        /// <summary>
        /// Adds the EXPORT lines of a folder's library.txt to libraryDict. For example, EXPORT
        /// lib/tree.obj objects/tree.obj in folder L maps lib/tree.obj to L/objects/tree.obj.
        /// </summary>
        private void ProcessLibrary(string lib)
        {
            string libFile = Path.Combine(lib, "library.txt");
            if (File.Exists(libFile))
            {
                using (StreamReader libReader = new StreamReader(libFile))
                {
                    while(!libReader.EndOfStream)
                    {
                        string line = libReader.ReadLine();
                        if(line.StartsWith("EXPORT"))
                        {
                            // Splitting on spaces and tabs drops empty pieces, so the virtual path
                            // is always segment 1 and the file is segment 2.
                            string[] lineSegments = line.Split(new string[] { " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
                            // The first export of a virtual path wins across all folders, so the
                            // order of folders in the settings list sets precedence.
                            if(!libraryDict.ContainsKey(lineSegments[1]))
                            {
                                libraryDict.Add(lineSegments[1], Path.Combine(lib, lineSegments[2]));
                            }
                        }
                    }
                }
            }
            else
            {
                // A missing library.txt only logs a warning, and the remaining folders are still
                // read.
                RaiseLogEvent("Failed to find library.txt in folder " + lib, EventLogLevel.WARNING);
            }
        }

        private void PrepareLibraryDict()
        {
            libraryDict = new Dictionary<string, string>();
            // Library folders come from a semicolon-separated setting. Empty entries from doubled
            // or trailing semicolons are dropped.
            string[] libraryList = ObjectReaderSettings.Default.LibraryList.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
            foreach(string lib in libraryList)
            {
                ProcessLibrary(lib);
            }
        }

        public Scenery Read(string filename)
        {
            RaiseLogEvent("Starting reading of file " + filename, EventLogLevel.INFO);
            RaiseProgressEvent(0);
            // Three GetDirectoryName calls climb from the file to its package root:
            // root/a/b/tile.dsf gives root.
            objPath = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(filename)));
            scen = new Scenery();
            poolList = new List<CoordinatePool>();
            scalIndex = 0;
            // Library lookup must be ready before any OBJT atom is read.
            PrepareLibraryDict();
            dsfReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
            // These 12 header bytes are read only to move past them, and their values are not
            // checked here.
            string header = new string(dsfReader.ReadChars(8));
            uint version = dsfReader.ReadUInt32();
            // Stops when 24 or fewer bytes remain, so a trailing block of that size is never read
            // as an atom.
            while (dsfReader.BaseStream.Length - dsfReader.BaseStream.Position > 24)
            {
                // Atom IDs are stored as little-endian integers, so the four characters arrive
                // backwards and are reversed before matching.
                char[] atomheader = dsfReader.ReadChars(4);
                Array.Reverse(atomheader);
                string atom = new string(atomheader);
                // The length counts the 8-byte atom header too, so each handler is given length -
                // 8 payload bytes.
                uint length = dsfReader.ReadUInt32();
                switch(atom)
                {
                    // Object placement does not need these atoms, so their whole payload is
                    // skipped.
                    case "TERT":
                    case "POLY":
                    case "NETW":
                    case "DEMN":
                    case "PO32":
                    case "SC32":
                        dsfReader.ReadBytes(Convert.ToInt32(length - 8));
                        break;
                    case "PROP":
                        ReadPROP(length - 8);
                        break;
                    case "OBJT":
                        ReadOBJT(length - 8);
                        break;
                    case "CMDS":
                        ReadCMDS(length - 8);
                        break;
                    case "POOL":
                        // No length is passed, because ReadPOOL consumes exactly the bytes that
                        // its point count and encodings call for.
                        ReadPOOL();
                        break;
                    case "SCAL":
                        ReadSCAL(length - 8);
                        break;
                    // Leaving the payload unread steps into the container, so its child atoms are
                    // read by the next turns of the loop.
                    case "DEFN":
                        // ignore
                        break;
                    case "GEOD":
                        // just a header,ignore
                        break;
                    case "HEAD":
                        // just a header,ignore
                        break;
                    default:
                        RaiseLogEvent("Unsupported atom " + atom, EventLogLevel.WARNING);
                        // Unknown atoms are skipped by their length so that the next atom header
                        // is found.
                        dsfReader.ReadBytes(Convert.ToInt32(length - 8));
                        break;
                }
            }
            dsfReader.Close();
            RaiseLogEvent("Finished reading of file " + filename, EventLogLevel.INFO);
            RaiseProgressEvent(1);
            return scen;
        }

        /// <summary>
        /// Reads one pool: a 32-bit point count, a plane count, then for each plane an encoding
        /// byte and that plane's values. Every plane holds count values.
        /// </summary>
        private void ReadPOOL()
        {
            var startPos = dsfReader.BaseStream.Position;
            int count = dsfReader.ReadInt32();
            byte planus = dsfReader.ReadByte();
            CoordinatePool pool = new CoordinatePool(Convert.ToInt32(planus));
            // Added before decoding so that the pool's position in poolList matches the order of
            // POOL atoms, which SCAL and CMDS rely on.
            poolList.Add(pool);
            for(int plane = 0;plane < planus;plane++)
            {
                byte encoding = dsfReader.ReadByte();
                // Bit 0 of the encoding selects differenced values and bit 1 selects run-length
                // coding, giving the four cases. Any other value throws and ends the whole Read.
                switch(encoding)
                {
                    case 0:
                        ReadPointsRaw(pool, count, plane, false);
                        break;
                    case 1:
                        ReadPointsRaw(pool, count, plane, true);
                        break;
                    case 2:
                        ReadPointsRLE(pool, count, plane, false);
                        break;
                    case 3:
                        ReadPointsRLE(pool, count, plane, true);
                        break;
                    default:
                        throw new Exception("Unsupported encoding " + encoding.ToString());
                }
            }
        }

        /// <summary>
        /// Reads count plain 16-bit values, one per point index. How differenced values are
        /// combined is left to CoordinatePool.AddPoint.
        /// </summary>
        private void ReadPointsRaw(CoordinatePool pool, int count,int plane,bool difference)
        {
            for(int i = 0;i<count;i++)
            {
                pool.AddPoint(plane, i, dsfReader.ReadUInt16(), difference);
            }
        }

        private void ReadPointsRLE(CoordinatePool pool, int count, int plane, bool difference)
        {
            int i = 0;
            while (i<count)
            {
                // Each run starts with a byte whose low 7 bits give the run length. If the high
                // bit is set, one 16-bit value is repeated; if it is clear, that many literal
                // values follow.
                byte ops = dsfReader.ReadByte();
                bool same = false;
                if(ops > 127)
                {
                    same = true;
                    ops -= 128;
                }
                if (same)
                {
                    // Example: byte 0x83 followed by the value 16 adds 16 at three consecutive
                    // indices, while byte 0x02 is followed by two separate values.
                    int val = dsfReader.ReadUInt16();
                    for(int j = 0;j<ops;j++)
                    {
                        pool.AddPoint(plane, i, val, difference);
                        i++;
                    }
                }
                else
                {
                    for (int j = 0; j < ops; j++)
                    {
                        pool.AddPoint(plane, i, dsfReader.ReadUInt16(), difference);
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Reads a 32-bit float scale, then an offset, for each plane of the pool matching this
        /// SCAL atom's position. SetScaleAndOffset takes the offset before the scale.
        /// </summary>
        private void ReadSCAL(UInt32 len)
        {
            // Throws if more SCAL atoms have appeared than pools read so far.
            CoordinatePool pool = poolList[scalIndex];
            for(int plane = 0;plane < pool.NumberOfPlanes;plane++)
            {
                double scale = dsfReader.ReadSingle();
                double offset = dsfReader.ReadSingle();
                pool.SetScaleAndOffset(plane, offset, scale);
            }
            scalIndex++;
        }

        /// <summary>
        /// Walks the command stream until len bytes are used, tracking the current pool and
        /// definition, which both start at 0 for each CMDS atom. Commands carry no length, so every
        /// command not used here still has its operands read and discarded at their exact size. One
        /// wrong size would throw every later command off.
        /// </summary>
        private void ReadCMDS(UInt32 len)
        {
            int currentPool = 0;
            int currentDefinition = 0;
            long startPos = dsfReader.BaseStream.Position;
            while ((dsfReader.BaseStream.Position - startPos) < len)
            {
                byte command = dsfReader.ReadByte();
                switch(command)
                {
                    // Selects the pool that later placement commands take points from.
                    case 1:
                        currentPool = dsfReader.ReadUInt16();
                        break;
                    case 2:
                        dsfReader.ReadBytes(4);
                        break;
                    // Commands 3, 4 and 5 set the object definition with an 8-, 16- or 32-bit
                    // index.
                    case 3:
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
                    // Places one object at the given point of the current pool.
                    case 7:
                        {
                            int index = dsfReader.ReadUInt16();
                            CreateObjectPlacement(currentPool, index, currentDefinition);
                        }
                        break;
                    // Places one object per index from start up to but not including end, so start
                    // 5 and end 8 places points 5, 6 and 7.
                    case 8:
                        {
                            int startIndex = dsfReader.ReadUInt16();
                            int endIndex = dsfReader.ReadUInt16();
                            for (int i = startIndex; i < endIndex; i++)
                                CreateObjectPlacement(currentPool, i, currentDefinition);
                        }
                        break;
                    // The remaining cases only skip operands: a count byte followed by that many
                    // 16-bit or 32-bit values, fixed-size blocks, nested count lists, or
                    // length-prefixed byte strings.
                    case 9:
                        {
                            byte count = dsfReader.ReadByte();
                            for(int i = 0;i < count;i++)
                            {
                                dsfReader.ReadUInt16();
                            }
                        }
                        break;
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
                        }
                        break;
                    case 12:
                        {
                            dsfReader.ReadUInt16();
                            byte count = dsfReader.ReadByte();
                            for (int i = 0; i < count; i++)
                            {
                                dsfReader.ReadUInt16();
                            }
                        }
                        break;
                    case 13:
                        dsfReader.ReadBytes(6);
                        break;
                    case 14:
                        {
                            dsfReader.ReadUInt16();
                            // Two levels of counts: each outer entry has its own count byte
                            // followed by that many 16-bit values.
                            byte outerCount = dsfReader.ReadByte();
                            for (int i = 0; i < outerCount; i++)
                            {
                                byte innerCount = dsfReader.ReadByte();
                                for (int j = 0; j < innerCount; j++)
                                {
                                    dsfReader.ReadUInt16();
                                }
                            }
                        }
                        break;
                    case 15:
                        {
                            dsfReader.ReadUInt16();
                            byte count = dsfReader.ReadByte();
                            for (int i = 0; i < count; i++)
                            {
                                dsfReader.ReadUInt16();
                            }
                        }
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
                            for(int i = 0; i < count;i++)
                            {
                                dsfReader.ReadUInt16();
                            }
                        }
                        break;
                    case 24:
                        {
                            byte count = dsfReader.ReadByte();
                            for (int i = 0; i < count; i++)
                            {
                                dsfReader.ReadUInt16();
                                dsfReader.ReadUInt16();
                            }
                        }
                        break;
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
                        }
                        break;
                    case 27:
                        {
                            byte count = dsfReader.ReadByte();
                            for (int i = 0; i < count; i++)
                            {
                                dsfReader.ReadUInt16();
                                dsfReader.ReadUInt16();
                            }
                        }
                        break;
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
                        }
                        break;
                    case 30:
                        {
                            byte count = dsfReader.ReadByte();
                            for (int i = 0; i < count; i++)
                            {
                                dsfReader.ReadUInt16();
                                dsfReader.ReadUInt16();
                            }
                        }
                        break;
                    case 31:
                        dsfReader.ReadBytes(4);
                        break;
                    // Commands 32, 33 and 34 skip a byte string whose length is given in 8, 16 or
                    // 32 bits.
                    case 32:
                        {
                            byte count = dsfReader.ReadByte();
                            dsfReader.ReadBytes(count);
                        }
                        break;
                    case 33:
                        {
                            int count = dsfReader.ReadUInt16();
                            dsfReader.ReadBytes(count);
                        }
                        break;
                    case 34:
                        {
                            uint count = dsfReader.ReadUInt32();
                            for (uint i = 0; i < count; i++)
                            {
                                dsfReader.ReadByte();
                            }
                        }
                        break;
                    case 16:
                        //no op
                        break;
                    // An unknown command cannot be sized, so the rest of this atom is skipped and
                    // reading resumes at the next atom.
                    default:
                        RaiseLogEvent(string.Format("Unsupported command {0}, stopping reading", command), EventLogLevel.ERROR);
                        dsfReader.ReadBytes(Convert.ToInt32(len - (dsfReader.BaseStream.Position - startPos)));
                        break;
                }
            }
        }

        /// <summary>
        /// Takes latitude, longitude and heading from the indexed point of the current pool and the
        /// GUID from the current definition. A definition whose object was not found yields a
        /// placement with Guid.Empty, and an index beyond either list throws.
        /// </summary>
        private void CreateObjectPlacement(int currentPool, int index,int currentDefinition)
        {
            Coordinate pos = poolList[currentPool].GetCoordinate(index);
            ObjectPlacement item = new ObjectPlacement(pos.Latitude, pos.Longitude, objGuidList[currentDefinition], ImageComplexity.Auto);
            item.Heading = poolList[currentPool].GetHeading(index);
            scen.AddItem(item);
        }

        /// <summary>
        /// Splits the payload into null-terminated strings. With ASCII encoding each ReadChar takes
        /// one byte, so len chars equal len bytes. Characters after the last null are dropped.
        /// </summary>
        private void ReadPROP(UInt32 len)
        {
            List<string> propList = new List<string>();
            string currentProp = string.Empty;
            for (uint i = 0; i < len; i++)
            {
                char a = dsfReader.ReadChar();
                
                if(a == 0)
                {
                    propList.Add(currentProp);
                    currentProp = string.Empty;
                }
                else
                {
                    currentProp += a.ToString();
                }
            }
            ParseExcludes(propList);
        }

        /// <summary>
        /// Treats the strings as name/value pairs, so only even positions are names. A value such
        /// as -1.5/50/-1/50.5 gives longitude -1.5 to -1 and latitude 50 to 50.5, read as west,
        /// south, east, north in that order.
        /// </summary>
        private void ParseExcludes(List<string> propList)
        {
            for (int i = 0; i < propList.Count; i += 2)
            {
                if(propList[i].StartsWith("sim/exclude_"))
                {
                    string[] coords = propList[i + 1].Split(new char[] { '/' });
                    ExclusionRectangle er = new ExclusionRectangle();
                    er.LongitudeMinimum = Converter.ToDouble(coords[0], 0d);
                    er.LatitudeMinimum = Converter.ToDouble(coords[1], 0d);
                    er.LongitudeMaximum = Converter.ToDouble(coords[2], 0d);
                    er.LatitudeMaximum = Converter.ToDouble(coords[3], 0d);
                    // Every sim/exclude_ property, whatever its suffix, is marked as an object
                    // exclusion.
                    er.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.Objects;
                    scen.AddItem(er);
                }
            }
        }

        /// <summary>
        /// Resolves each null-terminated object path, first under the package root and then through
        /// libraryDict, and records one GUID per path in order. Found objects are read and merged
        /// into the scenery. A path found nowhere logs a warning and records Guid.Empty to keep
        /// later indices aligned.
        /// </summary>
        private void ReadOBJT(uint len)
        {
            // Replaced for each OBJT atom, so a later OBJT discards the definitions of an earlier
            // one.
            objGuidList = new List<Guid>();
            string def = string.Empty;
            for(uint i = 0; i < len;i++)
            {
                char t = dsfReader.ReadChar();
                if (t == 0)
                {
                    string file = Path.Combine(objPath, def);
                    if(File.Exists(file))
                    {
                        Scenery localsc = objReader.Read(file);
                        // Resets the shared object reader before the next path is read.
                        objReader.CleanUp();
                        objGuidList.Add(localsc.ActiveObjectModel.GUID);
                        scen.InsertScenery(localsc);
                    }
                    else if(libraryDict.ContainsKey(def))
                    {
                        Scenery localsc = objReader.Read(libraryDict[def]);
                        objReader.CleanUp();
                        objGuidList.Add(localsc.ActiveObjectModel.GUID);
                        scen.InsertScenery(localsc);
                    }
                    else
                    {
                        RaiseLogEvent("Failed to find object " + file, EventLogLevel.WARNING);
                        objGuidList.Add(Guid.Empty);
                    }

                    def = string.Empty;
                }
                else
                    def += t.ToString();
            }
        }
    }
}
