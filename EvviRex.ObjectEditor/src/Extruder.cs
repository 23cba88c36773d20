/*
 * Builds a triangle tube of a given radius around a list of line segments. A ring of count points
 * is placed in each segment's cross-section plane at both of its ends. Where the edge lines of
 * consecutive segments meet, the adjoining ring points are moved to the meeting point so the two
 * tubes join there. Each segment's two rings are then stitched with two triangles per side, with
 * normals pointing outward from the segment's axis.
 */
using System;
using EvviRex.ObjectModel3D;
using System.Collections.Generic;

namespace EvviRex.ObjectEditor
{
    public static class Extruder
    {
        /// <summary>
        /// Tolerance for treating a segment as parallel to localUp.
        /// </summary>
        const double eps = 0.000001;

        /// <summary>
        /// count must be at least 1, because the first circle point is copied; each line yields 2 *
        /// count triangles.
        /// </summary>
        public static List<Triangle> extrudeAlongLine(List<Line> lineList,double radius, Int32 count, Vector3d localUp)
        {
            List<Triangle> triangle_list = new List<Triangle>();
            // generate the unscaled rotation matrix
            List<Vector3d> baseVec3 = new List<Vector3d>();
            for (int i = 0; i < count; i++)
            {
                // Example: count 4 and radius 1 give points (1,0), (0,1), (-1,0), (0,-1).
                double alpha = i * (360.0 / (double)count) * System.Math.PI / 180.0;
                double x = radius * Math.Cos(alpha);
                double y = radius * Math.Sin(alpha);
                baseVec3.Add(new Vector3d(x, y, 0));
            }
            // The closing copy of the first point lets the last side use index k + 1 without
            // wrapping.
            baseVec3.Add(baseVec3[0].Clone());
            // Holds two rings per line, start then end, so line n's rings sit at 2n and 2n + 1;
            // normalVect3dList has one ring per line.
            List<List<Vector3d>> vect3dList = new List<List<Vector3d>>();
            List<List<Vector3d>> normalVect3dList = new List<List<Vector3d>>();
            // for every line
            foreach (Line line in lineList)
            {
                List<Vector3d> vect3dListStart = new List<Vector3d>();
                List<Vector3d> vect3dListEnd = new List<Vector3d>();
                List<Vector3d> normalVect3dListCur = new List<Vector3d>();

                // generate rotateMatrix for every point
                Vector3d dirLine = line.Direction.Normalize();
                // A line nearly parallel to up would give a zero cross product, so the X axis is
                // used instead. This replacement applies to the current line only.
                Vector3d lineUp = localUp;
                if (Math.Abs(dirLine.Dot(localUp)) > 1.0 - eps)
                    lineUp = new Vector3d(1, 0, 0);
                Vector3d base3Alt = lineUp.Cross(dirLine).Normalize();
                // base3Alt and base3 are perpendicular to the direction and to each other and span
                // the cross-section plane.
                Vector3d base3 = dirLine.Cross(base3Alt);
               
                for (int i = 0; i < count+1; i++)
                {
                    // Places the circle point in that plane; its unit vector is the radial normal
                    // shared by both rings of the line.
                    Vector3d locVect1 = baseVec3[i].x * base3 + baseVec3[i].y * base3Alt;
                    Vector3d locNormal = locVect1.Normalize();
                    normalVect3dListCur.Add(locNormal);
                    Vector3d posStart = line.StartPoint + (locVect1);
                    Vector3d posEnd = line.EndPoint + (locVect1);
                    vect3dListStart.Add(posStart);
                    vect3dListEnd.Add(posEnd);
                }
                vect3dList.Add(vect3dListStart);
                vect3dList.Add(vect3dListEnd);
                normalVect3dList.Add(normalVect3dListCur);
            }

            // adapt every rotateMatrix to fit with the paired rotateMatrix
            for (int i = 0; i < vect3dList.Count - 2; i += 2)
            {
                for (int k = 0; k < count+1; k++)
                {
                    Line l1 = new Line(vect3dList[i][k], vect3dList[i + 1][k]);
                    Line l2 = new Line(vect3dList[i + 2][k], vect3dList[i + 3][k]);
                    LineIntersection li = new LineIntersection(l1, l2);
                    if (li.DoIntersect)
                    {
                        Vector3d equIntersec = li.Intersection;
                        vect3dList[i + 1][k] = equIntersec.Clone();
                        vect3dList[i + 2][k] = equIntersec.Clone();
                    }
                }
            }

            // create the triangles out of the rotateMatrix layers
            for (int i = 0; i < vect3dList.Count; i += 2)
            {
                List<Vector3d> vectStart = vect3dList[i];
                List<Vector3d> vectEnd = vect3dList[i + 1];
                
                for (int k = 0; k < count; k++)
                {
                    // Side k is the quad start[k], start[k+1], end[k+1], end[k], split into two
                    // triangles with the same vertex order on every side.
                    Triangle t=new Triangle();
                    Triangle t2=new Triangle();
                    for (int j = 0; j < 3; j++)
                    {
                        t.Vertices[j]=new Vertex();
                        t2.Vertices[j]=new Vertex();
                    }
                        t.Vertices[2].Coor = vectStart[k + 1].Clone();
                        t.Vertices[1].Coor = vectStart[k].Clone();
                        t.Vertices[0].Coor = vectEnd[k].Clone();

                        t.Vertices[2].Normal = normalVect3dList[i / 2][k + 1].Clone();
                        t.Vertices[1].Normal = normalVect3dList[i / 2][k].Clone();
                        t.Vertices[0].Normal = normalVect3dList[i / 2][k].Clone();

                        triangle_list.Add(t);

                        t2.Vertices[2].Coor = vectEnd[k + 1].Clone();
                        t2.Vertices[1].Coor = vectStart[k + 1].Clone();
                        t2.Vertices[0].Coor = vectEnd[k].Clone();

                        t2.Vertices[2].Normal = normalVect3dList[i / 2][k + 1].Clone();
                        t2.Vertices[1].Normal = normalVect3dList[i / 2][k + 1].Clone();
                        t2.Vertices[0].Normal = normalVect3dList[i / 2][k].Clone();

                        triangle_list.Add(t2);
                    }
                }
         
            return triangle_list;
        }
    }
}
