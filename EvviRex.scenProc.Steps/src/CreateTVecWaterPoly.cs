namespace EvviRex.scenProc.Steps
{
    using EvviRex.Geometry;
    using BoundingBox = EvviRex.Geometry.BoundingBox;
    using EvviRex.scenProc.DataModel;
    using EvviRex.scenProc.Steps.Arguments;
    using Emgu.CV;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Class CreateTVecWaterPoly
    /// </summary>
    public class CreateTVecWaterPoly : ProcStep
    {
        public CreateTVecWaterPoly()
            : base("CreateTVecWaterPoly",
                   "Create water terrain vector polygons from the selected features.",
                   new[] { 6 },
                   SplitGridRequirement.None,
                   ProcStepStatus.Normal, "None")
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the features to create terrain vectors from.");
            AddArgumentDefinition(StepArgumentType.TerrainTextureGUID, "guid", "The GUID of the terrain vector type to use.");
            AddArgumentDefinition(
                StepArgumentType.ElevationMode,
                "mode",
                "The elevation sample mode. " +
                "Use ATTR_VALUE to get the elevation from the provided attribute or value. " +
                "Use RASTER_AVERAGE to sample the average elevation of the feature from the given raster files and use it for any vertex. " +
                "Use RASTER_VERTEX to sample the elevation of each vertex from the given raster files. " +
                "Use RASTER_LINE to sample the elevation along a line that matches the polygon and define each vertex elevation based on that line, " +
                "when no line matches the RASTER_AVERAGE mode is used instead for the feature."
            );
            AddArgumentDefinition(StepArgumentType.String, "elevAttr", "The attribute containing the elevation of the water polygon. " +
                                                                                  "If an attribute with this name does not exist, the value will be parsed as elevation. " +
                                                                                  "This value is only used in ATTR_VALUE mode.");
            AddArgumentDefinition(StepArgumentType.FilterOrNone, "rasterFilter", "The filter to select the elevation raster files to use in RASTER_AVERAGE, RASTER_VERTEX and RASTER_LINE mode. " +
                                                                                  "Use NONE when in ATTR_VALUE mode.");
            AddArgumentDefinition(StepArgumentType.FilterOrNone, "lineFilter", "The filter to select the line features to be used to define the river elevation and slope in raster-line mode.");
        }

        /// <summary>
        /// Processes the specified cells.
        /// </summary>
        /// <param name="cells">The cells.</param>
        /// <param name="arguments">The arguments.</param>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // The NOT TVECTYPE="*" clause keeps features that are already terrain vectors out of
            // the selection, so polygons added by an earlier run of this step are not picked up
            // again.
            string filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POLYGON", "NOT TVECTYPE=\"*\""); ;
            string guid = arguments[1];
            string mode = arguments[2];
            string elevAttr = arguments[3];
            string rasterFilter = arguments[4];
            string lineFilter = arguments[5];
            RaiseEventLogMessage($"Creating terrain vector water polygons with guid {guid} to features {filter} using mode {mode}");
            int count = 0;
            int curCell = 0;
            int numCells = cells.Count;

            FilterEvaluator filterEval = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Feature);
            FilterEvaluator? filterEvalRaster = null;
            FilterEvaluator? filterEvalLine = null;
            // The raster and line evaluators are built only when their filter is not NONE. The
            // per-cell code repeats the same test before it uses the null-forgiving operator.
            if (rasterFilter != "NONE")
            {
                filterEvalRaster = new FilterEvaluator(FilterEvaluator.LimitFilterToFeatureType(rasterFilter, "RASTER"), FilterEvaluator.FilterObjectType.Feature);
            }
            if (lineFilter != "NONE")
            {
                filterEvalLine = new FilterEvaluator(FilterEvaluator.LimitFilterToFeatureType(lineFilter, "LINE"), FilterEvaluator.FilterObjectType.Feature);
            }

            // Cells run in parallel, so the shared count is only changed through Interlocked. Each
            // cell collects its new features in its own list and adds them to its own Features
            // list after the loop.
            Parallel.ForEach(cells, (cell) =>
            {
                List<BaseFeature> feats = cell.FilteredFeatures(filterEval);
                List<BaseFeature> rasterFeats = new List<BaseFeature>();
                List<BaseFeature> lineFeats = new List<BaseFeature>();
                if (rasterFilter != "NONE")
                {
                    rasterFeats = cell.FilteredFeatures(filterEvalRaster!);
                }
                if (lineFilter != "NONE")
                {
                    lineFeats = cell.FilteredFeatures(filterEvalLine!);
                }

                List<BaseFeature> newFeats = new List<BaseFeature>();

                foreach (BaseFeature feat in feats)
                {
                    // Every selected feature gets a copy that is appended to the cell. The source
                    // polygon stays in the cell unchanged next to the new water polygon.
                    PolygonFeature newfeat = (feat.Copy(false) as PolygonFeature)!;
                    newFeats.Add(newfeat);
                    newfeat.AddAttribute("TVECTYPE", VectorType.WATERPOLY.ToString());
                    newfeat.AddAttribute("Guid", guid);
                    // Each copy gets a fresh braced GUID as its Uuid, so two copies of the same
                    // source never share an id.
                    newfeat.AddAttribute("Uuid", $"{{{Guid.NewGuid()}}}");
                    newfeat.AddAttribute("SlopeX", 0.0);
                    newfeat.AddAttribute("SlopeY", 0.0);

                    Interlocked.Increment(ref count);
                    // The mode strings are compared exactly. Any other string leaves the polygon with
                    // the elevation it had when it was copied.
                    if (mode == "ATTR_VALUE")
                    {
                        double elevation;
                        if (feat.HasAttribute(elevAttr))
                        {
                            elevation = feat.GetAttribute(elevAttr).DoubleValue();
                        }
                        else
                        {
                            // When no attribute with that name exists, the text itself is parsed
                            // as a constant elevation, with 0.0 as the fallback. For example,
                            // elevAttr "12.5" gives every polygon an elevation of 12.5.
                            elevation = Utils.Converter.ToDouble(elevAttr, 0.0);
                        }
                        newfeat.SetElevation(elevation);
                    }
                    else if (mode == "RASTER_AVERAGE")
                    {
                        double elevation = SampleRasterPolygonAverage(newfeat, rasterFeats);
                        newfeat.SetElevation(elevation);
                    }
                    else if (mode == "RASTER_VERTEX")
                    {
                        // Hole index -1 stands for the outer ring. Holes then run from 0 to
                        // NumberOfHoles()-1, so every ring is sampled.
                        for (int hole = -1; hole < newfeat.NumberOfHoles(); hole++)
                        {
                            for (int vertex = 0; vertex < newfeat.NumberOfVertices(hole); vertex++)
                            {
                                Vector3D pos = newfeat.GetVertex(vertex, hole);
                                double elevation = SampleRasterPosition(rasterFeats, pos);
                                newfeat.SetVertexElevation(elevation, vertex, hole);
                            }
                        }
                    }
                    else if (mode == "RASTER_LINE")
                    {
                        List<LineFeature> matchingLines = SelectMatchingLines(newfeat, lineFeats);
                        // The elevated lines are built in the same order as matchingLines, so
                        // index id addresses the same line in both lists.
                        List<LineFeature> elevatedLines = GenerateElevatedLines(matchingLines, rasterFeats);
                        // When no line intersects the polygon, this mode falls back to the area
                        // average from the rasters.
                        if (matchingLines.Count == 0)
                        {
                            double elevation = SampleRasterPolygonAverage(newfeat, rasterFeats);
                            newfeat.SetElevation(elevation);
                        }
                        else
                        {
                            for (int hole = -1; hole < newfeat.NumberOfHoles(); hole++)
                            {
                                for (int vertex = 0; vertex < newfeat.NumberOfVertices(hole); vertex++)
                                {
                                    Vector3D pos = newfeat.GetVertex(vertex, hole);
                                    int id = FindClosestLine(matchingLines, pos);
                                    // The vertex is projected onto its nearest line, and the
                                    // elevation is read at that projected point.
                                    Vector3D close = matchingLines[id].ClosestPoint(pos);
                                    double elevation = CalculateElevation(matchingLines[id], elevatedLines[id], close);
                                    newfeat.SetVertexElevation(elevation, vertex, hole);
                                }
                            }
                        }
                    }
                }
                cell.Features.AddRange(newFeats);
                // Progress is estimated from a counter shared by the parallel cells that is not
                // updated atomically, so reported values can repeat or skip.
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating terrain vector water polygon");
                curCell++;
            });
            RaiseEventLogMessage($"Added {count} terrain vector water polygons");
        }

        /// <summary>
        /// Finds the closest line in the collection to a given position.
        /// </summary>
        /// <param name="matchingLines">Collection of <see cref="LineFeature"/> features to search within.</param>
        /// <param name="pos">The reference position (<see cref="Vector3D"/>) used to measure distance.</param>
        /// <returns>Index of the line whose <see cref="LineFeature.Distance(Vector3D)"/> 
        /// to <paramref name="pos"/> is the smallest. Returns <c>-1</c> if <paramref name="matchingLines"/> is empty.</returns>

        private static int FindClosestLine(List<LineFeature> matchingLines, Vector3D pos)
        {
            // Ties keep the earlier index because the comparison is strict.
            double min = double.MaxValue;
            int index = -1;
            for (int i = 0; i < matchingLines.Count; i++)
            {
                double d = matchingLines[i].Distance(pos);
                if (d < min)
                {
                    min = d;
                    index = i;
                }
            }
            return index;
        }

        /// <summary>
        /// Selects all <see cref="LineFeature"/> instances from the provided collection that intersect 
        /// with the specified polygon feature.
        /// </summary>
        /// <param name="newFeat">The <see cref="PolygonFeature"/> to test intersections against.</param>
        /// <param name="lineFeats">Collection of <see cref="BaseFeature"/> objects that may include line features.</param>
        /// <returns>
        /// A <see cref="System.Collections.Generic.List{EvviRex.scenProc.DataModel.LineFeature}"/> containing only the
        /// line features that intersect with <paramref name="newFeat"/>. 
        /// Non-line features in <paramref name="lineFeats"/> are ignored.
        /// </returns>
        private static List<LineFeature> SelectMatchingLines(PolygonFeature newFeat, List<BaseFeature> lineFeats)
        {
            // Lines are copied deeply here, so setting their vertex elevations later never touches
            // the features stored in the cell.
            return lineFeats.Where(line => newFeat.Intersects(line as LineFeature)).Select(line => (line.Copy(true) as LineFeature)!).ToList();
        }

        /// <summary>
        /// Generates elevated versions of the specified lines by sampling raster data vertically.
        /// </summary>
        /// <param name="matchingLines">The collection of <see cref="System.Collections.Generic.List{EvviRex.scenProc.DataModel.LineFeature}"/>to be elevated.</param>
        /// <param name="rasterFeats">The collection of <see cref="System.Collections.Generic.List{EvviRex.scenProc.DataModel.BaseFeature}"/> containing raster data.</param>
        /// <returns>A new <see cref="System.Collections.Generic.List{EvviRex.scenProc.DataModel.LineFeature}"/> containing elevated lines with updated Z values.</returns>
        private List<LineFeature> GenerateElevatedLines(List<LineFeature> matchingLines, List<BaseFeature> rasterFeats)
        {
            List<LineFeature> retVal = new List<LineFeature>();
            foreach (LineFeature line in matchingLines)
            {
                // Another deep copy is made so the source line in matchingLines keeps its own Z
                // values. CalculateElevation measures distances along that source line and reads Z
                // from this copy.
                LineFeature newLine = (line.Copy(true) as LineFeature)!;
                retVal.Add(newLine);
                for (int i = 0; i < newLine.NumberOfVertices(); i++)
                {
                    Vector3D pos = newLine.GetVertex(i);
                    double elevation = SampleRasterPosition(rasterFeats, pos);
                    newLine.SetVertexElevation(elevation, i);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Samples elevation from a collection of raster features using the given position.
        /// </summary>
        /// <param name="rasterFeats">Collection of <see cref="BaseFeature"/> objects</param>
        /// <param name="pos">Position at which to sample.</param>
        /// <returns>
        /// The elevation value as a <see cref="double"/> from the matching raster 
        /// Returns <c>0.0</c> if no raster feature match the position.
        /// </returns>
        private static double SampleRasterPosition(List<BaseFeature> rasterFeats, Vector3D pos)
        {
            foreach (BaseFeature raster in rasterFeats)
            {
                // The first raster whose bounding box contains the position wins. Where rasters
                // overlap, the order of rasterFeats decides which one is used.
                if (raster.GetBoundingBox().IsInside(pos))
                {
                    bool srgb = false;
                    // Only channel 0 of the sampled pixel is used as the elevation.
                    return Convert.ToDouble((raster as RasterFeature)!.SamplePixel(pos, out srgb, true)[0]);
                }
            }
            return 0.0;
        }

        /// <summary>
        /// Samples the average elevation of a raster feature within the given polygon.
        /// </summary>
        /// <param name="newFeat">The target polygon feature used as a mask.</param>
        /// <param name="rasterFeats">List of candidate raster features.</param>
        /// <returns>
        /// The average elevation value as a <see cref="double"/> of the raster data in the polygon.
        /// If multiple rasters match, the first qualifying one is used.
        /// Returns 0.0 if no valid raster or raster data is found.
        /// </returns>
        private double SampleRasterPolygonAverage(BaseFeature newFeat, List<BaseFeature> rasterFeats)
        {
            double avg = 0.0;
            BoundingBox bb = newFeat.GetBoundingBox();
            foreach (BaseFeature raster in rasterFeats)
            {
                // A raster is used only if it fully contains the polygon's bounding box. Polygons
                // that span several rasters fall through and get 0.0.
                if (bb.Within(raster.GetBoundingBox()))
                {
                    IInputArray data = (raster as RasterFeature)!.GetRasterData(bb)!;
                    // When the raster data cannot be read, a single pixel at the bounding-box
                    // centre is used instead of the area mean.
                    if (data == null)
                    {
                        RaiseEventLogMessage("Failed to read texture image", Interfaces.Events.EventLogLevel.Error);
                        bool srgb = false;
                        avg = Convert.ToDouble((raster as RasterFeature)!.SamplePixel(bb.Center, out srgb, true)[0]);
                    }
                    else
                    {
                        // The mask has the same pixel size as the raster window read for the
                        // bounding box, so CvInvoke.Mean averages only the pixels inside the
                        // polygon, which are set to 255.
                        Image<Emgu.CV.Structure.Gray, byte> mask
                                    = FeatureMasker.GetMaskImage(newFeat,
                                                              data.GetInputArray().GetSize().Width,
                                                              data.GetInputArray().GetSize().Height,
                                                              bb, 255
                                    );
                        avg = Convert.ToDouble(OpenCvHelper.ScalarToObjectArray(
                            CvInvoke.Mean(data, mask), data.GetInputArray().GetChannels(),
                            OpenCvHelper.GetDataType(data), 0.0
                            )[0]);
                    }
                    // Only the first raster that qualifies is used, even if a later one would also
                    // cover the polygon.
                    return avg;
                }
            }
            return avg;
        }

        /// <summary>
        /// Calculates the interpolated elevation at a point along a line using another line as a reference.
        /// </summary>
        /// <param name="line">The original line feature.</param>
        /// <param name="lineElev">The corresponding elevation line feature.</param>
        /// <param name="close">The point for which to calculate elevation.</param>
        /// <returns>
        /// The interpolated elevation at the specified point along the line.
        /// </returns>
        /// <exception cref="NotSupportedException">
        /// Thrown when the point is not within the expected segment bounds (should never happen).
        /// </exception>
        private static double CalculateElevation(LineFeature line, LineFeature lineElev, Vector3D close)
        {
            // Z is cleared so the distances below are planar and match the 2D line vertices. This
            // assumes the line's own vertices are at Z 0.
            close.Z = 0.0;
            for (int i = 0; i < line.NumberOfVertices() - 1; i++)
            {
                Vector3D pos0 = line.GetVertex(i);
                Vector3D pos1 = line.GetVertex(i + 1);
                double dist01 = pos1.Distance(pos0);
                double dist0 = pos0.Distance(close);
                double dist1 = pos1.Distance(close);
                // The point lies on segment i when dist0 + dist1 is no more than dist01 plus
                // 1e-12, which is the triangle inequality collapsing to equality. The first
                // segment that matches is used.
                if (dist0 + dist1 - dist01 < 1e-12)
                {
                    Vector3D elev0 = lineElev.GetVertex(i);
                    Vector3D elev1 = lineElev.GetVertex(i + 1);
                    // Linear interpolation along the segment. For example, with dist0 = 3 and
                    // dist01 = 10, frac is 0.3, and with Z values 100 and 110 at the ends the
                    // result is 103.
                    double frac = dist0 / dist01;
                    if (frac >= 0.0 && frac <= 1.0)
                    {
                        return elev0.Z * (1.0 - frac) + frac * elev1.Z;
                    }
                }
            }
            // This is reached only if the closest point fits on no segment within the tolerance.
            throw new NotSupportedException("should never get here");
        }

    }
}
