/*
 * A translation key holding an x, y, z offset in the first three data slots. It blends linearly
 * between keys, and a zero-length offset counts as no movement.
 */
namespace EvviRex.Geometry
{
    public class AnimationKeyTranslation : AnimationKey
    {
        public override AnimationKey Clone()
        {
            return new AnimationKeyTranslation(_time, _data[0], _data[1], _data[2]);
        }

        public override AnimationKey Clone(double newTime)
        {
            return new AnimationKeyTranslation(newTime, _data[0], _data[1], _data[2]);
        }

        public override Transformation GetTransformation()
        {
            var trans = new Transformation();
            trans.SetTranslation(X, Y, Z);
            return trans;
        }

        public override void ApplyTransformation(Transformation trans)
        {
            Vector3D translation = new (_data[0], _data[1], _data[2]);
            // The offset is passed through trans.Apply, and the result replaces the stored
            // components, with the time unchanged.
            translation = trans.Apply(translation);
            _data[0] = translation.X;
            _data[1] = translation.Y;
            _data[2] = translation.Z;
        }

        public override AnimationKey Interpolate(double time, AnimationKey otherKey)
        {
            var oKey = otherKey as AnimationKeyTranslation;

            if (X == oKey.X && Y == oKey.Y && Z == oKey.Z)
            {
                return new AnimationKeyTranslation(time, X, Y, Z);
            }

            // Interpolation factor
            var totalTime = oKey.Time - Time;
            // Offsets (0, 0, 0) at time 2 and (4, 0, 0) at time 4 give (2, 0, 0) at time 3.
            double t = (time - Time) / totalTime;

            var res = new double[3];

            for (int i = 0; i < 3; i++)
            {
                res[i] = _data[i] + t * (oKey._data[i] - _data[i]);
            }
            return new AnimationKeyTranslation(time, res[0], res[1], res[2]);
        }

        public override bool NonZeroKey()
        {
            return GetTransformation().GetTranslation().Length() > 0;
        }

        public void Scale(double scale)
        {
            // Multiplies the stored offset in place; the time and slot 3 are left untouched.
            _data[0] *= scale;
            _data[1] *= scale;
            _data[2] *= scale;
        }

        public AnimationKeyTranslation(double time, double x, double y, double z)
        {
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
