using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using StraightSkeletonNet;
using StraightSkeletonNet.Primitives;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Color = EvviRex.Object.DataModel.Color;

namespace EvviRex.Object.Processor.Building
{
    public class BuildingGenerator : IBuildingGenerator
    {
        #region Fields

        /// <summary>
        /// The rescaling offset, at the lower end in the direction of both the longest edge and perpendicular to it, is 10%.
        /// </summary>
        private const double FOOTPRINT_MOD_OFFSET = 0.1;

        /// <summary>
        /// In a gabled polygonal footprint, the longest edge has a weight of 0.01.
        /// </summary>
        private const double GABLE_EDGE_WEIGHT = 0.01;

        /// <summary>
        /// In a gabled polygonal footprint, the lesser edges have weights of 1.
        /// </summary>
        private const double NORMAL_EDGE_WEIGHT = 1.0;

        /// <summary>
        /// Angles that are smaller than 10^-6 degrees are negligible for the purpose of this program.
        /// </summary>
        private const double SMALL_ANGLE = 0.000001;

        /// <summary>
        /// Angles smaller than 3 degrees should be considered away from the perpendicular.
        /// </summary>
        private const double PERPENDICULAR_ANGLE_OFFSET = 3.0;

        /// <summary>
        /// The wallTriangles used for the generated wallModifier are kept global so that other methods can reference them.
        /// </summary>
        private List<Triangle> wallTriangles;

        /// <summary>
        /// The roofTriangles used for the generated roofModifier are kept as a field so that other methods can reference them.
        /// </summary>
        private List<Triangle> roofTriangles;

        /// <summary>
        /// The skeleton, the data product of the StraightSkeletonNet project.
        /// </summary>
        private Skeleton skel;

        /// <summary>
        /// Detect if the edge is a modified edge to be included as part as a gabled roof modifications.
        /// </summary>
        private Edge modifiedEdge;

        /// <summary>
        /// Stores the vertex cluster to be reused.
        /// </summary>
        private readonly VertexClusterLodCreator vertexCluster;
        #endregion

        #region Constructor
        /// <summary>
        /// Builds the simplified generator.
        /// </summary>
        public BuildingGenerator()
        {
            // Vertex cluster construct only 1 chunk of the object which can be reused in the generator every time.
            vertexCluster = new VertexClusterLodCreator();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Builds the 3D object from the walls and triangles.
        /// </summary>
        /// <param name="wallBuildingTexture"></param>
        /// <param name="roofBuildingTexture"></param>
        /// <returns></returns>
        private ObjectModel BuildObjectModel(BuildingTexture wallBuildingTexture, BuildingTexture roofBuildingTexture)
        {
            ObjectModel scene = new ObjectModel(UpAxis.ZUp, 100);
            {
                // Apply a white default material
                Color diffuse = new Color(1.0, 1.0, 1.0);
                Material material = new Material(diffuse, diffuse);
                material.SpecularPower = 0.0;
                ModelPart newPart = scene.GetPart(scene.RootNode, material);

                if (wallBuildingTexture != null)
                {
                    // add textures to the part
                    if (!String.IsNullOrEmpty(wallBuildingTexture.DiffuseTexture))
                    {
                        newPart.Material.DiffuseTexture = wallBuildingTexture.DiffuseTexture;
                    }
                    if (!String.IsNullOrEmpty(wallBuildingTexture.EmissiveTexture))
                    {
                        newPart.Material.EmissiveTexture = wallBuildingTexture.EmissiveTexture;
                    }
                }
                newPart.AddTriangles(wallTriangles);
                // Triangles under 0.00001 are dropped so degenerate wall pieces do not reach
                // clustering.
                newPart.RemoveSmallTriangles(0.00001);
            }
            {
                // Apply a white default material
                Color diffuse = new Color(1.0, 1.0, 1.0);
                Material material = new Material(diffuse, diffuse);
                material.SpecularPower = 0.0;
                ModelPart newPart = scene.GetPart(scene.RootNode, material);

                if (roofBuildingTexture != null)
                {
                    // add textures to the part
                    if (!String.IsNullOrEmpty(roofBuildingTexture.DiffuseTexture))
                    {
                        newPart.Material.DiffuseTexture = roofBuildingTexture.DiffuseTexture;
                    }
                    if (!String.IsNullOrEmpty(roofBuildingTexture.EmissiveTexture))
                    {
                        newPart.Material.EmissiveTexture = roofBuildingTexture.EmissiveTexture;
                    }
                }
                newPart.AddTriangles(roofTriangles);
                newPart.RemoveSmallTriangles(0.00001);
            }
            #region LOD's
            scene = ClusterObject(scene);
            #endregion

            scene.OptimizeSceneGraph(true, true);

            return scene;
        }

        /// <summary>
        /// Create a mesh simplification as separate LOD to reduce redundant duplicate vertices to improve speed.
        /// </summary>
        /// <param name="obj">An object.</param>
        /// <returns></returns>
        private ObjectModel ClusterObject(ObjectModel obj)
        {
            // Vertices within 0.4 units are merged into one cell.
            vertexCluster.GridSize = 0.4;
            vertexCluster.FloatingCell = true;
            // The simplified mesh replaces level 100, so the model keeps one level at the original
            // number.
            obj = vertexCluster.GetLOD(obj, 100, 99);
            obj.RemoveLod(100);
            obj.MoveLod(99, 100);
            return obj;
        }
        /// <summary>
        /// This determines the location of vertices in the footprint based on the segment lengths, 
        /// because skeleton doesn't know anything about the wall structures.
        /// </summary>
        /// <param name="footprint"></param>
        /// <param name="buildingTexture"></param>
        /// <returns></returns>
        private Polygon SplitFootprintByMaximumLength(Polygon footprint, BuildingTexture buildingTexture)
        {
            Polygon newFootprint = footprint.Clone();
            // Running to NumVertices includes the closing edge from the last vertex back to the
            // first, which GetVertex reaches by wrapping.
            for (int i = 1; i <= newFootprint.NumVertices; ++i)
            {
                Vector3D p1 = newFootprint.GetVertex(i - 1).Coor;
                Vector3D p2 = newFootprint.GetVertex(i).Coor;

                double len = (p2 - p1).Length();
                int wallSize = 0;
                // A MaximumSegmentLength of zero or less would never shrink len below it, so this
                // loop needs a positive value.
                while (buildingTexture != null && len > buildingTexture.MaximumSegmentLength)
                {
                    Vector3D dV = (p2 - p1).Normalize();
                    // Split points are measured from the fixed p1; e.g. length 10 with segment
                    // length 4 gets vertices at 4 and 8 and a tail of 2.
                    Vector3D pV = p1 + dV * (wallSize + 1) * buildingTexture.MaximumSegmentLength;

                    // Each inserted vertex becomes part of the next piece, so the edge index moves
                    // by wallSize to always split the remaining tail of the original edge.
                    newFootprint.SplitEdge(newFootprint.Edges[i + wallSize - 1], new Vertex(pV));

                    len -= buildingTexture.MaximumSegmentLength;
                    ++wallSize;
                }
            }
            return newFootprint;
        }
        /// <summary>
        /// Generates the flat walls of the footprint, but not any details like doors or windows.
        /// </summary>
        /// <param name="footprint"></param>
        /// <param name="height"></param>
        /// <param name="buildingTexture"></param>
        private void CreateWalls(Polygon footprint, double height, BuildingTexture buildingTexture)
        {
            Polygon footsplit = SplitFootprintByMaximumLength(footprint, buildingTexture);

            // Without a texture both limits stay at MaxValue, so the whole wall is one layer of
            // the full height.
            double heightLower = double.MaxValue;
            double heightUpper = double.MaxValue;
            if (buildingTexture != null)
            {
                heightLower = buildingTexture.MaximumSegmentHeight - buildingTexture.GroundFloorHeight;
                heightUpper = buildingTexture.MaximumSegmentHeight;
            }
            // Calculate the walls required
            int wallCount = 1;
            if (height > heightUpper)
            {
                if (heightLower > 0)
                {
                    // Each floor above the ground one holds at most heightLower; e.g. height 10,
                    // MaximumSegmentHeight 4, GroundFloorHeight 1 gives heightLower 3 and 1 +
                    // ceil(6/3) = 3 layers.
                    wallCount = 1 + Convert.ToInt32(Math.Ceiling((height - heightUpper) / heightLower));
                }
                else
                {
                    // With a non-positive upper-floor height every layer uses the full segment
                    // height instead, so the division above never runs with zero or a negative
                    // divisor.
                    wallCount = Convert.ToInt32(Math.Ceiling((height) / heightUpper));
                    heightLower = heightUpper;
                }
            }

            double lenTotal = 0;
            // loop over the footprint points
            for (int fpIndex = 0; fpIndex < footsplit.NumVertices; ++fpIndex)
            {
                double totalHeight = 0;
                Vertex v0 = footsplit.GetVertex(fpIndex);
                Vertex v1 = footsplit.GetVertex(fpIndex + 1);
                double len = (v1.Coor - v0.Coor).Length();
                for (int wallLayer = 0; wallLayer < wallCount; ++wallLayer)
                {
                    double flayerHeight = Math.Min(heightUpper, height - totalHeight);
                    // Disbribute heights if we have modifier that uses the glass window ledge in the second row instead of the topmost.
                    if (wallLayer == 0 && wallLayer == wallCount - 2)
                    {
                        flayerHeight = Math.Min(heightUpper, Math.Max(height - heightLower, (height - totalHeight) / 2));
                    }
                    else if (wallLayer > 0 && wallLayer == wallCount - 2)
                    {
                        flayerHeight = Math.Min(heightLower, (height - totalHeight) / 2);
                    }
                    else if (wallLayer > 0)
                    {
                        flayerHeight = Math.Min(heightLower, height - totalHeight);
                    }
                    double heightBottom = totalHeight;
                    double heightTop = totalHeight + flayerHeight;
                    
                    // Reposition textures
                    RectangleF textureArea = RectangleF.Empty;
                    if (buildingTexture != null)
                    {
                        RectangleF textureInfo = new RectangleF
                            (
                            Convert.ToSingle((lenTotal % buildingTexture.MaximumSegmentLength) / buildingTexture.MaximumSegmentLength),
                            wallLayer == 0 ?
                                0
                                : Convert.ToSingle((buildingTexture.MaximumSegmentHeight - heightLower) / buildingTexture.MaximumSegmentHeight), // The wall second layer should have height up to the last ledge
                            Convert.ToSingle(len / buildingTexture.MaximumSegmentLength),
                            Convert.ToSingle(flayerHeight / buildingTexture.MaximumSegmentHeight)
                            );
                        buildingTexture.FindSuitableMapping(textureInfo, BuildingTexture.MappingMode.Wall, out textureArea);
                    }
                    wallTriangles.AddRange(ConstructTriangles(v0, v1, heightBottom, heightTop, textureArea, buildingTexture));

                    totalHeight += flayerHeight;
                }
                lenTotal += len;
            }
        }
        /// <summary>
        /// Construct two triangles for the wall quadrilateral between two vertices and give them a texture.
        /// </summary>
        /// <param name="v0"></param>
        /// <param name="v1"></param>
        /// <param name="heightBottom"></param>
        /// <param name="heightTop"></param>
        /// <param name="tcArea"></param>
        /// <param name="buildingTexture"></param>
        /// <returns></returns>
        private List<Triangle> ConstructTriangles(Vertex v0, Vertex v1, double heightBottom, double heightTop, RectangleF tcArea, BuildingTexture buildingTexture)
        {
            List<Triangle> retvall = new List<Triangle>();
            Vector3D voffBottom = new Vector3D(0, 0, heightBottom);
            Vector3D voffTop = new Vector3D(0, 0, heightTop);
            Vertex v0n = new Vertex(v0.Coor + voffBottom);
            Vertex v1n = new Vertex(v1.Coor + voffBottom);
            Vertex v2n = new Vertex(v0.Coor + voffTop);
            Vertex v3n = new Vertex(v1.Coor + voffTop);

            if (buildingTexture != null)
            {
                // Rows of the texture rectangle map Top to the bottom edge and Bottom to the top
                // edge, matching how FindSuitableMapping fills textureInfo with Y growing upward.
                v0n.TexCoor.x = buildingTexture.OffsetX + tcArea.Left * buildingTexture.SizeX;
                v0n.TexCoor.y = buildingTexture.OffsetY + tcArea.Top * buildingTexture.SizeY;
                v1n.TexCoor.x = buildingTexture.OffsetX + tcArea.Right * buildingTexture.SizeX;
                v1n.TexCoor.y = buildingTexture.OffsetY + tcArea.Top * buildingTexture.SizeY;
                v2n.TexCoor.x = buildingTexture.OffsetX + tcArea.Left * buildingTexture.SizeX;
                v2n.TexCoor.y = buildingTexture.OffsetY + tcArea.Bottom * buildingTexture.SizeY;
                v3n.TexCoor.x = buildingTexture.OffsetX + tcArea.Right * buildingTexture.SizeX;
                v3n.TexCoor.y = buildingTexture.OffsetY + tcArea.Bottom * buildingTexture.SizeY;
            }

            // Both triangles share v1n and v2n and keep the same winding, so the quad has one
            // consistent normal.
            Triangle triangle0 = new Triangle(v1n, v2n, v0n);
            triangle0.SetVertexNormal();
            Triangle triangle1 = new Triangle(v1n, v3n, v2n);
            triangle1.SetVertexNormal();

            retvall.Add(triangle0);
            retvall.Add(triangle1);
            return retvall;
        }
        /// <summary>
        /// Check if vertices are on what's expected to be pependicular angles.
        /// Corners that are within a few degrees of a right angle are snapped
        /// to an exact right angle by moving the middle vertex.
        /// </summary>
        /// <param name="footprint"></param>
        /// <returns></returns>
        private Polygon CheckPerpendicularAngles(Polygon footprint)
        {
            // newfoot is the same object as footprint, not a copy.
            Polygon newfoot = footprint;
            double maxLen = 2.0 * footprint.GetBoundingBox().Radius;
            for (int i = 0; i < newfoot.NumVertices; ++i)
            {
                Vertex v0 = newfoot.GetVertex(i);
                Vertex v1 = newfoot.GetVertex(i + 1);
                Vertex v2 = newfoot.GetVertex(i + 2);

                Vector3D v01 = (v1.Coor - v0.Coor).Normalize();
                Vector3D v12 = (v2.Coor - v1.Coor).Normalize();

                // Only corners between SMALL_ANGLE and PERPENDICULAR_ANGLE_OFFSET from 90 degrees
                // are moved; exact right angles and clearly skewed corners are kept.
                double ang = Math.Abs(v01.ShortestAngleWith(v12) - 90);
                if ((ang > SMALL_ANGLE && ang < PERPENDICULAR_ANGLE_OFFSET))
                {
                    // The line runs along v0 to v1 for the full bounding diameter, so the
                    // projection of v2 always lands on it.
                    Line perp = new Line(v0.Coor, v0.Coor + maxLen * v01);
                    Vector3D newpos = perp.PointClosestToPoint(v2.Coor);
                    // This moves the shared vertex in place, so the caller's footprint is changed
                    // and later corners in the loop already see the snapped position.
                    v1.Coor = newpos;
                }
            }
            return newfoot;
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Generates the building polygonal footprint as a volumetric 3D object.
        /// </summary>
        /// <param name="footprint"></param>
        /// <param name="roofType"></param>
        /// <param name="height"></param>
        /// <param name="slope"></param>
        /// <param name="footprintMod"></param>
        /// <param name="wallBuildingTexture"></param>
        /// <param name="roofBuildingTexture"></param>
        /// <returns></returns>
        public ObjectModel CreateBuilding(Polygon footprint, RoofType roofType, double height, double slope, FootprintModification footprintMod = FootprintModification.None, BuildingTexture wallBuildingTexture = null, BuildingTexture roofBuildingTexture = null)
        {
            // Walls and the flat roof assume an upward footprint normal, so the winding is fixed
            // before anything else reads it.
            if (footprint.GetNormal().Dot(Vector3D.Up) < 0)
            {
                // footprint normal for ground floor should be pointing up
                footprint.FlipPolygon();
            }
            Polygon newFootprint = CheckPerpendicularAngles(footprint);
            // modifiedEdge is reset per building, so a gable edge from an earlier call is never
            // matched again.
            modifiedEdge = null;
            if (footprintMod != FootprintModification.None)
            {
                // Create new footprint
                newFootprint = ModifyFootprint(newFootprint, footprintMod);
            }
            // Fresh lists for each call, because the roof steps read wallTriangles when matching
            // gable textures.
            wallTriangles = new List<Triangle>();
            roofTriangles = new List<Triangle>();
            // Walls must exist before the roof, because MapGableWallTexture looks up wall
            // triangles under each gable.
            CreateWalls(newFootprint, height, wallBuildingTexture);
            if (roofType == RoofType.Flat)
            {
                CreateFlatRoof(newFootprint, height, roofBuildingTexture);
            }
            else
            {
                if (roofType == RoofType.Hipped)
                {
                    CreateHippedRoof(newFootprint, height, slope, roofBuildingTexture, wallBuildingTexture);
                }
                else if (roofType == RoofType.Gabled)
                {
                    CreateGabledRoof(newFootprint, height, slope, roofBuildingTexture, wallBuildingTexture);
                }
            }
            return BuildObjectModel(wallBuildingTexture, roofBuildingTexture);
        }
        /// <summary>
        /// Footprint modifications that allow turning, for example, "QL_L_U NA" into "QL_L_U"
        /// as an L-shaped buildin with a southerly U-shaped extension and U-shaped counterpart
        /// for the global southwest. On the southwest corner, turning "QL_L_U_U" to "QL_L_U_L",
        /// also highlights why the flexible approach that includes the same gable is preferred.
        ///
        /// For rectangles, a mirrored addition can be applied instead for double windows on either side,
        /// however modifying the footprints themselves would be required for any other kind of modification.
        /// </summary>
        /// <param name="footprint"></param>
        /// <param name="footprintMod"></param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException"></exception>
        private Polygon ModifyFootprint(Polygon footprint, FootprintModification footprintMod)
        {
            if (footprintMod == FootprintModification.Extra_Gable_Lshape)
            {
                return ModifyFootprintExtraGableLshape(footprint);
            }
            else if (footprintMod == FootprintModification.Extra_Gable_Rectangle)
            {
                return ModifyFootprintExtraGableRectangle(footprint);
            }
            throw new NotSupportedException("unsupported modification " + footprintMod);
        }
        /// <summary>
        /// Find the edge with the maximum length.
        /// </summary>
        /// <param name="footprint"></param>
        /// <returns></returns>
        private int FindLongestEdge(Polygon footprint)
        {
            double maxLen = 0;
            int longestEdge = -1;
            for (int i = 0; i < footprint.Edges.Count; ++i)
            {
                Edge footprintEdge = footprint.Edges[i];
                if (footprintEdge.Line.Length > maxLen)
                {
                    maxLen = footprintEdge.Line.Length;
                    longestEdge = i;
                }
            }
            return longestEdge;
        }
        /// <summary>
        /// Add an L-shape to a perfect rectangular footprint.
        /// </summary>
        /// <param name="footprint"></param>
        /// <returns></returns>
        private Polygon ModifyFootprintExtraGableRectangle(Polygon footprint)
        {
            int longestEdge = FindLongestEdge(footprint);
            Edge maxEdge = footprint.GetEdge(longestEdge);
            double before = footprint.GetEdge(longestEdge - 1).Line.Length;
            double after = footprint.GetEdge(longestEdge + 1).Line.Length;
            // Ratio of the shorter neighbouring edge to the longest edge, capped at 0.8, used as
            // the insert's width fraction.
            double minBA = Math.Min(Math.Min(before, after) / maxEdge.Line.Length, 0.8);
            // The insert starts between 10% and 10% plus (0.8 minus minBA) of the edge, a random
            // fraction of the longest edge's length.
            double len = FOOTPRINT_MOD_OFFSET + (0.8 - minBA) * RandomHelper.Instance.NextDouble();
            Polygon newFootprint = new Polygon();
            for (int i = 0; i < footprint.NumVertices; ++i)
            {
                Vector3D edgeMinusDir = footprint.GetEdge(i - 1).Line.Direction.Normalize();
                Edge edge = footprint.GetEdge(i);
                Vector3D edgeDir = footprint.GetEdge(i).Line.Direction.Normalize();

                newFootprint.AddVertex(footprint.GetVertex(i));

                if (i == longestEdge)
                {
                    // Rescale vertex positions to change coordinate locations
                    Vector3D gf0new = edge.StartVertex.Coor + len * edgeDir * edge.Line.Length;
                    // The offset is 0.1 in model units along the previous edge's direction, not a
                    // fraction of any length.
                    Vector3D gf1new = gf0new + FOOTPRINT_MOD_OFFSET * edgeMinusDir;

                    Vector3D gf2new = gf1new + minBA * edgeDir * edge.Line.Length;
                    Vector3D gf3new = gf2new - FOOTPRINT_MOD_OFFSET * edgeMinusDir;

                    newFootprint.AddVertex(new Vertex(gf0new));
                    newFootprint.AddVertex(new Vertex(gf1new));
                    newFootprint.AddVertex(new Vertex(gf2new));
                    newFootprint.AddVertex(new Vertex(gf3new));
                    // The new gable edge is the one between gf1new and gf2new, the third from the
                    // end after adding the four vertices.
                    modifiedEdge = newFootprint.GetEdge(newFootprint.NumVertices - 3);
                }
            }
            return newFootprint;
        }
        /// <summary>
        /// Add a U-shape with a sliding knife edge into a sufficiently large rectangular footprint.
        /// </summary>
        /// <param name="footprint"></param>
        /// <returns></returns>
        private Polygon ModifyFootprintExtraGableLshape(Polygon footprint)
        {
            int longestEdge = FindLongestEdge(footprint);

            double pBefore = footprint.GetEdge(longestEdge - 1).Line.Length;
            double pAfter = footprint.GetEdge(longestEdge + 1).Line.Length;
            // The split goes on the shorter of the two neighbours of the longest edge, with the
            // polygon flipped when that neighbour comes after it.
            bool largestSplitAfterEdge = pBefore > pAfter;
            return SplitEdge(footprint, (largestSplitAfterEdge ? (longestEdge - 1) : (longestEdge + 1)), (largestSplitAfterEdge ? pAfter : pBefore), largestSplitAfterEdge);
        }
        /// <summary>
        /// Split edges to turn them into L and U shapes at 90 degrees.
        /// </summary>
        /// <param name="footprint"></param>
        /// <param name="edgeIndex"></param>
        /// <param name="splitLen"></param>
        /// <param name="reverse"></param>
        /// <returns></returns>
        private Polygon SplitEdge(Polygon footprint, int edgeIndex, double splitLen, bool reverse)
        {
            // Only one wrap is applied, so the index must lie within one polygon length of the
            // valid range.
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
                footprint.FlipPolygon();
                // Flipping reverses vertex order, so the edge index is mirrored to keep pointing
                // at the same edge.
                edgeIndex = footprint.NumVertices - edgeIndex - 1;
            }
            Polygon newFootprint = new Polygon();

            Edge edgeL = footprint.Edges[footprint.NumVertices - 1];
            Vector3D prevBegin = edgeL.StartVertex.Coor;
            Vector3D prevDir = edgeL.Line.Direction.Normalize();
            double prevLen = edgeL.Line.Length;
            for (int i = 0; i < footprint.NumVertices; ++i)
            {
                Edge edge2 = footprint.GetEdge(i);
                Vector3D edgeDir = edge2.Line.Direction.Normalize();
                if (i == edgeIndex)
                {
                    // Rescale vertex positions to change coordinate locations
                    Vector3D gf0new = prevBegin + prevDir * (prevLen + FOOTPRINT_MOD_OFFSET);
                    Vector3D gf1new = gf0new + splitLen * edgeDir;
                    Vector3D gf2new = gf1new - FOOTPRINT_MOD_OFFSET * prevDir;

                    newFootprint.AddVertex(new Vertex(gf0new));
                    newFootprint.AddVertex(new Vertex(gf1new));
                    newFootprint.AddVertex(new Vertex(gf2new));
                    // The new gable edge is the one between gf0new and gf1new, the third from the
                    // end after adding the three vertices.
                    modifiedEdge = newFootprint.GetEdge(newFootprint.NumVertices - 3);
                }
                else
                {
                    newFootprint.AddVertex(footprint.GetVertex(i));
                }
                // Previous-edge state advances after each step so the next split point is measured
                // from the edge just passed.
                prevDir = edgeDir;
                prevBegin = edge2.StartVertex.Coor;
                prevLen = edge2.Line.Length;
            }
            if (reverse)
            {
                // Flipping back restores the caller's winding after working on the reversed order.
                newFootprint.FlipPolygon();
            }
            return newFootprint;
        }
        /// <summary>
        /// A flat roof is just one circumference of the building, unlike a simple intersection in a pyramidal roof.
        /// </summary>
        /// <param name="footprint"></param>
        /// <param name="height"></param>
        /// <param name="roofBuildingTexture"></param>
        private void CreateFlatRoof(Polygon footprint, double height, BuildingTexture roofBuildingTexture)
        {
            List<Triangle> resultRoofTriangles = new List<Triangle>();
            double textureCoorMinX = double.MaxValue;
            double textureCoorMaxX = double.MinValue;
            double textureCoorMinY = double.MaxValue;
            double textureCoorMaxY = double.MinValue;

            // Texture coordinates are read after triangulation as planar positions; ranges are
            // collected first so the whole roof maps into one tile.
            footprint.SetNormal(AutoNormalOptions.FlipNormals, false);
            List<Triangle> triangleList = Triangulator.TriangulatePolygon(footprint);

            foreach (Triangle roofTriangle in triangleList)
            {
                foreach (Vertex patchVertex in roofTriangle.Vertices)
                {
                    patchVertex.Coor.z = height;

                    textureCoorMinX = Math.Min(textureCoorMinX, patchVertex.TexCoor.x);
                    textureCoorMaxX = Math.Max(textureCoorMaxX, patchVertex.TexCoor.x);
                    textureCoorMinY = Math.Min(textureCoorMinY, patchVertex.TexCoor.y);
                    textureCoorMaxY = Math.Max(textureCoorMaxY, patchVertex.TexCoor.y);
                }
                // Triangles are flipped so the roof faces up after the z change.
                roofTriangle.Flip();
                resultRoofTriangles.Add(roofTriangle);
            }
            if (roofBuildingTexture != null)
            {
                double scaleX = 1.0 / roofBuildingTexture.MaximumSegmentLength;
                // Roofs wider than a segment are squeezed to fit one tile; smaller roofs keep a
                // constant scale so the texture does not stretch.
                if (textureCoorMaxX - textureCoorMinX > roofBuildingTexture.MaximumSegmentLength)
                {
                    scaleX = 1.0 / (textureCoorMaxX - textureCoorMinX);
                }
                double scaleY = 1.0 / roofBuildingTexture.MaximumSegmentHeight;
                if (textureCoorMaxY - textureCoorMinY > roofBuildingTexture.MaximumSegmentHeight)
                {
                    scaleY = 1.0 / (textureCoorMaxY - textureCoorMinY);
                }
                foreach (Triangle rtriangle in resultRoofTriangles)
                {
                    foreach (Vertex rvertex in rtriangle.Vertices)
                    {
                        rvertex.TexCoor.x = roofBuildingTexture.OffsetX + (rvertex.TexCoor.x - textureCoorMinX) * scaleX * roofBuildingTexture.SizeX;
                        rvertex.TexCoor.y = roofBuildingTexture.OffsetY + (rvertex.TexCoor.y - textureCoorMinY) * scaleY * roofBuildingTexture.SizeY;
                    }
                }
            }
            // Add the new triangles to the roof triangles to be used in the modifier.
            roofTriangles.AddRange(resultRoofTriangles);
        }        
        /// <summary>
        /// Create a hipped roof simulating a pyramidal flatter roof based on the skeleton algorithm and the
        /// height and slope of the building to differentiate it from a flat 2D building.
        /// </summary>
        /// <param name="footprint"></param>
        /// <param name="height"></param>
        /// <param name="slope"></param>
        /// <param name="roofBuildingTexture"></param>
        /// <param name="wallBuildingTexture"></param>
        private void CreateHippedRoof(Polygon footprint, double height, double slope, BuildingTexture roofBuildingTexture, BuildingTexture wallBuildingTexture)
        {
            // default tilt (same for all sides)
            CalculateSkeleton(footprint, RoofType.Hipped);
            ConstructRoofFromSkeleton(height, slope, roofBuildingTexture, wallBuildingTexture);
        }
        /// <summary>
        /// Create a gabled roof.
        /// </summary>
        /// <param name="footprint"></param>
        /// <param name="height"></param>
        /// <param name="slope"></param>
        /// <param name="roofBuildingTexture"></param>
        /// <param name="wallBuildingTexture"></param>
        private void CreateGabledRoof(Polygon footprint, double height, double slope, BuildingTexture roofBuildingTexture, BuildingTexture wallBuildingTexture)
        {
            // can be asymmetric, because building might have different height
            CalculateSkeleton(footprint, RoofType.Gabled);
            ConstructRoofFromSkeleton(height, slope, roofBuildingTexture, wallBuildingTexture);
        }
        /// <summary>
        /// Test if the polygonal footprint is an L-shaped polygon with an easy notch
        /// to skewer from the sides of the heights above the typical possible heights
        /// to reach the floating point limit.
        /// </summary>
        /// <param name="footprint"></param>
        /// <returns>The notch as index if there is an L-shape, otherwise -1 to represent no L-shape or no face in the bottom.</returns>
        private int IsLShape(Polygon footprint)
        {
            // Only six-vertex footprints count as L-shapes.
            if (footprint.NumVertices != 6) return -1;

            List<double> edgeAngleList = new List<double>();

            for (int i = 0; i < footprint.NumVertices; ++i)
            {
                Vertex before = footprint.GetVertex(i - 1);
                Vertex current = footprint.GetVertex(i);
                Vertex after = footprint.GetVertex(i + 1);
                Vector3D currentMinusDir = (current.Coor - before.Coor).Normalize();
                Vector3D currentDir = (after.Coor - current.Coor).Normalize();
                
                edgeAngleList.Add(currentMinusDir.AngleWith(currentDir));
            }
            // A single corner off 90 degrees (or off 270 under the other winding) marks the notch;
            // any other count is not an L.
            int dir1 = GetCornerAngle(edgeAngleList, 90.0);
            int dir2 = GetCornerAngle(edgeAngleList, 270);
            if (dir1 != -1 && dir2 == -1)
            {
                return dir1;
            }
            else if (dir1 == -1 && dir2 != -1)
            {
                return dir2;
            }
            return -1;
        }
        /// <summary>
        /// Test angles list for the exceptionally obtuse angle for which the L-shape notch is in place.
        /// </summary>
        /// <param name="angles"></param>
        /// <param name="majorityAngle"></param>
        /// <returns></returns>
        private int GetCornerAngle(List<double> angles, double majorityAngle)
        {
            List<int> restrictedAngleIndices = new List<int>();
            for (int i = 0; i < angles.Count; ++i)
            {
                // Corners within PERPENDICULAR_ANGLE_OFFSET of the majority angle are ordinary;
                // the L needs exactly one exception.
                if (Math.Abs(angles[i] - majorityAngle) > PERPENDICULAR_ANGLE_OFFSET)
                {
                    restrictedAngleIndices.Add(i);
                }
            }
            if (restrictedAngleIndices.Count == 1)
            {
                return restrictedAngleIndices[0];
            }
            return -1;
        }
        /// <summary>
        /// This is also used for non-gabled buildings to allow doubling edges
        /// without gaps, windows, and edge straying issues without the need
        /// to include special processes.
        /// </summary>
        /// <param name="footprint"></param>
        /// <param name="roofType"></param>
        /// <returns></returns>
        private List<double> DetermineEdgeWeights(Polygon footprint, RoofType roofType)
        {
            List<double> weights = new List<double>();
            // Special case for rectangular base, for which centre is desired
            // instead of displacing offset into an edge.
            int lShapeType = IsLShape(footprint); // -1 is no type, other numbers are the L index.

            if (roofType == RoofType.Gabled && footprint.NumVertices == 4)
            {
                // The longest edge's parity decides whether the gable weight comes first, so the
                // two short ends always get the gable weight; the extra add keeps the list at
                // four.
                bool shortestFirst = GetLongestEdgeIndex(footprint) % 2 == 1;
                if (shortestFirst)
                {
                    weights.Add(GABLE_EDGE_WEIGHT);
                }
                weights.Add(NORMAL_EDGE_WEIGHT);
                weights.Add(GABLE_EDGE_WEIGHT);
                weights.Add(NORMAL_EDGE_WEIGHT);
                if (!shortestFirst)
                {
                    weights.Add(GABLE_EDGE_WEIGHT);
                }
            }
            // If it's a gabled L-shape (multiE without adjoining edge in "QL_L_U"), exclude the edges before and after the corner instead.
            else if (roofType == RoofType.Gabled && lShapeType != -1)
            {
                // For an L the edges two before and one after the notch corner get the gable
                // weight, wrapped into range.
                int zeroIndex = lShapeType - 2;
                if (zeroIndex < 0)
                {
                    zeroIndex += footprint.NumVertices;
                }
                int oneIndex = lShapeType + 1;
                if (oneIndex >= footprint.NumVertices)
                {
                    oneIndex -= footprint.NumVertices;
                }
                for (int fpEdgeIndex = 0; fpEdgeIndex < footprint.NumVertices; ++fpEdgeIndex)
                {
                    if (zeroIndex == fpEdgeIndex || oneIndex == fpEdgeIndex)
                    {
                        weights.Add(GABLE_EDGE_WEIGHT);
                    }
                    else
                    {
                        weights.Add(NORMAL_EDGE_WEIGHT);
                    }
                }
            }
            else
            {
                for (int fpEdgeIndex = 0; fpEdgeIndex < footprint.NumVertices; ++fpEdgeIndex)
                {
                    if (IsGableEdge(footprint, fpEdgeIndex, roofType))
                    {
                        weights.Add(GABLE_EDGE_WEIGHT);
                    }
                    else
                    {
                        weights.Add(NORMAL_EDGE_WEIGHT);
                    }
                }
            }
            return weights;
        }
        /// <summary>
        /// The skeleton, based on a polygonal footprint and the weights, requires an immediate postprocessing.
        /// Before processing anything, the edges in the skeleton become unreliable.
        /// All of the weights must be positive. With weights of 1 connecing "0......1"
        /// in the skeleton algorithm it produces an empty skeleton without branching.
        /// With weights of 1 at the start and end but within within the next vertices,
        /// e.g. "0011100000", it draws a diagonal branching two edges apart.
        /// To rectify the problem, a single branching is desired because as soon as
        /// "0001111000" is drawn, the parallel edges will not connect a point to a hips
        /// and it will just draw the diagonal lines again.
        /// </summary>
        /// <param name="footprint"></param>
        /// <param name="roofType"></param>
        private void CalculateSkeleton(Polygon footprint, RoofType roofType)
        {
            List<double> edgeWeights = DetermineEdgeWeights(footprint, roofType);
            if (edgeWeights != null)
            {
                EnsureNoEdgeStartEnd(ref footprint, edgeWeights);
            }
            List<Vector2d> polyPoints = new List<Vector2d>();
            for (int i = 0; i < footprint.NumVertices; ++i)
            {
                polyPoints.Add(new Vector2d(footprint.GetVertex(i).Coor.x, footprint.GetVertex(i).Coor.y));
            }
            skel = SkeletonBuilder.Build(polyPoints, edgeWeights);
        }
        /// <summary>
        /// This will move the vertices backwards if the last vertex in line skeleton has segment hips i.e. "0011100000"
        /// to transform them into "1000111000".
        /// </summary>
        /// <param name="skelFoot"></param>
        /// <param name="weights"></param>
        private void EnsureNoEdgeStartEnd(ref Polygon skelFoot, List<double> weights)
        {
            // The skeleton input should start and end on a normal-weight edge; otherwise the
            // polygon is rotated until it does.
            if (weights[0] != NORMAL_EDGE_WEIGHT || weights[weights.Count-1] != NORMAL_EDGE_WEIGHT)
            {
                int transition = -1;
                for (int i = 1; i < weights.Count;++i)
                {
                    // Rotation starts at the first pair of consecutive normal edges, so a
                    // low-weight run is never split across the start.
                    if (weights[i-1] == NORMAL_EDGE_WEIGHT && weights[i] == NORMAL_EDGE_WEIGHT)
                    {
                        transition = i;
                        break;
                    }
                }
                if (transition != -1)
                {
                    // Weights rotate by the same amount as the vertices below, so each weight
                    // stays with its edge.
                    for (int i = 0; i < transition; ++i)
                    {
                        double ww = weights[0];
                        weights.Add(ww);
                        weights.RemoveAt(0);
                    }
                    Polygon result = new Polygon();
                    for (int i = 0; i < skelFoot.NumVertices;++i)
                    {
                        // GetVertex wraps past the end, so index i + transition rotates the
                        // polygon.
                        Vertex v = skelFoot.GetVertex(i+transition);
                        result.AddVertex(v);
                    }
                    skelFoot = result;
                }                    
            }
        }
        /// <summary>
        /// Detecting a modified edge or with the new footprint mods.
        /// For gabled roofs it detects if there is on both sides of the edge in a far immediate angle
        /// except strays, given the edge is not the longest edge of the footprint.
        /// </summary>
        /// <param name="footprint"></param>
        /// <param name="edgeIndex"></param>
        /// <param name="roofType"></param>
        /// <returns></returns>
        private bool IsGableEdge(Polygon footprint, int edgeIndex, RoofType roofType)
        {
            Edge edge = footprint.GetEdge(edgeIndex);
            // Edges inserted by a footprint modification are gables for any roof type.
            if (ReferenceEquals(edge, modifiedEdge))
            {
                // Omit extra gable assignment to skip final check.
                return true;
            }
            if (roofType != RoofType.Gabled)
            {
                return false;
            }
            Edge edgeBefore = footprint.GetEdge(edgeIndex - 1);
            Edge edgeAfter = footprint.GetEdge(edgeIndex + 1);
            Vector3D edgeMinusDirection = edgeBefore.Line.Direction.Normalize();
            Vector3D edgeCurrDirection = edge.Line.Direction.Normalize();
            Vector3D edgeDirection = edgeAfter.Line.Direction.Normalize();
            Vector3D inv = -1.0 * edgeDirection;

            // The before/after angle between edges jumps above 180 degrees around gabled
            // edges only where the orientation of the before/after edges is flipped,
            // surrounding a gap contributing to determine if gabled edge aside from footprint length.
            double angBeforeAfter = edgeMinusDirection.AngleWith(edgeCurrDirection);

            double radiusFootprint = footprint.GetBoundingBox().Radius;

            // Exclude strays such as in "https://openstreetmap.org/way/121860833" and
            // "https://www.openstreetmap.org/way/125566159" in the central narrow building.
            bool result = edge.Line.Length < radiusFootprint && angBeforeAfter > 180.0;

            // Exclude extra gable edges for double windows in a rectangular case because their edges were built incorrectly
            // because of initially returning a rectangle from the procedure, whereas they are now corrected in the footprint itself.
            // Example: https://www.openstreetmap.org/way/294886260#map=7/56.540/12.834
            // between building heights 0.0 and 0.0 between https://www.openstreetmap.org/way/27692481/history#map=9/40.5277/22.9896 - https://www.openstreetmap.org/way/27692639/history#map=9/40.5280/22.9855
            bool onesideNotEqual = Math.Abs(edgeMinusDirection.x - edgeCurrDirection.x) > 0.0001 && Math.Abs(edgeMinusDirection.y - edgeCurrDirection.y) > 0.0001;
            bool belowNotEqual = Math.Abs(edgeDirection.x - edgeCurrDirection.x) > 0.0001 && Math.Abs(edgeDirection.y - edgeCurrDirection.y) > 0.0001;
            // A gable edge must have its neighbours pointing opposite, a U-turn around the short
            // edge.
            bool oppositeB = Math.Abs(edgeMinusDirection.x - inv.x) < 0.0001 && Math.Abs(edgeMinusDirection.y - inv.y) < 0.0001;
            result = result && onesideNotEqual && belowNotEqual && oppositeB;
            return result;
        }
        /// <summary>
        /// For debugging it's useful to detect extremely high vertices in the skeleton algorithm.
        /// This happens when there are long line iteractions under the roof slope algorithm.
        /// </summary>
        /// <returns></returns>
        private bool CheckValidSkeleton()
        {
            foreach (KeyValuePair<Vector2d, double> skelPoint in skel.Distances)
            {
                // Distances above 10000 mark a degenerate skeleton, and the roof is refused rather
                // than built with huge peaks.
                if (skelPoint.Value > 10000.0)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Construct the roof model with the skeleton parsed from the algorithm library.
        /// </summary>
        /// <param name="baseHeight"></param>
        /// <param name="roofSlope"></param>
        /// <param name="roofBuildingTexture"></param>
        /// <param name="wallBuildingTexture"></param>
        /// <exception cref="InvalidDataException"></exception>
        private void ConstructRoofFromSkeleton(double baseHeight, double roofSlope, BuildingTexture roofBuildingTexture, BuildingTexture wallBuildingTexture)
        {
            if (!CheckValidSkeleton())
            {
                throw new InvalidDataException("Skeleton contains huge vertices");
            }
            for (int i = 0; i < skel.Edges.Count; ++i)
            {
                EdgeResult skelEdge = skel.Edges[i];

                // Create 3D polygon with proper height values
                Polygon skelPolygon = new Polygon();
                foreach (Vector2d skelPoint in skelEdge.Polygon)
                {
                    double activeDistance = skel.Distances[skelPoint];
                    Vertex skelVertex = new Vertex
                        (
                        skelPoint.X, skelPoint.Y,
                        baseHeight + Math.Tan((roofSlope / 180.0) * Math.PI) * activeDistance
                        );
                    skelPolygon.AddVertex(skelVertex);
                }
                Vector3D normal = skelPolygon.GetNormal();

                // Near-vertical faces, with up component under 0.1, are gable walls, but only when
                // a wall texture exists to map them.
                bool isGable = wallBuildingTexture != null && Math.Abs(normal.Dot(Vector3D.Up)) < FOOTPRINT_MOD_OFFSET;
                List<Polygon> polyList = CheckRoofSegmentLength(skelPolygon, roofBuildingTexture);

                foreach (Polygon skelSubpoly in polyList)
                {
                    if (isGable)
                    {
                        MapGableWallTexture(skelSubpoly, wallBuildingTexture);
                    }
                    else
                    {
                        // This will force the texture to match pattern, and the height does the rest.
                        if (roofBuildingTexture != null)
                        {  
                            MapRoofTexture(skelSubpoly, roofBuildingTexture, roofSlope);
                        }
                    }                
                    skelSubpoly.SetNormal(AutoNormalOptions.FlipVertices, false);
                    bool isTextureAlignedToBuildingOrigin = true;
                    // Gable faces go to the wall part so they share the wall material.
                    AddPolygonToPart(isTextureAlignedToBuildingOrigin && isGable, skelSubpoly);
                }
            }
            // Triangulate missing faces of the skeleton left by a lack of results in some directions 
            foreach (Polygon gap in FindSkeletonGaps(skel, baseHeight, roofSlope))
            {
                List<Polygon> polyList = CheckRoofSegmentLength(gap, roofBuildingTexture);
                foreach (Polygon skelSubpoly in polyList)
                {
                    if (roofBuildingTexture != null)
                    {
                        MapRoofTexture(skelSubpoly, roofBuildingTexture, roofSlope);
                    }
                    skelSubpoly.SetNormal(AutoNormalOptions.FlipVertices, false);                 
                    AddPolygonToPart(false, skelSubpoly);
                }
            }
        }
        /// <summary>
        /// Gaps found in the skeleton normally because of exclusion of some branches
        /// for example with high roof_slope values, need to be constructed manually in a separate algorithm.
        /// </summary>
        /// <param name="skel"></param>
        /// <param name="baseHeight"></param>
        /// <param name="roofSlope"></param>
        /// <returns></returns>
        private List<Polygon> FindSkeletonGaps(Skeleton skel, double baseHeight, double roofSlope)
        {
            List<Polygon> polyList = new List<Polygon>();
            List<Edge> edgeList = GetMissingEdges(skel, baseHeight, roofSlope);
            if (edgeList.Count > 0)
            {
                Polygon pol = new Polygon();
                pol.AddVertex(edgeList[0].EndVertex);
                Vertex posActive = edgeList[0].EndVertex;
                edgeList.RemoveAt(0);
                bool foundNextVertex = true;
                // The gap outline is walked edge by edge from the first missing edge; it stops at
                // the first break, so leftover edges are dropped.
                while (foundNextVertex && edgeList.Count > 0)
                {
                    foundNextVertex = false;
                    for (int i = 0; i < edgeList.Count; ++i)
                    {
                        Edge edge = edgeList[i];
                        if (edge.StartVertex == posActive)
                        {
                            pol.AddVertex(edge.EndVertex);
                            posActive = edge.EndVertex;
                            edgeList.RemoveAt(i);
                            foundNextVertex = true;
                            break;
                        }
                        else if (edge.EndVertex == posActive)
                        {
                            pol.AddVertex(edge.StartVertex);
                            posActive = edge.StartVertex;
                            edgeList.RemoveAt(i);
                            foundNextVertex = true;
                            break;
                        }
                    }
                }
                // Fewer than three vertices cannot form a face, so open chains yield nothing.
                if (pol.NumVertices >= 3)
                {
                    polyList.Add(pol);
                }
            }
            return polyList;
        }
        /// <summary>
        /// The believed faulty edges are normally heights to connect to the next edge and extrude it with care.
        /// </summary>
        /// <param name="skel"></param>
        /// <param name="baseHeight"></param>
        /// <param name="roofSlope"></param>
        /// <returns></returns>
        private List<Edge> GetMissingEdges(Skeleton skel, double baseHeight, double roofSlope)
        {
            Dictionary<Edge, int> activeEdges = new Dictionary<Edge, int>();
            List<Edge> result = new List<Edge>();

            // Iterate over all branches; single edge branches are added directly
            foreach (EdgeResult childResult in skel.Edges)
            {
                if (childResult.Polygon.Count == 2)
                {
                    // Two-point branches are kept flat at baseHeight.
                    result.Add(new Edge(new Vertex(childResult.Edge.Begin.X, childResult.Edge.Begin.Y, baseHeight),
                                        new Vertex(childResult.Edge.End.X, childResult.Edge.End.Y, baseHeight)));
                }
                else
                {
                    int skelVertexCount = childResult.Polygon.Count;
                    for (int k = 0; k < skelVertexCount; ++k)
                    {
                        Vector2d activeVertex = childResult.Polygon[k];
                        Vector2d activeVertexBefore = childResult.Polygon[k == 0 ? skelVertexCount - 1 : k - 1];
                        // Edges with both ends on the outline (distance zero) are footprint edges
                        // and are skipped.
                        if (skel.Distances[activeVertex] != 0.0 || skel.Distances[activeVertexBefore] != 0.0)
                        {
                            // add edge between previous and current vertex to active list
                            Edge edge = new Edge(
                                        new Vector3D(activeVertexBefore.X, activeVertexBefore.Y, baseHeight + Math.Tan((roofSlope / 180.0) * Math.PI) * skel.Distances[activeVertexBefore]),
                                        new Vector3D(activeVertex.X, activeVertex.Y, baseHeight + Math.Tan((roofSlope / 180.0) * Math.PI) * skel.Distances[activeVertex]));
                            bool added = false;
                            foreach (KeyValuePair<Edge, int> existingEdge in activeEdges)
                            {
                                // Edges are compared in either direction, so an edge shared by two
                                // faces counts twice.
                                if (existingEdge.Key.IsEqualTo(edge) || existingEdge.Key.IsReverseOf(edge))
                                {
                                    // edge already exists (is inner edge) -> count it again
                                    activeEdges[existingEdge.Key]++;
                                    added = true;
                                    break;
                                }
                            }
                            if (added == false)
                            {
                                activeEdges.Add(edge, 1);
                            }
                        }
                    }
                }
            }

            // The only remaining active edges are head edges
            foreach (KeyValuePair<Edge, int> remainingEdge in activeEdges)
            {
                // Edges used by only one face border a gap.
                if (remainingEdge.Value == 1)
                {
                    result.Add(remainingEdge.Key);
                }
            }
            return result;
        }        
        /// <summary>
        /// Matching to map a potential texture in diverse buildings with layered walls if possible.
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        private Triangle FindMatchingWallTriangle(Vertex v1, Vertex v2)
        {
            foreach (Triangle wallTriangle in wallTriangles)
            {
                bool foundFirst = false;
                bool foundSecond = false;
                foreach (Vertex wallVertex in wallTriangle.Vertices)
                {
                    // Vertices match within 0.001, so a roof edge finds a wall triangle even with
                    // small rounding.
                    if ((wallVertex.Coor - v1.Coor).Length() < 0.001)
                    {
                        foundFirst = true;
                    }
                    if ((wallVertex.Coor - v2.Coor).Length() < 0.001)
                    {
                        foundSecond = true;
                    }
                }
                if (foundFirst && foundSecond)
                {
                    return wallTriangle;
                }
            }
            return null;
        }
        /// <summary>
        /// Gables must have vertices sorted in order, with two on the bottom and one on the top.
        /// </summary>
        /// <param name="pol"></param>
        /// <param name="vBottom1"></param>
        /// <param name="vBottom2"></param>
        /// <param name="vTop"></param>
        private void FindBottomVerticesGable(Polygon pol, out Vertex vBottom1, out Vertex vBottom2, out Vertex vTop)
        {
            // Exact z comparisons choose the two equal-height vertices as the base; if none match,
            // 0 and 2 are taken.
            bool eq10 = pol.GetVertex(0).Coor.z == pol.GetVertex(1).Coor.z;
            bool eq21 = pol.GetVertex(1).Coor.z == pol.GetVertex(2).Coor.z;

            if (eq10)
            {
                vBottom1 = pol.GetVertex(0);
                vBottom2 = pol.GetVertex(1);
                vTop = pol.GetVertex(2);
            }
            else if (eq21)
            {
                vBottom1 = pol.GetVertex(1);
                vBottom2 = pol.GetVertex(2);
                vTop = pol.GetVertex(0);
            }
            else
            {
                vBottom1 = pol.GetVertex(0);
                vBottom2 = pol.GetVertex(2);
                vTop = pol.GetVertex(1);
            }
        }
        /// <summary>
        /// Map the gable wall texture with proportions based on the height of the footprint.
        /// This is not used for the roof in version 1, because it was just one tile texture, and gabling
        /// should have been above the majority of base walls, whereas the roof can have the "egg" shapes.
        /// </summary>
        /// <param name="pol"></param>
        /// <param name="buildingTexture"></param>
        /// <exception cref="InvalidOperationException"></exception>
        private void MapGableWallTexture(Polygon pol, BuildingTexture buildingTexture)
        {
            Vertex vBottom1, vBottom2, vTop;
            FindBottomVerticesGable(pol, out vBottom1, out vBottom2, out vTop);

            Triangle matchingTriangle = FindMatchingWallTriangle(vBottom1, vBottom2);
            if (matchingTriangle == null)
            {
                // A gable with no wall triangle beneath its base cannot be textured and stops the
                // build.
                throw new InvalidOperationException("Failed to find matching wall for roof");
            }
            Vertex vOpposite = null;
            foreach (Vertex wallVertex in matchingTriangle.Vertices)
            {
                if ((wallVertex.Coor - vBottom1.Coor).Length() < 0.001)
                {
                    vBottom1.TexCoor = wallVertex.TexCoor.Clone();
                }
                else if ((wallVertex.Coor - vBottom2.Coor).Length() < 0.001)
                {
                    vBottom2.TexCoor = wallVertex.TexCoor.Clone();
                }
                else
                {
                    vOpposite = wallVertex;
                }
            }
            if (vOpposite != null)
            {
                // Gable height in texture units is scaled by the wall's texture-per-height ratio
                // from the matched triangle.
                double height = (vTop.Coor.z - vBottom1.Coor.z) / (vBottom1.Coor.z - vOpposite.Coor.z) * (vBottom1.TexCoor.y - vOpposite.TexCoor.y);
                RectangleF textureInfo = new RectangleF
                    (
                    Convert.ToSingle((Math.Min(vBottom1.TexCoor.x, vBottom2.TexCoor.x) - buildingTexture.OffsetX) / buildingTexture.SizeX),
                    Convert.ToSingle((vBottom1.TexCoor.y - buildingTexture.OffsetY) / buildingTexture.SizeY),
                    Convert.ToSingle(Math.Abs(vBottom1.TexCoor.x - vBottom2.TexCoor.x) / buildingTexture.SizeX),
                    Convert.ToSingle(height / buildingTexture.SizeY)
                    );
                BuildingTexture.MappingMode mappingMode = BuildingTexture.MappingMode.Gable_NoWindow;
                if (RandomHelper.Instance.NextDouble() < buildingTexture.WindowedGablePercentage)
                {
                    mappingMode = BuildingTexture.MappingMode.Gable_Window;
                }
                RectangleF atlasPatch;
                buildingTexture.FindSuitableMapping(textureInfo, mappingMode, out atlasPatch);
                vBottom1.TexCoor = new Vector2D(buildingTexture.OffsetX + atlasPatch.X * buildingTexture.SizeX, buildingTexture.OffsetY + atlasPatch.Y * buildingTexture.SizeY);
                vBottom2.TexCoor = new Vector2D(buildingTexture.OffsetX + (atlasPatch.X + atlasPatch.Width) * buildingTexture.SizeX, buildingTexture.OffsetY + atlasPatch.Y * buildingTexture.SizeY);
                // The apex sits at the horizontal middle of the atlas patch, at its top.
                vTop.TexCoor = new Vector2D(buildingTexture.OffsetX + (atlasPatch.X + 0.5 * atlasPatch.Width) * buildingTexture.SizeX, buildingTexture.OffsetY + (atlasPatch.Y + atlasPatch.Height) * buildingTexture.SizeY);
            }
        }
        /// <summary>
        /// Altering the roof texture to align to the tile map based on the height and base.
        /// </summary>
        /// <param name="pol"></param>
        /// <param name="buildingTexture"></param>
        /// <param name="slope"></param>
        private void MapRoofTexture(Polygon pol, BuildingTexture buildingTexture, double slope)
        {
            BoundingBox box = pol.GetBoundingBox();

            Edge bottomEdge = FindBottomEdge(pol);
            Edge topEdge = FindTopEdge(pol);

            // Without a horizontal top or bottom edge, U runs along (1,1,1) from the box minimum.
            Vector3D dirU = new Vector3D(1, 1, 1);
            Vector3D origin = box.min;

            if (bottomEdge != null)
            {
                dirU = bottomEdge.Line.Direction.Normalize();
                origin = bottomEdge.StartVertex.Coor;
            }
            else if (topEdge != null)
            {
                dirU = -1.0 * topEdge.Line.Direction.Normalize();
            }

            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;

            for (int i = 0; i < pol.NumVertices; ++i)
            {
                Vertex v = pol.GetVertex(i);
                v.TexCoor.x = (v.Coor - origin).Dot(dirU);
                // V is the distance along the slope's horizontal run, height divided by
                // tan(slope); a slope of 0 divides by zero.
                v.TexCoor.y = (v.Coor - origin).Dot(Vector3D.Up) / Math.Tan(slope / 180.0 * Math.PI);
                minX = Math.Min(minX, v.TexCoor.x);
                maxX = Math.Max(maxX, v.TexCoor.x);
                minY = Math.Min(minY, v.TexCoor.y);
                maxY = Math.Max(maxY, v.TexCoor.y);
            }

            double scale = 1.0;
            if (maxX - minX > buildingTexture.MaximumSegmentLength)
            {
                // Only faces wider than a segment are compressed in U; narrow ones keep real
                // scale.
                scale = buildingTexture.MaximumSegmentLength / (maxX - minX);
            }
            for (int i = 0; i < pol.NumVertices; ++i)
            {
                Vertex v = pol.GetVertex(i);
                v.TexCoor.x = buildingTexture.OffsetX + (v.TexCoor.x - minX) * scale * buildingTexture.SizeX / buildingTexture.MaximumSegmentLength;
                // V is clamped to one tile height so tall faces do not run past the atlas patch.
                v.TexCoor.y = buildingTexture.OffsetY + Math.Min(buildingTexture.SizeY, (v.TexCoor.y - minY) * buildingTexture.SizeY / buildingTexture.MaximumSegmentHeight);
            }
        }
        /// <summary>
        /// When attempting to find a perpendicle bottom edge, one of the edges must be
        /// longer than the base edge of gabled and hipped roofs. This is a look behind
        /// approach that looks up the opposing edge to find the object beneath the perpendicle
        /// line of the two segment side hips of the roof. This allows building the lined
        /// hip for the segments on both sides of the roof. Everything connects to the bottom.
        /// </summary>
        /// <param name="pol"></param>
        /// <returns></returns>
        private Edge FindBottomEdge(Polygon pol)
        {
            double minHeight = System.Double.MaxValue;
            foreach (var e in pol.Edges)
            {
                minHeight = Math.Min(minHeight, e.StartVertex.Coor.z);
            }
            foreach (var e in pol.Edges)
            {
                // Exact equality on z finds an edge lying at the lowest height; null if the lowest
                // point is a single vertex.
                if (e.StartVertex.Coor.z == minHeight && e.EndVertex.Coor.z == minHeight)
                {
                    return e;
                }
            }
            return null;
        }
        /// <summary>
        /// When attempting to look for a top of a surface, this is a line instead of a point,
        /// so the line is returned instead with any polygon. It's otherwise the same as the algorithm
        /// "find bottom edge" but searching through heights oppositely.
        /// </summary>
        /// <param name="pol"></param>
        /// <returns></returns>
        private Edge FindTopEdge(Polygon pol)
        {
            double maxHeight = double.MinValue;
            foreach (Edge edge in pol.Edges)
            {
                maxHeight = Math.Max(maxHeight, edge.StartVertex.Coor.z);
            }
            foreach (Edge edgeX in pol.Edges)
            {
                if (edgeX.StartVertex.Coor.z == maxHeight && edgeX.EndVertex.Coor.z == maxHeight)
                {
                    return edgeX;
                }
            }
            return null;
        }
        /// <summary>
        /// Triangulate the polygon and add the flipped triangles to the wall or roof triangles.
        /// </summary>
        /// <param name="isWall"></param>
        /// <param name="pol"></param>
        private void AddPolygonToPart(bool isWall, Polygon pol)
        {
            bool inHighTol;
            List<Triangle> triangleList = Triangulator.TriangulatePolygon(pol, out inHighTol, SMALL_ANGLE);
            foreach (Triangle roofTriangle in triangleList)
            {
                roofTriangle.Flip();
            }
            if (isWall)
            {
                wallTriangles.AddRange(triangleList);
            }
            else
            {
                roofTriangles.AddRange(triangleList);
            }
        }
        /// <summary>
        /// Get the longest edge by finding the maximum distance.
        /// Compare each maximum edge distance per iteration.
        /// </summary>
        /// <param name="pol"></param>
        /// <returns></returns>
        private int GetLongestEdgeIndex(Polygon pol)
        {
            double maxLen = 0;
            int longestEdge = -1;
            for (int i = 0; i < pol.Edges.Count; ++i)
            {
                Edge e = pol.Edges[i];
                if (e.Line.Length > maxLen)
                {
                    maxLen = e.Line.Length;
                    longestEdge = i;
                }
            }
            return longestEdge;
        }
        /// <summary>
        /// This is to fix texture stretching.
        /// </summary>
        /// <param name="pol"></param>
        /// <param name="buildingTexture"></param>
        /// <returns></returns>
        private List<Polygon> CheckRoofSegmentLength(Polygon pol, BuildingTexture buildingTexture)
        {
            List<Polygon> polyList = new List<Polygon>();
            int maxEdgeIndex = GetLongestEdgeIndex(pol);
            Edge maxEdge = pol.GetEdge(maxEdgeIndex);
            // The edges two steps either side are taken as the ones opposite the longest edge.
            Edge before = pol.GetEdge(maxEdgeIndex - 2);
            Edge after = pol.GetEdge(maxEdgeIndex + 2);
            double maxLen = maxEdge.Line.Length;
      
            // Only perform surface subdivision if there is a need to split the texture matching the length.
            if (buildingTexture != null && maxLen > buildingTexture.MaximumSegmentLength)
            {
                // Triangles are never split, even when longer than a segment.
                if (pol.NumVertices == 3)
                {
                    polyList.Add(pol);
                }
                else if (pol.NumVertices == 5 && before.Line.Length < buildingTexture.MaximumSegmentLength && after.Line.Length < buildingTexture.MaximumSegmentLength)
                {
                    // Support for U-shapes in roofs that are otherwise left to manual singleton "singular square" iterations.
                    polyList.AddRange(SplitOnOpposingConnection(maxEdge, before, after));       
                }
                else
                {
                    Vector3D maxEdgeDirection = maxEdge.Line.Direction.Normalize();
                    // The cut is one segment length from the start of the longest edge, and the
                    // remainder is split recursively.
                    Vector3D longestSplitVertex = maxEdge.Line.StartPoint + maxEdgeDirection * buildingTexture.MaximumSegmentLength;

                    Vector3D opposingSplitVertex;
                    int splitEdge = FindSplitEdge(pol, maxEdgeIndex, longestSplitVertex, out opposingSplitVertex);
                    Polygon newPoly1, newPoly2;
                    SplitPolygon(pol, maxEdgeIndex, longestSplitVertex, splitEdge, opposingSplitVertex, out newPoly1, out newPoly2);
                    polyList.Add(newPoly1);
                    // Only the far piece recurses; the near one is already one segment wide.
                    polyList.AddRange(CheckRoofSegmentLength(newPoly2, buildingTexture));
                }
            }
            else
            {
                polyList.Add(pol);
            }
            return polyList;
        }
        /// <summary>
        /// Find the longest segment in the polygon and draw a line from point maximum
        /// length from the beginning to the closest line opposing the segment.
        /// This algorithm might be improveable in the future as a recursive polygon split,
        /// but should avoid infinite loops.
        /// </summary>
        /// <param name="inPoly"></param>
        /// <param name="longestEdge"></param>
        /// <param name="longestSplitVertex"></param>
        /// <param name="splitEdge"></param>
        /// <param name="splitVertex"></param>
        /// <param name="outPoly1"></param>
        /// <param name="outPoly2"></param>
        private void SplitPolygon(Polygon inPoly, int longestEdge, Vector3D longestSplitVertex, int splitEdge, Vector3D splitVertex, out Polygon outPoly1, out Polygon outPoly2)
        {
            outPoly2 = new Polygon();
            outPoly2.AddVertex(new Vertex(longestSplitVertex));
            for (int i = longestEdge + 1; i <= splitEdge; ++i)
            {
                Vertex v2 = inPoly.GetVertex(i);
                outPoly2.AddVertex(v2.Clone());
            }
            outPoly2.AddVertex(new Vertex(splitVertex));
            // CleanPolygon removes duplicates when the cut lands on an existing vertex.
            outPoly2.CleanPolygon(1e-12);

            // Adding NumVertices lets the loop wrap from the split edge round to the longest edge
            // using GetVertex wrapping.
            longestEdge += inPoly.NumVertices;
            outPoly1 = new Polygon();
            outPoly1.AddVertex(new Vertex(splitVertex));
            for (int i = splitEdge + 1; i <= longestEdge; ++i)
            {
                Vertex v2 = inPoly.GetVertex(i);
                outPoly1.AddVertex(v2.Clone());
            }
            outPoly1.AddVertex(new Vertex(longestSplitVertex));
            outPoly1.CleanPolygon(1e-12);
        }
        /// <summary>
        /// Minimality immediate edge lookup in polygon footprint to split along the base height.
        /// </summary>
        /// <param name="pol"></param>
        /// <param name="longestEdge"></param>
        /// <param name="longestSplitVertex"></param>
        /// <param name="opposingSplitVertex"></param>
        /// <returns></returns>
        private int FindSplitEdge(Polygon pol, int longestEdge, Vector3D longestSplitVertex, out Vector3D opposingSplitVertex)
        {
            int opposingEdge = (longestEdge + 2); // typicall opposite edge for rectangle
            if (pol.NumVertices == 4)
            {
                opposingSplitVertex = pol.GetEdge(opposingEdge).Line.PointClosestToPoint(longestSplitVertex);
            }
            else
            {
                Vector3D longestDir = pol.GetEdge(longestEdge).Line.Direction.Normalize();
                double bestDist = double.MaxValue;
                opposingSplitVertex = new Vector3D(0.0, 0.0, 0.0);
                // The neighbours of the longest edge are skipped as opposing candidates.
                for (int i = longestEdge + 2; i < longestEdge + pol.NumVertices - 1; ++i)
                {
                    Vector3D sv = pol.GetEdge(i).Line.PointClosestToPoint(longestSplitVertex);
                    Vector3D dist = sv - longestSplitVertex;
                    double dl = dist.Length();
                    // Only points not ahead of the cut along the longest edge count, so the cut
                    // never crosses forward.
                    if (dist.Dot(longestDir) <= 0 && dl < bestDist)
                    {
                        opposingEdge = i;
                        opposingSplitVertex = sv;
                        bestDist = dl;
                    }
                }
            }
            return opposingEdge;
        }
        /// <summary>
        /// Build a recursive split for U-shapes in case they exist in the resultant mesh with an immediate hips or single face singularity.
        /// </summary>
        /// <param name="longestEdge"></param>
        /// <param name="opposingEdge1"></param>
        /// <param name="opposingEdge2"></param>
        /// <returns></returns>
        private List<Polygon> SplitOnOpposingConnection(Edge longestEdge, Edge opposingEdge1, Edge opposingEdge2)
        {
            List<Polygon> polyList = new List<Polygon>();

            // The cut point on the longest edge lies across from the start of the first opposing
            // edge.
            Vector3D cpoint = longestEdge.Line.PointClosestToPoint(opposingEdge1.StartVertex.Coor);
            Polygon pol1 = new Polygon();
            pol1.AddVertex(new Vertex(cpoint));
            pol1.AddVertex(opposingEdge1.StartVertex.Clone());
            pol1.AddVertex(opposingEdge1.EndVertex.Clone());
            pol1.AddVertex(longestEdge.StartVertex.Clone());
            polyList.Add(pol1);

            Polygon pol2 = new Polygon();
            pol2.AddVertex(new Vertex(cpoint));
            pol2.AddVertex(longestEdge.EndVertex.Clone());
            pol2.AddVertex(opposingEdge2.StartVertex.Clone());
            pol2.AddVertex(opposingEdge2.EndVertex.Clone());
            polyList.Add(pol2);

            return polyList;
        }
        #endregion
    }
}
