/*
 * Builds new raster features by picking individual bands from pairs of existing rasters. In each
 * cell, the rasters matching filterA and filterB are paired by their position in the two filtered
 * lists. SplitImage turns each raster into single-channel gray images. These are reassembled in
 * the order set by the band rule, which NumberOfBands and GetOutputRasterAndBand parse. Each new
 * raster takes raster A's bounding box and one configured attribute. The source rasters stay in
 * the cell, and cells are handled one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Emgu.CV;
using Emgu.CV.Structure;
using EvviRex.Geometry;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;

namespace EvviRex.scenProc.Steps
{
    public class MergeRasterFeatures : ProcStep
    {
        public MergeRasterFeatures() : base("MergeRasterFeatures",
            "Merge two raster features into one new feature.",
            new int[] { 5 }, SplitGridRequirement.None, ProcStepStatus.Normal, "None")
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filterA", "Filter to select the first set of raster features.");
            AddArgumentDefinition(StepArgumentType.Filter, "filterB", "Filter to select the second set of raster features.");
            // A rule such as "A2;A1;B0;-1" builds a three-band image from bands 2 and 1 of raster
            // A and band 0 of raster B.
            AddArgumentDefinition(StepArgumentType.CombineBands, "outBands", "The rule to construct the output bands. Use A# to select select band # from raster A, "
                                                            +"B# to select band # from raster B or -1 to not use this band.");
            AddArgumentDefinition(StepArgumentType.AttributeCategory, "type;category", "Name for the attribute to add.");
            AddArgumentDefinition(StepArgumentType.String, "value", "Value for the attribute to add.");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filterA = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "RASTER");
            string filterB = FilterEvaluator.LimitFilterToFeatureType(arguments[1], "RASTER");
            string outBands = arguments[2];
            string name = Attributes.GetCategoryName(arguments[3]);
            AttributeType attrType = Attributes.GetCategoryAttributeType(arguments[3]);
            string value = arguments[4];

            RaiseEventLogMessage(string.Format("Construction image from {0} and {1} using band rule {2}", filterA,
                filterB, outBands));

            int numCell = cells.Count;
            int curCell = 0;
            int rasterCount = 0;

            var feFilterA = new FilterEvaluator(filterA, FilterEvaluator.FilterObjectType.Feature);
            var feFilterB = new FilterEvaluator(filterB, FilterEvaluator.FilterObjectType.Feature);

            foreach (var cell in cells)
            {
                // New rasters are collected here and added only after the pairing loop. This
                // leaves the cell's feature list unchanged while its filtered lists are being
                // used.
                var newRasterList = new List<BaseFeature>();
                List<BaseFeature> rasterAList = cell.FilteredFeatures(feFilterA);
                List<BaseFeature> rasterBList = cell.FilteredFeatures(feFilterB);

                // Iterate over the raster features in the cell
                for (int i = 0; i < rasterAList.Count && i < rasterBList.Count; i++)
                {
                    rasterCount++;

                    var rasterA = rasterAList[i] as RasterFeature;
                    var rasterB = rasterBList[i] as RasterFeature;

                    // Split the irasters into their channels
                    Image<Gray, Byte>[] rasterAChannels = SplitImage(rasterA.GetRasterData());
                    Image<Gray, Byte>[] rasterBChannels = SplitImage(rasterB.GetRasterData());

                    // Count up the number of output channels
                    int numChannels = NumberOfBands(outBands);
                    var outputChannel = new Image<Gray, byte>[numChannels];

                    // Setup all the output channels
                    for (int j = 0; j < numChannels; j++)
                    {
                        int raster;
                        int band;
                        GetOutputRasterAndBand(outBands, j, out raster, out band);

                        // A raster value of 0 stands for raster A, and any other value for raster
                        // B; see GetOutputRasterAndBand.
                        if (raster == 0)
                        {
                            outputChannel[j] = rasterAChannels[band];
                        }
                        else
                        {
                            outputChannel[j] = rasterBChannels[band];
                        }
                    }

                    // Construct the new raster feature
                    var newRasterFeature = new RasterFeature();
                    // Only raster A's bounding box is used, so the output takes A's extent
                    // whatever B covers.
                    newRasterFeature.SetImage(outputChannel, rasterA.GetBoundingBox());
                    newRasterFeature.AddAttribute(name, value, attrType);
                    newRasterList.Add(newRasterFeature);
                }

                cell.Features.AddRange(newRasterList);

                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCell),
                    "Combining raster");
                curCell++;
            }

            RaiseEventLogMessage(string.Format("Merged {0} raster features", rasterCount));
        }

        /// <summary>
        /// Only 8-bit RGBA and RGB images are accepted. Split gives one gray image per channel,
        /// four or three respectively. Any other image type throws InvalidDataException, and the
        /// message names the type.
        /// </summary>
        private static Image<Gray, Byte>[] SplitImage(IInputArray img)
        {
            if (img is Image<Rgba, Byte>)
            {
                return (img as Image<Rgba, Byte>).Split();
            }
            if (img is Image<Rgb, Byte>)
            {
                return (img as Image<Rgb, Byte>).Split();
            }
            throw new InvalidDataException(string.Format("Unexpected image type {0}", img.GetType()));
        }

        /// <summary>
        /// Counts the rules that come before the first "-1" among the first four, capped at four.
        /// For example, "A2;A1;B0;-1" gives 3, "A0;A1;A2;A3" gives 4, and "-1;A0;A1;A2" gives 0.
        /// </summary>
        private static int NumberOfBands(string outBands)
        {
            string[] bandsRules = outBands.Split(';');
            for (int i = 0; i < 4; i++)
            {
                if (bandsRules[i] == "-1")
                {
                    return i;
                }
            }
            return 4;
        }

        /// <summary>
        /// The first letter of the selected rule picks the raster: "A" gives 0 and anything else
        /// gives 1. The rest of the rule is parsed as the band number, so "B3" gives raster 1, band
        /// 3.
        /// </summary>
        private static void GetOutputRasterAndBand(string outBands, int index, out int raster, out int band)
        {
            string[] bandsRules = outBands.Split(';');
            raster = bandsRules[index].StartsWith("A") ? 0 : 1;
            band = Convert.ToInt32(bandsRules[index].Substring(1));
        }
    }
}
