/*
 * Keeps one process-wide catalog of attribute summaries keyed by attribute name, created on first
 * access to Instance. Attributes registers every attribute name it stores here, and a fresh or
 * cleared catalog is seeded with the built-in F-prefixed feature attributes. The first type
 * registered for a name wins; later registrations of that name with another type are ignored.
 */
using System.Collections.Generic;

namespace EvviRex.scenProc.DataModel;

public class AttributeSummaryDictionary
{
    private static AttributeSummaryDictionary? instance;
    /// <summary>
    /// Returns whichever dictionary is current, and Clear replaces that object, so a reference
    /// taken before Clear keeps the old entries.
    /// </summary>
    public Dictionary<string, AttributeSummary> Dictionary => summaryDict;
    private Dictionary<string, AttributeSummary> summaryDict = null!;
    private readonly object _lockObj = new();
        
    private AttributeSummaryDictionary() {
        InitDictionary();
    }

    /// <summary>
    /// Created lazily with ??= on the first access.
    /// </summary>
    public static AttributeSummaryDictionary Instance => instance ??= new AttributeSummaryDictionary();

    /// <summary>
    /// Serializes adds under _lockObj, since Dictionary is not safe for concurrent writes; an
    /// existing name keeps its summary and type.
    /// </summary>
    public void AddAttribute(string name, AttributeType type)
    {
        lock (_lockObj) {
            if (!summaryDict.ContainsKey(name))
                summaryDict.Add(name, new AttributeSummary(name, type));

        }

    }

    /// <summary>
    /// Rebuilds rather than empties, so the built-in entries are present again afterwards.
    /// </summary>
    public void Clear()
    {
        InitDictionary();
    }

    /// <summary>
    /// Seeds the same nineteen names that Attributes.IsSpecialCategory lists, with the types
    /// Attributes.GetSpecialAttributesType gives them. FTYPE and FSHAPE are also seeded with their
    /// known values, and numeric entries start with the inverted extreme Min and Max of a new
    /// summary.
    /// </summary>
    private void InitDictionary() {
        summaryDict = new Dictionary<string, AttributeSummary>();
        AttributeSummary attr = new AttributeSummary("FTYPE", AttributeType.String, "Type of feature");
        attr.AddValue("POINT");
        attr.AddValue("LINE");
        attr.AddValue("POLYGON");
        attr.AddValue("RASTER");
        summaryDict.Add("FTYPE", attr);
        summaryDict.Add("FRAND", new AttributeSummary("FRAND", AttributeType.Double, "Random value"));
        summaryDict.Add("FROMFILE", new AttributeSummary("FROMFILE", AttributeType.String, "Name of the file the feature comes from"));
        summaryDict.Add("FROMPATH", new AttributeSummary("FROMPATH", AttributeType.String, "Full path of the file the feature comes from"));
        summaryDict.Add("FLAYER", new AttributeSummary("FLAYER", AttributeType.String, "Layer from which the feature has been read (not all formats support layers"));
        summaryDict.Add("FWIDTH", new AttributeSummary("FWIDTH", AttributeType.Double, "Width of the minimum area polygon of the feature"));
        summaryDict.Add("FLENGTH", new AttributeSummary("FLENGTH", AttributeType.Double, "Length of the minimum area polygon of the feature"));
        summaryDict.Add("FHEADING", new AttributeSummary("FHEADING", AttributeType.Double, "Heading of the minimum area polygon of the feature"));
        summaryDict.Add("FCIRCUM", new AttributeSummary("FCIRCUM", AttributeType.Double, "Circumference of the feature, for line features this is the length along of the line"));
        summaryDict.Add("FAREA", new AttributeSummary("FAREA", AttributeType.Double, "Area of the minimum area polygon of the feature"));
        summaryDict.Add("FAREARAT", new AttributeSummary("FAREARAT", AttributeType.Double, "Ratio between the area of the feature and the area of the bounding box"));
        summaryDict.Add("FMAXSIDE", new AttributeSummary("FMAXSIDE", AttributeType.Double, "Length of the longest edge of the feature"));
        summaryDict.Add("FMINSIDE", new AttributeSummary("FMINSIDE", AttributeType.Double, "Length of the shortest edge of the feature"));
        summaryDict.Add("FNUMVERT", new AttributeSummary("FNUMVERT", AttributeType.Integer, "Number of vertices of the feature"));
        summaryDict.Add("FNUMPERPANG", new AttributeSummary("FNUMPERPANG", AttributeType.Integer, "Number of 90 degree angles in the feature"));
        summaryDict.Add("FNUMNOTPAR", new AttributeSummary("FNUMNOTPAR", AttributeType.Integer, "Number of edges that do not have another edge that is parallel"));
        summaryDict.Add("FCONVEX", new AttributeSummary("FCONVEX", AttributeType.Integer, "1 if polygon is convex, 0 if polygon is concave"));
        summaryDict.Add("FRATIO", new AttributeSummary("FRATIO", AttributeType.Double, "Ratio between the width and the length of the feature"));
        var attr2 = new AttributeSummary("FSHAPE", AttributeType.String, "The shape type for polygon features");
        attr2.AddValue("SQUARE");
        attr2.AddValue("RECTANGLE");
        attr2.AddValue("LSHAPE");
        attr2.AddValue("CIRCLE");
        attr2.AddValue("OTHER");
        summaryDict.Add("FSHAPE", attr2);
    }
}
