/*
 * Abstract feature that works out "special" attribute values from its own geometry, on top of the
 * stored attributes it inherits. GetSpecialAttributes maps a category name to a private method.
 * That method builds its result from the vertex accessors and the minimum-area polygon that
 * subclasses provide. Lengths, angles and headings are measured after each vertex is converted
 * from WGS84 lat/long into a local flat-earth frame with CoordinateConverter. Layer and source
 * file are stored as indices into the shared AttributeValueIndexer and carried over by
 * CopyAttributesTo. Nothing is cached, so every request recomputes from the geometry.
 */
using System.Globalization;
using EvviRex.Coordinates;
using EvviRex.Geometry;
using OSGeo.OSR;

namespace EvviRex.scenProc.DataModel;

public abstract class BaseFeature : Attributes
{
    /// <summary>
    /// Tolerance in degrees around 90 for counting a turn as perpendicular. A turn of 88 counts,
    /// since |88 - 90| = 2 &lt; 3; a turn of 86 does not.
    /// </summary>
    private const double PERPENDICULAR_EPS = 3.0;

    /// <summary>
    /// Minimum absolute dot product of two unit directions for their edges to share a group in
    /// GetParallelDict. 0.98 allows about 11.5 degrees of difference.
    /// </summary>
    private const double PARALLEL_DOT_THRESHOLD = 0.98;

    /// <summary>
    /// Minimum ratio of true area to minimum-rectangle area (FAREARAT) for GetShapeAttribute to
    /// treat a shape as a rectangle or square.
    /// </summary>
    private const double RECTANGLE_AREA_RATIO_THRESHOLD = 0.98;

    /// <summary>
    /// Minimum ratio of shortest to longest side for a rectangle-like shape to be reported as
    /// SQUARE.
    /// </summary>
    private const double SQUARE_RATIO_THRESHOLD = 0.98;

    /// <summary>
    /// Minimum ratio of shortest to longest center-to-vertex distance for a shape to qualify as a
    /// circle.
    /// </summary>
    private const double CIRCLE_RADIUS_RATIO_THRESHOLD = 0.95;

    private const double CIRCLE_AREA_EPS = 0.05;

    /// <summary>
    /// -1 means no layer was set; GetLayerAttribute then returns an empty string.
    /// </summary>
    private int _layerIndex = -1;

    private int _fileIndex = -1;

    public abstract BoundingBox GetBoundingBox();

    public abstract Polygon GetMinimumAreaPolygon();

    protected abstract double GetArea();

    /// <summary>
    /// Hole -1 selects the outer ring; FeatureMasker walks -1 and then holes 0 to NumberOfHoles() -
    /// 1.
    /// </summary>
    public abstract int NumberOfVertices(int hole = -1);

    public abstract int NumberOfHoles();

    /// <summary>
    /// Loops in this class pass indices up to NumberOfVertices() + 1 (see GetAnglesList). They
    /// depend on the implementation to resolve indices at or past the vertex count.
    /// </summary>
    public abstract Vector3D GetVertex(int index = 0, int hole = -1);

    public abstract BaseFeature Copy(bool copyAttributes = true);

    public abstract void SetElevation(double elevation);

    public abstract void SetVertexElevation(double elevation, int index, int hole = -1);

    public abstract void ReProject(CoordinateTransformation coordinateTransformation);

    public abstract List<BaseFeature> Simplify(double tolerance);

    public abstract List<BaseFeature> Subtract(PolygonFeature poly);

    public abstract List<BaseFeature> Intersection(PolygonFeature poly);

    public abstract List<BaseFeature> Buffer(double size);

    protected abstract AttributeString GetFeatureTypeAttribute();

    /// <summary>
    /// For each vertex i, measures the turn from edge i→i+1 to edge i+1→i+2. Both edges are first
    /// converted into a flat frame centred on vertex 0. The result is folded into [-180, 180] so
    /// its sign gives the turn direction, which GetConvexAttribute relies on.
    /// </summary>
    private List<double> GetAnglesList()
    {
        CoordinateConverter coordinateConverter = new CoordinateConverter();
        List<double> list = new List<double>();
        for (int i = 0; i < NumberOfVertices(); i++)
        {
            Vector3D current = coordinateConverter.LatLongWGS84toFlatEarthXYZ(GetVertex(i), GetVertex(0));
            Vector3D next = coordinateConverter.LatLongWGS84toFlatEarthXYZ(GetVertex(i + 1), GetVertex(0));
            Vector3D afterNext = coordinateConverter.LatLongWGS84toFlatEarthXYZ(GetVertex(i + 2), GetVertex(0));
            Vector3D edge = next - current;
            Vector3D nextEdge = afterNext - next;
            double angle = edge.AngleWith(nextEdge);
            // Folding example: 270 becomes -90, and -200 becomes 160.
            if (angle > 180.0)
            {
                angle -= 360.0;
            }
            if (angle < -180.0)
            {
                angle += 360.0;
            }
            list.Add(angle);
        }
        return list;
    }

    private AttributeDouble GetRandomAttribute()
    {
        // The seed comes from the bounding-box center, so identical geometry gives the same value
        // in [0, 1) on every call.
        return new AttributeDouble(new Random(GetBoundingBox().Center.GetSeed()).NextDouble());
    }

    private AttributeInteger GetNumberOfVerticesAttribute()
    {
        return new AttributeInteger(NumberOfVertices());
    }

    /// <summary>
    /// Checks every edge, including the closing edge from the last vertex. Because the start value
    /// is double.MaxValue, a feature with no vertices returns double.MaxValue.
    /// </summary>
    private AttributeDouble GetMinimumSideAttribute()
    {
        double minimumSide = double.MaxValue;
        for (int i = 0; i < NumberOfVertices(); i++)
        {
            Vector3D vertex = GetVertex(i);
            Vector3D nextVertex = GetVertex(i + 1);
            double sideLength = CalculateLength(new Edge(vertex, nextVertex));
            if (sideLength < minimumSide)
            {
                minimumSide = sideLength;
            }
        }
        return new AttributeDouble(minimumSide);
    }

    /// <summary>
    /// Starts at 0, so a feature with no vertices returns 0.
    /// </summary>
    private AttributeDouble GetMaximumSideAttribute()
    {
        double maximumSide = 0.0;
        for (int i = 0; i < NumberOfVertices(); i++)
        {
            Vector3D vertex = GetVertex(i);
            Vector3D nextVertex = GetVertex(i + 1);
            double sideLength = CalculateLength(new Edge(vertex, nextVertex));
            if (sideLength > maximumSide)
            {
                maximumSide = sideLength;
            }
        }
        return new AttributeDouble(maximumSide);
    }

    /// <summary>
    /// Area of the minimum-area rectangle rather than the feature's own area. It is the product of
    /// the lengths of edges 0 and 1 of that rectangle; for example, sides of 30 and 10 give 300.
    /// </summary>
    private AttributeDouble GetAreaAttribute()
    {
        Polygon minimumAreaPolygon = GetMinimumAreaPolygon();
        double firstSide = CalculateLength(minimumAreaPolygon.GetEdge(0));
        double secondSide = CalculateLength(minimumAreaPolygon.GetEdge(1));
        return new AttributeDouble(firstSide * secondSide);
    }

    /// <summary>
    /// True area divided by the minimum-rectangle area, which is 1 for a rectangle. A right
    /// triangle that fills half its rectangle gives 0.5.
    /// </summary>
    private AttributeDouble GetAreaRatioAttribute()
    {
        double area = GetArea();
        return new AttributeDouble(area / GetAreaAttribute().DoubleValue());
    }

    private AttributeDouble GetLengthAttribute()
    {
        // Length is the longer of the two adjacent sides of the minimum-area rectangle;
        // GetWidthAttribute takes the shorter one.
        Polygon minimumAreaPolygon = GetMinimumAreaPolygon();
        double firstSide = CalculateLength(minimumAreaPolygon.GetEdge(0));
        double secondSide = CalculateLength(minimumAreaPolygon.GetEdge(1));
        return new AttributeDouble(Math.Max(firstSide, secondSide));
    }

    private AttributeDouble GetWidthAttribute()
    {
        Polygon minimumAreaPolygon = GetMinimumAreaPolygon();
        double firstSide = CalculateLength(minimumAreaPolygon.GetEdge(0));
        double secondSide = CalculateLength(minimumAreaPolygon.GetEdge(1));
        return new AttributeDouble(Math.Min(firstSide, secondSide));
    }

    private AttributeDouble GetHeadingAttribute()
    {
        // Heading follows the direction of edge 0 of the minimum-area rectangle.
        return new AttributeDouble(CalculateHeading(GetMinimumAreaPolygon().GetEdge(0)));
    }

    private AttributeDouble GetCircumferenceAttribute()
    {
        return new AttributeDouble(GetCircumference());
    }

    /// <summary>
    /// Width over length, so a square gives 1 and a 10 by 40 rectangle gives 0.25.
    /// </summary>
    private AttributeDouble GetRatioAttribute()
    {
        double width = GetWidthAttribute().DoubleValue();
        double length = GetLengthAttribute().DoubleValue();
        return new AttributeDouble(width / length);
    }

    /// <summary>
    /// Counts vertices whose turn lies within PERPENDICULAR_EPS of +90 or -90.
    /// </summary>
    private AttributeInteger GetNumberOfPerpendicularAnglesAttribute()
    {
        List<double> anglesList = GetAnglesList();
        int perpendicularCount = 0;
        foreach (double item in anglesList)
        {
            if (Math.Abs(Math.Abs(item) - 90.0) < PERPENDICULAR_EPS)
            {
                perpendicularCount++;
            }
        }
        return new AttributeInteger(perpendicularCount);
    }

    /// <summary>
    /// Counts direction groups that hold a single edge. A rectangle forms two groups of two edges
    /// and gives 0; a triangle gives 3.
    /// </summary>
    private AttributeInteger GetNumberOfNotParallelEdgesAttribute()
    {
        Dictionary<Vector3D, List<Line>> parallelDict = GetParallelDict();
        int notParallelCount = 0;
        foreach (var item in parallelDict)
        {
            if (item.Value.Count < 2)
            {
                notParallelCount++;
            }
        }
        return new AttributeInteger(notParallelCount);
    }

    /// <summary>
    /// After sorting, the smallest and largest turns sharing a sign means every turn goes the same
    /// way, which gives 1. A turn of exactly 0 has sign 0, so a straight-through vertex at either
    /// end of the sorted list gives 0.
    /// </summary>
    private AttributeInteger GetConvexAttribute()
    {
        List<double> anglesList = GetAnglesList();
        anglesList.Sort();
        if (Math.Sign(anglesList[0]) != Math.Sign(anglesList[^1]))
        {
            return new AttributeInteger(0);
        }
        return new AttributeInteger(1);
    }

    private AttributeString GetLayerAttribute()
    {
        if (_layerIndex == -1)
        {
            return new AttributeString(string.Empty);
        }
        return new AttributeString(AttributeValueIndexer.Instance.GetLayerValue(_layerIndex));
    }

    /// <summary>
    /// FROMFILE returns only the file-name part of the stored path; FROMPATH returns the full
    /// stored string.
    /// </summary>
    private AttributeString GetFromFileAttribute()
    {
        if (_fileIndex != -1)
        {
            return new AttributeString(Path.GetFileName(AttributeValueIndexer.Instance.GetFileValue(_fileIndex)));
        }
        return new AttributeString(string.Empty);
    }

    private AttributeString GetFromPathAttribute()
    {
        if (_fileIndex == -1)
        {
            return new AttributeString(string.Empty);
        }
        return new AttributeString(AttributeValueIndexer.Instance.GetFileValue(_fileIndex));
    }

    /// <summary>
    /// Checks run in order: rectangle or square, then L-shape, then circle, else OTHER. Square
    /// versus rectangle is decided on the feature's own edges: sides of 10 and 9.9 give 0.99, which
    /// is SQUARE, while 10 and 9 give RECTANGLE.
    /// </summary>
    private AttributeString GetShapeAttribute()
    {
        if ((NumberOfVertices() == 4 && GetNumberOfPerpendicularAnglesAttribute().IntegerValue() == 4) || GetAreaRatioAttribute().DoubleValue() > RECTANGLE_AREA_RATIO_THRESHOLD)
        {
            double minimumSide = GetMinimumSideAttribute().DoubleValue();
            double maximumSide = GetMaximumSideAttribute().DoubleValue();
            if (!(minimumSide / maximumSide > SQUARE_RATIO_THRESHOLD))
            {
                return new AttributeString("RECTANGLE");
            }
            return new AttributeString("SQUARE");
        }
        if (NumberOfVertices() == 6 && GetNumberOfPerpendicularAnglesAttribute().IntegerValue() == 6)
        {
            return new AttributeString("LSHAPE");
        }
        // Distances come sorted, so First/Last is shortest over longest. The mean distance defines
        // a reference circle whose area the feature must match within 5%. Example: a mean of 9.9
        // gives π·98.01 ≈ 307.9, so an area of 310 gives a ratio of about 1.007 and passes.
        List<double> centerRadiusList = GetCenterRadiusList();
        double area = GetArea();
        double circleArea = Math.PI * Math.Pow(centerRadiusList.Average(), 2.0);
        double areaRatio = area / circleArea;
        if (centerRadiusList.First() / centerRadiusList.Last() > CIRCLE_RADIUS_RATIO_THRESHOLD && areaRatio > 0.95 && areaRatio < 1.05)
        {
            return new AttributeString("CIRCLE");
        }
        return new AttributeString("OTHER");
    }

    /// <summary>
    /// Maps a category name to its computed value; any name not listed returns AttributeMissing.
    /// </summary>
    public override AttributeValue GetSpecialAttributes(string category)
    {
        switch (category)
        {
            case "FTYPE":
                return GetFeatureTypeAttribute();
            case "FRAND":
                return GetRandomAttribute();
            case "FNUMVERT":
                return GetNumberOfVerticesAttribute();
            case "FMAXSIDE":
                return GetMaximumSideAttribute();
            case "FMINSIDE":
                return GetMinimumSideAttribute();
            case "FAREA":
                return GetAreaAttribute();
            case "FAREARAT":
                return GetAreaRatioAttribute();
            case "FLENGTH":
                return GetLengthAttribute();
            case "FWIDTH":
                return GetWidthAttribute();
            case "FHEADING":
                return GetHeadingAttribute();
            case "FCIRCUM":
                return GetCircumferenceAttribute();
            case "FRATIO":
                return GetRatioAttribute();
            case "FNUMPERPANG":
                return GetNumberOfPerpendicularAnglesAttribute();
            case "FNUMNOTPAR":
                return GetNumberOfNotParallelEdgesAttribute();
            case "FCONVEX":
                return GetConvexAttribute();
            case "FLAYER":
                return GetLayerAttribute();
            case "FROMFILE":
                return GetFromFileAttribute();
            case "FROMPATH":
                return GetFromPathAttribute();
            case "FSHAPE":
                return GetShapeAttribute();
            default:
                return new AttributeMissing();
        }
    }

    /// <summary>
    /// Distances are measured from the bounding-box center, not a centroid, and sorted ascending.
    /// </summary>
    private List<double> GetCenterRadiusList()
    {
        List<double> list = new List<double>();
        Vector3D center = GetBoundingBox().Center;
        for (int i = 0; i < NumberOfVertices(); i++)
        {
            Vector3D vertex = GetVertex(i);
            Edge e = new Edge(center, vertex);
            list.Add(CalculateLength(e));
        }
        list.Sort();
        return list;
    }

    /// <summary>
    /// Perimeter summed over every edge, including the closing edge reached through
    /// GetVertex(NumberOfVertices()).
    /// </summary>
    protected virtual double GetCircumference()
    {
        double circumference = 0.0;
        for (int i = 0; i < NumberOfVertices(); i++)
        {
            Vector3D vertex = GetVertex(i);
            Vector3D nextVertex = GetVertex(i + 1);
            Edge e = new Edge(vertex, nextVertex);
            circumference += CalculateLength(e);
        }
        return circumference;
    }

    /// <summary>
    /// Groups edges by direction in a flat frame centred on vertex 0. Each direction is normalized
    /// and turned to face the (1,1,0) half-plane, with its line reversed to match. It then joins
    /// the first group whose key direction has |dot| &gt; PARALLEL_DOT_THRESHOLD; otherwise it
    /// starts a new group keyed by its own direction. Later edges are compared against the key
    /// only, never against the other members.
    /// </summary>
    public Dictionary<Vector3D, List<Line>> GetParallelDict()
    {
        CoordinateConverter coordinateConverter = new CoordinateConverter();
        Vector3D b = new Vector3D(1.0, 1.0, 0.0).Normalize();
        Dictionary<Vector3D, List<Line>> dictionary = new Dictionary<Vector3D, List<Line>>();
        Vector3D origin = GetVertex(0);
        for (int i = 0; i < NumberOfVertices(); i++)
        {
            Vector3D start = coordinateConverter.LatLongWGS84toFlatEarthXYZ(GetVertex(i), origin);
            Vector3D end = coordinateConverter.LatLongWGS84toFlatEarthXYZ(GetVertex(i + 1), origin);
            Line line = new Line(start, end);
            Vector3D direction = line.Direction.Normalize();
            // Skips zero-length edges. The negated test also skips a NaN length.
            if (!(direction.Length() > 0.0))
            {
                continue;
            }
            // Example: a west-pointing edge (-1,0) has a negative dot with (1,1)/√2, so it is
            // flipped to east and can share a group with the opposite east-pointing edge.
            if (direction.Dot(b) < 0.0)
            {
                direction.Flip();
                line = new Line(end, start);
            }
            bool added = false;
            foreach (KeyValuePair<Vector3D, List<Line>> item in dictionary)
            {
                double dot = item.Key.Dot(direction);
                if (Math.Abs(dot) > PARALLEL_DOT_THRESHOLD)
                {
                    // Near the flip boundary an opposite edge can land on the other side, so it
                    // is reversed to face the same way as the group key.
                    if (dot < 0.0)
                    {
                        line = new Line(line.EndPoint, line.StartPoint);
                    }
                    dictionary[item.Key].Add(line);
                    added = true;
                    break;
                }
            }
            if (!added)
            {
                dictionary.Add(direction, new List<Line>());
                dictionary[direction].Add(line);
            }
        }
        return dictionary;
    }

    /// <summary>
    /// Converts the end vertex into a flat frame centred on the start vertex; the length of that
    /// vector is the edge length.
    /// </summary>
    protected static double CalculateLength(Edge e)
    {
        CoordinateConverter coordinateConverter = new CoordinateConverter();
        return coordinateConverter.LatLongWGS84toFlatEarthXYZ(e.EndVertex.Coor, e.StartVertex.Coor).Length();
    }

    /// <summary>
    /// Turns the edge into a unit vector in the start-centred flat frame and returns the negated
    /// angle between it and the (0,1,0) axis.
    /// </summary>
    private static double CalculateHeading(Edge e)
    {
        CoordinateConverter coordinateConverter = new CoordinateConverter();
        Vector3D v = coordinateConverter.LatLongWGS84toFlatEarthXYZ(e.EndVertex.Coor, e.StartVertex.Coor).Normalize();
        return -v.AngleWith(new Vector3D(0.0, 1.0, 0.0));
    }

    protected BaseFeature()
    {
    }

    /// <summary>
    /// Copies the inherited attributes, then the layer and file indices. Those indices point into
    /// the shared indexer, so no strings are duplicated.
    /// </summary>
    public void CopyAttributesTo(BaseFeature toFeat)
    {
        base.CopyAttributesTo(toFeat);
        toFeat._fileIndex = _fileIndex;
        toFeat._layerIndex = _layerIndex;
    }

    /// <summary>
    /// Repeated layer names map to the same shared index; SetFileAttribute does the same for files.
    /// </summary>
    public void SetLayerAttribute(string layer)
    {
        _layerIndex = AttributeValueIndexer.Instance.GetLayerIndex(layer);
    }

    public void SetFileAttribute(string file)
    {
        _fileIndex = AttributeValueIndexer.Instance.GetFileIndex(file);
    }

    /// <summary>
    /// Vertices expressed in a flat frame around origin; when no origin is given, vertex 0 is used.
    /// </summary>
    public List<Vector3D> LocalVertices(Vector3D origin = null)
    {
        CoordinateConverter coordinateConverter = new CoordinateConverter();
        List<Vector3D> list = new List<Vector3D>();
        if (origin == null)
        {
            origin = GetVertex(0);
        }
        for (int i = 0; i < NumberOfVertices(); i++)
        {
            Vector3D v = GetVertex(i);
            Vector3D item = coordinateConverter.LatLongWGS84toFlatEarthXYZ(v, origin);
            list.Add(item);
        }
        return list;
    }

    /// <summary>
    /// An existing attribute wins even when its name would also parse as a number.
    /// </summary>
    public double GetAttributeOrParseAsDouble(string attrName)
    {
        if (HasAttribute(attrName))
        {
            return GetAttribute(attrName).DoubleValue();
        }
        // A non-attribute name is parsed as a number in the invariant culture, e.g. "12.5" gives
        // 12.5. Anything else gives 0.
        if (!double.TryParse(attrName, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var result))
        {
            return 0.0;
        }
        return result;
    }
}
