/*
 * Implements EXTRUDELINE, which turns each line feature passing a filter into a polygon band of a
 * given width in meters and adds it to the same cell. Process reads the line in local flat
 * coordinates and ExtrudeFeature offsets every vertex sideways. DetermineRadiusAndDirection
 * supplies the offset radius, which grows at bends. CreatePolygon converts the outline back to
 * WGS84 latitude and longitude around the line's first vertex. The polygon inherits the line's
 * attributes plus one extra attribute/value pair.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviRex.Coordinates;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using EvviRex.Interfaces;

namespace EvviRex.scenProc
{
    class ExtrudeLine : ProcStep
    {
        public override string Name()
        {
            return "EXTRUDELINE";
        }

        public override string SampleLine()
        {
            return "EXTRUDELINE|filter|width|attribute|value";
        }

        public override string DescriptionText()
        {
            return @"Create a polygon by extruding all lines that match the given
filter. The line will get the specified width (in meters) and an
additional attribute and value will be addded.";       
        }

        public override ProcStepStatus Status()
        {
            return ProcStepStatus.Normal;
        }

        public override string DepricatedReplacedBy()
        {
            return string.Empty;
        }

        public override void Clean()
        {
        }

        public override int MinimumAttributes()
        {
            return 4;
        }

        public override int MaximumAttributes()
        {
            return 4;
        }

        public override SplitGridRequirement GetSplitGridRequirement()
        {
            return SplitGridRequirement.None;
        }

        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0:
                    return AttributeType.Filter;
                case 1:
                    // ValidateNumber checks this position with zero allowed, so a width of 0
                    // passes validation.
                    return AttributeType.Number;
                case 2:
                    return AttributeType.String;
                case 3:
                    return AttributeType.String;
            }
            return AttributeType.None;
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[0];
            double lineWidth = Converter.ToDouble(arguments[1]);
            string attribute = arguments[2];
            string value = arguments[3];

            int count = 0;
            int numCell = cells.Count;
            int curCell = 0;
            RaiseEventLogMessage(string.Format("Extruding lines with filter {0}...", filter), EventLogLevel.Info);
            Parallel.ForEach(cells, cell =>
            {
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCell), "Extruding lines");
                curCell++;

                List<BaseFeature> filteredFeatures = cell.FilteredFeatures(filter);
                foreach (BaseFeature bf in filteredFeatures)
                {
                    LineFeature lf = bf as LineFeature;
                    // Features of any other kind that pass the filter are skipped without a
                    // message.
                    if (lf == null) continue;
                    PolygonFeature pf = ExtrudeFeature(lf, lineWidth);
                    // The line's attributes are copied first and the extra attribute is added
                    // after them.
                    bf.CopyAttributesTo(pf);
                    pf.AddAttribute(attribute, value);
                    // The source line stays in the cell and the polygon is added alongside it.
                    // Each parallel iteration writes only to its own cell's Features list.
                    cell.Features.Add(pf);
                    Interlocked.Increment(ref count);
                }
            });
            RaiseEventLogMessage(string.Format("Extruded {0} polygons", count), EventLogLevel.Info);
        }

        private PolygonFeature ExtrudeFeature(LineFeature line, double width)
        {
            // The line needs at least two vertices: with one, the i == 0 branch reads l[1], which
            // is out of range.
            List<Vector3d> l = line.LocalVertices();

            List<Vector3d> verts = new List<Vector3d>();
            for (int i = 0; i < l.Count; ++i)
            {
                Vector3d direction1, direction2;
                // Interior vertices use the incoming and outgoing segment directions. The two end
                // vertices reuse their single segment's direction for both.
                if (i > 0 && i < l.Count - 1)
                {
                    direction1 = (l[i] - l[i - 1]).Normalize();
                    direction2 = (l[i + 1] - l[i]).Normalize();
                }
                else if (i == 0)
                {
                    direction2 = (l[i + 1] - l[i]).Normalize();
                    direction1 = direction2;
                }
                else
                {
                    direction1 = (l[i] - l[i - 1]).Normalize();
                    direction2 = direction1;
                }

                Vector3d direction;
                double radius;
                DetermineRadiusAndDirection(direction1, direction2, width, out direction, out radius);

                // Both inserts go at index i, so the plus-side point lands before the minus-side
                // one and earlier minus-side points are pushed back. For a three-vertex line with
                // plus points P and minus points M, the list becomes P0, P1, P2, M2, M1, M0. That
                // is one side forward and the other in reverse, which traces a closed outline.
                verts.Insert(i, l[i] - radius * (direction.Normalize().Cross(Vector3d.Up)));
                verts.Insert(i, l[i] + radius * (direction.Normalize().Cross(Vector3d.Up)));
            }

            // The line's first vertex is the reference point for turning the local coordinates
            // back into geographic ones.
            return CreatePolygon(verts, line.GetVertex(0));
        }

        private PolygonFeature CreatePolygon(List<Vector3d> localVertices, Vector3d firstPos)
        {
            // Each local vertex goes through FlatEarthXYtoLatLongWGS84 with the same reference
            // point, in list order, so the outline order from ExtrudeFeature is kept.
            CoordinateConverter cconv = new CoordinateConverter();
            PolygonFeature pf = new PolygonFeature();
            foreach (Vector3d v in localVertices)
            {
                Vector3d p = cconv.FlatEarthXYtoLatLongWGS84(v, firstPos);
                pf.AddVertex(p);
            }

            return pf;
        }

        private static void DetermineRadiusAndDirection(Vector3d direction1, Vector3d direction2, double width, out Vector3d direction, out double radius)
        {
            // The sum of the two unit directions points along the bisector of the bend. For a
            // straight run it is twice the segment direction, and ExtrudeFeature normalizes it
            // before use.
            direction = direction1 + direction2;
            double angle = direction1.ShortestAngleWith(direction2);
            if (angle < 179.0)
            {
                // The angle is treated as degrees, since angle * PI / 360 is half the angle in
                // radians. With width 10, a straight run (angle 0) gives radius 5, and a 90 degree
                // bend gives 5 / cos 45°, about 7.07. This keeps the band's width on both sides of
                // the corner.
                radius = 0.5 * width / (Math.Cos(angle * Math.PI / 360.0));
            }
            else
            {
                // At 179 degrees and above the line almost reverses and the cosine of half the
                // angle approaches 0. The radius is therefore held at half the width instead of
                // growing without bound.
                radius = 0.5 * width;
            }
        }
    }
}
