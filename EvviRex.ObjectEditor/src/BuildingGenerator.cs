/*
 * Generates a textured 3D building mesh from a ground polygon. Walls are extruded from the
 * footprint, a flat, hipped or gabled roof is added on top, and both go into an ObjectModel with
 * one part for walls and one for the roof. CreateBuilding drives the run: it squares near-right
 * corners, may add a small ledge so a gable appears there, and builds the walls before the roof.
 * Hipped and gabled roofs come from a weighted straight skeleton whose low-weight edges become
 * near-vertical gable faces, and these faces copy texture coordinates from the wall triangles
 * already built. Roof faces longer than a texture tile are cut into pieces before mapping, and the
 * finished model is reduced by vertex clustering.
 */
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using StraightSkeletonNet;
using StraightSkeletonNet.Primitives;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Color = EvviRex.ObjectModel3D.Color;
using Vector2d = EvviRex.ObjectModel3D.Vector2d;
using Vector3d = EvviRex.ObjectModel3D.Vector3d;

namespace EvviRex.ObjectEditor
{
	namespace Building
	{
		/// <summary>
		/// Instances keep per-build state in fields. Each CreateBuilding call resets or overwrites
		/// the two triangle lists, the skeleton and the ledge edge, and the private helpers read
		/// them during that call, so ConstructRoofFromSkeleton only works after CalculateSkeleton
		/// has filled skel. FOOTPRINT_MOD_OFFSET has three roles below: the depth of the ledge, a
		/// fraction of the edge length when placing the ledge, and the limit on the vertical normal
		/// component that marks a roof face as a gable.
		/// </summary>
		public class BuildingGenerator
		{
			#region creation
			//
			// triangles of the walls and the roof are collected seperately
			//
			private List<Triangle> wallTriangles;
			private List<Triangle> roofTriangles;
			//
			// the straight skeleton of the polygon
			//
			private Skeleton skel;
			//
			// only set if footprint modification is set
			//
			private Edge modifiedEdge;
			#endregion
			#region constants
			//
			// the distance by which a footprint is modified either in the X or Y direction
			//
			private const double FOOTPRINT_MOD_OFFSET = 0.1;
			//
			// the edge weight of a part of the footprint that should be no gable
			//
			private const double GABLE_EDGE_WEIGHT = 0.01;
			//
			// the edge weight of a part of the footprint that should be be a gable
			//
			private const double NORMAL_EDGE_WEIGHT = 1.0;
			//
			// small angle for angle comparisions
			//
			private const double SMALL_ANGLE = 0.000001;
			//
			// if angle off perpendicularity is lesser than this, correct that org footprint angle
			//
			private const double PERPENDICULAR_ANGLE_OFFSET = 3.0;

			#endregion

			/// <summary>
			/// Packs the collected wall and roof triangles into a new model. Each list gets its own
			/// part under the root node with its own white material, so the two can carry different
			/// diffuse textures. An empty string leaves that material untextured, which is how
			/// CreateBuilding passes a missing Texture. Tiny triangles are removed from each part
			/// before the whole model is clustered, and the method returns the clustered model, not
			/// om as first built.
			/// </summary>
			private ObjectModel BuildObjectModel(string wallTexture, string roofTexture)
			{
				ObjectModel om = new ObjectModel(UpAxis.AXIS_Z_UP);
				//
				// a white color
				//
				Color diffColor = new Color(1.0, 1.0, 1.0);
				Material mat = new Material(diffColor, diffColor);
				ModelPart wall = om.GetPart(om.RootNode, mat);
				//
				// set wall texture on material only if valid
				//
				if (wallTexture != String.Empty) { wall.Material.DiffuseTexture = wallTexture; }
				wall.AddTriangles(wallTriangles);
				//
				// remove small triangles, necessary for texturing gables correctly
				// 1e-05 = 3 * 3.39 cm at maximum
				//
				wall.RemoveSmallTriangles(1e-5);
				//
				// a white color
				//
				Color diffColor2 = new Color(1.0, 1.0, 1.0);
				Material mat2 = new Material(diffColor2, diffColor2);
				ModelPart roof = om.GetPart(om.RootNode, mat2);
				//
				// set roof texture on material only if valid
				//
				if (roofTexture != String.Empty) { roof.Material.DiffuseTexture = roofTexture; }
				roof.AddTriangles(roofTriangles);
				roof.RemoveSmallTriangles(1e-5);
				//
				// cluster the polygons to reduce runtime complexity
				//
				om = ClusterObject(om);

				return om;
			}

			/// <summary>
			/// Simplifies the model by vertex clustering on a 0.4 grid. The clustered result is
			/// produced as level 99, the original level 100 is removed, and level 99 is moved into
			/// slot 100, so callers find the simplified mesh under the same level index as before.
			/// </summary>
			private ObjectModel ClusterObject(ObjectModel obj)
			{
				VertexClusterLODCreator creator = new VertexClusterLODCreator
				{
					GridSize = 0.4,
					FloatingCell = true
				};
				ObjectModel tmpObj = creator.GetLOD(obj, 100, 99);
				tmpObj.RemoveLOD(100);
				tmpObj.MoveLOD(99, 100);

				return tmpObj;
			}

			//
			// split footprint edges which are longer than texture
			//
			private Polygon SplitFootprintByMaximumLength(Polygon footprint, Texture texture)
			{
				// Works on a clone, so the caller's footprint keeps its vertices. NumVertices
				// grows as vertices are inserted, and e then steps onto the new pieces, which are
				// no longer than a tile and are left alone. Example with maximum 10 and an edge of
				// length 25: a vertex at 10 splits edge e-1, leaving 15; then a vertex at 20
				// splits the remaining tail, leaving 5, so the pieces are 10, 10 and 5. With a
				// null texture nothing is split.
				Polygon footprintClone = footprint.Clone();
				for (int e = 1; e <= footprintClone.NumVertices; e++)
				{
					Vector3d v0 = footprintClone.GetVertex(e - 1).Coor;
					Vector3d v1 = footprintClone.GetVertex(e).Coor;
					double edgeLength = (v1 - v0).Length();
					int splitCounter = 0;
					while (texture != null && edgeLength > texture.MaximumSegmentLength)
					{
						Vector3d direction = (v1 - v0).Normalize();
						Vector3d newVertex = v0 + direction * (splitCounter + 1) * texture.MaximumSegmentLength;
						// After splitCounter splits the tail still longer than a tile is edge e +
						// splitCounter - 1, so this index always addresses the piece that is split
						// next.
						footprintClone.SplitEdge(footprintClone.Edges[e + splitCounter - 1], new Vertex(newVertex));
						edgeLength = edgeLength - texture.MaximumSegmentLength;
						splitCounter++;
					}
				}

				return footprintClone;
			}

			/// <summary>
			/// Appends the wall quads to wallTriangles: one column of stacked segments per
			/// footprint edge, after long edges have been split to tile length. Without a texture
			/// each edge gets one full-height quad with zero texture coordinates. With a texture
			/// the height is divided so that no segment is taller than a tile. The lowest segment
			/// uses the texture from its bottom, and the upper segments start above the
			/// GroundFloorHeight band, so that band appears only at the bottom of the wall.
			/// </summary>
			private void CreateWalls(Polygon footprint, double height, Texture texture)
			{
				//
				// split footprint edges which are longer than texture
				//
				Polygon footprintClone = SplitFootprintByMaximumLength(footprint, texture);
				if (texture == null)
				{
					for (int f = 0; f < footprintClone.NumVertices; f++)
					{
						wallTriangles.AddRange(ConstructTriangles(footprintClone.GetVertex(f), footprintClone.GetVertex(f + 1), 0, height, RectangleF.Empty, texture));
					}
					return;
				}
				//
				// determine how big segments in z-direction can be maximal
				// and how many segments have to initially created
				// the ratio of this segment has to be the same like in texture
				//
				double maximumSegmentHeight = (texture.MaximumSegmentLength * texture.SizeY) / texture.SizeX;
				// One tile covers MaximumSegmentLength horizontally, and keeping the texture's
				// aspect ratio gives its height; upper segments may only span that height minus
				// GroundFloorHeight. Example: length 10, SizeX 1, SizeY 0.5 and a ground floor of
				// 1 give 5 and 4.
				double segmentHeightWithoutGround = maximumSegmentHeight - texture.GroundFloorHeight;
				int initialSegments = 1;
				if (height > maximumSegmentHeight)
				{
					// One ground segment plus enough upper segments for the rest. Continuing the
					// example with height 12: 1 + ceil((12 - 5) / 4) = 3 segments.
					initialSegments = 1 + Convert.ToInt32(Math.Ceiling((height - maximumSegmentHeight) / segmentHeightWithoutGround));
				}

				//
				// determine wall segments and map textures
				//
				double currentTextureX = 0;
				//
				// iterate over footprint vertices
				//
				for (int f = 0; f < footprintClone.NumVertices; f++)
				{
					// currentHeight starts again at 0 for each edge and adds up the segment
					// heights, so all edges share the same segment boundaries.
					double currentHeight = 0;
					Vertex v0 = footprintClone.GetVertex(f);
					Vertex v1 = footprintClone.GetVertex(f + 1);
					double edgeLength = (v1.Coor - v0.Coor).Length();
					//
					// iterate over the number of initial segments
					//
					for (int s = 0; s < initialSegments; s++)
					{
						//
						// determine texture coordinate range of actual segment
						//
						double currentSegmentHeight = Math.Min(maximumSegmentHeight, height - currentHeight);
						//
						// initial segment
						//
						if (s == 0 && s == initialSegments - 2)
						{
							// With exactly two segments the ground segment takes half the height.
							// It takes at least enough to keep the upper segment within its limit,
							// and at most one tile. Example: height 7 gives min(5, max(7 - 4,
							// 3.5)) = 3.5, and the upper segment then gets the other 3.5.
							currentSegmentHeight = Math.Min(maximumSegmentHeight, Math.Max(height - segmentHeightWithoutGround, (height - currentHeight) / 2.0));
						}
						else if (s > 0 && s == initialSegments - 2)
						{
							// The second-to-last upper segment takes half of what remains, within
							// its cap, so the last one is not a thin sliver. In the height 12
							// example segment 0 gets 5, segment 1 gets min(4, 7 / 2) = 3.5, and
							// segment 2 gets the remaining 3.5.
							currentSegmentHeight = Math.Min(segmentHeightWithoutGround, (height - currentHeight) / 2.0);
						}
						//
						// other segments
						//
						else if (s > 0)
						{
							currentSegmentHeight = Math.Min(segmentHeightWithoutGround, height - currentHeight);
						}
						//
						// create triangles from two vertices
						//
						double triangleHeightBottom = currentHeight;
						double triangleHeightTop = currentHeight + currentSegmentHeight;
						// Source rectangle in tile units. The modulo wraps x to the tile and lets
						// it continue from where the previous edge ended, so the pattern runs on
						// around corners. y skips the ground floor band for upper segments. Width
						// and height are the edge length and the segment height divided by the
						// tile size. The vertices receive tcSubArea, the output of
						// FindSuitableMapping, not this rectangle.
						RectangleF srcTexRect = new RectangleF(
							Convert.ToSingle((currentTextureX % texture.MaximumSegmentLength) / texture.MaximumSegmentLength),
							s == 0 ? 0 : Convert.ToSingle((maximumSegmentHeight - segmentHeightWithoutGround) / maximumSegmentHeight),
							Convert.ToSingle(edgeLength / texture.MaximumSegmentLength),
							Convert.ToSingle((currentSegmentHeight * texture.SizeX / (texture.MaximumSegmentLength * texture.SizeY))));
						texture.FindSuitableMapping(srcTexRect, Texture.MappingMode.Wall, out RectangleF tcSubArea);
						//
						// add triangles for one segment
						//
						wallTriangles.AddRange(ConstructTriangles(v0, v1, triangleHeightBottom, triangleHeightTop, tcSubArea, texture));

						currentHeight += currentSegmentHeight;
					}
					// Added up over all edges, so each edge's x start follows on from the previous
					// edge.
					currentTextureX += edgeLength;
				}
			}

			/// <summary>
			/// Builds the two triangles of one vertical quad between v0 and v1, from heightBottom
			/// to heightTop above the footprint z. tcArea is given in fractions of the texture and
			/// becomes absolute coordinates through the texture's offset and size. Bottom vertices
			/// take the rectangle's Top and top vertices its Bottom, so v rises with height. For a
			/// null texture all texture coordinates become 0, whatever tcArea holds.
			/// </summary>
			private List<Triangle> ConstructTriangles(Vertex v0, Vertex v1, double heightBottom, double heightTop, RectangleF tcArea, Texture texture)
			{
				List<Triangle> triangleList = new List<Triangle>();
				//
				// create offsets for this edge
				//
				Vector3d bottomOffset = new Vector3d(0, 0, heightBottom);
				Vector3d topOffset = new Vector3d(0, 0, heightTop);

				var offX = texture == null ? 0 : texture.OffsetX;
				var offY = texture == null ? 0 : texture.OffsetY;
				var sizeX = texture == null ? 0 : texture.SizeX;
				var sizeY = texture == null ? 0 : texture.SizeY;
				Vertex v0b = new Vertex(v0.Coor + bottomOffset) { TexCoor = { x = offX + tcArea.Left * sizeX, y = offY + tcArea.Top * sizeY } };
				Vertex v1b = new Vertex(v1.Coor + bottomOffset) { TexCoor = { x = offX + tcArea.Right * sizeX, y = offY + tcArea.Top * sizeY } };
				Vertex v0t = new Vertex(v0.Coor + topOffset) { TexCoor = { x = offX + tcArea.Left * sizeX, y = offY + tcArea.Bottom * sizeY } };
				Vertex v1t = new Vertex(v1.Coor + topOffset) { TexCoor = { x = offX + tcArea.Right * sizeX, y = offY + tcArea.Bottom * sizeY } };
				//
				// build triangles
				//
				Triangle tri1 = new Triangle(v1b, v0t, v0b);
				tri1.SetVertexNormal();
				// Both triangles share the diagonal from v1b to v0t and wind the same way round
				// the quad, so SetVertexNormal gives them the same facing.
				Triangle tri2 = new Triangle(v1b, v1t, v0t);
				tri2.SetVertexNormal();

				triangleList.Add(tri1);
				triangleList.Add(tri2);

				return triangleList;
			}

			/// <summary>
			/// Moves corners that are within 3 degrees of a right angle to exactly 90 degrees. It
			/// changes the given polygon's vertices in place and returns the same instance. For
			/// each vertex triple, the middle vertex v1 is moved onto the line from v0 along the
			/// v0-to-v1 direction, at the foot of the perpendicular from v2, which makes the
			/// v1-to-v2 edge perpendicular to the previous edge. Later triples read the vertices
			/// already moved.
			/// </summary>
			private Polygon CheckPerpendicularAngles(Polygon footprint)
			{
				//
				// large value for calculating intersection lines, we simply take the bounding box radius
				//
				double largeValue = 2 * footprint.GetBoundingBox().Radius;

				for (int v = 0; v < footprint.NumVertices; v++)
				{
					Vertex v0 = footprint.GetVertex(v);
					Vertex v1 = footprint.GetVertex(v + 1);
					Vertex v2 = footprint.GetVertex(v + 2);
					//
					// check if angle is perpendicular
					//
					Vector3d d1 = (v1.Coor - v0.Coor).Normalize();
					Vector3d d2 = (v2.Coor - v1.Coor).Normalize();

					// Angles are in degrees, as the comparison with 90 shows. Example: a turn of
					// 88.5 degrees gives 1.5, which is inside the window, so v1 moves; exactly 90,
					// or 80, is left alone.
					double angle = Math.Abs(d1.ShortestAngleWith(d2) - 90);
					if (angle > SMALL_ANGLE && angle < PERPENDICULAR_ANGLE_OFFSET)
					{
						// A line of twice the bounding radius from v0 reaches past every footprint
						// point in the d1 direction.
						Line l1 = new Line(v0.Coor, v0.Coor + largeValue * d1);
						Vector3d correctVertex = l1.PointClosestToPoint(v2.Coor);
						v1.Coor = correctVertex;
					}
				}

				return footprint;
			}


			#region public methods

			/// <summary>
			/// Public entry point. Footprint vertices are x, y, z with z up, and slope is in
			/// degrees for both pitched roof types. The walls are raised height above the
			/// footprint's z, while the roofs place their base at z equal to height, so the two
			/// meet for a footprint at z 0. The walls must exist before the roof, because gable
			/// faces search the wall triangles for texture coordinates. A RoofType other than Flat,
			/// Hipped or Gabled produces walls only.
			/// </summary>
			public ObjectModel CreateBuilding(Polygon footprint, RoofType roofType, double height, double slope, FootprintModification footprintMod = FootprintModification.None, Texture wallTexture = null, Texture roofTexture = null)
			{
				// A footprint whose normal points downward is flipped, so every later step sees a
				// winding that matches an upward normal.
				if (footprint.GetNormal().Dot(Vector3d.Up) < 0)
				{
					footprint.FlipPolygon();
				}
				// Corners are squared first, so the ledge, the walls and the skeleton all use the
				// corrected outline.
				footprint = CheckPerpendicularAngles(footprint);

				//
				// modify footprint if one the modification is set
				//
				modifiedEdge = null;
				// modifiedEdge is cleared just above, so a ledge from an earlier call is not taken
				// as a gable in this one; only the modification helpers set it again.
				if (footprintMod != FootprintModification.None)
				{
					footprint = ModifyFootprint(footprint, footprintMod);
				}
				//
				// initialize walls and roof triangle lists
				//
				wallTriangles = new List<Triangle>();
				// Fresh lists for each call; otherwise triangles from an earlier building would
				// end up in this model.
				roofTriangles = new List<Triangle>();
				CreateWalls(footprint, height, wallTexture);
				//
				// call different roof creation methods
				//
				if (roofType == RoofType.Flat)
				{
					CreateFlatRoof(footprint, height, roofTexture);
				}
				else if (roofType == RoofType.Hipped)
				{
					CreateHippedRoof(footprint, height, slope, roofTexture, wallTexture);
				}
				else if (roofType == RoofType.Gabled)
				{
					CreateGabledRoof(footprint, height, slope, roofTexture, wallTexture);
				}
				return BuildObjectModel(wallTexture == null ? String.Empty : wallTexture.File, roofTexture == null ? String.Empty : roofTexture.File);
			}

			#endregion


			/// <summary>
			/// Area of the rectangle that bounds all triangle vertices in the frame spanned by
			/// xAxis and xAxis crossed with Up. Example: vertices spanning 4 along xAxis and 2
			/// across it give 8.
			/// </summary>
			private double DetermineArea(List<Triangle> triangles, Vector3d xAxis)
			{
				Vector3d yAxis = xAxis.Cross(Vector3d.Up);
				double minX = double.MaxValue;
				double maxX = double.MinValue;
				double minY = double.MaxValue;
				double maxY = double.MinValue;
				foreach (Triangle tri in triangles)
				{
					foreach (Vertex vert in tri.Vertices)
					{
						Vector3d coor = vert.Coor;
						double projX = coor.Dot(xAxis);
						double projY = coor.Dot(yAxis);
						minX = Math.Min(minX, projX);
						maxX = Math.Max(maxX, projX);
						minY = Math.Min(minY, projY);
						maxY = Math.Max(maxY, projY);
					}
				}
				return (maxX - minX) * (maxY - minY);
			}

			#region footprint modification
			/// <summary>
			/// Dispatches on the kind of modification. Any value other than the two ledge kinds
			/// throws, and CreateBuilding avoids this for None by checking first.
			/// </summary>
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
				else
				{
					throw new Exception("unsupported modification " + footprintMod.ToString());
				}
			}

			/// <summary>
			/// Returns the index of the first edge of greatest length; ties keep the earlier index,
			/// and -1 results only when no edge is longer than 0.
			/// </summary>
			private int FindLongestEdge(Polygon footprint)
			{
				double maxLength = 0;
				int longestEdge = -1;

				for (int e = 0; e < footprint.Edges.Count; e++)
				{
					Edge edge = footprint.Edges[e];
					if (edge.Line.Length > maxLength)
					{
						maxLength = edge.Line.Length;
						longestEdge = e;
					}
				}

				return longestEdge;
			}

			/// <summary>
			/// Adds a small rectangular bump on the longest edge. Four vertices are inserted after
			/// that edge's start vertex, so the outline steps out by FOOTPRINT_MOD_OFFSET, runs
			/// parallel to the edge and steps back. The outer face of the bump is stored in
			/// modifiedEdge so that IsGableEdge gives it gable weight. Its position comes from a
			/// random draw, so repeated calls give different footprints.
			/// </summary>
			private Polygon ModifyFootprintExtraGableRectangle(Polygon footprint)
			{
				//
				// search the edge with max length
				//
				int longestEdge = FindLongestEdge(footprint);

				Edge edge = footprint.GetEdge(longestEdge);

				double lenBefore = footprint.GetEdge(longestEdge - 1).Line.Length;
				double lenAfter = footprint.GetEdge(longestEdge + 1).Line.Length;
				// captLength is the width of the bump as a fraction of the longest edge: the
				// shorter neighbouring edge divided by the longest, capped at 0.8. offsetFactor
				// puts the start of the bump between 0.1 and 0.1 plus the slack 0.8 - captLength.
				// Example: a 10 by 4 rectangle gives captLength 0.4 and a start in [0.1, 0.5), so
				// the bump ends before 0.9 of the edge.
				double captLength = Math.Min(Math.Min(lenBefore, lenAfter) / edge.Line.Length, 0.8);
				//
				// two factors, one to choose random position on edge,
				// the other to randomly choose size of gable ledge,
				// take into account that edges before and after already
				// have been shortened by FOOTPRINT_MOD_OFFSET
				//
				double offsetFactor = FOOTPRINT_MOD_OFFSET + (0.8 - captLength) * RandomHelper.Instance.NextDouble();
				//
				// create new footprint with one vertex split on
				// vertex split is limited by facing edge before and after gable ledge
				//
				Polygon modFootprint = new Polygon();
				for (int e = 0; e < footprint.NumVertices; e++)
				{
					Vector3d dirBeforeSkeledge = footprint.GetEdge(e - 1).Line.Direction.Normalize();
					Edge skelEdge = footprint.GetEdge(e);
					Vector3d dirSkelEdge = footprint.GetEdge(e).Line.Direction.Normalize();

					modFootprint.AddVertex(footprint.GetVertex(e));
					if (e == longestEdge)
					{
						// off1 lies on the edge. off2 moves off1 by FOOTPRINT_MOD_OFFSET along the
						// previous edge's direction, which for a rectangle points away from the
						// interior. off3 runs captLength of the edge parallel to it, and off4
						// returns onto the edge.
						Vector3d off1 = skelEdge.StartVertex.Coor + offsetFactor * dirSkelEdge * skelEdge.Line.Length;
						Vector3d off2 = off1 + FOOTPRINT_MOD_OFFSET * dirBeforeSkeledge;
						Vector3d off3 = off2 + captLength * dirSkelEdge * skelEdge.Line.Length;
						Vector3d off4 = off3 - FOOTPRINT_MOD_OFFSET * dirBeforeSkeledge;
						modFootprint.AddVertex(new Vertex(off1));
						modFootprint.AddVertex(new Vertex(off2));
						modFootprint.AddVertex(new Vertex(off3));
						modFootprint.AddVertex(new Vertex(off4));
						// Index NumVertices - 3 holds off2, so modifiedEdge is the edge from off2
						// to off3, the outer face parallel to the longest edge. This holds when
						// edge i runs from vertex i to vertex i + 1, as the vertex loops in
						// SplitPolygon treat it.
						modifiedEdge = modFootprint.GetEdge(modFootprint.NumVertices - 3);
					}
				}

				return modFootprint;
			}

			/// <summary>
			/// Puts a ledge on the longer of the two edges next to the longest edge, as long as the
			/// shorter of them, and SplitEdge builds it. For the edge before the longest one the
			/// reverse flag is set, so SplitEdge flips the polygon around the operation. Example:
			/// neighbours of length 6 and 4 put a ledge of length 4 on the edge of length 6; when
			/// the neighbours are equal, the edge after the longest is used.
			/// </summary>
			private Polygon ModifyFootprintExtraGableLshape(Polygon footprint)
			{
				//
				// search the edge with max length
				//
				int longestEdge = FindLongestEdge(footprint);

				//
				// determine moving edge by observing parallel edges of longest edge
				// move the one which is shorter so the others are not taken into account
				//
				double lenBefore = footprint.GetEdge(longestEdge - 1).Line.Length;
				double lenAfter = footprint.GetEdge(longestEdge + 1).Line.Length;

				if (lenBefore > lenAfter)
				{
					return SplitEdge(footprint, longestEdge - 1, lenAfter, true);
				}
				else
				{
					return SplitEdge(footprint, longestEdge + 1, lenBefore, false);
				}
			}

			/// <summary>
			/// Replaces the start vertex of edge edgeIndex with three vertices that form a thin
			/// ledge. The previous edge is prolonged by FOOTPRINT_MOD_OFFSET past that vertex, a
			/// side of length splitLen runs parallel to the edge, and a short step returns onto the
			/// edge. prevVertex, skeEdgeDir and skeEdgeLen always describe the edge before i,
			/// starting with the last edge when i is 0. With reverse set, the index is remapped
			/// after flipping and the result is flipped back before it is returned.
			/// </summary>
			private Polygon SplitEdge(Polygon footprint, int edgeIndex, double splitLen, bool reverse)
			{
				int numVertices = footprint.NumVertices;
				//
				// properly map on edges of the footprint
				//
				if (edgeIndex < 0)
				{
					// Maps -1 and n onto the last and the first edge, because the caller passes
					// longestEdge - 1 or longestEdge + 1 without wrapping.
					edgeIndex = edgeIndex + numVertices;
				}
				else if (edgeIndex >= numVertices)
				{
					edgeIndex = edgeIndex - numVertices;
				}
				if (reverse)
				{
					footprint.FlipPolygon();
					edgeIndex = numVertices - edgeIndex - 1;
				}
				//
				// create new footprint with one vertex split
				// vertex split is limited by facing edge before and after gable ledge
				//
				Polygon modFootprint = new Polygon();

				Edge gableEdge = footprint.Edges[numVertices - 1];
				//
				// calculate vertices in a modified footprint
				//
				Vector3d prevVertex = gableEdge.StartVertex.Coor;
				Vector3d skeEdgeDir = gableEdge.Line.Direction.Normalize();
				double skeEdgeLen = gableEdge.Line.Length;

				for (int i = 0; i < numVertices; i++)
				{
					Edge skelEdge = footprint.GetEdge(i);
					Vector3d dirSkelEdge = skelEdge.Line.Direction.Normalize();
					if (i == edgeIndex)
					{
						// Example: previous edge from (0,0) to (10,0), edge i from (10,0) to
						// (10,6), splitLen 4. This gives off1 (10.1,0), off2 (10.1,4) and off3
						// (10,4), and the original (10,0) is dropped.
						Vector3d off1 = prevVertex + skeEdgeDir * (skeEdgeLen + FOOTPRINT_MOD_OFFSET);
						Vector3d off2 = off1 + splitLen * dirSkelEdge;
						Vector3d off3 = off2 - FOOTPRINT_MOD_OFFSET * skeEdgeDir;
						modFootprint.AddVertex(new Vertex(off1));
						modFootprint.AddVertex(new Vertex(off2));
						modFootprint.AddVertex(new Vertex(off3));
						// NumVertices - 3 selects the edge from off1 to off2, which is the front
						// face of the ledge, as in ModifyFootprintExtraGableRectangle.
						modifiedEdge = modFootprint.GetEdge(modFootprint.NumVertices - 3);
					}
					else
					{
						modFootprint.AddVertex(footprint.GetVertex(i));
					}
					// The trackers advance on every iteration, including the replaced one, so they
					// always come from the unmodified footprint.
					skeEdgeDir = dirSkelEdge;
					prevVertex = skelEdge.StartVertex.Coor;
					skeEdgeLen = skelEdge.Line.Length;
				}

				if (reverse)
				{
					modFootprint.FlipPolygon();
				}
				return modFootprint;
			}
			#endregion

			#region roof creation

			/// <summary>
			/// Triangulates the footprint, lifts every triangle vertex to z = height, flips each
			/// triangle and appends the result to roofTriangles. The triangles' existing texture
			/// coordinates are only rescaled. Their bounds are gathered in the first pass and, with
			/// a texture, mapped into the tile region through its offset and size. Without a
			/// texture they are added unchanged.
			/// </summary>
			private void CreateFlatRoof(Polygon footprint, double height, Texture texture)
			{
				List<Triangle> flatRoofTriangles = new List<Triangle>();
				double minX = double.MaxValue;
				double maxX = double.MinValue;
				double minY = double.MaxValue;
				double maxY = double.MinValue;
				//
				// flip the normal to look to the top, then triangulate the polygon
				// and flip the triangle again to get correct orientation in the end
				//
				footprint.SetNormal(AutoNormalOptions.AUTO_NORMAL_MODE_CW, false);
				foreach (Triangle tri in Triangulator.TriangulatePolygon(footprint))
				{
					foreach (Vertex vert in tri.Vertices)
					{
						vert.Coor.z = height;
						minX = Math.Min(minX, vert.TexCoor.x);
						maxX = Math.Max(maxX, vert.TexCoor.x);
						minY = Math.Min(minY, vert.TexCoor.y);
						maxY = Math.Max(maxY, vert.TexCoor.y);
					}
					tri.Flip();
					flatRoofTriangles.Add(tri);
				}

				if (texture == null)
				{
					roofTriangles.AddRange(flatRoofTriangles);
					return;
				}
				// A roof narrower than one tile uses part of the texture width, and a wider one is
				// squeezed to fit it exactly. Example with length 10: an extent of 6 maps to 0 to
				// 0.6 of SizeX, and an extent of 15 to 0 to 1.
				double uScale = 1 / texture.MaximumSegmentLength;
				if ((maxX - minX) > texture.MaximumSegmentLength)
				{
					uScale = 1 / (maxX - minX);
				}
				// The same rule applies to v, using the tile height MaximumSegmentLength * SizeY /
				// SizeX that the walls use.
				double vScale = 1 / ((texture.MaximumSegmentLength * texture.SizeY) / texture.SizeX);
				if ((maxY - minY) > ((texture.MaximumSegmentLength * texture.SizeY) / texture.SizeX))
				{
					vScale = 1 / (maxY - minY);
				}
				foreach (Triangle tri in flatRoofTriangles)
				{
					foreach (Vertex vert in tri.Vertices)
					{
						vert.TexCoor.x = texture.OffsetX + (vert.TexCoor.x - minX) * uScale * texture.SizeX;
						vert.TexCoor.y = texture.OffsetY + (vert.TexCoor.y - minY) * vScale * texture.SizeY;
					}
				}

				roofTriangles.AddRange(flatRoofTriangles);
			}

			/// <summary>
			/// Hipped and gabled roofs share one path; only the edge weights that CalculateSkeleton
			/// chooses differ.
			/// </summary>
			private void CreateHippedRoof(Polygon footprint, double height, double slope, Texture roofTexture, Texture wallTexture)
			{
				CalculateSkeleton(footprint, RoofType.Hipped);
				ConstructRoofFromSkeleton(height, slope, roofTexture, wallTexture);
			}

			private void CreateGabledRoof(Polygon footprint, double height, double slope, Texture roofTexture, Texture wallTexture)
			{
				CalculateSkeleton(footprint, RoofType.Gabled);
				ConstructRoofFromSkeleton(height, slope, roofTexture, wallTexture);
			}

			/// <summary>
			/// Detects a six-corner footprint whose corners are all near one angle except a single
			/// one, and returns that corner's index, or -1. Each angle is measured at a vertex
			/// between its incoming and outgoing edge. Both 90 and 270 are tried as the majority
			/// angle, and exactly one of them must yield a single outlier.
			/// </summary>
			private int IsLShape(Polygon footprint)
			{
				if (footprint.NumVertices != 6)
				{
					return -1;
				}

				List<double> angles = new List<double>();
				for (int v = 0; v < footprint.NumVertices; v++)
				{
					Vertex v0 = footprint.GetVertex(v - 1);
					Vertex v1 = footprint.GetVertex(v);
					Vertex v2 = footprint.GetVertex(v + 1);
					Vector3d d1 = (v1.Coor - v0.Coor).Normalize();
					Vector3d d2 = (v2.Coor - v1.Coor).Normalize();
					angles.Add(d1.AngleWith(d2));
				}

				int variance90 = GetCornerAngle(angles, 90.0);
				int variance270 = GetCornerAngle(angles, 270.0);
				if (variance90 != -1 && variance270 == -1)
				{
					return variance90;
				}
				else if (variance90 == -1 && variance270 != -1)
				{
					return variance270;
				}

				return -1;
			}

			/// <summary>
			/// Returns the index of the only angle more than PERPENDICULAR_ANGLE_OFFSET away from
			/// majorityAngle, or -1 when no angle or several angles deviate. Example: angles 90,
			/// 90, 270, 90, 90, 90 checked against 90 give 2.
			/// </summary>
			private int GetCornerAngle(List<double> angles, double majorityAngle)
			{
				List<int> offsetAngles = new List<int>();
				for (int a = 0; a < angles.Count; a++)
				{
					if (Math.Abs(angles[a] - majorityAngle) > PERPENDICULAR_ANGLE_OFFSET)
					{
						offsetAngles.Add(a);
					}
				}
				if (offsetAngles.Count == 1)
				{
					return offsetAngles[0];
				}
				else
				{
					return -1;
				}
			}

			/// <summary>
			/// Returns one skeleton weight per footprint edge: GABLE_EDGE_WEIGHT for edges that
			/// should end in a gable, NORMAL_EDGE_WEIGHT otherwise. Three rules are tried in order:
			/// a fixed alternating pattern for gabled roofs on four corners, the arm-end rule for
			/// gabled six-corner L shapes, and the per-edge IsGableEdge test for everything else,
			/// which also catches a ledge on a hipped roof.
			/// </summary>
			private List<double> DetermineEdgeWeights(Polygon footprint, RoofType roofType)
			{
				List<double> edgeWeights = new List<double>();
				//
				// special handling for gable edges
				//
				int lShapeFootprintIndex = IsLShape(footprint);
				//
				// special handling only for rectangular default footprints
				// because L-shape footprint off factors would not work
				// for arbitrary footprint with 4 vertices
				//
				if (roofType == RoofType.Gabled && footprint.NumVertices == 4)
				{
					//
					// z-Shape footprint has 4 vertices but gables are on different positions
					//
					bool zFootprintType = GetLongestEdgeIndex(footprint) % 2 == 1;
					// The pattern always gives the longest edge normal weight and its two
					// neighbours gable weight. Example: a longest edge at index 1 is odd, so the
					// weights are G, N, G, N; index 0 or 2 gives N, G, N, G.
					if (zFootprintType)
					{
						edgeWeights.Add(GABLE_EDGE_WEIGHT);
					}
					edgeWeights.Add(NORMAL_EDGE_WEIGHT);
					edgeWeights.Add(GABLE_EDGE_WEIGHT);
					edgeWeights.Add(NORMAL_EDGE_WEIGHT);
					if (!zFootprintType)
					{
						edgeWeights.Add(GABLE_EDGE_WEIGHT);
					}
				}
				//
				// heuristic for determining gable edges of L-shape footprint
				//
				else if (roofType == RoofType.Gabled && lShapeFootprintIndex != -1)
				{
					// With the outlier corner at r, the edges r - 2 and r + 1, two steps away on
					// each side, get gable weight after wrapping into range. Example: r = 0 on six
					// corners gives edges 4 and 1.
					int gf1 = lShapeFootprintIndex - 2;
					if (gf1 < 0)
					{
						gf1 = gf1 + footprint.NumVertices;
					}
					int gf2 = lShapeFootprintIndex + 1;
					if (gf2 >= footprint.NumVertices)
					{
						gf2 = gf2 - footprint.NumVertices;
					}

					for (int e = 0; e < footprint.NumVertices; e++)
					{
						if (gf1 == e || gf2 == e)
						{
							edgeWeights.Add(GABLE_EDGE_WEIGHT);
						}
						else
						{
							edgeWeights.Add(NORMAL_EDGE_WEIGHT);
						}
					}
				}
				//
				// generic checks for determining gabled edges
				//
				else
				{
					for (int e = 0; e < footprint.NumVertices; e++)
					{
						if (IsGableEdge(footprint, e, roofType))
						{
							edgeWeights.Add(GABLE_EDGE_WEIGHT);
						}
						else
						{
							edgeWeights.Add(NORMAL_EDGE_WEIGHT);
						}
					}
				}

				return edgeWeights;
			}

			/// <summary>
			/// Builds the weighted straight skeleton into skel from the x and y of the footprint
			/// vertices; z is dropped. An edge with a small weight moves inward slowly, so its roof
			/// face rises almost vertically and is later treated as a gable. The weights and the
			/// footprint are rotated together, so weight i still belongs to the edge that starts at
			/// vertex i.
			/// </summary>
			private void CalculateSkeleton(Polygon footprint, RoofType roofType)
			{
				List<double> weights = DetermineEdgeWeights(footprint, roofType);
				//
				// skeleton algorithm only works if neither first not last edge is no not a gable
				// correct the original footprint if this isn't the case
				//
				if (weights != null)
				{
					EnsureNoEdgeStartEnd(ref footprint, weights);
				}
				//
				// create a 2d list of footprint polygon
				//
				List<StraightSkeletonNet.Primitives.Vector2d> skelFoot = new List<StraightSkeletonNet.Primitives.Vector2d>();
				for (int v = 0; v < footprint.NumVertices; v++)
				{
					skelFoot.Add(new StraightSkeletonNet.Primitives.Vector2d(footprint.GetVertex(v).Coor.x, footprint.GetVertex(v).Coor.y));
				}
				skel = SkeletonBuilder.Build(skelFoot, weights);
			}

			/// <summary>
			/// If the first or the last edge lacks normal weight, rotates the weights and the
			/// polygon so that both have it. startIndex is the second of the first two consecutive
			/// normal-weight edges, and the new order begins there. Example: weights G, N, N, G
			/// give startIndex 2, weights N, G, G, N and vertices 2, 3, 0, 1. Without two adjacent
			/// normal edges nothing changes. The polygon is replaced through ref, while weights is
			/// edited in place.
			/// </summary>
			private void EnsureNoEdgeStartEnd(ref Polygon skelFoot, List<double> weights)
			{
				if (weights[0] != NORMAL_EDGE_WEIGHT || weights[weights.Count - 1] != NORMAL_EDGE_WEIGHT)
				{
					int startIndex = -1;
					for (int w = 1; w < weights.Count; w++)
					{
						if (weights[w - 1] == NORMAL_EDGE_WEIGHT && weights[w] == NORMAL_EDGE_WEIGHT)
						{
							startIndex = w;
							break;
						}
					}
					if (startIndex != -1)
					{
						//
						// rotate weights and footprint
						//
						for (int f = 0; f < startIndex; f++)
						{
							double temp = weights[0];
							weights.Add(temp);
							weights.RemoveAt(0);
						}
						Polygon tempFoot = new Polygon();
						for (int v = 0; v < skelFoot.NumVertices; v++)
						{
							Vertex actVertex = skelFoot.GetVertex(v + startIndex);
							tempFoot.AddVertex(actVertex);
						}
						skelFoot = tempFoot;
					}
				}
			}

			/// <summary>
			/// Decides whether edge edgeIndex gets gable weight. The ledge face in modifiedEdge
			/// qualifies for any roof type; otherwise only gabled roofs are tested further. The
			/// edge must be shorter than the bounding radius and turn by more than 180 degrees from
			/// the previous edge, as AngleWith measures it. It must differ from both neighbours'
			/// directions by more than 0.0001 in both x and y, and sit between two antiparallel
			/// neighbours, which makes it the closing end of a wing.
			/// </summary>
			private bool IsGableEdge(Polygon footprint, int edgeIndex, RoofType roofType)
			{
				Edge edge = footprint.GetEdge(edgeIndex);
				if (edge == modifiedEdge)
				{
					return true;
				}
				if (roofType != RoofType.Gabled)
				{
					return false;
				}

				Edge prevEdge = footprint.GetEdge(edgeIndex - 1);
				Edge nextEdge = footprint.GetEdge(edgeIndex + 1);
				Vector3d vecPrevEdge = prevEdge.Line.Direction.Normalize();
				Vector3d vecAcutalEdge = edge.Line.Direction.Normalize();
				Vector3d vecNextEdge = nextEdge.Line.Direction.Normalize();
				Vector3d vecNextEdgeInvert = (-1.0) * vecNextEdge;
				//
				// get angle between vectors
				//
				double lenAngle = vecPrevEdge.AngleWith(vecAcutalEdge);
				//
				// edge must be shorter than the bounding box radius of the footprint
				//
				double lenBoundingBox = footprint.GetBoundingBox().Radius;
				//
				// check if following edge is a gable
				//
				return edge.Line.Length < lenBoundingBox && lenAngle > 180.0
					&& Math.Abs(vecPrevEdge.x - vecAcutalEdge.x) > 0.0001 && Math.Abs(vecPrevEdge.y - vecAcutalEdge.y) > 0.0001
					&& Math.Abs(vecNextEdge.x - vecAcutalEdge.x) > 0.0001 && Math.Abs(vecNextEdge.y - vecAcutalEdge.y) > 0.0001
					&& Math.Abs(vecPrevEdge.x - vecNextEdgeInvert.x) < 0.0001 && Math.Abs(vecPrevEdge.y - vecNextEdgeInvert.y) < 0.0001;
			}

			/// <summary>
			/// Turns each skeleton face into a 3D polygon, splits it to tile length, maps its
			/// texture and triangulates it into the wall or roof list. A vertex's height is
			/// baseHeight plus tan(slope) times its skeleton distance, with the slope converted
			/// from degrees. Example: a slope of 45 and a distance of 3 put a vertex 3 above the
			/// wall top. Areas no skeleton face covers are then closed by FindSkeletonGaps and
			/// always treated as roof.
			/// </summary>
			private void ConstructRoofFromSkeleton(double baseHeight, double roofSlope, Texture roofTexture, Texture wallTexture)
			{
				//
				// collect polygons and check them for max allowed roof side length
				// subdivide them if necessary (limitation of UVMapper)
				//
				for (int e = 0; e < skel.Edges.Count; e++)
				{
					EdgeResult polyEdge = skel.Edges[e];
					Polygon skelPol = new Polygon();
					foreach (StraightSkeletonNet.Primitives.Vector2d v in polyEdge.Polygon)
					{
						double distance = skel.Distances[v];
						Vertex vert = new Vertex(v.X, v.Y, baseHeight + Math.Tan(roofSlope * Math.PI / 180.0) * distance);
						skelPol.AddVertex(vert);
					}
					// A face counts as a gable only when a wall texture exists and the vertical
					// part of its normal is below FOOTPRINT_MOD_OFFSET, so the face is nearly
					// vertical. Gable pieces get the wall texture and go to the wall part; without
					// a wall texture such faces are mapped and stored as roof.
					Vector3d polNormal = skelPol.GetNormal();
					//
					// check if polygon is a gable
					//
					bool isGable = wallTexture != null && Math.Abs(polNormal.Dot(Vector3d.Up)) < FOOTPRINT_MOD_OFFSET;
					List<Polygon> pols = CheckRoofSegmentLength(skelPol, roofTexture);
					foreach (Polygon p in pols)
					{
						if (isGable)
						{
							MapGableWallTexture(p, wallTexture);
						}
						else
						{
							MapRoofTexture(p, roofTexture, roofSlope);
						}
						p.SetNormal(AutoNormalOptions.AUTO_NORMAL_MODE_INWARDS_OUTWARDS, false);
						AddPolygonToPart(isGable, p);
					}
				}
				//
				// process gaps in the skeleton
				//
				List<Polygon> gaps = FindSkeletonGaps(skel, baseHeight, roofSlope);
				foreach (Polygon p in gaps)
				{
					List<Polygon> pols = CheckRoofSegmentLength(p, roofTexture);
					foreach (Polygon pp in pols)
					{
						MapRoofTexture(pp, roofTexture, roofSlope);
						pp.SetNormal(AutoNormalOptions.AUTO_NORMAL_MODE_INWARDS_OUTWARDS, false);
						AddPolygonToPart(false, pp);
					}
				}
			}

			/// <summary>
			/// Chains the unshared edges from GetMissingEdges into polygons. It starts at one
			/// edge's end vertex and keeps taking any remaining edge that touches the current
			/// vertex at either end, moving to that edge's other end. When no edge continues the
			/// chain, the polygon so far is stored and a new one starts from the next remaining
			/// edge. A closed loop of k edges gives k vertices; the first edge's start vertex is
			/// added last, by the edge that leads back to it.
			/// </summary>
			private List<Polygon> FindSkeletonGaps(Skeleton skel, double baseHeight, double roofSlope)
			{
				List<Polygon> polys = new List<Polygon>();
				List<Edge> missingEdges = GetMissingEdges(skel, baseHeight, roofSlope);
				if (missingEdges.Count > 0)
				{
					//
					// connect edges to a polygon
					//
					Polygon actPol = new Polygon();
					actPol.AddVertex(missingEdges[0].EndVertex);
					Vertex currentVertex = missingEdges[0].EndVertex;
					missingEdges.RemoveAt(0);
					// The chain is followed from vertex to vertex. When no unused edge continues
					// the chain, the polygon is closed and a new one is started.
					while (missingEdges.Count > 0)
					{
						bool found = false;
						for (int i = 0; i < missingEdges.Count; i++)
						{
							Edge e = missingEdges[i];
							if (e.StartVertex == currentVertex)
							{
								actPol.AddVertex(e.EndVertex);
								currentVertex = e.EndVertex;
								missingEdges.RemoveAt(i);
								found = true;
								break;
							}
							else if (e.EndVertex == currentVertex)
							{
								actPol.AddVertex(e.StartVertex);
								currentVertex = e.StartVertex;
								missingEdges.RemoveAt(i);
								found = true;
								break;
							}
						}
						if (!found)
						{
							polys.Add(actPol);
							actPol = new Polygon();
							actPol.AddVertex(missingEdges[0].EndVertex);
							currentVertex = missingEdges[0].EndVertex;
							missingEdges.RemoveAt(0);
						}
					}
					polys.Add(actPol);
				}
				return polys;
			}

			/// <summary>
			/// Collects the boundary edges of skeleton faces that exactly one face uses. Each face
			/// edge, in either direction, is counted under the first Edge seen that is equal to it
			/// or its reverse, found by a linear scan. Edges with both ends at skeleton distance 0
			/// lie on the footprint and are skipped. An edge counted once has no neighbouring face,
			/// so it borders a gap in the roof. Heights use the same formula as
			/// ConstructRoofFromSkeleton, so the gap polygons line up with the faces.
			/// </summary>
			private List<Edge> GetMissingEdges(Skeleton skel, double baseHeight, double roofSlope)
			{
				Dictionary<Edge, int> edges = new Dictionary<Edge, int>();
				//
				// get the edges connecting two skeleton polygons
				//
				foreach (EdgeResult res in skel.Edges)
				{
					int vertexCount = res.Polygon.Count;
					for (int v = 0; v < vertexCount; v++)
					{
						StraightSkeletonNet.Primitives.Vector2d v2d = res.Polygon[v];
						StraightSkeletonNet.Primitives.Vector2d prevV2d = res.Polygon[v == 0 ? vertexCount - 1 : v - 1];
						//
						// skip edges whose both vertices have a distance of 0
						//
						if (skel.Distances[v2d] != 0 || skel.Distances[prevV2d] != 0)
						{
							Vector3d start = new Vector3d(prevV2d.X, prevV2d.Y, baseHeight + Math.Tan(roofSlope * Math.PI / 180.0) * skel.Distances[prevV2d]);
							Vector3d end = new Vector3d(v2d.X, v2d.Y, baseHeight + Math.Tan(roofSlope * Math.PI / 180.0) * skel.Distances[v2d]);
							Edge e = new Edge(start, end);
							bool alreadyPresent = false;
							foreach (var e2Cons in edges)
							{
								if (e2Cons.Key.IsEqualTo(e) || e2Cons.Key.IsReverseOf(e))
								{
									edges[e2Cons.Key]++;
									alreadyPresent = true;
									break;
								}
							}
							if (!alreadyPresent)
							{
								edges.Add(e, 1);
							}
						}
					}
				}
				//
				// only take the edges without neighbour to construct polygon
				//
				List<Edge> missingEdges = new List<Edge>();
				foreach (var edgeCons in edges)
				{
					if (edgeCons.Value == 1)
					{
						missingEdges.Add(edgeCons.Key);
					}
				}

				return missingEdges;
			}

			/// <summary>
			/// Returns the first wall triangle that has a vertex within 0.001 of each of the two
			/// points, or null. Only triangles already in wallTriangles are searched, which is why
			/// the walls are built before the roof.
			/// </summary>
			private Triangle FindMatchingWallTriangle(Vertex v1, Vertex v2)
			{
				foreach (Triangle tri in wallTriangles)
				{
					bool v1found = false;
					bool v2found = false;
					foreach (Vertex v in tri.Vertices)
					{
						if ((v.Coor - v1.Coor).Length() < 0.001)
						{
							v1found = true;
						}
						if ((v.Coor - v2.Coor).Length() < 0.001)
						{
							v2found = true;
						}
					}
					if (v1found && v2found)
					{
						return tri;
					}
				}
				return null;
			}

			/// <summary>
			/// Takes the two vertices at equal height as the gable's base and the remaining one as
			/// its apex, using only the first three vertices. Heights are compared exactly; when
			/// neither vertices 0 and 1 nor 1 and 2 match, 0 and 2 are taken as the base.
			/// </summary>
			private void FindBottomVerticesGable(Polygon pol, out Vertex vBottom1, out Vertex vBottom2, out Vertex vTop)
			{
				bool v01zequal = pol.GetVertex(0).Coor.z == pol.GetVertex(1).Coor.z;
				bool v12zequal = pol.GetVertex(1).Coor.z == pol.GetVertex(2).Coor.z;
				if (v01zequal)
				{
					vBottom1 = pol.GetVertex(0);
					vBottom2 = pol.GetVertex(1);
					vTop = pol.GetVertex(2);
				}
				else if (v12zequal)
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
			/// Gives a gable face texture coordinates that continue the wall below it. The wall
			/// triangle that shares the gable's base supplies the base's coordinates and a third
			/// vertex, and the texture height per unit of wall height from that triangle is scaled
			/// to the apex height. The resulting rectangle, in fractions of the texture, goes
			/// through FindSuitableMapping in windowed or plain gable mode. The base takes the
			/// mapped row at Y, and the apex takes the middle of the row at Y + Height. A gable
			/// with no matching wall throws.
			/// </summary>
			private void MapGableWallTexture(Polygon pol, Texture texture)
			{
				//
				// find corresponding gable triangle in walls triangle
				//
				FindBottomVerticesGable(pol, out Vertex bv1, out Vertex bv2, out Vertex tv);
				Triangle matchingTriangle = FindMatchingWallTriangle(bv1, bv2);
				if (matchingTriangle == null)
				{
					throw new Exception("Failed to find matching wall for roof");
				}
				else
				{
					//
					// copy texture coordinates
					//
					Vertex testVert = null;
					// Only the base vertices are copied; testVert ends up as the triangle vertex
					// that matches neither, a wall vertex at another height.
					foreach (Vertex v in matchingTriangle.Vertices)
					{
						if ((v.Coor - bv1.Coor).Length() < 0.001)
						{
							bv1.TexCoor = v.TexCoor.Clone();
						}
						else if ((v.Coor - bv2.Coor).Length() < 0.001)
						{
							bv2.TexCoor = v.TexCoor.Clone();
						}
						else
						{
							testVert = v; //not the same vertex
						}
					}

					// Texture height for the apex. Example: a wall triangle 3 high that spans 0.6
					// in v gives 0.2 per unit of height, so an apex 2 above the base gets 0.4.
					double a1 = ((tv.Coor.z - bv1.Coor.z) / (bv1.Coor.z - testVert.Coor.z)) * (bv1.TexCoor.y - testVert.TexCoor.y);

					//
					// create texture rectangle and apply mapping to edges
					//
					RectangleF srcRect = new RectangleF(
						Convert.ToSingle((Math.Min(bv1.TexCoor.x, bv2.TexCoor.x) - texture.OffsetX) / (texture.SizeX)),
						Convert.ToSingle((bv1.TexCoor.y - texture.OffsetY) / (texture.SizeY)),
						Convert.ToSingle(Math.Abs(bv1.TexCoor.x - bv2.TexCoor.x) / (texture.SizeX)),
						Convert.ToSingle(a1 / (texture.SizeY))
					);

					// WindowedGablePercentage acts as the chance of the windowed mode and is
					// compared with one random draw per gable.
					Texture.MappingMode mode = Texture.MappingMode.Gable_NoWindow;
					if (RandomHelper.Instance.NextDouble() < texture.WindowedGablePercentage)
					{
						mode = Texture.MappingMode.Gable_Window;
					}
					texture.FindSuitableMapping(srcRect, mode, out RectangleF mappedRect);

					bv1.TexCoor = new EvviRex.ObjectModel3D.Vector2d((texture.OffsetX + mappedRect.X * texture.SizeX), (texture.OffsetY + mappedRect.Y * texture.SizeY));
					bv2.TexCoor = new EvviRex.ObjectModel3D.Vector2d((texture.OffsetX + (mappedRect.X + mappedRect.Width) * texture.SizeX), (texture.OffsetY + mappedRect.Y * texture.SizeY));
					tv.TexCoor = new EvviRex.ObjectModel3D.Vector2d((texture.OffsetX + (mappedRect.X + 0.5 * mappedRect.Width) * texture.SizeX), (texture.OffsetY + (mappedRect.Y + mappedRect.Height) * texture.SizeY));
				}
			}

			/// <summary>
			/// Gives a roof face texture coordinates: u is the distance along the eave direction
			/// and v the horizontal run up the slope. topEdge holds the lowest level edge and
			/// bottomEdge the highest. The lowest one sets both the direction and the origin; the
			/// highest, reversed, sets only the direction, with the origin at the bounding box
			/// minimum; with neither, the diagonal (1, 1, 1) is used. Without a texture the raw
			/// coordinates in model units remain.
			/// </summary>
			private void MapRoofTexture(Polygon pol, Texture texture, double slope)
			{
				BoundingBox bb = pol.GetBoundingBox();
				//
				// determine direction on which to map texture according to highest and lowest edge
				//
				Edge topEdge = FindBottomEdge(pol);
				Edge bottomEdge = FindTopEdge(pol);
				Vector3d dir = new Vector3d(1, 1, 1);
				Vector3d startVertex = bb.min;
				if (topEdge != null)
				{
					dir = topEdge.Line.Direction.Normalize();
					startVertex = topEdge.StartVertex.Coor;
				}
				else if (bottomEdge != null)
				{
					dir = (-1.0) * bottomEdge.Line.Direction.Normalize();
				}
				//
				// calculate texture coordinates
				//
				double minX = double.MaxValue;
				double minY = double.MaxValue;
				double maxX = double.MinValue;
				for (int v = 0; v < pol.NumVertices; v++)
				{
					Vertex vert = pol.GetVertex(v);
					vert.TexCoor.x = (vert.Coor - startVertex).Dot(dir);
					// Dividing the rise by tan(slope) gives the horizontal run. Example: a slope
					// of 30 and a rise of 1 give about 1.73; a slope of 45 gives the rise itself.
					vert.TexCoor.y = (vert.Coor - startVertex).Dot(Vector3d.Up) / Math.Tan(slope * Math.PI / 180.0);
					minX = Math.Min(minX, vert.TexCoor.x);
					maxX = Math.Max(maxX, vert.TexCoor.x);
					minY = Math.Min(minY, vert.TexCoor.y);
				}

				if (texture == null)
				{
					return;
				}
				// u is scaled so that MaximumSegmentLength units fill SizeX, and compressed when
				// the face is wider than that. v uses the same units per length and is clamped at
				// SizeY. Example with length 10 and SizeX 1: a face 15 wide gets uScale 2/3 and u
				// from 0 to 1.
				double uScale = 1;
				if ((maxX - minX) > texture.MaximumSegmentLength)
				{
					uScale = texture.MaximumSegmentLength / (maxX - minX);
				}

				for (int v = 0; v < pol.NumVertices; v++)
				{
					Vertex vert = pol.GetVertex(v);
					vert.TexCoor.x = texture.OffsetX + ((vert.TexCoor.x - minX) * uScale * texture.SizeX) / texture.MaximumSegmentLength;
					vert.TexCoor.y = texture.OffsetY + Math.Min(texture.SizeY, (vert.TexCoor.y - minY) * texture.SizeX / texture.MaximumSegmentLength);
				}
			}

			/// <summary>
			/// Returns the first edge that is level at the lowest start height, or null when there
			/// is none; heights are compared exactly.
			/// </summary>
			private Edge FindBottomEdge(Polygon pol)
			{
				double minZ = double.MaxValue;
				foreach (Edge e in pol.Edges)
				{
					minZ = Math.Min(minZ, e.StartVertex.Coor.z);
				}
				foreach (Edge e in pol.Edges)
				{
					if (e.StartVertex.Coor.z == minZ && e.EndVertex.Coor.z == minZ)
					{
						return e;
					}
				}

				return null;
			}

			/// <summary>
			/// Counterpart of FindBottomEdge for the highest level edge.
			/// </summary>
			private Edge FindTopEdge(Polygon pol)
			{
				double maxZ = double.MinValue;
				foreach (Edge e in pol.Edges)
				{
					maxZ = Math.Max(maxZ, e.StartVertex.Coor.z);
				}
				foreach (Edge e in pol.Edges)
				{
					if (e.StartVertex.Coor.z == maxZ && e.EndVertex.Coor.z == maxZ)
					{
						return e;
					}
				}

				return null;
			}

			/// <summary>
			/// Triangulates a mapped face with SMALL_ANGLE as tolerance and flips every triangle,
			/// as the flat roof does. The triangles go to the wall list for gables and to the roof
			/// list otherwise, so gables end up in the wall part with the wall texture.
			/// </summary>
			private void AddPolygonToPart(bool isWall, Polygon pol)
			{
				//
				// triangulate and flip normals
				//
				bool isInvalid;
				List<Triangle> tris = Triangulator.TriangulatePolygon(pol, out isInvalid, SMALL_ANGLE);
				foreach (Triangle tri in tris)
				{
					tri.Flip();
				}

				if (isWall)
				{
					wallTriangles.AddRange(tris);
				}
				else
				{
					roofTriangles.AddRange(tris);
				}

			}

			/// <summary>
			/// Same rule as FindLongestEdge: the first edge of greatest length, and -1 only when no
			/// edge is longer than 0.
			/// </summary>
			private int GetLongestEdgeIndex(Polygon pol)
			{
				double maxLength = 0;
				int longestEdgeIndex = -1;
				for (int e = 0; e < pol.Edges.Count; e++)
				{
					Edge edge = pol.Edges[e];
					if (edge.Line.Length > maxLength)
					{
						maxLength = edge.Line.Length;
						longestEdgeIndex = e;
					}
				}
				return longestEdgeIndex;
			}

			/// <summary>
			/// Splits a face whose longest edge is longer than one tile. Triangles are kept whole.
			/// A five-corner face whose edges two steps from the longest are both shorter than a
			/// tile is cut once along a single chord. Otherwise a tile-length piece is cut from the
			/// start of the longest edge and the rest is checked again recursively. Example: a quad
			/// with a 25 long eave and tile length 10 gives pieces 10, 10 and 5. Without a texture
			/// the face is returned unchanged.
			/// </summary>
			private List<Polygon> CheckRoofSegmentLength(Polygon pol, Texture texture)
			{
				List<Polygon> pols = new List<Polygon>();
				int longestEdge = GetLongestEdgeIndex(pol);
				Edge edge = pol.GetEdge(longestEdge);
				// For a quad, both edges two steps away are the same opposite edge.
				Edge oppEdge1 = pol.GetEdge(longestEdge - 2);
				Edge oppEdge2 = pol.GetEdge(longestEdge + 2);
				double length = edge.Line.Length;
				//
				// split walls that are longer than texture
				//
				if (texture != null && length > texture.MaximumSegmentLength)
				{
					//
					// do not split if wall is a triangle
					//
					if (pol.NumVertices == 3)
					{
						pols.Add(pol);
						return pols;
					}

					if (pol.NumVertices == 5 && oppEdge1.Line.Length < texture.MaximumSegmentLength && oppEdge2.Line.Length < texture.MaximumSegmentLength)
					{
						pols.AddRange(SplitOnOpposingConnection(edge, oppEdge1, oppEdge2));
						return pols;
					}

					Vector3d toSplit = edge.Line.Direction.Normalize();
					Vector3d longestSplitVertex = edge.Line.StartPoint + (toSplit * texture.MaximumSegmentLength);
					Vector3d opposingSplitVertex;
					int splitEdge = FindSplitEdge(pol, longestEdge, longestSplitVertex, out opposingSplitVertex);
					//
					// create two polygons from one
					//
					Polygon pol1, pol2;
					SplitPolygon(pol, longestEdge, longestSplitVertex, splitEdge, opposingSplitVertex, out pol1, out pol2);

					// pol1 holds the tile-length piece at the start of the longest edge; pol2
					// holds the rest, which the recursion checks again.
					pols.Add(pol1);
					//
					// recursion for further checking of polygons
					//
					pols.AddRange(CheckRoofSegmentLength(pol2, texture));
				}
				else
				{
					pols.Add(pol);
				}
				return pols;
			}

			/// <summary>
			/// Cuts inPoly along the chord from longestSplitVertex on edge longestEdge to
			/// splitVertex on edge splitEdge. outPoly2 takes the split point, the vertices after it
			/// up to the start of splitEdge, and the opposite point. outPoly1 takes the opposite
			/// point, the vertices after it round to the start of longestEdge, and the split point.
			/// Adding NumVertices to longestEdge makes the second loop run forward past the wrap.
			/// Example with four corners, longestEdge 0 and splitEdge 2: outPoly2 is S, v1, v2, P
			/// and outPoly1 is P, v3, v0, S.
			/// </summary>
			private void SplitPolygon(Polygon inPoly, int longestEdge, Vector3d longestSplitVertex, int splitEdge, Vector3d splitVertex, out Polygon outPoly1, out Polygon outPoly2)
			{
				//
				// start half
				//
				outPoly2 = new Polygon();
				//
				// vertex where edge is split
				//
				outPoly2.AddVertex(new Vertex(longestSplitVertex));
				for (int v = longestEdge + 1; v <= splitEdge; v++)
				{
					Vertex vert = inPoly.GetVertex(v);
					outPoly2.AddVertex(vert.Clone());
				}
				//
				// vertex where oppsite edge is split
				//
				outPoly2.AddVertex(new Vertex(splitVertex));
				outPoly2.CleanPolygon(1E-12);
				//
				// end half
				//
				longestEdge = longestEdge + inPoly.NumVertices;
				outPoly1 = new Polygon();
				//
				// split at the other vertex
				//
				outPoly1.AddVertex(new Vertex(splitVertex));
				for (int v = splitEdge + 1; v <= longestEdge; v++)
				{
					Vertex vert = inPoly.GetVertex(v);
					outPoly1.AddVertex(vert.Clone());
				}
				//
				// vertex where edge is split
				//
				outPoly1.AddVertex(new Vertex(longestSplitVertex));
				outPoly1.CleanPolygon(1E-12);
			}

			/// <summary>
			/// Finds the edge opposite the split point and the point on it closest to the split
			/// point. For quads this is the edge two ahead. Otherwise it scans the edges from two
			/// ahead of the longest edge to two before it, skipping the longest edge's neighbours.
			/// The nearest candidate whose offset from the split point has no positive component
			/// along the longest edge wins. splitEdge therefore stays between longestEdge + 2 and
			/// longestEdge + n - 2, which the loops in SplitPolygon need.
			/// </summary>
			private int FindSplitEdge(Polygon pol, int longestEdge, Vector3d longestSplitVertex, out Vector3d opposingSplitVertex)
			{
				int splitEdge = longestEdge + 2;
				//
				// for rectangles there is only one possiblity
				//
				if (pol.NumVertices == 4)
				{
					opposingSplitVertex = pol.GetEdge(splitEdge).Line.PointClosestToPoint(longestSplitVertex);
				}
				//
				// for special cases we have to determine the split edge
				//
				else
				{
					Vector3d longDir = pol.GetEdge(longestEdge).Line.Direction.Normalize();
					double minLen = double.MaxValue;
					opposingSplitVertex = new Vector3d(0.0, 0.0, 0.0);
					for (int e = longestEdge + 2; e < longestEdge + pol.NumVertices - 1; e++)
					{
						Vector3d splitVert = pol.GetEdge(e).Line.PointClosestToPoint(longestSplitVertex);
						Vector3d tmp = splitVert - longestSplitVertex;
						double len = tmp.Length();
						//
						// split vertex must be on right side and shortest
						//
						if (tmp.Dot(longDir) <= 0 && len < minLen)
						{
							splitEdge = e;
							opposingSplitVertex = splitVert;
							minLen = len;
						}
					}
				}

				return splitEdge;
			}

			/// <summary>
			/// Cuts a five-corner face along one chord, from the start of the edge two before the
			/// longest to its closest point S on the longest edge. With the longest edge running
			/// from vi to vi+1, pol1 is S, vi-2, vi-1, vi and pol2 is S, vi+1, vi+2, vi-2. Both
			/// pieces are quads that share the chord from S to vi-2.
			/// </summary>
			private List<Polygon> SplitOnOpposingConnection(Edge longestEdge, Edge opposingEdge1, Edge opposingEdge2)
			{
				List<Polygon> polList = new List<Polygon>();
				Vector3d longestSplitVertex = longestEdge.Line.PointClosestToPoint(opposingEdge1.StartVertex.Coor);
				Polygon pol1 = new Polygon();
				pol1.AddVertex(new Vertex(longestSplitVertex));
				pol1.AddVertex(opposingEdge1.StartVertex.Clone());
				pol1.AddVertex(opposingEdge1.EndVertex.Clone());
				pol1.AddVertex(longestEdge.StartVertex.Clone());
				polList.Add(pol1);
				Polygon pol2 = new Polygon();
				pol2.AddVertex(new Vertex(longestSplitVertex));
				pol2.AddVertex(longestEdge.EndVertex.Clone());
				pol2.AddVertex(opposingEdge2.StartVertex.Clone());
				pol2.AddVertex(opposingEdge2.EndVertex.Clone());
				polList.Add(pol2);
				return polList;
			}
			#endregion
		}
	}
}
