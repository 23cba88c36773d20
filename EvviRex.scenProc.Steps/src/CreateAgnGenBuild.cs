/*
 * Places AGN generic building objects into each grid cell's autogen tile, built from polygons
 * picked by a filter. Process parses one or more roof GUIDs, an optional max ratio and an optional
 * roof attribute. It then handles cells in parallel: GetBuildingPolygons may split the polygons,
 * and each one's length, width, heading and bounding-box centre become a position, direction and
 * size in the cell's TerrainLod local coordinates. A roof GUID is chosen from the attribute or the
 * list, and AddAGNBuilding stores the object. Shared counters use Interlocked, and fallbacks
 * trigger a warning at the end.
 */
using EvviRex.Autogen;
using EvviRex.Geometry;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using EvviRex.Utils.FS;

namespace EvviRex.scenProc.Steps;

public class CreateAgnGenBuild : BuildingStep
{
    /// <summary>
    /// Options and roofAttr are optional: Process reads indexes 2 and 3 only when the array is long
    /// enough.
    /// </summary>
    public CreateAgnGenBuild() : base("CreateAGNGenBuild", "Create AGN generic buildings from the selected features.", [2, 3, 4], SplitGridRequirement.After)
    {
        AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to create the autogen buildings from.");
        AddArgumentDefinition(StepArgumentType.RoofGUID, "roofGuid", "GUID of the roof for the buildings.");
        AddArgumentDefinition(StepArgumentType.BuildingOptions, "options", "Optional options. MAXRATIO maximum ratio between length and width of building. Buildings outside of this ratio will be split into multiple buidlings.");
        AddArgumentDefinition(StepArgumentType.String, "roofAttr", "Optional, the attribute that contins the GUID for the roof of the buildings. The roofGuid is used as fallback when the feature doesn't have this attribute.");
    }

    public override void Process(List<GridCell> cells, string[] arguments)
    {
        int createdAutogen = 0;
        int fallbackCount = 0;
        // Only polygons with FWIDTH and FLENGTH both above 1 are selected.
        string filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POLYGON", "FWIDTH>1", "FLENGTH>1");
        // roofGuid may hold several GUIDs separated by ';', and each one is parsed into the list
        // used for random choice.
        string[] roofsStr = arguments[1].Split(';');
        var roofGuids = new List<Guid>();
        foreach (var roofStr in roofsStr)
        {
            roofGuids.Add(GuidConverter.ParseGuid(roofStr));
        }

        bool doMaxRatio = false;
        double maxRatio = 0;
        if (arguments.Length > 2)
        {
            ParseMaxRatio(arguments[2], out doMaxRatio, out maxRatio);
        }

        bool useAttr = false;
        string roofAttr = string.Empty;
        // Giving a fourth argument alone turns on the attribute lookup, whatever its value.
        if (arguments.Length > 3)
        {
            useAttr = true;
            roofAttr = arguments[3];
        }

        RaiseEventLogMessage($"Creating autogen generic buildings with filter {filter}...", Interfaces.Events.EventLogLevel.Information);
        RaiseProgressMessage(0, "Creating AGNGenBuild");

        int numCells = cells.Count;
        int curCell = 0;

        FilterEvaluator filterEval = new FilterEvaluator(filter);
        Parallel.ForEach(cells, cell =>
        {
            List<BaseFeature> bldgPolys = GetBuildingPolygons(cell.FilteredFeatures(filterEval), doMaxRatio, maxRatio);
            if (bldgPolys.Count > 0)
            {
                // The TerrainLod at level 15 for the cell centre is built only for cells that have
                // buildings.
                TerrainLod terLod = TerrainLod.GetFromCenterCoordinate(cell.Extends.Center, 15);

                foreach (BaseFeature poly in bldgPolys)
                {
                    Vector3D bbCenter = poly.GetMinimumAreaPolygon().GetBoundingBox().Center;

                    double length = poly.GetSpecialAttributes("FLENGTH").DoubleValue();
                    double width = poly.GetSpecialAttributes("FWIDTH").DoubleValue();
                    // Heading goes from degrees to radians; for example, 90 becomes π/2.
                    double heading = poly.GetSpecialAttributes("FHEADING").DoubleValue() * Math.PI / 180.0;

                    // Heading 0 gives direction (0, 1, 0), and heading 90 gives (-1, 0, 0).
                    Vector3D direction = new Vector3D(Math.Sin(-heading), Math.Cos(-heading), 0.0);
                    Vector3D up = direction.Cross(Vector3D.Up);
                    // Length is divided by 1627.73 times the cosine of the latitude, and width by
                    // 1220.8. For example, length 20 at latitude 0 gives about 0.0123, and at
                    // latitude 60 the cosine is 0.5, so X doubles to about 0.0246.
                    Vector3D offset = new Vector3D((length) / (1627.73 * Math.Cos(bbCenter.Y * Math.PI / 180.0)), (width) / 1220.8, 0);
                    // The stored position is the local bounding-box centre shifted back by half
                    // the size along both the up and direction axes.
                    Vector3D position = terLod.ToLocalCoordinatesCenter(bbCenter) - 0.5 * offset.X * up - 0.5 * offset.Y * direction;

                    Guid guid;
                    // The attribute GUID wins only when the lookup is on, the attribute exists and
                    // its text parses as a GUID. Otherwise the list is used.
                    if (useAttr && poly.HasAttribute(roofAttr) && Guid.TryParse(poly.GetAttribute(roofAttr).StringValue(), out Guid attrGuid))
                    {
                        guid = attrGuid;
                    }
                    else
                    {
                        // Fallbacks are counted only when an attribute was requested, so the
                        // warning below appears only in that mode.
                        if (useAttr)
                        {
                            Interlocked.Increment(ref fallbackCount);
                        }
                        int roofIndex = 0;
                        // With one GUID, the index stays 0 and no random number is drawn.
                        if (roofGuids.Count > 1)
                        {
                            roofIndex = RandomHelper.Instance.Next(0, roofGuids.Count);
                        }
                        guid = roofGuids[roofIndex];
                    }

                    // The up vector computed above is passed as the dir parameter, so it becomes
                    // the building's Direction, and offset becomes its Offset.
                    AddAGNBuilding(cell, guid, position, up, offset);
                    Interlocked.Increment(ref createdAutogen);
                }
            }

            RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating AGNGenBuild");

            curCell++;
        });
        RaiseEventLogMessage($"Created {createdAutogen} autogen objects", Interfaces.Events.EventLogLevel.Information);
        if (fallbackCount > 0)
        {
            RaiseEventLogMessage($"For {fallbackCount} features reverted to default GUID instead of attribute", Interfaces.Events.EventLogLevel.Warning);
        }
    }

    /// <summary>
    /// Adds a AgnGenericBuilding to the Autogen tile
    /// </summary>
    /// <param name="cell">The grid cell</param>
    /// <param name="guid">GUID of the roof</param>
    /// <param name="pos">Position of the building</param>
    /// <param name="dir">Direction of the building</param>
    /// <param name="size">Size of the building</param>
    private static void AddAGNBuilding(GridCell cell, Guid guid, Vector3D pos, Vector3D dir, Vector3D size)
    {
        AgnGenericBuilding bldg = new AgnGenericBuilding();
        // The building is added to the tile first and its fields are filled in afterwards, on the
        // same object.
        cell.AutogenTile.AddObject(bldg);
        bldg.GUID = guid;
        bldg.Position = pos;
        bldg.Direction = dir;
        bldg.Offset = size;

    }
}
