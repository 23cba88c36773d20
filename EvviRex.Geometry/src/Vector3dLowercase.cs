/*
 * Vector3d holds a homogeneous 3D vector: x, y and z plus w, where w of 0 marks a direction
 * (Normal) and w of 1 a position (Coordinate). The constructors and the Type setter keep w at 0 or
 * 1, and the arithmetic operators copy the left operand's Type into their result. Dot, Cross,
 * Length, Normalize and the angle helpers use only x, y and z. Equality compares all four
 * components within a small tolerance, while the hash uses only x, y and z. GetSeed reduces x and
 * y to an integer seed through Seed2.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.IO;

namespace EvviRex.Geometry
{
    public class Vector3d
    {

        /// <summary>
        /// Per-component tolerance used by ==; it is applied to w as well as x, y and z.
        /// </summary>
        const double eps = 0.000000000001d;

        public enum VectorType { Coordinate, Normal };

        #region 性质

        [Browsable(false)]
        public double x { get; set; }

        [Browsable(false)]
        public double y { get; set; }

        [Browsable(false)]
        public double z { get; set; }

        /// <summary>
        /// for alignment, normally = 1;
        /// W = 0 for NORMAL
        /// </summary>
        [Browsable(false)]
        public double w { get; set; }

        /// <summary>
        /// Indices 0, 1 and 2 map to x, y and z; any other index, including negative ones, reads w,
        /// so GetElement(7) returns w.
        /// </summary>
        public double GetElement(int index)
        {
            if (index == 0)
                return x;
            else if (index == 1)
                return y;
            else if (index == 2)
                return z;
            else
                return w;
        }

        /// <summary>
        /// As in GetElement, any index other than 0, 1 or 2 writes w.
        /// </summary>
        public void SetElement(int index, double value)
        {
            if (index == 0)
                x = value;
            else if (index == 1)
                y = value;
            else if (index == 2)
                z = value;
            else
                w = value;
        }

        #endregion

        #region 构造函数

        public Vector3d()
        {
            x = 0;
            y = 0;
            z = 0;
            w = 1;
        }

        public Vector3d(VectorType type)
        {
            x = 0;
            y = 0;
            z = 0;
            if (type == VectorType.Normal)
            {
                w = 0;
            }
            else w = 1;
        }

        public Vector3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            w = 1;
        }

        /// <summary>
        /// Only the first three entries are read, so an array shorter than three throws
        /// IndexOutOfRangeException; the floats are widened to double.
        /// </summary>
        public Vector3d(float[] pos)
        {
            x = pos[0];
            y = pos[1];
            z = pos[2];
            w = 1;
        }

        public Vector3d(double x, double y, double z, VectorType type)
        {
            this.x = x;
            this.y = y;
            this.z = z;

            if (type == VectorType.Normal)
            {
                w = 0;
            }
            else w = 1;
        }

        #endregion

        #region UP

        /// <summary>
        /// A new instance is built on every access, so a caller can change the result without
        /// affecting other callers.
        /// </summary>
        public static Vector3d Up
        {
            get
            {
                return new Vector3d(0, 0, 1);
            }
        }

        #endregion

        #region 类型

        [Browsable(false)]
        public VectorType Type
        {
            // Only a w of exactly 0 reads as Normal; any other w, such as 0.5 written through
            // SetElement, reads as Coordinate.
            get
            {
                if (w == 0)
                {
                    return VectorType.Normal;
                }
                else return VectorType.Coordinate;
            }
            set
            {
                if (value == VectorType.Normal)
                {
                    w = 0;
                }
                else w = 1;
            }
        }

        #endregion

        #region 拷贝函数

        //浅拷贝
        public Vector3d Clone()
        {
            // The copy is rebuilt through Type, so a w other than 0 or 1 comes back as 1.
            return new Vector3d(x, y, z, Type);
        }

        #endregion

        #region 函数库
        /// <summary>
        /// 两个向量夹角（指定自身为正方向）
        /// [0,360)
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public double AngleWith(Vector3d v)
        {
            Vector3d unitV = v.Normalize();
            // this × (0,0,1) is (y, -x, 0), so the test sign comes from the XY components only.
            // For this = (1,0,0): v = (0,1,0) gives -1 and returns 360 - 90 = 270; v = (0,-1,0)
            // gives 1 and returns 90. A result of 0 returns the shortest angle.
            if (Cross(new Vector3d(0.0, 0.0, 1.0)).Dot(unitV) < 0.0)
            {
                return 360.0 - this.ShortestAngleWith(v);
            }
            return this.ShortestAngleWith(v);
        }

        /// <summary>
        /// 两个向量夹角（最短的）
        /// [0,180]
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public double ShortestAngleWith(Vector3d v)
        {
            // Returns degrees. A zero-length input normalises to the zero vector, so the dot is 0
            // and the result is 90.
            Vector3d unitThis = this.Normalize();
            Vector3d unitV = v.Normalize();
            // Rounding of normalised inputs can push the dot product outside [-1, 1], so it is
            // clamped to that range before Acos. A NaN result is returned as 0.
            double angle = Math.Acos(Math.Max(-1.0, Math.Min(1.0, unitThis.Dot(unitV)))) * 180.0 / Math.PI;
            if (double.IsNaN(angle))
            {
                return 0.0;
            }
            return angle;
        }

        /// <summary>
        /// 叉乘
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public Vector3d Cross(Vector3d v)
        {
            // The result is always a Coordinate (w = 1) whatever the inputs' Type; (1,0,0) ×
            // (0,1,0) gives (0,0,1).
            Vector3d result = new Vector3d();
            result.x = (this.y * v.z - this.z * v.y);
            result.y = (v.x * this.z - this.x * v.z);
            result.z = (this.x * v.y - this.y * v.x);
            return result;
        }

        /// <summary>
        /// 距离, XYZ 欧几里得距离
        /// </summary>
        /// <param name="vec"></param>
        /// <returns></returns>
        public double Distance(Vector3d vec)
        {
            return (this - vec).Length();
        }

        /// <summary>
        /// 点乘
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public double Dot(Vector3d v)
        {
            return this.x * v.x + this.y * v.y + this.z * v.z;
        }

        /// <summary>
        /// 向量长度，XYZ 长度
        /// </summary>
        /// <returns></returns>
        public double Length()
        {
            return Math.Sqrt(this.Dot(this));
        }

        /// <summary>
        /// Negates x, y and z in place and leaves w, so the Type is kept.
        /// </summary>
        public void Flip()
        {
            this.x = -this.x;
            this.y = -this.y;
            this.z = -this.z;
        }

        /// <summary>
        /// 归一化
        /// </summary>
        /// <returns></returns>
        public Vector3d Normalize()
        {
            // The Type is kept. A zero length is replaced by 1, so a zero vector comes back as a
            // zero vector instead of NaN components.
            Vector3d normalized = new Vector3d(this.Type);
            double length = this.Length();
            if (length == 0.0)
            {
                length = 1.0;
            }
            normalized.x = this.x / length;
            normalized.y = this.y / length;
            normalized.z = this.z / length;
            return normalized;
        }

        public override string ToString()
        {
            // StringWriter formats with the current culture, so the decimal separator depends on
            // that culture.
            using (StringWriter stringWriter = new StringWriter())
            {
                stringWriter.Write("{0},{1},{2}", this.x, this.y, this.z);
                return stringWriter.ToString();
            }
        }

        #endregion

        #region 运算符

        /// <summary>
        /// The result takes v1's Type, so Coordinate minus Coordinate is still a Coordinate with w
        /// = 1.
        /// </summary>
        public static Vector3d operator -(Vector3d v1, Vector3d v2)
        {
            return new Vector3d(v1.x - v2.x, v1.y - v2.y, v1.z - v2.z, v1.Type);
        }

        public static Vector3d operator *(Vector3d v, double mult)
        {
            return new Vector3d(v.x * mult, v.y * mult, v.z * mult, v.Type);
        }
        public static Vector3d operator *(double mult, Vector3d v)
        {
            return v * mult;
        }
        /// <summary>
        /// Component-wise product, neither dot nor cross.
        /// </summary>
        public static Vector3d operator *(Vector3d v1, Vector3d v2)
        {
            return new Vector3d(v1.x * v2.x, v1.y * v2.y, v1.z * v2.z, v1.Type);
        }

        public static Vector3d operator /(Vector3d v, double frac)
        {
            return new Vector3d(v.x / frac, v.y / frac, v.z / frac, v.Type);
        }

        /// <summary>
        /// Component-wise division; a zero component in v2 gives infinity or NaN under IEEE rules
        /// rather than throwing.
        /// </summary>
        public static Vector3d operator /(Vector3d v1, Vector3d v2)
        {
            return new Vector3d(v1.x / v2.x, v1.y / v2.y, v1.z / v2.z, v1.Type);
        }

        public static Vector3d operator +(Vector3d v1, Vector3d v2)
        {
            return new Vector3d(v1.x + v2.x, v1.y + v2.y, v1.z + v2.z, v1.Type);
        }

        /// <summary>
        /// Two nulls are equal and one null is unequal. Because w is compared, a Normal and a
        /// Coordinate with the same x, y and z are unequal.
        /// </summary>
        public static bool operator ==(Vector3d lhs, Vector3d rhs)
        {
            if ((object)rhs == null)
                return (object)lhs == null;
            if ((object)lhs == null)
                return false;
            for (int i = 0; i < 4; ++i)
            {
                if (Math.Abs(lhs.GetElement(i) - rhs.GetElement(i)) > eps)
                {
                    return false;
                }
            }
            return true;
        }
        public static bool operator !=(Vector3d lhs, Vector3d rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Vector3d))
            {
                return false;
            }
            return this == (Vector3d)obj;
        }

        /// <summary>
        /// The hash is 64x + 4096y + 262144z truncated to int and ignores w; for (1,2,3) it is 64 +
        /// 8192 + 786432 = 794688.
        /// </summary>
        public override int GetHashCode()
        {
            double hash = 0.0;
            double weight = 64.0;
            for (int i = 0; i < 3; i++)
            {
                hash += weight * this.GetElement(i);
                weight *= 64.0;
            }
            return (int)hash;
        }
        #endregion

        #region 加扰（取小数点后三位作为种子，增强各向异性）

        /// <summary>
        /// XORs the absolute input with a constant, then takes one linear congruential step. The
        /// multiply and add run in int arithmetic before the long modulus, so the result can be
        /// negative. Math.Abs throws OverflowException for int.MinValue.
        /// </summary>
        private static int Seed2(int _s)
        {
            int mixed = 192837463 ^ Math.Abs(_s);
            int multiplier = 1664525;
            int increment = 1013904223;
            long modulus = 4294967296L;
            return (int)((mixed * multiplier + increment) % modulus);
        }

        public int GetSeed()
        {
            // x is offset by 180 and y by 90, then each is scaled by 1000 and a further factor; z
            // is not used. Convert.ToInt32 rounds and throws OverflowException outside the int
            // range. x = 0 gives 350,460,000, but x = 1000 gives 2,297,460,000, which overflows.
            int xSeed = Vector3d.Seed2(Convert.ToInt32((this.x + 180.0) * 1000.0 * 1947.0));
            int ySeed = Vector3d.Seed2(Convert.ToInt32((this.y + 90.0) * 1000.0 * 2904.0));
            return Vector3d.Seed2(xSeed ^ ySeed);
        }

        #endregion
    }
}
