/*
 * Reads an XML scenery document whose root element is FSData and builds a Scenery from it.
 * ReadFormat loads the document and puts a new Scenery in the shared field. It then walks the
 * root's ModelData, SceneryObject, ExclusionRectangle and Rectangle children in that order, and
 * each handler appends items to that field. ModelData entries become either full models, read
 * through the injected MdlReader, or lightweight references with statistics, depending on
 * ReadModelDataAsReference, and they also set the scenery version. Small attribute helpers supply
 * defaults when an attribute is absent, and CleanUp resets both the field and the MDL reader.
 */
using EvviRex.FSUtils;
using EvviRex.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace EvviRex.Object.Reader
{
	public class XmlReader : ObjectReader
	{
		/// <summary>
		/// Target of every AddItem call in the private read methods; it is assigned only by
		/// ReadFormat, so those methods depend on ReadFormat having run first.
		/// </summary>
		private Scenery scenery;

		/// <summary>
		/// Kept for full model reads; its CleanUp runs after each MDL read and again when this
		/// reader is cleaned up.
		/// </summary>
		private readonly MdlReader _mdlReader;

		/// <summary>
		/// When true, ModelData entries become ObjectReference items holding a path, a GUID and
		/// statistics instead of fully read ObjectModel items.
		/// </summary>
		public bool ReadModelDataAsReference { get; set; }

		/// <summary>
		/// Passes the xml extension, its description and the XML short format to the base with no
		/// processors; the MDL reader comes from the caller.
		/// </summary>
		internal XmlReader(MdlReader mdlReader)
			: base(readOnly: false, new string[] { "xml" }, new string[] { "BGLComp XML file" }, new ShortFormat[] { ShortFormat.XML }, Array.Empty<ObjectProcessorType>(), parentIsReader: true, TextureLayoutStyle.Default)
		{
			_mdlReader = mdlReader;
		}

		public override void CleanUp()
		{
			_mdlReader.CleanUp();
			// Drops only this reader's reference; a Scenery already returned by ReadFormat stays
			// usable by the caller.
			scenery = null;
		}

		/// <summary>
		/// Accepts a file only if it parses as XML and its root element is named FSData; any
		/// exception, such as a missing file or malformed XML, yields false.
		/// </summary>
		public override bool CanRead(string filename)
		{
			try
			{
				XmlDocument xmlDocument = new XmlDocument();
				// FileShare.ReadWrite lets the file be opened even while another process holds it
				// open for writing.
				using (FileStream inStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					xmlDocument.Load(inStream);
				}
				if (xmlDocument.DocumentElement.Name == "FSData")
				{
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
		/// Adds only the first model of the MDL file, and a non-empty GUID from the XML replaces
		/// that model's own GUID. A missing file logs an error and a file with no models logs a
		/// warning; nothing is added in either case.
		/// </summary>
		private void CreateModelDataModel(string mdlFile, Guid mdlGuid)
		{
			if (File.Exists(mdlFile))
			{
				// This local shadows the field, so the MDL result is discarded once its first
				// model is taken and the field is reached through this.
				Scenery scenery = _mdlReader.Read(mdlFile);
				// Resets the MDL reader at once so its state is cleared before the next ModelData
				// entry is read.
				_mdlReader.CleanUp();
				if (scenery.ObjectModelList.Count > 0)
				{
					ObjectModel objectModel = scenery.ObjectModelList[0];
					if (mdlGuid != Guid.Empty)
					{
						objectModel.GUID = mdlGuid;
					}
					this.scenery.AddItem(objectModel);
				}
				else
				{
					RaiseLogEvent("MDL file is empty: " + mdlFile, EventLogLevel.Warn);
				}
			}
			else
			{
				RaiseLogEvent("Could not find MDL file: " + mdlFile, EventLogLevel.Error);
			}
		}

		/// <summary>
		/// Always adds a reference, even when the file is missing, in which case Statistics is not
		/// assigned here. The path is stored in absolute form, resolved against the current
		/// directory if it is still relative.
		/// </summary>
		private void CreateModelDataReference(string mdlFile, Guid mdlGuid)
		{
			MdlStatsReader mdlStatsReader = new MdlStatsReader();
			ObjectReference objectReference = new ObjectReference();
			objectReference.Path = Path.GetFullPath(mdlFile);
			objectReference.GUID = mdlGuid;
			if (File.Exists(mdlFile))
			{
				objectReference.Statistics = mdlStatsReader.GetStatistics(mdlFile);
			}
			// Fills whichever GUID is empty from the other: an empty statistics GUID takes the XML
			// GUID, and an empty XML GUID takes the statistics GUID. When both are set, each keeps
			// its own value.
			if (objectReference.Statistics != null && objectReference.Statistics.GUID == Guid.Empty)
			{
				objectReference.Statistics.GUID = objectReference.GUID;
			}
			if (objectReference.GUID == Guid.Empty && objectReference.Statistics != null)
			{
				objectReference.GUID = objectReference.Statistics.GUID;
			}
			scenery.AddItem(objectReference);
		}

		/// <summary>
		/// Resolves sourceFile, derives a GUID, sets the scenery version and then hands off to the
		/// reference or model builder.
		/// </summary>
		private void ReadModelData(string filename, XmlNode modelData)
		{
			string value = modelData.Attributes.GetNamedItem("sourceFile").Value;
			// A path without a colon is treated as relative to the XML file's folder; for example,
			// sourceFile a.mdl next to C:\s\x.xml becomes C:\s\a.mdl.
			if (!value.Contains(":"))
			{
				value = $"{Path.GetDirectoryName(filename)}\\{value}";
			}
			Guid empty = Guid.Empty;
			// A name attribute marks the FS2004 form. A name with dashes is parsed directly as a
			// GUID, otherwise GuidConverter converts it first; text the Guid constructor rejects
			// throws.
			if (modelData.Attributes.GetNamedItem("name") != null)
			{
				scenery.Version = FsVersion.FS2004;
				string value2 = modelData.Attributes.GetNamedItem("name").Value;
				if (value2.Contains("-"))
				{
					empty = new Guid(value2);
				}
				else
				{
					empty = new Guid(GuidConverter.FS2004toFSX(value2));
				}
			}
			else
			{
				// Without a name the version starts as FSX and is refined from the MDL statistics
				// when the file exists; only P3D, P3D5 and FSXSE override it. Every ModelData
				// entry overwrites Version, so the last entry decides.
				scenery.Version = FsVersion.FSX;
				if (File.Exists(value) && !FileLocked.IsFileLocked(filename, FileAccess.Read))
				{
					ObjectStatistics statistics = new MdlStatsReader().GetStatistics(value);
					if (statistics.Version == FsVersion.P3D)
					{
						scenery.Version = FsVersion.P3D;
					}
					else if (statistics.Version == FsVersion.P3D5)
					{
						scenery.Version = FsVersion.P3D5;
					}
					else if (statistics.Version == FsVersion.FSXSE)
					{
						scenery.Version = FsVersion.FSXSE;
					}
				}
			}
			if (ReadModelDataAsReference)
			{
				CreateModelDataReference(value, empty);
			}
			else
			{
				CreateModelDataModel(value, empty);
			}
		}

		/// <summary>
		/// Returns defaultValue only when the attribute is absent; a present value is converted
		/// with 0.0 as the fallback, not defaultValue.
		/// </summary>
		private double TryReadAttributeAsDouble(XmlNode node, string name, double defaultValue)
		{
			XmlNode xmlNode = node.Attributes.GetNamedItem(name);
			if (xmlNode == null)
			{
				return defaultValue;
			}
			return EvviRex.Utils.Converter.ToDouble(xmlNode.Value, 0.0);
		}

		/// <summary>
		/// An absent attribute gives defaultValue; a present one goes through Convert.ToInt32,
		/// which throws on non-numeric text such as "high".
		/// </summary>
		private int TryReadAttributeAsInteger(XmlNode node, string name, int defaultValue)
		{
			XmlNode xmlNode = node.Attributes.GetNamedItem(name);
			if (xmlNode == null)
			{
				return defaultValue;
			}
			return Convert.ToInt32(xmlNode.Value);
		}

		/// <summary>
		/// bool.TryParse accepts true or false in any letter case; any other text logs a warning
		/// and returns false, whatever defaultValue is.
		/// </summary>
		private bool TryReadAttributeAsBoolean(XmlNode node, string name, bool defaultValue)
		{
			XmlNode xmlNode = node.Attributes.GetNamedItem(name);
			if (xmlNode == null)
			{
				return defaultValue;
			}
			if (bool.TryParse(xmlNode.Value, out var result))
			{
				return result;
			}
			RaiseLogEvent("Failed to parse boolean value, using value of false instead", EventLogLevel.Warn);
			return false;
		}

		/// <summary>
		/// Returns defaultValue only when the attribute is absent; an attribute present but empty
		/// yields an empty string.
		/// </summary>
		private string TryReadAttributeAsString(XmlNode node, string name, string defaultValue)
		{
			XmlNode xmlNode = node.Attributes.GetNamedItem(name);
			if (xmlNode == null)
			{
				return defaultValue;
			}
			return xmlNode.Value;
		}

		/// <summary>
		/// A bare name in SelectSingleNode matches direct children only, so a flag element nested
		/// deeper is not seen.
		/// </summary>
		private bool HasChildNode(XmlNode node, string name)
		{
			return node.SelectSingleNode(name) != null;
		}

		/// <summary>
		/// Returns meters: a trailing M is taken as meters and a trailing F as feet times 0.3048,
		/// so "100F" gives 30.48. With no suffix, the number is used as is.
		/// </summary>
		private double ParseAltitude(XmlNode node, string name, double defaultValue)
		{
			XmlNode xmlNode = node.Attributes.GetNamedItem(name);
			if (xmlNode == null)
			{
				return defaultValue;
			}
			// The upper-cased copy chooses the unit and is the one trimmed, so a lowercase
			// suffix such as "12m" is stripped as well.
			string text = xmlNode.Value.ToUpper();
			if (text.EndsWith("M"))
			{
				return EvviRex.Utils.Converter.ToDouble(text.Trim('M'), 0.0);
			}
			if (text.EndsWith("F"))
			{
				return 0.3048 * EvviRex.Utils.Converter.ToDouble(text.Trim('F'), 0.0);
			}
			return EvviRex.Utils.Converter.ToDouble(xmlNode.Value, 0.0);
		}

		/// <summary>
		/// A name without dashes is stripped of braces and converted by GuidConverter. Parsing uses
		/// TryParse, so text it rejects yields Guid.Empty rather than the exception ReadModelData's
		/// Guid constructor would throw.
		/// </summary>
		private Guid ParseGuid(XmlNode libraryObject)
		{
			string text = TryReadAttributeAsString(libraryObject, "name", "{00000000-0000-0000-0000-000000000000}");
			if (!text.Contains("-"))
			{
				text = GuidConverter.FS2004toFSX(text.Trim('{', '}'));
			}
			Guid result = Guid.Empty;
			if (text != null)
			{
				Guid.TryParse(text, out result);
			}
			return result;
		}

		/// <summary>
		/// lat and lon are required, because reading .Value on a missing attribute throws. The
		/// shared placement attributes are applied before the SimObject child's container fields,
		/// and scale defaults to 1.0.
		/// </summary>
		private void ReadSimObject(XmlNode sceneryObject)
		{
			double num = CoordinateString.StringToCoordinate(sceneryObject.Attributes.GetNamedItem("lat").Value);
			double lon = CoordinateString.StringToCoordinate(sceneryObject.Attributes.GetNamedItem("lon").Value);
			SimObjectPlacement simObjectPlacement = new SimObjectPlacement(num, lon);
			ReadSceneryObjectAttributes(sceneryObject, simObjectPlacement);
			XmlNode xmlNode = sceneryObject.SelectSingleNode("SimObject");
			simObjectPlacement.ContainerPath = TryReadAttributeAsString(xmlNode, "containerPath", string.Empty);
			simObjectPlacement.ContainerTitle = TryReadAttributeAsString(xmlNode, "containerTitle", string.Empty);
			simObjectPlacement.Scale = TryReadAttributeAsDouble(xmlNode, "scale", 1.0);
			scenery.AddItem(simObjectPlacement);
		}

		/// <summary>
		/// The placement is added to the scenery before any attached object is parsed, and the
		/// attached object is then added to that same placement. Only library placements get
		/// attached objects.
		/// </summary>
		private void ReadLibraryObject(XmlNode sceneryObject)
		{
			double num = CoordinateString.StringToCoordinate(sceneryObject.Attributes.GetNamedItem("lat").Value);
			double lon = CoordinateString.StringToCoordinate(sceneryObject.Attributes.GetNamedItem("lon").Value);
			ObjectPlacement objectPlacement = new ObjectPlacement(num, lon);
			ReadSceneryObjectAttributes(sceneryObject, objectPlacement);
			XmlNode xmlNode = sceneryObject.SelectSingleNode("LibraryObject");
			objectPlacement.GUID = ParseGuid(xmlNode);
			objectPlacement.Scale = TryReadAttributeAsDouble(xmlNode, "scale", 1.0);
			scenery.AddItem(objectPlacement);
			if (sceneryObject.SelectSingleNode("AttachedObject") != null)
			{
				ParseAttachedObject(sceneryObject, objectPlacement);
			}
		}

		/// <summary>
		/// These attributes are read from the AttachedObject element itself, not from its inner
		/// LibraryObject, Effect or Beacon child; the attribute is spelled attachpointName.
		/// </summary>
		private void ParseAttachedObjectAttributes(XmlNode attachedObject, BglXAttachedObject attach)
		{
			attach.AttachPointName = TryReadAttributeAsString(attachedObject, "attachpointName", "");
			attach.Pitch = TryReadAttributeAsDouble(attachedObject, "pitch", 0.0);
			attach.Bank = TryReadAttributeAsDouble(attachedObject, "bank", 0.0);
			attach.Heading = TryReadAttributeAsDouble(attachedObject, "heading", 0.0);
		}

		/// <summary>
		/// Reads only the first AttachedObject child and adds at most one item, checking
		/// LibraryObject, then Effect, then Beacon; if none is present, nothing is added.
		/// </summary>
		private void ParseAttachedObject(XmlNode sceneryObject, ObjectPlacement placement)
		{
			XmlNode xmlNode = sceneryObject.SelectSingleNode("AttachedObject");
			XmlNode xmlNode2 = xmlNode.SelectSingleNode("LibraryObject");
			XmlNode xmlNode3 = xmlNode.SelectSingleNode("Effect");
			XmlNode xmlNode4 = xmlNode.SelectSingleNode("Beacon");
			if (xmlNode2 != null)
			{
				BglXAttachedObjectLibrary bglXAttachedObjectLibrary = new BglXAttachedObjectLibrary();
				ParseAttachedObjectAttributes(xmlNode, bglXAttachedObjectLibrary);
				bglXAttachedObjectLibrary.GUID = ParseGuid(xmlNode2);
				bglXAttachedObjectLibrary.Scale = TryReadAttributeAsDouble(xmlNode2, "scale", 1.0);
				placement.AttachedObjects.Add(bglXAttachedObjectLibrary);
			}
			else if (xmlNode3 != null)
			{
				BglXAttachedObjectEffect bglXAttachedObjectEffect = new BglXAttachedObjectEffect();
				ParseAttachedObjectAttributes(xmlNode, bglXAttachedObjectEffect);
				bglXAttachedObjectEffect.EffectName = TryReadAttributeAsString(xmlNode3, "effectName", string.Empty);
				bglXAttachedObjectEffect.EffectParam = TryReadAttributeAsString(xmlNode3, "effectParams", string.Empty);
				placement.AttachedObjects.Add(bglXAttachedObjectEffect);
			}
			else if (xmlNode4 != null)
			{
				BglXAttachedObjectBeacon bglXAttachedObjectBeacon = new BglXAttachedObjectBeacon();
				ParseAttachedObjectAttributes(xmlNode, bglXAttachedObjectBeacon);
				// Enum.Parse is case-sensitive and throws when type or baseType is absent, because
				// the empty default is not a member name, or when either names an unknown member.
				bglXAttachedObjectBeacon.Type = (BglXAttachedObjectBeacon.BeaconType)Enum.Parse(typeof(BglXAttachedObjectBeacon.BeaconType), TryReadAttributeAsString(xmlNode4, "type", ""));
				bglXAttachedObjectBeacon.BaseType = (BglXAttachedObjectBeacon.BeaconBaseType)Enum.Parse(typeof(BglXAttachedObjectBeacon.BeaconBaseType), TryReadAttributeAsString(xmlNode4, "baseType", ""));
				placement.AttachedObjects.Add(bglXAttachedObjectBeacon);
			}
		}

		/// <summary>
		/// Shared by all placement kinds. The defaults are altitude 0, angles 0, altitudeIsAgl and
		/// snapToGround true, snapToNormal false and complexity VERY_SPARSE; bank is stored as
		/// Roll.
		/// </summary>
		private void ReadSceneryObjectAttributes(XmlNode sceneryObject, GenericPlacement placement)
		{
			placement.Altitude = ParseAltitude(sceneryObject, "alt", 0.0);
			placement.Pitch = TryReadAttributeAsDouble(sceneryObject, "pitch", 0.0);
			placement.Roll = TryReadAttributeAsDouble(sceneryObject, "bank", 0.0);
			placement.Heading = TryReadAttributeAsDouble(sceneryObject, "heading", 0.0);
			placement.AltIsAgl = TryReadAttributeAsBoolean(sceneryObject, "altitudeIsAgl", defaultValue: true);
			placement.SnapToGround = TryReadAttributeAsBoolean(sceneryObject, "snapToGround", defaultValue: true);
			placement.SnapToNormal = TryReadAttributeAsBoolean(sceneryObject, "snapToNormal", defaultValue: false);
			// Enum.Parse is case-sensitive and throws for any name that isn't an ImageComplexity
			// member.
			placement.Complexity = (ImageComplexity)Enum.Parse(typeof(ImageComplexity), TryReadAttributeAsString(sceneryObject, "imageComplexity", "VERY_SPARSE"));
			// Each of these flags is true merely because the child element is present, so
			// <NoShadow/> with no content sets NoShadow.
			placement.NoAutogenSuppresion = HasChildNode(sceneryObject, "NoAutogenSuppression");
			placement.NoCrash = HasChildNode(sceneryObject, "NoCrash");
			placement.NoFog = HasChildNode(sceneryObject, "NoFog");
			placement.NoShadow = HasChildNode(sceneryObject, "NoShadow");
			placement.NoZTest = HasChildNode(sceneryObject, "NoZTest");
			placement.NoZWrite = HasChildNode(sceneryObject, "NoZWrite");
		}

		/// <summary>
		/// Same required lat and lon and shared attributes as the other placements; effectName and
		/// effectParams default to empty strings.
		/// </summary>
		private void ReadEffect(XmlNode sceneryObject)
		{
			double num = CoordinateString.StringToCoordinate(sceneryObject.Attributes.GetNamedItem("lat").Value);
			double lon = CoordinateString.StringToCoordinate(sceneryObject.Attributes.GetNamedItem("lon").Value);
			EffectPlacement effectPlacement = new EffectPlacement(num, lon);
			ReadSceneryObjectAttributes(sceneryObject, effectPlacement);
			XmlNode xmlNode = sceneryObject.SelectSingleNode("Effect");
			effectPlacement.EffectName = TryReadAttributeAsString(xmlNode, "effectName", string.Empty);
			effectPlacement.EffectParam = TryReadAttributeAsString(xmlNode, "effectParams", string.Empty);
			scenery.AddItem(effectPlacement);
		}

		private void ReadCarParking(XmlNode sceneryObject)
		{
			double num = CoordinateString.StringToCoordinate(sceneryObject.Attributes.GetNamedItem("lat").Value);
			double lon = CoordinateString.StringToCoordinate(sceneryObject.Attributes.GetNamedItem("lon").Value);
			CarParking carParking = new CarParking(num, lon);
			ReadSceneryObjectAttributes(sceneryObject, carParking);
			// Vertices are added in document order; a CarParking with no Vertex children still
			// adds an empty car parking.
			XmlNodeList xmlNodeList = sceneryObject.SelectSingleNode("CarParking").SelectNodes("Vertex");
			foreach (XmlNode item in xmlNodeList)
			{
				double latitude = CoordinateString.StringToCoordinate(item.Attributes.GetNamedItem("lat").Value);
				double longitude = CoordinateString.StringToCoordinate(item.Attributes.GetNamedItem("lon").Value);
				// Stored as x = longitude, y = latitude and z = 0, so the vector order is the
				// reverse of the attribute order.
				carParking.AddVertex(new EvviRex.Geometry.Vector3D(longitude, latitude, 0.0));
			}
			scenery.AddItem(carParking);
		}

		/// <summary>
		/// Dispatches on the first matching child, in the order LibraryObject, SimObject, Effect,
		/// CarParking, so an element with both LibraryObject and Effect is read as a library
		/// object. One with none of them is skipped without a log message.
		/// </summary>
		private void ReadSceneryObject(XmlNode sceneryObject)
		{
			if (sceneryObject.SelectSingleNode("LibraryObject") != null)
			{
				ReadLibraryObject(sceneryObject);
			}
			else if (sceneryObject.SelectSingleNode("SimObject") != null)
			{
				ReadSimObject(sceneryObject);
			}
			else if (sceneryObject.SelectSingleNode("Effect") != null)
			{
				ReadEffect(sceneryObject);
			}
			else if (sceneryObject.SelectSingleNode("CarParking") != null)
			{
				ReadCarParking(sceneryObject);
			}
		}

		/// <summary>
		/// The four bounds are required. Each exclude attribute set to true ORs its flag into
		/// ExclusionFlags, and absent ones count as false, so the flags keep their initial value
		/// unless some attribute is true.
		/// </summary>
		private void ReadExclusionRectangle(XmlNode exclusionRectangle)
		{
			ExclusionRectangle exclusionRectangle2 = new ExclusionRectangle();
			exclusionRectangle2.LatitudeMinimum = CoordinateString.StringToCoordinate(exclusionRectangle.Attributes.GetNamedItem("latitudeMinimum").Value);
			exclusionRectangle2.LatitudeMaximum = CoordinateString.StringToCoordinate(exclusionRectangle.Attributes.GetNamedItem("latitudeMaximum").Value);
			exclusionRectangle2.LongitudeMinimum = CoordinateString.StringToCoordinate(exclusionRectangle.Attributes.GetNamedItem("longitudeMinimum").Value);
			exclusionRectangle2.LongitudeMaximum = CoordinateString.StringToCoordinate(exclusionRectangle.Attributes.GetNamedItem("longitudeMaximum").Value);
			if (TryReadAttributeAsBoolean(exclusionRectangle, "excludeAllObjects", defaultValue: false))
			{
				exclusionRectangle2.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.AllObjects;
			}
			if (TryReadAttributeAsBoolean(exclusionRectangle, "excludeBeaconObjects", defaultValue: false))
			{
				exclusionRectangle2.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.BeaconObject;
			}
			if (TryReadAttributeAsBoolean(exclusionRectangle, "excludeCarParking", defaultValue: false))
			{
				exclusionRectangle2.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.CarParking;
			}
			if (TryReadAttributeAsBoolean(exclusionRectangle, "excludeEffectObjects", defaultValue: false))
			{
				exclusionRectangle2.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.EffectObject;
			}
			if (TryReadAttributeAsBoolean(exclusionRectangle, "excludeExtrusionBridgeObjects", defaultValue: false))
			{
				exclusionRectangle2.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.ExtrusionBridgeObject;
			}
			if (TryReadAttributeAsBoolean(exclusionRectangle, "excludeGenericBuildingObjects", defaultValue: false))
			{
				exclusionRectangle2.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.GenericBuildingObject;
			}
			if (TryReadAttributeAsBoolean(exclusionRectangle, "excludeLibraryObjects", defaultValue: false))
			{
				exclusionRectangle2.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.LibraryObject;
			}
			if (TryReadAttributeAsBoolean(exclusionRectangle, "excludeSimObjects", defaultValue: false))
			{
				exclusionRectangle2.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.SimObject;
			}
			if (TryReadAttributeAsBoolean(exclusionRectangle, "excludeTaxiwaySignObjects", defaultValue: false))
			{
				exclusionRectangle2.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.TaxiwaySignObject;
			}
			if (TryReadAttributeAsBoolean(exclusionRectangle, "excludeTriggerObjects", defaultValue: false))
			{
				exclusionRectangle2.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.TriggerObject;
			}
			if (TryReadAttributeAsBoolean(exclusionRectangle, "excludeWindsockObjects", defaultValue: false))
			{
				exclusionRectangle2.ExclusionFlags |= ExclusionRectangle.EExclusionFlags.WindsockObject;
			}
			scenery.AddItem(exclusionRectangle2);
		}

		/// <summary>
		/// All six corner attributes and surface are required. The altitudes are parsed with
		/// StringToCoordinate like latitude and longitude, not with ParseAltitude, so M and F
		/// suffixes aren't handled here.
		/// </summary>
		private void ReadRectangle(XmlNode rectangle)
		{
			Rectangle rectangle2 = new Rectangle();
			rectangle2.Latitude1 = CoordinateString.StringToCoordinate(rectangle.Attributes.GetNamedItem("latitude").Value);
			rectangle2.Longitude1 = CoordinateString.StringToCoordinate(rectangle.Attributes.GetNamedItem("longitude").Value);
			rectangle2.Altitude1 = CoordinateString.StringToCoordinate(rectangle.Attributes.GetNamedItem("altitude").Value);
			rectangle2.Latitude2 = CoordinateString.StringToCoordinate(rectangle.Attributes.GetNamedItem("latitude2").Value);
			rectangle2.Longitude2 = CoordinateString.StringToCoordinate(rectangle.Attributes.GetNamedItem("longitude2").Value);
			rectangle2.Altitude2 = CoordinateString.StringToCoordinate(rectangle.Attributes.GetNamedItem("altitude2").Value);
			rectangle2.Width = TryReadAttributeAsDouble(rectangle, "width", 0.0);
			rectangle2.Falloff = TryReadAttributeAsDouble(rectangle, "falloff", 0.0);
			rectangle2.Priority = TryReadAttributeAsInteger(rectangle, "priority", 0);
			// The Guid constructor throws when the surface text isn't a valid GUID.
			rectangle2.Surface = new Guid(rectangle.Attributes.GetNamedItem("surface").Value);
			scenery.AddItem(rectangle2);
		}

		/// <summary>
		/// Each call starts a new Scenery, so nothing from an earlier call is merged in. Unlike
		/// CanRead, load and parse exceptions propagate to the caller, and models are read before
		/// any placements.
		/// </summary>
		internal override Scenery ReadFormat(string filename, List<string> liveries = null)
		{
			XmlDocument xmlDocument = new XmlDocument();
			using (FileStream inStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				xmlDocument.Load(inStream);
			}
			_ = xmlDocument.DocumentElement;
			scenery = new Scenery();
			RaiseLogEvent("Started reading file " + filename, EventLogLevel.Info);
			RaiseLogEvent("Reading object models", EventLogLevel.Info);
			XmlNodeList xmlNodeList = xmlDocument.DocumentElement.SelectNodes("ModelData");
			foreach (XmlNode item in xmlNodeList)
			{
				ReadModelData(filename, item);
			}
			RaiseLogEvent("Reading object placements", EventLogLevel.Info);
			xmlNodeList = xmlDocument.DocumentElement.SelectNodes("SceneryObject");
			foreach (XmlNode item2 in xmlNodeList)
			{
				ReadSceneryObject(item2);
			}
			RaiseLogEvent("Reading exclusion rectangles", EventLogLevel.Info);
			xmlNodeList = xmlDocument.DocumentElement.SelectNodes("ExclusionRectangle");
			foreach (XmlNode item3 in xmlNodeList)
			{
				ReadExclusionRectangle(item3);
			}
			xmlNodeList = xmlDocument.DocumentElement.SelectNodes("Rectangle");
			foreach (XmlNode item4 in xmlNodeList)
			{
				ReadRectangle(item4);
			}
			RaiseLogEvent($"Read {scenery.ObjectModelList.Count} object models, {scenery.PlacementList.Count} object placements, {scenery.EffectList.Count} effect placements", EventLogLevel.Info);
			return scenery;
		}
	}
}
