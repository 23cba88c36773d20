/*
 * Copies raster values onto grid cells as numbered attributes. ScanAttributes declares four Double
 * categories built from the name argument. Process visits the cells one after another and, for
 * each filtered cell, picks the first raster feature whose bounding box holds the cell center. It
 * then either averages the raster over the cell area or samples the single pixel at the center.
 * Each value in the result becomes one attribute, named by its position in the result array.
 */
namespace EvviRex.scenProc.Steps;
using System;
using System.Collections.Generic;
using Emgu.CV;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;

/// <summary>
/// Computes a new attribute for the given cells by sampling a raster feature
/// </summary>
internal class AddCellAttributeSampleRaster : ProcStep
{
    public AddCellAttributeSampleRaster() : base("AddCellAttributeSampleRaster", "Add a new attribute to the selected cells by sampling a raster feature.", [4], SplitGridRequirement.None, ProcStepStatus.Normal, "None")
    {
        AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select cells to add the attribute to.");
        AddArgumentDefinition(StepArgumentType.Filter, "filterRaster", "Filter to select the raster images to sample.");
        AddArgumentDefinition(StepArgumentType.SampleMode, "mode", "The sample mode to use. CENTER will sample the raster at the center of the feature, AVERAGE will sample the average value over the entire raster.");
        AddArgumentDefinition(StepArgumentType.String, "category", "The name of the attribute that will be added. The attribute will be appended with the band number, so if you specify name the attributes are name_0, name_1, etc.");
    }

    /// <inheritdoc/>
    public override void Clean()
    {
        // NO OP
    }

    /// <inheritdoc/>
    public override void ScanAttributes(string[] arguments, bool quick)
    {
        // Four categories, name_0 to name_3, are declared whatever the raster's band count. TryAdd
        // leaves an entry already made by an earlier step unchanged.
        Dictionary<string, AttributeSummary> attrDict = AttributeSummaryDictionary.Instance.Dictionary;
        // The result is *always* raster sample
        List<string> outCategories = [arguments[3] + "_0", arguments[3] + "_1", arguments[3] + "_2", arguments[3] + "_3"];
        foreach (string cat in outCategories)
        {
            attrDict.TryAdd(cat, new(cat, AttributeType.Double));
        }
    }

    /// <inheritdoc/>
    public override void Process(List<GridCell> cells, string[] arguments)
    {
        // Get arguments
        string filterCell = arguments[0];
        string filterRaster = FilterEvaluator.LimitFilterToFeatureType(arguments[1], "RASTER");
        // Any mode other than the exact string CENTER, including a lower-case one, falls back to
        // AVERAGE.
        RasterSampleMode mode = RasterSampleMode.AVERAGE;
        if(arguments[2] == "CENTER")
        {
            mode = RasterSampleMode.CENTER;
        }
        string name = arguments[3];
        RaiseEventLogMessage($"Adding attribute {name} based on rasters {filterRaster} to cells {filterCell}", EventLogLevel.Information);

        // Process
        int count = 0;
        int curCell = 0;
        int numCells = cells.Count;
        FilterEvaluator filterEvalCell = new(filterCell, FilterEvaluator.FilterObjectType.Cell);
        FilterEvaluator filterEvalFeature = new(filterRaster, FilterEvaluator.FilterObjectType.Feature);

        foreach(GridCell cell in cells)
        {
            if (filterEvalCell.MatchesFilter(cell))
            {
                List<BaseFeature> features = cell.FilteredFeatures(filterEvalFeature);
                // The cell center serves both to choose the raster and, in CENTER mode, as the
                // sample point.
                Vector3D center = cell.GetBoundingBox().Center;
                foreach (BaseFeature f in features)
                {
                    // Rasters are matched by bounding box only. Because of the break after
                    // sampling, only the first match in feature order is used for a cell.
                    if (!f.GetBoundingBox().IsInside(center))
                    {
                        continue;
                    }
                    // Done if continue wasn't triggered
                    RasterFeature raster = (RasterFeature)f;

                    // Sample
                    object[] res;
                    if (mode == RasterSampleMode.AVERAGE)
                    {
                        PolygonFeature poly = cell.GetAsPolygon();
                        // AVERAGE reads only the part of the raster covered by the cell polygon's
                        // bounding box. CvInvoke.Mean then gives one mean per channel, and
                        // OpenCvHelper turns that scalar into an object array using the image's
                        // channel count and data type.
                        IInputArray? texData = raster.GetRasterData(poly.GetBoundingBox());
                        if (texData is null)
                        {
                            RaiseEventLogMessage("Failed to read texture image", EventLogLevel.Error);
                            // With no data the result is empty, so no attributes are written, yet
                            // the cell is still counted below.
                            res = [];
                        }
                        else
                        {
                            res = OpenCvHelper.ScalarToObjectArray(CvInvoke.Mean(texData), texData.GetInputArray().GetChannels(), OpenCvHelper.GetDataType(texData));
                        }
                    }
                    else
                    {
                        // On failure only an error is logged; whatever array SamplePixel returned
                        // is still written as attributes.
                        res = raster.SamplePixel(center, out bool success, false, false);
                        if (!success)
                        {
                            RaiseEventLogMessage("Failed to read texture image", EventLogLevel.Error);
                        }
                    }
                    // Add attributes
                    for (int i = 0; i < res.Length; ++i)
                    {
                        // Attributes are named by position; for example, a three-channel result
                        // gives name_0, name_1 and name_2.
                        cell.AddAttribute(name + "_" + i.ToString(), res[i]);
                    }
                    // count tallies cells that had a containing raster, whether or not sampling
                    // produced any values.
                    count++;
                    break;
                }
            }
            RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Adding attribute");
            ++curCell;
        }

        RaiseEventLogMessage($"Added attribute to {count} cells", EventLogLevel.Information);
    }
}
