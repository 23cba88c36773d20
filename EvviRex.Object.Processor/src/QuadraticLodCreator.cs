/*
 * Produces a reduced LOD on the same ObjectModel. GetLod replaces toLod with a copy of fromLod,
 * builds a QemEdgeList over that copy, and Simplify collapses the cheapest edge until the triangle
 * goal or another stop is reached. Each collapse is applied first to the model parts, then to the
 * edge list, so geometry and edge data move together. The public settings clamp their inputs and
 * are copied into a QemSettings when the edge list is built. Progress is reported from 0 to 1.
 */
using System;
using System.Linq;
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using System.ComponentModel;

namespace EvviRex.Object.Processor
{
	public class QuadraticLodCreator : LodCreator
	{
		private ObjectModel _object;
		private QemEdgeList _edgeList;
		private double _maxError;

		private void InitializeEdgeList(int baseLod)
		{
			// A snapshot of the properties; changing them after this does not affect a running
			// simplification.
			var settings = new QemSettings
			{
				ConsiderAverageVertex = ConsiderAverageVertex,
				ConsiderOptimalVertex = ConsiderOptimalVertex,
				ConsiderStartVertex = ConsiderStartVertex,
				ConsiderEndVertex = ConsiderEndVertex,
				GroundClampWeight = GroundClampWeight,
				OpenEdgeWeight = OpenEdgeWeight,
				MaterialBoundaryWeight = MaterialBoundaryWeight,
				TextureMappingDiscontinuityWeight = TextureMappingDiscontinuityWeight
			};
			_edgeList = new QemEdgeList(settings);
			_edgeList.InitializeObject(_object, baseLod);
		}

		#region Settings
		[Description("The target amount of triangles (as percentage)")]
		[DisplayName("Triangle target")]
		[Browsable(true)]
		public int TriangleTarget
		{
			get => _triangleTarget;
			// Clamped to 0 to 100, so 150 becomes 100 and -5 becomes 0.
			set => _triangleTarget = Math.Max(Math.Min(value, 100), 0);
		}

		[Description("Consider the average vertex of an edge when selecting the collapse position.")]
		[DisplayName("Consider average vertex")]
		[Category("Edge collapse")]
		[Browsable(true)]
		public bool ConsiderAverageVertex { get; set; } = true;

		[Description("Consider the optimal vertex of an edge when selecting the collapse position.")]
		[DisplayName("Consider optimal vertex")]
		[Category("Edge collapse")]
		[Browsable(true)]
		public bool ConsiderOptimalVertex { get; set; } = true;

		[Description("Consider the start vertex of an edge when selecting the collapse position.")]
		[DisplayName("Consider start vertex")]
		[Category("Edge collapse")]
		[Browsable(true)]
		public bool ConsiderStartVertex { get; set; } = true;

		[Description("Consider the end vertex of an edge when selecting the collapse position.")]
		[DisplayName("Consider end vertex")]
		[Category("Edge collapse")]
		[Browsable(true)]
		public bool ConsiderEndVertex { get; set; } = true;

		[Description("The additional weight assigned to vertices that are on the boundary between different materials, to ensure that this boundary is preserved.")]
		[DisplayName("Preserve material weight")]
		[Browsable(true)]
		public double MaterialBoundaryWeight
		{
			get => _materialBoundaryWeight;
			// Clamped to 0 to 1000; the other weight properties below use the same range.
			set => _materialBoundaryWeight = Math.Max(Math.Min(value, 1000), 0);
		}

		[Description("The additional weight to add to vertices that are on or below the ground. Specify zero to assign no additional ground clamping weight,")]
		[DisplayName("Ground clamp weight")]
		[Browsable(true)]
		public double GroundClampWeight
		{
			get => _groundClampWeight;
			set => _groundClampWeight = Math.Max(Math.Min(value, 1000), 0);
		}

		[Description("The additional weight to add to open edges. Specify zero to not assign an additional weight to open edges.")]
		[DisplayName("Open edge weight")]
		[Browsable(true)]
		public double OpenEdgeWeight
		{
			get => _openEdgeWeight;
			set => _openEdgeWeight = Math.Max(Math.Min(value, 1000), 0);
		}

		[Description("The additional weight to add to edges that have a texture mapping discontinuity. Specify zero to not assign an additional weight to such edges.")]
		[DisplayName("Texture mapping discontinuity weight")]
		[Browsable(true)]
		public double TextureMappingDiscontinuityWeight
		{
			get => _textureMappingDiscontinuityWeight;
			set => _textureMappingDiscontinuityWeight = Math.Max(Math.Min(value, 1000), 0);
		}

		[Description("When a maximum error is specified only edges with an error below this threshold value are collapsed. Specify zero to not apply a maximum error value.")]
		[DisplayName("Max error value")]
		[Browsable(true)]
		public double MaxError
		{
			get => _maxError;
			// Negative values become 0, which turns the error limit off.
			set => _maxError = value < 0 ? 0 : value;
		}

		#endregion

		private void PrepareObject(int fromLod, int toLod)
		{
			// Removing toLod first means a rerun replaces the LOD instead of adding to it.
			_object.RemoveLod(toLod);
			_object.CloneLod(fromLod, toLod);
			_object.CleanUp(true);
		}

		public QuadraticLodCreator() : base("Quadratic based error")
		{
		}

		private int _triangleTarget = 50;
		private double _materialBoundaryWeight = 5;
		private double _groundClampWeight = 10;
		private double _openEdgeWeight = 10;
		private double _textureMappingDiscontinuityWeight = 1;

		public override ObjectModel GetLod(ObjectModel obj, int fromLod, int toLod)
		{
			// Returns null and changes nothing when both LODs are the same; otherwise it returns
			// obj itself.
			if (fromLod == toLod)
				return null;
			RaiseProgressEvent(0, 0);
			_object = obj;
			PrepareObject(fromLod, toLod);

			// Only the copied LOD is simplified, so fromLod stays intact.
			InitializeEdgeList(toLod);
			Simplify(toLod);
			_object.CleanUp(true);

			RaiseProgressEvent(1, 0);
			return _object;
		}

		private void CollapseVertexObjectModel(QemEdge edge, int toLod)
		{
			Vector3D from0 = edge.StartVertex;
			Vector3D from1 = edge.EndVertex;
			Vector3D to = edge.OptimalVertex;
			// Collapse vertex that must be collapsed.
			foreach (var p in _object.ModelPartList.Where(p => p.Lod == toLod))
			{
				// Every part of the target LOD merges both old positions into the edge's optimal
				// vertex and updates its texture coordinates.
				p.CollapseEdgeUpdateTextureCoordinates(from0, from1, to);
			}
		}

		private void Simplify(int toLod)
		{
			int triangleCountBase = _edgeList.TriangleCount;
			// With a base of 1000 triangles and a target of 50, the loop runs while the count is
			// above 500.
			while (_edgeList.TriangleCount > TriangleTarget / 100.0 * triangleCountBase)
			{
				if (_edgeList.EdgeCount == 0)
					break;
				var e = _edgeList.NextEdge;
				// At 750 triangles of 1000 with target 50, this gives 250 / 500 = 0.5. A target of
				// 100 never enters the loop, so there is no division by zero.
				double percentage = (triangleCountBase - _edgeList.TriangleCount) / ((double)triangleCountBase * (1 - TriangleTarget / 100.0));
				RaiseProgressEvent(percentage, 50);
				// NextEdge has the lowest error, so once it exceeds the limit the loop ends.
				if (MaxError > 0 && e.Error > MaxError)
					break;
				CollapseVertexObjectModel(e, toLod);
				_edgeList.CollapseEdge(e);
			}
		}
	}
}
