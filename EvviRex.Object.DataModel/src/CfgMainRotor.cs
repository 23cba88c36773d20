/*
 * Main rotor point named after the line, placed at its first three values, default-scaled, plus
 * the datum.
 */
namespace EvviRex.Object.DataModel {
    public class CfgMainRotor : CfgPoint {
        public static CfgMainRotor CreateFromCfgLine(Utils.FS.CfgLine line, Geometry.Vector3D datum) {
            return new CfgMainRotor() {
                Name = line.Name,
                Position = ParseVector(line, 0) + datum
            };
        }
    }
}
