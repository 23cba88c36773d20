/*
 * Builds one closed AGN polygonal building for each filtered polygon feature, in the autogen tile
 * of that feature's grid cell. Arguments are positional: a filter, a ;-separated GUID list, an
 * extrusion width, and an optional attribute that holds a per-feature GUID. Cells are processed in
 * parallel. Each feature's vertices are made counterclockwise and converted into the local
 * coordinates of the cell's level-15 terrain tile. Created buildings and GUID fallbacks are
 * counted and logged at the end.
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
    /// Create autogen polygon building objects from the selected polygon features.
    /// </summary>
    class CreateAGNPolyBuild : ProcStep
    {
        #region Constructor
        public CreateAGNPolyBuild() : base("Create AGN polygonal buildings from the selected features.", new int[] { 3, 4 }, SplitGridRequirement.After)
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select the features to create polygonal buildings from.");
            AddArgumentDefinition(StepArgumentType.PolyBuildingGUID, "buildGuid", "The GUID of the polygonal building type to use.");
            AddArgumentDefinition(StepArgumentType.Number, "extrusionWidth", "The extrusion width as a ratio of the autogen tile width.");
            AddArgumentDefinition(StepArgumentType.String, "buildAttr", "Optional, the attribute that contins the GUID for the polygonal building type. The buildGuid is used as fallback when the feature doesn't have this attribute.");
        }
        #endregion
        #region Public Methods
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            #region Parse Parameters
            string selection = arguments[0];
            // Only the POLYGON type is added to the filter, which matters because each feature is
            // later treated as a PolygonFeature.
            selection = FilterEvaluator.LimitFilterToFeatureType(selection, "POLYGON");
            // Split up the guids into list
            string[] parts = arguments[1].Split(';');
            // Each ;-separated part is parsed into one GUID, and one of them is used whenever the
            // attribute gives none.
            List<Guid> buildGuids = new List<Guid>();
            foreach (var p in parts)
            {
                buildGuids.Add(GUIDConverter.ParseGuid(p));
            }
            // The third argument becomes the ExtrusionDepth of every building this step creates,
            // with no per-feature variation.
            double width = Converter.ToDouble(arguments[2], 0);
            bool useAttr = false;
            string buildAttr = string.Empty;
            // The attribute name is the fourth argument, and giving it turns on the lookup for
            // every feature.
            if (arguments.Length > 3)
            {
                useAttr = true;
                buildAttr = arguments[3];
            }
            RaiseEventLogMessage($"Creating autogen polygon building with filter {selection}...", EventLogLevel.Notice);
            #endregion
            #region Process
            int numCells = cells.Count;
            int curCell = 0;
            int createdAutogen = 0;
            int fallbackCount = 0;
            FilterEvaluator filterEval = new FilterEvaluator(selection, FilterEvaluator.FilterObjectType.Feature);
            Parallel.ForEach(cells, (cell) =>
            {
                List<BaseFeature> features = cell.FilteredFeatures(filterEval);
                if (features.Count > 0)
                {
                    TerrainLOD lod = TerrainLOD.GetFromCenterCoordinate(cell.Extends.Center, 15);
                    foreach (var f in features)
                    {
                        (f as PolygonFeature).EnsureCCW();
                        // Vertex order is made counterclockwise before the building is created, so
                        // the vertices copied below follow that order.
                        AGNPolyBuilding b = new AGNPolyBuilding();
                        cell.AutogenTile.AddObject(b);

                        // Set GUID
                        if (useAttr && f.HasAttribute(buildAttr))
                        {
                            // The attribute value is turned into text and parsed as a GUID, and it
                            // takes precedence over the buildGuid list.
                            b.GUID = new Guid(Convert.ToString(f.GetAttribute(buildAttr)));
                        }
                        else
                        {
                            if (useAttr)
                            {
                                // A feature counts as a fallback only when an attribute name was
                                // supplied but the feature lacks it.
                                fallbackCount++;
                            }
                            int index = 0;
                            if (buildGuids.Count > 1)
                            {
                                // Next(0, Count) excludes Count, so the random index is always
                                // valid for the list.
                                index = RandomHelper.Instance.Next(0, buildGuids.Count);
                            }
                            b.GUID = buildGuids[index];
                        }

                        // Every building is marked closed and gets the same extrusion depth from
                        // the arguments.
                        b.Closed = true;
                        b.ExtrusionDepth = width;
                        Interlocked.Increment(ref createdAutogen);
                        for (int i = 0; i < f.NumberOfVertices(-1) + 1; i++) // +1 to also include the last point and close the polygon in the autogen file
                        {
                            Vector3d ep = f.GetVertex(i, -1);
                            // Vertices use ToLocalCoordinates directly, not the centered variant
                            // the point-placed steps use, so every vertex is converted.
                            Vector3d cp = lod.ToLocalCoordinates(ep);
                            b.AddVertex(cp);
                        }
                    }
                }
                // Progress is curCell over the cell count, read before curCell is incremented.
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating AGNPolyBuild");
                curCell++;
            });
            #endregion
            #region End
            // The created count rises once per building, not per vertex.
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
