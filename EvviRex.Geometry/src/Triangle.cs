/*
 * Holds three vertices in winding order and derives geometry from their positions: bounding box,
 * unit normal, area, plane coefficients and a ray hit test. The order of the vertices sets the
 * sign of the normal, which Flip reverses and GetIntersection depends on, since only front faces
 * count as hits. Equality and hashing compare the three vertices position by position, so the same
 * corners in a rotated order are not equal.
 */
using System;

namespace EvviRex.Geometry;

public sealed class Triangle : IEquatable<Triangle>
{
	private readonly Vertex[] _points;

	/// <summary>
	/// Exposes the backing array itself, so writes through Vertices, as in Clone and Triangulator,
	/// change this triangle.
	/// </summary>
	public Vertex[] Vertices => _points;

	public Triangle()
	{
		_points = new Vertex[3];
		for (int i = 0; i < 3; i++)
		{
			_points[i] = new Vertex();
		}
	}

	/// <summary>
	/// Stores the given vertex references without cloning them.
	/// </summary>
	public Triangle(Vertex v1, Vertex v2, Vertex v3)
	{
		_points = new Vertex[3];
		_points[0] = v1;
		_points[1] = v2;
		_points[2] = v3;
	}

	public Triangle Clone()
	{
		Triangle triangle = new();
		for (int i = 0; i < 3; i++)
		{
			triangle.Vertices[i] = _points[i].Clone();
		}
		return triangle;
	}

	public BoundingBox GetBoundingBox()
	{
		return new BoundingBox
		{
			Min =
			{
				X = Math.Min(_points[0].Coor.X, Math.Min(_points[1].Coor.X, _points[2].Coor.X)),
				Y = Math.Min(_points[0].Coor.Y, Math.Min(_points[1].Coor.Y, _points[2].Coor.Y)),
				Z = Math.Min(_points[0].Coor.Z, Math.Min(_points[1].Coor.Z, _points[2].Coor.Z))
			},
			Max =
			{
				X = Math.Max(_points[0].Coor.X, Math.Max(_points[1].Coor.X, _points[2].Coor.X)),
				Y = Math.Max(_points[0].Coor.Y, Math.Max(_points[1].Coor.Y, _points[2].Coor.Y)),
				Z = Math.Max(_points[0].Coor.Z, Math.Max(_points[1].Coor.Z, _points[2].Coor.Z))
			}
		};
	}

	/// <summary>
	/// Normal of (p1 - p0) x (p2 - p0), so counter-clockwise corners seen from a point give a
	/// normal pointing toward it.
	/// </summary>
	public Vector3D GetNormal()
	{
		Vector3D edge1 = _points[1].Coor - _points[0].Coor;
		Vector3D edge2 = _points[2].Coor - _points[0].Coor;
		Vector3D normal = edge1.Cross(edge2).Normalize();
		normal.Type = Vector3D.VectorType.Normal;
		return normal;
	}

	public void SetVertexNormal()
	{
		Vector3D normal = GetNormal();

		for (int i = 0; i < 3; i++)
		{
			Vertices[i].Normal = normal;
		}
	}

	/// <summary>
	/// Swapping corners 0 and 2 reverses the winding, which negates GetNormal.
	/// </summary>
	public void Flip()
	{
		Vertex vertex = _points[2];
		_points[2] = _points[0];
		_points[0] = vertex;
	}

	/// <summary>
	/// For (0,0,0), (1,0,0), (0,1,0) the cross product is (0, 0, 1), giving area 0.5.
	/// </summary>
	public double GetArea()
	{
		Vector3D edge1 = _points[1].Coor - _points[0].Coor;
		Vector3D edge2 = _points[2].Coor - _points[0].Coor;
		return 0.5 * edge1.Cross(edge2).Length();
	}

	/// <summary>
	/// Returns a, b, c, d of ax + by + cz + d = 0 with a unit normal, so putting a point into the
	/// equation gives its signed distance. The triangle above gives (0, 0, 1, 0).
	/// </summary>
	public double[] GetPlaneEquationCoefficient()
	{
		var coefficients = new double[4];
		Vector3D normal = GetNormal();

		coefficients[0] = normal.X;
		coefficients[1] = normal.Y;
		coefficients[2] = normal.Z;
		coefficients[3] = -_points[0].Coor.Dot(normal);
		return coefficients;
	}

	public static bool operator ==(Triangle? lhs, Triangle? rhs)
	{
		if (ReferenceEquals(rhs, null))
		{
			return ReferenceEquals(lhs, null);
		}

		if (ReferenceEquals(lhs, null))
		{
			return false;
		}

		if (lhs.Vertices[0] == rhs.Vertices[0] && lhs.Vertices[1] == rhs.Vertices[1] && lhs.Vertices[2] == rhs.Vertices[2])
		{
			return true;
		}

		return false;
	}

	public static bool operator !=(Triangle? lhs, Triangle? rhs)
	{
		if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null))
		{
			return !ReferenceEquals(lhs, rhs);
		}

		return !(lhs == rhs);
	}

	public bool Equals(Triangle? other)
	{
		return this == other;
	}

	public override bool Equals(object? obj)
	{
		if (!(obj is Triangle))
		{
			return false;
		}

		return this == (Triangle)obj;
	}

	public override int GetHashCode()
	{
		return Vertices[0].GetHashCode() + Vertices[1].GetHashCode() + Vertices[2].GetHashCode();
	}

	/// <summary>
	/// Returns the first corner whose position compares equal under ==, or -1 if none does.
	/// </summary>
	public int GetVertexIndex(Vector3D pos)
	{
		for (int i = 0; i < 3; i++)
		{
			if (Vertices[i].Coor == pos)
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Moller-Trumbore style test: u and v are barycentric coordinates and t is the
	/// distance along the line in units of Direction. The intersection point is set even on a miss.
	/// Only front faces with det &gt;= 1e-6 count, so hits from behind and parallel lines are
	/// rejected, with no division guard.
	/// </summary>
	public bool GetIntersection(Line line, out Vector3D intersection)
	{
		// Trace for that triangle and a line from (0.2, 0.2, 1) along (0, 0, -1): det = 1,
		// crossStart = (-0.2, 0.2, 0), so u = 0.2, v = 0.2, t = 1 and the intersection is (0.2,
		// 0.2, 0).
		Vector3D edge1 = Vertices[1].Coor - Vertices[0].Coor;
		Vector3D edge2 = Vertices[2].Coor - Vertices[0].Coor;
		Vector3D normal = edge1.Cross(edge2);
		double det = -line.Direction.Dot(normal);
		double invDet = 1.0 / det;
		Vector3D startOffset = line.StartPoint - Vertices[0].Coor;
		Vector3D crossStart = startOffset.Cross(line.Direction);
		double u = edge2.Dot(crossStart) * invDet;
		double v = -edge1.Dot(crossStart) * invDet;
		double t = startOffset.Dot(normal) * invDet;
		intersection = line.StartPoint + t * line.Direction;
		if (!(det >= 1E-06) || !(t >= 0.0) || !(u >= 0.0) || !(v >= 0.0) || !(u + v <= 1.0))
		{
			return false;
		}

		return true;
	}
}
