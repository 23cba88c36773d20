/*
 * Builds polygonal vegetation for the polygon features that the filter selects in each grid cell.
 * Each polygon is split into hole-free parts, and each part becomes one AgnPolyVegetation added to
 * the cell's autogen tile, with its vertices converted to local coordinates of the cell's terrain
 * LOD. Its GUID comes from a cell attribute, a feature attribute or the fallback list, in that
 * order of preference. Cells run in parallel, and the shared counters are summed through
 * Interlocked and logged after all cells are done.
 */
using EvviRex.Autogen;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using System.Threading;

namespace EvviRex.scenProc.Steps;

/// <summary>
/// Creates polygonal vegetation, with one object for each hole-free part of a selected polygon.
/// </summary>
internal class CreateAgnPolyVeg : ProcStep
{
    /// <summary>
    /// The [2, 3] list gives the accepted argument counts, so vegAttr may be left out.
    /// </summary>
    public CreateAgnPolyVeg() : base("CreateAGNPolyVeg",
        "Create AGN polygonal vegetation from the selected features.", [2, 3], SplitGridRequirement.After,
        ProcStepStatus.Normal, "None")
    {
        AddArgumentDefinition(StepArgumentType.Filter, "filter",
            "Filter to select the features to create polygonal vegetation from.");
        AddArgumentDefinition(StepArgumentType.VegetationGUID, "vegGuid",
            "The GUID of the polygonal vegetation type to use.");
        AddArgumentDefinition(StepArgumentType.String, "vegAttr",
            "Optional, the attribute that contains the GUID for the vegetation. The vegGuid is used as fallback when the feature doesn't have this attribute. Use cell.attr to use a attribute from the grid cell instead of hte feature.");
    }

    /// <summary>
    ///     Process a list of cells to execute this step
    /// </summary>
    /// <param name="cells">Cells to process</param>
    /// <param name="arguments">Step arguments</param>
    public override void Process(List<GridCell> cells, string[] arguments)
    {
        // Retrieve arguments
        var filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POLYGON");
        // Several fallback GUIDs may be given separated by ';', and each object that falls back
        // gets one of them at random.
        var vegGuidStrs = arguments[1].Split(';');
        var vegGuids = new List<Guid>();
        foreach (var vegGuidStr in vegGuidStrs)
        {
            vegGuids.Add(GuidConverter.ParseGuid(vegGuidStr));
        }

        bool useAttr = false;
        string vegAttr = string.Empty;
        // A third argument turns on attribute lookup, and an attribute name starting with "cell."
        // reads the grid cell instead of the feature.
        if (arguments.Length > 2)
        {
            useAttr = true;
            vegAttr = arguments[2];
        }

        // Execute step
        RaiseEventLogMessage("Creating autogen polygon vegetation with filter " + filter + "...", EventLogLevel.Information);
        var numCells = cells.Count;
        var curCell = 0;
        // These counters are shared by all parallel cell iterations, so they are changed only
        // through Interlocked.
        var createdAutogen = 0;
        var fallbackCount = 0;
        var filterEval = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Feature);
        Parallel.ForEach(cells, cell =>
        {
            var features = cell.FilteredFeatures(filterEval);
            if (features.Count > 0)
            {
                // One LOD is taken from the cell centre, so every vertex in this cell is converted
                // against the same local frame.
                var cellLod = TerrainLod.GetFromCenterCoordinate(cell.Extends.Center);
                // The explicit PolygonFeature cast relies on the filter having been limited to
                // POLYGON features above.
                foreach (PolygonFeature feature in features)
                {
                    // Splitting into hole-free parts can give several objects per feature, and
                    // each one counts separately in createdAutogen and fallbackCount.
                    foreach (var feat in feature!.GetPolygonsWithoutHoles())
                    {
                        // Create polygonal vegetation for each polygon without holes
                        var agnObj = new AgnPolyVegetation();
                        // The object is added before its GUID is set, and one of the branches
                        // below always assigns the GUID.
                        cell.AutogenTile.AddObject(agnObj);
                        Interlocked.Increment(ref createdAutogen);
                        var hasAttr = false;
                        if (useAttr)
                        {
                            // Substring(5) removes the "cell." prefix to get the cell attribute
                            // name.
                            if (vegAttr.StartsWith("cell."))
                            {
                                var attr = vegAttr.Substring(5);
                                if (cell.HasAttribute(attr))
                                {
                                    // hasAttr is set before parsing, and the catch clears it, so
                                    // an empty or malformed cell value falls through to the
                                    // fallback list. For example, "a;b" picks index 0 or 1, and a
                                    // bad entry there throws and falls back.
                                    hasAttr = true;
                                    try
                                    {
                                        // A cell attribute may hold several ';'-separated GUIDs,
                                        // and one is picked at random for each polygon.
                                        var attrGuids = cell.GetAttribute(attr).StringValue().Split(';');
                                        var attrInd = 0;
                                        if (attrGuids.Length > 1)
                                        {
                                            attrInd = RandomHelper.Instance.Next(0, attrGuids.Length);
                                        }

                                        agnObj.GUID = new Guid(attrGuids[attrInd]);
                                    }
                                    catch
                                    {
                                        hasAttr = false;
                                    }
                                }
                            }
                            else if (feature.HasAttribute(vegAttr))
                            {
                                // A feature attribute counts only if its string parses as a Guid,
                                // and otherwise this object takes the fallback path.
                                hasAttr = Guid.TryParse(feature.GetAttribute(vegAttr).StringValue(), out var featureGuid);
                                if (hasAttr) agnObj.GUID = featureGuid;
                            }
                        }

                        if (!hasAttr)
                        {
                            // Fallbacks are counted only when attribute lookup was asked for, so
                            // without vegAttr the warning is never logged.
                            if (useAttr) Interlocked.Increment(ref fallbackCount);
                            var vegInd = 0;
                            if (vegGuids.Count > 1)
                            {
                                // The upper bound of Next is exclusive, so with three GUIDs the
                                // index is 0, 1 or 2.
                                vegInd = RandomHelper.Instance.Next(0, vegGuids.Count);
                            }

                            agnObj.GUID = vegGuids[vegInd];
                        }

                        // The upper bound is inclusive, so the first vertex is appended again to
                        // close the ring.
                        for (var vi = 0; vi < feat.NumberOfVertices() + 1; vi++)
                        {
                            var vec = feat.GetVertex(vi);
                            var localVec = cellLod.ToLocalCoordinates(vec);
                            agnObj.AddVertex(localVec);
                        }
                    }
                }
            }

            // The progress fraction is curCell divided by numCells. For example, 5 of 20 cells
            // reports 0.25.
            RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating AGNPolyVeg");
            curCell++;
        });
        RaiseEventLogMessage($"Created {createdAutogen} autogen objects", EventLogLevel.Information);
        if (fallbackCount > 0)
        {
            RaiseEventLogMessage($"For {fallbackCount} features reverted to default GUID instead of attribute", EventLogLevel.Warning);
        }
    }
}
