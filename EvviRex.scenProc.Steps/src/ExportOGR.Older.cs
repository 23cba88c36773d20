/*
 * Writes features to a data source through the OGR library. For each cell with matching features
 * it creates one layer per feature type, and it can add one layer holding the cell outlines.
 * Process parses the arguments into fields and calls WriteOgrDataSource, which opens or recreates
 * the data source and then runs AddLayer, AddFeature and CreateGeometry in turn. These methods
 * share state through fields: layerType is set before AddLayer, and AddLayer sets layer and
 * fieldIndex before AddFeature uses them. OGRWriteFeatures wraps a feature list into one cell and
 * exports it with filter *.
 */
using EvviRex.scenProc.DataModel;
using OSGeo.OGR;
using OSGeo.OSR;
using System;
using System.Collections.Generic;
using System.IO;

namespace EvviRex.scenProc.Steps
{
    public class ExportOGR : ProcStep
    {
        private Driver driver;
        private DataSource ds;
        private Layer layer;
        /// <summary>
        /// Feature type of the layer being written; AddLayer and CreateGeometry read it to choose
        /// geometry types.
        /// </summary>
        private FeatureLayers layerType;
        /// <summary>
        /// Maps attribute names to field indices of the current layer and is rebuilt by each
        /// AddLayer call.
        /// </summary>
        private Dictionary<string, int> fieldIndex;

        private string filter;
        private string format;
        private string layerBaseName;
        private bool addSpecialAttributes;
        private bool exportCells;
        private bool appendFiles;
        private bool overwriteLayer;
        private int count;
        /// <summary>
        /// Selects the 25D geometry types. Only OGRWriteFeatures sets it, so Process runs with its
        /// previous value, which is false on a new instance.
        /// </summary>
        private bool is3D;

        public ExportOGR() :
            base("Export features to one of the formats supported by OGR, for example Shapefiles.",
            new[] { 4, 5 }, SplitGridRequirement.None, ProcStepStatus.Normal, LicenseHelper.ProductFeatures.Free, "None")
        {
            AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to export.");
            AddArgumentDefinition(StepArgumentType.OgrFormat, "format", "OGR format to export to.");
            AddArgumentDefinition(StepArgumentType.String, "filename", "Filename to export to.");
            AddArgumentDefinition(StepArgumentType.String, "layerBaseName", "Basename of the layers that are created. Each gridcell and each feature type will become a layer.");
            AddArgumentDefinition(StepArgumentType.ExportOgrOptions, "options", "Optional options. " +
                "APPENDFILES specifies existing files will be appended instead of overwritten. " +
                "ADDSPECIALATTR specifies that special attributes of scenProc are also exported. " +
                "EXPORTCELLS specifies that the cells will also be exported to a layer. " +
                "OVERWRITE specifies that the OGR layer creation option OVERWRITE=YES should be used.");
        }

        public override void Clean()
        {
            ds = null;
            layer = null;
            fieldIndex = null;
            driver = null;
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            filter = arguments[0];
            format = arguments[1];
            var filename = arguments[2];
            layerBaseName = arguments[3];
            appendFiles = false;
            addSpecialAttributes = false;
            exportCells = false;
            overwriteLayer = false;
            // Options are found by substring, so their order and separators do not matter; without
            // an options argument all four stay false.
            if (arguments.Length > 4) //optionsargs
            {
                appendFiles = arguments[4].Contains("APPENDFILES");
                addSpecialAttributes = arguments[4].Contains("ADDSPECIALATTR");
                exportCells = arguments[4].Contains("EXPORTCELLS");
                overwriteLayer = arguments[4].Contains("OVERWRITE");
            }
            count = 0;

            RaiseEventLogMessage(string.Format("Writing {0} file: {1}", format, filename), EvviRex.Interfaces.EventLogLevel.Information);
            // An exception during writing is logged as an error instead of ending the step, and
            // the final message then reports the features written before it.
            try
            {
                WriteOgrDataSource(cells, filename);
            }
            catch (Exception e)
            {
                RaiseEventLogMessage(e.Message, EvviRex.Interfaces.EventLogLevel.Error);
            }
            RaiseEventLogMessage(string.Format("Written {0} features to file", count), EvviRex.Interfaces.EventLogLevel.Information);
        }

        /// <summary>
        /// Drivers that can delete data sources do so, but only for paths that exist; otherwise a
        /// file is deleted, or a directory together with its contents.
        /// </summary>
        private void DeleteDataSource(string dsPath)
        {
            if (driver.TestCapability(Ogr.ODrCDeleteDataSource))
            {
                //delete only when exists
                if (File.Exists(dsPath) || Directory.Exists(dsPath)) driver.DeleteDataSource(dsPath);
            }
            else
            {//manually delete the file
                if (File.Exists(dsPath)) File.Delete(dsPath);
                else if (Directory.Exists(dsPath)) Directory.Delete(dsPath, true);
            }
        }

        /// <summary>
        /// The features go into a single cell, so layer names carry no cell index. The append,
        /// special-attribute, cell-export and overwrite flags keep their current field values, and
        /// exceptions are not caught here.
        /// </summary>
        public void OGRWriteFeatures(List<BaseFeature> feats, string filename, string inLayerBaseName, string inFormat, bool elev3D)
        {
            layerBaseName = inLayerBaseName;
            format = inFormat;
            filter = "*";
            is3D = elev3D;
            GridCell inputCell = new GridCell();
            inputCell.Features.AddRange(feats);
            List<GridCell> inputCells = new List<GridCell>();
            inputCells.Add(inputCell);
            WriteOgrDataSource(inputCells, filename);
        }

        private void WriteOgrDataSource(List<GridCell> cells, string filename)
        {
            driver = Ogr.GetDriverByName(format);
            string sourceName = filename;

            // Names starting with pg: in any case are always opened in update mode instead of
            // being deleted; if opening fails, a new data source is created.
            if (appendFiles || filename.ToLower().StartsWith("pg:"))
            {
                //get the existing dataset
                ds = driver.Open(sourceName, 1);
                //if it fails to open, create it new
                if (ds == null)
                {
                    RaiseEventLogMessage("Failed to open datasource for append, creating new one", EvviRex.Interfaces.EventLogLevel.Warning);
                    ds = driver.CreateDataSource(sourceName, null);
                }
            }
            else
            {
                // Without append, an existing data source is removed first so the new one starts
                // empty.
                DeleteDataSource(sourceName);
                ds = driver.CreateDataSource(sourceName, null);
            }

            // Cell outlines are written first as one polygon layer named <layerBaseName>_c. Each
            // GetCellAttributeList call receives the list returned for the previous cell.
            if (exportCells)
            {
                List<string> attributes = new List<string>();
                List<BaseFeature> polygons = new List<BaseFeature>();
                foreach (var cell in cells)
                {
                    attributes = cell.GetCellAttributeList(attributes);
                    polygons.Add(cell.GetAsPolygon());
                }
                layerType = FeatureLayers.Polygon;
                AddLayer(polygons, layerBaseName + "_c", attributes); //only 1 layer with cellnames
            }

            FilterEvaluator filterEvaluator = new FilterEvaluator(filter, FilterEvaluator.FilterObjectType.Feature);
            Dictionary<FeatureLayers, FilterEvaluator> filterEvaluatorLayer = new Dictionary<FeatureLayers, FilterEvaluator>();
            // One evaluator per feature type is built once rather than per cell. The loop variable
            // hides the layerType field, so the inner loop below sets this.layerType explicitly.
            foreach (FeatureLayers layerType in Enum.GetValues(typeof(FeatureLayers)))
            {
                filterEvaluatorLayer.Add(layerType, new FilterEvaluator(FilterEvaluator.LimitFilterToFeatureType(filter, GetFilter(layerType)), FilterEvaluator.FilterObjectType.Feature));
            }
            foreach (var cell in cells)
            {
                if (cell.FilteredFeatures(filterEvaluator).Count > 0)
                {
                    // This local is the cell index used in layer names; it hides the feature
                    // counter field of the same name.
                    var count = cells.IndexOf(cell);
                    foreach (FeatureLayers layerType in Enum.GetValues(typeof(FeatureLayers)))
                    {
                        this.layerType = layerType;
                        var features1 = cell.FilteredFeatures(filterEvaluatorLayer[layerType]);
                        if (features1.Count > 0)
                        {
                            // With base name roads, the line features of cell 3 in a five-cell
                            // list go to layer roads_l_3; with a single cell the layer is roads_l.
                            string newLayerName = string.Format("{0}_{1}", layerBaseName, GetSuffix(this.layerType));
                            if (cells.Count > 1) newLayerName = newLayerName + "_" + count;
                            AddLayer(features1, newLayerName, cell.GetAttributeList(addSpecialAttributes));
                        }
                    }
                }
            }

            ds.Dispose();
        }

        private bool HasLayer(string layerName)
        {
            try
            {
                return (ds.GetLayerByName(layerName) != null);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets or creates the layer, ensures a field exists for each attribute, then writes all
        /// features. Every created layer uses the WGS 84 geographic reference, in degrees, given
        /// below.
        /// </summary>
        private void AddLayer(List<BaseFeature> feats, string layerName, List<string> attributes)
        {

            //get wkt
            SpatialReference sr = new SpatialReference("GEOGCS[\"WGS 84\",DATUM[\"WGS_1984\",SPHEROID[\"WGS 84\",6378137,298.257223563,AUTHORITY[\"EPSG\",\"7030\"]],AUTHORITY[\"EPSG\",\"6326\"]],PRIMEM[\"Greenwich\",0,AUTHORITY[\"EPSG\",\"8901\"]],UNIT[\"degree\",0.0174532925199433,AUTHORITY[\"EPSG\",\"9122\"]],AUTHORITY[\"EPSG\",\"4326\"]]");

            // With append, an existing layer of that name is reused. Otherwise a new layer gets
            // the layer-level geometry type, and OVERWRITE=YES is passed when requested so the
            // driver may replace a layer with the same name.
            if (appendFiles && HasLayer(layerName))
                layer = ds.GetLayerByName(layerName);
            else
            {
                if (overwriteLayer)
                {
                    string[] opts = { "OVERWRITE=YES" };
                    layer = ds.CreateLayer(layerName, sr, GetWktType(layerType, false), opts);
                }
                else
                {
                    layer = ds.CreateLayer(layerName, sr, GetWktType(layerType, false), null);
                }
            }

            //create fieldindex
            fieldIndex = new Dictionary<string, int>();
            // New fields are taken to be appended after existing ones, so a layer with two fields
            // that gains two attributes maps them to indices 2 and 3.
            int maxIndex = layer.GetLayerDefn().GetFieldCount();
            foreach (var attrName in attributes)
            {
                int index = layer.GetLayerDefn().GetFieldIndex(attrName);
                if (index != -1)
                    fieldIndex.Add(attrName, index);
                else
                {
                    //create field
                    var attrType = AttributeSummaryDictionary.Instance.Dictionary[attrName].Type;
                    // Type, width and precision come from the attribute's
                    // AttributeSummaryDictionary entry: integer and double attributes become OGR
                    // integer and real fields, all others strings.
                    FieldType fieldType;
                    var width = AttributeSummaryDictionary.Instance.Dictionary[attrName].Length;
                    var prec = AttributeSummaryDictionary.Instance.Dictionary[attrName].Precision;
                    if (attrType == typeof(AttributeInteger)) fieldType = FieldType.OFTInteger;
                    else if (attrType == typeof(AttributeDouble)) fieldType = FieldType.OFTReal;
                    else fieldType = FieldType.OFTString;
                    var fieldDefn = new FieldDefn(attrName, fieldType);
                    fieldDefn.SetWidth(width);
                    fieldDefn.SetPrecision(prec);
                    layer.CreateField(fieldDefn, 1);
                    fieldIndex.Add(attrName, maxIndex);
                    maxIndex++;
                }
            }

            //write features

            foreach (BaseFeature feat in feats)
            {
                AddFeature(feat);
            }
        }

        private void AddFeature(BaseFeature feat)
        {
            // The feature takes its field layout from the layer definition, so the fields created
            // in AddLayer must exist first.
            OSGeo.OGR.Feature ogrfeat = new OSGeo.OGR.Feature(layer.GetLayerDefn());
            ogrfeat.SetGeometry(CreateGeometry(feat));

            //attributes
            string[] attributes = feat.GetAttributes(addSpecialAttributes);
            // Each attribute must have an entry in fieldIndex, meaning it appeared in the list
            // given to AddLayer. Its value is set with the same type mapping that created the
            // field.
            foreach (string attrName in attributes)
            {
                var type = AttributeSummaryDictionary.Instance.Dictionary[attrName].Type;
                if (type == typeof(AttributeInteger))
                {
                    ogrfeat.SetField(fieldIndex[attrName], feat.GetAttribute(attrName).IntegerValue());
                }
                else if (type == typeof(AttributeDouble))
                {
                    ogrfeat.SetField(fieldIndex[attrName], feat.GetAttribute(attrName).DoubleValue());
                }
                else
                {
                    ogrfeat.SetField(fieldIndex[attrName], feat.GetAttribute(attrName).StringValue());
                }
            }

            layer.CreateFeature(ogrfeat);
            count++;
        }

        /// <summary>
        /// PolygonFeature builds its own geometry. Other features are built vertex by vertex with
        /// the feature-level type, and a feature on a raster layer becomes a ring wrapped in a
        /// polygon.
        /// </summary>
        private OSGeo.OGR.Geometry CreateGeometry(BaseFeature feat)
        {
            if (feat is PolygonFeature)
                return ((PolygonFeature)feat).GetAsOGRGeometry();

            OSGeo.OGR.Geometry geom = new OSGeo.OGR.Geometry(GetWktType(layerType, true));

            int maxj = feat.NumberOfVertices(-1);
            // Raster layers also map to a polygon type, so a feature there with four vertices gets
            // one extra index to close the ring and is added as points 0 to 4.
            if ((GetWktType(layerType, false) == wkbGeometryType.wkbPolygon || GetWktType(layerType, false) == wkbGeometryType.wkbPolygon25D)) //close the polygons/rasters
            {
                maxj++;
            }
            for (int j = 0; j < maxj; j++)
            {
                var vertex = feat.GetVertex(j, -1);
                geom.AddPoint(vertex.x, vertex.y, vertex.z);
            }

            if (feat is RasterFeature)
            {
                OSGeo.OGR.Geometry ringsGeom = new OSGeo.OGR.Geometry(GetWktType(layerType, false));
                ringsGeom.AddGeometry(geom);

                return ringsGeom;
            }
            else
                return geom;
        }

        private string GetSuffix(FeatureLayers layerType)
        {
            if (layerType == FeatureLayers.Point) return "p";
            else if (layerType == FeatureLayers.Line) return "l";
            else if (layerType == FeatureLayers.Polygon) return "a";
            else return "r";
        }

        /// <summary>
        /// The feature flag matters only for polygon and raster layers, where it selects a linear
        /// ring instead of a polygon; is3D picks the 25D variants.
        /// </summary>
        private wkbGeometryType GetWktType(FeatureLayers layerType, bool feature = false)
        {
            if (is3D)
            {
                if (layerType == FeatureLayers.Point) return wkbGeometryType.wkbPoint25D;
                else if (layerType == FeatureLayers.Line) return wkbGeometryType.wkbLineString25D;
                else if (feature) return wkbGeometryType.wkbLinearRing;
                else return wkbGeometryType.wkbPolygon25D;
            }
            else
            {
                if (layerType == FeatureLayers.Point) return wkbGeometryType.wkbPoint;
                else if (layerType == FeatureLayers.Line) return wkbGeometryType.wkbLineString;
                else if (feature) return wkbGeometryType.wkbLinearRing;
                else return wkbGeometryType.wkbPolygon;
            }
        }

        private string GetFilter(FeatureLayers layerType)
        {
            if (layerType == FeatureLayers.Point) return "POINT";
            else if (layerType == FeatureLayers.Line) return "LINE";
            else if (layerType == FeatureLayers.Polygon) return "POLYGON";
            else return "RASTER";
        }

        /// <summary>
        /// The declaration order sets the order of each cell's layers: points, lines, polygons,
        /// rasters.
        /// </summary>
        private enum FeatureLayers
        {
            Point,
            Line,
            Polygon,
            Raster
        }
    }
}
