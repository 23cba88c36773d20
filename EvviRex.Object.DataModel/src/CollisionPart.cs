/*
 * Mesh part used for collision. It can be built empty, from level of detail, visibility condition,
 * mouse rectangle and representation, or from an existing model part whose attributes, transforms
 * and geometry it copies.
 */
namespace EvviRex.Object.DataModel {
    public class CollisionPart : MeshPart {
        public CollisionPart() { }

        public CollisionPart(int lod, string visibilityCondition, string mouseRectangle,
                NodeRepresentation representation) {
            this.Lod = lod;
            this.VisibilityCondition = visibilityCondition;
            this.MouseRectangle = mouseRectangle;
            this.Representation = representation;
        }

        public CollisionPart(ModelPart modelPart) {
            // Children are not copied here (false); only attributes and transforms are, followed
            // by the geometry.
            modelPart.CopyAttributesChildrenTransforms(this, false, true);
            modelPart.CopyGeometry(this);
        }

        public override Geometry.BoundingBox GetBoundingBox(double time = 0, bool ignoreCfgPoint = false, bool applyTransformation = true) {
            // An empty box, so collision parts add nothing to bounding box calculations, whatever
            // arguments are passed.
            return new Geometry.BoundingBox();
        }

        public override SceneGraphNode Clone() {
            return this.Clone(true);
        }

        /// <summary>
        /// Lod is copied before the shared copy step; passing false for cloneChildren gives a copy
        /// without the subtree.
        /// </summary>
        public SceneGraphNode Clone(bool cloneChildren) {
            CollisionPart obj = new CollisionPart();
            obj.Lod = this.Lod;
            this.CopyAttributesChildrenTransforms(obj, cloneChildren, true);
            this.CopyGeometry(obj);
            return obj;
        }
    }
}
