/*
 * Reads small model files through the reader factory and checks the parts, vertices and triangles
 * of the single model each must yield, mostly a quad of four vertices and two triangles. Further
 * tests cover details of single readers: a glTF accessor without data, BGL reads that also write
 * MDL files, DSF placements, X-Plane alpha cutoff, X vertex colours and PBR materials, FS2004
 * visibility conditions, a file held open elsewhere, and how a broken file is reported. BGL tests
 * change process-wide reader settings and restore them afterwards.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.Object.Reader;
using Xunit;

namespace EvviRex.Tests;

public class ReaderTests
{
    /// <summary>
    /// Test files live in data/EvviRex.Object.Reader under the test output folder.
    /// </summary>
    private static readonly string Data = Path.Combine(AppContext.BaseDirectory, "data", "EvviRex.Object.Reader");

    /// <summary>
    /// Builds the reader for the given type from a factory created with two null arguments and
    /// reads one data file.
    /// </summary>
    private static Scenery Read(ObjectReaderType type, string file) =>
        new ObjectReaderFactory(null, null).CreateReader(type).Read(Path.Combine(Data, file));

    /// <summary>
    /// Parts, vertices and triangles of the scenery's single model.
    /// </summary>
    private static (int parts, int vertices, int triangles) Counts(Scenery scenery)
    {
        // Assert.Single fails unless the scenery holds exactly one model.
        var model = Assert.Single(scenery.ObjectModelList);
        var parts = model.ModelPartList;
        return (parts.Count, parts.Sum(p => p.NumberOfVertices), parts.Sum(p => p.NumberOfTriangles));
    }

    [Theory]
    [InlineData("quad.gltf")]
    [InlineData("quad.glb")]
    [InlineData("quad_meshopt.glb")]
    [InlineData("quad_msfs.gltf")]
    [InlineData("quad_noscene.gltf")]
    public void GlTfReadsTheQuad(string file)
    {
        Assert.Equal((1, 4, 2), Counts(Read(ObjectReaderType.glTf, file)));
    }

    /// <summary>An accessor without a buffer view holds zeros: the UVs are 0, 0 (V flipped to 1).</summary>
    [Fact]
    public void GlTfAccessorWithoutBufferViewReadsZeros()
    {
        var part = Assert.Single(Assert.Single(Read(ObjectReaderType.glTf, "quad_zerouv.gltf").ObjectModelList).ModelPartList);
        // The array interleaves u and v for each of the four vertices, giving eight values.
        Assert.Equal([0f, 1, 0, 1, 0, 1, 0, 1], part.TextureCoordinateArray);
    }

    [Theory]
    [InlineData(ObjectReaderType.Obj, "quad.obj", 6, 2)]
    [InlineData(ObjectReaderType.Obj, "quad_colors.obj", 6, 2)]
    [InlineData(ObjectReaderType.Ac3d, "quad.ac", 4, 2)]
    [InlineData(ObjectReaderType.XObj, "quad_xp.obj", 4, 2)]
    [InlineData(ObjectReaderType.Assimp, "quad.dae", 4, 2)]
    [InlineData(ObjectReaderType.X, "quad.x", 4, 2)]
    [InlineData(ObjectReaderType.X, "quad_nomateriallist.x", 4, 2)]
    [InlineData(ObjectReaderType.X, "quad_nonormals.x", 4, 2)]
    [InlineData(ObjectReaderType.Scasm, "quad.sca", 4, 2)]
    [InlineData(ObjectReaderType.Scasm, "quad_unfinished.sca", 4, 2)]
    [InlineData(ObjectReaderType.Mdl, "quad9.mdl", 4, 2)]
    [InlineData(ObjectReaderType.Mdl, "quad9_dict.mdl", 4, 2)]
    [InlineData(ObjectReaderType.Mdl, "quad7.mdl", 4, 2)]
    [InlineData(ObjectReaderType.Mdl, "quadx.mdl", 4, 2)]
    [InlineData(ObjectReaderType.Mdl, "quadx_pbr.mdl", 4, 2)]
    [InlineData(ObjectReaderType.Mdl, "quad_msfs.mdl", 4, 2)]
    [InlineData(ObjectReaderType.Mdl, "quad_msfs_nogxml.mdl", 4, 2)]
    [InlineData(ObjectReaderType.Bgl, "quad9.bgl", 4, 2)]
    [InlineData(ObjectReaderType.Bgl, "quadx.bgl", 4, 2)]
    [InlineData(ObjectReaderType.M3ds, "quad.3ds", 4, 2)]
    [InlineData(ObjectReaderType.Xml, "quad_bglcomp.xml", 4, 2)]
    [InlineData(ObjectReaderType.All, "msfs/quad.xml", 4, 2)]
    [InlineData(ObjectReaderType.ProjectXml, "project.xml", 4, 2)]
    [InlineData(ObjectReaderType.ProjectXml, "project_packages.xml", 4, 2)]
    [InlineData(ObjectReaderType.Mob, "quad.mob", 4, 2)]
    [InlineData(ObjectReaderType.Mob, "quad_unknownproperty.mob", 4, 2)]
    [InlineData(ObjectReaderType.All, "quad.mob", 4, 2)]
    [InlineData(ObjectReaderType.Fsc, "quad.fsp", 4, 2)]
    [InlineData(ObjectReaderType.Flt, "quad.flt", 4, 2)]
    [InlineData(ObjectReaderType.Flt, "quad_light.flt", 4, 2)]
    [InlineData(ObjectReaderType.Cfg, "aircraft/aircraft.cfg", 4, 2)]
    [InlineData(ObjectReaderType.All, "quad.3mf", 4, 2)]
    [InlineData(ObjectReaderType.All, "quad_nounit.3mf", 4, 2)]
    [InlineData(ObjectReaderType.Kml, "block.kml", 20, 10)]
    [InlineData(ObjectReaderType.Kml, "block_lines.kml", 20, 10)]
    [InlineData(ObjectReaderType.All, "block.kmz", 20, 10)]
    public void FormatsReadTheModel(ObjectReaderType type, string file, int vertices, int triangles)
    {
        Assert.Equal((1, vertices, triangles), Counts(Read(type, file)));
    }

    /// <summary>A mob file that another stream holds open for reading can still be checked.</summary>
    [Fact]
    public void MobCheckReadsAFileThatIsOpenElsewhere()
    {
        string file = Path.Combine(Data, "quad.mob");
        // The held stream lets others only read, so CanRead succeeds only if it opens the file
        // read-only while sharing read access.
        using var held = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);
        Assert.True(new ObjectReaderFactory(null, null).CreateReader(ObjectReaderType.Mob).CanRead(file));
    }

    // reads quadx.bgl from a folder of its own with SaveMDLFiles on, then puts the settings back
    private static void ReadBglSavingMdlFiles(bool import, Action<string> test)
    {
        // A folder of its own keeps the written MDL file apart from the data folder and from other
        // tests.
        string folder = Path.Combine(Path.GetTempPath(), "bglx-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        File.Copy(Path.Combine(Data, "quadx.bgl"), Path.Combine(folder, "quadx.bgl"));
        // The settings are static and process-wide, so their old values are kept and restored in
        // finally.
        bool save = ObjectReaderSettingsWrapper.SaveMDLFiles, wasImport = ObjectReaderSettingsWrapper.ImportWhileSaveMDLFiles;
        ObjectReaderSettingsWrapper.SaveMDLFiles = true;
        ObjectReaderSettingsWrapper.ImportWhileSaveMDLFiles = import;
        try
        {
            test(Path.Combine(folder, "quadx.bgl"));
        }
        finally
        {
            ObjectReaderSettingsWrapper.SaveMDLFiles = save;
            ObjectReaderSettingsWrapper.ImportWhileSaveMDLFiles = wasImport;
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void BglModelsSavedAsMdlFilesAreImportedToo()
    {
        ReadBglSavingMdlFiles(true, bgl =>
        {
            var scenery = new ObjectReaderFactory(null, null).CreateReader(ObjectReaderType.Bgl).Read(bgl);
            // Exactly one MDL file is written beside the BGL, and the model is still read.
            Assert.Single(Directory.GetFiles(Path.GetDirectoryName(bgl), "*.mdl"));
            Assert.Equal((1, 4, 2), Counts(scenery));
        });
    }

    [Fact]
    public void SavedMdlFileReplacesALongerOldOne()
    {
        ReadBglSavingMdlFiles(false, bgl =>
        {
            new ObjectReaderFactory(null, null).CreateReader(ObjectReaderType.Bgl).Read(bgl);
            string mdl = Assert.Single(Directory.GetFiles(Path.GetDirectoryName(bgl), "*.mdl"));
            byte[] saved = File.ReadAllBytes(mdl);
            // Pads the saved file with 64 zero bytes; reading again must rewrite it to the
            // original bytes, leaving no old tail behind.
            File.WriteAllBytes(mdl, saved.Concat(new byte[64]).ToArray());
            new ObjectReaderFactory(null, null).CreateReader(ObjectReaderType.Bgl).Read(bgl);
            Assert.Equal(saved, File.ReadAllBytes(mdl));
        });
    }

    [Fact]
    public void DsfPlacesItsObject()
    {
        var scenery = Read(ObjectReaderType.Dsf, "xp/a/b/quad.dsf");
        Assert.Equal((1, 4, 2), Counts(scenery));
        var placement = Assert.Single(scenery.PlacementList);
        Assert.Equal(scenery.ObjectModelList[0].Guid, placement.GUID);
        // The placement references the model and lies at 47.5, 8.5.
        Assert.Equal(47.5, placement.Latitude, 3);
        Assert.Equal(8.5, placement.Longitude, 3);
    }

    [Fact]
    public void XPlaneNoBlendCutoffIsScaledToTheAlphaTestRange()
    {
        var model = Assert.Single(Read(ObjectReaderType.XObj, "quad_xp_noblend.obj").ObjectModelList);
        // 127.5 is the midpoint of the 0 to 255 alpha-test range.
        Assert.Equal(127.5, Assert.Single(model.ModelPartList).Material.AlphaTestThreshold, 3);
    }

    [Fact]
    public void XStandardVertexColorsColourTheirVertices()
    {
        var scenery = Read(ObjectReaderType.X, "quad_colors.x");
        Assert.Equal((1, 4, 2), Counts(scenery));
        var colors = scenery.ObjectModelList[0].ModelPartList[0].ColorArray;
        // ColorArray holds four floats per vertex; at least one vertex must be pure red, 1, 0, 0.
        Assert.Contains(Enumerable.Range(0, colors.Length / 4), v => colors[4 * v] == 1 && colors[4 * v + 1] == 0 && colors[4 * v + 2] == 0);
    }

    [Fact]
    public void XTopLevelPbrMaterialIsFoundByName()
    {
        var scenery = Read(ObjectReaderType.X, "quad_pbr.x");
        Assert.Equal((1, 4, 2), Counts(scenery));
        Assert.True(scenery.ObjectModelList[0].ModelPartList[0].Material.IsPbrMaterial);
    }

    [Fact]
    public void Fs2004ConditionBecomesTheVisibilityOfThePartItGuards()
    {
        var model = Assert.Single(Read(ObjectReaderType.Mdl, "quad9_condition.mdl").ObjectModelList);
        var part = Assert.Single(model.ModelPartList);
        Assert.Equal(2, part.NumberOfTriangles);
        // The condition ends up on a node, while the guarded part keeps both triangles.
        Assert.Contains(model.NodeList, n => !string.IsNullOrEmpty(n.VisibilityCondition));
    }

    private class LogCollector : IReceiveEventLogMessages
    {
        public readonly List<EventLogMessage> Messages = [];
        public void OnEventLogMessages(List<EventLogMessage> logMessages) => Messages.AddRange(logMessages);
    }

    [Fact]
    public void BrokenFileIsReportedInTheEventLogAndGivesAnEmptyScenery()
    {
        var log = new LogCollector();
        EventDistributor.Instance.RegisterComponent(log);
        var reader = new ObjectReaderFactory(null, null).CreateAllReader();

        Scenery scenery = reader.ReadObject(Path.Combine(Data, "broken.x"));

        // Unregistered before the checks so the collector does not stay in the shared singleton.
        EventDistributor.Instance.UnRegisterComponent(log);
        Assert.Empty(scenery.ObjectModelList);
        // The All reader reports the failure as an error that names the file, and returns an empty
        // scenery instead of throwing.
        Assert.Contains(log.Messages, m => m.Level == EventLogLevel.Error && m.Message.Contains("broken.x") && m.Message.Contains("exceeds the available data"));
    }
}
