/*
 * Fuel tank point: fields 0 to 2 give the position plus datum, and field 3 gives the capacity,
 * which is not unit-scaled.
 */
namespace EvviRex.Object.DataModel {
    public class CfgFuelTank : CfgPoint {
        public double Capacity { get; set; }

        public static CfgFuelTank CreateFromCfgLine(Utils.FS.CfgLine line, Geometry.Vector3D datum) {
            string[] values = line.Content.Split(',');
            return new CfgFuelTank() {
                Name = line.Name,
                Position = ParseVector(line, 0) + datum,
                Capacity = Utils.Converter.ToDouble(values[3].ToString(), 0, true)
            };
        }
    }
}
