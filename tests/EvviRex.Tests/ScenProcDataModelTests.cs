/*
 * Tests for the scenProc data model. Texture filter chains are built from steps and wired through
 * their connectors, then run on small one-row gray images. The file also covers saving and loading
 * chains as .tf2, converting an old .tfc with an external tfc_to_tf2 process, filtering features
 * with expressions, polygon geometry, GDAL rasters, training an SVM step, culture-independent
 * number parsing and old filter syntax. Each chain is set up in the same order: add the steps,
 * connect them, set the input image, then read the output step's image.
 */
using System.Diagnostics;
using Emgu.CV;
using Emgu.CV.Structure;
using EvviRex.Geometry;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.DataModel.TextureFilter;
using EvviRex.Utils;
using Point = System.Drawing.Point;
using Xunit;

namespace EvviRex.Tests;

public class ScenProcDataModelTests
{
    /// <summary>
    /// Test data is copied beside the test assembly; the raster and SVM tests read utm.tif and
    /// ml.tif from here.
    /// </summary>
    private static readonly string Data = Path.Combine(AppContext.BaseDirectory, "data", "EvviRex.scenProc.DataModel");

    /// <summary>
    /// The link is stored on the receiving input connector and always takes the first output of
    /// `from`, so clearing that input property disconnects the step again.
    /// </summary>
    private static void Connect(Step from, Step to, int input = 0) =>
        to.InputConnectors[input].ConnectedOutputConnector = from.OutputConnectors[0];

    /// <summary>Input -> Multiply(A, A)/255 -> ThresholdBinary(100) -> Output.</summary>
    private static TextureFilterChain SquareAndThreshold(string folder)
    {
        var chain = new TextureFilterChain(folder);
        var multiply = new Multiply();
        var threshold = new ThresholdBinary { Threshold = 100, Name = "t" };
        chain.AddDetectionStep(multiply);
        chain.AddDetectionStep(threshold);
        // Both multiply inputs come from the same input image, so each pixel is multiplied by
        // itself.
        Connect(chain.InputImage, multiply, 0);
        Connect(chain.InputImage, multiply, 1);
        Connect(multiply, threshold);
        // Without this final link the chain does not validate, as the evaluation test shows by
        // removing it.
        Connect(threshold, chain.OutputImage);
        return chain;
    }

    /// <summary>
    /// Builds a gray image one row high with one pixel per argument, sets it as the chain's input
    /// and reads the output step's raw bytes. For example, Run(chain, 200, 150) evaluates a 2x1
    /// image and the assertions expect two bytes back.
    /// </summary>
    private static byte[] Run(TextureFilterChain chain, params byte[] pixels)
    {
        var image = new Image<Gray, byte>(pixels.Length, 1);
        for (int i = 0; i < pixels.Length; i++) image.Data[0, i, 0] = pixels[i];
        chain.InputImage.SetInputImage(image.Mat);
        return chain.OutputImage.GetImage(0, new GridCell(), new BoundingBox()).GetRawData();
    }

    [Fact]
    public void FilterChainEvaluatesArithmeticAndThreshold()
    {
        var chain = SquareAndThreshold("tfEval");
        Assert.True(chain.Validate());
        // Every detection step of the chain must supply an icon.
        Assert.All(chain.GetDetectionSteps(), s => Assert.NotNull(s.Icon()));
        // 200*200/255 = 157 and 170*170/255 = 113 pass 100; 150*150/255 = 88 and 100*100/255 = 39 do not.
        Assert.Equal(new byte[] { 255, 0, 255, 0 }, Run(chain, 200, 150, 170, 100));

        // Clearing the output step's only input leaves the chain unconnected, and Validate then
        // returns false.
        chain.OutputImage.InputConnectors[0].ConnectedOutputConnector = null;
        Assert.False(chain.Validate());
    }

    /// <summary>Runs the tfc_to_tf2 program in its own process (it empties its process's temp folder) and returns its output.</summary>
    private static string TfcToTf2(params string[] args)
    {
        // Each argument is wrapped in double quotes so a path containing spaces stays one
        // argument. UseShellExecute must be false for standard output to be redirected.
        var start = new ProcessStartInfo("mono", $"\"{Path.Combine(AppContext.BaseDirectory, "tfc_to_tf2.exe")}\" " + string.Join(" ", args.Select(a => $"\"{a}\"")))
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
        };
        using var process = Process.Start(start);
        // Output is read to the end before WaitForExit, so a child that fills the pipe cannot
        // block while the test waits for it to exit.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    [Fact]
    public void ChainIsSavedLoadedAndConvertedFromTfc()
    {
        // The folder is reused across runs; CreateDirectory does nothing if it already exists.
        string dir = Path.Combine(Path.GetTempPath(), "scenproc-datamodel-tests");
        Directory.CreateDirectory(dir);
        string tf2 = Path.Combine(dir, "chain.tf2");
        var chain = SquareAndThreshold("tfSave");
        // A non-default position checks that step layout survives a save and load.
        chain.OutputImage.Position = new Point(310, 120);
        chain.Save(tf2);

        var loaded = TextureFilterChain.Load(tf2, true, "tfLoad");
        Assert.NotNull(loaded);
        // The loaded list begins with the input and output image steps, followed by the added
        // steps in order. This is why the threshold step is at index 3 and the conversion check
        // skips two steps.
        Assert.Equal(new[] { "Input image", "Output image", "Multiply", "Threshold Binary" }, loaded.GetDetectionSteps().Select(s => s.StepName()));
        Assert.Equal(new Point(310, 120), loaded.OutputImage.Position);
        Assert.Equal("t", loaded.GetDetectionSteps()[3].Name);
        // The loaded chain gives the same results as before: 200 squares to 157 and passes 100,
        // while 150 squares to 88 and does not.
        Assert.Equal(new byte[] { 255, 0 }, Run(loaded, 200, 150));

        // an old chain with the deprecated Merge2 step: tfc_to_tf2 writes it with its replacement
        string tfc = Path.Combine(dir, "old.tfc"), converted = Path.Combine(dir, "old.tf2");
        // The old-format file is the saved .tf2 text with a Merge2 element inserted before the
        // closing Steps tag.
        File.WriteAllText(tfc, File.ReadAllText(tf2).Replace("</Steps>", "<Merge2 /></Steps>"));
        // A converted file left over from an earlier run is removed first, so the load below can
        // only read what this conversion writes.
        File.Delete(converted);
        Assert.Equal("", TfcToTf2(tfc, converted));
        var steps = TextureFilterChain.Load(converted, false, "tfConv").GetDetectionSteps();
        // Multiply and ThresholdBinary come through unchanged, and the Merge2 element is loaded as
        // a Merge step.
        Assert.Equal(new[] { typeof(Multiply), typeof(ThresholdBinary), typeof(Merge) }, steps.Skip(2).Select(s => s.GetType()));

        // With the arguments in the other order (a .tf2 as input, a .tfc as output) the program
        // prints its usage line.
        Assert.StartsWith("Usage: tfc_to_tf2 <in.tfc> <out.tf2>", TfcToTf2(converted, tfc));
    }

    /// <summary>
    /// Unit square from (x, 0) to (x + 1, 1), closed by repeating the first vertex, so its area is
    /// 1 and it passes FAREA &gt; 0.5.
    /// </summary>
    private static PolygonFeature Square(double x, string type, double height)
    {
        var feature = new PolygonFeature(new List<Vector3D> { new(x, 0, 0), new(x + 1, 0, 0), new(x + 1, 1, 0), new(x, 1, 0), new(x, 0, 0) });
        feature.AddAttribute("btype", type);
        feature.AddAttribute("bheight", height);
        return feature;
    }

    [Fact]
    public void FeaturesAreFilteredWithFleeExpression()
    {
        var cell = new GridCell();
        // Of house 12.5, house 4 and shed 20, only the first meets all three conditions of the
        // filter below.
        cell.Features.AddRange(new[] { Square(0, "house", 12.5), Square(2, "house", 4), Square(4, "shed", 20) });

        var matches = cell.FilteredFeatures(new FilterEvaluator("btype = \"house\" And bheight > 10 And FAREA > 0.5", FilterEvaluator.FilterObjectType.Feature));
        Assert.Equal(new[] { 12.5 }, matches.Select(f => f.GetAttribute("bheight").DoubleValue(0)));
        // The "*" filter matches all three features.
        Assert.Equal(3, cell.FilteredFeatures(new FilterEvaluator("*", FilterEvaluator.FilterObjectType.Feature)).Count);
        // a filter that does not compile matches nothing
        Assert.Empty(cell.FilteredFeatures(new FilterEvaluator("bheight >>> 1", FilterEvaluator.FilterObjectType.Feature)));
    }

    [Fact]
    public void IntegerAttributeIsDividedByAnIntegerInAFilter()
    {
        // Integer division would give 3 / 2 = 1, which is not > 1. The single match shows that the
        // filter computes 1.5.
        var feature = new PointFeature(0, 0);
        feature.AddAttribute("divLanes", 3);
        var cell = new GridCell();
        cell.Features.Add(feature);
        Assert.Single(cell.FilteredFeatures(new FilterEvaluator("divLanes / 2 > 1", FilterEvaluator.FilterObjectType.Feature)));
    }

    [Fact]
    public void ScaledPolygonGivesNewBoundingBoxAndInsideTest()
    {
        // The square spans x 10..11, so the point at 11.2 lies outside it.
        var feature = Square(10, "house", 4);
        Assert.Equal(11, feature.GetBoundingBox().Max.X, 6);
        Assert.False(feature.IsInside(new Vector3D(11.2, 0.5, 0)));
        // Scaling by 2 about the centre 10.5 stretches x from 10..11 to 9.5..11.5, which puts 11.2
        // inside.
        feature.Scale(2);
        Assert.Equal(11.5, feature.GetBoundingBox().Max.X, 6);
        Assert.True(feature.IsInside(new Vector3D(11.2, 0.5, 0)));
    }

    [Fact]
    public void NegativeBufferSplitsANarrowWaistedPolygonIntoItsParts()
    {
        // Two 1x1 blocks at x 0..1 and 2..3, joined by a bar 0.1 high (y 0.45..0.55). Shrinking by
        // 0.1 on every side removes the bar, leaving two parts that each keep the btype attribute.
        var feature = new PolygonFeature(new List<Vector3D> { new(0, 0, 0), new(1, 0, 0), new(1, 0.45, 0), new(2, 0.45, 0), new(2, 0, 0), new(3, 0, 0),
            new(3, 1, 0), new(2, 1, 0), new(2, 0.55, 0), new(1, 0.55, 0), new(1, 1, 0), new(0, 1, 0), new(0, 0, 0) });
        feature.AddAttribute("btype", "hall");
        Assert.Equal(new[] { "hall", "hall" }, feature.Buffer(-0.1).Select(f => f.GetAttribute("btype").StringValue()));
    }

    [Fact]
    public void GeoTiffIsReadAndWarpedToWgs84()
    {
        // GDAL is initialised before any GdalRaster is opened.
        Gdal.Initialize();
        var raster = new GdalRaster(Path.Combine(Data, "utm.tif"));
        Assert.True(raster.LoadedSuccessful);
        raster.Reproject("AUTODETECT");
        // The loaded flag is checked again after reprojection, and the raster's load error text is
        // shown if it fails.
        Assert.True(raster.LoadedSuccessful, raster.LoadErrorMessage);
        // UTM 31N (500000, 5800000) lies on 3 degrees east, 52.35 degrees north
        Assert.Equal(3.0, raster.UpperLeft.Longitude, 2);
        Assert.Equal(52.35, raster.UpperLeft.Latitude, 2);
        // After warping, the lower right corner lies east of and south of the upper left corner.
        Assert.True(raster.LowerRight.Longitude > raster.UpperLeft.Longitude && raster.LowerRight.Latitude < raster.UpperLeft.Latitude);

        // Reads the whole extent and samples the middle row one pixel in from each edge: reddish
        // on the left and greenish on the right.
        var pixels = (Image<Rgb, byte>)raster.GetRasterData(raster.LowerLeft, raster.UpperRight);
        var row = pixels.Height / 2;
        Assert.Equal(new byte[] { 200, 40, 40 }, new[] { pixels.Data[row, 1, 0], pixels.Data[row, 1, 1], pixels.Data[row, 1, 2] });
        Assert.Equal(new byte[] { 40, 200, 40 }, new[] { pixels.Data[row, pixels.Width - 2, 0], pixels.Data[row, pixels.Width - 2, 1], pixels.Data[row, pixels.Width - 2, 2] });

        // A missing file reports a failed load rather than throwing.
        Assert.False(new GdalRaster(Path.Combine(Data, "missing.tif")).LoadedSuccessful);
    }

    [Fact]
    public void SvmTrainsOnSamplePointsAndPredicts()
    {
        Gdal.Initialize();
        var chain = new TextureFilterChain("textureFilterEditor");
        // The test image is registered with the chain; sample points refer to it by the file name
        // "ml.tif".
        chain.AddTestImage(Path.Combine(Data, "ml.tif"));
        var svm = new Svm();
        chain.AddDetectionStep(svm);
        Connect(chain.InputImage, svm);
        Connect(svm, chain.OutputImage);
        Assert.Equal(MlStepTrainingStatus.Untrained, chain.GetMlStepsTrainingStatus());

        // the left half of ml.tif is dark (class 0), the right half bright (class 1)
        svm.AddSamplePoint("ml.tif", new Point(0, 0), 0);
        svm.AddSamplePoint("ml.tif", new Point(0, 3), 0);
        svm.AddSamplePoint("ml.tif", new Point(3, 1), 1);
        svm.Train(new GridCell());
        Assert.Equal(MlStepTrainingStatus.Trained, chain.GetMlStepsTrainingStatus());

        // The test image is read again and passed to GetImage, so the chain is evaluated on
        // ml.tif.
        var image = ImageHelper.ReadImage(chain.GetTestImage(0)).Mat;
        var result = chain.OutputImage.GetImage(0, new GridCell(), new BoundingBox(), image).GetRawData();
        // The rows are four pixels wide, so the first four bytes are the top row and the bytes
        // after the twelfth are the bottom row. Both are dark on the left and bright on the right.
        Assert.Equal(new byte[] { 0, 0, 255, 255 }, result.Take(4));
        Assert.Equal(new byte[] { 0, 0, 255, 255 }, result.Skip(12));

        // Changing a parameter after training marks the step as OutdatedTraining.
        svm.C = 2;
        Assert.Equal(MlStepTrainingStatus.OutdatedTraining, chain.GetMlStepsTrainingStatus());
    }

    [Fact]
    public void NumericAttributeTextWithDotIsReadOnACommaCultureMachine()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // de-DE uses a comma as its decimal separator. The previous culture is restored in finally
        // so other tests keep their own.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            var feature = new PointFeature(0, 0);
            // Both the value typed as Double and the plain text value with a dot must read as
            // 12.5.
            feature.AddAttribute("cultureHeight", "12.5", AttributeType.Double);
            feature.AddAttribute("cultureText", "12.5");
            Assert.Equal(12.5, feature.GetAttribute("cultureHeight").DoubleValue());
            Assert.Equal(12.5, feature.GetAttribute("cultureText").DoubleValue());
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void IntensityDifferenceOfOneBandImageIsZero()
    {
        var chain = new TextureFilterChain("tfIntensity");
        var difference = new IntensityDifference();
        chain.AddDetectionStep(difference);
        Connect(chain.InputImage, difference);
        Connect(difference, chain.OutputImage);
        // With a one-band input, every output pixel of IntensityDifference is 0.
        Assert.Equal(new byte[] { 0, 0 }, Run(chain, 10, 200));
    }

    [Fact]
    public void TgdiChainRunsTwiceOnTheStoredInputImage()
    {
        var chain = new TextureFilterChain("tfTgdi");
        var tgdi = new Tgdi();
        chain.AddDetectionStep(tgdi);
        // Both Tgdi inputs are fed from the same input image.
        Connect(chain.InputImage, tgdi, 0);
        Connect(chain.InputImage, tgdi, 1);
        Connect(tgdi, chain.OutputImage);
        // 255 gives ln(1) = 0, so 255; 128 gives 255 * 0.502 * ln(0.502) + 255 = 167
        Assert.Equal(new byte[] { 255, 167 }, Run(chain, 255, 128));
        // A second GetImage without setting the input again gives the same bytes, so the input
        // image is still held by the chain.
        Assert.Equal(new byte[] { 255, 167 }, chain.OutputImage.GetImage(0, new GridCell(), new BoundingBox()).GetRawData());
    }

    [Fact]
    public void OldSyntaxNotEqualWrittenAsExclamationEqualsStaysNotEqual()
    {
        // Semicolon-separated conditions become AND, != becomes <>, and the text value is put in
        // double quotes.
        Assert.Equal("lanes<>2 AND highway<>\"primary\"", new FilterTranslator().UpdateSyntax("lanes!=2;highway!=primary"));
    }
}
