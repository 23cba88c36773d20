/*
 * Builds library creator sessions in-process. A MainForm is opened empty or on a saved XML, and
 * models are added through its private AddMDL. SaveForm and OptionsForm are driven by setting
 * their private controls and calling their click handlers through reflection. Each test gets its
 * own temporary folders, deleted in Dispose. The BGLComp paths the tests set are global settings.
 */
using System.Reflection;
using System.Windows.Forms;
using EvviRex.LibraryCreatorXML;
using EvviRex.Object.DataModel;
using EvviRex.Object.Writer;
using EvviRex.Utils.FS;
using Xunit;

namespace EvviRex.Tests;

/// <summary>
/// Library creator (EvviRex.LibraryCreatorXML) jobs through MainForm, SaveForm, OptionsForm and the listings. Models are
/// data/EvviRex.LibraryCreatorXML: house.mdl (FSX, GUID and two textures), shed.mdl (FS2004), notamodel.mdl (text).
/// </summary>
public class LibraryCreatorTests : IDisposable
{
    private readonly List<string> _folders = new();

    public void Dispose()
    {
        // xUnit makes one instance per test, so this removes only that test's folders; the
        // recursive delete also clears whatever the saves wrote.
        _folders.ForEach(f => Directory.Delete(f, true));
    }

    private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "EvviRex.LibraryCreatorXML");
    private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    /// <summary>
    /// A Type as target means a static method invoked with no instance; otherwise the object's own
    /// type is searched, public or not.
    /// </summary>
    private static object Call(object o, string name, params object[] args) =>
        (o as Type ?? o.GetType()).GetMethod(name, Any).Invoke(o is Type ? null : o, args);

    /// <summary>
    /// Creates library creator types by name, so classes such as the listings can be reached
    /// without a compile-time reference.
    /// </summary>
    private static object New(string type, params object[] args) =>
        Activator.CreateInstance(typeof(MainForm).Assembly.GetType("EvviRex.LibraryCreatorXML." + type), args);

    private static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, Any).GetValue(o);

    private string TempFolder()
    {
        var folder = Path.Combine(Path.GetTempPath(), "lc051-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        _folders.Add(folder);
        return folder;
    }

    private static MainForm NewLibrary(params string[] models)
    {
        var form = new MainForm(new string[0]);
        // File New starts a fresh active scenery before the models are added one by one.
        Call(form, "mnuFileNew_Click", null, EventArgs.Empty);
        foreach (var model in models)
            Call(form, "AddMDL", model);
        return form;
    }

    private static SaveForm NewSaveForm(MainForm form) => new(Field<Scenery>(form, "activeScenery"));

    private static ObjectReference Reference(string model) =>
        (ObjectReference)Call(typeof(MainForm), "CreateObjectReference", Path.Combine(Data, model));

    [Fact]
    public void AddReplaceAndRemoveModels()
    {
        var copy = Path.Combine(TempFolder(), "house2.mdl");
        File.Copy(Path.Combine(Data, "house.mdl"), copy);
        using var form = NewLibrary(Path.Combine(Data, "house.mdl"));
        var scenery = Field<Scenery>(form, "activeScenery");
        var tree = Field<TreeView>(form, "tvwMDL");
        Assert.Equal(FsVersion.FSX, scenery.Version);
        Assert.Equal("house", tree.Nodes[0].Text);
        // Under the model node, the second child shows the GUID read from house.mdl.
        Assert.Equal("GUID: 0123abcd-4567-89ef-0011-223344556677", tree.Nodes[0].Nodes[1].Text);

        // With a child node selected, ReplaceMDL swaps the model of its parent entry. The single
        // reference then points at the copy, and the node is renamed after the new file.
        tree.SelectedNode = tree.Nodes[0].Nodes[2];
        Call(form, "ReplaceMDL", copy);
        Assert.Equal(copy, Assert.Single(scenery.ObjectReferenceList).Path);
        Assert.Equal("house2", tree.Nodes[0].Text);

        tree.SelectedNode = tree.Nodes[0];
        // Removing the only model empties the list, and the library version falls back to Unknown.
        Call(form, "cmdRemove_Click", null, EventArgs.Empty);
        Assert.Empty(scenery.ObjectReferenceList);
        Assert.Equal(FsVersion.Unknown, scenery.Version);
    }

    [Fact]
    public void FileThatIsNoModelHasNoVersion()
    {
        // CheckValidMDL shows "... is not a valid MDL file" for this version.
        Assert.Equal(FsVersion.Unknown, Reference("notamodel.mdl").Statistics.Version);
        Assert.Equal(FsVersion.FS2004, Reference("shed.mdl").Statistics.Version);
    }

    [Theory]
    [InlineData("house.mdl", true, FsVersion.FSX)]
    [InlineData("shed.mdl", false, FsVersion.FS2004)]
    public void SavedLibraryXmlOpensAgain(string model, bool relativePaths, FsVersion version)
    {
        var xml = Path.Combine(TempFolder(), "lib.xml");
        using var form = NewLibrary(Path.Combine(Data, model));
        var reference = Field<Scenery>(form, "activeScenery").ObjectReferenceList[0];
        using (var save = NewSaveForm(form))
        {
            Field<TextBox>(save, "txtXMLName").Text = xml;
            Call(save, "SaveXML", relativePaths);
        }
        // The XML sits in a temp folder and the model in the data folder, so relative paths start
        // with ../ and absolute ones do not.
        Assert.Equal(relativePaths, File.ReadAllText(xml).Contains("sourceFile=\"../"));

        using var opened = new MainForm(new[] { xml });
        var loaded = Assert.Single(Field<Scenery>(opened, "activeScenery").ObjectReferenceList);
        Assert.Equal(version, Field<Scenery>(opened, "activeScenery").Version);
        Assert.Equal(reference.GUID, loaded.GUID);
        // Reopening reads the models again, so statistics exist and the version matches the
        // model's.
        Assert.True(loaded.HasStatistics());
    }

    [Fact]
    public void GuidOfAModelNotFoundIsCopiedAsTheTreeShowsIt()
    {
        var folder = TempFolder();
        var model = Path.Combine(folder, "shed.mdl");
        var xml = Path.Combine(folder, "lib.xml");
        File.Copy(Path.Combine(Data, "shed.mdl"), model);
        using (var form = NewLibrary(model))
        using (var save = NewSaveForm(form))
        {
            Field<TextBox>(save, "txtXMLName").Text = xml;
            Call(save, "SaveXML", true);
        }
        // With the model deleted, the reopened entry has no statistics, but its GUID still comes
        // from the XML.
        File.Delete(model);

        using var opened = new MainForm(new[] { xml });
        var tree = Field<TreeView>(opened, "tvwMDL");
        tree.SelectedNode = tree.Nodes[0];   // drawn red: no statistics
        Call(opened, "mnuCopyClip_Click", null, EventArgs.Empty);

        // The clipboard holds the bare GUID: the tree text without its "GUID: " prefix.
        Assert.Equal(tree.Nodes[0].Nodes[1].Text, "GUID: " + Clipboard.GetText());
    }

    [Fact]
    public void SaveCompilesBglAndWritesEzSceneryText()
    {
        var folder = TempFolder();
        // BGLComp.exe is expected in a Tools folder next to the test assembly.
        ObjectWriterSettingsWrapper.FSX_BGLCompPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tools", "BGLComp.exe");
        using var form = NewLibrary(Path.Combine(Data, "house.mdl"));
        using (var save = NewSaveForm(form))
        {
            Field<TextBox>(save, "txtBGLName").Text = Path.Combine(folder, "lib.bgl");
            Field<TextBox>(save, "txtXMLName").Text = Path.Combine(folder, "lib.xml");
            Field<CheckBox>(save, "chkEZTXT").Checked = true;
            Call(save, "cmdSave_Click", null, EventArgs.Empty);
        }

        Assert.True(File.Exists(Path.Combine(folder, "lib.bgl")));
        Assert.Contains("sourceFile=\"../", File.ReadAllText(Path.Combine(folder, "lib.xml")));   // the library XML, not the BGL writer's
        // The EZ text file has one line per model: the braced GUID, a space, and the model name.
        Assert.Equal("{0123abcd-4567-89ef-0011-223344556677} house", File.ReadAllText(Path.Combine(folder, "lib.txt")).Trim());
        Assert.Equal(Path.Combine(folder, "lib.xml"), Field<Scenery>(form, "activeScenery").Path);

        // A second save in the session, to the remembered names: BGLComp's output reaches no closed dialog's log.
        File.Delete(Path.Combine(folder, "lib.bgl"));
        File.Delete(Path.Combine(folder, "lib.txt"));
        using (var again = NewSaveForm(form))
            Call(again, "cmdSave_Click", null, EventArgs.Empty);
        Assert.True(File.Exists(Path.Combine(folder, "lib.bgl")));
        Assert.Contains("sourceFile=\"../", File.ReadAllText(Path.Combine(folder, "lib.xml")));
        Assert.True(File.Exists(Path.Combine(folder, "lib.txt")));
    }

    [Fact]
    public void ListingsOfGuidsSBuilderObjectsAndTextures()
    {
        var folder = TempFolder();
        var scenery = new Scenery { Path = "lib.xml" };
        scenery.AddItem(Reference("house.mdl"));
        var shed = Reference("shed.mdl");
        scenery.AddItem(shed);
        // Carriage returns are dropped so the listings compare the same whatever line ending they
        // were written with.
        string Listing(string name) => File.ReadAllText(Path.Combine(folder, name)).Replace("\r", "");

        Call(New("GuidListing", scenery), "Create", Path.Combine(folder, "guids.txt"));
        Call(New("SBuilderListing", scenery), "Create", Path.Combine(folder, "sb9.txt"), FsVersion.FS2004);
        Call(New("SBuilderListing", scenery), "Create", Path.Combine(folder, "sbx.txt"), FsVersion.FSX);
        Call(New("TextureListing", scenery), "Create", Path.Combine(folder, "textures.txt"));

        // shed.mdl is an FS2004 model, so its GUID is converted to FS2004 form, as the listings
        // print it.
        var shed9 = GuidConverter.FSXtoFS2004(shed.GUID);
        Assert.Equal($"{{0123abcd-4567-89ef-0011-223344556677}} house\n{shed9} shed\n", Listing("guids.txt"));
        // The [lib] header comes from the scenery path lib.xml. The first number after each GUID
        // is 1 in the FS2004 listing and 2 in the FSX one.
        Assert.Equal($"[lib]\n0123abcd89ef45673322110077665544 1 10 5 1 house\n{shed9} 1 2 3 1 shed\n", Listing("sb9.txt"));
        Assert.Equal($"[lib]\n{{0123abcd-4567-89ef-0011-223344556677}} 2 10 5 1 house\n{{{shed.GUID}}} 2 2 3 1 shed\n", Listing("sbx.txt"));
        // Only house.mdl has textures, two of them, one per line.
        Assert.Equal("house.dds\nroof.dds\n", Listing("textures.txt"));
    }

    [Fact]
    public void OptionsKeepOnlyExistingBglCompPaths()
    {
        var existing = Path.Combine(Data, "house.mdl");
        ObjectWriterSettingsWrapper.FS2004_BGLCompPath = existing;
        using var options = new OptionsForm();
        // A path that does not exist is not stored, so the setting keeps the file set above. An
        // existing path typed into the FSX box is taken at once.
        Field<TextBox>(options, "txtBGLComp9").Text = existing + ".missing";
        Assert.Equal(existing, ObjectWriterSettingsWrapper.FS2004_BGLCompPath);
        Field<TextBox>(options, "txtBGLCompX").Text = existing;
        Assert.Equal(existing, ObjectWriterSettingsWrapper.FSX_BGLCompPath);
    }
}
