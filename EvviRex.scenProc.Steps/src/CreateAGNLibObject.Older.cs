/*
 * Places one AGN library object for each filtered polygon feature in the autogen tile of that
 * feature's grid cell. Arguments are positional: a filter, a ;-separated list of class GUIDs, and
 * an optional attribute that holds a per-feature GUID. Cells are processed in parallel. Every
 * matching feature becomes an object, and its FLENGTH, FWIDTH and FHEADING give the size,
 * direction and corner position relative to the cell's level-15 terrain tile. Created objects and
 * GUID fallbacks are counted and logged at the end.
 */
using EvviRex.Autogen;
using EvviRex.FSUtils;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.scenProc.DataModel;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps
{
    /// <summary>
    /// Step to create AGN library objects from the selected polygon features.
    /// </summary>
    class CreateAGNLibObject : ProcStep
    {
        #region Constructor
        public CreateAGNLibObject() : base("Create AGN library objects from the selected features.", new int[] { 2, 3 }, SplitGridRequirement.After)
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to create the autogen library objects from.");
            AddArgumentDefinition(StepArgumentType.LibraryClassGUID, "classGuid", "GUID of the library object class to use.");
            AddArgumentDefinition(StepArgumentType.String, "classAttr", "Optional, the attribute that contins the GUID for the library object class. The classGuid is used as fallback when the feature doesn't have this attribute.");
        }
        #endregion
        #region Public Methods
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            #region Parameters
            string selection = arguments[0];
            // Only the POLYGON type is added to the filter, so features need no minimum width or
            // length to be used.
            selection = FilterEvaluator.LimitFilterToFeatureType(selection, "POLYGON");
            // Split up the guids into list
            string[] parts = arguments[1].Split(';');
            // Each ;-separated part of the second argument is parsed into one GUID, and one of
            // them is chosen for every feature that has no usable attribute.
            List<Guid> libGuids = new List<Guid>();
            foreach (var p in parts)
            {
                libGuids.Add(GUIDConverter.ParseGuid(p));
            }
            bool useAttr = false;
            string libAttr = string.Empty;
            // The attribute name is the third argument, and giving it switches on attribute lookup
            // for every feature.
            if (arguments.Length > 2)
            {
                useAttr = true;
                libAttr = arguments[2];
            }
            int createdAutogen = 0;
            int fallbackCount = 0;
            RaiseEventLogMessage($"Creating autogen library objects with filter {selection}", EventLogLevel.Notice);
            RaiseProgressMessage(0, "Creating autogen library objects");
            #endregion
            #region Process
            int numCells = cells.Count;
            int curCell = 0;
            FilterEvaluator filterEval = new FilterEvaluator(selection, FilterEvaluator.FilterObjectType.Feature);
            Parallel.ForEach(cells, (cell) =>
            {
                List<BaseFeature> features = cell.FilteredFeatures(filterEval);
                // Cells with no matching features skip the terrain tile lookup but still report
                // progress.
                if (features.Count > 0)
                {
                    TerrainLOD lod = TerrainLOD.GetFromCenterCoordinate(cell.Extends.Center, 15);
                    foreach (var f in features)
                    {
                        // The anchor is the center of the bounding box of the feature's
                        // minimum-area polygon, and its y value is used as degrees in the cosine
                        // for the size.
                        Vector3d gpsPosToSet = f.GetMinimumAreaPolygon().GetBoundingBox().Center;
                        double length = f.GetSpecialAttributes("FLENGTH").DoubleValue(0);
                        double width = f.GetSpecialAttributes("FWIDTH").DoubleValue(0);
                        double headingRad = f.GetSpecialAttributes("FHEADING").DoubleValue(0) * Math.PI / 180;
                        // A heading of 0 gives direction (0, 1, 0), and 90 gives (-1, 0, 0),
                        // because the angle is negated.
                        Vector3d direction = new Vector3d(Math.Sin(-headingRad), Math.Cos(-headingRad), 0);
                        Vector3d up = direction.Cross(Vector3d.Up);
                        // At y = 0, a feature 16.2773 long and 12.208 wide gives a size of (0.01,
                        // 0.01, 0), from length over 1627.73 times cos(y) and width over 1220.8.
                        Vector3d size = new Vector3d(length / (1627.73 * Math.Cos(gpsPosToSet.y * Math.PI / 180)), width / 1220.8, 0);
                        // Subtracting half the size along up and along direction moves the
                        // position from the footprint center to one corner.
                        Vector3d posToSet = lod.ToLocalCoordinatesCenter(gpsPosToSet) - 0.5 * size.x * up - 0.5 * size.y * direction;
                        AGNLibraryObject o = new AGNLibraryObject();
                        // The object is added to the tile first, and its fields are filled in
                        // afterwards on the same instance.
                        cell.AutogenTile.AddObject(o);

                        // Set GUID
                        if (useAttr && f.HasAttribute(libAttr))
                        {
                            // The attribute value is turned into text and parsed as a GUID, and it
                            // takes precedence over the classGuid list.
                            o.GUID = new Guid(Convert.ToString(f.GetAttribute(libAttr)));
                        }
                        else
                        {
                            if (useAttr)
                            {
                                // A feature counts as a fallback only when an attribute name was
                                // supplied but the feature does not carry it.
                                fallbackCount++;
                            }
                            int index = 0;
                            if (libGuids.Count > 1)
                            {
                                // Next(0, Count) excludes Count, so any list size above one yields
                                // a valid index.
                                index = RandomHelper.Instance.Next(0, libGuids.Count);
                            }
                            o.GUID = libGuids[index];
                        }

                        o.Position = posToSet;
                        // Direction receives the up vector, in the same way as in the generic
                        // building step.
                        o.Direction = up;
                        o.Offset = size;
                        Interlocked.Increment(ref createdAutogen);
                    }
                }
                // Progress is read from curCell before the increment, so it reports the fraction
                // of cells counted so far.
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating autogen library objects");
                curCell++;
            });
            #endregion
            #region End
            RaiseEventLogMessage($"Created {createdAutogen} autogen objects", EventLogLevel.Notice);
            if (fallbackCount > 0)
            {
                RaiseEventLogMessage($"For {fallbackCount} features reverted to default GUID instead of attribute", EventLogLevel.Warning);
            }
            #endregion
        }
        #endregion
    }
}
