/*
 * Builds a ground footprint of a model. GenerateFootprint clones the model, resets its animation
 * and gives every part one shared material. It then projects and filters polygons onto the ground
 * and keeps each triangle whose area exceeds minimumArea. GenerateFootprintGeometry first applies
 * a placement's scale and heading, turns those triangles into geographic triangles around the
 * placement's longitude and latitude, and unions them with NetTopologySuite.
 * GenerateFootprintPolygons turns that union back into this library's polygons and falls back to a
 * geographic bounding box if anything throws, while GenerateFootprintObject wraps the raw
 * triangles into a new model.
 */
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Union;
using System.Collections.Generic;
using Polygon = EvviRex.Geometry.Polygon;
using Triangle = EvviRex.Geometry.Triangle;
using Coordinate = NetTopologySuite.Geometries.Coordinate;

namespace EvviRex.Object.Processor
{
    public class FootprintGenerator
    {
        /// <summary>
        /// Working clone set by each GenerateFootprint call and read by RemoveMaterials, so it is
        /// overwritten on every call and must be assigned before RemoveMaterials runs.
        /// </summary>
        private ObjectModel _obj;

        private void RemoveMaterials()
        {
            // One Material instance is shared by all parts, so no two parts differ by material
            // when the scene graph is optimized afterwards.
            var material = new Material();
            foreach (ModelPart part in _obj.ModelPartList)
            {
                part.Material = material;
            }

            _obj.OptimizeSceneGraph();
        }

        public ObjectModel GenerateFootprintObject(ObjectModel objIn, double minimumArea = 1.0)
        {
            // The input model is used as given; no placement scale or heading is applied on this
            // path.
            List<Triangle> triangleList = GenerateFootprint(objIn, minimumArea);

            ObjectModel obj = new ObjectModel(UpAxis.RightHandedZUp, -999);
            // The one mesh part under the root node receives all footprint triangles; the cast
            // expects GetPart to return a MeshPart.
            MeshPart meshPart = (MeshPart)obj.GetPart(obj.RootNode, new Material(), representation: NodeRepresentation.External);
            meshPart.AddTriangles(triangleList);

            return obj;
        }

        private static Polygon PolygonToPolygon(NetTopologySuite.Geometries.Polygon polyIn)
        {
            // Only the outer shell is read, so any holes of the NetTopologySuite polygon are
            // dropped.
            NetTopologySuite.Geometries.LinearRing ring = polyIn.Shell;
            var polygon = new Polygon();

            foreach (Coordinate coor in ring.Coordinates)
            {
                // NetTopologySuite gives NaN for a missing Z, and that becomes 0 so every vertex
                // has a finite height.
                polygon.AddVertex(double.IsNaN(coor.Z) ? new Vertex(coor.X, coor.Y, 0) : new Vertex(coor.X, coor.Y, coor.Z));
            }

            polygon.CleanPolygon();
            return polygon;
        }

        public List<Polygon> GenerateFootprintPolygons(ObjectModel objIn, ObjectPlacement place, double minimumArea = 1.0)
        {
            var list = new List<Polygon>();
            try
            {
                NetTopologySuite.Geometries.Geometry? geom = GenerateFootprintGeometry(objIn, place, minimumArea);
                // A single connected footprint unions to one Polygon and several disjoint regions
                // to a MultiPolygon; any other result, null included, leaves the list empty.
                if (geom is NetTopologySuite.Geometries.Polygon polygon)
                {
                    list.Add(PolygonToPolygon(polygon));
                }
                else if (geom is MultiPolygon multiPoly)
                {
                    foreach (NetTopologySuite.Geometries.Geometry geo in multiPoly.Geometries)
                    {
                        list.Add(PolygonToPolygon((geo as NetTopologySuite.Geometries.Polygon)!));
                    }
                }
            }
            catch
            {
                // Any exception from the union or conversion discards partial results, and the
                // list then holds exactly one polygon, the bounding box.
                list.Clear();
                list.Add(CreateBoundingBoxPolygon(objIn, place));  // just to have at least something
            }

            return list;
        }

        private static Polygon CreateBoundingBoxPolygon(ObjectModel obj, ObjectPlacement place)
        {
            // The box comes from the untransformed model, so the placement's scale and heading are
            // not reflected in it.
            BoundingBox bbox = obj.GetBoundingBox(0.0);
            var con = new CoordinateConverter();
            var polygon = new Polygon();

            // Longitude goes in X and latitude in Y, the order in which the location is handed to
            // FlatEarthXYZtoLatLongWGS84 here and in GenerateFootprintGeometry.
            var location = new Vector3D(place.Longitude, place.Latitude, 0.0);
            // Corners run (min,min), (max,min), (max,max), (min,max), each offset from the
            // placement location; the first corner is not repeated at the end.
            polygon.AddVertex(new Vertex(con.FlatEarthXYZtoLatLongWGS84(new Vector3D(bbox.Min.X, bbox.Min.Y, 0.0), location)));
            polygon.AddVertex(new Vertex(con.FlatEarthXYZtoLatLongWGS84(new Vector3D(bbox.Max.X, bbox.Min.Y, 0.0), location)));
            polygon.AddVertex(new Vertex(con.FlatEarthXYZtoLatLongWGS84(new Vector3D(bbox.Max.X, bbox.Max.Y, 0.0), location)));
            polygon.AddVertex(new Vertex(con.FlatEarthXYZtoLatLongWGS84(new Vector3D(bbox.Min.X, bbox.Max.Y, 0.0), location)));

            return polygon;
        }

        public NetTopologySuite.Geometries.Geometry GenerateFootprintGeometry(ObjectModel objIn, ObjectPlacement place, double minimumArea = 1.0)
        {
            // The clone leaves the caller's model unchanged; scaling comes before rotation, and
            // the heading is negated before rotating about Z.
            ObjectModel objScaled = objIn.Clone();
            objScaled.Scale(place.Scale);
            objScaled.Rotate(0.0, 0.0, -place.Heading, order: AxisRotationOrder.ZXY_Intrinsic);

            List<Triangle> footPrint = GenerateFootprint(objScaled, minimumArea);
            EvviRex.Coordinates.CoordinateConverter con = new EvviRex.Coordinates.CoordinateConverter();
            Vector3D location = new Vector3D(place.Longitude, place.Latitude, 0.0);
            // now generate footprint as NETTopology geometry
            var polygons = new List<NetTopologySuite.Geometries.Geometry>();
            foreach (var tri in footPrint)
            {
                // The first vertex is repeated as a fourth coordinate because a LinearRing must be
                // closed; three points alone do not form a valid ring.
                Coordinate[] triangleVertices = VerticesToCoordinates(new List<Vector3D> {
                    con.FlatEarthXYZtoLatLongWGS84(tri.Vertices[0].Coor, location),
                    con.FlatEarthXYZtoLatLongWGS84(tri.Vertices[1].Coor, location),
                    con.FlatEarthXYZtoLatLongWGS84(tri.Vertices[2].Coor, location),
                    con.FlatEarthXYZtoLatLongWGS84(tri.Vertices[0].Coor, location)});

                var triangle = new NetTopologySuite.Geometries.Polygon(new NetTopologySuite.Geometries.LinearRing(triangleVertices));
                polygons.Add(triangle);
            }

            // The cascaded union merges the many small triangles into outlines, so edges shared by
            // neighbouring triangles vanish from the result.
            var union = new CascadedPolygonUnion(polygons);
            return union.Union();
        }

        private static CoordinateZ[] VerticesToCoordinates(List<Vector3D> vertices)
        {
            var coors = new CoordinateZ[vertices.Count];
            for (int i = 0; i < vertices.Count; i++)
            {
                coors[i] = VertexToCoordinate(vertices[i]);
            }
            return coors;
        }

        private static CoordinateZ VertexToCoordinate(Vector3D vertex)
        {
            return new CoordinateZ(vertex.X, vertex.Y, vertex.Z);
        }

        public List<Triangle> GenerateFootprint(ObjectModel objIn, double minimumArea = 1.0)
        {
            // Cloning keeps the material, animation and filtering changes below away from the
            // caller's model.
            _obj = objIn.Clone();

            // first reset animation
            if (_obj.HasAnimation())
            {
                new AnimationFixer(null).Perform(_obj, null);
            }

            var triangleList = new List<Triangle>();
            RemoveMaterials();

            var filter = new ObjectFilter(_obj);
            // Projection runs before the filter, so FilterNonGroundPolygons works on the projected
            // geometry.
            filter.ProjectPolygonsOnGround(0);
            filter.FilterNonGroundPolygons();

            if (_obj.ModelPartList.Count > 0)
            {
                // The foreach casts each part to MeshPart, so a part of any other type throws
                // InvalidCastException.
                foreach (MeshPart part in _obj.ModelPartList)
                {
                    for (int j = 0; j < part.NumberOfTriangles; j++)
                    {
                        // The test is strict: with the default minimumArea of 1.0, triangles of
                        // area 0.5 or 1.0 are dropped and one of 1.2 is kept.
                        if (part.GetTriangleArea(j) > minimumArea)
                        {
                            triangleList.Add(part.GetTriangle(j));
                        }
                    }
                }
            }

            return triangleList;
        }
    }
}
