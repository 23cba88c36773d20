/*
 * Holds a vector of any fixed dimension in a plain double array. Arithmetic operators always
 * return a new vector of the same dimension. Addition, subtraction and Dot throw
 * InvalidDataException when the dimensions differ. Equality compares components with a tolerance
 * of Eps, and hashing weights each component by successive powers of 1024.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace EvviRex.Geometry;

public class Vector
{
	private const double Eps = 1E-12;

	private readonly double[] _data;

	[Browsable(false)]
	public double[] Data => _data;

	[Browsable(false)]
	public int Dimension => _data.Length;

	public Vector(int length)
	{
		_data = new double[length];
	}

	public Vector(double[] data)
	{
		// Keeps the given array without copying, so changes to it are seen by the vector.
		_data = data;
	}

	public Vector(Vector3D data)
	{
		// Builds a new three-element array, so the vector has dimension 3 and does not share
		// storage with the source.
		_data = new[] { data.X, data.Y, data.Z };
	}

	public double Dot(Vector v)
	{
		if (v.Dimension != Dimension)
		{
			throw new InvalidDataException("Vector::Dot: Vectors are not of equal length");
		}

		double result = 0.0;
		for (int i = 0; i < Dimension; i++)
		{
			result += Data[i] * v.Data[i];
		}

		return result;
	}

	public override bool Equals(object? obj)
	{
		if (!(obj is Vector vector))
		{
			return false;
		}

		return this == vector;
	}

	/// <summary>
	/// Weights each component by a power of 1024 and casts to int. Vectors equal within Eps can
	/// still hash differently, and large values overflow the cast.
	/// </summary>
	public override int GetHashCode()
	{
		double weight = 1024.0;
		double hash = 0.0;
		for (int i = 0; i < Dimension; i++)
		{
			// For example, (1, 2) gives 1 × 1024 + 2 × 1048576 = 2098176.
			hash += Data[i] * weight;
			weight *= 1024.0;
		}

		return (int)hash;
	}

	public double Length()
	{
		// Goes through Dot with itself, which always passes the dimension check; (3, 4) gives 5.
		return Math.Sqrt(Dot(this));
	}

	public override string ToString()
	{
		using StringWriter stringWriter = new();
		for (int i = 0; i < Data.Length; i++)
		{
			if (i != 0)
			{
				stringWriter.Write(",");
			}

			// Each component gets five decimals in the current culture, comma separated, so (1,
			// 2.5) prints as 1.00000,2.50000.
			stringWriter.Write(Data[i].ToString("0.00000"));
		}

		return stringWriter.ToString();
	}

	public static Vector operator -(Vector v1, Vector v2)
	{
		if (v1.Dimension != v2.Dimension)
		{
			throw new InvalidDataException("Vector::-: Vectors are not of equal length");
		}

		Vector vector = new(v1.Dimension);
		for (int i = 0; i < v1.Dimension; i++)
		{
			vector.Data[i] = v1.Data[i] - v2.Data[i];
		}

		return vector;
	}

	public static bool operator !=(Vector? lhs, Vector? rhs)
	{
		return !(lhs == rhs);
	}

	public static Vector operator *(Vector v, double mult)
	{
		Vector vector = new(v.Dimension);
		for (int i = 0; i < v.Dimension; i++)
		{
			vector.Data[i] = v.Data[i] * mult;
		}

		return vector;
	}

	public static Vector operator *(double mult, Vector v)
	{
		return v * mult;
	}

	public static Vector operator /(Vector v, double frac)
	{
		Vector vector = new(v.Dimension);
		for (int i = 0; i < v.Dimension; i++)
		{
			// There is no zero check, so dividing by 0 gives infinities, or NaN for zero
			// components.
			vector.Data[i] = v.Data[i] / frac;
		}

		return vector;
	}

	public static Vector operator +(Vector v1, Vector v2)
	{
		if (v1.Dimension != v2.Dimension)
		{
			throw new InvalidDataException("Vector::+: Vectors are not of equal length");
		}

		Vector vector = new(v1.Dimension);
		for (int i = 0; i < v1.Dimension; i++)
		{
			vector.Data[i] = v1.Data[i] + v2.Data[i];
		}

		return vector;
	}

	public static bool operator ==(Vector? lhs, Vector? rhs)
	{
		// Two nulls are equal, and exactly one null is unequal.
		if (ReferenceEquals(rhs, null))
		{
			return ReferenceEquals(lhs, null);
		}

		if (ReferenceEquals(lhs, null))
		{
			return false;
		}

		// Vectors of different dimensions are never equal, even when their shared components
		// match.
		if (lhs.Dimension != rhs.Dimension)
		{
			return false;
		}

		for (int i = 0; i < lhs.Dimension; i++)
		{
			// Equality is per component within 1e-12 absolute, so it is not transitive.
			if (Math.Abs(lhs.Data[i] - rhs.Data[i]) > Eps)
			{
				return false;
			}
		}

		return true;
	}
}
