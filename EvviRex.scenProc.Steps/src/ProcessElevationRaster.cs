/*
 * Derives rasters such as slope, aspect or hillshade from the elevation rasters that match a
 * filter and adds each result to the cell holding its source. Process reads the arguments by
 * position. It maps the chosen operation through the option-to-GDAL dictionary and calls
 * DemProcessing on every matched raster. It then tags each result with the configured attribute.
 * Supplying the optional scale;offset argument switches the output to the byte datatype using
 * those values.
 */
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Interfaces.Events;
using EvviRex.Utils;

// ReSharper disable once CheckNamespace
namespace EvviRex.scenProc.Steps;

public class ProcessElevationRaster : ProcStep
{
    /// <summary>
    /// This maps each step option to the DEM processing mode passed to DemProcessing. The lookup
    /// below indexes it with the parsed operation.
    /// </summary>
    private readonly Dictionary<ProcessElevationOptionsValues, GdalDemProcessing> _processingDict = new()
    {
        { ProcessElevationOptionsValues.SLOPE, GdalDemProcessing.slope },
        { ProcessElevationOptionsValues.ASPECT, GdalDemProcessing.aspect },
        { ProcessElevationOptionsValues.ROUGHNESS, GdalDemProcessing.roughness },
        { ProcessElevationOptionsValues.HILLSHADE, GdalDemProcessing.hillshade },
        { ProcessElevationOptionsValues.TPI, GdalDemProcessing.TPI },
        { ProcessElevationOptionsValues.TRI, GdalDemProcessing.TRI },
    };

    #region Constructor and Finalizer

    /// <summary>
    /// Initializes a new instance of the ProcStep class.
    /// </summary>
    public ProcessElevationRaster() : base("ProcessElevationRaster", "Process elevation rasters to generate derived data from them.",
        [4, 5], SplitGridRequirement.Before, ProcStepStatus.Normal, "None")
    {
        AddArgumentDefinition(StepArgumentType.Filter, "filter",
            "Filter to select the elevation raster features.");
        AddArgumentDefinition(StepArgumentType.ProcessElevationOptions, "operation",
            "Operation to perform on the elevation raster, either: SLOPE, ASPECT, ROUGHNESS, HILLSHADE, TRI or TPI.");
        AddArgumentDefinition(StepArgumentType.AttributeCategory, "type;category",
            "Name for the attribute to add to the processed raster.");
        AddArgumentDefinition(StepArgumentType.String, "value",
            "Value for the attribute to add to the processed raster.");
        // This is the only optional argument. Whether it is present is what turns byte output on.
        AddArgumentDefinition(StepArgumentType.Number2, "scale;offset",
            "Optional, scale and offset used to convert the output raster to the byte datatype.");
    }

    #endregion

    #region IProcStep Members

    /// <summary>
    /// Process a the cells in the specified list of cells using
    /// the argument values specified
    /// </summary>
    /// <param name="cells">List with GridCell instances to process</param>
    /// <param name="arguments">The argument values needed by the step</param>
    public override void Process(List<GridCell> cells, string[] arguments)
    {
        var filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "RASTER");
        var operation = StepArgument.GetEnumerationValue<ProcessElevationOptionsValues>(arguments[1]);
        var attrName = Attributes.GetCategoryName(arguments[2]);
        var attrType = Attributes.GetCategoryAttributeType(arguments[2]);
        var attrValue = arguments[3];
        var deByte = false;
        double scale = 1;
        double offset = 0;
        // Leaving out the fifth argument keeps deByte false. Scale 1 and offset 0 are then passed
        // to DemProcessing.
        if (arguments.Length > 4)
        {
            deByte = true;
            // When the argument is given, it must contain two parts separated by ';', or
            // scaleOffsetArg[1] throws.
            var scaleOffsetArg = arguments[4].Split(';');
            scale = Converter.ToDouble(scaleOffsetArg[0]);
            offset = Converter.ToDouble(scaleOffsetArg[1]);
        }

        var filterEval = new FilterEvaluator(filter);
        RaiseProgressMessage(0, "Process elevation raster");
        RaiseEventLogMessage($"Processing {operation} for elevation rasters {filter}",
            EventLogLevel.Information);
        var numResult = 0;
        var numCell = 0;
        var totalCells = cells.Count;
        foreach (var cell in cells)
        {
            var featureList = cell.FilteredFeatures(filterEval);
            var resultFeatures = new List<BaseFeature>();
            foreach (var feat in featureList)
            {
                // The filter is limited to RASTER, so the cast is expected to succeed.
                // DemProcessing returns a separate feature, and the source elevation raster stays
                // in the cell.
                var rasterFeature = (feat as RasterFeature)!.DemProcessing(_processingDict[operation], deByte, scale,offset);
                rasterFeature.AddAttribute(attrName, attrValue, attrType, false);
                resultFeatures.Add(rasterFeature);
            }
            cell.Features.AddRange(resultFeatures);
            // This counts the rasters produced for the final log message.
            numResult += resultFeatures.Count;
            numCell++;
            // The counter is incremented before reporting. For 4 cells, progress therefore reads
            // 0.25, 0.5, 0.75 and 1.0.
            RaiseProgressMessage(numCell/Convert.ToDouble(totalCells), "Process elevation raster");
        }
        RaiseEventLogMessage($"Created {numResult} {operation} rasters", EventLogLevel.Information);
        RaiseProgressMessage(1, "Process elevation raster");
    }

    #endregion
}
