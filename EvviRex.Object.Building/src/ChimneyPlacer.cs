using EvviRex.Geometry;
using EvviRex.Utils;

namespace EvviRex.Object.Building;

public class ChimneyPlacer
{
    private BuildingPolygon _polygon;

    private const int MaxSampleAttempts = 1000;

    /// <summary>
    /// Returns null when a sloped roof has no usable peak edge, or when no chimney position is
    /// found inside the shrunk footprint of a flat roof.
    /// </summary>
    public Chimney PlaceChimney(BuildingPolygon polygon)
    {
        _polygon = polygon;

        return polygon.RoofType == RoofType.Flat
            ? PlaceFlatRoofChimney()
            : PlaceSlopedRoofChimney();
    }

    private Chimney PlaceFlatRoofChimney()
    {
        var chimney = new Chimney();

        var longestEdge = _polygon.GetLongestEdge();
        // The chimney is aligned with the longest footprint edge.
        chimney.Direction = longestEdge.Line.NormalizedDirection;

        // Shrinking by 1.0 keeps the chimney centre at least about one unit from the outline.
        var shrunkPolygon = new BufferPolygon().AddBuffer(_polygon, -1.0);
        var box = shrunkPolygon.GetBoundingBox();

        Vector3D pos;
        var attempts = 0;
        // Rejection sampling in the bounding box; gives up if no interior point of the shrunk
        // polygon is found.
        do
        {
            if (attempts++ >= MaxSampleAttempts)
            {
                return null;
            }

            var x = box.Min.X + RandomHelper.Instance.NextDouble() * box.Size.X;
            var y = box.Min.Y + RandomHelper.Instance.NextDouble() * box.Size.Y;
            pos = new Vector3D(x, y, 0);
        }
        while (shrunkPolygon.IsInside(pos) != InsidePolygon.Inside);

        chimney.CenterPosition = pos;

        return chimney;
    }

    private Chimney PlaceSlopedRoofChimney()
    {
        var skeleton = new SkeletonCalculator();

        // Null when the skeleton has no roof peak edge to place the chimney on.
        var edge = skeleton.GetLongestRoofPeakEdge(_polygon);
        if (edge == null)
        {
            return null;
        }

        var chimney = new Chimney()
        {
            Direction = edge.Line.NormalizedDirection,
        };

        // Random point along the peak edge plus up to one unit either side of it, perpendicular to
        // the edge.
        chimney.CenterPosition =
            edge.StartVertex.Coor + RandomHelper.Instance.NextDouble() * edge.Line.Direction + (2 * RandomHelper.Instance.NextDouble() - 1) * chimney.PerpendicularDirection;

        return chimney;
    }
}
