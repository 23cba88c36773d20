/*
 * Reads BGL scenery files with BGLXReader and turns their object placements into features in the
 * grid cell found under "all". Process expands the filename argument with ParseFiles, optionally
 * loads library files into one merged Scenery with ParseLibraries, then walks every placement of
 * each readable file. Placements outside the bounding box are dropped. With GENERATE_FOOTPRINT, a
 * placement becomes footprint polygons when its object model is found in its own file or else in
 * the libraries; otherwise PlacementToPoint makes a point. ScanAttributes registers GUID, HEADING,
 * SCALE, ALT and ALTISAGL, which PlacementToPoint sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.ObjectReader;
using EvviRex.scenProc.DataModel;

namespace EvviRex.scenProc.Steps
{
    public partial class ImportBGL : GenericImporter
    {
        /// <summary>
        /// Constructs the step with full description and argument details.
        /// </summary>
        public ImportBGL() : base("Import features from the BGL format. For the moment only SceneryObjects are imported as point features.",
            new int[] { 2, 3, 4 },
            SplitGridRequirement.None,
            ProcStepStatus.Normal)
        {
            // Process reads the arguments by position in this order: arguments[0] filename, [1]
            // bounding box, [2] options and [3] library files, so reordering these definitions
            // would shift what each index means.
            AddArgumentDefinition(StepArgumentType.FilenameWildcard, "filename", "Filename of the BGL file(s) to load.");
            AddArgumentDefinition(StepArgumentType.BoundingBox, "minx;maxx;miny;maxy", "Bouding box to specify which region to read. Use * to load all data.");
            AddArgumentDefinition(StepArgumentType.ImportBglOptions, "options", "Optional options. RECURSIVE specifies that not only the given directory, but also all children directories will be searched recursively for the file. GENERATE_FOOTPRINT to generate a polygon of the footprint instead of a point feature for the placement of an object.");
            AddArgumentDefinition(StepArgumentType.FilenameWildcard, "libraryFiles", "Optional, additional library files to parse when objectmodels can't be found.");


        }

        /// <summary>
        /// Provides information about certain attribute that this processing step adds to the file.
        /// </summary>
        /// <param name="arguments">Full list of command arguments of this processing step</param>
        /// <param name="quick">If the scan is quick, we are in the gridding phase. Otherwise we are in the dry run phase.</param>
        public override void ScanAttributes(string[] arguments, bool quick)
        {
            //Nothing here for the moment on new attributes, but we still need some default attributes:

            var dict = AttributeSummaryDictionary.Instance.Dictionary;
            // Each attribute is added only when its key is missing, so repeated scans keep
            // existing entries and never add a key twice; quick and full scans register the same
            // five entries.
            if (!dict.ContainsKey("GUID")) { dict.Add("GUID", new AttributeSummary("GUID", AttributeType.alptUnknown)); }
            if (!dict.ContainsKey("HEADING")) { dict.Add("HEADING", new AttributeSummary("HEADING", AttributeType.alptReal)); }
            if (!dict.ContainsKey("SCALE")) { dict.Add("SCALE", new AttributeSummary("SCALE", AttributeType.alptReal)); }
            if (!dict.ContainsKey("ALT")) { dict.Add("ALT", new AttributeSummary("ALT", AttributeType.alptReal)); }
            if (!dict.ContainsKey("ALTISAGL")) { dict.Add("ALTISAGL", new AttributeSummary("ALTISAGL", AttributeType.alptUnknown)); }
        }




        /// <summary>
        /// Expands a path into concrete files: only the file-name part is checked for '*', so a
        /// wildcard in the directory part is not expanded; a path without a wildcard is returned as
        /// the only entry without checking that it exists.
        /// </summary>
        private List<string> ParseFiles(string inputFile, bool recursive)
        {
            List<string> allFiles = new List<string>();
            string filename = Path.GetFileName(inputFile);
            if (filename.Contains("*"))
            {
                //Using wildcards, so searching a list of files
                string directory = Path.GetDirectoryName(inputFile);
                // A bare pattern such as "*.bgl" has an empty directory part, so the search falls
                // back to the current directory.
                if (directory == string.Empty) { directory = "."; }
                SearchOption searchOpt = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                // With recursive set, the same pattern is matched in every subdirectory as well.
                string[] files = Directory.GetFiles(directory, filename, searchOpt);
                foreach (string file in files) { allFiles.Add(file); }
            }
            else
            {
                allFiles.Add(inputFile);
            }
            return allFiles;
        }

        /// <summary>
        /// Merges every readable library file into one Scenery so later lookups search all
        /// libraries at once; files the reader cannot handle are skipped without a log message, and
        /// an empty list yields an empty Scenery.
        /// </summary>
        private Scenery ParseLibraries(List<string> files)
        {
            Scenery overal = new Scenery();
            BGLXReader reader = new BGLXReader();
            foreach (string file in files)
            {
                if (!reader.CanRead(file)) { continue; }
                Scenery scen = reader.Read(file);
                overal.InsertScenery(scen);
            }

            return overal;
        }



        /// <summary>
        /// Actual processing of the file.
        /// </summary>
        /// <param name="cells">The grid cells that provides the file storage structure.</param>
        /// <param name="arguments">Arguments for this processing step.</param>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string inputFile = StripQuotes(arguments[0]);
            // Must run before the placement loop, which reads applyBoundingBox and boundingBox.
            ParseBoundingBox(arguments[1]);
            bool recursive = false;
            bool generateFootprint = false;

            //Additional options:
            if (arguments.Length > 2)
            {
                string parse = arguments[2];
                // Options are ';'-separated and matched exactly and case-sensitively, so
                // "RECURSIVE;GENERATE_FOOTPRINT" sets both flags, while "recursive" or unknown
                // words are ignored.
                string[] options = parse.Split(';');
                foreach (string opt in options)
                {
                    if (opt == "RECURSIVE") { recursive = true; }
                    else if (opt == "GENERATE_FOOTPRINT") { generateFootprint = true; }
                }
            }

            string librariesFile = string.Empty;
            if (arguments.Length > 3)
            {
                librariesFile = StripQuotes(arguments[3]);
            }
            List<string> files = ParseFiles(inputFile, recursive);
            Scenery libraryScenery = new Scenery();
            // With no library argument the empty Scenery stays in place, so the library lookup
            // below finds nothing and placements fall through to points; the RECURSIVE flag also
            // applies to the library pattern.
            if (librariesFile != string.Empty)
            {
                List<string> libraryFiles = ParseFiles(librariesFile, recursive);
                libraryScenery = ParseLibraries(libraryFiles);
            }

            // All features from every file go into this one cell.
            GridCell gc = GridCell.FindLocation(cells, "all", false, false);
            int count = 0;
            RaiseEventLogMessage("Starting reading objects from " + inputFile, EventLogLevel.elError);
            RaiseProgressMessage(0.0, "Importing BGL");
            BGLXReader reader = new BGLXReader();
            foreach (string file in files)
            {
                if (reader.CanRead(file))
                {
                    Scenery scen = reader.Read(file);
                    foreach (ObjectPlacement place in scen.PlacementList)
                    {
                        bool insideBoundingBox = true;
                        if (applyBoundingBox)
                        {
                            // Longitude serves as x and latitude as y, with z at 0, so only the
                            // horizontal position is tested.
                            Vector3d pos = new Vector3d(place.Longitude, place.Latitude, 0.0);
                            insideBoundingBox = boundingBox.IsInside(pos);
                        }
                        if (insideBoundingBox)
                        {
                            // The placement's own file is searched for its object model first, and
                            // the libraries only when that fails, so a model in the file takes
                            // precedence over a library one.
                            if (generateFootprint && scen.ContainsObjectModel(place))
                            {
                                List<PolygonFeature> footprint = PlacementToPolygon(place, scen.GetObjectModel(place));
                                gc.Features.AddRange(footprint);
                                // count adds every polygon of the footprint, so one placement may
                                // add more than one to the logged total.
                                count += footprint.Count;
                            }
                            else if (generateFootprint && libraryScenery.ContainsObjectModel(place))
                            {
                                    List<PolygonFeature> footprint = PlacementToPolygon(place, libraryScenery.GetObjectModel(place));
                                    gc.Features.AddRange(footprint);
                                    count += footprint.Count;

                            }
                            else
                            {
                                // Used when footprints are off or no object model is found
                                // anywhere, so each such placement adds exactly one point.
                                PointFeature pf = PlacementToPoint(place);
                                gc.Features.Add(pf);
                                count++;
                            }
                        }
                    }
                }
                else
                {
                    RaiseEventLogMessage("Unsupported BGL file: " + file, EventLogLevel.elInfo);
                }
                
            }
            RaiseEventLogMessage("Read " + count.ToString() + " features from BGL file", EventLogLevel.elError);
            RaiseProgressMessage(1.0, "Importing BGL");
        }

        /// <summary>
        /// Builds a point at the placement's position and copies its properties as attributes; GUID
        /// and ALTISAGL are stored as strings, and ALT repeats the point's own altitude.
        /// </summary>
        private PointFeature PlacementToPoint(ObjectPlacement place)
        {
            PointFeature pf = new PointFeature(place.Longitude, place.Latitude, place.Altitude);
            pf.AddAttribute("BGLOBJTYPE", "LIBRARYOBJECT");
            pf.AddAttribute("GUID", place.GUID.ToString());
            pf.AddAttribute("HEADING", place.Heading);
            pf.AddAttribute("SCALE", place.Scale);
            pf.AddAttribute("ALT", place.Altitude);
            pf.AddAttribute("ALTISAGL", place.AltIsAgl.ToString());
            
            return pf;

        }

    }
}
