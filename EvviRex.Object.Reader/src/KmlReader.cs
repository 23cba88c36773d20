/*
 * Turns a KML document into a Scenery by walking its Placemark elements. Each Placemark either
 * loads the model its Model element links to, through a second reader, or becomes a simple
 * extruded building built from an extruded Polygon. ReadFormat starts an empty Scenery in _scenery
 * and parses the file three times, once per namespace binding. Every helper selects elements
 * through the prefix "ns" in _namespaceManager, so only elements in that pass's namespace match.
 * Placemarks are gathered from the root, from its Folder and Document children, and recursively
 * from nested Folders, and each result is merged into _scenery.
 */
using EvviRex.Object.DataModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Utils;

namespace EvviRex.Object.Reader;

class KmlReader : ObjectReader
{
    /// <summary>
    /// Reads the model files named by Model links; CleanUp is passed on to it.
    /// </summary>
    private readonly ObjectReader _daeReader;
    /// <summary>
    /// Collects the output of all namespace passes of one ReadFormat call; it is null outside a
    /// read.
    /// </summary>
    private Scenery? _scenery;
    /// <summary>
    /// Replaced at the start of each namespace pass and used by every helper, so the helpers only
    /// work while ParseKml is running.
    /// </summary>
    private XmlNamespaceManager? _namespaceManager;

    internal KmlReader(ObjectReader daeReader) : base(false, ["kml"], ["Keyhole Markup Language"],
        [Interfaces.Interfaces.ShortFormat.KML], [], false, TextureLayoutStyle.NotSpecified, false)
    { _daeReader = daeReader; }

    public override bool CanRead(string filename)
    {
        // The extension check runs first, so only .kml files are loaded as XML; any load or parse
        // exception means the file is not readable, and the root element must be named kml.
        if (Path.GetExtension(filename.ToLower()) != ".kml") return false;
        try { XmlDocument xmlDoc = new XmlDocument(); xmlDoc.Load(filename); return xmlDoc.DocumentElement?.Name == "kml"; } catch { }
        return false;
    }

    internal override void CleanUp() { _daeReader.CleanUp(); _scenery = null; }
    internal override Scenery ReadFormat(string filename, List<string>? liveries = null)
    { _scenery = []; ParseKml(filename); return _scenery; }

    /// <summary>
    /// Each pass reloads the file; an XPath prefix bound to the empty namespace matches only
    /// unqualified elements, so a document yields content only in the pass whose namespace it uses.
    /// </summary>
    private void ParseKml(string filename)
    { ParseKml(filename, "http://earth.google.com/kml/2.1"); ParseKml(filename, "http://www.opengis.net/kml/2.2"); ParseKml(filename, ""); }
    
    private void ParseKml(string filename, string ns)
    {
        XmlDocument xmlDoc = new(); xmlDoc.Load(filename);
        XmlElement? root = xmlDoc.DocumentElement; if (root == null) return;
        _namespaceManager = new XmlNamespaceManager(xmlDoc.NameTable); _namespaceManager.AddNamespace("ns", ns);

        // Placemarks directly under the root come first, then Folder and Document children, which
        // are both handled by ParseFolder.
        ParsePlacemarks(filename, root);
        foreach (XmlNode node in root.SelectNodes($"ns:Folder", _namespaceManager)!) ParseFolder(filename, node);
        foreach (XmlNode node in root.SelectNodes($"ns:Document", _namespaceManager)!) ParseFolder(filename, node);
    }

    /// <summary>
    /// Descends only into nested Folder elements, so a Document inside a Folder is not visited.
    /// </summary>
    private void ParseFolder(string filename, XmlNode folder)
    { ParsePlacemarks(filename, folder); foreach (XmlNode node in folder.SelectNodes($"ns:Folder", _namespaceManager)!) ParseFolder(filename, node); }

    private void ParsePlacemarks(string filename, XmlNode folder)
    {
        foreach (XmlNode node in folder.SelectNodes($"ns:Placemark", _namespaceManager)!)
        {
            XmlNode? name = node.SelectSingleNode($"ns:name", _namespaceManager);
            // Models and Polygons are read from the same Placemark; when there is no name,
            // buildings get an empty name.
            foreach (XmlNode model in node.SelectNodes($"ns:Model", _namespaceManager)!) ReadModel(filename, model);
            foreach (XmlNode polygon in node.SelectNodes($"ns:Polygon", _namespaceManager)!) ReadPolygon(polygon, name != null ? name.InnerText : "");
        }
    }

    private void ReadPolygon(XmlNode polygon, string name)
    {
        // Only polygons whose extrude value converts to 1 become buildings; all others are skipped
        // without a log entry.
        XmlNode? extruded = polygon.SelectSingleNode($"ns:extrude", _namespaceManager);
        if (extruded == null) return;
        if (Converter.ToInt(extruded.InnerText) != 1) return;
        XmlNode? polygonNode = polygon.SelectSingleNode($"ns:outerBoundaryIs", _namespaceManager);
        if (polygonNode == null) return;
        Polygon outer = ReadPolygon(polygonNode);
        List<Polygon> inner = [];
        // Each innerBoundaryIs is a hole: it is cut out of the roof and gets walls of its own.
        foreach (XmlNode innerPolygon in polygon.SelectNodes($"ns:innerBoundaryIs", _namespaceManager)!) inner.Add(ReadPolygon(innerPolygon));
        Scenery building = CreateBuilding(outer, inner, name);
        _scenery!.InsertScenery(building);
    }

    private static Scenery CreateBuilding(Polygon outerPolygon, List<Polygon> innerPolygons, string name)
    {
        // Vertices arrive as longitude, latitude, altitude (X, Y, Z). The centre of the outer
        // ring's bounding box becomes the local origin, and every ring is converted to flat-earth
        // coordinates around it, so the model sits near zero and is positioned by the placement.
        Scenery scenery = []; Vector3D offset = outerPolygon.GetBoundingBox().Center; Polygon outer = CreateLocalPolygon(outerPolygon, offset);
        List<Polygon> inner = []; foreach (Polygon polygon in innerPolygons) inner.Add(CreateLocalPolygon(polygon, offset));
        ObjectModel model = new(UpAxis.RightHandedZUp, -999) { Name = name }; ModelPart part = model.GetPart(model.RootNode, new (0.75, 0.75, 0.75));
        // AddWalls may flip the rings in place, and AddRoof runs afterwards on the same objects,
        // so the roof is built from the reoriented rings.
        AddWalls(part, outer); foreach (Polygon polygon in inner) AddWalls(part, polygon, false); AddRoof(part, outer, inner);
        // ObjectPlacement takes latitude before longitude, hence offset.Y before offset.X; the
        // placement refers to the model by its Guid.
        scenery.AddItem(model); scenery.AddItem(new ObjectPlacement(offset.Y, offset.X, model.Guid)); return scenery;
    }
    
    private static void AddRoof(ModelPart part, Polygon outerPolygon, List<Polygon> innerPolygons)
    {
        // Starts from the whole outer ring and subtracts each hole from every piece in turn. One
        // subtraction can split a piece or remove it, so the list is rebuilt on each round.
        List<Polygon> results = [outerPolygon];
        foreach (Polygon inner in innerPolygons)
        {
            List<Polygon> temp = [];
            foreach (Polygon outer in results)
            {
                BooleanOperator bo = new(outer, inner); temp.AddRange(bo.AminusB);
            }
            results = temp;
        }

        List<Triangle> triangles = [];
        // The normal is computed and stored on the polygon before triangulation.
        foreach (Polygon polygon in results) { polygon.SetNormal(polygon.GetNormal()); triangles.AddRange(Triangulator.TriangulatePolygon(polygon)); }
        part.AddTriangles(triangles);
    }
    
    private static void AddWalls(ModelPart part, Polygon polygon, bool outer = true)
    {
        if (polygon == null) return;
        Vector3D normal = polygon.GetNormal();
        // Outer rings are flipped when their normal points down and holes when it points up, so
        // hole walls are wound opposite to outer walls.
        if ((outer && normal.Dot(Vector3D.Up) < 0) || (!outer && normal.Dot(Vector3D.Up) > 0)) polygon.FlipPolygon();
        List<Triangle> triangles = [];
        for (int i = 0; i < polygon.NumberOfVertices; i++)
        {
            // Each edge from vertex i to vertex i+1 becomes a quad reaching from Z = 0 up to the
            // vertex heights, split into two triangles. For v1 = (0, 0, 10) and v2 = (5, 0, 10),
            // the corners are (0,0,0), (5,0,0), (5,0,10) and (0,0,10).
            Vector3D v1 = polygon.GetVertex(i).Coor, v2 = polygon.GetVertex(i + 1).Coor;
            Triangle triangle1 = new (new (v1.X, v1.Y, 0), new (v2.X, v2.Y, 0), new (v2.X, v2.Y, v2.Z));
            Triangle triangle2 = new (new (v1.X, v1.Y, 0), new (v2.X, v2.Y, v2.Z), new (v1.X, v1.Y, v1.Z));
            triangle1.SetVertexNormal(); triangle2.SetVertexNormal();
            triangles.Add(triangle1); triangles.Add(triangle2);
        }
        part.AddTriangles(triangles);
    }

    private static Polygon CreateLocalPolygon(Polygon polygon, Vector3D refPoint)
    {
        // Null input gives null, which AddWalls checks for.
        if (polygon == null) return null!;
        CoordinateConverter cc = new(); Polygon converted = new();
        // Each vertex is converted relative to refPoint, the shared origin of all rings of one
        // building.
        foreach (Vector3D vector in polygon.Vertices) converted.AddVertex(new (cc.LatLongWGS84toFlatEarthXYZ(vector, refPoint)));
        return converted;
    }
    
    private Polygon ReadPolygon(XmlNode boundaryNode)
    {
        XmlNode? linearRing = boundaryNode.SelectSingleNode($"ns:LinearRing", _namespaceManager);
        XmlNode? coordinates = linearRing?.SelectSingleNode($"ns:coordinates", _namespaceManager);
        Polygon polygon = new();
        // The coordinates text is a whitespace-separated list of comma-separated tuples, and empty
        // entries from repeated spaces or line breaks are dropped. Each tuple needs at least three
        // values, and the boundary needs a LinearRing with a coordinates child.
        foreach (string vertexString in coordinates!.InnerText.Split(new[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] values = vertexString.Split(',');
            polygon.AddVertex(new (new (Converter.ToDouble(values[0], 0, true), Converter.ToDouble(values[1], 0, true),
                Converter.ToDouble(values[2], 0, true))));
        }
        return polygon;
    }
    
    private void ReadModel(string filename, XmlNode model)
    {
        XmlNode? location = model.SelectSingleNode($"ns:Location", _namespaceManager);
        // Location and its latitude, longitude and altitude children are required; a missing one
        // throws at the null-forgiving access.
        double latitude = Converter.ToDouble(location!.SelectSingleNode($"ns:latitude", _namespaceManager)!.InnerText, 0, true);
        double longitude = Converter.ToDouble(location.SelectSingleNode($"ns:longitude", _namespaceManager)!.InnerText, 0, true);

        ObjectPlacement placement = new(latitude, longitude)
        { Altitude = Converter.ToDouble(location.SelectSingleNode($"ns:altitude", _namespaceManager)!.InnerText, 0, true) };

        XmlNode? orientation = model.SelectSingleNode($"ns:Orientation", _namespaceManager);
        if (orientation != null)
        {
            placement.Heading = Converter.ToDouble(orientation.SelectSingleNode($"ns:heading", _namespaceManager)!.InnerText, 0, true);
            // The KML tilt value is stored as pitch.
            placement.Pitch = Converter.ToDouble(orientation.SelectSingleNode($"ns:tilt", _namespaceManager)!.InnerText, 0, true);
            placement.Roll = Converter.ToDouble(orientation.SelectSingleNode($"ns:roll", _namespaceManager)!.InnerText, 0, true);
        }

        XmlNode? scale = model.SelectSingleNode($"ns:Scale", _namespaceManager);
        // Only the x factor is read and used as the single scale of the placement.
        if (scale != null) placement.Scale = Converter.ToDouble(scale.SelectSingleNode($"ns:x", _namespaceManager)!.InnerText, 0, true);

        Dictionary<string, string> aliases = ReadAliases(model);
        // A Model must have a Link child; the model path comes from the href inside it.
        XmlNode? link = model.SelectSingleNode($"ns:Link", _namespaceManager)!.SelectSingleNode($"ns:href", _namespaceManager);
        string modelFile = string.Empty; if (link != null) modelFile = link.InnerText;
        if (modelFile.Length == 0) { RaiseLogEvent("Skipping placement without model reference", Interfaces.Events.EventLogLevel.Warning); return; }
        // References beginning with http: are refused.
        if (modelFile.StartsWith("http:")) { RaiseLogEvent("KML files that reference models from the web are not supported", Interfaces.Events.EventLogLevel.Error); return; }
        string kmlFolder = Path.GetDirectoryName(filename)!;
        string fullFilename = Path.Combine(kmlFolder, modelFile);
        // The path is resolved against the KML file's folder and must stay inside it, so a
        // relative path that climbs out with .. is rejected.
        if (!IsInsideFolder(kmlFolder, fullFilename)) { RaiseLogEvent("KML files that reference models outside their folder are not supported", Interfaces.Events.EventLogLevel.Error); return; }
        // The model is read through ReadFormat, the format entry point of the other reader.
        Scenery scenery = _daeReader.ReadFormat(fullFilename);

        if (scenery.ActiveObjectModel != null)
        {
            scenery.ActiveObjectModel.FilePath = fullFilename;
            scenery.ActiveObjectModel.Name = Path.GetFileNameWithoutExtension(fullFilename);
            // In every material of the loaded model, each ResourceMap source path is passed to
            // ReplaceTexture with its target path.
            foreach (Material material in scenery.ActiveObjectModel.MaterialList)
                foreach (KeyValuePair<string, string> alias in aliases) material.ReplaceTexture(alias.Key, alias.Value);
            // The placement is added only when a model was loaded, but the loaded Scenery is
            // merged either way.
            placement.GUID = scenery.ActiveObjectModel.Guid;
            scenery.AddItem(placement);
        }

        _scenery!.InsertScenery(scenery);
    }

    private static bool IsInsideFolder(string folder, string path)
    {
        string baseFull = Path.GetFullPath(folder.Length == 0 ? "." : folder);
        // A trailing separator is added so that a sibling folder with a longer name, such as
        // data\kmlx next to data\kml, fails the prefix test. An empty folder means the current
        // directory, and case is ignored.
        string root = Path.EndsInDirectorySeparator(baseFull) ? baseFull : baseFull + Path.DirectorySeparatorChar;
        return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
    }

    private Dictionary<string, string> ReadAliases(XmlNode model)
    {
        XmlNode? resourceMap = model.SelectSingleNode($"ns:ResourceMap", _namespaceManager);
        if (resourceMap == null) return [];
        Dictionary<string, string> aliases = [];
        foreach (XmlNode alias in resourceMap.SelectNodes($"ns:Alias", _namespaceManager)!)
        {
            XmlNode? target = alias.SelectSingleNode($"ns:targetHref", _namespaceManager);
            XmlNode? source = alias.SelectSingleNode($"ns:sourceHref", _namespaceManager);
            // Forward slashes become backslashes in both paths. A pair that lacks either href is
            // ignored, and a repeated sourceHref makes Dictionary.Add throw.
            if (source != null && target != null) aliases.Add(source.InnerText.Replace('/','\\'), target.InnerText.Replace('/','\\'));
        }
        return aliases;
    }
}
