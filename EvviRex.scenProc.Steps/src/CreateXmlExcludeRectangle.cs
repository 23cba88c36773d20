/*
 * Turns every feature that passes a filter into an axis-aligned exclusion rectangle spanning the
 * feature's bounding box, with one set of exclusion flags for the whole run. Process first
 * converts the type argument into flags with SetExcludeFlags. It then walks the grid cells in
 * parallel, adding each rectangle to the scenery of the cell the feature came from and counting
 * the rectangles with an atomic increment before logging the total.
 */
using EvviRex.Object.DataModel;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;

namespace EvviRex.scenProc.Steps; 

public class CreateXmlExcludeRectangle : ProcStep
{
    public CreateXmlExcludeRectangle() : base(
        "CreateXMLExcludeRectangle",
        "Create XML exclude rectangles from the selected features.",
        [2],
        SplitGridRequirement.None,
        ProcStepStatus.Normal,
        "None")
    {
        AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the features to create an XML exclude rectangle from.");
        // The type text may name several exclusion kinds at once, because SetExcludeFlags checks
        // each name separately and ORs the matches together.
        AddArgumentDefinition(StepArgumentType.XMLExcludeType, "type", "Exclude type, possible values are: EXCLUDE_ALL, EXCLUDE_BEACON, EXCLUDE_CAR_PARKING, EXCLUDE_EFFECTS, EXCLUDE_EXTRUSION_BRIDGES, EXCLUDE_GENERIC_BUILDINGS, EXCLUDE_LIBRARY_OBJECTS, EXCLUDE_SIM_OBJECTS, EXCLUDE_TAXIWAY_SIGNS, EXCLUDE_TRIGGER_OBJECTS, EXCLUDE_WINDSOCK_OBJECTS.");
    }

    public override void Process(List<GridCell> cells, string[] arguments)
    {
        string filter = arguments[0];
        string type = arguments[1];
        // Flags are computed once, before the parallel loop, and shared by every rectangle
        // created.
        var flags = SetExcludeFlags(type);
        var createdExcludes = 0;

        RaiseEventLogMessage($"Creating XML exclude rectangles with filter {filter}...");
        var filterEval = new FilterEvaluator(filter);

        // Cells run concurrently, so the shared counter is only changed through Interlocked, and
        // each rectangle goes into the scenery of the cell being processed.
        Parallel.ForEach(cells, cell =>
        {
            foreach (var feature in cell.FilteredFeatures(filterEval))
            {
                var boundingBox = feature.GetBoundingBox();
                // Bounding box Y values map to latitude and X values to longitude, so a box from
                // (4.1, 52.0) to (4.3, 52.2) becomes longitude 4.1 to 4.3 and latitude 52.0 to
                // 52.2.
                var excludeRect = new ExclusionRectangle
                {
                    LatitudeMinimum = boundingBox.Min.Y,
                    LatitudeMaximum = boundingBox.Max.Y,
                    LongitudeMinimum = boundingBox.Min.X,
                    LongitudeMaximum = boundingBox.Max.X,
                    ExclusionFlags = flags
                };
                cell.Scenery.AddItem(excludeRect);
                Interlocked.Increment(ref createdExcludes);
            }
        });

        RaiseEventLogMessage($"Created {createdExcludes} XML exclude rectangles");
    }

    /// <summary>
    /// Builds the flag set by substring search rather than exact match, so "EXCLUDE_BEACON
    /// EXCLUDE_WINDSOCK_OBJECTS" yields Beacon | WindsockObjects, and text naming none of the kinds
    /// returns None.
    /// </summary>
    private static ExclusionRectangle.EExclusionFlags SetExcludeFlags(string excludeType)
    {
        var result = ExclusionRectangle.EExclusionFlags.None;
        if (excludeType.Contains("EXCLUDE_ALL"))
        {
            result |= ExclusionRectangle.EExclusionFlags.All;
        }
        if (excludeType.Contains("EXCLUDE_BEACON"))
        {
            result |= ExclusionRectangle.EExclusionFlags.Beacon;
        }
        if (excludeType.Contains("EXCLUDE_CAR_PARKING"))
        {
            result |= ExclusionRectangle.EExclusionFlags.CarParking;
        }
        if (excludeType.Contains("EXCLUDE_EFFECTS"))
        {
            result |= ExclusionRectangle.EExclusionFlags.Effects;
        }
        if (excludeType.Contains("EXCLUDE_EXTRUSION_BRIDGES"))
        {
            result |= ExclusionRectangle.EExclusionFlags.ExtrusionBridges;
        }
        if (excludeType.Contains("EXCLUDE_GENERIC_BUILDINGS"))
        {
            result |= ExclusionRectangle.EExclusionFlags.GenericBuilding;
        }
        if (excludeType.Contains("EXCLUDE_LIBRARY_OBJECTS"))
        {
            result |= ExclusionRectangle.EExclusionFlags.LibraryObjects;
        }
        if (excludeType.Contains("EXCLUDE_SIM_OBJECTS"))
        {
            result |= ExclusionRectangle.EExclusionFlags.SimObjects;
        }
        if (excludeType.Contains("EXCLUDE_TAXIWAY_SIGNS"))
        {
            result |= ExclusionRectangle.EExclusionFlags.TaxiwaySigns;
        }
        if (excludeType.Contains("EXCLUDE_TRIGGER_OBJECTS"))
        {
            result |= ExclusionRectangle.EExclusionFlags.TriggerObjects;
        }
        if (excludeType.Contains("EXCLUDE_WINDSOCK_OBJECTS"))
        {
            result |= ExclusionRectangle.EExclusionFlags.WindsockObjects;
        }
        return result;
    }
}
