/*
 * Checks the building generator and the classes around it. Each test draws a footprint from
 * rectangles, wraps it in a BuildingDefinition with a roof and any chimneys or dormers, and judges
 * the generated model by triangle counts and bounding-box extents rather than exact geometry.
 * Other tests cover footprint changes, texture mapping zones, the XML round trip of a definition,
 * and the btc_to_bt2 converter, which is loaded by reflection. Each test instance gets its own
 * temporary folder: the constructor creates it and Dispose deletes it with its contents.
 */
using System.Drawing;
using System.Reflection;
using System.Threading.Tasks;
using EvviRex.Geometry;
using EvviRex.Object.Building;
using EvviRex.Object.DataModel;
using Xunit;

namespace EvviRex.Tests;

public class BuildingTests : IDisposable
{
    /// <summary>
    /// The GUID in "N" format makes the folder name unique. xUnit builds a fresh class instance for
    /// every test case, so no two tests share a folder.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "evvirex-bld-" + Guid.NewGuid().ToString("N"));

    public BuildingTests() => Directory.CreateDirectory(_dir);

    /// <summary>
    /// The delete is recursive, so every file a test saved under the folder goes with it.
    /// </summary>
    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>A 10 x 20 m footprint, 5 m high, starting x m along the X axis.</summary>
    private static BuildingPolygon Footprint(RoofType roof, double x = 0)
    {
        // The vertices run counterclockwise seen from +Z: (x,0), (x+10,0), (x+10,20), (x,20). With
        // x = 30, the second footprint spans X 30..40 and lies 20 m clear of the first.
        var polygon = new Polygon();
        polygon.AddVertex(new Vertex(x, 0, 0));
        polygon.AddVertex(new Vertex(x + 10, 0, 0));
        polygon.AddVertex(new Vertex(x + 10, 20, 0));
        polygon.AddVertex(new Vertex(x, 20, 0));
        return new BuildingPolygon(polygon) { Height = 5, RoofType = roof };
    }

    /// <summary>
    /// Each row pairs a roof type and gable mode with the range the model's Z extent must fall in.
    /// The walls alone are 5 m high, so a flat roof must end exactly there, and every other roof
    /// adds its height above that.
    /// </summary>
    [Theory]
    [InlineData(RoofType.Flat, GableMode.NoGable, 5.0, 5.0)]
    [InlineData(RoofType.Parapets, GableMode.NoGable, 6.0, 6.0)]
    [InlineData(RoofType.Hipped, GableMode.NoGable, 7.8, 8.0)]
    [InlineData(RoofType.Hipped, GableMode.FullGable, 7.8, 8.0)]
    [InlineData(RoofType.Mansard, GableMode.HalfGable, 5.5, 8.5)]
    public void BuildingFromFootprintGetsWallsAndRoof(RoofType roof, GableMode gable, double minTop, double maxTop)
    {
        var polygon = Footprint(roof);
        // Gables are assigned on the polygon itself, before the polygon is wrapped in the
        // definition that the generator reads.
        polygon.AutoAssignGabledEdges(gable);
        var model = new BuildingGenerator().CreateBuilding(new BuildingDefinition(polygon));

        // A generated building comes out with the single LOD 100.
        Assert.Equal(new[] { 100 }, model.GetLods());
        Assert.True(model.ModelPartList.Sum(p => p.NumberOfTriangles) >= 10);
        var box = model.GetBoundingBox(0, false);
        Assert.InRange(box.Max.Z - box.Min.Z, minTop, maxTop);
        // The Y extent must stay near the footprint's 20 m; the range allows at most 0.6 m beyond
        // it.
        Assert.InRange(box.Size.Y, 19.9, 20.6);
    }

    [Theory]
    [InlineData(DormerRoofType.Flat)]
    [InlineData(DormerRoofType.Sloped)]
    [InlineData(DormerRoofType.Hipped)]
    [InlineData(DormerRoofType.GabledHipped)]
    public void ChimneyAndDormerSitOnTheRoof(DormerRoofType dormerRoof)
    {
        var polygon = Footprint(RoofType.Hipped);
        var definition = new BuildingDefinition(polygon);
        // The baseline model is built from its own footprint instance, separate from the polygon
        // that the chimney and dormer placers are given.
        var plain = new BuildingGenerator().CreateBuilding(new BuildingDefinition(Footprint(RoofType.Hipped)));
        definition.AddFeature(new ChimneyPlacer().PlaceChimney(polygon));
        definition.AddFeature(new DormerPlacer().PlaceDormer(polygon, dormerRoof));

        var model = new BuildingGenerator().CreateBuilding(definition);

        // Only the counts are compared: the features must add triangles, whatever their shape.
        Assert.True(model.ModelPartList.Sum(p => p.NumberOfTriangles) > plain.ModelPartList.Sum(p => p.NumberOfTriangles));
    }

    [Fact]
    public void AChimneyIsBuiltOnceOnABuildingOfTwoPolygons()
    {
        // One chimney is placed on a single footprint and then reused for every definition that
        // takes a chimney.
        var chimney = new ChimneyPlacer().PlaceChimney(Footprint(RoofType.Flat));
        // Builds a flat-roofed building, optionally with a second footprint 30 m along X and the
        // shared chimney, and returns its total triangle count.
        int Triangles(bool twoPolygons, bool withChimney)
        {
            var definition = new BuildingDefinition(Footprint(RoofType.Flat));
            if (twoPolygons)
                definition.AddPolygon(Footprint(RoofType.Flat, 30));
            if (withChimney)
                definition.AddFeature(chimney);
            return new BuildingGenerator().CreateBuilding(definition).ModelPartList.Sum(p => p.NumberOfTriangles);
        }

        // The triangles the chimney adds must be the same for one polygon and for two. A chimney
        // built once per polygon would double the difference on the right.
        Assert.Equal(Triangles(false, true) - Triangles(false, false), Triangles(true, true) - Triangles(true, false));
    }

    /// <summary>
    /// Both L shapes share the 20 m edge from (0,0) to (20,0). Its neighbouring edges are 12 m and
    /// 5 m long, in opposite order in the two rows, so both orders are covered.
    /// </summary>
    [Theory]
    [InlineData(new double[] { 0, 0, 20, 0, 20, 5, 8, 5, 8, 12, 0, 12 })]   // edge before the longest is longer
    [InlineData(new double[] { 0, 0, 20, 0, 20, 12, 12, 12, 12, 5, 0, 5 })] // edge after the longest is longer
    public void ExtraLShapeGableGetsTheRequestedMode(double[] xy)
    {
        var polygon = new Polygon();
        for (int i = 0; i < xy.Length; i += 2)
            polygon.AddVertex(new Vertex(xy[i], xy[i + 1], 0));
        var building = new BuildingPolygon(polygon) { RoofType = RoofType.Mansard };

        // Only checks that some edge carries HalfGable, not which edge it is.
        building.ModifyFootprint(FootprintModification.ExtraGableLShape, GableMode.HalfGable);

        Assert.Contains(building.GetEdgeProperties(), p => p.Gable == GableMode.HalfGable);
    }

    [Fact]
    public void ChimneyOnANarrowFlatRoofIsLeftOut()
    {
        // A 2 x 10 m footprint, 3 m high.
        var polygon = new Polygon();
        polygon.AddVertex(new Vertex(0, 0, 0));
        polygon.AddVertex(new Vertex(2, 0, 0));
        polygon.AddVertex(new Vertex(2, 10, 0));
        polygon.AddVertex(new Vertex(0, 10, 0));
        var building = new BuildingPolygon(polygon) { Height = 3, RoofType = RoofType.Flat };

        // Running the placement on a task lets Wait bound it to 30 seconds. A placement that never
        // returns then fails the assertion instead of blocking the test run.
        var placing = Task.Run(() => new ChimneyPlacer().PlaceChimney(building));

        Assert.True(placing.Wait(TimeSpan.FromSeconds(30)));
        // Null is what PlaceChimney gives back when no chimney is placed.
        Assert.Null(placing.Result);
    }

    [Fact]
    public void TextureStartsDoNotSpanAGapNarrowerThanTheTexture()
    {
        var zone = new MappingZone();
        zone.DisallowZone(0.3f, 0.4f);

        zone.RestrictTextureSize(0.2f);

        // With textures 0.2 wide, a start at 0.25 would run to 0.45 across the disallowed 0.3..0.4
        // gap, so it is refused. A start at 0.05 ends at 0.25, before the gap.
        Assert.False(zone.IsAllowed(0.25f, 0.25f));
        Assert.True(zone.IsAllowed(0.05f, 0.05f));
    }

    [Fact]
    public void SavedBuildingWithDormerLoadsBack()
    {
        var polygon = Footprint(RoofType.Hipped);
        var definition = new BuildingDefinition(polygon);
        definition.AddFeature(new DormerPlacer().PlaceDormer(polygon, DormerRoofType.Sloped));
        string file = Path.Combine(_dir, "building.xml");
        // The file is saved and then loaded by a second serializer instance, so the loaded
        // definition comes from the file alone.
        new BuildingDefinitionXmlSerializer().Save(definition, file);

        var loaded = new BuildingDefinitionXmlSerializer().Load(file);

        // The rectangle keeps its four vertices, and the single feature comes back as a Dormer
        // with the sloped roof type.
        Assert.Equal(4, loaded.GetPolygon(0).NumberOfVertices);
        Assert.Equal(DormerRoofType.Sloped, Assert.IsType<Dormer>(Assert.Single(loaded.GetFeatures())).RoofType);
    }

    [Fact]
    public void BtcToBt2ConvertsABuildingTextureConfiguration()
    {
        // This is the btc-side configuration type from the processor namespace, written fully
        // qualified next to the bt2 serializer used for the output.
        var configuration = new EvviRex.Object.Processor.Building.TextureConfiguration();
        configuration.AddTexture(new EvviRex.Object.Processor.Building.BuildingTexture
        {
            File = Path.Combine(_dir, "wall.png"),
            Offset = new PointF(0.1f, 0.2f),
            Size = new PointF(0.5f, 0.25f),
            WindowOffset = new PointF(0.05f, 0),
            Windows = [new RectangleF(0.1f, 0.1f, 0.2f, 0.3f)]
        }, "walls");
        string btc = Path.Combine(_dir, "in.btc"), bt2 = Path.Combine(_dir, "out.bt2");
        configuration.Save(btc);
        // Main is looked up by reflection on the btc_to_bt2 assembly, which has to be loadable by
        // name from the test's output.
        var main = Assembly.Load("btc_to_bt2").GetType("btc_to_bt2.Program").GetMethod("Main");

        // Invoke takes an object array whose one element is the string array for Main.
        main.Invoke(null, [new[] { btc, bt2 }]);

        Assert.True(TextureConfigurationXmlSerializer.IsValid(bt2));
        var texture = Assert.Single(new TextureConfigurationXmlSerializer().Load(bt2).Textures["walls"]);
        // Offset carries over unchanged, WindowOffset becomes SemanticOffset, and each window
        // rectangle becomes the Position of one semantic.
        Assert.Equal(new PointF(0.1f, 0.2f), texture.Offset);
        Assert.Equal(new PointF(0.05f, 0), texture.SemanticOffset);
        Assert.Equal(new RectangleF(0.1f, 0.1f, 0.2f, 0.3f), Assert.Single(texture.Semantics).Position);

        // Wrong arguments print the usage and write nothing.
        var output = new StringWriter();
        // Console output is redirected so the usage lines can be counted. It is restored in
        // finally, so later output goes to the real console even if a call throws.
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            // The first call passes one argument too few, the second passes the files in swapped
            // order. Each must print the usage line once, two in all.
            main.Invoke(null, [new[] { btc }]);
            main.Invoke(null, [new[] { bt2, btc }]);
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Equal(2, output.ToString().Split('\n').Count(l => l.StartsWith("Usage: btc_to_bt2 <in.btc> <out.bt2>")));
    }

    [Fact]
    public void BtcInTheProcessorContractNamespaceLoads()
    {
        var configuration = new EvviRex.Object.Processor.Building.TextureConfiguration();
        configuration.AddTexture(new EvviRex.Object.Processor.Building.BuildingTexture { File = "wall.png" }, "walls");
        string btc = Path.Combine(_dir, "old.btc");
        configuration.Save(btc);
        // Rewrites the saved root element to carry the data-contract namespace of the processor
        // namespace, then checks that Load still reads the texture back.
        File.WriteAllText(btc, File.ReadAllText(btc).Replace("<TextureConfiguration ",
            "<TextureConfiguration xmlns=\"http://schemas.datacontract.org/2004/07/EvviRex.Object.Processor.Building\" "));

        var loaded = EvviRex.Object.Processor.Building.TextureConfiguration.Load(btc);

        Assert.Equal("wall.png", Assert.Single(loaded.Textures["walls"]).File);
    }
}
