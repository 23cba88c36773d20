/*
 * Converts each feature that passes a filter into a flat, possibly rotated rectangle, with one
 * surface GUID and priority for the whole run. The minimum-area polygon of a feature supplies the
 * geometry: the rectangle runs between the midpoints of two opposite sides and takes the length of
 * the other pair of sides as its width. Cells are processed in parallel, each rectangle is added
 * to its own cell's scenery, and the total is counted atomically.
 */
using EvviRex.Coordinates;
using EvviRex.Object.DataModel;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using Rectangle = EvviRex.Object.DataModel.Rectangle;

namespace EvviRex.scenProc.Steps;

public class CreateXmlRectangle : ProcStep
{
    public CreateXmlRectangle() : base(
        "CreateXMLRectangle",
        "Create XML rectangles from the selected features (for MSFS only).",
        [5],
        SplitGridRequirement.None,
        ProcStepStatus.Normal,
        "None")
    {
        AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the features to create an XML rectangle from.");
        AddArgumentDefinition(StepArgumentType.TerrainTextureGUID, "surface", "The GUID of the surface to apply to the rectangle.");
        AddArgumentDefinition(StepArgumentType.String, "alt", "The attribute that contains the altitude of the rectangle. When the attribute does not exist the value is parsed as altitude");
        AddArgumentDefinition(StepArgumentType.String, "falloff", "The attribute that contains the falloff of the rectangle. When the attribute does not exist the value is parsed as falloff");
        AddArgumentDefinition(StepArgumentType.Number, "priority", "The priority of the rectangle");
    }

    public override void Process(List<GridCell> cells, string[] arguments)
    {
        string filter = arguments[0];
        var surface = new Guid(arguments[1]);
        string altAttr = arguments[2];
        string falloffAttr = arguments[3];
        int priority = Convert.ToInt32(arguments[4]);
        int createdRectangles = 0;
        
        RaiseEventLogMessage($"Creating XML rectangles with filter {filter}...");
        var filterEval = new FilterEvaluator(filter);

        Parallel.ForEach(cells, cell =>
        {
            var filteredFeatures = cell.FilteredFeatures(filterEval);
            // A converter is created per cell, so parallel iterations do not share one instance.
            var converter = new CoordinateConverter();
            foreach (var feature in filteredFeatures)
            {
                var minPolygon = feature.GetMinimumAreaPolygon();
                var rectangle = new Rectangle();
                // The code needs at least four polygon vertices. Points 1 and 2 are the midpoints
                // of edges 0-1 and 2-3: for vertices (0,0), (0,2), (2,2), (2,0) they are (0,1) and
                // (2,1). The width is the length of edge 0-1 after conversion to flat-earth
                // coordinates, not in degrees.
                rectangle.Longitude1 = (minPolygon.Vertices[0].X + minPolygon.Vertices[1].X) / 2;
                rectangle.Latitude1 = (minPolygon.Vertices[0].Y + minPolygon.Vertices[1].Y) / 2;
                rectangle.Longitude2 = (minPolygon.Vertices[2].X + minPolygon.Vertices[3].X) / 2;
                rectangle.Latitude2 = (minPolygon.Vertices[2].Y + minPolygon.Vertices[3].Y) / 2;
                rectangle.Width = converter.LatLongWGS84toFlatEarthXYZ(minPolygon.Vertices[1], minPolygon.Vertices[0]).Length();
                rectangle.Altitude1 = feature.GetAttributeOrParseAsDouble(altAttr);
                // Both ends share one altitude, so the rectangle stays level.
                rectangle.Altitude2 = rectangle.Altitude1;
                rectangle.Falloff = feature.GetAttributeOrParseAsDouble(falloffAttr);
                rectangle.Surface = surface;
                rectangle.Priority = priority;
                cell.Scenery.AddItem(rectangle);
                Interlocked.Increment(ref createdRectangles);
            }
        });
        RaiseEventLogMessage($"Created {createdRectangles} XML rectangles");
    }
}
