/*
 * Base for named points read from config lines. Position and rotation both live in the first
 * transform item, which either setter creates when the list is empty. Rotation uses ZXY intrinsic
 * order for reading and writing alike. ParseVector is the shared parser that subclasses call with
 * the field offset their line format needs.
 */
namespace EvviRex.Object.DataModel {
    public class CfgPoint : SceneGraphNodeContent {
        public string Name { get; set; }

        [McxObjIgnore]
        public Geometry.Vector3D Position {
            get {
                Geometry.Transformation trans = this.GetTransformation(0, true);
                return trans.GetTranslation();
            }
            set {
                // Creating the transform here lets Position be set on a fresh point; later sets
                // change item 0 in place instead of adding another item.
                if (this.TransformItems.Count == 0) {
                    Geometry.Transformation trans = new Geometry.Transformation();
                    trans.SetTranslation(value);
                    this.TransformItems.Add(trans);
                } else {
                    Geometry.Transformation trans = this.TransformItems[0] as Geometry.Transformation;
                    trans.SetTranslation(value);
                }
            }
        }

        [McxObjIgnore]
        public Geometry.Vector3D Rotation {
            get {
                Geometry.Transformation trans = this.GetTransformation(0, true);
                return trans.GetRotation(Geometry.AxisRotationOrder.ZXY_Intrinsic);
            }
            set {
                if (this.TransformItems.Count == 0) {
                    Geometry.Transformation trans = new Geometry.Transformation();
                    this.TransformItems.Add(trans);
                }

                Geometry.Transformation tr = this.TransformItems[0] as Geometry.Transformation;
                tr.SetRotation(value.X, value.Y, value.Z, Geometry.AxisRotationOrder.ZXY_Intrinsic);
            }
        }

        public override Geometry.BoundingBox GetBoundingBox(double time = 0, bool ignoreCfgPoint = false, bool applyTransformation = true) {
            // A point has no extent, so the box is zero-sized at the position. Min and Max are
            // separate clones, so changing one doesn't move the other. The parameters are not
            // used.
            return new Geometry.BoundingBox() { Min = this.Position.Clone(), Max = this.Position.Clone() };
        }

        public override SceneGraphNode Clone() {
            CfgPoint obj = new CfgPoint();
            this.CopyAttributesChildrenTransforms(obj, true, true);
            obj.Name = this.Name;
            return obj;
        }

        /// <summary>
        /// Reads up to three comma-separated values starting at offset, leaves missing ones at 0,
        /// and multiplies each by unit. For "5, 10, 2" with offset 1 and the default unit, x=10 and
        /// y=2 give (3.048, 0.6096, 0).
        /// </summary>
        public static Geometry.Vector3D ParseVector(Utils.FS.CfgLine line, int offset, double unit = 0.3048) {
            string[] values = line.Content.Split(',');
            double x = 0, y = 0, z = 0;
            if (values.Length > offset) {
                x = Utils.Converter.ToDouble(values[offset], 0, true);
            }

            if (values.Length > (offset + 1)) {
                y = Utils.Converter.ToDouble(values[offset + 1], 0, true);
            }

            if (values.Length > (offset + 2)) {
                z = Utils.Converter.ToDouble(values[offset + 2], 0, true);
            }

            return new Geometry.Vector3D(x * unit, y * unit, z * unit);
        }
    }
}
