/*
 * Creates one autogen row house per selected polygon feature and adds it to the autogen tile of
 * the feature's grid cell. Cells are handled in parallel. Each feature's length, width and heading
 * special attributes become a tile-local position, direction and size, using the same arithmetic
 * as the library object step. An Interlocked counter gives the total logged at the end.
 */
using EvviRex.Autogen;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using System.Threading;

namespace EvviRex.scenProc.Steps;

internal class CreateAgnRowHouse : ProcStep
{
    public CreateAgnRowHouse() : base("CreateAGNRowHouse", "Create AGN row houses from the selected features.",
        [1], SplitGridRequirement.After, ProcStepStatus.Normal, "None")
    {
        AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the features to create row houses from.");
    }

    public override void Process(List<GridCell> cells, string[] arguments)
    {
        // Besides the polygon type, the filter also requires FWIDTH>1 and FLENGTH>1, so features
        // at or below 1 in either dimension are not turned into row houses.
        var filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POLYGON", "FWIDTH>1", "FLENGTH>1");
        var createdAutogen = 0;
        RaiseEventLogMessage($"Creating autogen row houses with filter {filter}...", EventLogLevel.Information);
        RaiseProgressMessage(0, "Creating autogen rowhouses");
        var numCells = cells.Count;
        var curCell = 0;
        var filterEval = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Feature);
        Parallel.ForEach(cells, cell =>
        {
            var features = cell.FilteredFeatures(filterEval);
            if (features.Count > 0)
            {
                var cellLod = TerrainLod.GetFromCenterCoordinate(cell.Extends.Center);
                foreach (var feature in features)
                {
                    var pos = feature.GetMinimumAreaPolygon().GetBoundingBox().Center;
                    var height = feature.GetSpecialAttributes("FLENGTH").DoubleValue();
                    var width = feature.GetSpecialAttributes("FWIDTH").DoubleValue();
                    var heading = feature.GetSpecialAttributes("FHEADING").DoubleValue() * Math.PI / 180.0;
                    var front = new EvviRex.Geometry.Vector3D(Math.Sin(-heading), Math.Cos(-heading), 0);
                    var right = front.Cross(EvviRex.Geometry.Vector3D.Up);
                    // Length is divided by 1627.73 times the cosine of pos.Y in degrees, and width
                    // by 1220.8. At pos.Y 0, a length of 50 gives about 0.0307.
                    var size = new EvviRex.Geometry.Vector3D(height / (1627.73 * Math.Cos(pos.Y * Math.PI / 180.0)), width / 1220.8, 0);
                    // The position backs off from the local centre by half the size along right
                    // and front, and Direction stores right.
                    var target = cellLod.ToLocalCoordinatesCenter(pos) - 0.5 * size.X * right - 0.5 * size.Y * front;
                    var rowHouse = new AgnRowHouse();
                    rowHouse.Position = target;
                    rowHouse.Direction = right;
                    rowHouse.Offset = size;
                    cell.AutogenTile.AddObject(rowHouse);
                    Interlocked.Increment(ref createdAutogen);
                }
            }

            RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating autogen rowhouses");
            curCell++;
        });
        RaiseEventLogMessage($"Created {createdAutogen} rowhouse objects", EventLogLevel.Information);
    }
}
