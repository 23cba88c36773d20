/*
 * Creates XRef object point features for Aerofly FS 2 TOC files. Each point picked by a filter
 * yields a new point tagged XREF with the object name and a heading. Cells are processed in
 * parallel, new points are appended per cell, and the total is counted with Interlocked.
 */
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;

namespace EvviRex.scenProc.Steps;

public class CreateAF2XRef : ProcStep
{
    public CreateAF2XRef() : base("CreateAF2XRef", "Create a XRef object placement for Aerofly FS 2 TOC files.", [3])
    {
        AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to create the lights from.");
        AddArgumentDefinition(StepArgumentType.AF2XRefName, "objName", "The name of the XRef object model to use");
        AddArgumentDefinition(StepArgumentType.String, "hdg", "The name of the attribute that contains the heading of the object. If no attribute exists with this name the value is parsed as the heading");
    }

    public override void Process(List<GridCell> cells, string[] arguments)
    {
        // Only the point restriction is applied here. Unlike the light and plant steps, no
        // _AF2_VEC exclusion is added, so points created by other steps can be selected.
        string filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POINT", "");
        string objName = arguments[1];
        string hdgAttr = arguments[2];

        RaiseEventLogMessage($"Creating AF2 XRef objects from features using filter: {filter}", Interfaces.Events.EventLogLevel.Information);

        int numObject = 0;
        int numCells = cells.Count;
        int curCell = 0;
        FilterEvaluator filterEval = new FilterEvaluator(filter);
        Parallel.ForEach(cells, cell =>
        {
            List<BaseFeature> objs = cell.FilteredFeatures(filterEval);
            List<BaseFeature> objsCreated = [];

            foreach (BaseFeature o in objs)
            {
                // Heading is read from the named attribute, or the argument text itself is parsed
                // as the heading.
                double hdg = o.GetAttributeOrParseAsDouble(hdgAttr);

                // The source vertex is used as is. This step has no altitude argument, so whatever
                // Z the point already has is kept.
                PointFeature obj = new PointFeature(o.GetVertex(0));
                obj.AddAttribute("_AF2_VEC", "XREF");
                obj.AddAttribute("_AF2_OBJ", objName);
                obj.AddAttribute("_AF2_HDG", hdg);

                objsCreated.Add(obj);
            }

            // New objects are appended after the loop, and each task touches only its own cell.
            cell.Features.AddRange(objsCreated);
            Interlocked.Add(ref numObject, objsCreated.Count);

            RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating AF2 XRef object");

            curCell++;
        });
        RaiseEventLogMessage($"Created {numObject} XRef objects", Interfaces.Events.EventLogLevel.Information);
    }
}
