/*
 * Prepares a ground polygon model for placement in a scenery. Perform runs a fixed pipeline:
 * optional scaling, texture conversion and slicing, then adding the model to the scenery either
 * whole or split into grid pieces. Every model in the scenery's ObjectModelList then goes through
 * heading rotation, gets a placement, has its reference point and altitude set per FsVersion, and
 * has its Z-bias sign checked. Texture conversion is handed to whichever handler is attached to
 * ConvertTextures.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Geometry;
using EvviRex.Utils.FS;

namespace EvviRex.Object.Processor
{
    public class GroundPolygonConverter : BatchOperator, ITransmitConvertTextures
    {
        #region events

        public event ConvertTextures? ConvertTextures;

        #endregion

        #region properties

        public FsVersion FsVersion { get; set; }

        public bool ConvertObjectTextures { get; set; }

        public string TextureFolder { get; set; }

        public bool OverwriteExistingTextures { get; set; }

        public bool SlicePolygons { get; set; }

        public bool DivideInGrid { get; set; }

        /// <summary>
        /// Cell size passed to the grid filter when DivideInGrid is set; the slicer does not use
        /// it.
        /// </summary>
        public double GridSize { get; set; } = 100;

        public double Heading { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Altitude { get; set; }

        /// <summary>
        /// Perform skips scaling only when this is exactly 1.0, so any other value, including 0,
        /// rescales the model.
        /// </summary>
        public double Scale { get; set; } = 1.0;

        public bool NoAutogenSuppression { get; set; }

        public bool OptimizeReferencePoint { get; set; }

        #endregion

        #region constructor/destructor

        public GroundPolygonConverter()
          : base("Ground polygon converter", false)
        {
            // The instance is registered for its lifetime; the finalizer below unregisters it when
            // the object is collected.
            EventDistributor.Instance.RegisterComponent(this);
        }

        ~GroundPolygonConverter() => EventDistributor.Instance.UnRegisterComponent(this);

        #endregion

        #region methods

        /// <summary>
        /// Asks any subscriber to convert the textures; nothing happens when no handler is
        /// attached. Every version gets DDS output (no KTX2 writer exists).
        /// </summary>
        private void ConvertGroundObjectTextures(ObjectModel obj)
        {
            ConvertTexturesParameters ctp = new ConvertTexturesParameters
            {
                ObjectModel = obj,
                TextureFormat = FsVersion == FsVersion.XP11 ? TextureFormatWrite.DDS : TextureFormatWrite.DDS,
                OverwriteExistingTextures = OverwriteExistingTextures,
                OutputPath = TextureFolder
            };
            ConvertTextures?.Invoke(ctp);
        }

        private static void SliceObjectPolygons(ObjectModel obj)
        {
            ObjectSlicer os = new ObjectSlicer(obj);
            // Uses the fixed argument 100, whatever GridSize is set to.
            os.Slice(100);
        }

        private void DivideGrid(ObjectModel obj, Scenery scenery)
        {
            ObjectGridFilter og = new ObjectGridFilter(obj);
            // Only the pieces from the grid filter are added; the source model itself is not added
            // in this branch.
            foreach (ObjectModel om in og.GridFilterObject(GridSize))
            {
                scenery.AddItem(om);
            }
        }
        
        private void RotateObjects(Scenery scenery)
        {
            foreach (ObjectModel om in scenery.ObjectModelList)
            {
                // The heading is applied negated about Z, so a Heading of 90 rotates each model by
                // -90.
                om.Rotate(0, 0, -Heading, AxisRotationOrder.ZYX_Intrinsic);
            }
        }
        
        private void AddPlacements(Scenery scenery)
        {
            foreach (ObjectModel om in scenery.ObjectModelList)
            {
                // Each model gets its own placement at the same latitude and longitude, linked to
                // it through its GUID.
                ObjectPlacement p = new ObjectPlacement(Latitude, Longitude)
                {
                    GUID = om.Guid,
                    NoAutogenSuppresion = NoAutogenSuppression,
                    NoCrash = true
                };
                scenery.AddItem(p);
            }
        }

        private void OptimizeObjectReferencePoints(Scenery scenery)
        {
            foreach (ObjectModel om in scenery.ObjectModelList)
            {
                RefPointMover rpm = new RefPointMover(scenery, om);
                // For XP11, Altitude is not applied and the reference point is changed only when
                // OptimizeReferencePoint is set, at height 0 and with the extra flag false.
                if (FsVersion == FsVersion.XP11)
                {
                    if (OptimizeReferencePoint)
                    {
                        rpm.MoveAndCenter(new Vector3D(Longitude, Latitude, 0), false);
                    }
                }
                else
                {
                    // For other versions the geometry is first raised by Altitude, then the
                    // reference point is placed at (Longitude, Latitude, Altitude), so an Altitude
                    // of 5 lifts the model by 5 before the reference point is set at that height.
                    om.Move(0, 0, Altitude);
                    if (OptimizeReferencePoint)
                    {
                        rpm.MoveAndCenter(new Vector3D(Longitude, Latitude, Altitude));
                    }
                    else
                    {
                        rpm.Move(new Vector3D(Longitude, Latitude, Altitude));
                    }

                    // After the reference point is set, the model is lifted by another 0.01.
                    om.Move(0, 0, 0.01);
                }
            }
        }

        private void CheckZBiasSign(Scenery scenery)
        {
            foreach (ObjectModel om in scenery.ObjectModelList)
            foreach (var m in om.MaterialList)
                m.CheckZBiasSign(FsVersion);
        }
        
        /// <summary>
        /// The order matters: slicing and grid division work on the scaled model, and rotation must
        /// run before placements and reference points are set.
        /// </summary>
        public override void Perform(ObjectModel objectModel, Scenery scenery)
        {
            if (Scale != 1.0) objectModel.Scale(Scale);
            if (ConvertObjectTextures) ConvertGroundObjectTextures(objectModel);
            if (SlicePolygons) SliceObjectPolygons(objectModel);
            if (DivideInGrid)
                DivideGrid(objectModel, scenery);
            else
                scenery.AddItem(objectModel);
            // This step and the ones after it loop over the whole scenery, so models added by
            // earlier calls are processed again.
            if (Heading != 0.0) RotateObjects(scenery);
            AddPlacements(scenery);
            OptimizeObjectReferencePoints(scenery);
            CheckZBiasSign(scenery);
        }

        #endregion
    }
}
