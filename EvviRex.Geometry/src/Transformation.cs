/*
 * Represents an affine transform as one 4x4 matrix whose upper-left 3x3 block holds rotation and
 * scale and whose last column holds translation, and maps points, normals, vertices and triangles
 * through it. Setters edit that matrix in place: SetRotation overwrites the whole 3x3 block,
 * SetScale multiplies its columns and SetTranslation writes only the last column, so a scale must
 * be applied after the rotation or it is lost. Getters read the same block back, with GetScales
 * giving the column lengths that GetRotation divides out before extracting Euler angles. Multiply
 * and ApplyTransformation compose in opposite orders, and ExtractMirrorTransformation splits a
 * reflection off this instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvviRex.Interfaces;

namespace EvviRex.Geometry;

public sealed class Transformation : ITransformItem, IEquatable<Transformation>
{
	/// <summary>
	/// Starts as the 4x4 identity; rows 0-2 of column 3 hold the translation. The setter replaces
	/// the whole matrix, as ApplyTransformation and ExtractMirrorTransformation do.
	/// </summary>
	public Matrix Matrix { get; set; } = Matrix.IdentityMatrix(4);

	public ITransformItem Clone()
	{
		return new Transformation
		{
			Matrix = Matrix.Clone()
		};
	}

	public Transformation Inverse()
	{
		return new Transformation
		{
			Matrix = Matrix.Inverse()
		};
	}

	/// <summary>
	/// Each corner goes through Apply(Vertex), so positions take the full matrix while normals take
	/// only the 3x3 block.
	/// </summary>
	public Triangle Apply(Triangle t)
	{
		Vertex a = Apply(t.Vertices[0]);
		Vertex b = Apply(t.Vertices[1]);
		Vertex c = Apply(t.Vertices[2]);
		return new Triangle(a, b, c);
	}

	public Vertex Apply(Vertex v)
	{
		// The normal goes through the 3x3 block only, so scaling or shearing tilts it and translation
		// is not applied; it is renormalized afterwards.
		return new Vertex(Apply(v.Coor), ApplyToDirection(v.Normal).Normalize(), v.TexCoor.Clone());
	}

	/// <summary>
	/// Multiplies by the upper-left 3x3 block alone and never reads column 3, so translation cannot
	/// move a direction: with translation (5, 0, 0) and no rotation, (0, 0, 1) stays (0, 0, 1). The
	/// input's Type is carried over.
	/// </summary>
	private Vector3D ApplyToDirection(Vector3D d)
	{
		return new Vector3D(
			Matrix.Data[0, 0] * d.X + Matrix.Data[0, 1] * d.Y + Matrix.Data[0, 2] * d.Z,
			Matrix.Data[1, 0] * d.X + Matrix.Data[1, 1] * d.Y + Matrix.Data[1, 2] * d.Z,
			Matrix.Data[2, 0] * d.X + Matrix.Data[2, 1] * d.Y + Matrix.Data[2, 2] * d.Z,
			d.Type);
	}

	/// <summary>
	/// The time argument is ignored; a plain transform gives the same result at every time, in line
	/// with GetTransformation and IsAnimation.
	/// </summary>
	public Vector3D Apply(Vector3D dataIn, double time)
	{
		return Apply(dataIn);
	}

	public Vector3D Apply(Vector3D dataIn)
	{
		return Matrix.Multiply(dataIn);
	}

	/// <summary>
	/// Angle is in degrees. For rotX = 90 the block is [1,0,0; 0,0,-1; 0,1,0], which maps (0, 1, 0)
	/// to (0, 0, 1).
	/// </summary>
	private static Matrix GetRotationMatrixX(double rotX)
	{
		var matrix = new Matrix(3, 3);
		matrix.Data[0, 0] = 1.0;
		matrix.Data[1, 1] = Math.Cos(rotX * Math.PI / 180.0);
		matrix.Data[1, 2] = 0.0 - Math.Sin(rotX * Math.PI / 180.0);
		matrix.Data[2, 1] = Math.Sin(rotX * Math.PI / 180.0);
		matrix.Data[2, 2] = Math.Cos(rotX * Math.PI / 180.0);
		return matrix;
	}

	private static Matrix GetRotationMatrixY(double rotY)
	{
		var matrix = new Matrix(3, 3);
		matrix.Data[0, 0] = Math.Cos(rotY * Math.PI / 180.0);
		matrix.Data[0, 2] = Math.Sin(rotY * Math.PI / 180.0);
		matrix.Data[1, 1] = 1.0;
		matrix.Data[2, 0] = 0.0 - Math.Sin(rotY * Math.PI / 180.0);
		matrix.Data[2, 2] = Math.Cos(rotY * Math.PI / 180.0);
		return matrix;
	}

	private static Matrix GetRotationMatrixZ(double rotZ)
	{
		var matrix = new Matrix(3, 3);
		matrix.Data[0, 0] = Math.Cos(rotZ * Math.PI / 180.0);
		matrix.Data[0, 1] = 0.0 - Math.Sin(rotZ * Math.PI / 180.0);
		matrix.Data[1, 0] = Math.Sin(rotZ * Math.PI / 180.0);
		matrix.Data[1, 1] = Math.Cos(rotZ * Math.PI / 180.0);
		matrix.Data[2, 2] = 1.0;
		return matrix;
	}

	public void SetTranslation(Vector3D t)
	{
		SetTranslation(t.X, t.Y, t.Z);
	}

	/// <summary>
	/// Touches only column 3, so it can be called before or after any rotation or scale setter
	/// without disturbing them.
	/// </summary>
	public void SetTranslation(double tx, double ty, double tz)
	{
		Matrix.Data[0, 3] = tx;
		Matrix.Data[1, 3] = ty;
		Matrix.Data[2, 3] = tz;
	}

	/// <summary>
	/// Picks the branch whose 4|q_i|^2 term (t) is largest, so the divisor sqrt(t) stays away
	/// from zero. Assumes the 3x3 block is a pure rotation; any scale leaks into the result. Output
	/// order is x, y, z, w.
	/// </summary>
	public Quaternion GetRotationAsQuaternion()
	{
		Vector vector = new(4);
		double m00 = Matrix.Data[0, 0];
		double m11 = Matrix.Data[1, 1];
		double m22 = Matrix.Data[2, 2];
		double t;
		if (m22 < 0.0)
		{
			if (m00 > m11)
			{
				t = 1.0 + m00 - m11 - m22;
				vector.Data[0] = t;
				vector.Data[1] = Matrix.Data[1, 0] + Matrix.Data[0, 1];
				vector.Data[2] = Matrix.Data[0, 2] + Matrix.Data[2, 0];
				vector.Data[3] = Matrix.Data[2, 1] - Matrix.Data[1, 2];
			}
			else
			{
				t = 1.0 - m00 + m11 - m22;
				vector.Data[0] = Matrix.Data[1, 0] + Matrix.Data[0, 1];
				vector.Data[1] = t;
				vector.Data[2] = Matrix.Data[2, 1] + Matrix.Data[1, 2];
				vector.Data[3] = Matrix.Data[0, 2] - Matrix.Data[2, 0];
			}
		}
		else if (m00 < -m11)
		{
			t = 1.0 - m00 - m11 + m22;
			vector.Data[0] = Matrix.Data[0, 2] + Matrix.Data[2, 0];
			vector.Data[1] = Matrix.Data[2, 1] + Matrix.Data[1, 2];
			vector.Data[2] = t;
			vector.Data[3] = Matrix.Data[1, 0] - Matrix.Data[0, 1];
		}
		else
		{
			t = 1.0 + m00 + m11 + m22;
			vector.Data[0] = Matrix.Data[2, 1] - Matrix.Data[1, 2];
			vector.Data[1] = Matrix.Data[0, 2] - Matrix.Data[2, 0];
			vector.Data[2] = Matrix.Data[1, 0] - Matrix.Data[0, 1];
			vector.Data[3] = t;
		}

		// For identity, t = 4, so w = 4 * 0.5 / 2 = 1 and x, y, z = 0.
		vector = vector * 0.5 / Math.Sqrt(t);
		return new Quaternion(vector.Data[0], vector.Data[1], vector.Data[2], vector.Data[3]);
	}

	/// <summary>
	/// Each scale is the Euclidean length of one column of the 3x3 block, the image of that unit
	/// axis. After SetScale(2, 3, 4) on the identity this gives (2, 3, 4), and a later rotation
	/// does not change it. A mirrored axis still gives a positive length, so the sign is lost here.
	/// </summary>
	public Vector3D GetScales()
	{
		Vector3D result = new();
		for (int i = 0; i < 3; i++)
		{
			result.SetElement(i, Math.Sqrt(Matrix.Data[0, i] * Matrix.Data[0, i] + Matrix.Data[1, i] * Matrix.Data[1, i] + Matrix.Data[2, i] * Matrix.Data[2, i]));
		}
		return result;
	}

	/// <summary>
	/// Sorted ascending, so index 0 is the smallest scale and index 2 the largest.
	/// </summary>
	private List<double> GetScalesList()
	{
		Vector3D scales = GetScales();
		List<double> list = new() { scales.X, scales.Y, scales.Z };
		list.Sort();
		return list;
	}

	/// <summary>
	/// Takes the median: scales (1, 5, 2) sort to (1, 2, 5) and give 2.
	/// </summary>
	public double GetScale()
	{
		return GetScalesList()[1];
	}

	/// <summary>
	/// Absolute threshold of 0.01 between largest and smallest: scales (1, 1, 1.02) differ by 0.02
	/// and count as non-uniform.
	/// </summary>
	public bool ContainsNonUniformScaling()
	{
		List<double> scalesList = GetScalesList();
		return Math.Abs(scalesList[2] - scalesList[0]) > 0.01;
	}

	/// <summary>
	/// Angles in degrees, always combined as ZXY_Intrinsic on a fresh identity transform.
	/// </summary>
	public static Quaternion RotationAnglesToQuaternion(double rotX, double rotY, double rotZ)
	{
		Transformation transformation = new();
		transformation.SetRotation(rotX, rotY, rotZ, AxisRotationOrder.ZXY_Intrinsic);
		return transformation.GetRotationAsQuaternion();
	}

	/// <summary>
	/// Each matrix entry is divided by the scale of its column to remove scale before reading
	/// angles in degrees; the Asin term gives the middle angle in [-90, 90]. Cases are paired
	/// exactly as in SetRotation(rotX, rotY, rotZ, order). Trace for ZXY_Intrinsic after
	/// SetRotation(0, 0, 90): the block is [0,-1,0; 1,0,0; 0,0,1], so X = asin(0) = 0, Y =
	/// -atan2(0, 1) = 0 and Z = -atan2(-1, 0) = 90. A zero-length column makes these divisions
	/// non-finite.
	/// </summary>
	public Vector3D GetRotation(AxisRotationOrder order = AxisRotationOrder.ZXY_Intrinsic)
	{
		Vector3D result = new();
		Vector3D scales = GetScales();
		switch (order)
		{
			case AxisRotationOrder.XYZ_Extrinsic:
			case AxisRotationOrder.ZYX_Intrinsic:
				result.X = Math.Atan2(Matrix.Data[2, 1] / scales.Y, Matrix.Data[2, 2] / scales.Z) * 180.0 / Math.PI;
				result.Y = 0.0 - Math.Asin(Matrix.Data[2, 0] / scales.X) * 180.0 / Math.PI;
				result.Z = Math.Atan2(Matrix.Data[1, 0] / scales.X, Matrix.Data[0, 0] / scales.X) * 180.0 / Math.PI;
				return result;
			case AxisRotationOrder.XZY_Extrinsic:
			case AxisRotationOrder.YZX_Intrinsic:
				result.X = (0.0 - Math.Atan2(Matrix.Data[1, 2] / scales.Z, Matrix.Data[1, 1] / scales.Y)) * 180.0 / Math.PI;
				result.Y = (0.0 - Math.Atan2(Matrix.Data[2, 0] / scales.X, Matrix.Data[0, 0] / scales.X)) * 180.0 / Math.PI;
				result.Z = Math.Asin(Matrix.Data[1, 0] / scales.X) * 180.0 / Math.PI;
				return result;
			case AxisRotationOrder.YXZ_Extrinsic:
			case AxisRotationOrder.ZXY_Intrinsic:
				result.X = Math.Asin(Matrix.Data[2, 1] / scales.Y) * 180.0 / Math.PI;
				result.Y = (0.0 - Math.Atan2(Matrix.Data[2, 0] / scales.X, Matrix.Data[2, 2] / scales.Z)) * 180.0 / Math.PI;
				result.Z = (0.0 - Math.Atan2(Matrix.Data[0, 1] / scales.Y, Matrix.Data[1, 1] / scales.Y)) * 180.0 / Math.PI;
				return result;
			case AxisRotationOrder.XZY_Intrinsic:
			case AxisRotationOrder.YZX_Extrinsic:
				result.X = Math.Atan2(Matrix.Data[2, 1] / scales.Y, Matrix.Data[1, 1] / scales.Y) * 180.0 / Math.PI;
				result.Y = Math.Atan2(Matrix.Data[0, 2] / scales.Z, Matrix.Data[0, 0] / scales.X) * 180.0 / Math.PI;
				result.Z = (0.0 - Math.Asin(Matrix.Data[0, 1] / scales.Y)) * 180.0 / Math.PI;
				return result;
			case AxisRotationOrder.YXZ_Intrinsic:
			case AxisRotationOrder.ZXY_Extrinsic:
				result.X = (0.0 - Math.Asin(Matrix.Data[1, 2] / scales.Z)) * 180.0 / Math.PI;
				result.Y = Math.Atan2(Matrix.Data[0, 2] / scales.Z, Matrix.Data[2, 2] / scales.Z) * 180.0 / Math.PI;
				result.Z = Math.Atan2(Matrix.Data[1, 0] / scales.X, Matrix.Data[1, 1] / scales.Y) * 180.0 / Math.PI;
				return result;
			case AxisRotationOrder.XYZ_Intrinsic:
			case AxisRotationOrder.ZYX_Extrinsic:
				result.X = (0.0 - Math.Atan2(Matrix.Data[1, 2] / scales.Z, Matrix.Data[2, 2] / scales.Z)) * 180.0 / Math.PI;
				result.Y = Math.Asin(Matrix.Data[0, 2] / scales.Z) * 180.0 / Math.PI;
				result.Z = (0.0 - Math.Atan2(Matrix.Data[0, 1] / scales.Y, Matrix.Data[0, 0] / scales.X)) * 180.0 / Math.PI;
				return result;
			default:
				throw new InvalidDataException($"Unexpected order {order}");
		}
	}

	/// <summary>
	/// Reads back exactly what SetTranslation wrote.
	/// </summary>
	public Vector3D GetTranslation()
	{
		return new Vector3D(Matrix.Data[0, 3], Matrix.Data[1, 3], Matrix.Data[2, 3]);
	}

	/// <summary>
	/// Multiplies column j by its factor instead of assigning, so the effect accumulates:
	/// SetScale(2) twice gives 4. Scaling columns equals multiplying the block by a diagonal matrix
	/// on the right, so the scale acts on a point before the existing rotation. Column 3 is
	/// untouched.
	/// </summary>
	public void SetScale(double xScale, double yScale, double zScale)
	{
		ref double reference = ref Matrix.Data[0, 0];
		reference *= xScale;
		ref double reference2 = ref Matrix.Data[1, 0];
		reference2 *= xScale;
		ref double reference3 = ref Matrix.Data[2, 0];
		reference3 *= xScale;
		ref double reference4 = ref Matrix.Data[0, 1];
		reference4 *= yScale;
		ref double reference5 = ref Matrix.Data[1, 1];
		reference5 *= yScale;
		ref double reference6 = ref Matrix.Data[2, 1];
		reference6 *= yScale;
		ref double reference7 = ref Matrix.Data[0, 2];
		reference7 *= zScale;
		ref double reference8 = ref Matrix.Data[1, 2];
		reference8 *= zScale;
		ref double reference9 = ref Matrix.Data[2, 2];
		reference9 *= zScale;
	}

	public void SetScale(double s)
	{
		SetScale(s, s, s);
	}

	/// <summary>
	/// Copies only the top-left 3x3 of mat, replacing any scale already in the block while keeping
	/// the translation.
	/// </summary>
	public void SetRotation(Matrix mat)
	{
		Matrix.Data[0, 0] = mat.Data[0, 0];
		Matrix.Data[0, 1] = mat.Data[0, 1];
		Matrix.Data[0, 2] = mat.Data[0, 2];
		Matrix.Data[1, 0] = mat.Data[1, 0];
		Matrix.Data[1, 1] = mat.Data[1, 1];
		Matrix.Data[1, 2] = mat.Data[1, 2];
		Matrix.Data[2, 0] = mat.Data[2, 0];
		Matrix.Data[2, 1] = mat.Data[2, 1];
		Matrix.Data[2, 2] = mat.Data[2, 2];
	}

	public void SetRotation(double m00, double m01, double m02, double m10, double m11, double m12, double m20, double m21, double m22)
	{
		Matrix.Data[0, 0] = m00;
		Matrix.Data[0, 1] = m01;
		Matrix.Data[0, 2] = m02;
		Matrix.Data[1, 0] = m10;
		Matrix.Data[1, 1] = m11;
		Matrix.Data[1, 2] = m12;
		Matrix.Data[2, 0] = m20;
		Matrix.Data[2, 1] = m21;
		Matrix.Data[2, 2] = m22;
	}

	public void SetRotation(Quaternion quaternion)
	{
		// scale is 2 divided by the quaternion's length, not by its squared length, so only a unit
		// quaternion gives an exact rotation. An all-zero quaternion divides by zero.
		double scale = 2.0 / Math.Sqrt(quaternion.X * quaternion.X + quaternion.Y * quaternion.Y + quaternion.Z * quaternion.Z + quaternion.W * quaternion.W);
		double m00 = 1.0 - scale * (quaternion.Y * quaternion.Y + quaternion.Z * quaternion.Z);
		double m01 = scale * (quaternion.X * quaternion.Y - quaternion.W * quaternion.Z);
		double m02 = scale * (quaternion.X * quaternion.Z + quaternion.W * quaternion.Y);
		double m10 = scale * (quaternion.X * quaternion.Y + quaternion.W * quaternion.Z);
		double m11 = 1.0 - scale * (quaternion.X * quaternion.X + quaternion.Z * quaternion.Z);
		double m12 = scale * (quaternion.Y * quaternion.Z - quaternion.W * quaternion.X);
		double m20 = scale * (quaternion.X * quaternion.Z - quaternion.W * quaternion.Y);
		double m21 = scale * (quaternion.Y * quaternion.Z + quaternion.W * quaternion.X);
		double m22 = 1.0 - scale * (quaternion.X * quaternion.X + quaternion.Y * quaternion.Y);
		SetRotation(m00, m01, m02, m10, m11, m12, m20, m21, m22);
	}

	/// <summary>
	/// Angle is in degrees; the axis is used as given, so the quaternion is unit only for a unit
	/// axis. Axis (0, 0, 1) with 90 gives q = (0, 0, 0.7071, 0.7071), which yields m00 = 0, m01 =
	/// -1, m10 = 1, a 90-degree turn about Z.
	/// </summary>
	public void SetRotation(Vector3D axis, double angle)
	{
		angle = angle * Math.PI / 180.0;
		double x = axis.X * Math.Sin(angle / 2.0);
		double y = axis.Y * Math.Sin(angle / 2.0);
		double z = axis.Z * Math.Sin(angle / 2.0);
		double w = Math.Cos(angle / 2.0);
		SetRotation(new Quaternion(x, y, z, w));
	}

	/// <summary>
	/// Builds R = I + K + K*K / (1 + dot) from the matrix K made of cross, which turns from onto to
	/// when both are unit vectors. For opposite vectors dot is -1 and the factor would divide by
	/// zero, so that case takes a half turn about a vector perpendicular to from instead.
	/// </summary>
	public void SetRotation(Vector3D from, Vector3D to)
	{
		Vector3D cross = from.Cross(to);
		double dot = from.Dot(to);
		if (dot > -1.0)
		{
			Matrix matrix = new(new[] { 0.0, 0.0 - cross.Z, cross.Y, cross.Z, 0.0, 0.0 - cross.X, 0.0 - cross.Y, cross.X, 0.0 }, 3, 3);
			Matrix mat = Matrix.IdentityMatrix(3) + matrix + 1.0 / (1.0 + dot) * matrix.Multiply(matrix);
			SetRotation(mat);
		}
		else
		{
			Vector3D perpendicularVector = from.GetPerpendicularVector();
			AnimationKeyRotation animationKeyRotation = new(0.0, perpendicularVector, 180.0);
			SetRotation(animationKeyRotation.Quaternion);
		}
	}

	/// <summary>
	/// Angles in degrees. Each case multiplies the per-axis matrices so the rightmost one acts
	/// first on a column vector, e.g. ZXY_Intrinsic gives Rz * Rx * Ry. Every case pairs an
	/// intrinsic order with the extrinsic order that yields the same matrix. The result overwrites
	/// the 3x3 block, dropping any earlier scale, and an unknown order throws InvalidDataException.
	/// </summary>
	public void SetRotation(double rotX, double rotY, double rotZ, AxisRotationOrder order = AxisRotationOrder.ZXY_Intrinsic)
	{
		Matrix rotationMatrixX = GetRotationMatrixX(rotX);
		Matrix rotationMatrixY = GetRotationMatrixY(rotY);
		Matrix rotationMatrixZ = GetRotationMatrixZ(rotZ);
		Matrix matrix;
		switch (order)
		{
			case AxisRotationOrder.XYZ_Extrinsic:
			case AxisRotationOrder.ZYX_Intrinsic:
				matrix = rotationMatrixZ.Multiply(rotationMatrixY.Multiply(rotationMatrixX));
				break;
			case AxisRotationOrder.XZY_Extrinsic:
			case AxisRotationOrder.YZX_Intrinsic:
				matrix = rotationMatrixY.Multiply(rotationMatrixZ.Multiply(rotationMatrixX));
				break;
			case AxisRotationOrder.YXZ_Extrinsic:
			case AxisRotationOrder.ZXY_Intrinsic:
				matrix = rotationMatrixZ.Multiply(rotationMatrixX.Multiply(rotationMatrixY));
				break;
			case AxisRotationOrder.XZY_Intrinsic:
			case AxisRotationOrder.YZX_Extrinsic:
				matrix = rotationMatrixX.Multiply(rotationMatrixZ.Multiply(rotationMatrixY));
				break;
			case AxisRotationOrder.YXZ_Intrinsic:
			case AxisRotationOrder.ZXY_Extrinsic:
				matrix = rotationMatrixY.Multiply(rotationMatrixX.Multiply(rotationMatrixZ));
				break;
			case AxisRotationOrder.XYZ_Intrinsic:
			case AxisRotationOrder.ZYX_Extrinsic:
				matrix = rotationMatrixX.Multiply(rotationMatrixY.Multiply(rotationMatrixZ));
				break;
			default:
				throw new InvalidDataException($"Unexpected order {order}");
		}

		for (int i = 0; i < 3; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				Matrix.Data[i, j] = matrix.Data[i, j];
			}
		}
	}

	/// <summary>
	/// side = direction x Vector3D.Up and third = direction x side; direction becomes the column of
	/// upAxis and the other two fill the remaining columns. None of them is normalized here, and a
	/// direction parallel to Up yields a zero side vector. Any upAxis other than X, Y or Z leaves
	/// the matrix unchanged.
	/// </summary>
	public void SetRotation(Vector3D direction, Axis upAxis)
	{
		Vector3D sideAxis = direction.Cross(Vector3D.Up);
		Vector3D thirdAxis = direction.Cross(sideAxis);
		switch (upAxis)
		{
			case Axis.X:
				SetRotation(direction.X, sideAxis.X, thirdAxis.X, direction.Y, sideAxis.Y, thirdAxis.Y, direction.Z, sideAxis.Z, thirdAxis.Z);
				break;
			case Axis.Y:
				SetRotation(sideAxis.X, direction.X, thirdAxis.X, sideAxis.Y, direction.Y, thirdAxis.Y, sideAxis.Z, direction.Z, thirdAxis.Z);
				break;
			case Axis.Z:
				SetRotation(sideAxis.X, thirdAxis.X, direction.X, sideAxis.Y, thirdAxis.Y, direction.Y, sideAxis.Z, thirdAxis.Z, direction.Z);
				break;
		}
	}

	/// <summary>
	/// Writes column-major: glMatrix[i * 4 + j] = Data[j, i], so the first four floats are column 0
	/// and the translation lands at indices 12 to 14. Values are narrowed to float.
	/// </summary>
	public float[] GetOpenGlMatrix()
	{
		var glMatrix = new float[16];
		for (int i = 0; i < 4; i++)
		{
			for (int j = 0; j < 4; j++)
			{
				glMatrix[i * 4 + j] = Convert.ToSingle(Matrix.Data[j, i]);
			}
		}
		return glMatrix;
	}

	/// <summary>
	/// Returns this instance rather than a copy, so changes made through the result change this
	/// transform.
	/// </summary>
	public Transformation GetTransformation(double time = 0.0)
	{
		return this;
	}

	/// <summary>
	/// Computes this * tIn, so tIn acts on a point first and this second. Neither operand is
	/// modified.
	/// </summary>
	public Transformation Multiply(Transformation tIn)
	{
		return new Transformation
		{
			Matrix = Matrix.Multiply(tIn.Matrix)
		};
	}

	public double GetLength()
	{
		return 0.0;
	}

	public bool IsAnimation()
	{
		return false;
	}

	/// <summary>
	/// A determinant of exactly zero also counts as right-handed.
	/// </summary>
	public bool IsRightHanded => Matrix.SubMatrix(3, 3).Determinant() >= 0.0;

	/// <summary>
	/// With exactly three nonzero entries in the 3x3 block (e.g. diag(2, -1, 1)), the linear part
	/// with no translation is returned and this keeps this * inverse(linear part), which is only
	/// the translation. Otherwise it tries flipping Z, then Y, then X; since each flip is its own
	/// inverse, remainder * mirror equals the old matrix. If this already has a positive
	/// determinant, each flip makes it negative and the method throws. Either successful path
	/// changes this instance.
	/// </summary>
	public Transformation ExtractMirrorTransformation()
	{
		if (Matrix.SubMatrix(3, 3).CountNonZero() == 3)
		{
			Transformation transformation = Clone() as Transformation;
			transformation.SetTranslation(0.0, 0.0, 0.0);
			Matrix = Multiply(transformation.Inverse()).Matrix;
			return transformation;
		}

		for (int axis = 2; axis >= 0; axis--)
		{
			Transformation mirror = new();
			mirror.Matrix.Data[axis, axis] = -1.0;
			Transformation remainder = Multiply(mirror);
			if (remainder.IsRightHanded)
			{
				Matrix = remainder.Matrix;
				return mirror;
			}
		}

		throw new InvalidOperationException("Failed to extract mirror matrix");
	}

	/// <summary>
	/// Computes trans * Matrix, so trans acts after the existing transform: the opposite order from
	/// Multiply.
	/// </summary>
	public void ApplyTransformation(Transformation trans)
	{
		Matrix = trans.Matrix.Multiply(Matrix);
	}

	/// <summary>
	/// Two nulls are equal and one null is not. Otherwise the result is whatever Matrix's own ==
	/// gives for the two matrices.
	/// </summary>
	public static bool operator ==(Transformation? lhs, Transformation? rhs)
	{
		if (ReferenceEquals(rhs, null))
		{
			return ReferenceEquals(lhs, null);
		}
		if (ReferenceEquals(lhs, null))
		{
			return ReferenceEquals(rhs, null);
		}
		if (lhs.Matrix == rhs.Matrix)
		{
			return true;
		}
		return false;
	}

	public static bool operator !=(Transformation? lhs, Transformation? rhs)
	{
		return !(lhs == rhs);
	}

	public bool Equals(Transformation? other)
	{
		return this == other;
	}

	public override bool Equals(object? obj)
	{
		if (!(obj is Transformation transformation))
		{
			return false;
		}
		return this == transformation;
	}

	public override int GetHashCode()
	{
		return Matrix.GetHashCode();
	}
}
