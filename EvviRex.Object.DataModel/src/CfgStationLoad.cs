/*
 * Station load point where field 0 is the weight, fields 1 to 3 are the position plus datum, and
 * optional field 4 is the station name.
 */
namespace EvviRex.Object.DataModel {
    public class CfgStationLoad : CfgPoint {
        public double Weight { get; set; }
        public string StationName { get; set; }

        public override SceneGraphNode Clone() {
            CfgStationLoad clone = new CfgStationLoad();
            this.CopyAttributesChildrenTransforms(clone, true, true);
            clone.Name = this.Name;
            clone.Weight = this.Weight;
            clone.StationName = this.StationName;
            return clone;
        }

        public static CfgStationLoad CreateFromCfgLine(Utils.FS.CfgLine line, Geometry.Vector3D datum) {
            string[] values = line.Content.Split(',');
            CfgStationLoad obj = new CfgStationLoad();
            obj.Name = line.Name;
            obj.Position = ParseVector(line, 1) + datum;
            obj.Weight = Utils.Converter.ToDouble(values[0], 0, true);
            // The name is kept untrimmed and stays null when the fifth field is missing; unlike
            // the position, the weight is not unit-scaled.
            if (values.Length > 4) {
                obj.StationName = values[4];
            }

            return obj;
        }
    }
}
