/*
 * Represents a polygon feature tagged FTYPE POLYGON, backed by a private Polygon that the Scale
 * and Rotate methods replace with new instances. Boolean operations run through BooleanOperator,
 * and each resulting piece becomes a new PolygonFeature carrying this feature's attributes.
 * GetMinimumAreaPolygon fits an edge-aligned rectangle on a copy stretched along y. GetArea
 * projects lat/lon vertices to flat-earth metres before applying the shoelace sum.
 */
using System;
using System.Collections.Generic;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using EvviRex.ObjectWriter.Modell3D;
using EvviRex.ObjectEditor;
using EvviRex.Coordinates;

namespace EvviRex.scenProc
{
    public class PolygonFeature : BaseFeature
    {
        private Polygon poly;

        public PolygonFeature()
        {
            poly = new Polygon();
            AddAttribute("FTYPE", "POLYGON", true);
        }

        public override void Optimize()
        {
            poly.CleanPolygon();
        }
        /// <summary>
        /// Clips against a plain Polygon and returns one feature per piece of the overlap, each
        /// with this feature's attributes.
        /// </summary>
        public List<PolygonFeature> Intersection(Polygon gridPoly)
        {
            List<PolygonFeature> results = new List<PolygonFeature>();
            BooleanOperator op = new BooleanOperator(poly, gridPoly);
            foreach (Polygon p in op.Intersection)
            {
                PolygonFeature res = new PolygonFeature();
                this.CopyAttributesTo(res);
                results.Add(res);
                for (int i = 0; i < p.NumVertices; i++)
                {
                    res.AddVertex(p.GetVertex(i).Coor);
                }
            }
            return results;
        }
        /// <summary>
        /// Returns the parts of this polygon lying outside sub as new features; pieces with no
        /// vertices are dropped.
        /// </summary>
        public List<PolygonFeature> Subtract(PolygonFeature sub)
        {
            List<PolygonFeature> results = new List<PolygonFeature>();
            BooleanOperator op = new BooleanOperator(poly, sub.poly);
            foreach (Polygon p in op.AminusB)
            {
                if (p.NumVertices > 0)
                {
                    PolygonFeature res = new PolygonFeature();
                    this.CopyAttributesTo(res);
                    results.Add(res);
                    for (int i = 0; i < p.NumVertices; i++)
                    {
                        res.AddVertex(p.GetVertex(i).Coor);
                    }
                }
            }
            return results;
        }
        public List<PolygonFeature> Intersection(PolygonFeature sub)
        {
            List<PolygonFeature> results = new List<PolygonFeature>();
            BooleanOperator op = new BooleanOperator(poly, sub.poly);
            foreach (Polygon p in op.Intersection)
            {
                if (p.NumVertices > 0)
                {
                    PolygonFeature res = new PolygonFeature();
                    this.CopyAttributesTo(res);
                    results.Add(res);
                    for (int i = 0; i < p.NumVertices; i++)
                    {
                        res.AddVertex(p.GetVertex(i).Coor);
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Each vertex is first scaled about the origin, then rotated about z, then shifted by
        /// offset, so the offset itself is neither scaled nor rotated.
        /// </summary>
        public override BaseFeature Copy(Vector3d offset, double rotation, Vector3d scale)
        {
            PolygonFeature feat = new PolygonFeature();

            Transformation tRot = new Transformation();
            tRot.SetRotationByAxis(0,0,rotation);

            Transformation tScale = new Transformation();
            tScale.SetScale(scale.x, scale.y, scale.z);

            for (int i = 0; i < NumberOfVertices(); i++ )
            {
                feat.AddVertex(tRot.Apply(tScale.Apply(GetVertex(i))) + offset);                
            }

            CopyAttributesTo(feat);
            return feat;
        }

        

        public override BoundingBox GetBoundingBox()
        {
            return poly.GetBoundingBox();
        }
        /// <summary>
        /// Works on a zero-offset copy stretched by 1.33333333 in y, so the feature itself is not
        /// changed. It finds the copy's minimum rectangle and shrinks it by 0.75 in y. That undoes
        /// the stretch up to rounding: 1.33333333 * 0.75 = 0.9999999975.
        /// </summary>
        public override Polygon GetMinimumAreaPolygon()
        {
            PolygonFeature polyClone = (PolygonFeature)Copy(new Vector3d());
            polyClone.Scale(1, 1.33333333, 1);
            Polygon res = polyClone.CalculateMinimumAreaPolygon();
            return res.Scale(1, 0.75, 1, false);
        }

        /// <summary>
        /// Tries each edge from vertex i to i + 1 as the direction of a rectangle side. It projects
        /// all vertices onto that direction and its perpendicular and keeps the edge whose extents
        /// have the smallest product, with ties kept by the earlier edge. The edge from the last
        /// vertex back to the first is not tried.
        /// </summary>
        public Polygon CalculateMinimumAreaPolygon()
        {
            Vector3d up = new Vector3d(0, 0, 1);
            double minArea = double.MaxValue;
            int minEdge = -1;
            for (int i = 0; i < NumberOfVertices() - 1; i++)
            {
                Vector3d man = (GetVertex(i + 1) - GetVertex(i)).Normalize();
                // A zero-length direction, as from a repeated vertex, falls back to the x axis.
                if (man.Length() == 0)
                {
                    man = new Vector3d(1, 0, 0);
                }
                Vector3d may = up.Cross(man);

                double minX = double.MaxValue;
                double maxX = double.MinValue;
                double minY = double.MaxValue;
                double maxY = double.MinValue;
                for (int j = 0; j < NumberOfVertices(); j++)
                {
                    Vector3d v = GetVertex(j);
                    double dx = v.Dot(man);
                    double dy = v.Dot(may);
                    minX = Math.Min(minX, dx);
                    maxX = Math.Max(maxX, dx);
                    minY = Math.Min(minY, dy);
                    maxY = Math.Max(maxY, dy);
                }

                double curWidth = maxX - minX;
                double curHeight = maxY - minY;
                double curArea = curWidth * curHeight;
                if (curArea < minArea)
                {
                    minArea = curArea;
                    minEdge = i;
                }
            }
            // With fewer than two vertices no edge is tried and minEdge stays -1.
            Vector3d man2 = (GetVertex(minEdge + 1) - GetVertex(minEdge)).Normalize();
            if (man2.Length() == 0)
            {
                man2 = new Vector3d(1, 0, 0);
            }

            // may2 is man2 cross up, the opposite sign of may above. The extents are measured
            // again in this frame, so the flip only mirrors them and yields the same rectangle.
            Vector3d may2 = man2.Cross(up);
            Matrix trans = new Matrix(man2, may2, up);
            Matrix transInv = trans.Inverse();


            double newMinX = double.MaxValue;
            double newMaxX = double.MinValue;
            double newMinY = double.MaxValue;
            double newMaxY = double.MinValue;

            for (int i = 0; i < NumberOfVertices(); i++)
            {
                Vector3d v = GetVertex(i);
                Vector3d transV = trans.Multiply(v);

                newMinX = Math.Min(newMinX, transV.x);
                newMaxX = Math.Max(newMaxX, transV.x);
                newMinY = Math.Min(newMinY, transV.y);
                newMaxY = Math.Max(newMaxY, transV.y);
            }

            // The four corners are built in the edge-aligned frame with z = 0 and mapped back
            // through the inverse matrix into the original coordinates.
            List<Vector3d> coords = new List<Vector3d>();
            coords.Add(new Vector3d(newMinX, newMinY, 0));
            coords.Add(new Vector3d(newMaxX, newMinY, 0));
            coords.Add(new Vector3d(newMaxX, newMaxY, 0));
            coords.Add(new Vector3d(newMinX, newMaxY, 0));

            Polygon res = new Polygon();
            foreach (Vector3d c in coords)
            {
                Vector3d mult = transInv.Multiply(c);
                res.AddVertex(new Vertex(mult));
            }
            return res;
        }
        
        /// <summary>
        /// Treats vertices as WGS84 lat/lon and projects each to flat-earth XY around the first
        /// vertex. It then takes half the sum of x_i*y_(i+1) - x_(i+1)*y_i, made positive so the
        /// winding order does not matter. Example: a 1 m square with corners (0,0), (1,0), (1,1),
        /// (0,1) gives terms 0, 1, 1, 0, a sum of 2 and an area of 1 m².
        /// </summary>
        public override double GetArea()
        {
            double area = 0.0;
            CoordinateConverter cc = new CoordinateConverter();
            Vector3d center = GetVertex(0);
            for (int i = 0; i < NumberOfVertices(); i++)
            {
                Vector3d p_i = cc.LatLongWGS84toFlatEarthXY(GetVertex(i), center);
                Vector3d p_ip1 = cc.LatLongWGS84toFlatEarthXY(GetVertex(i + 1), center);
                area += p_i.x * p_ip1.y - p_ip1.x * p_i.y;
            }
            area *= 0.5;
            return Math.Abs(area);
        }
        public override int NumberOfVertices()
        {
            return poly.NumVertices;
        }

        public override void AddVertex(Vector3d pos)
        {
            poly.AddVertex(new Vertex(pos));
        }

        public override Vector3d GetVertex(int index)
        {
            return poly.GetVertex(index).Coor;
        }

        /// <summary>
        /// Only InsidePolygon.Inside counts; any other result of the test gives false.
        /// </summary>
        internal bool IsInside(Vector3d pos)
        {
            return poly.IsInside(pos) == InsidePolygon.Inside;
        }

        /// <summary>
        /// Passes false for aroundCenter, and the stored polygon is replaced by the scaled copy
        /// that Scale returns.
        /// </summary>
        public void Scale(double scale)
        {
            poly = poly.Scale(scale, false);
        }

        public void Scale(double scale, bool aroundCenter)
        {            
            poly = poly.Scale(scale, aroundCenter);
        }

        public void Scale(double sx, double sy, double sz)
        {
            poly = poly.Scale(sx, sy, sz, false);
        }

        public void Rotate(double angle)
        {
            poly = poly.Rotate(angle);
        }


        /// <summary>
        /// Flips the vertex order when the polygon normal has a positive dot product with
        /// Vector3d.Up; otherwise the polygon is left as it is.
        /// </summary>
        public void EnsureCCW()
        {
            if (poly.GetNormal().Dot(Vector3d.Up) > 0)
            {
                poly.FlipPolygon();
            }
    }

        public static Comparison<PolygonFeature> AreaRatioComparison =
            delegate(PolygonFeature f1, PolygonFeature f2)
            {
                double a1 = f1.GetArea();
                double a2 = f2.GetArea();

                double l1 = Convert.ToDouble(f1.GetSpecialAttributes("FLENGTH"));
                double w1 = Convert.ToDouble(f1.GetSpecialAttributes("FWIDTH"));
                double l2 = Convert.ToDouble(f2.GetSpecialAttributes("FLENGTH"));
                double w2 = Convert.ToDouble(f2.GetSpecialAttributes("FWIDTH"));

                return (a1*w1*l1).CompareTo(a2*w2*l2);
            };

    }
}
