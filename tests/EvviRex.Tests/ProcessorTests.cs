using System.Drawing;
using System.Drawing.Imaging;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Texture.Object;
using EvviRex.Texture.Reader;
using EvviRex.Texture.Writer;
using Xunit;
using Color = System.Drawing.Color;

namespace EvviRex.Tests;

public class ProcessorTests : IDisposable
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "evvirex-proc-" + Guid.NewGuid().ToString("N"));
    private readonly ITextureCache _cache = new TextureCache(new AllTextureReader(), new DdsLoader(), new TextureSearcher());

    public ProcessorTests() => Directory.CreateDirectory(_dir);

    public void Dispose() => Directory.Delete(_dir, true);

    private string Png(string name, int size, Color color)
    {
        using var bmp = new Bitmap(size, size, PixelFormat.Format32bppArgb);
        for (int y = 0; y < size; y++)
            for (int x = 0; x < size; x++)
                bmp.SetPixel(x, y, Color.FromArgb(color.A, color.R, (color.G + 8 * x) % 256, color.B));
        string path = Path.Combine(_dir, name);
        bmp.Save(path, ImageFormat.Png);
        return path;
    }

    private static Vertex V(double x, double y, double z, double u, double v) => new(x, y, z) { TexCoor = new Vector2D(u, v) };

    /// <summary>A Z-up model in _dir: a 10 x 10 floor (two triangles) and an upright wall triangle, textured wall.png.</summary>
    private ObjectModel Model(int lod = 100)
    {
        var model = new ObjectModel(UpAxis.RightHandedZUp, lod) { Name = "cube", FilePath = Path.Combine(_dir, "cube.x") };
        var part = (MeshPart)model.GetPart(model.RootNode, new Material(1, 1, 1) { DiffuseTexture = "wall.png" });
        part.AddTriangles([
            new Triangle(V(0, 0, 0, 0, 0), V(10, 0, 0, 1, 0), V(10, 10, 0, 1, 1)),
            new Triangle(V(0, 0, 0, 0, 0), V(10, 10, 0, 1, 1), V(0, 10, 0, 0, 1)),
            new Triangle(V(0, 0, 0, 0, 0), V(0, 10, 5, 1, 1), V(0, 10, 0, 1, 0))]);
        return model;
    }

    private static int Triangles(ObjectModel m, int? lod = null) =>
        m.ModelPartList.Where(p => lod == null || p.Lod == lod).Sum(p => p.NumberOfTriangles);

    private class ImageReceiver : IReceiveGenerateImage
    {
        public string File;
        public void OnGenerateImage(object obj, int width, int height, string filepath, TextureFormatWrite format, double rotateStep) => File = filepath;
    }

    [Fact]
    public void BatchOperatorFactoryFindsEveryOperator()
    {
        var operators = new BatchOperatorFactory(_cache, new AllTextureWriter(), null).GetAvailableOperators();
        Assert.Equal(26, operators.Count);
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
        var factory = new BatchOperatorFactory(_cache, new AllTextureWriter(), null);
        var op = factory.GetBatchOperator(factory.GetAvailableOperators()[description]);
        Png("wall.png", 8, Color.FromArgb(255, 200, 100, 50));
        var model = Model();
        var part = model.ModelPartList[0];
        var scenery = new Scenery();
        scenery.AddItem(model);
        var placement = new ObjectPlacement(52, 4, model.Guid);
        scenery.AddItem(placement);
        var oldGuid = model.Guid;
        var receiver = new ImageReceiver();
        dynamic d = op;
        switch (op)
        {
            case AddPlacement: d.Latitude = 10.0; break;
            case AddEmptyLod: break;
            case OverrideBoundingBox: d.Scale = 2.0; break;
            case QuadraticLodBatch: d.TriangleTarget = 70; break;
            case VertexClusterLodBatch: d.GridSize = 20.0; break;
            case FlatShade: part.SmoothShade(); break;
            case EmissivityMultiplication: part.Material.EmissiveTexture = "wall.png"; part.Material.EmissiveFactor = 1.5; d.EmissiveIntensityFactor = 2.0; break;
            case AnimationFixer:
                var animation = new Animation { Type = AnimationType.Rotation };
                animation.AddKey(new AnimationKeyRotation(0, 0, 0, 0, 1));
                animation.AddKey(new AnimationKeyRotation(10, 0, 0, 1, 0));
                part.TransformItems.Add(animation);
                d.AnimationFrame = 10.0;
                break;
            case GenerateObjectImage: d.OutputFolder = _dir; EventDistributor.Instance.RegisterComponent(receiver); break;
            case GroundPolygonConverter: scenery = new Scenery(); d.Latitude = 52.0; d.Longitude = 4.0; d.DivideInGrid = true; d.GridSize = 5.0; break;
            case TextureMatcher: Directory.CreateDirectory(Path.Combine(_dir, "lib")); File.Copy(Path.Combine(_dir, "wall.png"), Path.Combine(_dir, "lib", "brick.png")); d.TextureFolder = Path.Combine(_dir, "lib"); d.MinimumMatch = -1.0; break;
            case KeepHighestLod: model.RootNode.AddChild(CopyPart(part, 50)); break;
            case ApplyMaterialTemplate: Png("wall.png", 8, Color.FromArgb(100, 200, 100, 50)); break;
            case RemoveUv2: part.AddTextureCoordinate2(); break;
            case RemoveVertexColors: part.AddVertexColors(); break;
            case RenameObject: d.Name = "house"; d.RenameObjectMode = RenameObjectMode.Rename; break;
            case DoubleSidedToTriangles: part.Material.DoubleSided = true; break;
            case ReplaceEffect: model.RootNode.AddChild(new AttachedEffect { EffectName = "fx_smoke" }); d.FromEffect = "fx_smoke"; d.ToEffect = "fx_fire"; break;
            case ScaleModel: d.ScaleX = 2.0; break;
            case UpdateObjectPlacement: d.NoCrash = true; break;
        }

        op.Perform(model, scenery);
        EventDistributor.Instance.UnRegisterComponent(receiver);

        var box = model.GetBoundingBox(0, false);
        switch (op)
        {
            case AddEmptyLod: Assert.True(model.ContainsEmptyLod()); break;
            case AddPlacement: Assert.Contains(scenery.PlacementList, p => p.Latitude == 10 && p.GUID == model.Guid); break;
            case ApplyMaterialTemplate: Assert.Equal(98, part.Material.AlphaTestThreshold); Assert.True(part.Material.ZWriteAlpha); break;
            case AssignNewGuid: Assert.NotEqual(oldGuid, model.Guid); Assert.Equal(model.Guid, placement.GUID); break;
            case RefPointMover: Assert.Equal(0, box.Center.X, 6); Assert.True(placement.Latitude > 52 && placement.Longitude > 4); break;
            case QuadraticLodBatch or VertexClusterLodBatch: Assert.Contains(40, model.GetLods()); Assert.InRange(Triangles(model, 40), 1, 3); break;
            case EmissivityMultiplication: Assert.Equal(3.0, part.Material.EmissiveFactor, 6); break;
            case AnimationFixer: Assert.DoesNotContain(model.NodeList, n => n.HasAnimation()); break;
            case FlatShade: Assert.All(Enumerable.Range(0, 9), i => Assert.Equal(1, part.GetTriangleNormal(i / 3).Dot(part.GetNormal(i / 3, i % 3)), 6)); break;
            case SmoothShade: Assert.True(part.NumberOfVertices < 9); break;
            case GenerateObjectImage: Assert.Equal(_dir + "\\{" + model.Guid + "}", receiver.File); break;
            case GroundPolygonConverter: Assert.Equal(scenery.ObjectModelList.Count, scenery.PlacementList.Count); Assert.True(scenery.ObjectModelList.Count > 1); Assert.All(scenery.PlacementList, p => Assert.InRange(p.Latitude, 51.99, 52.01)); break;
            case TextureMatcher: Assert.Equal("brick.png", part.Material.DiffuseTexture); break;
            case KeepHighestLod: Assert.Equal(new[] { 100 }, model.GetLods()); break;
            case OverrideBoundingBox: Assert.True(model.DoOverrideBoundingBox); Assert.Equal(20, model.OverrideBoundingBox.Size.X, 6); break;
            case RemoveUv2: Assert.False(part.HasTextureCoordinate2); break;
            case RemoveVertexColors: Assert.False(part.HasColor); break;
            case RenameObject: Assert.Equal("house", model.Name); break;
            case RenameTextures: Assert.Equal("cube_00.png", part.Material.DiffuseTexture); Assert.NotNull(_cache.GetTextureImage("cube_00.png", model.FilePath, "")); break;
            case DoubleSidedToTriangles: Assert.Equal(6, Triangles(model)); Assert.False(part.Material.DoubleSided); break;
            case ReplaceEffect: Assert.Equal("fx_fire", model.AttachedObjectList.OfType<AttachedEffect>().Single().EffectName); break;
            case ScaleModel: Assert.Equal(20, box.Size.X, 6); break;
            case UpdateObjectPlacement: Assert.True(placement.NoCrash); break;
        }
    }

    private static ModelPart CopyPart(ModelPart part, int lod)
    {
        var copy = (ModelPart)part.Clone();
        copy.Lod = lod;
        return copy;
    }
}
