/*
 * Smoke system point whose position is fields 0 to 2 plus the datum and whose effect name is field
 * 3, trimmed.
 */
namespace EvviRex.Object.DataModel {
    public class CfgSmokeSystem : CfgPoint {
        public string EffectName { get; set; }

        public override SceneGraphNode Clone() {
            CfgSmokeSystem clone = new CfgSmokeSystem();
            this.CopyAttributesChildrenTransforms(clone, true, true);
            clone.Name = this.Name;
            clone.EffectName = this.EffectName;
            return clone;
        }

        public static CfgSmokeSystem CreateFromCfgLine(Utils.FS.CfgLine line, Geometry.Vector3D datum) {
            string[] values = line.Content.Split(',');
            CfgSmokeSystem obj = new CfgSmokeSystem();
            obj.Name = line.Name;
            obj.Position = ParseVector(line, 0) + datum;
            // Set to empty first, so a line with only three fields still gives a non-null name.
            obj.EffectName = string.Empty;
            if (values.Length > 3) {
                obj.EffectName = values[3].Trim();
            }

            return obj;
        }
    }
}
