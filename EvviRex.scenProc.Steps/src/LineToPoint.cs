/*
 * Turns the line features of each grid cell into new point features. Points go on the vertices, at
 * spaced steps along the line, at the midpoints of a chained series, or around junctions where
 * more than two segment ends meet. Process parses the arguments into the range and option fields.
 * For each cell it then runs either ProcessLines, which dispatches each line to the vertex, single
 * or continuous routine, or ProcessLinesIntersection, and appends the new points to the cell.
 * Distances and offsets, plus start distances in single mode, are redrawn at random within their
 * ranges as points are placed. Single mode shares the remainder dictionary across all lines and
 * cells of one Process call, so lines meeting at an endpoint keep the same spacing.
 */
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Attributes = EvviRex.scenProc.DataModel.Attributes;

namespace EvviRex.scenProc.Steps
{
    public class LineToPoint : ProcStep
    {
        /// <summary>
        /// Maps a vertex position to every directed segment that starts there, each paired with its
        /// owning feature; rebuilt for each cell in intersection mode.
        /// </summary>
        private Dictionary<Vector3D, List<Tuple<BaseFeature, Line>>> _intersections;
        private CoordinateConverter coorConv;
        /// <summary>
        /// Spacing carry-over for single mode, keyed by a line endpoint and holding the length
        /// walked since the last placed point when a line began or ended there.
        /// </summary>
        private Dictionary<Vector3D, double> remainderDict;
        /// <summary>
        /// First and last vertex of the line being processed; they serve as keys into
        /// remainderDict, and firstPos is the reference point for turning local coordinates back
        /// into latitude/longitude.
        /// </summary>
        private Vector3D firstPos;
        private Vector3D lastPos;
        /// <summary>
        /// Each min/max pair holds the range parsed from "a;b"; with a single value both are equal,
        /// and the matching plain field holds the current random draw.
        /// </summary>
        private double minDistance;
        private double maxDistance;
        private double distance;
        private double minOffset;
        private double maxOffset;
        private double offset;
        private double minStartDistance;
        private double maxStartDistance;
        private double startDistance;
        private string name;
        private AttributeType attrType;
        private string value;
        private string hdgAttr;
        /// <summary>
        /// Running count of created points for the whole Process call; it also drives the FMOD
        /// cycle.
        /// </summary>
        private int numNewFeat;
        /// <summary>
        /// Length travelled along the line since the last placed point, in single mode.
        /// </summary>
        private double remainder;
        /// <summary>
        /// True when the current line is walked from its last vertex back to its first.
        /// </summary>
        private bool reverse;
        private bool inheritParentAttr;
        /// <summary>
        /// 0 when no FMOD attribute is written, otherwise the modulus, 2 or 4.
        /// </summary>
        private int addModulusAttr;

        /// <summary>
        /// Arguments arrive by position in the order of these definitions, so index 0 is the filter
        /// and index 8 the options; Process and ScanAttributes read them by these indexes.
        /// </summary>
        public LineToPoint() : base("LineToPoint", "Create points from line features.", new int[] { 8, 9 }, SplitGridRequirement.None, ProcStepStatus.Normal)
        {
            this.AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to place points on.");
            this.AddArgumentDefinition(StepArgumentType.LineToPointMode, "mode", "The placement mode. VERTEX to place the points on the vertices. SINGLE for single objects, CONTINUOUS for objects that should connect. INTERSECTION to place objects around intersections of lines.");
            this.AddArgumentDefinition(StepArgumentType.Number1Or2, "distance", "The distance between two points (not used in VERTEX or INTERSECTION mode). If you enter two values a random value between those two will be used.");
            this.AddArgumentDefinition(StepArgumentType.Number1Or2, "offset", "The offset of the point perpendicular to the line (not used in VERTEX mode). If you enter two values a random value between those two will be used.");
            this.AddArgumentDefinition(StepArgumentType.Number1Or2, "startDistance", "The distance from the start point of the line to the first point (not used in VERTEX or INTERSECTION mode). If you enter two values a random value between those two will be used.");
            this.AddArgumentDefinition(StepArgumentType.AttributeCategory, "type;attribute", "Name for the attribute to add.");
            this.AddArgumentDefinition(StepArgumentType.String, "value", "Value for the attribute to add.");
            this.AddArgumentDefinition(StepArgumentType.String, "headingAttr", "Name of the attribute that will store the heading.");
            this.AddArgumentDefinition(StepArgumentType.LineToPointOptions, "options", "Optional options, possible values are: INHERITPARENTATTR when the attributes of the line should be copied to the point");
        }

        /// <summary>
        /// Drops the per-run collections and positions; the next Process call rebuilds them.
        /// </summary>
        public override void Clean()
        {
            this.remainderDict = null;
            this.coorConv = null;
            this.firstPos = null;
            this.lastPos = null;
            this._intersections = null;
        }

        /// <summary>
        /// Registers every attribute name the step may write: the category attribute with its
        /// value, the heading attribute as Double, FMOD when a modulus option is set, and FNUMINT
        /// in intersection mode. Existing summaries are kept rather than replaced.
        /// </summary>
        public override void ScanAttributes(string[] arguments, bool quick)
        {
			Dictionary<string, AttributeSummary> seen = AttributeSummaryDictionary.Instance.Dictionary;

            this.name = Attributes.GetCategoryName(arguments[5]);
            this.attrType = Attributes.GetCategoryAttributeType(arguments[5]);
            this.value = arguments[6];
            if (!seen.ContainsKey(this.name))
            {
                seen.Add(this.name, new AttributeSummary(this.name, this.attrType));
            }

            // Runs even when the summary already existed, so the value is recorded for every step
            // instance using this name.
            seen[this.name].AddValue(this.value);

            this.hdgAttr = arguments[7];
            if (!seen.ContainsKey(this.hdgAttr))
            {
                seen.Add(this.hdgAttr, new AttributeSummary(this.hdgAttr, AttributeType.Double));
            }

            // The options argument is optional, so index 8 is read only when present.
            if (arguments.Length > 8)
            {
                if (StepArgument.ContainsEnumerationValue<LineToPointOptionsValues>(arguments[8], LineToPointOptionsValues.ADDMODULUS2ATTR) ||
                    StepArgument.ContainsEnumerationValue<LineToPointOptionsValues>(arguments[8], LineToPointOptionsValues.ADDMODULUS4ATTR))
                {
                    if (!seen.ContainsKey("FMOD"))
                    {
                        seen.Add("FMOD", new AttributeSummary("FMOD", AttributeType.Integer));
                    }
                }
            }

            LineToPointModeValues method = StepArgument.GetEnumerationValue<LineToPointModeValues>(arguments[1]);
            if (method == LineToPointModeValues.INTERSECTION)
            {
                if (!seen.ContainsKey("FNUMINT"))
                {
                    seen.Add("FNUMINT", new AttributeSummary("FNUMINT", AttributeType.Integer));
                }
            }
        }

        private void SetNewDistance()
        {
            this.distance = LineToPoint.GetNewRandomValue(this.minDistance, this.maxDistance);
        }

        private void SetNewOffset()
        {
            this.offset = LineToPoint.GetNewRandomValue(this.minOffset, this.maxOffset);
        }

        private void SetNewStartDistance()
        {
            this.startDistance = LineToPoint.GetNewRandomValue(this.minStartDistance, this.maxStartDistance);
        }

        /// <summary>
        /// Uniform draw between min and max, made by scaling the shared RandomHelper's NextDouble:
        /// with 10 and 20 and a draw of 0.25 the result is 12.5. Equal bounds always give the bound
        /// itself.
        /// </summary>
        private static double GetNewRandomValue(double min, double max)
        {
            double dif = max - min;
            return min + dif * EvviRex.Utils.RandomHelper.Instance.NextDouble();
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // Restricts the user filter to line features, so only lines reach the placement
            // routines.
            string filter = FilterEvaluator.LimitFilterToFeatureType(arguments[0], "LINE");
            LineToPointModeValues method = StepArgument.GetEnumerationValue<LineToPointModeValues>(arguments[1]);
            // A range is written as "min;max"; "20;30" makes each distance a random value between
            // 20 and 30, while "25" gives 25 every time.
            string[] distances = arguments[2].Split(';');
            this.minDistance = Converter.ToDouble(distances[0]);

            this.maxDistance = this.minDistance;
            if (distances.Length > 1)
            {
                this.maxDistance = Converter.ToDouble(distances[1]);
            }

            string[] offsets = arguments[3].Split(';');
            this.minOffset = Converter.ToDouble(offsets[0]);
            this.maxOffset = this.minOffset;
            if (offsets.Length > 1)
            {
                this.maxOffset = Converter.ToDouble(offsets[1]);
            }

            string[] distances0 = arguments[4].Split(';');
            this.minStartDistance = Converter.ToDouble(distances0[0]);

            this.maxStartDistance = this.minStartDistance;
            if (distances0.Length > 1)
            {
                this.maxStartDistance = Converter.ToDouble(distances0[1]);
            }

            this.name = Attributes.GetCategoryName(arguments[5]);
            this.attrType = Attributes.GetCategoryAttributeType(arguments[5]);
            this.value = arguments[6];
            this.hdgAttr = arguments[7];
            this.inheritParentAttr = false;
            this.addModulusAttr = 0;

            if (arguments.Length > 8)
            {
                // ADDMODULUS2ATTR wins when both modulus options are given.
                this.inheritParentAttr = StepArgument.ContainsEnumerationValue<LineToPointOptionsValues>(arguments[8], LineToPointOptionsValues.INHERITPARENTATTR);

                if (StepArgument.ContainsEnumerationValue<LineToPointOptionsValues>(arguments[8], LineToPointOptionsValues.ADDMODULUS2ATTR))
                {
                    this.addModulusAttr = 2;
                }
                else if (StepArgument.ContainsEnumerationValue<LineToPointOptionsValues>(arguments[8], LineToPointOptionsValues.ADDMODULUS4ATTR))
                {
                    this.addModulusAttr = 4;
                }
            }

            // Created once per call, so single mode can carry spacing across lines in different
            // cells.
            this.remainderDict = new Dictionary<Vector3D, double>();
            this.coorConv = new CoordinateConverter();

            this.RaiseEventLogMessage(string.Format("Creating point features from line with mode {0} and filter {1}...", method, filter), EventLogLevel.Information);

            int numGridCells = cells.Count;
            int i = 0;
            this.numNewFeat = 0;

            FilterEvaluator eval = new FilterEvaluator(filter);
            foreach (GridCell cell in cells)
            {
                // Progress is reported before the cell is processed, so it runs from 0 up to
                // (n-1)/n.
                this.RaiseProgressMessage(Convert.ToDouble(i) / Convert.ToDouble(numGridCells), "Placing point features");

                List<BaseFeature> newFeats = new List<BaseFeature>();

                // Any mode other than INTERSECTION goes to ProcessLines, which throws for modes it
                // does not handle.
                if (method != LineToPointModeValues.INTERSECTION)
                {
                    newFeats.AddRange(this.ProcessLines(cell, method, eval));
                }
                else
                {
                    newFeats.AddRange(this.ProcessLinesIntersection(cell, eval));
                }

                cell.Features.AddRange(newFeats);

                i++;
            }

            this.RaiseEventLogMessage(string.Format("Created {0} point features", this.numNewFeat));
        }

        /// <summary>
        /// Groups directed segments by their start position, creating the list on first use.
        /// </summary>
        private void AddIntersection(Vector3D pos, BaseFeature feat, Line line)
        {
            if (!this._intersections.ContainsKey(pos))
            {
                this._intersections.Add(pos, new List<Tuple<BaseFeature, Line>>());
            }

            this._intersections[pos].Add(new Tuple<BaseFeature, Line>(feat, line));
        }

        /// <summary>
        /// Each segment is stored twice, once from each end pointing away from it, so a key gets
        /// one entry per segment end at that position: an interior vertex touched by no other line
        /// gets 2, a free line end gets 1, and a junction gets more.
        /// </summary>
        private void FindIntersections(List<BaseFeature> feats)
        {
            this._intersections = new Dictionary<Vector3D, List<Tuple<BaseFeature, Line>>>();

            foreach (BaseFeature feat in feats)
            {
                for (int i = 0; i < feat.NumberOfVertices() - 1; i++)
                {
                    Vector3D pos = feat.GetVertex(i);
                    Vector3D posNext = feat.GetVertex(i + 1);
                    this.AddIntersection(pos, feat, new Line(pos, posNext));
                    this.AddIntersection(posNext, feat, new Line(posNext, pos));
                }
            }
        }

        /// <summary>
        /// Projects both ends into a flat local frame around refPoint, so directions and angles are
        /// measured in plane coordinates.
        /// </summary>
        private Line GetLocalLine(Line line, Vector3D refPoint)
        {
            return new Line(this.coorConv.LatLongWGS84toFlatEarthXYZ(line.StartPoint, refPoint), this.coorConv.LatLongWGS84toFlatEarthXYZ(line.EndPoint, refPoint));
        }

        /// <summary>
        /// Among the other segments leaving the same position, picks the one at the smallest angle
        /// to thisLine, both measured in a frame centred on thisLine's start, and returns that
        /// angle through heading. The reference check excludes thisLine itself.
        /// </summary>
        private Line FindBestIntersection(Line thisLine, List<Tuple<BaseFeature, Line>> lines, out double heading)
        {
            Line best = null;
            double minAngle = double.MaxValue;

            foreach (Tuple<BaseFeature, Line> l in lines)
            {
                if (!ReferenceEquals(l.Item2, thisLine))
                {
                    Line localThisLine = this.GetLocalLine(thisLine, thisLine.StartPoint);
                    Line localOtherLine = this.GetLocalLine(l.Item2, thisLine.StartPoint);
                    double angle = localThisLine.Direction.AngleWith(localOtherLine.Direction);
                    if (angle < minAngle)
                    {
                        best = l.Item2;
                        minAngle = angle;
                    }
                }
            }

            heading = minAngle;
            return best;
        }

        /// <summary>
        /// Places a point in the wedge between thisLine and its nearest neighbouring segment: the
        /// segment direction is rotated by half the angle between them, and the point sits offset
        /// units along that rotated direction from the junction. With a 90 degree neighbour the
        /// direction turns 45 degrees and the heading becomes the segment heading plus 45 minus 90.
        /// </summary>
        private Vector3D DetermineIntersectionPositionHeading(Line thisLine, List<Tuple<BaseFeature, Line>> lines, out double heading)
        {
            this.SetNewOffset();
            // The chosen segment starts at the junction, so its start point is the junction
            // position and serves as the local reference.
            Vector3D intersection = this.FindBestIntersection(thisLine, lines, out heading).StartPoint;

            double turn = 0.5 * heading * Math.PI / 180;

            Line localLine = this.GetLocalLine(thisLine, intersection);
            Vector3D rico = localLine.Direction.Normalize();
            // 2D rotation of rico by -turn in the XY plane; Z is dropped.
            Vector3D offsetDir = new Vector3D(rico.X * Math.Cos(-turn) - rico.Y * Math.Sin(-turn), rico.X * Math.Sin(-turn) + rico.Y * Math.Cos(-turn), 0);
            Vector3D pos = localLine.StartPoint + offsetDir * this.offset;
            heading = LineToPoint.GetHeading(rico) + 0.5 * heading - 90;
            return this.coorConv.FlatEarthXYZtoLatLongWGS84(pos, intersection);
        }

        /// <summary>
        /// Only positions with more than two segment ends count as junctions, so plain vertices and
        /// line ends get no points. Each segment end at a junction gets one point, and FNUMINT
        /// numbers them with a random permutation of 1 to n; three segments may get 3, 1, 2.
        /// </summary>
        private List<BaseFeature> ProcessLinesIntersection(GridCell cell, FilterEvaluator filterEval)
        {
            List<BaseFeature> result = new List<BaseFeature>();
            // Junctions are searched only among the filtered lines of this cell.
            this.FindIntersections(cell.FilteredFeatures(filterEval));
            foreach (KeyValuePair<Vector3D, List<Tuple<BaseFeature, Line>>> l in this._intersections)
            {
                if (l.Value.Count > 2)
                {
                    // Sorting by random keys shuffles the numbers 1 to Count.
                    List<int> counts = Enumerable.Range(1, l.Value.Count).OrderBy(a => RandomHelper.Instance.NextDouble()).ToList();
                    int i = 0;
                    foreach (Tuple<BaseFeature, Line> feat in l.Value)
                    {
                        double heading;
                        PointFeature newPoint = new PointFeature(this.DetermineIntersectionPositionHeading(feat.Item2, l.Value, out heading));
                        result.Add(newPoint);
                        
                        if (this.inheritParentAttr)
                        {
                            // Attributes come from the feature that owns this point's segment.
                            feat.Item1.CopyAttributesTo(newPoint);
                        }

                        newPoint.AddAttribute(this.hdgAttr, heading);
                        newPoint.AddAttribute(this.name, this.value, this.attrType);
                        newPoint.AddAttribute("FNUMINT", counts[i]);
                        i++;
                    }
                }
            }

            this.numNewFeat += result.Count;
            return result;
        }

        /// <summary>
        /// Runs the chosen placement routine once per filtered line; firstPos and lastPos are set
        /// here for that routine's use.
        /// </summary>
        private List<BaseFeature> ProcessLines(GridCell cell, LineToPointModeValues method, FilterEvaluator filterEval)
        {
            List<BaseFeature> lines = cell.FilteredFeatures(filterEval);
            List<BaseFeature> result = new List<BaseFeature>();
            foreach (BaseFeature line in lines)
            {
                this.firstPos = line.GetVertex(0);
                this.lastPos = line.GetVertex(line.NumberOfVertices() - 1);
                List<Vector3D> localLine = line.LocalVertices();
                if (method == LineToPointModeValues.VERTEX)
                {
                    result.AddRange(this.ProcessLineVertex(localLine, line));
                }
                else if (method == LineToPointModeValues.SINGLE)
                {
                    result.AddRange(this.ProcessLineSingle(localLine, line));
                }
                else if (method == LineToPointModeValues.CONTINUOUS)
                {
                    result.AddRange(this.ProcessLineContinuous(localLine, line));
                }
                else
                {
                    throw new NotSupportedException(string.Format("Method {0} is not supported", method));
                }
            }

            return result;
        }

        /// <summary>
        /// Puts one point exactly on each vertex. Its heading follows the line at that vertex: the
        /// first and last vertices use their single adjacent segment, and inner vertices use the
        /// direction from the previous to the next vertex.
        /// </summary>
        private List<BaseFeature> ProcessLineVertex(List<Vector3D> localLine, BaseFeature line)
        {
            List<BaseFeature> result = new List<BaseFeature>();
            for (int i = 0; i < line.NumberOfVertices(); i++)
            {
                PointFeature newPoint = new PointFeature(line.GetVertex(i));
                result.Add(newPoint);
                this.numNewFeat++;

                if (this.inheritParentAttr)
                {
                    line.CopyAttributesTo(newPoint);
                }

                newPoint.AddAttribute(this.name, this.value, this.attrType);

                Vector3D rico;
                if (i == 0)
                {
                    rico = (localLine[i + 1] - localLine[i]).Normalize();
                }
                else if (i == line.NumberOfVertices() - 1)
                {
                    rico = (localLine[i] - localLine[i - 1]).Normalize();
                }
                else
                {
                    rico = (localLine[i + 1] - localLine[i - 1]).Normalize();
                }

                // Same formula as GetHeading; a direction at 30 degrees to the +Y axis yields 150.
                double heading = 180 - rico.Normalize().AngleWith(new Vector3D(0, 1, 0));
                newPoint.AddAttribute(this.hdgAttr, heading);
            }

            return result;
        }

        /// <summary>
        /// Places points at random spacing measured along the path across vertices, each shifted
        /// sideways from the line. A point is due once remainder plus the length walked on the
        /// segment exceeds distance. With distance fixed at 30, a 100-long segment and a starting
        /// remainder of 10, points land at 20, 50 and 80, and 20 carries into the next segment.
        /// </summary>
        private List<BaseFeature> ProcessLineSingle(List<Vector3D> localLine, BaseFeature line)
        {
            List<BaseFeature> result = new List<BaseFeature>();

            this.SetNewDistance();
            this.SetNewOffset();
            this.SetNewStartDistance();

            // the point or remainder for the current line (can change if we are going back)
            this.GetInitialRemainder();

            // When reverse is set, segments are visited from the last vertex back to the first, so
            // index and nextIndex swap roles and rico points backwards along the line.
            for (int i = 0; i < localLine.Count - 1; i++)
            {
                // forward or backward
                int index = this.reverse ? localLine.Count - i - 1 : i;
                int nextIndex = this.reverse ? localLine.Count - i - 2 : i + 1;

                double segmentLength = localLine[index].Distance(localLine[nextIndex]);

                // current position on line
                double cur = 0;

                Vector3D rico = (localLine[nextIndex] - localLine[index]).Normalize();

                // The comparison is strict: a point falling exactly on the segment end is not
                // placed here, and its length carries into the next segment through remainder.
                while (this.remainder + segmentLength - cur > this.distance)
                {
                    // the current position along the line (without offset)
                    Vector3D cen = localLine[index] + (cur + this.distance - this.remainder) * rico;
                    // Sideways shift perpendicular to the segment in the horizontal plane; a
                    // negative offset moves the point to the opposite side.
                    Vector3D pos = cen + this.offset * rico.Cross(Vector3D.Up);

                    PointFeature newPoint = new PointFeature(this.coorConv.FlatEarthXYZtoLatLongWGS84(pos, this.firstPos));
                    if (this.inheritParentAttr)
                    {
                        line.CopyAttributesTo(newPoint);
                    }

                    newPoint.AddAttribute(this.name, this.value, this.attrType);
                    newPoint.AddAttribute(this.hdgAttr, LineToPoint.GetHeading(rico));
                    if (this.addModulusAttr > 0)
                    {
                        // Uses the running count before it is incremented, so FMOD cycles 0,1 or
                        // 0,1,2,3 across all single-mode points of the call, not per line.
                        newPoint.AddAttribute("FMOD", numNewFeat % addModulusAttr);
                    }

                    // update position and remainder
                    cur += this.distance - this.remainder;
                    // The next point is measured from here, so remainder resets and a fresh
                    // distance and offset are drawn for it.
                    this.remainder = 0;
                    this.SetNewDistance();
                    this.SetNewOffset();
                    result.Add(newPoint);
                    this.numNewFeat++;
                }

                // The leftover length after this segment's last point adds to the carry-over for
                // the next segment or line.
                this.remainder += segmentLength - cur;
            }

            // Stores the final carry-over at the end where the walk finished.
            this.AddRemainderToDict();
            return result;
        }

        private static double GetHeading(Vector3D rico)
        {
            return 180 - rico.AngleWith(new Vector3D(0, 1, 0));
        }

        /// <summary>
        /// Shifts each segment sideways by the current offset and rejoins neighbours where their
        /// shifted lines meet, so corners keep the same offset on both sides. When two shifted
        /// segments report no usable intersection or are collinear, the end of the first one is
        /// used. The result has as many vertices as the input, and the input needs at least two.
        /// </summary>
        private List<Vector3D> ApplyOffsetToLine(List<Vector3D> localLine)
        {
            List<Line> offsetLines = new List<Line>();
            for (int i = 0; i < localLine.Count - 1; i++)
            {
                Vector3D p1 = localLine[i];
                Vector3D p2 = localLine[i + 1];
                Vector3D dir = (p2 - p1).Normalize().Cross(Vector3D.Up);
                Line l = new Line(p1 + dir * offset, p2 + dir * offset);
                offsetLines.Add(l);
            }

            List<Vector3D> result = new List<Vector3D>();
            result.Add(offsetLines[0].StartPoint);
            for (int i = 0; i < offsetLines.Count - 1; i++)
            {
                Line l1 = offsetLines[i];
                Line l2 = offsetLines[i + 1];

                LineIntersection inter = new LineIntersection(l1, l2);

                if (inter.DoIntersect && !inter.AreCoAlighed)
                {
                    result.Add(inter.Intersection);
                }
                else
                {
                    result.Add(l1.EndPoint);
                }
            }

            result.Add(offsetLines[offsetLines.Count - 1].EndPoint);
            return result;
        }

        /// <summary>
        /// Builds a chain of positions along the offset line whose straight-line spacing is
        /// distance, then emits one point at the middle of each link, headed along that link. Near
        /// the end of the line the spacing is halved up to four times, so the chain reaches closer
        /// to the last vertex; each link's halving level is appended to the value as "_2", "_4",
        /// "_8" or "_16".
        /// </summary>
        private List<BaseFeature> ProcessLineContinuous(List<Vector3D> localLine, BaseFeature line)
        {
            this.SetNewDistance();
            this.SetNewOffset();

            int extra = 0;
            List<Vector3D> newPos = new List<Vector3D>();
            // Records for each chain position the halving level in effect when it was placed; this
            // later picks the value suffix.
            Dictionary<Vector3D, int> extraParents = new Dictionary<Vector3D, int>();

            localLine = ApplyOffsetToLine(localLine);

            newPos.Add(localLine[0]);
            if (extraParents.ContainsKey(localLine[0]))
            {
                extraParents[localLine[0]] = extra;
            }
            else
            {
                extraParents.Add(localLine[0], extra);
            }

            Vector3D lastPosition = localLine[0];
            for (int i = 0; i < localLine.Count - 1; i++)
            {
                // d is the straight distance from the last chain position to the end of the
                // current segment; points are placed while d is at least distance.
                double d = (localLine[i + 1] - lastPosition).Length();
                Vector3D rico = (localLine[i + 1] - localLine[i]).Normalize();
                bool createdPoint = false;
                bool complete = false;

                while (!complete)
                {
                    if (d >= this.distance)
                    {
                        Vector3D newPoint;
                        // Later points on the same segment lie simply distance further along it.
                        if (createdPoint)
                        {
                            newPoint = lastPosition + this.distance * rico;
                        }
                        else
                        {
                            // The first point on a segment is measured from lastPosition, which
                            // may still lie on the previous segment, so the step cuts the corner.
                            double otherDist = (localLine[i] - lastPosition).Length();

                            Vector3D riSho = (lastPosition - localLine[i]).Normalize();

                            // When the previous vertex is more than distance away, the point is
                            // placed towards that vertex, along the previous segment.
                            if (otherDist > this.distance)
                            {
                                newPoint = lastPosition - this.distance * riSho;
                            }
                            else
                            {
                                // Otherwise, find t with |V + t*rico - lastPosition| = distance,
                                // where V is vertex i. Writing sol = -t gives sol² +
                                // 2·otherDist·dot·sol + otherDist² - distance² = 0. Since
                                // otherDist ≤ distance, c ≤ 0, so the roots are real and the
                                // smaller one is ≤ 0, which puts the point at or ahead of V on the
                                // segment. With otherDist 3, distance 5 and dot 0, sol is -4, a
                                // point 4 along the segment.
                                double dot = riSho.Dot(rico);
                                double a = 1;
                                double b = 2 * otherDist * dot;
                                double c = otherDist * otherDist - this.distance * this.distance;

                                double s = Math.Sqrt(b * b - 4 * a * c);

                                double sol1 = (-b + s) / (2 * a);
                                double sol2 = (-b - s) / (2 * a);
                                double sol = Math.Min(sol1, sol2);

                                newPoint = localLine[i] - sol * rico;
                            }
                        }

                        newPos.Add(newPoint);
                        if (extraParents.ContainsKey(newPoint))
                        {
                            extraParents[newPoint] = extra;
                        }
                        else
                        {
                            extraParents.Add(newPoint, extra);
                        }

                        lastPosition = newPoint;

                        createdPoint = true;
                        d = (localLine[i + 1] - lastPosition).Length();
                    }

                    // On the last segment, when the rest is shorter than distance or halving has
                    // already begun, the spacing is halved and the loop retried. This happens at
                    // most four times, down to a sixteenth of the drawn distance.
                    if (i == localLine.Count - 2)
                    {
                        if ((d < this.distance || extra > 0) && extra < 4)
                        {
                            // This changes the field itself; SetNewDistance at the next line's
                            // start draws a fresh value.
                            this.distance /= 2;
                            extra++;
                            continue;
                        }
                    }

                    // The loop ends once no full step fits, or after the fourth halving.
                    if (d < this.distance)
                    {
                        complete = true;
                    }
                    else if (extra >= 4)
                    {
                        complete = true;
                    }
                }
            }

            // n chain positions give n-1 points, one at each link's midpoint.
            List<BaseFeature> result = new List<BaseFeature>();
            for (int i = 0; i < newPos.Count - 1; i++)
            {
                Vector3D pos = (newPos[i] + newPos[i + 1]) / 2;
                PointFeature newPoint = new PointFeature(this.coorConv.FlatEarthXYZtoLatLongWGS84(pos, this.firstPos));
                
                Vector3D rico = (newPos[i + 1] - newPos[i]).Normalize();
                newPoint.AddAttribute(this.hdgAttr, LineToPoint.GetHeading(rico));

                // The level comes from the link's end position; level 2 turns the value "post"
                // into "post_4".
                int extraValue = extraParents[newPos[i + 1]];
                string extraString = string.Empty;
                if (extraValue > 0)
                {
                    extraString = "_" + Math.Pow(2, extraValue).ToString();
                }

                if (this.inheritParentAttr)
                {
                    line.CopyAttributesTo(newPoint);
                }

                newPoint.AddAttribute(this.name, this.value + extraString, this.attrType);
                result.Add(newPoint);
                this.numNewFeat++;
            }

            return result;
        }

        /// <summary>
        /// Saves the carry-over at the endpoint where the walk ended: lastPos going forward,
        /// firstPos when reversed. An existing entry for that position is kept.
        /// </summary>
        private void AddRemainderToDict()
        {
            if (!this.reverse && !this.remainderDict.ContainsKey(this.lastPos))
            {
                this.remainderDict.Add(this.lastPos, this.remainder);
            }
            else if (this.reverse && !this.remainderDict.ContainsKey(this.firstPos))
            {
                this.remainderDict.Add(this.firstPos, this.remainder);
            }
        }

        /// <summary>
        /// Chooses where the walk starts and its starting carry-over. With no stored value, the
        /// first point lands startDistance from the start: with distance 50 and start distance 10,
        /// remainder is 40, so the first point falls 50 - 40 = 10 along. A value stored at this
        /// line's first vertex continues the walk forward from there; failing that, a value at the
        /// last vertex makes the walk start there in reverse.
        /// </summary>
        private void GetInitialRemainder()
        {
            this.reverse = false;
            this.remainder = this.distance - this.startDistance;

            if (this.remainderDict.ContainsKey(this.firstPos))
            {
                this.remainder = this.remainderDict[this.firstPos];
            }
            else if (this.remainderDict.ContainsKey(this.lastPos))
            {
                this.remainder = this.remainderDict[this.lastPos];
                this.reverse = true;
            }
            else
            {
                // Records the start value, so lines that begin later at the same vertex start with
                // the same carry-over.
                this.remainderDict.Add(this.firstPos, this.remainder);
            }
        }
    }
}
