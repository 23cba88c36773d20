/*
 * Creates rectangular vegetation autogen that covers each filtered feature's bounding box. Process
 * optionally parses a vegetation GUID, then handles cells in parallel. Each rectangle is
 * positioned at its box's min corner in local coordinates of the cell's terrain LOD tile, and its
 * size is set as a fraction of the LOD tile size. Any feature matching the filter gets a
 * rectangle, whatever its geometry.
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
    class CreateAGNRectVeg : ProcStep
    {
        public override string Name()
        {
            return "CREATEAGNRECTVEG";
        }

        public override string SampleLine()
        {
            return "CREATEAGNRECTVEG|filter|vegGuid";
        }

        public override string DescriptionText()
        {
            return "Create rectangular vegetation autogen for all features that"+System.Environment.NewLine+
                   "match the given filter. The type of vegetation is specified"+System.Environment.NewLine+
                   "by vegGuid. The rectangle will fit the entire bounding box"+System.Environment.NewLine+
                   "of the feature. If no GUID is given FS2004 style rectangular"+System.Environment.NewLine+
                   "vegetation is created";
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
        /// Only the filter is required; the GUID is optional.
        /// </summary>
        public override int MinimumAttributes()
        {
            return 1;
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
            // The GUID is parsed only when exactly two arguments are given; with one argument,
            // Guid.Empty is stored on every object.
            bool hasGuid = arguments.Length == 2;
            Guid vegGuid = Guid.Empty;
            if (hasGuid)
            {
                vegGuid = ParseGuid(arguments[1]);
            }

            RaiseEventLogMessage(String.Format("Creating autogen rectangular vegetation with filter {0}...", filter), EventLogLevel.Info);
            int numCells = cells.Count;
            int curCell = 0;
            int createdAutogen = 0;
            Parallel.ForEach(cells, (cell) =>
            {
                List<BaseFeature> features = cell.FilteredFeatures(filter);
                                
                if (features.Count > 0)
                {
                    TerrainLOD lod = TerrainLOD.GetFromCoordinate(cell.Extends.Center);

                    foreach (BaseFeature bf in features)
                    {
                        BoundingBox bb = bf.GetBoundingBox();
                        Vector3d bbLWH = bb.max - bb.min;
                        // A box is widened only when both extents are zero, as for a single point.
                        // Each side then moves out by 0.00001, making the box 0.00002 across. A
                        // box that is flat in only one direction keeps its zero extent.
                        if (bbLWH.x == 0.0 && bbLWH.y == 0.0)
                        {
                            bb.min.x = bb.min.x - 0.00001;
                            bb.min.y = bb.min.y - 0.00001;
                            bb.max.x = bb.max.x + 0.00001;
                            bb.max.y = bb.max.y + 0.00001;
                            bbLWH = bb.max - bb.min;
                        }                      
                        
                        AGNRectangularVegetation polyVeg = new AGNRectangularVegetation();
                        cell.AutogenTile.AddObject(polyVeg);
                        createdAutogen++;
                        polyVeg.GUID = vegGuid;
                        // The position is the min corner of the box passed through
                        // ToLocalCoordinatesCenter, not the box center.
                        polyVeg.Position = lod.ToLocalCoordinatesCenter(bb.min);
                        // The size is given as a fraction of the tile, with Y negated. For
                        // example, a box half as wide and a quarter as tall as the tile gives
                        // (0.5, -0.25, 0).
                        polyVeg.Offset = new Vector3d(bbLWH.x/lod.Size.x, -bbLWH.y/lod.Size.y, 0);
                    }
                }

                // Progress is curCell / numCells, read before the increment.
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Creating AGNRectVeg");
                curCell++;
            });
            RaiseEventLogMessage(String.Format("Created {0} autogen objects", createdAutogen), EventLogLevel.Info);
        }
    }
}
