using EvviRex.ObjectModel3D;
using System.Collections.Generic;

namespace EvviRex.ObjectEditor
{
    public class Triangulator
    {
        /// <summary>
        /// Triangluate the given polygon
        /// </summary>
        /// <param name="poly">The polygon to triangulate</param>
        /// <returns>List of triangles that approximate the polygon</returns>
        public static List<Triangle> TriangulatePolygon(Polygon poly)
        {
            // The success flag is discarded; callers of this overload get whatever triangles were
            // produced even when the loop gave up.
            bool result;
            return TriangulatePolygon(poly, out result);
        }

        /// <summary>
        /// Triangluate the given polygon (non-convex O(n^3)
        /// </summary>
        /// <param name="inPoly">The polygon to triangulate</param>
        /// <param name="result">Whether the reduction succeeded or not (final triangles are based on largest reduced poly)</param>
        /// <param name="eps">Epsilon value</param>
        /// <returns>List of triangles that approximate the polygon</returns>
        public static List<Triangle> TriangulatePolygon(Polygon inPoly, out bool result, double eps = 1e-12)
        {
            // Work on a clone because edges are removed as ears are cut off, which must not change
            // the caller's polygon.
            Polygon thePoly = inPoly.Clone();
            thePoly.CleanPolygon(eps);

            List<Triangle> triangList = new List<Triangle>();
            // by keeping track of passover events, we can guarantee that the algorithm will break after inner passover is finished
            int passovercounter = 0;
            bool success = true;
            // the triangulation finishes when all points have been added to triangles
            if (thePoly.NumVertices < 3)
            {
                success = false;
            }
            else
            {
                // Intersection and inside tests run on the projected copy, while triangles take
                // their vertices from the unprojected one, so both must keep identical edge lists.
                Polygon projPoly = thePoly.ProjectPolygon();
                while (thePoly.NumVertices > 4)
                {
                    passovercounter++;
                    // Each outer pass either cuts one ear and restarts the scan or finds none;
                    // after 250 passes without reaching four vertices the result is reported as
                    // failed and only the triangles cut so far are returned.
                    if (passovercounter > 250)
                    {
                        success = false;
                        break;
                    }
                    for (int i = 0; i < thePoly.NumVertices; i++)
                    {
                        Line line = new Line(projPoly.GetVertex(i).Coor.Clone(), projPoly.GetVertex(i + 2).Coor.Clone());
                        bool inter = false;
                        foreach (Edge edge in projPoly.Edges)
                        {
                            LineIntersection li = new LineIntersection(line, edge.Line);
                            // Crossings at the diagonal's own end points are ignored, since the
                            // candidate line always touches the edges meeting at vertex i and i+2.
                            if (li.IntersectsOnA && li.IntersectsOnB && (!li.IntersectsOnCornerA))
                            {
                                inter = true;
                            }
                        }
                        if (!inter)
                        {
                            // we find the middle of the proposed line and check if it lies inside the poly, if yes, we create triangle and remove entry from our params
                            Vector3d v = (projPoly.GetVertex(i).Coor + projPoly.GetVertex(i + 2).Coor) / 2.0;

                            // A diagonal with no crossings can still lie outside a concave
                            // polygon, so its midpoint must also be inside.
                            if (projPoly.IsInside(v) == InsidePolygon.Yes)
                            {
                                Triangle tri = new Triangle();
                                tri.Vertices[0] = thePoly.GetVertex(i).Clone();
                                tri.Vertices[1] = thePoly.GetVertex(i + 1).Clone();
                                tri.Vertices[2] = thePoly.GetVertex(i + 2).Clone();
                                triangList.Add(tri);
                                // also remove i+1 entry from arrays and delete the point that is no longer needed
                                if (i == thePoly.NumVertices - 1)
                                {
                                    // If i is the last one, take the first point (0) instead of adding a next one
                                    thePoly.Edges[i].EndVertex = thePoly.Edges[0].EndVertex;
                                    // Both polygons are edited in the same way so that index i
                                    // keeps referring to the same corner in each.
                                    projPoly.Edges[i].EndVertex = projPoly.Edges[0].EndVertex;
                                    thePoly.Edges.RemoveAt(0);
                                    projPoly.Edges.RemoveAt(0);
                                }
                                else
                                {
                                    thePoly.Edges[i].EndVertex = thePoly.Edges[i + 1].EndVertex;
                                    projPoly.Edges[i].EndVertex = projPoly.Edges[i + 1].EndVertex;
                                    thePoly.Edges.RemoveAt(i + 1);
                                    projPoly.Edges.RemoveAt(i + 1);
                                }
                                // Indices shift after a removal, so the scan restarts from zero on
                                // the next pass.
                                break;
                            }
                        }
                    }
                }
                // With exactly four corners the split is always along the 0-2... no, along the 1-3
                // diagonal, giving triangles 0-1-3 and 1-2-3, with no inside test.
                if (thePoly.NumVertices == 4)
                {
                    // 4 points that may not be on one plane: Create two triangles from it
                    Triangle tri = new Triangle();
                    tri.Vertices[0] = thePoly.GetVertex(0).Clone();
                    tri.Vertices[1] = thePoly.GetVertex(1).Clone();
                    tri.Vertices[2] = thePoly.GetVertex(3).Clone();
                    triangList.Add(tri);
                    Triangle tri2 = new Triangle();
                    tri2.Vertices[0] = thePoly.GetVertex(1).Clone();
                    tri2.Vertices[1] = thePoly.GetVertex(2).Clone();
                    tri2.Vertices[2] = thePoly.GetVertex(3).Clone();
                    triangList.Add(tri2);
                }
                else if (thePoly.NumVertices == 3)
                {
                    Triangle tri = new Triangle();
                    tri.Vertices[0] = thePoly.GetVertex(0).Clone();
                    tri.Vertices[1] = thePoly.GetVertex(1).Clone();
                    tri.Vertices[2] = thePoly.GetVertex(2).Clone();
                    triangList.Add(tri);
                }
            }
            result = success;
            return triangList;
        }
    }
}
