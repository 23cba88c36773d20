/*
 * Holds an open line as a feature tagged FTYPE LINE, with all vertices kept in a private PolyLine
 * and an area of zero. The static CreateCurvedPolyLine overloads build arcs as chains of vertices.
 * The chord-and-bulge version and the elliptical version both call the center-radius-angle
 * version, which samples a circle every 2 degrees. They then reverse or reshape the sampled
 * vertices.
 */
using System;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using EvviRex.ObjectWriter.Modell3D;
using EvviRex.Coordinates;

namespace EvviRex.scenProc
{
    public class LineFeature : BaseFeature
    {
        private readonly PolyLine line;

        public LineFeature()
        {
            line = new PolyLine();
            AddAttribute("FTYPE", "LINE",true);
        }

        public override BaseFeature Copy(Vector3d offset, double rotation, Vector3d scale)
        {
            LineFeature feat = new LineFeature();

            Transformation tRot = new Transformation();
            tRot.SetRotationByAxis(0,0,rotation);
            for (int i = 0; i < NumberOfVertices(); i++)
            {
                feat.AddVertex(tRot.Apply(GetVertex(i)) + offset);
            }

            CopyAttributesTo(feat);
            return feat;
        }

        public override double GetArea()
        {
            return 0.0;
        }

        public override BoundingBox GetBoundingBox()
        {
            return line.GetBoundingBox();
        }

        public override Polygon GetMinimumAreaPolygon()
        {
            return GetBoundingBox().AsPolygon();
        }

        public override int NumberOfVertices()
        {
            return line.NumVertices;
        }

        public override void AddVertex(Vector3d pos)
        {
            line.AddVertex(new Vertex(pos));
        }

        public override Vector3d GetVertex(int index)
        {
            // Wraps the index, so an index equal to the vertex count returns the first vertex; an
            // empty line makes the modulo divide by zero.
            index = index % line.NumVertices;
            return line.Vertices[index].Coor;
        }
        public int NumberOfSegments()
        {
            return line.Edges.Count;
        }

        public bool IsStartOfLine(int index)
        {
            if (index == 0) return true;
            return false;
        }
        
        public bool IsEndOfLine(int index)
        {
            if (index == line.NumVertices-1) return true;
            return false;
        }

        public void Reverse()
        {
            line.Reverse();
        }
        /// <summary>
        /// The sign of bulge picks which side of the chord the center lies on, and its size sets
        /// the sweep. Example: bulge 1 gives sweepAngle = 2*atan(1) = pi/2, a radius of half the
        /// chord and a center offset of almost zero, so the arc is a half circle about the chord
        /// midpoint. A bulge of 0 makes the sine 0 and the radius infinite.
        /// </summary>
        internal static LineFeature CreateCurvedPolyLine(Vector3d startPoint, Vector3d endPoint, double bulge)
        {
            Vector3d endMinusStart = endPoint - startPoint;
            double chordLength = endMinusStart.Length();
            double sweepAngle = 2 * Math.Atan(Math.Abs(bulge));            
            // sweepAngle is in radians here; sagitta is the distance from the chord midpoint to
            // the center along the chord normal, which equals 0.5 * chord * cos / sin.
            double radius    = 0.5 * chordLength / Math.Sin(sweepAngle);
            double sagitta   = 0.5 * chordLength / Math.Tan(sweepAngle);
            
            Vector3d midChord = 0.5*(startPoint + endPoint);
            Vector3d chordNormal = endMinusStart.Normalize();
            Vector3d sagittaDirection;
            // For a positive bulge the chord direction is turned 90 degrees counterclockwise,
            // putting the center left of start-to-end; for a negative bulge it is turned
            // clockwise, putting the center on the right.
            if (bulge > 0)
            {                
                sagittaDirection = new Vector3d(-chordNormal.y, chordNormal.x, 0);
            }
            else
            {
                sagittaDirection = new Vector3d(chordNormal.y, -chordNormal.x, 0);
            }


            Vector3d center = midChord + sagittaDirection * sagitta;

            Vector3d northDirection = new Vector3d(0,1,0);
            Vector3d start_center_Dir = (startPoint - center).Normalize();
            Vector3d end_center_Dir   = (endPoint - center).Normalize();

            double startAngle = 90 - northDirection.AngleWith(start_center_Dir);
            double endAngle   = 90 - northDirection.AngleWith(end_center_Dir);

            if (startAngle< 0) startAngle += 360.0;
            if (endAngle < 0) endAngle += 360;
            
            

            LineFeature feat;
            
            
            // The sampling overload always runs from its first angle to its second. For a negative
            // bulge it gets the end angle first, and the result is then reversed so the vertices
            // run from the start side.
            if (bulge > 0)
            {
                feat = LineFeature.CreateCurvedPolyLine(center, radius, startAngle, endAngle);
            }
            else
            {
                feat = LineFeature.CreateCurvedPolyLine(center, radius, endAngle, startAngle);
                feat.Reverse();
            }

            return feat;          
        }
        /// <summary>
        /// Samples a circular arc whose radius is the length of majorEnd. Relative to center, each
        /// vertex is rotated by minus the angle between +x and majorEnd, scaled in y by
        /// minorPercentage and rotated back. A value of 0.5 halves the extent across that axis; 1
        /// keeps the circle.
        /// </summary>
        internal static LineFeature CreateCurvedPolyLine(Vector3d center, Vector3d majorEnd, double minorPercentage, double startAngle, double endAngle)
        {
            double radius = majorEnd.Length();

            LineFeature feat = CreateCurvedPolyLine(center, radius, startAngle, endAngle);

            Vector3d Right = new Vector3d(1, 0, 0);
            majorEnd = majorEnd.Normalize();
            double angleRad = Right.AngleWith(majorEnd);
            
            Transformation t0 = new Transformation();
            t0.SetRotationByAxis(0, 0, -angleRad);

            Transformation ts = new Transformation();
            ts.SetScale(1, minorPercentage, 1);

            Transformation t1 = new Transformation();
            t1.SetRotationByAxis(0, 0, angleRad);



            LineFeature feat2 = new LineFeature();
            for (int i = 0; i < feat.NumberOfVertices(); i++)
            {
                Vector3d v = feat.GetVertex(i);
                v -= center;
                v = t0.Apply(v);
                v = ts.Apply(v);
                v = t1.Apply(v);
                v += center;                
                feat2.AddVertex(v);
            }
            return feat2;
        }

        /// <summary>
        /// Angles are in degrees from +x, counterclockwise; if startAngle exceeds endAngle, 360 is
        /// added to endAngle so the arc crosses 0. Example: 350 to 10 becomes 350 to 370, numPoints
        /// = (int)(20 / 2) + 1 = 11, the step is 20 / 11 ≈ 1.82, and 12 vertices are added, the
        /// last at 370. Equal angles give two identical vertices.
        /// </summary>
        internal static LineFeature CreateCurvedPolyLine(Vector3d center, double radius, double startAngle, double endAngle)
        {
            double gap = 2.0;
            
            LineFeature f = new LineFeature();

            if (startAngle > endAngle) endAngle += 360;


            
            int numPoints = (int)(Math.Abs(endAngle-startAngle)/gap)+1;
            double interpolatedAngle = (endAngle - startAngle) / (numPoints);
            double currentAngle = startAngle;
                        
            // numPoints counts steps, not points, so the loop runs once more to include the end
            // angle; only x and y of each vertex are set.
            for (int i = 0; i < numPoints + 1; i++)
            {
                Vector3d v = new Vector3d();
                                
                v.x = center.x + radius * Math.Cos(currentAngle * Math.PI / 180);
                v.y = center.y + radius * Math.Sin(currentAngle * Math.PI / 180);
                


                f.AddVertex(v);
                currentAngle += interpolatedAngle;
            }
            
            return f;
        }

        public override void Optimize()
        {
        }
    }
}
