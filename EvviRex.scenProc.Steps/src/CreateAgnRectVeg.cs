/*
 * Creates one autogen rectangular vegetation object for each selected feature from its bounding
 * box and adds it to the cell's autogen tile. Process parses an optional GUID list and an optional
 * attribute name, then handles the cells in parallel. The GUID comes from a cell attribute when
 * the name starts with "cell.", otherwise from a feature attribute, and falls back to the list.
 * Interlocked counters feed the summary and the fallback warning. The filter is used as given,
 * without a feature type limit.
 */
using EvviRex.Autogen;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using System.Threading;

namespace EvviRex.scenProc.Steps;

internal class CreateAgnRectVeg : ProcStep
{
    public CreateAgnRectVeg() : base("CreateAGNRectVeg",
        "Create AGN rectangular vegetation from the selected features.", [1, 2, 3],
        SplitGridRequirement.After, ProcStepStatus.Normal, "None")
    {
        AddArgumentDefinition(StepArgumentType.Filter, "filter",
            "Filter to select the features to create polygonal vegetation from.");
        AddArgumentDefinition(StepArgumentType.VegetationGUID, "vegGuid",
            "Optional ,the GUID of the polygonal vegetation type to use. To create FS2004 rectangular vegetation don't specify a GUID.");
        AddArgumentDefinition(StepArgumentType.String, "vegAttr",
            "Optional, the attribute that contins the GUID for the vegeation. The vegGuid is used as fallback when the feature doesn't have this attribute. Use cell.attr to use a attribute from the grid cell instead of hte feature.");
    }

    /// <summary>
    ///     Process a list of cells to execute this step
    /// </summary>
    /// <param name="cells">Cells to process</param>
    /// <param name="arguments">Step arguments</param>
    public override void Process(List<GridCell> cells, string[] arguments)
    {
        // Retrieve arguments
        var filter = arguments[0];
        // Without a vegGuid argument the list holds only Guid.Empty, so every fallback object gets
        // that value.
        var hasGuid = arguments.Length > 1;
        var vegGuids = new List<Guid>();
        if (hasGuid)
        {
            var vegGuidStrs = arguments[1].Split(';');
            foreach (var vegGuidStr in vegGuidStrs)
            {
                vegGuids.Add(GuidConverter.ParseGuid(vegGuidStr));
            }
        }
        else
        {
            vegGuids.Add(Guid.Empty);
        }

        bool useAttr = false;
        string vegAttr = string.Empty;
        if (arguments.Length > 2)
        {
            useAttr = true;
            vegAttr = arguments[2];
        }

        // Execute step
        RaiseEventLogMessage($"Creating autogen rectangular vegetation with filter {filter}...", EventLogLevel.Information);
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
                var cellLod = TerrainLod.GetFromCenterCoordinate(cell.Extends.Center);
                foreach (var feature in features)
                {
                    var bbox = feature.GetBoundingBox();
                    var size = bbox.Max - bbox.Min;
                    // A feature whose bounding box has no extent in either axis, such as a single
                    // point, is widened by 0.00001 on each side, giving a size of 0.00002 in X and
                    // Y. A box that is flat in only one axis keeps its zero size.
                    if (size.X == 0 && size.Y == 0)
                    {
                        bbox.Min.X -= 0.00001;
                        bbox.Min.Y -= 0.00001;
                        bbox.Max.X += 0.00001;
                        bbox.Max.Y += 0.00001;
                        size = bbox.Max - bbox.Min;
                    }

                    var agnObj = new AgnRectangularVegetation();
                    cell.AutogenTile.AddObject(agnObj);
                    Interlocked.Increment(ref createdAutogen);
                    var hasAttr = false;
                    if (useAttr)
                    {
                        // The "cell." prefix moves the lookup to the grid cell: "cell.vegtype"
                        // reads the cell attribute vegtype, and the feature's own attributes are
                        // not consulted.
                        if (vegAttr.StartsWith("cell."))
                        {
                            var attr = vegAttr.Substring(5);
                            if (cell.HasAttribute(attr))
                            {
                                hasAttr = true;
                                try
                                {
                                    // A cell attribute may hold several GUIDs separated by ';',
                                    // and one is picked at random. new Guid throws on a malformed
                                    // entry, and the catch turns that into a fallback.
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
                            // A feature attribute holds a single GUID; if TryParse fails, hasAttr
                            // stays false and the fallback below applies.
                            hasAttr = Guid.TryParse(feature.GetAttribute(vegAttr).StringValue(), out var featureGuid);
                            if (hasAttr) agnObj.GUID = featureGuid;
                        }
                    }

                    // fallbackCount rises only when attribute lookup was requested, so a run
                    // without a vegAttr argument never logs the warning.
                    if (!hasAttr)
                    {
                        if (useAttr) Interlocked.Increment(ref fallbackCount);
                        var vegInd = 0;
                        if (vegGuids.Count > 1)
                        {
                            vegInd = RandomHelper.Instance.Next(0, vegGuids.Count);
                        }

                        agnObj.GUID = vegGuids[vegInd];
                    }

                    // The object is anchored at the box minimum, and the offset is the box size as
                    // a fraction of the LOD cell size, with Y negated. Example: a box 0.002 wide
                    // in X in a cell of size 0.01 gives an X offset of 0.2.
                    agnObj.Position = cellLod.ToLocalCoordinatesCenter(bbox.Min);
                    agnObj.Offset = new Vector3D(size.X / cellLod.Size.X, -size.Y / cellLod.Size.Y, 0);
                }
            }

            RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating AGNRectVeg");
            curCell++;
        });
        RaiseEventLogMessage($"Created {createdAutogen} autogen objects", EventLogLevel.Information);
        if (fallbackCount > 0)
        {
            RaiseEventLogMessage($"For {fallbackCount} features reverted to default GUID instead of attribute", EventLogLevel.Warning);
        }
    }
}
