/*
 * Runs each exporter end to end on the 24-triangle box or a scenery placing it, and checks
 * triangles, placements, bounds or raw bytes read back. Each test gets its own temporary folder
 * and a freshly reset ObjectWriterSettingsWrapper with texture writing off and every tool path
 * pointing into Tools. Dispose deletes that folder and resets the EventDistributor. Because the
 * settings are static, the class belongs to the ObjectWriterSettings collection, and xUnit does
 * not run it in parallel with other classes in that collection. Rethrow turns any error the
 * writers report into a failed test.
 */
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Reader;
using EvviRex.Object.Writer;
using EvviRex.Texture.Object;
using EvviRex.Texture.Reader;
using Xunit;

namespace EvviRex.Tests;

/// <summary>
/// Each writer family writes a two-material box (24 triangles) or a scenery placing it; where a
/// reader exists the file is read back and the triangles or placements are counted. The SDK tools
/// are the stand-ins copied to the test folder's Tools.
/// </summary>
[Collection("ObjectWriterSettings")]
public class WriterTests : IDisposable
{
    /// <summary>
    /// The tools sit in a Tools folder beside the test binaries.
    /// </summary>
    private static readonly string Tools = Path.Combine(AppContext.BaseDirectory, "Tools");
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a folder of its own.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "writer" + Guid.NewGuid().ToString("N"));

    public WriterTests()
    {
        Directory.CreateDirectory(_folder);
        // Process ids repeat, and the KMZ reader extracts into this process's temp folder.
        Utils.TempFolder.Remove(string.Empty);
        // Reset comes before the assignments below, so settings changed by an earlier test do not
        // carry over.
        ObjectWriterSettingsWrapper.Reset();
        ObjectWriterSettingsWrapper.WriteTextures = false;
        ObjectWriterSettingsWrapper.FSX_XtoMDLPath = Path.Combine(Tools, "XtoMDL.exe");
        ObjectWriterSettingsWrapper.MakeMDLPath = Path.Combine(Tools, "MakeMDL.exe");
        ObjectWriterSettingsWrapper.FSX_BGLCompPath = Path.Combine(Tools, "BGLComp.exe");
        ObjectWriterSettingsWrapper.shp2vecPath = Path.Combine(Tools, "shp2vec.exe");
        ObjectWriterSettingsWrapper.Msfs2020FsPackageToolPath = Path.Combine(Tools, "FSPackageTool.exe");
    }

    public void Dispose()
    {
        Directory.Delete(_folder, true);
        // The All*Writer instances stay registered on the hub (they unregister when finalized).
        Interfaces.Events.EventDistributor.ResetInstance();
    }

    /// <summary>Export errors fail the test instead of going to the crash report.</summary>
    private class Rethrow : IErrorReporter
    {
        public void ReportError(Exception exception) => throw exception;
    }

    /// <summary>
    /// The cache and factory are static and shared by every test in the class.
    /// </summary>
    private static readonly TextureCache Cache = new(new AllTextureReader(), new DdsLoader(), new TextureSearcher());
    private static readonly ObjectWriterFactory Factory = new(new TextureSearcher(), Cache);

    private ObjectModel Box()
    {
        // Box(2, 4, 3) and Box(1, 1, 6) give 12 triangles each, 24 in all.
        var model = new ObjectModel(UpAxis.RightHandedZUp, 100) { Name = "box", FilePath = Path.Combine(_folder, "box.mcx") };
        model.GetPart(model.RootNode, new Material(1, 0, 0))!.AddTriangles(ObjectCreator.Box(2, 4, 3));
        // Only this second part has a diffuse texture.
        model.GetPart(model.RootNode, new Material(0, 1, 0) { DiffuseTexture = "wall.png" })!.AddTriangles(ObjectCreator.Box(1, 1, 6));
        return model;
    }

    private Scenery PlacedBox()
    {
        var model = Box();
        var scenery = new Scenery();
        scenery.AddItem(model);
        // The placement points at the model through its Guid.
        scenery.AddItem(new ObjectPlacement(52.1, 4.3, model.Guid) { Scale = 1 });
        return scenery;
    }

    /// <summary>
    /// A fresh reader is created for every read.
    /// </summary>
    private static Scenery Read(ObjectReaderType type, string file) =>
        new ObjectReaderFactory(null, null).CreateReader(type).Read(file);

    /// <summary>
    /// Counts the triangles of every part in every model read back.
    /// </summary>
    private static int Triangles(Scenery scenery) =>
        scenery.ObjectModelList.Sum(m => m.ModelPartList.Sum(p => p.NumberOfTriangles));

    [Theory]
    [InlineData(ShortFormat.GLTF, "box.gltf", ObjectReaderType.glTf)]
    [InlineData(ShortFormat.MSFS_2020_GLTF, "box.gltf", ObjectReaderType.glTf)]
    [InlineData(ShortFormat.X_X, "box.x", ObjectReaderType.X)]
    [InlineData(ShortFormat.OBJ, "box.obj", ObjectReaderType.Obj)]
    [InlineData(ShortFormat.DAE, "box.dae", ObjectReaderType.Assimp)]
    [InlineData(ShortFormat.FBX_ASCII, "box.fbx", ObjectReaderType.Assimp)]
    [InlineData(ShortFormat.AC3D, "box.ac", ObjectReaderType.Ac3d)]
    [InlineData(ShortFormat.M3DS, "box.3ds", ObjectReaderType.M3ds)]
    [InlineData(ShortFormat.FSC, "box.fsc", ObjectReaderType.Fsc)]
    [InlineData(ShortFormat.FLT, "box.flt", ObjectReaderType.Flt)]
    [InlineData(ShortFormat.MOB, "box.mob", ObjectReaderType.Mob)]
    public void ObjectWriterRoundTrip(ShortFormat format, string name, ObjectReaderType reader)
    {
        var file = Path.Combine(_folder, name);
        new AllObjectWriter(Factory, new Rethrow()).Write(Box(), file, format, false);
        // 12 triangles from each of the two materials.
        Assert.Equal(24, Triangles(Read(reader, file)));
    }

    /// <summary>A second UV set written to the program's own format reads back as that UV set.</summary>
    [Fact]
    public void MobKeepsTheSecondUvSet()
    {
        var model = new ObjectModel(UpAxis.RightHandedZUp, 100) { Name = "tri", FilePath = Path.Combine(_folder, "tri.mcx") };
        // Two floats for each of the triangle's three vertices.
        float[] uv2 = [0.25f, 0.5f, 0.75f, 0.5f, 0.5f, 1];
        model.GetPart(model.RootNode, new Material(1, 0, 0))!.SetGeometry([0, 1, 2], [0, 0, 0, 1, 0, 0, 0, 1, 0],
            [0, 0, 1, 0, 0, 1, 0, 0, 1], [0, 0, 1, 0, 0, 1], newTexCoords2: uv2);
        var file = Path.Combine(_folder, "tri.mob");
        new AllObjectWriter(Factory, new Rethrow()).Write(model, file, ShortFormat.MOB, false);
        var part = Read(ObjectReaderType.Mob, file).ObjectModelList.Single().ModelPartList.Single();
        Assert.Equal(uv2, part.TextureCoordinate2Array);
        // No weights were written, so none come back.
        Assert.Null(part.WeightArray);
    }

    /// <summary>With the default settings the program's own reader gets the box back where it stood.</summary>
    [Theory]
    [InlineData(ShortFormat.AC3D, "box.ac", ObjectReaderType.Ac3d)]
    [InlineData(ShortFormat.GLTF, "box.gltf", ObjectReaderType.glTf)]
    public void ExportReadsBackInTheSameOrientation(ShortFormat format, string name, ObjectReaderType reader)
    {
        var model = Box();
        // Traced bounds: width 2, depth 4 and heights 3 and 6 around (5, 10, 0) give x 4 to 6, y 8
        // to 12 and z 0 to 6.
        model.Move(5, 10, 0);   // off the origin, so that a half turn shows too
        var file = Path.Combine(_folder, name);
        new AllObjectWriter(Factory, new Rethrow()).Write(model, file, format, false);
        var box = Read(reader, file).ObjectModelList.Single().GetBoundingBox();
        // Rounding to 3 places absorbs float error from the conversions.
        Assert.Equal([4.0, 8, 0, 6, 12, 6], new[] { box.Min.X, box.Min.Y, box.Min.Z, box.Max.X, box.Max.Y, box.Max.Z }.Select(v => Math.Round(v, 3)));
    }

    [Theory]
    [InlineData(ShortFormat.XML_X, "box.xml", ObjectReaderType.Xml)]
    [InlineData(ShortFormat.SCA_GP, "box.sca", ObjectReaderType.Scasm)]
    [InlineData(ShortFormat.KML, "box.kml", ObjectReaderType.Kml)]
    [InlineData(ShortFormat.KMZ, "box.kmz", ObjectReaderType.Kmz)]
    [InlineData(ShortFormat.DSF, "box.dsf", ObjectReaderType.Dsf)]
    public void SceneryWriterRoundTrip(ShortFormat format, string name, ObjectReaderType reader)
    {
        var file = Path.Combine(_folder, name);
        new AllSceneryWriter(new SceneryWriterFactory(new TextureSearcher(), Cache), new Rethrow()).Write(PlacedBox(), file, format, false);
        // The DSF is written into a subfolder, so it is found by a search.
        if (format == ShortFormat.DSF)
            file = Directory.GetFiles(_folder, "*.dsf", SearchOption.AllDirectories).Single();
        // X-Plane writes one object per material, each placed.
        Assert.Equal(format == ShortFormat.DSF ? 2 : 1, Read(reader, file).PlacementList.Count);
        if (format == ShortFormat.DSF)
            Assert.Equal(12, Triangles(Read(ObjectReaderType.XObj, Path.Combine(_folder, "objects", "box_000.obj"))));
    }

    /// <summary>A placement on a 1/32 degree grid line, so on the top edge of the placements' box, is written.</summary>
    [Fact]
    public void DsfKeepsAPlacementOnAGridLine()
    {
        var scenery = PlacedBox();
        // 52.125 is 52 + 4/32 and 4.25 is 4 + 8/32, both on the grid.
        scenery.PlacementList[0].Latitude = 52.125;
        scenery.PlacementList[0].Longitude = 4.25;
        new AllSceneryWriter(new SceneryWriterFactory(new TextureSearcher(), Cache), new Rethrow()).Write(scenery, Path.Combine(_folder, "box.dsf"), ShortFormat.DSF, false);
        var file = Directory.GetFiles(_folder, "*.dsf", SearchOption.AllDirectories).Single();
        // One placement for each of the two materials.
        Assert.Equal(2, Read(ObjectReaderType.Dsf, file).PlacementList.Count);
    }

    /// <summary>A plain glTF has no platform mesh, so the parts after a platform keep their meshes.</summary>
    [Fact]
    public void GltfPartsAfterAPlatformKeepTheirMeshes()
    {
        var model = new ObjectModel(UpAxis.RightHandedZUp, 100) { Name = "box" };
        // The platform rides on a lift, so it stays ahead of the parts in the scene graph.
        var lift = new SceneGraphNode();
        // Moves the lift by 5 along its third axis over 10 time units.
        var animation = new Geometry.Animation { Name = "lift", Type = Geometry.AnimationType.Position, Length = 10 };
        animation.AddKey(new Geometry.AnimationKeyTranslation(0, 0, 0, 0));
        animation.AddKey(new Geometry.AnimationKeyTranslation(10, 0, 0, 5));
        lift.TransformItems.Add(animation);
        // The platform is a child of the animated lift.
        lift.AddChild(new AttachedPlatform(false) { Name = "deck", Width = 4, Length = 4 });
        model.RootNode.AddChild(lift);
        model.GetPart(model.RootNode, new Material(1, 0, 0))!.AddTriangles(ObjectCreator.Box(2, 4, 3));
        model.GetPart(model.RootNode, new Material(0, 1, 0))!.AddTriangles(ObjectCreator.Box(1, 1, 6));
        var file = Path.Combine(_folder, "box.gltf");
        new AllObjectWriter(Factory, new Rethrow()).Write(model, file, ShortFormat.GLTF, false);
        // The platform adds no triangles, and both boxes must still come through.
        Assert.Equal(24, Triangles(Read(ObjectReaderType.glTf, file)));
    }

    /// <summary>Exporting again with the kept .asm there already overwrites it.</summary>
    [Fact]
    public void Mdl9KeepsTheAsmOfASecondExport()
    {
        // KeepASMFile keeps box.asm after the compile.
        ObjectWriterSettingsWrapper.KeepASMFile = true;
        var writer = new AllObjectWriter(Factory, new Rethrow());
        writer.Write(Box(), Path.Combine(_folder, "box.mdl"), ShortFormat.MDL_9_SCENERY, false);
        // The second export finds box.asm from the first already in place.
        writer.Write(Box(), Path.Combine(_folder, "box.mdl"), ShortFormat.MDL_9_SCENERY, false);
        Assert.Contains("   include box_0.asm", File.ReadAllLines(Path.Combine(_folder, "box.asm")));
        // The temporary asm must not be left behind.
        Assert.False(File.Exists(Path.Combine(_folder, "_MCX_temp.asm")));
    }

    /// <summary>An empty LOD writes no object, so the WORLD's kid count leaves it out.</summary>
    [Fact]
    public void Ac3dCountsNoKidForAnEmptyLod()
    {
        var model = Box();
        // An empty LOD node next to the two material parts.
        model.RootNode.AddChild(new ModelPart { Lod = 5, EmptyLod = true });
        var file = Path.Combine(_folder, "box.ac");
        new AllObjectWriter(Factory, new Rethrow()).Write(model, file, ShortFormat.AC3D, false);
        // Only the two material parts count as kids.
        Assert.Equal("kids 2", File.ReadAllLines(file).First(l => l.StartsWith("kids")));
    }

    /// <summary>An empty LOD writes no object, so the main chunk's length leaves it out.</summary>
    [Fact]
    public void M3dsLengthLeavesOutAnEmptyLod()
    {
        var model = Box();
        model.RootNode.AddChild(new ModelPart { Lod = 5, EmptyLod = true });
        var file = Path.Combine(_folder, "box.3ds");
        new AllObjectWriter(Factory, new Rethrow()).Write(model, file, ShortFormat.M3DS, false);
        var bytes = File.ReadAllBytes(file);
        // The int32 after the 2-byte chunk id is the main chunk's length and must equal the file
        // size.
        Assert.Equal(bytes.Length, BitConverter.ToInt32(bytes, 2));
    }

    /// <summary>A part without a material is written with the default face settings.</summary>
    [Fact]
    public void FltWritesAPartWithoutMaterial()
    {
        var model = Box();
        // A third box of 12 triangles with no material, 36 in all.
        ObjectModel.GetPart(model.RootNode, null, 100)!.AddTriangles(ObjectCreator.Box(1, 1, 1));
        var file = Path.Combine(_folder, "box.flt");
        new AllObjectWriter(Factory, new Rethrow()).Write(model, file, ShortFormat.FLT, false);
        Assert.Equal(36, Triangles(Read(ObjectReaderType.Flt, file)));
    }

    [Theory]
    [InlineData(MultipleRepresentationPreference.PreferExternalModel, "box.ac", 12)]
    [InlineData(MultipleRepresentationPreference.PreferInternalModel, "box.ac", 1)]
    [InlineData(MultipleRepresentationPreference.SeparateFiles, "box_internal.ac", 1)]
    public void SingleModelFormatsTakeThePreferredRepresentation(MultipleRepresentationPreference preference, string name, int triangles)
    {
        ObjectWriterSettingsWrapper.MultipleRepresentationPreference = preference;
        var model = new ObjectModel(UpAxis.RightHandedZUp, 100) { Name = "box" };
        model.GetPart(model.RootNode, new Material(1, 0, 0))!.AddTriangles(ObjectCreator.Box(2, 4, 3));
        // The internal representation is a single tiny triangle, so counts tell the two apart: 12
        // for the outer box, 1 for the internal one.
        model.GetPart(model.RootNode, new Material(0, 0, 1), NodeRepresentation.Internal)!.AddTriangles([ObjectCreator.TinyTriangle()]);
        new AllObjectWriter(Factory, new Rethrow()).Write(model, Path.Combine(_folder, "box.ac"), ShortFormat.AC3D, false);
        // With SeparateFiles the internal model is read from box_internal.ac.
        Assert.Equal(triangles, Triangles(Read(ObjectReaderType.Ac3d, Path.Combine(_folder, name))));
    }

    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void AnimationsOfLockedModelsNeedTheLicence(bool disallowAnimationExport, bool animationWritten)
    {
        var model = Box();
        // true blocks animation export and false allows it.
        model.DisallowAnimationExport = disallowAnimationExport;
        var animation = new Geometry.Animation { Name = "lift", Type = Geometry.AnimationType.Position, Length = 10 };
        animation.AddKey(new Geometry.AnimationKeyTranslation(0, 0, 0, 0));
        animation.AddKey(new Geometry.AnimationKeyTranslation(10, 0, 0, 5));
        model.ModelPartList[0].TransformItems.Add(animation);
        var file = Path.Combine(_folder, "box.gltf");
        new AllObjectWriter(Factory, new Rethrow()).Write(model, file, ShortFormat.GLTF, false);
        // Checks whether the glTF text has an "animations" key.
        Assert.Equal(animationWritten, File.ReadAllText(file).Contains("\"animations\""));
    }

    [Fact]
    public void MissingCompilerWritesNothing()
    {
        // No compiler exists at this path.
        ObjectWriterSettingsWrapper.FSX_BGLCompPath = Path.Combine(_folder, "none.exe");
        new BglXWriter(Cache).Write(Path.Combine(_folder, "box.bgl"), PlacedBox(), ShortFormat.BGL_X);
        // Not even intermediate files remain in the folder.
        Assert.Empty(Directory.GetFiles(_folder));
    }

    [Theory]
    [InlineData(ShortFormat.BGL_9)]
    [InlineData(ShortFormat.BGL_X)]
    public void BglGoesThroughModelAndBglCompilers(ShortFormat format)
    {
        // Both formats compile with the same BGL compiler.
        ObjectWriterSettingsWrapper.FS2004_BGLCompPath = ObjectWriterSettingsWrapper.FSX_BGLCompPath;
        // Keeping these files lets the intermediates be checked below.
        ObjectWriterSettingsWrapper.KeepXML = ObjectWriterSettingsWrapper.KeepMDL = ObjectWriterSettingsWrapper.CreateTXTList = true;
        var scenery = PlacedBox();
        new BglXWriter(Cache).Write(Path.Combine(_folder, "box.bgl"), scenery, format);
        Assert.True(File.Exists(Path.Combine(_folder, "box.bgl")));
        // Bytes 8 to 11 follow the RIFF name and length, so they hold the form type.
        Assert.Equal(format == ShortFormat.BGL_X ? "MDLX" : "MDL9", File.ReadAllText(Path.Combine(_folder, "box_0.mdl")).Substring(8, 4));
        Assert.Single(Read(ObjectReaderType.Xml, Path.Combine(_folder, "box.xml")).PlacementList);
        // The txt list ends its line with the model name.
        Assert.EndsWith(" box", File.ReadAllText(Path.Combine(_folder, "box.txt")).Trim());
    }

    [Fact]
    public void GroundPolygonsFlattenAndPackagesGoThroughTheirTools()
    {
        ObjectWriterSettingsWrapper.KeepSCA = ObjectWriterSettingsWrapper.CompilePackage = true;
        var writer = new AllSceneryWriter(new SceneryWriterFactory(new TextureSearcher(), Cache), new Rethrow());
        writer.Write(PlacedBox(), Path.Combine(_folder, "gp.bgl"), ShortFormat.BGL_GP, false);
        Assert.True(File.Exists(Path.Combine(_folder, "gp.bgl")));
        // The kept SCASM source holds all 24 triangles.
        Assert.Equal(24, Triangles(Read(ObjectReaderType.Scasm, Path.Combine(_folder, "gp.sca"))));

        writer.Write(PlacedBox(), Path.Combine(_folder, "flat.bgl"), ShortFormat.BGL_FLATTEN, false);
        // The flatten output gets a leading underscore, and its shapefile does not remain.
        Assert.True(File.Exists(Path.Combine(_folder, "_flat.bgl")));
        Assert.False(File.Exists(Path.Combine(_folder, "FLX_flat.shp")));

        writer.Write(PlacedBox(), Path.Combine(_folder, "pack.xml"), ShortFormat.MSFS_2020_PACKAGE, false);
        // The package is built under Packages and its sources under PackageSources.
        Assert.True(File.Exists(Path.Combine(_folder, "Packages", "pack", "layout.json")));
        Assert.Equal(24, Triangles(Read(ObjectReaderType.ModelXml, Path.Combine(_folder, "PackageSources", "modellib", "box", "box.xml"))));
    }

    [Fact]
    public void ShapefileHasOneFlattenPolygonPerPlacement()
    {
        var shp = Path.Combine(_folder, "flat.shp");
        // Only the shapefile writer is used, without going through AllSceneryWriter.
        new ShpWriter().Write(shp, PlacedBox(), ShortFormat.SHP);
        // Record count of the .dbf header; polygon Z shapes in the .shp header.
        Assert.Equal(1, BitConverter.ToInt32(File.ReadAllBytes(Path.ChangeExtension(shp, ".dbf")), 4));
        // The int32 at offset 32 is the shape type.
        Assert.Equal(15, BitConverter.ToInt32(File.ReadAllBytes(shp), 32));
    }

    [Fact]
    public void MdlXTweaksTheKeptAsmAndCompilesItAgain()
    {
        // NoShadow is set together with KeepASMFile so the kept asm can be checked for the label
        // below.
        ObjectWriterSettingsWrapper.KeepASMFile = ObjectWriterSettingsWrapper.NoShadow = true;
        new AllObjectWriter(Factory, new Rethrow()).Write(Box(), Path.Combine(_folder, "box.mdl"), ShortFormat.MDL_X, false);
        Assert.Contains("shadow_riff_start_0 label BGLCODE", File.ReadAllLines(Path.Combine(_folder, "box.asm")));
        // The part's asm is kept next to the main asm.
        Assert.True(File.Exists(Path.Combine(_folder, "box_0.asm")));
        // No box.x is left in the folder.
        Assert.False(File.Exists(Path.Combine(_folder, "box.x")));
    }
}
