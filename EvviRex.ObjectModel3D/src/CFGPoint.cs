using System;
using EvviRex.Geometry;
using EvviRex.FSUtils;
using System.Drawing;
using EvviRex.Utils;

namespace EvviRex.ObjectModel3D
{
    /// <summary>Represents a scene graph point element described by a name, a location and an orientation.</summary>
    /// <remarks>Derived element types are representig special points like light sources, smoke generators, or contact points.</remarks>
    public class CFGPoint : SceneGraphNode
    {
        /// <summary>Gets or sets the name of this point element.</summary>
        public string Name { get; set; }
        /// <summary>Gets or sets the location of this point element.</summary>
        public Vector3d Position
        {
            get { return GetTransformation().GetTranslation(); }
            set
            {
                // A point uses the first transform item as its own transform, and one is created
                // on the first assignment.
                if (this.TransformItems.Count == 0)
                {
                    Transformation transform = new Transformation();
                    transform.SetTranslation(value);
                    this.TransformItems.Add(transform);
                }
                else
                {
                    ((Transformation)this.TransformItems[0]).SetTranslation(value);
                }
            }
        }
        /// <summary>Gets or sets the rotation of this point element.</summary>
        public Vector3d Rotation
        {
            get { return GetTransformation().GetRotation(); }
            set
            {
                // The rotation shares the first transform item with Position, so setting one keeps
                // the other.
                if (this.TransformItems.Count == 0)
                {
                    Transformation transform = new Transformation();
                    this.TransformItems.Add(transform);
                }
                ((Transformation)this.TransformItems[0]).SetRotation(value.x, value.y, value.z);
            }
        }
        /// <summary>
        ///     Calculates and returns the spatial entity of this point element which is a zero-dimension bounding box - i.e. the location.
        /// </summary>
        /// <param name="ignoreCfgPoint">If the node content is based on cfg file group entries, the 3D drawn content might not be included.</param>
        /// <param name="applyTransformation">Set this parameter to false to resolve a bounding box within the objects local coordinate system only.</param>
        /// <returns>The model entity described by a bounding box.</returns>
        public override BoundingBox GetBoundingBox(bool ignoreCfgPoint = false, bool applyTransformation = true)
        {
            // A point has no extent, so min and max are both copies of its position and the flags
            // are ignored.
            return new BoundingBox()
            {
                min = this.Position.Clone(),
                max = this.Position.Clone()
            };
        }
        /// <summary>Gets a value indicating whether or not this point element contains 3D graphical information by itself.</summary>
        /// <remarks>Point elements might serve as structure objects only.</remarks>
        /// <returns>Returns true in case of valid content within this node.</returns>
        public override bool HasContent()
        {
            return true;
        }
        /// <summary>
        ///     Returns a copy of this CFGPoint instance including all attributes and transfomations.
        /// </summary>
        /// <returns/>
        public override SceneGraphNode Clone()
        {
            CFGPoint clone = new CFGPoint();
            CopyAttributesChildrenTransforms(clone, true, true);
            clone.Name = this.Name;
            return clone;
        }
        /// <summary>
        /// Returns a vector based on a coma divided list of values
        /// </summary>
        /// <param name="line"></param>
        /// <param name="offset"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static Vector3d ParseVector(CfgLine line, int offset, double unit = 0.3048)
        {
            // Missing trailing fields default to 0 instead of failing, so "1,2" gives z = 0.
            string[] items = line.Content.Split(',');
            double x = 0.0;
            double y = 0.0;
            double z = 0.0;
            if (items.Length > offset)
                x = Converter.ToDouble(items[offset]);
            if (items.Length > offset + 1)
                y = Converter.ToDouble(items[offset + 1]);
            if (items.Length > offset + 2)
                z = Converter.ToDouble(items[offset + 2]);

            Vector3d result = new Vector3d();
            // The default unit converts feet to meters: 10 feet times 0.3048 gives 3.048.
            result.x = x * unit;
            result.y = y * unit;
            result.z = z * unit;
            return result;
        }

    }

}
