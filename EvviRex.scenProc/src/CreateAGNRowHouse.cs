/*
 * Creates row house autogen from filtered polygon features wider and longer than 1. Cells are
 * handled in parallel: each polygon's minimum-area rectangle is rotated by the lateral distortion
 * offset. Its first three corners are converted to local coordinates of the cell's terrain LOD
 * tile, giving an origin, unit direction and extent for the row house. No GUID is set, and no
 * ratio splitting is done.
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
    class CreateAGNRowHouse : ProcStep
    {
        public override string Name()
        {
            return "CREATEAGNROWHOUSE";
        }

        public override string SampleLine()
        {
            return "CREATEAGNROWHOUSE|filter";
        }

        public override string DescriptionText()
        {
            return "Create rowhouse autogen buildings for all features that"+ System.Environment.NewLine+
                   "match the given filter.";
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
        /// Exactly one argument, the filter, is accepted.
        /// </summary>
        public override int MinimumAttributes()
        {
            return 1;
        }

        public override int MaximumAttributes()
        {
            return 1;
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
                default:
                    return AttributeType.None;
            }
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[0];
            int createdAutogen = 0;

            RaiseEventLogMessage(String.Format("Creating autogen row houses with filter {0}...", filter), EventLogLevel.Info);
            Parallel.ForEach(cells, (cell) =>
            {
                List<BaseFeature> polyFeats;
                // Unlike generic buildings there is no polygon-type condition here, so
                // features that are not polygons are skipped below.
                if (filter == "*")
                {
                    // With a user filter, the size conditions come first and the filter text is
                    // appended after a semicolon.
                    polyFeats = cell.FilteredFeatures("FWIDTH>1;FLENGTH>1");
                }
                else
                {
                    polyFeats = cell.FilteredFeatures("FWIDTH>1;FLENGTH>1;" + filter);
                }
                
                if (polyFeats.Count > 0)
                {
                    TerrainLOD lod = TerrainLOD.GetFromCoordinate(cell.Extends.Center);

                    foreach (BaseFeature bf in polyFeats)
                    {
                        PolygonFeature pf = bf as PolygonFeature;
                        if (pf == null)
                        {
                            continue;
                        }
                        // The minimum-area rectangle supplies the corners, so its corner order
                        // decides which side becomes the direction.
                        Polygon minAreaRect = pf.GetMinimumAreaPolygon();

                        // Rotating by the lateral distortion offset comes before the local
                        // conversion, as in the generic building step.
                        double rotOffset = LateralDistortion.DetermineRotationOffset(minAreaRect);
                        Polygon rotBld = minAreaRect.Rotate(rotOffset);

                        Vector3d rotZero = rotBld.GetVertex(0).Coor;
                        Vector3d rotX = rotBld.GetVertex(1).Coor;
                        Vector3d rotXY = rotBld.GetVertex(2).Coor;

                        Vector3d posLocalZero = lod.ToLocalCoordinatesCenter(rotZero);
                        Vector3d posLocalX = lod.ToLocalCoordinatesCenter(rotX);
                        Vector3d posLocalXY = lod.ToLocalCoordinatesCenter(rotXY);

                        // The direction is the unit vector from vertex 0 to vertex 1. The diagonal
                        // to vertex 2 is projected on it and on up crossed with it, so a 30 by 6
                        // rectangle gives an offset of 30 along x and ±6 along y.
                        Vector3d dirLocal = (posLocalX - posLocalZero).Normalize();
                        Vector3d posLocalUp = new Vector3d(0, 0, 1);
                        Vector3d posLocalLeft = posLocalUp.Cross(dirLocal);

                        Vector3d posLocalXYFromZero = posLocalXY - posLocalZero;
                        Vector3d ofsLocal = new Vector3d();
                        ofsLocal.x = posLocalXYFromZero.Dot(dirLocal);
                        ofsLocal.y = posLocalXYFromZero.Dot(posLocalLeft);

                        // The row house gets no GUID here; only position, direction and offset are
                        // set before it is added to the tile.
                        AGNRowHouse rowHouse = new AGNRowHouse();                        
                        rowHouse.Position = posLocalZero;
                        rowHouse.Direction = dirLocal;
                        rowHouse.Offset = ofsLocal;

                        cell.AutogenTile.AddObject(rowHouse);
                        // This counts row houses over all cells for the final log message.
                        createdAutogen++;
                    }
                }          
            });

            RaiseEventLogMessage(String.Format("Created {0} autogen objects", createdAutogen), EventLogLevel.Info);
        }
    }
}
