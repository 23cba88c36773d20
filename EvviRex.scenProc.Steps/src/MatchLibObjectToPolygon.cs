/*
 * Chooses, for each selected polygon, a library object whose footprint proportions fit the
 * polygon, and records that object's GUID, scale and heading as attributes. Process first calls
 * InitObjectInfoList, which reads object statistics from the BGL files into objInfoList.
 * TryToMatchLibraryObject then reads that list for every polygon from inside the parallel cell
 * loop. Matching keeps objects whose length-to-width ratio is close to the polygon's and whose
 * fitted scale lies inside the threshold range. One of those candidates is picked at random. Clean
 * releases the list after the run.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviRex.Geometry;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using EvviRex.Utils.FS;

namespace EvviRex.scenProc.Steps
{
    public class MatchLibObjectToPolygon : ProcStep
    {
        /// <summary>
        /// Length is the larger of the bounding box's X and Y sizes and Width the smaller, so
        /// DimensionRatio is long side over short side. yIsLongestSide keeps the orientation that
        /// this swap would otherwise lose.
        /// </summary>
        private class LibraryObjectInfo
        {
            public Guid Guid { get; set; }
            public double Length { get; set; }
            public double Width { get; set; }
            public double DimensionRatio { get; set; }
            public bool yIsLongestSide { get; set; }
            /// <summary>
            /// Scale is written by TryToMatchLibraryObject on each candidate that passes. The scale
            /// it returns is taken from its own local list.
            /// </summary>
            public double Scale { get; set; }
        }

        /// <summary>
        /// Filled by InitObjectInfoList at the start of each Process call and set to null by Clean.
        /// </summary>
        private List<LibraryObjectInfo> objInfoList;

        public MatchLibObjectToPolygon() : base("MatchLibObjectToPolygon",
            "Match library objects to polygons and add GUID, scale and heading as attributes to the feature.",
            new int[] { 9 }, SplitGridRequirement.None, ProcStepStatus.Normal, "None")
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select polygon features to match the library objects to.");
            AddArgumentDefinition(StepArgumentType.FilenameWildcard, "bglLibs", "BGL file(s) containing the library objects to match.");
            AddArgumentDefinition(StepArgumentType.Number, "ratioError", "The maximum difference of the dimension ratio (length / width).");
            AddArgumentDefinition(StepArgumentType.Number2, "scaleThreshold", "The minimum and maximum scale values for the library objects.");
            AddArgumentDefinition(StepArgumentType.AttributeCategory, "type;category", "The attribute to add to features that have a matching library object.");
            AddArgumentDefinition(StepArgumentType.String, "value", "Value for the attribute to add.");
            AddArgumentDefinition(StepArgumentType.String, "guidAttr", "Name of the attribute that will contain the GUID.");
            AddArgumentDefinition(StepArgumentType.String, "scaleAttr", "Name of the attribute that will contain the scale.");
            AddArgumentDefinition(StepArgumentType.String, "headingAttr", "Name of the attribute that will contain the heading.");
        }

        public override void Clean()
        {
            objInfoList = null;
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filterStr = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POLYGON");
            string bglFiles = arguments[1];
            double ratioError = Converter.ToDouble(arguments[2]);
            // Argument 3 has the form "min;max". For example, "0.8;1.2" gives a minimum of 0.8 and
            // a maximum of 1.2, and both bounds are exclusive in the match.
            string[] scaleThresStr = arguments[3].Split(';');
            double scaleMinThreshold = Converter.ToDouble(scaleThresStr[0]);
            double scaleMaxThreshold = Converter.ToDouble(scaleThresStr[1]);
            string name = Attributes.GetCategoryName(arguments[4]);
            AttributeType attrType = Attributes.GetCategoryAttributeType(arguments[4]);
            string value = arguments[5];
            string guidAttr = arguments[6];
            string scaleAttr = arguments[7];
            string headingAttr = arguments[8];

            RaiseEventLogMessage(string.Format("Matching library objects from {0} to features {1}", bglFiles, filterStr));

            int matched = 0;
            int notMatched = 0;
            int curCell = 0;
            int numCells = cells.Count;
            InitObjectInfoList(bglFiles);

            var filterEval = new FilterEvaluator(filterStr, 
                FilterEvaluator.FilterObjectType.Feature);

            Parallel.ForEach(cells, cell =>
            {
                foreach (var feature in cell.FilteredFeatures(filterEval))
                {
                    var polygon = feature as PolygonFeature;
                    // The polygon's dimensions are read from its FLENGTH and FWIDTH attributes;
                    // this step does not compute them itself.
                    double len = polygon.GetAttribute("FLENGTH").DoubleValue(0);
                    double wid = polygon.GetAttribute("FWIDTH").DoubleValue(0);

                    // Find a matching library object for the polygon dimensions within thresholds
                    if (TryToMatchLibraryObject(len, wid, ratioError, scaleMinThreshold, scaleMaxThreshold,
                            out Guid guid, out double scale, out bool extraRotation))
                    {
                        double heading = polygon.GetHeading();
                        // When the object's longer side lies along its Y axis, the heading is
                        // turned a further 90 degrees. This lines its long side up the same way an
                        // X-long object would be.
                        if (extraRotation)
                        {
                            heading += 90.0;
                        }

                        polygon.AddAttribute(name, value, attrType);
                        polygon.AddAttribute(guidAttr, guid.ToString(), AttributeType.String);
                        // The GUID is stored as a string, while scale and heading are passed as
                        // doubles through the overload that takes no explicit attribute type.
                        polygon.AddAttribute(scaleAttr, scale);
                        polygon.AddAttribute(headingAttr, heading);

                        // matched and notMatched are shared across the parallel iterations, so
                        // both are raised with Interlocked.
                        Interlocked.Increment(ref matched);
                    }
                    else
                    {
                        Interlocked.Increment(ref notMatched);
                    }
                }

                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells),
                    "Matching library object");
                curCell++;
            });

            RaiseEventLogMessage(string.Format("Matched library object to {0} polygons", matched));
            RaiseEventLogMessage(string.Format("Unable to match library object to {0} polygons", notMatched));
        }

        /// <summary>
        /// Every file matched by the wildcard argument adds one entry for each object statistic it
        /// holds. For example, a 20 by 8 box gives Length 20, Width 8, ratio 2.5 and yIsLongestSide
        /// false. An 8 by 20 box gives the same numbers with yIsLongestSide true.
        /// </summary>
        private void InitObjectInfoList(string bglFiles)
        {
            // A new list is made on every call, so objects from an earlier run are replaced rather
            // than appended to.
            objInfoList = new List<LibraryObjectInfo>();
            var reader = new BglXStatsReader();
            foreach (string file in GenerateFilesList(bglFiles))
            {
                List<ObjectStatistics> objStats = reader.ReadStatistics(file);
                foreach (var objStat in objStats)
                {
                    var objInfo = new LibraryObjectInfo();
                    objInfoList.Add(objInfo);

                    objInfo.Guid = objStat.Guid;
                    objInfo.Length = Math.Max(objStat.BoundingBox.Size.X, objStat.BoundingBox.Size.Y);
                    objInfo.Width = Math.Min(objStat.BoundingBox.Size.X, objStat.BoundingBox.Size.Y);
                    objInfo.DimensionRatio = objInfo.Length / objInfo.Width;
                    objInfo.yIsLongestSide = objStat.BoundingBox.Size.Y > objStat.BoundingBox.Size.X;
                }
            }

            RaiseEventLogMessage(string.Format("Found {0} library objects in the BGL files", objInfoList.Count));
        }

        private bool TryToMatchLibraryObject(double len, double wid, double ratioError,
            double scaleMinThreshold, double scaleMaxThreshold, 
            out Guid guid, out double scale, out bool extraOffset)
        {
            guid = Guid.Empty;
            scale = 1;
            extraOffset = false;

            // polyRatio is compared with library ratios, which are always the long side over the
            // short side.
            double polyRatio = len / wid;

            var matchingLibObj = new List<LibraryObjectInfo>();
            var matchingScales = new List<double>();
            foreach (var libObj in objInfoList)
            {
                // Is the dimension ratio similar to the object?
                if (Math.Abs(polyRatio - libObj.DimensionRatio) < ratioError)
                {
                    // Check if it can meet the scale thresholds
                    double scaleX = len / libObj.Length;
                    double scaleY = wid / libObj.Width;
                    // The smaller of the two axis scales keeps the uniformly scaled object inside
                    // the polygon in both directions. For example, a 30 by 10 polygon and a 20 by
                    // 8 object give scaleX 1.5 and scaleY 1.25. The result is 1.25, which makes
                    // the object 25 by 10.
                    double scaleFinal = Math.Min(scaleX, scaleY);
                    // Both bounds are exclusive. A scale exactly equal to the minimum or the
                    // maximum rejects the object.
                    if (scaleFinal > scaleMinThreshold && scaleFinal < scaleMaxThreshold)
                    {
                        libObj.Scale = scaleFinal;
                        matchingLibObj.Add(libObj);
                        // matchingScales is filled in step with matchingLibObj, so one index
                        // selects both an object and its scale.
                        matchingScales.Add(scaleFinal);
                    }
                }
            }

            // With no candidate, the out values keep their defaults: Guid.Empty, scale 1 and no
            // extra rotation. The caller then counts the polygon as not matched.
            if (matchingLibObj.Count == 0)
            {
                return false;
            }

            // The candidate is drawn at random through RandomHelper, so polygons of the same size
            // can receive different objects.
            int id = RandomHelper.Instance.Next(0, matchingLibObj.Count);

            scale = matchingScales[id];
            guid = matchingLibObj[id].Guid;
            extraOffset = matchingLibObj[id].yIsLongestSide;
            return true;
        }
    }
}
