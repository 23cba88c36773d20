/*
 * Computes the union, intersection and the two differences of two polygons by labelling and
 * re-linking their boundary edges. The constructor clones both inputs and turns them so their
 * normals face +Z. It then runs AlignPolygonVertices on the clones, labels every edge by where its
 * midpoint lies relative to the other polygon, and indexes the edges by end-point coordinate. Each
 * result property walks the labelled edges. It starts a loop at an unvisited edge of a wanted
 * type, keeps choosing a wanted edge at the current end point, and closes a polygon when none is
 * left.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EvviRex.Geometry
{
    public class BooleanOperator
    {
        /// <summary>
        /// Clones of the inputs, so that the flipping and alignment below are applied to these
        /// copies.
        /// </summary>
        private readonly Polygon _polygonA;
        private readonly Polygon _polygonB;
        /// <summary>
        /// Every labelled edge with its label. A boundary segment shared by A and B is stored once,
        /// as the edge added first, and labelled AandB. Edge has no equality override, so keys
        /// match by object identity, which lets GetNextEdge reverse an edge in place without losing
        /// its entries.
        /// </summary>
        private Dictionary<Edge, EdgeType> _edgeDict;
        private Dictionary<Edge, int> _edgeIndex;
        private int _edgeCount;
        /// <summary>
        /// Maps each end-point coordinate to every stored edge that starts or ends there.
        /// </summary>
        private Dictionary<Vector3D, List<Edge>> _connectionDict;
        /// <summary>
        /// Marks the edges already used by the current traversal; it is rebuilt at the start of
        /// each result computation.
        /// </summary>
        private Dictionary<Edge, bool> _visitedDict;
        /// <summary>
        /// Holds three edge labels for each operation: the first two may begin a loop, and all
        /// three may continue one.
        /// </summary>
        private Dictionary<BooleanType, EdgeType[]> _preferedEdges;
        public bool DebuggingMode { get; set; }

        public BooleanOperator(Polygon a, Polygon b)
        {
            var normal = new Vector3D(0, 0, 1);

            _polygonA = a.Clone();
            _polygonB = b.Clone();
            // A polygon whose normal has a negative Z component is flipped, so both inputs wind
            // the same way around +Z before their edges are labelled and joined.
            if (_polygonA.GetNormal().Dot(normal) < 0)
                _polygonA.FlipPolygon();
            if (_polygonB.GetNormal().Dot(normal) < 0)
                _polygonB.FlipPolygon();
            FillPreferedEdges();
            var alignPolygonVertices = new AlignPolygonVertices();
            // Runs on the clones before classification, since ClassifyEdges reads the edge lists
            // as this call leaves them.
            alignPolygonVertices.Perform(_polygonA, _polygonB, true);
            ClassifyEdges();
            BuildConnectionDict();
            if (DebuggingMode)
                SaveDebuggingFile();
        }

        /// <summary>
        /// Finds the label of the stored edge that matches e in either direction by a linear scan,
        /// and returns Ignore when nothing matches. A B edge that was merged into A's shared edge
        /// is reported through A's entry.
        /// </summary>
        private EdgeType GetEdgeTypeFromConnectionDict(Edge e)
        {
            foreach (var a in _edgeDict)
            {
                if (a.Key.IsEqualTo(e)||a.Key.IsReverseOf(e))
                    return a.Value;
            }
            return EdgeType.Ignore;
        }
        /// <summary>
        /// Writes each polygon's edge start points with their labels, one edge per line, to a new
        /// randomly named file in the temp folder.
        /// </summary>
        private void SaveDebuggingFile()
        {
            var tm = new StreamWriter(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            tm.WriteLine("Polygon A");
            foreach (var edge in _polygonA.Edges)
                tm.WriteLine("{0} {1} {2}", edge.StartVertex.Coor.X, edge.StartVertex.Coor.Y,
                    GetEdgeTypeFromConnectionDict(edge));
            tm.WriteLine("Polygon B");
            foreach (var edge in _polygonB.Edges)
                tm.WriteLine("{0} {1} {2}", edge.StartVertex.Coor.X, edge.StartVertex.Coor.Y,
                    GetEdgeTypeFromConnectionDict(edge));
            tm.Close();
        }

        /// <summary>
        /// Union keeps the edges outside the other polygon and Intersection the edges inside it.
        /// Each difference keeps one polygon's outside edges plus the other's inside edges, which
        /// bound the cut-away part. AandB is always third, so shared segments can be followed but
        /// never start a loop.
        /// </summary>
        private void FillPreferedEdges()
        {
            _preferedEdges = new Dictionary<BooleanType, EdgeType[]>();
            _preferedEdges.Add(BooleanType.Union,
                new[] {EdgeType.Aonly, EdgeType.Bonly, EdgeType.AandB});
            _preferedEdges.Add(BooleanType.Intersection,
                new[] {EdgeType.AwithinB, EdgeType.BwithinA, EdgeType.AandB});
            _preferedEdges.Add(BooleanType.AminusB,
                new[] {EdgeType.Aonly, EdgeType.BwithinA, EdgeType.AandB});
            _preferedEdges.Add(BooleanType.BminusA,
                new[] {EdgeType.Bonly, EdgeType.AwithinB, EdgeType.AandB});
        }

        /// <summary>
        /// A's edges are labelled before B's, so a shared segment from A is already stored when B's
        /// matching edge is examined.
        /// </summary>
        private void ClassifyEdges()
        {
            _edgeDict = new Dictionary<Edge, EdgeType>();
            _edgeIndex = new Dictionary<Edge, int>();
            _edgeCount = 0;
            ClassifyEdgesA();
            ClassifyEdgesB();
        }

        private void ClassifyEdgesA()
        {
            foreach (var edgeA in _polygonA.Edges)
            {
                // Each edge is judged by one point, its midpoint, tested against B with tolerance
                // 1e-11; e.g. edge (0,0)→(2,0) is judged by (1,0).
                var middle = (edgeA.StartVertex.Coor + edgeA.EndVertex.Coor) / 2;
                var res = _polygonB.IsInside(middle, 1.0E-11);
                if (res == InsidePolygon.Outside)
                {
                    _edgeDict.Add(edgeA, EdgeType.Aonly);
                    _edgeIndex.Add(edgeA, _edgeCount++);
                }
                else if (res == InsidePolygon.OnEdge)
                {
                    // A midpoint on B's boundary marks a shared segment. If an equal or reversed
                    // edge is already stored, only that entry is relabelled, so the segment
                    // appears once in the tables.
                    var eb = SimilarEdgeAlreadyInSet(edgeA);
                    if (eb == null)
                    {
                        _edgeDict.Add(edgeA, EdgeType.AandB);
                        _edgeIndex.Add(edgeA, _edgeCount++);
                    }
                    else
                        _edgeDict[eb] = EdgeType.AandB;
                }
                else
                {
                    // The midpoint is neither outside B nor on its boundary, so it lies inside B.
                    _edgeDict.Add(edgeA, EdgeType.AwithinB);
                    _edgeIndex.Add(edgeA, _edgeCount++);
                }
            }
        }

        /// <summary>
        /// Mirrors ClassifyEdgesA for B's edges tested against A. When a shared B edge matches a
        /// stored A edge, the B edge itself is not stored.
        /// </summary>
        private void ClassifyEdgesB()
        {
            foreach (var edgeB in _polygonB.Edges)
            {
                var middle = (edgeB.StartVertex.Coor + edgeB.EndVertex.Coor) / 2;
                var res = _polygonA.IsInside(middle, 1.0E-11);
                if (res == InsidePolygon.Outside)
                {
                    _edgeDict.Add(edgeB, EdgeType.Bonly);
                    _edgeIndex.Add(edgeB, _edgeCount++);
                }
                else if (res == InsidePolygon.OnEdge)
                {
                    var eb = SimilarEdgeAlreadyInSet(edgeB);
                    if (eb == null)
                    {
                        _edgeDict.Add(edgeB, EdgeType.AandB);
                        _edgeIndex.Add(edgeB, _edgeCount++);
                    }
                    else
                        _edgeDict[eb] = EdgeType.AandB;
                }
                else
                {
                    _edgeDict.Add(edgeB, EdgeType.BwithinA);
                    _edgeIndex.Add(edgeB, _edgeCount++);
                }
            }
        }

        /// <summary>
        /// Returns the first stored edge equal to eb or to its reverse, or null when there is none.
        /// </summary>
        private Edge SimilarEdgeAlreadyInSet(Edge eb)
        {
            return (from kv in _edgeDict where kv.Key.IsReverseOf(eb) || kv.Key.IsEqualTo(eb) select kv.Key)
                .FirstOrDefault();
        }

        private void AddEdgeToConnectionDict(Edge e, Vector3D coor)
        {
            if (_connectionDict.ContainsKey(coor))
            {
                _connectionDict[coor].Add(e);
                return;
            }

            var edges = new List<Edge>();
            edges.Add(e);
            _connectionDict.Add(coor, edges);
        }

        /// <summary>
        /// Each edge is entered under both end points, because GetNextEdge may need an edge whose
        /// end, not its start, touches the current point, and then reverses it.
        /// </summary>
        private void BuildConnectionDict()
        {
            _connectionDict = new Dictionary<Vector3D, List<Edge>>();
            foreach (var edge in _edgeDict.Keys)
            {
                var coor1 = edge.StartVertex.Coor;
                AddEdgeToConnectionDict(edge, coor1);
                var coor2 = edge.EndVertex.Coor;
                AddEdgeToConnectionDict(edge, coor2);
            }
        }

        private void InitVistedDict()
        {
            _visitedDict = new Dictionary<Edge, bool>();
            foreach (var edge in _edgeDict.Keys)
                _visitedDict.Add(edge, false);
        }

        /// <summary>
        /// Traces closed boundaries for one operation. Each outer pass picks a fresh start edge,
        /// adds its two vertices, then appends the end vertex of each following edge until
        /// GetNextEdge finds none. Used edges are marked visited, so no edge appears in two output
        /// polygons. Traces left with two or fewer edges after CleanPolygon are dropped.
        /// </summary>
        private List<Polygon> GetBooleanResult(BooleanType btype)
        {
            var list = new List<Polygon>();
            InitVistedDict();
            Edge e;
            while ((e = GetStartEdge(btype)) != null)
            {
                var polygon = new Polygon();
                polygon.AddVertex(e.StartVertex);
                polygon.AddVertex(e.EndVertex);
                _visitedDict[e] = true;
                while ((e = GetNextEdge(e, btype)) != null)
                {
                    polygon.AddVertex(e.EndVertex);
                    _visitedDict[e] = true;
                }

                polygon.CleanPolygon(1.0E-12);
                if (polygon.Edges.Count > 2) list.Add(polygon);
            }

            return list;
        }

        /// <summary>
        /// Each access recomputes the result. The tables stay as the constructor built them, except
        /// that edges picked by GetNextEdge keep the direction it gave them.
        /// </summary>
        public List<Polygon> Union => GetBooleanResult(BooleanType.Union);

        public List<Polygon> Intersection => GetBooleanResult(BooleanType.Intersection);
        public List<Polygon> AminusB => GetBooleanResult(BooleanType.AminusB);
        public List<Polygon> BminusA => GetBooleanResult(BooleanType.BminusA);

        /// <summary>
        /// Returns the first unvisited edge, in dictionary enumeration order, that carries one of
        /// the operation's first two labels. It returns null when none remains, which ends
        /// GetBooleanResult.
        /// </summary>
        private Edge GetStartEdge(BooleanType btype)
        {
            foreach (var edge in _edgeDict.Keys)
                if (!_visitedDict[edge])
                    if (_edgeDict[edge] == _preferedEdges[btype][0] ||
                        _edgeDict[edge] == _preferedEdges[btype][1])
                        return edge;
            return null;
        }

        /// <summary>
        /// A candidate edge is reversed in place so that it starts where prev ends; this changes
        /// the edge stored in every dictionary. Candidates not chosen are turned back.
        /// </summary>
        private Edge GetNextEdge(Edge prev, BooleanType btype)
        {
            var nextEdges = new List<Edge>();
            var reversed = new List<Edge>();
            // A candidate touches prev's end point, is unused, is not prev run backwards along the
            // same segment, and carries any of the operation's three labels.
            foreach (var edge in _connectionDict[prev.EndVertex.Coor])
                if (!_visitedDict[edge])
                    if (!edge.IsReverseOf(prev))
                        if (_edgeDict[edge] == _preferedEdges[btype][0] || _edgeDict[edge] == _preferedEdges[btype][1] ||
                            _edgeDict[edge] == _preferedEdges[btype][2])
                        {
                            // An edge listed at this point that doesn't start here must end here,
                            // so it is reversed to continue the walk; e.g. with prev ending at
                            // (1,0), a candidate (1,1)→(1,0) becomes (1,0)→(1,1).
                            if (edge.StartVertex.Coor != prev.EndVertex.Coor)
                            {
                                edge.Reverse();
                                reversed.Add(edge);
                            }

                            nextEdges.Add(edge);
                        }

            // At a dead end, GetBooleanResult closes the current polygon.
            if (nextEdges.Count == 0)
                return null;
            if (nextEdges.Count == 1)
                return nextEdges[0];
            // At a branch, the candidate with the smallest angle to prev's direction is chosen
            // after wrapping the angle into −180..180; e.g. 270 becomes −90 and wins over 90.
            var smallestAngle = double.MaxValue;
            Edge e = null;
            var v1 = prev.Line.Direction.Normalize();
            foreach (var ed in nextEdges)
            {
                var v2 = ed.Line.Direction.Normalize();
                var angle = v1.AngleWith(v2);
                if (angle > 180)
                    angle -= 360;
                if (angle < -180)
                    angle += 360;
                if (!(angle < smallestAngle))
                    continue;

                smallestAngle = angle;
                e = ed;
            }

            foreach (var ed in reversed)
                if (ed != e)
                    ed.Reverse();
            return e;
        }

        /// <summary>
        /// Selects the row of _preferedEdges that a traversal uses.
        /// </summary>
        private enum BooleanType
        {
            Union,
            Intersection,
            AminusB,
            BminusA
        }

        /// <summary>
        /// Labels from the midpoint test; Ignore is only returned by the debug lookup.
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
