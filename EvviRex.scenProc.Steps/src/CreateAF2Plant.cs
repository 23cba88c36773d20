/*
 * Creates plant point features for Aerofly FS 2 cultivation files from points picked by a filter.
 * Height range, group and an optional species are parsed once. Cells are processed in parallel:
 * each selected point yields a new point at an altitude, tagged PLANT. The new plants are appended
 * to the cell after its loop, and the total is counted with Interlocked.
 */
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;

namespace EvviRex.scenProc.Steps;

public class CreateAF2Plant : ProcStep
{
    /// <summary>
    /// Species is the optional fifth argument, and Process reads it only when it is present.
    /// </summary>
    public CreateAF2Plant() : base("CreateAF2Plant", "Create a plant point features for Aerofly FS 2 cultivation files.", [4, 5])
    {
        AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to create the plants from.");
        AddArgumentDefinition(StepArgumentType.Number2, "minh;maxh", "Minimum and maximum height for the plant.");
        AddArgumentDefinition(StepArgumentType.String, "alt", "The attribute that contains the altitude value. If the feature doesn't have this attribute the value will be parsed as altitude.");
        AddArgumentDefinition(StepArgumentType.AF2PlantGroup, "group", "Group to use for the plant.");
        AddArgumentDefinition(StepArgumentType.AF2PlantSpecies, "species", "Species to use for the plant.");
    }

    public override void Process(List<GridCell> cells, string[] arguments)
    {
        // Points that already carry _AF2_VEC, such as plants made by an earlier run, are not
        // selected again.
        string filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POINT", "NOT _AF2_VEC=\"*\"");

        // minh;maxh must have two semicolon-separated parts. Both are stored as given, with no
        // check that min is at most max.
        string[] heightArgs = arguments[1].Split(';');
        double[] height = [Converter.ToDouble(heightArgs[0]), Converter.ToDouble(heightArgs[1])];

        string altAttr = arguments[2];

        string plantGroup = arguments[3];
        // Without a species argument, the _AF2_SPECIES attribute is still written, with an empty
        // string.
        string plantSpecies = string.Empty;
        if (arguments.Length > 4)
        {
            plantSpecies = arguments[4];
        }

        RaiseEventLogMessage($"Creating AF2 plants from features using filter: {filter}", Interfaces.Events.EventLogLevel.Information);

        int numPlant = 0;
        int numCells = cells.Count;
        int curCell = 0;
        FilterEvaluator filterEval = new FilterEvaluator(filter);
        Parallel.ForEach(cells, cell =>
        {
            List<BaseFeature> plants = cell.FilteredFeatures(filterEval);
            List<BaseFeature> plantsCreated = [];

            foreach (BaseFeature plant in plants)
            {
                // The new point is built from the source's first vertex, and its Z is then set to
                // the altitude from the attribute or the parsed argument.
                BaseFeature plantPoint = new PointFeature(plant.GetVertex(0));
                double alt = plant.GetAttributeOrParseAsDouble(altAttr);
                plantPoint.GetVertex(0).Z = alt;

                plantPoint.AddAttribute("_AF2_VEC", "PLANT");
                plantPoint.AddAttribute("_AF2_MINH", height[0]);
                plantPoint.AddAttribute("_AF2_MAXH", height[1]);
                plantPoint.AddAttribute("_AF2_GROUP", plantGroup);
                plantPoint.AddAttribute("_AF2_SPECIES", plantSpecies);

                plantsCreated.Add(plantPoint);
            }

            // Appending in one call after the loop means each task changes only its own cell's
            // feature list.
            cell.Features.AddRange(plantsCreated);
            Interlocked.Add(ref numPlant, plantsCreated.Count);

            RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating AF2 Plant");

            curCell++;
        });
        RaiseEventLogMessage($"Created {numPlant} plants", Interfaces.Events.EventLogLevel.Information);

    }
}
