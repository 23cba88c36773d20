using EvviRex.Object.DataModel;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;

namespace EvviRex.scenProc.Steps;

/// <summary>
/// Step that places a custom AF2 object at each selected point, recorded in the cell's scenery.
/// </summary>
public class CreateAF2Object : ProcStep
{
    public CreateAF2Object() : base("CreateAF2Object", "Create a object placement for Aerofly FS 2 TSC files.", [3])
    {
        AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to create the lights from.");
        AddArgumentDefinition(StepArgumentType.String, "objName", "The name of the object model to use");
        AddArgumentDefinition(StepArgumentType.String, "hdg", "The name of the attribute that contains the heading of the object. If no attribute exists with this name the value is parsed as the heading");
    }

    /// <summary>
    ///  Check if a custom objec already exists
    /// </summary>
    /// <param name="scen">The scenery to check the object in</param>
    /// <param name="objName">The name of the custom object</param>
    /// <param name="objGuid">Output GUID of the custom object</param>
    /// <returns>True is the custom object exists in the scenery yet, false if it doesn't</returns>
    private static bool CheckCustomObject(Scenery scen, string objName, out Guid objGuid)
    {
        // Linear search by name; the first match wins when the same name appears under more than
        // one GUID.
        foreach (KeyValuePair<Guid, string> kvp in scen.CustomObjects)
        {
            if (kvp.Value == objName)
            {
                objGuid = kvp.Key;
                return true;
            }
        }

        objGuid = Guid.Empty;
        return false;
    }

    public override void Process(List<GridCell> cells, string[] arguments)
    {
        // There is no _AF2_VEC exclusion here, so AF2 point features created by other steps can
        // also be selected.
        string filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POINT", "");
        string objName = arguments[1];
        string hdgAttr = arguments[2];

        RaiseEventLogMessage($"Creating AF2 objects from features using filter: {filter}", Interfaces.Events.EventLogLevel.Information);

        int numObject = 0;
        int numCells = cells.Count;
        int curCell = 0;

        // One GUID is made up front so that every cell which registers this name uses the same
        // key.
        Guid objGuid = Guid.NewGuid();

        FilterEvaluator filterEval = new FilterEvaluator(filter);
        Parallel.ForEach(cells, cell =>
        {
            List<BaseFeature> objs = cell.FilteredFeatures(filterEval);
            Guid cellGuid = objGuid;
            // The object is registered in a cell's scenery only when that cell has at least one
            // matching point.
            if (objs.Count > 0)
            {
                if (!CheckCustomObject(cell.Scenery, objName, out Guid existingGuid))
                {
                    cell.Scenery.CustomObjects.Add(objGuid, objName);
                }
                else
                {
                    // A cell that already knows the object keeps its own GUID; the shared objGuid
                    // stays as it is for the other cells.
                    cellGuid = existingGuid;
                }
            }

            foreach (BaseFeature o in objs)
            {
                double hdg = o.GetAttributeOrParseAsDouble(hdgAttr);

                // Latitude (Y) is passed before longitude (X).
                ObjectPlacement obj = new ObjectPlacement(o.GetVertex(0).Y, o.GetVertex(0).X, cellGuid);

                obj.Heading = hdg;

                cell.Scenery.AddItem(obj);

                Interlocked.Add(ref numObject, 1);
            }

            RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating AF2 Object");

            curCell++;
        });
        RaiseEventLogMessage($"Created {numObject} objects", Interfaces.Events.EventLogLevel.Information);
    }
}
