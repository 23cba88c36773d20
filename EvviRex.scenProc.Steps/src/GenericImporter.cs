/*
 * Shared helpers for importer steps: reading a bounding-box argument, setting up an optional
 * reprojection to WGS84 latitude/longitude, warning about implausible coordinates, and expanding a
 * wildcard file argument into a file list. The bounding box is given either as four
 * semicolon-separated numbers or as a place name resolved through a geo search. ParseBoundingBox
 * stores its result in applyBoundingBox and boundingBox, which derived importers read directly.
 * InitProjections must run before ReProjectFeature does anything. Until it has run with a real
 * projection, doReproj stays false and features pass through unchanged.
 */
using EvviRex.Utils;
using EvviRex.Geometry;
using System.Collections.Generic;
using System.IO;
using OSGeo.OGR;
using OSGeo.OSR;
using System.Xml;
using EvviRex.Interfaces.Events;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// The generic process importer
    /// </summary>
    public abstract class GenericImporter : ProcStep
    {
        /// <summary>
        /// Transformation from the input reference to WGS84 lat/long, built by InitProjections and
        /// used only while doReproj is true.
        /// </summary>
        private CoordinateTransformation coorTrans;
        private bool doReproj = false;
        internal bool applyBoundingBox;
        internal BoundingBox boundingBox;
        /// <summary>
        /// Makes sure the projection message is logged once per instance, even when InitProjections
        /// is called repeatedly.
        /// </summary>
        private bool projMessage = false;

        /// <summary>
        /// Create a new object
        /// </summary>
        protected GenericImporter(string name, string purpose, int[] numberAllowedAttributes, SplitGridRequirement splitGridRequirement = SplitGridRequirement.None, ProcStepStatus status = ProcStepStatus.Normal)
            : base(name, purpose, numberAllowedAttributes, splitGridRequirement, status, "None")
        {

        }

        internal void ParseBoundingBox(string bbox)
        {
            // "*" means no bounding box. Any other value turns filtering on, even when the lookup
            // below fails; boundingBox then keeps the values of a freshly constructed BoundingBox.
            applyBoundingBox = bbox != "*";
            if (applyBoundingBox)
            {
                boundingBox = new BoundingBox();
                string[] parts = bbox.Split(';');
                // Four parts are read as minX;maxX;minY;maxY, so "4.1;4.5;52.0;52.3" gives Min
                // (4.1, 52.0) and Max (4.5, 52.3).
                if (parts.Length == 4)
                {
                    boundingBox.Min = new Vector3D(
                        Converter.ToDouble(parts[0], 0.0, true),
                        Converter.ToDouble(parts[2], 0.0, true));
                    boundingBox.Max = new Vector3D(
                        Converter.ToDouble(parts[1], 0.0, true),
                        Converter.ToDouble(parts[3], 0.0, true));
                }
                else
                {
                    // Any other string is treated as a place name for a geo search. Any exception,
                    // including one from a missing attribute or a short array, is caught and only
                    // logged as a warning.
                    try
                    {
                        // Reading Result blocks this thread until the asynchronous search
                        // completes.
                        string res = GeoSearch.GetGeoSearch(bbox).Result;
                        if (res.Length > 0)
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.LoadXml(res);
                            var nodes = doc.DocumentElement.SelectNodes("place");
                            // Each place's boundingbox attribute is read as minY,maxY,minX,maxX.
                            // With several places the last one wins, because each overwrites Min
                            // and Max.
                            foreach (XmlNode node in nodes)
                            {
                                string[] s = node.Attributes.GetNamedItem("boundingbox").Value.Split(',');
                                boundingBox.Min = new Vector3D(Converter.ToDouble(s[2], 0.0, true), Converter.ToDouble(s[0], 0.0, true));
                                boundingBox.Max = new Vector3D(Converter.ToDouble(s[3], 0.0, true), Converter.ToDouble(s[1], 0.0, true));
                            }
                            // The message uses the same minX;maxX;minY;maxY order as the numeric
                            // argument form.
                            RaiseEventLogMessage($"Found bounding box {boundingBox.Min.X};{boundingBox.Max.X};{boundingBox.Min.Y};{boundingBox.Max.Y} for {bbox}", EventLogLevel.Information);
                        }
                    }
                    catch
                    {
                        RaiseEventLogMessage("Failed to find bounding box for " + bbox, EventLogLevel.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the transformation from the given reference to WGS84 lat/long and switches
        /// reprojection on for every later ReProjectFeature call.
        /// </summary>
        internal void InitProjections(SpatialReference inputProj)
        {
            string projString = string.Empty;
            inputProj.ExportToProj4(out projString);
            if (!projMessage)
            {
                RaiseEventLogMessage($"Initializing input projection to {projString}", EventLogLevel.Information);
                projMessage = true;
            }

            SpatialReference outputProj = new SpatialReference("");
            outputProj.ImportFromProj4("+proj=latlong +datum=WGS84");
            coorTrans = Osr.CreateCoordinateTransformation(inputProj, outputProj, null);
            doReproj = true;
        }

        /// <summary>
        /// Initialize projection routines
        /// </summary>
        internal void InitProjections(string projString)
        {
            // "NOREPROJ" switches reprojection off; any other string is parsed as a PROJ.4
            // definition.
            if (projString != "NOREPROJ")
            {
                SpatialReference inputProj = new SpatialReference("");
                inputProj.ImportFromProj4(projString);
                InitProjections(inputProj);
            }
            else
                doReproj = false;
        }

        /// <summary>
        /// Reproject a feature to WGS84
        /// </summary>
        internal void ReProjectFeature(scenProc.DataModel.BaseFeature feat)
        {
            // Does nothing when reprojection is off, leaving the feature in its source
            // coordinates.
            if (doReproj)
                feat.ReProject(coorTrans);
        }

        /// <summary>
        /// Check correctness of projection routine
        /// </summary>
        internal void CheckValidProjection(scenProc.DataModel.GridCell cell)
        {
            BoundingBox bb = cell.GetBoundingBox();
            // Longitudes outside ±180 or latitudes outside ±90 point to data that was not
            // converted to geographic coordinates. Only a warning is logged; the cell is not
            // changed.
            if (bb.Max.X > 180.0 || bb.Min.X < -180.0 || bb.Max.Y > 90.0 || bb.Min.Y < -90.0)
                RaiseEventLogMessage("Check the projection of your data. Unusual coordinates found.", EventLogLevel.Warning);
        }


        internal static List<string> ParseFiles(string inputFile, bool recursive=false)
        {
            List<string> result = new List<string>();

            string filePattern = Path.GetFileName(inputFile);
            if (filePattern.Contains("*"))
            {
                string directory = Path.GetDirectoryName(inputFile);
                // A bare pattern such as "*.shp" has an empty directory part, so the current
                // directory is searched.
                if (directory == string.Empty) directory = ".";
                SearchOption opts = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                foreach (string file in Directory.GetFiles(directory, filePattern, opts))
                {
                    result.Add(file);
                }
            }
            else
            {
                result.Add(inputFile);
            }
            return result;
        }
    }
}
