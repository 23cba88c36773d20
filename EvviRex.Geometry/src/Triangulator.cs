/*
 * Splits a polygon into triangles by ear clipping on a cloned copy. A projected twin of the
 * polygon is edited in step with it and is used for all crossing and inside tests, while triangles
 * are built from the unprojected vertices. Each pass removes one vertex and restarts the scan, and
 * four remaining vertices are split directly.
 */
using System.Collections.Generic;

namespace EvviRex.Geometry;

public static class Triangulator
{
	public static List<Triangle> TriangulatePolygon(Polygon poly)
	{
		bool result;
		return TriangulatePolygon(poly, out result);
	}

	public static List<Triangle> TriangulatePolygon(Polygon inPoly, out bool result, double eps = 1E-12)
	{
		// Works on a clone so the caller's polygon is left unchanged; CleanPolygon uses eps.
		Polygon polygon = inPoly.Clone();
		polygon.CleanPolygon(eps);
		List<Triangle> list = new();
		int passes = 0;
		result = true;
		// Fewer than three vertices after cleaning gives an empty list with result false.
		if (polygon.NumberOfVertices < 3)
		{
			result = false;
		}
		else
		{
			Polygon projected = polygon.ProjectPolygon();
			while (polygon.NumberOfVertices > 4)
			{
				passes++;
				// After 250 passes without finishing, result becomes false and the triangles found
				// so far are returned.
				if (passes > 250)
				{
					result = false;
					break;
				}

				for (int i = 0; i < polygon.NumberOfVertices; i++)
				{
					// Candidate diagonal from vertex i to i + 2; it is rejected if it crosses any
					// edge anywhere other than at a corner of the diagonal.
					Line line = new(projected.GetVertex(i).Coor.Clone(), projected.GetVertex(i + 2).Coor.Clone());
					bool crosses = false;
					foreach (Edge edge in projected.Edges)
					{
						LineIntersection lineIntersection = new(line, edge.Line);
						if (lineIntersection.IntersectsOnA && lineIntersection.IntersectsOnB && !lineIntersection.IntersectsOnCornerA)
						{
							crosses = true;
						}
					}

					if (crosses)
					{
						continue;
					}
					Vector3D point = (projected.GetVertex(i).Coor + projected.GetVertex(i + 2).Coor) / 2.0;
					// Only an IsInside result of 0 for the diagonal's midpoint lets the ear
					// through.
					if (projected.IsInside(point) != 0)
					{
						continue;
					}
					Triangle triangle = new();
					triangle.Vertices[0] = polygon.GetVertex(i).Clone();
					triangle.Vertices[1] = polygon.GetVertex(i + 1).Clone();
					triangle.Vertices[2] = polygon.GetVertex(i + 2).Clone();
					list.Add(triangle);
					// Cutting off vertex i + 1 stretches edge i to where edge i + 1 ended and
					// drops edge i + 1; when i is the last edge, that next edge is edge 0.
					if (i == polygon.NumberOfVertices - 1)
					{
						polygon.Edges[i].EndVertex = polygon.Edges[0].EndVertex;
						projected.Edges[i].EndVertex = projected.Edges[0].EndVertex;
						polygon.Edges.RemoveAt(0);
						projected.Edges.RemoveAt(0);
					}
					else
					{
						polygon.Edges[i].EndVertex = polygon.Edges[i + 1].EndVertex;
						projected.Edges[i].EndVertex = projected.Edges[i + 1].EndVertex;
						polygon.Edges.RemoveAt(i + 1);
						projected.Edges.RemoveAt(i + 1);
					}

					// Restarts the scan from i = 0, since removal changed the indices.
					break;
				}
			}

			if (polygon.NumberOfVertices == 4)
			{
				Triangle first;
				Triangle second;
				// Splits along diagonal 1-3 when its midpoint tests 0 on the unprojected polygon,
				// otherwise along 0-2.
				if (polygon.IsInside(0.5 * (polygon.GetVertex(1).Coor + polygon.GetVertex(3).Coor)) == 0)
				{
					first = new();
					first.Vertices[0] = polygon.GetVertex(0).Clone();
					first.Vertices[1] = polygon.GetVertex(1).Clone();
					first.Vertices[2] = polygon.GetVertex(3).Clone();
					second = new();
					second.Vertices[0] = polygon.GetVertex(1).Clone();
					second.Vertices[1] = polygon.GetVertex(2).Clone();
					second.Vertices[2] = polygon.GetVertex(3).Clone();
				}
				else
				{
					first = new();
					first.Vertices[0] = polygon.GetVertex(0).Clone();
					first.Vertices[1] = polygon.GetVertex(1).Clone();
					first.Vertices[2] = polygon.GetVertex(2).Clone();
					second = new();
					second.Vertices[0] = polygon.GetVertex(0).Clone();
					second.Vertices[1] = polygon.GetVertex(2).Clone();
					second.Vertices[2] = polygon.GetVertex(3).Clone();
				}

				list.Add(first);
				list.Add(second);
			}
			else if (polygon.NumberOfVertices == 3)
			{
				Triangle triangle = new();
				triangle.Vertices[0] = polygon.GetVertex(0).Clone();
				triangle.Vertices[1] = polygon.GetVertex(1).Clone();
				triangle.Vertices[2] = polygon.GetVertex(2).Clone();
				list.Add(triangle);
			}
		}

		return list;
	}
}
