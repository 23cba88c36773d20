/*
 * Reads BGL scenery files through one BglX object reader and appends features to the grid cell
 * named "all". Each object placement becomes a point feature. With the GENERATE_FOOTPRINT option,
 * a placement becomes a footprint polygon instead when its object model is found, first in the
 * same file and then in the optional library files, which are merged beforehand into one Scenery.
 * Each car parking area becomes a polygon. The bounding box test looks only at the single position
 * of a placement or car park. ScanAttributes registers the placement attributes in the shared
 * attribute summary dictionary.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.Object.Reader;
using EvviRex.scenProc.DataModel;
using System.Collections.Generic;

namespace EvviRex.scenProc.Steps
{
    public partial class ImportBgl : GenericImporter
    {
        /// <summary>
        /// Created once in the constructor and reused by ParseLibraries and Process for both the
        /// CanRead check and the Read of every file.
        /// </summary>
        private readonly ObjectReader _bglXReader;

        public ImportBgl() : base(
            "ImportBGL",
            "Import features from the BGL format. For the moment only SceneryObjects are imported as point features.",
            new[] { 2, 3, 4 },
            SplitGridRequirement.None,
            ProcStepStatus.Normal)
        {
            AddArgumentDefinition(Arguments.StepArgumentType.FilenameWildcard, "filename",
                "Filename of the BGL file(s) to load.");
            AddArgumentDefinition(Arguments.StepArgumentType.BoundingBox, "minx;maxx;miny;maxy",
                "Bouding box to specify which region to read. Use * to load all data.");
            AddArgumentDefinition(Arguments.StepArgumentType.ImportBglOptions, "options",
                "Optional options. RECURSIVE specifies that not only the given directory, but also all " +
                "children directories will be searched recursively for the file. GENERATE_FOOTPRINT to " +
                "generate a polygon of the footprint instead of a point feature for the placement of an object.");
            AddArgumentDefinition(Arguments.StepArgumentType.FilenameWildcard, "libraryFiles",
                "Optional, additional library files to parse when objectmodels can't be found.");

            var factory = new ObjectReaderFactory(null, null);
            _bglXReader = factory.CreateReader(ObjectReaderType.BglX);
        }


        public override void ScanAttributes(string[] arguments, bool quick)
        {

            // The dictionary is shared by all steps, so only keys that are still missing are
            // added, and an existing summary for the same name is left as it is. Neither argument
            // is used.
            var dict = AttributeSummaryDictionary.Instance.Dictionary;

            if (!dict.ContainsKey("GUID"))
                dict.Add("GUID", new AttributeSummary("GUID", AttributeType.String));
            if (!dict.ContainsKey("HEADING"))
                dict.Add("HEADING", new AttributeSummary("HEADING", AttributeType.Double));
            if (!dict.ContainsKey("SCALE"))
                dict.Add("SCALE", new AttributeSummary("SCALE", AttributeType.Double));
            if (!dict.ContainsKey("ALT"))
                dict.Add("ALT", new AttributeSummary("ALT", AttributeType.Double));
            if (!dict.ContainsKey("ALTISAGL"))
                dict.Add("ALTISAGL", new AttributeSummary("ALTISAGL", AttributeType.String));
            return;
        }

        /// <summary>
        /// Merges every readable file into one Scenery with InsertScenery. Unreadable files are
        /// logged as warnings and skipped, so an empty or fully unreadable list gives an empty
        /// Scenery.
        /// </summary>
        private Scenery ParseLibraries(List<string> files)
        {
            var lib = new Scenery();
            foreach (var file in files)
            {
                if (!_bglXReader.CanRead(file))
                {
                    RaiseEventLogMessage("Unsupported BGL file: " + file, EventLogLevel.Warning);
                    continue;
                }

                var sc = _bglXReader.Read(file, null);
                lib.InsertScenery(sc);
            }
            return lib;
        }


        public override void Process(List<GridCell> cells, string[] arguments)
        {

            // Arguments in order: file pattern, bounding box, optional option list, optional
            // library file pattern.
            string filename = ProcStep.StripQuotes(arguments[0]);
            ParseBoundingBox(arguments[1]);

            var recursive = false;
            var generateFootPrint = false;
            if (arguments.Length > 2)
            {
                // Options are separated by ';' and matched exactly, so
                // "RECURSIVE;GENERATE_FOOTPRINT" sets both flags, while unknown or lower-case
                // words are ignored.
                string[] options = arguments[2].Split(';');
                foreach (var option in options)
                {
                    if (option == "RECURSIVE")
                        recursive = true;
                    else if (option == "GENERATE_FOOTPRINT")
                        generateFootPrint = true;
                }
            }

            string libraryFiles = string.Empty;
            if (arguments.Length > 3)
            {
                libraryFiles = ProcStep.StripQuotes(arguments[3]);
            }

            var files = ParseFiles(filename, recursive);
            // Without library files this stays empty, so the library lookup below never finds a
            // model and such placements fall through to points.
            var scenery = new Scenery();

            if (libraryFiles != string.Empty)
            {
                // The RECURSIVE option applies to the library search as well as to the input
                // files.
                var libfiles = ParseFiles(libraryFiles, recursive);
                scenery = ParseLibraries(libfiles);
            }

            var outputCell = GridCell.FindLocation(cells, "all", false, false);

            var numRead = 0;

            RaiseEventLogMessage("Starting reading objects from " + filename, EventLogLevel.Information);
            RaiseProgressMessage(0.0, "Importing BGL");

            foreach (var file in files)
            {
                if (!_bglXReader.CanRead(file))
                {
                    RaiseEventLogMessage("Unsupported BGL file: " + file, EventLogLevel.Warning);
                    continue;
                }

                var sc = _bglXReader.Read(file, null);

                foreach (var placement in sc.PlacementList)
                {
                    // Only the placement position is tested, so a footprint polygon is kept or
                    // dropped as a whole even if its corners lie outside the box.
                    if (!applyBoundingBox || boundingBox.IsInside(new Vector3D(placement.Longitude, placement.Latitude, 0.0)))
                    {
                        // The model is looked up in the placement's own file first and in the
                        // libraries second. If neither has it, a point is written even when
                        // footprints were requested.
                        if (generateFootPrint && sc.ContainsObjectModel(placement))
                        {
                            var polys = PlacementToPolygon(placement, sc.GetObjectModel(placement));
                            outputCell.Features.AddRange(polys);
                            // numRead counts features, so it is advanced by the size of the
                            // returned list rather than by one.
                            numRead += polys.Count;
                        }
                        else if (generateFootPrint && scenery.ContainsObjectModel(placement))
                        {
                            var polys = PlacementToPolygon(placement, scenery.GetObjectModel(placement));
                            outputCell.Features.AddRange(polys);
                            numRead += polys.Count;
                        }
                        else
                        {
                            outputCell.Features.Add(PlacementToPoint(placement));
                            numRead++;
                        }
                    }
                }


                // The box test uses the car park's own position, and the vertices are copied
                // unchanged into the polygon, which carries only the BGLOBJTYPE attribute.
                foreach (var carpark in sc.CarParkingList)
                    if (!applyBoundingBox || boundingBox.IsInside(new Vector3D(carpark.Longitude, carpark.Latitude, 0.0)))
                    {
                        var f = new PolygonFeature(carpark.Vertices);
                        f.AddAttribute("BGLOBJTYPE", "CARPARKING");
                        outputCell.Features.Add(f);
                        numRead++;
                    }
            }

            RaiseEventLogMessage("Read " + numRead + " features from BGL file", EventLogLevel.Information);
            RaiseProgressMessage(1.0, "Importing BGL");
        }


        /// <summary>
        /// Footprint of a placed object: the rectangle of the model's bounding box on the ground
        /// (X east, Y north, in metres), scaled and turned clockwise by the placement heading about
        /// the placement position. It carries the same attributes as the point of a placement.
        /// </summary>
        private static List<BaseFeature> PlacementToPolygon(ObjectPlacement place, ObjectModel model)
        {
            BoundingBox bbox = model.GetBoundingBox();
            // The heading is in degrees and converted to radians for the rotation.
            double hdg = place.Heading * Math.PI / 180.0;
            double cos = Math.Cos(hdg), sin = Math.Sin(hdg);
            var origin = new Vector3D(place.Longitude, place.Latitude, 0.0);
            var converter = new EvviRex.Coordinates.CoordinateConverter();
            var vertices = new List<Vector3D>();
            // Five corners, the last repeating the first, so the ring runs min/min, max/min,
            // max/max, min/max and closes on its start.
            foreach (var (x, y) in new[] { (bbox.Min.X, bbox.Min.Y), (bbox.Max.X, bbox.Min.Y), (bbox.Max.X, bbox.Max.Y), (bbox.Min.X, bbox.Max.Y), (bbox.Min.X, bbox.Min.Y) })
            {
                // Worked case: heading 90 gives cos 0 and sin 1, and a corner at x=2, y=0 with
                // scale 1 maps to (0, -2), so a point 2 m east ends 2 m south, a clockwise turn.
                var local = new Vector3D(place.Scale * (x * cos + y * sin), place.Scale * (y * cos - x * sin), 0.0);
                // Each metre offset is converted relative to the placement longitude and latitude
                // as origin.
                vertices.Add(converter.FlatEarthXYZtoLatLongWGS84(local, origin));
            }
            var feat = new PolygonFeature(vertices);
            feat.AddAttribute("BGLOBJTYPE", "LIBRARYOBJECT");
            feat.AddAttribute("GUID", place.GUID.ToString());
            feat.AddAttribute("HEADING", place.Heading);
            feat.AddAttribute("SCALE", place.Scale);
            feat.AddAttribute("ALT", place.Altitude);
            feat.AddAttribute("ALTISAGL", place.AltIsAgl.ToString());
            // Always a list with exactly one polygon.
            return [feat];
        }

        private static PointFeature PlacementToPoint(ObjectPlacement place)
        {
            // The altitude is stored both as the point's third coordinate and as the ALT
            // attribute.
            var feat = new PointFeature(place.Longitude, place.Latitude, place.Altitude);
            feat.AddAttribute("BGLOBJTYPE", "LIBRARYOBJECT");
            feat.AddAttribute("GUID", place.GUID.ToString());
            feat.AddAttribute("HEADING", place.Heading);
            feat.AddAttribute("SCALE", place.Scale);
            feat.AddAttribute("ALT", place.Altitude);
            feat.AddAttribute("ALTISAGL", place.AltIsAgl.ToString());
            return feat;
        }

    }
}
