/*
 * Reads vector data through GDAL/OGR and converts each geometry into point, line or polygon
 * features in the grid cell named all. Process parses the bounding box, required attributes and
 * projection, then expands a file-name wildcard. For each file, ReadFile opens it,
 * SetFilterOnLayers sets spatial and attribute filters and lists layers to skip, and
 * ReadFeaturesFromLayer reads and converts the features. ScanAttributes takes the same filtering
 * path but only gathers layer names and distinct field values. The fields requiredAttributeList,
 * skipLayers, isOSM and nonEmpty are shared state that these methods set and read in that order,
 * so calls on one instance depend on that sequence.
 */
using System;
using System.Collections.Generic;

using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;

using OSGeo.OGR;
using OSGeo.GDAL;
using System.IO;
using System.Diagnostics;

namespace EvviRex.scenProc
{
    using Geometry = OSGeo.OGR.Geometry;
    public class ImportOGR : GenericImporter
    {

        /// <summary>
        /// Attribute names from the third argument; an empty list means no attribute filter, which
        /// is what * produces.
        /// </summary>
        private List<string> requiredAttributeList;
        /// <summary>
        /// Names of layers that have none of the required attributes; SetFilterOnLayers fills it
        /// and the pass loops in ReadFile and ScanAttributes read it.
        /// </summary>
        private List<string> skipLayers;
        /// <summary>
        /// True when the open data source uses the OSM driver; skipped layers are then still read
        /// through, with their features discarded.
        /// </summary>
        private bool isOSM;
        /// <summary>
        /// Set to true whenever a feature is read during a pass over the layers; the do-while loops
        /// repeat passes until a whole pass reads nothing.
        /// </summary>
        private bool nonEmpty;

        #region ProcStep

        public override string Name()
        {
            return "IMPORTOGR";
        }

        public override string SampleLine()
        {
            return "IMPORTOGR|filename|minx;maxx;miny;maxy|requiredAttributes|proj|options";
        }
        public override string DescriptionText()
        {
            return "Import vector data using the OGR library. This library supports" + Environment.NewLine +
                "many file formats, including Shapefiles, OpenStreetMap, GML and" + Environment.NewLine +
                "KML. The first attribute is the name of the file that should be" + Environment.NewLine +
                "read. The second attribute specifies a bounding box to limit the" + Environment.NewLine +
                "area that should be read. This bounding box is specified in the" + Environment.NewLine +
                "coordinate system of the file that is read. The third attribute" + Environment.NewLine +
                "specifies a list of attributes that should be present in the" + Environment.NewLine +
                "features. Only features that have at least one of these attributes" + Environment.NewLine +
                "will be read. This can be used to only read the feature you" + Environment.NewLine +
                "need. Use a * to read all features from the file. The fourth" + Environment.NewLine +
                "attribute specifies the coordinate system of the file. Use" + Environment.NewLine +
                "NOREPROJ if the file is already in lat/lon WGS84. The last" + Environment.NewLine +
                "attribute specifies optional options. Possible options are:" + Environment.NewLine +
                "DONTPROCESHOLES: Do not process holes when reading features";
        }

        public override ProcStepStatus Status()
        {
            return ProcStepStatus.Normal;
        }

        public override string DepricatedReplacedBy()
        {
            return string.Empty;
        }
        #endregion

        /// <summary>
        /// Drops both lists so the next Process or ScanAttributes call rebuilds them; isOSM and
        /// nonEmpty are set again for each file.
        /// </summary>
        public override void Clean()
        {
            requiredAttributeList = null;
            skipLayers = null;
        }

        public override int MinimumAttributes()
        {
            return 4;
        }
        public override int MaximumAttributes()
        {
            return 5;
        }


        public override ProcStep.SplitGridRequirement GetSplitGridRequirement()
        {
            return ProcStep.SplitGridRequirement.Before;
        }


        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch(attributeNum)
            {
                case 0:
                    return AttributeType.FilenameWildcardMayNotExist;
                case 1:
                    return AttributeType.BoundingBox;
                case 2:
                    return AttributeType.String;
                case 3:
                    return AttributeType.Projection;
                case 4:
                    return AttributeType.ImportOgrOptions;


            }
            return AttributeType.None;
        }


        /// <summary>
        /// Registers all OGR drivers and sets process-wide GDAL options each time an instance is
        /// built. GDAL_DATA points to a gdal-data folder under the application base directory.
        /// Interleaved reading is turned on, which is why the read loops make repeated passes over
        /// every layer.
        /// </summary>
        public ImportOGR()
        {
            Ogr.RegisterAll();
            // hack: read gdal data from local directory
            Gdal.SetConfigOption("GDAL_DATA", AppDomain.CurrentDomain.BaseDirectory + @"gdal-data");
            Gdal.SetConfigOption("OGR_INTERLEAVED_READING", "YES");
        }



        public override void Process(List<GridCell> cells, string[] arguments)
        {

            // arguments
            String filename = StripQuotes(arguments[0]);
            // These parses must run before reading: SetFilterOnLayers uses the bounding-box state
            // and requiredAttributeList, and InitProjections runs before any feature reaches
            // ReProjectFeature.
            ParseBoundingBox(arguments[1]);
            ParseRequiredAttributes(arguments[2]);
            InitProjections(arguments[3]);

            string wildCard = Path.GetFileName(filename);

            List<string> fileNames = new List<string>();

            // Only the file-name part may hold a wildcard; a name without * is read as given even
            // if missing, in which case ReadFile logs that it failed to open the file.
            if (wildCard.Contains("*"))
            {
                string path = Path.GetDirectoryName(filename);
                foreach (string file in Directory.GetFiles(path, wildCard))
                {
                    fileNames.Add(file);
                }
            }
            else
            {
                fileNames.Add(filename);
            }

            bool processHoles = true;

            // The option is matched as a substring; holes are processed unless DONTPROCESHOLES
            // appears.
            if (arguments.Length > 4)
            {
                if (arguments[4].Contains("DONTPROCESHOLES"))
                {
                    processHoles = false;
                }
            }

            // Every file's features go into this one cell, so the per-file count logged below is
            // the growth of its feature list.
            GridCell gridCell = GridCell.FindLocation(cells, "all");

            foreach (string file in fileNames)
            {
                int origCount = gridCell.Features.Count;
                this.RaiseEventLogMessage(String.Format("Reading file {0}", file), EventLogLevel.Info);

                ReadFile(file, gridCell, processHoles);

                int diff = gridCell.Features.Count - origCount;
                this.RaiseEventLogMessage(String.Format("Read {0} features from file", diff), EventLogLevel.Info);
            }

            CheckValidProjection(gridCell);

        }


        /// <summary>
        /// * leaves the list empty, meaning no attribute filter; otherwise the text is split on
        /// semicolons, e.g. building;highway gives two names. Names are kept exactly as written,
        /// including empty ones from doubled separators.
        /// </summary>
        private void ParseRequiredAttributes(string attributeList)
        {
            requiredAttributeList = new List<string>(); 

            if (attributeList != "*")
            {
                string[] attrs = attributeList.Split(';');

                foreach (string attr in attrs)
                {
                    requiredAttributeList.Add(attr);
                }
            }
        }

        /// <summary>
        /// Records each layer name of the data source under the pseudo-attribute FLAYER, once per
        /// name.
        /// </summary>
        private static void ScanLayerAttributes(Dictionary<string, List<string>> attributes,DataSource ds)
        {
            for (int a = 0; a < ds.GetLayerCount(); a++)
            {
                Layer layer = ds.GetLayerByIndex(a);
                String layerName = layer.GetName();
                if (!attributes.ContainsKey("FLAYER"))
                {
                    attributes.Add("FLAYER", new List<string>());
                }
                if (!attributes["FLAYER"].Contains(layerName))
                {
                    attributes["FLAYER"].Add(layerName);
                }

            }
        }

        /// <summary>
        /// Opens only the named file, with no wildcard expansion, and returns each non-empty field
        /// name with its distinct non-empty values, plus FLAYER with the layer names. Any exception
        /// outside the filter step ends the scan and returns what has been gathered so far.
        /// </summary>
        public override Dictionary<string, List<string>> ScanAttributes(string[] arguments)
        {
            Dictionary<string, List<string>> attributes = new Dictionary<string, List<string>>();

            string filename = StripQuotes(arguments[0]);
            ParseBoundingBox(arguments[1]);
            ParseRequiredAttributes(arguments[2]);

            try
            {
                // A file that cannot be opened gives an empty result.
                DataSource ds = Ogr.Open(filename, 0);
                if (null == ds)
                {
                    return attributes;
                }

                isOSM = ds.GetDriver().GetName() == "OSM";

                try
                {
                    SetFilterOnLayers(ds);
                }
                catch (Exception ex)
                {
                    // When the error text asks for OSM_USE_CUSTOM_INDEXING=NO, the option is set
                    // process-wide and the whole scan restarts; other errors from the filter step
                    // are ignored and scanning continues.
                    if (ex.Message.Contains("OSM_USE_CUSTOM_INDEXING=NO"))
                    {
                        Gdal.SetConfigOption("OSM_USE_CUSTOM_INDEXING", "NO");
                        return ScanAttributes(arguments);
                    }
                }


                ScanLayerAttributes(attributes, ds);

                // With interleaved reading, one pass over the layers can return only part of each
                // layer. The pass repeats while nonEmpty is true, which is set whenever any
                // feature is read, so passes continue until a complete pass is empty.
                do
                {
                    nonEmpty = false;
                    for (int li = 0; li < ds.GetLayerCount(); li++)
                    {
                        var layer = ds.GetLayerByIndex(li);
                        // With force set to 0 the count is -1 when the driver cannot supply it
                        // cheaply, and progress then cycles as counter modulo 100 over 100.
                        int totalFeatures = layer.GetFeatureCount(0);
                        int counter = 0;
                        int oldCounter = 0;
                        bool skipLayer = skipLayers.Contains(layer.GetName());

                        if (skipLayer == false || isOSM)
                        { // read the features from the layer   


                            Feature f = layer.GetNextFeature();
                            while (null != f)
                            {

                                nonEmpty = true;
                                counter++;

                                // Reports progress about every 51 features: the first report comes
                                // at feature 51, since 0 + 50 < 51, and oldCounter then moves up
                                // to that count.
                                if (oldCounter + 50 < counter)
                                {
                                    if (totalFeatures != -1)
                                    {
                                        RaiseProgressMessage(Convert.ToDouble(counter) / Convert.ToDouble(totalFeatures), "Import OGR");
                                    }
                                    else
                                    {
                                        RaiseProgressMessage(Convert.ToDouble(counter % 100) / Convert.ToDouble(100), "Import OGR");
                                    }
                                    oldCounter = counter;
                                }

                                // For OSM, features of skipped layers are still pulled so the
                                // source is read to its end, but they add no attributes.
                                if (!skipLayer)
                                {
                                    for (int i = 0; i < f.GetFieldCount(); i++)
                                    {
                                        string attr = f.GetFieldDefnRef(i).GetName();
                                        string attrval = f.GetFieldAsString(i);

                                        // Fields with an empty name or an empty value are not
                                        // recorded.
                                        if (attr.Length > 0 && attrval.Length > 0)
                                        {
                                            if (!attributes.ContainsKey(attr))
                                            {
                                                attributes.Add(attr, new List<string>());
                                            }

                                            if (!attributes[attr].Contains(attrval))
                                            {
                                                attributes[attr].Add(attrval);
                                            }


                                        }
                                    }
                                }

                                f = layer.GetNextFeature();
                            }
                        }
                    }
                } while (nonEmpty);
            }
            catch (Exception)
            {
            }
            return attributes;
        }

        /// <summary>
        /// Linear search of the layer definition for a field with exactly this name.
        /// </summary>
        private bool LayerContainsAttribute(FeatureDefn layerDef, string attributeName)
        {
            for (int fi = 0; fi < layerDef.GetFieldCount(); fi++)
            {
                if (layerDef.GetFieldDefn(fi).GetName() == attributeName)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Joins, with OR, an IS NOT NULL test for each required attribute the layer actually has.
        /// For example, required building;highway on a layer with both gives building IS NOT NULL
        /// OR highway IS NOT NULL, and on a layer with neither gives an empty string.
        /// </summary>
        private string BuildFilterString(FeatureDefn layerDef)
        {
            String filter = String.Empty;

            foreach (string attr in requiredAttributeList)
            {
                if (LayerContainsAttribute(layerDef, attr))
                {
                    if (filter.Length > 0)
                    {
                        filter += " OR ";
                    }
                    filter += attr + " IS NOT NULL";
                }
            }
            return filter;
        }

        /// <summary>
        /// Obtain features for a given layer based on bounding box and required attributes
        /// </summary>
        private void SetFilterOnLayers(DataSource ds)
        {
            // Rebuilt for each data source, so skip decisions never carry over from one file to
            // the next.
            skipLayers = new List<string>();

            for (int li = 0; li < ds.GetLayerCount(); li++)
            { // loop over all layers

                var layer = ds.GetLayerByIndex(li);

                bool needReset = false;

                // The rectangle is passed as min x, min y, max x, max y, in the file's own
                // coordinates.
                if (applyBoundingBox)
                {  // only real geometries that fit in bounding box       
                    layer.SetSpatialFilterRect(boundingBox.min.x, boundingBox.min.y, boundingBox.max.x, boundingBox.max.y);
                    needReset = true;
                }
                // With no required attributes every layer is read without an attribute filter;
                // otherwise a layer lacking all of them is listed for skipping rather than
                // filtered.
                if (requiredAttributeList.Count > 0)
                {
                    // requirement for at least one new attribute to be present in the file                  
                    string filter = BuildFilterString(layer.GetLayerDefn());

                    if (filter.Length > 0)
                    {
                        layer.SetAttributeFilter(filter);
                        needReset = true;
                    }
                    else
                    {
                        skipLayers.Add(layer.GetName());
                    }
                }

                // After filters are set, one feature is fetched and reading is rewound, twice, so
                // the read loop that follows starts from the first filtered feature.
                if (needReset)
                {
                    layer.GetNextFeature();
                    layer.ResetReading();
                    layer.GetNextFeature(); // two sometimes needed when OSM fileformat is used...
                    layer.ResetReading();
                }
            }

        }

        /// <summary>
        /// Opens one file, sets its filters, then repeats passes over all layers until a pass reads
        /// no feature, tagging each feature with the file name and adding it to cell. Errors are
        /// logged, and features already added for the file stay in the cell.
        /// </summary>
        private void ReadFile(string filename, GridCell cell, bool processHoles)
        {
            try
            {

                DataSource ds = Ogr.Open(filename, 0);
                if (null == ds)
                {
                    this.RaiseEventLogMessage("Failed to open file " + filename, EventLogLevel.Error);
                    return;
                }

                // Both flags are reset per file because the pass loop and ReadFeaturesFromLayer
                // depend on them.
                nonEmpty = false;
                isOSM = ds.GetDriver().GetName() == "OSM";

                try
                {
                    SetFilterOnLayers(ds);
                }
                catch (Exception ex)
                {
                    if (ex.Message.Contains("OSM_USE_CUSTOM_INDEXING=NO"))
                    {
                        Gdal.SetConfigOption("OSM_USE_CUSTOM_INDEXING", "NO");
                        // Retries the whole file with the OSM option set; any other filter error
                        // is logged and the file is left unread.
                        ReadFile(filename, cell, processHoles);
                        return;
                    }
                    else
                    {
                        this.RaiseEventLogMessage(ex.Message, EventLogLevel.Error);
                        return;
                    }
                }

                do
                {
                    nonEmpty = false;
                    for (int li = 0; li < ds.GetLayerCount(); li++)
                    {
                        var layer = ds.GetLayerByIndex(li);
                        bool skipLayer = skipLayers.Contains(layer.GetName());
                        // For OSM, a skipped layer still goes to ReadFeaturesFromLayer with skip
                        // true, which reads its features and sets nonEmpty but returns none.
                        if (skipLayer == false || isOSM)
                        { // read the features from the layer 

                            foreach (BaseFeature feat in ReadFeaturesFromLayer(layer, processHoles, skipLayer, 0))
                            {
                                feat.SetFileAttribute(filename);
                                cell.Features.Add(feat);
                            }
                        }
                    }
                } while (nonEmpty);
            }
            catch (Exception ex)
            {
                this.RaiseEventLogMessage("Failed to open file " + filename, EventLogLevel.Error);
                this.RaiseEventLogMessage(ex.Message, EventLogLevel.Error);


            }
        }



        /// <summary>
        /// Reads from the layer's current position until GetNextFeature returns null, turning each
        /// geometry into one or more features. Setting nonEmpty here tells the caller's pass loop
        /// to go round again. With skip true, features only count toward progress. A positive
        /// simplifyTolerance first simplifies each geometry with SimplifyPreserveTopology; 0 leaves
        /// it as read.
        /// </summary>
        public List<BaseFeature> ReadFeaturesFromLayer(Layer layer, bool processHoles,
            bool skip, double simplifyTolerance)
        {
            List<BaseFeature> result = new List<BaseFeature>();

            int totalFeatures = layer.GetFeatureCount(0);
            int counter = 0;
            int oldCounter = 0;
            string layerName = layer.GetName();

            Feature f = layer.GetNextFeature();
            while (null != f)
            {
                nonEmpty = true;
                counter++;

                if (oldCounter + 50 < counter)
                {
                    oldCounter = counter;
                    if (totalFeatures != -1)
                    {
                        RaiseProgressMessage(Convert.ToDouble(counter) / Convert.ToDouble(totalFeatures), "Import OGR");
                    }
                    else
                    {
                        RaiseProgressMessage(Convert.ToDouble(counter % 100) / Convert.ToDouble(100), "Import OGR");
                    }
                }
                if (!skip)
                {
                    // Features without a geometry produce nothing.
                    Geometry geomref = f.GetGeometryRef();
                    if (null != geomref)
                    {

                        if (simplifyTolerance > 0)
                        {
                            geomref = geomref.SimplifyPreserveTopology(simplifyTolerance);
                        }
                        // read feature
                        List<BaseFeature> features = ReadFeature(geomref, geomref.GetGeometryType(), processHoles);

                        foreach (BaseFeature bf in features)
                        {
                            // Parts with no vertices are dropped; each kept part gets all of the
                            // source feature's non-empty fields, is reprojected and is tagged with
                            // the layer name.
                            if (bf.NumberOfVertices() > 0)
                            {
                                CopyAttributesToFeature(f, bf);
                                ReProjectFeature(bf);
                                bf.SetLayerAttribute(layerName);
                                result.Add(bf);
                            }
                        }
                    }
                }
                // If fetching the next feature throws, a warning is logged and one more fetch is
                // tried; an exception from that second fetch goes to the caller.
                try
                {
                    f = layer.GetNextFeature();
                }
                catch (Exception ex)
                {
                    this.RaiseEventLogMessage("Skipping feature: " + ex.Message, EventLogLevel.Warning);
                    f = layer.GetNextFeature();
                }
            }

            return result;
        }

        /// <summary>
        /// Only fields with a non-empty string value are copied, under the names OGR reports.
        /// </summary>
        private void CopyAttributesToFeature(Feature feat, BaseFeature newFeat)
        {
            for (int i = 0; i < feat.GetFieldCount(); i++)
            {
                string attr = feat.GetFieldDefnRef(i).GetName();
                string attrval = feat.GetFieldAsString(i);
                if (attrval.Length > 0)
                {
                    newFeat.AddAttribute(attr, attrval);
                }
            }
        }

        /// <summary>
        /// Single and multi variants map to the same feature kind, and geometry collections map to
        /// polygons. Any other type is logged and yields null, which ReadFeature turns into an
        /// empty result.
        /// </summary>
        private BaseFeature GetNewFeature(wkbGeometryType geomType)
        {
            switch (geomType)
            {

                case wkbGeometryType.wkbLineString:
                case wkbGeometryType.wkbLineString25D:
                case wkbGeometryType.wkbMultiLineString:
                case wkbGeometryType.wkbMultiLineString25D:
                    return new LineFeature();

                case wkbGeometryType.wkbPoint:
                case wkbGeometryType.wkbPoint25D:
                case wkbGeometryType.wkbMultiPoint:
                case wkbGeometryType.wkbMultiPoint25D:
                    return new PointFeature();

                case wkbGeometryType.wkbPolygon:
                case wkbGeometryType.wkbPolygon25D:
                case wkbGeometryType.wkbMultiPolygon:
                case wkbGeometryType.wkbMultiPolygon25D:
                case wkbGeometryType.wkbGeometryCollection:
                case wkbGeometryType.wkbGeometryCollection25D:
                    return new PolygonFeature();

            }
            this.RaiseEventLogMessage("Unsupported geometry type " + geomType, EventLogLevel.Warning);
            return null;

        }

        /// <summary>
        /// Create feature and add vertices from a geometry
        /// </summary>        
        private void AddGeometryToFeature(Geometry geom, BaseFeature feat)
        {
            // Each point is read as x, y, z into a three-element buffer and added in order;
            // Optimize runs once after all points are in.
            for (int t = 0; t < geom.GetPointCount(); t++)
            {
                double[] point = new double[3];
                geom.GetPoint(t, point);
                feat.AddVertex(new Vector3d(point[0], point[1], point[2]));
            }
            feat.Optimize();
        }

        /// <summary>
        /// Converts a geometry recursively. A geometry without parts, such as a point, line or
        /// ring, forms one feature from its points. Multi types and collections are split, and each
        /// part is read with its own type, so one source feature can give several features. Other
        /// geometries with parts, such as a polygon, treat the first part as the outer ring and the
        /// rest as holes; the outer ring is read with the parent's type so it becomes a polygon.
        /// </summary>
        private List<BaseFeature> ReadFeature(Geometry geom, wkbGeometryType geomType, bool processHoles)
        {
            List<BaseFeature> result = new List<BaseFeature>();
            BaseFeature feat = GetNewFeature(geomType);
            if (null != feat)
            {
                int gc = geom.GetGeometryCount();

                if (gc == 0)
                { // no subgeometries, add all vertices of this geometry
                    AddGeometryToFeature(geom, feat);
                    if (feat.NumberOfVertices() > 0)
                    {
                        result.Add(feat);
                    }
                }
                else if (geomType == wkbGeometryType.wkbMultiPolygon || geomType == wkbGeometryType.wkbMultiPolygon25D ||
                    geomType == wkbGeometryType.wkbMultiLineString || geomType == wkbGeometryType.wkbMultiLineString25D ||
                    geomType == wkbGeometryType.wkbGeometryCollection || geomType == wkbGeometryType.wkbGeometryCollection25D ||
                    geomType == wkbGeometryType.wkbMultiPoint || geomType == wkbGeometryType.wkbMultiPoint25D)
                {
                    // no multi * geometry. Create seperate features for the elements
                    for (int gi = 0; gi < gc; gi++)
                    {
                        Geometry subgeom = geom.GetGeometryRef(gi);
                        List<BaseFeature> subfeatures = ReadFeature(subgeom, subgeom.GetGeometryType(), processHoles);
                        result.AddRange(subfeatures);
                    }
                }
                else
                {
                    // have subgeometries, add all vertices of first geometry
                    Geometry geom1 = geom.GetGeometryRef(0);
                    List<BaseFeature> subFeatResults = ReadFeature(geom1, geomType, processHoles);

                    // handle holes in polygons     
                    List<BaseFeature> inFeatures = new List<BaseFeature>();
                    // Example: a polygon with one outer and two inner rings gives one outer
                    // feature here and two hole features for RemoveHoles.
                    for (int gi = 1; gi < gc; gi++)
                    {
                        Geometry geom2 = geom.GetGeometryRef(gi);
                        inFeatures.AddRange(ReadFeature(geom2, geomType, processHoles));
                    }
                    result.AddRange(RemoveHoles(subFeatResults, inFeatures, processHoles));
                }
            }
            return result;
        }

        /// <summary>
        /// Only the first outer feature is used. With holes present and processHoles true, each
        /// hole is subtracted in turn from every piece left so far, so the result may be several
        /// polygons, or none if the holes cover the outer one. Otherwise the outer feature is
        /// returned unchanged and the holes are dropped.
        /// </summary>
        private List<BaseFeature> RemoveHoles(List<BaseFeature> outFeat, List<BaseFeature> inFeat,
            bool processHoles)
        {
            List<BaseFeature> result = new List<BaseFeature>();
            if (outFeat.Count == 0)
            {
                return result;
            }

            BaseFeature bfo = outFeat[0];
            PolygonFeature pout = bfo as PolygonFeature;

            if (inFeat.Count > 0 && processHoles != false)
            {
                List<PolygonFeature> tmp = new List<PolygonFeature>();
                List<PolygonFeature> tmp2 = new List<PolygonFeature>();
                tmp2.Add(pout);

                foreach (BaseFeature bfn in inFeat)
                {
                    PolygonFeature pin = bfn as PolygonFeature;
                    foreach (PolygonFeature temp in tmp2)
                    {
                        tmp.AddRange(temp.Subtract(pin));
                    }
                    tmp2 = tmp;
                    tmp = new List<PolygonFeature>();
                }

                foreach (PolygonFeature pfr in tmp2)
                {
                    result.Add(pfr);
                }
            }
            else
            {
                result.Add(bfo);
            }
            return result;
        }
    }
}
