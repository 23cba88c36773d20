/*
 * Cuts large triangles of every model part along a square grid in the XY plane. Slice first builds
 * grid-cell squares covering the object's bounding box into gridPolyList, and SliceObject then
 * reads that list. Each triangle whose bounding-box radius exceeds 50 is intersected with every
 * overlapping cell. The pieces get texture coordinates interpolated from the source triangle and
 * are re-triangulated facing up, and each part's triangles are replaced by the result. Smaller
 * triangles are kept unchanged.
 */
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using System.Collections.Generic;

namespace EvviRex.Object.Processor
{
    public class ObjectSlicer
    {
        private readonly ObjectModel currentObject;
        /// <summary>
        /// Filled by BuildGridList and read by SliceObject; it stays null until Slice runs.
        /// </summary>
        private List<Polygon> gridPolyList;

        /// <summary>
        /// This is the constructor of the class.
        /// </summary>
        /// <param name="obj">The input object to be filtered.</param>
        public ObjectSlicer(ObjectModel obj) => currentObject = obj;

        /// <summary>
        /// This method filters the polygons according to a grid of a dedicated size.
        /// </summary>
        /// <param name="size">The grid size.</param>
        public void Slice(double size)
        {
            // The grid must exist before slicing, since SliceObject iterates over it.
            BuildGridList(size);
            SliceObject();
        }

        private void SliceObject()
        {
            // The vector that points to a positive z-direction
            Vector3D UP = new Vector3D(0, 0, 1);
            UP.Type = Vector3D.VectorType.Coordinate;

            // For each part
            foreach (ModelPart mesh in currentObject.ModelPartList)
            {
                List<Triangle> tmpTriList = new List<Triangle>();
                // For each polygon
                for (int i = 0; i < mesh.NumberOfTriangles; i++)
                {
                    Triangle t = mesh.GetTriangle(i);
                    // Triangles with radius up to 50 pass through untouched; only larger ones are
                    // cut.
                    if (t.GetBoundingBox().Radius <= 50)
                    {
                        tmpTriList.Add(t);
                        continue;
                    }
                    // Get vertices
                    Vector3D p1 = t.Vertices[0].Coor; Vector3D p2 = t.Vertices[1].Coor; Vector3D p3 = t.Vertices[2].Coor;
                    // Get tex coordinates
                    Vector2D t1 = t.Vertices[0].TexCoor; Vector2D t2 = t.Vertices[1].TexCoor; Vector2D t3 = t.Vertices[2].TexCoor;
                    // Convert to Polygon
                    Polygon poly = TriangleToPolygon(t);

                    // Slice
                    foreach (Polygon slice in gridPolyList)
                    {
                        // The bounding-box overlap test skips cells that cannot intersect before
                        // the costlier boolean intersection runs.
                        if (poly.GetBoundingBox().Overlaps(slice.GetBoundingBox()))
                        {
                            BooleanOperator bo = new BooleanOperator(poly, slice);

                            List<Polygon> resultList = bo.Intersection;

                            foreach (Polygon resPoly in resultList)
                            {
                                resPoly.SetNormal(UP);
                                // Update the texture coordinates.
                                for (int j = 0; j < resPoly.NumberOfVertices; j++)
                                {
                                    Vertex resVertex = resPoly.GetVertex(j);
                                    // Vertices created along cut edges carry no texture coordinate
                                    // from the source, so every vertex gets one recomputed from
                                    // its position within the original triangle.
                                    resVertex.TexCoor = GetTexCoor(resVertex.Coor, p1, p2, p3, t1, t2, t3);
                                }
                                foreach (Triangle tri in Triangulator.TriangulatePolygon(resPoly))
                                {
                                    // Triangulation can produce triangles wound downward; those
                                    // are flipped so every piece faces +Z.
                                    if (tri.GetNormal().Dot(UP) < 0)
                                    {
                                        tri.Flip();
                                    }
                                    tmpTriList.Add(tri);
                                }
                            }
                        }
                    }
                }
                // The part is rebuilt from the collected list, which holds the kept small
                // triangles and the pieces of cut ones; the original large triangles are not
                // carried over.
                mesh.ClearTriangles();
                mesh.AddTriangles(tmpTriList);
            }
            currentObject.OptimizeSceneGraph();
        }

        /// <summary>
        /// Returns the texture coordinate at p by blending t1, t2 and t3 with p's barycentric
        /// weights in the triangle's XY projection; for example, p equal to p1 gives weights (1, 0,
        /// 0) and so returns t1.
        /// </summary>
        private static Vector2D GetTexCoor(Vector3D p,
                                           Vector3D p1, Vector3D p2, Vector3D p3,
                                           Vector2D t1, Vector2D t2, Vector2D t3)
        {
            // The matrix converting texture coordinates to object coordinates
            Matrix textureMatrix = new Matrix(p1, p2, p3);
            // The Z row is replaced by ones, and p's Z is set to 1 below, so solving the system
            // gives weights that sum to one and reproduce p's X and Y.
            textureMatrix.Data[2, 0] = 1;
            textureMatrix.Data[2, 1] = 1;
            textureMatrix.Data[2, 2] = 1;

            Vector3D sp = p.Clone(); sp.Z = 1;
            Matrix inverseMatrix = textureMatrix.Inverse();
            Vector3D coeff = new Vector3D(1, 0, 0);
            // When Inverse returns null, as for a triangle that collapses to a line in XY, the
            // weights stay (1, 0, 0) and the result is t1.
            if (inverseMatrix != null)
            {
                coeff = inverseMatrix.Multiply(sp);
            }
            return coeff.X * t1 + coeff.Y * t2 + coeff.Z * t3;
        }

        private static Polygon TriangleToPolygon(Triangle t)
        {
            Polygon poly = new Polygon();
            foreach (Vertex v3d in t.Vertices)
            {
                poly.AddVertex(v3d);
            }
            return poly;
        }

        /// <summary>
        /// Cells run from floor(min / size) up to but excluding ceil(max / size), so they cover the
        /// whole box; for example, size 100 and X from -30 to 250 give i = -1 to 2, four columns
        /// spanning -100 to 300. If min and max sit on the same multiple of size, no cells are made
        /// along that axis.
        /// </summary>
        private void BuildGridList(double size)
        {
            gridPolyList = new List<Polygon>();
            BoundingBox box = currentObject.GetBoundingBox();
            int xStart = (int)(System.Math.Floor(box.Min.X / size));
            int xEnd = (int)(System.Math.Ceiling(box.Max.X / size));
            int yStart = (int)(System.Math.Floor(box.Min.Y / size));
            int yEnd = (int)(System.Math.Ceiling(box.Max.Y / size));
            for (int i = xStart; i < xEnd; i++)
            {
                for (int j = yStart; j < yEnd; j++)
                {
                    Polygon poly = new Polygon();
                    // Each cell is a size-by-size square at Z = 0 with corners (i, j), (i, j+1),
                    // (i+1, j+1), (i+1, j) scaled by size.
                    poly.AddVertex(new Vertex((double)(i) * size, (double)(j) * size, 0));
                    poly.AddVertex(new Vertex((double)(i) * size, (double)(j + 1) * size, 0));
                    poly.AddVertex(new Vertex((double)(i + 1) * size, (double)(j + 1) * size, 0));
                    poly.AddVertex(new Vertex((double)(i + 1) * size, (double)(j) * size, 0));
                    gridPolyList.Add(poly);
                }
            }
        }
    }
}
