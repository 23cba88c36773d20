/*
 * Engine point named after the line, positioned at its first three values, default-scaled, plus
 * the datum.
 */
namespace EvviRex.Object.DataModel {
    public class CfgEngine : CfgPoint {
        public static CfgEngine CreateFromCfgLine(Utils.FS.CfgLine line, Geometry.Vector3D datum) {
            return new CfgEngine() {
                Name = line.Name,
                Position = ParseVector(line, 0) + datum
            };
        }
    }
}
