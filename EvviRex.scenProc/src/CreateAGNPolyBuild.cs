/*
 * Turns filtered polygon features into polygonal autogen buildings of one GUID, extruded by the
 * given width. Process reads the filter, GUID and width, and notes whether a fourth argument is
 * present. It then handles cells in parallel: each polygon feature is made counter-clockwise and
 * its vertices are copied into local coordinates of the terrain LOD tile at the cell center.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using EvviRex.ObjectModel3D;
using EvviRex.Autogen;
using EvviRex.Coordinates;
using EvviRex.Utils;
using EvviRex.Interfaces;

namespace EvviRex.scenProc
{
    class CreateAGNPolyBuild : ProcStep
    {
        public override string Name()
        {
            return "CREATEAGNPOLYBUILD";
        }

        public override string SampleLine()
        {
            return "CREATEAGNPOLYBUILD|filter|buildingGuid|extrusionWidth|open";
        }

        public override string DescriptionText()
        {
            return "Create polygonal autogen buildings for all features that"+System.Environment.NewLine+
                   "match the given filter. The type of building is specified"+System.Environment.NewLine+
                   "by buildingGuid. The extrusion width is specified as a"+System.Environment.NewLine+
                   "ratio of the width of the autogen LOD tile. If a forth"+System.Environment.NewLine+
                   "argument is given then the polygnal buildings are not"+System.Environment.NewLine+
                   "closed, else they are asuumed to be closed";
        }

        public override ProcStepStatus Status()
        {
            return ProcStepStatus.Normal;
        }

        public override String DepricatedReplacedBy()
        {
            return string.Empty;
        }

        public override void Clean()
        {
        }


        /// <summary>
        /// Three arguments are required; the fourth is optional.
        /// </summary>
        public override int MinimumAttributes()
        {
            return 3;
        }

        public override int MaximumAttributes()
        {
            return 4;
        }

        public override SplitGridRequirement GetSplitGridRequirement()
        {
            return SplitGridRequirement.After;
        }

        /// <summary>
        /// Only the presence of the fourth argument matters, so it accepts any value.
        /// </summary>
        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0:
                    return AttributeType.Filter;
                case 1:
                    return AttributeType.PolyBuildingGUID;
                case 2:
                    return AttributeType.Number;
                case 3:
                    return AttributeType.Any;
                default:
                    return AttributeType.None;
            }
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[0];
            Guid buildGuid = ParseGuid(arguments[1]);
            double width = Converter.ToDouble(arguments[2]);
            // Any fourth argument, whatever its text, makes the buildings open; with three
            // arguments they are closed.
            bool closed = arguments.Length < 4;

            RaiseEventLogMessage(String.Format("Creating autogen polygon vegetation with filter {0}...", filter), EventLogLevel.Info);
            int numCells = cells.Count;
            int curCell = 0;
            int createdAutogen = 0;
            Parallel.ForEach(cells, (cell) =>
            {
                // Features matching the filter that are not polygons are skipped further on, and
                // each skipped one creates no building.
                List<BaseFeature> features = cell.FilteredFeatures(filter);
                                
                if (features.Count > 0)
                {
                    TerrainLOD lod = TerrainLOD.GetFromCoordinate(cell.Extends.Center);

                    foreach (BaseFeature bf in features)
                    {
                        // Features that are not a PolygonFeature are skipped; a polygon's winding is
                        // made counter-clockwise in place before vertices are copied.
                        PolygonFeature pf = bf as PolygonFeature;
                        if (pf == null)
                        {
                            continue;
                        }
                        pf.EnsureCCW();

                        AGNPolyBuilding building = new AGNPolyBuilding();
                        cell.AutogenTile.AddObject(building);
                        building.GUID = buildGuid;
                        building.Closed = closed;
                        building.ExtrusionDepth = width;
                        createdAutogen++;
                        // A closed outline runs one index past NumberOfVertices. A 4-vertex
                        // polygon therefore adds 5 local vertices, the last one read via
                        // GetVertex(4).
                        int extra = (closed == true) ? 1 : 0;
                        for (int i = 0; i < (bf.NumberOfVertices() + extra); i++)
                        {
                            Vector3d v = bf.GetVertex(i);
                            // This uses ToLocalCoordinates, not the Center variant that the
                            // rectangular steps use for positions.
                            Vector3d local = lod.ToLocalCoordinates(v);
                            building.AddVertex(local);
                        }
                    }
                }

                // Progress is curCell / numCells, read before the increment.
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating AGNPolyBuild");
                curCell++;
            });
            RaiseEventLogMessage(String.Format("Created {0} autogen objects", createdAutogen), EventLogLevel.Info);
        }
    }
}
