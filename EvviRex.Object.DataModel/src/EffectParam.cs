/*
 * Describes one effect parameter by name, with a minimum and maximum each clamped to the range
 * that name allows. Static helpers give each name's kind (a range, an on/off flag or a random
 * chance) and its bounds. ToString writes NAME=min or NAME=min,max depending on that kind.
 */
using System;

namespace EvviRex.Object.DataModel {
    public class EffectParam {
        public enum EffectParamName {
            RANDOM = 0,
            YEAR = 1,
            MOY = 2,
            DOM = 3,
            HOD = 4,
            MOH = 5,
            SOM = 6,
            DAWN = 7,
            DAY = 8,
            DUSK = 9,
            NIGHT = 10,
            DURATION = 11,
        }

        public enum EffectParamType {
            MIN_MAX = 0,
            ON_OFF,
            RANDOM,
        }

        /// <summary>
        /// RANDOM is its own kind, DAWN, DAY, DUSK and NIGHT are on/off, and every other name is a
        /// min/max range.
        /// </summary>
        public static EffectParamType GetType(EffectParamName name) {
            if (name == EffectParamName.RANDOM) return EffectParamType.RANDOM;
            if ((name == EffectParamName.DUSK)
            | (name == EffectParamName.DAWN)
            | (name == EffectParamName.DAY)
            | (name == EffectParamName.NIGHT)) return EffectParamType.ON_OFF;
            return EffectParamType.MIN_MAX;
        }

        public static int MinValue(EffectParamName name) {
            if ((name == EffectParamName.DOM)
            | (name == EffectParamName.MOY)) return 1;
            return 0;
        }

        /// <summary>
        /// Names not listed, including the on/off ones, top out at 1, which together with
        /// MinValue's default of 0 gives them the range 0 to 1.
        /// </summary>
        public static int MaxValue(EffectParamName name) {
            if ((name == EffectParamName.YEAR)
            | (name == EffectParamName.DURATION)) return 9999;
            if (name == EffectParamName.RANDOM) return 100;
            if ((name == EffectParamName.SOM)
            | (name == EffectParamName.MOH)) return 59;
            if (name == EffectParamName.DOM) return 31;
            if (name == EffectParamName.HOD) return 23;
            if (name == EffectParamName.MOY) return 12;
            return 1;
        }

        private int mMin;
        public int Min {
            get => this.mMin;
            set {
                // The clamp uses whatever Name holds at the time of the set, so assign Name before
                // Min and Max. With Name set to MOH, 75 becomes 59 and -3 becomes 0.
                int tmp = value;
                if (tmp > MaxValue(this.Name)) tmp = MaxValue(this.Name);
                if (tmp < MinValue(this.Name)) tmp = MinValue(this.Name);
                this.mMin = tmp;
            }
        }
        private int mMax;
        public int Max {
            get => this.mMax;
            set {
                int tmp = value;
                if (tmp > MaxValue(this.Name)) tmp = MaxValue(this.Name);
                if (tmp < MinValue(this.Name)) tmp = MinValue(this.Name);
                this.mMax = tmp;
            }
        }

        public EffectParamName Name { get; set; }

        public override string ToString() {
            string res = Enum.GetName(typeof(EffectParamName), this.Name);
            res += "=" + this.mMin.ToString();
            // On/off names write only the min, as in NIGHT=1; others add the max, as in HOD=6,18.
            if (GetType(this.Name) != EffectParamType.ON_OFF) {
                res += "," + this.mMax.ToString();
            }
            return res;
        }
    }
}
