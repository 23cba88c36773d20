/*
 * Loads vector features from files that GDAL/OGR can read into the grid cell named "all", and can
 * also scan such a file to fill the shared attribute summary dictionary. The argument strings are
 * parsed into fields: a bounding box, a layer or attribute filter, and a projection string. For
 * each file, SetFilterOnLayers installs filters and records layers to skip, then
 * ReadFeaturesFromLayer converts each OGR feature through ReadFeature and CreateFeatures into
 * polygon, line or point features. ParseRequiredAttributes must run before SetFilterOnLayers, and
 * that must run before any layer is read. Reading repeats full passes over all layers until a pass
 * returns nothing.
 */
using System.IO;
using EvviRex.Geometry;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Steps.Arguments;
using NetTopologySuite;
using NetTopologySuite.Geometries;
using OSGeo.GDAL;
using OSGeo.OGR;
using BoundingBox = EvviRex.Geometry.BoundingBox;
using OGR = OSGeo.OGR;

namespace EvviRex.scenProc.Steps;

public class ImportOgr : GenericImporter
{
   /// <summary>
   /// Attribute names, each either plain or name=value, that a feature must carry to be read. Empty
   /// means no attribute filter. Filled by ParseRequiredAttributes, and only ever filled when
   /// _onlyLayerList is not.
   /// </summary>
   private List<string> _requiredAttributeList;
   /// <summary>
   /// Layer names given after FLAYER=. When the list is non-empty, every other layer is skipped.
   /// </summary>
   private List<string> _onlyLayerList;
   /// <summary>
   /// Names of layers that SetFilterOnLayers decided not to convert. The list is rebuilt for each
   /// opened data source.
   /// </summary>
   private List<string> _skipLayers;
   /// <summary>
   /// Set whenever any feature is fetched from a layer, including layers that are skipped. The read
   /// loops keep repeating full passes over the layers until a pass leaves it false.
   /// </summary>
   private bool _nonEmpty;
   /// <summary>
   /// Projection argument as given. "AUTODETECT" makes ReadFile take the spatial reference from
   /// each layer instead.
   /// </summary>
   private string _projString;

   /// <summary>
   /// The argument order here is the index order Process reads: 0 file pattern, 1 bounding box, 2
   /// attribute or layer filter, 3 projection, and 4 and 5 the optional extra attribute name and
   /// value.
   /// </summary>
   public ImportOgr() : base("ImportOGR", "Import features from formats supported by OGR, for example Shapefiles.", [4, 6], SplitGridRequirement.Before, ProcStepStatus.Normal)
   {
      AddArgumentDefinition(StepArgumentType.FilenameWildcardMayNotExist, "filename", "Filename of the vector data to load. Wildcards can be used to select multiple files.");
      AddArgumentDefinition(StepArgumentType.BoundingBox, "minx;maxx;miny;maxy", "Bouding box to specify which region to read. Use * to load all data.");
      AddArgumentDefinition(StepArgumentType.String, "requiredAttributes", "Only read features that contain the specified attribute. Use * to load all features. Use FLAYER=name1;name2 to only read features from the layers with the given names.");
      AddArgumentDefinition(StepArgumentType.Projection, "proj", "Projection of the data to load. Use AUTODETECT to automatically detect the project of the data. Use NOREPROJ if the data is already in WGS84 geodetic coordinates.");
      AddArgumentDefinition(StepArgumentType.AttributeCategory, "type;category", "Optional, name for the attribute to add to each read feature.");
      AddArgumentDefinition(StepArgumentType.String, "value", "Optional, value for the attribute to add to each feature.");
   }
   /// <summary>
   /// Drops the parsed filter lists. Process and ScanAttributes rebuild them through
   /// ParseRequiredAttributes and SetFilterOnLayers before they are used, so calling this between
   /// runs leaves nothing stale.
   /// </summary>
   public override void Clean()
   {
      _requiredAttributeList = null;
      _skipLayers = null;
      _onlyLayerList = null;
   }
   /// <summary>
   /// Parses the arguments into fields, then reads every matched file into the single "all" cell.
   /// For each file it logs how many features were added, by comparing the cell's count before and
   /// after the read.
   /// </summary>
   public override void Process(List<GridCell> cells, string[] arguments)
   {
      var files = GenerateFilesList(arguments[0]);
      ParseBoundingBox(arguments[1]);
      ParseRequiredAttributes(arguments[2]);
      _projString = arguments[3];

      bool addAttr = false;
      string attrName = string.Empty;
      AttributeType attrType = AttributeType.String;
      string attrValue = string.Empty;
      // A fifth argument gives the attribute name and type to add to every feature. Without a
      // sixth argument, the value added stays the empty string.
      if (arguments.Length > 4)
      {
         attrName = Attributes.GetCategoryName(arguments[4]);
         attrType = Attributes.GetCategoryAttributeType(arguments[4]);
         addAttr = true;
      }
      if (arguments.Length > 5)
         attrValue = arguments[5];

      var cell = GridCell.FindLocation(cells, "all", false, false);

      foreach (var file in files)
      {
         // The per-file count only works because ReadFile appends to this cell alone. If reading
         // stops early, the count still includes the features added before the stop.
         int numberOfFeaturesOld = cell.Features.Count;
         RaiseEventLogMessage($"Reading file {file}", EvviRex.Interfaces.Events.EventLogLevel.Information);
         ReadFile(file, cell, addAttr, attrName, attrType, attrValue);
         int numberOfFeaturesNew = cell.Features.Count;
         RaiseEventLogMessage($"Read {numberOfFeaturesNew - numberOfFeaturesOld} features from file", EvviRex.Interfaces.Events.EventLogLevel.Information);
      }
      CheckValidProjection(cell);
   }

   /// <summary>
   /// Turns the third argument into either a layer list or an attribute list, never both; "*"
   /// leaves both empty so nothing is filtered. Example: "FLAYER=roads;rivers" splits on ';' and
   /// '=' into FLAYER, roads and rivers, and index 0 is skipped, leaving two layers.
   /// "building;landuse=forest" gives two required attributes, the second carrying a value. The
   /// FLAYER= prefix is case-sensitive.
   /// </summary>
   private void ParseRequiredAttributes(string attributeList)
   {
      _onlyLayerList = [];
      _requiredAttributeList = [];
      if (attributeList != "*")
      {
         if (attributeList.StartsWith("FLAYER="))
         {
            var elements = attributeList.Split(new[] { ';', '=' });
            for (int i = 1; i < elements.Length; i++)
               _onlyLayerList.Add(elements[i]);
         }
         else
         {
            var attrList = attributeList.Split(';');
            foreach (var attr in attrList)
            {
               _requiredAttributeList.Add(attr);
            }
         }
      }
   }
   /// <summary>
   /// Fills the shared AttributeSummaryDictionary from one file without loading any features. It
   /// first records the declared fields of every layer and the layer names under FLAYER; unless
   /// quick is set, it then records the values of every feature that passes the filters. Every
   /// exception is swallowed by the outer catch, so an unreadable file contributes only what was
   /// added before the failure.
   /// </summary>
   public override void ScanAttributes(string[] arguments, bool quick)
   {
      var attributeDefinition = AttributeSummaryDictionary.Instance.Dictionary;

      // Used as one path with quotes stripped, unlike Process, which expands its first argument
      // through GenerateFilesList.
      var filename = ProcStep.StripQuotes(arguments[0]);
      ParseBoundingBox(arguments[1]);
      ParseRequiredAttributes(arguments[2]);

      try
      {
         DataSource ds = Ogr.Open(filename, 0);
         var osm = ds.GetDriver().GetName() == "OSM";
         Dictionary<string, List<AttributeType>> discovered = new Dictionary<string, List<AttributeType>>();
         // FROMFILE and FROMPATH are indexed directly, so they must already exist in the
         // dictionary.
         attributeDefinition["FROMFILE"].AddValue(Path.GetFileName(filename));
         attributeDefinition["FROMPATH"].AddValue(filename);

         try
         {
            SetFilterOnLayers(ds);
         }
         catch (Exception e)
         {
            // When filtering fails with an error asking for OSM_USE_CUSTOM_INDEXING=NO, the GDAL
            // option is set for later opens. This scan then continues with whatever filters and
            // skip entries were set before the failure.
            if (e.Message.Contains("OSM_USE_CUSTOM_INDEXING=NO"))
            {
               OSGeo.GDAL.Gdal.SetConfigOption("OSM_USE_CUSTOM_INDEXING", "NO");
            }
         }

         for (int i = 0; i < ds.GetLayerCount(); i++)
         {
            Layer layer = ds.GetLayerByIndex(i);
            FeatureDefn layerDef = layer.GetLayerDefn();

            for (int j = 0; j < layerDef.GetFieldCount(); j++)
            {
               FieldDefn fieldDef = layerDef.GetFieldDefn(j);
               string fieldName = fieldDef.GetName();
               var type = TranslateFieldType(fieldDef.GetFieldType());

               if (!attributeDefinition.ContainsKey(fieldName))
               {
                  attributeDefinition.Add(fieldName, new AttributeSummary(fieldName, type));
               }
               else
               {
                  // A type clash with an earlier definition only produces a warning, and the first
                  // definition keeps its type. The discovered map limits that warning to once per
                  // field and new type within this file.
                  if (attributeDefinition[fieldName].AttributeType != type)
                  {
                     if (!discovered.ContainsKey(fieldName) || !discovered[fieldName].Contains(type))
                     {
                        RaiseEventLogMessage($"Attribute {fieldName} was defined as {attributeDefinition[fieldName].AttributeType} before, but is now used as {type}.",
                           EvviRex.Interfaces.Events.EventLogLevel.Warning);
                        if (!discovered.ContainsKey(fieldName))
                           discovered.Add(fieldName, []);
                        discovered[fieldName].Add(type);
                     }

                  }
               }
            }
            // Each layer name is stored as a value of the FLAYER attribute, which matches the
            // FLAYER= layer filter syntax.
            var name = layer.GetName();
            var loadedAttribute = "FLAYER";
            if (!attributeDefinition.ContainsKey(loadedAttribute))
            {
               attributeDefinition.Add(loadedAttribute, new AttributeSummary(loadedAttribute, AttributeType.String));
            }
            attributeDefinition[loadedAttribute].AddValue(name);
         }

         // Quick scans stop after the schema and read no features.
         if (quick)
            return;

         // This repeats while _nonEmpty is set, which any feature read sets, so passes continue
         // until a complete pass is empty.
         do
         {
            _nonEmpty = false;
            for (int i = 0; i < ds.GetLayerCount(); i++)
            {
               Layer layer = ds.GetLayerByIndex(i);
               // GetFeatureCount(0) does not force a full count, so it may return -1. Progress
               // then cycles through hundredths instead of showing a true fraction.
               int numberOfFeatures = Convert.ToInt32(layer.GetFeatureCount(0));
               int currentCount = 0;
               int loadCounter = 0;
               bool skip = _skipLayers.Contains(layer.GetName());
               // With the OSM driver, skipped layers are still read through and their features
               // discarded. With other drivers, skipped layers are not touched at all.
               if (!skip || osm)
               {
                  Feature feat = layer.GetNextFeature();
                  while (feat != null)
                  {
                     _nonEmpty = true;
                     currentCount++;
                     // Progress is reported once more than 50 features have passed since the last
                     // report. Starting from loadCounter 0, the first report comes at feature 51
                     // and the next at feature 102.
                     if (loadCounter + 50 < currentCount)
                     {
                        if (numberOfFeatures != -1)
                           RaiseProgressMessage(Convert.ToDouble(currentCount) / Convert.ToDouble(numberOfFeatures), "Import OGR");
                        else
                           RaiseProgressMessage(Convert.ToDouble(currentCount % 100) / 100.0, "Import OGR");
                        loadCounter = currentCount;
                     }

                     if (!skip)
                     {
                        for (int j = 0; j < feat.GetFieldCount(); j++)
                        {
                           string fieldName = feat.GetFieldDefnRef(j).GetName();
                           var type = TranslateFieldType(feat.GetFieldDefnRef(j).GetFieldType());
                           if (!attributeDefinition.ContainsKey(fieldName))
                              attributeDefinition.Add(fieldName, new AttributeSummary(fieldName, type));
                           if (type == AttributeType.Integer)
                              attributeDefinition[fieldName].AddValue(feat.GetFieldAsInteger(j));
                           else if (type == AttributeType.Double)
                              attributeDefinition[fieldName].AddValue(feat.GetFieldAsDouble(j));
                           else
                           {
                              string attributeValue = feat.GetFieldAsString(j);
                              // Empty strings are not recorded as values, while integer and double
                              // fields always are.
                              if (attributeValue.Length > 0)
                                 attributeDefinition[fieldName].AddValue(attributeValue);
                           }
                        }
                     }
                     feat = layer.GetNextFeature();
                  }
               }
            }
         } while (_nonEmpty);
      }
      catch
      {
      }
   }
   /// <summary>
   /// Linear, case-sensitive search of the layer's field names. Used to drop required attributes
   /// that a layer does not have.
   /// </summary>
   private static bool LayerContainsAttribute(FeatureDefn layerDef, string attributeName)
   {
      for (int j = 0; j < layerDef.GetFieldCount(); j++)
      {
         FieldDefn fieldDef = layerDef.GetFieldDefn(j);
         string fieldName = fieldDef.GetName();
         if (fieldName == attributeName)
            return true;
      }
      return false;
   }
   /// <summary>
   /// Builds an OGR attribute filter in which a feature passes if any required attribute present in
   /// this layer is set and, for name=value entries, equals the value. Example: entries building
   /// and highway=primary on a layer with both fields give (("building" IS NOT NULL)) OR
   /// (("highway" IS NOT NULL) AND ("highway" = primary)). The value is inserted as written, so
   /// text values need their own quotes. Only the part between the first and any second '=' is
   /// used. Returns empty when the layer has none of the attributes.
   /// </summary>
   private string BuildFilterString(FeatureDefn layerDef)
   {
      string filter = string.Empty;
      foreach (var attr in _requiredAttributeList)
      {
         bool equal = false;
         string name = attr;
         string value = string.Empty;
         if (attr.Contains("="))
         {
            equal = true;
            var elements = attr.Split('=');
            name = elements[0];
            value = elements[1];
         }
         if (LayerContainsAttribute(layerDef, name))
         {
            if (filter.Length > 0)
               filter += " OR ";
            filter += "((\"" + name + "\" IS NOT NULL)";
            if (equal)
               filter += " AND (\"" + name + "\" = " + value + ")";
            filter += ")";
         }
      }
      return filter;
   }
   /// <summary>
   /// Applies the bounding-box spatial filter to every layer, then decides per layer. A layer
   /// missing from a non-empty FLAYER list, or lacking every required attribute, is added to
   /// _skipLayers; otherwise the filter from BuildFilterString is set. Skipped layers may still
   /// carry the spatial filter.
   /// </summary>
   private void SetFilterOnLayers(DataSource ds)
   {
      _skipLayers = [];
      for (int i = 0; i < ds.GetLayerCount(); i++)
      {
         Layer layer = ds.GetLayerByIndex(i);
         bool apply = false;
         if (applyBoundingBox)
         {
            // SetSpatialFilterRect takes minX, minY, maxX, maxY, so the box corners are passed in
            // that order.
            layer.SetSpatialFilterRect(boundingBox.Min.X, boundingBox.Min.Y, boundingBox.Max.X, boundingBox.Max.Y);
            apply = true;
         }
         if (_onlyLayerList.Count > 0 && !_onlyLayerList.Contains(layer.GetName()))
         {
            _skipLayers.Add(layer.GetName());
         }
         else if (_requiredAttributeList.Count > 0)
         {
            var filterString = BuildFilterString(layer.GetLayerDefn());
            if (filterString.Length > 0)
            {
               layer.SetAttributeFilter(filterString);
               apply = true;
            }
            else
            {
               _skipLayers.Add(layer.GetName());
            }
         }

         // Reading is rewound after a filter change, so the next GetNextFeature starts from the
         // first matching feature.
         if (apply)
            layer.ResetReading();
      }
   }
   /// <summary>
   /// Opens one file, installs the filters and appends the converted features to the cell. Each
   /// feature is tagged with the file and, if requested, the extra attribute. Passes over all
   /// layers repeat until one reads nothing. Errors are logged rather than thrown, so one bad file
   /// does not stop Process from reading the rest.
   /// </summary>
   private void ReadFile(string filename, GridCell cell, bool addAttribute, string name, AttributeType attrType, string value)
   {
      try
      {
         DataSource ds = Ogr.Open(filename, 0);
         if (ds == null)
         {
            RaiseEventLogMessage("Failed to open file " + filename, EvviRex.Interfaces.Events.EventLogLevel.Error);
            return;
         }
         _nonEmpty = false;
         var osm = ds.GetDriver().GetName() == "OSM";
         try
         {
            SetFilterOnLayers(ds);

         do
         {
            _nonEmpty = false;
            for (int i = 0; i < ds.GetLayerCount(); i++)
            {
               Layer layer = ds.GetLayerByIndex(i);

               // Projections are set up again for each layer on every pass, so under AUTODETECT
               // the layers of one file may differ in spatial reference.
               if (_projString == "AUTODETECT")
               {
                  OSGeo.OSR.SpatialReference spatialRef = layer.GetSpatialRef();
                  if (spatialRef == null)
                  {
                     RaiseEventLogMessage("Failed to auto detect projection, please specify it manually", EvviRex.Interfaces.Events.EventLogLevel.Error);
                     // A layer without a spatial reference ends the whole file, but features
                     // already added from earlier layers stay in the cell.
                     return;
                  }
                  InitProjections(spatialRef);
               }
               else
               {
                  InitProjections(_projString);

               }

               bool skip = _skipLayers.Contains(layer.GetName());
               // For OSM, skipped layers are still passed in. ReadFeaturesFromLayer returns no
               // features for them but still sets _nonEmpty.
               if (!skip || osm)
               {
                  var features = ReadFeaturesFromLayer(layer, skip);
                  foreach (var feature in features)
                  {
                     feature.SetFileAttribute(filename);
                     if (addAttribute)
                        feature.AddAttribute(name, value, attrType, false);
                     cell.Features.Add(feature);
                  }
               }
            }
         } while (_nonEmpty);
         }
         catch (Exception e)
         {
            // When GDAL asks for OSM_USE_CUSTOM_INDEXING=NO, the option is set and the file is
            // read again from the start by a recursive call.
            if (e.Message.Contains("OSM_USE_CUSTOM_INDEXING=NO"))
            {
               OSGeo.GDAL.Gdal.SetConfigOption("OSM_USE_CUSTOM_INDEXING", "NO");
               ReadFile(filename, cell, addAttribute, name, attrType, value);
               return;
            }

            RaiseEventLogMessage(e.Message, EvviRex.Interfaces.Events.EventLogLevel.Error);
            return;
         }
      }
      catch (Exception e)
      {
         RaiseEventLogMessage("Failed to open file " + filename, EvviRex.Interfaces.Events.EventLogLevel.Error);
         RaiseEventLogMessage(e.Message, EvviRex.Interfaces.Events.EventLogLevel.Error);
      }
   }
   /// <summary>
   /// Reads the layer from its current position to the end and returns the converted features. One
   /// OGR feature can yield several, since ReadFeature splits multi-geometries. Each kept feature
   /// gets the OGR attributes, then reprojection, then the layer name. With skip set, features are
   /// only fetched, which still sets _nonEmpty and advances the layer.
   /// </summary>
   public List<BaseFeature> ReadFeaturesFromLayer(Layer layer, bool skip)
   {
      List<BaseFeature> features = [];
      int numberOfFeatures = Convert.ToInt32(layer.GetFeatureCount(0));
      int currentCount = 0;
      int loadCounter = 0;
      var layerName = layer.GetName();
      Feature feat = layer.GetNextFeature();

      while (feat != null)
      {
         _nonEmpty = true;
         currentCount++;

         if (loadCounter + 50 < currentCount)
         {
            loadCounter = currentCount;
            if (numberOfFeatures != -1)
               RaiseProgressMessage(Convert.ToDouble(currentCount) / Convert.ToDouble(numberOfFeatures), "Import OGR");
            else
               RaiseProgressMessage(Convert.ToDouble(currentCount % 100) / 100.0, "Import OGR");
         }

         if (!skip)
         {
            OGR.Geometry geom = feat.GetGeometryRef();
            if (geom != null)
            {
               var newFeats = ReadFeature(geom, geom.GetGeometryType());
               foreach (var newFeat in newFeats)
               {
                  // Features without vertices are dropped before attributes are copied or
                  // reprojection runs.
                  if (newFeat.NumberOfVertices(-1) > 0)
                  {
                     CopyAttributesToFeature(feat, newFeat);
                     ReProjectFeature(newFeat);
                     newFeat.SetLayerAttribute(layerName);
                     features.Add(newFeat);
                  }
               }
            }
         }

         // If fetching the next feature throws, the error is logged and one more fetch is tried. A
         // second failure propagates to the caller's handler.
         try
         {
            feat = layer.GetNextFeature();
         }
         catch (Exception e)
         {
            RaiseEventLogMessage("Skipping feature: " + e.Message, EvviRex.Interfaces.Events.EventLogLevel.Warning);
            feat = layer.GetNextFeature();
         }
      }
      return features;
   }
   /// <summary>
   /// Both integer widths map to Integer and reals map to Double. Every other OGR type, such as
   /// dates or lists, is treated as String.
   /// </summary>
   private static AttributeType TranslateFieldType(OGR.FieldType fieldType)
   {
      switch (fieldType)
      {
         case OGR.FieldType.OFTInteger:
         case OGR.FieldType.OFTInteger64:
            return AttributeType.Integer;
         case OGR.FieldType.OFTReal:
            return AttributeType.Double;
         default:
            return AttributeType.String;
      }
   }
   /// <summary>
   /// Copies every field of the OGR feature to the new feature, using the translated type. The
   /// first time a field name is seen, it is registered in the shared dictionary with this
   /// definition's width and precision; later definitions of that name do not change it. Empty
   /// strings are not copied.
   /// </summary>
   private void CopyAttributesToFeature(Feature feat, BaseFeature newFeat)
   {
      for (int j = 0; j < feat.GetFieldCount(); j++)
      {
         string fieldName = feat.GetFieldDefnRef(j).GetName();
         AttributeType type = TranslateFieldType(feat.GetFieldDefnRef(j).GetFieldType());
         if (!AttributeSummaryDictionary.Instance.Dictionary.ContainsKey(fieldName))
         {
            AttributeSummaryDictionary.Instance.Dictionary.Add(fieldName, new AttributeSummary(fieldName, type));
            AttributeSummaryDictionary.Instance.Dictionary[fieldName].Length = feat.GetFieldDefnRef(j).GetWidth();
            AttributeSummaryDictionary.Instance.Dictionary[fieldName].Precision = feat.GetFieldDefnRef(j).GetPrecision();
         }

         if (type == AttributeType.Integer)
         {
            int value = feat.GetFieldAsInteger(j);
            newFeat.AddAttribute(fieldName, value);
         }
         else if (type == AttributeType.Double)
         {
            double value = feat.GetFieldAsDouble(j);
            newFeat.AddAttribute(fieldName, value);
         }
         else
         {
            string value = feat.GetFieldAsString(j);
            if (value.Length > 0)
               newFeat.AddAttribute(fieldName, value);
         }
      }
   }
   /// <summary>
   /// Z values are dropped: lines and points are built with 2D coordinates only. For a multipoint
   /// reaching here only point 0 is read.
   /// </summary>
   private List<BaseFeature> CreateFeatures(OGR.Geometry geom, OSGeo.OGR.wkbGeometryType geomType)
   {
      // GetPoint writes x, y and z, so the buffer needs three slots even though z is ignored.
      double[] buffer = new double[3];

      List<BaseFeature> feats = [];
      switch (geomType)
      {
         case OSGeo.OGR.wkbGeometryType.wkbPolygon:
         case OSGeo.OGR.wkbGeometryType.wkbPolygon25D:
         case OSGeo.OGR.wkbGeometryType.wkbPolygonZM:
         case OSGeo.OGR.wkbGeometryType.wkbMultiPolygon:
         case OSGeo.OGR.wkbGeometryType.wkbMultiPolygon25D:
         case OSGeo.OGR.wkbGeometryType.wkbMultiPolygonZM:
         case OSGeo.OGR.wkbGeometryType.wkbGeometryCollection:
         case OSGeo.OGR.wkbGeometryType.wkbGeometryCollection25D:
         case OSGeo.OGR.wkbGeometryType.wkbGeometryCollectionZM:
            {
               // Polygon conversion is left to NtsHelper, which may yield several polygons from
               // one geometry. Each one becomes its own feature.
               foreach (var polygon in NtsHelper.AsNtsPolygons(geom))
               {
                  feats.Add(new PolygonFeature(polygon));
               }
               break;
            }

         case OSGeo.OGR.wkbGeometryType.wkbLineString:
         case OSGeo.OGR.wkbGeometryType.wkbLineString25D:
         case OSGeo.OGR.wkbGeometryType.wkbLineStringZM:
         case OSGeo.OGR.wkbGeometryType.wkbMultiLineString:
         case OSGeo.OGR.wkbGeometryType.wkbMultiLineString25D:
         case OSGeo.OGR.wkbGeometryType.wkbMultiLineStringZM:
            {
               // Multi-line types reaching here would be flattened by GetPointCount/GetPoint,
               // which only cover simple lines; they are split in ReadFeature first.
               var positions = new CoordinateZ[geom.GetPointCount()];
               for (int i = 0; i < geom.GetPointCount(); i++)
               {
                  geom.GetPoint(i, buffer);
                  positions[i] = new CoordinateZ(buffer[0], buffer[1]);
               }
               feats.Add(new LineFeature(positions));
               break;
            }

         case OSGeo.OGR.wkbGeometryType.wkbPoint:
         case OSGeo.OGR.wkbGeometryType.wkbPoint25D:
         case OSGeo.OGR.wkbGeometryType.wkbPointZM:
         case OSGeo.OGR.wkbGeometryType.wkbMultiPoint:
         case OSGeo.OGR.wkbGeometryType.wkbMultiPoint25D:
         case OSGeo.OGR.wkbGeometryType.wkbMultiPointZM:
            {
               geom.GetPoint(0, buffer);
               feats.Add(new PointFeature(buffer[0], buffer[1], 0));
               break;
            }

         // Other types yield an empty list after the warning, so callers add nothing for that
         // geometry.
         default:
            RaiseEventLogMessage("Unsupported geometry type " + geomType, EvviRex.Interfaces.Events.EventLogLevel.Warning);
            break;
      }
      return feats;
   }
   /// <summary>
   /// Recursively splits multi-geometries and collections into their parts and converts each leaf
   /// through CreateFeatures, so nested collections are flattened fully. Only the plain and 25D
   /// multi types and MultiLineStringZM are split here; the other ZM multi types reach
   /// CreateFeatures whole. A conversion error is logged and loses only that part. Parts without
   /// vertices are dropped.
   /// </summary>
   private List<BaseFeature> ReadFeature(OGR.Geometry geom, OGR.wkbGeometryType geomType)
   {
      List<BaseFeature> features = [];
      //loop over all child features using can't device a geometry type
      //natively, so we must iterate over each sub geometry
      if (geomType == OGR.wkbGeometryType.wkbMultiPolygon || geomType == OGR.wkbGeometryType.wkbMultiPolygon25D ||
         geomType == OGR.wkbGeometryType.wkbMultiLineString || geomType == OGR.wkbGeometryType.wkbMultiLineString25D ||
         geomType == OGR.wkbGeometryType.wkbMultiLineStringZM ||
         geomType == OGR.wkbGeometryType.wkbMultiPoint || geomType == OGR.wkbGeometryType.wkbMultiPoint25D ||
         geomType == OGR.wkbGeometryType.wkbGeometryCollection || geomType == OGR.wkbGeometryType.wkbGeometryCollection25D)
      {
         for (int j = 0; j < geom.GetGeometryCount(); j++)
         {
            OGR.Geometry geomChild = geom.GetGeometryRef(j);

            var feats = ReadFeature(geomChild, geomChild.GetGeometryType());
            features.AddRange(feats);
         }
      }
      else
      {
         try
         {
            var feats = CreateFeatures(geom, geomType);
            foreach (var feat in feats)
            {
               if (feat.NumberOfVertices(-1) > 0)
                  features.Add(feat);
            }
         }
         catch (Exception e)
         {
            RaiseEventLogMessage("Failed to read feature, skipping", EvviRex.Interfaces.Events.EventLogLevel.Warning);
            RaiseEventLogMessage(e.Message, EvviRex.Interfaces.Events.EventLogLevel.Warning);
         }
      }
      return features;
   }
}
