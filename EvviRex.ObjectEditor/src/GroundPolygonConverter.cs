/*
 * Turns one model into placed scenery in a fixed sequence. Perform may scale the model, convert
 * its textures and slice it, then adds it to the scenery either whole or split into grid cells.
 * After that it rotates, places, repositions and adjusts z-bias for every object in the scenery's
 * model list, so objects already in that list from earlier calls are processed again. FSVersion
 * chooses the texture format, the reference point handling and the z-bias sign.
 */
using EvviRex.FSUtils;
using EvviRex.Geometry;
using EvviRex.ObjectModel3D;
using System.Collections.Generic;

namespace EvviRex.ObjectEditor
{
    public class GroundPolygonConverter : BatchOperator
    {
        public GroundPolygonConverter()
        {
            // The default of 1.0 makes Perform skip scaling unless another value is set.
            Scale = 1.0;
        }

        public override string ToString()
        {
            return "Ground polygon converter";
        }

        public void Register() { }

        public bool AllowMultipleInstances()
        {
            return false;
        }

        public FSVersion FSVersion { get; set; }

        public bool ConvertTextures { get; set; }

        public string TextureFolder { get; set; }

        public bool OverwriteExistingTextures { get; set; }

        public bool SlicePolygons { get; set; }

        public bool DivideInGrid { get; set; }

        public double GridSize { get; set; }

        public double Heading { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Altitude { get; set; }

        public double Scale { get; set; }

        public bool NoAutogenSuppression { get; set; }

        public bool OptimizeReferencePoint { get; set; }

        private void ConvertObjectTextures(ObjectModel obj)
        {
            TextureConverter texConv = new TextureConverter(obj);

            TextureObject.TextureFormatWrite formatWrite;

            // FSX gets DXT1 compressed DDS output; every other version gets 24-bit TGA.
            if (FSVersion == FSVersion.FSX)
            {
                formatWrite = TextureObject.TextureFormatWrite.DDS_DXT1;
            }
            else
            {
                formatWrite = TextureObject.TextureFormatWrite.TGA_24;
            }

            texConv.ConvertAllTextures(TextureFolder, false, string.Empty, OverwriteExistingTextures, true, formatWrite);
        }

        private void SliceObjectPolygons(ObjectModel obj)
        {
            ObjectSlicer slicer = new ObjectSlicer(obj);
            // The slicer is always given the fixed value 100; GridSize and the other properties do
            // not affect it.
            slicer.Slice(100);
        }

        private void DivideGrid(ObjectModel obj, Scenery scen)
        {
            ObjectGridFilter objGridFilter = new ObjectGridFilter(obj);

            // Each grid cell becomes its own model added to the scenery; in this path the source
            // model itself is not added.
            List<ObjectModel> gridObjs = objGridFilter.GridFilterObject(GridSize);

            foreach (ObjectModel objGrid in gridObjs)
            {
                scen.AddItem(objGrid);
            }
        }

        private void RotateObjects(Scenery scen)
        {
            foreach (ObjectModel obj in scen.ObjectModelList)
            {
                // Rotates by the negated heading about the third axis, in Xyz order.
                obj.Rotate(0, 0, -Heading, AxisRotationOrder.Xyz, true);
            }
        }

        private void AddPlacements(Scenery scen)
        {
            foreach (ObjectModel obj in scen.ObjectModelList)
            {
                // Each model gets its own placement at the same latitude and longitude, and the
                // GUID ties the placement to its model.
                ObjectPlacement plac = new ObjectPlacement(Latitude, Longitude, ImageComplexity.VERY_SPARSE);

                plac.GUID = obj.GUID;
                plac.NoAutogenSuppresion = NoAutogenSuppression;
                plac.NoCrash = true;

                scen.AddItem(plac);
            }
        }

        private void OptimizeObjectReferencePoints(Scenery scen)
        {
            foreach (ObjectModel obj in scen.ObjectModelList)
            {
                RefPointMover refPointMover = new RefPointMover(scen, obj);

                // For FSX the model is only touched when OptimizeReferencePoint is set, and then
                // with zero altitude and a false flag.
                if (FSVersion == FSVersion.FSX)
                {
                    if (OptimizeReferencePoint)
                    {
                        refPointMover.MoveAndCenter(new Vector3d(Longitude, Latitude, 0), false);
                    }
                }
                else
                {
                    // Other versions first lift the model by Altitude, then move the reference
                    // point to the placement position including altitude, and finally raise the
                    // model a further 0.01.
                    obj.Move(0, 0, Altitude);

                    if (OptimizeReferencePoint)
                    {
                        refPointMover.MoveAndCenter(new Vector3d(Longitude, Latitude, Altitude), true);
                    }
                    else
                    {
                        refPointMover.Move(new Vector3d(Longitude, Latitude, Altitude), true);
                    }

                    obj.Move(0, 0, 0.01);
                }
            }
        }

        private void CheckZBiasSign(Scenery scen)
        {
            foreach (ObjectModel obj in scen.ObjectModelList)
            {
                foreach (Material material in obj.MaterialList)
                {
                    // Each material adjusts its z-bias sign for the chosen FSVersion.
                    material.CheckZBiasSign(FSVersion);
                }
            }
        }

        public void Perform(ObjectModel obj, Scenery scen)
        {
            // Exact comparison with 1: for example, Scale 2.0 doubles the model and 1.0 leaves it
            // as it is.
            if (Scale != 1)
            {
                obj.Scale(Scale, true);
            }

            if (ConvertTextures)
            {
                ConvertObjectTextures(obj);
            }

            if (SlicePolygons)
            {
                SliceObjectPolygons(obj);
            }

            // Exactly one of the two branches puts geometry into scen, so grid division replaces
            // adding the whole model.
            if (DivideInGrid)
            {
                DivideGrid(obj, scen);
            }
            else
            {
                scen.AddItem(obj);
            }

            // Rotation runs before placements and reference point moves, so those later steps see
            // the rotated geometry.
            if (Heading != 0)
            {
                RotateObjects(scen);
            }

            AddPlacements(scen);

            OptimizeObjectReferencePoints(scen);

            CheckZBiasSign(scen);
        }
    }
}
