using System;
using System.ComponentModel;
using EvviRex.Geometry;
using System.Collections.Generic;

namespace EvviRex.ObjectModel3D
{
    /// <summary>
    ///      Represents a scene graph node containing geometric model data not visible in the FS visual display.
    /// </summary>
    /// <remarks>
    ///     These special structure elements are MODELn_COLLISION and MODELn_CRASH (n=0, 1, 2)
    ///     which are only visible in the object designer software.
    /// </remarks>
    public class CollisionPart : MeshPart
    {
        /// <summary>
        ///     Initialize an instance not based on any model data.
        /// </summary>
        public CollisionPart()
        {
        }
        /// <summary>
        ///     Initialize an instance with special model geometry data while settig them as structure properties.
        /// </summary>
        /// <param name="lod">Level of detail.</param>
        /// <param name="visibilityCondition"></param>
        /// <param name="mouseRectangle"></param>
        public CollisionPart(int lod, string visibilityCondition, string mouseRectangle)
        {
            this.LOD = lod;
            this.VisibilityCondition = visibilityCondition;
            this.MouseRectangle = mouseRectangle;
        }
        /// <summary>
        ///     Initializes an instance of MODELn_COLLISION or MODELn_CRASH especially
        ///     based on data of a MODELn_COLLISION or MODELn_GEOMETRY node.
        /// </summary>
        /// <param name="modelPart">Source model geometry</param>
        public CollisionPart(ModelPart modelPart)
        {
            // Children are not copied, only the attributes, transforms and geometry of the source
            // part.
            modelPart.CopyAttributesChildrenTransforms(this, false, true);
            modelPart.CopyGeometry(this);
        }


        /// <summary>
        ///     Calculates and returns the spatial entity of this node with respect to transformations.
        /// </summary>
        /// <param name="ignoreCfgPoint">Useless in case of managed structure geometry objects.</param>
        /// <param name="applyTransformation">Set to false in order to resolve the bounding box within a node related coordinate system only.</param>
        /// <returns>The spatial model entity described by a bounding box.</returns>
        public override BoundingBox GetBoundingBox(bool ignoreCfgPoint = false, bool applyTransformation = true)
        {
            // Returns an empty box so that collision geometry never adds to the extent of a model.
            return new BoundingBox();
        }
        /// <summary>
        ///     Returns a copy of this CollisionPart instance including all attributes and transfomations.
        /// </summary>
        /// <returns/>
        public override SceneGraphNode Clone()
        {
            return Clone(true);
        }
        /// <summary>
        ///     Returns a copy of this CollisionPart instance including all attributes, transfomations,
        ///     and in case of the parameter, child nodes.
        /// </summary>
        /// <param name="cloneChildren">Set to true in order to clone children as well.</param>
        /// <returns/>
        public SceneGraphNode Clone(bool cloneChildren)
        {
            CollisionPart clone = new CollisionPart();
            // LOD is copied explicitly, since the constructor sets it only when it takes the LOD
            // argument.
            clone.LOD = this.LOD;
            CopyAttributesChildrenTransforms(clone, cloneChildren, true);
            CopyGeometry(clone);
            return clone;
        }
    }

    public class ExtrusionBridge : ISceneryItem
    {
        public List<Vector3d> Pilars { get; set; }
        public double Width { get; set; }
        public System.Guid ExtrusionProfile { get; set; }
        public System.Guid MaterialSet { get; set; }
        public System.Guid ObjectPlacementGUID { get; set; }
        public double Probability { get; set; }
        public bool SuppressPlatform { get; set; }



        public ExtrusionBridge()
        {
            Pilars = new List<Vector3d>();
        }

        public ExtrusionBridge Clone()
        {
            // The pillars are copied together with width, profile, material, placement GUID,
            // probability and the platform flag.
            var clone = new ExtrusionBridge
            {
                Width = this.Width,
                ExtrusionProfile = this.ExtrusionProfile,
                MaterialSet = this.MaterialSet,
                ObjectPlacementGUID = this.ObjectPlacementGUID,
                Probability = this.Probability,
                SuppressPlatform = this.SuppressPlatform
            };
            foreach (var p in Pilars)
            {
                clone.AddPilar(p);
            }
            return clone;
        }

        public void AddPilar(Vector3d pos)
        {
            Pilars.Add(pos);
        }

        public Vector3d FirstPilar()
        {
            // Both accessors throw when there are no pillars.
            return Pilars[0];
        }

        public Vector3d LastPilar()
        {
            return Pilars[Pilars.Count - 1];
        }
    }

    public class ExclusionRectangle : ISceneryItem
    {
        public ExclusionRectangle Clone()
        {
            return new ExclusionRectangle
            {
                LatitudeMinimum = this.LatitudeMinimum,
                LatitudeMaximum = this.LatitudeMaximum,
                LongitudeMinimum = this.LongitudeMinimum,
                LongitudeMaximum = this.LongitudeMaximum,
                ExclusionFlags = this.ExclusionFlags
            };
        }

        public double LatitudeMinimum { get; set; }
        public double LongitudeMinimum { get; set; }
        public double LatitudeMaximum { get; set; }
        public double LongitudeMaximum { get; set; }
        public EExclusionFlags ExclusionFlags { get; set; }

        [Flags]
        public enum EExclusionFlags
        {
            /// <summary>
            /// The values start at 8 and each one is a separate bit, so flags can be combined with
            /// bitwise OR.
            /// </summary>
            All = 8,
            Beacon = 16,
            Effects = 32,
            GenericBuilding = 64,
            LibraryObjects = 128,
            TaxiwaySigns = 256,
            TriggerObjects = 512,
            WindsockObjects = 1024,
            ExtrusionBridges = 2048
        }
    }



    public class GenericPlacement : ISceneryItem
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double Heading { get; set; }
        public double Pitch { get; set; }
        public double Roll { get; set; }
        public ImageComplexity Complexity { get; set; }

        public bool AltIsAgl { get; set; }
        public bool NoAutogenSuppresion { get; set; }
        public bool NoCrash { get; set; }
        public bool NoFog { get; set; }
        public bool NoShadow { get; set; }
        public bool NoZWrite { get; set; }
        public bool NoZTest { get; set; }

        [Browsable(false)]
        public Guid InstanceID { get; set; }
    }
}
