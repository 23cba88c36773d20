using System.Collections.Generic;

namespace EvviRex.Geometry;

public static class Triangulator
{
	public static List<Triangle> TriangulatePolygon(Polygon poly)
	{
		bool result;
		return TriangulatePolygon(poly, out result);
	}

	/// <summary>
	/// Ear clipping on a cleaned copy. The input is untouched.
	/// </summary>
	public static List<Triangle> TriangulatePolygon(Polygon inPoly, out bool result, double eps = 1E-12)
	{
		Polygon polygon = inPoly.Clone();
		polygon.CleanPolygon(eps);
		List<Triangle> list = new();
		int num = 0;
		bool flag = true;
		if (polygon.NumberOfVertices < 3)
		{
			flag = false;
		}
		else
		{
			// The hit tests run on a 2D projection kept in step with polygon by index; each edit
			// must be made to both.
			Polygon polygon2 = polygon.ProjectPolygon();
			while (polygon.NumberOfVertices > 4)
			{
				num++;
				// Gives up after 250 outer passes without stopping, for example on
				// self-intersecting input, and returns the triangles so far with result false.
				if (num > 250)
				{
					flag = false;
					break;
				}

				for (int i = 0; i < polygon.NumberOfVertices; i++)
				{
					// A diagonal from i to i+2 is an ear candidate if it crosses no edge away from
					// its own end corners and its midpoint lies inside; the meaning of IsInside 0
					// is taken from these checks.
					Line line = new(polygon2.GetVertex(i).Coor.Clone(), polygon2.GetVertex(i + 2).Coor.Clone());
					bool flag2 = false;
					foreach (Edge edge in polygon2.Edges)
					{
						LineIntersection lineIntersection = new(line, edge.Line);
						if (lineIntersection.IntersectsOnA && lineIntersection.IntersectsOnB && !lineIntersection.IntersectsOnCornerA)
						{
							flag2 = true;
						}
					}

					if (flag2)
					{
						continue;
					}
					Vector3D point = (polygon2.GetVertex(i).Coor + polygon2.GetVertex(i + 2).Coor) / 2.0;
					if (polygon2.IsInside(point) != 0)
					{
						continue;
					}
					Triangle item = new();
					item.Vertices[0] = polygon.GetVertex(i).Clone();
					item.Vertices[1] = polygon.GetVertex(i + 1).Clone();
					item.Vertices[2] = polygon.GetVertex(i + 2).Clone();
					list.Add(item);
					// Dropping vertex i+1 wraps around at the last index, where i+1 is vertex 0.
					if (i == polygon.NumberOfVertices - 1)
					{
						polygon.Edges[i].EndVertex = polygon.Edges[0].EndVertex;
						polygon2.Edges[i].EndVertex = polygon2.Edges[0].EndVertex;
						polygon.Edges.RemoveAt(0);
						polygon2.Edges.RemoveAt(0);
					}
					else
					{
						polygon.Edges[i].EndVertex = polygon.Edges[i + 1].EndVertex;
						polygon2.Edges[i].EndVertex = polygon2.Edges[i + 1].EndVertex;
						polygon.Edges.RemoveAt(i + 1);
						polygon2.Edges.RemoveAt(i + 1);
					}

					break;
				}
			}

			if (polygon.NumberOfVertices == 4)
			{
				Triangle item2;
				Triangle item3;
				// A quad is split along diagonal 1-3 when its midpoint is inside; otherwise it is
				// split along 0-2, which handles one concave corner.
				if (polygon.IsInside(0.5 * (polygon.GetVertex(1).Coor + polygon.GetVertex(3).Coor)) == 0)
				{
					Triangle item = new();
					item.Vertices[0] = polygon.GetVertex(0).Clone();
					item.Vertices[1] = polygon.GetVertex(1).Clone();
					item.Vertices[2] = polygon.GetVertex(3).Clone();
					item2 = item;
					Triangle item2_ = new();
					item2_.Vertices[0] = polygon.GetVertex(1).Clone();
					item2_.Vertices[1] = polygon.GetVertex(2).Clone();
					item2_.Vertices[2] = polygon.GetVertex(3).Clone();
					item3 = item2_;
				}
				else
				{
					Triangle item = new();
					item.Vertices[0] = polygon.GetVertex(0).Clone();
					item.Vertices[1] = polygon.GetVertex(1).Clone();
					item.Vertices[2] = polygon.GetVertex(2).Clone();
					item2 = item;
					Triangle item2_ = new();
					item2_.Vertices[0] = polygon.GetVertex(0).Clone();
					item2_.Vertices[1] = polygon.GetVertex(2).Clone();
					item2_.Vertices[2] = polygon.GetVertex(3).Clone();
					item3 = item2_;
				}

				list.Add(item2);
				list.Add(item3);
			}
			else if (polygon.NumberOfVertices == 3)
			{
				Triangle item = new();
				item.Vertices[0] = polygon.GetVertex(0).Clone();
				item.Vertices[1] = polygon.GetVertex(1).Clone();
				item.Vertices[2] = polygon.GetVertex(2).Clone();
				Triangle item2_ = item;
				list.Add(item2_);
			}
		}

		result = flag;
		return list;
	}
}
