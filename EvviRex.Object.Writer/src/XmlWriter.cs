/*
 * Serializes a Scenery model into BGLComp-style XML for one of three simulator targets.
 * WriteFormat sets the target version from the requested format and opens a StreamWriter held in a
 * field. It then writes the header, model references, generated model entries, placements, sim
 * objects, effects, bridges, exclusions, rectangles, car parks and the footer in a fixed order,
 * and closes the writer. The _xmlVersion field steers which elements and attributes each helper
 * emits. Every helper writes straight to the shared writer and relies on WriteFormat having opened
 * it.
 */
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using EvviRex.Utils.FS;

namespace EvviRex.Object.Writer;

public class XmlWriter : SceneryWriter
{
    /// <summary>
    /// Created anew by each WriteFormat call and closed at its end; every private helper writes
    /// through this field.
    /// </summary>
    private StreamWriter _xmlFile;
    /// <summary>
    /// Absolute URI of the output file, used as the base when model paths are made relative.
    /// </summary>
    private Uri _xmlUri;
    /// <summary>
    /// Set by SetVersion at the start of WriteFormat and read by most helpers to choose which
    /// elements and attributes to write.
    /// </summary>
    private FsVersion _xmlVersion;

    /// <summary>
    /// The three arrays are index-aligned: position 0 is FS2004, 1 is FSX and 2 is MSFS, all with
    /// the xml extension; the representation support array is passed with default elements.
    /// </summary>
    public XmlWriter() : base(["xml", "xml", "xml"],
	    ["FS2004 BGLComp XML file", "FSX BGLComp XML file", "MSFS XML file"]
        , [ShortFormat.XML_9, ShortFormat.XML_X, ShortFormat.XML_MSFS],
        new MultipleRepresentationSupport[3])
        
    {
    }

    /// <summary>
    /// When true, ModelData source paths are rewritten relative to the output file's location
    /// instead of being written as given.
    /// </summary>
    public bool UseRelativePaths { get; set; }

    private void WriteXmlHeader()
    {
        // The MSFS header drops the encoding and schema reference; the other targets declare UTF-8
        // and point at bglcomp.xsd, and both keep FSData version 9.0.
        if (_xmlVersion == FsVersion.MSFS2020)
        {
            _xmlFile.WriteLine("<?xml version=\"1.0\"?>");
            _xmlFile.WriteLine("<FSData version=\"9.0\">");
        }
        else
        {
            _xmlFile.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            _xmlFile.WriteLine("<FSData version=\"9.0\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"bglcomp.xsd\">");
        }
    }

    private void WriteXmlPlacement(ObjectPlacement place)
    {
        WriteXmlSceneryObjectStart(place);
        // FS2004 gets the GUID converted from its default string form by GuidConverter; other
        // targets use the braced "B" form; scale keeps three decimals, so 1 becomes "1.000".
        _xmlFile.Write("<LibraryObject name=\"{0}\" scale=\"{1:0.000}\"/>",
            _xmlVersion == FsVersion.FS2004 ? GuidConverter.FSXtoFS2004(place.GUID.ToString()) : place.GUID.ToString("B")
            , place.Scale);
        // Attached objects are children of the SceneryObject, so they must be written before the
        // end tag.
        foreach (var attObj in place.AttachedObjects)
        {
            WriteAttachedObject(attObj);
        }
        WriteXmlSceneryObjectEnd();
    }

    private void WriteXmlSimObjectPlacement(SimObjectPlacement place)
    {
        WriteXmlSceneryObjectStart(place);
        _xmlFile.Write("<SimObject");
        if (place.ContainerPath != string.Empty)
        {
            _xmlFile.Write(" containerPath=\"{0}\"", place.ContainerPath);
        }
        _xmlFile.Write(" containerTitle=\"{0}\"  scale=\"{1:0.000}\"/>", place.ContainerTitle, place.Scale);
        WriteXmlSceneryObjectEnd();
    }

    private void WriteCarParking(CarParking carParking)
    {
        WriteXmlSceneryObjectStart(carParking);
        _xmlFile.Write("<CarParking>");
        foreach (var vert in carParking.Vertices)
        {
            // Vertices keep longitude in X and latitude in Y, so they are swapped into lat/lon
            // order here.
            _xmlFile.Write("<Vertex lat=\"{0}\" lon=\"{1}\" />", vert.Y, vert.X);
        }

        _xmlFile.Write("</CarParking>");
        WriteXmlSceneryObjectEnd();
    }

    private void WriteAttachedObject(BglXAttachedObject attachedObject)
    {
        _xmlFile.Write("<AttachedObject attachpointName=\"{0}\" pitch=\"{1}\"  bank=\"{2}\" heading=\"{3}\">",
            attachedObject.AttachPointName
            , attachedObject.Pitch
            , attachedObject.Bank
            , attachedObject.Heading);
        // Only library, effect and beacon subtypes add an inner element; any other attached object
        // type leaves the AttachedObject element empty.
        if (attachedObject is BglXAttachedObjectLibrary attLibObject)
        {
            _xmlFile.Write("<LibraryObject name=\"{0}\" scale=\"{1:0.000}\"/>",
	            _xmlVersion == FsVersion.FS2004
		            ? GuidConverter.FSXtoFS2004(attLibObject.GUID.ToString())
		            : attLibObject.GUID.ToString("B")
	            , attLibObject.Scale);
        }
        else if (attachedObject is BglXAttachedObjectEffect attEffObject)
        {
            _xmlFile.Write("<Effect effectName=\"{0}\" effectParams=\"{1}\"/>", attEffObject.EffectName, attEffObject.EffectParam);
        }
        else if (attachedObject is BglXAttachedObjectBeacon attBeaObject)
        {
            _xmlFile.Write("<Beacon type=\"{0}\"  baseType=\"{1}\"/>", attBeaObject.Type, attBeaObject.BaseType);
        }

        _xmlFile.Write("</AttachedObject>");
    }

    private void WriteXmlSceneryObjectStart(GenericPlacement place)
    {
        _xmlFile.Write("<SceneryObject");
        // The instance ID is left out for an empty GUID or for FS2004; the doubled braces in the
        // format string produce literal braces around the GUID.
        if (place.InstanceID != Guid.Empty && _xmlVersion != FsVersion.FS2004)
        {
            _xmlFile.Write(" instanceId=\"{{{0}}}\"", place.InstanceID);
        }
        // The section formats force a sign and fixed width: latitude 12.5 gives "+12.50000000",
        // longitude -3.25 gives "-003.25000000", and zero takes the third section. Roll is written
        // as bank, and the heading is normalized by LimitAngle360 and padded to three digits, so 5
        // gives "005.000".
        _xmlFile.Write(" lat=\"{0:+00.00000000;-00.00000000;+00.00000000}\" lon=\"{1:+000.00000000;-000.00000000;+000.00000000}\" alt=\"{2:0.000}\" pitch=\"{3:0.000}\" bank=\"{4:0.000}\" heading=\"{5:000.000}\" altitudeIsAgl=\"{6}\""
            , place.Latitude, place.Longitude, place.Altitude, place.Pitch, place.Roll, LimitAngle.LimitAngle360(place.Heading)
            , place.AltIsAgl ? "TRUE" : "FALSE");
        if (_xmlVersion == FsVersion.MSFS2020)
        {
            // The snap attributes exist only in the MSFS output.
            _xmlFile.Write(" snapToGround=\"{0}\"  snapToNormal=\"{1}\"", place.SnapToGround ? "TRUE" : "FALSE",
                place.SnapToNormal ? "TRUE" : "FALSE");
        }
        // The opening tag is closed here so that the flag elements written next become its
        // children; FS2004 output gets no flag elements.
        _xmlFile.Write(" imageComplexity=\"{0}\">", place.Complexity);
        if (_xmlVersion != FsVersion.FS2004)
        {
            WriteSceneryObjectAttributes(place);
        }
    }

    /// <summary>
    /// Each true flag adds one empty child element, always in this fixed order.
    /// </summary>
    private void WriteSceneryObjectAttributes(GenericPlacement place)
    {
        if (place.NoAutogenSuppresion)
        {
            _xmlFile.Write("<NoAutogenSuppression />");
        }
        if (place.NoCrash)
        {
            _xmlFile.Write("<NoCrash />");
        }
        if (place.NoFog)
        {
            _xmlFile.Write("<NoFog />");
        }
        if (place.NoShadow)
        {
            _xmlFile.Write("<NoShadow />");
        }
        if (place.NoZWrite)
        {
            _xmlFile.Write("<NoZWrite />");
        }
        if (place.NoZTest)
        {
            _xmlFile.Write("<NoZTest />");
        }
    }

    /// <summary>
    /// Pairs with WriteXmlSceneryObjectStart and puts each placement on its own line.
    /// </summary>
    private void WriteXmlSceneryObjectEnd()
    {
        _xmlFile.Write("</SceneryObject>");
        _xmlFile.Write(Environment.NewLine);
    }

    private void WriteXmlEffect(EffectPlacement place)
    {
        WriteXmlSceneryObjectStart(place);

        _xmlFile.Write("<Effect effectName=\"{0}\"  effectParams=\"{1}\"/>"
            , place.EffectName, place.EffectParam);
        WriteXmlSceneryObjectEnd();
    }

    private void WriteXmlExtrusionBridge(ExtrusionBridge bridge)
    {
        _xmlFile.Write("<ExtrusionBridge");
        // A new GUID is generated on each call, so exporting the same bridge twice yields
        // different instance IDs.
        _xmlFile.Write(" instanceId=\"{{{0}}}\"", Guid.NewGuid());
        _xmlFile.Write(" probability=\"{0}\"", bridge.Probability);
        _xmlFile.Write(" suppressPlatform=\"{0}\"", bridge.SuppressPlatform.ToString().ToUpper());
        // Image complexity is fixed at NORMAL whatever the bridge holds.
        _xmlFile.Write(" imageComplexity=\"NORMAL\"");
        _xmlFile.Write(" roadWidth=\"{0}\"", bridge.Width);
        _xmlFile.Write(" extrusionProfile=\"{{{0}}}\"", bridge.ExtrusionProfile);
        _xmlFile.Write(" materialSet=\"{{{0}}}\" >", bridge.MaterialSet);
        _xmlFile.Write("<AltitudeSampleLocationList>");
        // The two altitude samples are the first and last pillars, with Y written as latitude and
        // X as longitude.
        _xmlFile.Write("<AltitudeSampleLocation  lat=\"{0}\" lon=\"{1}\" />", bridge.FirstPilar().Y,
            bridge.FirstPilar().X);
        _xmlFile.Write("<AltitudeSampleLocation  lat=\"{0}\" lon=\"{1}\" />", bridge.LastPilar().Y,
            bridge.LastPilar().X);
        _xmlFile.Write("</AltitudeSampleLocationList>");
        _xmlFile.Write("<PolylinePointList>");
        // heightOffset becomes the mean pillar Z, and each point's altitude is its Z minus half
        // that mean; for Z values 10 and 20 the mean is 15, so the altitudes are 2.5 and 12.5.
        double heightOffset = 0.0;
        foreach (var vert in bridge.Pilars)
        {
            heightOffset += vert.Z;
        }

        heightOffset /= bridge.Pilars.Count;
        foreach (var vert in bridge.Pilars)
        {
            double shift = vert.Z - 0.5 * heightOffset;
            _xmlFile.Write(@"<PolylinePoint latitude=""{0}"" longitude=""{1}"" altitude=""{2:0.00000}""/>", vert.Y, vert.X, shift);
        }

        _xmlFile.Write("</PolylinePointList>");
        _xmlFile.Write("<PolylineObjectPlacementList>");
        // A single placement entry references the bridge's object placement GUID in braces.
        _xmlFile.Write("<PolylineObjectPlacement id=\"{{{0}}}\" />", bridge.ObjectPlacementGUID);
        _xmlFile.Write("</PolylineObjectPlacementList>");
        _xmlFile.Write("</ExtrusionBridge>");
        _xmlFile.Write(Environment.NewLine);
    }

    /// <summary>
    /// Yields "TRUE" only when every bit of test is set in flags, because bool.ToString gives
    /// "True" and that is uppercased; a composite test value needs all of its bits.
    /// </summary>
    private static string GetFlagBooleanString(ExclusionRectangle.EExclusionFlags flags, ExclusionRectangle.EExclusionFlags test) => ((flags & test) == test).ToString().ToUpper();

    private void WriteXmlExclusionRectangle(ExclusionRectangle excl)
    {
        _xmlFile.Write("<ExclusionRectangle");
        _xmlFile.Write(" latitudeMinimum = \"{0}\"", excl.LatitudeMinimum);
        _xmlFile.Write(" latitudeMaximum = \"{0}\"", excl.LatitudeMaximum);
        _xmlFile.Write(" longitudeMinimum = \"{0}\"", excl.LongitudeMinimum);
        _xmlFile.Write(" longitudeMaximum = \"{0}\"", excl.LongitudeMaximum);
        _xmlFile.Write(" excludeAllObjects = \"{0}\"", GetFlagBooleanString(excl.ExclusionFlags, ExclusionRectangle.EExclusionFlags.All));
        _xmlFile.Write(" excludeBeaconObjects = \"{0}\"", GetFlagBooleanString(excl.ExclusionFlags, ExclusionRectangle.EExclusionFlags.Beacon));
        _xmlFile.Write(" excludeEffectObjects = \"{0}\"", GetFlagBooleanString(excl.ExclusionFlags, ExclusionRectangle.EExclusionFlags.Effects));
        _xmlFile.Write(" excludeGenericBuildingObjects = \"{0}\"", GetFlagBooleanString(excl.ExclusionFlags, ExclusionRectangle.EExclusionFlags.GenericBuilding));
        _xmlFile.Write(" excludeLibraryObjects = \"{0}\"", GetFlagBooleanString(excl.ExclusionFlags, ExclusionRectangle.EExclusionFlags.LibraryObjects));
        _xmlFile.Write(" excludeTaxiwaySignObjects = \"{0}\"", GetFlagBooleanString(excl.ExclusionFlags, ExclusionRectangle.EExclusionFlags.TaxiwaySigns));
        _xmlFile.Write(" excludeTriggerObjects = \"{0}\"", GetFlagBooleanString(excl.ExclusionFlags, ExclusionRectangle.EExclusionFlags.TriggerObjects));
        _xmlFile.Write(" excludeWindsockObjects = \"{0}\"", GetFlagBooleanString(excl.ExclusionFlags, ExclusionRectangle.EExclusionFlags.WindsockObjects));
        // The extrusion bridge flag is written for FSX and MSFS; the car parking and sim object
        // flags are written for MSFS only.
        if (_xmlVersion != FsVersion.FS2004)
        {
	        _xmlFile.Write(" excludeExtrusionBridgeObjects = \"{0}\"", GetFlagBooleanString(excl.ExclusionFlags, ExclusionRectangle.EExclusionFlags.ExtrusionBridges));
        }
        if (_xmlVersion == FsVersion.MSFS2020)
        {
	        _xmlFile.Write(" excludeCarParking = \"{0}\"", GetFlagBooleanString(excl.ExclusionFlags, ExclusionRectangle.EExclusionFlags.CarParking));
	        _xmlFile.Write(" excludeSimObjects = \"{0}\"", GetFlagBooleanString(excl.ExclusionFlags, ExclusionRectangle.EExclusionFlags.SimObjects));
        }
        _xmlFile.Write(" />");
    }

    /// <summary>
    /// Reached only for MSFS through WriteRectangles; the surface GUID is written in braces.
    /// </summary>
    private void WriteXmlRectangle(DataModel.Rectangle rect)
    {
        _xmlFile.Write("<Rectangle");
        _xmlFile.Write(" latitude = \"{0}\"", rect.Latitude1);
        _xmlFile.Write(" longitude = \"{0}\"", rect.Longitude1);
        _xmlFile.Write(" altitude = \"{0}\"", rect.Altitude1);
        _xmlFile.Write(" latitude2 = \"{0}\"", rect.Latitude2);
        _xmlFile.Write(" longitude2 = \"{0}\"", rect.Longitude2);
        _xmlFile.Write(" altitude2 = \"{0}\"", rect.Altitude2);
        _xmlFile.Write(" width = \"{0}\"", rect.Width);
        _xmlFile.Write(" falloff = \"{0}\"", rect.Falloff);
        _xmlFile.Write(" priority = \"{0}\"", rect.Priority);
        _xmlFile.Write(" surface = \"{{{0}}}\" />", rect.Surface);
    }

    /// <summary>
    /// FS2004 variant, which also writes a name attribute from the converted GUID.
    /// </summary>
    private void WriteXmlModelData(Guid guid, string mdlFilename)
    {
        if (UseRelativePaths)
        {
            // new Uri needs an absolute path here; for output C:\s\out.xml and model
            // C:\s\out_0.mdl, MakeRelativeUri gives the escaped "out_0.mdl", and unescaping
            // restores characters such as spaces.
            var modelUri = new Uri(mdlFilename);
            mdlFilename = Uri.UnescapeDataString(_xmlUri.MakeRelativeUri(modelUri).ToString());
        }
        _xmlFile.WriteLine(
            "<ModelData sourceFile=\"{0}\" name=\"{1}\" />", mdlFilename, GuidConverter.FSXtoFS2004(guid));
    }

    /// <summary>
    /// FSX variant: it writes the same source path handling without a name attribute.
    /// </summary>
    private void WriteXmlModelData(string mdlFilename)
    {
        if (UseRelativePaths)
        {
            var modelUri = new Uri(mdlFilename);
            mdlFilename = Uri.UnescapeDataString(_xmlUri.MakeRelativeUri(modelUri).ToString());
        }

        _xmlFile.WriteLine("<ModelData sourceFile=\"{0}\" />", mdlFilename);
    }

    private void WriteXmlFooter()
    {
        _xmlFile.WriteLine("</FSData>");
    }

    private void SetVersion(ShortFormat format)
    {
        // Any format other than XML_9 or XML_X, including XML_MSFS, maps to MSFS2020.
        _xmlVersion = format switch
        {
            ShortFormat.XML_9 => FsVersion.FS2004,
            ShortFormat.XML_X => FsVersion.FSX,
            _ => FsVersion.MSFS2020
        };
    }

    protected override void WriteFormat(string filename, Scenery scenery, ShortFormat format)
    {
        SetVersion(format);
        // A name with no drive colon and no leading UNC backslashes counts as relative and is
        // anchored to the current directory, so new Uri accepts it and relative model paths have a
        // base.
        if (!filename.Contains(':') && !filename.StartsWith("\\\\"))
        {
            filename = Path.Combine(Directory.GetCurrentDirectory(), filename);
        }
        _xmlUri = new Uri(filename);
        // StreamWriter creates the file or overwrites an existing one.
        _xmlFile = new StreamWriter(filename);
        WriteXmlHeader();
        // The order fixes the document layout, so model references and model entries come before
        // all placements.
        WriteObjectReferences(scenery);
        WriteModels(filename, scenery);
        WriteObjectPlacements(scenery);
        WriteSimObjectPlacements(scenery);
        WriteEffects(scenery);
        WriteExtrusionBridges(scenery);
        WriteExclusionRectangles(scenery);
        WriteRectangles(scenery);
        WriteCarParks(scenery);
        WriteXmlFooter();
        _xmlFile.Close();
    }

    private void WriteModels(string filename, Scenery scenery)
    {
        // Model names come from the output path, so C:\s\out.xml yields C:\s\out_0.mdl,
        // C:\s\out_1.mdl and so on.
        string destDir = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename));
		int indexMld = 0;
		foreach (ObjectModel path in scenery.ObjectModelList)
		{
			string mdlFilename = $"{destDir}_{indexMld}.mdl";
			// MSFS writes no ModelData, but the index still advances, so numbering always follows
			// list position.
			if (_xmlVersion == FsVersion.FS2004)
			{
				WriteXmlModelData(path.Guid, mdlFilename);
			}
			else if (_xmlVersion == FsVersion.FSX)
			{
				WriteXmlModelData(mdlFilename);
			}
			indexMld++;
		}
    }

    private void WriteRectangles(Scenery scenery)
    {
        // Rectangles are written for MSFS only.
        if (_xmlVersion != FsVersion.MSFS2020)
        {
            return;
        }

        foreach (var rect in scenery.RectangleList)
        {
            WriteXmlRectangle(rect);
        }
    }

    private void WriteExclusionRectangles(Scenery scenery)
    {
        foreach (var excl in scenery.ExclusionRectangleList)
        {
            WriteXmlExclusionRectangle(excl);
        }
    }

    private void WriteExtrusionBridges(Scenery scenery)
    {
        foreach (var bridge in scenery.ExtrusionBridgeList)
        {
            WriteXmlExtrusionBridge(bridge);
        }
    }

    private void WriteEffects(Scenery scenery)
    {
        foreach (var place in scenery.EffectList)
        {
            WriteXmlEffect(place);
        }
    }

    private void WriteObjectPlacements(Scenery scenery)
    {
        foreach (var place in scenery.PlacementList)
        {
            WriteXmlPlacement(place);
        }
    }

    private void WriteSimObjectPlacements(Scenery scenery)
    {
        // Sim object placements are written for MSFS only.
        if (_xmlVersion != FsVersion.MSFS2020)
        {
            return;
        }

        foreach (var place in scenery.SimObjectPlacementList)
        {
            WriteXmlSimObjectPlacement(place);
        }
    }

    private void WriteCarParks(Scenery scenery)
    {
        // Car parks are written for MSFS only.
        if (_xmlVersion != FsVersion.MSFS2020)
        {
            return;
        }
        foreach (var carParking in scenery.CarParkingList)
        {
            WriteCarParking(carParking);
        }
    }

    private void WriteObjectReferences(Scenery scenery)
    {
        foreach (var oRef in scenery.ObjectReferenceList)
        {
            // FS2004 and FSX turn each reference into a ModelData entry; MSFS matches no case, so
            // its references are skipped.
            switch (_xmlVersion)
            {
                case FsVersion.FS2004:
                    WriteXmlModelData(oRef.GUID, oRef.Path);
                    break;
                case FsVersion.FSX:
                    WriteXmlModelData(oRef.Path);
                    break;
            }
        }
    }
}
