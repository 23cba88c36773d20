/*
 * Builds the texture cache, readers, writers and undo/redo once and hands these same instances to
 * the 3D view and to each tool window the menus create. A file chosen in File > Open or passed to
 * OnImportObjects is read by the all-reader; its scenery and active model then go out as
 * SceneryChanged and ObjectChanged events, and OnSceneryChanged and OnObjectChanged adopt what
 * such events carry. The export entries only pick a file and format and raise ExportObject or
 * ExportScenery with the current object or scenery. Settings of every library are saved when the
 * window closes and after the options dialog.
 */
using EvviRex.EventLog;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Object.Reader;
using EvviRex.Object.Renderer;
using EvviRex.Object.Writer;
using EvviRex.Texture.Object;
using EvviRex.Texture.Reader;
using EvviRex.Texture.Writer;
using EvviRex.Utils;
using EvviRex.Utils.Error;
using EvviRex.Utils.FS;

namespace EvviRex.ModelConverterX.UI
{
    /// <summary>
    /// The model converter's main window: builds the shared services once, shows the current
    /// scenery's active model in the 3D view and opens the tools. Files are read here from File > Open
    /// and the command line; the scenery and model that the all-reader (which reads the imports of the
    /// wizards and the batch converter), wizards and editors send become the current ones.
    /// </summary>
    public class MainForm : Form, ITransmitSceneryChanged, IReceiveSceneryChanged,
        ITransmitObjectChanged, IReceiveObjectChanged, ITransmitExportObject, ITransmitExportScenery,
        ITransmitLoadPreviewState, IReceiveAnimationState
    {
        /// <summary>
        /// One searcher is given to the texture cache, both writer factories and the missing
        /// texture finder, so all of them look for textures the same way.
        /// </summary>
        private readonly TextureSearcher _textureSearcher = new();
        /// <summary>
        /// Set in the constructor and passed to the reader and processor factories, the writers,
        /// the converter service, undo/redo, the renderer and several tools, which all use this one
        /// instance.
        /// </summary>
        private readonly ITextureCache _textureCache;
        private readonly ITextureWriter _textureWriter = new AllTextureWriter();
        private readonly IErrorReporter _errorReporter = new ErrorHandler();
        private readonly ObjectReaderFactory _readerFactory;
        /// <summary>
        /// ObjectReaderInfo casts this reader to IReaderWriterInfo, so the reader that
        /// CreateAllReader returns must implement that interface as well.
        /// </summary>
        private readonly IAllObjectReader _allReader;
        private readonly AllObjectWriter _objectWriter;
        private readonly AllSceneryWriter _sceneryWriter;
        private readonly IRendererState _rendererState = new RendererState();
        private readonly TextureConverterService _textureConverterService;
        private readonly UndoRedo _undoRedo;
        private readonly Renderer3DControl _renderer;
        private readonly ToolStripMenuItem _undoItem = new("&Undo");
        private readonly ToolStripMenuItem _redoItem = new("&Redo");
        /// <summary>
        /// Updated by OnAnimationStateChanged; the hierarchy and animation editors receive its
        /// value once, when they are created.
        /// </summary>
        private double _animationTime;

        public event SceneryChanged SceneryChanged;
        public event ObjectChanged ObjectChanged;
        public event ExportObject ExportObject;
        public event ExportScenery ExportScenery;
        public event LoadPreviewState LoadPreviewState;

        public MainForm()
        {
            // Registered first: events run in registration order, so the window has adopted a new
            // scenery or model before any tool hears of it.
            EventDistributor.Instance.RegisterComponent(this);

            // The cache comes first because the reader and writer factories, the converter service
            // and undo/redo all take it in their constructors.
            _textureCache = new TextureCache(new AllTextureReader(), new DdsLoader(), _textureSearcher);
            _readerFactory = new ObjectReaderFactory(new ObjectProcessorFactory(_textureCache), _textureCache);
            _allReader = _readerFactory.CreateAllReader();
            var writerFactory = new ObjectWriterFactory(_textureSearcher, _textureCache);
            _objectWriter = new AllObjectWriter(writerFactory, _errorReporter);
            _sceneryWriter = new AllSceneryWriter(new SceneryWriterFactory(_textureSearcher, _textureCache), _errorReporter);
            _textureConverterService = new TextureConverterService(_textureCache, _textureWriter);
            _undoRedo = new UndoRedo(_textureCache);

            Text = Application.ProductName;
            ClientSize = new Size(1000, 720);
            // Horizontal orientation stacks the panels: the 3D view above, the event log below,
            // with the splitter 540 pixels down a 720-pixel-high client area.
            var split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal, SplitterDistance = 540 };
            _renderer = new Renderer3DControl { Dock = DockStyle.Fill };
            split.Panel1.Controls.Add(_renderer);
            split.Panel2.Controls.Add(new EventLog.EventLog { Dock = DockStyle.Fill });
            Controls.Add(split);
            // The menu is added after the split: docking places later-added controls first, so the
            // menu strip takes the top edge and the filled split gets the rest.
            Controls.Add(CreateMenu());
            _renderer.InitializeHandlers(_textureCache, _errorReporter, _rendererState, _allReader);

            FormClosing += (_, _) => SaveSettings();
            // Mono neither closes nor disposes the tools with their owner; left to the finalizer, their
            // controls are disposed after the X connection is gone and the exit ends in an exception.
            FormClosed += (_, _) => { foreach (var tool in OwnedForms) tool.Dispose(); };
        }

        /// <summary>The current scenery; files read and sceneries sent by the tools replace it.</summary>
        public Scenery Scenery { get; private set; } = new();

        /// <summary>
        /// Null until a scenery with an active model is adopted; AddTool and ExportActiveObject
        /// check for that before using it.
        /// </summary>
        public ObjectModel ActiveModel => Scenery.ActiveObjectModel;

        public IReaderWriterInfo ObjectReaderInfo => (IReaderWriterInfo)_allReader;
        public IReaderWriterInfo ObjectWriterInfo => _objectWriter;
        public IReaderWriterInfo SceneryWriterInfo => _sceneryWriter;

        private MenuStrip CreateMenu()
        {
            var menu = new MenuStrip();
            var file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("&Open...", null, (_, _) => Open());
            file.DropDownItems.Add("&Export object...", null, (_, _) => ExportActiveObject());
            file.DropDownItems.Add("Export &scenery...", null, (_, _) => ExportCurrentScenery());
            file.DropDownItems.Add("E&xit", null, (_, _) => Close());
            var edit = new ToolStripMenuItem("&Edit");
            _undoItem.Click += (_, _) => _undoRedo.Undo();
            _redoItem.Click += (_, _) => _undoRedo.Redo();
            edit.DropDownItems.AddRange(new ToolStripItem[] { _undoItem, _redoItem });
            // Enabled state and texts are recomputed each time the menu opens, so the entries name
            // the step that Undo or Redo would take now.
            edit.DropDownOpening += (_, _) =>
            {
                _undoItem.Enabled = _undoRedo.CanUndo();
                _undoItem.Text = "&Undo " + _undoRedo.NextUndoText();
                _redoItem.Enabled = _undoRedo.CanRedo();
                _redoItem.Text = "&Redo " + _undoRedo.NextRedoText();
            };
            var convert = new ToolStripMenuItem("&Convert");
            // Each factory runs on every click, so a tool receives the Scenery and ActiveModel
            // current at the moment it is opened, not at menu creation.
            AddTool(convert, "Convert wizard...", () => new ConvertWizardForm(_textureCache, ObjectReaderInfo, SceneryWriterInfo));
            // modal: while it is open, its converter treats every scenery read as a batch file
            AddTool(convert, "Batch convert...", () => new BatchConvertForm(_textureCache, _textureWriter, ObjectReaderInfo, ObjectWriterInfo, SceneryWriterInfo, _rendererState), modal: true);
            AddTool(convert, "Ground polygon wizard...", () => new GroundPolyWizard(_textureCache, ObjectReaderInfo));
            AddTool(convert, "Scene builder wizard...", () => new SceneBuilderWizard(_allReader));
            AddTool(convert, "SCA to XML...", () => new SCAtoXMLConverterForm(_readerFactory));
            AddTool(convert, "XML to surface type...", () => new Xml2SurfaceTypeForm());
            var model = new ToolStripMenuItem("&Model");
            // The true here is needsModel; without an active model the click shows a message
            // instead of opening the editor.
            AddTool(model, "Hierarchy editor...", () => new HierarchyEditor(ActiveModel, _animationTime), true);
            AddTool(model, "Material editor...", () => new MaterialEditorForm(ActiveModel, _textureCache), true);
            AddTool(model, "Animation editor...", () => new AnimationEditorForm(ActiveModel, _animationTime, _rendererState), true);
            AddTool(model, "Attached object editor...", () => new AttachedObjectEditor(ActiveModel), true);
            AddTool(model, "Aircraft.cfg editor...", () => new AircraftCfgEditor(Scenery, _readerFactory), true);
            AddTool(model, "ModelDef editor...", () => new ModelDefEditor(ActiveModel), true);
            AddTool(model, "Object information...", () => new ObjectInformationForm(Scenery), true);
            AddTool(model, "Move...", () => new MoveDialog(Scenery, ActiveModel), true);
            AddTool(model, "Earth curve editor...", () => new EarthCurveEditorForm(Scenery, ActiveModel), true);
            AddTool(model, "Object placement...", () => new ObjectPlacementForm(Scenery), true);
            // Needs no model check because Scenery starts as an empty instance and
            // OnSceneryChanged only ever assigns a Scenery, so it is never null.
            AddTool(model, "Scenery objects...", () => new SceneryObjectsEditor(Scenery, _allReader, ObjectReaderInfo));
            AddTool(model, "Object report...", () => new GenerateObjectReportForm(Scenery), true);
            var tools = new ToolStripMenuItem("&Tools");
            AddTool(tools, "Texture converter...", () => new TextureConverterForm());
            AddTool(tools, "Coordinate converter...", () => new CoordinateConverterForm());
            AddTool(tools, "MDL tweaker...", () => new MdlTweakerForm());
            AddTool(tools, "Missing texture finder...", () => new MissingTextureFinder(_textureSearcher, _allReader));
            tools.DropDownItems.Add("&Options...", null, (_, _) => ShowOptions());
            menu.Items.AddRange(new ToolStripItem[] { file, edit, convert, model, tools });
            return menu;
        }

        /// <summary>
        /// A menu entry that opens a tool window; the model tools need an opened model.
        /// </summary>
        private void AddTool(ToolStripMenuItem menu, string text, Func<Form> create, bool needsModel = false, bool modal = false)
        {
            menu.DropDownItems.Add(text, null, (_, _) =>
            {
                if (needsModel && ActiveModel == null)
                {
                    MessageBox.Show("Please open a model first", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // A modal tool is disposed by the using once ShowDialog returns; a modeless one is
                // shown with this window as owner, which puts it in OwnedForms for the disposal in
                // FormClosed.
                var tool = create();
                if (modal)
                    using (tool) tool.ShowDialog(this);
                else
                    tool.Show(this);
            });
        }

        private void ShowOptions()
        {
            using var options = new Options();
            options.ShowDialog(this);
            // saved at once (OK stores, Restore default resets): some parts read only saved paths
            SaveSettings();
            // With no active model there is nothing to resend, and the view keeps its current
            // settings until the next model arrives.
            if (ActiveModel != null)
            {
                // The view reads its settings again when the model is sent anew.
                ObjectChanged?.Invoke(ObjectChangeLevel.MinorChangeNoUndo, ActiveModel, this, "Options changed");
            }
        }

        public void Open()
        {
            // Returns null when the dialog is cancelled, in which case nothing is read.
            var file = OpenFileDialogOptions.SelectFileToImport(ObjectReaderInfo);
            if (file != null)
            {
                OnImportObjects(new[] { file });
            }
        }

        /// <summary>
        /// Reads each file through the all-reader; its scenery becomes the current one and its
        /// active model is shown.
        /// </summary>
        public void OnImportObjects(IEnumerable<string> filenames)
        {
            // Each file fully replaces the previous one, so with several names only the last
            // file's scenery stays current.
            foreach (var file in filenames)
            {
                // The view is cleared before reading, and LoadPreviewState brackets the read so
                // receivers know a load is in progress.
                ObjectChanged?.Invoke(ObjectChangeLevel.Clear, null, this, "Clear object");
                LoadPreviewState?.Invoke(true);
                // A result that is not a Scenery becomes a new empty Scenery, so the events below
                // still fire and the old scenery is replaced.
                var scenery = _allReader.ReadObject(file) as Scenery ?? new Scenery();
                LoadPreviewState?.Invoke(false);
                // Last file and recent-file list are recorded even when the read produced an empty
                // scenery.
                ModelConverterXUISettings.Default.LastFile = file;
                ModelConverterXUISettings.Default.RecentlyUsedFiles = LastOpenedFiles.SetRecentlyUsedFile(file, ModelConverterXUISettings.Default.RecentlyUsedFiles);
                Text = Application.ProductName + " - " + Path.GetFileName(file);
                // Scenery goes out before the model: once OnSceneryChanged has adopted it, the
                // model sent next equals Scenery.ActiveObjectModel and OnObjectChanged returns
                // without touching the list.
                SceneryChanged?.Invoke(SceneryChangeLevel.NewScenery, scenery);
                ObjectChanged?.Invoke(ObjectChangeLevel.NewObject, scenery.ActiveObjectModel, this, "Open " + Path.GetFileName(file));
            }
        }

        public void ExportActiveObject()
        {
            // With no active model the save dialog is not shown and target stays null, so nothing
            // is exported.
            var target = ActiveModel == null ? null : SaveFileDialogOptions.SelectFileToExport(ObjectWriterInfo);
            if (target != null)
            {
                ExportObject?.Invoke(new ExporterParametersObject { FileName = target.Value.FileName, Format = target.Value.Format, Object = ActiveModel });
            }
        }

        public void ExportCurrentScenery()
        {
            var target = SaveFileDialogOptions.SelectFileToExport(SceneryWriterInfo);
            if (target != null)
            {
                ExportScenery?.Invoke(new ExporterParametersScenery { FileName = target.Value.FileName, Format = target.Value.Format, Scenery = Scenery });
            }
        }

        public void OnSceneryChanged(SceneryChangeLevel level, object scenery)
        {
            // Anything that is not a Scenery is ignored, and the change level plays no part.
            if (scenery is Scenery newScenery)
            {
                Scenery = newScenery;
            }
        }

        /// <summary>
        /// A model of the scenery sent by a tool becomes its active model; a new instance (an undo
        /// or redo state, or an edited clone) takes the place of the active model.
        /// </summary>
        public void OnObjectChanged(ObjectChangeLevel level, object obj, object sender, string changeDescription)
        {
            // Null, non-model objects and the model already active leave the scenery untouched.
            if (obj is not ObjectModel model || model == Scenery.ActiveObjectModel)
            {
                return;
            }
            // A model not yet in the list takes the active model's place: with list A, B and A
            // active, receiving A' leaves B and A' with A' active. A model already in the list,
            // such as B, only becomes active and the list stays as it is.
            if (!Scenery.ObjectModelList.Contains(model))
            {
                Scenery.RemoveItem(Scenery.ActiveObjectModel);
                Scenery.AddItem(model);
            }
            Scenery.ActiveObjectModel = model;
        }

        public void OnAnimationStateChanged(bool running, double time)
        {
            _animationTime = time;
        }

        /// <summary>
        /// Saves each library's settings wrapper in turn; it is static because it touches no
        /// instance state.
        /// </summary>
        private static void SaveSettings()
        {
            ModelConverterXUISettings.Default.Save();
            UtilsSettingsWrapper.Save();
            FsUtilsSettingsWrapper.Save();
            ObjectModel3DSettingsWrapper.Save();
            ObjectProcessorSettingsWrapper.Save();
            ObjectReaderSettingsWrapper.Save();
            ObjectWriterSettingsWrapper.Save();
            TextureSettingsWrapper.Save();
            Renderer3DSettingsWrapper.Save();
        }
    }
}
