/*
 * Replaces each polygon that matches the filter with rectangle-like pieces cut from it, and
 * processes cells in parallel. Each edge of a polygon is scored on its length, its offset from the
 * centre and its place among parallel edges. A large rectangle is laid on one side of the best
 * edge's line, and the polygon is split into the parts inside and outside that rectangle. Pieces
 * that are too small or too narrow are dropped, and pieces above the area-ratio threshold are
 * tagged and kept. The rest are cut again, up to ten levels deep. The source polygon is removed
 * and replaced by whatever pieces survive.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using EvviRex.ObjectModel3D;
using EvviRex.Coordinates;
using EvviRex.Utils;
using System.Threading.Tasks;

namespace EvviRex.scenProc
{
    public class ReplacePolygonByBuildingRectangles : ProcStep
    {
        /// <summary>
        /// Thresholds compared strictly against each piece's FAREA, FAREARAT and FWIDTH attributes;
        /// Process sets them before the parallel loop, and the workers only read them.
        /// </summary>
        double minArea;
        double minAreaRat;
        double minWidth;
        /// <summary>
        /// Weights of the length, offset and parallel scores that FindEdgeToSlice sums for each
        /// edge.
        /// </summary>
        double lenWeight;
        double offsetWeight;
        double parallelWeight;
        
        
        public override string Name()
        {
            return "REPLACEPOLYGONBYBUILDINGRECTANGLES";
        }
        
        public override string SampleLine()
        {
            return "REPLACEPOLYGONBYBUILDINGRECTANGLES|filter|minAreaRatio;minArea;minWidth|lenWeight;offsetWeight;parallelWeight|category|value";
        }

        public override string DescriptionText()
        { 
            return "The polygons that match the filter specified will be" + Environment.NewLine +
                "represented by a number of rectangles that match the" + Environment.NewLine +
                "shape of the polygon as well as possible. This works" + Environment.NewLine +
                "best for polygons that have many parallel edges. The" + Environment.NewLine +
                "second argument specifies the minimum area ratio of" + Environment.NewLine +
                "the resulting polygons. If this ratio is not reached," + Environment.NewLine +
                "the polygon will be divided in rectangles again. Besides" + Environment.NewLine +
                "that it also specifies the minimum area and width of" + Environment.NewLine +
                "the resulting polygons. Polygons under these limits will" + Environment.NewLine +
                "be dropped. The next argument specifies the weight given" + Environment.NewLine +
                "to the length, offset and parallel edges when determining" + Environment.NewLine +
                "which edge to use as a split. The last two arguments " + Environment.NewLine +
                "specify the attribute and value that should be added to" + Environment.NewLine +
                "successfully processed polygons";
        }

        public override ProcStepStatus Status()
        {
            return ProcStepStatus.Normal;
        }

        public override string DepricatedReplacedBy()
        {
            return String.Empty;
        }

        public override void Clean()
        {
            return;
        }

        public override int MinimumAttributes()
        {
            return 5;
        }

        public override int MaximumAttributes()
        {
            return 5;
        }

        public override SplitGridRequirement GetSplitGridRequirement()
        {
            return SplitGridRequirement.None;
        }

        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0:
                    return AttributeType.Filter;
                case 1:
                    return AttributeType.Number3;
                case 2:
                    return AttributeType.Number3;
                case 3:
                    return AttributeType.String;
                case 4:
                    return AttributeType.String;
                default:
                    return AttributeType.None;
            }
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = "FTYPE=POLYGON;" + arguments[0];

            // Parsed as 'minAreaRatio;minArea;minWidth' and
            // 'lenWeight;offsetWeight;parallelWeight'; fewer than three parts throws.
            string[] area = arguments[1].Split(';');
            minAreaRat = Convert.ToDouble(area[0]);
            minArea = Convert.ToDouble(area[1]);
            minWidth = Convert.ToDouble(area[2]);

            string[] weights = arguments[2].Split(';');
            lenWeight = Convert.ToDouble(weights[0]);
            offsetWeight = Convert.ToDouble(weights[1]);
            parallelWeight = Convert.ToDouble(weights[2]);

            string category = arguments[3];
            string value = arguments[4];

            int numRect = 0;

            RaiseEventLogMessage("Replacing polygons with building rectangles for polygons that match filter " + filter, 
                EvviRex.Interfaces.EventLogLevel.Info);

            RaiseProgressMessage(0.0, "Creating building rectangles");

            int curCell = 0;
            int numCells = cells.Count;

            // Each cell is handled by one worker, so only one thread changes a given cell's
            // feature list; the counters shared across cells use Interlocked.
            Parallel.ForEach(cells, cell =>
                {
                    List<BaseFeature> polyFeatures = cell.FilteredFeatures(filter);

                    foreach (BaseFeature feat in polyFeatures)
                    {
                        PolygonFeature featPoly = feat as PolygonFeature;
                        List<BaseFeature> rectFeatures = ExtractRectangles(featPoly, category, value, 0);

                        cell.Features.AddRange(rectFeatures);
                        // The source polygon is removed even when no piece survives, in which case
                        // it simply disappears.
                        cell.Features.Remove(feat);

                        Interlocked.Add(ref numRect, rectFeatures.Count);
                    }

                    // curCell is read before its increment and without synchronisation, so
                    // progress reported from parallel workers is approximate and may arrive out of
                    // order.
                    RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells),
                        "Creating building rectangles");
                    Interlocked.Increment(ref curCell);
                });

            RaiseProgressMessage(1.0, "Creating building rectangles");

            RaiseEventLogMessage("Created " + numRect + " building rectangles",
                EvviRex.Interfaces.EventLogLevel.Info);
        }

        /// <summary>
        /// Cuts the polygon once along the line of the best-scoring edge and then sorts the pieces;
        /// depth counts the cuts made so far on this branch.
        /// </summary>
        private List<BaseFeature> ExtractRectangles(PolygonFeature feat, string category, string value, int depth)
        {
            List<BaseFeature> rectFeats = new List<BaseFeature>();
            
            // Find line to slice the polygon with
            Line sliceEdge = FindEdgeToSlice(feat);

            // Create the polygon to slice with
            double size = 2.0 * feat.GetBoundingBox().Radius;
            // size is twice the bounding-box radius, and GetSlicePolygon extends the rectangle by
            // size both ways along the edge and to its side.
            PolygonFeature slicePoly = GetSlicePolygon(sliceEdge, size);

            // Subtract yields the pieces outside the rectangle and Intersection those inside it;
            // if either list is empty the cut did not split the polygon, and finalize keeps the
            // pieces without cutting further.
            List<PolygonFeature> polygons = feat.Subtract(slicePoly);
            List<PolygonFeature> intersectPolygons = feat.Intersection(slicePoly);

            bool finalize = false;
            if (polygons.Count == 0 || intersectPolygons.Count == 0)
            {
                finalize = true;
            }

            List<PolygonFeature> allPolygons = new List<PolygonFeature>();
            allPolygons.AddRange(polygons);
            allPolygons.AddRange(intersectPolygons);

            foreach (PolygonFeature feature in allPolygons)
            {
                double area = Convert.ToDouble(feature.GetAttribute("FAREA"));
                double width = Convert.ToDouble(feature.GetAttribute("FWIDTH"));
                // Pieces at or below minArea or minWidth are dropped, because both comparisons are
                // strict.
                if (area > minArea && width > minWidth)
                {
                    double areaRat = Convert.ToDouble(feature.GetAttribute("FAREARAT"));
                    if (finalize || areaRat > minAreaRat)
                    {
                        // Only pieces that reached the area ratio are tagged, also when the
                        // slice failed; pieces kept only because the slice failed are returned
                        // without the category attribute.
                        if (areaRat > minAreaRat)
                        {
                            feature.AddAttribute(category, value, true);
                        }
                        rectFeats.Add(feature);
                    }
                    else if (depth < 10)
                    {
                        // Recursion stops at depth 10: a piece still below the ratio there is
                        // dropped, so any branch is cut at most eleven times.
                        rectFeats.AddRange(ExtractRectangles(feature, category, value, depth + 1));
                    }
                    
                }
            }


            return rectFeats;
        }

        /// <summary>
        /// Averages the vertices of the minimum-area polygon; FindEdgeToSlice treats the result as
        /// WGS84 and converts it to flat XY.
        /// </summary>
        private static Vector3d GetCenter(PolygonFeature featPoly)
        {
            Polygon minOrientPoly = featPoly.GetMinimumAreaPolygon();
            Vector3d center = new Vector3d(0.0, 0.0, 0.0);
            for (int i = 0; i < minOrientPoly.NumVertices; i++)
            {
                center += minOrientPoly.GetVertex(i).Coor;
            }
            center /= (double) minOrientPoly.NumVertices;

            return center;
        }

        /// <summary>
        /// Measures where the edge sits between its nearest parallel neighbours on each side, using
        /// offsets along the edge's left normal. The result is 0 midway between them and 1 when
        /// only one side has a neighbour; nearest offsets −4 and +6 give |6 − 4| / 10 = 0.2.
        /// </summary>
        private static double GetParallelFactor(Line edge, List<Line> parallelEdges)
        {
            List<double> offsets = new List<double>();
            Vector3d up = new Vector3d(0, 0, 1);
            Vector3d dir = edge.Direction.Normalize();
            Vector3d left = dir.Cross(up);
            double edgeOffset = edge.StartPoint.Dot(left);
            
            foreach(Line parallel in parallelEdges)
            {
                double parallelOffset = parallel.StartPoint.Dot(left);
                offsets.Add(parallelOffset - edgeOffset);
            }

            // After the ascending sort, maxNegative ends up as the negative offset closest to zero
            // and minPositive as the smallest positive one; offsets of exactly zero count on
            // neither side. With no neighbour on either side the result is 0/0, which is NaN and
            // then fails the > test in FindEdgeToSlice.
            offsets.Sort();
            double maxNegative = 0.0;
            double minPositive = 0.0;
            foreach (double offset in offsets)
            {
                if (offset < 0.0)
                {
                    maxNegative = Math.Abs(offset);
                }

                if (offset > 0.0 && minPositive == 0.0)
                {
                    minPositive = offset;
                }
            }

            double diff = Math.Abs((minPositive - maxNegative) / (maxNegative + minPositive));

            return diff;
        }

        private static List<Line> GetParallelEdges(Dictionary<Vector3d, List<Line>> parallelDict, Vector3d dir)
        {
            scenProcSetting set = new scenProcSetting();
            foreach(KeyValuePair<Vector3d, List<Line>> pair in parallelDict)
            {
                // Returns the first group, in dictionary enumeration order, whose key has a dot
                // product above 0.98 with dir; for unit keys that is within about 11.5 degrees.
                // Opposite directions never match, and an empty list is returned when nothing
                // does.
                if (pair.Key.Dot(dir) > 0.98)
                {
                    return pair.Value;           
                }
            }
            return new List<Line>();
        }

        /// <summary>
        /// Scores every edge in flat XY around vertex 0 and returns the winner converted back to
        /// WGS84. The first edge is taken up front, so there is a result even when every score is
        /// NaN, and ties keep the earlier edge.
        /// </summary>
        private Line FindEdgeToSlice(PolygonFeature featPoly)
        {
            Vector3d center = GetCenter(featPoly);
            double score = double.MinValue;
            Line bestEdge = null;
            CoordinateConverter coorConv = new CoordinateConverter();
            Vector3d up = new Vector3d(1.0, 1.0, 0.0);
            Vector3d ground = new Vector3d(0.0, 0.0, 1.0);
            Dictionary<Vector3d, List<Line>> parallelDict = featPoly.GetParallelDict();
            Vector3d wgs84 = featPoly.GetVertex(0);
            Vector3d centerXY = coorConv.LatLongWGS84toFlatEarthXY(center, wgs84);

            for (int i = 0; i < featPoly.NumberOfVertices(); i++)
            {
                Vector3d pa = coorConv.LatLongWGS84toFlatEarthXY(featPoly.GetVertex(i), wgs84);
                Vector3d pb = coorConv.LatLongWGS84toFlatEarthXY(featPoly.GetVertex(i + 1), wgs84);
                Line edge = new Line(pa, pb);

                // Edges are flipped so their direction has a non-negative dot product with
                // (1,1,0), giving the same orientation whatever the polygon's winding; this
                // orientation also decides which side the slice rectangle lies on.
                if (edge.Direction.Normalize().Dot(up) < 0.0)
                {
                    edge = new Line(pb, pa);
                }

                if (bestEdge == null)
                {
                    bestEdge = edge;
                }

                double offset = edge.DistanceFromPointUnrestricted(centerXY);
                double len = edge.Length;
                Vector3d dir = edge.Direction.Normalize();
                Vector3d otherDir = dir.Cross(ground);
                
                double length = GetFeatureSizeAlongDirection(featPoly, dir);
                double width = GetFeatureSizeAlongDirection(featPoly, otherDir);

                // lenFactor is the edge's share of the polygon's extent along that direction: an
                // edge 8 long on a polygon 10 long gives 0.8.
                double lenFactor = len / length;
                // offFactor is 1 when the edge line passes through the centre and 0 when the
                // offset is half the width: offset 2.5 on width 10 gives 0.5.
                double offFactor = 1.0 - 2.0 * offset / width;
                double parallelFactor = GetParallelFactor(edge, GetParallelEdges(parallelDict, dir));


                double curScore = offsetWeight * offFactor + lenWeight * lenFactor + parallelWeight * parallelFactor;

                if (curScore > score)
                {
                    score = curScore;
                    bestEdge = edge;
                }
            }

            // Restore bestEdge back to being in WGS84 lat/lon
            Vector3d fixedStart = coorConv.FlatEarthXYtoLatLongWGS84(bestEdge.StartPoint, wgs84);
            Vector3d fixedEnd = coorConv.FlatEarthXYtoLatLongWGS84(bestEdge.EndPoint, wgs84);
            Line fixedEdge = new Line(fixedStart, fixedEnd);

            return fixedEdge;
        }

        /// <summary>
        /// Extent of the polygon along dir: the vertices are projected in flat XY around vertex 0,
        /// and the smallest projection is subtracted from the largest.
        /// </summary>
        private static double GetFeatureSizeAlongDirection(PolygonFeature feat, Vector3d dir)
        {
            double min = double.MaxValue;
            double max = double.MinValue;
            CoordinateConverter coorConv = new CoordinateConverter();
            Vector3d wgs84 = feat.GetVertex(0);

            for (int i = 0; i < feat.NumberOfVertices(); i++)
            {
                Vector3d localPos = coorConv.LatLongWGS84toFlatEarthXY(feat.GetVertex(i), wgs84);
                double projection = localPos.Dot(dir);
                if (projection > max)
                {
                    max = projection;
                }

                if (projection < min)
                {
                    min = projection;
                }
            }

            return max - min;
        }

        /// <summary>
        /// Builds a rectangle with one long side on the slice edge's line and centred on its
        /// midpoint. It is 2·size long along the edge and size deep toward dir × +Z.
        /// </summary>
        private static PolygonFeature GetSlicePolygon(Line sliceEdge, double size)
        {
            Vector3d up = new Vector3d(0, 0, 1);
            Vector3d center = sliceEdge.MidPoint;
            Vector3d dir = (sliceEdge.EndPoint - sliceEdge.StartPoint).Normalize();
            Vector3d left = dir.Cross(up);

            PolygonFeature slicePoly = new PolygonFeature();
            slicePoly.AddVertex(center + dir * size);
            slicePoly.AddVertex(center + dir * size + left * size);
            slicePoly.AddVertex(center - dir * size + left * size);
            slicePoly.AddVertex(center - dir * size);

            return slicePoly;
        }
    }
}
