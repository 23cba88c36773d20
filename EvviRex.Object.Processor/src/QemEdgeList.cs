/*
 * Builds per-position quadric error matrices and the set of unique edges for one LOD, then
 * collapses edges one at a time while keeping those matrices, a position-to-edges index and the
 * triangle count in step. InitializeObject must run first. It sums each triangle's Q into its
 * three corner positions and adds ground clamping. It creates every edge with Q equal to the sum
 * of its endpoint quadrics, adds the penalty quadrics, and finally computes all edge errors.
 * Callers then repeatedly take NextEdge and pass it to CollapseEdge, which merges both endpoints
 * into the edge's OptimalVertex. Vertices are identified by their Vector3D coordinates, not by
 * indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRex.Geometry;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor
{
	public class QemEdgeList
	{
		private readonly QemSettings _qemSettings;
		/// <summary>
		/// Accumulated quadric per position. A collapse adds an entry for a new position, but
		/// entries for positions that were merged away are left in place.
		/// </summary>
		private Dictionary<Vector3D, Matrix> _quadraticList;
		/// <summary>
		/// For each position, the edges touching it. It is used to push penalties into neighbouring
		/// edges and to relink those edges when a vertex moves.
		/// </summary>
		private Dictionary<Vector3D, List<QemEdge>> _vertexEdgeDict;
		/// <summary>
		/// Unique edges. FindOrCreateEdge looks them up with a freshly built QemEdge, so triangles
		/// sharing two positions share one edge.
		/// </summary>
		private QemEdgeCachedList _edges;
		/// <summary>
		/// Reads the minimum-error edge without removing it; CollapseEdge does the removal.
		/// </summary>
		public QemEdge NextEdge => _edges.GetMinErrorEdge();
		public int EdgeCount => _edges.Count;
		/// <summary>
		/// Raised once per triangle in FillEdgeList and lowered by each collapsed edge's triangle
		/// count.
		/// </summary>
		public int TriangleCount { get; private set; }

		public QemEdgeList(QemSettings settings)
		{
			_qemSettings = settings;
		}

		/// <summary>
		/// The order is required. FindOrCreateEdge reads both endpoint quadrics, so they must exist
		/// first. The penalties need the edges and the vertex index. Errors come last so they
		/// include every penalty.
		/// </summary>
		public void InitializeObject(ObjectModel objectModel, int lod)
		{
			FillQuadraticList(objectModel, lod);
			FillEdgeList(objectModel, lod);
			AddAdditionalPenalties();
			CalculateErrors();
		}

		private void CalculateErrors()
		{
			foreach (QemEdge edge in _edges)
				edge.CalculateError();
		}

		private void AddAdditionalPenalties()
		{
			AddPenaltyToOpenEdges();
			AddPenaltyForMaterialBoundary();
		}

		private void AddPenaltyToOpenEdges()
		{
			// A weight of zero skips this penalty entirely.
			if (_qemSettings.OpenEdgeWeight == 0)
				return;
			foreach (QemEdge edge in _edges)
			{
				// An edge counts as open when it has one triangle, or when its two triangles are
				// both double sided.
				if (edge.NumberOfTriangles == 1 || edge.HasTwoDoubleSidedTriangles())
				{
					var q = edge.GetPerpendicularPenaltyQ(_qemSettings.OpenEdgeWeight);
					_quadraticList[edge.StartVertex] += q;
					_quadraticList[edge.EndVertex] += q;
					// The penalty goes into the endpoint quadrics for edges built later, and also
					// into every existing edge at each endpoint, because their Q was already set.
					// The penalised edge touches both endpoints, so it receives q twice, matching
					// Q = Qstart + Qend.
					AddPenaltyToVertex(edge.StartVertex, q);
					AddPenaltyToVertex(edge.EndVertex, q);
				}
			}
		}

		private void AddPenaltyForMaterialBoundary()
		{
			if (_qemSettings.MaterialBoundaryWeight == 0)
				return;
			foreach (QemEdge edge in _edges)
			{
				// These are edges whose triangles carry more than one material.
				if (edge.NumberOfMaterials > 1)
				{
					var q = edge.GetPerpendicularPenaltyQ(_qemSettings.MaterialBoundaryWeight);
					_quadraticList[edge.StartVertex] += q;
					_quadraticList[edge.EndVertex] += q;
					AddPenaltyToVertex(edge.StartVertex, q);
					AddPenaltyToVertex(edge.EndVertex, q);
				}
			}
		}

		private void AddPenaltyToVertex(Vector3D vertex, Matrix openEdgeQ)
		{
			// Add the Q Matrix of the open edge to all other edges connected to corner of this edge.
			foreach (QemEdge e in _vertexEdgeDict[vertex])
				e.AddQ(openEdgeQ);
		}

		#region Initialization stuff
		private void FillQuadraticList(ObjectModel objectModel, int baseLod)
		{
			// Starts empty, so running InitializeObject again rebuilds the quadrics instead of
			// adding to them.
			_quadraticList = new Dictionary<Vector3D, Matrix>();
			foreach (var p in objectModel.ModelPartList.Where(p => p.Lod == baseLod))
			{
				GenerateQuadraticModelPart(p);
			}
			// Ground clamping runs after all triangle quadrics exist, so it reaches every position
			// of the LOD.
			AddGroundClampingPenalty();
		}

		private void AddGroundClampingPenalty()
		{
			if (_qemSettings.GroundClampWeight == 0)
				return;
			Matrix penalty = new Matrix(4, 4);
			// Only the z·z entry is set, so in the usual vᵀQv form the cost is weight times z
			// squared. For example, weight 10 at z = -0.3 adds 0.9.
			penalty.Data[2, 2] = _qemSettings.GroundClampWeight;
			// The keys are copied to a list so the dictionary can be written inside the loop. Only
			// positions on or below z = 0 are selected.
			foreach (var v in _quadraticList.Keys
				.ToList()
				.Where(v => v.Z <= 0))
			{
				_quadraticList[v] += penalty;
			}
		}

		private void GenerateQuadraticTriangle(Triangle t)
		{
			Matrix q = QemEdge.GetQMatrix(t);
			foreach (var vertex in t.Vertices)
			{
				// The first triangle at a position stores its Q; later triangles add to it,
				// including triangles from other parts.
				if (!_quadraticList.TryAdd(vertex.Coor, q))
					_quadraticList[vertex.Coor] += q;
			}
		}

		private void GenerateQuadraticModelPart(ModelPart p)
		{
			for (int i = 0; i < p.NumberOfTriangles; i++)
			{
				Triangle t = p.GetTriangle(i);
				GenerateQuadraticTriangle(t);
			}
		}

		private QemEdge FindOrCreateEdge(Vector3D v0, Vector3D v1)
		{
			// The new edge is only kept when no equal edge exists. A new edge takes Q from both
			// endpoint quadrics, so both positions must already have an entry.
			QemEdge reference = new QemEdge(v0, v1, _qemSettings);
			if (!_edges.TryGetValue(reference, out QemEdge edge))
			{
				edge = reference;
				edge.SetQ(_quadraticList[edge.StartVertex] + _quadraticList[edge.EndVertex]);
				_edges.Add(edge);
			}
			return edge;
		}

		private void AddEdgeToVertexEdgeDict(QemEdge edge, Vector3D vertex)
		{
			if (!_vertexEdgeDict.ContainsKey(vertex))
				_vertexEdgeDict.Add(vertex.Clone(), new List<QemEdge>());
			// Guards against listing the same edge twice when several triangles share it.
			if (!_vertexEdgeDict[vertex].Contains(edge))
				_vertexEdgeDict[vertex].Add(edge);
		}

		private void AddEdgeToVertexEdgeDict(QemEdge edge)
		{
			AddEdgeToVertexEdgeDict(edge, edge.StartVertex);
			AddEdgeToVertexEdgeDict(edge, edge.EndVertex);
		}

		private void FillEdgeList(ObjectModel objectModel, int lod)
		{
			_edges = new QemEdgeCachedList();
			_vertexEdgeDict = new Dictionary<Vector3D, List<QemEdge>>();
			foreach (ModelPart p in objectModel.ModelPartList.Where(p => p.Lod == lod))
			{
				// Positions mapped to this part's vertex indices, used by the texture
				// discontinuity test.
				var vertexIndices = p.GetVertexIndicesDict();
				for (int i = 0; i < p.NumberOfTriangles; i++)
				{
					// Every triangle is counted, including triangles whose edges are shared with
					// others.
					TriangleCount++;
					var triangle = p.GetTriangle(i);
					var v0 = triangle.Vertices[0].Coor;
					var v1 = triangle.Vertices[1].Coor;
					var v2 = triangle.Vertices[2].Coor;
					QemEdge[] edges = [FindOrCreateEdge(v0, v1), FindOrCreateEdge(v1, v2), FindOrCreateEdge(v2, v0)];
					
					// Fill the vertex edge dict for easier collapse later on.
					foreach (QemEdge edge in edges)
					{
						edge.AddTriangle(triangle, p.Material);
						AddEdgeToVertexEdgeDict(edge);
						AddTextureMappingDiscontinuityPenalty(p, edge, vertexIndices);	// This must be done after counting triangle per edge, but before collapsing.
					}
				}
			}
		}

		/// <summary>
		/// Runs once for each triangle that uses the edge, so an edge shared by two triangles of a
		/// matching part is tested, and may be penalised, each time.
		/// </summary>
		private void AddTextureMappingDiscontinuityPenalty(ModelPart p, QemEdge edge, Dictionary<Vector3D, List<uint>> vertexIndices)
		{
			if (_qemSettings.TextureMappingDiscontinuityWeight == 0)
				return;
			// Both endpoints must show a discontinuity. The lookups assume each endpoint position
			// is in this part's index dictionary.
			if (p.HasTextureMappingDiscontinuity(vertexIndices[edge.StartVertex]) && p.HasTextureMappingDiscontinuity(vertexIndices[edge.EndVertex]))
			{
				var q = edge.GetPerpendicularPenaltyQ(_qemSettings.TextureMappingDiscontinuityWeight);
				_quadraticList[edge.StartVertex] += q;
				_quadraticList[edge.EndVertex] += q;
				AddPenaltyToVertex(edge.StartVertex, q);
				AddPenaltyToVertex(edge.EndVertex, q);
			}
		}
		#endregion
		#region Edge collapse stuff methods
		private void RemoveEdge(QemEdge edge)
		{
			// Vertex entries stay in the index even when their edge lists become empty.
			_edges.Remove(edge);
			_vertexEdgeDict[edge.StartVertex].Remove(edge);
			_vertexEdgeDict[edge.EndVertex].Remove(edge);
		}

		public void CollapseEdge(QemEdge edge)
		{
			// Removed first so that CollapseVertex does not relink the collapsed edge itself.
			RemoveEdge(edge);

			var oldVertex0 = edge.StartVertex;
			var oldVertex1 = edge.EndVertex;
			var newVertex = edge.OptimalVertex;

			// The merged quadric must be in place before CollapseVertex, which rebuilds the Q of
			// relinked edges from it.
			UpdateQuadraticList(newVertex, oldVertex0, oldVertex1);
			CollapseVertex(oldVertex0, newVertex, edge);
			CollapseVertex(oldVertex1, newVertex, edge);
			// Each triangle on the collapsed edge degenerates; an interior edge with 2 triangles
			// lowers the count by 2.
			TriangleCount -= edge.NumberOfTriangles;
		}

		private void UpdateQuadraticList(Vector3D newVertex, Vector3D oldVertex0, Vector3D oldVertex1)
		{
			// If the new position equals one endpoint, only the other endpoint's quadric is added.
			// If it matches some other existing position, both are added onto it. Otherwise a new
			// entry holds their sum.
			if (_quadraticList.ContainsKey(newVertex))
			{
				if (oldVertex0 == newVertex)
					_quadraticList[newVertex] += _quadraticList[oldVertex1];
				else if (oldVertex1 == newVertex)
					_quadraticList[newVertex] += _quadraticList[oldVertex0];
				else
					_quadraticList[newVertex] += _quadraticList[oldVertex0] + _quadraticList[oldVertex1];
			}
			else
			{
				_quadraticList.Add(newVertex, _quadraticList[oldVertex0] + _quadraticList[oldVertex1]);
			}
		}

		private void CollapseVertex(Vector3D from, Vector3D to, QemEdge collapsedEdge)
		{
			// Walks backwards because RemoveEdge deletes from this same list during the loop.
			for (int edgeIndex = _vertexEdgeDict[from].Count - 1; edgeIndex >= 0; edgeIndex--)
			{
				var edge = _vertexEdgeDict[from][edgeIndex];
				if (from == to)
				{
					// This edge connects 2 triangles on its own, we should only remove these triangles.
					edge.RemoveTriangles(collapsedEdge);
				}
				else
				{
					RemoveEdge(edge);
					// The edge is moved to the new position and then merged with any existing edge
					// between the same two positions. It inherits the triangles not on the
					// collapsed edge, and its Q and error are rebuilt.
					edge.UpdateVertex(from, to.Clone());
					var otherEdge = FindOrCreateEdge(edge.StartVertex, edge.EndVertex);	// To find a possibly existing edge.
					AddEdgeToVertexEdgeDict(otherEdge);
					otherEdge.AddTriangles(edge, collapsedEdge);
					otherEdge.SetQ(_quadraticList[otherEdge.StartVertex] + _quadraticList[otherEdge.EndVertex]);
					// All collapsed edges between the 2 vertices must be known and removed from our list. Otherwise the collapse stops sometimes
					// Because edges are removed while still there.
					otherEdge.CalculateError();
				}
			}
			// The old position's list is empty by now; it is kept only when the vertex did not
			// move.
			if (from != to)
				_vertexEdgeDict.Remove(from);
		}
		#endregion
	}
}
