/*
 * Builds a Scenery from an XML scenery file whose root element is FSData. ReadFormat loads the
 * document, creates a new Scenery in _scenery, and then walks the root's ModelData, SceneryObject,
 * ExclusionRectangle and Rectangle children in that fixed order. Each Read method turns one node
 * into a data-model item and adds it to that shared Scenery, so none of them may run before
 * ReadFormat has created it. A ModelData node becomes either a model parsed by the injected
 * MdlReader or a lighter ObjectReference, depending on ReadModelDataAsReference. Reading ModelData
 * nodes also sets the scenery's Version, and the last such node decides it.
 */
using System.Runtime.InteropServices;
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using EvviRex.Utils.FS;

namespace EvviRex.Object.Reader.Mdl_Bgl;

/// <summary>
/// Note only a subset of BglComp 2 XML file has been implemented (no support for boilerplate / linked objects)
/// </summary>
public class XmlReader : ObjectReader
{
    /// <summary>
    /// Scenery filled by the current ReadFormat call. It is replaced on each call and set to null
    /// by CleanUp.
    /// </summary>
    private Scenery _scenery;
    /// <summary>
    /// Reused for every ModelData node when models are parsed in full, so it is cleaned up after
    /// each MDL read as well as in CleanUp.
    /// </summary>
    private readonly MdlReader _mdlReader;
    /// <summary>
    /// When true, each ModelData node adds an ObjectReference carrying the full path, GUID and
    /// statistics instead of a parsed model.
    /// </summary>
    public bool ReadModelDataAsReference { get; set; }

    internal XmlReader(MdlReader mdlReader) : base(false, ["xml"], ["BGLComp XML file"], [ShortFormat.XML_X], [],
        true, TextureLayoutStyle.FS_P3D)
    {
        _mdlReader = mdlReader;
    }

    internal override void CleanUp()
    {
        _mdlReader.CleanUp();
        _scenery = null;
    }

    /// <summary>
    /// Loads the whole document and accepts it only when the root element is named FSData. Any
    /// exception, such as a missing file or malformed XML, returns false.
    /// </summary>
    public override bool CanRead(string filename)
    {
        try
        {
            var doc = new System.Xml.XmlDocument();
            doc.Load(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));

            if (doc.DocumentElement != null)
            {
                if (doc.DocumentElement.Name == "FSData")
                    return true;
            }
        }
        catch
        {
            return false;
        }

        return false;
    }

    /// <summary>
    /// Reads the MDL, keeps only the first object model of the result, and stamps it with the XML's
    /// GUID when that GUID is not empty. A missing file logs an error and an MDL with no models
    /// logs a warning; in both cases nothing is added.
    /// </summary>
    void CreateModelDataModel(string mdlFile, Guid mdlGuid)
    {
        if (File.Exists(mdlFile))
        {
            var scenery = _mdlReader.Read(mdlFile);
            _mdlReader.CleanUp();

            if (scenery.ObjectModelList.Count > 0)
            {
                var mdlModelData = scenery.ObjectModelList[0];

                if (mdlGuid != Guid.Empty)
                    mdlModelData.Guid = mdlGuid;

                _scenery.AddItem(mdlModelData);
            }

            else
                RaiseLogEvent("MDL file is empty: " + mdlFile, EventLogLevel.Warning);
        }

        else
            RaiseLogEvent("Could not find MDL file: " + mdlFile, EventLogLevel.Error);
    }

    /// <summary>
    /// Adds a reference even when the MDL file is missing; statistics are then not read. The two
    /// GUID checks fill each side from the other. If the XML names G and the stats GUID is empty,
    /// the stats take G. If the XML gave none and the stats hold H, the reference takes H.
    /// </summary>
    void CreateModelDataReference(string mdlFile, Guid mdlGuid)
    {
        var statsReader = new MdlStatsReader();
        var mdlModelReference = new ObjectReference();
        mdlModelReference.Path = Path.GetFullPath(mdlFile);
        mdlModelReference.GUID = mdlGuid;

        if (File.Exists(mdlFile))
            mdlModelReference.Statistics = statsReader.GetStatistics(mdlFile);

        if (mdlModelReference.Statistics != null && mdlModelReference.Statistics.Guid == System.Guid.Empty)
            mdlModelReference.Statistics.Guid = mdlModelReference.GUID;

        //is the guid empty and we have statistics
        if (mdlModelReference.GUID == Guid.Empty && mdlModelReference.Statistics != null)
            mdlModelReference.GUID = mdlModelReference.Statistics.Guid;

        _scenery.AddItem(mdlModelReference);
    }

    void ReadModelData(string filename, System.Xml.XmlNode modelData)
    {
        // sourceFile is required. Without it, the null attribute's Value throws and the whole read
        // stops.
        var mdlFile = modelData.Attributes!.GetNamedItem("sourceFile").Value;

        // A path that is not rooted (no drive colon, no leading slash) is joined to the XML file's own folder
        // with a backslash, e.g. "models\a.mdl" beside "C:\s\x.xml" becomes "C:\s\models\a.mdl".
        if (!Path.IsPathRooted(mdlFile))
            mdlFile = string.Format("{0}\\{1}", Path.GetDirectoryName(filename), mdlFile);

        var mdlGuid = Guid.Empty;

        // A name attribute marks the FS2004 layout and supplies the model GUID. Without it the
        // version is assumed to be FSX and may be raised from the MDL's own statistics.
        if (modelData.Attributes.GetNamedItem("name") != null)
        {
            _scenery.Version = FsVersion.FS2004;
            var mdlGuidStr = modelData.Attributes.GetNamedItem("name").Value;

            // A dashed value is parsed as a standard GUID. Any other text goes through
            // GuidConverter.FS2004toFSX first.
            if (mdlGuidStr.Contains("-"))
                mdlGuid = new Guid(mdlGuidStr);
            else
                mdlGuid = new Guid(GuidConverter.FS2004toFSX(mdlGuidStr));
        }

        else
        {
            _scenery.Version = FsVersion.FSX;

            // Statistics are only consulted when the MDL exists and the lock check passes. Only
            // the three Prepar3D versions change the version; any other stats version leaves FSX.
            if (File.Exists(mdlFile) && !FileLocked.IsFileLocked(filename, FileAccess.Read))
            {
                var statsReader = new MdlStatsReader();
                var stats = statsReader.GetStatistics(mdlFile);

                if (stats.Version == FsVersion.Prepar3Dv3)
                    _scenery.Version = FsVersion.Prepar3Dv3;

                else if (stats.Version == FsVersion.Prepar3Dv4)
                    _scenery.Version = FsVersion.Prepar3Dv4;

                else if (stats.Version == FsVersion.Prepar3Dv44)
                    _scenery.Version = FsVersion.Prepar3Dv44;
            }
        }

        if (ReadModelDataAsReference)
            CreateModelDataReference(mdlFile, mdlGuid);
        else
            CreateModelDataModel(mdlFile, mdlGuid);
    }

    static double TryReadAttributeAsDouble(System.Xml.XmlNode node, string name, double defaultValue)
    {
        var attr = node.Attributes.GetNamedItem(name);

        if (attr == null)
            return defaultValue;

        return Converter.ToDouble(attr.Value);
    }

    /// <summary>
    /// Convert.ToInt32 rejects non-integer text such as "1.5" with a FormatException, so only an
    /// absent attribute falls back to the default.
    /// </summary>
    static int TryReadAttributeAsInteger(System.Xml.XmlNode node, string name, int defaultValue)
    {
        var attr = node.Attributes.GetNamedItem(name);

        if (attr == null)
            return defaultValue;

        return Convert.ToInt32(attr.Value);
    }

    /// <summary>
    /// bool.TryParse accepts only true or false in any letter case. Other text such as "1" logs a
    /// warning and returns false even when the default is true.
    /// </summary>
    bool TryReadAttributeAsBoolean(System.Xml.XmlNode node, string name, bool defaultValue)
    {
        var attr = node.Attributes.GetNamedItem(name);

        if (attr == null)
            return defaultValue;

        if (bool.TryParse(attr.Value, out var result))
            return result;

        RaiseLogEvent("Failed to parse boolean value, using value of false instead", EventLogLevel.Warning);

        return false;
    }

    /// <summary>
    /// The default applies only to an absent attribute. An attribute present with empty text
    /// returns that empty string.
    /// </summary>
    static string TryReadAttributeAsString(System.Xml.XmlNode node, string name, string defaultValue)
    {
        var attr = node.Attributes.GetNamedItem(name);

        if (attr == null)
            return defaultValue;

        return attr.Value;
    }

    /// <summary>
    /// The name is evaluated as an XPath relative to the node, so it matches a direct child element
    /// of that name.
    /// </summary>
    static bool HasChildNode(System.Xml.XmlNode node, string name)
    {
        return node.SelectSingleNode(name) != null;
    }

    /// <summary>
    /// Handles a unit suffix: M means metres and F means feet scaled by 0.3048. With no suffix the
    /// number is taken as metres. For example, "100F" gives 30.48 and "12.5m" gives 12.5. Trim
    /// removes the suffix letter in either case.
    /// </summary>
    static double ParseAltitude(System.Xml.XmlNode node, string name, double defaultValue)
    {
        var attr = node.Attributes.GetNamedItem(name);

        if (attr == null)
            return defaultValue;

        var upperValue = attr.Value.ToUpper();

        //metres
        if (upperValue.EndsWith("M"))
            return Converter.ToDouble(attr.Value.Trim('M', 'm'));

        //feet, converted to metres
        if (upperValue.EndsWith("F"))
            return 0.3048 * Converter.ToDouble(attr.Value.Trim('F', 'f'));

        return Converter.ToDouble(attr.Value);
    }

    Guid ParseGuid(System.Xml.XmlNode libraryObject)
    {
        // A missing name falls back to a dashed default, so it skips the FS2004 conversion below.
        var guidStr = TryReadAttributeAsString(libraryObject, "name", "{00000000-0000-0000-0000-000000000000}");

        // Undashed names have their braces stripped and are converted from the FS2004 form before
        // parsing.
        if (!guidStr.Contains("-"))
            guidStr = GuidConverter.FS2004toFSX(guidStr.Trim('{', '}'));

        var guid = Guid.Empty;
        // Guards against a null conversion result. A failed TryParse also leaves the empty Guid.
        if (guidStr != null)
            Guid.TryParse(guidStr, out guid);

        return guid;
    }

    /// <summary>
    /// lat and lon are required attributes. The SimObject child supplies the container path and
    /// title, both empty by default, and a scale that defaults to 1.0.
    /// </summary>
    void ReadSimObject(System.Xml.XmlNode sceneryObject)
    {
        var lat = CoordinateString.StringToCoordinate(sceneryObject.Attributes!.GetNamedItem("lat").Value);
        var lon = CoordinateString.StringToCoordinate(sceneryObject.Attributes.GetNamedItem("lon").Value);

        var simObject = new SimObjectPlacement(lat, lon);

        ReadSceneryObjectAttributes(sceneryObject, simObject);

        var simObjectNode = sceneryObject.SelectSingleNode("SimObject");
        simObject.ContainerPath = TryReadAttributeAsString(simObjectNode, "containerPath", string.Empty);
        simObject.ContainerTitle = TryReadAttributeAsString(simObjectNode, "containerTitle", string.Empty);
        simObject.Scale = TryReadAttributeAsDouble(simObjectNode, "scale", 1.0);

        _scenery.AddItem(simObject);
    }

    void ReadLibraryObject(System.Xml.XmlNode sceneryObject)
    {
        var lat = CoordinateString.StringToCoordinate(sceneryObject.Attributes!.GetNamedItem("lat").Value);
        var lon = CoordinateString.StringToCoordinate(sceneryObject.Attributes.GetNamedItem("lon").Value);

        var placement = new ObjectPlacement(lat, lon);

        ReadSceneryObjectAttributes(sceneryObject, placement);

        var libraryObject = sceneryObject.SelectSingleNode("LibraryObject");

        // The GUID comes from the LibraryObject child's name attribute, not from the SceneryObject
        // itself.
        placement.GUID = ParseGuid(libraryObject);

        placement.Scale = TryReadAttributeAsDouble(libraryObject, "scale", 1.0);

        _scenery.AddItem(placement);

        // The placement is added first and its attached object is appended to its AttachedObjects
        // afterwards. Only the first AttachedObject child is read.
        if (sceneryObject.SelectSingleNode("AttachedObject") != null)
            ParseAttachedObject(sceneryObject, placement);
    }
    /// <summary>
    /// Orientation angles default to 0 and the attach point name defaults to empty text. These are
    /// shared by all three attached kinds.
    /// </summary>
    void ParseAttachedObjectAttributes(System.Xml.XmlNode attachedObject, BglXAttachedObject attach)
    {
        attach.AttachPointName = TryReadAttributeAsString(attachedObject, "attachpointName", "");
        attach.Pitch = TryReadAttributeAsDouble(attachedObject, "pitch", 0);
        attach.Bank = TryReadAttributeAsDouble(attachedObject, "bank", 0);
        attach.Heading = TryReadAttributeAsDouble(attachedObject, "heading", 0);
    }

    /// <summary>
    /// Only one kind is taken per AttachedObject, checked in the order LibraryObject, Effect,
    /// Beacon. A node with none of these adds nothing.
    /// </summary>
    void ParseAttachedObject(System.Xml.XmlNode sceneryObject, ObjectPlacement placement)
    {
        var attachedObject = sceneryObject.SelectSingleNode("AttachedObject");
        var libNode = attachedObject.SelectSingleNode("LibraryObject");

        var effectNode = attachedObject.SelectSingleNode("Effect");
        var beaconNode = attachedObject.SelectSingleNode("Beacon");

        if (libNode != null)
        {
            var attachedLibraryObject = new BglXAttachedObjectLibrary();
            ParseAttachedObjectAttributes(attachedObject, attachedLibraryObject);
            attachedLibraryObject.GUID = ParseGuid(libNode);
            attachedLibraryObject.Scale = TryReadAttributeAsDouble(libNode, "scale", 1.0);

            placement.AttachedObjects.Add(attachedLibraryObject);
        }
        else if (effectNode != null)
        {
            var attachedEffectObject = new BglXAttachedObjectEffect();
            ParseAttachedObjectAttributes(attachedObject, attachedEffectObject);
            attachedEffectObject.EffectName = TryReadAttributeAsString(effectNode, "effectName", string.Empty);
            attachedEffectObject.EffectParam = TryReadAttributeAsString(effectNode, "effectParams", string.Empty);

            placement.AttachedObjects.Add(attachedEffectObject);
        }
        else if (beaconNode != null)
        {
            var attachedBeaconObject = new BglXAttachedObjectBeacon();
            ParseAttachedObjectAttributes(attachedObject, attachedBeaconObject);
            // Enum.Parse is case-sensitive and rejects empty text. A beacon without a type or
            // baseType attribute therefore throws an ArgumentException.
            attachedBeaconObject.Type = Enum.Parse<BglXAttachedObjectBeacon.BeaconType>(
                TryReadAttributeAsString(beaconNode, "type", ""));
            attachedBeaconObject.BaseType = Enum.Parse<BglXAttachedObjectBeacon.BeaconBaseType>(
                TryReadAttributeAsString(beaconNode, "baseType", ""));

            placement.AttachedObjects.Add(attachedBeaconObject);
        }
    }

    /// <summary>
    /// Fills the fields every placement kind shares. Note that bank maps to Roll. altitudeIsAgl and
    /// snapToGround default to true, and snapToNormal defaults to false.
    /// </summary>
    void ReadSceneryObjectAttributes(System.Xml.XmlNode sceneryObject, GenericPlacement placement)
    {
        placement.Altitude = ParseAltitude(sceneryObject, "alt", 0.0);
        placement.Pitch = TryReadAttributeAsDouble(sceneryObject, "pitch", 0.0);
        placement.Roll = TryReadAttributeAsDouble(sceneryObject, "bank", 0.0);
        placement.Heading = TryReadAttributeAsDouble(sceneryObject, "heading", 0.0);
        placement.AltIsAgl = TryReadAttributeAsBoolean(sceneryObject, "altitudeIsAgl", true);
        placement.SnapToGround = TryReadAttributeAsBoolean(sceneryObject, "snapToGround", true);
        placement.SnapToNormal = TryReadAttributeAsBoolean(sceneryObject, "snapToNormal", false);
        // The value must match an ImageComplexity member name exactly, because the parse is
        // case-sensitive. A missing attribute yields VERY_SPARSE.
        placement.Complexity = Enum.Parse<ImageComplexity>(TryReadAttributeAsString(sceneryObject, "imageComplexity",
            ImageComplexity.VERY_SPARSE.ToString()));

        // These flags depend only on whether the child element exists. Its content is ignored, so
        // an empty element is enough to set a flag.
        placement.NoAutogenSuppresion = HasChildNode(sceneryObject, "NoAutogenSuppression");
        placement.NoCrash = HasChildNode(sceneryObject, "NoCrash");
        placement.NoFog = HasChildNode(sceneryObject, "NoFog");
        placement.NoShadow = HasChildNode(sceneryObject, "NoShadow");
        placement.NoZTest = HasChildNode(sceneryObject, "NoZTest");
        placement.NoZWrite = HasChildNode(sceneryObject, "NoZWrite");
    }

    /// <summary>
    /// Reads the effect name and parameters from the Effect child. Both default to empty text.
    /// </summary>
    void ReadEffect(System.Xml.XmlNode sceneryObject)
    {
        var lat = CoordinateString.StringToCoordinate(sceneryObject.Attributes!.GetNamedItem("lat").Value);
        var lon = CoordinateString.StringToCoordinate(sceneryObject.Attributes.GetNamedItem("lon").Value);

        var effect = new EffectPlacement(lat, lon);

        ReadSceneryObjectAttributes(sceneryObject, effect);

        var effectNode = sceneryObject.SelectSingleNode("Effect");

        effect.EffectName = TryReadAttributeAsString(effectNode, "effectName", string.Empty);
        effect.EffectParam = TryReadAttributeAsString(effectNode, "effectParams", string.Empty);

        _scenery.AddItem(effect);
    }

    void ReadCarParking(System.Xml.XmlNode sceneryObject)
    {
        var lat = CoordinateString.StringToCoordinate(sceneryObject.Attributes!.GetNamedItem("lat").Value);
        var lon = CoordinateString.StringToCoordinate(sceneryObject.Attributes.GetNamedItem("lon").Value);

        var parking = new CarParking(lat, lon);

        ReadSceneryObjectAttributes(sceneryObject, parking);

        // Vertices are added in document order. A CarParking element with no Vertex children
        // yields a parking with no vertices.
        foreach (System.Xml.XmlNode n in sceneryObject.SelectSingleNode("CarParking").SelectNodes("Vertex"))
        {
            var vLat = CoordinateString.StringToCoordinate(n.Attributes!.GetNamedItem("lat").Value);
            var vLon = CoordinateString.StringToCoordinate(n.Attributes.GetNamedItem("lon").Value);
            // Longitude is stored as X and latitude as Y, with Z always 0.
            parking.AddVertex(new Vector3D(vLon, vLat, 0));
        }

        _scenery.AddItem(parking);
    }

    /// <summary>
    /// Picks one placement kind by which child is present, checked in the order LibraryObject,
    /// SimObject, Effect, CarParking. A SceneryObject with none of them is skipped without a log
    /// entry.
    /// </summary>
    void ReadSceneryObject(System.Xml.XmlNode sceneryObject)
    {
        if (sceneryObject.SelectSingleNode("LibraryObject") != null)
            ReadLibraryObject(sceneryObject);

        else if (sceneryObject.SelectSingleNode("SimObject") != null)
            ReadSimObject(sceneryObject);

        else if (sceneryObject.SelectSingleNode("Effect") != null)
            ReadEffect(sceneryObject);

        else if (sceneryObject.SelectSingleNode("CarParking") != null)
            ReadCarParking(sceneryObject);
    }

    /// <summary>
    /// All four bounds are required. Each exclude attribute that parses as true ORs in its flag, so
    /// excludeLibraryObjects and excludeSimObjects both true give LibraryObjects | SimObjects.
    /// Missing attributes set nothing.
    /// </summary>
    void ReadExclusionRectangle(System.Xml.XmlNode exclusionRectangle)
    {
        var obj = new ExclusionRectangle();
        obj.LatitudeMinimum = CoordinateString.StringToCoordinate(exclusionRectangle.Attributes!
            .GetNamedItem("latitudeMinimum").Value);
        obj.LatitudeMaximum = CoordinateString.StringToCoordinate(exclusionRectangle.Attributes
            .GetNamedItem("latitudeMaximum").Value);
        obj.LongitudeMinimum = CoordinateString.StringToCoordinate(exclusionRectangle.Attributes
            .GetNamedItem("longitudeMinimum").Value);
        obj.LongitudeMaximum = CoordinateString.StringToCoordinate(exclusionRectangle.Attributes
            .GetNamedItem("longitudeMaximum").Value);

        if (TryReadAttributeAsBoolean(exclusionRectangle, "excludeAllObjects", false))
            obj.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.All;

        if (TryReadAttributeAsBoolean(exclusionRectangle, "excludeBeaconObjects", false))
            obj.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.Beacon;

        if (TryReadAttributeAsBoolean(exclusionRectangle, "excludeCarParking", false))
            obj.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.CarParking;

        if (TryReadAttributeAsBoolean(exclusionRectangle, "excludeEffectObjects", false))
            obj.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.Effects;

        if (TryReadAttributeAsBoolean(exclusionRectangle, "excludeExtrusionBridgeObjects", false))
            obj.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.ExtrusionBridges;

        if (TryReadAttributeAsBoolean(exclusionRectangle, "excludeGenericBuildingObjects", false))
            obj.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.GenericBuilding;

        if (TryReadAttributeAsBoolean(exclusionRectangle, "excludeLibraryObjects", false))
            obj.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.LibraryObjects;

        if (TryReadAttributeAsBoolean(exclusionRectangle, "excludeSimObjects", false))
            obj.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.SimObjects;

        if (TryReadAttributeAsBoolean(exclusionRectangle, "excludeTaxiwaySignObjects", false))
            obj.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.TaxiwaySigns;

        if (TryReadAttributeAsBoolean(exclusionRectangle, "excludeTriggerObjects", false))
            obj.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.TriggerObjects;

        if (TryReadAttributeAsBoolean(exclusionRectangle, "excludeWindsockObjects", false))
            obj.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.WindsockObjects;

        _scenery.AddItem(obj);
    }

    void ReadRectangle(System.Xml.XmlNode rectangle)
    {
        var rect = new Rectangle();
        rect.Latitude1 = CoordinateString.StringToCoordinate(rectangle.Attributes!.GetNamedItem("latitude").Value);
        rect.Longitude1 = CoordinateString.StringToCoordinate(rectangle.Attributes.GetNamedItem("longitude").Value);
        // Both altitudes go through the same coordinate-string parser as latitude and longitude.
        rect.Altitude1 = CoordinateString.StringToCoordinate(rectangle.Attributes.GetNamedItem("altitude").Value);

        rect.Latitude2 = CoordinateString.StringToCoordinate(rectangle.Attributes.GetNamedItem("latitude2").Value);
        rect.Longitude2 = CoordinateString.StringToCoordinate(rectangle.Attributes.GetNamedItem("longitude2").Value);
        rect.Altitude2 = CoordinateString.StringToCoordinate(rectangle.Attributes.GetNamedItem("altitude2").Value);

        // width, falloff and priority default to 0 when absent.
        rect.Width = TryReadAttributeAsDouble(rectangle, "width", 0);
        rect.Falloff = TryReadAttributeAsDouble(rectangle, "falloff", 0);
        rect.Priority = TryReadAttributeAsInteger(rectangle, "priority", 0);
        // surface is required and must be GUID text. A missing attribute or malformed text throws
        // and stops the read.
        rect.Surface = new Guid(rectangle.Attributes.GetNamedItem("surface").Value);

        _scenery.AddItem(rect);
    }

    /// <summary>
    /// Each call starts a fresh Scenery. The element kinds are processed in a fixed order
    /// regardless of how they are interleaved in the file, while each kind keeps its own document
    /// order.
    /// </summary>
    internal override Scenery ReadFormat(string filename, List<string> liveries = null)
    {
        var doc = new System.Xml.XmlDocument();
        doc.Load(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        var root = doc.DocumentElement;
        _scenery = new Scenery();

        RaiseLogEvent("Started reading file " + filename, EventLogLevel.Information);

        RaiseLogEvent("Reading object models", EventLogLevel.Information);

        // The relative XPath selects only direct children of the root, so nested ModelData
        // elements are not read.
        foreach (System.Xml.XmlNode n in root!.SelectNodes("ModelData")!)
            ReadModelData(filename, n);

        RaiseLogEvent("Reading object placements", EventLogLevel.Information);

        foreach (System.Xml.XmlNode n in root.SelectNodes("SceneryObject")!)
            ReadSceneryObject(n);

        RaiseLogEvent("Reading exclusion rectangles", EventLogLevel.Information);

        foreach (System.Xml.XmlNode n in root.SelectNodes("ExclusionRectangle")!)
            ReadExclusionRectangle(n);
        foreach (System.Xml.XmlNode n in root.SelectNodes("Rectangle")!)
            ReadRectangle(n);

        // The summary counts only object models, object placements and effects. Sim objects, car
        // parkings and rectangles are not reported here.
        RaiseLogEvent(
            $"Read {_scenery.ObjectModelList.Count} object models, {_scenery.PlacementList.Count} object placements, {_scenery.EffectList.Count} effect placements",
            EventLogLevel.Information);

        return _scenery;
    }
}
