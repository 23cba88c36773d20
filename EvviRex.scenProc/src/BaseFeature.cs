/*
 * Holds the string attributes and derived shape measures shared by feature types, while subclasses
 * supply the vertices, area, bounding box and minimum-area polygon through the abstract members at
 * the end. Stored attributes live in a dictionary. Categories such as FAREA or FCONVEX are
 * computed on request by GetSpecialAttributes, and GetAttribute checks the dictionary first and
 * falls back to that computation. Geometric measures first convert vertices to a flat-earth XY
 * frame relative to vertex 0. Layer and source file are kept as indices into the shared
 * AttributeValueIndexer and turned back into strings only when FLAYER, FROMFILE or FROMPATH is
 * asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EvviRex.ObjectModel3D;
using EvviRex.Coordinates;
using EvviRex.Utils;

namespace EvviRex.scenProc
{
    public abstract class BaseFeature
    {
        /// <summary>
        /// Index into AttributeValueIndexer for the layer name; -1 means none was set, and FLAYER
        /// then yields null.
        /// </summary>
        private int layerIndex = -1;
        /// <summary>
        /// Same scheme for the source file; -1 makes FROMFILE and FROMPATH yield an empty string.
        /// </summary>
        private int fileIndex = -1;

        /// <summary>
        /// Stored attributes by category; repeated additions to one category are kept as a single
        /// string joined with ';'.
        /// </summary>
        private readonly Dictionary<string, string> attributes;

        public BaseFeature()
        {
            attributes = new Dictionary<string, string>();
            // Every feature starts with a random FRAND value, which later additions replace rather
            // than append to.
            this.AddAttribute("FRAND", RandomHelper.Instance.NextDouble().ToString());
        }

        public void AddAttribute(string category, string value)
        {
            this.AddAttribute(category, value, false);
        }

        /// <summary>
        /// Merge rules: a new category is inserted; an existing FTYPE is never changed, even with
        /// singleValue true; FRAND, or any category when singleValue is true, is replaced; anything
        /// else is appended, so adding "a" then "b" to one category leaves "a;b".
        /// </summary>
        public void AddAttribute(string category, string value, bool singleValue)
        {
            if (!HasAttribute(category))
            {
                attributes.Add(category, value);
            }
            else if (category == "FTYPE")
            {
                //type already given
            }
            else if (singleValue || category == "FRAND")
            {
                attributes[category] = value;
            }
            else
            {
                attributes[category] = attributes[category] + ";" + value;
            }
        }

        internal void RemoveAttribute(string category)
        {
            if (HasAttribute(category))
                attributes.Remove(category);
        }

        /// <summary>
        /// True for exactly the categories GetSpecialAttributes computes from the geometry or the
        /// stored indices rather than reading from the dictionary.
        /// </summary>
        internal bool IsSpecialCategory(string category)
        {
            if (category == "FNUMVERT" || category == "FMINSIDE"
                || category == "FAREA" || category == "FAREARAT" || category == "FLENGTH"
                || category == "FWIDTH" || category == "FRATIO" || category == "FNUMPERPANG"
                || category == "FNUMNOTPAR" || category == "FCONVEX" || category == "FROMFILE"
                || category == "FROMPATH" || category == "FLAYER")
                return true;
            return false;
        }


        internal bool HasAttribute(string category)
        {
            return attributes.ContainsKey(category);
        }

        /// <summary>
        /// Builds one turning angle per vertex: the angle between edge i to i+1 and edge i+1 to
        /// i+2, both in the flat-earth frame around vertex 0. Results are wrapped into the range
        /// -180 to 180, so 270 becomes -90, and the sign tells which way the outline turns there.
        /// </summary>
        private List<double> GetAnglesList()
        {
            //first convert the coordinates to local coordinate frame
            CoordinateConverter cc = new CoordinateConverter();
            List<double> angles = new List<double>();

            //check each angle
            for (int i = 0; i < NumberOfVertices(); i++)
            {
                EvviRex.ObjectModel3D.Vector3d tiLoc = cc.LatLongWGS84toFlatEarthXY(GetVertex(i), GetVertex(0));
                EvviRex.ObjectModel3D.Vector3d tipLoc = cc.LatLongWGS84toFlatEarthXY(GetVertex(i + 1), GetVertex(0));
                EvviRex.ObjectModel3D.Vector3d tipnLoc = cc.LatLongWGS84toFlatEarthXY(GetVertex(i + 2), GetVertex(0));

                EvviRex.ObjectModel3D.Vector3d v1 = tipLoc - tiLoc;
                EvviRex.ObjectModel3D.Vector3d v2 = tipnLoc - tipLoc;

                double angleBetween = v1.AngleWith(v2);
                if (angleBetween > 180)
                    angleBetween -= 360;
                if (angleBetween < -180)
                    angleBetween += 360;

                angles.Add(angleBetween);
            }
            return angles;
        }
        /// <summary>
        /// Groups edges by direction so that parallel edges, including opposite sides, land in one
        /// list. Each edge direction is flipped when needed so that it points into the half-plane
        /// of (1,1,0). An edge joins the first existing group whose key gives an absolute dot
        /// product above 0.98, which is within about 11.5 degrees; otherwise it starts a new group
        /// keyed by its own direction.
        /// </summary>
        internal Dictionary<Vector3d, List<EvviRex.ObjectModel3D.Line>> GetParallelDict()
        {
            CoordinateConverter cc = new CoordinateConverter();
            //the unit vectors
            EvviRex.ObjectModel3D.Vector3d upleft = new EvviRex.ObjectModel3D.Vector3d(1, 1, 0).Normalize();
            Dictionary<Vector3d, List<EvviRex.ObjectModel3D.Line>> normalsDict = new Dictionary<Vector3d, List<EvviRex.ObjectModel3D.Line>>();

            Vector3d baseVec = GetVertex(0);

            for (int i = 0; i < NumberOfVertices(); i++)
            {
                EvviRex.ObjectModel3D.Vector3d t1 = cc.LatLongWGS84toFlatEarthXY(GetVertex(i), baseVec);
                EvviRex.ObjectModel3D.Vector3d t2 = cc.LatLongWGS84toFlatEarthXY(GetVertex(i + 1), baseVec);
                EvviRex.ObjectModel3D.Line L = new Line(t1, t2);
                EvviRex.ObjectModel3D.Vector3d d = L.Direction.Normalize();
                // Flipping both d and the line keeps opposite sides of a rectangle pointing the
                // same way, so they compare with a dot product near +1.
                if (d.Dot(upleft) < 0)
                {
                    d.Flip();
                    L = new Line(t2, t1);
                }

                bool done = false;
                foreach (KeyValuePair<Vector3d, List<EvviRex.ObjectModel3D.Line>> pair in normalsDict)
                {
                    double dot = pair.Key.Dot(d);
                    if (Math.Abs(dot) > 0.98)
                    {
                        // Near the flip boundary an opposite edge can land on the other side, so it
                        // is reversed to face the same way as the group key.
                        if (dot < 0)
                            L = L.Direction.Dot(t2 - t1) > 0 ? new Line(t2, t1) : new Line(t1, t2);
                        normalsDict[pair.Key].Add(L);
                        done = true;
                        break;
                    }
                }

                // No group matched, so this edge's direction becomes a new key.
                if (!done)
                {
                    normalsDict.Add(d, new List<EvviRex.ObjectModel3D.Line>());
                    normalsDict[d].Add(L);
                }

            }
            return normalsDict;
        }

        //calculate the length of the line
        private double CalculateLength(EvviRex.ObjectModel3D.Edge e)
        {
            // The end vertex is converted relative to the start vertex, so the resulting vector
            // runs from start to end and its length is the edge length in the converter's flat
            // frame.
            CoordinateConverter cc = new CoordinateConverter();
            EvviRex.ObjectModel3D.Vector3d dirvec = cc.LatLongWGS84toFlatEarthXY(e.EndVertex.Coor, e.StartVertex.Coor);
            return dirvec.Length();
        }

        //certain attributes are calculated from the feature, rather than they are in here as a string.
        //so this function retrieves them
        internal string GetSpecialAttributes(string category)
        {

            if (category == "FNUMVERT")
            {
                return this.NumberOfVertices().ToString();
            }
            if (category == "FMINSIDE")
            {
                // With no vertices the loop is skipped and double.MaxValue is returned as text.
                double min = double.MaxValue;
                for (int i = 0; i < NumberOfVertices(); i++)
                {
                    EvviRex.ObjectModel3D.Vector3d start = GetVertex(i);
                    EvviRex.ObjectModel3D.Vector3d end = GetVertex(i + 1);
                    EvviRex.ObjectModel3D.Edge e = new EvviRex.ObjectModel3D.Edge(start, end);
                    double length = CalculateLength(e);
                    if (length < min)
                        min = length;
                }
                return min.ToString();
            }
            if (category == "FAREA")
            {
                // The first two edges of the minimum-area polygon are taken as its two side
                // lengths, so their product is that rectangle's area; sides of 20 and 50 give
                // 1000.
                EvviRex.ObjectModel3D.Polygon p = GetMinimumAreaPolygon();
                double length1 = CalculateLength(p.GetEdge(0));
                double length2 = CalculateLength(p.GetEdge(1));
                double area = length1 * length2;
                return area.ToString();
            }
            if (category == "FAREARAT")
            {
                EvviRex.ObjectModel3D.Polygon p = GetMinimumAreaPolygon();
                double length1 = CalculateLength(p.GetEdge(0));
                double length2 = CalculateLength(p.GetEdge(1));
                // Ratio of the feature's own area to the area of its minimum-area rectangle; a
                // feature that fills the rectangle gives 1, and smaller values mean a less
                // rectangular shape.
                double areaMin = GetArea();
                double fareaRat = areaMin / (length1 * length2);
                return fareaRat.ToString();
            }
            if (category == "FLENGTH")
            {
                EvviRex.ObjectModel3D.Polygon p = GetMinimumAreaPolygon();
                double length1 = CalculateLength(p.GetEdge(0));
                double length2 = CalculateLength(p.GetEdge(1));
                double length = Math.Max(length1, length2);
                return length.ToString();
            }
            if (category == "FWIDTH")
            {
                EvviRex.ObjectModel3D.Polygon p = GetMinimumAreaPolygon();
                double length1 = CalculateLength(p.GetEdge(0));
                double length2 = CalculateLength(p.GetEdge(1));
                double width = Math.Min(length1, length2);
                return width.ToString();
            }
            if (category == "FRATIO")
            {
                // Reuses the FWIDTH and FLENGTH branches through their string results; width is
                // the shorter side, so the ratio is at most 1, for example 20 / 50 = 0.4.
                double width = Convert.ToDouble(GetSpecialAttributes("FWIDTH"));
                double length = Convert.ToDouble(GetSpecialAttributes("FLENGTH"));
                return (width / length).ToString();
            }
            if (category == "FNUMPERPANG")
            {
                List<double> angles = GetAnglesList();
                Int32 count = 0;

                foreach (double ang in angles)
                {
                    double angle = (double)(ang);
                    // Counts turns within 3 degrees of a right angle in either direction, so 88
                    // and -92 both count.
                    if (Math.Abs(Math.Abs(angle) - 90) < 3)
                    {
                        count++;
                    }
                }
                return count.ToString();
            }
            if (category == "FNUMNOTPAR")
            {
                Dictionary<Vector3d, List<EvviRex.ObjectModel3D.Line>> normalsDict = GetParallelDict();
                Int32 count = 0;
                foreach (KeyValuePair<Vector3d, List<EvviRex.ObjectModel3D.Line>> pair in normalsDict)
                {
                    // A group holding one edge is an edge with no parallel partner.
                    if (pair.Value.Count < 2)
                        count++;
                }
                return count.ToString();
            }
            if (category == "FCONVEX")
            {
                List<double> angles = GetAnglesList();
                // After sorting, the first and last entries are the extremes; equal signs mean
                // every vertex turns the same way, which is reported as "1".
                angles.Sort();
                if (Math.Sign(angles[0]) == Math.Sign(angles[angles.Count - 1]))
                    return "1";
                return "0";
            }
            if (category == "FLAYER")
            {
                if (layerIndex != -1)
                    return AttributeValueIndexer.Instance.GetLayerValue(layerIndex);
                return null;
            }
            if (category == "FROMFILE")
            {
                if (fileIndex != -1)
                {
                    string fileValue = AttributeValueIndexer.Instance.GetFileValue(fileIndex);
                    // Only the file name part of the stored path; FROMPATH returns the whole
                    // value.
                    return System.IO.Path.GetFileName(fileValue);
                }
                return string.Empty;
            }
            if (category == "FROMPATH")
            {
                if (fileIndex != -1)
                {
                    return AttributeValueIndexer.Instance.GetFileValue(fileIndex);
                }
                return string.Empty;
            }

            // Unknown categories give an empty string.
            return string.Empty;
        }

        /// <summary>
        /// A stored attribute that has a special category name shadows the computed value.
        /// </summary>
        internal string GetAttribute(string category)
        {
            //first check if it's a normal attribute
            if (HasAttribute(category))
            {
                return attributes[category];
            }
            else
            {
                return GetSpecialAttributes(category);
            }
        }
        internal List<string> GetAttributes(bool includeSpecialAttributes)
        {
            List<string> result = new List<string>();

            // Only these four computed categories are listed, ahead of the stored keys; a stored
            // key with the same name would appear twice.
            if (includeSpecialAttributes)
            {
                result.Add("FWIDTH");
                result.Add("FLENGTH");
                result.Add("FAREA");
                result.Add("FAREARAT");
            }

            foreach (string cat in attributes.Keys)
            {
                result.Add(cat);
            }
            return result;
        }

        /// <summary>
        /// Goes through the target's AddAttribute, so the target keeps its FTYPE, its FRAND is
        /// replaced, and any other category it already holds gets the source value appended after
        /// ';'. The indices are copied directly, so both features resolve to the same layer and
        /// file.
        /// </summary>
        internal void CopyAttributesTo(BaseFeature toFeat)
        {
            foreach (KeyValuePair<string, string> attr in attributes)
            {
                toFeat.AddAttribute(attr.Key, attr.Value);
            }
            toFeat.fileIndex = this.fileIndex;
            toFeat.layerIndex = this.layerIndex;
        }

        internal void SetLayerAttribute(string layer)
        {
            // Stores only the index the indexer assigns to this layer string.
            this.layerIndex = AttributeValueIndexer.Instance.GetLayerIndex(layer);
        }
        internal void SetFileAttribute(string file)
        {
            this.fileIndex = AttributeValueIndexer.Instance.GetFileIndex(file);
        }

        //convert the flat earth coordinates to local coordinates (east/north)
        internal List<EvviRex.ObjectModel3D.Vector3d> LocalVertices()
        {
            CoordinateConverter cc = new CoordinateConverter();

            List<EvviRex.ObjectModel3D.Vector3d> result = new List<Vector3d>();
            // All vertices are expressed relative to vertex 0, matching the frame used by the
            // angle and parallel measures.
            EvviRex.ObjectModel3D.Vector3d origin = GetVertex(0);
            for (int i = 0; i < NumberOfVertices(); i++)
            {
                EvviRex.ObjectModel3D.Vector3d fevert = GetVertex(i);
                EvviRex.ObjectModel3D.Vector3d vert = cc.LatLongWGS84toFlatEarthXY(fevert, origin);
                result.Add(vert);
            }

            return result;
        }

        /// <summary>
        /// Geometry supplied by subclasses; the loops above request GetVertex(i + 1) and
        /// GetVertex(i + 2) for the last values of i, and the size measures read edges 0 and 1 of
        /// GetMinimumAreaPolygon.
        /// </summary>
        public abstract EvviRex.ObjectModel3D.BoundingBox GetBoundingBox();
        public abstract EvviRex.ObjectModel3D.Polygon GetMinimumAreaPolygon();
        public abstract double GetArea();

        public abstract int NumberOfVertices();
        public abstract void AddVertex(EvviRex.ObjectModel3D.Vector3d pos);
        public abstract EvviRex.ObjectModel3D.Vector3d GetVertex(int index);

        public abstract void Optimize();

        public abstract BaseFeature Copy(EvviRex.ObjectModel3D.Vector3d offset, double rotation, EvviRex.ObjectModel3D.Vector3d scale);
        /// <summary>
        /// Shorthand for a pure move: no rotation and unit scale.
        /// </summary>
        public BaseFeature Copy(EvviRex.ObjectModel3D.Vector3d offset)
        {
            return Copy(offset, 0.0, new EvviRex.ObjectModel3D.Vector3d(1, 1, 1));
        }
    }
}
