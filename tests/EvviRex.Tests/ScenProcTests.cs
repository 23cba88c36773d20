/*
 * Runs the scenery processor end to end on small sample files and checks what it logs and writes.
 * Each test passes a pipe-separated step script to Run, which copies the shared data into a fresh
 * temporary folder, writes the script there and processes it. While a run lasts, the class is
 * registered with the EventDistributor singleton, so OnEventLogMessages collects every message
 * into _log. Tests then check _log through Logged, or check output files, counting vector features
 * with FeatureCount. Global settings and singletons are changed during some tests, and are reset
 * either in finally blocks or before later use.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Object.Writer;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Processor;
using EvviRex.Utils.FS;
using OSGeo.OGR;
using Xunit;

namespace EvviRex.Tests;

/// <summary>Scenery processor (EvviRex.scenProc.Processor) running .spc scripts with the steps of EvviRex.scenProc.Steps on the small files in data/EvviRex.scenProc.Steps.</summary>
public class ScenProcTests : IReceiveEventLogMessages
{
    /// <summary>
    /// Resolved from the test binary folder rather than the current directory, which Run puts back
    /// after processing.
    /// </summary>
    private static readonly string Data = Path.Combine(AppContext.BaseDirectory, "data", "EvviRex.scenProc.Steps");
    /// <summary>
    /// Passed in braces as a GUID argument to many steps; one test expects it printed back without
    /// braces and another with them.
    /// </summary>
    private const string Guid1 = "{12345678-1234-1234-1234-123456789abc}";
    /// <summary>
    /// Filled only while registered; tests that run twice clear it in between, so counts and
    /// absences refer to the second run alone.
    /// </summary>
    private readonly List<EventLogMessage> _log = new();

    public void OnEventLogMessages(List<EventLogMessage> logMessages)
    {
        // The lock keeps appends from overlapping if batches arrive on more than one thread.
        lock (_log) _log.AddRange(logMessages);
    }

    /// <summary>Copies the data into a new folder with an empty "out" folder, writes the script there and runs it; returns the folder.</summary>
    private string Run(string script, bool experimental = false, Action<SceneryProcessor, string> run = null)
    {
        // The "N" format gives 32 hex digits without hyphens, so every run gets its own folder
        // under a shared root and earlier outputs never collide.
        string dir = Path.Combine(Path.GetTempPath(), "scenproc040", Guid.NewGuid().ToString("N"));
        // CreateDirectory also creates the missing parent, so one call makes both the run folder
        // and its empty "out" folder.
        Directory.CreateDirectory(Path.Combine(dir, "out"));
        // Only top-level files are copied; subfolders of the data folder are not.
        foreach (string file in Directory.GetFiles(Data))
            File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
        string spc = Path.Combine(dir, "test.spc");
        // Carriage returns are removed so each script line ends in a bare newline whatever the
        // source line endings; raw string literals already lose their shared indentation.
        File.WriteAllText(spc, script.Replace("\r", ""));
        // Saved so the finally block can restore it, keeping relative paths in later tests the
        // same.
        string cwd = Directory.GetCurrentDirectory();
        // Called on every run, before the processor is created and before any step opens raster or
        // vector data.
        Gdal.Initialize();
        // Must be set before the processor is built; only with it on is CreateTestPoint found as a
        // step.
        scenProcDataModelSettings.Default.UseExperimentalSteps = experimental;
        // Registered before processing so messages emitted during the run reach _log;
        // unregistering in finally keeps a failed run from feeding this instance messages from
        // later tests.
        EventDistributor.Instance.RegisterComponent(this);
        try
        {
            // Without a callback the script is simply processed; callbacks may first create input
            // files beside the script, only capture the processor, or call another entry point.
            var processor = new SceneryProcessor();
            (run ?? ((p, f) => p.ProcessConfig(f)))(processor, spc);
        }
        finally
        {
            EventDistributor.Instance.UnRegisterComponent(this);
            // Reset to false rather than to the earlier value, so every run starts without
            // experimental steps.
            scenProcDataModelSettings.Default.UseExperimentalSteps = false;
            Directory.SetCurrentDirectory(cwd);
        }
        // Tests read output files from the returned folder after the run.
        return dir;
    }

    /// <summary>
    /// Substring match at one level, Information by default, so "Read 7 features" also matches
    /// "Read 7 features from file"; warnings and errors need their level passed.
    /// </summary>
    private bool Logged(string text, EventLogLevel level = EventLogLevel.Information) =>
        _log.Any(m => m.Level == level && m.Message.Contains(text));

    /// <summary>
    /// Opens the file read-only (update flag 0) and adds up the features of every layer; a force
    /// flag of 1 asks OGR for an exact count even when that is costly.
    /// </summary>
    private static long FeatureCount(string file)
    {
        using DataSource ds = Ogr.Open(file, 0);
        long n = 0;
        for (int i = 0; i < ds.GetLayerCount(); i++) n += ds.GetLayerByIndex(i).GetFeatureCount(1);
        return n;
    }

    /// <summary>
    /// Imports GeoJSON, shapefile and OSM input (7 + 2 + 3 = 12 features), tags building polygons,
    /// splits into a grid, buffers roads and exports twice.
    /// </summary>
    [Fact]
    public void ImportsVectorsAddsAttributesSplitsAndExportsOgr()
    {
        string dir = Run("""
            #@out@=out
            ImportOGR|features.geojson|*|*|NOREPROJ
            ImportOGR|roads.shp|*|*|AUTODETECT|String;SRC|shp
            ImportOGR|tiny.osm|*|*|NOREPROJ|String;SRC|osm
            AddAttribute|FTYPE="POLYGON" And building<>""|Double;HX|7.5
            SplitGrid|0.005|*
            BufferFeatures|highway="primary"|5|String;ROADPOLY|yes
            ExportOGR|HX>7|GPKG|b.gpkg|b
            ExportOGR|*|ESRI Shapefile|@out@|all
            """);
        // Logged matches any message, so this checks that each of the three import counts occurs,
        // not their order.
        Assert.True(Logged("Read 7 features from file") && Logged("Read 2 features from file") && Logged("Read 3 features from file"));
        Assert.True(Logged("Features divided in 4 cells"));
        // Only the features whose HX was set to 7.5 pass the HX>7 filter of the first export.
        Assert.Equal(3, FeatureCount(Path.Combine(dir, "b.gpkg")));
        // the 12 features cut into 20 pieces by the four cells, one layer per cell and feature type
        Assert.True(Logged("Written 20 features to file"));
        // The shapefile export may write several .shp files; their counts are summed so the total
        // must equal the logged 20.
        Assert.Equal(20, Directory.GetFiles(Path.Combine(dir, "out"), "*.shp").Sum(FeatureCount));
    }

    [Fact]
    public void ImportOgrKeepsEveryPointOfAMultiPoint()
    {
        // Run writes the script first; the callback then writes a one-feature MultiPoint GeoJSON
        // beside it before processing, so the file exists when ImportOGR reads it.
        Run("ImportOGR|multi.geojson|*|*|NOREPROJ", run: (p, f) =>
        {
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(f), "multi.geojson"),
                """{"type":"FeatureCollection","features":[{"type":"Feature","properties":{},"geometry":{"type":"MultiPoint","coordinates":[[5.001,52.001],[5.002,52.002]]}}]}""");
            p.ProcessConfig(f);
        });
        // The one MultiPoint feature with two coordinates must come back as two features.
        Assert.True(Logged("Read 2 features from file"));
    }

    [Fact]
    public void WritesAndReadsBackBlnAndWritesTheMap()
    {
        // First run exports all features to BLN and writes the map file; a second run then reads
        // the BLN back.
        string dir = Run("""
            ImportOGR|features.geojson|*|*|NOREPROJ
            ExportBLN|*|all
            ExportMap|map.bin
            """);
        // the map holds the three polygons, the first with its four corners
        using (var map = new BinaryReader(File.OpenRead(Path.Combine(dir, "map.bin"))))
            Assert.Equal(new[] { 3, 4 }, new[] { map.ReadInt32(), map.ReadInt32() });
        // Cleared so the second run's counts are not mixed with the first run's.
        _log.Clear();
        // The BLN file is named by absolute path because the second run uses a new folder.
        Run($"""
            ImportBLN|{Path.Combine(dir, "all_0.bln")}|*|NOREPROJ
            AddAttribute|FTYPE="POLYGON"|String;KIND|area
            AddAttribute|FTYPE="LINE"|String;KIND|line
            AddAttribute|FTYPE="POINT"|String;KIND|point
            """);
        Assert.True(Logged("Read 7 features from file"));
        // the three polygons come back closed, the two roads as lines and the trees as points
        Assert.Equal(new[] { 3, 2, 2 }, _log.Where(m => m.Message.StartsWith("Added attribute to")).Select(m => int.Parse(m.Message.Split(' ')[3])));
    }

    /// <summary>
    /// Chains many conversion, filter and grid steps in one script; only a few step messages are
    /// checked and the rest must simply run through.
    /// </summary>
    [Fact]
    public void ConvertsFiltersAndCombinesGeometry()
    {
        Run("""
            ImportOGR|features.geojson|*|*|NOREPROJ
            AddAttributeIfInside|natural="tree"|landuse="forest"|String;OUT|yes|NOT_INSIDE
            SplitGrid|AGN|*
            AddCellAttributeFeatureCount|*|building<>""|NBUILD
            PrintCellAttributes|NBUILD>0
            SimplifyFeature|highway="residential"|0.00001
            LineToPolygon|highway="residential"|6|String;ROADAREA|yes
            LineToPoint|highway="primary"|SINGLE|20|5|0|String;LAMP|yes|HDG
            PolygonToPoint|building="house"|CENTER|0;0|0;0|String;CENTRE|yes|HDG
            PointToPolygon|natural="tree"|4;4|0|0|String;TREEPOLY|yes
            HeadingFromNearestLine|LAMP="yes"|highway<>""|HDG2
            BooleanFeatures|DIFFERENCE|landuse="forest"|building<>""|1
            OffsetLine|highway="primary"|10
            FilterFeatures|LAMP="yes"|building<>""|DISTANCE_CENTER_SMALLER|1000
            RemoveAttribute|lanes
            MergeGrid
            UnloadFeatures|natural="tree"
            PrintFeatureAttributes|OUT="yes"
            """);
        Assert.True(Logged("Added attribute to 2 features"));
        // The per-cell building count is printed by PrintCellAttributes for cells with NBUILD
        // above zero.
        Assert.True(Logged("NBUILD:2"));
        Assert.True(Logged("Extruded 1 polygons"));
        Assert.True(Logged("Created 1 point features") && Logged("Created 2 polygon features"));
        Assert.True(Logged("Filtered out 42 features") && Logged("Removed 4 features"));
        // OUT is only added to trees, and UnloadFeatures removes the trees before
        // PrintFeatureAttributes runs, so no feature prints OUT.
        Assert.DoesNotContain(_log, m => m.Message.StartsWith("OUT:"));
    }

    /// <summary>
    /// Imports two rasters plus INF and SBuilder image files, derives a slope raster, samples it
    /// under the house, vectorises, merges, exports and runs detection with a mask.
    /// </summary>
    [Fact]
    public void ReadsSamplesProcessesAndWritesRasters()
    {
        string dir = Run("""
            ImportGDAL|photo.tif|*|NOREPROJ|String;RTYPE|photo
            ImportGDAL|dem.tif|*|AUTODETECT|String;RTYPE|dem
            ImportINF|photo.inf
            ImportSBuilder|sbimage.bmp
            ImportOGR|features.geojson|*|*|NOREPROJ
            ProcessElevationRaster|RTYPE="dem"|SLOPE|String;RTYPE|slope|1;0
            SplitGrid|AGN|*
            AddAttributeSampleRaster|building="house"|RTYPE="photo"|CENTER|PIX
            AddAttributeSampleRaster|building="house"|RTYPE="photo"|RADIUS|RAD|0|0.0004
            RasterToPolygon|RTYPE="photo"|0;100|String;DARK|yes
            MergeRasterFeatures|RTYPE="photo"|FROMFILE="sbimage.bmp"|A0;A1;B0;-1|String;MERGED|yes
            ExportGDAL|RTYPE="slope"|GTiff|slope|out|NONE
            ExportGDAL|MERGED="yes"|GTiff|merged|out|NONE
            DetectFeatures|RTYPE="photo"|detect.tf2|String;DETECTED|yes|NONE
            ExportGDAL|RTYPE="photo"|GTiff|mask|out|NONE|detect.tf2
            PrintFeatureAttributes|building="house"
            """);
        // This is an exact match, so exactly three imports must log this message with nothing
        // after it; the substring check on the next line accepts longer forms.
        Assert.Equal(3, _log.Count(m => m.Message == "Read 1 features from file"));
        Assert.True(Logged("Read 1 features") && Logged("Created 1 SLOPE rasters"));
        // the house lies in the blue half of the photo
        Assert.True(Logged("PIX_0:20|PIX_1:60|PIX_2:200|RAD_0:20|RAD_1:60|RAD_2:200"));
        Assert.True(Logged("Created 1 polygons") && Logged("Merged 1 raster features"));
        Assert.Single(Directory.GetFiles(Path.Combine(dir, "out"), "slope*.tif"));
        // Single throws unless exactly one merged GeoTIFF was written; the merge must have
        // produced three bands.
        using var merged = OSGeo.GDAL.Gdal.Open(Directory.GetFiles(Path.Combine(dir, "out"), "merged*.tif").Single(), OSGeo.GDAL.Access.GA_ReadOnly);
        Assert.Equal(3, merged.RasterCount);
        // detect.tf2 thresholds the photo at 25: only the green half passes in the first band
        Assert.True(Logged("Added 1 features"));
        using var mask = OSGeo.GDAL.Gdal.Open(Directory.GetFiles(Path.Combine(dir, "out"), "mask*.tif").Single(), OSGeo.GDAL.Access.GA_ReadOnly);
        // One row of 16 pixels is read from band 1 into a byte buffer; zero spacing arguments
        // select the default packing.
        var row = new byte[16];
        mask.GetRasterBand(1).ReadRaster(0, 0, 16, 1, row, 16, 1, 0, 0);
        // The mask row splits evenly: the first 8 pixels are 0 and the last 8 are 255.
        Assert.Equal(Enumerable.Repeat((byte)0, 8).Concat(Enumerable.Repeat((byte)255, 8)), row);
    }

    [Fact]
    public void DetectFeaturesWithoutAMaskHandsTheFilterChainTheRastersBounds()
    {
        // burn.tf2 burns the forest into the photo and keeps only the burnt pixels
        Run("""
            ImportGDAL|photo.tif|*|NOREPROJ|String;RTYPE|photo
            ImportOGR|features.geojson|*|*|NOREPROJ
            DetectFeatures|RTYPE="photo"|burn.tf2|String;BURNT|yes|NONE
            """);
        Assert.True(Logged("Added 1 features"));
    }

    [Fact]
    public void DetectFeaturesOnlyWarnsOfAnOutdatedTraining()
    {
        // outdated.tf2 holds an SVM, trained on the two halves of the photo, whose C was changed after training
        Run("""
            ImportGDAL|photo.tif|*|NOREPROJ|String;RTYPE|photo
            DetectFeatures|RTYPE="photo"|outdated.tf2|String;ML|yes|NONE
            """);
        Assert.True(Logged("training is outdated", EventLogLevel.Warning) && Logged("Added 1 features"));
    }

    [Fact]
    public void MergeRasterFeaturesSkipsRastersWithoutAPartner()
    {
        Run("""
            ImportGDAL|photo.tif|*|NOREPROJ|String;RTYPE|photo
            ImportGDAL|photo.tif|*|NOREPROJ|String;RTYPE|photo
            ImportSBuilder|sbimage.bmp
            MergeRasterFeatures|RTYPE="photo"|FROMFILE="sbimage.bmp"|A0;A1;B0;-1|String;MERGED|yes
            """);
        Assert.True(Logged("Merged 1 raster features"));
    }

    /// <summary>
    /// The first run creates and exports autogen; the second reads the written folder back as
    /// features and prints the poly building.
    /// </summary>
    [Fact]
    public void CreatesExportsAndReadsBackAutogen()
    {
        string dir = Run($"""
            ImportOGR|features.geojson|*|*|NOREPROJ
            SplitGrid|AGN|*
            CreateAGNGenBuild|building="house"|{Guid1}
            CreateAGNPolyBuild|building="shed"|{Guid1}|0.1
            CreateAGNPolyVeg|landuse="forest"|{Guid1}
            CreateAGNRectVeg|landuse="forest"
            SetAGNBuildingHeight|*|0.5;0.3;0.1;0.1
            SetAGNVegetationSettings|*|1|2|0.5|0.8|2;5|6;12
            ExportAGN|FSX|out
            """);
        Assert.True(Logged("Created 1 polygonal vegetation objects") && Logged("Written 1 autogen files"));
        Assert.Single(Directory.GetFiles(Path.Combine(dir, "out"), "*.agn"));
        _log.Clear();
        Run($"""
            ImportAGN|{Path.Combine(dir, "out")}|CREATEFEATURES
            SplitGrid|AGN|*
            PrintFeatureAttributes|AGNTYPE="AGNPolyBuilding"
            """);
        // All four autogen objects created by the first run must be loaded back.
        Assert.True(Logged("Loaded 4 autogen objects"));
        // The extrusion read back matches the 0.1 argument given to CreateAGNPolyBuild, printed
        // with four decimals.
        Assert.True(Logged("EXTRUSION:0.1000|AGNTYPE:AGNPolyBuilding"));
    }

    /// <summary>
    /// Creates XML objects, exclude rectangles, bridges, buildings, plants and terrain vectors in
    /// one script and checks the counts and the printed vector attributes.
    /// </summary>
    [Fact]
    public void CreatesSceneryObjectsAndTerrainVectors()
    {
        Run($"""
            ImportOGR|features.geojson|*|*|NOREPROJ
            SplitGrid|AGN|*
            CreateXMLLibObj|natural="tree"|{Guid1}|0|0|0|1|NOSHADOW
            CreateXMLExcludeRectangle|landuse="forest"|EXCLUDE_ALL
            CreateXMLBridge|highway="primary"|highway="residential"|8|lanes|2|0.1|{Guid1}|{Guid1}|{Guid1}
            CreateAF2Building|building<>""|NONE|height|0.33|1;3|flat|residential|0
            CreateAF2Plant|natural="tree"|5;10|0|trees|oak
            CreateTVecRoad|highway="residential"|{Guid1}
            CreateTVecFreewayTraffic|highway="primary"|2|F|lanes
            PrintFeatureAttributes|TVECTYPE<>""
            """);
        Assert.True(Logged("Created 2 XML objects") && Logged("Created 1 XML exclude rectangles") && Logged("Created 1 XML bridges"));
        Assert.True(Logged("Created 2 buildings") && Logged("Created 2 plants"));
        Assert.True(Logged("TVECTYPE:ROAD|Guid:" + Guid1) && Logged("TVECTYPE:FREEWAYTRAFFIC|NumberOfLanes:4|TrafficDirection:F"));
    }

    /// <summary>
    /// Calls the step directly on hand-built cells instead of through a script.
    /// </summary>
    [Fact]
    public void CreateAF2ObjectPlacesEachCellsObjectsUnderTheGuidItsCellKnows()
    {
        // cells that know the object under one of two GUIDs from earlier runs, and cells that don't
        Guid[] earlier = { Guid.NewGuid(), Guid.NewGuid() };
        var cells = new List<GridCell>();
        for (int i = 0; i < 300; i++)
        {
            var cell = new GridCell();
            // i % 3 is 0, 1 or 2: cells with 0 know the object under the first earlier GUID, cells
            // with 1 under the second, and cells with 2 (100 of the 300) don't know it at all.
            if (i % 3 < 2) cell.Scenery.CustomObjects.Add(earlier[i % 3], "tree01");
            // Twenty identical points per cell, so each cell should end up with exactly 20
            // placements.
            for (int j = 0; j < 20; j++) cell.Features.Add(new PointFeature(5, 52));
            cells.Add(cell);
        }
        // Arguments in script order: filter "*", object name "tree01" and "0".
        new EvviRex.scenProc.Steps.CreateAF2Object().Process(cells, new[] { "*", "tree01", "0" });
        // Every placement must use a GUID registered in its own cell, including cells that held no
        // earlier entry.
        Assert.All(cells, c => Assert.All(c.Scenery.PlacementList, p => Assert.True(c.Scenery.CustomObjects.ContainsKey(p.GUID))));
        Assert.All(cells, c => Assert.Equal(20, c.Scenery.PlacementList.Count));
    }

    [Fact]
    public void ImportsBglPlacementsAsPointsOrFootprints()
    {
        // objects.bgl is imported twice, once as points and once with footprints, and only the
        // footprint polygons of library objects are exported.
        string dir = Run("""
            ImportBGL|objects.bgl|*
            ImportBGL|objects.bgl|*|GENERATE_FOOTPRINT
            AddAttribute|FTYPE="POINT" And BGLOBJTYPE="LIBRARYOBJECT"|String;KIND|point
            ExportOGR|FTYPE="POLYGON" And BGLOBJTYPE="LIBRARYOBJECT"|GeoJSON|bgl.geojson|bgl
            """);
        // Each of the two imports must log the read of two placements with exactly this message.
        Assert.Equal(2, _log.Count(m => m.Message == "Read 2 features from BGL file"));
        Assert.True(Logged("Added attribute to 1 features"));
        // the model's 1 x 1 m quad turned to heading 90: its far corner 1 m east and 1 m south of the placement
        using DataSource ds = Ogr.Open(Path.Combine(dir, "bgl.geojson"), 0);
        // Takes the first feature's polygon, then its exterior ring (geometry 0), whose vertex 2
        // is the corner opposite the first.
        var ring = ds.GetLayerByIndex(0).GetNextFeature().GetGeometryRef().GetGeometryRef(0);
        var corner = new double[3];
        ring.GetPoint(2, corner);
        // Roughly 68,500 m per degree of longitude and 111,250 m per degree of latitude at this
        // latitude turn 1 m into degrees; the 2e-6 degree tolerance absorbs the approximation.
        Assert.Equal(5.005 + 1 / 68_500.0, corner[0], 2e-6);
        Assert.Equal(52.005 - 1 / 111_250.0, corner[1], 2e-6);
    }

    [Fact]
    public void ImportBglSkipsLibraryFilesThatAreNoBgl()
    {
        // The extra argument names a file that is not a BGL; the import must warn about it and
        // still read the two placements from objects.bgl.
        Run("""
            ImportBGL|objects.bgl|*|GENERATE_FOOTPRINT|features.geojson
            """);
        Assert.True(Logged("Read 2 features from BGL file"));
        Assert.True(Logged("Unsupported BGL file: features.geojson", EventLogLevel.Warning));
    }

    [Fact]
    public void MatchesTheLibraryObjectOfABglToPolygonsOfItsShape()
    {
        // objects.bgl holds one model whose statistics give 12 x 10 m; the house (13.7 x 11.1 m) matches it at scale 1.11
        Run("""
            ImportOGR|features.geojson|*|*|NOREPROJ
            MatchLibObjectToPolygon|building="house"|objects.bgl|0.2|0.5;2|String;MATCHED|yes|MGUID|MSCALE|MHDG
            MatchLibObjectToPolygon|landuse="forest"|objects.bgl|0.2|0.5;2|String;MATCHED|yes|MGUID|MSCALE|MHDG
            PrintFeatureAttributes|MATCHED="yes"
            """);
        // Both match steps scan objects.bgl; the single library object found must be logged.
        Assert.True(Logged("Found 1 library objects in the BGL files"));
        Assert.True(Logged("MGUID:12345678-1234-1234-1234-123456789abc|MSCALE:1.11"));
        // Only one printed building line carries MATCHED:yes, so the house matched and no other
        // building did.
        Assert.Equal(1, _log.Count(m => m.Message.StartsWith("building:") && m.Message.Contains("MATCHED:yes")));
        // The forest polygon does not fit the model within the given tolerance and scale range, so
        // one polygon goes unmatched.
        Assert.True(Logged("Unable to match library object to 1 polygons"));
    }

    [Fact]
    public void PacksADirectoryLeavingOutExcludedFoldersAndFiles()
    {
        // The callback builds the input folder before processing: a.txt, b.tif and sub/c.txt, with
        // "sub" and ".tif" given as exclusions.
        string dir = Run("PackageDirectory|in|out|pack|sub|.tif", run: (p, f) =>
        {
            string folder = Path.Combine(Path.GetDirectoryName(f), "in");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            foreach (string name in new[] { "a.txt", "b.tif", "sub/c.txt" }) File.WriteAllText(Path.Combine(folder, name), name);
            p.ProcessConfig(f);
        });
        using var zip = System.IO.Compression.ZipFile.OpenRead(Path.Combine(dir, "out", "pack.zip"));
        // Entry.Name drops the folder part, so c.txt would appear as "c.txt" had the sub folder
        // been packed; only a.txt may remain.
        var names = zip.Entries.Select(e => e.Name).ToList();
        Assert.Equal(new[] { "a.txt" }, names);
    }

    [Fact]
    public void RefusesUnknownStepsBadArgumentsDeprecatedStepsAndMissingSplitGrid()
    {
        // One script mixes an unknown step, a bad attribute type, a deprecated step, a grid step
        // without SplitGrid and an experimental step while the setting is off.
        string dir = Run($"""
            ImportOGR|features.geojson|*|*|NOREPROJ
            ImportFoo|x
            AddAttribute|*|Bogus;X|1
            ImportSHP
            CreateAGNGenBuild|building<>""|{Guid1}
            CreateTestPoint|5.001;52.001
            ExportBLN|*|never
            """);
        Assert.True(Logged("Failed to find processing step ImportFoo", EventLogLevel.Error));
        Assert.True(Logged("Bogus is not a valid attribute type", EventLogLevel.Error));
        Assert.True(Logged("Step ImportSHP is deprecated, please use step ImportOGR", EventLogLevel.Error));
        Assert.True(Logged("CreateAGNGenBuild should only be used after the SplitGrid step", EventLogLevel.Error));
        // experimental steps are unknown unless the setting is on
        Assert.True(Logged("Failed to find processing step CreateTestPoint", EventLogLevel.Error));
        // Though ImportOGR is valid and comes first, it never runs: the errors in later lines stop
        // the whole script.
        Assert.False(Logged("Read 7 features"));
        // Nothing named "never" is written, so ExportBLN did not run either.
        Assert.Empty(Directory.GetFiles(dir, "never*"));

        _log.Clear();
        // With experimental steps on, the same step is accepted and the rest of the script runs.
        Run("""
            CreateTestPoint|5.001;52.001
            ImportOGR|features.geojson|*|*|NOREPROJ
            """, experimental: true);
        Assert.True(Logged("Created test point at 5.001 52.001") && Logged("Read 7 features"));
    }

    [Fact]
    public void SubstitutesVariablesAndSkipsIfBlocks()
    {
        // Variables are defined with #@name@=value and replaced in later lines; an %if block runs
        // only when its comparison holds after substitution.
        Run("""
            #@file@=features.geojson
            #@mode@=trees
            ImportOGR|@file@|*|*|NOREPROJ
            %if(@mode@=trees)
            AddAttribute|natural="tree"|String;T|tree
            %ifend
            %if(@mode@=roads)
            AddAttribute|highway<>""|String;T|road
            %ifend
            """);
        Assert.True(Logged("Read 7 features"));
        Assert.True(Logged("Adding attribute T with value tree"));
        Assert.False(Logged("with value road"));
    }

    [Fact]
    public void CompletionOffersListedStepsAndArgumentValues()
    {
        // An empty script is written but not processed; the callback only keeps the processor for
        // the completion queries.
        SceneryProcessor processor = null;
        Run("", run: (p, f) => processor = p);
        // Completion for the first position of a line lists step names.
        var steps = processor.GenerateCompletionData("test.spc", null, ' ').Select(c => c.Text).ToList();
        Assert.Contains("ImportOGR", steps);
        Assert.DoesNotContain("ImportSHP", steps);   // deprecated
        Assert.DoesNotContain("ExportMap", steps);   // hidden
        Assert.DoesNotContain("CreateTestPoint", steps);
        // The tooltip begins with the step's argument signature, starting with the grid size.
        Assert.StartsWith("SplitGrid|size|lonmin;lonmax;latmin;latmax", processor.GetTooltipText("SplitGrid"));
        // An unknown step yields an empty tooltip rather than an error.
        Assert.Equal("", processor.GetTooltipText("ImportFoo"));
        // Argument indices are zero-based and exclude the step name, so 1 is the mode that follows
        // the filter.
        var modes = processor.GetAttribute("PolygonToPoint", 1).GenerateCompletionData("test.spc", null, ' ').Select(c => c.Text);
        Assert.Equal(new[] { "VERTEX", "CENTER", "INSIDE" }, modes);
        // the help names only the sample modes the argument takes (CENTER, AVERAGE, RADIUS)
        Assert.DoesNotContain("MODE", processor.GetTooltipText("AddCellAttributeSampleRaster"));
    }

    [Fact]
    public void BridgeMaterialsFollowTheSimulatorVersion()
    {
        // Builds a minimal simulator folder whose autogen materials define one material set under
        // Guid1 with the given friendly name.
        string Sim(string name)
        {
            string fs = Path.Combine(Path.GetTempPath(), "scenproc040", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(fs, "PropDefs"));
            Directory.CreateDirectory(Path.Combine(fs, "Autogen"));
            File.WriteAllText(Path.Combine(fs, "Autogen", "Materials.xml"), $"""
                <SimBase.Document Type="AutogenData" version="1,0"><Materials.Materials><Materials.MaterialSets>
                <Materials.MaterialSet id="{Guid1}" FriendlyName="{name}" /></Materials.MaterialSets></Materials.Materials></SimBase.Document>
                """);
            return fs;
        }
        // The three settings are saved so the finally block can put them back.
        var (version, fsx, p3d) = (FsUtilsSettingsWrapper.PreferredFsVersion, FsUtilsSettingsWrapper.FsxPath, FsUtilsSettingsWrapper.P3Dv4Path);
        (FsUtilsSettingsWrapper.PreferredFsVersion, FsUtilsSettingsWrapper.FsxPath, FsUtilsSettingsWrapper.P3Dv4Path) = (FsVersion.FSX, Sim("Stone"), Sim("Concrete"));
        try
        {
            SceneryProcessor processor = null;
            Run("", run: (p, f) => processor = p);
            // Index 7 is the second GUID argument of CreateXMLBridge, counting from the filter at
            // 0.
            var material = processor.GetAttribute("CreateXMLBridge", 7);
            Assert.Equal("Stone", material.GetTooltipText(Guid1));
            // switching the simulator in the editor refills the materials of the existing argument
            FsUtilsSettingsWrapper.PreferredFsVersion = FsVersion.Prepar3Dv4;
            // The reload event makes the argument already obtained above refill its materials from
            // the newly preferred simulator.
            EventDistributor.Instance.OnTriggerConfigurationReload(ConfigurationChange.FSVersionChanged);
            Assert.Equal("Concrete", material.GetTooltipText(Guid1));
        }
        finally
        {
            (FsUtilsSettingsWrapper.PreferredFsVersion, FsUtilsSettingsWrapper.FsxPath, FsUtilsSettingsWrapper.P3Dv4Path) = (version, fsx, p3d);
        }
    }

    [Fact]
    public void AttributeScanCollectsTheAttributesOfTheImportedFiles()
    {
        // The callback scans the script for attributes instead of processing it.
        Run("""
            ImportOGR|features.geojson|*|*|NOREPROJ
            AddAttribute|*|Integer;NEWATTR|1
            """, run: (p, f) => p.ScanAttributesFile(f, null, false));
        // The scan fills a singleton dictionary shared by the whole test run.
        var attributes = AttributeSummaryDictionary.Instance.Dictionary;
        Assert.Contains("building", attributes.Keys);
        Assert.Contains("lanes", attributes.Keys);
        // The type comes from the Integer prefix in AddAttribute's type;name argument.
        Assert.Equal(AttributeType.Integer, attributes["NEWATTR"].AttributeType);
        // Cleared so attributes found here don't show up in other tests.
        AttributeSummaryDictionary.Instance.Clear();
    }

    /// <summary>Points the writers and the export steps at the SDK tool stand-ins beside the tests.</summary>
    private static void UseSdkToolStandIns()
    {
        // The tool executables are looked up under "Tools" in the test binary folder.
        string tools = Path.Combine(AppContext.BaseDirectory, "Tools");
        // Reset first, so paths left by earlier tests do not carry over.
        ObjectWriterSettingsWrapper.Reset();
        ObjectWriterSettingsWrapper.WriteTextures = false;
        ObjectWriterSettingsWrapper.FSX_XtoMDLPath = Path.Combine(tools, "XtoMDL.exe");
        ObjectWriterSettingsWrapper.FSX_BGLCompPath = Path.Combine(tools, "BGLComp.exe");
        ObjectWriterSettingsWrapper.shp2vecPath = Path.Combine(tools, "shp2vec.exe");
        ObjectWriterSettingsWrapper.resamplePath = Path.Combine(tools, "resample.exe");
        ObjectWriterSettingsWrapper.Msfs2020FsPackageToolPath = Path.Combine(tools, "FSPackageTool.exe");
    }

    [Fact]
    public void ExportsObjectsToBglTscTerrainVectorsAndMsfsPackages()
    {
        UseSdkToolStandIns();
        string dir = Run($"""
            ImportOGR|features.geojson|*|*|NOREPROJ
            SplitGrid|AGN|*
            CreateXMLLibObj|natural="tree"|{Guid1}|0|0|0|1|NOSHADOW
            CreateXMLExcludeRectangle|landuse="forest"|EXCLUDE_ALL
            ExportBGL|FSX|objs|out|KEEPXML
            CreateAF2Object|natural="tree"|tree01|hdg
            CreateAF2Plant|natural="tree"|5;10|0|trees|oak
            ExportTSC|out|area
            CreateTVecRoad|highway="residential"|{Guid1}
            ExportTVecBGL|out|vec
            CreateMSFSExclude|landuse="forest"|EXCLUDE_ROAD
            ExportMSFS|MSFS2020|scene|proj|out|COMPILE_PACKAGE
            """);
        // The @ prefix allows the keyword out as a variable name.
        string @out = Path.Combine(dir, "out");
        Assert.True(File.Exists(Path.Combine(@out, "objs.bgl")));
        Assert.Contains("LibraryObject", File.ReadAllText(Path.Combine(@out, "objs.xml")));
        string tsc = File.ReadAllText(Path.Combine(@out, "area.tsc"));
        // The TSC file must refer to its cultivation file, and that file must hold the species.
        Assert.Contains("<[string8][cultivation][area_cultivation.toc]>", tsc);
        Assert.Contains("<[string8][geometry][tree01]>", tsc);
        Assert.Contains("<[string8][species][oak]>", File.ReadAllText(Path.Combine(@out, "area_cultivation.toc")));
        // The vector export runs the tool configured as shp2vec, which logs this line.
        Assert.True(Logged("stand-in shp2vec wrote"));
        Assert.True(File.Exists(Path.Combine(@out, "Packages", "proj", "layout.json")));
        Assert.NotEmpty(Directory.GetFiles(Path.Combine(@out, "PackageSources", "scene"), "*.xml"));
    }

    [Fact]
    public void ExportBglGivesCellsInOneQmidCellFilesOfTheirOwn()
    {
        UseSdkToolStandIns();
        // The grid cells here are smaller than in the AGN grid, so features can fall into
        // different cells; QMID9NAME names output files by QMID 9 cell.
        string dir = Run("""
            ImportOGR|features.geojson|*|*|NOREPROJ
            SplitGrid|0.005|*
            CreateXMLExcludeRectangle|building<>""|EXCLUDE_ALL
            ExportBGL|FSX|objs|out|KEEPXML;QMID9NAME
            """);
        // the house and the shed lie in two cells of one QMID 9 cell
        Assert.Equal(2, Directory.GetFiles(Path.Combine(dir, "out"), "objs*.bgl").Length);
    }

    [Fact]
    public void ExportsRastersThroughResample()
    {
        UseSdkToolStandIns();
        string dir = Run("""
            ImportGDAL|photo.tif|*|NOREPROJ|String;RTYPE|photo
            ImportGDAL|dem.tif|*|NOREPROJ|String;RTYPE|dem
            ImportOGR|features.geojson|*|*|NOREPROJ
            ExportResampleElevationBGL|RTYPE="dem"|NONE|out|elev
            ExportResampleSeasonBGL|landuse="forest"|3-5|6-8|9-11|12|1-2|NONE|out|season
            SplitGrid|AGN|*
            ExportResamplePhotorealBGL|pass.tf2|RTYPE="photo"|NONE|85|-1;-1;-1|-1;-1|-1;-1|DAY|*|out|photo
            """);
        // The file name is passed as the failure message so a failed assertion names the missing
        // file.
        foreach (string bgl in new[] { "elev.bgl", "season.bgl", "photo.bgl" })
            Assert.True(File.Exists(Path.Combine(dir, "out", bgl)), bgl);

        _log.Clear();
        // Left empty for the second run so the export step must report the missing path; later
        // tests set it again through the reset helper.
        ObjectWriterSettingsWrapper.resamplePath = "";
        Run("""
            ImportGDAL|dem.tif|*|NOREPROJ
            ExportResampleElevationBGL|*|NONE|out|elev
            """);
        Assert.True(Logged("Resample path not specified", EventLogLevel.Error));
    }

    [Fact]
    public void Builds3DBuildingsIntoBgl()
    {
        UseSdkToolStandIns();
        // KEEPXML and KEEPMDL keep the intermediate XML and model files, so each building's model
        // can be counted.
        string dir = Run("""
            ImportOGR|features.geojson|*|*|NOREPROJ
            SplitGrid|AGN|*
            Create3DBuilding|building<>""|height|0|GABLED|30|0|0|0|NONE|tex.bt2|walls|tex.bt2|walls
            ExportBGL|FSX|bld|out|KEEPXML;KEEPMDL
            """);
        Assert.True(Logged("Created 2 buildings"));
        // One ModelData entry per building in the kept XML.
        Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(File.ReadAllText(Path.Combine(dir, "out", "bld.xml")), "<ModelData ").Count);
        Assert.Equal(2, Directory.GetFiles(Path.Combine(dir, "out"), "bld_*.mdl").Length);

        // MergeScene joins the two buildings into one model with one placement
        dir = Run("""
            ImportOGR|features.geojson|*|*|NOREPROJ
            SplitGrid|AGN|*
            Create3DBuilding|building<>""|height|0|GABLED|30|0|0|0|NONE|tex.bt2|walls|tex.bt2|walls
            MergeScene
            ExportBGL|FSX|bld|out|KEEPMDL
            """);
        Assert.True(Logged("Merged 2 objects into scene, 0 objects skipped."));
        Assert.Single(Directory.GetFiles(Path.Combine(dir, "out"), "bld_*.mdl"));
    }

    [Fact]
    public void Create3DBuildingSkipsLinesItsFilterMatches()
    {
        // The filter also matches the roads, yet only the two buildings are created, so line
        // features are passed over.
        Run("""
            ImportOGR|features.geojson|*|*|NOREPROJ
            SplitGrid|AGN|*
            Create3DBuilding|building<>"" OR highway<>""|height|0|GABLED|30|0|0|0|NONE|tex.bt2|walls|tex.bt2|walls
            """);
        Assert.True(Logged("Created 2 buildings"));
    }

    [Fact]
    public void ReplacePolygonByBuildingRectanglesTagsARectangleThatNeedsNoSplit()
    {
        // Tags the rectangle that comes out with RECT, and the following AddAttribute confirms
        // that exactly one feature carries it.
        Run("""
            ImportOGR|features.geojson|*|*|NOREPROJ
            ReplacePolygonByBuildingRectangles|building="house"|0.8;1;1|1;1;1|String;RECT|yes
            AddAttribute|RECT="yes"|String;SEEN|1
            """);
        Assert.True(Logged("Created 1 building rectangles") && Logged("Added attribute to 1 features"));
    }

    [Fact]
    public void AutogenVegetationFallsBackOnlyForAnAttributeThatIsNoGuid()
    {
        // The forest gets a valid GUID in VEG while the trees and the house get the non-GUID text
        // "oak".
        Run($"""
            ImportOGR|features.geojson|*|*|NOREPROJ
            AddAttribute|landuse="forest"|String;VEG|87654321-4321-4321-4321-cba987654321
            AddAttribute|natural="tree" OR building="house"|String;VEG|oak
            SplitGrid|AGN|*
            CreateAGNRectVeg|landuse="forest" OR natural="tree"|{Guid1}|VEG
            CreateAGNPolyVeg|landuse="forest" OR building="house"|{Guid1}|VEG
            """);
        // the forest's own GUID is used; the trees and the house, whose VEG is no GUID, get the default
        Assert.True(Logged("Created 3 autogen objects") && Logged("Created 2 autogen objects"));
        // The rectangle step reverts for the two trees and the polygon step for the house alone.
        Assert.True(Logged("For 2 features reverted to default GUID instead of attribute", EventLogLevel.Warning));
        Assert.True(Logged("For 1 features reverted to default GUID instead of attribute", EventLogLevel.Warning));
    }

    [Fact]
    public void AutogenBuildingsTakeTheGuidOfTheirAttribute()
    {
        // The house gets a valid GUID in ROOF and the shed gets "oak".
        Run($"""
            ImportOGR|features.geojson|*|*|NOREPROJ
            AddAttribute|building="house"|String;ROOF|87654321-4321-4321-4321-cba987654321
            AddAttribute|building="shed"|String;ROOF|oak
            SplitGrid|AGN|*
            CreateAGNGenBuild|building="house"|{Guid1}|MAXRATIO=10|ROOF
            CreateAGNPolyBuild|building<>""|{Guid1}|0.1|ROOF
            """);
        // only the shed, whose ROOF is no GUID, gets the default
        Assert.True(Logged("Created 1 autogen objects") && Logged("Created 2 autogen objects"));
        // Exact and single: the house keeps its GUID in both steps, so only the shed falls back,
        // once.
        Assert.Single(_log, m => m.Message == "For 1 features reverted to default GUID instead of attribute");
    }
}
