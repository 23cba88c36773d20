/*
 * Builds one closed autogen polygonal building from each selected polygon feature and adds it to
 * its grid cell's autogen tile. Process parses the building GUID list, the shared extrusion width
 * and the optional GUID attribute name, then handles the cells in parallel. Each feature is made
 * counter clockwise, given a GUID from its attribute or from the list, and has its vertices
 * converted into tile-local coordinates. Interlocked counters collect the created and fallback
 * totals that are logged after the loop.
 */
using EvviRex.Autogen;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using System.Threading;

namespace EvviRex.scenProc.Steps;

internal class CreateAgnPolyBuild : ProcStep
{
    public CreateAgnPolyBuild() : base("CreateAGNPolyBuild",
        "Create AGN polygonal buildings from the selected features.", [3, 4], SplitGridRequirement.After,
        ProcStepStatus.Normal, "None")
    {
        AddArgumentDefinition(StepArgumentType.Filter, "filter",
            "Filter to select the features to create polygonal buildings from.");
        AddArgumentDefinition(StepArgumentType.PolyBuildingGUID, "buildGuid",
            "The GUID of the polygonal building type to use.");
        AddArgumentDefinition(StepArgumentType.Number, "extrusionWidth",
            "The extrusion width as a ratio of the autogen tile width.");
        AddArgumentDefinition(StepArgumentType.String, "buildAttr",
            "Optional, the attribute that contins the GUID for the polygonal building type. The buildGuid is used as fallback when the feature doesn't have this attribute.");
    }

    /// <summary>
    ///     Process a list of cells to execute this step
    /// </summary>
    /// <param name="cells">Cells to process</param>
    /// <param name="arguments">Step arguments</param>
    public override void Process(List<GridCell> cells, string[] arguments)
    {
        // Retreive arguments
        var filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POLYGON");
        // Several GUIDs separated by ';' may be given; a fallback picks one at random, and with
        // exactly one GUID the random generator is skipped.
        var buildingGuidStrs = arguments[1].Split(';');
        var buildGuids = new List<Guid>();
        foreach (var buildingGuidStr in buildingGuidStrs)
        {
            buildGuids.Add(GuidConverter.ParseGuid(buildingGuidStr));
        }

        // One extrusion width applies to every building this call creates.
        var width = Converter.ToDouble(arguments[2]);
        bool useAttr = false;
        string buildAttr = string.Empty;
        if (arguments.Length > 3)
        {
            useAttr = true;
            buildAttr = arguments[3];
        }

        // Execute step
        RaiseEventLogMessage($"Creating autogen polygon building with filter {filter}...", EventLogLevel.Information);
        var numCells = cells.Count;
        var curCell = 0;
        var createdAutogen = 0;
        var fallbackCount = 0;
        var filterEval = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Feature);
        Parallel.ForEach(cells, cell =>
        {
            var features = cell.FilteredFeatures(filterEval);
            if (features.Count > 0)
            {
                // The terrain LOD is derived from the cell centre and shared by all features of
                // the cell, so every vertex is converted against the same tile.
                var cellLod = TerrainLod.GetFromCenterCoordinate(cell.Extends.Center);
                // The explicit PolygonFeature loop variable casts each filtered feature, which
                // throws InvalidCastException for a feature of any other type.
                foreach (PolygonFeature feature in features)
                {
                    // Ensure the polygon is counter clockwise
                    feature!.EnsureCcw();
                    var agnObj = new AgnPolyBuilding();
                    cell.AutogenTile.AddObject(agnObj);
                    // The attribute GUID is used only when the attribute exists and parses.
                    // Otherwise the list supplies the GUID, and fallbackCount rises if attribute
                    // lookup is on.
                    if (useAttr && feature.HasAttribute(buildAttr) && Guid.TryParse(feature.GetAttribute(buildAttr).StringValue(), out Guid attrGuid))
                    {
                        agnObj.GUID = attrGuid;
                    }
                    else
                    {
                        if (useAttr) Interlocked.Increment(ref fallbackCount);
                        var buildInd = 0;
                        if (buildGuids.Count > 1)
                        {
                            buildInd = RandomHelper.Instance.Next(0, buildGuids.Count);
                        }

                        agnObj.GUID = buildGuids[buildInd];
                    }

                    agnObj.Closed = true;
                    agnObj.ExtrusionDepth = width;
                    Interlocked.Increment(ref createdAutogen);
                    // Indices 0 through NumberOfVertices() are requested, one more than the vertex
                    // count, and each vertex goes through the cell's terrain LOD into local
                    // coordinates.
                    for (var vi = 0; vi < feature!.NumberOfVertices() + 1; vi++)
                    {
                        var vec = feature.GetVertex(vi);
                        var localVec = cellLod.ToLocalCoordinates(vec);
                        agnObj.AddVertex(localVec);
                    }
                }
            }

            RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating AGNPolyBuild");
            curCell++;
        });
        RaiseEventLogMessage($"Created {createdAutogen} autogen objects", EventLogLevel.Information);
        if (fallbackCount > 0)
        {
            RaiseEventLogMessage($"For {fallbackCount} features reverted to default GUID instead of attribute", EventLogLevel.Warning);

        }

    }
}
