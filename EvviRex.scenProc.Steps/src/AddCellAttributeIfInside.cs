/*
 * Tags grid cells with a fixed attribute when a point derived from the cell lies inside any
 * selected polygon feature. ScanAttributes records the category and its value in the shared
 * attribute summary dictionary. Process then walks the cells in parallel, tests each filtered cell
 * against its own polygon features, and adds the attribute at most once per cell. A shared counter
 * tallies the tagged cells for the final log message.
 */
namespace EvviRex.scenProc.Steps;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviRex.Autogen;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;

/// <summary>
/// Class to add an attribute to grid cells based on if a cell is
/// inside a polygon.
/// </summary>
internal class AddCellAttributeIfInside : ProcStep
{
    public AddCellAttributeIfInside() : base("AddCellAttributeIfInside", "Add a new attribute to the selected cells that are inside the selected polygons.", [4], SplitGridRequirement.None, ProcStepStatus.Normal, "None")
    {
        AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select cells to add the attribute to.");
        AddArgumentDefinition(StepArgumentType.Filter, "filterPolygons", "Filter to select the features that the cell center should be inside.");
        AddArgumentDefinition(StepArgumentType.AttributeCategory, "type;category", "Name for the attribute to add.");
        AddArgumentDefinition(StepArgumentType.String, "value", "Value for the attribute to add.");
    }

    public override void ScanAttributes(string[] arguments, bool quick)
    {
        // The category name and type both come from the single type;category argument. The first
        // step to use a name creates its summary entry, and later ones only add their value to
        // that entry.
        Dictionary<string, AttributeSummary> attrDict = AttributeSummaryDictionary.Instance.Dictionary;
        string categoryName = Attributes.GetCategoryName(arguments[2]);
        AttributeType categoryType = Attributes.GetCategoryAttributeType(arguments[2]);
        string value = arguments[3];
        if (!attrDict.ContainsKey(categoryName))
        {
            attrDict.Add(categoryName, new(categoryName, categoryType));
        }
        attrDict[categoryName].AddValue(value);
    }

    public override void Process(List<GridCell> cells, string[] arguments)
    {
        string filterCell = arguments[0];
        // Limiting the polygon filter to POLYGON features is what lets the loop below cast every
        // filtered feature to PolygonFeature.
        string filterFeature = FilterEvaluator.LimitFilterToFeatureType(arguments[1], "POLYGON");
        string name = Attributes.GetCategoryName(arguments[2]);
        AttributeType attrType = Attributes.GetCategoryAttributeType(arguments[2]);
        string value = arguments[3];
        RaiseEventLogMessage($"Adding attribute {name} with value {value} to cells {filterCell} that are inside {filterFeature}", EventLogLevel.Information);
        int count = 0;

        int curCell = 0;
        int numCells = cells.Count;
        FilterEvaluator filterEvalCell = new(filterCell, FilterEvaluator.FilterObjectType.Cell);
        FilterEvaluator filterEvalFeature = new(filterFeature, FilterEvaluator.FilterObjectType.Feature);
        Parallel.ForEach(cells,
            cell =>
            {
                if (filterEvalCell.MatchesFilter(cell))
                {
                    foreach (BaseFeature polygon in cell.FilteredFeatures(filterEvalFeature))
                    {
                        // The point tested is the center of the extent that TerrainLod returns for
                        // the LOD of the cell's autogen tile, not the cell's own bounding box. The
                        // break stops at the first containing polygon, so a cell covered by three
                        // polygons still gains the attribute once and adds one to count.
                        if ((polygon as PolygonFeature)!.IsInside(TerrainLod.GetFromString(cell.AutogenTile!.LOD).Extends.Center))
                        {
                            cell.AddAttribute(name, value, attrType);
                            // Cells are handled in parallel, so the tally of tagged cells is
                            // incremented atomically.
                            Interlocked.Increment(ref count);
                            break;
                        }
                    }
                }
                // Progress is the share of cells done before this one; for example, 50 of 200
                // cells gives 0.25.
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Adding cell attribute if inside");
                ++curCell;
            });

        RaiseEventLogMessage($"Added attribute to {count} cells", EventLogLevel.Information);
    }

}
