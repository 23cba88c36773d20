/*
 * Creates light point features for Aerofly FS 2 cultivation files from points picked by a filter.
 * Color, intensity and flash settings are parsed once and shared by every light. Each cell is
 * processed in parallel: each selected point becomes a new point at an altitude, tagged LIGHT, and
 * the new points are appended to the cell after its loop. The light total is kept with
 * Interlocked.
 */
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;

namespace EvviRex.scenProc.Steps;

public class CreateAF2Light : ProcStep
{
    /// <summary>
    /// Five arguments are declared, and Process reads all five without checking the array length.
    /// </summary>
    public CreateAF2Light() : base("CreateAF2Light", "Create a light point features for Aerofly FS 2 cultivation files.", [5])
    {
        AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to create the lights from.");
        AddArgumentDefinition(StepArgumentType.Number3, "colr;colg;colb", "The color of the light (r, g and b)");
        AddArgumentDefinition(StepArgumentType.Number, "intensity", "The intensity of the light");
        AddArgumentDefinition(StepArgumentType.Number3, "period;altFlash;duration", "The flash parameters of the light (period, alternate flash and duration)");
        AddArgumentDefinition(StepArgumentType.String, "alt", "The attribute that contains the altitude value. If the feature doesn't have this attribute the value will be parsed as altitude.");
    }

    public override void Process(List<GridCell> cells, string[] arguments)
    {
        // Points already tagged with _AF2_VEC, such as earlier lights, are left out of the
        // selection.
        string filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POINT", "NOT _AF2_VEC=\"*\"");

        // colr;colg;colb must split into three parts. The values are stored as given, with no
        // range check.
        string[] colorArgs = arguments[1].Split(';');
        double[] color = [ Converter.ToDouble(colorArgs[0]), Converter.ToDouble(colorArgs[1]), Converter.ToDouble(colorArgs[2]) ];

        double intensity = Converter.ToDouble(arguments[2]);

        string[] flashArgs = arguments[3].Split(';');
        // The order of the parts is period, alternate flash, then duration, matching the
        // attributes written below.
        double[] flash = [ Converter.ToDouble(flashArgs[0]), Converter.ToDouble(flashArgs[1]), Converter.ToDouble(flashArgs[2]) ];

        string altAttr = arguments[4];

        RaiseEventLogMessage($"Creating AF2 lights from features using filter: {filter}", Interfaces.Events.EventLogLevel.Information);

        int numLight = 0;
        int numCells = cells.Count;
        int curCell = 0;
        FilterEvaluator filterEval = new FilterEvaluator(filter);
        Parallel.ForEach(cells, cell =>
        {
            List<BaseFeature> ls = cell.FilteredFeatures(filterEval);
            List<BaseFeature> lsCreated = [];

            foreach (BaseFeature l in ls)
            {
                // Only the first vertex of the source point is used, and its Z is replaced by the
                // altitude, which comes from the attribute or from parsing the argument text.
                Geometry.Vector3D vec = l.GetVertex(0).Clone();
                double alt = l.GetAttributeOrParseAsDouble(altAttr);
                vec.Z = alt;

                BaseFeature light = new PointFeature(vec);
                light.AddAttribute("_AF2_VEC", "LIGHT");
                light.AddAttribute("_AF2_COLR", color[0]);
                light.AddAttribute("_AF2_COLG", color[1]);
                light.AddAttribute("_AF2_COLB", color[2]);
                light.AddAttribute("_AF2_INTEN", intensity);
                light.AddAttribute("_AF2_PERIOD", flash[0]);
                light.AddAttribute("_AF2_ALTFLASH", flash[1]);
                light.AddAttribute("_AF2_DURATION", flash[2]);

                lsCreated.Add(light);
            }

            // New lights are appended after the loop, one call per cell, and only to the cell this
            // task owns.
            cell.Features.AddRange(lsCreated);
            // Interlocked keeps the shared total correct while cells run at the same time.
            Interlocked.Add(ref numLight, lsCreated.Count);

            RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating AF2 Light");

            curCell++;
        });
        RaiseEventLogMessage($"Created {numLight} lights", Interfaces.Events.EventLogLevel.Information);
    }
}
