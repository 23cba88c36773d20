/*
 * Config point named after the line and placed at its first three values, scaled by the default
 * unit, plus the datum.
 */
namespace EvviRex.Object.DataModel {
    public class CfgEmptyWeightCG : CfgPoint {
        public static CfgEmptyWeightCG CreateFromCfgLine(Utils.FS.CfgLine line, Geometry.Vector3D datum) {
            return new CfgEmptyWeightCG() {
                Name = line.Name,
                Position = ParseVector(line, 0) + datum
            };
        }
    }
}
