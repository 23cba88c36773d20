/*
 * Drives the model converter's main window as a user would. Each test imports models, opens a tool
 * by clicking its menu entry, sets the tool's private controls and calls its handlers by
 * reflection, then checks the model, the scenery or the files written. Message boxes, file dialogs
 * and modal windows block whatever opens them, so the helpers first start a WinForms Timer whose
 * ticks answer the window from inside that message loop. Each test gets a fresh window, folder,
 * reset settings and tool paths. Exports finish later; ExportCounter counts them and WaitFor pumps
 * messages until a condition holds.
 */
using System.Reflection;
using BrightIdeasSoftware;
using System.Windows.Forms;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.ModelConverterX.UI;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Object.Writer;
using EvviRex.Texture.Object;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using Xunit;

namespace EvviRex.Tests;

/// <summary>
/// The model converter from its main window: each job opens its tool through the window's menu
/// and works it through the tool's own handlers; message boxes are answered by a timer.
/// </summary>
[Collection("ObjectWriterSettings")]
public class ModelConverterTests : IDisposable
{
    /// <summary>
    /// Data files and tools are looked up next to the test assembly, so both folders must be in the
    /// build output.
    /// </summary>
    private static readonly string Data = Path.Combine(AppContext.BaseDirectory, "data");
    private static readonly string Tools = Path.Combine(AppContext.BaseDirectory, "Tools");
    /// <summary>
    /// A fresh folder per instance. Copy puts the data files here, so tests can move, change or
    /// delete them.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "mcx" + Guid.NewGuid().ToString("N"));
    private readonly TestThreadContext _context = new();
    private readonly MainForm _main;
    /// <summary>
    /// Raised by ExportCounter each time an export finishes. Tests wait for it to reach a count, or
    /// reset it to zero between exports.
    /// </summary>
    private int _exports;

    public ModelConverterTests()
    {
        Directory.CreateDirectory(_dir);
        // Mono's file dialog opens at the desktop folder and stops on a message where it is missing
        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory, Environment.SpecialFolderOption.DoNotVerify));
        // The distributor and the writer settings are static, so they are reset before each test.
        // The collection attribute keeps the tests that share them from running in parallel.
        EventDistributor.ResetInstance();
        ObjectWriterSettingsWrapper.Reset();
        ObjectWriterSettingsWrapper.FSX_XtoMDLPath = Path.Combine(Tools, "XtoMDL.exe");
        ObjectWriterSettingsWrapper.FSX_BGLCompPath = Path.Combine(Tools, "BGLComp.exe");
        TextureSettingsWrapper.ImageToolPath = Path.Combine(Tools, "ImageTool.exe");
        _main = new MainForm();
        // Registered on the instance made after ResetInstance, so each test counts only its own
        // exports.
        EventDistributor.Instance.RegisterComponent(new ExportCounter(() => _exports++));
        _main.Show();
        // DoEvents lets the shown window handle its pending messages before the test starts
        // working it.
        Application.DoEvents();
    }

    public void Dispose()
    {
        // ToList takes a copy first, because disposing a form removes it from
        // Application.OpenForms while that collection is being walked.
        foreach (var form in Application.OpenForms.Cast<Form>().ToList())
            form.Dispose();
        EventDistributor.ResetInstance();
        Directory.Delete(_dir, true);
        _context.Dispose();
    }

    private string Copy(string file)
    {
        // Files land flat in the test folder under their own names. Two data files with the same
        // name overwrite each other, which the true flag allows.
        string target = Path.Combine(_dir, Path.GetFileName(file));
        File.Copy(Path.Combine(Data, file), target, true);
        return target;
    }

    private ObjectModel Open(string file = "EvviRex.Object.Reader/quad.obj")
    {
        // Gives back whatever model the window makes active after the import. The default file is
        // a single quad of two triangles.
        _main.OnImportObjects([Copy(file)]);
        return _main.ActiveModel;
    }

    /// <summary>Two 10 m ground quads, one with a red and one with a blue texture.</summary>
    private string TwoQuads()
    {
        // Copies every file of the folder, among them two.obj, two.mtl, red.png and blue.png, so
        // the OBJ finds its material and textures beside it.
        foreach (var file in Directory.GetFiles(Path.Combine(Data, "EvviRex.ModelConverterX.UI"), "*.*"))
            Copy("EvviRex.ModelConverterX.UI/" + Path.GetFileName(file));
        return Path.Combine(_dir, "two.obj");
    }

    /// <summary>Clicks the main window's menu entry and gives the tool window it opened.</summary>
    private T Tool<T>(string entry) where T : Form
    {
        Application.DoEvents();
        var menu = _main.Controls.OfType<MenuStrip>().Single();
        // Searches only the first level of drop-down items under each top menu, by exact text.
        // Single throws if the entry is missing or appears twice.
        menu.Items.Cast<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()).Single(i => i.Text == entry).PerformClick();
        Application.DoEvents();
        // The newest open form of type T, or null if the click opened none.
        return Application.OpenForms.OfType<T>().LastOrDefault();
    }

    private static IEnumerable<Type> Types(object target)
    {
        // Walks from the object's own type up through its base types. Call and Get look at each
        // level with DeclaredOnly, so private members of a base class are found and the most
        // derived declaration comes first.
        for (var type = target.GetType(); type != null; type = type.BaseType)
            yield return type;
    }

    private static object Call(object target, string method, params object[] args) =>
        Types(target).Select(t => t.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)).First(m => m != null).Invoke(target, args);

    /// <summary>
    /// Calls an event handler with a null sender and empty EventArgs.
    /// </summary>
    private static void Click(object target, string handler) => Call(target, handler, null, EventArgs.Empty);

    private static T Get<T>(object target, string field) =>
        (T)Types(target).Select(t => t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)).First(f => f != null).GetValue(target);

    /// <summary>Runs the action; the file dialog it opens is answered with the file (and its notes with OK).</summary>
    private static void ChooseFile(Action action, string file)
    {
        // chosen makes sure the file dialog is answered only once. Later ticks go on answering
        // message boxes, such as the notes the dialog shows.
        bool chosen = false;
        using var timer = new Timer { Interval = 100 };
        timer.Tick += (_, _) =>
        {
            // The boxes are matched by type name, since they are Mono's internal form types.
            // Setting DialogResult on a modal form closes it.
            foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                box.DialogResult = DialogResult.OK;
            var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm");
            if (form == null || chosen)
                return;
            chosen = true;
            // The DialogForm's owner field holds the FileDialog. Typing into its file name box and
            // calling its open/save button handler does what a user's click would.
            var dialog = Get<FileDialog>(form, "owner");
            Get<ComboBox>(dialog, "fileNameComboBox").Text = file;
            Call(dialog, "OnClickOpenSaveButton", null, EventArgs.Empty);
        };
        // The timer has to run before action is called, because action blocks in the dialog's
        // message loop until the dialog is answered. The using statement stops the timer once
        // action returns.
        timer.Start();
        action();
    }

    /// <summary>Opens a modal tool through the menu and works it in the body, then closes it.</summary>
    private void Modal<T>(string entry, Action<T> body) where T : Form => Modal(() => Tool<Form>(entry), body);

    /// <summary>Opens a modal window and works it in the body, then closes it.</summary>
    private static void Modal<T>(Action open, Action<T> body) where T : Form
    {
        // The body's exception is caught inside Tick, so the window is still closed. It is
        // rethrown, wrapped with the form's name, once open returns.
        Exception failure = null;
        bool ran = false;
        using var timer = new Timer { Interval = 100 };
        timer.Tick += (_, _) =>
        {
            // Stopped on the first tick, so the body runs only once even if it shows further modal
            // boxes of its own.
            timer.Stop();
            var form = Application.OpenForms.OfType<T>().Single();
            ran = true;
            try { body(form); }
            catch (Exception e) { failure = e; }
            // Bodies that close the form themselves, as OK buttons do, leave nothing to close.
            // Otherwise the form is closed here, so open can return.
            if (form.Visible)
                form.Close();
        };
        timer.Start();
        open();
        // ran stays false when open returned without a T window being shown, for example when the
        // menu entry opened nothing.
        Assert.True(ran, "no " + typeof(T).Name);
        if (failure != null)
            throw new Exception("in " + typeof(T).Name, failure);
    }

    /// <summary>Runs the action; each message box it shows is answered, and the texts are given back.</summary>
    private static List<string> Answer(Action action, DialogResult answer = DialogResult.OK)
    {
        var texts = new List<string>();
        using var timer = new Timer { Interval = 100 };
        timer.Tick += (_, _) =>
        {
            // Boxes are answered on every tick. Answering closes a box, so each box is read once,
            // in the order the boxes were shown.
            foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                // msgbox_text is the box's private text field.
                texts.Add(Get<string>(box, "msgbox_text"));
                box.DialogResult = answer;
            }
        };
        timer.Start();
        action();
        return texts;
    }

    private static void WaitFor(Func<bool> done)
    {
        var watch = System.Diagnostics.Stopwatch.StartNew();
        // Pumps messages every 10 ms, so work that finishes through the UI thread can complete. It
        // gives up after 60 s, then asserts the condition one last time.
        while (!done() && watch.Elapsed.TotalSeconds < 60)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(10);
        }
        Assert.True(done());
    }

    /// <summary>The quad with a turn of 90 degrees about Z over 10 frames.</summary>
    private Animation AnimatedQuad()
    {
        // The rotation keys are given as frame, then x, y, z, w: the identity at frame 0, and z =
        // w = sqrt(0.5), 90 degrees about Z, at frame 10. The animation goes on the first part of
        // the opened quad.
        var animation = new Animation { Name = "turn", Length = 10 };
        animation.AddKey(new AnimationKeyRotation(0, 0, 0, 0, 1));
        animation.AddKey(new AnimationKeyRotation(10, 0, 0, Math.Sqrt(0.5), Math.Sqrt(0.5)));
        Open().ModelPartList[0].TransformItems.Add(animation);
        return animation;
    }

    private static GridItem GridRoot(PropertyGrid grid)
    {
        // Climbs from the selected grid item to the root, from which categories and properties are
        // looked up by label.
        GridItem root = grid.SelectedGridItem;
        while (root.Parent != null)
            root = root.Parent;
        return root;
    }

    private static int Triangles(ObjectModel model) => model.ModelPartList.Sum(p => p.NumberOfTriangles);

    [Fact]
    public void OpenedModelIsDrawn()
    {
        _main.OnImportObjects([TwoQuads()]);
        // Two quads of two triangles each.
        Assert.Equal(4, Triangles(_main.ActiveModel));
        string image = Path.Combine(_dir, "view");
        // Renders a 64 x 48 image. The file is opened with ".PNG" appended to the given name.
        EventDistributor.Instance.OnGenerateImage(_main.ActiveModel, 64, 48, image, TextureFormatWrite.PNG, 0);
        using var bitmap = new System.Drawing.Bitmap(image + ".PNG");
        var pixels = Enumerable.Range(0, 64 * 48).Select(i => bitmap.GetPixel(i % 64, i / 64)).ToList();
        Assert.True(pixels.Count(p => p.R > 200 && p.G < 80 && p.B < 80) > 200);   // the red texture, found beside the model
        Assert.True(pixels.Count(p => p.B > 200 && p.R < 80 && p.G < 80) > 200);
        // Importing records the file in the settings as the last one used.
        Assert.Equal(Path.Combine(_dir, "two.obj"), ModelConverterXUISettings.Default.LastFile);
    }

    [Fact]
    public void ReadersErrorStaysInTheLogUntilTheNextOpen()
    {
        // The log's backing table; column 2 holds the message text.
        var log = Get<System.Data.DataTable>(_main.Controls.OfType<SplitContainer>().Single().Panel2.Controls.OfType<EventLog.EventLog>().Single(), "_eventLog");
        File.WriteAllText(Path.Combine(_dir, "junk.xyz"), "no model");
        // the open tools hear the Clear and the empty scenery's missing model
        _main.OnImportObjects([TwoQuads()]);
        Tool<EarthCurveEditorForm>("Earth curve editor...");
        var animations = Tool<AnimationEditorForm>("Animation editor...");
        _main.OnImportObjects([Path.Combine(_dir, "junk.xyz")]);
        Application.DoEvents();
        Assert.Contains(log.Rows.Cast<System.Data.DataRow>(), r => ((string)r[2]).StartsWith("No reader supports reading object"));
        animations.Close();
        // A successful open clears the log, so the error row is gone.
        _main.OnImportObjects([TwoQuads()]);
        Application.DoEvents();
        Assert.DoesNotContain(log.Rows.Cast<System.Data.DataRow>(), r => ((string)r[2]).StartsWith("No reader supports reading object"));
    }

    [Fact]
    public void ExportedObjectReadsBackInTwoFormats()
    {
        var model = Open();
        // Each export is awaited through the counter, which is then reset to zero. The file is
        // read back and must give the quad's two triangles.
        foreach (var (name, format) in new[] { ("out.obj", ShortFormat.OBJ), ("out.gltf", ShortFormat.GLTF) })
        {
            EventDistributor.Instance.OnExportObject(new ExporterParametersObject { FileName = Path.Combine(_dir, name), Format = format, Object = model });
            WaitFor(() => _exports > 0);
            _exports = 0;
            _main.OnImportObjects([Path.Combine(_dir, name)]);
            Assert.Equal(2, Triangles(_main.ActiveModel));
        }
    }

    private class ExportCounter(Action finished) : IReceiveExportFinished
    {
        /// <summary>
        /// Forwards the distributor's export-finished call to the counter delegate.
        /// </summary>
        public void OnExportFinished() => finished();
    }

    [Fact]
    public void EditIsUndoneAndRedone()
    {
        Open();
        var info = Tool<ObjectInformationForm>("Object information...");
        Click(info, "cmdEditGUID_Click");
        Get<TextBox>(info, "txtName").Text = "renamed";
        // txtName_Leave commits the typed name, and that is the edit the Edit menu then undoes.
        Click(info, "txtName_Leave");
        var edit = _main.Controls.OfType<MenuStrip>().Single().Items.Cast<ToolStripMenuItem>().Single(m => m.Text == "&Edit");
        // The Edit menu's items are used by position: 0 undoes and 1 redoes.
        edit.DropDownItems[0].PerformClick();
        Assert.Equal("quad", _main.ActiveModel.Name);
        edit.DropDownItems[1].PerformClick();
        Assert.Equal("renamed", _main.ActiveModel.Name);
        edit.DropDownItems[0].PerformClick();
        Assert.Equal("quad", _main.ActiveModel.Name);
        // an edit after an undo leaves the undone state as it was
        _main.ActiveModel.Name = "second";
        EventDistributor.Instance.OnObjectChanged(ObjectChangeLevel.MinorChange, _main.ActiveModel, info, "Change name");
        // Undoing the new edit returns to "quad", the state the earlier undo left, not to
        // "renamed".
        edit.DropDownItems[0].PerformClick();
        Assert.Equal("quad", _main.ActiveModel.Name);

        Get<TextBox>(info, "txtGUID").Text = "no guid";
        Call(info, "txtGUID_Validating", null, new System.ComponentModel.CancelEventArgs());
        // Validating text that is not a GUID shows the error label.
        Assert.True(Get<Label>(info, "lblGUIDError").Visible);
    }

    [Fact]
    public void ConvertWizardCompilesTheModelAndItsTexturesIntoAnAddonFolder()
    {
        // The latitude set here ends up on the placement the wizard makes, which is checked at the
        // end.
        ModelConverterXUISettings.Default.LastLatitude = 47;
        var wizard = Tool<ConvertWizardForm>("Convert wizard...");
        Assert.Equal(["You need to load an object first"], Answer(() => Click(wizard, "cmdConvert_Click")));
        int sceneries = 0;
        // Counts only NewScenery changes, to check that importing through the wizard makes a new
        // scenery exactly once.
        EventDistributor.Instance.SceneryChanged += (level, _) => sceneries += level == SceneryChangeLevel.NewScenery ? 1 : 0;
        Call(wizard, "RaiseImportObject", TwoQuads());
        // The import runs on the reader's BackgroundWorker. The test waits until a model is active
        // and the worker has finished.
        var reader = Get<System.ComponentModel.BackgroundWorker>(_main.ObjectReaderInfo, "bw");
        WaitFor(() => _main.ActiveModel != null && !reader.IsBusy);
        Assert.Equal(1, sceneries);
        Get<TextBox>(wizard, "txtOutputFolder").Text = _dir;
        Get<RadioButton>(wizard, "optFSX").Checked = true;
        Click(wizard, "cmdConvert_Click");
        WaitFor(() => _exports > 0);
        // The wizard writes scenery/two.bgl, and both textures go into a texture folder beside it.
        Assert.True(File.Exists(Path.Combine(_dir, "scenery", "two.bgl")));
        Assert.Equal(2, Directory.GetFiles(Path.Combine(_dir, "texture")).Length);
        Assert.Equal(47.0, _main.Scenery.ActiveObjectPlacement.Latitude);
    }

    [Fact]
    public void ConvertWizardChoosesThePreferredSimulator()
    {
        // The settings are static, so their old values are kept here and restored in finally.
        var (version, folder) = (FsUtilsSettingsWrapper.PreferredFsVersion, FsUtilsSettingsWrapper.P3Dv4Path);
        FsUtilsSettingsWrapper.PreferredFsVersion = FsVersion.Prepar3Dv4;
        FsUtilsSettingsWrapper.P3Dv4Path = _dir;
        try
        {
            var wizard = Tool<ConvertWizardForm>("Convert wizard...");
            Assert.True(Get<RadioButton>(wizard, "optP3Dv4").Checked);
            Assert.False(Get<RadioButton>(wizard, "optFSX").Checked);
        }
        finally
        {
            (FsUtilsSettingsWrapper.PreferredFsVersion, FsUtilsSettingsWrapper.P3Dv4Path) = (version, folder);
        }
    }

    [Fact]
    public void BatchConverterRunsTwoOperatorsOnTwoFilesWithSettingsFromAnMbcFile()
    {
        // The output folder exists, but the form's first check still refuses, because the form's
        // output text box is still empty.
        string output = Directory.CreateDirectory(Path.Combine(_dir, "out")).FullName;
        Modal<BatchConvertForm>("Batch convert...", form =>
        {
            Assert.Equal(["Please enter a valid output folder first"], Answer(() => Click(form, "cmdProcess_Click")));
            string[] files = [Copy("EvviRex.Object.Reader/quad.obj"), TwoQuads()];
            // The files arrive as a drop of two paths, in the form a drag onto the list would
            // give.
            Call(form, "lstFiles_DragDrop", null, new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
            var menu = Get<Button>(form, "cmdAddOperator").ContextMenuStrip.Items.Cast<ToolStripItem>();
            menu.Single(i => i.Text == "Scale object").PerformClick();
            menu = Get<Button>(form, "cmdAddOperator").ContextMenuStrip.Items.Cast<ToolStripItem>();
            menu.Single(i => i.Text == "Rename object").PerformClick();
            var converter = Get<BatchConverter>(form, "_batchConverter");
            // Operators are held in click order: scale at index 0, rename at index 1.
            var scale = (ScaleModel)converter.Operators[0];
            scale.ScaleX = scale.ScaleY = scale.ScaleZ = 2;
            ((RenameObject)converter.Operators[1]).Name = "renamed";
            Get<TextBox>(form, "txtOutputFolder").Text = output;
            var exporter = Get<ComboBox>(form, "cmbExporter");
            // The exporter box lists the writer's short formats in order, so the OBJ index selects
            // the OBJ writer.
            exporter.SelectedIndex = _main.ObjectWriterInfo.GetShortFormats().IndexOf(ShortFormat.OBJ);

            // saved, emptied and loaded again as the form's Save and Load buttons do
            string mbc = Path.Combine(_dir, "batch.mbc");
            var serializer = new BatchConverterXmlSerializer(Get<BatchOperatorFactory>(form, "_batchOperatorFactory"));
            // SetBatchConverterOptions copies the controls into the converter before the save.
            // UpdateFromBatchConverterOptions copies them back after the load. Setting the
            // exporter to 0 in between checks that the load restores it.
            Call(form, "SetBatchConverterOptions");
            serializer.Save(converter, mbc);
            converter.ClearOperators();
            exporter.SelectedIndex = 0;
            serializer.Load(mbc, converter);
            Call(form, "UpdateFromBatchConverterOptions");
            Assert.Equal(2.0, ((ScaleModel)converter.Operators[0]).ScaleY);

            Click(form, "cmdProcess_Click");
            // The converter empties its file list as it works. Both files must have been exported
            // before the output is checked.
            WaitFor(() => _exports >= 2 && converter.Files.Count == 0);
            Assert.True(File.Exists(Path.Combine(output, "quad.obj")) && File.Exists(Path.Combine(output, "two.obj")));
        });
        _main.OnImportObjects([Path.Combine(output, "quad.obj")]);
        // Read back outside the form, the scaled quad's X size must be 2.
        Assert.Equal(2.0, _main.ActiveModel.GetBoundingBox(0, false).Size.X, 3);
    }

    [Fact]
    public void GroundPolygonWizardWritesAGroundPolygonBgl()
    {
        var wizard = Tool<GroundPolyWizard>("Ground polygon wizard...");
        Assert.Equal(["Please load an object first"], Answer(() => Click(wizard, "cmdConvert_Click")));
        Call(wizard, "RaiseImportObject", TwoQuads());
        WaitFor(() => _main.ActiveModel != null);
        // The output defaults to the model's folder and name, with a .bgl extension.
        Assert.Equal(Path.Combine(_dir, "two.bgl"), Get<TextBox>(wizard, "txtOutput").Text);
        // two clicks on the Material header leave row i on material i
        var grid = Get<DataGridView>(wizard, "layerGridView");
        // Column 0, row -1 is the Material header cell, clicked with the left button.
        for (int i = 0; i < 2; i++)
            Call(grid, "OnColumnHeaderMouseClick", new DataGridViewCellMouseEventArgs(0, -1, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)));
        Assert.Equal(Get<ObjectModel>(wizard, "_objectModel").MaterialList.Select(m => m.DisplayName), grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
        // a P3D write that throws (its folder is missing) puts draw-call batching back and unlocks the form
        ObjectWriterSettingsWrapper.P3Dv4_BGLCompPath = ObjectWriterSettingsWrapper.FSX_BGLCompPath;
        ObjectWriterSettingsWrapper.P3Dv4_XtoMDLPath = ObjectWriterSettingsWrapper.FSX_XtoMDLPath;
        Get<RadioButton>(wizard, "optP3Dv4").Checked = true;
        Get<TextBox>(wizard, "txtOutput").Text = Path.Combine(_dir, "missing", "two.bgl");
        // The convert's confirmation is answered Yes, and the failing write's exception comes out
        // through Click.
        Assert.ThrowsAny<Exception>(() => Answer(() => Click(wizard, "cmdConvert_Click"), DialogResult.Yes));
        // After the failure, draw-call batching is on again and Convert is enabled, so the second
        // convert below can run.
        Assert.True(ObjectWriterSettingsWrapper.DrawcallBatching && Get<Button>(wizard, "cmdConvert").Enabled);
        Get<TextBox>(wizard, "txtOutput").Text = Path.Combine(_dir, "two.bgl");
        Get<RadioButton>(wizard, "optFSX").Checked = true;
        Answer(() => Click(wizard, "cmdConvert_Click"), DialogResult.Yes);
        // The write finishes later, so the test waits for the file.
        WaitFor(() => File.Exists(Path.Combine(_dir, "two.bgl")));
    }

    [Fact]
    public void GroundPolygonWizardTakesAnOutputTypedFromTheRootOn()
    {
        var wizard = Tool<GroundPolyWizard>("Ground polygon wizard...");
        // A bare root path; the texture folder must follow it as typed.
        string root = Path.GetPathRoot(_dir);
        Get<TextBox>(wizard, "txtOutput").Text = root;
        Assert.Equal(root, Get<TextBox>(wizard, "txtTextureFolder").Text);
    }

    [Fact]
    public void SceneBuilderWizardMergesPlacedModelsIntoOneObject()
    {
        // The triangle count of one copy, taken from the model that the scene's placements refer
        // to.
        int placedOnce = Triangles(Open("EvviRex.Object.Processor/quad9.mdl"));
        var wizard = Tool<SceneBuilderWizard>("Scene builder wizard...");
        var files = Get<ListBox>(wizard, "lstBGLFiles");
        files.Items.Add(Copy("EvviRex.ObjectConverter/scenery/places.bgl"));
        // With only the BGL listed, two placements refer to models the wizard cannot find.
        Click(wizard, "CmdGenerateSceneClick");
        Assert.Equal("Missing objects: 2", Get<Label>(wizard, "lblMissing").Text);
        // The missing GUIDs are shown in one message box, whose text must contain this GUID.
        Assert.Contains("11111111-2222-3333-4444-555555555555", Answer(() => Click(wizard, "CmdShowMissingGUIDsClick")).Single());

        files.Items.Add(Copy("EvviRex.Object.Processor/scene.xml"));
        Click(wizard, "CmdGenerateSceneClick");
        // Adding the XML gives four placements, and the merged model holds four copies of the
        // quad's triangles.
        Assert.Equal("Placed objects: 4", Get<Label>(wizard, "lblPlaced").Text);
        Assert.Equal(4 * placedOnce, Triangles(_main.ActiveModel));
        // The merged object is both the window's model and the scenery's active model.
        Assert.Same(_main.Scenery.ActiveObjectModel, _main.ActiveModel);
    }

    [Fact]
    public void ScaMacrosBecomeBglCompXmlPlacements()
    {
        Copy("EvviRex.Object.Reader/quadx.mdl");
        // The MDL is moved into a folder of its own, which the form takes as its MDL folder.
        string mdl = Directory.CreateDirectory(Path.Combine(_dir, "mdl")).FullName;
        File.Move(Path.Combine(_dir, "quadx.mdl"), Path.Combine(mdl, "quadx.mdl"));
        var form = Tool<SCAtoXMLConverterForm>("SCA to XML...");
        Assert.Equal(["Please enter valid input in all fields"], Answer(() => Click(form, "cmdConvert_Click")));
        Get<TextBox>(form, "txtScaFile").Text = Copy("EvviRex.ModelConverterX.UI/sca/places.sca");
        Get<TextBox>(form, "txtXmlFile").Text = Path.Combine(_dir, "places.xml");
        Get<TextBox>(form, "txtMDLFolder").Text = mdl;
        Get<TextBox>(form, "txtAPIFolder").Text = _dir;
        Click(form, "cmdConvert_Click");
        var xml = System.Xml.Linq.XDocument.Load(Path.Combine(_dir, "places.xml"));
        var names = xml.Descendants("LibraryObject").Select(o => (string)o.Attribute("name")).ToList();
        Assert.Equal(2, names.Count);
        // Of the distinct names, exactly one differs from the braced empty GUID.
        Assert.Single(names.Distinct(), n => n != "{" + Guid.Empty + "}");
    }

    [Fact]
    public void ApronXmlBecomesAScasmSurfaceType()
    {
        var form = Tool<Xml2SurfaceTypeForm>("XML to surface type...");
        Assert.Equal(["Please enter a valid XML and SCA file"], Answer(() => Click(form, "cmdConvert_Click")));
        Get<TextBox>(form, "txtXmlFile").Text = Copy("EvviRex.ModelConverterX.UI/sca/apron.xml");
        Get<TextBox>(form, "txtScaFile").Text = Path.Combine(_dir, "apron_surfacetype.sca");
        Click(form, "cmdConvert_Click");
        // The SCA output must hold exactly one line starting with "Area(".
        Assert.Single(File.ReadAllLines(Path.Combine(_dir, "apron_surfacetype.sca")), l => l.StartsWith("Area("));
    }

    [Fact]
    public void HierarchyEditorAddsAnimationAndTransformationAndItsEditorsChangeThemAndTheVertices()
    {
        _main.OnImportObjects([TwoQuads()]);
        // The first part of the two-quad model, selected in the scene graph tree so the animation
        // and transformation are added to it.
        var part = (MeshPart)_main.ActiveModel.ModelPartList[0];
        var editor = Tool<HierarchyEditor>("Hierarchy editor...");
        var tree = Get<TreeListView>(editor, "lstSceneGraph");
        tree.SelectedObject = part;
        Click(editor, "addAnimationToolStripMenuItem1_Click");
        Click(editor, "addTransformationToolStripMenuItem_Click");
        var details = Get<TreeView>(editor, "tvwNode");
        // Finds the first detail node, at the top level or one level down, whose Tag is of type T.
        TreeNode Detail<T>() => details.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>().Prepend(n)).First(n => n.Tag is T);

        details.SelectedNode = Detail<Animation>();
        // The key editor is modal, so it is worked inside Modal: one key is added, and OK closes
        // it.
        Modal<AnimationKeyEditor>(() => Click(editor, "EditAnimationToolStripMenuItemClick"), keys =>
        {
            Click(keys, "CmdAddKeyClick");
            Click(keys, "CmdOkClick");
        });
        Assert.Single(part.TransformItems.OfType<Animation>().Single().Keys);

        details.SelectedNode = Detail<Transformation>();
        Modal<TransformationEditor>(() => Click(editor, "EditTransformationToolStripMenuItemClick"), transformation =>
        {
            Get<NumericUpDown>(transformation, "txtTransX").Value = 5;
            Click(transformation, "CmdOkClick");
        });
        // Matrix entry [0, 3] holds the X translation, set to 5 in the editor.
        Assert.Equal(5.0, part.TransformItems.OfType<Transformation>().Single().Matrix.Data[0, 3], 6);

        tree.SelectedObject = part;
        Click(editor, "editVerticesToolStripMenuItem_Click");
        var vertices = Application.OpenForms.OfType<VertexEditor>().Single();
        var grid = Get<DataGridView>(vertices, "grdData");
        grid.Rows[0].Cells[1].Value = 3.5f;
        Click(vertices, "tlstiApply_Click");
        // Row 0, cell 1 holds the first position value, and Apply writes it into PositionArray[0].
        Assert.Equal(3.5f, part.PositionArray[0]);
        // These event arguments have no public constructor, so the non-public one is called with
        // column 1, row 0 and the value "x".
        var wrong = (DataGridViewCellValidatingEventArgs)Activator.CreateInstance(typeof(DataGridViewCellValidatingEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null, [1, 0, "x"], null);
        Call(vertices, "grdData_CellValidating", grid, wrong);
        // A value that is not a number is refused by setting Cancel.
        Assert.True(wrong.Cancel);
    }

    [Fact]
    public void MaterialEditorConvertsTexturesMinimizesDrawcallsAndAppliesTemplates()
    {
        _main.OnImportObjects([TwoQuads()]);
        // AllowBloom is cleared on material 0, so it is the property the template later carries to
        // material 1.
        _main.ActiveModel.MaterialList[0].AllowBloom = false;
        var editor = Tool<MaterialEditorForm>("Material editor...");
        var folder = Get<ToolStripTextBox>(editor, "txtTextureFolder");
        folder.Text = Path.Combine(_dir, "none");
        Assert.Equal(["Please select a valid and existing texture folder first"], Answer(() => Click(editor, "CmdUpdateTexturesButtonClick")));
        folder.Text = Directory.CreateDirectory(Path.Combine(_dir, "textures")).FullName;
        Get<ToolStripComboBox>(editor, "cmbTextureFormats").ComboBox.SelectedItem = TextureFormatWrite.DDS;
        TextureSettingsWrapper.ImageToolPath = Path.Combine(_dir, "none.exe");   // no ImageTool: one message, nothing renamed
        Assert.Equal(["ImageTool not found, please set the correct location in the options"], Answer(() => Click(editor, "CmdUpdateTexturesButtonClick")));
        Assert.Equal(["blue.png", "red.png"], _main.ActiveModel.TextureList.OrderBy(t => t));
        TextureSettingsWrapper.ImageToolPath = Path.Combine(Tools, "ImageTool.exe");
        Click(editor, "CmdUpdateTexturesButtonClick");
        // Both PNG textures are converted to DDS files in the chosen texture folder.
        Assert.Equal(["blue.dds", "red.dds"], Directory.GetFiles(folder.Text).Select(Path.GetFileName).OrderBy(f => f));

        var tabs = Get<TabControl>(editor, "tabMat");
        tabs.SelectedIndex = 1;
        Get<ListView>(editor, "lstTextures").Items[0].Selected = true;
        Click(editor, "lstTextures_DoubleClick");
        // Double-clicking a texture opens the converter window, whose image must be 8 pixels wide.
        Assert.Equal(8, Get<ITextureImage>(Application.OpenForms.OfType<TextureConverterForm>().Single(), "_tex").Width);

        // a user template made from the red material's AllowBloom, applied to the blue one
        Modal<MaterialTemplateEditor>(() => Click(editor, "CmdTemplateEditorClick"), templates =>
        {
            // Creating a template with no property ticked and no name gives one message.
            Assert.Equal(["Please select a material, tick its properties and enter a name"], Answer(() => Call(templates, "CreateTemplate")));
            var properties = Get<CheckedListBox>(templates, "_lstProperties");
            properties.SetItemChecked(properties.Items.IndexOf("AllowBloom"), true);
            Get<TextBox>(templates, "_txtName").Text = "no bloom";
            Call(templates, "CreateTemplate");
        });
        // The template is chosen by its index in the editor's template list.
        Get<ToolStripComboBox>(editor, "cmbTemplates").SelectedIndex = Get<List<MaterialTemplate>>(editor, "_templates").FindIndex(t => t.Name == "no bloom");
        tabs.SelectedIndex = 0;
        Get<ListView>(editor, "lstMaterials").Items[1].Selected = true;
        Click(editor, "CmdApplyTemplateClick");
        Assert.False(_main.ActiveModel.MaterialList[1].AllowBloom);
        Modal<MaterialTemplateEditor>(() => Click(editor, "CmdTemplateEditorClick"), templates =>
        {
            Get<ListBox>(templates, "_lstTemplates").SelectedIndex = 2;
            Call(templates, "RemoveTemplate");
        });
        // Removing the template at index 2 must delete the "no bloom" file from the template
        // folder.
        Assert.False(File.Exists(Path.Combine(MaterialTemplateEditor.TemplateFolder, "no bloom.mcxmat")));

        // a colour typed into the grid, set as Mono's grid sets it on Enter: the edit is reported, so
        // the editor's list follows it and the material can be selected again
        var materials = Get<ListView>(editor, "lstMaterials");
        materials.SelectedIndices.Clear();
        materials.Items[0].Selected = true;
        // The diffuse color is found by label under the Colors category.
        var diffuse = GridRoot(Get<PropertyGrid>(editor, "grdProperties")).GridItems["Colors"].GridItems["Diffuse color"];
        Assert.True((bool)Call(diffuse, "SetValue", "0, 255, 0", null));
        var undo = Get<UndoRedo>(_main, "_undoRedo");
        // The grid edit went into the undo history under this text.
        Assert.Equal("Change material property", undo.NextUndoText());
        materials.Items[1].Selected = true;
        materials.Items[0].Selected = true;
        undo.Undo();   // the two materials alike again for the minimizer

        Click(editor, "cmdPredictDrawcalls_Click");
        Click(editor, "cmdMinimizeDrawcalls_Click");
        // With the two materials alike again, minimizing leaves one material, and the scenery
        // still holds one model.
        Assert.Single(_main.ActiveModel.MaterialList);
        Assert.Single(_main.Scenery.ObjectModelList);
    }

    [Fact]
    public void AnimationEditorSelectsAndFixesAnimations()
    {
        var animation = AnimatedQuad();
        var editor = Tool<AnimationEditorForm>("Animation editor...");
        // The renderer state records whether each animation is selected.
        var state = Get<Object.Renderer.RendererState>(_main, "_rendererState");
        Assert.Equal(["turn"], Get<ListView>(editor, "lstAnims").Items.Cast<ListViewItem>().Select(i => i.Text));
        Click(editor, "cmdSelectNone_Click");
        Assert.False(state.GetAnimationState(animation));
        Get<TextBox>(editor, "txtSearchText").Text = "TU";
        // The search ignores case: "TU" selects "turn".
        Click(editor, "cmdSelectNameContaining_Click");
        Assert.True(state.GetAnimationState(animation));

        Call(editor, "SetAnimationFrame", false, 99.0);   // past the end: back to the first frame
        Assert.Equal(0, Get<NumericUpDown>(editor, "txtAnimFrame").Value);
        Get<NumericUpDown>(editor, "txtAnimFrame").Value = 10;
        Click(editor, "cmdFixSelectedAnimations_Click");
        Assert.False(_main.ActiveModel.HasAnimation());
        // Fixing at frame 10 leaves the model with no animation and puts the quad's min X at -1.
        Assert.Equal(-1.0, _main.ActiveModel.GetBoundingBox(0, false).Min.X, 3);
    }

    [Fact]
    public void AttachedObjectEditorAddsRenamesAndGeneratesPlatforms()
    {
        _main.OnImportObjects([TwoQuads()]);
        var model = _main.ActiveModel;
        var editor = Tool<AttachedObjectEditor>("Attached object editor...");
        Click(editor, "menuItemAddLight_Click");
        Click(editor, "menuItemAddEffect_Click");
        // The effect is listed before the light even though the light was added first, so index 1
        // below is the light.
        Assert.Equal(["attpt_effect00", "attpt_light00"], model.AttachedObjectList.Select(a => a.Name));

        var light = model.AttachedObjectList[1];
        Get<ListBox>(editor, "lstObjects").SelectedItem = light;
        var name = GridRoot(Get<PropertyGrid>(editor, "grdProperty")).GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).Single(i => i.Label == "Name");
        // a typed value goes in through Mono's grid item, which reports the new value as OldValue too
        Assert.Equal(["The attachpoint needs to have an unique name"], Answer(() => name.GetType().GetMethod("SetValue").Invoke(name, ["attpt_effect00", null])));
        // The duplicate name is refused, and the light keeps its name.
        Assert.Equal("attpt_light00", light.Name);

        // The auto-platform options are accepted as they stand by setting OK, which closes the
        // window. Two platforms result.
        Modal<AttachedObjectAutoPlatform>(() => Click(editor, "cmdAutoPlatform_Click"), options => options.DialogResult = DialogResult.OK);
        Assert.Equal(2, model.AttachedObjectList.OfType<AttachedPlatform>().Count());
        Click(editor, "CmdRemoveAllPlatformClick");
        Assert.Empty(model.AttachedObjectList.OfType<AttachedPlatform>());
    }

    [Fact]
    public void AircraftCfgEditorEditsTheContactPoints()
    {
        Open();
        var editor = Tool<AircraftCfgEditor>("Aircraft.cfg editor...");
        var text = Get<DigitalRune.Windows.TextEditor.GUI.TextEditorControl>(editor, "cfgEditor");
        Assert.False(text.Enabled);   // an object without aircraft.cfg
        foreach (var file in new[] { "aircraft.cfg", "model/model.cfg", "model/quad9.mdl" })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(_dir, file)));
            // Lays out aircraft.cfg, model.cfg and the MDL under the test folder in the same
            // relative places as in the data folder.
            File.Copy(Path.Combine(Data, "EvviRex.Object.Reader/aircraft", file), Path.Combine(_dir, file));
        }
        _main.OnImportObjects([Path.Combine(_dir, "aircraft.cfg")]);
        Assert.True(text.Enabled);
        var point = _main.ActiveModel.NodeList.OfType<CfgContactPoint>().Single();
        double before = point.Position.Z;
        // Editing the text moves the contact point at once, before anything is saved.
        text.Document.TextContent = text.Document.TextContent.Replace("0.0, 0.0, -3.0,", "0.0, 0.0, -5.0,");
        Assert.NotEqual(before, _main.ActiveModel.NodeList.OfType<CfgContactPoint>().Single().Position.Z);
        Click(editor, "TlstiSaveClick");
        // Saving writes the edited text back into aircraft.cfg.
        Assert.Contains("0.0, 0.0, -5.0,", File.ReadAllText(Path.Combine(_dir, "aircraft.cfg")));
    }

    [Fact]
    public void ModelDefEditorShowsTheUsedDefinitionsAndMarksBrokenXml()
    {
        FsUtilsSettingsWrapper.ModelDefPath = Copy("EvviRex.ModelConverterX.UI/sca/modeldef.xml");
        FsUtilsSettingsWrapper.Save();
        // The path is saved and the cached instance dropped, so the next use loads the copied
        // file.
        ModelDef.Instance = null;
        AnimatedQuad();
        var editor = Tool<ModelDefEditor>("ModelDef editor...");
        var text = Get<DigitalRune.Windows.TextEditor.GUI.TextEditorControl>(editor, "xmlEditor");
        Assert.Contains("\"turn\"", text.Document.TextContent);   // only the names the model uses
        Assert.DoesNotContain("\"other\"", text.Document.TextContent);
        var usedOnly = Get<ToolStripCheckBox>(editor, "tlstiShowUsedOnly").CheckBoxControl;
        Call(usedOnly, "OnClick", EventArgs.Empty);   // as Mono's check box takes a mouse click: toggles, then raises Click
        Assert.Contains("\"other\"", text.Document.TextContent);
        Call(usedOnly, "OnClick", EventArgs.Empty);
        Assert.DoesNotContain("\"other\"", text.Document.TextContent);

        Click(editor, "CmdEditModeClick");
        // The Animation element is left unclosed, so the editor must put an error marker on the
        // text.
        text.Document.TextContent = "<ModelInfo><Animation name=\"x\"></ModelInfo>";
        Assert.NotEmpty(Get<System.Collections.IList>(text.Document.MarkerStrategy, "_markers"));
        Assert.True(ModelDef.Instance.ContainsAnimation("turn"));   // the last good definition stays
    }

    [Fact]
    public void ObjectInformationShowsTheStatisticsAndANewGuidFollowsToThePlacements()
    {
        _main.OnImportObjects([TwoQuads()]);
        var model = _main.ActiveModel;
        // A placement of the model is added by hand, so the new GUID can be seen following into
        // it.
        _main.Scenery.AddItem(new ObjectPlacement(47, 8, model.Guid));
        var info = Tool<ObjectInformationForm>("Object information...");
        Assert.Equal(["blue.png", "red.png"], Get<ListBox>(info, "lstTextures").Items.Cast<string>().OrderBy(t => t));
        Assert.Equal("4", Get<ListView>(info, "listView1").Items[0].SubItems[2].Text);   // triangles of the LOD
        var old = model.Guid;
        Click(info, "cmdNewGUID_Click");
        Assert.NotEqual(old, model.Guid);
        // The only placement now carries the model's new GUID.
        Assert.Equal(model.Guid, _main.Scenery.PlacementList.Single().GUID);
    }

    [Fact]
    public void MoveDialogAndEarthCurveEditorChangeTheGeometry()
    {
        _main.OnImportObjects([TwoQuads()]);
        var model = _main.ActiveModel;
        var move = Tool<MoveDialog>("Move...");
        Click(move, "cmdCenter_Click");
        Assert.Equal(-10, Get<NumericUpDown>(move, "txtXMove").Value);
        Click(move, "cmdMove_Click");
        // Centering proposes a move of -10 in X, and applying it puts the model's min X at -10.
        Assert.Equal(-10.0, model.GetBoundingBox(0, false).Min.X, 3);

        var curve = Tool<EarthCurveEditorForm>("Earth curve editor...");
        Assert.NotNull(_main.Scenery.ActiveObjectPlacement);   // made by its location control
        var geometry = Get<ComboBox>(curve, "cmbGeometryMode");
        geometry.SelectedItem = ProjectionCorrectionMode.RoundToFlat;   // conflicts with an uncorrected model: declined
        Assert.Single(Answer(() => Click(curve, "cmdCorrect_Click"), DialogResult.No));
        Assert.Equal(0.0, model.GetBoundingBox(0, false).Min.Z);
        geometry.SelectedItem = ProjectionCorrectionMode.FlatToRound;
        Click(curve, "cmdCorrect_Click");
        // Flat-to-round correction must take the model's min Z below 0.
        Assert.True(model.GetBoundingBox(0, false).Min.Z < 0);
    }

    [Fact]
    public void ObjectPlacementAddsStepsAndRemovesPlacements()
    {
        var model = Open();
        var form = Tool<ObjectPlacementForm>("Object placement...");
        Assert.False(Get<Button>(form, "cmdRemovePosition").Enabled);   // nothing placed yet
        Click(form, "cmdAddPosition_Click");
        // The second position is added with a random heading.
        Get<CheckBox>(form, "chkRandomHeading").Checked = true;
        Click(form, "cmdAddPosition_Click");
        Assert.Equal(2, _main.Scenery.GetPlacementList(model.Guid).Count);
        var second = _main.Scenery.ActiveObjectPlacement;
        Click(form, "cmdNextPosition_Click");
        Assert.NotSame(second, _main.Scenery.ActiveObjectPlacement);
        Click(form, "cmdRemovePosition_Click");
        // Stepping moves the cursor off the second placement, and removing the placement it lands
        // on leaves only the second one.
        Assert.Same(second, _main.Scenery.PlacementList.Single());
    }

    [Fact]
    public void SceneryObjectsEditorMergesReplacesAndRemovesModels()
    {
        var quad = Open();
        var editor = Tool<SceneryObjectsEditor>("Scenery objects...");
        var list = Get<ListView>(editor, "lstObjects");
        // Merge asks for a file, and ChooseFile answers with the two-quad OBJ.
        ChooseFile(() => Click(editor, "cmdMerge_Click"), TwoQuads());
        Assert.Equal(2, _main.Scenery.ObjectModelList.Count);
        Assert.Equal(2, list.Items.Count);

        // XOR with 1 turns index 0 into 1 and 1 into 0, picking the row of the model that is not
        // the quad in the editor's sorted order.
        list.Items[Get<Scenery>(editor, "_currentScenery").SortedObjectModelList.IndexOf(quad) ^ 1].Selected = true;
        Assert.NotSame(quad, _main.ActiveModel);   // the selected model is the window's now
        var guid = _main.ActiveModel.Guid;
        ChooseFile(() => Click(editor, "cmdReplace_Click"), Copy("EvviRex.Object.Processor/quad9.mdl"));
        // The replaced model keeps its GUID and takes the quad9 geometry of two triangles.
        Assert.Equal(guid, _main.Scenery.ObjectModelList.Last().Guid);
        Assert.Equal(2, Triangles(_main.Scenery.ObjectModelList.Last()));

        list.Items[0].Selected = true;
        Click(editor, "cmdRemove_Click");
        Assert.Single(_main.Scenery.ObjectModelList);
    }

    [Fact]
    public void CoordinateConverterTurnsAFlatOffsetIntoLatitude()
    {
        var form = Tool<CoordinateConverterForm>("Coordinate converter...");
        Get<NumericUpDown>(form, "txtYFlat").Value = 1000;
        // 1000 m north of 0,0 is about 0.009 degrees, since one degree of latitude is about 111
        // km.
        Assert.InRange((double)Get<NumericUpDown>(form, "txtLatPos").Value, 0.0089, 0.0091);   // 1 km north of 0,0
    }

    [Fact]
    public void MdlTweakerChangesTheRadiusOfAnMdl()
    {
        var tweaker = Tool<MdlTweakerForm>("MDL tweaker...");
        Click(tweaker, "cmdSaveMDL_Click");   // nothing opened yet: no dialog, nothing written
        ChooseFile(() => Click(tweaker, "cmdMDLFile_Click"), Copy("EvviRex.ModelConverterX.UI/mdl/quadx.mdl"));
        Get<NumericUpDown>(tweaker, "txtRadius").Value = 50;
        string saved = Path.Combine(_dir, "tweaked.mdl");
        // Saved, then opened in a second tweaker window, the radius reads back as 50.
        ChooseFile(() => Click(tweaker, "cmdSaveMDL_Click"), saved);
        var again = Tool<MdlTweakerForm>("MDL tweaker...");
        ChooseFile(() => Click(again, "cmdMDLFile_Click"), saved);
        Assert.Equal(50, Get<NumericUpDown>(again, "txtRadius").Value);
    }

    [Fact]
    public void MdlTweakerOpensAnMdlWithoutBoundingBox()
    {
        var tweaker = Tool<MdlTweakerForm>("MDL tweaker...");
        ChooseFile(() => Click(tweaker, "cmdMDLFile_Click"), Copy("EvviRex.Object.Processor/quad9.mdl"));   // FS2004: no BBOX section
        // Setting a bounding-box field on an MDL that has none must not throw, and the file path
        // stays shown.
        Get<NumericUpDown>(tweaker, "txtBBoxXmax").Value = 5;
        Assert.Equal(Path.Combine(_dir, "quad9.mdl"), Get<TextBox>(tweaker, "txtMDLFile").Text);
    }

    [Fact]
    public void MissingTextureFinderReportsTheTexturesItCannotFind()
    {
        TwoQuads();
        // The OBJ and MTL go into a scenery folder, with red.png in a texture folder beside it.
        // blue.png is deleted, so it is the only texture left missing.
        string library = Path.Combine(Directory.CreateDirectory(Path.Combine(_dir, "scenery")).FullName, "two.obj");
        File.Move(Path.Combine(_dir, "two.obj"), library);
        File.Move(Path.Combine(_dir, "two.mtl"), Path.Combine(_dir, "scenery", "two.mtl"));
        File.Move(Path.Combine(_dir, "red.png"), Path.Combine(Directory.CreateDirectory(Path.Combine(_dir, "texture")).FullName, "red.png"));
        File.Delete(Path.Combine(_dir, "blue.png"));
        var finder = Tool<MissingTextureFinder>("Missing texture finder...");
        Assert.False(Get<ToolStripButton>(finder, "tlstiScan").Enabled);   // no library yet
        ChooseFile(() => Click(finder, "tlstiAddLibrary_Click"), library);
        Click(finder, "tlstiScan_Click");
        string report = Path.Combine(_dir, "report.txt");
        ChooseFile(() => Click(finder, "tlstiSaveReport_Click"), report);
        // The report names the library by file name and indents each missing texture by two
        // spaces.
        Assert.Equal(["Missing textures for library: two.obj", "  blue.png"], File.ReadAllLines(report));
    }

    [Fact]
    public void ObjectReportHasTheRenderersImage()
    {
        _main.OnImportObjects([TwoQuads()]);
        var form = Tool<GenerateObjectReportForm>("Object report...");
        Assert.Equal(Path.Combine(_dir, "two.html"), Get<TextBox>(form, "txtOutputFile").Text);
        // Turned off so the report is not shown after it is generated.
        Get<CheckBox>(form, "chkShowOutput").Checked = false;
        Click(form, "cmdGenerate_Click");
        string html = File.ReadAllText(Path.Combine(_dir, "two.html"));
        var image = System.Text.RegularExpressions.Regex.Match(html, "src=\"([^\"]+)\"").Groups[1].Value;
        using var bitmap = new System.Drawing.Bitmap(Path.Combine(_dir, image.Replace('\\', '/')));   // browsers read a backslash in a link as /
        // Some pixel across the image's middle row must be red, from the red-textured quad.
        Assert.Contains(Enumerable.Range(0, bitmap.Width), x => bitmap.GetPixel(x, bitmap.Height / 2).R > 200 && bitmap.GetPixel(x, bitmap.Height / 2).B < 80);
    }

    [Fact]
    public void OptionsStoreTheSettingsOnOk()
    {
        string modelDef = Copy("EvviRex.ModelConverterX.UI/sca/modeldef.xml");
        Modal<Options>("&Options...", options =>
        {
            Get<NumericUpDown>(options, "numUndoMemory").Value = 100;
            Get<TextBox>(options, "txtModelDefXml").Text = modelDef;
            Click(options, "tlstiOk_Click");
        });
        // OK stores both values in their settings classes.
        Assert.Equal(100, ModelConverterXUISettings.Default.MaximumUndoMemory);
        Assert.Equal(modelDef, FsUtilsSettingsWrapper.ModelDefPath);
        // a setting left at its default comes back from the save with it, not empty (a black 3D view)
        Assert.Equal(System.Drawing.Color.FromArgb(140, 170, 210), Saved("EvviRex.Object.Renderer.Renderer3DSettings, EvviRex.Object.Renderer", "BackgroundColorDay"));
    }

    /// <summary>A setting as a fresh instance of its settings class reads it from the saved user settings.</summary>
    private static object Saved(string settings, string name)
    {
        // The true argument allows a settings class whose constructor is not public. The getter
        // then reads the value the fresh instance loaded from the saved settings.
        var fresh = Activator.CreateInstance(Type.GetType(settings, true), true);
        return fresh.GetType().GetProperty(name).GetValue(fresh);
    }
}
