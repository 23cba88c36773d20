/*
 * Wraps a NetTopologySuite polygon (a shell plus optional holes) as a feature. Set operations such
 * as intersection, difference, simplify and buffer go through NTS, and each result is converted
 * back into a list of polygon features that carry this feature's attributes. Area, the
 * minimum-area rectangle and the heading are computed after CoordinateConverter moves the WGS84
 * longitude/latitude vertices into a flat local frame around a reference point. A bounding box and
 * a point-in-area locator are cached; ReProject and Scale set UpdateBoundingBox and drop the
 * locator so the next call rebuilds them. Vertex access hides the ring's repeated closing point,
 * so indices run from 0 to NumberOfVertices()-1 and wrap.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using EvviRex.Coordinates;
using EvviRex.Geometry;
using NetTopologySuite.Algorithm.Locate;
using NetTopologySuite.Simplify;
using Polygon = NetTopologySuite.Geometries.Polygon;
using LineString = NetTopologySuite.Geometries.LineString;
using LinearRing = NetTopologySuite.Geometries.LinearRing;
using Matrix = EvviRex.Geometry.Matrix;

namespace EvviRex.scenProc.DataModel
{
    public class PolygonFeature : BaseFeature
    {
        /// <summary>
        /// Setter is protected so subclasses can replace the whole geometry; anything that does so
        /// must also set UpdateBoundingBox, or GetBoundingBox keeps returning the old box.
        /// </summary>
        public NetTopologySuite.Geometries.Polygon Polygon { get; protected set; }
        /// <summary>
        /// Dirty flag read by GetBoundingBox: while true the box is rebuilt from the polygon
        /// envelope, then the flag is cleared.
        /// </summary>
        internal bool UpdateBoundingBox = true;
        private BoundingBox _boundingBox;
        /// <summary>
        /// Built lazily by IsInside and set back to null whenever coordinates change, so it is
        /// never queried against an outdated geometry.
        /// </summary>
        private IndexedPointInAreaLocator _locator;

        /// <summary>
        /// Leaves Polygon null; a subclass using this constructor must assign the geometry before
        /// any other member is used.
        /// </summary>
        internal PolygonFeature()
        {

        }

        public PolygonFeature(List<Vector3D> vertices) : this(NtsHelper.VerticesToCoordinates(vertices))
        {


        }

        public PolygonFeature(EvviRex.Geometry.Polygon poly) : this(NtsHelper.VerticesToCoordinates(poly.Vertices))
        {


        }





        /// <summary>
        /// The array becomes the shell as given, so it must already be closed (first coordinate
        /// equal to the last), as a LinearRing requires.
        /// </summary>
        public PolygonFeature(NetTopologySuite.Geometries.CoordinateZ[] points)
        {
            var shell = new LinearRing(points);
            Polygon = new Polygon(shell);
        }



        public PolygonFeature(LinearRing shell, LinearRing[] holes)
        {
            Polygon = new Polygon(shell, holes);
        }


        /// <summary>
        /// The deep copy means later in-place edits such as ReProject or SetElevation do not touch
        /// the caller's geometry.
        /// </summary>
        public PolygonFeature(Polygon inputPolygon)
        {
            Polygon = inputPolygon.Copy() as Polygon;
        }


        /// <summary>
        /// Converts one ring into a Geometry.Polygon: numRing -1 selects the shell and any other
        /// value selects that hole. Missing (NaN) Z values become 0. After CleanPolygon with
        /// tolerance 1e-12 the method returns null when fewer than three vertices are left, and
        /// callers treat that as a collapsed ring.
        /// </summary>
        private EvviRex.Geometry.Polygon GetAsPolygon(int numRing)
        {
            LinearRing shell = this.Polygon.Shell;

            if (numRing > -1)
                shell = this.Polygon.Holes[numRing];

            EvviRex.Geometry.Polygon poly = new EvviRex.Geometry.Polygon();

            foreach (var c in shell.Coordinates.OfType<NetTopologySuite.Geometries.CoordinateZ>())
            {
                if (double.IsNaN(c.Z))
                    poly.AddVertex(new Vertex(c.X, c.Y, 0.0));
                else
                    poly.AddVertex(new Vertex(c.X, c.Y, c.Z));
            }

            poly.CleanPolygon(1.0E-12);

            if (poly.NumberOfVertices > 2)
                return poly;

            return null;
        }

        /// <summary>
        /// Any exception thrown by the NTS overlay is swallowed and turned into an empty list, so a
        /// failed intersection looks the same as no overlap.
        /// </summary>
        public List<BaseFeature> Intersection(Polygon subPoly)
        {
            try
            {
                var geom = this.Polygon.Intersection(subPoly);
                return GeometryToFeatureList(geom);
            }
            catch 
            {
                return new List<BaseFeature>();
            }
        }

        /// <summary>
        /// Works only on the other feature's geometry; attributes come from this feature, through
        /// GeometryToFeatureList.
        /// </summary>
        public override List<BaseFeature> Intersection(PolygonFeature poly)
        {
            return Intersection(poly.Polygon);
        }


        /// <summary>
        /// The `as` cast keeps the list length: any item that is not a PolygonFeature becomes a
        /// null entry, not an error.
        /// </summary>
        public static List<PolygonFeature> BaseListToPolygonList(List<BaseFeature> baseList)
        {
            List<PolygonFeature> lst = new List<PolygonFeature>();

            foreach (var b in baseList)
            {
                lst.Add(b as PolygonFeature);
            }

            return lst;
        }


        /// <summary>
        /// Keeps only areal results. Empty geometries, lines and points give an empty list. A
        /// polygon gives one feature, a multipolygon gives one per member, and a general collection
        /// gives its non-empty polygon members. Each new feature receives this feature's
        /// attributes. Any other geometry throws InvalidDataException.
        /// </summary>
        private List<BaseFeature> GeometryToFeatureList(NetTopologySuite.Geometries.Geometry geom)
        {
            var list = new List<BaseFeature>();
            if (geom.IsEmpty || geom is LineString || geom is NetTopologySuite.Geometries.Point)
            {
                return list;
            }

            if (geom is Polygon polygon)
            {
                var feat = new PolygonFeature(polygon);
                CopyAttributesTo(feat);
                list.Add(feat);
                return list;
            }

            // In NTS a MultiPolygon is also a GeometryCollection, so this test must stay above the
            // collection branch to be reached.
            if (geom is NetTopologySuite.Geometries.MultiPolygon multiPolygon)
            {
                foreach (var geometry in multiPolygon.Geometries)
                {
                    var feat = new PolygonFeature(geometry as Polygon);
                    CopyAttributesTo(feat);
                    list.Add(feat);
                }
                return list;
            }

            if (geom is NetTopologySuite.Geometries.GeometryCollection geometryCollection)
            {
                foreach (var geometry in geometryCollection.Geometries)
                {
                    // Skips empty members so no feature is made without vertices.
                    if (geometry.NumPoints > 0)
                    {
                        if (geometry is Polygon poly)
                        {
                            var feat = new PolygonFeature(poly);
                            CopyAttributesTo(feat);
                            list.Add(feat);
                        }
                    }
                }
                return list;
            }

            throw new InvalidDataException($"unexpected geometry type {geom}");
        }


        /// <summary>
        /// Uses the same conversion and exception handling as Intersection: a failing difference
        /// yields an empty list.
        /// </summary>
        public override List<BaseFeature> Subtract(PolygonFeature poly)
        {
            try
            {
                var geom = this.Polygon.Difference(poly.Polygon);
                return GeometryToFeatureList(geom);
            }
            catch 
            {
                return new List<BaseFeature>();
            }
        }

        /// <summary>
        /// The constructor deep-copies the geometry, so the copy can be edited on its own;
        /// attributes are copied only on request.
        /// </summary>
        public override BaseFeature Copy(bool copyAttributes = true)
        {
            var poly = new PolygonFeature(Polygon);
            if (copyAttributes)
            {
                CopyAttributesTo(poly);
            }
            return poly;
        }



        /// <summary>
        /// Covers X and Y only; the cached box is reused until UpdateBoundingBox is set again.
        /// </summary>
        public override BoundingBox GetBoundingBox()
        {
            if (UpdateBoundingBox == true)
            {
                var bbox = this.Polygon.EnvelopeInternal;
                _boundingBox = new BoundingBox
                {
                    Min = { X = bbox.MinX, Y = bbox.MinY },
                    Max = { X = bbox.MaxX, Y = bbox.MaxY }
                };
                UpdateBoundingBox = false;
            }
            
            return _boundingBox;
        }


        /// <summary>
        /// The rectangle is found in a flat frame centred on the bounding-box centre, and each
        /// corner is converted back to latitude/longitude about that same centre, so both
        /// conversions share one origin.
        /// </summary>
        public override Geometry.Polygon GetMinimumAreaPolygon()
        {
            var mc = GetBoundingBox().Center;
            var polygon = CalculateLocalMinimumAreaPolygon();

            CoordinateConverter conv = new CoordinateConverter();
            Geometry.Polygon gPoly = new Geometry.Polygon();
            for (int i = 0; i < polygon.NumberOfVertices; i++)
            {
                Vertex v = polygon.GetVertex(i);
                Vector3D v2 = conv.FlatEarthXYZtoLatLongWGS84(v.Coor, mc);

                gPoly.AddVertex(new Vertex(v2));
            }
            return gPoly;
        }

        public override void ReProject(OSGeo.OSR.CoordinateTransformation coordinateTransformation)
        {
            foreach (var c in Polygon.Coordinates.OfType<NetTopologySuite.Geometries.CoordinateZ>())
            {
                double[] point = { c.X, c.Y };
                coordinateTransformation.TransformPoint(point);
                c.X = point[0];
                c.Y = point[1];
            }

            ((NetTopologySuite.Geometries.Geometry)Polygon).GeometryChanged(); 
            UpdateBoundingBox = true;
            _locator = null;
        }

  
        /// <summary>
        /// Tries the direction of each shell edge in turn. Every vertex is projected onto that
        /// direction and onto its in-plane perpendicular, giving the area of the box aligned to
        /// that edge. The edge with the smallest area wins, then its box is built in the rotated
        /// frame and mapped back. Points come from LocalVertices around the bounding-box centre.
        /// </summary>
        private Geometry.Polygon CalculateLocalMinimumAreaPolygon()
        {
            var normal = new Vector3D(0, 0, 1);
            double minArea = double.MaxValue;
            int index = -1;
            var points = LocalVertices(GetBoundingBox().Center);

            for (int i = 0; i < NumberOfVertices() - 1; i++)
            {
                var p = points[i];
                // The next point wraps to index 0 when i+1 reaches the last entry of points.
                var dir = (points[(i + 1 == points.Count - 1) ? 0 : i + 1] - p).Normalize();
                if (dir.Length() == 0)
                {
                    // in this case, the angle is undefined so best to use some arbitrary direction
                    dir = new Vector3D(1, 0, 0);
                }
                // The cross product with the vertical axis gives the horizontal direction at right
                // angles to the edge.
                var crossDir = normal.Cross(dir);
                var minX = double.MaxValue;
                var maxX = double.MinValue;
                var minY = double.MaxValue;
                var maxY = double.MinValue;

                for (int j = 0; j < NumberOfVertices(); j++)
                {
                    var p2 = points[j];
                    var x = p2.Dot(dir);
                    var y = p2.Dot(crossDir);

                    minX = Math.Min(minX, x);
                    maxX = Math.Max(maxX, x);
                    minY = Math.Min(minY, y);
                    maxY = Math.Max(maxY, y);

                }
                var w = maxX - minX;
                var h = maxY - minY;

                var area = w * h;
                // The strict comparison keeps the earliest edge when two edges give the same area.
                if (area < minArea)
                {
                    minArea = area;
                    index = i;
                }

            }
            // index is only assigned inside the loop above, so the shell needs at least two
            // vertices for an edge to have been chosen.
            var startPoint = points[index];
            var dir2 = (points[(index + 1 == points.Count - 1) ? 0 : index + 1] - startPoint).Normalize();
            if (dir2.Length() == 0)
            {
                // in this case, the angle is undefined so best to use some arbitrary direction
                dir2 = new Vector3D(1, 0, 0);
            }
            // The perpendicular here is the opposite of the one used in the search; this flips
            // only the sign of the y coordinates and leaves widths and areas unchanged.
            var crossDir2 = dir2.Cross(normal);
            // m takes points into the frame of the chosen edge and inv takes the rectangle corners
            // back out of it.
            var m = new Matrix(dir2, crossDir2, normal);
            var inv = m.Inverse();

            var minX2 = double.MaxValue;
            var maxX2 = double.MinValue;
            var minY2 = double.MaxValue;
            var maxY2 = double.MinValue;

            for (int j = 0; j < NumberOfVertices(); j++)
            {
                var p = points[j];
                var p2 = m.Multiply(p);
                minX2 = Math.Min(minX2, p2.X);
                maxX2 = Math.Max(maxX2, p2.X);
                minY2 = Math.Min(minY2, p2.Y);
                maxY2 = Math.Max(maxY2, p2.Y);
            }

            var v = new List<Vector3D>();
            // The corner order makes the first side, from vertex 0 to vertex 1, always the shorter
            // side. For width 2 and height 5 it runs from (minX,minY) to (maxX,minY), length 2;
            // for width 5 and height 2 it runs from (maxX,maxY) to (maxX,minY), again length 2.
            // GetHeading relies on this.
            if ((maxX2 - minX2) < (maxY2 - minY2))
            {
                v.Add(new Vector3D(minX2, minY2, 0));
                v.Add(new Vector3D(maxX2, minY2, 0));
                v.Add(new Vector3D(maxX2, maxY2, 0));
                v.Add(new Vector3D(minX2, maxY2, 0));
            }
            else
            {
                v.Add(new Vector3D(maxX2, maxY2, 0));
                v.Add(new Vector3D(maxX2, minY2, 0));
                v.Add(new Vector3D(minX2, minY2, 0));
                v.Add(new Vector3D(minX2, maxY2, 0));
            }
            var p2d = new Geometry.Polygon();
            foreach (var p in v)
            {
                var reversed = inv.Multiply(p);
                p2d.AddVertex(new Vertex(reversed));
            }

            return p2d;
        }



        /// <summary>
        /// Works on a copy, so the stored coordinates stay in latitude/longitude. Every coordinate,
        /// holes included, is moved into a flat frame whose origin is the first shell point; Z is
        /// converted as well.
        /// </summary>
        private Polygon GetLocalProjection()
        {
            Polygon poly = Polygon.Copy() as Polygon;
            CoordinateConverter conv = new CoordinateConverter();
            var pt = (poly.Shell as LineString).GetPointN(0);
            var mc = new Vector3D(pt.X, pt.Y, pt.Z);
            foreach (var point in poly.Coordinates.OfType<NetTopologySuite.Geometries.CoordinateZ>())
            {
                Vector3D v = new Vector3D(point.X, point.Y, point.Z);
                Vector3D v2 = conv.LatLongWGS84toFlatEarthXYZ(v, mc);
                point.X = v2.X;
                point.Y = v2.Y;
                point.Z = v2.Z;
            }
            return poly;
        }

        /// <summary>
        /// Planar NTS area of the locally projected copy, so the result does not depend on
        /// degree-based coordinates.
        /// </summary>
        protected override double GetArea()
        {
            var poly2 = GetLocalProjection();
            return poly2.Area;
        }

        public override int NumberOfHoles()
        {
            return Polygon.Holes.Length;
        }

        /// <summary>
        /// Pass a hole index to count that hole's vertices instead of the shell's.
        /// </summary>
        public override int NumberOfVertices(int hole = -1)
        {
            if (hole == -1)
            {
                // Club polygons have the same start and end point making the polygon closed
                // NTS has this to make standard polygons, then it considers the polygon
                // open, so we remove 1 vertex

                return Polygon.Shell.NumPoints - 1;
            }

            return Polygon.Holes[hole].NumPoints - 1;
        }

        /// <summary>
        /// Wraps the index into range: a negative index is raised once by the vertex count, then
        /// the remainder is taken. With 4 vertices, -1 gives 3 and 4 gives 0, so asking for one
        /// past the end returns the start point. Missing Z reads as 0.
        /// </summary>
        public override Vector3D GetVertex(int index, int hole = -1)
        {
            if (index < 0)
                index = index + NumberOfVertices(hole);

            index %= NumberOfVertices(hole);

            var pt = (hole == -1) ? ((LineString)Polygon.Shell).GetPointN(index) : ((LineString)Polygon.Holes[hole]).GetPointN(index);

            if (double.IsNaN(pt.Z))
                return new Vector3D(pt.X, pt.Y, 0);

            return new Vector3D(pt.X, pt.Y, pt.Z);
        }

        /// <summary>
        /// Writes the elevation to every point of the shell and of each hole, closing points
        /// included, so both ends of each ring agree.
        /// </summary>
        public override void SetElevation(double elevation)
        {
            for (int i = 0; i < Polygon.Shell.NumPoints; i++)
            {
                var point = ((LineString)Polygon.Shell).GetPointN(i);
                point.Z = elevation;
            }
            foreach (LinearRing hole in Polygon.Holes)
            {
                for (int i = 0; i < hole.NumPoints; i++)
                {
                    var point = hole.GetPointN(i);
                    point.Z = elevation;
                }
            }
        }

        /// <summary>
        /// Unlike GetVertex, the index is passed to NTS as given, with no wrapping or negative
        /// handling.
        /// </summary>
        public override void SetVertexElevation(double elevation, int index, int hole = -1)
        {
            var pt = (hole == -1) ? ((LineString)Polygon.Shell).GetPointN(index) : ((LineString)Polygon.Holes[hole]).GetPointN(index);
            pt.Z = elevation;
        }

        /// <summary>
        /// Tests only X and Y. Points on the boundary count as inside, because everything that is
        /// not Exterior returns true.
        /// </summary>
        public bool IsInside(Vector3D pos)
        {
            if (_locator == null) _locator = new IndexedPointInAreaLocator(Polygon);
            return _locator.Locate(new NetTopologySuite.Geometries.Coordinate(pos.X, pos.Y)) != NetTopologySuite.Geometries.Location.Exterior;
        }




        public void Scale(double scale)
        {
            Scale(scale, scale, scale);
        }


        /// <summary>
        /// Scales every ring about the polygon centroid, with a missing centroid Z treated as 0.
        /// Each ring gets count+1 coordinates; the extra one comes from GetVertex wrapping index
        /// count back to 0, so every new ring closes on its first point. The polygon is replaced
        /// and both caches are invalidated.
        /// </summary>
        private void Scale(double sx, double sy, double sz)
        {
            var center = Polygon.Centroid;
            if (double.IsNaN(center.Z))
                center.Z = 0.0;

            LinearRing shell = null;
            LinearRing[] holes = new LinearRing[NumberOfHoles()];

            for (int j = -1; j < NumberOfHoles(); j++)
            {
                var coors = new NetTopologySuite.Geometries.CoordinateZ[NumberOfVertices(j) + 1];
                for (int i = 0; i < NumberOfVertices(j) + 1; i++)
                {
                    var vertex = GetVertex(i, j);
                    coors[i] = new NetTopologySuite.Geometries.CoordinateZ
                    {
                        X = sx * (vertex.X - center.X) + center.X,
                        Y = sy * (vertex.Y - center.Y) + center.Y,
                        Z = sz * (vertex.Z - center.Z) + center.Z
                    };
                }

                if (j == -1)
                {
                    shell = new LinearRing(coors);
                }
                else
                {
                    holes[j] = new LinearRing(coors);
                }
            }

            Polygon = new Polygon(shell, holes);
            UpdateBoundingBox = true;
            _locator = null;
        }

        /// <summary>
        /// Only the shell's orientation is tested; when it is reversed, the whole polygon, holes
        /// included, is reversed with it.
        /// </summary>
        public void EnsureCcw()
        {
            if (Polygon.Shell.IsCCW == false)
            {
                Polygon = Polygon.Reverse() as Polygon;
            }
        }

        /// <summary>
        /// Subtracts the holes one at a time. Each current piece is reduced to its outer ring, the
        /// hole is removed with BooleanOperator (A minus B), and the resulting pieces replace the
        /// list for the next hole. A piece is dropped when either ring collapses in GetAsPolygon.
        /// Only the initial copy carries attributes; pieces built from BooleanOperator results get
        /// none copied.
        /// </summary>
        public List<PolygonFeature> GetPolygonsWithoutHoles()
        {
            var polys = new List<PolygonFeature> { Copy(true) as PolygonFeature };

            for (int i = 0; i < Polygon.Holes.Length; i++)
            {
                var polys2 = new List<PolygonFeature>();
                foreach (var poly2 in polys)
                {
                    var poly = poly2.GetAsPolygon(-1);
                    var hole = GetAsPolygon(i);

                    if (poly != null && hole != null)
                    {
                        var bop = new BooleanOperator(poly, hole);
                        foreach (var poly3 in bop.AminusB)
                        {
                            var pf = new PolygonFeature(poly3);
                            polys2.Add(pf);
                        }
                    }
                }
                polys = polys2;
            }
            return polys;
        }


        /// <summary>
        /// Douglas-Peucker simplification can split or empty the polygon, so the result is
        /// converted into zero or more features.
        /// </summary>
        public override List<BaseFeature> Simplify(double tolerance)
        {
            var geom = new DouglasPeuckerSimplifier(Polygon) { DistanceTolerance = tolerance }.GetResultGeometry();
            return GeometryToFeatureList(geom);
        }



        /// <summary>
        /// A negative size can leave the result empty or split it into several features.
        /// </summary>
        public override List<BaseFeature> Buffer(double size)
        {
            var geom = Polygon.Buffer(size);
            return GeometryToFeatureList(geom);
        }


        /// <summary>
        /// Any exception from the NTS predicate is reported as no intersection.
        /// </summary>
        public bool Intersects(LineFeature line)
        {
            try
            {
                return this.Polygon.Intersects(line.line);
            }
            catch 
            {
                return false; 
            }
        }

        protected override AttributeString GetFeatureTypeAttribute()
        {
            return new AttributeString("POLYGON");
        }

        /// <summary>
        /// Edge 0→1 of the minimum-area rectangle is its shorter side (see
        /// CalculateLocalMinimumAreaPolygon). The heading is 180 minus the angle between that
        /// side's direction and the +Y axis, so a side pointing along +Y gives 180.
        /// </summary>
        public double GetHeading()
        {
            var p = CalculateLocalMinimumAreaPolygon();

            var d = p.GetVertex(1).Coor - p.GetVertex(0).Coor;

            var heading = 180.0 - d.Normalize().AngleWith(new Vector3D(0, 1, 0));

            return heading;
        }
    }
}
