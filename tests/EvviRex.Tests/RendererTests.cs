using System.Drawing;
using System.Windows.Forms;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Renderer;
using EvviRex.Texture.Object;
using Xunit;

namespace EvviRex.Tests;

/// <summary>
/// The renderer control on a shown form (Mesa GL under Xvfb); the GenerateImage event answers with
/// image files. Alone, since other tests reset the event hub.
/// </summary>
[CollectionDefinition(nameof(RendererTests), DisableParallelization = true)]
[Collection(nameof(RendererTests))]
public class RendererTests
{
    /// <summary>
    /// A red box in LOD 100 and a larger blue box in LOD 50.
    /// </summary>
    private static ObjectModel TwoLodModel()
    {
        var model = new ObjectModel(UpAxis.RightHandedZUp, 100);
        // The LOD 100 part is a 4×4×4 red box.
        ObjectModel.GetPart(model.RootNode, new Material(1, 0, 0), 100).AddTriangles(ObjectCreator.Box(4, 4, 4));
        // The LOD 50 part is a 6×6×4 blue box, larger than the red one, so it shows at the image
        // centre when that LOD is active.
        ObjectModel.GetPart(model.RootNode, new Material(0, 0, 1), 50).AddTriangles(ObjectCreator.Box(6, 6, 4));
        return model;
    }

    private static System.Drawing.Color CentreOfImage(Renderer3DControl control, ObjectModel model, string file)
    {
        // The old image is deleted so a file left by an earlier run cannot pass the checks. The
        // event writes the name with ".PNG" appended.
        File.Delete(file + ".PNG");
        EventDistributor.Instance.OnGenerateImage(model, 64, 48, file, TextureFormatWrite.PNG, 0);
        using var image = new Bitmap(file + ".PNG");
        Assert.Equal(new Size(64, 48), image.Size);
        // Pixel (32, 26) lies near the centre of the 64×48 image, inside either box.
        return image.GetPixel(32, 26);
    }

    private static Renderer3DControl ShownRenderer(Form form, out ObjectModel model)
    {
        var control = new Renderer3DControl { Dock = DockStyle.Fill };
        form.Controls.Add(control);
        form.Show();
        // Pending messages are pumped so the shown form finishes showing and laying out before the
        // handlers are set up.
        Application.DoEvents();
        control.InitializeHandlers(new TextureCache(null, null, new TextureSearcher()), null, new RendererState(), null);
        model = TwoLodModel();
        control.OnObjectChanged(ObjectChangeLevel.NewObject, model, null, "test");
        return control;
    }

    [Fact]
    public void GenerateImageDrawsTheModelAndDisplayLodChangesIt()
    {
        string file = Path.Combine(Path.GetTempPath(), "renderer_test");
        using var form = new Form { Width = 320, Height = 240 };
        var control = ShownRenderer(form, out ObjectModel model);

        System.Drawing.Color shown = CentreOfImage(control, model, file);
        Assert.True(shown.R > 100 && shown.B < 60, $"red box expected, got {shown}");

        // Changing the display LOD must also set the model's ActiveLod.
        control.OnDisplayLodChanged(50);
        Assert.Equal(50, model.ActiveLod);
        shown = CentreOfImage(control, model, file);
        Assert.True(shown.B > 100 && shown.R < 60, $"blue box expected, got {shown}");

        // The control is unregistered so events from later tests do not reach it.
        control.UnRegisterEventDistributor();
    }

    [Fact]
    public void GenerateImageDrawsTheModelWithTheForcedSimpleShader()
    {
        string file = Path.Combine(Path.GetTempPath(), "renderer_simple_test");
        // This setting is static, and the finally block sets it back to false.
        Renderer3DSettingsWrapper.ForceSimpleShader = true;
        try
        {
            using var form = new Form { Width = 320, Height = 240 };
            var control = ShownRenderer(form, out ObjectModel model);

            System.Drawing.Color shown = CentreOfImage(control, model, file);
            Assert.True(shown.R > 100 && shown.B < 60, $"red box expected, got {shown}");

            control.UnRegisterEventDistributor();
        }
        finally
        {
            Renderer3DSettingsWrapper.ForceSimpleShader = false;
        }
    }
}
