/*
 * Computes the union, the intersection and the two differences of two polygons by cutting both
 * outlines at their crossings and then walking chains of edges of selected classes. The
 * constructor does all preparation on cloned polygons, in an order where each step depends on the
 * one before: class tables, edge splitting, classing each edge by its midpoint against the other
 * polygon, and an index from coordinates to edges. Each result property then runs a fresh walk
 * over that shared state, resetting only the visited flags. Overrunning the split budget sets an
 * error flag, and every result is then empty.
 */
using EvviRex.ObjectModel3D;
using System;
using System.Collections.Generic;

namespace EvviRex.ObjectEditor
{
    public class BooleanOperator
    {
        /// <summary>
        /// The polygons that flipping, splitting and edge reversal during walks act on.
        /// </summary>
        private Polygon polA;
        private Polygon polB;
        /// <summary>
        /// Set when SplitEdges exceeds its cut budget; GetBooleanResult then returns an empty list.
        /// </summary>
        private bool error;
        /// <summary>
        /// Class of every edge of both polygons; an edge shared by both outlines is stored once,
        /// under whichever copy was added first.
        /// </summary>
        private Dictionary<Edge, EdgeType> edgeDict;
        private Dictionary<Edge, int> edgeIndex;
        /// <summary>
        /// Maps each endpoint coordinate to all edges starting or ending there, so each edge
        /// appears in two lists; a lookup needs neighbouring edges to have exactly matching
        /// coordinates.
        /// </summary>
        private Dictionary<Vector3d, List<Edge>> connectionDict;
        /// <summary>
        /// Per-walk flags, rebuilt by InitVistedDict at the start of each result so the four
        /// properties don't share visits.
        /// </summary>
        private Dictionary<Edge, bool> visitedDict;
        /// <summary>
        /// For each operation, three edge classes: the first two may start or continue a ring, and
        /// the third (always AandB) may only continue one.
        /// </summary>
        private Dictionary<BooleanType, EdgeType[]> preferedEdges;

        public BooleanOperator(Polygon a, Polygon b)
        {
            //we need normals towards +z, otherwise reversing an edge changes the
            //sign of the between angle
            Vector3d zAxis = new Vector3d(0, 0, 1);
            polA = a.Clone();
            polB = b.Clone();

            if (polA.GetNormal().Dot(zAxis) < 0)
                polA.FlipPolygon();
            if (polB.GetNormal().Dot(zAxis) < 0)
                polB.FlipPolygon();

            // Order matters: ClassifyEdges needs edges already cut at every crossing so that each
            // midpoint lies on one side, and BuildConnectionDict reads the keys that ClassifyEdges
            // creates.
            FillPreferedEdges();
            SplitEdges(true);
            ClassifyEdges();
            BuildConnectionDict();
            SaveDebuggingFile();
        }

        /// <summary>
        /// Linear search that matches an edge in either direction; returns Ignore when no stored
        /// edge matches.
        /// </summary>
        private EdgeType GetEdgeTypeFromConnectionDict(Edge e)
        {
            foreach (KeyValuePair<Edge, EdgeType> dictEntry in edgeDict)
            {
                if (dictEntry.Key.IsEqualTo(e) || dictEntry.Key.IsReverseOf(e))
                {
                    return dictEntry.Value;
                }
            }
            return EdgeType.Ignore;
        }

        private void SaveDebuggingFile()
        {
        }

        private void FillPreferedEdges()
        {
            preferedEdges = new Dictionary<BooleanType, EdgeType[]>();
            preferedEdges.Add(BooleanType.Union,
                new EdgeType[3] { EdgeType.Aonly, EdgeType.Bonly, EdgeType.AandB });
            preferedEdges.Add(BooleanType.Intersection,
                new EdgeType[3] { EdgeType.AwithinB, EdgeType.BwithinA, EdgeType.AandB });
            preferedEdges.Add(BooleanType.AminusB,
                new EdgeType[3] { EdgeType.Aonly, EdgeType.BwithinA, EdgeType.AandB });
            preferedEdges.Add(BooleanType.BminusA,
                new EdgeType[3] { EdgeType.Bonly, EdgeType.AwithinB, EdgeType.AandB });
        }

        /// <summary>
        /// Tests every edge of A against every edge of B, skips pairs whose bounding boxes don't
        /// overlap, and inserts the crossing point into each edge whose crossing is not already at
        /// one of its corners. The new vertex's normal and texture coordinate are interpolated
        /// along the edge: with factor 0.25 and start and end normals n0 and n1, the normal is n0 +
        /// 0.25(n1 - n0). The loop bounds are read again on each pass, so edges added by a split
        /// are tested too.
        /// </summary>
        private void SplitEdges(bool first)
        {
            int cutCounter = 0;
            // Cut budget: for two squares it is (4 + 4) * 5 = 40 splits, and past that the
            // operator stops and sets error.
            int maxCuts = (polA.NumVertices + polB.NumVertices) * 5;
            for (int i = 0; i < polA.NumVertices; i++)
            {
                Edge edgeA = polA.Edges[i];
                for (int j = 0; j < polB.NumVertices; j++)
                {
                    Edge edgeB = polB.Edges[j];
                    if (edgeA.GetBoundingBox().Overlaps(edgeB.GetBoundingBox()))
                    {
                        LineIntersection intersection = new LineIntersection(edgeA.Line, edgeB.Line, 1e-7);
                        if (intersection.IntersectsOnA && intersection.IntersectsOnB)
                        {
                            Vertex newVertexA = null;
                            Vertex newVertexB = null;

                            if (!intersection.IntersectsOnCornerA)
                            {
                                newVertexA = new Vertex();
                                newVertexA.Coor = intersection.Intersection;
                                newVertexA.Normal = edgeA.StartVertex.Normal +
                                    intersection.IntersectionFactorA *
                                    (edgeA.EndVertex.Normal - edgeA.StartVertex.Normal);
                                newVertexA.Normal.Type = Vector3d.VectorType.NormalVector;
                                newVertexA.TexCoor = edgeA.StartVertex.TexCoor +
                                    intersection.IntersectionFactorA *
                                    (edgeA.EndVertex.TexCoor - edgeA.StartVertex.TexCoor);
                            }

                            if (!intersection.IntersectsOnCornerB)
                            {
                                newVertexB = new Vertex();
                                newVertexB.Coor = intersection.Intersection;
                                newVertexB.Normal = edgeB.StartVertex.Normal +
                                    intersection.IntersectionFactorB *
                                    (edgeB.EndVertex.Normal - edgeB.StartVertex.Normal);
                                newVertexB.Normal.Type = Vector3d.VectorType.NormalVector;
                                newVertexB.TexCoor = edgeB.StartVertex.TexCoor +
                                    intersection.IntersectionFactorB *
                                    (edgeB.EndVertex.TexCoor - edgeB.StartVertex.TexCoor);
                            }

                            if (newVertexA != null)
                            {
                                polA.SplitEdge(edgeA, newVertexA);
                                cutCounter++;
                            }
                            if (newVertexB != null)
                            {
                                polB.SplitEdge(edgeB, newVertexB);
                                cutCounter++;
                            }
                        }
                    }
                    if (cutCounter > maxCuts)
                    {
                        Console.WriteLine("Too many iterations in split edges");
                        this.error = true;
                        return;
                    }
                }
            }

            // No crossings on the first pass, so one outline may lie wholly within the other with
            // no edge to cut. FixPolyInside adds a spike across the outer outline, and SplitEdges
            // runs again with first false, which stops this fallback from repeating. If neither
            // IsInside test returns No, nothing is changed.
            if (cutCounter == 0 && first)
            {
                if (polA.IsInside(polB.GetVertex(0).Coor) == InsidePolygon.No)
                {
                    FixPolyInside(polA, polB);
                    SplitEdges(false);
                }
                else if (polB.IsInside(polA.GetVertex(0).Coor) == InsidePolygon.No)
                {
                    FixPolyInside(polB, polA);
                    SplitEdges(false);
                }
            }
        }

        /// <summary>
        /// Adds up to two spikes to inPoly: one from its first vertex at the top y value and one
        /// from its first vertex at the bottom y value. Each spike heads toward the nearest outPoly
        /// edge whose closest point lies above (or below) that vertex. The tip is placed at 1.1
        /// times the distance to that edge's line, so it passes 10% beyond the line, and is kept
        /// only if outPoly.IsInside reports Yes there. Splitting edge i with the tip, then the next
        /// edge with the original vertex, makes an out-and-back path from that vertex.
        /// </summary>
        private void FixPolyInside(Polygon outPoly, Polygon inPoly)
        {
            double max = inPoly.GetBoundingBox().max.y;
            double min = inPoly.GetBoundingBox().min.y;
            bool topdone = false;
            bool bottomdone = false;
            Vector3d upDirection = new Vector3d(0, 1, 0);
            Vector3d downDirection = new Vector3d(0, -1, 0);

            for (int i = 0; i < inPoly.NumVertices; i++)
            {
                // Exact equality works here because max and min come from these same coordinates;
                // topdone limits this to the first vertex at that height.
                if (inPoly.GetVertex(i).Coor.y == max && !topdone)
                {
                    Vector3d p = inPoly.GetVertex(i).Coor;
                    double dist = double.MaxValue;
                    Vertex newVx = null;
                    foreach (Edge outEdge in outPoly.Edges)
                    {
                        double d = outEdge.Line.DistanceFromPoint(p);
                        Vector3d toLine = outEdge.Line.PointClosestToPoint(p) - p;
                        Vector3d toLineNormal = toLine.Normalize();
                        Vector3d pointOut = p + 1.1 * toLine;
                        if (d < dist && toLineNormal.Dot(upDirection) > 0 && outPoly.IsInside(pointOut) == InsidePolygon.Yes)
                        {
                            //make sure not to get inside the poly
                            if (toLineNormal.Dot(upDirection) > 0.99)
                            {
                                // Shifts a near-vertical tip slightly sideways, for example x = 10
                                // becomes 10.00001.
                                pointOut.x *= 1.000001;
                            }
                            newVx = new Vertex(pointOut);
                            dist = d;
                        }
                    }
                    if (newVx != null)
                    {
                        var lastVertex = inPoly.GetVertex(i);
                        inPoly.SplitEdge(inPoly.Edges[i], newVx);
                        inPoly.SplitEdge(inPoly.Edges[i + 1], lastVertex);
                        topdone = true;
                    }
                }
                else if (inPoly.GetVertex(i).Coor.y == min && !bottomdone)
                {
                    Vector3d p = inPoly.GetVertex(i).Coor;
                    double dist = double.MaxValue;
                    Vertex newVx = null;
                    foreach (Edge outEdge in outPoly.Edges)
                    {
                        double d = outEdge.Line.DistanceFromPoint(p);
                        Vector3d toLine = outEdge.Line.PointClosestToPoint(p) - p;
                        Vector3d toLineNormal = toLine.Normalize();
                        Vector3d pointOut = p + 1.1 * toLine;
                        if (d < dist && toLineNormal.Dot(downDirection) > 0 && outPoly.IsInside(pointOut) == InsidePolygon.Yes)
                        {
                            //make sure not to get inside the poly
                            if (toLineNormal.Dot(downDirection) > 0.99)
                            {
                                pointOut.x *= 1.000001;
                            }
                            newVx = new Vertex(pointOut);
                            dist = d;
                        }
                    }
                    if (newVx != null)
                    {
                        var lastvertex = inPoly.GetVertex(i);
                        inPoly.SplitEdge(inPoly.Edges[i], newVx);
                        inPoly.SplitEdge(inPoly.Edges[i + 1], lastvertex);
                        bottomdone = true;
                    }
                }
            }
        }

        /// <summary>
        /// Tags each edge by testing its midpoint against the other polygon with tolerance 1e-11.
        /// For A's edges, Yes gives Aonly, Boundary gives AandB and anything else gives AwithinB;
        /// B's edges get Bonly, AandB or BwithinA the same way. A boundary edge equal or reverse to
        /// one already stored is not added again, and the stored edge is marked AandB instead. For
        /// example, when two squares share a side, A's copy is stored as AandB and B's copy only
        /// finds it.
        /// </summary>
        private void ClassifyEdges()
        {
            double epsilon = 1e-11;
            edgeDict = new Dictionary<Edge, EdgeType>();
            edgeIndex = new Dictionary<Edge, int>();
            int cnt = 0;
            foreach (Edge eA in polA.Edges)
            {
                Vector3d testPoint = (eA.StartVertex.Coor + eA.EndVertex.Coor) / 2.0;
                InsidePolygon res = polB.IsInside(testPoint, epsilon);
                if (res == InsidePolygon.Yes)
                {
                    edgeDict.Add(eA, EdgeType.Aonly);
                    edgeIndex.Add(eA, cnt++);
                    continue;
                }
                else if (res == InsidePolygon.Boundary)
                {
                    Edge eb = SimilarEdgeAlreadyInSet(eA);
                    if (eb == null)
                    {
                        edgeDict.Add(eA, EdgeType.AandB);
                        edgeIndex.Add(eA, cnt++);
                    }
                    else
                    {
                        edgeDict[eb] = EdgeType.AandB;
                    }
                    continue;
                }
                edgeDict.Add(eA, EdgeType.AwithinB);
                edgeIndex.Add(eA, cnt++);
            }

            foreach (Edge eB in polB.Edges)
            {
                Vector3d testPoint = (eB.StartVertex.Coor + eB.EndVertex.Coor) / 2.0;
                InsidePolygon res = polA.IsInside(testPoint, epsilon);
                if (res == InsidePolygon.Yes)
                {
                    edgeDict.Add(eB, EdgeType.Bonly);
                    edgeIndex.Add(eB, cnt++);
                    continue;
                }
                else if (res == InsidePolygon.Boundary)
                {
                    Edge ea = SimilarEdgeAlreadyInSet(eB);
                    if (ea == null)
                    {
                        edgeDict.Add(eB, EdgeType.AandB);
                        edgeIndex.Add(eB, cnt++);
                    }
                    else
                    {
                        edgeDict[ea] = EdgeType.AandB;
                    }
                    continue;
                }
                edgeDict.Add(eB, EdgeType.BwithinA);
                edgeIndex.Add(eB, cnt++);
            }
        }

        /// <summary>
        /// Linear scan over stored edges, matching either direction; returns null when none
        /// matches.
        /// </summary>
        private Edge SimilarEdgeAlreadyInSet(Edge eb)
        {
            foreach (KeyValuePair<Edge, EdgeType> kvp in edgeDict)
            {
                if (kvp.Key.IsReverseOf(eb) || kvp.Key.IsEqualTo(eb))
                {
                    return kvp.Key;
                }
            }
            return null;
        }

        private void AddEdgeToConnectionDict(Edge e, Vector3d coor)
        {
            if (connectionDict.ContainsKey(coor))
            {
                connectionDict[coor].Add(e);
                return;
            }
            List<Edge> el = new List<Edge>();
            el.Add(e);
            connectionDict.Add(coor, el);
        }

        private void BuildConnectionDict()
        {
            connectionDict = new Dictionary<Vector3d, List<Edge>>();
            foreach (Edge e in edgeDict.Keys)
            {
                Vector3d sc = e.StartVertex.Coor;
                AddEdgeToConnectionDict(e, sc);
                Vector3d ec = e.EndVertex.Coor;
                AddEdgeToConnectionDict(e, ec);
            }
        }

        private void InitVistedDict()
        {
            this.visitedDict = new Dictionary<Edge, bool>();
            foreach (Edge e in edgeDict.Keys)
            {
                visitedDict.Add(e, false);
            }
        }

        /// <summary>
        /// Starts a ring at any unvisited edge of the first two preferred classes and appends each
        /// following edge's end vertex until GetNextEdge finds none. The ring is then cleaned with
        /// tolerance 1e-12 and kept only if more than two edges remain. Every start and every step
        /// marks an edge visited, so the outer loop ends once no unvisited start edge remains.
        /// </summary>
        private List<Polygon> GetBooleanResult(BooleanType btype)
        {
            List<Polygon> res = new List<Polygon>();
            if (error)
            {
                return res;
            }
            InitVistedDict();

            Edge se = null;
            while ((se = GetStartEdge(btype)) != null)
            {
                Polygon p = new Polygon();
                p.AddVertex(se.StartVertex);
                p.AddVertex(se.EndVertex);
                visitedDict[se] = true;
                while ((se = GetNextEdge(se, btype)) != null)
                {
                    p.AddVertex(se.EndVertex);
                    visitedDict[se] = true;
                }
                p.CleanPolygon(1e-12);
                if (p.Edges.Count > 2)
                {
                    res.Add(p);
                }
            }
            return res;
        }

        /// <summary>
        /// Each of these four properties runs a fresh walk on every read; edges reversed by an
        /// earlier walk stay reversed in the shared polygons.
        /// </summary>
        public List<Polygon> Union
        {
            get
            {
                return GetBooleanResult(BooleanType.Union);
            }
        }

        public List<Polygon> Intersection
        {
            get
            {
                return GetBooleanResult(BooleanType.Intersection);
            }
        }

        public List<Polygon> AminusB
        {
            get
            {
                return GetBooleanResult(BooleanType.AminusB);
            }
        }

        public List<Polygon> BminusA
        {
            get
            {
                return GetBooleanResult(BooleanType.BminusA);
            }
        }

        /// <summary>
        /// Takes the first match in dictionary enumeration order; AandB edges never start a ring.
        /// </summary>
        private Edge GetStartEdge(BooleanType btype)
        {
            foreach (Edge e in edgeDict.Keys)
            {
                if (!visitedDict[e])
                {
                    if (edgeDict[e] == preferedEdges[btype][0] ||
                        edgeDict[e] == preferedEdges[btype][1])
                    {
                        return e;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gathers unvisited edges of the three preferred classes that touch prev's end, leaving
        /// out prev's own reverse, and turns each one so it starts where prev ends. With one
        /// candidate, that candidate is returned directly. With several, the one with the smallest
        /// signed angle from prev's direction wins, and every other turned candidate is reversed
        /// back. A walk ends when no candidate remains.
        /// </summary>
        private Edge GetNextEdge(Edge prev, BooleanType btype)
        {
            List<Edge> elegible = new List<Edge>();
            List<Edge> reversed = new List<Edge>();
            foreach (Edge e in connectionDict[prev.EndVertex.Coor])
            {
                if (!visitedDict[e] && !e.IsReverseOf(prev))
                {
                    if (edgeDict[e] == preferedEdges[btype][0] ||
                        edgeDict[e] == preferedEdges[btype][1] ||
                        edgeDict[e] == preferedEdges[btype][2])
                    {
                        if (e.StartVertex.Coor != prev.EndVertex.Coor)
                        {
                            // Orients the candidate so it starts where prev ends; candidates not
                            // chosen are turned back below.
                            e.Reverse();
                            reversed.Add(e);
                        }
                        elegible.Add(e);
                    }
                }
            }

            if (elegible.Count == 0)
            {
                //we are done here
                return null;
            }
            if (elegible.Count == 1)
            {
                return elegible[0];
            }

            double worstAngle = double.MaxValue;
            Edge worst = null;
            Vector3d dir = prev.Line.Direction.Normalize();
            foreach (Edge el in elegible)
            {
                Vector3d el_dir = el.Line.Direction.Normalize();
                double angle = dir.AngleWith(el_dir);
                // Folds the angle into the range -180 to 180, so 270 becomes -90 and -270 becomes
                // 90, before the smallest value is chosen.
                if (angle > 180)
                {
                    angle -= 360;
                }
                if (angle < -180)
                {
                    angle += 360;
                }

                if (angle < worstAngle)
                {
                    worstAngle = angle;
                    worst = el;
                }
            }
            foreach (Edge r in reversed)
            {
                if (r != worst)
                {
                    r.Reverse();
                }
            }
            return worst;
        }

        /// <summary>
        /// One value for each result property.
        /// </summary>
        private enum BooleanType
        {
            Union,
            Intersection,
            AminusB,
            BminusA
        }

        /// <summary>
        /// Edge classes assigned in ClassifyEdges; Ignore is only the fallback of the lookup by
        /// edge.
        /// </summary>
        private enum EdgeType
        {
            Aonly,
            Bonly,
            AwithinB,
            BwithinA,
            AandB,
            Ignore
        }
    }
}
