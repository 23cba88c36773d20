/*
 * Turns polygon features in each grid cell into AGN generic building objects in that cell's
 * autogen tile. Process reads positional arguments: a filter, a GUID list, optional ratio options
 * and an optional roof attribute. It filters each cell's features in parallel and lets
 * GetBuildingPolygons pick the candidates using the ratio settings. Each candidate's FLENGTH,
 * FWIDTH and FHEADING become a position, direction and size relative to the cell's level-15
 * terrain tile, and AddAGNBuilding stores them on a new building. The counts of created buildings
 * and GUID fallbacks are logged after all cells finish.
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
    /// Step to create AGN generic buildings from polygon features with a minimum width and length.
    /// </summary>
    public class CreateAGNGenBuild : BuildingStep
    {
        #region Contructor
        public CreateAGNGenBuild() : base("Create AGN generic buildings from the selected features.", new int[] { 2, 3, 4 }, SplitGridRequirement.After)
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to create the autogen buildings from.");
            AddArgumentDefinition(StepArgumentType.RoofGUID, "roofGuid", "GUID of the roof for the buildings.");
            AddArgumentDefinition(StepArgumentType.BuildingOptions, "options", "Optional options. MAXRATIO maximum ratio between length and width of building. Buildings outside of this ratio will be split into multiple buidlings.");
            AddArgumentDefinition(StepArgumentType.String, "roofAttr", "Optional, the attribute that contins the GUID for the roof of the buildings. The roofGuid is used as fallback when the feature doesn't have this attribute.");
        }
        #endregion
        #region Public Methods
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            #region Parameters 
            int createdAutogen = 0;
            int fallbackCount = 0;
            string selection = arguments[0];
            // The FWIDTH>1 and FLENGTH>1 conditions are passed along with the POLYGON type when
            // the filter is limited.
            selection = FilterEvaluator.LimitFilterToFeatureType(selection, "POLYGON", "FWIDTH>1", "FLENGTH>1");
            // Split up the guids into list
            string[] parts = arguments[1].Split(';');
            // Each ;-separated part becomes one GUID, so a single part gives a one-entry list that
            // later needs no random pick.
            List<Guid> roofGuids = new List<Guid>();
            foreach (var p in parts)
            {
                roofGuids.Add(GUIDConverter.ParseGuid(p));
            }
            bool doMaxRatio = false;
            double maxRatio = 0;
            // Optional arguments are positional, so a roof attribute at index 3 can only be given
            // when options are also given at index 2.
            if (arguments.Length > 2) // Parse optional arguments
            {
                ParseMaxRatio(arguments[2], out doMaxRatio, out maxRatio);
            }
            bool useAttr = false;
            string roofAttr = string.Empty;
            if (arguments.Length > 3) // Parse optional attribute
            {
                useAttr = true;
                roofAttr = arguments[3];
            }
            RaiseEventLogMessage($"Creating autogen generic buildings with filter {selection}...", EventLogLevel.Notice);
            RaiseProgressMessage(0, "Creating AGNGenBuild");
            #endregion
            #region Process
            int numCells = cells.Count;
            int curCell = 0;
            FilterEvaluator filterEval = new FilterEvaluator(selection, FilterEvaluator.FilterObjectType.Feature);
            Parallel.ForEach(cells, (cell) =>
            {
                List<BaseFeature> features = cell.FilteredFeatures(filterEval);
                // Only the returned candidates become buildings, so the ratio options act here,
                // before any position or size is computed.
                List<BaseFeature> buildingCandidates = GetBuildingPolygons(features, doMaxRatio, maxRatio);
                if (buildingCandidates.Count > 0)
                {
                    TerrainLOD lod = TerrainLOD.GetFromCenterCoordinate(cell.Extends.Center, 15);
                    foreach (var pol in buildingCandidates)
                    {
                        // Each building is anchored on the center of the bounding box of the
                        // feature's minimum-area polygon, and its y value is treated as degrees in
                        // the cosine below.
                        Vector3d gpsPosToSet = pol.GetMinimumAreaPolygon().GetBoundingBox().Center;
                        double length = pol.GetSpecialAttributes("FLENGTH").DoubleValue(0);
                        double width = pol.GetSpecialAttributes("FWIDTH").DoubleValue(0);
                        double headingRad = pol.GetSpecialAttributes("FHEADING").DoubleValue(0) * Math.PI / 180;
                        // The heading is negated before sin and cos: heading 0 gives direction (0,
                        // 1, 0), and heading 90 gives (-1, 0, 0).
                        Vector3d direction = new Vector3d(Math.Sin(-headingRad), Math.Cos(-headingRad), 0);
                        Vector3d up = direction.Cross(Vector3d.Up);
                        // Length is divided by 1627.73 times the cosine of y, and width by 1220.8.
                        // At y = 0, a feature 16.2773 long and 12.208 wide gives a size of (0.01,
                        // 0.01, 0).
                        Vector3d size = new Vector3d(length / (1627.73 * Math.Cos(gpsPosToSet.y * Math.PI / 180)), width / 1220.8, 0);
                        // The local center is moved back by half of size.x along up and half of
                        // size.y along direction, so the stored position is a corner of the
                        // footprint, not its center.
                        Vector3d posToSet = lod.ToLocalCoordinatesCenter(gpsPosToSet) - 0.5 * size.x * up - 0.5 * size.y * direction;
                        Guid roofGuid;
                        // The attribute value is turned into text and parsed as a GUID, which
                        // takes precedence over the roofGuid list.
                        if (useAttr && pol.HasAttribute(roofAttr))
                        {
                            roofGuid = new Guid(Convert.ToString(pol.GetAttribute(roofAttr)));
                        }
                        else
                        {
                            // A feature without the attribute counts as a fallback only when an
                            // attribute name was actually supplied.
                            if (useAttr)
                            {
                                fallbackCount++;
                            }
                            int index = 0;
                            if (roofGuids.Count > 1)
                            {
                                // Next(0, Count) excludes Count, so the random index always lies
                                // inside the list.
                                index = RandomHelper.Instance.Next(0, roofGuids.Count);
                            }
                            roofGuid = roofGuids[index];
                        }
                        // The up vector, not direction, is passed as the building's direction.
                        AddAGNBuilding(cell, roofGuid, posToSet, up, size);
                        Interlocked.Increment(ref createdAutogen);
                    }
                }
                // Progress is curCell divided by the cell count, read before curCell is
                // incremented, so the first report from a cell is 0.
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating AGNGenBuild");
                curCell++;
            });
            #endregion
            #region End
            RaiseEventLogMessage($"Created {createdAutogen} autogen objects", EventLogLevel.Notice);
            if (fallbackCount > 0)
            {
                // The warning appears only when an attribute was requested and at least one
                // feature lacked it.
                RaiseEventLogMessage($"For {fallbackCount} features reverted to default GUID instead of attribute", EventLogLevel.Warning);
            }
            #endregion
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Creates a generic building and adds it to the cell's autogen tile before setting its
        /// GUID, position, the given direction vector and the size as Offset.
        /// </summary>
        private void AddAGNBuilding(GridCell cell, Guid guid, Vector3d pos, Vector3d dir, Vector3d size)
        {
            AGNGenericBuilding building = new AGNGenericBuilding();
            cell.AutogenTile.AddObject(building);
            building.GUID = guid;
            building.Position = pos;
            building.Direction = dir;
            building.Offset = size;
        }
        #endregion
    }
}
