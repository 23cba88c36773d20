/*
 * Creates point features along the line features of each grid cell in one of two modes. In single
 * mode each line is walked edge by edge in local coordinates, and a point is dropped after every
 * randomly drawn distance, pushed sideways by a random offset. The length left over at a line's
 * end is stored under that end vertex, so a later line that starts or ends there continues the
 * spacing. In continuous mode the whole line is shifted sideways first. Points are then stepped
 * along it at a fixed chord length, which is halved up to four times near the end, and a feature
 * is placed midway between each pair of neighbouring points. New points carry the given attribute,
 * a heading attribute and WGS84 coordinates computed around the line's first vertex, and they join
 * their cell once all of that cell's lines are done.
 */
using System;
using System.Collections.Generic;
using EvviRex.ObjectModel3D;
using EvviRex.Coordinates;
using EvviRex.Utils;

namespace EvviRex.scenProc
{
    public class PlacePointsAlongLine : ProcStep
    {
        CoordinateConverter coorConv;
        /// <summary>
        /// Leftover walked length keyed by a line end vertex. It is created once per Process call,
        /// so in single mode spacing carries over between lines in any cell that share an end
        /// vertex, in the order the lines are visited.
        /// </summary>
        Dictionary<Vector3d, double> remainderDict;
        /// <summary>
        /// Geographic first and last vertex of the line being processed; firstPos is the reference
        /// for converting local points back to WGS84, and both are looked up in remainderDict.
        /// </summary>
        Vector3d firstPos, lastPos;
        string filter;
        /// <summary>
        /// distance and offset hold the current random draws between the min and max bounds; single
        /// mode redraws them after every point, continuous mode draws once per line and then halves
        /// distance near the end.
        /// </summary>
        double minDistance, maxDistance, distance, minOffset, maxOffset, offset;
        string attribute, value, hdgAttr;
        int numNewFeat;
        /// <summary>
        /// Single mode only: length walked since the last placed point, so the next point falls
        /// distance minus remainder further along.
        /// </summary>
        double remainder;
        /// <summary>
        /// True when the line's last vertex, not its first, had a stored remainder, so the line is
        /// walked from its end.
        /// </summary>
        bool reverse;
        double startDistance;

        public override string Name()
        {
            return "PLACEPOINTSALONGLINE";
        }

        public override string SampleLine()
        {
            return "PLACEPOINTSALONGLINE|filter|mode|distance|offset|startDistance|attribute|value|headingAttr";
        }

        public override string DescriptionText()
        { 
            return "Create new point features along the specified line features." + Environment.NewLine +
                "The filter specifies along which features the points should" + Environment.NewLine +
                "be created. You can either use SINGLE or CONTINUOUS mode," + Environment.NewLine +
                "Please see the manual for the differences between those modes" + Environment.NewLine +
                "Distance specifies two values, the distance between" + Environment.NewLine +
                "the new points is randomly chosen  between the two specified" + Environment.NewLine +
                "values. If you enter the same value twice you will get a constant" + Environment.NewLine +
                "distance. Offset specifies the distance perpendicular to the" + Environment.NewLine +
                "line feature. Once again two values need to be given and the" + Environment.NewLine +
                "offset is chosen randomly between them. startDistance specifies" + Environment.NewLine +
                "how far from the start of the line the first point feature should" + Environment.NewLine +
                "be placed. Attribute and value specify the attribute that will be" + Environment.NewLine +
                "added so you can identify the new features in other steps. Heading" + Environment.NewLine +
                "attribute is the name of the new attribute that will store the" + Environment.NewLine +
                "heading value of the newly created points";
        }

        public override ProcStepStatus Status()
        {
            return ProcStepStatus.Normal;
        }

        public override string DepricatedReplacedBy()
        {
            return String.Empty;
        }

        public override void Clean()
        {
            remainderDict = null;
            coorConv = null;
            firstPos = null;
            lastPos = null;
        }

        public override int MinimumAttributes()
        {
            return 8;
        }

        public override int MaximumAttributes()
        {
            return 8;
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
                    return AttributeType.AlongLineMode;
                case 2:
                    return AttributeType.Number2NoZero;
                case 3:
                    return AttributeType.Number2;
                case 4:
                    return AttributeType.Number;
                case 5:
                    return AttributeType.String;
                case 6:
                    return AttributeType.String;
                case 7:
                    return AttributeType.String;
                default:
                    return AttributeType.None;
            }
        }

        /// <summary>
        /// Reports the marker attribute with its one value and the heading attribute with no fixed
        /// values; arguments 5 and 7 must differ because Dictionary.Add throws on a duplicate key.
        /// </summary>
        public override Dictionary<string, List<string>> ScanAttributes(string[] arguments)
        {
            Dictionary<string, List<string>> att = new Dictionary<string,List<string>>();

            string attribute = arguments[5];
            string value = arguments[6];
            string heading = arguments[7];

            att.Add(attribute, new List<string>());
            att[attribute].Add(value);

            att.Add(heading, new List<string>());

            return att;
        }
        
        private void SetNewDistance()
        {
            distance = GetNewRandomValue(minDistance, maxDistance);
        }

        private void SetNewOffset()
        {
            offset = GetNewRandomValue(minOffset, maxOffset);
        }

        /// <summary>
        /// Scales RandomHelper's NextDouble into the span between the bounds: min 5, max 15 and a
        /// draw of 0.3 give 8, and equal bounds give that bound on every call.
        /// </summary>
        private static double GetNewRandomValue(double min, double max)
        {
            double diff = max - min;
            return min + diff * RandomHelper.Instance.NextDouble();            
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            // First construct all the different arguments and put them in variables in a more easy to handle form
            filter = arguments[0];
            // Any mode text other than CONTINUOUS selects single mode.
            int along = 0;
            if (arguments[1] == "CONTINUOUS")
            {
                along = 1;
            }

            string[] dstr = arguments[2].Split(';');
            minDistance = Convert.ToDouble(dstr[0]);
            maxDistance = Convert.ToDouble(dstr[1]);

            string[] offsetStr = arguments[3].Split(';');
            minOffset = Convert.ToDouble(offsetStr[0]);
            maxOffset = Convert.ToDouble(offsetStr[1]);

            startDistance = Convert.ToDouble(arguments[4]);
            attribute = arguments[5];
            value = arguments[6];
            
            hdgAttr = arguments[7];

            remainderDict = new Dictionary<Vector3d, double>();
            coorConv = new CoordinateConverter();

            RaiseEventLogMessage("Placing point features along lines with filter " + filter + "...",
                EvviRex.Interfaces.EventLogLevel.Info);

            int numCells = cells.Count;
            int curCell = 0;
            numNewFeat = 0;

            foreach (GridCell cell in cells)
            {
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCells), "Placing point features");

                List<BaseFeature> lines = cell.FilteredFeatures("FTYPE=LINE;" + filter);
                List<BaseFeature> newFeatures = new List<BaseFeature>();
                foreach (BaseFeature line in lines)
                {
                    firstPos = line.GetVertex(0);
                    lastPos = line.GetVertex(line.NumberOfVertices() - 1);
                    List<Vector3d> localLine = line.LocalVertices();
                    if (along == 0)
                    {
                        newFeatures.AddRange(ProcessLine(localLine));
                    }
                    else
                    {
                        newFeatures.AddRange(ProcessLineContinuous(localLine));
                    }
                }

                cell.Features.AddRange(newFeatures);
                curCell++;
            }

            RaiseEventLogMessage("Created " + numNewFeat + " point features", EvviRex.Interfaces.EventLogLevel.Info);
        }    

        /// <summary>
        /// Walks the line edge by edge, carrying the remainder field across edges so that spacing
        /// is measured along the whole polyline rather than per edge. GetInitialRemainder supplies
        /// the start value and AddRemainderToDict stores what is left.
        /// </summary>
        private List<BaseFeature> ProcessLine(List<Vector3d> localLine)
        {
            List<BaseFeature> newFeatures = new List<BaseFeature>();

            SetNewDistance();
            SetNewOffset();
            GetInitialRemainder();

            for (int i = 0; i < localLine.Count - 1; i++)
            {
                
                // In reverse the edges are taken from the end: with 4 vertices, i = 0 gives index
                // 3 and indexNext 2, and i = 2 gives 1 and 0.
                int index = (reverse) ? localLine.Count - i - 1 : i;
                int indexNext = (reverse) ? localLine.Count - i - 2 : i + 1;

                double length = localLine[index].Distance(localLine[indexNext]);
                double passedLength = 0.0;
                Vector3d dir = (localLine[indexNext] - localLine[index]).Normalize();

                // A point fits while remainder plus the unwalked part of the edge exceeds
                // distance. Example: edge length 25, distance 10, remainder 0 gives points at 10
                // and 20, and the last 5 is carried on.
                while (remainder + length - passedLength > distance)
                {
                    // We can place a feature on this edge
                    PointFeature ft = new PointFeature();
                    ft.AddAttribute(attribute, value);
                    // Heading is 180 minus the angle between the edge direction and +Y, so every
                    // point on one edge gets the same heading.
                    double hdg = 180.0 - dir.AngleWith(new Vector3d(0.0, 1.0, 0.0));
                    
                    ft.AddAttribute(hdgAttr, hdg.ToString());

                    // Calculate coordinates
                    Vector3d nextPos = localLine[index] + (passedLength + distance - remainder) * dir;
                    // Each point is pushed sideways along dir × Up by its own offset; a negative
                    // offset puts it on the opposite side.
                    nextPos += offset * dir.Cross(Vector3d.Up);

                    ft.AddVertex(coorConv.FlatEarthXYtoLatLongWGS84(nextPos, firstPos));

                    // The walked length moves up to the new point and remainder is cleared,
                    // because further points on this edge are measured from passedLength alone; a
                    // fresh distance and offset are drawn next.
                    passedLength += distance - remainder;
                    remainder = 0.0;
                    SetNewDistance();
                    SetNewOffset();

                    newFeatures.Add(ft);
                    numNewFeat++;
                }
                // The unused tail of the edge is added to remainder, so the next edge's first
                // point lies distance minus remainder from that edge's start: with 5 left and
                // distance 10 it falls 5 into the next edge.
                remainder += length - passedLength;

            }

            // Finally after stepping through all edges we add the remainder to the remainderDict
            AddRemainderToDict();
            
            return newFeatures;
        }

        /// <summary>
        /// Shifts each edge sideways along its own dir × Up, then rejoins the shifted edges. The
        /// two ends come from the first and last shifted edge, and each inner corner is the
        /// intersection of its two neighbouring shifted edges, or the end of the first one when
        /// LineIntersection reports no intersection or collinear lines. The result keeps the
        /// input's vertex count and needs at least two vertices.
        /// </summary>
        private List<Vector3d> ApplyOffsetToLine(List<Vector3d> localLine)
        {
            List<Line> offsetLines = new List<Line>();

            for (int i = 0; i < localLine.Count - 1; i++)
            {
                Vector3d p1 = localLine[i];
                Vector3d p2 = localLine[i + 1];
                Vector3d dir = (p2 - p1).Normalize();
                Vector3d left = dir.Cross(Vector3d.Up);
                Line l = new Line(p1 + left * offset, p2 + left * offset);
                offsetLines.Add(l);
            }

            List<Vector3d> offsetPoints = new List<Vector3d>();
            offsetPoints.Add(offsetLines[0].StartPoint);
            for(int i = 0; i < offsetLines.Count - 1; i++)
            {
                Line l1 = offsetLines[i];
                Line l2 = offsetLines[i + 1];
                LineIntersection intersect = new LineIntersection(l1, l2);
                if (intersect.DoIntersect && !intersect.AreCoAlighed)
                {
                    offsetPoints.Add(intersect.Intersection);
                }
                else
                {
                    offsetPoints.Add(l1.EndPoint);
                }
            }
            offsetPoints.Add(offsetLines[offsetLines.Count - 1].EndPoint);

            return offsetPoints;
        }

        /// <summary>
        /// Continuous mode: on the offset line, each new point is exactly distance from the
        /// previous one as a straight chord, also across corners. Features are then placed between
        /// neighbouring points.
        /// </summary>
        private List<BaseFeature> ProcessLineContinuous(List<Vector3d> localLine)
        {
            SetNewDistance();
            SetNewOffset();

            int level = 0;
            
            List<Vector3d> placePoints = new List<Vector3d>();
            Dictionary<Vector3d, int> levelDict = new Dictionary<Vector3d, int>();

            localLine = ApplyOffsetToLine(localLine);

            placePoints.Add(localLine[0]);

            // levelDict records the halving level at which each point was placed; an equal point
            // overwrites the entry instead of throwing.
            if (levelDict.ContainsKey(localLine[0]))
            {
                levelDict[localLine[0]] = level;
            }
            else
            {
                levelDict.Add(localLine[0], level);
            }

            Vector3d seedPoint = localLine[0];

            for (int i = 0; i < localLine.Count - 1; i++)
            {
                // Straight-line distance from the last placed point to the end of edge i; points
                // are added only while it exceeds distance.
                double length = (localLine[i + 1] - seedPoint).Length();
                Vector3d dir = (localLine[i + 1] - localLine[i]).Normalize();
                // initial stays false until the first point on edge i is placed, since that point
                // may have to bridge the corner from a seed left on the previous edge.
                bool initial = false;
                bool stop = false;
                while (!stop)
                {
                    if(length > distance)
                    {
                        Vector3d newPoint;
                        if (initial)
                        {
                            newPoint = seedPoint + distance * dir;
                        }
                        else
                        {
                            //Note that previous seeds can only have been set on the previous edge, so we only search 
                            // for seeds near the previous edge. Also we only need to do this once every line
                            double a, b, c, xN, quadA, quadB, quadC, quadRoot, quadSol1, quadSol2, xNpow;
                            double dist1 = (localLine[i] - seedPoint).Length();
                            Vector3d dirSeedToPrev = (seedPoint - localLine[i]).Normalize();
                            if (dist1 > distance)
                            {
                                // If the seed is farther than distance from the edge's start
                                // vertex, the point steps distance from the seed toward that
                                // vertex.
                                newPoint = seedPoint - distance * dirSeedToPrev;
                            }
                            else
                            {
                                // Otherwise the point is localLine[i] + t·dir with |point − seed|
                                // = distance, and with s = −t this gives s² + 2·dist1·xN·s +
                                // dist1² − distance² = 0. Example: dist1 3, distance 5 and edges
                                // at right angles (xN 0) give s² − 16 = 0, so s = ±4.
                                xN = dirSeedToPrev.Dot(dir);
                                a = 1.0;
                                b = 2.0 * dist1 * xN;
                                c = (dist1 * dist1) - (distance * distance);

                                quadA = (a);
                                quadB = (b);
                                quadC = (c);

                                quadRoot = Math.Sqrt((quadB * quadB) - (4.0 * quadA * quadC));
                                quadSol1 = (-quadB + quadRoot) / (2.0 * quadA);
                                quadSol2 = (-quadB - quadRoot) / (2.0 * quadA);
                                
                                // Because dist1 ≤ distance the constant term is not positive, so
                                // the smaller root is at most zero and t = −s is the solution
                                // ahead along the edge: 4 in the example, a 3-4-5 triangle.
                                xNpow = Math.Min(quadSol1, quadSol2);
                                

                                newPoint = localLine[i] + -xNpow * dir;
                            }
                        }

                        placePoints.Add(newPoint);
                        
                        if (levelDict.ContainsKey(newPoint))
                        {
                            levelDict[newPoint] = level;
                        }
                        else
                        {
                            levelDict.Add(newPoint, level);
                        }

                        seedPoint = newPoint;
                        initial = true;
                        length = (localLine[i + 1] - seedPoint).Length();

                       
                    }
                    // On the last edge, once the rest is shorter than distance, distance is halved
                    // and level raised, up to level 4 (1/16 of the draw). From level 1 on it
                    // halves on every pass, so each level adds at most one point. Example: 7 left
                    // and distance 10 give level 1 at 5 with one point leaving 2, level 2 at 2.5
                    // with none, and level 3 at 1.25 with one.
                    if(i == localLine.Count - 2)
                    {
                        if(length < distance || level > 0)
                        {
                            if(level < 4)
                            {
                                distance /= 2.0;
                                level++;
                                continue;
                            }
                        }
                    }
                    if (length < distance)
                    {
                        stop = true;
                    }
                    else if (level >= 4)
                    {
                        stop = true;
                    }
                }
            }


            List<BaseFeature> features = new List<BaseFeature>();
            // One feature per pair of neighbouring points, so n points give n − 1 features, each
            // at the chord midpoint and headed along the chord.
            for (int i = 0; i < placePoints.Count - 1; i++)
            {
                PointFeature ft = new PointFeature();
                Vector3d dir = (placePoints[i + 1] - placePoints[i]).Normalize();
                double hdg = 180.0 - dir.AngleWith(new Vector3d(0.0, 1.0, 0.0));
                ft.AddAttribute(hdgAttr, hdg.ToString());

                Vector3d nextPos = (placePoints[i] + placePoints[i + 1]) / 2;
                ft.AddVertex(coorConv.FlatEarthXYtoLatLongWGS84(nextPos, firstPos));

                // The later point's level selects a suffix of 2 to that power: level 0 adds none,
                // and level 2 turns value into value_4, which marks features made from halved
                // spacing.
                int curLevel = levelDict[placePoints[i + 1]];
                string lvlStr = String.Empty;
                if (curLevel > 0)
                {
                    lvlStr = "_" + Math.Pow(2, curLevel);
                }
                ft.AddAttribute(attribute, value + lvlStr);
                features.Add(ft);
                numNewFeat++;
            }

            return features;
        }

        /// <summary>
        /// Stores the leftover under the vertex where the walk ended (lastPos going forward,
        /// firstPos in reverse) unless that vertex already has an entry, so the first value stored
        /// there is kept.
        /// </summary>
        private void AddRemainderToDict()
        {
            if (!reverse && !remainderDict.ContainsKey(lastPos))
            {
                remainderDict.Add(lastPos, remainder);
            }
            else if(reverse && !remainderDict.ContainsKey(firstPos))
            {
                remainderDict.Add(firstPos, remainder);
            }
        }

        /// <summary>
        /// The default remainder of distance − startDistance puts the first point at startDistance:
        /// distance 10 and start 3 give 7, so the first point is at 10 − 7 = 3. A stored remainder
        /// at the first vertex continues forward, and one at the last vertex reverses the walk.
        /// Otherwise the default is stored under firstPos, so a later line ending there starts from
        /// it.
        /// </summary>
        private void GetInitialRemainder()
        {
            reverse = false;
            remainder = distance - startDistance;
            
            if (remainderDict.ContainsKey(firstPos))
            {
                remainder = remainderDict[firstPos];
            }
            else if (remainderDict.ContainsKey(lastPos))
            {
                remainder = remainderDict[lastPos];
                reverse = true;
            }
            else
            {
                remainderDict.Add(firstPos, remainder);
            }
        }
    }
}
