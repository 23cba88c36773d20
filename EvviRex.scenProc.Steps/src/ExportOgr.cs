/*
 * Exports the features of all grid cells to a single OGR data source through the GDAL bindings,
 * putting one layer per feature type per cell. Process turns the arguments into instance fields
 * and calls WriteOgrDataSource. That method opens or recreates the data source and can first write
 * a layer of cell outlines. For each cell and feature type it then sets layerType and calls
 * AddLayer. AddLayer creates or reuses the layer, builds fieldIndex and passes each feature to
 * AddFeature, which builds the geometry with CreateGeometry. Because driver, ds, layer, layerType
 * and fieldIndex are shared fields, each call depends on the fields set by the one before it.
 * OGRWriteFeatures is a second entry point into the same write path.
 */
namespace EvviRex.scenProc.Steps;
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.scenProc.DataModel;
using NetTopologySuite.Geometries;
using OSGeo.OGR;
using EvviRex.Geometry;
using OSGeo.OSR;
using Geometry = OSGeo.OGR.Geometry;

/// <summary>
/// Export as OGR format, all features go to one layer per type, all cells are joined.
/// </summary>
public class ExportOgr : ProcStep
{
    /// <summary>
    /// The declared order is the order in which WriteOgrDataSource writes a cell's layers.
    /// </summary>
    enum FeatureLayers { Point = 0, Line = 1, Polygon = 2, Raster = 3 }

    Driver? driver = null;
    DataSource? ds = null;
    Layer? layer = null;
    FeatureLayers layerType;
    /// <summary>
    /// Maps attribute names to field positions in the current layer; AddLayer rebuilds it and
    /// AddFeature reads it.
    /// </summary>
    Dictionary<string, int>? fieldIndex;
    string filter;
    string format;
    string layerBaseName;
    bool addSpecialAttributes;
    bool exportCells;
    bool appendFiles;
    bool overwriteLayer;

    bool reprojectFeatures;
    CoordinateTransformation? reprojectTransformation;

    SpatialReference toCrs;
    /// <summary>
    /// Number of features written, reset by Process and increased by AddFeature.
    /// </summary>
    int count;
    /// <summary>
    /// Set only by OGRWriteFeatures; it chooses the 2.5D geometry types in GetWktType.
    /// </summary>
    bool is3D;

    public ExportOgr() : base("ExportOGR", "Export features to one of the formats supported by OGR, for example Shapefiles.", [4, 5, 6], SplitGridRequirement.None)
    {
        this.AddArgumentDefinition(StepArgumentType.Filter, "filter", "Filter to select features to export.");
        this.AddArgumentDefinition(StepArgumentType.OgrFormat, "format", "OGR format to export to.");
        this.AddArgumentDefinition(StepArgumentType.String, "filename", "Filename to export to.");
        this.AddArgumentDefinition(StepArgumentType.String, "layerBaseName", "Basename of the layers that are created. Each gridcell and each feature type will become a layer.");
        this.AddArgumentDefinition(StepArgumentType.Projection, "projection", "Optional, the projection to be used for the output. Use NOREPROJ if you want to keep WGS84.");
        this.AddArgumentDefinition(StepArgumentType.ExportOgrOptions, "options", "Optional options. APPENDFILES specifies existing files will be appended instead of overwritten. ADDSPECIALATTR specifies that special attributes of scenProc are also exported. EXPORTCELLS specifies that the cells will also be exported to a layer. OVERWRITE specifies that the OGR layer creation option OVERWRITE=YES should be used.");
    }

    /// <summary>
    /// Releases the OGR objects but leaves the option fields as they were.
    /// </summary>
    public override void Clean()
    {
        this.ds = null;
        this.layer = null;
        this.fieldIndex = null;
        this.driver = null;
    }

    public override void Process(List<GridCell> cells, string[] arguments)
    {
        this.filter = arguments[0];
        this.format = arguments[1];
        string filename = arguments[2];
        this.layerBaseName = arguments[3];
        // A Proj4 string at index 4 turns on reprojection from WGS 84 into that CRS. If the
        // argument is missing or is NOREPROJ, features stay in WGS 84 and the layers are tagged
        // with it.
        if (arguments.Length > 4 && arguments[4] != "NOREPROJ")
        {
            this.toCrs = new SpatialReference("");
            this.toCrs.ImportFromProj4(arguments[4]);
            this.reprojectFeatures = true;
            this.reprojectTransformation = new CoordinateTransformation(new SpatialReference("GEOGCS[\"WGS 84\",DATUM[\"WGS_1984\",SPHEROID[\"WGS 84\",6378137,298.257223563,AUTHORITY[\"EPSG\",\"7030\"]],AUTHORITY[\"EPSG\",\"6326\"]],PRIMEM[\"Greenwich\",0,AUTHORITY[\"EPSG\",\"8901\"]],UNIT[\"degree\",0.0174532925199433,AUTHORITY[\"EPSG\",\"9122\"]],AXIS[\"Latitude\",NORTH],AXIS[\"Longitude\",EAST],AUTHORITY[\"EPSG\",\"4326\"]]"), this.toCrs);
        }
        else
        {
            this.reprojectFeatures = false;
            this.toCrs = new SpatialReference("GEOGCS[\"WGS 84\",DATUM[\"WGS_1984\",SPHEROID[\"WGS 84\",6378137,298.257223563,AUTHORITY[\"EPSG\",\"7030\"]],AUTHORITY[\"EPSG\",\"6326\"]],PRIMEM[\"Greenwich\",0,AUTHORITY[\"EPSG\",\"8901\"]],UNIT[\"degree\",0.0174532925199433,AUTHORITY[\"EPSG\",\"9122\"]],AXIS[\"Latitude\",NORTH],AXIS[\"Longitude\",EAST],AUTHORITY[\"EPSG\",\"4326\"]]");
        }

        // default options.
        this.appendFiles = false;
        this.addSpecialAttributes = false;
        this.exportCells = false;
        this.overwriteLayer = false;

        // extra options.
        if (arguments.Length > 5)
        {
            // All four are substring tests, so several options can be combined in one string.
            this.appendFiles = arguments[5].Contains("APPENDFILES");
            this.addSpecialAttributes = arguments[5].Contains("ADDSPECIALATTR");
            this.exportCells = arguments[5].Contains("EXPORTCELLS");
            this.overwriteLayer = arguments[5].Contains("OVERWRITE");
        }

        this.count = 0;

        this.RaiseEventLogMessage($"Writing {this.format} file: {filename}", EventLogLevel.Information);

        // Errors are logged instead of thrown, and the count message below is still logged with
        // however many features were written.
        try
        {
            this.WriteOgrDataSource(cells, filename);
        }
        catch (Exception exc)
        {
            this.RaiseEventLogMessage(exc.Message, EventLogLevel.Error);
        }

        this.RaiseEventLogMessage($"Written {this.count} features to file", EventLogLevel.Information);
    }

    /// <summary>
    /// Needs this.driver to be set. When the driver cannot delete, a matching file is deleted, or
    /// else a directory is deleted recursively. A path that does not exist is left alone.
    /// </summary>
    void DeleteDataSource(string dsPath)
    {

        if (this.driver.TestCapability(Ogr.ODrCDeleteDataSource))
        {
            if (File.Exists(dsPath) || Directory.Exists(dsPath))
            {
                this.driver.DeleteDataSource(dsPath);
            }
        }
        else  // else we do a crazy hack to delete.
        {
            if (File.Exists(dsPath))
            {
                File.Delete(dsPath);
            }
            else if (Directory.Exists(dsPath))
            {
                Directory.Delete(dsPath, true);
            }
        }
    }

    /// <summary>
    /// Write the given features to the file, useful for plugins that need a simpler interface.
    /// </summary>
    /// <param name="feats">Feature list to export.</param>
    /// <param name="filename">Filename.</param>
    /// <param name="inLayerBaseName">Name of the output layer.</param>
    /// <param name="inFormat">OGR format string.</param>
    /// <param name="elev3D">True if EGM elevations should be exported, false otherwise.</param>
    public void OGRWriteFeatures(List<BaseFeature> feats, string filename, string inLayerBaseName, string inFormat, bool elev3D)
    {
        // Wraps the features in one new cell with the filter "*", so layer names get no cell
        // index. The append, overwrite, special-attribute, reprojection and CRS fields keep
        // whatever values they already hold.
        this.layerBaseName = inLayerBaseName;
        this.format = inFormat;
        this.filter = "*";
        this.is3D = elev3D;
        GridCell cell = new GridCell();
        cell.Features.AddRange(feats);
        List<GridCell> cells = new List<GridCell> { cell };
        this.WriteOgrDataSource(cells, filename);
    }

    void WriteOgrDataSource(List<GridCell> cells, string filename)
    {



        this.driver = Ogr.GetDriverByName(this.format);

        // A case-insensitive "pg:" prefix marks a remote source, which is always opened and never
        // deleted.
        bool remote = filename.StartsWith("pg:", StringComparison.OrdinalIgnoreCase);

        if (this.appendFiles || remote)
        {
            // If opening for update fails, a new data source is created, so appending to a missing
            // file still works.
            this.ds = this.driver.Open(filename, 1);   /* Open() requires a writable dataset */
            if (this.ds == null)
            {
                this.RaiseEventLogMessage("Failed to open datasource for append, creating new one", EventLogLevel.Warning);
                this.ds = this.driver.CreateDataSource(filename, null);
            }
        }
        else
        {
            // Without append mode, any existing output is deleted first, so the data source is
            // always created fresh.
            this.DeleteDataSource(filename);
            this.ds = this.driver.CreateDataSource(filename, null);
        }

        // add each cell as a polygon.
        if (this.exportCells)
        {
            List<string> cellAttributes = new List<string>();
            List<BaseFeature> cellPolygons = new List<BaseFeature>();
            foreach (GridCell cell in cells)
            {
                // GetCellAttributeList receives the list built so far, so the attributes of all
                // cells end up in one list.
                cellAttributes = cell.GetCellAttributeList(cellAttributes);
                cellPolygons.Add(cell.GetAsPolygon());
            }

            // AddLayer and CreateGeometry read layerType to choose the geometry type, so it must
            // be set first.
            this.layerType = FeatureLayers.Polygon;
            this.AddLayer(cellPolygons, this.layerBaseName + "_c", cellAttributes);
        }

        // The unrestricted filter only decides whether a cell has anything to export; the per-type
        // filters below pick what goes into each layer.
        FilterEvaluator baseFilter = new FilterEvaluator(this.filter, FilterEvaluator.FilterObjectType.Feature);
        Dictionary<FeatureLayers, FilterEvaluator> layerFilters = new Dictionary<FeatureLayers, FilterEvaluator>();
        foreach (FeatureLayers featureLayer in Enum.GetValues<FeatureLayers>())
        {
            // Each type filter is built once, before the cell loop, from the user filter limited
            // to POINT, LINE, POLYGON or RASTER.
            layerFilters.Add(featureLayer, new FilterEvaluator(FilterEvaluator.LimitFilterToFeatureType(this.filter, GetFilter(featureLayer)), FilterEvaluator.FilterObjectType.Feature));
        }

        foreach (GridCell cell in cells)
        {
            List<BaseFeature> filtered = cell.FilteredFeatures(baseFilter);
            if (filtered.Count > 0)
            {
                int index = cells.IndexOf(cell);

                foreach (FeatureLayers featureLayer in Enum.GetValues<FeatureLayers>())
                {
                    this.layerType = featureLayer;

                    List<BaseFeature> typeFiltered = cell.FilteredFeatures(layerFilters[featureLayer]);

                    if (typeFiltered.Count > 0)
                    {
                        // Example: base name "bld", polygon layer and three cells give "bld_a_2"
                        // for the third cell, while a single cell gives "bld_a".
                        string layerName = $"{this.layerBaseName}_{GetSuffix(this.layerType)}";

                        if (cells.Count > 1)
                        {
                            layerName = layerName + "_" + index.ToString();
                        }

                        this.AddLayer(typeFiltered, layerName, cell.GetAttributeList(this.addSpecialAttributes));

                    }
                }

            }
        }

        // Disposing the data source closes it once every layer has been written.
        this.ds.Dispose();
    }

    bool HasLayer(string layerName)
    {
        try
        {
            // A lookup that throws counts the same as a missing layer.
            return this.ds.GetLayerByName(layerName) != null;
        }
        catch
        {
            return false;
        }
    }

    void AddLayer(List<BaseFeature> feats, string layerName, List<string> attributes)
    {
        // An existing layer is reused only in append mode; otherwise a layer is always created,
        // with OVERWRITE=YES if that option was given.
        if (this.appendFiles && this.HasLayer(layerName))
        {
            this.layer = this.ds.GetLayerByName(layerName);
        }
        else
        {
            if (this.overwriteLayer)
            {
                this.layer = this.ds.CreateLayer(layerName, this.toCrs, this.GetWktType(this.layerType), ["OVERWRITE=YES"]);
            }
            else
            {
                this.layer = this.ds.CreateLayer(layerName, this.toCrs, this.GetWktType(this.layerType), null);
            }
        }

        this.fieldIndex = new Dictionary<string, int>();

        // New fields are numbered from the current field count. A reused layer with 2 fields gets
        // new ones at positions 2, 3 and so on.
        int i = this.layer.GetLayerDefn().GetFieldCount();
        foreach (string attributeName in attributes)
        {
            int idx = this.layer.GetLayerDefn().GetFieldIndex(attributeName);

            if (idx == -1)
            {
                // The field's type, width and precision come from the shared
                // AttributeSummaryDictionary. Integer attributes become OFTInteger, doubles become
                // OFTReal and every other type becomes OFTString.
                Type type = AttributeSummaryDictionary.Instance.Dictionary[attributeName].Type;

                FieldType fieldType;
                int width = AttributeSummaryDictionary.Instance.Dictionary[attributeName].Length;
                int precision = AttributeSummaryDictionary.Instance.Dictionary[attributeName].Precision;

                if (type == typeof(AttributeInteger))
                {
                    fieldType = FieldType.OFTInteger;
                }
                else if (type == typeof(AttributeDouble))
                {
                    fieldType = FieldType.OFTReal;
                }
                else
                {
                    fieldType = FieldType.OFTString;
                }

                FieldDefn fieldDefn = new FieldDefn(attributeName, fieldType);
                fieldDefn.SetWidth(width);
                fieldDefn.SetPrecision(precision);
                this.layer.CreateField(fieldDefn, 1);

                this.fieldIndex.Add(attributeName, i);
                i++;
            }
            else
            {
                this.fieldIndex.Add(attributeName, idx);
            }
        }

        foreach (BaseFeature feat in feats)
        {
            this.AddFeature(feat);
        }
    }

    void AddFeature(BaseFeature feat)
    {
        // Every attribute a feature returns must be in the list passed to AddLayer, or the
        // fieldIndex lookup below throws KeyNotFoundException.
        Feature feature = new Feature(this.layer.GetLayerDefn());
        feature.SetGeometry(this.CreateGeometry(feat));

        foreach (string attributeName in feat.GetAttributes(this.addSpecialAttributes))
        {
            // Values are converted by the same type rule that chose the field type in AddLayer.
            Type type = AttributeSummaryDictionary.Instance.Dictionary[attributeName].Type;
            if (type == typeof(AttributeInteger))
            {
                feature.SetField(this.fieldIndex[attributeName], feat.GetAttribute(attributeName).IntegerValue());
            }
            else if (type == typeof(AttributeDouble))
            {
                feature.SetField(this.fieldIndex[attributeName], feat.GetAttribute(attributeName).DoubleValue());
            }
            else
            {
                feature.SetField(this.fieldIndex[attributeName], feat.GetAttribute(attributeName).StringValue());
            }

        }

        this.layer.CreateFeature(feature);

        this.count++;
    }

    static Geometry LinearRingToOGRGeometry(LinearRing ring)
    {
        // Copies every point with its Z value in order.
        Geometry g = new Geometry(wkbGeometryType.wkbLinearRing);
        for (int i = 0; i < ring.NumPoints; i++)
        {
            Point p = ring.GetPointN(i);
            g.AddPoint(p.X, p.Y, p.Z);
        }
        return g;
    }

    Geometry GetAsOGRGeometry(PolygonFeature poly)
    {
        Geometry g = new Geometry(wkbGeometryType.wkbPolygon);

        // The shell is added before the holes because OGR takes a polygon's first ring as its
        // exterior.
        g.AddGeometry(LinearRingToOGRGeometry(poly.Polygon.Shell));

        foreach (LinearRing inner in poly.Polygon.Holes)
        {
            g.AddGeometry(LinearRingToOGRGeometry(inner));
        }

        return g;
    }

    Geometry CreateGeometry(BaseFeature feat)
    {

        // have to keep polygons together.
        if (feat is PolygonFeature poly)
        {
            if (this.reprojectFeatures)
            {
                poly = feat.Copy() as PolygonFeature;
                poly.ReProject(this.reprojectTransformation);
            }
            return this.GetAsOGRGeometry(poly);
        }

        // For any other feature in a polygon layer, GetWktType with feature=true gives a linear
        // ring rather than a polygon.
        Geometry geometry = new Geometry(this.GetWktType(this.layerType, true));

        int numVertices = feat.NumberOfVertices();

        if (this.GetWktType(this.layerType) == wkbGeometryType.wkbPolygon || this.GetWktType(this.layerType) == wkbGeometryType.wkbPolygon25D)
        {
            // Example: a feature with 4 vertices gets 5 points, and GetVertex(4) supplies the
            // closing point.
            numVertices++;  // extra point to close polygon.
        }

        for (int v = 0; v < numVertices; v++)
        {
            Vector3D vertex = feat.GetVertex(v);

            if (this.reprojectFeatures)
            {
                double[] arr = [vertex.X, vertex.Y, vertex.Z];
                // TransformPoint overwrites the array in place, so arr holds the projected
                // coordinates afterwards.
                this.reprojectTransformation.TransformPoint(arr);

                geometry.AddPoint(arr[0], arr[1], arr[2]);
            }
            else
            {
                geometry.AddPoint(vertex.X, vertex.Y, vertex.Z);
            }

        }

        return geometry;
    }

    static string GetSuffix(FeatureLayers layerType)
    {
        // These suffixes end the layer names: p for points, l for lines, a for polygons and r for
        // anything else.
        if (layerType == FeatureLayers.Point)
        {
            return "p";
        }
        else if (layerType == FeatureLayers.Line)
        {
            return "l";
        }
        else if (layerType == FeatureLayers.Polygon)
        {
            return "a";
        }
        else
        {
            return "r";
        }
    }

    wkbGeometryType GetWktType(FeatureLayers layerType, bool feature = false)
    {
        // feature=true asks for the type of a single geometry rather than a layer. That only makes
        // a difference for the polygon and raster cases, which get a linear ring.
        if (this.is3D)
        {
            if (layerType == FeatureLayers.Point)
            {
                return wkbGeometryType.wkbPoint25D;
            }
            else if (layerType == FeatureLayers.Line)
            {
                return wkbGeometryType.wkbLineString25D;
            }
            else
            {
                if (feature)
                {
                    return wkbGeometryType.wkbLinearRing;
                }
                else
                {
                    return wkbGeometryType.wkbPolygon25D;
                }
            }
        }
        else
        {
            if (layerType == FeatureLayers.Point)
            {
                return wkbGeometryType.wkbPoint;
            }
            else if (layerType == FeatureLayers.Line)
            {
                return wkbGeometryType.wkbLineString;
            }
            else
            {
                if (feature)
                {
                    return wkbGeometryType.wkbLinearRing;
                }
                else
                {
                    return wkbGeometryType.wkbPolygon;
                }
            }
        }
    }

    static string GetFilter(FeatureLayers layerType)
    {
        // Returns the keyword passed to FilterEvaluator.LimitFilterToFeatureType; any value that
        // is not point, line or polygon falls through to RASTER.
        if (layerType == FeatureLayers.Point)
        {
            return "POINT";
        }
        else if (layerType == FeatureLayers.Line)
        {
            return "LINE";
        }
        else if (layerType == FeatureLayers.Polygon)
        {
            return "POLYGON";
        }
        else
        {
            return "RASTER";
        }
    }
}
