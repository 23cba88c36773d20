/*
 * Light point parsed from a config line where field 0 is the light type, fields 1 to 3 are the
 * position plus datum, and field 4 is the effect name.
 */
using System;

namespace EvviRex.Object.DataModel {
    public class CfgLight : CfgPoint {
        public enum LightType {
            Beacon = 0x0001,
            Strobe = 0x0002,
            Navigation = 0x0003,
            Cockpit = 0x0004,
            Landing = 0x0005
        }

        /// <summary>
        /// Zero matches no named LightType; the named values run from 1 to 5.
        /// </summary>
        public LightType Type { get; set; } = 0;

        public string EffectName { get; set; }

        public override SceneGraphNode Clone() {
            CfgLight clone = new CfgLight();
            this.CopyAttributesChildrenTransforms(clone, true, true);
            clone.Name = this.Name;
            clone.Type = this.Type;
            clone.EffectName = this.EffectName;
            return clone;
        }

        public static CfgLight CreateFromCfgLine(Utils.FS.CfgLine line, Geometry.Vector3D datum) {
            string[] values = line.Content.Split(',');
            CfgLight obj = new CfgLight();
            obj.Name = line.Name;
            obj.Position = ParseVector(line, 1) + datum;
            // When field 0 isn't an integer, Type keeps its previous value; any integer is cast as
            // it stands, even one outside 1 to 5.
            if (Int32.TryParse(values[0], out int type)) {
                obj.Type = (LightType)type;
            }

            obj.EffectName = values[4].Trim();
            return obj;
        }
    }
}
