/*
 * Models a config contact point with a numeric type code, which it parses from a comma-separated
 * config line and keeps when cloned.
 */
using System;

namespace EvviRex.Object.DataModel {
    public class CfgContactPoint : CfgPoint {
        public enum ContactPointType {
            None = 0,
            Wheel = 1,
            Scrape = 2,
            Skid = 3,
            Float = 4,
            WaterRudder = 5
        }

        /// <summary>
        /// Defaults to None (0) until set.
        /// </summary>
        public ContactPointType Type { get; set; }

        public override SceneGraphNode Clone() {
            CfgContactPoint clone = new CfgContactPoint();
            this.CopyAttributesChildrenTransforms(clone, true, true);
            clone.Name = this.Name;
            clone.Type = this.Type;
            return clone;
        }

        /// <summary>
        /// The first field is the point type; the position starts at field 1 and is shifted by the
        /// datum.
        /// </summary>
        public static CfgContactPoint CreateFromCfgLine(Utils.FS.CfgLine line, Geometry.Vector3D datum) {
            string[] values = line.Content.Split(',');
            // The type field goes through double first, so "1.0" becomes 1 (Wheel). A non-numeric
            // first field throws, and an integer with no named member is kept as an unnamed enum
            // value.
            return new CfgContactPoint() {
                Name = line.Name,
                Position = ParseVector(line, 1) + datum,
                Type = (ContactPointType)Convert.ToInt32(Convert.ToDouble(values[0], System.Globalization.CultureInfo.InvariantCulture))
            };
        }
    }
}
