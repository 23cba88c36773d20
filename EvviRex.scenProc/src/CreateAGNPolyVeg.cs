/*
 * Creates one polygon vegetation autogen object of a given GUID for each feature matching the
 * filter. Cells are handled in parallel, and each feature's vertices are copied into local
 * coordinates of the terrain LOD tile at the cell center.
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
    class CreateAGNPolyVeg : ProcStep
    {
        public override string Name()
        {
            return "CREATEAGNPOLYVEG";
        }

        public override string SampleLine()
        {
            return "CREATEAGNPOLYVEG|filter|vegGuid";
        }

        public override string DescriptionText()
        {
            return "Create polygonal vegetation autogen for all features that"+System.Environment.NewLine+
                   "match the given filter. The type of vegetation is specified"+System.Environment.NewLine+
                   "by vegGuid.";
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
        /// The filter and vegetation GUID are both required.
        /// </summary>
        public override int MinimumAttributes()
        {
            return 2;
        }

        public override int MaximumAttributes()
        {
            return 2;
        }

        public override SplitGridRequirement GetSplitGridRequirement()
        {
            return SplitGridRequirement.After;
        }

        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0:
                    return AttributeType.Filter;
                case 1:
                    return AttributeType.VegetationGUID;
                default:
                    return AttributeType.None;
            }
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[0];
            Guid vegGuid = ParseGuid(arguments[1]);

            RaiseEventLogMessage(String.Format("Creating autogen polygon vegetation with filter {0}...", filter), EventLogLevel.Info);
            int numCells = cells.Count;
            int curCell = 0;
            int createdAutogen = 0;
            Parallel.ForEach(cells, (cell) =>
            {
                // No geometry type check is made here, so every matching feature yields one
                // object.
                List<BaseFeature> features = cell.FilteredFeatures(filter);
                                
                if (features.Count > 0)
                {
                    // One LOD tile, chosen from the cell center, converts the vertices of all
                    // features in the cell.
                    TerrainLOD lod = TerrainLOD.GetFromCoordinate(cell.Extends.Center);

                    foreach (BaseFeature bf in features)
                    {
                        AGNPolyVegetation polyVeg = new AGNPolyVegetation();
                        cell.AutogenTile.AddObject(polyVeg);
                        polyVeg.GUID = vegGuid;
                        createdAutogen++;

                        // The loop always reads one index past NumberOfVertices, so a 4-vertex
                        // feature adds 5 local vertices, the last via GetVertex(4). In this step
                        // that does not depend on any closed flag.
                        for (int i = 0; i < (bf.NumberOfVertices()+1); i++)
                        {
                            Vector3d v = bf.GetVertex(i);
                            Vector3d local = lod.ToLocalCoordinates(v);
                            polyVeg.AddVertex(local);
                        }
                    }
                }

                // The fraction is taken before curCell is incremented, so it starts at 0.
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating AGNPolyVeg");
                curCell++;
            });
            RaiseEventLogMessage(String.Format("Created {0} autogen objects", createdAutogen), EventLogLevel.Info);
        }
    }
}
