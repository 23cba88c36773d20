/*
 * Imports vector features from one or more files through GDAL/OGR into the grid cell found for
 * "all". It can also scan one file's fields and values into the shared attribute summary
 * dictionary. Process parses the arguments into fields, then ReadFile opens each file and
 * SetFilterOnLayers applies the bounding box and required-attribute filters. ReadFeaturesFromLayer
 * then turns each OGR feature, through ReadFeature and CreateFeatures, into polygon, line or point
 * features with copied attributes and reprojected coordinates. requiredAttributeList and
 * skipLayers must be set before reading, and nonEmpty is shared by the read loops to tell whether
 * a pass over all layers returned any feature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRex.scenProc.DataModel;

using GeoAPI.Geometries;

using OSGeo.OGR;
using OSGeo.OSR;
using OSGeo.GDAL;
using NetTopologySuite.Operation.Polygonize;
using NetTopologySuite.Operation.Linemerge;
using EvviRex.Interfaces;
using System.IO;
using EvviRex.Utils;
using GeoAPI.CoordinateSystems.Transformations;
using EvviRex.LicenseHelper;

namespace EvviRex.scenProc.Steps
{
    using Geometry = OSGeo.OGR.Geometry;
    /// <summary>
    /// Inside this class Geometry means the OGR geometry; NetTopologySuite polygons are written
    /// with their full namespace.
    /// </summary>
    public class ImportOGR : GenericImporter
    {
       
        /// <summary>
        /// Entries from the requiredAttributes argument, each either a field name or "name=value";
        /// the list is empty when the argument is "*", which turns attribute filtering off.
        /// </summary>
        private List<string> requiredAttributeList;
        /// <summary>
        /// Names of layers that contain none of the required attributes; SetFilterOnLayers fills
        /// it, and the read loops check it before reading each layer.
        /// </summary>
        private List<string> skipLayers;

        /// <summary>
        /// True when the open data source uses the OSM driver; skipped layers are then still read
        /// through, but their features are not converted.
        /// </summary>
        private bool isOSM = false;
        /// <summary>
        /// Set to true by every feature fetched in the current pass; the do/while loops in ReadFile
        /// and ScanAttributes repeat while a pass leaves it true.
        /// </summary>
        private bool nonEmpty;

        /// <summary>
        /// Raw proj argument; "AUTODETECT" makes ReadFile take the projection from each layer's
        /// spatial reference, and any other value is passed as is to InitProjections.
        /// </summary>
        private string projString;

        public ImportOGR() : base("Import features from formats supported by OGR, for example Shapefiles.", new int[] { 4, 6 }, SplitGridRequirement.Before, ProcStepStatus.Normal)
        {
            // With this license feature the filename argument uses the FilenameList type,
            // otherwise FilenameListSimple; the other argument definitions do not depend on the
            // license.
            bool importedAdvanced = LicenseValidator.Instance.ContainsProductFeature(ProductFeatures.Obj2AGNImporter);
            AddArgumentDefinition(importedAdvanced ? StepArgumentType.FilenameList : StepArgumentType.FilenameListSimple, "filename", "Filename of the vector data to load. Wildcards can be used to select multiple files.");
            AddArgumentDefinition(StepArgumentType.BoundingBox, "minx;maxx;miny;maxy", "Bouding box to specify which region to read. Use * to load all data.");
            AddArgumentDefinition(StepArgumentType.String, "requiredAttributes", "Only read features that contain the specified attribute. Use * to load all features.");
            AddArgumentDefinition(StepArgumentType.Projection, "proj", "Projection of the data to load. Use AUTODETECT to automatically detect the project of the data. Use NOREPROJ if the data is already in WGS84 geodetic coordinates.");
            AddArgumentDefinition(StepArgumentType.AttributeCategory, "type;category", "Optional, name for the attribute to add to each read feature.");
            AddArgumentDefinition(StepArgumentType.String, "value", "Optional, value for the attribute to add to each feature.");
        }
                
        /// <summary>
        /// Drops both filter lists so the next Process or ScanAttributes call builds them again
        /// from its own arguments.
        /// </summary>
        public override void Clean()
        {
            requiredAttributeList = null;
            skipLayers = null;
        }

        /// <summary>
        /// Arguments in order: filename pattern, bounding box, required attributes, projection,
        /// then optionally an attribute category and its value. All files append to the same
        /// location cell, and the projection check runs once after every file is read.
        /// </summary>
        public override void Process(List<GridCell> cells, string[] arguments)
        {
            //read args
            List<string> fileList = GenerateFilesList(arguments[0]);
            
            // ParseBoundingBox sets the bounding box state that SetFilterOnLayers reads for each
            // layer.
            ParseBoundingBox(arguments[1]);
            ParseRequiredAttributes(arguments[2]);
            projString = arguments[3];
            
            bool addAttribute = false;
            string name = string.Empty;
            AttributeType attrType = AttributeType.String;
            string value = string.Empty;
            // A category without a value argument still adds the attribute, with an empty string
            // as its value.
            if (arguments.Length > 4)
            {
                name = Attributes.GetCategoryName(arguments[4]);
                attrType = Attributes.GetCategoryAttributeType(arguments[4]);
                addAttribute = true;
            }
            if (arguments.Length > 5)
            {
                value = arguments[5];
            }

            //get location to save read features
            GridCell location = GridCell.FindLocation(cells, "all", false, false);

            foreach (string file in fileList)
            {
                // The difference of the counts is what this file added, e.g. 120 features before
                // and 175 after logs "Read 55 features from file".
                int numFeaturesBeforeRead = location.Features.Count;
                this.RaiseEventLogMessage(string.Format("Reading file {0}", file), EventLogLevel.Minimal);
                ReadFile(file, location, addAttribute, name, attrType, value);
                int numFeaturesAfterRead = location.Features.Count;

                this.RaiseEventLogMessage(
                    string.Format("Read {0} features from file", numFeaturesAfterRead - numFeaturesBeforeRead),
                    EventLogLevel.Minimal);
            }

            CheckValidProjection(location);
        }

        /// <summary>
        /// Splits on ';' without trimming, so "a; b" keeps the entry " b" with its leading space;
        /// "*" leaves the list empty.
        /// </summary>
        private void ParseRequiredAttributes(string attributeList)
        {
            requiredAttributeList = new List<string>();
            if (attributeList != "*")
            {
                string[] attrList = attributeList.Split(new char[] { ';' });

                foreach (string attr in attrList)
                {
                    requiredAttributeList.Add(attr);
                }
            }
        }

        /// <summary>
        /// Fills the shared attribute summary dictionary from one file: first the field definitions
        /// and names of every layer, then, unless quick is set, the values of every feature that
        /// passes the filters. Any exception ends the scan quietly, and whatever was recorded up to
        /// that point stays in the dictionary.
        /// </summary>
        public override void ScanAttributes(string[] arguments, bool quick)
        {
            Dictionary<string, AttributeSummary> attributeSummaries = AttributeSummaryDictionary.Instance.Dictionary;

            //read args
            string filename = StripQuotes(arguments[0]);

            ParseBoundingBox(arguments[1]);
            ParseRequiredAttributes(arguments[2]);

            try
            {
                DataSource ds = Ogr.Open(filename, 0);
                isOSM = ds.GetDriver().GetName() == "OSM";
                Dictionary<string, List<AttributeType>> overriddenTypes = new Dictionary<string, List<AttributeType>>();

                // The FROMFILE and FROMPATH entries must already be in the dictionary, because the
                // indexer does not create them.
                attributeSummaries["FROMFILE"].AddValue(Path.GetFileName(filename));
                attributeSummaries["FROMPATH"].AddValue(filename);

                try
                {
                    SetFilterOnLayers(ds);
                }
                catch(Exception e)
                {
                    // Here only the GDAL config option is set; the scan then goes on with the data
                    // source already opened.
                    if (e.Message.Contains("OSM_USE_CUSTOM_INDEXING=NO"))
                    {
                        Gdal.SetConfigOption("OSM_USE_CUSTOM_INDEXING", "NO");
                    }
                }

                for (int i = 0; i < ds.GetLayerCount(); i++)
                {
                    Layer layer = ds.GetLayerByIndex(i);
                    FeatureDefn layerDef = layer.GetLayerDefn();

                    for (int j = 0; j < layerDef.GetFieldCount(); j++)
                    {
                        FieldDefn fieldDef = layerDef.GetFieldDefn(j);
                        string attributeName = fieldDef.GetName();

                        AttributeType attributeType = TranslateFieldType(fieldDef.GetFieldType());
                        if (!attributeSummaries.ContainsKey(attributeName))
                        {
                            attributeSummaries.Add(
                                attributeName, 
                                new AttributeSummary(attributeName, attributeType));
                        }
                        else
                        {
                            // A name met again with another type keeps its first type. The warning
                            // is logged once per name and new type in this scan, e.g. height as
                            // Integer, then Double in two later layers, warns once.
                            if (attributeSummaries[attributeName].AttributeType != attributeType)
                            {
                                if (!overriddenTypes.ContainsKey(attributeName) || !overriddenTypes[attributeName].Contains(attributeType))
                                {
                                    RaiseEventLogMessage(string.Format(
                                        "Attribute {0} was defined as {1} before, but is now used as {2}.",
                                        attributeName,
                                        attributeSummaries[attributeName].AttributeType,
                                        attributeType),
                                        EventLogLevel.Warning);

                                    if (!overriddenTypes.ContainsKey(attributeName))
                                    {
                                        overriddenTypes.Add(attributeName, new List<AttributeType>());
                                    }
                                    overriddenTypes[attributeName].Add(attributeType);
                                }
                            }
                        }
                    }

                    string name = layer.GetName();
                    // FLAYER collects the name of every layer as a string value.
                    string layerName = "FLAYER";
                    if(!attributeSummaries.ContainsKey(layerName))
                    {
                        attributeSummaries.Add(layerName, new AttributeSummary(layerName, AttributeType.String));
                    }
                    attributeSummaries[layerName].AddValue(name);
                }

                // Quick mode stops after the schema pass and reads no features.
                if(quick)
                {
                    return;
                }

                // Loops like ReadFile until a pass reads nothing; nonEmpty is set whenever a
                // feature is read.
                do
                {
                    //read features
                    nonEmpty = false;
                    for (int i = 0; i < ds.GetLayerCount(); i++)
                    {
                        Layer layer = ds.GetLayerByIndex(i);

                        int numFeatures = Convert.ToInt32(layer.GetFeatureCount(0));
                        int count = 0;
                        int ratio = 0;
                        // For OSM data skipped layers are still drained, but the !skip check below
                        // keeps their fields out of the summaries.
                        bool skip = skipLayers.Contains(layer.GetName());
                        if (!skip || isOSM)
                        {
                            Feature feat = layer.GetNextFeature();
                            while (feat != null)
                            {
                                nonEmpty = true;
                                count++;

                                // Progress is raised once count passes the last report by more
                                // than 50, that is at 51, 102, 153 and so on.
                                if (ratio + 50 < count)
                                {
                                    // GetFeatureCount(0) does not force a count and can return -1;
                                    // progress then cycles with count % 100, e.g. 0.51 at 51 and
                                    // 0.02 at 102.
                                    if(numFeatures != -1)
                                    {
                                        this.RaiseProgressMessage(Convert.ToDouble(count) / Convert.ToDouble(numFeatures), "Import OGR");
                                    }
                                    else
                                    {
                                        this.RaiseProgressMessage(Convert.ToDouble(count % 100) / 100.0, "Import OGR");
                                    }
                                    ratio = count;
                                }
                                
                                if (!skip)
                                {
                                    for (int f = 0; f < feat.GetFieldCount(); f++)
                                    {
                                        string attributeName = feat.GetFieldDefnRef(f).GetName();

                                        AttributeType attributeType = TranslateFieldType(feat.GetFieldDefnRef(f).GetFieldType());

                                        if (!attributeSummaries.ContainsKey(attributeName))
                                        {
                                            attributeSummaries.Add(
                                                attributeName, 
                                                new AttributeSummary(attributeName, attributeType));
                                        }

                                        // Integer and double values are recorded for every
                                        // feature; string values only when they are not empty.
                                        if (attributeType == AttributeType.Integer)
                                        {
                                            attributeSummaries[attributeName].AddValue(feat.GetFieldAsInteger(f));
                                        }
                                        else if (attributeType == AttributeType.Double)
                                        {
                                            attributeSummaries[attributeName].AddValue(feat.GetFieldAsDouble(f));
                                        }
                                        else
                                        {
                                            string val = feat.GetFieldAsString(f);
                                            if (val.Length > 0)
                                            {
                                                attributeSummaries[attributeName].AddValue(val);
                                            }
                                        }
                                    }
                                }
                                feat = layer.GetNextFeature();
                            }
                        }
                    }
                } while (nonEmpty);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison of the name with each field definition of the layer.
        /// </summary>
        private bool LayerContainsAttribute(FeatureDefn layerDef, string attributeName)
        {
            for (int i = 0; i < layerDef.GetFieldCount(); i++)
            {
                if (layerDef.GetFieldDefn(i).GetName() == attributeName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds an OGR SQL WHERE clause with one term per required attribute that the layer has,
        /// joined by OR; attributes the layer lacks are left out, so an empty result means the
        /// layer has none of them. Example: "highway;building=yes" on a layer with both fields
        /// gives (("highway" IS NOT NULL)) OR (("building" IS NOT NULL) AND ("building" = yes)).
        /// </summary>
        private string BuildFilterString(FeatureDefn layerDef)
        {
            string res = string.Empty;

            foreach (string requiredAtt in requiredAttributeList)
            {
                bool hasValueFilter = false;
                string attName = requiredAtt;
                string valueFilter = string.Empty;
                // Only the text between the first and second '=' is used as the value, so "a=b=c"
                // compares with b.
                if (requiredAtt.Contains("="))
                {
                    hasValueFilter = true;
                    string[] values = requiredAtt.Split(new char[] { '=' });
                    attName = values[0];
                    valueFilter = values[1]; 
                }
                
                if (LayerContainsAttribute(layerDef, attName))
                {
                    // Double quotes inside the name are doubled, so the quoted identifier stays
                    // one token.
                    string quotedName = attName.Replace("\"", "\"\"");
                    if (res.Length > 0)
                    {
                        res += " OR ";
                    }
                    res += "((\"" + quotedName + "\" IS NOT NULL)";

                    if (hasValueFilter)
                    {
                        // The value text goes into the clause exactly as written, so a string
                        // comparison needs its quotes in the argument, e.g. building='yes'.
                        res += " AND (\"" + quotedName + "\" = " + valueFilter + ")";
                    }

                    res += ")"; 
                }
            }

            return res;
        }

        /// <summary>
        /// Prepares each layer before reading and rebuilds skipLayers. The bounding box becomes a
        /// spatial filter. Required attributes become an attribute filter, or put the layer on
        /// skipLayers when it has none of them.
        /// </summary>
        private void SetFilterOnLayers(DataSource ds)
        {
            skipLayers = new List<string>();

            for (int i = 0; i < ds.GetLayerCount(); i++)
            {
                Layer layer = ds.GetLayerByIndex(i);

                bool requeryLayer = false;
                if(applyBoundingBox)
                {
                    // SetSpatialFilterRect takes minx, miny, maxx, maxy in that order, unlike the
                    // minx;maxx;miny;maxy order of the argument.
                    layer.SetSpatialFilterRect(boundingBox.min.x, boundingBox.min.y, boundingBox.max.x, boundingBox.max.y);
                    requeryLayer = true;
                }

                if (requiredAttributeList.Count > 0)
                {
                    string filterString = BuildFilterString(layer.GetLayerDefn());
                    if (filterString.Length > 0)
                    {
                        layer.SetAttributeFilter(filterString);
                        requeryLayer = true;
                    }
                    else
                    {
                        skipLayers.Add(layer.GetName());
                    }
                }

                if (requeryLayer)
                {
                    // Rewinds the layer so that the next GetNextFeature starts from the beginning
                    // under the new filters.
                    layer.ResetReading();
                }
            }
        }

        /// <summary>
        /// Reads every layer of one file into cell. Features are added layer by layer, so an early
        /// return, such as a failed auto-detect or a read error, keeps the features of layers
        /// already read.
        /// </summary>
        private void ReadFile(string filename, GridCell cell, bool addAttribute, string name, AttributeType attrType, string value)
        {
            try
            {
                DataSource ds = Ogr.Open(filename, 0);

                if (ds == null)
                {
                    RaiseEventLogMessage("Failed to open file " + filename, EventLogLevel.Error);
                    return;
                }

                nonEmpty = false;
                isOSM = ds.GetDriver().GetName() == "OSM";

                try
                {
                    SetFilterOnLayers(ds);

                    // For drivers other than OSM the first pass exhausts each layer, so the second
                    // pass reads nothing and ends the loop.
                    do
                    {
                        //load features
                        nonEmpty = false;
                        for (int i = 0; i < ds.GetLayerCount(); i++)
                        {
                            Layer layer = ds.GetLayerByIndex(i);
                            
                            // The projection is set up again for each layer in each pass; with
                            // AUTODETECT, a layer without a spatial reference ends the whole file,
                            // not just that layer.
                            if (projString == "AUTODETECT")
                            {
                                SpatialReference sr = layer.GetSpatialRef();
                                if (sr == null)
                                {
                                    RaiseEventLogMessage("Failed to auto detect projection, please specify it manually", EventLogLevel.Error);
                                    return;
                                }
                                else
                                {
                                    InitProjections(sr);
                                }
                            }
                            else
                            {
                                InitProjections(projString);
                            }

                            bool skip = skipLayers.Contains(layer.GetName());
                            if (!skip || isOSM)
                            {
                                // For a skipped OSM layer this only advances through the features
                                // and returns an empty list.
                                List<BaseFeature> feats = ReadFeaturesFromLayer(layer, skip);

                                foreach (BaseFeature feat in feats)
                                {
                                    feat.SetFileAttribute(filename);
                                    if (addAttribute)
                                    {
                                        feat.AddAttribute(name, value, attrType, false);
                                    }
                                    cell.Features.Add(feat);
                                }
                            }
                        }

                        //request more features if using custom OSM reader
                    } while (nonEmpty);
                }
                catch (Exception examin)
                {
                    // On this message the option is set and the whole file is read again from the
                    // start by a recursive call.
                    if (examin.Message.Contains("OSM_USE_CUSTOM_INDEXING=NO"))
                    {
                        Gdal.SetConfigOption("OSM_USE_CUSTOM_INDEXING", "NO");
                        ReadFile(filename, cell, addAttribute, name, attrType, value);
                        return;
                    }

                    RaiseEventLogMessage(examin.Message, EventLogLevel.Error);
                    return;
                }
            }
            catch (Exception e)
            {
                // Errors outside the inner try, for example from Ogr.Open, end up here.
                RaiseEventLogMessage("Failed to open file " + filename, EventLogLevel.Error);
                RaiseEventLogMessage(e.Message, EventLogLevel.Error);
            }
        }

        /// <summary>
        /// Converts the remaining features of the layer; with skip set it only advances through
        /// them. A geometry can become several features, one per multi part. Each part gets every
        /// field value of its source feature, is reprojected and is tagged with the layer name.
        /// </summary>
        public List<BaseFeature> ReadFeaturesFromLayer(Layer layer, bool skip)
        {
            List<BaseFeature> feats = new List<BaseFeature>();

            // Same progress scheme as in ScanAttributes: a report every 51 features, as a fraction
            // of the count, or cycling by count % 100 when the count is -1.
            int numFeatures = Convert.ToInt32(layer.GetFeatureCount(0));
            int count = 0;
            int ratio = 0;

            string layerName = layer.GetName();

            Feature feat = layer.GetNextFeature();
            while (feat != null)
            {
                nonEmpty = true;

                count++;
                if (ratio + 50 < count)
                {
                    ratio = count;
                    if(numFeatures != -1)
                    {
                        this.RaiseProgressMessage(Convert.ToDouble(count) / Convert.ToDouble(numFeatures), "Import OGR");
                    }
                    else
                    {
                        this.RaiseProgressMessage(Convert.ToDouble(count % 100) / 100.0, "Import OGR");
                    }
                }

                if (!skip)
                {
                    Geometry geom = feat.GetGeometryRef();
                    // Features without a geometry are dropped.
                    if (geom != null)
                    {
                        foreach (BaseFeature newFeat in ReadFeature(geom, geom.GetGeometryType()))
                        {
                            // Parts with no vertices are dropped before any attribute is copied.
                            if (newFeat.NumberOfVertices(-1) > 0)
                            {
                                CopyAttributesToFeature(feat, newFeat);
                                ReProjectFeature(newFeat);
                                newFeat.SetLayerAttribute(layerName);
                                feats.Add(newFeat);
                            }
                        }
                    }
                }

                // After a failed fetch, the next fetch is tried once; if it also throws, the
                // exception goes up to ReadFile, which logs it and stops that file.
                try
                {
                    feat = layer.GetNextFeature();
                }
                catch (Exception e)
                {
                    RaiseEventLogMessage("Skipping feature: " + e.Message, EventLogLevel.Warning);
                    feat = layer.GetNextFeature();
                }
            }

            return feats;
        }

        /// <summary>
        /// OFTInteger64 also maps to Integer; the else branch turns every other OGR type, such as
        /// dates or lists, into String.
        /// </summary>
        private AttributeType TranslateFieldType(OSGeo.OGR.FieldType fieldType)
        {
            if (fieldType == OSGeo.OGR.FieldType.OFTInteger || fieldType == OSGeo.OGR.FieldType.OFTInteger64)
            {
                return AttributeType.Integer;
            }
            else if (fieldType == OSGeo.OGR.FieldType.OFTReal)
            {
                return AttributeType.Double;
            }
            else
            {
                return AttributeType.String;
            }
        }

        /// <summary>
        /// The first time a field name is met anywhere, its summary is created with the field's
        /// width and precision; later fields of that name do not change them. Numbers are always
        /// copied, strings only when they are not empty.
        /// </summary>
        private void CopyAttributesToFeature(Feature feat, BaseFeature newFeat)
        {
            for (int i = 0; i < feat.GetFieldCount(); i++)
            {
                string attributeName = feat.GetFieldDefnRef(i).GetName();
                AttributeType attributeType = TranslateFieldType(feat.GetFieldDefnRef(i).GetFieldType());

                if (!AttributeSummaryDictionary.Instance.Dictionary.ContainsKey(attributeName))
                {
                    AttributeSummaryDictionary.Instance.Dictionary.Add(attributeName, new AttributeSummary(attributeName, attributeType));
                    AttributeSummaryDictionary.Instance.Dictionary[attributeName].Length = feat.GetFieldDefnRef(i).GetWidth();
                    AttributeSummaryDictionary.Instance.Dictionary[attributeName].Precision = feat.GetFieldDefnRef(i).GetPrecision();
                }

                if (attributeType == AttributeType.Integer)
                {
                    // GetFieldAsInteger returns a 32-bit int, and OFTInteger64 fields are read
                    // this way too.
                    int val = feat.GetFieldAsInteger(i);
                    newFeat.AddAttribute(attributeName, val);
                }
                else if (attributeType == AttributeType.Double)
                {
                    double val = feat.GetFieldAsDouble(i);
                    newFeat.AddAttribute(attributeName, val);
                }
                else
                {
                    string val = feat.GetFieldAsString(i);
                    if (val.Length > 0)
                    {
                        newFeat.AddAttribute(attributeName, val);
                    }
                }
            }
        }

        /// <summary>
        /// Turns one geometry that ReadFeature did not split into features. Z values are dropped,
        /// and an unsupported type logs a warning and returns an empty list.
        /// </summary>
        private List<BaseFeature> CreateFeatures(Geometry geom, wkbGeometryType geomType)
        {
            double[] pt = new double[3];
            List<BaseFeature> feats = new List<BaseFeature>();
            switch (geomType)
            {
                case wkbGeometryType.wkbMultiPolygon:
                case wkbGeometryType.wkbPolygon:
                case wkbGeometryType.wkbMultiPolygon25D:
                case wkbGeometryType.wkbPolygon25D:
                case wkbGeometryType.wkbMultiPolygonZM:
                case wkbGeometryType.wkbPolygonZM:
                case wkbGeometryType.wkbGeometryCollection:
                case wkbGeometryType.wkbGeometryCollection25D:
                case wkbGeometryType.wkbGeometryCollectionZM:
                    {
                        // Each polygon returned by NTSHelper.AsNTSPolygons becomes its own
                        // PolygonFeature; ZM multipolygons and ZM collections reach this case
                        // whole.
                        foreach (NetTopologySuite.Geometries.Polygon poly in NTSHelper.AsNTSPolygons(geom))
                        {
                            feats.Add(new PolygonFeature(poly));
                        }
                        break;
                    }
                case wkbGeometryType.wkbMultiLineString:
                case wkbGeometryType.wkbLineString:
                case wkbGeometryType.wkbMultiLineString25D:
                case wkbGeometryType.wkbLineString25D:
                case wkbGeometryType.wkbMultiLineStringZM:
                case wkbGeometryType.wkbLineStringZM:
                    // Multi line strings reaching here are read by point index of the outer
                    // geometry.
                    Coordinate[] coords = new Coordinate[geom.GetPointCount()];
                    for (int i = 0; i < geom.GetPointCount(); i++)
                    {
                        geom.GetPoint(i, pt);
                        // pt[2] is filled but ignored; every coordinate gets z = 0.
                        coords[i] = new Coordinate(pt[0], pt[1], 0);
                    }
                    feats.Add(new LineFeature(coords));
                    break;
                case wkbGeometryType.wkbMultiPoint:
                case wkbGeometryType.wkbPoint:
                case wkbGeometryType.wkbMultiPoint25D:
                case wkbGeometryType.wkbPoint25D:
                case wkbGeometryType.wkbMultiPointZM:
                case wkbGeometryType.wkbPointZM:
                    {
                        // Only point 0 is read, so each geometry reaching this case gives exactly
                        // one PointFeature.
                        geom.GetPoint(0, pt);
                        feats.Add(new PointFeature(pt[0], pt[1], 0));
                        break;
                    }
                default:
                    {
                        RaiseEventLogMessage("Unsupported geometry type " + geomType.ToString(), EventLogLevel.Warning);
                        break;
                    }
            }

            return feats;
        }

        /// <summary>
        /// Recursively splits multi geometries into parts; only the plain and 25D multi types and
        /// ZM multi line strings are split, other multi types go straight to CreateFeatures.
        /// </summary>
        private List<BaseFeature> ReadFeature(Geometry geom, wkbGeometryType geomType)
        {
            List<BaseFeature> feats = new List<BaseFeature>();

            if (geomType == wkbGeometryType.wkbMultiPolygon ||
                geomType == wkbGeometryType.wkbMultiPolygon25D ||
                geomType == wkbGeometryType.wkbMultiLineString ||
                geomType == wkbGeometryType.wkbMultiLineString25D ||
                geomType == wkbGeometryType.wkbMultiLineStringZM ||
                geomType == wkbGeometryType.wkbMultiPoint ||
                geomType == wkbGeometryType.wkbMultiPoint25D ||
                geomType == wkbGeometryType.wkbGeometryCollection ||
                geomType == wkbGeometryType.wkbGeometryCollection25D)
            {
                //multi geometry, add all parts seperately
                for (int i = 0; i < geom.GetGeometryCount(); i++)
                {
                    Geometry geo = geom.GetGeometryRef(i);
                    // Each part recurses with its own geometry type, so collections nested in
                    // collections are flattened.
                    List<BaseFeature> fts = ReadFeature(geo, geo.GetGeometryType());
                    feats.AddRange(fts);
                }
            }
            else
            {
                // A part that fails to convert is logged and yields nothing; the other parts of
                // the same feature are still kept.
                try
                {
                    foreach (BaseFeature ft in CreateFeatures(geom, geomType))
                    {
                        if (ft.NumberOfVertices(-1) > 0)
                        {
                            feats.Add(ft);
                        }
                    }
                }
                catch (Exception e)
                {
                    RaiseEventLogMessage("Failed to read feature, skipping", EventLogLevel.Warning);
                    RaiseEventLogMessage(e.Message, EventLogLevel.Warning);
                }
            }

            return feats;
        }
    }
}
