using System;
using System.Collections.Generic;
using StraightSkeletonNet;
using EvviRex.FSUtils;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using EvviRex.Interfaces;
using StraightSkeletonNet.Primitives;

namespace EvviRex.ObjectEditor
{
    public class BuildingGenerator
    {
        public enum BuildingRoofType
        {
            Flat,
            Hipped,
            Gabled
        }

        /// <summary>
        /// Add a gable extra roof to a building
        /// </summary>
        public enum FootprintModification
        {
            None, // do nothing with the footprint
            Extra_Gable_Rectangle, // a simple rectangular gable along the longest footprint edge
            Extra_Gable_Lshape, // Modifies the footprint such an an L-Shaped with an extra gable for the L-component is created
        }

        ObjectModel obj;
        ModelPart wall;
        ModelPart roof;
        StraightSkeletonNet.Skeleton skel;
        Dictionary<Vector2d, Vector2d> gabledVectorDict;

        /// <summary>
        /// Initializes the object model
        /// Creates wall and roof part and collects references
        /// </summary>
        void InitObjectModel()
        {
            obj = new ObjectModel(UpAxis.Z);
            obj.GUID = System.Guid.NewGuid();

            SceneGraphNode root = new SceneGraphNode();
            obj.RootNode = root;

            // The two materials differ in colour, and GetPart is assumed to return one part per
            // material, which keeps wall and roof separate.
            Color dummyColor = new Color(1, 0, 0);
            Material dummyMat = new Material(dummyColor, dummyColor);
            wall = obj.GetPart(obj.RootNode, dummyMat);

            Color dummyColor2 = new Color(0, 1, 0);
            Material dummyMat2 = new Material(dummyColor2, dummyColor2);
            roof = obj.GetPart(obj.RootNode, dummyMat2);
        }

        #region Wall creation methods

        /// <summary>
        /// Create walls for an extruded footprint
        /// </summary>
        /// <param name="footprint">a polygon</param>
        /// <param name="height">the height to extrude to</param>
        /// <param name="texture">the wall texture</param>
        void CreateWalls(Polygon footprint, double height, BuildingGeneratorTexture texture)
        {
            for (int i = 0; i < footprint.NumVertices; i++)
            {
                List<Vertex> lowerVertices = new List<Vertex>();
                List<Vertex> upperVertices = new List<Vertex>();

                lowerVertices.Add(new Vertex(footprint.GetVertex(i).Coor));
                lowerVertices.Add(new Vertex(footprint.GetVertex(i + 1).Coor));

                Vector3d a1 = lowerVertices[0].Coor.Clone();
                a1.z = height;
                upperVertices.Add(new Vertex(a1));

                Vector3d a2 = lowerVertices[1].Coor.Clone();
                a2.z = height;
                upperVertices.Add(new Vertex(a2));

                double length = (lowerVertices[1].Coor - lowerVertices[0].Coor).Length();
                // Two consecutive identical vertices give zero length, so the loop below adds no
                // cut and the wall quad collapses to zero area.
                Vector3d dir = (lowerVertices[1].Coor - lowerVertices[0].Coor).Normalize();

                int j = 0;
                //add inserted vertices for segmentation
                while (length > texture.MaximumSegmentLength)
                {
                    // Insert one vertex every MaximumSegmentLength along the edge, keeping the
                    // last original vertex at the end; a 70 m edge with segment length 30 gives
                    // cuts at 30 and 60 and pieces of 30, 30 and 10.
                    Vertex lower = new Vertex(lowerVertices[j].Coor + dir * texture.MaximumSegmentLength);
                    Vertex upper = new Vertex(upperVertices[j].Coor + dir * texture.MaximumSegmentLength);

                    lowerVertices.Insert((j + 1), lower);
                    upperVertices.Insert((j + 1), upper);

                    length -= texture.MaximumSegmentLength;
                    j++;
                }

                for (int k = 0; k < (lowerVertices.Count - 1); k++)
                {
                    // Each wall segment is one quad split into two triangles; the vertex order
                    // sets the facing, which relies on the counter-clockwise outline secured in
                    // CreateBuilding.
                    Triangle t1 = new Triangle(
                        lowerVertices[(k + 1)],
                        upperVertices[(k + 0)],
                        lowerVertices[(k + 0)]
                        );
                    t1.SetVertexNormal();

                    Triangle t2 = new Triangle(
                        lowerVertices[(k + 1)],
                        upperVertices[(k + 1)],
                        upperVertices[(k + 0)]
                        );
                    t2.SetVertexNormal();

                    wall.TriangleList.Add(t1);
                    wall.TriangleList.Add(t2);
                }
            }
        }

        #endregion

        #region Building model creation methods

        /// <summary>
        /// Create a new building model
        /// </summary>
        /// <param name="footprint">a polygon roof footprint</param>
        /// <param name="roofType">the building roof type</param>
        /// <param name="height">the building height</param>
        /// <param name="wallTexture">the texture for the wall</param>
        /// <param name="roofTexture">the texture for the roof</param>
        /// <param name="footprintMod">a footprint modification setting</param>
        /// <returns>an 3D OBJ model</returns>
        public ObjectModel CreateBuilding(Polygon footprint, BuildingRoofType roofType, double height, double slope, BuildingGeneratorTexture wallTexture, BuildingGeneratorTexture roofTexture, FootprintModification footprintMod = FootprintModification.None)
        {
            // The outline is made to face up first, because the wall winding, the footprint
            // modifiers and the skeleton all expect this one orientation.
            if (footprint.GetNormal().Dot(Vector3d.Up) < 0)
            {
                footprint.FlipPolygon();
            }

            if (footprintMod != FootprintModification.None)
            {
                footprint = ModifyFootprint(footprint, footprintMod);
            }

            // The model is rebuilt on every call, so wall and roof refer to fresh parts and a
            // generator instance makes one building at a time.
            InitObjectModel();

            CreateWalls(footprint, height, wallTexture);

            switch (roofType)
            {
                case BuildingRoofType.Flat:
                    CreateFlatRoof(footprint, height);
                    break;

                case BuildingRoofType.Hipped:
                    CreateHippedRoof(footprint, height, slope, roofTexture);
                    break;

                case BuildingRoofType.Gabled:
                    CreateGabledRoof(footprint, height, slope, roofTexture);
                    break;
            }

            // map textures
            MapTexture(wall, wallTexture);
            // Passing the slope selects the stretched roof mapping; a flat roof passes the same
            // slope, so a positive value also stretches its texture.
            MapTexture(roof, roofTexture, slope);

            // add material settings
            wall.Material.DiffuseColor = new Color(1, 1, 1);
            wall.Material.AmbientColor = new Color(1, 1, 1);
            roof.Material.DiffuseColor = new Color(1, 1, 1);
            roof.Material.AmbientColor = new Color(1, 1, 1);

            return obj;
        }

        #endregion

        #region Texture mapping methods

        /// <summary>
        /// Determine the area of a model part calculated along 
        /// a defined axis direction
        /// </summary>
        /// <param name="part">a modelpart</param>
        /// <param name="xAxis">the axis direction</param>
        /// <returns></returns>
        double DetermineArea(ModelPart part, Vector3d xAxis)
        {
            // The second axis is horizontal and at right angles to xAxis, so the result is the
            // area of a box in the ground plane aligned to xAxis.
            Vector3d yAxis = xAxis.Cross(Vector3d.Up);

            // bounding box variables
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;

            // iterate over all triangles vertices and update the bounding box values
            // the vertex position is calculated using a dot product
            foreach (KeyValuePair<Vertex, int> v in part.VertexList)
            {
                double x = v.Key.Coor.Dot(xAxis);
                double y = v.Key.Coor.Dot(yAxis);

                minX = Math.Min(minX, x);
                maxX = Math.Max(maxX, x);
                minY = Math.Min(minY, y);
                maxY = Math.Max(maxY, y);
            }

            // return the calculated area
            return ((maxX - minX) * (maxY - minY));
        }

        /// <summary>
        /// Determines the direction of the horizontal projection of a model part
        /// as the direction with the smallest area coverage. 
        /// 
        /// Works only for flat roofs or walls!
        /// </summary>
        /// <param name="part">the model part</param>
        /// <returns></returns>
        Vector3d DeterminePartDirection(ModelPart part)
        {
            // clone the model part
            ModelPart clonedPart = part.Clone() as ModelPart;

            // ignore the height of all part vertices
            foreach (Triangle t in clonedPart.TriangleList)
            {
                foreach (Vertex v in t.Vertices)
                {
                    v.Coor.z = 0;
                }
            }

            // initial search direction bounding box
            double minArea = double.MaxValue;
            // If no triangle has area, the x axis is kept as the default direction.
            Vector3d dir = new Vector3d(1, 0, 0);

            // iterate over the triangles of the part
            foreach (Triangle t in clonedPart.TriangleList)
            {
                // ignore null triangles
                if (t.GetArea() > 0)
                {
                    // iterate over the triangles vertices
                    for (int n = 0; n < 3; n++)
                    {
                        // calculate the direction of a triangle edge
                        Vector3d xAxis;
                        if (n == 2)
                        {
                            xAxis = (t.Vertices[n].Coor - t.Vertices[0].Coor).Normalize();
                        }
                        else
                        {
                            xAxis = (t.Vertices[n + 1].Coor - t.Vertices[n].Coor).Normalize();
                        }

                        double area = DetermineArea(clonedPart, xAxis);

                        // if the triangle edge direction is better than the best direction so far
                        // update the bounding box direction
                        if (area < minArea)
                        {
                            minArea = area;
                            dir = xAxis;
                        }
                    }
                }
            }


            return dir;
        }

        void MapTexture(ModelPart part, BuildingGeneratorTexture texture, double slope = -1)
        {
            // determine the primary direction of the model part
            Vector3d dir = DeterminePartDirection(part);
            // a 90 degree rotation around the Z axis
            Vector3d dirRot = dir.Cross(Vector3d.Up);

            // find the bounding box offsets
            double minDir = double.MaxValue;
            double minDirRot = double.MaxValue;
            double minUp = double.MaxValue;
            double maxUp = double.MinValue;

            foreach (KeyValuePair<Vertex, int> v in part.VertexList)
            {
                minDir = Math.Min(minDir, dir.Dot(v.Key.Coor));
                minDirRot = Math.Min(minDirRot, dirRot.Dot(v.Key.Coor));
                minUp = Math.Min(minUp, Vector3d.Up.Dot(v.Key.Coor));
                maxUp = Math.Max(maxUp, Vector3d.Up.Dot(v.Key.Coor));
            }

            // store the texture file
            part.Material.DiffuseTexture = texture.File;

            // iterate through the triangles and map the vertices
            foreach (Triangle t in part.TriangleList)
            {
                // calculate rotation
                double rot1 = Math.Abs(t.GetNormal().Dot(dir));
                double rot2 = Math.Abs(t.GetNormal().Dot(dirRot));

                for (int n = 0; n < 3; n++)
                {
                    // set the texture coordinates of the map based on the 
                    // texture resolution and the building dimensions
                    t.Vertices[n].TexCoor = texture.OffsetVector;

                    // Faces mostly across dir take u from dirRot, the others from dir, so each
                    // face uses its horizontal extent.
                    if (rot1 > rot2 && maxUp > minUp)
                    {
                        t.Vertices[n].TexCoor.x += ((dirRot.Dot(t.Vertices[n].Coor) - minDirRot) / texture.Resolution);
                    }
                    else
                    {
                        t.Vertices[n].TexCoor.x += ((dir.Dot(t.Vertices[n].Coor) - minDir) / texture.Resolution);
                    }

                    if (maxUp == minUp)
                    {
                        // flat part
                        t.Vertices[n].TexCoor.y += ((dirRot.Dot(t.Vertices[n].Coor) - minDirRot) / texture.Resolution);
                    }
                    else if (slope > 0)
                    {
                        // roof
                        t.Vertices[n].TexCoor.y += (
                            ((Vector3d.Up.Dot(t.Vertices[n].Coor) - minUp) / texture.Resolution) *
                            ((Math.Sqrt(1 + Math.Pow(slope, 2)))) / slope
                            );
                    }
                    else
                    {
                        // wall
                        t.Vertices[n].TexCoor.y += ((Vector3d.Up.Dot(t.Vertices[n].Coor) - minUp) / texture.Resolution);
                    }
                }

                CheckMappingOverrun(t, texture);
            }
        }

        void CheckMappingOverrun(Triangle t, BuildingGeneratorTexture texture)
        {
            double min = double.MaxValue;
            double max = double.MinValue;

            foreach (var v in t.Vertices)
            {
                min = Math.Min(min, v.TexCoor.x);
                max = Math.Max(max, v.TexCoor.x);
            }

            // if the mapping is outside the map property boundaries
            // correct the mapping
            if (min < 0 || max > texture.Size.X)
            {
                double width = max - min;
                double imgRemainder = texture.Size.X - width;

                double rnd = RandomHelper.Instance.NextDouble();
                double shift = imgRemainder - min;

                foreach (var v in t.Vertices)
                {
                    v.TexCoor.x += shift;
                }
            }
        }

        #endregion

        #region Footprint modifiers

        Polygon ModifyFootprint(Polygon footprint, FootprintModification footprintMod)
        {
            if (footprintMod == FootprintModification.Extra_Gable_Lshape)
            {
                return ModifyFootprintExtraGableLshape(footprint);
            }
            else if (footprintMod == FootprintModification.Extra_Gable_Rectangle)
            {
                return ModifyFootprintExtraGableRectangle(footprint);
            }

            // Only the two extra gable kinds reach here, because CreateBuilding filters out None.
            throw new Exception("unsupported modification " + footprintMod.ToString());
        }

        /// <summary>
        /// Returns -1 for an outline with no edge longer than zero; ties keep the first edge.
        /// </summary>
        int FindLongestEdge(Polygon footprint)
        {
            double len = 0;
            int longestEdge = -1;

            for (int i = 0; i < footprint.Edges.Count; i++)
            {
                Edge e = footprint.Edges[i];

                if (e.Line.Length > len)
                {
                    len = e.Line.Length;
                    longestEdge = i;
                }
            }

            return longestEdge;
        }

        /// <summary>
        /// Modify footprint by adding another gable
        /// </summary>
        /// <param name="footprint"></param>
        /// <returns></returns>
        Polygon ModifyFootprintExtraGableRectangle(Polygon footprint)
        {
            int longestEdgeIndex = FindLongestEdge(footprint);
            Edge longestEdge = footprint.GetEdge(longestEdgeIndex);

            // GetEdge is expected to wrap the index, because the longest edge may be the first or
            // last one.
            double leftEdgelen = footprint.GetEdge(longestEdgeIndex - 1).Line.Length;
            double rightEdgelen = footprint.GetEdge(longestEdgeIndex + 1).Line.Length;

            // The inserted width is the shorter neighbour edge relative to the longest one, capped
            // at 0.8; with p starting at 0.1 and growing at most by 0.8 - minRelLen, the addition
            // ends at or before 90% of the edge.
            double minRelLen = Math.Min(Math.Min(leftEdgelen, rightEdgelen) / longestEdge.Line.Length, 0.8);

            double p = 0.1 + (0.8 - minRelLen) * RandomHelper.Instance.NextDouble();

            Polygon newFootprint = new Polygon();
            Vector3d prevDir = footprint.GetEdge(longestEdgeIndex - 1).Line.Direction.Normalize();

            for (int i = 0; i < footprint.NumVertices; i++)
            {
                Edge prevEdge = footprint.GetEdge(i);
                Vector3d edgeDir = footprint.GetEdge(i).Line.Direction.Normalize();

                newFootprint.AddVertex(footprint.GetVertex(i));

                if (i == longestEdgeIndex)
                {
                    Vector3d n1 = prevEdge.StartVertex.Coor + (p * edgeDir * prevEdge.Line.Length);
                    // The 0.01 step along the previous edge direction makes the new gable stick
                    // out slightly, so the skeleton sees a distinct bump instead of collinear
                    // points.
                    Vector3d n2 = n1 + 0.01 * prevDir;

                    Vector3d n3 = n2 + minRelLen * edgeDir * prevEdge.Line.Length;
                    Vector3d n4 = n3 - 0.01 * prevDir;

                    newFootprint.AddVertex(new Vertex(n1));
                    newFootprint.AddVertex(new Vertex(n2));
                    newFootprint.AddVertex(new Vertex(n3));
                    newFootprint.AddVertex(new Vertex(n4));
                }

                prevDir = edgeDir;
            }

            return newFootprint;
        }

        /// <summary>
        /// Modifies the footprint so that an L-shape is created
        /// based on the longest footprint edge.
        /// </summary>
        /// <param name="footprint"></param>
        /// <returns></returns>
        Polygon ModifyFootprintExtraGableLshape(Polygon footprint)
        {
            int longestEdgeIndex = FindLongestEdge(footprint);

            double leftEdgelen = footprint.GetEdge(longestEdgeIndex - 1).Line.Length;
            double rightEdgelen = footprint.GetEdge(longestEdgeIndex + 1).Line.Length;

            // The L wing goes on the side of the shorter neighbour edge, with the wing as long as
            // that shorter edge.
            if (leftEdgelen > rightEdgelen)
            {
                return SplitEdge(footprint, longestEdgeIndex - 1, rightEdgelen, true);
            }

            return SplitEdge(footprint, longestEdgeIndex + 1, leftEdgelen, false);
        }

        /// <summary>
        /// Add an additional subsplit of an edge in the polygon
        /// The subsplit is a orthogonal one with a specified length
        /// This method is useful for creating L-shaped building footprints
        /// </summary>
        /// <param name="footprint">a footprint polygon</param>
        /// <param name="edgeIndex">the index of the edge to split</param>
        /// <param name="splitLen">the length the split point goes away from the original edge</param>
        /// <param name="reverse">reverse the split procedure - the original polyon is reversed then</param>
        /// <returns>the splitted polygon</returns>
        Polygon SplitEdge(Polygon footprint, int edgeIndex, double splitLen, bool reverse)
        {
            // Bring an index that is off by one after ±1 back into 0..NumVertices-1; larger
            // offsets are not handled.
            if (edgeIndex < 0)
            {
                edgeIndex += footprint.NumVertices;
            }
            else if (edgeIndex >= footprint.NumVertices)
            {
                edgeIndex -= footprint.NumVertices;
            }

            if (reverse)
            {
                // This flips the caller's polygon in place; the index is mirrored so it still
                // names the same edge after the reversal.
                footprint.FlipPolygon();
                edgeIndex = footprint.NumVertices - edgeIndex - 1;
            }

            Polygon newFootprint = new Polygon();

            Edge lastEdge = footprint.Edges[footprint.NumVertices - 1];

            Vector3d prevEdgeStartVertex = lastEdge.StartVertex.Coor;
            Vector3d prevDir = lastEdge.Line.Direction.Normalize();
            double prevEdgeLen = lastEdge.Line.Length;

            for (int i = 0; i < footprint.NumVertices; i++)
            {
                var edge = footprint.GetEdge(i);
                Vector3d edgeDir = edge.Line.Direction.Normalize();

                if (i == edgeIndex)
                {
                    // The vertex at the edge start is replaced by three: a point 0.01 past the end
                    // of the previous edge, then splitLen along this edge, then 0.01 back.
                    Vector3d n1 = prevEdgeStartVertex + prevDir * (prevEdgeLen + 0.01);
                    Vector3d n2 = n1 + splitLen * edgeDir;

                    Vector3d n3 = n2 - 0.01 * prevDir;

                    newFootprint.AddVertex(new Vertex(n1));
                    newFootprint.AddVertex(new Vertex(n2));
                    newFootprint.AddVertex(new Vertex(n3));
                }
                else
                {
                    newFootprint.AddVertex(footprint.GetVertex(i));
                }

                prevDir = edgeDir;
                prevEdgeStartVertex = edge.StartVertex.Coor;
                prevEdgeLen = edge.Line.Length;
            }

            // Flipping back restores the orientation the caller passed in.
            if (reverse)
            {
                newFootprint.FlipPolygon();
            }

            return newFootprint;
        }

        #endregion

        #region Roof creation methods

        private void CreateFlatRoof(Polygon footprint, double height)
        {
            // The outline is set to face down before triangulation; the triangles are raised to the
            // roof height and then flipped.
            footprint.SetNormal(AutoNormalOptions.Down, false);

            // create flat roof
            var triangles = Triangulator.TriangulatePolygon(footprint);

            foreach (var t in triangles)
            {
                t.Vertices[0].Coor.z = height;
                t.Vertices[1].Coor.z = height;
                t.Vertices[2].Coor.z = height;

                t.Flip();

                roof.TriangleList.Add(t);
            }
        }

        private void CreateHippedRoof(Polygon footprint, double height, double slope, BuildingGeneratorTexture texture)
        {
            CalculateSkeleton(footprint);
            ConstructRoofFromSkeleton(height, slope, texture);
            
        }

        private void CreateGabledRoof(Polygon footprint, double height, double slope, BuildingGeneratorTexture texture)
        {
            CalculateSkeleton(footprint);
            FindGableVertices();
            ConstructRoofFromSkeleton(height, slope, texture);
        }

        private void CalculateSkeleton(Polygon footprint)
        {
            // create skeleton of polygon
            footprint.CleanPolygon(0.008);

            // store the outer contour of polygon in a list
            List<Vector2d> vl = new List<Vector2d>();

            for (int i = 0; i < footprint.NumVertices; i++)
            {
                vl.Add(new Vector2d(footprint.GetVertex(i).Coor.x, footprint.GetVertex(i).Coor.y));
            }

            // calculate the skeleton based on the outline vertex list
            skel = SkeletonBuilder.Build(vl);

            // initialize a vector list that stores gable vectors
            gabledVectorDict = new Dictionary<Vector2d, Vector2d>();
        }

        private void FindGableVertices()
        {
            // generate a vector dictionary of the skeleton edges 
            // if a skeleton edge with three vertices is found
            // store the edge inside a list for gabling
            // the direction of the gabling is the middle between the two vertices 
            // with a starting height of 0
            foreach (EdgeResult er in skel.Edges)
            {
                // A triangular skeleton face with two outline corners (distance 0) and one inner
                // point is a hip end; moving its inner point to the middle of the base turns it
                // into a vertical gable.
                if (er.Polygon.Count == 3)
                {
                    double[] e = new double[3];

                    int heightZeroIndexFirst = -1;
                    int heightZeroIndexSecond = -1;
                    int heightVarIndex = -1;

                    for (int i = 0; i < 3; i++)
                    {
                        e[i] = skel.Distances[er.Polygon[i]];

                        if (e[i] == 0.0)
                        {
                            if (heightZeroIndexFirst == -1)
                            {
                                heightZeroIndexFirst = i;
                            }
                            else if (heightZeroIndexSecond == -1)
                            {
                                heightZeroIndexSecond = i;
                            }
                        }
                        else
                        {
                            heightVarIndex = i;
                        }
                    }

                    if (heightVarIndex != -1 && heightZeroIndexFirst != -1 && heightZeroIndexSecond != -1)
                    {
                        var a = er.Polygon[heightZeroIndexFirst];
                        var b = er.Polygon[heightZeroIndexSecond];

                        Vector2d newVector = new Vector2d(0.5 * (a.X + b.X), 0.5 * (a.Y + b.Y));

                        if (!gabledVectorDict.ContainsKey(er.Polygon[heightVarIndex]))
                        {
                            gabledVectorDict.Add(er.Polygon[heightVarIndex], newVector);
                        }
                        else
                        {
                            // A peak point shared by two hip faces is mapped back onto itself, so
                            // those faces keep a hipped end.
                            gabledVectorDict[(er.Polygon[heightVarIndex])] = er.Polygon[heightVarIndex];
                        }
                    }

                }
            }
        }

        private void ConstructRoofFromSkeleton(double baseHeight, double roofSlope, BuildingGeneratorTexture texture)
        {
            // iterate over skeleton edges and create roof
            // if height is 0 during construction, assign wall role
            // heights are determined by distances from skeleton
            foreach (EdgeResult er in skel.Edges)
            {
                Polygon currentPoly = new Polygon();

                var gableVertices = 0;
                var zeroVertices = 0;

                foreach (Vector2d vec in er.Polygon)
                {
                    // check if we have a gable in the segments 
                    // if we have a gable vector we use the otherstored vector with height zero
                    var skelVec = vec;

                    if (gabledVectorDict.ContainsKey(vec))
                    {
                        skelVec = gabledVectorDict[vec];
                        gableVertices++;
                    }

                    // The height comes from the original skeleton point, so a gable point moved to
                    // the eave midpoint keeps the ridge height and forms an upright gable wall.
                    double height = skel.Distances[vec];

                    if (height == 0)
                    {
                        zeroVertices++;
                    }

                    Vertex v = new Vertex(skelVec.X, skelVec.Y, baseHeight + roofSlope * height);
                    currentPoly.AddVertex(v);
                }

                // if we have a single gable, two zero vertex - wall triangle
                bool isWall = (gableVertices == 1 && zeroVertices == 2 && er.Polygon.Count == 3);

                // check side length
                var polys = CheckRoofSegmentLength(currentPoly, texture);

                // create the triangles
                foreach (var pol in polys)
                {
                    // Normals are forced downward before AddPolygonToPart flips each triangle,
                    // which leaves the roof faces pointing up.
                    pol.SetNormal(AutoNormalOptions.Down, false);

                    // add to the corresponding model part
                    AddPolygonToPart(isWall, pol);
                }
            }
        }

        private void AddPolygonToPart(bool isWall, Polygon pol)
        {
            // A fan from vertex 0 is only correct for convex polygons, which skeleton faces and
            // the split pieces are expected to be.
            for (int i = 0; i < (pol.NumVertices - 2); i++)
            {
                Triangle t = new Triangle(
                    pol.GetVertex(0),
                    pol.GetVertex(i + 1),
                    pol.GetVertex(i + 2)
                    );

                t.Flip();

                if (isWall)
                {
                    wall.TriangleList.Add(t);
                }
                else
                {
                    roof.TriangleList.Add(t);
                }
            }
        }

        private int GetLongestEdgeIndex(Polygon pol)
        {
            double len = 0;
            int longestEdge = -1;

            for (int i = 0; i < pol.Edges.Count; i++)
            {
                Edge e = pol.Edges[i];

                if (e.Line.Length > len)
                {
                    len = e.Line.Length;
                    longestEdge = i;
                }
            }

            return longestEdge;
        }

        private List<Polygon> CheckRoofSegmentLength(Polygon pol, BuildingGeneratorTexture texture)
        {
            List<Polygon> polList = new List<Polygon>();

            int longestEdgeIndex = GetLongestEdgeIndex(pol);

            Edge longestEdge = pol.GetEdge(longestEdgeIndex);
            // The edge two before the longest one is taken as the opposite side of the face, as on
            // a quad face where eave and ridge lie opposite each other.
            Edge crossEdge = pol.GetEdge(longestEdgeIndex - 2);

            double segLenRemainder = longestEdge.Line.Length;

            // Faces no longer than MaximumSegmentLength stay whole; on triangular faces the
            // opposite edge meets the longest one, so the pieces can come out degenerate.
            if (segLenRemainder > texture.MaximumSegmentLength)
            {
                Vector3d v1 = longestEdge.Line.StartPoint;
                Vector3d v4 = crossEdge.Line.EndPoint;

                Vector3d dir = longestEdge.Line.Direction.Normalize();

                // add split segments 
                while (segLenRemainder > texture.MaximumSegmentLength)
                {
                    // split points along the longest edge
                    Vector3d v2 = v1 + (dir * texture.MaximumSegmentLength);
                    // corresponding split point along the cross edge based on height
                    Vector3d v3 = crossEdge.Line.PointClosestToPoint(v2);

                    // create small polygon
                    Polygon p = new Polygon();

                    p.AddVertex(new Vertex(v1));
                    p.AddVertex(new Vertex(v2));
                    p.AddVertex(new Vertex(v3));
                    p.AddVertex(new Vertex(v4));

                    // add to the list
                    polList.Add(p);

                    // decrease remainder length
                    segLenRemainder -= texture.MaximumSegmentLength;

                    // reset v1 and v4 as starting point with lower height
                    v1 = v2;
                    v4 = v3;
                }

                // add remainder
                Polygon remainderPol = new Polygon();

                remainderPol.AddVertex(new Vertex(v1));
                remainderPol.AddVertex(new Vertex(longestEdge.Line.EndPoint));
                remainderPol.AddVertex(new Vertex(crossEdge.Line.StartPoint));
                remainderPol.AddVertex(new Vertex(v4));

                polList.Add(remainderPol);
            }
            else
            {
                // no need to add for any length segments
                polList.Add(pol);
            }

            return polList;
        }

        #endregion
    }
}
