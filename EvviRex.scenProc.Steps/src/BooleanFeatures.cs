/*
 * Replaces selected features with the result of intersecting them with, or subtracting from them,
 * a second set of polygon features in the same cell. Process reads the operation, filters, scale
 * and option, then counts the matching features. It handles the cells in parallel: for each source
 * feature it builds a replacement list, removes the source from the cell and appends the
 * replacements. GetScaledPolygon supplies the scaled polygon for every operand, and CountFeatures
 * runs before and after the pass so the log can compare totals.
 */
namespace EvviRex.scenProc.Steps;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviRex.Geometry;
using BoundingBox = EvviRex.Geometry.BoundingBox;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;

/// <summary>
/// A step that performs a boolean operation on two sets of features (used to do backface culling)
/// </summary>
public class BooleanFeatures : ProcStep
{
    public BooleanFeatures() : base("BooleanFeatures", "Apply boolean operations to two sets of features.", [4, 5], SplitGridRequirement.None, ProcStepStatus.Normal, "None")
    {
        AddArgumentDefinition(StepArgumentType.BooleanOperation, "booleanType", "The type of boolean operation to apply: INTERSECTION or DIFFERENCE");
        AddArgumentDefinition(StepArgumentType.Filter, "filterFrom", "Filter to select the feature that the boolean will be applied to.");
        AddArgumentDefinition(StepArgumentType.Filter, "filterSubtract", "Filter to select the features that will be used as boolean set.");
        AddArgumentDefinition(StepArgumentType.Number, "scale", "Scale factor to apply before applying the booleans operation.");
        AddArgumentDefinition(StepArgumentType.BooleanFeaturesOptions, "options", "Optional options. MINAREAPOLY: Use the minimum area polygon for subtracting instead of the feature itself.");
    }

    /// <summary>
    /// Scale is applied to a new or copied polygon rather than to subPoly directly. With
    /// MINAREAPOLY the result is built only from the vertices of the scaled minimum-area polygon;
    /// otherwise it is a copy of the feature that is then scaled.
    /// </summary>
    private static PolygonFeature GetScaledPolygon(PolygonFeature subPoly, double scale, bool minAreaPoly)
    {
        PolygonFeature poly;
        // Option to apply boolean with minimum area polygon instead of feature
        if (minAreaPoly)
        {
            poly = new PolygonFeature(subPoly.GetMinimumAreaPolygon().Scale(scale, true).Vertices);
        }
        else
        {
            poly = subPoly.Copy(true) as PolygonFeature;
            poly.Scale(scale);
        }
        return poly!;
    }

    public override void Process(List<GridCell> cells, string[] arguments)
    {
        // Any value other than INTERSECTION selects difference.
        bool intersection = arguments[0] == "INTERSECTION";
        string filterFrom = arguments[1];
        string filterSubtract = FilterEvaluator.LimitFilterToFeatureType(arguments[2], "POLYGON");
        double scale = Converter.ToDouble(arguments[3]);
        // The options argument is optional, since the step accepts four or five arguments; without
        // it each operand feature's own outline is used.
        bool minAreaPoly = arguments.Length > 4 && arguments[4] == "MINAREAPOLY";
        RaiseEventLogMessage($"Boolean features that match {filterSubtract} from {filterFrom}", EventLogLevel.Information);
        RaiseProgressMessage(0.0, "Boolean features");

        int curCell = 0;
        int numCells = cells.Count;

        FilterEvaluator inFilterEvaluator = new(filterFrom, FilterEvaluator.FilterObjectType.Feature);
        FilterEvaluator subFilterEvaluator = new(filterSubtract, FilterEvaluator.FilterObjectType.Feature);

        // Count features for debugging output
        int oldCount = CountFeatures(cells, inFilterEvaluator);
        Parallel.ForEach(cells,
            cell =>
            {
                List<BaseFeature> inFeatures = cell.FilteredFeatures(inFilterEvaluator);
                List<BaseFeature> subFeatures = cell.FilteredFeatures(subFilterEvaluator);

                foreach (BaseFeature inFeature in inFeatures)
                {
                    List<BaseFeature> newFeats = [];
                    // Do intersection
                    if (intersection)
                    {
                        // Intersection starts from an empty list and adds the overlap with each
                        // operand. A source feature that overlaps no operand is therefore removed
                        // from the cell with nothing in its place. One that overlaps two operands
                        // yields the pieces from both.
                        foreach (BaseFeature sFeat in subFeatures)
                        {
                            // The scaled operand is rebuilt for every source feature, because it
                            // is created inside this loop.
                            PolygonFeature subPoly = GetScaledPolygon(sFeat as PolygonFeature, scale, minAreaPoly);
                            BoundingBox subBox = subPoly.GetBoundingBox();
                            // Faster check if boxes are overlapping
                            if (inFeature.GetBoundingBox().Overlaps(subBox))
                            {
                                foreach (BaseFeature boolPoly in inFeature.Intersection(subPoly))
                                {
                                    newFeats.Add(boolPoly);
                                }
                            }
                        }
                    }
                    // Do difference
                    else
                    {
                        // Difference starts from the source feature and subtracts each operand in
                        // turn from every current piece. Pieces produced by one subtraction are
                        // cut again by the next operand.
                        newFeats.Add(inFeature);
                        foreach (BaseFeature sFeat in subFeatures)
                        {
                            PolygonFeature subPoly = GetScaledPolygon(sFeat as PolygonFeature, scale, minAreaPoly);
                            BoundingBox subBox = subPoly.GetBoundingBox();
                            List<BaseFeature> subedFeats = [];
                            foreach (BaseFeature feat in newFeats)
                            {
                                // Faster check if boxes are overlapping
                                if (feat.GetBoundingBox().Overlaps(subBox))
                                {
                                    // Pieces whose box misses the operand pass through unchanged.
                                    // When Subtract throws, only a warning is logged and that
                                    // piece is left out of subedFeats, so it disappears from the
                                    // result.
                                    try
                                    {
                                        foreach (BaseFeature boolPoly in feat.Subtract(subPoly))
                                        {
                                            subedFeats.Add(boolPoly);
                                        }
                                    }
                                    // Catch failures and skip this feature
                                    catch (Exception e)
                                    {
                                        RaiseEventLogMessage($"Boolean failed, skipping feature: {e.Message}", EventLogLevel.Warning);
                                    }
                                }
                                else
                                {
                                    subedFeats.Add(feat);
                                }
                            }
                            // The pieces left after this operand become the input for the next
                            // one.
                            newFeats = subedFeats;
                        }
                    }
                    // Set features(s) in our cell
                    cell.Features.Remove(inFeature);
                    // The source is removed before its replacements are appended. A difference
                    // result that is just the unchanged source therefore ends up moved to the end
                    // of the cell's feature list.
                    cell.Features.AddRange(newFeats);
                }
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Boolean features");
                ++curCell;
            });
        int newCount = CountFeatures(cells, inFilterEvaluator);
        RaiseEventLogMessage($"Applied boolean to {oldCount} features, resulting in {newCount} features", EventLogLevel.Information);
        // Progress is set to 1 after the pass, because the per-cell reports stop short of it.
        RaiseProgressMessage(1, "Boolean features");
    }

    /// <summary>
    /// Sums the features matching the filter over all cells; with no cells it returns 0.
    /// </summary>
    private static int CountFeatures(List<GridCell> cells, FilterEvaluator filter)
    {
        int features = 0;
        foreach (GridCell cell in cells)
        {
            features += cell.FilteredFeatures(filter).Count;
        }
        return features;
    }

}
