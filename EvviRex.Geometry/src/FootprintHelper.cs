/*
 * Builds polygon outlines in the XY plane, every vertex with zero Z, from a FootprintType value.
 * GenerateFootprint starts an empty Polygon, appends vertices in a fixed order for the chosen case
 * and returns it. The six circle cases delegate to AddCircle, which appends evenly spaced points
 * on a radius-10 circle around the origin. The other cases use literal coordinates, mostly
 * integers around the origin, and differ in outline, vertex count and winding order, so choosing a
 * type also chooses whether the ring runs clockwise or counterclockwise. Any value without a case
 * throws.
 */
using System;

namespace EvviRex.Geometry
{
    public static class FootprintHelper
    {
        /// <summary>
        /// Winding terms in the comments below take X to the right and Y up. Each case lists every
        /// corner once and never repeats the first vertex at the end.
        /// </summary>
        public static Polygon GenerateFootprint(FootprintType footprintType)
        {
            // Each case fills this instance in place; only RectangleRotated reassigns it, to the
            // value Rotate returns.
            var footprint = new Polygon();
            switch (footprintType)
            {
                // The circle cases differ only in vertex count: 4 gives a diamond with corners on
                // the axes at distance 10, and 16 gives a closer approximation of the circle.
                case FootprintType.Circle4:
                    {
                        AddCircle(footprint, 4);
                        break;
                    }
                case FootprintType.Circle6:
                    {
                        AddCircle(footprint, 6);
                        break;
                    }
                case FootprintType.Circle8:
                    {
                        AddCircle(footprint, 8);
                        break;
                    }
                case FootprintType.Circle10:
                    {
                        AddCircle(footprint, 10);
                        break;
                    }
                case FootprintType.Circle12:
                    {
                        AddCircle(footprint, 12);
                        break;
                    }
                case FootprintType.Circle16:
                    {
                        AddCircle(footprint, 16);
                        break;
                    }
                // A 20 by 8 rectangle traced counterclockwise, running along the bottom edge left
                // to right and then up the right side.
                case FootprintType.RectangleCCW:
                    {
                        footprint.AddVertex(new Vertex(-10, -4, 0));
                        footprint.AddVertex(new Vertex(10, -4, 0));
                        footprint.AddVertex(new Vertex(10, 4, 0));
                        footprint.AddVertex(new Vertex(-10, 4, 0));
                        break;
                    }
                // Same corners as RectangleCCW listed in the opposite, clockwise order, starting
                // up the left side.
                case FootprintType.RectangleCW:
                    {
                        footprint.AddVertex(new Vertex(-10, -4, 0));
                        footprint.AddVertex(new Vertex(-10, 4, 0));
                        footprint.AddVertex(new Vertex(10, 4, 0));
                        footprint.AddVertex(new Vertex(10, -4, 0));
                        break;
                    }
                // A 10 by 6 rectangle in clockwise order; RectangleNarrow below has the same
                // corners in counterclockwise order.
                case FootprintType.SmallRectangle:
                    {
                        footprint.AddVertex(new Vertex(-5, -3, 0));
                        footprint.AddVertex(new Vertex(-5, 3, 0));
                        footprint.AddVertex(new Vertex(5, 3, 0));
                        footprint.AddVertex(new Vertex(5, -3, 0));
                        break;
                    }
                // A 6 by 4 rectangle traced counterclockwise, with a fifth vertex at (0, 2) on the
                // straight top edge between (3, 2) and the start (-3, 2). That vertex adds a
                // collinear point rather than a corner.
                case FootprintType.SmallRectangleExtraVertex:
                    {
                        footprint.AddVertex(new Vertex(-3, 2, 0));
                        footprint.AddVertex(new Vertex(-3, -2, 0));
                        footprint.AddVertex(new Vertex(3, -2, 0));
                        footprint.AddVertex(new Vertex(3, 2, 0));
                        footprint.AddVertex(new Vertex(0, 2, 0));
                        break;
                    }
                // The RectangleCCW outline with its bottom edge split at x = -5, 0 and 5 into four
                // collinear 5-unit segments, giving seven vertices in all.
                case FootprintType.Rectangle4Segment:
                    {
                        footprint.AddVertex(new Vertex(-10, -4, 0));
                        footprint.AddVertex(new Vertex(-5, -4, 0));
                        footprint.AddVertex(new Vertex(0, -4, 0));
                        footprint.AddVertex(new Vertex(5, -4, 0));
                        footprint.AddVertex(new Vertex(10, -4, 0));
                        footprint.AddVertex(new Vertex(10, 4, 0));
                        footprint.AddVertex(new Vertex(-10, 4, 0));
                        break;
                    }
                // A plus-shaped outline of 12 vertices traced clockwise, starting at the lower
                // left of the left arm. Each arm is 8 wide and reaches 10 from the origin, with
                // reentrant corners at (±4, ±4).
                case FootprintType.Cross:
                    {
                        footprint.AddVertex(new Vertex(-10, -4, 0));
                        footprint.AddVertex(new Vertex(-10, 4, 0));
                        footprint.AddVertex(new Vertex(-4, 4, 0));
                        footprint.AddVertex(new Vertex(-4, 10, 0));
                        footprint.AddVertex(new Vertex(4, 10, 0));
                        footprint.AddVertex(new Vertex(4, 4, 0));
                        footprint.AddVertex(new Vertex(10, 4, 0));
                        footprint.AddVertex(new Vertex(10, -4, 0));
                        footprint.AddVertex(new Vertex(4, -4, 0));
                        footprint.AddVertex(new Vertex(4, -10, 0));
                        footprint.AddVertex(new Vertex(-4, -10, 0));
                        footprint.AddVertex(new Vertex(-4, -4, 0));
                        break;
                    }
                // A 20 by 20 square traced clockwise.
                case FootprintType.Square:
                    {
                        footprint.AddVertex(new Vertex(-10, -10, 0));
                        footprint.AddVertex(new Vertex(-10, 10, 0));
                        footprint.AddVertex(new Vertex(10, 10, 0));
                        footprint.AddVertex(new Vertex(10, -10, 0));
                        break;
                    }
                // A clockwise L made of a 20 by 8 bar from y -4 to 4 plus an 8-wide tab from x -10
                // to -2 that rises to y 8 on the left. (-2, 4) is its one reflex corner.
                case FootprintType.LShape:
                    {
                        footprint.AddVertex(new Vertex(-10, -4, 0));
                        footprint.AddVertex(new Vertex(-10, 8, 0));
                        footprint.AddVertex(new Vertex(-2, 8, 0));
                        footprint.AddVertex(new Vertex(-2, 4, 0));
                        footprint.AddVertex(new Vertex(10, 4, 0));
                        footprint.AddVertex(new Vertex(10, -4, 0));
                        break;
                    }
                // A mirror of LShape about the Y axis, with the tab from x 2 to 10 on the right,
                // traced counterclockwise. Both the shape and the winding differ from LShape.
                case FootprintType.LShapeFlipped:
                    {
                        footprint.AddVertex(new Vertex(-10, 4, 0));
                        footprint.AddVertex(new Vertex(-10, -4, 0));
                        footprint.AddVertex(new Vertex(10, -4, 0));
                        footprint.AddVertex(new Vertex(10, 8, 0));
                        footprint.AddVertex(new Vertex(2, 8, 0));
                        footprint.AddVertex(new Vertex(2, 4, 0));
                        break;
                    }
                // A 40 by 8 rectangle traced clockwise.
                case FootprintType.RectangleLong:
                    {
                        footprint.AddVertex(new Vertex(-20, -4, 0));
                        footprint.AddVertex(new Vertex(-20, 4, 0));
                        footprint.AddVertex(new Vertex(20, 4, 0));
                        footprint.AddVertex(new Vertex(20, -4, 0));
                        break;
                    }
                // Builds the clockwise 20 by 8 rectangle and then reassigns footprint to the
                // polygon that Rotate(40) returns. The case therefore returns that result, not the
                // vertices added here.
                case FootprintType.RectangleRotated:
                    {
                        footprint.AddVertex(new Vertex(-10, -4, 0));
                        footprint.AddVertex(new Vertex(-10, 4, 0));
                        footprint.AddVertex(new Vertex(10, 4, 0));
                        footprint.AddVertex(new Vertex(10, -4, 0));
                        footprint = footprint.Rotate(40);
                        break;
                    }
                // An 80 by 8 rectangle traced clockwise.
                case FootprintType.RectangleExtraLong:
                    {
                        footprint.AddVertex(new Vertex(-40, -4, 0));
                        footprint.AddVertex(new Vertex(-40, 4, 0));
                        footprint.AddVertex(new Vertex(40, 4, 0));
                        footprint.AddVertex(new Vertex(40, -4, 0));
                        break;
                    }
                // A fixed four-vertex outline with non-integer coordinates. The first and third
                // vertices are exact negations of each other, and the second and fourth differ
                // from negations only in the last digits of Y, so the shape is almost
                // point-symmetric about the origin.
                case FootprintType.RealDataRectangle1:
                    {
                        footprint.AddVertex(new Vertex(4.7430105256328, 2.94495972184907, 0));
                        footprint.AddVertex(new Vertex(2.48028990777783, 5.05644027797738, 0));
                        footprint.AddVertex(new Vertex(-4.7430105256328, -2.94495972184907, 0));
                        footprint.AddVertex(new Vertex(-2.48028990777783, -5.05644027727046, 0));
                        break;
                    }
                // Shows the same near point symmetry as RealDataRectangle1, but here the first and
                // third vertices also differ slightly in X.
                case FootprintType.RealDataRectangle2:
                    {
                        footprint.AddVertex(new Vertex(7.35370759207405, 5.05644027868429, 0));
                        footprint.AddVertex(new Vertex(3.8726625783169, 8.05696527853085, 0));
                        footprint.AddVertex(new Vertex(-7.35370759318122, -5.05644027727046, 0));
                        footprint.AddVertex(new Vertex(-3.8726625783169, -8.05696527711702, 0));
                        break;
                    }
                // LShape with the tab narrowed to 6 wide, from x -10 to -4, while the bar stays 8
                // tall.
                case FootprintType.LShapeDissimilarWidth:
                    {
                        footprint.AddVertex(new Vertex(-10, -4, 0));
                        footprint.AddVertex(new Vertex(-10, 8, 0));
                        footprint.AddVertex(new Vertex(-4, 8, 0));
                        footprint.AddVertex(new Vertex(-4, 4, 0));
                        footprint.AddVertex(new Vertex(10, 4, 0));
                        footprint.AddVertex(new Vertex(10, -4, 0));
                        break;
                    }
                // A clockwise T made of a 24 by 8 bar from y 0 to 8, above an 8-wide stem from x
                // -4 to 4 that reaches down to y -16.
                case FootprintType.TShape:
                    {
                        footprint.AddVertex(new Vertex(-12, 8, 0));
                        footprint.AddVertex(new Vertex(12, 8, 0));
                        footprint.AddVertex(new Vertex(12, 0, 0));
                        footprint.AddVertex(new Vertex(4, 0, 0));
                        footprint.AddVertex(new Vertex(4, -16, 0));
                        footprint.AddVertex(new Vertex(-4, -16, 0));
                        footprint.AddVertex(new Vertex(-4, 0, 0));
                        footprint.AddVertex(new Vertex(-12, 0, 0));
                        break;
                    }
                // The same bar as TShape with a 4-wide stem, from x -2 to 2, ending at y -10.
                case FootprintType.TShapeNarrow:
                    {
                        footprint.AddVertex(new Vertex(-12, 8, 0));
                        footprint.AddVertex(new Vertex(12, 8, 0));
                        footprint.AddVertex(new Vertex(12, 0, 0));
                        footprint.AddVertex(new Vertex(2, 0, 0));
                        footprint.AddVertex(new Vertex(2, -10, 0));
                        footprint.AddVertex(new Vertex(-2, -10, 0));
                        footprint.AddVertex(new Vertex(-2, 0, 0));
                        footprint.AddVertex(new Vertex(-12, 0, 0));
                        break;
                    }
                // The same bar as TShape with a 10-wide stem, from x -5 to 5, ending at y -16.
                case FootprintType.TShapeWide:
                    {
                        footprint.AddVertex(new Vertex(-12, 8, 0));
                        footprint.AddVertex(new Vertex(12, 8, 0));
                        footprint.AddVertex(new Vertex(12, 0, 0));
                        footprint.AddVertex(new Vertex(5, 0, 0));
                        footprint.AddVertex(new Vertex(5, -16, 0));
                        footprint.AddVertex(new Vertex(-5, -16, 0));
                        footprint.AddVertex(new Vertex(-5, 0, 0));
                        footprint.AddVertex(new Vertex(-12, 0, 0));
                        break;
                    }
                // A 40 by 8 bar with three stems of different width and depth, traced clockwise.
                // The stems span x 10 to 16 down to y -12, x -3 to 2 down to -20, and x -14 to -10
                // down to -16, giving 16 vertices.
                case FootprintType.TShapeMultiple:
                    {
                        footprint.AddVertex(new Vertex(-20, 8, 0));
                        footprint.AddVertex(new Vertex(20, 8, 0));
                        footprint.AddVertex(new Vertex(20, 0, 0));
                        footprint.AddVertex(new Vertex(16, 0, 0));
                        footprint.AddVertex(new Vertex(16, -12, 0));
                        footprint.AddVertex(new Vertex(10, -12, 0));
                        footprint.AddVertex(new Vertex(10, 0, 0));
                        footprint.AddVertex(new Vertex(2, 0, 0));
                        footprint.AddVertex(new Vertex(2, -20, 0));
                        footprint.AddVertex(new Vertex(-3, -20, 0));
                        footprint.AddVertex(new Vertex(-3, 0, 0));
                        footprint.AddVertex(new Vertex(-10, 0, 0));
                        footprint.AddVertex(new Vertex(-10, -16, 0));
                        footprint.AddVertex(new Vertex(-14, -16, 0));
                        footprint.AddVertex(new Vertex(-14, 0, 0));
                        footprint.AddVertex(new Vertex(-20, 0, 0));
                        break;
                    }
                case FootprintType.RectangleNarrow:
                    {
                        footprint.AddVertex(new Vertex(-5, -3, 0));
                        footprint.AddVertex(new Vertex(5, -3, 0));
                        footprint.AddVertex(new Vertex(5, 3, 0));
                        footprint.AddVertex(new Vertex(-5, 3, 0));
                        break;
                    }
                // RealData3 to RealData5 are four-vertex outlines with non-integer coordinates,
                // each listed clockwise from its left side.
                case FootprintType.RealData3:
                    {
                        footprint.AddVertex(new Vertex(-7.39986502237509, 1.97812388879296, 0));
                        footprint.AddVertex(new Vertex(6.03516296819795, 4.71193555538266, 0));
                        footprint.AddVertex(new Vertex(7.39986502242777, -1.9892369441097, 0));
                        footprint.AddVertex(new Vertex(-6.04178773541467, -4.71193555608958, 0));
                        break;
                    }
                case FootprintType.RealData4:
                    {
                        footprint.AddVertex(new Vertex(-6.27695993830214, 1.93922819306367, 0));
                        footprint.AddVertex(new Vertex(4.75988993738081, 4.56190930507222, 0));
                        footprint.AddVertex(new Vertex(6.27695993835481, -2.00590652779171, 0));
                        footprint.AddVertex(new Vertex(-4.74001565789851, -4.56190930577914, 0));
                        break;
                    }
                case FootprintType.RealData5:
                    {
                        footprint.AddVertex(new Vertex(-7.52597989493996, 4.75638777806341, 0));
                        footprint.AddVertex(new Vertex(6.81048180628179, 5.73433666855699, 0));
                        footprint.AddVertex(new Vertex(7.52597989493996, -4.7008224986521, 0));
                        footprint.AddVertex(new Vertex(-6.81048180633447, -5.73433666572934, 0));
                        break;
                    }
                // RealData6 to RealData8 are six-vertex outlines with non-integer coordinates.
                // Their vertex order is used exactly as written, with no sorting or winding check
                // here.
                case FootprintType.RealData6:
                    {
                        footprint.AddVertex(new Vertex(-6.68397439056302, 2.83382916726793, 0));
                        footprint.AddVertex(new Vertex(0.157895663820034, -11.4504428024532, 0));
                        footprint.AddVertex(new Vertex(9.10376213206558, -7.16555827845789, 0));
                        footprint.AddVertex(new Vertex(0.209299739057746, 11.4040606760543, 0));
                        footprint.AddVertex(new Vertex(-9.10376212973424, 6.94329716988673, 0));
                        footprint.AddVertex(new Vertex(-7.02895371311162, 2.61156805598491, 0));
                        break;
                    }
                case FootprintType.RealData7:
                    {
                        footprint.AddVertex(new Vertex(9.61716440706541, -7.4476833200919, 0));
                        footprint.AddVertex(new Vertex(7.55241899871023, -0.222261111283019, 0));
                        footprint.AddVertex(new Vertex(7.03453883896182, -0.444522222566037, 0));
                        footprint.AddVertex(new Vertex(3.63368191970554, 11.4565223391219, 0));
                        footprint.AddVertex(new Vertex(-9.69696157206283, 7.64714149678276, 0));
                        footprint.AddVertex(new Vertex(-4.25098074789068, -11.4106612892117, 0));
                        break;
                    }
                case FootprintType.RealData8:
                    {
                        footprint.AddVertex(new Vertex(-11.4589339262679, -5.0008749999799, 0));
                        footprint.AddVertex(new Vertex(-5.31867499273615, 9.11270555624154, 0));
                        footprint.AddVertex(new Vertex(11.4589339284684, 1.88921944484529, 0));
                        footprint.AddVertex(new Vertex(8.51852824087264, -5.0008749999799, 0));
                        footprint.AddVertex(new Vertex(1.08103150243658, -1.77808888885032, 0));
                        footprint.AddVertex(new Vertex(-2.11882174459966, -9.11270555482772, 0));
                        break;
                    }
                // Any FootprintType value without a case ends here, including an out-of-range
                // integer cast to the enum.
                default:
                    throw new NotSupportedException($"Unknown footprint type {footprintType}");
            }
            return footprint;
        }

        /// <summary>
        /// Appends numVertices points at radius 10 around the origin, starting at (10, 0) and
        /// stepping counterclockwise by 360 / numVertices degrees, which are converted to radians
        /// for Math.Cos and Math.Sin. For 6 the step is 60 degrees, giving (10, 0), (5, 8.66), (-5,
        /// 8.66), (-10, 0) and so on. Points meant to lie on an axis get tiny nonzero coordinates
        /// from floating point; cos of 90 degrees comes out near 6e-16. Zero would make the step
        /// infinite and add no vertices.
        /// </summary>
        private static void AddCircle(Polygon footprint, int numVertices)
        {
            double angleD = 360.0 / numVertices;
            for (int i = 0; i < numVertices; i++)
            {
                footprint.AddVertex(new Vertex(10 * Math.Cos(angleD * i * Math.PI / 180.0), 10 * Math.Sin(angleD * i * Math.PI / 180.0), 0));
            }
        }
    }
}
