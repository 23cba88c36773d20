/*
 * Base class for time-stamped animation keys. Each key stores a time and four numbers whose
 * meaning its subclass defines, and subclasses supply cloning, interpolation and conversion to a
 * Transformation. Two keys are equal only if they have the same runtime class, the same time and
 * exactly equal values in all four slots.
 */
using System;

namespace EvviRex.Geometry
{
    public abstract class AnimationKey : IEquatable<AnimationKey>
    {
        /// <summary>
        /// Comparison delegate to sort lists with AnimationKeys based on time.
        /// </summary>
        public static Comparison<AnimationKey> TimeComparison { get; } =
           (k1, k2) => { return k1.Time.CompareTo(k2.Time); };

        /// <summary>
        /// Time when this key-frame should be executed.
        /// </summary>
        internal double _time;

        /// <summary>
        /// Values of this animation key (Translation RelativeDeltaMove in three axes, Rotation in Quaternions, Scale / relative scaling in three axes).
        /// </summary>
        internal double[] _data = new double[4];

        protected AnimationKey()
        {
        }

        public abstract AnimationKey Clone();

        public abstract AnimationKey Clone(double newTime);

        public double Time
        {
            get { return _time; }
        }

        public double[] Data
        {
            // Returns the live array, so writes through it change the key directly.
            get { return _data; }
        }

        /// <summary>
        /// Changing the time doesn't re-sort any Animation that holds the key; call its SortKeys
        /// afterwards.
        /// </summary>
        public void UpdateTime(double newTime)
        {
            _time = newTime;
        }

        /// <summary>
        /// neww defaults to 0, which suits translation and scale keys. Rotation values set here
        /// skip the normalization that the rotation constructor performs.
        /// </summary>
        public void UpdateValues(double newTime, double newx, double newy, double newz, double neww = 0.0)
        {
            _time = newTime;
            _data[0] = newx;
            _data[1] = newy;
            _data[2] = newz;
            _data[3] = neww;
        }

        public abstract Transformation GetTransformation();

        public abstract void ApplyTransformation(Transformation trans);

        public abstract AnimationKey Interpolate(double time, AnimationKey otherKey);

        public abstract bool NonZeroKey();

        public static bool operator ==(AnimationKey lhs, AnimationKey rhs)
        {
            if (rhs is null)
            {
                return lhs is null;
            }

            if (lhs is null)
            {
                return false;
            }

            // Exact double comparison, so values that differ only by rounding make the keys
            // unequal.
            if (lhs.GetType() == rhs.GetType() && 
                lhs.Time == rhs.Time && 
                lhs._data[0] == rhs._data[0] &&
                lhs._data[1] == rhs._data[1] &&
                lhs._data[2] == rhs._data[2] &&
                lhs._data[3] == rhs._data[3])
            {
                return true;
            }
            return false;
        }

        public static bool operator !=(AnimationKey lhs, AnimationKey rhs) => !(lhs == rhs);

        public bool Equals(AnimationKey other)
        {
            if (other == null || GetType() != other.GetType())
            {
                return false;
            }

            return this == other;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            return this == (AnimationKey)obj;
        }

        public override int GetHashCode()
        {
            // Hashing on Time alone agrees with ==, since equal keys share their time.
            return Time.GetHashCode();
        }
    }
}
