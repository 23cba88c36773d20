/*
 * Scene graph content for a skeleton bone identified by an integer index, with optional inverse
 * kinematic constraints. Equality goes by index and representation, and hashing by index alone.
 * Renumbering shifts indices by an offset. Scaling also rescales the bone pose data that mesh
 * parts store for this index.
 */
using System.Linq;

namespace EvviRex.Object.DataModel {
    public sealed class Bone : SceneGraphNodeContent, System.IEquatable<Bone> {
        public int Index { get; set; }

        public Bone() { }

        public Bone(int index) {
            this.Index = index;
        }

        public IKConstraints InverseKinematicConstraints { get; set; } = null;

        /// <summary>
        /// Depth-first search of the subtree that only descends through children that are bones, so
        /// a bone sitting below a non-bone node is not found.
        /// </summary>
        public bool HasChildBone(int index) {
            foreach (SceneGraphNode node in this.Children) {
                Bone childBone = node as Bone;
                if (childBone != null) {
                    if (childBone.Index == index) return true;
                    if (childBone.HasChildBone(index)) return true;
                }
            }

            return false;
        }

        public override SceneGraphNode Clone() {
            Bone obj = new Bone();
            this.CopyAttributesChildrenTransforms(obj, true, true);
            obj.Index = Index;
            // The constraints are cloned rather than shared, and stay null on the copy when
            // absent.
            if (InverseKinematicConstraints != null) {
                obj.InverseKinematicConstraints = InverseKinematicConstraints.Clone();
            }
            return obj;
        }

        public static bool operator ==(Bone lhs, Bone rhs) {
            if ((object)rhs == null) {
                return (object)lhs == null;
            }

            if (lhs == null) return false;

            if (lhs.Index == rhs.Index && lhs.Representation == rhs.Representation) return true;

            return false;
        }

        public static bool operator !=(Bone lhs, Bone rhs) {
            return !(lhs == rhs);
        }

        public bool Equals(Bone other) {
            return this == other;
        }

        public override bool Equals(object obj) {
            Bone other = obj as Bone;
            if ((object)other == null) {
                return false;
            }

            return this == other;
        }

        public override int GetHashCode() {
            // Uses only Index, which stays consistent with == because equal bones always share an
            // index.
            return this.Index.GetHashCode();
        }

        /// <summary>
        /// Shifts this index and then lets the base continue with the rest; for example, offset 3
        /// turns bone 2 into bone 5.
        /// </summary>
        public override void ReNumberBones(int offset) {
            this.Index += offset;
            base.ReNumberBones(offset);
        }

        protected override void ScaleNodeTranslations(double scale) {
            base.ScaleNodeTranslations(scale);
            var transSkinOffset = new Geometry.Transformation();
            transSkinOffset.SetScale(scale);
            // Every mesh part under the root node gets the same scale applied to its pose
            // transformation for this bone index, keeping it in step with the scaled translations.
            foreach (MeshPart mp in this.RootNode.ChildrenRecursive.OfType<MeshPart>()) {
                mp.ScaleBonePoseTransformation(this.Index, transSkinOffset);
            }
        }
    }
}
