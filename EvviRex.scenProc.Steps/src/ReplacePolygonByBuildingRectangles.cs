/*
 * Replaces each selected polygon with rectangle-like pieces by slicing it recursively. Process
 * reads the thresholds and weights into instance fields before the parallel loop, and the
 * recursive helpers read them there. For each matching polygon, ExtractRectangles asks
 * FindEdgeToSlice for the best-scoring edge. GetSlicePolygon builds a large rectangle on one side
 * of that edge, and the polygon is split into its difference and intersection with it. Pieces are
 * kept, dropped or split again based on their FAREA, FWIDTH and FAREARAT attributes. The resulting
 * pieces replace the original feature in its cell.
 */
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Replace polygons with building rectangles.
    /// </summary>
    public class ReplacePolygonByBuildingRectangles : ProcStep
    {
        /// <summary>
        /// Set once per Process call from the second and third arguments, and read by
        /// ExtractRectangles and FindEdgeToSlice while cells are processed in parallel.
        /// </summary>
        double minArea;
        double minAreaRat;
        double minWidth;
        double lenWeight;
        double offsetWeight;
        double parallelWeight;

        public ReplacePolygonByBuildingRectangles() : base("ReplacePolygonByBuildingRectangles",
                                                            "Create rectangular buildings from more complex polygon features.", new int[] { 5 },
                                                            SplitGridRequirement.None, ProcStepStatus.Normal)
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the features that will be replaced by building rectangles.");
            AddArgumentDefinition(StepArgumentType.Number3, "minAreaRatio;minArea;minWidth", "The minimum area ratio, minimum area and minimum width parameters that determine when splitting complex shapes stops.");
            AddArgumentDefinition(StepArgumentType.Number3, "lenWeight;offsetWeight;parallelWeight", "The weight factors for the length, offset and parallel to tune the replacement algorithm.");
            AddArgumentDefinition(StepArgumentType.AttributeCategory, "type;category", "Name for the attribute to add.");
            AddArgumentDefinition(StepArgumentType.String, "value", "Value for the attribute to add.");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // The filter is narrowed to polygon features, so the cast in the loop below works on
            // polygons.
            string filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POLYGON");
            string[] minValues = arguments[1].Split(';');
            // The argument order is ratio, area, width, which differs from the order of the fields
            // declared above.
            minAreaRat = Converter.ToDouble(minValues[0]);
            minArea = Converter.ToDouble(minValues[1]);
            minWidth = Converter.ToDouble(minValues[2]);
            string[] weights = arguments[2].Split(';');
            lenWeight = Converter.ToDouble(weights[0]);
            offsetWeight = Converter.ToDouble(weights[1]);
            parallelWeight = Converter.ToDouble(weights[2]);

            // The type;category argument gives both the name and the type of the attribute added
            // to accepted pieces.
            string attrName = Attributes.GetCategoryName(arguments[3]);
            AttributeType attrType = Attributes.GetCategoryAttributeType(arguments[3]);
            string attrValue = arguments[4];

            int numRect = 0;
            RaiseEventLogMessage($"Replacing polygons with building rectangles for polygons that match filter {filter}", EventLogLevel.Information);
            RaiseProgressMessage(0.0, "Creating building rectangles");
            int curCell = 0;
            int numCells = cells.Count;
            FilterEvaluator filterEval = new(filter, FilterEvaluator.FilterObjectType.Feature);

            // Cells are processed concurrently, so the rectangle total is summed with
            // Interlocked.Add.
            Parallel.ForEach(cells, cell =>
            {
                foreach (BaseFeature feat in cell.FilteredFeatures(filterEval))
                {
                    PolygonFeature featPoly = feat as PolygonFeature;
                    // Depth 0 starts the recursion, which ExtractRectangles caps at 10.
                    List<BaseFeature> featRects = ExtractRectangles(featPoly, attrName, attrValue, attrType, 0);

                    // The pieces are added before the original feature is removed. A feature that
                    // yields no pieces is still removed.
                    cell.Features.AddRange(featRects);
                    cell.Features.Remove(feat);
                    Interlocked.Add(ref numRect, featRects.Count);
                }

                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating building rectangles");
                curCell++;
            });

            RaiseProgressMessage(1.0, "Creating building rectangles");
            RaiseEventLogMessage($"Created {numRect} building rectangles", EventLogLevel.Information);
        }

        /// <summary>
        /// Splits feat along one edge line and returns the accepted pieces, recursing on pieces
        /// that are large and wide enough but fall short of the area ratio. If no edge is found, it
        /// returns an empty list.
        /// </summary>
        List<BaseFeature> ExtractRectangles(PolygonFeature feat, string name, string value, AttributeType attrType, int depth)
        {
            List<BaseFeature> outputFeat = [];

            Line edge = FindEdgeToSlice(feat);
            // Twice the bounding radius makes the slice rectangle extend past the whole feature,
            // so the cut runs across it completely.
            double size = 2.0 * feat.GetBoundingBox().Radius;

            if (edge != null)
            {
                PolygonFeature slicePoly = GetSlicePolygon(edge, size);
                List<PolygonFeature> resultsSubtract = PolygonFeature.BaseListToPolygonList(feat.Subtract(slicePoly));
                List<PolygonFeature> resultsIntersect = PolygonFeature.BaseListToPolygonList(feat.Intersection(slicePoly));
                bool checkArea = false;
                // If one side of the cut is empty, the polygon was not really divided. Its pieces
                // are then accepted as they are instead of being sliced again along the same edge.
                if (resultsSubtract.Count == 0 || resultsIntersect.Count == 0)
                {
                    checkArea = true;
                }

                List<PolygonFeature> results = [];
                results.AddRange(resultsSubtract);
                results.AddRange(resultsIntersect);

                foreach (PolygonFeature subFeat in results)
                {
                    double subFeatArea = subFeat.GetAttribute("FAREA").DoubleValue();
                    double subFeatWidth = subFeat.GetAttribute("FWIDTH").DoubleValue();
                    // Pieces at or below minArea or minWidth are dropped, not recursed on.
                    if (subFeatArea > minArea && subFeatWidth > minWidth)
                    {
                        double subFeatAreaRat = subFeat.GetAttribute("FAREARAT").DoubleValue();
                        // Example with minAreaRatio 0.8: a piece with FAREARAT 0.9 is kept and
                        // tagged. A piece with 0.6 is split again, unless the depth has reached
                        // 10, in which case it is dropped.
                        if (checkArea == true || subFeatAreaRat > minAreaRat)
                        {
                            // Pieces that reach the area ratio are tagged with the given
                            // attribute, also when no real split was needed; pieces kept only
                            // because no split was possible get no attribute.
                            if (subFeatAreaRat > minAreaRat)
                            {
                                subFeat.AddAttribute(name, value, attrType, false);
                            }
                            outputFeat.Add(subFeat);
                        }
                        else if (depth < 10)
                        {
                            outputFeat.AddRange(ExtractRectangles(subFeat, name, value, attrType, depth + 1));
                        }
                    }
                }
            }

            return outputFeat;
        }

        /// <summary>
        /// Returns the mean of the vertices of the polygon's minimum-area polygon. FindEdgeToSlice
        /// uses this point to measure how far each edge line lies from the middle.
        /// </summary>
        static Vector3D GetCenter(PolygonFeature featPoly)
        {
            Polygon rect = featPoly.GetMinimumAreaPolygon();
            Vector3D accum = new(0.0, 0.0, 0.0);
            for (int v = 0; v < rect.NumberOfVertices; v++)
            {
                accum += rect.GetVertex(v).Coor;
            }
            return accum / rect.NumberOfVertices;
        }

        /// <summary>
        /// Measures how evenly the nearest parallel edges lie on either side of edge. dir is
        /// perpendicular to the edge, and distances are signed offsets of the parallel edges' start
        /// points along it. Offsets of zero are ignored. After sorting, minDist ends as the
        /// negative offset closest to zero and maxDist as the smallest positive one. Example:
        /// offsets -4, -1, 3 give minDist 1 and maxDist 3, so the result is 2/4 = 0.5. Equal
        /// neighbours give 0, and a neighbour on only one side gives 1. With none, the result is
        /// 0/0, which is NaN.
        /// </summary>
        static double GetParallelFactor(Line edge, List<Line> parallelEdges)
        {
            List<double> distances = [];
            Vector3D normal = new(0.0, 0.0, 1.0);
            Vector3D dir = edge.Direction.Normalize().Cross(normal);
            double edgeDist = edge.StartPoint.Dot(dir);
            foreach (Line parEdge in parallelEdges)
            {
                double parEdgeDist = parEdge.StartPoint.Dot(dir);
                distances.Add(parEdgeDist - edgeDist);
            }
            distances.Sort();
            double minDist = 0.0;
            double maxDist = 0.0;
            foreach (double distance in distances)
            {
                if (distance < 0)
                {
                    minDist = Math.Abs(distance);
                }
                if (distance > 0 && maxDist == 0)
                {
                    maxDist = distance;
                }
            }
            return Math.Abs((maxDist - minDist) / (minDist + maxDist));
        }

        /// <summary>
        /// Returns the list of the first dictionary entry whose key has a dot product above 0.98
        /// with dir. Otherwise it returns an empty list. Directions pointing the opposite way do
        /// not match.
        /// </summary>
        static List<Line> GetParallelEdges(Dictionary<Vector3D, List<Line>> parallelDict, Vector3D dir)
        {
            foreach (KeyValuePair<Vector3D, List<Line>> parallelEdges in parallelDict)
            {
                if (parallelEdges.Key.Dot(dir) > 0.98)
                {
                    return parallelEdges.Value;
                }
            }
            return [];
        }

        /// <summary>
        /// Scores every edge in flat-earth coordinates around the first vertex and returns the best
        /// one converted back to latitude/longitude. It returns null only when the polygon has no
        /// vertices.
        /// </summary>
        Line FindEdgeToSlice(PolygonFeature featPoly)
        {
            Vector3D center = GetCenter(featPoly);
            double bestScore = double.MinValue;
            Line bestEdge = null;
            CoordinateConverter converter = new();
            Vector3D wsDir = new Vector3D(1.0, 1.0, 0.0);
            Vector3D normal = new Vector3D(0.0, 0.0, 1.0);
            Dictionary<Vector3D, List<Line>> parallelDict = featPoly.GetParallelDict();

            Vector3D firstVertex = featPoly.GetVertex(0);
            Vector3D centerFE = converter.LatLongWGS84toFlatEarthXYZ(center, firstVertex);
            for (int v = 0; v < featPoly.NumberOfVertices(); v++)
            {
                Vector3D v1FE = converter.LatLongWGS84toFlatEarthXYZ(featPoly.GetVertex(v), firstVertex);
                Vector3D v2FE = converter.LatLongWGS84toFlatEarthXYZ(featPoly.GetVertex(v + 1), firstVertex);

                Line edge = new(v1FE, v2FE);
                // Each edge is flipped so its direction points with (1,1,0). This fixes which side
                // GetSlicePolygon later cuts on, whatever the winding of the polygon.
                if (edge.Direction.Normalize().Dot(wsDir) < 0)
                {
                    edge = new(v2FE, v1FE);
                }
                // This keeps the first edge as a fallback in case every score is NaN, since NaN
                // never compares greater than bestScore.
                if (bestEdge == null)
                {
                    bestEdge = edge;
                }

                double dist = edge.DistanceFromPointUnrestricted(centerFE);
                double length = edge.Length;
                Vector3D dir = edge.Direction.Normalize();
                Vector3D dirSide = dir.Cross(normal);
                double sizeDir = GetFeatureSizeAlongDirection(featPoly, dir);
                double sizeSide = GetFeatureSizeAlongDirection(featPoly, dirSide);
                // offsetRat is 1 when the edge spans the full extent of the feature along its own
                // direction.
                double offsetRat = length / sizeDir;
                // symmetricRat is 1 when the edge line passes through the center and 0 when it
                // lies half the cross-extent away. Example: a distance of 5 with a side size of 20
                // gives 0.5.
                double symmetricRat = 1.0 - 2.0 * dist / sizeSide;
                double parallelFactor = GetParallelFactor(edge, GetParallelEdges(parallelDict, dir));

                double score = offsetWeight * symmetricRat + lenWeight * offsetRat + parallelWeight * parallelFactor;
                if (score > bestScore)
                {
                    bestScore = score;
                    bestEdge = edge;
                }
            }

            if (bestEdge != null)
            {
                Vector3D startLatLon = converter.FlatEarthXYZtoLatLongWGS84(bestEdge.StartPoint, firstVertex);
                Vector3D endLatLon = converter.FlatEarthXYZtoLatLongWGS84(bestEdge.EndPoint, firstVertex);
                return new Line(startLatLon, endLatLon);
            }

            return null;
        }

        /// <summary>
        /// Projects every vertex, in flat-earth coordinates around vertex 0, onto dir and returns
        /// the spread. Example: projections -2, 5 and 10 give 12.
        /// </summary>
        static double GetFeatureSizeAlongDirection(PolygonFeature feat, Vector3D dir)
        {
            double minSize = double.MaxValue;
            double maxSize = double.MinValue;
            CoordinateConverter converter = new();
            Vector3D refPoint = feat.GetVertex(0);
            for (int v = 0; v < feat.NumberOfVertices(); v++)
            {
                Vector3D vertex = converter.LatLongWGS84toFlatEarthXYZ(feat.GetVertex(v), refPoint);
                double projDist = vertex.Dot(dir);
                if (projDist > maxSize)
                {
                    maxSize = projDist;
                }
                if (projDist < minSize)
                {
                    minSize = projDist;
                }
            }

            return maxSize - minSize;
        }

        /// <summary>
        /// Builds a closed rectangle 2*size long along the edge and size deep. One long side lies
        /// on the edge's line and is centred on its midpoint, and the rectangle extends toward
        /// dirSide.
        /// </summary>
        static PolygonFeature GetSlicePolygon(Line sliceEdge, double size)
        {
            Vector3D normal = new(0.0, 0.0, 1.0);
            Vector3D center = sliceEdge.MidPoint;
            Vector3D dirLong = (sliceEdge.EndPoint - sliceEdge.StartPoint).Normalize();
            Vector3D dirSide = dirLong.Cross(normal);

            Vector3D corner1 = center + dirLong * size;
            Vector3D corner2 = center + dirLong * size + dirSide * size;
            Vector3D corner3 = center - dirLong * size + dirSide * size;
            Vector3D corner4 = center - dirLong * size;

            return new PolygonFeature(new List<Vector3D> { corner1, corner2, corner3, corner4, corner1 });
        }
    }
}
