/*
 * Turns polygon features picked by a filter into building rectangles for Aerofly FS 2 cultivation
 * files. Process parses its positional arguments once and then handles every grid cell in
 * parallel. In each cell, polygons pass through GetBuildingPolygons, which may split them by a
 * length-to-width ratio. Each result is replaced by its minimum-area polygon lifted to an altitude
 * and tagged with _AF2_ attributes, including a floor count. New features are gathered per cell
 * and appended to that cell afterwards, while the building total is shared between threads through
 * Interlocked.
 */
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;

namespace EvviRex.scenProc.Steps;

public class CreateAF2Building : BuildingStep
{
    /// <summary>
    /// Process reads the options argument at index 8 only when more than eight arguments are given,
    /// so the step works with or without it.
    /// </summary>
    public CreateAF2Building() : base("CreateAF2Building", "Create a building rectangle features for Aerofly FS 2 cultivation files.", [8, 9])
    {
        AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to create the buildings from.");
        AddArgumentDefinition(StepArgumentType.String, "floorAttr", "Name of the attribute that contains the number of floors of the building. Or specify NONE if you don't want to use a floor attribute.");
        AddArgumentDefinition(StepArgumentType.String, "heightAttr", "Name of the attribute that contains the height of the building. This attribute is only used if the floors attribute does not exist on a feature. Or specify NONE if you don't want to use a height attribute.");
        AddArgumentDefinition(StepArgumentType.Number, "scale", "Additional scale factor to apply to the value of the height attribute to convert it to floors.");
        AddArgumentDefinition(StepArgumentType.Number2, "floorMin;floorMax", "When neither the floor attribute and the height attribute exist in a feature this fallback value is used for the amount of floors. A random value between the specified minimum and maximum amount of floors will be used.");
        AddArgumentDefinition(StepArgumentType.AF2BuildingRoof, "roof", "The roof type of the building");
        AddArgumentDefinition(StepArgumentType.AF2BuildingUsage, "usage", "The usage of the building");
        AddArgumentDefinition(StepArgumentType.String, "alt", "The attribute that contains the altitude value. If the feature doesn't have this attribute the value will be parsed as altitude.");
        AddArgumentDefinition(StepArgumentType.BuildingOptions, "options", "Optional options. MAXRATIO maximum ratio between length and width of building. Buildings outside of this ratio will be split into multiple buidlings.");
    }

    public override void Process(List<GridCell> cells, string[] arguments)
    {
        // The extra condition NOT _AF2_VEC="*" keeps features that already carry an _AF2_VEC
        // attribute, like the rectangles this step creates, out of the selection.
        string filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POLYGON", "NOT _AF2_VEC=\"*\"");
        string floorAttr = arguments[1];
        string heightAttr = arguments[2];
        double scale = Converter.ToDouble(arguments[3]);
        // floorMin;floorMax comes in as one semicolon-separated string, and both parts are needed
        // because index 1 is read.
        string[] floorFallBackArgs = arguments[4].Split(';');
        double floorFallBackMin = Converter.ToDouble(floorFallBackArgs[0]);
        double floorFallBackMax = Converter.ToDouble(floorFallBackArgs[1]);
        string roof = arguments[5];
        string usage = arguments[6];
        string altAttr = arguments[7];

        bool doMaxRatio = false;
        double maxRatio = 0;
        if (arguments.Length > 8)
        {
            ParseMaxRatio(arguments[8], out doMaxRatio, out maxRatio);
        }

        RaiseEventLogMessage($"Creating AF2 buildings from features using filter: {filter}", Interfaces.Events.EventLogLevel.Information);

        int numBuilding = 0;
        int numCells = cells.Count;
        int curCell = 0;
        FilterEvaluator filterEval = new FilterEvaluator(filter);
        Parallel.ForEach(cells, cell =>
        {
            List<BaseFeature> bldgs = GetBuildingPolygons(cell.FilteredFeatures(filterEval), doMaxRatio, maxRatio);
            List<BaseFeature> bldgsCreated = [];

            foreach (BaseFeature bldg in bldgs)
            {
                // Altitude is read from the named attribute, or the argument text itself is parsed
                // as the altitude.
                double alt = bldg.GetAttributeOrParseAsDouble(altAttr);

                // Every vertex of the minimum-area polygon gets the same Z, so the rectangle lies
                // flat at the feature's altitude.
                Geometry.Polygon poly = bldg.GetMinimumAreaPolygon();
                for (int i = 0; i < poly.NumberOfVertices; i++)
                {
                    poly.GetVertex(i).Coor.Z = alt;
                }

                PolygonFeature bldgRect = new PolygonFeature(poly);

                bldgRect.AddAttribute("_AF2_VEC", "BUILDING");

                double floor = 0;
                // The floor count is chosen in priority order: the floor attribute, then the
                // height attribute times scale, then the random fallback. "NONE" switches an
                // attribute off. For example, a height of 12 with scale 0.33 gives 3.96 floors,
                // which is not rounded.
                if (floorAttr != "NONE" && bldg.HasAttribute(floorAttr))
                {
                    floor = bldg.GetAttribute(floorAttr).DoubleValue();
                }
                else if (heightAttr != "NONE" && bldg.HasAttribute(heightAttr))
                {
                    floor = scale * bldg.GetAttribute(heightAttr).DoubleValue();
                }
                else
                {
                    // The random part is the span times a random factor, rounded by
                    // Convert.ToInt32 to the nearest integer with ties to even. For min 2, max 5
                    // and factor 0.6, the span 3 gives 1.8, which rounds to 2, so the result is 4
                    // floors.
                    floor = floorFallBackMin + (Convert.ToInt32((floorFallBackMax - floorFallBackMin) * RandomHelper.Instance.NextDouble()));
                }
                bldgRect.AddAttribute("_AF2_FLOORS", floor);

                bldgRect.AddAttribute("_AF2_ROOF", roof);
                bldgRect.AddAttribute("_AF2_USAGE", usage);

                bldgsCreated.Add(bldgRect);
            }

            // Each parallel task writes only to its own cell's feature list, in one call after
            // that cell's buildings are built.
            cell.Features.AddRange(bldgsCreated);
            Interlocked.Add(ref numBuilding, bldgsCreated.Count);

            // Progress is the share of cells counted so far; for example, 25 of 100 gives 0.25.
            RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating AF2 Building");

            curCell++;
        });
        RaiseEventLogMessage($"Created {numBuilding} buildings", Interfaces.Events.EventLogLevel.Information);

    }
}
