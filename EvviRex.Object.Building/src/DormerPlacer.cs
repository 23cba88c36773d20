/*
 * Places a dormer beside the longest roof peak edge found by SkeletonCalculator; flat roofs and
 * roofs without such an edge give null. The dormer takes the given roof type and the edge
 * direction, which is flipped half the time at random.
 */
using EvviRex.Geometry;
using EvviRex.Utils;

namespace EvviRex.Object.Building;

public class DormerPlacer
{
    private BuildingPolygon _polygon;

    public Dormer PlaceDormer(BuildingPolygon polygon, DormerRoofType roofType)
    {
        if (polygon.RoofType == RoofType.Flat)
        {
            return null;
        }

        _polygon = polygon;

        return PlaceSlopedRoofDormer(roofType);
    }

    private Dormer PlaceSlopedRoofDormer(DormerRoofType roofType)
    {
        var skeleton = new SkeletonCalculator();
        var edge = skeleton.GetLongestRoofPeakEdge(_polygon, 6.0, 4.0);
        if (edge == null)
        {
            return null;
        }

        var dormer = new Dormer()
        {
            Direction = edge.Line.NormalizedDirection,
            RoofType = roofType,
        };

        if (RandomHelper.Instance.NextDouble() < 0.5)
        {
            dormer.Direction.Flip();
        }

        // The center slides along the edge by up to half of (length − 5) either way, so a 9-long
        // edge allows ±2. It is then set 1.5 to 2.5 off the edge along the perpendicular.
        var allowedDeviation = edge.Line.Length - 5;
        dormer.CenterPosition = 0.5 * (edge.StartVertex.Coor + edge.EndVertex.Coor)
                                + (RandomHelper.Instance.NextDouble() - 0.5) * allowedDeviation * dormer.Direction
                                + (1.5 + RandomHelper.Instance.NextDouble()) * dormer.PerpendicularDirection;

        return dormer;
    }
}
