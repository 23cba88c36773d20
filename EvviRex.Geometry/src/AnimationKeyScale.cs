/*
 * A scale key holding per-axis factors in the first three data slots. It blends linearly between
 * keys, and a factor of 1 on every axis counts as no change.
 */
namespace EvviRex.Geometry
{
    public class AnimationKeyScale : AnimationKey
    {
        public override AnimationKey Clone()
        {
            return new AnimationKeyScale(_time, _data[0], _data[1], _data[2]);
        }

        public override AnimationKey Clone(double newTime)
        {
            return new AnimationKeyScale(newTime, _data[0], _data[1], _data[2]);
        }

        public override Transformation GetTransformation()
        {
            var trans = new Transformation();
            trans.SetScale(X, Y, Z);
            return trans;
        }

        public override void ApplyTransformation(Transformation trans)
        {
            var keyTrans = new Transformation();
            keyTrans.SetScale(X, Y, Z);
            // The key's scale is combined with trans through Multiply, and only the per-axis
            // scales that GetScales reads back from the product are kept; the time is unchanged.
            var tempTrans = keyTrans.Multiply(trans);

            var scales = tempTrans.GetScales();
            _data[0] = scales.X;
            _data[1] = scales.Y;
            _data[2] = scales.Z;
        }

        public override AnimationKey Interpolate(double time, AnimationKey otherKey)
        {
            var oKey = (AnimationKeyScale)otherKey;

            if (X == oKey.X && Y == oKey.Y && Z == oKey.Z)
            {
                return new AnimationKeyScale(time, X, Y, Z);
            }

            // Interpolation factor
            var totalTime = oKey.Time - Time;
            // Linear blend of each factor: factors 1 at time 0 and 3 at time 2 give 2 at time 1.
            double t = (time - Time) / totalTime;

            var res = new double[3];

            for (int i = 0; i < 3; i++)
            {
                res[i] = _data[i] + t * (oKey._data[i] - _data[i]);
            }
            return new AnimationKeyScale(time, res[0], res[1], res[2]);
        }

        public override bool NonZeroKey()
        {
            var scale = GetTransformation().GetScales();
            // Exact comparison with 1.0, so a factor of 1.0000001 counts as a change.
            return (scale.X != 1.0 || scale.Y != 1.0 || scale.Z != 1.0);
        }

        public AnimationKeyScale(double time, double x, double y, double z)
        {
            // Slot 3 keeps its default zero, which IsEmptyAnimation and equality still compare.
            _time = time;
            _data[0] = x;
            _data[1] = y;
            _data[2] = z;
        }

        public double X
        {
            get { return _data[0]; }
        }

        public double Y
        {
            get { return _data[1]; }
        }

        public double Z
        {
            get { return _data[2]; }
        }
    }
}
