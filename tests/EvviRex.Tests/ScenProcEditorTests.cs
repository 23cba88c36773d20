/*
 * UI tests for the scenProc editor windows, driven through reflection. Get reads private fields
 * such as designer controls, Call invokes private handlers by name and argument count, and Wait
 * pumps the message loop until a condition holds or 60 seconds pass. Script writes a script into
 * its own temp folder beside features.geojson, and Open shows the main window on it and waits for
 * the work done after loading. The tests cover completion, tooltips, saving, running, validation
 * markers, batch mode, the texture filter editor, the options form, the LOD/QMID calculator and
 * the autogen merge tool. Dispose restores the working directory after each test and disposes the
 * test thread context.
 */
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DigitalRune.Windows.TextEditor;
using DigitalRune.Windows.TextEditor.Document;
using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.GUI.Completion;
using Emgu.CV;
using EvviRex.Autogen;
using EvviRex.Object.Writer;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.DataModel.TextureFilter;
using EvviRex.scenProc.Editor;
using EvviRex.Utils.FS;
using Xunit;

namespace EvviRex.Tests;

/// <summary>The scenery processor editor (EvviRex.scenProc.Editor): its window on scripts, the texture filter editor, options and tools.</summary>
public class ScenProcEditorTests : IDisposable
{
    private readonly string _cwd = Directory.GetCurrentDirectory(); // the processor works in the script's folder
    private static readonly string Data = Path.Combine(AppContext.BaseDirectory, "data");
    /// <summary>
    /// Reaches both public and non-public instance members, so tests can read designer fields and
    /// call event handlers directly.
    /// </summary>
    private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    private readonly TestThreadContext _context = new();

    public void Dispose()
    {
        // The working directory is restored so that a later test does not resolve relative paths
        // in another test's script folder.
        Directory.SetCurrentDirectory(_cwd);
        _context.Dispose();
    }

    /// <summary>
    /// Looks the field up on the runtime type by exact name. A wrong name makes GetField return
    /// null, and the call then throws.
    /// </summary>
    private static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, Any).GetValue(o);
    /// <summary>
    /// Picks the one method with this name and parameter count; Single throws if there is none or
    /// more than one such overload.
    /// </summary>
    private static object Call(object o, string method, params object[] args) =>
        o.GetType().GetMethods(Any).Single(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(o, args);

    /// <summary>
    /// Polls every 20 ms and pumps Application.DoEvents so that timers and BackgroundWorker
    /// completion events run on this thread. The final assert turns a timeout into a test failure.
    /// </summary>
    private static void Wait(Func<bool> done)
    {
        var end = DateTime.Now.AddSeconds(60);
        while (!done() && DateTime.Now < end)
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
        Assert.True(done());
    }

    /// <summary>Writes the script beside a copy of features.geojson in a new folder.</summary>
    private static string Script(string text)
    {
        // A new GUID folder for each script keeps runs apart, and the local copy of
        // features.geojson lets scripts name it by a relative path.
        string dir = Path.Combine(Path.GetTempPath(), "scenproc025", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.Copy(Path.Combine(Data, "EvviRex.scenProc.Steps", "features.geojson"), Path.Combine(dir, "features.geojson"));
        File.WriteAllText(Path.Combine(dir, "test.spc"), text);
        return Path.Combine(dir, "test.spc");
    }

    /// <summary>Opens the window on a script and waits until the validation and quick scan after loading are done.</summary>
    private static MainWindow Open(string spc)
    {
        Gdal.Initialize();
        scenProcSettings.Default.CheckPathAtStartup = false;
        var window = new MainWindow(new[] { spc });
        window.Show();
        // Waits until the validation timer and the attribute scan timer have stopped and the scan
        // worker is idle, so later assertions do not race with the work done after loading.
        Wait(() => !Get<System.Windows.Forms.Timer>(window, "validateTimer").Enabled && !Get<System.Windows.Forms.Timer>(window, "scanAttrTimer").Enabled
                    && !Get<System.ComponentModel.BackgroundWorker>(window, "bwScan").IsBusy);
        return window;
    }

    /// <summary>Closes the window.</summary>
    private static void Close(MainWindow window)
    {
        // The private unsavedChanges flag is cleared first, so edits made by a test no longer
        // count as unsaved when the window closes.
        window.GetType().GetField("unsavedChanges", Any).SetValue(window, false);
        window.Close();
    }

    /// <summary>Runs the window as Main does, until it closes itself.</summary>
    private static void RunBatch(params string[] args)
    {
        scenProcSettings.Default.CheckPathAtStartup = false;
        var window = new MainWindow(args);
        // Application.Run blocks until the window closes itself, so a batch run that never closes
        // would hang the test.
        Application.Run(window);
    }

    private static string Log(MainWindow window)
    {
        // Each call writes the event log to a new temp file and returns its text.
        string file = Path.GetTempFileName();
        Get<EventLog.EventLog>(window, "eventLog1").WriteEventLogToFile(file);
        return File.ReadAllText(file);
    }

    private static string[] Completion(MainWindow window, int line, int column, char typed)
    {
        var editor = Get<TextEditorControl>(window, "txtConfiguration");
        editor.ActiveTextAreaControl.Caret.Line = line;
        editor.ActiveTextAreaControl.Caret.Column = column;
        var provider = (ICompletionDataProvider)Call(window, "GetCompletionProvider");
        // The provider is asked for completions as if the given character had just been typed, and
        // only the text of each entry is returned.
        return provider.GenerateCompletionData(null, editor.ActiveTextAreaControl, typed).Select(d => d.Text).ToArray();
    }

    [Fact]
    public void OpensAScriptCompletesStepsAndArgumentsShowsTooltipsAndSaves()
    {
        string spc = Script("ImportOGR|features.geojson|*|*|NOREPROJ\n");
        var window = Open(spc);
        var editor = Get<TextEditorControl>(window, "txtConfiguration");
        Assert.StartsWith("ImportOGR|features.geojson|*|*|NOREPROJ", editor.Text);

        // Appending text marks the document as changed, so the title shows ".spc*".
        editor.Document.TextContent += "SplitGrid|AGN|*\nExp";
        Assert.Contains(".spc* - v", window.Text);
        Assert.Contains("ExportOGR", Completion(window, 2, 3, 'p'));
        Assert.Contains("NOREPROJ", Completion(window, 0, 32, 'N'));

        var args = (ToolTipRequestEventArgs)Activator.CreateInstance(typeof(ToolTipRequestEventArgs), Any, null, new object[] { new TextLocation(2, 1), true }, null);
        Call(window, "txtConfiguration_ToolTipRequest", editor, args);
        Assert.Contains("Split the features", (string)args.GetType().GetProperty("ToolTipText", Any).GetValue(args));

        Call(window, "cmdSave_Click", window, EventArgs.Empty);
        // Carriage returns are removed before comparing, since the saved file may use CRLF line
        // endings.
        Assert.EndsWith("SplitGrid|AGN|*\nExp", File.ReadAllText(spc).Replace("\r", ""));
        // After saving, the asterisk is gone from the title.
        Assert.Contains(".spc - v", window.Text);
        Close(window);
    }

    [Fact]
    public void RunsTheScriptWithLogAndProgressAndScansAttributes()
    {
        // The script imports the features, splits them into a grid and sets B to yes where
        // building is not empty. It then exports only those features to b.gpkg in the script's
        // folder.
        string spc = Script("ImportOGR|features.geojson|*|*|NOREPROJ\nSplitGrid|0.005|*\nAddAttribute|building<>\"\"|String;B|yes\nExportOGR|B=\"yes\"|GPKG|b.gpkg|b\n");
        var window = Open(spc);
        var run = Get<ToolStripButton>(window, "cmdRun");
        // the bar takes only the progress that arrives while the worker is busy, which a short run may have left
        int progress = 0;
        // The handler keeps the largest percentage seen, since events can arrive out of step with
        // the run button.
        Get<System.ComponentModel.BackgroundWorker>(window, "bwRun").ProgressChanged += (_, e) => progress = Math.Max(progress, e.ProgressPercentage);
        Call(window, "cmdRun_Click", window, EventArgs.Empty);
        // progress events are posted, so the last may arrive after the run button is enabled again
        Wait(() => run.Enabled && progress > 0);
        Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(spc), "b.gpkg")));
        Assert.Contains("Read 7 features from file", Log(window));
        Assert.Contains("scenProc finished processing", Log(window));

        // The shared attribute summary is cleared first, so the building key can only come from
        // this scan.
        AttributeSummaryDictionary.Instance.Clear();
        Call(window, "cmdScanAttributes_Click", window, EventArgs.Empty);
        Wait(() => run.Enabled);
        Assert.Contains("Finished attribute scan", Log(window));
        Assert.Contains("building", AttributeSummaryDictionary.Instance.Dictionary.Keys);
        Close(window);
    }

    [Fact]
    public void AMistakeGetsAWaveLineAndAnErrorMessage()
    {
        // The second line names a step that does not exist.
        var window = Open(Script("ImportOGR|features.geojson|*|*|NOREPROJ\nNoSuchStep|1\n"));
        // Validation is called directly rather than waiting for the validation timer.
        Call(window, "ValidateDocument");
        var document = Get<TextEditorControl>(window, "txtConfiguration").Document;
        // The marker list is read through reflection.
        var markers = (IEnumerable<Marker>)document.MarkerStrategy.GetType().GetProperty("Markers", Any).GetValue(document.MarkerStrategy);
        Marker marker = Assert.Single(markers);
        Assert.Equal(MarkerType.WaveLine, marker.MarkerType);
        Assert.Equal(document.GetLineSegment(1).Offset, marker.Offset);
        Assert.Contains("Failed to find processing step NoSuchStep", Log(window));
        Close(window);
    }

    [Fact]
    public void BatchModeRunsWithVariablesWritesTheLogAndCloses()
    {
        // The @0@ placeholder is replaced by the first batch variable given on the command line.
        string spc = Script("ImportOGR|features.geojson|*|*|NOREPROJ\nExportOGR|*|GPKG|@0@|all\n");
        string log = Path.Combine(Path.GetDirectoryName(spc), "run.log");
        Gdal.Initialize();
        // The arguments are the script, /run, /log with the log path, and then "all.gpkg" as
        // variable 0.
        RunBatch(spc, "/run", "/log", log, "all.gpkg");
        Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(spc), "all.gpkg")));
        Assert.Contains("Read 7 features from file", File.ReadAllText(log));

        // too few variables for the placeholders: nothing runs
        File.Delete(log);
        // Without a value for @0@, the log reports missing variables and the import never runs.
        RunBatch(spc, "/run", "/log", log);
        Assert.Contains("Not enough batch variables provided", File.ReadAllText(log));
        Assert.DoesNotContain("Read 7 features", File.ReadAllText(log));
    }

    [Fact]
    public void TextureFilterEditorTrainsOnSamplePointsSavesAndOpensTheChain()
    {
        Gdal.Initialize();
        string tf2 = Path.Combine(Path.GetTempPath(), "scenproc025", Guid.NewGuid().ToString("N"), "chain.tf2");
        Directory.CreateDirectory(Path.GetDirectoryName(tf2));
        using (var editor = new TextureFilterEditor())
        {
            editor.Show();
            var chain = Get<TextureFilterChain>(editor, "_textureFilter");
            // The image is added to the chain and to the editor's image list.
            Call(editor, "AddImageToList", chain.AddTestImage(Path.Combine(Data, "EvviRex.scenProc.DataModel", "ml.tif"), true));
            // Simulates choosing the Svm entry in the steps menu, which adds the step by its step
            // name.
            Call(editor, "MnuStepsItemClicked", editor, new ToolStripItemClickedEventArgs(new ToolStripMenuItem(new Svm().StepName())));
            var svm = chain.GetDetectionSteps().OfType<Svm>().Single();
            svm.InputConnectors[0].ConnectedOutputConnector = chain.InputImage.OutputConnectors[0];
            chain.OutputImage.InputConnectors[0].ConnectedOutputConnector = svm.OutputConnectors[0];
            Get<ListView>(editor, "lstImages").Items[0].Selected = true;
            var tabs = Get<TabControl>(editor, "tabControl1");
            tabs.SelectedTab = Get<TabPage>(editor, "tabSamplePoints");
            // Selecting the image and the sample points tab lets the editor notice the ML step;
            // the test waits until it has.
            Wait(() => Get<bool>(editor, "_hasMlStep"));

            // a click on the preview samples class 1 (the bright right half of ml.tif); class 0 is a Ctrl+click
            var preview = Get<Emgu.CV.UI.ImageBox>(editor, "picImage");
            // A left click at x 3, y 1 of the preview adds a class 1 sample at (3, 1), the same
            // point the data model test uses.
            Call(editor, "picImage_MouseClick", preview, new MouseEventArgs(MouseButtons.Left, 1, 3, 1, 0));
            svm.AddSamplePoint("ml.tif", new Point(0, 0), 0);
            svm.AddSamplePoint("ml.tif", new Point(0, 3), 0);
            Call(editor, "cmdTrainMl_Click", editor, EventArgs.Empty);
            Assert.Equal(MlStepTrainingStatus.Trained, chain.GetMlStepsTrainingStatus());

            // The output step is selected as the preview, so UpdateImage renders the whole chain
            // into _mat.
            editor.GetType().GetField("_selectedStep", Any).SetValue(editor, chain.OutputImage);
            Call(editor, "UpdateImage");
            Assert.Equal(new byte[] { 0, 0, 255, 255 }, Get<Mat>(editor, "_mat").GetRawData().Take(4));
            // The chain is saved before this editor is disposed, so the second editor reads it
            // back from the file.
            chain.Save(tf2);
        }
        using (var editor = new TextureFilterEditor())
        {
            editor.Show();
            Call(editor, "LoadTextureFilterConfiguration", tf2);
            Assert.Equal("ml.tif", Get<ListView>(editor, "lstImages").Items[0].Text);
            // Sample points are listed in the order they were added: first the click, then the two
            // class 0 points.
            Assert.Equal(new[] { "X=3, Y=1, Class=1", "X=0, Y=0, Class=0", "X=0, Y=3, Class=0" },
                Get<ListView>(editor, "lstSamplePoints").Items.Cast<ListViewItem>().Select(i => i.Text));
        }
    }

    [Fact]
    public void RemovingASamplePointRemovesItFromEveryMlStep()
    {
        Gdal.Initialize();
        using var editor = new TextureFilterEditor();
        editor.Show();
        var chain = Get<TextureFilterChain>(editor, "_textureFilter");
        Call(editor, "AddImageToList", chain.AddTestImage(Path.Combine(Data, "EvviRex.scenProc.DataModel", "ml.tif"), true));
        for (int i = 0; i < 2; i++)
            Call(editor, "MnuStepsItemClicked", editor, new ToolStripItemClickedEventArgs(new ToolStripMenuItem(new Svm().StepName())));
        Get<ListView>(editor, "lstImages").Items[0].Selected = true;
        Get<TabControl>(editor, "tabControl1").SelectedTab = Get<TabPage>(editor, "tabSamplePoints");
        Wait(() => Get<bool>(editor, "_hasMlStep"));
        // The click adds a sample, and removing that list entry must leave no samples in either
        // Svm step, which the sum per step checks.
        Call(editor, "picImage_MouseClick", Get<Emgu.CV.UI.ImageBox>(editor, "picImage"), new MouseEventArgs(MouseButtons.Left, 1, 3, 1, 0));
        Get<ListView>(editor, "lstSamplePoints").Items[0].Selected = true;
        Call(editor, "tlstiRemoveSamplePoint_Click", editor, EventArgs.Empty);
        Assert.Equal(new[] { 0, 0 }, chain.GetMlSteps().Select(s => s.Samples.Values.Sum(l => l.Count)));
    }

    [Fact]
    public void OptionsSavePathsAndSettingsOnlyWhenValid()
    {
        // An empty folder stands in as the simulator path, and BGLComp.exe beside the tests serves
        // as the compiler path.
        string sim = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "scenproc025", "fsx")).FullName;
        string bglComp = Path.Combine(AppContext.BaseDirectory, "Tools", "BGLComp.exe");
        // The global paths are saved here so the finally block can put them back.
        string oldFsx = FsUtilsSettingsWrapper.FsxPath, oldP3Dv6 = FsUtilsSettingsWrapper.P3Dv6Path;
        try
        {
            using var form = new OptionsForm();
            // Clears every text box and unchecks every chk box except chkExperimentalSteps, so
            // validation starts from a known state.
            foreach (FieldInfo f in form.GetType().GetFields(Any))
            {
                if (f.GetValue(form) is TextBox box) box.Text = "";
                if (f.GetValue(form) is CheckBox check && f.Name.StartsWith("chk") && f.Name != "chkExperimentalSteps") check.Checked = false;
            }
            Get<CheckBox>(form, "chkFSX").Checked = true;
            Get<TextBox>(form, "txtFSXBGLComp").Text = bglComp;
            Assert.False(form.AreSettingsValid()); // FSX is on, its folder empty
            // The invalid folder box is coloured red.
            Assert.Equal(Color.Red, Get<TextBox>(form, "txtFSX").ForeColor);

            Get<TextBox>(form, "txtFSX").Text = sim;
            Get<RadioButton>(form, "optFSX").Checked = true;
            Get<CheckBox>(form, "chkExperimentalSteps").Checked = true;
            Get<CheckBox>(form, "chkP3Dv6").Checked = true;
            Get<TextBox>(form, "txtP3Dv6").Text = sim;
            // With a valid folder the save handler closes with OK and writes the paths, the
            // preferred version and the auto-complete flags to the settings.
            Call(form, "cmdSave_Click", form, EventArgs.Empty);
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.Equal(sim, FsUtilsSettingsWrapper.FsxPath);
            Assert.Equal(bglComp, ObjectWriterSettingsWrapper.FSX_BGLCompPath);
            Assert.Equal(FsVersion.FSX, scenProcSettings.Default.PreferredVersion);
            Assert.True(scenProcSettings.Default.FSX_AutoComplete && !scenProcSettings.Default.P3Dv4_AutoComplete);
            Assert.True(scenProcDataModelSettings.Default.UseExperimentalSteps);
            Assert.True(scenProcSettings.Default.P3Dv6_AutoComplete);
            Assert.Equal(sim, FsUtilsSettingsWrapper.P3Dv6Path);
            using var reopened = new OptionsForm(); // shows the saved P3D v6 choice again
            Assert.True(Get<CheckBox>(reopened, "chkP3Dv6").Checked);
            Assert.Equal(sim, Get<TextBox>(reopened, "txtP3Dv6").Text);
        }
        finally
        {
            FsUtilsSettingsWrapper.FsxPath = oldFsx;
            FsUtilsSettingsWrapper.P3Dv6Path = oldP3Dv6;
            // These two settings are reset to false rather than to their earlier values.
            scenProcSettings.Default.P3Dv6_AutoComplete = false;
            scenProcDataModelSettings.Default.UseExperimentalSteps = false;
        }
    }

    [Fact]
    public void LodQmidCalculatorNamesTheTileOfACoordinateAndReadsANameBack()
    {
        using var form = new LodQmidCalculatorForm();
        Get<NumericUpDown>(form, "txtLat").Value = 52.001m;
        Get<NumericUpDown>(form, "txtLon").Value = 5.001m;
        // Typing a coordinate fills in the tile name and its bounds, which are 0.3515625 degrees
        // of latitude by 0.46875 degrees of longitude.
        Assert.Equal("0112203210", Get<TextBox>(form, "txtName").Text);
        Assert.Equal(new[] { 51.6796875m, 52.03125m, 4.6875m, 5.15625m },
            new[] { "txtLatMin", "txtLatMax", "txtLonMin", "txtLonMax" }.Select(n => Get<NumericUpDown>(form, n).Value));

        // Entering a shorter name works in reverse: it selects LOD 6 and QMID 4 and leaves the
        // text as typed.
        Get<TextBox>(form, "txtName").Text = "01122032";
        Assert.Equal(6, Get<ComboBox>(form, "cmbLOD").SelectedItem);
        Assert.Equal(4, Get<ComboBox>(form, "cmbQMID").SelectedItem);
        Assert.Equal("01122032", Get<TextBox>(form, "txtName").Text);
    }

    [Fact]
    public void AutogenMergeToolJoinsTilesOfTheSameName()
    {
        // A text autogen tile with location 0123 and variant 3; the encoder writes it as
        // 0123an3.agn, the name the copy below relies on.
        const string header = "Location 0123\nVariant 3\nGenericBuildingTexture gb.bmp\nRowHouseTexture Default\nBuildingHeights 0.5 0.25 0.15 0.1\nVegetationClasses 4 7\nVegetationDensity 0.4 0.8\nVegetationHeights 2 5.5 8 12.25\n";
        string root = Path.Combine(Path.GetTempPath(), "scenproc025", Guid.NewGuid().ToString("N"));
        string[] inputs = { Path.Combine(root, "a"), Path.Combine(root, "b") };
        string output = Path.Combine(root, "out");
        foreach (string dir in inputs.Append(output)) Directory.CreateDirectory(dir);
        for (int i = 0; i < 2; i++)
        {
            // Each input folder gets one library object whose GUID ends in the loop index, so the
            // two tiles differ.
            File.WriteAllText(Path.Combine(root, "tile.txt"), header + $"AgnLibraryObject {{1a2b3c4d-0000-1111-2222-33334444555{i}}} 100 200 0.5 0.5 3 4\n");
            new AgnEncoderX().Encode(AgnTile.ParseTXT(Path.Combine(root, "tile.txt")), inputs[i]);
        }
        // Only folder a has a second tile, 0124.
        File.Copy(Path.Combine(inputs[0], "0123an3.agn"), Path.Combine(inputs[0], "0124an3.agn"));

        // Two output tiles are written: 0123 joins one object from each folder, and 0124 keeps its
        // single object.
        Assert.Equal(2, AutogenMergeToolForm.MergeFolders(inputs, output));
        Assert.Equal(2, new AgnDecoder().Decode(Path.Combine(output, "0123an3.agn")).NumberOfObjects);
        Assert.Equal(1, new AgnDecoder().Decode(Path.Combine(output, "0124an3.agn")).NumberOfObjects);
    }
}
