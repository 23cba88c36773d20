/*
 * Exercises the model operators, the batch converter and its settings file, the texture converter
 * and packer, the Kaiser resize, geometry processors, scene building and several file converters,
 * using a small generated model and data files under the test output folder. Each test gets its
 * own temporary folder, created by the constructor and deleted by Dispose, where PNG textures are
 * painted beside the helper model's file path. Tests that listen to EventDistributor.Instance, a
 * shared singleton, unregister their listener or reset the instance afterwards so later tests do
 * not see it.
 */
using System.Drawing;
using System.Drawing.Imaging;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Object.Processor;
using EvviRex.Object.Reader;
using EvviRex.Texture.Object;
using EvviRex.Texture.Reader;
using EvviRex.Texture.Writer;
using Xunit;
using Color = System.Drawing.Color;

namespace EvviRex.Tests;

public class ProcessorTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets a fresh folder name and no
    /// files are shared between tests.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "evvirex-proc-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// One cache shared by the factories and operators under test; assertions read written textures
    /// back through it by name and the model's file path.
    /// </summary>
    private readonly ITextureCache _cache = new TextureCache(new AllTextureReader(), new DdsLoader(), new TextureSearcher());

    public ProcessorTests() => Directory.CreateDirectory(_dir);

    /// <summary>
    /// Deletes the folder and everything the test wrote into it.
    /// </summary>
    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>
    /// Writes a square 32-bit ARGB PNG into the test folder and returns its full path; calling it
    /// again with the same name overwrites the file.
    /// </summary>
    private string Png(string name, int size, Color color)
    {
        using var bmp = new Bitmap(size, size, PixelFormat.Format32bppArgb);
        // Green grows by 8 per column modulo 256, so with green 100 and size 8 the columns hold
        // 100, 108, up to 156; red, blue and alpha stay constant, which is why later checks read
        // only red and blue.
        for (int y = 0; y < size; y++)
            for (int x = 0; x < size; x++)
                bmp.SetPixel(x, y, Color.FromArgb(color.A, color.R, (color.G + 8 * x) % 256, color.B));
        string path = Path.Combine(_dir, name);
        bmp.Save(path, ImageFormat.Png);
        return path;
    }

    /// <summary>
    /// A vertex at (x, y, z) carrying texture coordinate (u, v).
    /// </summary>
    private static Vertex V(double x, double y, double z, double u, double v) => new(x, y, z) { TexCoor = new Vector2D(u, v) };

    /// <summary>A Z-up model in _dir: a 10 x 10 floor (two triangles) and an upright wall triangle, textured wall.png.</summary>
    private ObjectModel Model(int lod = 100)
    {
        // The name "cube" is the base for the generated names the tests expect, such as cube_001,
        // cube_00.png and cube_0_clearcoat.png.
        var model = new ObjectModel(UpAxis.RightHandedZUp, lod) { Name = "cube", FilePath = Path.Combine(_dir, "cube.x") };
        // GetPart returns the part for this node and material; it is cast to MeshPart to add
        // triangles.
        var part = (MeshPart)model.GetPart(model.RootNode, new Material(1, 1, 1) { DiffuseTexture = "wall.png" });
        // The first two triangles lie at z = 0; the third stands in the x = 0 plane and reaches z
        // = 5, so it is the only non-ground triangle, giving the counts 2 and 1 in the filter
        // test.
        part.AddTriangles([
            new Triangle(V(0, 0, 0, 0, 0), V(10, 0, 0, 1, 0), V(10, 10, 0, 1, 1)),
            new Triangle(V(0, 0, 0, 0, 0), V(10, 10, 0, 1, 1), V(0, 10, 0, 0, 1)),
            new Triangle(V(0, 0, 0, 0, 0), V(0, 10, 5, 1, 1), V(0, 10, 0, 1, 0))]);
        return model;
    }

    /// <summary>
    /// Sums triangles over all parts when lod is null, otherwise only over parts whose Lod equals
    /// it.
    /// </summary>
    private static int Triangles(ObjectModel m, int? lod = null) =>
        m.ModelPartList.Where(p => lod == null || p.Lod == lod).Sum(p => p.NumberOfTriangles);

    /// <summary>
    /// Records the file path of the most recent image event, so a test can check which name
    /// GenerateObjectImage chose.
    /// </summary>
    private class ImageReceiver : IReceiveGenerateImage
    {
        public string File;
        public void OnGenerateImage(object obj, int width, int height, string filepath, TextureFormatWrite format, double rotateStep) => File = filepath;
    }

    /// <summary>
    /// Two models named cube are in the scenery; performing on the one added second yields the name
    /// with suffix 001, so the number comes from the model's index in the scenery passed to
    /// Perform.
    /// </summary>
    [Fact]
    public void GenerateObjectImageNumbersFileNamesInTheSceneryGivenToPerform()
    {
        var scenery = new Scenery();
        var second = Model();
        scenery.AddItem(Model());
        scenery.AddItem(second);
        var op = new GenerateObjectImage { OutputFolder = _dir, ImageName = ImageNameClass.Filename };
        string file = null;
        // The handler is attached to the operator's own event instead of going through
        // EventDistributor.
        op.GenerateImage += (obj, width, height, path, format, step) => file = path;

        op.Perform(second, scenery);

        Assert.Equal(Path.Combine(_dir, "cube_001"), file);
    }

    [Fact]
    public void BatchOperatorFactoryFindsEveryOperator()
    {
        // The third constructor argument is passed as null here and throughout this class.
        var operators = new BatchOperatorFactory(_cache, new AllTextureWriter(), null).GetAvailableOperators();
        // The theory below names 24 of these 26 descriptions.
        Assert.Equal(26, operators.Count);
        // Comparing the keys with their own ordinal sort checks that the dictionary enumerates
        // them in ordinal order.
        Assert.Equal(operators.Keys.OrderBy(k => k, StringComparer.Ordinal), operators.Keys);
    }

    [Theory]
    [InlineData("Add empty LOD")]
    [InlineData("Add placement")]
    [InlineData("Apply material template")]
    [InlineData("Assign new GUID")]
    [InlineData("Center object")]
    [InlineData("Create LOD (quadratic error)")]
    [InlineData("Create LOD (vertex clustering)")]
    [InlineData("Emissivity multiplication")]
    [InlineData("Fix animations")]
    [InlineData("Flat shade")]
    [InlineData("Generate object image")]
    [InlineData("Ground polygon converter")]
    [InlineData("Match textures")]
    [InlineData("Only keep highest LOD")]
    [InlineData("Override bounding box")]
    [InlineData("Remove UV2")]
    [InlineData("Remove vertex colors")]
    [InlineData("Rename object")]
    [InlineData("Rename textures")]
    [InlineData("Replace double sided materials by triangles")]
    [InlineData("Replace effect")]
    [InlineData("Scale object")]
    [InlineData("Smooth shade")]
    [InlineData("Update object placement")]
    public void EachBatchOperatorChangesTheModel(string description)
    {
        // Each case builds the operator from its description, gives it a model with one placement
        // at 52, 4, then the switches set the operator up and check its effect.
        var factory = new BatchOperatorFactory(_cache, new AllTextureWriter(), null);
        var op = factory.GetBatchOperator(factory.GetAvailableOperators()[description]);
        Png("wall.png", 8, Color.FromArgb(255, 200, 100, 50));
        var model = Model();
        var part = model.ModelPartList[0];
        var scenery = new Scenery();
        scenery.AddItem(model);
        // The placement references the model GUID, which AssignNewGuid must update and Center
        // object must move.
        var placement = new ObjectPlacement(52, 4, model.Guid);
        scenery.AddItem(placement);
        var oldGuid = model.Guid;
        var receiver = new ImageReceiver();
        // dynamic lets each case set operator-specific properties without a cast to its concrete
        // type.
        dynamic d = op;
        // Prepares a state the operator can change, for example smooth normals before FlatShade, a
        // second LOD before KeepHighestLod, UV2 or vertex colours before their removal.
        switch (op)
        {
            case AddPlacement: d.Latitude = 10.0; break;
            case AddEmptyLod: break;
            case OverrideBoundingBox: d.Scale = 2.0; break;
            case QuadraticLodBatch: d.TriangleTarget = 70; break;
            case VertexClusterLodBatch: d.GridSize = 20.0; break;
            case FlatShade: part.SmoothShade(); break;
            // The material's factor 1.5 times the intensity 2.0 gives the asserted 3.0; the extra
            // LOD 50 part shares the same material, and 3.0 rather than 6.0 shows the factor is
            // applied once per material, not once per part.
            case EmissivityMultiplication: part.Material.EmissiveTexture = "wall.png"; part.Material.EmissiveFactor = 1.5; d.EmissiveIntensityFactor = 2.0; ObjectModel.GetPart(model.RootNode, part.Material, 50); break;
            // A rotation with keys at frames 0 and 10; fixing at frame 10 must leave no node with
            // an animation.
            case AnimationFixer:
                var animation = new Animation { Type = AnimationType.Rotation };
                animation.AddKey(new AnimationKeyRotation(0, 0, 0, 0, 1));
                animation.AddKey(new AnimationKeyRotation(10, 0, 0, 1, 0));
                part.TransformItems.Add(animation);
                d.AnimationFrame = 10.0;
                break;
            // Left with its default naming, the operator names the image after the model GUID in
            // braces, as the matching assertion expects.
            case GenerateObjectImage: d.OutputFolder = _dir; EventDistributor.Instance.RegisterComponent(receiver); break;
            // A fresh empty scenery makes the generated models and placements the only ones
            // counted; a 5 m grid over the 10 m floor must produce more than one model.
            case GroundPolygonConverter: scenery = new Scenery(); d.Latitude = 52.0; d.Longitude = 4.0; d.DivideInGrid = true; d.GridSize = 5.0; break;
            // The library holds brick.png, a byte copy of wall.png, and a minimum match of -1 lets
            // any score be accepted, so the diffuse texture becomes brick.png.
            case TextureMatcher: Directory.CreateDirectory(Path.Combine(_dir, "lib")); File.Copy(Path.Combine(_dir, "wall.png"), Path.Combine(_dir, "lib", "brick.png")); d.TextureFolder = Path.Combine(_dir, "lib"); d.MinimumMatch = -1.0; break;
            // A clone at LOD 50 gives the model two LODs, so keeping the highest must drop one and
            // leave only 100.
            case KeepHighestLod: model.RootNode.AddChild(CopyPart(part, 50)); break;
            // Repaints wall.png with alpha 100 so the texture is no longer opaque before the
            // template is applied.
            case ApplyMaterialTemplate: Png("wall.png", 8, Color.FromArgb(100, 200, 100, 50)); break;
            case RemoveUv2: part.AddTextureCoordinate2(); break;
            case RemoveVertexColors: part.AddVertexColors(); break;
            case RenameObject: d.Name = "house"; d.RenameObjectMode = RenameObjectMode.Rename; break;
            case DoubleSidedToTriangles: part.Material.DoubleSided = true; break;
            case ReplaceEffect: model.RootNode.AddChild(new AttachedEffect { EffectName = "fx_smoke" }); d.FromEffect = "fx_smoke"; d.ToEffect = "fx_fire"; break;
            case ScaleModel: d.ScaleX = 2.0; break;
            case UpdateObjectPlacement: d.NoCrash = true; break;
        }

        // Unregistering straight after Perform keeps the receiver out of the shared singleton for
        // later tests.
        op.Perform(model, scenery);
        EventDistributor.Instance.UnRegisterComponent(receiver);

        // The box is taken after Perform, so the Center object and Scale cases see the changed
        // geometry.
        var box = model.GetBoundingBox(0, false);
        switch (op)
        {
            case AddEmptyLod: Assert.True(model.ContainsEmptyLod()); break;
            case AddPlacement: Assert.Contains(scenery.PlacementList, p => p.Latitude == 10 && p.GUID == model.Guid); break;
            case ApplyMaterialTemplate: Assert.Equal(98, part.Material.AlphaTestThreshold); Assert.True(part.Material.ZWriteAlpha); break;
            case AssignNewGuid: Assert.NotEqual(oldGuid, model.Guid); Assert.Equal(model.Guid, placement.GUID); break;
            // The model's box centre starts at x = 5; centring moves it to 0, and the placement
            // shifts north and east to keep the geometry where it was.
            case RefPointMover: Assert.Equal(0, box.Center.X, 6); Assert.True(placement.Latitude > 52 && placement.Longitude > 4); break;
            // The new LOD 40 must exist and hold between one and three triangles.
            case QuadraticLodBatch or VertexClusterLodBatch: Assert.Contains(40, model.GetLods()); Assert.InRange(Triangles(model, 40), 1, 3); break;
            case EmissivityMultiplication: Assert.Equal(3.0, part.Material.EmissiveFactor, 6); break;
            case AnimationFixer: Assert.DoesNotContain(model.NodeList, n => n.HasAnimation()); break;
            // For i from 0 to 8, triangle i / 3 and corner i % 3: each corner normal must equal
            // its face normal, so their dot product is 1.
            case FlatShade: Assert.All(Enumerable.Range(0, 9), i => Assert.Equal(1, part.GetTriangleNormal(i / 3).Dot(part.GetNormal(i / 3, i % 3)), 6)); break;
            // Three triangles give nine corners; smoothing must merge some of them into shared
            // vertices.
            case SmoothShade: Assert.True(part.NumberOfVertices < 9); break;
            case GenerateObjectImage: Assert.Equal(Path.Combine(_dir, "{" + model.Guid + "}"), receiver.File); break;
            // One model per placement, more than one of each, and every placement within 0.01
            // degree of latitude 52.
            case GroundPolygonConverter: Assert.Equal(scenery.ObjectModelList.Count, scenery.PlacementList.Count); Assert.True(scenery.ObjectModelList.Count > 1); Assert.All(scenery.PlacementList, p => Assert.InRange(p.Latitude, 51.99, 52.01)); break;
            case TextureMatcher: Assert.Equal("brick.png", part.Material.DiffuseTexture); break;
            case KeepHighestLod: Assert.Equal(new[] { 100 }, model.GetLods()); break;
            case OverrideBoundingBox: Assert.True(model.DoOverrideBoundingBox); Assert.Equal(20, model.OverrideBoundingBox.Size.X, 6); break;
            case RemoveUv2: Assert.False(part.HasTextureCoordinate2); break;
            case RemoveVertexColors: Assert.False(part.HasColor); break;
            case RenameObject: Assert.Equal("house", model.Name); break;
            // The renamed texture must also be readable through the cache next to the model file.
            case RenameTextures: Assert.Equal("cube_00.png", part.Material.DiffuseTexture); Assert.NotNull(_cache.GetTextureImage("cube_00.png", model.FilePath, "")); break;
            // Each of the three triangles gains a reversed copy, giving six, and the material
            // loses its double-sided flag.
            case DoubleSidedToTriangles: Assert.Equal(6, Triangles(model)); Assert.False(part.Material.DoubleSided); break;
            case ReplaceEffect: Assert.Equal("fx_fire", model.AttachedObjectList.OfType<AttachedEffect>().Single().EffectName); break;
            // ScaleX 2 stretches the 10 m floor to 20 m.
            case ScaleModel: Assert.Equal(20, box.Size.X, 6); break;
            case UpdateObjectPlacement: Assert.True(placement.NoCrash); break;
        }
    }

    /// <summary>
    /// The material is shared by the LOD 100 part with three triangles and a LOD 50 part with one;
    /// both parts must be doubled, to 6 and 2.
    /// </summary>
    [Fact]
    public void DoubleSidedToTrianglesFlipsEveryPartOfASharedMaterial()
    {
        var model = Model();
        var part = model.ModelPartList[0];
        part.Material.DoubleSided = true;
        var lower = ObjectModel.GetPart(model.RootNode, part.Material, 50);
        lower.AddTriangles([new Triangle(V(0, 0, 0, 0, 0), V(10, 0, 0, 1, 0), V(10, 10, 0, 1, 1))]);

        new DoubleSidedToTriangles().Perform(model, null);

        Assert.Equal((6, 2), (Triangles(model, 100), Triangles(model, 50)));
    }

    /// <summary>
    /// Clones a part and relabels the copy with another LOD.
    /// </summary>
    private static ModelPart CopyPart(ModelPart part, int lod)
    {
        var copy = (ModelPart)part.Clone();
        copy.Lod = lod;
        return copy;
    }

    /// <summary>
    /// Two 6 x 6 textures, a size that is not a power of two, and a second part with one roof
    /// triangle at z = 5 using roof.png.
    /// </summary>
    private ObjectModel TwoTextureModel()
    {
        Png("wall.png", 6, Color.FromArgb(255, 200, 100, 50));
        Png("roof.png", 6, Color.FromArgb(255, 20, 100, 150));
        var model = Model();
        var roof = (MeshPart)model.GetPart(model.RootNode, new Material(1, 1, 1) { DiffuseTexture = "roof.png" });
        roof.AddTriangles([new Triangle(V(0, 0, 5, 0, 0), V(10, 0, 5, 1, 0), V(10, 10, 5, 1, 1))]);
        return model;
    }

    [Fact]
    public void TextureConverterOperatorHasTheServiceResizeWriteAndRewireTextures()
    {
        // The service is never passed to the operator; GC.KeepAlive at the end keeps it reachable
        // until the checks are done.
        var service = new TextureConverterService(_cache, new AllTextureWriter());
        var model = TwoTextureModel();
        string output = Path.Combine(_dir, "out");
        Directory.CreateDirectory(output);
        var op = new TextureConverter { OutputPath = output, TextureFormat = TextureFormatWrite.BMP, RequireTextureSize = TextureSizeType.PowerOfTwo };

        op.Perform(model, null);

        // Both diffuse textures are renamed to BMP files.
        Assert.Equal(new[] { "roof.bmp", "wall.bmp" }, model.MaterialList.Select(m => m.DiffuseTexture).OrderBy(t => t));
        var written = new AllTextureReader().Read(Path.Combine(output, "wall.bmp"));
        // The 6-pixel texture must be resized to a square power of two, 4 or 8.
        Assert.True(written.Width is 4 or 8 && written.Width == written.Height);
        // Red and blue are constant in the painted texture, so they must survive the resize; green
        // varies by column and is not checked.
        written.GetPixel(1, 1, out byte r, out _, out byte b, out _);
        Assert.Equal((200, 50), (r, b));

        // Minimizing draw calls puts both textures on one sheet, shared by every part.
        model = TwoTextureModel();
        // The same operator is reused on a fresh model, now packing all textures onto one 128 x
        // 128 sheet.
        op.MinimizeAmountTextures = true;
        op.TextureSize = CommonTextureSize.size_128x128;
        op.Perform(model, null);
        Assert.Single(model.MaterialList.Select(m => m.DiffuseTexture).Distinct());
        Assert.True(File.Exists(Path.Combine(output, model.MaterialList[0].DiffuseTexture)));
        GC.KeepAlive(service);
    }

    [Fact]
    public void DrawcallMinimizerPacksAClearCoatMapWithItsDiffuseTexture()
    {
        var model = TwoTextureModel();
        Png("coat.png", 6, Color.FromArgb(255, 90, 90, 90));
        var wall = model.MaterialList.First(m => m.DiffuseTexture == "wall.png");
        wall.SetTexture(TextureType.ClearCoat, "coat.png");

        // Packs the model's textures under the base name cube as PNG onto a 128 x 128 sheet.
        new DrawcallMinimizer(model, _cache, null).MinimizeDrawcalls(_dir, "cube", false, TextureFormatWrite.PNG, new TextureSize(128, 128), true, 0, false, null, false);

        // After packing exactly one material carries the clear coat map, written under the sheet's
        // name.
        var coat = model.MaterialList.Single(m => m.HasTexture(TextureType.ClearCoat)).GetTexture(TextureType.ClearCoat);
        Assert.Equal("cube_0_clearcoat.png", coat);
        Assert.NotNull(_cache.GetTextureImage(coat, model.FilePath, ""));
    }

    [Fact]
    public void KaiserResizeKeepsFlatColourAndEdges()
    {
        var image = new TextureImage(8, 8, Color.FromArgb(255, 200, 100, 50));
        // Resizes a flat 8 x 8 image to 3 wide and 5 high with the Kaiser filter.
        var small = EvviRex.Texture.Transform.TextureResize.Resize(image, 3, 5, EvviRex.Texture.Transform.TextureResizeFilter.KaiserFilter);
        Assert.Equal((3, 5), (small.Width, small.Height));
        // For i from 0 to 14, GetPixel gets i / 3 from 0 to 4 and i % 3 from 0 to 2, so its first
        // argument runs over the 5 rows and the second over the 3 columns; every pixel must keep
        // the flat colour.
        Assert.All(Enumerable.Range(0, 15), i => { small.GetPixel(i / 3, i % 3, out byte r, out byte g, out byte b, out byte a); Assert.Equal((200, 100, 50, 255), (r, g, b, a)); });

        // Left half black, right half white, down to 2 x 2: the halves stay apart.
        var halves = new TextureImage(8, 8, Color.Black);
        // Columns 4 to 7 of every row become white, using the same row-then-column order.
        for (int row = 0; row < 8; row++)
            for (int col = 4; col < 8; col++)
                halves.SetPixel(row, col, 255, 255, 255, 255);
        var two = EvviRex.Texture.Transform.TextureResize.Resize(halves, 2, 2, EvviRex.Texture.Transform.TextureResizeFilter.KaiserFilter);
        two.GetPixel(0, 0, out byte left, out _, out _, out _);
        two.GetPixel(0, 1, out byte right, out _, out _, out _);
        // Each half must stay within 40 of its own extreme, so blending across the edge is
        // limited.
        Assert.True(left < 40 && right > 215, $"{left} {right}");
    }

    [Fact]
    public void MaterialConverterTurnsSpecularGlossIntoMsfsRoughness()
    {
        // Material profiles come from the test output folder.
        string folder = Path.Combine(AppContext.BaseDirectory, "material_profiles");
        Png("wall.png", 4, Color.FromArgb(255, 200, 100, 50));
        // The specular texture has alpha 60, which serves as the gloss value.
        Png("spec.png", 4, Color.FromArgb(60, 10, 10, 10));
        var model = Model();
        var material = model.MaterialList[0];
        material.SpecularTexture = "spec.png";

        new MaterialConverter(_cache, null, folder).Perform(model, new Scenery());

        Assert.True(material.IsPbrMaterial);
        Assert.Equal("", material.SpecularTexture);
        Assert.EndsWith(".png", material.MetallicSmoothAoTexture);
        var packed = _cache.GetTextureImage(material.MetallicSmoothAoTexture, model.FilePath, "");
        packed.GetPixel(0, 0, out byte ao, out byte rough, out byte metal, out _);
        // The packed pixel holds ambient occlusion 255 in red, roughness 255 - 60 = 195 in green
        // and metal 0 in blue.
        Assert.Equal((255, 255 - 60, 0), (ao, rough, metal));
    }

    [Fact]
    public void ProjectionCorrectionBendsFlatGeometryOverTheEarthAndBack()
    {
        // A triangle 4 km long on the x axis and 20 m wide, placed at 52, 4.
        var model = new ObjectModel(UpAxis.RightHandedZUp, 100) { Name = "runway" };
        ((MeshPart)model.GetPart(model.RootNode, new Material(1, 1, 1))).AddTriangles([
            new Triangle(V(-2000, -10, 0, 0, 0), V(2000, -10, 0, 1, 0), V(2000, 10, 0, 1, 1))]);
        var scenery = new Scenery();
        scenery.AddItem(model);
        scenery.AddItem(new ObjectPlacement(52, 4, model.Guid));
        var correction = new ProjectionCorrection();

        correction.ApplyCorrection(scenery, ProjectionCorrectionMode.FlatToRound, ProjectionCorrectionModeAttachedObject.None);
        var box = model.GetBoundingBox(0, false);
        // With d = 2000 m and R about 6371 km, d^2 / 2R is about 0.31 m, inside the asserted
        // range.
        Assert.InRange(box.Min.Z, -0.4, -0.2);   // 2 km from the origin the earth falls away by about d^2 / 2R
        // The applied mode is tagged on the model so the reverse correction can be checked against
        // it.
        Assert.Equal(ProjectionCorrectionMode.FlatToRound, ProjectionCorrection.GetObjectGeometryModeTag(model));

        correction.ApplyCorrection(scenery, ProjectionCorrectionMode.RoundToFlat, ProjectionCorrectionModeAttachedObject.None);
        // Flattening again returns the low end to within 1 cm of z = 0.
        Assert.InRange(model.GetBoundingBox(0, false).Min.Z, -0.01, 0.01);
    }

    [Fact]
    public void MergeSliceFilterAndGridSplitTheGeometry()
    {
        var model = Model();
        // The second model is moved 20 m along x, so the merged box runs from 0 to 30 with 3 + 3
        // triangles.
        ObjectMerger.MergeObjects(model, Model(), offset: new Vector3D(20, 0, 0));
        Assert.Equal(6, Triangles(model));
        Assert.Equal(30, model.GetBoundingBox(0, false).Size.X, 6);

        model = Model();
        // Scaling by 20 makes the model 200 m across, so slicing at 50 must cut triangles without
        // changing the extent.
        model.Scale(20);
        new ObjectSlicer(model).Slice(50);
        Assert.True(Triangles(model) > 3);
        Assert.Equal(200, model.GetBoundingBox(0, false).Size.X, 6);

        model = Model();
        // Keeping only ground polygons leaves the two floor triangles at z = 0, so the height is
        // 0.
        new ObjectFilter(model).FilterNonGroundPolygons();
        Assert.Equal(2, Triangles(model));
        Assert.Equal(0, model.GetBoundingBox(0, false).Size.Z, 6);

        model = Model();
        // Keeping only non-ground polygons leaves the upright wall triangle.
        new ObjectFilter(model).FilterGroundPolygons();
        Assert.Equal(1, Triangles(model));

        // With 4 m cells the triangles are spread over several cells but not cut, since the cell
        // counts sum to the model's three.
        var cells = new ObjectGridFilter(Model()).GridFilterObject(4);
        Assert.Equal(3, cells.Sum(c => Triangles(c)));
        Assert.True(cells.Count(c => Triangles(c) > 0) > 1);
    }

    [Fact]
    public void FootprintAndPlatformsComeFromTheUpwardFaces()
    {
        var model = Model();
        // The footprint keeps the two upward floor triangles and leaves the source model
        // unchanged.
        var footprint = new FootprintGenerator().GenerateFootprintObject(model, 1.0);
        Assert.Equal(2, Triangles(footprint));
        Assert.Equal(3, Triangles(model));

        // One four-corner polygon in geographic coordinates; 10 m is about 0.00009 degree of
        // latitude, so every corner lies between 52 and 52.001.
        var polygons = new FootprintGenerator().GenerateFootprintPolygons(model, new ObjectPlacement(52, 4, model.Guid));
        var polygon = Assert.Single(polygons);
        Assert.Equal(4, polygon.NumberOfVertices);
        Assert.All(polygon.Vertices, v => Assert.InRange(v.Y, 52, 52.001));

        // The two floor triangles become one platform.
        new PlatformGenerator(model).CreatePlatforms(0.9, false, null);
        var platform = Assert.Single(model.AttachedObjectList.OfType<AttachedPlatform>());
        Assert.Equal(2, platform.TriangleList.Count);
    }

    [Fact]
    public void SceneBuilderPlacesEveryPlacedModelInOneObject()
    {
        var model = Model();
        var scenery = new Scenery();
        scenery.AddItem(model);
        scenery.AddItem(new ObjectPlacement(52, 4, model.Guid));
        scenery.AddItem(new ObjectPlacement(52.001, 4, model.Guid));
        // This placement references a GUID no model has, so it is counted as missing.
        scenery.AddItem(new ObjectPlacement(52, 4, Guid.NewGuid()));
        var builder = new SceneBuilder(null);
        builder.AddScenery(scenery);

        var combined = builder.GenerateScene();

        Assert.Equal((2, 1), (builder.PlacedObjects(), builder.MissingObjects()));
        Assert.Equal(6, Triangles(combined.ActiveObjectModel));
        // The midpoint of the two placed latitudes, 52 and 52.001.
        Assert.Equal(52.0005, combined.ActiveObjectPlacement.Latitude, 6);
        Assert.InRange(combined.ActiveObjectModel.GetBoundingBox(0, false).Size.Y, 120, 122);   // 0.001 degree of latitude and the 10 m model
    }

    [Fact]
    public void Xml2SurfaceTypeWritesAnAreaPerApron()
    {
        // One apron, a square 0.001 degree on each side with its south-west corner at 52, 4.
        string xml = Path.Combine(_dir, "apron.xml"), sca = Path.Combine(_dir, "apron.sca");
        File.WriteAllText(xml, "<FSData><Airport><Aprons><Apron>" +
            "<Vertex lon=\"4.0\" lat=\"52.0\"/><Vertex lon=\"4.001\" lat=\"52.0\"/><Vertex lon=\"4.001\" lat=\"52.001\"/><Vertex lon=\"4.0\" lat=\"52.001\"/>" +
            "</Apron></Aprons></Airport></FSData>");

        Xml2SurfaceTypeConverter.ConvertXml2Sca(xml, sca);

        var lines = File.ReadAllLines(sca);
        // The header holds the largest and smallest latitude, then the smallest and largest
        // longitude.
        Assert.StartsWith("Header( 1 52.001 52 4 4.001 )", lines[0]);
        Assert.Single(lines, l => l.StartsWith("Area( 5 52.0005 4.0005"));
        Assert.Equal(2, lines.Count(l => l.StartsWith("SenseBorder(")));
        // Half of 0.001 degree of longitude at 52 degrees is about 34.3 m and half of 0.001 degree
        // of latitude about 55.6 m, giving -343 and -556.
        Assert.Contains("-343 -556", lines);   // a corner in decimetres from the apron centre
    }

    [Fact]
    public void Xml2SurfaceTypeReadsAndWritesDotDecimalsUnderACommaCulture()
    {
        string xml = Path.Combine(_dir, "apron.xml"), sca = Path.Combine(_dir, "apron.sca");
        File.WriteAllText(xml, "<FSData><Airport><Aprons><Apron>" +
            "<Vertex lon=\"4.0\" lat=\"52.0\"/><Vertex lon=\"4.001\" lat=\"52.0\"/><Vertex lon=\"4.001\" lat=\"52.001\"/>" +
            "</Apron></Aprons></Airport></FSData>");
        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        // The German culture writes decimals with a comma, so the converter must parse and write
        // the dot form regardless of the thread culture.
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            Xml2SurfaceTypeConverter.ConvertXml2Sca(xml, sca);
        }
        finally
        {
            // The thread culture is restored even when the conversion throws.
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }

        Assert.StartsWith("Header( 1 52.001 52 4 4.001 )", File.ReadAllLines(sca)[0]);
    }

    [Fact]
    public void ObjectProcessorFactoryBuildsEveryProcessorType()
    {
        var factory = new ObjectProcessorFactory(_cache);
        // Every enum value must give a processor; an undefined value must throw
        // NotSupportedException.
        foreach (ObjectProcessorType type in Enum.GetValues(typeof(ObjectProcessorType)))
            Assert.NotNull(factory.CreateObjectProcessor(type));
        Assert.Throws<NotSupportedException>(() => factory.CreateObjectProcessor((ObjectProcessorType)99));

        // Every reader asks the factory for its post-processors and so can be built with it.
        var readers = new ObjectReaderFactory(factory, _cache);
        // A reader type the factory cannot build must fail with a NotSupportedException whose
        // message starts with Reader type.
        foreach (ObjectReaderType type in Enum.GetValues(typeof(ObjectReaderType)))
        {
            try { Assert.NotNull(readers.CreateReader(type)); }
            catch (NotSupportedException e) { Assert.StartsWith("Reader type", e.Message); }
        }
        // The All reader picks the reader for scene.xml; the scenery holds a single model of two
        // triangles.
        var scenery = (Scenery)readers.CreateAllReader().ReadObject(Path.Combine(AppContext.BaseDirectory, "data", "EvviRex.Object.Processor", "scene.xml"));
        Assert.Equal(2, Triangles(Assert.Single(scenery.ObjectModelList)));
    }

    /// <summary>
    /// Records each export request as file name and model name and answers it at once with
    /// ExportFinished; Done is set when the BatchConverter sends a Clear change, marking the end of
    /// the batch.
    /// </summary>
    private class Exporter : IReceiveExportObject, ITransmitExportFinished, IReceiveObjectChanged
    {
        public readonly List<string> Exported = [];
        public readonly System.Threading.ManualResetEventSlim Done = new();
        public event ExportFinished ExportFinished;
        public void OnExportObject(ExporterParametersObject parameters)
        {
            Exported.Add(Path.GetFileName(parameters.FileName) + ":" + ((ObjectModel)parameters.Object).Name);
            ExportFinished?.Invoke();
        }
        public void OnObjectChanged(ObjectChangeLevel level, dynamic obj, object sender, string description)
        {
            if (level == ObjectChangeLevel.Clear && sender is BatchConverter) Done.Set();
        }
    }

    [Fact]
    public void BatchConverterRunsOperatorsAndExportsEachFileThenSavesItsSettings()
    {
        // The readers' All reader answers the imports, as in the program; a file it cannot read is skipped.
        EventDistributor.ResetInstance();
        // Copies the scenery and the model file it uses into the test folder; b.xml is a second
        // copy of the scenery.
        foreach (string file in new[] { "scene.xml", "quad9.mdl" })
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "EvviRex.Object.Processor", file), Path.Combine(_dir, file));
        File.Copy(Path.Combine(_dir, "scene.xml"), Path.Combine(_dir, "b.xml"));
        // The reader is never called directly; GC.KeepAlive at the end keeps it reachable while
        // the batch runs.
        var reader = new ObjectReaderFactory(null, _cache).CreateAllReader();
        var exporter = new Exporter();
        var batch = new BatchConverter(_cache) { OutputFolder = _dir, OutputMode = BatchOutputMode.Objects, ExporterExtension = ".bgl", Format = ShortFormat.BGL, SaveLog = true };
        // missing.x does not exist, so only the two sceneries are expected to export.
        batch.AddFiles([Path.Combine(_dir, "scene.xml"), Path.Combine(_dir, "missing.x"), Path.Combine(_dir, "b.xml")]);
        // The operator's Name is "pre_", and every exported model name must start with it.
        batch.AddOperator(new RenameObject { Name = "pre_" });
        EventDistributor.Instance.RegisterComponent(exporter);
        try
        {
            batch.Process();
            // Processing finishes asynchronously; the test waits up to 20 seconds for the Clear
            // signal.
            Assert.True(exporter.Done.Wait(20000));
        }
        finally
        {
            // Resetting the singleton drops the exporter and anything the batch registered.
            EventDistributor.ResetInstance();
        }

        Assert.Equal(new[] { "quad9.bgl", "quad9.bgl" }, exporter.Exported.Select(e => e.Split(':')[0]));   // named after the model file
        Assert.All(exporter.Exported, e => Assert.StartsWith("pre_", e.Split(':')[1]));
        // The file list is emptied once processing ends.
        Assert.Empty(batch.Files);
        Assert.True(File.Exists(Path.Combine(_dir, "batch_convert.log")));
        GC.KeepAlive(reader);

        var factory = new BatchOperatorFactory(_cache, new AllTextureWriter(), null);
        string mbc = Path.Combine(_dir, "settings.mbc");
        // Saves the batch settings and loads them into a new converter, which must get the output
        // mode, format, folder and the single rename operator back.
        new BatchConverterXmlSerializer(factory).Save(batch, mbc);
        var loaded = new BatchConverter(_cache);
        // The new converter is taken out of the event distributor so it takes no part in events
        // while loading.
        EventDistributor.Instance.UnRegisterComponent(loaded);
        new BatchConverterXmlSerializer(factory).Load(mbc, loaded);
        Assert.Equal((BatchOutputMode.Objects, ShortFormat.BGL, _dir), (loaded.OutputMode, loaded.Format, loaded.OutputFolder));
        Assert.Equal("pre_", ((RenameObject)Assert.Single(loaded.Operators)).Name);
        // An unknown element inserted before SaveLog must make Load throw NotSupportedException.
        File.WriteAllText(mbc, File.ReadAllText(mbc).Replace("<SaveLog>", "<Unknown>x</Unknown><SaveLog>"));
        Assert.Throws<NotSupportedException>(() => new BatchConverterXmlSerializer(factory).Load(mbc, loaded));
    }

    [Fact]
    public void OperatorsSkipWhatIsAlreadyDoneOrUnknown()
    {
        var model = Model();
        var scenery = new Scenery();
        // A second AddEmptyLod, even with another LOD number, must not add a second empty LOD
        // part.
        new AddEmptyLod().Perform(model, scenery);
        new AddEmptyLod { LOD = 7 }.Perform(model, scenery);
        Assert.Single(model.ModelPartList, p => p.EmptyLod);

        var material = model.MaterialList[0];
        var before = material.AlphaTestThreshold;
        // An unknown template and a filter that matches no diffuse texture both leave the
        // material's threshold unchanged.
        new ApplyMaterialTemplate(_cache, _dir) { SelectedTemplate = "no such template" }.Perform(model, scenery);
        new ApplyMaterialTemplate(_cache, _dir) { Filter = "other.png", FilterOn = MaterialFilterOn.DiffuseTexture, FilterMode = MaterialFilterMode.Equals }.Perform(model, scenery);
        Assert.Equal(before, material.AlphaTestThreshold);

        // LOD 100 must survive keeping the highest LOD.
        new KeepHighestLod().Perform(model, scenery);
        Assert.Contains(100, model.GetLods());
    }

    [Fact]
    public void Placement2ShpWritesAPointPerPlacementOfTheSceneryFolder()
    {
        string shp = Path.Combine(_dir, "places.shp");
        new EvviRex.ObjectConverter.Placement2ShpConverter(new ObjectReaderFactory(null, null))
            .ConvertPlacement2SHP(Path.Combine(AppContext.BaseDirectory, "data", "EvviRex.ObjectConverter", "scenery"), shp, Path.Combine(_dir, "lib1"), Path.Combine(_dir, "lib2"));

        var shape = File.ReadAllBytes(shp);
        // Shapefile layout: a 100-byte header, then point records of 28 bytes each, an 8-byte
        // record header, a 4-byte shape type and two 8-byte coordinates.
        Assert.Equal(100 + 2 * 28, shape.Length);   // header and two point records
        // X is at offset 12 of the second record, so that point's longitude is 8.002 and its
        // latitude, at offset 20, 47.001.
        Assert.Equal(8.002, BitConverter.ToDouble(shape, 100 + 28 + 12), 5);
        Assert.Equal(47.001, BitConverter.ToDouble(shape, 100 + 28 + 20), 5);
        string dbf = File.ReadAllText(Path.ChangeExtension(shp, ".dbf"));
        // The attribute table holds the placed model GUID.
        Assert.Contains("11111111-2222-3333-4444-555555555555", dbf);
        Assert.True(File.Exists(Path.ChangeExtension(shp, ".prj")));
    }

    [Fact]
    public void Sca2XmlTakesTwoModelFilesOfTheSameModelName()
    {
        string mdl = Directory.CreateDirectory(Path.Combine(_dir, "mdl")).FullName, xml = Path.Combine(_dir, "places.xml");
        // Two model files with the same content, and so the same model name.
        File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "EvviRex.Object.Reader", "quadx.mdl"), Path.Combine(mdl, "quadx.mdl"));
        File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "EvviRex.Object.Reader", "quadx.mdl"), Path.Combine(mdl, "quadx_copy.mdl"));

        Sca2XmlConverter.ConvertSCA2XML(Path.Combine(AppContext.BaseDirectory, "data", "EvviRex.ModelConverterX.UI", "sca", "places.sca"), xml, mdl, _dir, new ObjectReaderFactory(null, null));

        // Both files yield a LibraryObject entry in the written XML.
        Assert.Equal(2, System.Xml.Linq.XDocument.Load(xml).Descendants("LibraryObject").Count());
    }

    [Fact]
    public void SceneBuilderReadsPlacementsAndModelsThroughTheReaders()
    {
        var builder = new SceneBuilder(new ObjectReaderFactory(null, null).CreateAllReader());
        builder.AddBglFile(Path.Combine(AppContext.BaseDirectory, "data", "EvviRex.Object.Processor", "scene.xml"));

        // Only the highest LOD is kept, so the two placed quads give four triangles, and the
        // combined placement lies between the two at 47.00025.
        var combined = builder.GenerateScene(onlyHighestLod: true);

        Assert.Equal((2, 0), (builder.PlacedObjects(), builder.MissingObjects()));
        Assert.Equal(4, Triangles(combined.ActiveObjectModel));
        Assert.Equal(47.00025, combined.ActiveObjectPlacement.Latitude, 6);
    }
}
