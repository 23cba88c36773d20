/*
 * Holds a time-ordered list of keys of one kind (translation, rotation or scale) and turns a time
 * into a Transformation. Keys come in through AddKey, which sets Type from the key's class and,
 * unless told not to, sorts the keys by time and widens Length. GetKey assumes that order: it
 * clamps times outside the key range to the end keys and interpolates between the two keys around
 * any other time. Apply and GetTransformation build on GetKey, falling back to the input or a new
 * default Transformation when it finds no key. Equality compares Name and the keys in order,
 * ignoring Type and Length.
 */
using EvviRex.Interfaces.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EvviRex.Geometry
{
    public sealed class Animation : IAnimation, ITransformItem, IEquatable<Animation>
    {
        public string Name { get; set; } = "unknown";
        public AnimationType Type { get; set; }
        public double Length { get; set; } = 0;

        public ITransformItem Clone()
        {
            // Keys are cloned without sorting each one and sorted once afterwards. Length is
            // copied last because adding with sort false never updates it.
            var key = new Animation();
            foreach (var k in Keys)
            {
                key.AddKey(k.Clone(), false);
            }
            key.SortKeys();
            key.Name = Name;
            key.Type = Type;
            key.Length = Length;

            return key;
        }

        /// <summary>
        /// Sorted by time whenever AddKey sorts or SortKeys runs. Methods that pick keys by
        /// position, such as GetKey, GetLength and Reverse, rely on that order.
        /// </summary>
        readonly List<AnimationKey> _keys = new List<AnimationKey>();

        /// <summary>
        /// Read-only wrapper over the live list. It can't add or remove keys, but the keys it
        /// returns are the same objects and can still be changed.
        /// </summary>
        public ReadOnlyCollection<AnimationKey> Keys => _keys.AsReadOnly();

        public void EnsureZeroTimeKey()
        {
            // Acts only when keys exist and the earliest starts after zero. A first key at 0.5
            // gets a copy at 0.0 with the same values, so the start holds those values, and AddKey
            // sorts the copy to the front.
            if (_keys.Count > 0 && _keys[0].Time > 0.0)
            {
                var firstKeyTimeEqualsZero = _keys[0].Clone(0.0);
                AddKey(firstKeyTimeEqualsZero);
            }
        }

        /// if first key has negative time, it will be translated to start from zero
        public void RemoveNegativeTime()
        {
            // Needs at least one key, since _keys[0] throws on an empty list, and needs the keys
            // sorted so that index 0 is the earliest. Times -2, 0, 3 become 0, 2, 5, and Length is
            // left as it was.
            double oldFirstTime = _keys[0].Time;
            
            if (oldFirstTime < 0.0)
            {
                foreach (var animKey in _keys)
                {
                    var newTime = animKey.Time - oldFirstTime;

                    animKey.UpdateTime(newTime);
                }
            }
        }

        public void AddKey(AnimationKey key, bool sort = true)
        {
            // Type is overwritten by every added key, so it reflects the last key's class. An
            // unsupported key throws here, before the list changes.
            SetAnimationType(key);
            _keys.Add(key);
            // Passing false defers sorting for bulk adds, so the caller must call SortKeys or
            // SortKeysAndSetLength before any lookup.
            if (sort)
            {
                SortKeysAndSetLength();
            }
        }

        public void SortKeysAndSetLength()
        {
            SortKeys();
            // Length only grows here: with Length 10 and a last key at 4 it stays 10, and with a
            // last key at 12 it becomes 12.
            Length = Math.Max(Length, GetLength());
        }

        private void SetAnimationType(AnimationKey key)
        {
            Type = key switch
            {
                AnimationKeyTranslation => AnimationType.Position,
                AnimationKeyRotation => AnimationType.Rotation,
                AnimationKeyScale => AnimationType.Scale,
                _ => throw new NotSupportedException("Animation key type is not supported")
            };
        }

        public void Reverse()
        {
            // Needs at least one key. Times are mirrored around the last one: 0, 1, 4 become 4, 3,
            // 0, and after sorting 0, 3, 4 with the values in reverse order. A first time other
            // than zero shifts the result, so 2, 5 become 3, 0.
            var lastTime = _keys[^1].Time;
            foreach (var key in _keys)
            {
                var newTime = lastTime - key.Time;
                key.UpdateTime(newTime);
            }
            SortKeys();
        }

        public void SortKeys()
        {
            // List.Sort is not stable, so keys that share a time may change their relative order.
            _keys.Sort(AnimationKey.TimeComparison);
        }

        private AnimationKey GetKey(double time)
        {
            if (_keys.Count == 0) return null;

            if (_keys.Count == 1)
                return _keys[0];

            // Before the first key and after the last, the end key itself is returned, so the
            // animation holds its end values outside its range.
            if (time < _keys[0].Time)
                return _keys[0];

            if (time > _keys[^1].Time)
                return _keys[^1];

            // An exact time match returns the stored key object itself, while the interpolation
            // below builds a new key.
            foreach (var key in _keys)
            {
                if (key.Time == time)
                    return key;
            }
            // Between neighbours at times 1 and 3, time 2 returns a new key interpolated at 2.
            for (int index = 0; index < _keys.Count - 1; index++)
            {
                if (_keys[index].Time < time && _keys[index + 1].Time > time)
                {
                    return _keys[index].Interpolate(time, _keys[index + 1]);
                }
            }
            // Reached only when nothing above matched, for example with a NaN time; Apply and
            // GetTransformation treat null as no change.
            return null;
        }

        public Vector3D Apply(Vector3D dataIn)
        {
            return Apply(dataIn, 0.0);
        }

        public Vector3D Apply(Vector3D dataIn, double time)
        {
            var key = GetKey(time);

            if (key == null)
            {
                return dataIn;
            }
            else
            {
                return key.GetTransformation().Apply(dataIn);
            }
        }

        public Transformation GetTransformation(double time = 0.0)
        {
            var key = GetKey(time);
            if (key == null)
                return new Transformation();
            return key.GetTransformation();
        }

        public double GetLength()
        {
            if (_keys.Count == 0)
            {
                return 0.0; // 0 indicates no animation
            }
            else
            {
                const double min = 0.0;
                // Clamps the last key's time into 0..32767 (short.MaxValue): -1 gives 0 and 40000
                // gives 32767. Only the last key is read, so the keys must be sorted.
                var max = Convert.ToDouble(short.MaxValue);
                return Math.Max(min, Math.Min(max, _keys[^1].Time));
            }
        }

        public bool IsAnimation()
        {
            return true;
        }

        // Calculates a rotation axis based on quaternion data, defaults to Z axis
        public Vector3D GetRotationAxis()
        {
            if (Type == AnimationType.Rotation)
            {
                for (int i = 1; i < Keys.Count; i++)
                {
                    // Casts every key to AnimationKeyRotation, so this relies on Type matching the
                    // stored keys.
                    var rotKey1 = (AnimationKeyRotation)Keys[i];
                    var rotKey2 = (AnimationKeyRotation)Keys[i - 1];

                    var angle = 2.0 * Math.Acos(rotKey1.QW);
                    var angle2 = 2.0 * Math.Acos(rotKey2.QW);

                    // For a unit quaternion, len is sin(angle / 2), so dividing the vector part by
                    // it gives the unit axis. When QW is ±1, len is zero and the axis becomes NaN
                    // or infinite, so the loop moves on to the next pair.
                    var len = Math.Sqrt(1 - rotKey1.QW * rotKey1.QW);

                    var axis = new Vector3D(rotKey1.QX / len, rotKey1.QY / len, rotKey1.QZ / len);

                    // The axis is flipped when the angle falls from the previous key to this one,
                    // so it points the way the angle is changing.
                    if ((angle - angle2) < 0) axis *= -1;

                    if (!(double.IsNaN(axis.X) || double.IsInfinity(axis.X)))
                    {
                        return axis;
                    }
                }
            }
            // Z is returned with fewer than two keys, with a Type other than Rotation, or when no
            // pair gives a finite axis.
            return new Vector3D(0, 0, 1);
        }

        public void SetAnimationAroundAxes(
            Vector3D axisIn,
            double startAngle,
            double endAngle,
            double duration,
            double offsetAngle = 0.0)
        {
            _keys.Clear();
            // Existing keys are discarded. The axis is normalized here because the axis-angle key
            // constructor uses its axis as given.
            var axis = axisIn.Normalize();

            // Five keys are placed at quarter steps of duration. When the two angles don't have
            // opposite signs, each step adds a quarter of the span: 10 to 50 gives 10, 20, 30, 40,
            // 50.
            double step = duration / 4;
            double deltaAngle = (endAngle - startAngle) / 4;
            var deltaAngleAfter = deltaAngle;

            // When the range crosses zero, the first half runs from startAngle to zero and the
            // second half from zero to endAngle, so key 2 lands exactly on zero: -40 to 80 gives
            // -40, -20, 0, 40, 80. offsetAngle is subtracted from every key.
            if ((startAngle < 0.0 && endAngle > 0.0) || (startAngle > 0.0 && endAngle < 0.0))
            {
                deltaAngle = -startAngle / 2;
                deltaAngleAfter = endAngle / 2;
            }

            _keys.Add(new AnimationKeyRotation(0 * step, axis, startAngle - offsetAngle + (0 * deltaAngle)));
            _keys.Add(new AnimationKeyRotation(1 * step, axis, startAngle - offsetAngle + (1 * deltaAngle)));
            _keys.Add(new AnimationKeyRotation(2 * step, axis, startAngle - offsetAngle + (2 * deltaAngle)));
            _keys.Add(new AnimationKeyRotation(3 * step, axis, startAngle - offsetAngle + (2 * deltaAngle) + (1 * deltaAngleAfter)));
            _keys.Add(new AnimationKeyRotation(4 * step, axis, startAngle - offsetAngle + (2 * deltaAngle) + (2 * deltaAngleAfter)));
            // Keys go straight into the list, bypassing AddKey, so Type and Length are set here
            // directly; Length is replaced, not widened.
            Type = AnimationType.Rotation;
            Length = duration;
        }

        public static bool operator == (Animation lhs, Animation rhs)
        {
            if (rhs is null)
                return lhs is null;

            if (lhs is null)
                return false;

            // Keys are compared in order using AnimationKey equality; Type and Length play no
            // part.
            if (lhs.Name == rhs.Name && lhs.Keys.Count == rhs.Keys.Count)
            { 
                for (int i = 0; i < lhs.Keys.Count; i++)
                {
                    if (lhs.Keys[i] != rhs.Keys[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        public static bool operator != (Animation lhs, Animation rhs) => !(lhs == rhs);

        public bool Equals(Animation other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            if (obj is not Animation key)
                return false;

            return this == key;
        }

        public override int GetHashCode()
        {
            // Hashing by Name alone stays consistent with ==, since equal animations have equal
            // names.
            return Name.GetHashCode();
        }

        public override string ToString()
        {
            // Shows the clamped GetLength value, which can differ from the Length property.
            return $"{Name} len={GetLength()}";
        }

        public void ClearKeys()
        {
            // Leaves Length and Type unchanged, as does RemoveKeyAt.
            _keys.Clear();
        }

        public void RemoveKeyAt(int index)
        {
            _keys.RemoveAt(index);
        }

        public void ApplyTransformation(Transformation trans)
        {
            // Each key reshapes its own values with the same transformation, while key times and
            // order stay as they are.
            foreach (var key in Keys)
            {
                key.ApplyTransformation(trans);
            }
        }

        /// <summary>
        /// Check if animation changes anything significant over its keys
        /// </summary>
        /// <param name="scale">Desired scale of the animation</param>
        /// <param name="epsilon">General accuracy</param>
        /// <returns></returns>
        public bool IsEmptyAnimation(double scale, double epsilon)
        {
            if (Keys.Count == 0)
            {
                return true;
            }

            if (Type == AnimationType.Rotation)
            {
                scale = 1.0; // On rotation animation we don't want to scale
            }

            // All four data slots of each key are compared with the first key; translation and
            // scale keys keep slot 3 at zero unless UpdateValues sets it. Translation x 0 and
            // 0.002 with scale 1000 and epsilon 1 gives 2 > 1, so the animation is not empty.
            var key0 = Keys[0];

            for (int j = 1; j < Keys.Count; j++)
            {
                if (Math.Abs((Keys[j]._data[0] - key0._data[0]) * scale) > epsilon ||
                    Math.Abs((Keys[j]._data[1] - key0._data[1]) * scale) > epsilon ||
                    Math.Abs((Keys[j]._data[2] - key0._data[2]) * scale) > epsilon ||
                    Math.Abs((Keys[j]._data[3] - key0._data[3]) * scale) > epsilon)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
