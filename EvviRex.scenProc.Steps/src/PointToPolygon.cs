/*
 * Builds a rotated rectangular polygon around each point feature that matches a filter and adds it
 * to the point's grid cell, leaving the points in place. ScanAttributes registers the output
 * attribute and the heading attribute in the shared attribute summary dictionary. Process reads
 * the six arguments by position. For each matched point it builds an axis-aligned rectangle
 * centred on the origin, rotates it by the heading, converts the corners to WGS84 relative to the
 * point, and copies the point's attributes onto the new polygon. The polygons for a cell are added
 * to that cell only after all its points are handled.
 */
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Interfaces.Events;
using EvviRex.Utils;

// ReSharper disable once CheckNamespace
namespace EvviRex.scenProc.Steps;

/// <summary>
/// Generate polygons from point features.
/// </summary>
public class PointToPolygon : ProcStep
{
    #region Constructor, finalizer and private fields

    /// <summary>
    /// Initializes a new instance of the ProcStep class.
    /// </summary>
    public PointToPolygon() : base("PointToPolygon", "Create polygons from point features.",
        [6], SplitGridRequirement.None, ProcStepStatus.Normal, "None")
    {
        // The definitions are added in the order Process reads them, so filter is arguments[0]
        // through value at arguments[5]; reordering them shifts every index used below.
        AddArgumentDefinition(StepArgumentType.Filter, "filter",
            "Filter to select features to create polygons from.");
        AddArgumentDefinition(StepArgumentType.String2, "len;wid", "Length and width of the polygons to create. It will first be checked if an attribute with this name exists, if so that is used, else the value entered is parsed");
        AddArgumentDefinition(StepArgumentType.String, "hdgAttribute", "Name of the attribute that contains the heading. If the attribute does not exist the entered text will be used as heading value.");
        AddArgumentDefinition(StepArgumentType.Number, "hdgOffset", "The heading offset in degrees to apply.");
        AddArgumentDefinition(StepArgumentType.AttributeCategory, "type;attribute", "Name for the attribute to add.");
        AddArgumentDefinition(StepArgumentType.String, "value", "Value for the attribute to add.");
    }

    #endregion

    #region IProcStep Members

    public override void ScanAttributes(string[] arguments, bool quick)
    {
        // The dictionary is a process-wide singleton, so entries added here stay for every later
        // step.
        var attributeSummaryDict = AttributeSummaryDictionary.Instance.Dictionary;

        // Add output attribute to the summary dictionary
        var name = Attributes.GetCategoryName(arguments[4]);
        var type = Attributes.GetCategoryAttributeType(arguments[4]);
        var value = arguments[5];
        // Only the first scan of an attribute name creates its summary; later scans reuse it, and
        // the value is added in both cases.
        if (attributeSummaryDict.ContainsKey(name) == false)
        {
            attributeSummaryDict.Add(name,
                new AttributeSummary(name, type));
        }
        attributeSummaryDict[name].AddValue(value);

        // Add hdg attribute to the summary dictionary
        var hdgAttr = arguments[2];
        // The heading attribute is registered as Double but is given no value, unlike the output
        // attribute.
        if (attributeSummaryDict.ContainsKey(hdgAttr) == false)
        {
            attributeSummaryDict.Add(hdgAttr,
                new AttributeSummary(hdgAttr, AttributeType.Double));
        }
    }
    /// <summary>
    /// Process a the cells in the specified list of cells using
    /// the argument values specified
    /// </summary>
    /// <param name="cells">List with GridCell instances to process</param>
    /// <param name="arguments">The argument values needed by the step</param>
    public override void Process(List<GridCell> cells, string[] arguments)
    {
        var filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POINT");
        // The argument must hold two parts separated by ';'. A value without ';' makes sizeArg[1]
        // throw.
        var sizeArg = arguments[1].Split(';');
        var sizeXArg = sizeArg[0];
        var sizeYArg = sizeArg[1];
        var hdgAttr = arguments[2];
        var hdgOffset = Converter.ToDouble(arguments[3]);
        var name = Attributes.GetCategoryName(arguments[4]);
        var type = Attributes.GetCategoryAttributeType(arguments[4]);
        var value = arguments[5];

        RaiseEventLogMessage($"Creating polygons from points with filter {filter}...",EventLogLevel.Information);

        // Iterate over the grid cells
        var numCell = cells.Count;
        var curIter = 0;
        var numPoly = 0;
        var filterEval = new FilterEvaluator(filter);
        foreach (var cell in cells)
        {
            RaiseProgressMessage(Convert.ToDouble(curIter) / Convert.ToDouble(numCell),"Points to polygons");
            var pointList = cell.FilteredFeatures(filterEval);
            var newList = new List<BaseFeature>();
            foreach (var feat in pointList)
            {
                // Following the argument description, each of len, wid and the heading can name an
                // attribute of the feature or be a literal number, so the size can differ from
                // point to point.
                var sizeX = feat.GetAttributeOrParseAsDouble(sizeXArg);
                var sizeY = feat.GetAttributeOrParseAsDouble(sizeYArg);
                // The offset is added after the lookup, so a heading of 90 with an offset of -90
                // gives 0. That sum is also what FPOLYHDG stores.
                var hdg = feat.GetAttributeOrParseAsDouble(hdgAttr) + hdgOffset;
                // The corners run (-x/2, +y/2), (+x/2, +y/2), (+x/2, -y/2), (-x/2, -y/2). For len
                // 10 and wid 4 this gives (-5,2), (5,2), (5,-2), (-5,-2), with len along X and wid
                // along Y.
                var v0 = new Vertex(-0.5*sizeX, 0.5*sizeY, 0);
                var v1 = new Vertex(0.5*sizeX, 0.5*sizeY, 0);
                var v2 = new Vertex(0.5*sizeX, -0.5*sizeY, 0);
                var v3 = new Vertex(-0.5*sizeX, -0.5*sizeY, 0);
                var poly = new Polygon();
                poly.AddVertex(v0);
                poly.AddVertex(v1);
                poly.AddVertex(v2);
                poly.AddVertex(v3);
                // The rectangle is rotated by the negated heading about the origin before it is
                // placed.
                poly = poly.Rotate(-hdg);
                var converter = new CoordinateConverter();
                // The point's first vertex is the reference origin, so the local corner offsets
                // become lat/long around the point.
                var refPoint = feat.GetVertex(0);
                var coorList = new List<Vector3D>();
                for (var i = 0; i < 5; i++)
                {
                    coorList.Add(converter.FlatEarthXYZtoLatLongWGS84(poly.GetVertex(i).Coor, refPoint));
                }

                var newFeat = new PolygonFeature(coorList);
                // The point's attributes are copied first. The attributes added after this can
                // then set their own values on top of the copied ones.
                feat.CopyAttributesTo(newFeat);
                newFeat.AddAttribute(name, value, type, false);
                newFeat.AddAttribute("FISMINAREA", 1);
                newFeat.AddAttribute("FPOLYLEN", sizeX);
                newFeat.AddAttribute("FPOLYWID", sizeY);
                newFeat.AddAttribute("FPOLYHDG", hdg);
                newList.Add(newFeat);
                numPoly++;
            }

            // The source points are not removed, so the cell holds both the points and their new
            // polygons.
            cell.Features.AddRange(newList);
            curIter++;
        }
        RaiseEventLogMessage($"Created {numPoly} polygon features", EventLogLevel.Information);
    }


    #endregion
}
