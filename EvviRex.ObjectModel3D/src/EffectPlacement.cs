/*
 * Describes effect placements at a latitude and longitude, together with the parameters that drive
 * them. EffectPlacement adds an effect name and a raw parameter string to the generic placement
 * data. EffectParam models one named parameter: its Min and Max are clamped to a range picked by
 * its name, and it renders itself as NAME=min or NAME=min,max.
 */
using System;
using EvviRex.Geometry;
using EvviRex.FSUtils;
using EvviRex.Utils;
using System.Drawing.Design;

namespace EvviRex.ObjectModel3D
{
    public class EffectPlacement : GenericPlacement
    {
        /// <summary>
        /// Copies position, orientation, complexity, AltIsAgl and both effect fields. The other
        /// flags and InstanceID of the generic placement keep their defaults in the copy.
        /// </summary>
        public EffectPlacement Clone()
        {
            return new EffectPlacement(this.Latitude, this.Longitude)
            {
                Altitude = this.Altitude,
                Heading = this.Heading,
                Pitch = this.Pitch,
                Roll = this.Roll,
                Complexity = this.Complexity,
                AltIsAgl = this.AltIsAgl,
                EffectName = this.EffectName,
                EffectParam = this.EffectParam

            };
        }

        public EffectPlacement()
        {
            // A new placement starts at zero altitude and zero heading, pitch and roll, with
            // AltIsAgl set and complexity taken from the settings.
            Altitude = 0.0;
            Heading = 0.0;
            Pitch = 0.0;
            Roll = 0.0;
            Complexity = ObjectModel3DSettings.Default.DefaultImageComplexity;
            AltIsAgl = true;
        }

        public EffectPlacement(double lat, double lon) : this()
        {
            Latitude = lat;
            Longitude = lon;
        }

        public string EffectName { get; set; }
        public string EffectParam { get; set; }
    }

     

    public class EffectParam
    {
        public enum EffectParamType
        {
            MIN_MAX,
            ON_OFF,
            RANDOM
        }

        public enum EffectParamName
        {
            RANDOM,
            YEAR,
            MOY,
            DOM,
            HOD,
            MOH,
            SOM,
            DAWN,
            DAY,
            DUSK,
            NIGHT,
            DURATION
        }

        public EffectParamName Name { get; set; }

        /// <summary>
        /// RANDOM has its own type, DAWN, DAY, DUSK and NIGHT are on/off switches, and every other
        /// name is a min/max range.
        /// </summary>
        public static EffectParamType GetType(EffectParamName name)
        {
            if (name == EffectParamName.RANDOM)
            {
                return EffectParamType.RANDOM;
            }
            else if (name == EffectParamName.DUSK
                   || name == EffectParamName.DAWN
                   || name == EffectParamName.DAY
                   || name == EffectParamName.NIGHT)
            {
                return EffectParamType.ON_OFF;
            }
            else
            {
                return EffectParamType.MIN_MAX;
            }
        }

        public static int MinValue(EffectParamName name)
        {
            if (name == EffectParamName.DOM ||
                name == EffectParamName.MOY)
            {
                return 1;
            }
            else
            {
                return 0;
            }
   
        }

        /// <summary>
        /// The fallback of 1 covers the on/off names, so with MinValue 0 they can hold only 0 or 1.
        /// </summary>
        public static int MaxValue(EffectParamName name)
        {
            if (name == EffectParamName.YEAR ||
              name == EffectParamName.DURATION)
            {
                return 9999;
            }
            else if (name == EffectParamName.RANDOM)
            {
                return 100;
            }
            else if (name == EffectParamName.SOM ||
              name == EffectParamName.MOH)
            {
                return 59;
            }
            else if (name == EffectParamName.DOM)
            {
                return 31;
            }
            else if (name == EffectParamName.HOD)
            {
                return 23;
            }
            else if (name == EffectParamName.MOY)
            {
                return 12;
            }
            else
            {
                return 1; // on/off effects   
            }
        }

        // Integer value, interpretation depends on the context
        private int mMin;
        private int mMax;

        /// <summary>
        /// Both setters clamp against the bounds of the current Name, so set Name first; changing
        /// Name later does not re-clamp stored values. For example, with Name HOD, setting Min to
        /// 30 stores 23.
        /// </summary>
        public int Min {
            get
            {
                return this.mMin;
            }
            set {
                var mValue = value;
                if (mValue > MaxValue(this.Name)) { mValue = MaxValue(this.Name); }
                if (mValue < MinValue(this.Name)) { mValue = MinValue(this.Name); }
                this.mMin = mValue;
            }
        }
        public int Max
        {
            get
            {
                return this.mMax;
            }
            set
            {
                var mValue = value;
                if (mValue > MaxValue(this.Name)) { mValue = MaxValue(this.Name); }
                if (mValue < MinValue(this.Name)) { mValue = MinValue(this.Name); }
                this.mMax = mValue;
            }
        }

        public override string ToString()
        {
            string paramName = System.Enum.GetName(typeof(EffectParamName), Name);
            string paramValue = paramName + "=" + mMin.ToString();

            // On/off parameters print only Min. For example, DAY with Min 5 (stored as 1) gives
            // "DAY=1", and HOD with Min 6 and Max 30 gives "HOD=6,23".
            if (GetType(this.Name) != EffectParamType.ON_OFF)
            {
                paramValue += "," + this.mMax.ToString();
            }
            return paramValue;
        }
    }
}
