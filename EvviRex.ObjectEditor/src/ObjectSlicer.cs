/*
 * Cuts large triangles of an object model along a square grid in the XY plane. Slice first builds
 * grid cells covering the model's bounding box. Each triangle of every model part whose bounding
 * box radius exceeds 50 is then clipped against each overlapping cell. The clipped pieces get
 * texture coordinates interpolated from the original triangle, are triangulated, turned to face +Z
 * and replace the part's triangles. Smaller triangles are kept unchanged, and the scene graph is
 * optimized at the end.
 */
using System;
using System.Collections.Generic;
using EvviRex.ObjectModel3D;

namespace EvviRex.ObjectEditor
{
    public class ObjectSlicer
    {
        ObjectModel currentObject;
        /// <summary>
        /// Cells built by BuildGridList; Slice fills it before SliceObject reads it.
        /// </summary>
        List<Polygon> gridPolyList;

        public ObjectSlicer(ObjectModel obj)
        {
            this.currentObject = obj;
        }

        public void Slice(double size)
        {
            BuildGridList(size);
            SliceObject();
        }

        private void SliceObject()
        {
            Vector3d uppwards = new Vector3d(0,0,1);
            uppwards.Type = Vector3d.VectorType.Direction;

            foreach (ModelPart model in this.currentObject.ModelPartList)
            {
                List<Triangle> newTriangleList = new List<Triangle>();
                for (int ti=0;ti<model.NumberOfTriangles;ti++)
                {
                    Triangle t = model.GetTriangle(ti);

                    // Only triangles whose bounding box radius is above 50 are cut; their pieces
                    // come solely from the intersections with grid cells, so the triangle itself
                    // is not added back.
                    if (t.GetBoundingBox().Radius > 50)
                    {
                        //remember info to generate texture coorinates
                        Vector3d v1 = t.Vertices[0].Coor;
                        Vector3d v2 = t.Vertices[1].Coor;
                        Vector3d v3 = t.Vertices[2].Coor;

                        Vector2d t1 = t.Vertices[0].TexCoor;
                        Vector2d t2 = t.Vertices[1].TexCoor;
                        Vector2d t3 = t.Vertices[2].TexCoor;

                        Polygon startPoly = TriangleToPolygon(t);

                        foreach (Polygon gridPoly in this.gridPolyList)
                        {
                            // The bounding box test skips the boolean operation for cells that
                            // cannot touch the triangle.
                            if (startPoly.GetBoundingBox().Overlaps(gridPoly.GetBoundingBox()))
                            {
                                BooleanOperator oper = new BooleanOperator(startPoly, gridPoly);

                                foreach (Polygon newPoly in oper.Intersection)
                                {
                                    newPoly.SetNormal(uppwards, false);
                                    for (int pvi = 0; pvi < newPoly.NumVertices; pvi++)
                                    {
                                        Vertex vertex = newPoly.GetVertex(pvi);
                                        // Vertices created by the clipping have no texture
                                        // coordinates of their own, so each one is interpolated
                                        // from the original triangle's corners.
                                        vertex.TexCoor = GetTexCoor(vertex.Coor,v1,v2,v3,t1,t2,t3);
                                    }
                                    foreach (Triangle newPolyTri in Triangulator.TriangulatePolygon(newPoly))
                                    {
                                        // Triangles whose normal points below the XY plane are
                                        // flipped so all pieces face up, whatever winding the
                                        // triangulation produced.
                                        if (newPolyTri.GetNormal().Dot(uppwards) < 0)
                                        {
                                            newPolyTri.Flip();
                                        }
                                        newTriangleList.Add(newPolyTri);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        newTriangleList.Add(t);
                    }
                }
                
                // The part's triangle list is replaced in one go after every triangle has been
                // processed, so the loop never reads triangles it has just produced.
                model.ClearTriangles();
                model.AddTriangles(newTriangleList);
            }
            this.currentObject.OptimizeSceneGraph();
        }

        /// <summary>
        /// Computes weights r for the three corners by inverting the matrix built from the corner
        /// positions, with its third row set to ones and p's z set to 1, so the weights sum to 1.
        /// The result blends t1, t2 and t3 with these weights. If the matrix has no inverse, r
        /// stays (1,0,0) and t1 is returned unchanged.
        /// </summary>
        private Vector2d GetTexCoor(Vector3d p, Vector3d p1, Vector3d p2, Vector3d p3, Vector2d t1, Vector2d t2, Vector2d t3)
        {
            Vector3d result = p.Clone();
            Matrix m = new Matrix(p1, p2, p3);
            m.Data[2, 0] = 1;
            m.Data[2, 1] = 1;
            m.Data[2, 2] = 1;
            result.z = 1;
            Matrix mi = m.Inverse();
            Vector3d r = new Vector3d(1,0,0);
            if (mi != null)
              r = mi.Multiply(result);
            return r.x*t1 + r.y*t2 + r.z*t3;
        }

        private Polygon TriangleToPolygon(Triangle t)
        {
            Polygon poly = new Polygon();
            foreach (Vertex vertex in t.Vertices)
            {
                poly.AddVertex(vertex);
            }
            return poly;
        }
        /// <summary>
        /// Grid cells span from floor(min/size) to ceil(max/size) on X and Y, end excluded. For
        /// min.x = -5, max.x = 25 and size 10 this gives x = -1..2, cells covering -10 to 30. All
        /// cells lie at z = 0.
        /// </summary>
        private void BuildGridList(double size)
        {
            this.gridPolyList = new List<Polygon>();
            BoundingBox box = this.currentObject.GetBoundingBox(false);
            int startx = (int)Math.Floor(box.min.x / size);
            int endx = (int)Math.Ceiling(box.max.x / size);
            int starty = (int)Math.Floor(box.min.y / size);
            int endy = (int)Math.Ceiling(box.max.y / size);

            for (int x = startx; x < endx; x++)
            {
                for (int y = starty; y < endy; y++)
                {
                    Polygon poly = new Polygon();
                    // Corners run from the cell's lower left up, across and down, which is
                    // clockwise seen from +Z.
                    poly.AddVertex(new Vertex(x*size,y*size,0));
                    poly.AddVertex(new Vertex(x * size, (y+1) * size, 0));
                    poly.AddVertex(new Vertex((x+1) * size, (y+1) * size, 0));
                    poly.AddVertex(new Vertex((x+1) * size, y * size, 0));
                    this.gridPolyList.Add(poly);
                }
            }
        }
    }
}
