/*
 * Writes raster pixel values onto features, one attribute per band, named from the given prefix
 * with a _0, _1 suffix. ScanAttributes registers four such Double attributes. Process walks the
 * cells one after another. For each selected feature it finds the first selected raster whose
 * bounding box holds the feature's centre, then samples either the pixel at that centre or the
 * masked mean over an area. RADIUS mode uses a circle from CreateCircle; AVERAGE mode uses the
 * feature's own polygon shape. AVERAGE on a non-polygon feature falls back to centre sampling.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.Utils;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using NetTopologySuite.Geometries;
using System;
using System.Collections.Generic;

namespace EvviRex.scenProc.Steps
{
    internal class AddAttributeSampleRaster : ProcStep
    {
        /// <summary>
        /// The counts 4, 5 and 6 match the four required arguments plus the optional offset and
        /// radius.
        /// </summary>
        public AddAttributeSampleRaster() : base("AddAttributeSampleRaster", "Add a new attribute to the selected features by sampling a raster feature.", new int[] { 4, 5, 6 }, SplitGridRequirement.None, ProcStepStatus.Normal, "None")
        {
            AddArgumentDefinition(Arguments.StepArgumentType.Filter, "filter", "Filter to select features to add the attribute to.");
            AddArgumentDefinition(Arguments.StepArgumentType.Filter, "filterRaster", "Filter to select the raster images to sample.");
            AddArgumentDefinition(Arguments.StepArgumentType.SampleMode, "mode", "The sample mode to use. CENTER will sample the raster at the center of the feature. AVERAGE will sample the average value over the entire raster. RADIUS will sample the average over the raster in a circle around the center of the feature.");
            AddArgumentDefinition(Arguments.StepArgumentType.String, "category", "The name of the attribute that will be added. The attribute will be appended with the band number, so if you specify name the attributes are name_0, name_1, etc.");
            AddArgumentDefinition(Arguments.StepArgumentType.Number, "offset", "Optional offset to apply.");
            AddArgumentDefinition(Arguments.StepArgumentType.Number, "radius", "Optional radius for RADIUS sample mode.");
        }

        public override void ScanAttributes(string[] arguments, bool quick)
        {
            Dictionary<string, AttributeSummary> attributeSummaries = AttributeSummaryDictionary.Instance.Dictionary;
            // Four suffixes are registered whatever the raster's band count. Process writes only
            // as many band attributes as the sampling returns.
            List<string> attrTypes = ["_0", "_1", "_2", "_3"];
            foreach (string type in attrTypes)
            {
                // TryAdd leaves any existing summary with the same name untouched.
                attributeSummaries.TryAdd(arguments[3] + type, new AttributeSummary(arguments[3] + type, AttributeType.Double));
            }
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filterFeature = arguments[0];
            string filterPoly = FilterEvaluator.LimitFilterToFeatureType(arguments[1], "RASTER");
            // Any mode text other than CENTER or RADIUS, including a misspelling, leads to
            // AVERAGE.
            RasterSampleMode mode = RasterSampleMode.AVERAGE;
            if (arguments[2] == "CENTER")
            {
                mode = RasterSampleMode.CENTER;
            }
            else if (arguments[2] == "RADIUS")
            {
                mode = RasterSampleMode.RADIUS;
            }
            string attrName = arguments[3];
            double offset = 0;
            if (arguments.Length > 4) { offset = Converter.ToDouble(arguments[4]); }

            double radius = 0;
            // When the radius is omitted it stays 0, and RADIUS mode then builds a circle whose
            // points all sit at the centre.
            if (arguments.Length > 5) { radius = Converter.ToDouble(arguments[5]); }

            RaiseEventLogMessage($"Adding attribute {attrName} based on rasters {filterPoly} to features {filterFeature}", EventLogLevel.Information);
            int count = 0;

            int curCell = 0;
            int numCells = cells.Count;

            FilterEvaluator filterEvalFeature = new(filterFeature, FilterEvaluator.FilterObjectType.Feature);
            FilterEvaluator filterEvalPoly = new(filterPoly, FilterEvaluator.FilterObjectType.Feature);

            // Only the centre-sampling branch sets success, and it is read right after that call.
            bool success = false;
            foreach (GridCell cell in cells)
            {
                List<BaseFeature> features = cell.FilteredFeatures(filterEvalFeature);
                List<BaseFeature> polygonFeatures = cell.FilteredFeatures(filterEvalPoly);
                foreach (BaseFeature feature in features)
                {
                    BoundingBox bBox = feature.GetBoundingBox();
                    foreach (BaseFeature polygonFeature in polygonFeatures)
                    {
                        BoundingBox testBox = polygonFeature.GetBoundingBox();
                        // Containment is tested against the raster's bounding box, not its pixels.
                        if (testBox.IsInside(bBox.Center))
                        {
                            // The cast relies on the raster filter having been limited to RASTER
                            // features above.
                            RasterFeature raster = (RasterFeature)polygonFeature;
                            object[] samples;
                            // Area sampling is used in every RADIUS case, and in AVERAGE only when
                            // the feature is a polygon. AVERAGE on points or lines goes to the
                            // centre branch.
                            if (mode == RasterSampleMode.RADIUS || ( mode == RasterSampleMode.AVERAGE && feature is PolygonFeature))
                            {
                                // Average value inside feature or above point
                                BaseFeature filter = feature;
                                if (mode == RasterSampleMode.RADIUS)
                                {
                                    // Create circle
                                    filter = CreateCircle(feature.GetBoundingBox().Center, radius);
                                }
                                // Only the raster area under the sampling shape's bounding box is
                                // read. A null result is logged and leaves this feature with no
                                // band attributes, yet the feature is still counted.
                                IInputArray rasterImage = raster.GetRasterData(filter.GetBoundingBox());
                                if (rasterImage == null)
                                {
                                    RaiseEventLogMessage("Failed to read texture image", EventLogLevel.Error);
                                    samples = [];
                                }
                                else
                                {
                                    // The mask is the sampling shape drawn at the size of the
                                    // raster that was read, filled with 255. CvInvoke.Mean then
                                    // averages only the pixels under the shape, such as those
                                    // inside the circle rather than its whole bounding square.
                                    Image<Gray, byte> maskImage = FeatureMasker.GetMaskImage(filter, rasterImage.GetInputArray().GetSize().Width, rasterImage.GetInputArray().GetSize().Height, filter.GetBoundingBox(), 255);
                                    // The mean for each channel becomes one object per channel,
                                    // using the raster's data type and applying the offset.
                                    samples = OpenCvHelper.ScalarToObjectArray(CvInvoke.Mean(rasterImage, maskImage), rasterImage.GetInputArray().GetChannels(), OpenCvHelper.GetDataType(rasterImage), offset);
                                }
                            }
                            else
                            {
                                // Center value
                                samples = raster.SamplePixel(feature.GetBoundingBox().Center, out success, false, false, offset);
                                // A failed pixel read is only logged, and the step goes on to
                                // write whatever samples were returned.
                                if (!success) { RaiseEventLogMessage("Failed to read texture image", EventLogLevel.Error); }
                            }

                            for (int i = 0; i < samples.Length; i++)
                            {
                                // Each name joins the prefix, an underscore and the band index;
                                // for example, prefix elev with three bands gives elev_0, elev_1
                                // and elev_2.
                                feature.AddAttribute(attrName + "_" + i.ToString(), samples[i]);
                            }
                            System.Threading.Interlocked.Increment(ref count);
                            // Only the first matching raster is sampled for each feature.
                            break;
                        }
                    }
                }

                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Adding attribute");
                curCell++;
            }

            RaiseEventLogMessage($"Added attribute to {count} features", EventLogLevel.Information);
        }

        /// <summary>
        /// Approximates a circle with a closed 32-segment ring. Index 32 repeats the angle of index
        /// 0, so the ring ends exactly on its first point. For example, a radius of 10 around
        /// (0,0) gives a first and last vertex of (10,0).
        /// </summary>
        private static BaseFeature CreateCircle(Vector3D center, double radius)
        {
            double angleStep = 2 * Math.PI / 32; // Step size in radians
            CoordinateZ[] coordinates = new CoordinateZ[33];

            for (int i = 0; i <= 32; i++)
            {
                double angle = (i % 32) * angleStep;
                double newX = center.X + (radius * Math.Cos(angle));
                double newY = center.Y + (radius * Math.Sin(angle));
                double newZ = 0;

                coordinates[i] = new CoordinateZ(newX, newY, newZ);
            }

            return new PolygonFeature(coordinates);
        }
    }
}
