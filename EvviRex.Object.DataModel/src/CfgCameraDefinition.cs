/*
 * Camera point built from a config group: its name, a position from the initialxyz line and a
 * rotation from the initialpbh line.
 */
namespace EvviRex.Object.DataModel {
    public class CfgCameraDefinition : CfgPoint {
        public override SceneGraphNode Clone() {
            CfgCameraDefinition clone = new CfgCameraDefinition();
            this.CopyAttributesChildrenTransforms(clone, true, true);
            clone.Name = this.Name;
            return clone;
        }

        public static CfgCameraDefinition CreateFromCfgGroup(Utils.FS.CfgGroup group) {
            CfgCameraDefinition cameraDef = new CfgCameraDefinition();
            cameraDef.Name = group.Name;

            Utils.FS.CfgLine line = group.FindLine("initialxyz");
            // Values are read with unit 1.0, so they are taken as written rather than scaled by
            // ParseVector's default; a missing line just skips that assignment.
            if (line != null) {
                cameraDef.Position = ParseVector(line, 0, 1.0);
            }

            line = group.FindLine("initialpbh");
            if (line != null) {
                Geometry.Vector3D v = ParseVector(line, 0, 1.0);
                // The second and third values swap places: "10, 20, 30" gives the rotation (10,
                // 30, 20).
                cameraDef.Rotation = new Geometry.Vector3D(v.X, v.Z, v.Y);
            }

            return cameraDef;
        }
    }
}
