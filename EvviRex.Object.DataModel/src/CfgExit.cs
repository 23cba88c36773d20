/*
 * Exit point parsed from a comma-separated config line: fields 1 to 3 give the position plus
 * datum, and an optional field 4 gives the exit type.
 */
using System;

namespace EvviRex.Object.DataModel {
    public class CfgExit : CfgPoint {
        public enum ExitType {
            Main = 0,
            Cargo = 1,
            Emergency = 2
        }

        public ExitType Type { get; set; }

        public override SceneGraphNode Clone() {
            CfgExit clone = new CfgExit();
            this.CopyAttributesChildrenTransforms(clone, true, true);
            clone.Name = this.Name;
            clone.Type = this.Type;
            return clone;
        }

        public static CfgExit CreateFromCfgLine(Utils.FS.CfgLine line, Geometry.Vector3D datum) {
            string[] values = line.Content.Split(',');
            CfgExit exit = new CfgExit();
            exit.Name = line.Name;
            exit.Position = ParseVector(line, 1) + datum;
            // Without a fifth field, Type stays Main; a non-numeric field makes Convert.ToInt32
            // throw. For "0, 10, 0, -2, 1" the type is Cargo.
            if (values.Length > 4) {
                exit.Type = (ExitType)Convert.ToInt32(values[4]);
            }

            return exit;
        }
    }
}
