/*
 * Replaces nothing and adds point features derived from the polygon features that match a filter,
 * in one of three modes. CENTER puts one point at the bounding-box centre, with the polygon's
 * heading. VERTEX puts one point at every vertex, with a heading taken from its neighbouring
 * vertices. INSIDE lays a jittered grid over the bounding box and keeps the points that fall
 * inside the polygon. Cells are processed in parallel. Each cell gathers its new points in a local
 * list and appends them to its own feature list, and the total count is shared through
 * Interlocked.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Interfaces.Events;
using EvviRex.Utils;

// ReSharper disable once CheckNamespace
namespace EvviRex.scenProc.Steps;
/// <summary>
/// Class that performs the step to generate point features from polygon features
/// </summary>
public class PolygonToPoint : ProcStep
{
    #region Constructor and Finalizer

    /// <summary>
    /// Initializes a new instance of the ProcStep class.
    /// </summary>
    public PolygonToPoint() : base("PolygonToPoint", "Create point features from polygon features.",
        [7, 8], SplitGridRequirement.None, ProcStepStatus.Normal, "None")
    {
        // The definition order matches the positional indexes arguments[0] to arguments[7] that
        // Process reads. The options argument is the only one Process treats as possibly absent.
        AddArgumentDefinition(StepArgumentType.Filter, "filter",
            "Filter to select features to place points in.");
        AddArgumentDefinition(StepArgumentType.PolygonToPointMode, "mode",
            "The mode for creation of points. Possible values are: VERTEX to place a point at each vertex of the polygon, CENTER to place a point at the center of the polygon and INSIDE to place points inside the polygon.");
        AddArgumentDefinition(StepArgumentType.Number2, "stepx;stepy", 
            "The distance in degrees in x and y direction between the points (only used in INSIDE mode).");
        AddArgumentDefinition(StepArgumentType.Number2, "randomx;randomy", 
            "The amount of randomness (between 0.0 and 1.0) that will be applied in x and y direction (only used in INSIDE mode).");
        AddArgumentDefinition(StepArgumentType.AttributeCategory, "type;attribute",
            "Name for the attribute to add.");
        AddArgumentDefinition(StepArgumentType.String, "value",
            "Value for the attribute to add.");
        AddArgumentDefinition(StepArgumentType.String, "headingAttr",
            "Name of the attribute that will store the heading (not used in INSIDE mode).");
        AddArgumentDefinition(StepArgumentType.PolygonToPointOptions, "options",
            "Optional options, possible values are: INHERITPARENTATTR when the attributes of the polygon should be copied to the point");
    }

    #endregion

    #region IProcStep Members

    /// <summary>
    /// Process a the cells in the specified list of cells using
    /// the argument values specified
    /// </summary>
    /// <param name="cells">List with GridCell instances to process</param>
    /// <param name="arguments">The argument values needed by the step</param>
    public override void Process(List<GridCell> cells, string[] arguments)
    {
        // Restricting the filter to POLYGON lets the PolygonFeature cast below be used without a
        // null check.
        var filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POLYGON");
        var method = StepArgument.GetEnumerationValue<PolygonToPointModeValues>(arguments[1]);
        var sizeArg = arguments[2].Split(';');
        // The step and randomness pairs are parsed in every mode, so both must hold two
        // ';'-separated numbers even though only INSIDE uses them.
        var sizeX = Converter.ToDouble(sizeArg[0]);
        var sizeY = Converter.ToDouble(sizeArg[1]);
        var randomArg = arguments[3].Split(';');
        var randomX = Converter.ToDouble(randomArg[0]);
        var randomY = Converter.ToDouble(randomArg[1]);
        var name = Attributes.GetCategoryName(arguments[4]);
        var type = Attributes.GetCategoryAttributeType(arguments[4]);
        var value = arguments[5];
        var hdgAttr = arguments[6];
        var inheritParentAttr = false;
        // Attributes are inherited only when an eighth argument is present and equals exactly
        // INHERITPARENTATTR. Any other text leaves inheritance off.
        if (arguments.Length > 7)
        {
            if (arguments[7] == "INHERITPARENTATTR")
            {
                inheritParentAttr = true;
            }
        }
        var numPoint = 0;

        RaiseEventLogMessage($"Replacing polygons with points for polygons that match filter {filter}",EventLogLevel.Information);

        // Iterate over the grid cells
        RaiseProgressMessage(0,"Creating points");
        var curCell = 0;
        var numCells = cells.Count;
        var filterEval = new FilterEvaluator(filter);
        // Each iteration writes only to its own cell. The one counter shared by all cells,
        // numPoint, is updated with Interlocked.Increment.
        Parallel.ForEach(cells, cell =>
        {
            var polyList = cell.FilteredFeatures(filterEval);
            var newList = new List<BaseFeature>();
            foreach (var feat in polyList)
            {
                var poly = feat as PolygonFeature;
                // CENTER uses the bounding box, and INSIDE bounds its grid with it.
                var bb = feat.GetBoundingBox();
                if(method == PolygonToPointModeValues.CENTER)
                {
                    // The point sits at the centre of the bounding box, which can lie outside a
                    // concave polygon.
                    var point = new PointFeature(bb.Center);
                    if (inheritParentAttr)
                        poly!.CopyAttributesTo(point);
                    var hdg = poly!.GetHeading();
                    point.AddAttribute(hdgAttr, hdg);
                    point.AddAttribute(name, value, type, false);
                    newList.Add(point);
                    Interlocked.Increment(ref numPoint);
                }
                else if (method == PolygonToPointModeValues.VERTEX)
                {
                    // A polygon with n vertices yields n points, each placed on a vertex.
                    for (var i = 0; i < feat.NumberOfVertices(); i++)
                    {
                        var point = new PointFeature(feat.GetVertex(i).Clone());
                        if (inheritParentAttr)
                            poly!.CopyAttributesTo(point);
                        // The direction at vertex i runs from the previous vertex to the next one,
                        // giving a tangent along the outline at that corner.
                        var dirVector = feat.GetVertex(i+1)-feat.GetVertex(i-1);
                        dirVector = dirVector.Normalize();
                        // The heading is 180 minus the angle between that direction and the +Y
                        // axis. A direction along +Y has angle 0 and so gives 180.
                        var hdg = 180 - dirVector.Normalize().AngleWith(new Vector3D(0,1,0));
                        point.AddAttribute(hdgAttr, hdg);
                        point.AddAttribute(name, value, type, false);
                        newList.Add(point);
                        Interlocked.Increment(ref numPoint);
                    }
                }
                else
                {
                    // The leftover after whole steps is split evenly on both sides to centre the
                    // grid. For a width of 10 and a step of 3, remX is 1, so the columns fall at
                    // Min.X + 0.5, 3.5, 6.5 and 9.5.
                    var remX = bb.Size.X % sizeX;
                    var remY = bb.Size.Y % sizeY;
                    var offX = bb.Min.X + 0.5 * remX;
                    while (offX < bb.Max.X)
                    {
                        var offY = bb.Min.Y + 0.5 * remY;
                        while (offY < bb.Max.Y)
                        {
                            // (NextDouble() - 0.5) centres the jitter on the grid node. With
                            // randomX 1, a point can move up to about half a step either way, and
                            // 0 leaves it on the grid.
                            var x = offX + randomX * sizeX * (RandomHelper.Instance.NextDouble() - 0.5);
                            var y = offY + randomY * sizeY * (RandomHelper.Instance.NextDouble() - 0.5);
                            var coor = new Vector3D(x, y, 0);
                            // Grid points that the jitter or the polygon's shape leave outside are
                            // dropped. INSIDE points get no heading attribute.
                            if (poly!.IsInside(coor))
                            {
                                var point = new PointFeature(coor);
                                if (inheritParentAttr)
                                    poly.CopyAttributesTo(point);
                                point.AddAttribute(name, value, type, false);
                                newList.Add(point);
                                Interlocked.Increment(ref numPoint);
                            }

                            offY += sizeY;
                        }

                        offX += sizeX;
                    }
                }
            }

            // The new points are added to the same cell, and the source polygons stay in place.
            cell.Features.AddRange(newList);
            RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells),"Placing points in polygon");
            curCell++;
        });

        // This sends the final value of 1 after all parallel iterations have finished.
        RaiseProgressMessage(1,"Creating points");
        RaiseEventLogMessage($"Created {numPoint} point features", EventLogLevel.Information);
    }

    #endregion
}
