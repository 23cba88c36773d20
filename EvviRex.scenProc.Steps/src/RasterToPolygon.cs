using EvviRex.Geometry;
using BoundingBox = EvviRex.Geometry.BoundingBox;
using Polygon = NetTopologySuite.Geometries.Polygon;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Util;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Valid;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvviRex.scenProc.Steps
{
    public class RasterToPolygon : ProcStep
    {
        /// <summary>
        /// The step takes exactly four arguments: filter, thresholds, attribute and value.
        /// </summary>
        public RasterToPolygon() : base("RasterToPolygon", "Create polygon features from raster features.", new int[] { 4 })
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select raster features to create polygons from.");
            AddArgumentDefinition(StepArgumentType.Number2, "threshold", "The minimum and maximum threshold values of the raster used for the polygons.");
            AddArgumentDefinition(StepArgumentType.AttributeCategory, "type;category", "Name for the attribute to add.");
            AddArgumentDefinition(StepArgumentType.String, "value", "Value for the attribute to add. The following values have a special meaning. RND(x) for a random value between 0.0 and x. RND(x,y) for a random value between x and y. NEWGUID adds a new unique guid, TILELOD adds the name of the LOD of the gridcell  the feature is in.");
        }

        /// <summary>
        /// Records the attribute name, its type and its value in the shared summary, creating the
        /// entry the first time that name is seen.
        /// </summary>
        public override void ScanAttributes(string[] arguments, bool quick)
        {
            Dictionary<string, AttributeSummary> attributeValues = AttributeSummaryDictionary.Instance.Dictionary;

            string nameArg = Attributes.GetCategoryName(arguments[2]);
            AttributeType typeArg = Attributes.GetCategoryAttributeType(arguments[2]);
            string valueArg = arguments[3];

            if (!attributeValues.ContainsKey(nameArg))
            {
                attributeValues.Add(nameArg, new AttributeSummary(nameArg, typeArg));
            }

            attributeValues[nameArg].AddValue(valueArg);
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // The filter is narrowed to raster features, so the cast to RasterFeature below sees
            // only rasters.
            string filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "RASTER");
            // The thresholds come as "min;max", e.g. "10;20" keeps pixels with 10 < value < 20.
            string[] thresholds = arguments[1].Split(';');
            double lowerThreshold = Converter.ToDouble(thresholds[0]);
            double upperThreshold = Converter.ToDouble(thresholds[1]);
            string name = Attributes.GetCategoryName(arguments[2]);
            AttributeType type = Attributes.GetCategoryAttributeType(arguments[2]);
            string value = arguments[3];
            RaiseEventLogMessage(string.Format("Creating polygons from raster features {0} with attribute {1} and value {2}", filter, name, value), EventLogLevel.Information);
            int numFeatures = 0;
            int currentCell = 0;
            int gridCellCount = cells.Count;

            FilterEvaluator evaluate = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Feature);
            foreach (GridCell cell in cells)
            {
                foreach (BaseFeature baseFeature in cell.FilteredFeatures(evaluate))
                {
                    RasterFeature raster = baseFeature as RasterFeature;
                    BoundingBox rasterBBox = raster.GetBoundingBox();

                    IInputArray inputExtracted = raster.GetRasterData();
                    Mat thresholdedLower = new Mat(inputExtracted.GetInputArray().GetSize(), inputExtracted.GetInputArray().GetDepth(), inputExtracted.GetInputArray().GetChannels());
                    Mat thresholdedHigher = new Mat(inputExtracted.GetInputArray().GetSize(), inputExtracted.GetInputArray().GetDepth(), inputExtracted.GetInputArray().GetChannels());
                    Mat thresholded = new Mat(inputExtracted.GetInputArray().GetSize(), inputExtracted.GetInputArray().GetDepth(), inputExtracted.GetInputArray().GetChannels());

                    // mark pixels above the threshold, all the rest is 0 (empty space)
                    CvInvoke.Threshold(inputExtracted, thresholdedLower, lowerThreshold, 1, ThresholdType.Binary);
                    // mark pixels below the threshold, all the rest is 0 (empty space)
                    CvInvoke.Threshold(inputExtracted, thresholdedHigher, upperThreshold, 1, ThresholdType.BinaryInv);

                    // Taking the element-wise minimum of the two 0/1 masks keeps only the pixels
                    // that pass both bounds.
                    CvInvoke.Min(thresholdedLower, thresholdedHigher, thresholded);

                    // we need an 8-bit matrix for the VectorizePolygons, so we convert it here.
                    Mat thresholded8 = new Mat(inputExtracted.GetInputArray().GetSize(), DepthType.Cv8U, inputExtracted.GetInputArray().GetChannels());
                    // The mask only holds 0 and 1, so converting to 8 bit loses nothing.
                    thresholded.ConvertTo(thresholded8, DepthType.Cv8U);


                    List<PolygonFeature> polygonFeatures = VectorizePolygons(thresholded8, rasterBBox, true);
                    thresholdedLower.Dispose();
                    thresholdedHigher.Dispose();
                    thresholded.Dispose();
                    thresholded8.Dispose();

                    foreach (PolygonFeature polygonFeature in polygonFeatures)
                    {
                        polygonFeature.SetFileAttribute(raster.FileName);
                        polygonFeature.AddAttribute(name, value, type);
                        cell.Features.Add(polygonFeature);

                        numFeatures++;
                    }
                }

                // Progress is reported before currentCell is incremented, so it runs from 0 up to
                // (n-1)/n and never reaches 1.
                RaiseProgressMessage(Convert.ToDouble(currentCell) / Convert.ToDouble(gridCellCount), "Raster to polygon");

                currentCell++;
            }

            RaiseEventLogMessage(string.Format("Created {0} polygons", numFeatures), EventLogLevel.Information);
        }

        /// <summary>
        /// Convert a raster into polygon features. A threshold matrix is required which determines which pixels should be used for the polygon generation.
        /// </summary>
        /// <param name="raster">Threshold matrix. A pixel is used if it is larger than 0, not used if it is 0</param>
        /// <param name="bbox"><see cref="BoundingBox"> of the matrix in world space. This is used to scale the created polygons</param>
        /// <returns>List of <see cref="PolygonFeature"/> created from the raster</returns>
        public static List<PolygonFeature> VectorizePolygons(IInputOutputArray raster, BoundingBox bbox, bool processHoles)
        {
            List<PolygonFeature> polygons = new List<PolygonFeature>();

            int width = raster.GetInputArray().GetSize().Width;
            int height = raster.GetInputArray().GetSize().Height;

            VectorOfVectorOfPoint contours = new VectorOfVectorOfPoint();
            Mat hierarchyMat = new Mat();

            // Ccomp gives a two-level hierarchy, outer boundaries with their holes as children.
            // External returns only outer contours.
            RetrType retrievalMode = RetrType.Ccomp;
            if (!processHoles)
                retrievalMode = RetrType.External;

            CvInvoke.FindContours(raster, contours, hierarchyMat, retrievalMode, ChainApproxMethod.ChainApproxSimple);

            // OpenCV stores four ints per contour: next, previous, first child and parent. -1
            // means none.
            var hierarchy = new int[contours.Size * 4];
            hierarchyMat.CopyTo(hierarchy);

            for (int i = 0; i < contours.Size; i++)
            {
                // Only contours without a parent are outer boundaries; holes are picked up through
                // their parent in ConstructPolygon.
                if (hierarchy[4 * i + 3] == -1)
                {
                    // Contours of two points or fewer cannot form a ring and are skipped.
                    if (contours[i].Size > 2)
                    {
                        polygons.AddRange(ConstructPolygon(contours, i, hierarchy, bbox, width, height));
                    }
                }
            }
            return polygons;
        }

        private static LinearRing BuildGeometryRing(VectorOfVectorOfPoint contours, int index, BoundingBox bbox, int width, int height)
        {
            // One extra slot holds a copy of the first point, because a LinearRing must be closed.
            CoordinateZ[] coordinates = new CoordinateZ[contours[index].Size + 1];
            for (int i = 0; i < contours[index].Size; i++)
            {
                coordinates[i] = ConvertVertex(contours[index][i].X, contours[index][i].Y, bbox, width, height);
            }
            // close the polygon by adding the first coordinate again. Should have no effect, but NetTopology might require this.
            coordinates[coordinates.Length - 1] = ConvertVertex(contours[index][0].X, contours[index][0].Y, bbox, width, height);

            return new LinearRing(coordinates);
        }

        /// <summary>
        /// Create a <see cref="Polygon"> from a series of contour points (<see cref="VectorOfVectorOfPoint">).
        /// This will add holes the polygons if applicable
        /// </summary>
        /// <param name="contours">Input contours</param>
        /// <param name="index">Index of the current contour to create the polygon from</param>
        /// <param name="hierarchy">Hierarchy of the contours. Required to find holes in the polygon</param>
        /// <returns></returns>
        private static List<PolygonFeature> ConstructPolygon(VectorOfVectorOfPoint contours, int index, int[] hierarchy, BoundingBox bbox, int width, int height)
        {
            LinearRing exteriorRing = BuildGeometryRing(contours, index, bbox, width, height);

            List<LinearRing> interiorRings = new List<LinearRing>();

            // Find interior holes
            if (hierarchy[4 * index + 2] != -1) // if child exists => has an interior
            {
                for (int j = 0; j < contours.Size; j++)
                {
                    // Only the hole contours whose parent is this contour are added. Holes with
                    // two points or fewer are dropped.
                    if (hierarchy[4 * j + 3] == index && contours[j].Size > 2)
                    {
                        // Create a LinearRing for the hole
                        interiorRings.Add(BuildGeometryRing(contours, j, bbox, width, height));
                    }
                }
            }
            List<PolygonFeature> result = new List<PolygonFeature>();
            // Create the polygon from the rings
            Polygon polygon = new Polygon(exteriorRing, interiorRings.ToArray());
            // An invalid polygon, such as one with self-touching rings from pixel corners, is
            // repaired with Buffer(0), which may split it into several polygons.
            if (!(new IsValidOp(polygon).IsValid))
            {
                // use buffer(0) to extract valid polygons from the invalid geometry.
                // We also exclude empty geometries
                try
                {
                    var temp = polygon.Buffer(0);
                    for (int i = 0; i < temp.NumGeometries; i++)
                    {
                        var geometry = temp.GetGeometryN(i);
                        // Buffer(0) can return a multi-geometry or empty parts, so only non-empty
                        // polygons are kept.
                        if (geometry is Polygon && !geometry.IsEmpty)
                        {
                            PolygonFeature polygonFeature = new PolygonFeature(geometry as Polygon);
                            result.Add(polygonFeature);
                        }
                    }

                }
                catch (Exception e)
                {
                    // Although posible, the invalidity cannot always be resolved so we roll with it.
                }
                // An invalid polygon returns only its repaired parts. If the repair throws, the
                // result is an empty list and the contour is dropped.
                return result;
            }

            if (!polygon.IsEmpty)
            {
                PolygonFeature polygonFeature = new PolygonFeature(polygon);
                result.Add(polygonFeature);
            }

            return result;
        }

        private static CoordinateZ ConvertVertex(int x, int y, BoundingBox bbox, int width, int height)
        {
            CoordinateZ result = new CoordinateZ();

            // Edge pixels snap to the bounding box border so that polygons reach the full raster
            // extent. Inner pixels map to pixel centres.
            if (x == 0)
            {
                result.X = bbox.Min.X;
            }
            else if (x == width - 1)
            {
                result.X = bbox.Max.X;
            }
            else
            {
                // For a width of 100 over 0..1000, x = 10 maps to 0 + 10.5 * 10 = 105.
                result.X = bbox.Min.X + ((x + 0.5) * (bbox.Max.X - bbox.Min.X) / width);
            }

            // Image rows grow downward while world Y grows upward, so row 0 maps to Max.Y.
            if (y == 0)
            {
                result.Y = bbox.Max.Y;
            }
            else if (y == height - 1)
            {
                result.Y = bbox.Min.Y;
            }
            else
            {
                result.Y = bbox.Max.Y - ((y + 0.5) * (bbox.Max.Y - bbox.Min.Y) / height);
            }

            result.Z = 0.0;

            return result;
        }
    }
}
