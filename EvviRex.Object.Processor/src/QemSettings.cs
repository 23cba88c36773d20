/*
 * Options handed to QemEdgeList and each QemEdge. A weight of zero skips that penalty; the
 * Consider switches are passed on to the edges.
 */
namespace EvviRex.Object.Processor
{
	public class QemSettings
	{
		public bool ConsiderAverageVertex { get; set; } = true;
		public bool ConsiderOptimalVertex { get; set; } = true;
		public bool ConsiderStartVertex { get; set; } = true;
		public bool ConsiderEndVertex { get; set; } = true;
		public double GroundClampWeight { get; set; }
		public double OpenEdgeWeight { get; set; }
		public double MaterialBoundaryWeight { get; set; }
		public double TextureMappingDiscontinuityWeight { get; set; }

		public QemSettings()
		{
		}
	}
}
