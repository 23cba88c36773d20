/*
 * Turns each selected polygon feature into one autogen library object in its grid cell's autogen
 * tile. Process parses the GUID list and the optional attribute name once, then handles the cells
 * in parallel. For every feature it derives a centre, a size and a heading, turns them into a
 * tile-local position, direction and offset, and picks a GUID from the feature attribute or from
 * the list. Two counters shared across threads are updated with Interlocked and feed the summary
 * and the fallback warning logged after the loop.
 */
using EvviRex.Geometry;
using System.Collections.Concurrent;
using EvviRex.Autogen;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using System.Threading;

namespace EvviRex.scenProc.Steps;

internal class CreateAgnLibObject : ProcStep
{
    public CreateAgnLibObject() : base("CreateAGNLibObject", "Create AGN library objects from the selected features.", [2, 3],
        SplitGridRequirement.After, ProcStepStatus.Normal, "None")
    {
        AddArgumentDefinition(StepArgumentType.Filter, "filter",
            "Filter to select features to create the autogen library objects from.");
        AddArgumentDefinition(StepArgumentType.LibraryClassGUID, "classGuid", "GUID of the library object class to use.");
        AddArgumentDefinition(StepArgumentType.String, "classAttr",
            "Optional, the attribute that contins the GUID for the library object class. The classGuid is used as fallback when the feature doesn't have this attribute.");
    }

    public override void Process(List<GridCell> cells, string[] arguments)
    {
        // Prepare arguments
        var filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "POLYGON");
        // The GUID argument may list several GUIDs separated by ';'; each part is parsed, and a
        // feature that needs a fallback gets one of them at random.
        var libGuidStrs = arguments[1].Split(';');
        var libGuids = new List<Guid>();
        foreach (var libGuidStr in libGuidStrs)
        {
            libGuids.Add(GuidConverter.ParseGuid(libGuidStr));
        }

        bool useAttr = false;
        string libAttr = string.Empty;
        // A third argument turns on the attribute lookup; without it every object takes its GUID
        // from the list and no fallback is counted.
        if (arguments.Length > 2)
        {
            useAttr = true;
            libAttr = arguments[2];
        }

        int createdAutogen = 0;
        int fallbackCount = 0;

        // Execute
        RaiseEventLogMessage($"Creating autogen library objects with filter {filter}", EventLogLevel.Information);
        RaiseProgressMessage(0, "Creating autogen library objects");
        var numCells = cells.Count;
        var curCell = 0;
        var filterEval = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Feature);
        // Cells run concurrently, so createdAutogen and fallbackCount are incremented through
        // Interlocked.
        Parallel.ForEach(cells, cell =>
        {
            var features = cell.FilteredFeatures(filterEval);
            if (features.Count > 0)
            {
                var cellLod = TerrainLod.GetFromCenterCoordinate(cell.Extends.Center);
                foreach (var feature in features)
                {
                    // The placement centre is the bounding-box centre of the feature's minimum
                    // area polygon, not of the raw outline.
                    var pos = feature.GetMinimumAreaPolygon().GetBoundingBox().Center;
                    double height;
                    double width;
                    double heading;
                    // Features carrying FISMINAREA read length, width and heading from the
                    // FPOLYLEN, FPOLYWID and FPOLYHDG attributes; others use the FLENGTH, FWIDTH
                    // and FHEADING special attributes. Headings are in degrees and are converted
                    // to radians.
                    if (feature.HasAttribute("FISMINAREA"))
                    {
                        height = feature.GetAttribute("FPOLYLEN").DoubleValue();
                        width = feature.GetAttribute("FPOLYWID").DoubleValue();
                        heading = feature.GetAttribute("FPOLYHDG").DoubleValue() * Math.PI / 180.0;
                    }
                    else
                    {
                        height = feature.GetSpecialAttributes("FLENGTH").DoubleValue();
                        width = feature.GetSpecialAttributes("FWIDTH").DoubleValue();
                        heading = feature.GetSpecialAttributes("FHEADING").DoubleValue() * Math.PI / 180.0;
                    }

                    var front = new Vector3D(Math.Sin(-heading), Math.Cos(-heading), 0);
                    var right = front.Cross(Vector3D.Up);
                    // X divides the length by 1627.73 times the cosine of pos.Y in degrees, and Y
                    // divides the width by 1220.8. Example: length 100 at pos.Y 60 gives 100 /
                    // 813.865 ≈ 0.123, and width 100 gives ≈ 0.082.
                    var size = new Vector3D(height / (1627.73 * Math.Cos(pos.Y * Math.PI / 180.0)), width / 1220.8, 0);
                    // The position backs off from the local centre by half of each size component,
                    // along right and along front.
                    var target = cellLod.ToLocalCoordinatesCenter(pos) - 0.5 * size.X * right - 0.5 * size.Y * front;
                    var libObj = new AgnLibraryObject();
                    cell.AutogenTile.AddObject(libObj);
                    // An attribute value is used only if it parses as a GUID; a missing or
                    // unparsable value falls through to the list and counts as a fallback.
                    if (useAttr && feature.HasAttribute(libAttr) && Guid.TryParse(feature.GetAttribute(libAttr).StringValue(), out Guid attrGuid))
                    {
                        libObj.GUID = attrGuid;
                    }
                    else
                    {
                        if (useAttr) Interlocked.Increment(ref fallbackCount);
                        var libInd = 0;
                        // With a single GUID, index 0 is used and the random generator is not
                        // touched.
                        if (libGuids.Count > 1)
                        {
                            libInd = RandomHelper.Instance.Next(0, libGuids.Count);
                        }

                        libObj.GUID = libGuids[libInd];
                    }

                    libObj.Position = target;
                    libObj.Direction = right;
                    libObj.Offset = size;
                    Interlocked.Increment(ref createdAutogen);
                }
            }

            RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating autogen library objects");
            curCell++;
        });

        RaiseEventLogMessage($"Created {createdAutogen} autogen objects", EventLogLevel.Information);

        if (fallbackCount > 0)
        {
            RaiseEventLogMessage($"For {fallbackCount} features reverted to default GUID instead of attribute", EventLogLevel.Warning);
        }
    }
}
