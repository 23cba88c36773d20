/*
 * A rotation key that stores a quaternion as x, y, z, w in the four data slots. The component
 * constructor normalizes its input and maps an all-zero quaternion to identity (0, 0, 0, 1). The
 * axis-angle constructor takes degrees and uses the axis as given. Interpolate performs spherical
 * linear interpolation along the shorter arc, and ApplyTransformation sends the vector part
 * through a transformation while keeping its length.
 */
using System;

namespace EvviRex.Geometry
{
    public sealed class AnimationKeyRotation : AnimationKey
    {
        public override AnimationKey Clone()
        {
            return new AnimationKeyRotation(_time, _data[0], _data[1], _data[2], _data[3]);
        }

        public override AnimationKey Clone(double newTime)
        {
            return new AnimationKeyRotation(newTime, _data[0], _data[1], _data[2], _data[3]);
        }

        public override Transformation GetTransformation()
        {
            var trans = new Transformation();
            trans.SetRotation(Quaternion);
            return trans;
        }

        public override void ApplyTransformation(Transformation trans)
        {
            // The determinant is used to check for mirrored transformations
            // and applied to the quaternion data in the end
            var deter = trans.Matrix.SubMatrix(3, 3).Determinant();

            // Quaternions can't be transformed, but can change their rotational velocity based on the mirror
            var point = new Vector3D(QX, QY, QZ);
            // The vector part's original length is restored below so that the quaternion keeps its
            // magnitude when the transformation scales.
            var oldLen = point.Length();
            point = trans.Apply(point);  
            var newLen = point.Length();
            
            if (oldLen != newLen && newLen > 0)
            {
                point *= (oldLen / newLen);
            }

            for (int i = 0; i < 3; i++)
            {
                // A negative determinant (a mirror) negates x, y and z, which turns the rotation
                // the other way, and QW is left as is. A zero determinant makes Math.Sign return 0
                // and clears the vector part.
                _data[i] = Math.Sign(deter) * point.GetElement(i);
            }
		}

        public override AnimationKey Interpolate(double time, AnimationKey otherKey)
        {
            var oKey = (AnimationKeyRotation)otherKey;

            if (QX == oKey.QX && QY == oKey.QY && QZ == oKey.QZ && QW == oKey.QW)
            {
                return new AnimationKeyRotation(time, QX, QY, QZ, QW);
            }

            const double eps = 1e-6;

            // Dot product
            double cosHalfTheta = 0.0;
            for (int i = 0; i < 4; i++)
            {
                cosHalfTheta += _data[i] * oKey._data[i];
            }

            // The clamp keeps Acos defined when rounding pushes the dot product just past ±1.
            cosHalfTheta = Math.Clamp(cosHalfTheta, -1.0, 1.0);

            var factor = 1.0;

            // q and -q describe the same rotation, so flipping the other key when the dot product
            // is negative takes the shorter arc.
            if (cosHalfTheta < 0)
            {
                factor = -1.0;
                cosHalfTheta = -cosHalfTheta;
            }

            var halfTheta = Math.Acos(cosHalfTheta);

            // Nearly identical rotations would divide by a sine close to zero, so this key's
            // values are returned at the new time instead.
            if (Math.Abs(halfTheta) < eps)
            {
                return new AnimationKeyRotation(time, QX, QY, QZ, QW);
            }

            // Interpolation factor
            var totalTime = oKey.Time - Time;
            // Keys at times 1 and 3 with time 2 give t = 0.5, and ratio1 and ratio2 then weight
            // both quaternions equally.
            double t = (time - Time) / totalTime;

            var sinHalfTheta = Math.Sin(halfTheta);

            var ratio1 = Math.Sin(halfTheta * (1.0 - t)) / sinHalfTheta;
            var ratio2 = Math.Sin(halfTheta * t) / sinHalfTheta;

            var quat = new double[4];

            for (int i = 0; i < 4; i++)
            {
                quat[i] = ratio1 * _data[i] + factor * ratio2 * oKey._data[i];
            }

            // The constructor renormalizes the blended quaternion.
            return new AnimationKeyRotation(time, quat[0], quat[1], quat[2], quat[3]);
        }

        public override bool NonZeroKey()
        {
            // Nonzero when any angle of the ZXY intrinsic Euler decomposition is nonzero.
            return GetTransformation().GetRotation(AxisRotationOrder.ZXY_Intrinsic).Length() > 0;
        }

        public AnimationKeyRotation(double time, Quaternion quaternion) : 
            this(time, quaternion.X, quaternion.Y, quaternion.Z, quaternion.W)
        {
        }

        public AnimationKeyRotation(double time, double q0, double q1, double q2, double q3)
        {
            _time = time;
            double len = Math.Sqrt((q0 * q0) + (q1 * q1) + (q2 * q2) + (q3 * q3));
            if (len == 0.0)
            {
                _data[0] = 0.0;
                _data[1] = 0.0;
                _data[2] = 0.0;
                _data[3] = 1.0;
            }
            else
            {
                _data[0] = q0 / len;
                _data[1] = q1 / len;
                _data[2] = q2 / len;
                _data[3] = q3 / len;
            }
        }

        public AnimationKeyRotation(double time, Vector3D normal, double angle)
        {
            _time = time;
            // 90 degrees about (0, 0, 1) stores (0, 0, 0.7071, 0.7071).
            angle = angle * Math.PI / 180.0;
            _data[0] = normal.X * Math.Sin(angle / 2);
            _data[1] = normal.Y * Math.Sin(angle / 2);
            _data[2] = normal.Z * Math.Sin(angle / 2);
            _data[3] = Math.Cos(angle / 2); 
        }

        public Quaternion Quaternion
        {
            get { return new Quaternion(QX, QY, QZ, QW); }
        }

        public double QX
        {
            get { return _data[0]; }
        }

        public double QY
        {
            get { return _data[1]; }
        }

        public double QZ
        {
            get { return _data[2]; }
        }

        public double QW
        {
            get { return _data[3]; }
        }
    }
}
