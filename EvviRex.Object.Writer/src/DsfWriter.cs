/*
 * Writes a scenery's placed objects as an X-Plane DSF package. Each object model becomes an OBJ
 * file under "objects", and the placements are encoded in a binary DSF file inside an "Earth nav
 * data" tile folder. WriteFormat builds the top-level atoms into fields in a fixed order: HEAD,
 * DEFN, then GEOD and CMDS. SaveDsfFile then writes them after a file header and appends an MD5
 * trailer. WriteDefinitions must run before ProcessPlacements because it fills _objIndexList;
 * placements whose GUID has no entry there are skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Uilts.XPlane;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;

namespace EvviRex.Object.Writer
{
    public class DsfWriter : SceneryWriter
    {
        private XObjWriter _objWriter;
        /// <summary>
        /// For each model GUID, the OBJT definition indices it uses: one for a single-material
        /// model, one per material otherwise.
        /// </summary>
        private Dictionary<Guid, List<int>> _objIndexList;
        private Atom _head;
        private Atom _defn;
        private Atom _geod;
        private Atom _cmds;
        private Scenery _scenery;

        public DsfWriter() : base(
            new[] { "dsf" },
            new[] { "X-Plane DSF file" },
            new[] { ShortFormat.DSF },
            new MultipleRepresentationSupport[1]
        ) { }

        protected override void WriteFormat(string filename, Scenery scenery, ShortFormat format)
        {
            // With no placed objects nothing is written, but progress is still reported as
            // complete.
            if (!scenery.ContainsPlacedObjects())
            {
                RaiseLogEvent("Scenery contains no placed objects", EventLogLevel.Warning);
                RaiseProgressEvent(1);
                return;
            }

            _objWriter = new XObjWriter();
            _scenery = scenery;

            var packagePath = Path.GetDirectoryName(filename);
            var objectPath = Path.Combine(packagePath, "objects");
            if (!Directory.Exists(objectPath))
            {
                Directory.CreateDirectory(objectPath);
            }

            var dsfPath = Path.Combine(packagePath, "Earth nav data");
            if (!Directory.Exists(dsfPath))
            {
                Directory.CreateDirectory(dsfPath);
            }

            var bbox = scenery.GetBoundingBox();
            // Both the tile folder name here and the DSF file name in SaveDsfFile come from the
            // box's center alone, with steps of 10.0 and 1.0.
            var tilePath = Path.Combine(dsfPath, XPTile.GetTileName(bbox.Center, 10.0));
            if (!Directory.Exists(tilePath))
            {
                Directory.CreateDirectory(tilePath);
            }

            WriteHeader(bbox);
            WriteDefinitions(objectPath);
            ProcessPlacements(bbox);
            SaveDsfFile(bbox, tilePath);
        }

        private void SaveDsfFile(BoundingBox bbox, string tileFolder)
        {
            // FileMode.Create truncates an existing file; the 8-char ASCII magic and a
            // little-endian uint 1 go first.
            var writer = new BinaryWriter(new FileInfo(Path.Combine(tileFolder, XPTile.GetTileName(bbox.Center, 1.0) + ".dsf")).Open(FileMode.Create), System.Text.Encoding.ASCII);
            writer.Write("XPLNEDSF".ToCharArray());
            writer.Write((uint)1);

            _head.Save(writer);
            _defn.Save(writer);
            _geod.Save(writer);
            _cmds.Save(writer);

            var md5 = System.Security.Cryptography.MD5.Create();
            // Flushing before the rewind puts every buffered byte in the stream, so the hash
            // covers the header and all four atoms. The 16-byte hash is then appended at the end
            // and is not itself hashed.
            writer.Flush();
            writer.BaseStream.Position = 0;
            md5.ComputeHash(writer.BaseStream);
            writer.BaseStream.Seek(0, SeekOrigin.End);
            writer.Write(md5.Hash);

            writer.Close();

        }

        /// <summary>
        /// Splits the bounding box into cells of 1/32 degree. Each cell holding at least one known
        /// placement gets a POOL and a SCAL atom in GEOD and a run of commands in CMDS. Example:
        /// Min.X 4.10 gives floor(131.2)=131 and Max.X 4.20 gives floor(134.4)+1=135. Longitude
        /// cells 131 to 134 then cover 4.09375 to 4.21875.
        /// </summary>
        private void ProcessPlacements(BoundingBox bbox)
        {
            _geod = new Atom("GEOD");
            _cmds = new Atom("CMDS");

            const double unit = 1.0 / 32.0; // 0.03125

            var lonMin = Convert.ToInt32(Math.Floor(bbox.Min.X / unit));
            var lonMax = Convert.ToInt32(Math.Floor(bbox.Max.X / unit)) + 1;
            var latMin = Convert.ToInt32(Math.Floor(bbox.Min.Y / unit));
            var latMax = Convert.ToInt32(Math.Floor(bbox.Max.Y / unit)) + 1;
            // Raised only for non-empty cells, so it always equals the index of the POOL just
            // added to GEOD, starting at 0.
            int poolIndex = -1;
            // The upper bounds are exclusive and lie one past the cell holding the max edge, so a
            // placement lying exactly on a max edge that is a multiple of 1/32 still falls in a cell.
            for (var lat = latMin; lat < latMax; ++lat)
            {
                for (var lon = lonMin; lon < lonMax; ++lon)
                {
                    var isEmpty = true;
                    var objectCounter = 0;
                    // Maps each definition index to the point indices, within this cell's pool, of
                    // the placements that use it.
                    var ObjectSeen = new Dictionary<int, List<int>>();
                    var pool = new CoordinatePool(3);
                    // Points are cell-relative: longitude and latitude take the cell corner as
                    // offset and the cell size as scale, and heading uses offset 0 and scale 360.
                    pool.SetScaleAndOffset(0, lon * unit, unit);
                    pool.SetScaleAndOffset(1, lat * unit, unit);
                    pool.SetScaleAndOffset(2, 0, 360);

                    foreach (var placement in _scenery.PlacementList)
                    {
                        // The test is half-open, so a placement on a shared edge falls only in the
                        // cell to its north or east.
                        if (placement.Latitude >= (lat * unit) && placement.Latitude < ((lat + 1) * unit) &&
                            placement.Longitude >= (lon * unit) && placement.Longitude < ((lon + 1) * unit))
                        {
                            if (_objIndexList.TryGetValue(placement.GUID, out var objectIDs))
                            {
                                if (isEmpty)
                                {
                                    poolIndex++;
                                    isEmpty = false;
                                }

                                // Each placement adds one point, whose index is the current
                                // objectCounter.
                                pool.AddPoint(placement.Longitude, placement.Latitude, placement.Heading);
                                foreach (var objectID in objectIDs)
                                {
                                    List<int> tmpList;
                                    if (!ObjectSeen.TryGetValue(objectID, out tmpList))
                                    {
                                        tmpList = new List<int>();
                                        ObjectSeen.Add(objectID, tmpList);
                                    }

                                    tmpList.Add(objectCounter);
                                }

                                objectCounter++;
                            }
                        }
                    }

                    if (!isEmpty)
                    {
                        var poolAtom = new Atom("POOL");
                        _geod.Children.Add(poolAtom);

                        // Layout: a uint32 point count and a byte plane count of 3. Then, for each
                        // plane in order, a zero byte followed by that plane's uint16 value for
                        // every point.
                        poolAtom.AddUInt32(Convert.ToUInt32(objectCounter));
                        poolAtom.AddByte(3);
                        for (var j = 0; j < 3; ++j)
                        {
                            poolAtom.AddByte(0);
                            for (var indexIndex = 0; indexIndex < objectCounter; ++indexIndex)
                            {
                                poolAtom.AddUInt16(pool.GetPoint(indexIndex, j));
                            }
                        }

                        var scalAtom = new Atom("SCAL");
                        _geod.Children.Add(scalAtom);
                        scalAtom.AddSingle(pool.GetScale(0));
                        scalAtom.AddSingle(pool.GetOffset(0));
                        scalAtom.AddSingle(pool.GetScale(1));
                        scalAtom.AddSingle(pool.GetOffset(1));
                        scalAtom.AddSingle(pool.GetScale(2));
                        scalAtom.AddSingle(pool.GetOffset(2));

                        // Opcode 1 with the 16-bit pool index selects this cell's pool for the
                        // commands after it.
                        _cmds.AddByte(1);
                        _cmds.AddUInt16(Convert.ToUInt16(poolIndex));
                        foreach (var entry in ObjectSeen)
                        {
                            // Indices below 256 use opcode 3 with one byte and larger ones use
                            // opcode 4 with two. Convert.ToUInt16 throws OverflowException past
                            // 65535, for this index, the pool index and point indices alike.
                            if (entry.Key < 256)
                            {
                                _cmds.AddByte(3);
                                _cmds.AddByte(Convert.ToByte(entry.Key));
                            }
                            else
                            {
                                _cmds.AddByte(4);
                                _cmds.AddUInt16(Convert.ToUInt16(entry.Key));
                            }
                            foreach (var index in entry.Value)
                            {
                                // One opcode 7 per point whose placement uses the current
                                // definition.
                                _cmds.AddByte(7);
                                _cmds.AddUInt16(Convert.ToUInt16(index));
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Writes each object model as an OBJ and builds DEFN, whose OBJT atom lists OBJ paths; a
        /// path's position in that list is its definition index. Example: model A with one material
        /// and B with three give A [0] and B [1, 2, 3]. B is listed as objects/B_000.obj to
        /// objects/B_002.obj. TERT, POLY, NETW and DEMN stay empty.
        /// </summary>
        private void WriteDefinitions(string objectFolder)
        {
            _objIndexList = new Dictionary<Guid, List<int>>();
            var objectIndex = 0;

            _defn = new Atom("DEFN");

            var tertAtom = new Atom("TERT");
            _defn.Children.Add(tertAtom);
            // skipping all those indexed textures

            var objtAtom = new Atom("OBJT");
            _defn.Children.Add(objtAtom); // This needs all unique ObjectPackages

            foreach (var obj in _scenery.ObjectModelList)
            {
                var objectQualifiedName = Path.ChangeExtension(obj.Name, ".obj");
                var objectName = Path.Combine(objectFolder, objectQualifiedName);
                _objWriter.Write(objectName, obj, ShortFormat.XOBJ);
                // A repeated GUID makes Dictionary.Add throw ArgumentException.
                _objIndexList.Add(obj.Guid, new List<int>());
                // A model with no materials gets no OBJT entry, so its placements still take a
                // pool point but emit no command.
                if (obj.MaterialList.Count == 1)
                {
                    objtAtom.AddString("objects/" + objectQualifiedName);
                    _objIndexList[obj.Guid].Add(objectIndex);
                    objectIndex++;
                }
                else
                {
                    for (var i = 0; i < obj.MaterialList.Count; i++)
                    {
                        objtAtom.AddString($"objects/{obj.Name}_{i:000}.obj");
                        _objIndexList[obj.Guid].Add(objectIndex);
                        objectIndex++;
                    }
                }

            }
            var polyAtom = new Atom("POLY");
            _defn.Children.Add(polyAtom);

            var netwAtom = new Atom("NETW");
            _defn.Children.Add(netwAtom);

            var demnAtom = new Atom("DEMN");
            _defn.Children.Add(demnAtom);
        }

        /// <summary>
        /// HEAD holds one PROP atom of name/value pairs. The box is widened to whole degrees: west
        /// and south round down, east and north round up, so 4.1 to 4.2 gives west 4 and east 5.
        /// </summary>
        private void WriteHeader(BoundingBox bbox)
        {
            _head = new Atom("HEAD");

            var propAtom = new Atom("PROP");
            _head.Children.Add(propAtom);

            propAtom.AddString("sim/west", Convert.ToInt32(Math.Floor(bbox.Min.X)).ToString());
            propAtom.AddString("sim/east", Convert.ToInt32(Math.Ceiling(bbox.Max.X)).ToString());
            propAtom.AddString("sim/north", Convert.ToInt32(Math.Ceiling(bbox.Max.Y)).ToString());
            propAtom.AddString("sim/south", Convert.ToInt32(Math.Floor(bbox.Min.Y)).ToString());
            propAtom.AddString("sim/planet", "earth");
            propAtom.AddString("sim/creation_agent", "ModelConverterX");
            if (ObjectWriterSettings.Default.AuthorName.Length > 0)
            {
                propAtom.AddString("sim/author", ObjectWriterSettings.Default.AuthorName);
            }
            propAtom.AddString("sim/overlay", "1");
            propAtom.AddString("sim/require_agpoint", "1/0");
            propAtom.AddString("sim/require_object", "1/0");
            foreach (var exclusion in _scenery.ExclusionRectangleList)
            {
                // Invariant culture keeps a dot decimal separator on any machine; the order is min
                // longitude, min latitude, max longitude, max latitude.
                propAtom.AddString("sim/exclude_obj", string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}/{3}", exclusion.LongitudeMinimum, exclusion.LatitudeMinimum, exclusion.LongitudeMaximum, exclusion.LatitudeMaximum));
            }

        }
    }
}
