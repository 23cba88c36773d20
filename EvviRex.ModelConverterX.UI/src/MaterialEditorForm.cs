/*
 * Edits the materials and textures of one ObjectModel in a tool window with four tabs: Properties,
 * Textures, Drawcalls and Optimize. The form joins EventDistributor.Instance at the end of its
 * constructor and leaves it when it closes. While registered, incoming object, representation and
 * selection changes rebuild the lists from _obj and from its active representation in
 * _objRepresentation. Every edit changes _obj, or a clone of it, and is then announced through
 * ObjectChanged with a change level. Highlight, progress and texture-conversion requests go out
 * through their own events. Options that should outlive the window are kept in
 * ModelConverterXUISettings.Default.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Texture.Object;
using EvviRex.Texture.Writer;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace EvviRex.ModelConverterX.UI;

/// <summary>
/// The interfaces match the members below: OnObjectChanged, OnRepresentationChanged and
/// OnSelectedNodesChanged receive, and the five events transmit, with this form passed as sender
/// wherever the delegate takes one.
/// </summary>
public class MaterialEditorForm : FormMemory, IReceiveObjectChanged,
    ITransmitObjectChanged, ITransmitHighlightMaterial, ITransmitProgressMessage,
    IReceiveSelectedNodesChanged, IReceiveRepresentation, ITransmitConvertTextures,
    ITransmitConvertSingleTexture
{
    /// <summary>
    /// The full model being edited. OnObjectChanged sets it to null when the payload is not an
    /// ObjectModel, and most handlers read it without a null check, so they expect a loaded model.
    /// </summary>
    private ObjectModel? _obj;
    /// <summary>
    /// Taken from the model here and again on every object or representation change, so code that
    /// reads it between those points sees that snapshot. Its material list decides which materials
    /// get rows in lstMaterials, and its texture list fills lstTextures.
    /// </summary>
    private ObjectModel? _objRepresentation;
    /// <summary>
    /// Shared with the minimizers, the matcher, the renamer, the material converter and the
    /// templates. PredictResult brackets its trial runs with SaveState and RestoreState on this
    /// cache.
    /// </summary>
    private readonly ITextureCache _textureCache;
    /// <summary>
    /// Filled by SetOptimize. The groups of lstOptimize are added in the same order, which
    /// GetActiveMaterialPair depends on.
    /// </summary>
    private List<SimilarMaterialPair> _similarMaterials;
    /// <summary>
    /// Bound to cmbTemplates and handed to MaterialTemplateEditor, which may change the same list
    /// object.
    /// </summary>
    private List<MaterialTemplate> _templates;
    /// <summary>
    /// Written only by PredictResult and read by cmdMinimizeDrawcalls_Click. The minimize button
    /// stays disabled until a prediction has filled it.
    /// </summary>
    private TextureSize _dcmOptimalSize;
    /// <summary>
    /// Texture names chosen in TextureSelectForm. The list is replaced by a new empty one on every
    /// object or representation change.
    /// </summary>
    private List<string> _dcmSkipTextures;
    /// <summary>
    /// Set by SizeChanged and cleared by ResizeEnd, so only a drag that changed the size rebuilds
    /// the lists.
    /// </summary>
    private bool _formResized;
    /// <summary>
    /// Set by renames, bulk texture edits and the real drawcall minimize, and cleared by Save
    /// textures. FormClosing asks for confirmation only while it is true.
    /// </summary>
    private bool _unsavedTextureChanges;
    /// <summary>
    /// The property grid item to return to after the grid is rebuilt. Cleared when the view-mode
    /// filters hide that property.
    /// </summary>
    private GridItem? _lastProperty;

    /// <summary>
    /// Raised through RaiseObjectChanged, which always passes this form as sender. Each change
    /// level chosen below tells receivers how much of the model was touched.
    /// </summary>
    public event ObjectChanged? ObjectChanged;
    public event HighlightMaterial? HighlightMaterialChanged;
    public event ProgressMessage? ProgressMessage;
    /// <summary>
    /// The form never writes the textures itself. It fills ConvertTexturesParameters and leaves the
    /// work to whatever handler is attached.
    /// </summary>
    public event ConvertTextures? ConvertTextures;
    /// <summary>
    /// Carries one texture image plus its target name, size and format to the attached handler, in
    /// the same way as ConvertTextures.
    /// </summary>
    public event ConvertSingleTexture? ConvertSingleTexture;

    /// <summary>
    /// The call order matters: InitTextureItems sets defaults from the preferred simulator version
    /// before RestoreSettings overwrites them with saved values, and registration comes last so
    /// that no event arrives before the controls are filled.
    /// </summary>
    public MaterialEditorForm(ObjectModel obj, ITextureCache textureCache)
    {
        // Every control used by the calls below is created here, so this must run first.
        InitializeComponent();
        _obj = obj;
        _objRepresentation = obj?.GetOnlyActiveRepresentation();
        _textureCache = textureCache;
        // Creates _dcmSkipTextures, which stays null until this call, and sets its label to zero.
        ResetSkipTextures();
        InitTextureItems();
        // Only adds the two drop-down entries. The folder itself is chosen by the next call.
        SetTextureFolderDropDown();
        SetTextureFolder();
        UpdateList();
        UpdateEnabled();
        // Binding the list also selects its first template in cmbTemplates.
        CreateTemplates();
        // Selecting the saved view mode raises CmbViewModeSelectedIndexChanged, which stores the
        // same mode again and builds the property grid for the current selection.
        FillViewModes();
        RestoreSettings();
        // From here on the form receives distributed events until FormClosing unregisters it.
        EventDistributor.Instance.RegisterComponent(this);
    }

    public void OnObjectChanged(ObjectChangeLevel level, object obj, object sender, string changeDescription)
    {
        // Only change levels below OBJECT_SKETCH rebuild the lists. The skipped textures are reset
        // because their names may no longer exist in the new object.
        if (level < ObjectChangeLevel.MaterialHighlightChange)
        {
            // A payload that is not an ObjectModel leaves _obj and _objRepresentation null.
            // SetProperties and SetOptimize then list nothing, and SetTextures returns after
            // clearing.
            _obj = obj as ObjectModel;
            _objRepresentation = _obj?.GetOnlyActiveRepresentation();
            UpdateList();
            ResetSkipTextures();
        }
    }

    /// <summary>
    /// The active representation is read from the model again rather than from the argument, and
    /// the skip list is cleared as it is for a new object.
    /// </summary>
    public void OnRepresentationChanged(int representation)
    {
        _objRepresentation = _obj?.GetOnlyActiveRepresentation();
        UpdateList();
        ResetSkipTextures();
    }

    public void OnSelectedNodesChanged(List<object> nodes, bool highlight, object? sender)
    {
        // Skips changes this form sent itself, so a selection does not echo back into the list.
        if (sender == this) return;

        // Multi-select is switched off before the first match and back on after it. The first node
        // then replaces the old selection, and later nodes add to it.
        lstMaterials.MultiSelect = false;

        // Only ModelPart nodes select rows, and other node types are ignored. When the list holds
        // no ModelPart, MultiSelect stays switched off.
        foreach (ModelPart m in nodes.OfType<ModelPart>())
        {
            Material? material = m.Material;
            // lstMaterials rows follow the order of the active representation's material list, so
            // the index in that list is the row index. A material missing from that list gives -1
            // and the indexer throws.
            int index = _objRepresentation.MaterialList.IndexOf(material);
            // Setting Selected raises lstMaterials_SelectedIndexChanged, which refreshes the
            // highlight and rebuilds the property grid for each matched node.
            lstMaterials.Items[index].Selected = true;
            lstMaterials.MultiSelect = true;
        }
    }

    /// <summary>
    /// Every edit in this form ends here, with the form passed as sender and a short description of
    /// the change.
    /// </summary>
    private void RaiseObjectChanged(ObjectChangeLevel level, ObjectModel? obj, string changeDescription) => ObjectChanged?.Invoke(level, obj, this, changeDescription);

    /// <summary>
    /// PredictResult sends values between 0.1 and 1, and 1 marks the end of a prediction.
    /// </summary>
    private void RaiseProgressMessage(double progress, string activity) => ProgressMessage?.Invoke(progress, activity);

    /// <summary>
    /// Primary materials go in the first list and secondary ones in the second. Two empty lists
    /// clear the highlight.
    /// </summary>
    private void RaiseHighlightMaterialChanged(List<object> mats, List<object> secMats) => HighlightMaterialChanged?.Invoke(mats, secMats);

    /// <summary>
    /// The Properties tab highlights the selected materials only when the highlight box is checked.
    /// The Optimize tab always highlights, with left materials as primary and right as secondary.
    /// Any other tab clears the highlight.
    /// </summary>
    private void RaiseHighlightMaterialChanged()
    {
        // With the box unchecked on the Properties tab, control falls through to the final branch
        // and the highlight is cleared.
        if (chkHighlight.Checked && tabMat.SelectedTab == tabProperties)
        {
            List<object> mats = [];
            List<object> secMats = [];
            foreach (int i in lstMaterials.SelectedIndices)
            {
                // Each selected row index is used as a position in the representation's material
                // list, and the material found there is highlighted.
                mats.Add(_objRepresentation!.MaterialList[i]);
            }
            RaiseHighlightMaterialChanged(mats, secMats);
        }
        else if (tabMat.SelectedTab == tabOptimize)
        {
            List<object> mats = [];
            List<object> secMats = [];
            // One pass per selected difference row. A pair with three selected rows therefore adds
            // its left and right materials only once, because of the Contains checks.
            for (int i = 0; i < lstOptimize.SelectedItems.Count; i++)
            {
                SimilarMaterialPair p = GetActiveMaterialPair(i);
                // A pair shows up once for each selected difference row, so duplicates are
                // filtered out of both lists.
                if (!mats.Contains(p.Left))
                {
                    mats.Add(p.Left);
                }
                if (!secMats.Contains(p.Right))
                {
                    secMats.Add(p.Right);
                }
            }
            RaiseHighlightMaterialChanged(mats, secMats);
        }
        else
        {
            // This branch covers the Textures and Drawcalls tabs and an unchecked highlight box.
            RaiseHighlightMaterialChanged([], []);
        }
    }

    private void SetTextureFolderDropDown()
    {
        // The split button's main part opens the folder browser, while these two drop-down entries
        // switch between the model folder and the remembered folder.
        cmdSelectTextureFolder.DropDown.Items.Add("Use object folder", null, UseObjectFolder_Click);
        cmdSelectTextureFolder.DropDown.Items.Add("Use last texture folder", null, UseLastTextureFolder_Click);
    }

    private void UseLastTextureFolder_Click(object? sender, EventArgs e)
    {
        // The choice is saved and the folder box is recomputed straight away, so the new rule
        // shows at once.
        ModelConverterXUISettings.Default.UseLastTextureFolder = true;
        SetTextureFolder();
    }

    private void UseObjectFolder_Click(object? sender, EventArgs e)
    {
        // Clearing the flag makes SetTextureFolder fall back to the folder of the model file.
        ModelConverterXUISettings.Default.UseLastTextureFolder = false;
        SetTextureFolder();
    }

    private void RestoreSettings()
    {
        // This flag applies to Save textures. The template option has its own flag, restored
        // further down.
        overwriteTexturesMenuItem.Checked = ModelConverterXUISettings.Default.LastOverwriteExistingTextures;
        // Both size-mode items come from the one saved value, so at most one ends up checked, and
        // TextureSizeType.None leaves both unchecked.
        powerOfTwoMenuItem.Checked = ModelConverterXUISettings.Default.LastTextureSizeMode == TextureSizeType.PowerOfTwo;
        tlstiMultipleFour.Checked = ModelConverterXUISettings.Default.LastTextureSizeMode == TextureSizeType.MultipleOfFour;
        overwriteExistingTexturesMenuItem.Checked = ModelConverterXUISettings.Default.MaterialTemplateOverwriteExistingTextures;
        writeMSFS2024XMLFilesToolStripMenuItem.Checked = ModelConverterXUISettings.Default.LastWriteMsfsTextureXml;
    }

    private void ResetSkipTextures()
    {
        // A new list is assigned rather than the old one cleared, so a list already handed to
        // TextureSelectForm is left as it was.
        _dcmSkipTextures = [];
        UpdateSkipTexturesLabel();
    }

    private void UpdateSkipTexturesLabel()
    {
        // For example, three chosen textures show as "3 textures selected".
        lblSkipTextures.Text = $"{_dcmSkipTextures.Count} textures selected";
    }

    private void FillViewModes()
    {
        // The combo is filled in a fixed order, and the saved mode is then selected by value.
        cmbViewMode.ComboBox.Items.Clear();
        cmbViewMode.ComboBox.Items.Add(MaterialViewMode.All);
        cmbViewMode.ComboBox.Items.Add(MaterialViewMode.FS2004);
        cmbViewMode.ComboBox.Items.Add(MaterialViewMode.FSX);
        cmbViewMode.ComboBox.Items.Add(MaterialViewMode.P3Dv4);
        cmbViewMode.ComboBox.Items.Add(MaterialViewMode.P3Dv44_PBR);
        cmbViewMode.ComboBox.Items.Add(MaterialViewMode.MSFS2020);
        cmbViewMode.ComboBox.Items.Add(MaterialViewMode.MSFS2024);
        cmbViewMode.ComboBox.Items.Add(MaterialViewMode.XPlane);
        cmbViewMode.ComboBox.Items.Add(MaterialViewMode.Generic);
        cmbViewMode.ComboBox.SelectedItem = ModelConverterXUISettings.Default.LastMaterialViewMode;
    }

    private void CreateTemplates()
    {
        // Templates are loaded with the shared cache and an empty string argument.
        _templates = MaterialTemplate.GetTemplates(_textureCache, "");
        // DisplayMember is set before DataSource, so the combo shows template names from the first
        // binding on.
        cmbTemplates.ComboBox.DisplayMember = "Name";
        cmbTemplates.ComboBox.DataSource = _templates;
    }

    private void InitTextureItems()
    {
        // The combo is bound to the enum values, so SelectedItem is a TextureFormatWrite that the
        // save and change-format handlers cast back.
        cmbTextureFormats.ComboBox.DataSource = Enum.GetValues<TextureFormatWrite>();
        // MSFS targets default to multiple-of-four sizes and PNG, FS2004 to BMP, and every other
        // target to DDS. RestoreSettings runs later and can override the size mode checks.
        if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.MSFS2020 || FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.MSFS2024)
        {
            tlstiMultipleFour.Checked = true;
            powerOfTwoMenuItem.Checked = false;
            // For MSFS targets the size mode switches from power of two, the designer default, to
            // multiple of four.
            cmbTextureFormats.ComboBox.SelectedItem = TextureFormatWrite.PNG;
        }
        else if (FsUtilsSettingsWrapper.PreferredFsVersion == FsVersion.FS2004)
        {
            cmbTextureFormats.ComboBox.SelectedItem = TextureFormatWrite.BMP;
        }
        else
        {
            cmbTextureFormats.ComboBox.SelectedItem = TextureFormatWrite.DDS;
        }

        foreach (TextureFormatWrite format in Enum.GetValues<TextureFormatWrite>())
        {
            // Each entry's text is the enum name, which convertToToolStripMenuItem_Click parses
            // back into the format.
            convertToToolStripMenuItem.DropDownItems.Add(format.ToString(), null, convertToToolStripMenuItem_Click);
        }

        // The handlers are detached while the lists are filled and the saved sizes selected.
        // Otherwise the width handler would copy its index into the height box and trigger a
        // prediction during construction.
        cmbDCMWidth.SelectedIndexChanged -= cmbDCMWidth_SelectedIndexChanged;
        cmbDCMHeight.SelectedIndexChanged -= cmbDCMHeight_SelectedIndexChanged;
        // Fills both boxes with 32 up to 16384, which is 2^5 through 2^14. The boxes hold doubles,
        // so their Text is the plain integer, for example "1024", and Convert.ToInt32 on Text
        // reads it back.
        for (int power = 5; power < 15; power++)
        {
            // The same value goes into both boxes, so a given index means the same size in width
            // and height.
            cmbDCMWidth.Items.Add(Math.Pow(2d, power));
            cmbDCMHeight.Items.Add(Math.Pow(2d, power));
        }
        // Maps the stored size back to an index in the list filled above, which starts at 2^5. For
        // example 2048 gives log2 = 11, so index 6. A stored size that is not a power of two
        // between 32 and 16384 gives an index outside the list.
        cmbDCMWidth.SelectedIndex = Convert.ToInt32(Math.Log(ModelConverterXUISettings.Default.DCMTextureWidth) / Math.Log(2d)) - 5;
        cmbDCMHeight.SelectedIndex = Convert.ToInt32(Math.Log(ModelConverterXUISettings.Default.DCMTextureHeight) / Math.Log(2d)) - 5;
        // Reattached only after both indices are set, so the first user change is the first one
        // that triggers the handlers.
        cmbDCMWidth.SelectedIndexChanged += cmbDCMWidth_SelectedIndexChanged;
        cmbDCMHeight.SelectedIndexChanged += cmbDCMHeight_SelectedIndexChanged;
    }

    private void UpdateEnabled()
    {
        // Remove needs at least one selected row. Other toolbar buttons are not enabled or
        // disabled here.
        cmdRemove.Enabled = lstMaterials.SelectedIndices.Count > 0;
    }

    /// <summary>
    /// All three lists are rebuilt whichever tab is showing, so switching tabs later shows current
    /// data.
    /// </summary>
    private void UpdateList()
    {
        SetProperties();
        SetTextures();
        SetOptimize();
        // A prediction belongs to the previous object, so its result rows are cleared and the
        // minimize button is disabled.
        lstResult.Clear();
        cmdMinimizeDrawcalls.Enabled = false;
    }

    private void SetOptimize()
    {
        // Clear drops the items and columns, so the columns are added again below. Groups are
        // cleared separately.
        lstOptimize.Clear();
        lstOptimize.Groups.Clear();
        if (_obj != null)
        {
            OptimizeMaterial optimizer = new(_obj);
            // Pairs are looked for across the whole model, not only in the active representation.
            _similarMaterials = optimizer.FindMaterialPairs();
            // Column widths are fractions of the list width, so the lists are rebuilt after
            // resizing.
            lstOptimize.Columns.Add("Property", (int)(lstOptimize.Width * 0.3) - 25);
            // With a list 914 pixels wide, the three columns get 249, 319 and 319 pixels.
            lstOptimize.Columns.Add("Left", (int)(lstOptimize.Width * 0.35));
            lstOptimize.Columns.Add("Right", (int)(lstOptimize.Width * 0.35));
            foreach (SimilarMaterialPair pair in _similarMaterials)
            {
                // One group per similar pair, holding one row per differing property. The Tag
                // keeps the Variance so the chosen value can be written back later.
                ListViewGroup group = new(pair.Left.DisplayName);
                lstOptimize.Groups.Add(group);
                // Each Variance carries the property name and both values. A pair with no
                // variances still gets its group, but no rows.
                List<Variance> variances = pair.Left.DetailedCompare(pair.Right);
                foreach (Variance variance in variances)
                {
                    // UseItemStyleForSubItems is false so that the sub-items' own back colors are
                    // drawn instead of the row style.
                    ListViewItem item = new(variance.Property) { Tag = variance, UseItemStyleForSubItems = false };
                    // Left values are shown on pink and right values on light green, matching the
                    // Use left value and Use right value menu entries.
                    ListViewItem.ListViewSubItem leftValue = new() { Text = variance.ValueA.ToString(), BackColor = System.Drawing.Color.Pink };
                    item.SubItems.Add(leftValue);
                    ListViewItem.ListViewSubItem rightValue = new() { Text = variance.ValueB.ToString(), BackColor = System.Drawing.Color.LightGreen };
                    item.SubItems.Add(rightValue);
                    item.Group = group;
                    lstOptimize.Items.Add(item);
                }
            }
        }
        // The rebuilt list has no selection, so on the Optimize tab this sends empty lists.
        RaiseHighlightMaterialChanged();
    }

    private void SetProperties()
    {
        // The indices are copied first, because Clear below drops the current selection.
        List<int> selected = [];
        foreach (int index in lstMaterials.SelectedIndices)
        {
            selected.Add(index);
        }
        // The focused grid item is kept so that, after rebuilding, the grid can return to the same
        // property.
        _lastProperty = grdProperties.SelectedGridItem;
        // The grid is emptied before the list is cleared, so it never shows objects from rows that
        // no longer exist.
        grdProperties.SelectedObjects = null;
        lstMaterials.Clear();
        // The single column fills the list minus 25 pixels, for example 249 pixels in a 274 pixel
        // list. This is why a splitter move rebuilds the list.
        ColumnHeader header = new() { Width = lstMaterials.Width - 25 };
        lstMaterials.Columns.Add(header);
        // A new 40 by 40 image list is made on every rebuild, and the old one is simply replaced.
        ImageList images = new() { ImageSize = new System.Drawing.Size(40, 40) };
        lstMaterials.SmallImageList = images;
        if (_obj != null)
        {
            int imageIndex = 0;
            foreach (Material material in _obj.MaterialList)
            {
                // Only materials of the active representation are listed, but they are taken in
                // _obj order. The row index therefore matches neither list directly. Code that
                // maps a row to a material goes through GetMaterialIndex or the representation
                // list.
                if (!_objRepresentation.MaterialList.Contains(material)) continue;

                ListViewItem item = new(material.DisplayName);
                // Textured materials show their diffuse texture, or a checkerboard built from the
                // texture name when the file is not found. Untextured materials show a swatch of
                // their diffuse color.
                if (material.HasTextures())
                {
                    ITextureImage? texture = TextureHelper.GetTextureImage(material.DiffuseTexture, _obj, _textureCache);
                    if (texture != null)
                    {
                        images.Images.Add(texture.Resize(40, 40, 0).Image);
                    }
                    else
                    {
                        ITextureImage checkerBoard = TextureImage.CreateCheckerBoard(material.DiffuseTexture);
                        images.Images.Add(checkerBoard.Resize(40, 40, 0).Image);
                    }
                }
                else
                {
                    TextureImage colorImage = new(40, 40, material.DiffuseColor.DrawingColor);
                    images.Images.Add(colorImage.Image);
                }
                // The selection is restored by row position. After materials are added or removed,
                // the same rows stay selected even if they now show other materials.
                if (selected.Count > 0 && selected.Contains(imageIndex))
                {
                    item.Selected = true;
                }
                // Each branch above adds exactly one image, so imageIndex is both the image
                // position and the row position.
                item.ImageIndex = imageIndex;
                lstMaterials.Items.Add(item);
                imageIndex++;
            }
        }
        RaiseHighlightMaterialChanged();
    }

    private void SetTextures()
    {
        lstTextures.Clear();
        // Without a representation the list stays empty, with no columns.
        if (_objRepresentation == null) return;

        // In a 906 pixel list the columns get 659, 135 and 90 pixels.
        lstTextures.Columns.Add("Name", (int)(lstTextures.Width * 0.75) - 20);
        lstTextures.Columns.Add("Size", (int)(lstTextures.Width * 0.15));
        lstTextures.Columns.Add("Format", (int)(lstTextures.Width * 0.1));
        // Texture thumbnails are 64 pixels, larger than the 40 pixel material icons.
        ImageList images = new() { ImageSize = new System.Drawing.Size(64, 64) };
        lstTextures.SmallImageList = images;
        int imageIndex = 0;
        foreach (string textureName in _objRepresentation.TextureList)
        {
            ListViewItem item = new(textureName);
            // The row is added before the lookup, so every texture name gets a row even when its
            // file is missing.
            lstTextures.Items.Add(item);
            ITextureImage? image = TextureHelper.GetTextureImage(textureName, _obj, _textureCache);
            if (image != null)
            {
                // Names are shown upper-case only when the image was found. Textures that were not
                // found keep their original case and get no thumbnail, size or format.
                item.Text = textureName.ToUpper();
                item.ToolTipText = image.Path;
                images.Images.Add(image.Resize(64, 64, 0).Image);
                TextureSize size = new(image);
                item.SubItems.Add(size.ToString());
                item.SubItems.Add(image.SourceFormat.ToString());
                // imageIndex moves on only when an image was added, which keeps later rows
                // pointing at their own thumbnails.
                item.ImageIndex = imageIndex;
                imageIndex++;
            }
        }
    }

    private void lstMaterials_SelectedIndexChanged(object? sender, EventArgs e)
    {
        // The highlight is refreshed before the slower grid rebuild below.
        RaiseHighlightMaterialChanged();
        // A descriptor built over the Material type lets single properties be hidden from the grid
        // without changing the material class.
        DynamicTypeDescriptor descriptor = new(typeof(Material));
        MaterialViewMode viewMode = (MaterialViewMode)cmbViewMode.SelectedItem;

        // Hides properties whose Supported attribute does not list the chosen simulator. A
        // property with no attribute is hidden as well. A remembered property that gets hidden is
        // forgotten, so the grid does not try to select a missing item.
        if (viewMode != MaterialViewMode.All)
        {
            foreach (PropertyInfo property in typeof(Material).GetProperties())
            {
                // Only the first matching attribute is checked, and inherited attributes count.
                object[] attributes = property.GetCustomAttributes(typeof(SupportedAttribute<MaterialViewMode>), true);
                if (attributes.Length == 0 || !(attributes[0] as SupportedAttribute<MaterialViewMode>).Supports((MaterialViewMode)cmbViewMode.SelectedItem))
                {
                    descriptor.RemoveProperty(property.Name);
                    if (_lastProperty?.PropertyDescriptor?.Name == property.Name)
                    {
                        _lastProperty = null;
                    }
                }
            }
        }

        // For MSFS views, properties are also filtered by the MsfsMaterialType attribute against
        // the material type of the first selected material only. Other selected materials may have
        // a different type.
        if ((viewMode == MaterialViewMode.MSFS2020 || viewMode == MaterialViewMode.MSFS2024) && lstMaterials.SelectedIndices.Count > 0)
        {
            // The type is read by the first selected row's position in the representation's
            // material list.
            MaterialType materialType = _objRepresentation.MaterialList[lstMaterials.SelectedIndices[0]].MaterialType;
            foreach (PropertyInfo property in typeof(Material).GetProperties())
            {
                object[] attributes = property.GetCustomAttributes(typeof(MsfsMaterialType), true);
                if (attributes.Length == 0 || !(attributes[0] as MsfsMaterialType).Supports(materialType))
                {
                    descriptor.RemoveProperty(property.Name);
                    if (_lastProperty?.PropertyDescriptor?.Name == property.Name)
                    {
                        _lastProperty = null;
                    }
                }
            }
        }

        // object[]: Mono's property grid stores other objects into the array it is given.
        object[] selectedObjects = new object[lstMaterials.SelectedIndices.Count];
        int position = 0;
        foreach (int index in lstMaterials.SelectedIndices)
        {
            // Each row goes through GetMaterialIndex, so the object shown in the grid is taken
            // from the full _obj list.
            int materialIndex = GetMaterialIndex(index);
            selectedObjects[position] = descriptor.FromComponent(_obj.MaterialList[materialIndex]);
            position++;
        }
        // When several materials are shown together, the grid lists only the properties they have
        // in common, and an edit applies to all of them.
        grdProperties.SelectedObjects = selectedObjects;
        // Restores the remembered property only when something is shown. Setting SelectedGridItem
        // on an empty grid has nothing to select.
        if (selectedObjects.Length != 0 && _lastProperty != null)
        {
            grdProperties.SelectedGridItem = _lastProperty;
        }
        // Keeps the Remove button in step with the new selection.
        UpdateEnabled();
    }

    /// <summary>
    /// Converts a row index in lstMaterials, which follows the representation list, into the index
    /// of the same material in the full _obj list. The result is -1 if the material is not in _obj.
    /// </summary>
    private int GetMaterialIndex(int representationIndex)
    {
        Material material = _objRepresentation.MaterialList[representationIndex];
        return _obj.MaterialList.IndexOf(material);
    }

    private void chkHighlight_CheckedChanged(object? sender, EventArgs e)
    {
        RaiseHighlightMaterialChanged();
    }

    /// <summary>
    /// The grid has already written the new value into the material, so this only announces the
    /// change at MaterialChanged level.
    /// </summary>
    private void grdProperties_PropertyValueChanged(object? s, PropertyValueChangedEventArgs e)
    {
        RaiseObjectChanged(ObjectChangeLevel.MaterialChanged, _obj, "Change material property");
    }

    /// <summary>
    /// Closing with pending texture changes asks first. On No the close is cancelled and the form
    /// stays registered. Otherwise the highlight is cleared and the form is unregistered, so it no
    /// longer receives events.
    /// </summary>
    private void MaterialEditorForm_FormClosing(object? sender, FormClosingEventArgs e)
    {
        // Because of the short-circuit, the question is asked only while the flag is set.
        if (_unsavedTextureChanges && MessageBox.Show("There are unsaved texture changes, are you sure you want to close?", "Unsaved changes", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
        {
            e.Cancel = true;
        }
        else
        {
            RaiseHighlightMaterialChanged([], []);
            EventDistributor.Instance.UnRegisterComponent(this);
        }
    }

    private void CmdRemoveClick(object? sender, EventArgs e)
    {
        // The materials are collected before any removal, so the row indices are read while the
        // lists still match them.
        List<Material> toRemove = [];
        foreach (int index in lstMaterials.SelectedIndices)
        {
            toRemove.Add(_objRepresentation.MaterialList[index]);
        }
        foreach (Material material in toRemove)
        {
            _obj.RemoveMaterial(material);
        }
        // The form rebuilds itself only if the distributor sends this change back to
        // OnObjectChanged.
        RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, _obj, "Remove materials");
    }

    private void cmdSelectNone_Click(object? sender, EventArgs e)
    {
        // Clearing raises lstMaterials_SelectedIndexChanged, which empties the grid, clears the
        // highlight and disables Remove.
        lstMaterials.SelectedIndices.Clear();
    }

    private void cmdSelectAll_Click(object? sender, EventArgs e)
    {
        // The handler is detached so adding each index does not rebuild the property grid once per
        // row. Only the highlight is refreshed afterwards, so the grid keeps its previous
        // contents.
        lstMaterials.SelectedIndexChanged -= lstMaterials_SelectedIndexChanged;
        for (int i = 0; i < lstMaterials.Items.Count; i++)
        {
            if (!lstMaterials.SelectedIndices.Contains(i))
            {
                lstMaterials.SelectedIndices.Add(i);
            }
        }
        lstMaterials.SelectedIndexChanged += lstMaterials_SelectedIndexChanged;
        RaiseHighlightMaterialChanged();
    }

    private void CmdSelectTextureFolderClick(object? sender, EventArgs e)
    {
        using FolderBrowserDialog dialog = new();
        dialog.SelectedPath = txtTextureFolder.Text;
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            txtTextureFolder.Text = dialog.SelectedPath;
            // The chosen folder is remembered, but UseLastTextureFolder is left as it is, so the
            // next window uses it only when that option is on.
            ModelConverterXUISettings.Default.LastTextureFolder = dialog.SelectedPath;
        }
    }

    private void SetTextureFolder()
    {
        // Stray line breaks and tabs are trimmed from the stored folder. The last folder is used
        // only when that option is set and the folder still exists. Otherwise the model's own
        // folder is used.
        string lastFolder = ModelConverterXUISettings.Default.LastTextureFolder.Trim('\n', '\t', '\r');
        if (Directory.Exists(lastFolder) && ModelConverterXUISettings.Default.UseLastTextureFolder)
        {
            txtTextureFolder.Text = lastFolder;
        }
        else
        {
            // The folder part of the model's file path, for example C:\models for
            // C:\models\hangar.mdl.
            txtTextureFolder.Text = Path.GetDirectoryName(_obj.FilePath);
        }
    }

    private void ShowSelectFolderMessage()
    {
        // Shared by save, convert and match, which all need an existing folder.
        MessageBox.Show("Please select a valid and existing texture folder first", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    private void CmdUpdateTexturesButtonClick(object? sender, EventArgs e)
    {
        // Save textures stops here unless the text box holds a folder that exists.
        if (!Directory.Exists(txtTextureFolder.Text))
        {
            ShowSelectFolderMessage();
            return;
        }

        // Without ImageTool nothing is written, yet the materials would be renamed to the new files
        // while the writer's message box repaints the view.
        if (AllTextureWriter.CheckSettingsMessageBox((TextureFormatWrite)cmbTextureFormats.ComboBox.SelectedItem))
        {
            return;
        }

        // Saving writes the textures out, so the unsaved flag is cleared before conversion.
        _unsavedTextureChanges = false;
        // Power of two and multiple of four exclude each other through their menu handlers, so at
        // most one applies. With neither checked, no size is enforced.
        TextureSizeType sizeType = TextureSizeType.None;
        if (powerOfTwoMenuItem.Checked)
        {
            sizeType = TextureSizeType.PowerOfTwo;
        }
        else if (tlstiMultipleFour.Checked)
        {
            sizeType = TextureSizeType.MultipleOfFour;
        }

        // The parameters capture the state of the toolbar at the moment of the click. Later
        // changes to the menu items do not affect this run.
        ConvertTexturesParameters parameters = new()
        {
            ObjectModel = _obj,
            OutputPath = txtTextureFolder.Text,
            OverwriteExistingTextures = overwriteTexturesMenuItem.Checked,
            RequireTextureSize = sizeType,
            TextureFormat = (TextureFormatWrite)cmbTextureFormats.ComboBox.SelectedItem,
            WriteMsfsTextureXml = writeMSFS2024XMLFilesToolStripMenuItem.Checked
        };
        // Nothing is written here. The attached handler does the conversion with these parameters.
        ConvertTextures?.Invoke(parameters);
        // Announced after the conversion request, whether or not a handler was attached.
        RaiseObjectChanged(ObjectChangeLevel.MaterialChanged, _obj, "Textures format changed");
        // The options are saved only after a save, so RestoreSettings brings back the last options
        // that were actually used.
        ModelConverterXUISettings.Default.LastTextureSizeMode = sizeType;
        ModelConverterXUISettings.Default.LastOverwriteExistingTextures = overwriteTexturesMenuItem.Checked;
        ModelConverterXUISettings.Default.LastWriteMsfsTextureXml = writeMSFS2024XMLFilesToolStripMenuItem.Checked;
    }

    private void PowerOfTwoMenuItemClick(object? sender, EventArgs e)
    {
        // Unchecking leaves both size items off, which means no size requirement.
        powerOfTwoMenuItem.Checked = !powerOfTwoMenuItem.Checked;
        if (powerOfTwoMenuItem.Checked)
        {
            tlstiMultipleFour.Checked = false;
        }
    }

    private void OverwriteExistingTexturesMenuItemClick(object? sender, EventArgs e)
    {
        overwriteExistingTexturesMenuItem.Checked = !overwriteExistingTexturesMenuItem.Checked;
        // Unlike the save options, this template option is stored in the settings the moment it
        // changes.
        ModelConverterXUISettings.Default.MaterialTemplateOverwriteExistingTextures = overwriteExistingTexturesMenuItem.Checked;
    }

    private void tlstiMultipleFour_Click(object? sender, EventArgs e)
    {
        tlstiMultipleFour.Checked = !tlstiMultipleFour.Checked;
        if (tlstiMultipleFour.Checked)
        {
            powerOfTwoMenuItem.Checked = false;
        }
    }

    private void OverwriteTexturesMenuItemClick(object? sender, EventArgs e)
    {
        // Stored only when Save textures runs.
        overwriteTexturesMenuItem.Checked = !overwriteTexturesMenuItem.Checked;
    }

    private void lstOptimize_MouseClick(object? sender, MouseEventArgs e)
    {
        if (e.Button != MouseButtons.Right) return;

        // A right-click on empty space shows no menu.
        ListViewItem? item = lstOptimize.GetItemAt(e.X, e.Y);
        if (item != null)
        {
            // The clicked row is added to any rows already selected, so the menu acts on all of
            // them.
            item.Selected = true;
            mnuOptimize.Show(lstOptimize, e.Location);
        }
    }

    private SimilarMaterialPair GetActiveMaterialPair(int i)
    {
        ListViewItem item = lstOptimize.SelectedItems[i];
        // Each group in lstOptimize was added in the same order as _similarMaterials, so the
        // group's position is the index of its pair. Rebuilding the groups in any other order
        // breaks this lookup.
        int groupIndex = lstOptimize.Groups.IndexOf(item.Group);
        return _similarMaterials[groupIndex];
    }

    private void OptimizeMaterials(bool left)
    {
        // Applies one variance per selected row to its pair, taking the left or right value. The
        // scene graph is then optimized so parts that now share identical materials can be
        // combined.
        for (int i = 0; i < lstOptimize.SelectedItems.Count; i++)
        {
            ListViewItem item = lstOptimize.SelectedItems[i];
            SimilarMaterialPair pair = GetActiveMaterialPair(i);
            Variance variance = (Variance)item.Tag;
            // The Variance in the row's Tag names the property, and left chooses between the pink
            // and green values.
            pair.SetProperty(variance.Property, left ? variance.ValueA : variance.ValueB);
        }
        _obj.OptimizeSceneGraph();
        // Announced at GeometryChanged level because the scene graph was optimized as well.
        RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, _obj, "Material property changed");
    }

    private void UseLeftMenuItemClick(object? sender, EventArgs e)
    {
        OptimizeMaterials(true);
    }

    private void UseRightMenuItemClick(object? sender, EventArgs e)
    {
        OptimizeMaterials(false);
    }

    private void tabMat_SelectedIndexChanged(object? sender, EventArgs e)
    {
        // Only the tab being shown is rebuilt. The Drawcalls tab has no list to rebuild here.
        if (tabMat.SelectedTab == tabTextures)
        {
            SetTextures();
        }
        else if (tabMat.SelectedTab == tabProperties)
        {
            SetProperties();
        }
        else if (tabMat.SelectedTab == tabOptimize)
        {
            SetOptimize();
        }
        // The highlight rules depend on the tab, so it is recomputed after every switch.
        RaiseHighlightMaterialChanged();
    }

    private void lstOptimize_SelectedIndexChanged(object? sender, EventArgs e)
    {
        RaiseHighlightMaterialChanged();
    }

    private static int CountColors(ObjectModel newObj)
    {
        // Counts materials without textures. For example, three textured and two plain materials
        // give 2.
        return newObj.MaterialList.Count(m => !m.HasTextures());
    }

    /// <summary>
    /// The parameters come in drawcall, texture, color order, but the columns show colors,
    /// textures, drawcalls.
    /// </summary>
    private void FillResultList(int beforeDrawcalls, int beforeTextures, int beforeColors, int afterDrawcalls, int afterTextures, int afterColors)
    {
        lstResult.Clear();
        // The first, empty column holds the Before and After labels.
        lstResult.Columns.Add("");
        lstResult.Columns.Add("Colors");
        lstResult.Columns.Add("Textures");
        lstResult.Columns.Add("Drawcalls");

        ListViewItem before = new("Before");
        before.SubItems.Add(beforeColors.ToString());
        before.SubItems.Add(beforeTextures.ToString());
        before.SubItems.Add(beforeDrawcalls.ToString());
        lstResult.Items.Add(before);

        ListViewItem after = new("After");
        after.SubItems.Add(afterColors.ToString());
        after.SubItems.Add(afterTextures.ToString());
        after.SubItems.Add(afterDrawcalls.ToString());
        lstResult.Items.Add(after);
    }

    private void PredictResult()
    {
        lstResult.Clear();
        // The minimize button stays disabled until a prediction has set _dcmOptimalSize.
        cmdMinimizeDrawcalls.Enabled = false;
        double progress = 0.1;
        if (_obj == null) return;

        RaiseProgressMessage(progress, "Predicting drawcalls");
        // Drawcalls are counted at the LOD returned by GetHighestLod(-1), and each clone is
        // measured the same way.
        int beforeDrawcalls = _obj.GetStatistics().GetStatisticsLod(_obj.GetHighestLod(-1)).DrawCalls;
        // Only diffuse textures count toward the texture figure.
        int beforeTextures = _obj.DiffuseTextureList.Count;
        int beforeColors = CountColors(_obj);
        // The minimizer runs on clones but shares the texture cache, so the cache state is saved
        // here and restored after the loop. This keeps the trial merges out of the real cache. An
        // exception inside the loop would skip the restore.
        _textureCache.SaveState();

        // The trial starts at the chosen maximum size, read back from the combo texts.
        TextureSize trySize = new(Convert.ToInt32(cmbDCMWidth.Text), Convert.ToInt32(cmbDCMHeight.Text));
        // An object with one texture and no plain colors cannot be merged further. Its own image
        // size is taken as the optimal size and the loop is skipped.
        bool done = beforeTextures == 1 && beforeColors == 0;
        if (done)
        {
            ITextureImage image = TextureHelper.GetTextureImage(_obj.DiffuseTextureList[0], _obj, _textureCache);
            _dcmOptimalSize = new TextureSize(image.Width, image.Height);
        }

        // The best values start from the current model, so when the loop is skipped the After row
        // repeats the Before row.
        int bestDrawcalls = beforeDrawcalls;
        int bestTextures = beforeTextures;
        int bestColors = beforeColors;
        TextureSize bestSize = trySize;
        // Halves the longer side of the trial size on each pass and keeps the smallest size that
        // does not raise the texture count. For example 1024x1024 becomes 512x1024, then 512x512.
        // The loop ends once a side drops below 64 or the count grows.
        while (!done)
        {
            // Progress moves halfway toward 1 on each pass: 0.1, 0.55, 0.775 and so on. It
            // therefore never reaches 1 before the final report, however many passes run.
            progress += (1d - progress) / 2d;
            RaiseProgressMessage(progress, "Predicting drawcalls");

            // Each trial runs on a fresh clone with a null writer, so predicting changes neither
            // the model nor the files on disk.
            ObjectModel clone = _obj.Clone();
            DrawcallMinimizer minimizer = new(clone, _textureCache, null);
            minimizer.MinimizeDrawcalls(string.Empty, clone.Name, false, TextureFormatWrite.PNG, trySize, chkRepeatingTextures.Checked, Convert.ToInt32(txtBorder.Value), chkSkipAlpha.Checked, chkSkipTextures.Checked ? _dcmSkipTextures : null, chkColorToVertex.Checked);
            // The trial is measured the same way as the original model, so the before and after
            // numbers can be compared.
            int drawcalls = clone.GetStatistics().GetStatisticsLod(clone.GetHighestLod(-1)).DrawCalls;
            int textures = clone.DiffuseTextureList.Count;
            int colors = CountColors(clone);

            // While the best result still has plain colors, any trial is accepted. Once no colors
            // are left, a trial is kept only if it produces no more textures than the best so far.
            if (bestColors != 0 || textures <= bestTextures)
            {
                bestSize = trySize;
                bestTextures = textures;
                bestColors = colors;
                bestDrawcalls = drawcalls;
                // The shorter or equal side stays, so 2048x1024 becomes 1024x1024, then 1024x512.
                trySize = trySize.Width > trySize.Height
                    ? new TextureSize(trySize.Width / 2, trySize.Height)
                    : new TextureSize(trySize.Width, trySize.Height / 2);
                // For example, 64x64 accepted gives 64x32 as the next trial, so 64x64 becomes the
                // optimal size without a further pass.
                if (trySize.Height < 64 || trySize.Width < 64)
                {
                    _dcmOptimalSize = bestSize;
                    done = true;
                }
            }
            else
            {
                // The rejected trial is not stored. The last accepted size, and the counts it
                // gave, stay as the result.
                _dcmOptimalSize = bestSize;
                done = true;
            }
        }

        FillResultList(beforeDrawcalls, beforeTextures, beforeColors, bestDrawcalls, bestTextures, bestColors);
        // Reports the size the minimize button will use, for example "Using texture size 512x512".
        lblDCMTextureSizeUsed.Text = $"Using texture size {_dcmOptimalSize.Width}x{_dcmOptimalSize.Height}";
        cmdMinimizeDrawcalls.Enabled = true;
        // The cache is restored only after the results are shown, so FillResultList runs against
        // the trial state.
        _textureCache.RestoreState();
        // The final report at 1 marks the prediction as finished.
        RaiseProgressMessage(1d, "Predicting drawcalls");
    }

    private void cmdMinimizeDrawcalls_Click(object? sender, EventArgs e)
    {
        // The merged textures are written, but the model that uses them has not been saved, so
        // closing the window asks for confirmation.
        _unsavedTextureChanges = true;
        // The real minimize works on a clone and writes textures with a writer. The clone is then
        // published as the new object through the change event, instead of changing _obj in place.
        ObjectModel clone = _obj.Clone();
        DrawcallMinimizer minimizer = new(clone, _textureCache, new AllTextureWriter());
        // The option boxes are read again at click time, with the size found by the last
        // prediction.
        minimizer.MinimizeDrawcalls(string.Empty, clone.Name, false, TextureFormatWrite.PNG, _dcmOptimalSize, chkRepeatingTextures.Checked, Convert.ToInt32(txtBorder.Value), chkSkipAlpha.Checked, chkSkipTextures.Checked ? _dcmSkipTextures : null, chkColorToVertex.Checked);
        // Receivers get the clone as the new object, and _obj itself is left as it was here.
        RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, clone, "Minimize drawcalls");
    }

    private void CmdApplyTemplateClick(object? sender, EventArgs e)
    {
        // The selected item is one of the bound templates in _templates.
        MaterialTemplate template = (MaterialTemplate)cmbTemplates.SelectedItem;
        if (template is MaterialTemplateUser userTemplate)
        {
            // Only user templates take the overwrite option. Other template types are applied as
            // they are.
            userTemplate.OverwriteExistingTextureName = overwriteExistingTexturesMenuItem.Checked;
        }
        ListView.SelectedIndexCollection selected = lstMaterials.SelectedIndices;
        for (int i = 0; i < selected.Count; i++)
        {
            // Each selected row goes through GetMaterialIndex, as in the property grid, so the
            // template is applied to the material from _obj.
            int materialIndex = GetMaterialIndex(selected[i]);
            template.Apply(_obj, _obj.MaterialList[materialIndex]);
        }
        // As in OptimizeMaterials, parts whose materials became equal can be merged after the
        // template is applied.
        _obj.OptimizeSceneGraph();
        RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, _obj, "Applied material template: " + template?.ToString());
    }

    private void CmdTemplateEditorClick(object? sender, EventArgs e)
    {
        // The editor is modal and works on the same _templates list, so its changes are in place
        // once it closes.
        using (MaterialTemplateEditor editor = new(_templates, _obj.MaterialList))
        {
            editor.ShowDialog();
        }
        // Clearing the DataSource first forces the combo to rebind, so templates added or removed
        // in the editor appear. Rebinding the same list object again would not refresh it.
        cmbTemplates.ComboBox.DataSource = null;
        // DisplayMember is set again before rebinding, in the same order as in CreateTemplates.
        cmbTemplates.ComboBox.DisplayMember = "Name";
        cmbTemplates.ComboBox.DataSource = _templates;
    }

    private void lstTextures_MouseClick(object? sender, MouseEventArgs e)
    {
        if (e.Button != MouseButtons.Right) return;

        // A right-click on empty space shows no menu.
        ListViewItem? item = lstTextures.GetItemAt(e.X, e.Y);
        if (item != null)
        {
            // Selecting the row first gives the menu handlers a first selected index to read.
            item.Selected = true;
            mnuTextures.Show(lstTextures, e.Location);
        }
    }

    private void convertToToolStripMenuItem_Click(object? sender, EventArgs e)
    {
        if (!Directory.Exists(txtTextureFolder.Text))
        {
            ShowSelectFolderMessage();
            return;
        }

        // Each menu item's text is the enum name, so ToString gives back the format to parse.
        TextureFormatWrite format = Enum.Parse<TextureFormatWrite>(sender.ToString());
        // Indexes _obj.TextureList with the row index, while lstTextures is filled from the
        // representation's texture list. The two stay in step only when they have the same order.
        string textureName = _obj.TextureList[lstTextures.SelectedIndices[0]];
        // When the file cannot be found, nothing is converted and no change is announced.
        ITextureImage? image = TextureHelper.GetTextureImage(textureName, _obj, _textureCache);
        if (image == null) return;

        // The conversion keeps the image size and the texture name, and it overwrites an existing
        // file.
        ConvertSingleTextureParameters parameters = new()
        {
            ObjectModel = _obj,
            TextureImage = image,
            Width = image.Width,
            Height = image.Height,
            OutputFolder = txtTextureFolder.Text,
            TextureFormat = format,
            OutputTextureName = textureName,
            OverwriteExistingTexture = true,
            OriginalTextureName = textureName,
            WriteMsfsTextureXml = false
        };
        ConvertSingleTexture?.Invoke(parameters);
        // Announced after the request, as in Save textures.
        RaiseObjectChanged(ObjectChangeLevel.MaterialChanged, _obj, "Texture format changed");
    }

    private void mnuTextures_Opening(object? sender, CancelEventArgs e)
    {
        // The menu entries are rebuilt each time the menu opens, so they match the texture that is
        // selected at that moment.
        SetResizeTextureMenuEntries();
        SetTextureConvertMenuEntries(TextureType.Normal, normalMapToolStripMenuItem);
        SetTextureConvertMenuEntries(TextureType.MetallicSmoothAo, pbrCompMapToolStripMenuItem);
    }

    /// <summary>
    /// The size entries come from the selected texture's current size.
    /// </summary>
    private void SetResizeTextureMenuEntries()
    {
        resizeToolStripMenuItem.DropDownItems.Clear();
        string textureName = _obj.TextureList[lstTextures.SelectedIndices[0]];
        ITextureImage? image = TextureHelper.GetTextureImage(textureName, _obj, _textureCache);
        // When the file is missing, the resize submenu stays empty.
        if (image == null) return;

        TextureSize size = new(image.Width, image.Height);
        // Offers two smaller and two larger power-of-two sizes. The item text is the size string
        // that resizeToolStripMenuItem_Click splits on 'x' to read width and height.
        resizeToolStripMenuItem.DropDownItems.Add(size.GetSmallerPowerOfTwo().GetSmallerPowerOfTwo().ToString(), null, resizeToolStripMenuItem_Click);
        resizeToolStripMenuItem.DropDownItems.Add(size.GetSmallerPowerOfTwo().ToString(), null, resizeToolStripMenuItem_Click);
        resizeToolStripMenuItem.DropDownItems.Add(size.GetBiggerPowerOfTwo().ToString(), null, resizeToolStripMenuItem_Click);
        resizeToolStripMenuItem.DropDownItems.Add(size.GetBiggerPowerOfTwo().GetBiggerPowerOfTwo().ToString(), null, resizeToolStripMenuItem_Click);
    }

    private void SetTextureConvertMenuEntries(TextureType textureType, ToolStripMenuItem menu)
    {
        // Profiles are loaded again on every opening, so profile changes on disk show up without
        // restarting.
        List<MaterialConverterProfile> profiles = MaterialConverterProfile.GetProfiles("");
        menu.DropDownItems.Clear();
        foreach (MaterialConverterProfile from in profiles)
        {
            if (!from.ContainsTextureType(textureType)) continue;

            foreach (MaterialConverterProfile to in profiles)
            {
                // Lists only conversions between different profiles that both hold this texture
                // type and whose content for it differs. Converting between identical layouts
                // would change nothing.
                if (to.Name != from.Name && to.ContainsTextureType(textureType) && !to.TextureContentIsTheSame(from, textureType, null))
                {
                    ToolStripMenuItem item = new()
                    {
                        Text = from.Name + " -> " + to.Name,
                        Tag = (textureType, from.Name, to.Name)
                    };
                    item.Click += mnuTextureConvert_Click;
                    menu.DropDownItems.Add(item);
                }
            }
        }
    }

    private void mnuTextureConvert_Click(object? sender, EventArgs e)
    {
        string textureName = _obj.TextureList[lstTextures.SelectedIndices[0]];
        ITextureImage? image = TextureHelper.GetTextureImage(textureName, _obj, _textureCache);
        if (image == null) return;

        ToolStripMenuItem? item = sender as ToolStripMenuItem;
        (TextureType Type, string From, string To) conversion = ((TextureType, string, string))item.Tag;
        // This converter gets no texture cache. It is used only to convert the one image passed
        // below.
        MaterialConverter converter = new(null, null, "") { FromProfile = conversion.From, ToProfile = conversion.To };
        image = converter.ConvertTextureImage(image, conversion.Type);
        // The converted image replaces the texture under its own name.
        TextureHelper.ReplaceTexture(_obj, textureName, textureName, image, _textureCache);
        // Uses the TextureReload level, like ModifySelectedTexture, because the pixels changed.
        RaiseObjectChanged(ObjectChangeLevel.MaterialChangedTextureReload, _obj, "Texture conversion: " + item.Text);
    }

    private void resizeToolStripMenuItem_Click(object? sender, EventArgs e)
    {
        string textureName = _obj.TextureList[lstTextures.SelectedIndices[0]];
        ITextureImage? image = TextureHelper.GetTextureImage(textureName, _obj, _textureCache);
        if (image == null) return;

        // The item text is expected to read "WxH", for example "512x256" gives 512 and 256.
        string[] parts = sender.ToString().Split(['x'], StringSplitOptions.RemoveEmptyEntries);
        TextureSize size = new(Convert.ToInt32(parts[0]), Convert.ToInt32(parts[1]));
        // The resized image replaces the old one under the same name.
        image = image.Resize(size.Width, size.Height, 0);
        TextureHelper.ReplaceTexture(_obj, textureName, textureName, image, _textureCache);
        RaiseObjectChanged(ObjectChangeLevel.MaterialChanged, _obj, "Texture size changed");
    }

    private void lstMaterials_DoubleClick(object? sender, EventArgs e)
    {
        // Only the first selected row opens, read by its position in the representation's material
        // list.
        Material material = _objRepresentation.MaterialList[lstMaterials.SelectedIndices[0]];
        // Untextured materials have nothing to show, so the double-click does nothing.
        if (!material.HasTextures()) return;

        ITextureImage? image = TextureHelper.GetTextureImage(material.DiffuseTexture, _obj, _textureCache);
        if (image != null)
        {
            // The viewer is not modal, and the model is not changed by opening it.
            new TextureConverterForm(image).Show();
        }
    }

    private void lstTextures_DoubleClick(object? sender, EventArgs e)
    {
        string textureName = _obj.TextureList[lstTextures.SelectedIndices[0]];
        ITextureImage? image = TextureHelper.GetTextureImage(textureName, _obj, _textureCache);
        if (image != null)
        {
            new TextureConverterForm(image).Show();
        }
    }

    private void ClearPrediction()
    {
        // Removes the result rows and disables the minimize button, because the shown prediction
        // no longer matches the options.
        lstResult.Clear();
        cmdMinimizeDrawcalls.Enabled = false;
    }

    private void PredictOrClear()
    {
        // With auto predict off, an option change only clears the old result.
        if (chkAutoPredict.Checked)
        {
            PredictResult();
        }
        else
        {
            ClearPrediction();
        }
    }

    private void cmbDCMWidth_SelectedIndexChanged(object? sender, EventArgs e)
    {
        // Changing the width copies the same index into the height. That raises the height
        // handler, which stores the height and predicts or clears, so the width handler itself
        // only clears.
        cmbDCMHeight.SelectedIndex = cmbDCMWidth.SelectedIndex;
        // The width is stored here, and the height is stored by its own handler.
        ModelConverterXUISettings.Default.DCMTextureWidth = Convert.ToInt32(cmbDCMWidth.Text);
        ClearPrediction();
    }

    private void cmbDCMHeight_SelectedIndexChanged(object? sender, EventArgs e)
    {
        // Stored so that InitTextureItems can select this size again when the window next opens.
        ModelConverterXUISettings.Default.DCMTextureHeight = Convert.ToInt32(cmbDCMHeight.Text);
        PredictOrClear();
    }

    private void splitContainer2_SplitterMoved(object? sender, SplitterEventArgs e)
    {
        // The material column's width depends on the list width, so the list is rebuilt after the
        // splitter moves.
        SetProperties();
    }

    private void MaterialEditorForm_ResizeEnd(object? sender, EventArgs e)
    {
        // Lists are rebuilt only after a real size change, since ResizeEnd also fires when the
        // window is only moved.
        if (_formResized)
        {
            // Reuses the tab handler, so only the visible tab is rebuilt at its new size.
            tabMat_SelectedIndexChanged(sender, e);
        }
        // Reset in both cases, so the next move-only drag is ignored again.
        _formResized = false;
    }

    private void cmdPredictDrawcalls_Click(object? sender, EventArgs e)
    {
        // The button predicts even when auto predict is off.
        PredictResult();
    }

    private void CmdMatchTexturesClick(object? sender, EventArgs e)
    {
        if (!Directory.Exists(txtTextureFolder.Text))
        {
            ShowSelectFolderMessage();
            return;
        }

        // The matcher looks for texture files in the chosen folder and shares the texture cache.
        TextureMatcher matcher = new(_textureCache) { TextureFolder = txtTextureFolder.Text };
        matcher.Perform(_obj, null);
        RaiseObjectChanged(ObjectChangeLevel.MaterialChanged, _obj, "Matched textures");
    }

    private void MaterialEditorForm_SizeChanged(object? sender, EventArgs e)
    {
        // SizeChanged only sets the flag. The rebuild waits for ResizeEnd, so it runs once per
        // drag.
        _formResized = true;
    }

    private void chkRepeatingTextures_CheckedChanged(object? sender, EventArgs e)
    {
        // The shown prediction no longer matches the options, so it is rerun or cleared.
        PredictOrClear();
    }

    private void lstTextures_AfterLabelEdit(object? sender, LabelEditEventArgs e)
    {
        // Label is null when the edit ended without a change, and then nothing is renamed.
        if (e.Label == null) return;

        _unsavedTextureChanges = true;
        // The edited row index is used as a position in the model's texture list.
        string oldName = _obj.TextureList[e.Item];
        ITextureImage? image = TextureHelper.GetTextureImage(oldName, _obj, _textureCache);
        // The rename is applied to the model, then the list's own edit is cancelled and the list
        // rebuilt. The row then shows the name the model actually uses, upper-cased when the image
        // was found.
        TextureHelper.ReplaceTexture(_obj, oldName, e.Label, image, _textureCache);
        RaiseObjectChanged(ObjectChangeLevel.MaterialChanged, _obj, "Rename texture");
        e.CancelEdit = true;
        SetTextures();
    }

    private void CmdPrefixTexturesClick(object? sender, EventArgs e)
    {
        // The flag is set before the loop, so even a partial run counts as unsaved.
        _unsavedTextureChanges = true;
        foreach (string textureName in _obj.TextureList)
        {
            ITextureImage? image = TextureHelper.GetTextureImage(textureName, _obj, _textureCache);
            // Path.GetFileName removes any folder part before the model name is added as a prefix,
            // for example "tex/roof.dds" on model "hangar" gives "hangar_roof.dds".
            string newName = _obj.Name + "_" + Path.GetFileName(textureName);
            // The image is looked up under the old name and passed along, so the cache can keep it
            // under the new one.
            TextureHelper.ReplaceTexture(_obj, textureName, newName, image, _textureCache);
        }
        RaiseObjectChanged(ObjectChangeLevel.MaterialChanged, _obj, "Prefix texture names");
    }

    private void cmdChangeFormat_Click(object? sender, EventArgs e)
    {
        _unsavedTextureChanges = true;
        foreach (string textureName in _obj.TextureList)
        {
            ITextureImage? image = TextureHelper.GetTextureImage(textureName, _obj, _textureCache);
            // Only the file extension is swapped here for the chosen format's extension. The image
            // data is written in that format later, when textures are saved.
            string newName = Path.ChangeExtension(textureName, TexturePath.GetExtension((TextureFormatWrite)cmbTextureFormats.SelectedItem));
            TextureHelper.ReplaceTexture(_obj, textureName, newName, image, _textureCache);
        }
        RaiseObjectChanged(ObjectChangeLevel.MaterialChanged, _obj, "Change texture format");
    }

    private void CmdAllPowerOfTwoClick(object? sender, EventArgs e)
    {
        _unsavedTextureChanges = true;
        foreach (string textureName in _obj.TextureList)
        {
            ITextureImage? image = TextureHelper.GetTextureImage(textureName, _obj, _textureCache);
            // Missing files are skipped, so they keep their names and sizes.
            if (image == null) continue;

            TextureSize size = new(image.Width, image.Height);
            // Textures that are already a power of two are not resized, so they are not replaced
            // either.
            if (!size.IsPowerOfTwo())
            {
                TextureSize newSize = size.GetPreferredPowerOfTwo();
                image = image.Resize(newSize.Width, newSize.Height, 0);
                TextureHelper.ReplaceTexture(_obj, textureName, textureName, image, _textureCache);
            }
        }
        RaiseObjectChanged(ObjectChangeLevel.MaterialChanged, _obj, "Resize to power of two");
    }

    private void txtBorder_ValueChanged(object? sender, EventArgs e)
    {
        // The border width is a minimizer option, so it re-predicts or clears like the other
        // option controls.
        PredictOrClear();
    }

    private void GrdPropertiesSelectedGridItemChanged(object? sender, SelectedGridItemChangedEventArgs e)
    {
        // Only selection changes that replace an earlier selection are remembered. The first
        // selection after the grid is rebuilt has no old selection and does not overwrite the
        // stored property.
        if (grdProperties.SelectedGridItem != null && e.OldSelection != null)
        {
            _lastProperty = grdProperties.SelectedGridItem;
        }
    }

    private void CmbViewModeSelectedIndexChanged(object? sender, EventArgs e)
    {
        ModelConverterXUISettings.Default.LastMaterialViewMode = (MaterialViewMode)cmbViewMode.ComboBox.SelectedItem;
        // Rebuilds the property grid with the new filter. The null EventArgs is not read by that
        // handler.
        lstMaterials_SelectedIndexChanged(this, null);
    }

    /// <summary>
    /// Shared by the flip, rotate and channel commands. It reads the first selected texture row,
    /// applies the change and stores the result under the same name.
    /// </summary>
    private void ModifySelectedTexture(Func<ITextureImage, ITextureImage> modify, string changeDescription)
    {
        string textureName = _obj.TextureList[lstTextures.SelectedIndices[0]];
        ITextureImage? image = TextureHelper.GetTextureImage(textureName, _obj, _textureCache);
        // When the file is missing, nothing is changed and no event is raised.
        if (image == null) return;

        // The returned image is what gets stored, whether the function changed the image in place
        // or made a new one.
        image = modify(image);
        TextureHelper.ReplaceTexture(_obj, textureName, textureName, image, _textureCache);
        RaiseObjectChanged(ObjectChangeLevel.MaterialChangedTextureReload, _obj, changeDescription);
    }

    private void FlipVerticalToolStripMenuItemClick(object? sender, EventArgs e)
    {
        // Each of these four commands passes only the transform and its description.
        ModifySelectedTexture(image => image.VerticalFlip(), "Texture vertical flip");
    }

    private void FlipHorizontalToolStripMenuItemClick(object? sender, EventArgs e)
    {
        ModifySelectedTexture(image => image.HorizontalFlip(), "Texture horizontal flip");
    }

    private void RotateClockwiseToolStripMenuItemClick(object? sender, EventArgs e)
    {
        ModifySelectedTexture(image => image.RotateClockwise(), "Texture rotate clockwise");
    }

    private void RotateCounterClockwiseToolStripMenuItemClick(object? sender, EventArgs e)
    {
        ModifySelectedTexture(image => image.RotateCounterClockwise(), "Texture rotate counter clockwise");
    }

    private void RemoveAlphaToolStripMenuItemClick(object? sender, EventArgs e)
    {
        ModifySelectedTexture(image =>
        {
            // Setting alpha to 255 everywhere makes the texture fully opaque. The image is changed
            // in place and returned for the replace step.
            image.SetChannel(TextureChannel.A, 255);
            return image;
        }, "Remove alpha channel");
    }

    private void createUnwrapTextureMenuItem_Click(object? sender, EventArgs e)
    {
        string textureName = _obj.TextureList[lstTextures.SelectedIndices[0]];
        // Builds a new image from the model for the selected texture name. The model is not
        // changed and no event is raised.
        var image = new UnwrapTextureCreator().Create(_obj, textureName);
        new TextureConverterForm(image).Show();
    }

    private void CmdMenuConvertButtonClick(object? sender, EventArgs e)
    {
        // A click on the button part opens the same drop-down as the arrow, and its items are
        // filled when it opens.
        cmdMenuConvert.ShowDropDown();
    }

    private void cmdSkipTextures_Click(object? sender, EventArgs e)
    {
        // The current list goes to the dialog. Cancel keeps it as it is.
        TextureSelectForm selectForm = new(_obj, _dcmSkipTextures, _textureCache);
        if (selectForm.ShowDialog() == DialogResult.OK)
        {
            // The dialog's result replaces the list. It is only used when the skip box is checked,
            // otherwise null is passed to the minimizer.
            _dcmSkipTextures = selectForm.SelectedTextures;
            UpdateSkipTexturesLabel();
        }
    }

    private void resizeMultipleOfFourToolStripMenuItem_Click(object? sender, EventArgs e)
    {
        string textureName = _obj.TextureList[lstTextures.SelectedIndices[0]];
        ITextureImage? image = TextureHelper.GetTextureImage(textureName, _obj, _textureCache);
        if (image == null) return;

        // Only the selected texture is resized, to the size GetPreferredMultipleOfFour gives for
        // its current size.
        TextureSize size = new TextureSize(image).GetPreferredMultipleOfFour();
        image = image.Resize(size.Width, size.Height, 0);
        TextureHelper.ReplaceTexture(_obj, textureName, textureName, image, _textureCache);
        RaiseObjectChanged(ObjectChangeLevel.MaterialChanged, _obj, "Texture size changed");
    }

    private void tlstiAllMultipleFour_Click(object? sender, EventArgs e)
    {
        _unsavedTextureChanges = true;
        foreach (string textureName in _obj.TextureList)
        {
            ITextureImage? image = TextureHelper.GetTextureImage(textureName, _obj, _textureCache);
            // Missing files are skipped, as in the power-of-two command.
            if (image == null) continue;

            TextureSize size = new(image.Width, image.Height);
            // Textures that already have a multiple-of-four size are left alone.
            if (!size.IsMultipleOfFour())
            {
                TextureSize newSize = size.GetPreferredMultipleOfFour();
                image = image.Resize(newSize.Width, newSize.Height, 0);
                TextureHelper.ReplaceTexture(_obj, textureName, textureName, image, _textureCache);
            }
        }
        RaiseObjectChanged(ObjectChangeLevel.MaterialChanged, _obj, "Resize to multiple of four");
    }

    private void tlstiRenameTextures_Click(object? sender, EventArgs e)
    {
        TextureRenameForm renameForm = new();
        if (renameForm.ShowDialog() == DialogResult.OK)
        {
            // The renamer runs in Replace mode with the find and replace texts from the dialog.
            RenameTextures renamer = new(_textureCache)
            {
                RenameMode = RenameTextureMode.Replace,
                FindText = renameForm.FindText,
                ReplaceWithText = renameForm.ReplaceWithText
            };
            // Cancel in the dialog skips the rename, and no change is announced then.
            renamer.Perform(_obj, null);
            RaiseObjectChanged(ObjectChangeLevel.MaterialChanged, _obj, "Renamed textures");
        }
    }

    private void makeBlueChannelWhiteToolStripMenuItem_Click(object? sender, EventArgs e)
    {
        ModifySelectedTexture(image =>
        {
            // A blue channel of 255 everywhere is written into the normal map in place.
            image.SetChannel(TextureChannel.B, 255);
            return image;
        }, "Normal map blue channel set to white");
    }

    private void writeMSFS2024XMLFilesToolStripMenuItem_Click(object? sender, EventArgs e)
    {
        // Only the check mark changes here. The setting is stored when Save textures runs.
        writeMSFS2024XMLFilesToolStripMenuItem.Checked = !writeMSFS2024XMLFilesToolStripMenuItem.Checked;
    }

    private void CmdMenuConvertOnDropDownOpening(object? sender, EventArgs e)
    {
        // Unlike the texture submenu, every ordered pair of two different profiles is offered,
        // with no texture-type check.
        List<MaterialConverterProfile> profiles = MaterialConverterProfile.GetProfiles("");
        cmdMenuConvert.DropDownItems.Clear();
        foreach (MaterialConverterProfile from in profiles)
        {
            foreach (MaterialConverterProfile to in profiles)
            {
                if (to.Name != from.Name)
                {
                    ToolStripMenuItem item = new()
                    {
                        Text = from.Name + " -> " + to.Name,
                        Tag = (from.Name, to.Name)
                    };
                    // Each entry's Tag holds the two profile names for mnuMaterialConvert_Click.
                    item.Click += mnuMaterialConvert_Click;
                    cmdMenuConvert.DropDownItems.Add(item);
                }
            }
        }
    }

    private void mnuMaterialConvert_Click(object? sender, EventArgs e)
    {
        ToolStripMenuItem? item = sender as ToolStripMenuItem;
        (string From, string To) conversion = ((string, string))item.Tag;
        // This converter gets the shared texture cache and is applied to the whole model, not only
        // to the selected materials.
        MaterialConverter converter = new(_textureCache, null, "") { FromProfile = conversion.From, ToProfile = conversion.To };
        converter.Perform(_obj, null);
        // Announced at the TextureReload level, because the conversion can change texture images
        // as well as material settings.
        RaiseObjectChanged(ObjectChangeLevel.MaterialChangedTextureReload, _obj, "Material convert " + item.Text);
    }

    /// <summary>
    /// Holds the two context menus created with it and is disposed in Dispose.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem5;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem4;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
    private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem writeMSFS2024XMLFilesToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem makeBlueChannelWhiteToolStripMenuItem;
    private System.Windows.Forms.ToolStripButton tlstiRenameTextures;
    private System.Windows.Forms.CheckBox chkColorToVertex;
    private System.Windows.Forms.ToolStripButton tlstiAllMultipleFour;
    private System.Windows.Forms.ToolStripMenuItem tlstiMultipleFour;
    private System.Windows.Forms.ToolStripMenuItem resizeMultipleOfFourToolStripMenuItem;
    private System.Windows.Forms.CheckBox chkSkipTextures;
    private System.Windows.Forms.Button cmdSkipTextures;
    private System.Windows.Forms.Label lblSkipTextures;
    private System.Windows.Forms.CheckBox chkSkipAlpha;
    private System.Windows.Forms.TabControl tabMat;
    private System.Windows.Forms.TabPage tabProperties;
    private System.Windows.Forms.SplitContainer splitContainer2;
    private System.Windows.Forms.ListView lstMaterials;
    private System.Windows.Forms.PropertyGrid grdProperties;
    private System.Windows.Forms.TabPage tabTextures;
    private System.Windows.Forms.TabPage tabOptimize;
    private System.Windows.Forms.ToolStrip tlstProperties;
    private System.Windows.Forms.ToolStripButton cmdRemove;
    private System.Windows.Forms.ToolStrip tlstTextures;
    private System.Windows.Forms.ToolStripButton cmdMatchTextures;
    private System.Windows.Forms.ListView lstTextures;
    private System.Windows.Forms.ToolStrip tlstTextures2;
    private System.Windows.Forms.ToolStripLabel toolStripLabel2;
    private System.Windows.Forms.ToolStripTextBox txtTextureFolder;
    private System.Windows.Forms.ToolStripSplitButton cmdSelectTextureFolder;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ListView lstOptimize;
    private System.Windows.Forms.ContextMenuStrip mnuOptimize;
    private System.Windows.Forms.ToolStripMenuItem useLeftMenuItem;
    private System.Windows.Forms.ToolStripMenuItem useRightMenuItem;
    private System.Windows.Forms.TabPage tabDrawcalls;
    private System.Windows.Forms.Button cmdMinimizeDrawcalls;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripComboBox cmbTemplates;
    private System.Windows.Forms.ToolStripSplitButton cmdAppyTemplate;
    private System.Windows.Forms.ToolStripButton cmdTemplateEditor;
    private System.Windows.Forms.ToolStripLabel toolStripLabel3;
    private System.Windows.Forms.ToolStripButton cmdSelectAll;
    private System.Windows.Forms.ToolStripButton cmdSelectNone;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    private EvviRex.Utils.ToolStripCheckBox chkHighlight;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
    private System.Windows.Forms.ContextMenuStrip mnuTextures;
    private System.Windows.Forms.ToolStripMenuItem resizeToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem convertToToolStripMenuItem;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.ComboBox cmbDCMHeight;
    private System.Windows.Forms.ComboBox cmbDCMWidth;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.ListView lstResult;
    private System.Windows.Forms.Label lblDCMTextureSizeUsed;
    private System.Windows.Forms.Button cmdPredictDrawcalls;
    private System.Windows.Forms.CheckBox chkRepeatingTextures;
    private System.Windows.Forms.ToolStripComboBox cmbTextureFormats;
    private System.Windows.Forms.ToolStripSplitButton cmdUpdateTextures;
    private System.Windows.Forms.ToolStripMenuItem overwriteExistingTexturesMenuItem;
    private System.Windows.Forms.ToolStripMenuItem powerOfTwoMenuItem;
    private System.Windows.Forms.ToolStripMenuItem overwriteTexturesMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
    private System.Windows.Forms.ToolStripButton cmdAllPowerOfTwo;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
    private System.Windows.Forms.ToolStripButton cmdPrefixTextures;
    private System.Windows.Forms.ToolStripButton cmdChangeFormat;
    private System.Windows.Forms.NumericUpDown txtBorder;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.CheckBox chkAutoPredict;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
    private System.Windows.Forms.ToolStripComboBox cmbViewMode;
    private System.Windows.Forms.ToolStripMenuItem flipVerticalToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem flipHorizontalToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem rotateClockwiseToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem rotateCounterClockwiseToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem removeAlphaToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem normalMapToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem pbrCompMapToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem createUnwrapTextureMenuItem;
    private System.Windows.Forms.ToolStripSplitButton cmdMenuConvert;

    /// <summary>
    /// Creates every control, wires each handler above to its control and lays out four tabs
    /// aligned to the left. Layout is suspended while the properties are set and resumed at the
    /// end.
    /// </summary>
    private void InitializeComponent()
    {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MaterialEditorForm));
            this.tabMat = new System.Windows.Forms.TabControl();
            this.tabProperties = new System.Windows.Forms.TabPage();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.lstMaterials = new System.Windows.Forms.ListView();
            this.grdProperties = new System.Windows.Forms.PropertyGrid();
            this.tlstProperties = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
            this.cmdSelectAll = new System.Windows.Forms.ToolStripButton();
            this.cmdSelectNone = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.chkHighlight = new EvviRex.Utils.ToolStripCheckBox();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.cmdRemove = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.cmbTemplates = new System.Windows.Forms.ToolStripComboBox();
            this.cmdAppyTemplate = new System.Windows.Forms.ToolStripSplitButton();
            this.overwriteExistingTexturesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmdTemplateEditor = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.cmbViewMode = new System.Windows.Forms.ToolStripComboBox();
            this.cmdMenuConvert = new System.Windows.Forms.ToolStripSplitButton();
            this.tabTextures = new System.Windows.Forms.TabPage();
            this.lstTextures = new System.Windows.Forms.ListView();
            this.tlstTextures2 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.txtTextureFolder = new System.Windows.Forms.ToolStripTextBox();
            this.cmdSelectTextureFolder = new System.Windows.Forms.ToolStripSplitButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.cmdUpdateTextures = new System.Windows.Forms.ToolStripSplitButton();
            this.powerOfTwoMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tlstiMultipleFour = new System.Windows.Forms.ToolStripMenuItem();
            this.overwriteTexturesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.writeMSFS2024XMLFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmbTextureFormats = new System.Windows.Forms.ToolStripComboBox();
            this.cmdChangeFormat = new System.Windows.Forms.ToolStripButton();
            this.tlstTextures = new System.Windows.Forms.ToolStrip();
            this.tlstiRenameTextures = new System.Windows.Forms.ToolStripButton();
            this.cmdMatchTextures = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.cmdAllPowerOfTwo = new System.Windows.Forms.ToolStripButton();
            this.tlstiAllMultipleFour = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.cmdPrefixTextures = new System.Windows.Forms.ToolStripButton();
            this.tabDrawcalls = new System.Windows.Forms.TabPage();
            this.chkColorToVertex = new System.Windows.Forms.CheckBox();
            this.lblSkipTextures = new System.Windows.Forms.Label();
            this.cmdSkipTextures = new System.Windows.Forms.Button();
            this.chkSkipTextures = new System.Windows.Forms.CheckBox();
            this.chkSkipAlpha = new System.Windows.Forms.CheckBox();
            this.chkAutoPredict = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtBorder = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.chkRepeatingTextures = new System.Windows.Forms.CheckBox();
            this.cmdPredictDrawcalls = new System.Windows.Forms.Button();
            this.lblDCMTextureSizeUsed = new System.Windows.Forms.Label();
            this.lstResult = new System.Windows.Forms.ListView();
            this.label3 = new System.Windows.Forms.Label();
            this.cmbDCMHeight = new System.Windows.Forms.ComboBox();
            this.cmbDCMWidth = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cmdMinimizeDrawcalls = new System.Windows.Forms.Button();
            this.tabOptimize = new System.Windows.Forms.TabPage();
            this.lstOptimize = new System.Windows.Forms.ListView();
            this.mnuOptimize = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.useLeftMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.useRightMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTextures = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.resizeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resizeMultipleOfFourToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.convertToToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.flipVerticalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.flipHorizontalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rotateClockwiseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rotateCounterClockwiseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeAlphaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.normalMapToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pbrCompMapToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createUnwrapTextureMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.makeBlueChannelWhiteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
            this.tabMat.SuspendLayout();
            this.tabProperties.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.tlstProperties.SuspendLayout();
            this.tabTextures.SuspendLayout();
            this.tlstTextures2.SuspendLayout();
            this.tlstTextures.SuspendLayout();
            this.tabDrawcalls.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtBorder)).BeginInit();
            this.tabOptimize.SuspendLayout();
            this.mnuOptimize.SuspendLayout();
            this.mnuTextures.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabMat
            // 
            this.tabMat.Alignment = System.Windows.Forms.TabAlignment.Left;
            this.tabMat.Controls.Add(this.tabProperties);
            this.tabMat.Controls.Add(this.tabTextures);
            this.tabMat.Controls.Add(this.tabDrawcalls);
            this.tabMat.Controls.Add(this.tabOptimize);
            this.tabMat.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabMat.Location = new System.Drawing.Point(0, 0);
            this.tabMat.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabMat.Multiline = true;
            this.tabMat.Name = "tabMat";
            this.tabMat.SelectedIndex = 0;
            this.tabMat.Size = new System.Drawing.Size(922, 473);
            this.tabMat.TabIndex = 8;
            this.tabMat.SelectedIndexChanged += new System.EventHandler(this.tabMat_SelectedIndexChanged);
            // 
            // tabProperties
            // 
            this.tabProperties.Controls.Add(this.splitContainer2);
            this.tabProperties.Controls.Add(this.tlstProperties);
            this.tabProperties.Location = new System.Drawing.Point(4, 4);
            this.tabProperties.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabProperties.Name = "tabProperties";
            this.tabProperties.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabProperties.Size = new System.Drawing.Size(914, 445);
            this.tabProperties.TabIndex = 0;
            this.tabProperties.Text = "Properties";
            this.tabProperties.UseVisualStyleBackColor = true;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(4, 28);
            this.splitContainer2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.lstMaterials);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.grdProperties);
            this.splitContainer2.Size = new System.Drawing.Size(906, 414);
            this.splitContainer2.SplitterDistance = 274;
            this.splitContainer2.SplitterWidth = 5;
            this.splitContainer2.TabIndex = 3;
            this.splitContainer2.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer2_SplitterMoved);
            // 
            // lstMaterials
            // 
            this.lstMaterials.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstMaterials.FullRowSelect = true;
            this.lstMaterials.GridLines = true;
            this.lstMaterials.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lstMaterials.Location = new System.Drawing.Point(0, 0);
            this.lstMaterials.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.lstMaterials.Name = "lstMaterials";
            this.lstMaterials.Size = new System.Drawing.Size(274, 414);
            this.lstMaterials.TabIndex = 22;
            this.lstMaterials.UseCompatibleStateImageBehavior = false;
            this.lstMaterials.View = System.Windows.Forms.View.Details;
            this.lstMaterials.SelectedIndexChanged += new System.EventHandler(this.lstMaterials_SelectedIndexChanged);
            this.lstMaterials.DoubleClick += new System.EventHandler(this.lstMaterials_DoubleClick);
            // 
            // grdProperties
            // 
            this.grdProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdProperties.Location = new System.Drawing.Point(0, 0);
            this.grdProperties.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.grdProperties.Name = "grdProperties";
            this.grdProperties.Size = new System.Drawing.Size(627, 414);
            this.grdProperties.TabIndex = 3;
            this.grdProperties.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.grdProperties_PropertyValueChanged);
            this.grdProperties.SelectedGridItemChanged += new System.Windows.Forms.SelectedGridItemChangedEventHandler(this.GrdPropertiesSelectedGridItemChanged);
            // 
            // tlstProperties
            // 
            this.tlstProperties.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel3,
            this.cmdSelectAll,
            this.cmdSelectNone,
            this.toolStripSeparator4,
            this.chkHighlight,
            this.toolStripSeparator3,
            this.cmdRemove,
            this.toolStripSeparator1,
            this.cmbTemplates,
            this.cmdAppyTemplate,
            this.cmdTemplateEditor,
            this.toolStripSeparator7,
            this.cmbViewMode,
            this.cmdMenuConvert});
            this.tlstProperties.Location = new System.Drawing.Point(4, 3);
            this.tlstProperties.Name = "tlstProperties";
            this.tlstProperties.Size = new System.Drawing.Size(906, 25);
            this.tlstProperties.TabIndex = 4;
            this.tlstProperties.Text = "toolStrip2";
            // 
            // toolStripLabel3
            // 
            this.toolStripLabel3.Name = "toolStripLabel3";
            this.toolStripLabel3.Size = new System.Drawing.Size(41, 22);
            this.toolStripLabel3.Text = "Select:";
            // 
            // cmdSelectAll
            // 
            this.cmdSelectAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.cmdSelectAll.Image = ((System.Drawing.Image)(resources.GetObject("cmdSelectAll.Image")));
            this.cmdSelectAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdSelectAll.Name = "cmdSelectAll";
            this.cmdSelectAll.Size = new System.Drawing.Size(25, 22);
            this.cmdSelectAll.Text = "All";
            this.cmdSelectAll.Click += new System.EventHandler(this.cmdSelectAll_Click);
            // 
            // cmdSelectNone
            // 
            this.cmdSelectNone.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.cmdSelectNone.Image = ((System.Drawing.Image)(resources.GetObject("cmdSelectNone.Image")));
            this.cmdSelectNone.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdSelectNone.Name = "cmdSelectNone";
            this.cmdSelectNone.Size = new System.Drawing.Size(40, 22);
            this.cmdSelectNone.Text = "None";
            this.cmdSelectNone.Click += new System.EventHandler(this.cmdSelectNone_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // chkHighlight
            // 
            this.chkHighlight.Checked = false;
            this.chkHighlight.Name = "chkHighlight";
            this.chkHighlight.Size = new System.Drawing.Size(122, 22);
            this.chkHighlight.Text = "Highlight selected";
            this.chkHighlight.CheckedChanged += new System.EventHandler(this.chkHighlight_CheckedChanged);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // cmdRemove
            // 
            this.cmdRemove.Image = global::EvviRex.ModelConverterX.UI.Properties.Resources.delete;
            this.cmdRemove.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdRemove.Name = "cmdRemove";
            this.cmdRemove.Size = new System.Drawing.Size(70, 22);
            this.cmdRemove.Text = "Remove";
            this.cmdRemove.Click += new System.EventHandler(this.CmdRemoveClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // cmbTemplates
            // 
            this.cmbTemplates.Name = "cmbTemplates";
            this.cmbTemplates.Size = new System.Drawing.Size(233, 25);
            // 
            // cmdAppyTemplate
            // 
            this.cmdAppyTemplate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.cmdAppyTemplate.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.overwriteExistingTexturesMenuItem});
            this.cmdAppyTemplate.Image = ((System.Drawing.Image)(resources.GetObject("tlstiAppyTemplate.Image")));
            this.cmdAppyTemplate.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdAppyTemplate.Name = "cmdAppyTemplate";
            this.cmdAppyTemplate.Size = new System.Drawing.Size(54, 22);
            this.cmdAppyTemplate.Text = "Apply";
            this.cmdAppyTemplate.Click += new System.EventHandler(this.CmdApplyTemplateClick);
            // 
            // overwriteExistingTexturesMenuItem
            // 
            this.overwriteExistingTexturesMenuItem.Checked = true;
            this.overwriteExistingTexturesMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.overwriteExistingTexturesMenuItem.Name = "overwriteExistingTexturesMenuItem";
            this.overwriteExistingTexturesMenuItem.Size = new System.Drawing.Size(212, 22);
            this.overwriteExistingTexturesMenuItem.Text = "Overwrite existing textures";
            this.overwriteExistingTexturesMenuItem.Click += new System.EventHandler(this.OverwriteExistingTexturesMenuItemClick);
            // 
            // cmdTemplateEditor
            // 
            this.cmdTemplateEditor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdTemplateEditor.Image = global::EvviRex.ModelConverterX.UI.Properties.Resources.plugin_edit;
            this.cmdTemplateEditor.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdTemplateEditor.Name = "cmdTemplateEditor";
            this.cmdTemplateEditor.Size = new System.Drawing.Size(23, 22);
            this.cmdTemplateEditor.Text = "Material Template Editor";
            this.cmdTemplateEditor.Click += new System.EventHandler(this.CmdTemplateEditorClick);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 25);
            // 
            // cmbViewMode
            // 
            this.cmbViewMode.Name = "cmbViewMode";
            this.cmbViewMode.Size = new System.Drawing.Size(93, 25);
            this.cmbViewMode.SelectedIndexChanged += new System.EventHandler(this.CmbViewModeSelectedIndexChanged);
            // 
            // cmdMenuConvert
            // 
            this.cmdMenuConvert.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdMenuConvert.Image = ((System.Drawing.Image)(resources.GetObject("cmdMenuConvert.Image")));
            this.cmdMenuConvert.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdMenuConvert.Name = "cmdMenuConvert";
            this.cmdMenuConvert.Size = new System.Drawing.Size(16, 22);
            this.cmdMenuConvert.Text = "Convert all materials";
            this.cmdMenuConvert.DropDownOpening += new System.EventHandler(this.CmdMenuConvertOnDropDownOpening);
            this.cmdMenuConvert.ButtonClick += new System.EventHandler(this.CmdMenuConvertButtonClick);
            // 
            // tabTextures
            // 
            this.tabTextures.Controls.Add(this.lstTextures);
            this.tabTextures.Controls.Add(this.tlstTextures2);
            this.tabTextures.Controls.Add(this.tlstTextures);
            this.tabTextures.Location = new System.Drawing.Point(4, 4);
            this.tabTextures.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabTextures.Name = "tabTextures";
            this.tabTextures.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabTextures.Size = new System.Drawing.Size(914, 445);
            this.tabTextures.TabIndex = 1;
            this.tabTextures.Text = "Textures";
            this.tabTextures.UseVisualStyleBackColor = true;
            // 
            // lstTextures
            // 
            this.lstTextures.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstTextures.FullRowSelect = true;
            this.lstTextures.GridLines = true;
            this.lstTextures.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lstTextures.LabelEdit = true;
            this.lstTextures.Location = new System.Drawing.Point(4, 53);
            this.lstTextures.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.lstTextures.Name = "lstTextures";
            this.lstTextures.ShowItemToolTips = true;
            this.lstTextures.Size = new System.Drawing.Size(906, 389);
            this.lstTextures.TabIndex = 0;
            this.lstTextures.UseCompatibleStateImageBehavior = false;
            this.lstTextures.View = System.Windows.Forms.View.Details;
            this.lstTextures.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lstTextures_AfterLabelEdit);
            this.lstTextures.DoubleClick += new System.EventHandler(this.lstTextures_DoubleClick);
            this.lstTextures.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lstTextures_MouseClick);
            // 
            // tlstTextures2
            // 
            this.tlstTextures2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel2,
            this.txtTextureFolder,
            this.cmdSelectTextureFolder,
            this.toolStripSeparator5,
            this.cmdUpdateTextures,
            this.cmbTextureFormats,
            this.cmdChangeFormat});
            this.tlstTextures2.Location = new System.Drawing.Point(4, 28);
            this.tlstTextures2.Name = "tlstTextures2";
            this.tlstTextures2.Size = new System.Drawing.Size(906, 25);
            this.tlstTextures2.TabIndex = 2;
            this.tlstTextures2.Text = "toolStrip1";
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(82, 22);
            this.toolStripLabel2.Text = "Texture folder:";
            // 
            // txtTextureFolder
            // 
            this.txtTextureFolder.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.txtTextureFolder.Name = "txtTextureFolder";
            this.txtTextureFolder.Size = new System.Drawing.Size(349, 25);
            // 
            // cmdSelectTextureFolder
            // 
            this.cmdSelectTextureFolder.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdSelectTextureFolder.Image = ((System.Drawing.Image)(resources.GetObject("cmdSelectTextureFolder.Image")));
            this.cmdSelectTextureFolder.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdSelectTextureFolder.Name = "cmdSelectTextureFolder";
            this.cmdSelectTextureFolder.Size = new System.Drawing.Size(16, 22);
            this.cmdSelectTextureFolder.Text = "Select texture folder";
            this.cmdSelectTextureFolder.ButtonClick += new System.EventHandler(this.CmdSelectTextureFolderClick);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
            // 
            // cmdUpdateTextures
            // 
            this.cmdUpdateTextures.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.powerOfTwoMenuItem,
            this.tlstiMultipleFour,
            this.overwriteTexturesMenuItem,
            this.writeMSFS2024XMLFilesToolStripMenuItem});
            this.cmdUpdateTextures.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdUpdateTextures.Name = "cmdUpdateTextures";
            this.cmdUpdateTextures.Size = new System.Drawing.Size(91, 22);
            this.cmdUpdateTextures.Text = "Save textures";
            this.cmdUpdateTextures.ButtonClick += new System.EventHandler(this.CmdUpdateTexturesButtonClick);
            // 
            // powerOfTwoMenuItem
            // 
            this.powerOfTwoMenuItem.Checked = true;
            this.powerOfTwoMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.powerOfTwoMenuItem.Name = "powerOfTwoMenuItem";
            this.powerOfTwoMenuItem.Size = new System.Drawing.Size(217, 22);
            this.powerOfTwoMenuItem.Text = "Ensure size power of two";
            this.powerOfTwoMenuItem.Click += new System.EventHandler(this.PowerOfTwoMenuItemClick);
            // 
            // tlstiMultipleFour
            // 
            this.tlstiMultipleFour.Name = "tlstiMultipleFour";
            this.tlstiMultipleFour.Size = new System.Drawing.Size(217, 22);
            this.tlstiMultipleFour.Text = "Ensure size multiple of four";
            this.tlstiMultipleFour.Click += new System.EventHandler(this.tlstiMultipleFour_Click);
            // 
            // overwriteTexturesMenuItem
            // 
            this.overwriteTexturesMenuItem.Name = "overwriteTexturesMenuItem";
            this.overwriteTexturesMenuItem.Size = new System.Drawing.Size(217, 22);
            this.overwriteTexturesMenuItem.Text = "Overwrite existing textures";
            this.overwriteTexturesMenuItem.Click += new System.EventHandler(this.OverwriteTexturesMenuItemClick);
            // 
            // writeMSFS2024XMLFilesToolStripMenuItem
            // 
            this.writeMSFS2024XMLFilesToolStripMenuItem.Name = "writeMSFS2024XMLFilesToolStripMenuItem";
            this.writeMSFS2024XMLFilesToolStripMenuItem.Size = new System.Drawing.Size(217, 22);
            this.writeMSFS2024XMLFilesToolStripMenuItem.Text = "Write MSFS 2024 XML files";
            this.writeMSFS2024XMLFilesToolStripMenuItem.Click += new System.EventHandler(this.writeMSFS2024XMLFilesToolStripMenuItem_Click);
            // 
            // cmbTextureFormats
            // 
            this.cmbTextureFormats.Name = "cmbTextureFormats";
            this.cmbTextureFormats.Size = new System.Drawing.Size(87, 25);
            // 
            // cmdChangeFormat
            // 
            this.cmdChangeFormat.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdChangeFormat.Name = "cmdChangeFormat";
            this.cmdChangeFormat.Size = new System.Drawing.Size(91, 22);
            this.cmdChangeFormat.Text = "Change format";
            this.cmdChangeFormat.Click += new System.EventHandler(this.cmdChangeFormat_Click);
            // 
            // tlstTextures
            // 
            this.tlstTextures.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlstiRenameTextures,
            this.cmdMatchTextures,
            this.toolStripSeparator2,
            this.cmdAllPowerOfTwo,
            this.tlstiAllMultipleFour,
            this.toolStripSeparator6,
            this.cmdPrefixTextures});
            this.tlstTextures.Location = new System.Drawing.Point(4, 3);
            this.tlstTextures.Name = "tlstTextures";
            this.tlstTextures.Size = new System.Drawing.Size(906, 25);
            this.tlstTextures.TabIndex = 1;
            this.tlstTextures.Text = "toolStrip1";
            // 
            // tlstiRenameTextures
            // 
            this.tlstiRenameTextures.Image = ((System.Drawing.Image)(resources.GetObject("tlstiRenameTextures.Image")));
            this.tlstiRenameTextures.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiRenameTextures.Name = "tlstiRenameTextures";
            this.tlstiRenameTextures.Size = new System.Drawing.Size(114, 22);
            this.tlstiRenameTextures.Text = "Rename textures";
            this.tlstiRenameTextures.Click += new System.EventHandler(this.tlstiRenameTextures_Click);
            // 
            // cmdMatchTextures
            // 
            this.cmdMatchTextures.Image = global::EvviRex.ModelConverterX.UI.Properties.Resources.toolbarCompare;
            this.cmdMatchTextures.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdMatchTextures.Name = "cmdMatchTextures";
            this.cmdMatchTextures.Size = new System.Drawing.Size(105, 22);
            this.cmdMatchTextures.Text = "Match textures";
            this.cmdMatchTextures.Click += new System.EventHandler(this.CmdMatchTexturesClick);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // cmdAllPowerOfTwo
            // 
            this.cmdAllPowerOfTwo.Image = global::EvviRex.ModelConverterX.UI.Properties.Resources.power_two;
            this.cmdAllPowerOfTwo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdAllPowerOfTwo.Name = "cmdAllPowerOfTwo";
            this.cmdAllPowerOfTwo.Size = new System.Drawing.Size(147, 22);
            this.cmdAllPowerOfTwo.Text = "Resize all to power of 2";
            this.cmdAllPowerOfTwo.Click += new System.EventHandler(this.CmdAllPowerOfTwoClick);
            // 
            // tlstiAllMultipleFour
            // 
            this.tlstiAllMultipleFour.Image = ((System.Drawing.Image)(resources.GetObject("tlstiAllMultipleFour.Image")));
            this.tlstiAllMultipleFour.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiAllMultipleFour.Name = "tlstiAllMultipleFour";
            this.tlstiAllMultipleFour.Size = new System.Drawing.Size(158, 22);
            this.tlstiAllMultipleFour.Text = "Resize all to multiple of 4";
            this.tlstiAllMultipleFour.Click += new System.EventHandler(this.tlstiAllMultipleFour_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
            // 
            // cmdPrefixTextures
            // 
            this.cmdPrefixTextures.Image = global::EvviRex.ModelConverterX.UI.Properties.Resources.display_name;
            this.cmdPrefixTextures.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdPrefixTextures.Name = "cmdPrefixTextures";
            this.cmdPrefixTextures.Size = new System.Drawing.Size(167, 22);
            this.cmdPrefixTextures.Text = "Prefix all with model name";
            this.cmdPrefixTextures.Click += new System.EventHandler(this.CmdPrefixTexturesClick);
            // 
            // cmdChangeFormat
            // 
            this.cmdChangeFormat.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdChangeFormat.Name = "cmdChangeFormat";
            this.cmdChangeFormat.Size = new System.Drawing.Size(167, 22);
            this.cmdChangeFormat.Text = "Change format";
            this.cmdChangeFormat.Click += new System.EventHandler(this.cmdChangeFormat_Click);
            // 
            // tabDrawcalls
            // 
            this.tabDrawcalls.Controls.Add(this.chkColorToVertex);
            this.tabDrawcalls.Controls.Add(this.lblSkipTextures);
            this.tabDrawcalls.Controls.Add(this.cmdSkipTextures);
            this.tabDrawcalls.Controls.Add(this.chkSkipTextures);
            this.tabDrawcalls.Controls.Add(this.chkSkipAlpha);
            this.tabDrawcalls.Controls.Add(this.chkAutoPredict);
            this.tabDrawcalls.Controls.Add(this.label4);
            this.tabDrawcalls.Controls.Add(this.txtBorder);
            this.tabDrawcalls.Controls.Add(this.label1);
            this.tabDrawcalls.Controls.Add(this.chkRepeatingTextures);
            this.tabDrawcalls.Controls.Add(this.cmdPredictDrawcalls);
            this.tabDrawcalls.Controls.Add(this.lblDCMTextureSizeUsed);
            this.tabDrawcalls.Controls.Add(this.lstResult);
            this.tabDrawcalls.Controls.Add(this.label3);
            this.tabDrawcalls.Controls.Add(this.cmbDCMHeight);
            this.tabDrawcalls.Controls.Add(this.cmbDCMWidth);
            this.tabDrawcalls.Controls.Add(this.label2);
            this.tabDrawcalls.Controls.Add(this.cmdMinimizeDrawcalls);
            this.tabDrawcalls.Location = new System.Drawing.Point(4, 4);
            this.tabDrawcalls.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabDrawcalls.Name = "tabDrawcalls";
            this.tabDrawcalls.Size = new System.Drawing.Size(914, 445);
            this.tabDrawcalls.TabIndex = 3;
            this.tabDrawcalls.Text = "Drawcalls";
            this.tabDrawcalls.UseVisualStyleBackColor = true;
            // 
            // chkColorToVertex
            // 
            this.chkColorToVertex.AutoSize = true;
            this.chkColorToVertex.Location = new System.Drawing.Point(12, 122);
            this.chkColorToVertex.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.chkColorToVertex.Name = "chkColorToVertex";
            this.chkColorToVertex.Size = new System.Drawing.Size(182, 19);
            this.chkColorToVertex.TabIndex = 24;
            this.chkColorToVertex.Text = "Material color to vertex colors";
            this.chkColorToVertex.UseVisualStyleBackColor = true;
            // 
            // lblSkipTextures
            // 
            this.lblSkipTextures.AutoSize = true;
            this.lblSkipTextures.Location = new System.Drawing.Point(321, 68);
            this.lblSkipTextures.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblSkipTextures.Name = "lblSkipTextures";
            this.lblSkipTextures.Size = new System.Drawing.Size(103, 15);
            this.lblSkipTextures.TabIndex = 23;
            this.lblSkipTextures.Text = "0 textures selected";
            // 
            // cmdSkipTextures
            // 
            this.cmdSkipTextures.Location = new System.Drawing.Point(166, 61);
            this.cmdSkipTextures.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cmdSkipTextures.Name = "cmdSkipTextures";
            this.cmdSkipTextures.Size = new System.Drawing.Size(148, 28);
            this.cmdSkipTextures.TabIndex = 22;
            this.cmdSkipTextures.Text = "Select textures to skip";
            this.cmdSkipTextures.UseVisualStyleBackColor = true;
            this.cmdSkipTextures.Click += new System.EventHandler(this.cmdSkipTextures_Click);
            // 
            // chkSkipTextures
            // 
            this.chkSkipTextures.AutoSize = true;
            this.chkSkipTextures.Location = new System.Drawing.Point(12, 67);
            this.chkSkipTextures.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.chkSkipTextures.Name = "chkSkipTextures";
            this.chkSkipTextures.Size = new System.Drawing.Size(135, 19);
            this.chkSkipTextures.TabIndex = 21;
            this.chkSkipTextures.Text = "Skip specific textures";
            this.chkSkipTextures.UseVisualStyleBackColor = true;
            // 
            // chkSkipAlpha
            // 
            this.chkSkipAlpha.AutoSize = true;
            this.chkSkipAlpha.Location = new System.Drawing.Point(12, 40);
            this.chkSkipAlpha.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.chkSkipAlpha.Name = "chkSkipAlpha";
            this.chkSkipAlpha.Size = new System.Drawing.Size(195, 19);
            this.chkSkipAlpha.TabIndex = 20;
            this.chkSkipAlpha.Text = "Skip textures with alpha channel";
            this.chkSkipAlpha.UseVisualStyleBackColor = true;
            // 
            // chkAutoPredict
            // 
            this.chkAutoPredict.AutoSize = true;
            this.chkAutoPredict.Location = new System.Drawing.Point(13, 173);
            this.chkAutoPredict.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.chkAutoPredict.Name = "chkAutoPredict";
            this.chkAutoPredict.Size = new System.Drawing.Size(156, 19);
            this.chkAutoPredict.TabIndex = 19;
            this.chkAutoPredict.Text = "Auto predict on changes";
            this.chkAutoPredict.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(145, 145);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(36, 15);
            this.label4.TabIndex = 18;
            this.label4.Text = "pixels";
            // 
            // txtBorder
            // 
            this.txtBorder.Location = new System.Drawing.Point(89, 143);
            this.txtBorder.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.txtBorder.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.txtBorder.Name = "txtBorder";
            this.txtBorder.Size = new System.Drawing.Size(49, 23);
            this.txtBorder.TabIndex = 17;
            this.txtBorder.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.txtBorder.ValueChanged += new System.EventHandler(this.txtBorder_ValueChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 145);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(70, 15);
            this.label1.TabIndex = 16;
            this.label1.Text = "Add border:";
            // 
            // chkRepeatingTextures
            // 
            this.chkRepeatingTextures.AutoSize = true;
            this.chkRepeatingTextures.Checked = true;
            this.chkRepeatingTextures.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkRepeatingTextures.Location = new System.Drawing.Point(12, 96);
            this.chkRepeatingTextures.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.chkRepeatingTextures.Name = "chkRepeatingTextures";
            this.chkRepeatingTextures.Size = new System.Drawing.Size(162, 19);
            this.chkRepeatingTextures.TabIndex = 15;
            this.chkRepeatingTextures.Text = "Include repeating textures";
            this.chkRepeatingTextures.UseVisualStyleBackColor = true;
            this.chkRepeatingTextures.CheckedChanged += new System.EventHandler(this.chkRepeatingTextures_CheckedChanged);
            // 
            // cmdPredictDrawcalls
            // 
            this.cmdPredictDrawcalls.Location = new System.Drawing.Point(13, 298);
            this.cmdPredictDrawcalls.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cmdPredictDrawcalls.Name = "cmdPredictDrawcalls";
            this.cmdPredictDrawcalls.Size = new System.Drawing.Size(148, 39);
            this.cmdPredictDrawcalls.TabIndex = 14;
            this.cmdPredictDrawcalls.Text = "Predict drawcalls";
            this.cmdPredictDrawcalls.UseVisualStyleBackColor = true;
            this.cmdPredictDrawcalls.Click += new System.EventHandler(this.cmdPredictDrawcalls_Click);
            // 
            // lblDCMTextureSizeUsed
            // 
            this.lblDCMTextureSizeUsed.AutoSize = true;
            this.lblDCMTextureSizeUsed.Location = new System.Drawing.Point(9, 279);
            this.lblDCMTextureSizeUsed.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblDCMTextureSizeUsed.Name = "lblDCMTextureSizeUsed";
            this.lblDCMTextureSizeUsed.Size = new System.Drawing.Size(38, 15);
            this.lblDCMTextureSizeUsed.TabIndex = 13;
            this.lblDCMTextureSizeUsed.Text = "label4";
            // 
            // lstResult
            // 
            this.lstResult.Location = new System.Drawing.Point(13, 200);
            this.lstResult.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.lstResult.Name = "lstResult";
            this.lstResult.Size = new System.Drawing.Size(324, 76);
            this.lstResult.TabIndex = 12;
            this.lstResult.UseCompatibleStateImageBehavior = false;
            this.lstResult.View = System.Windows.Forms.View.Details;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(248, 13);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(12, 15);
            this.label3.TabIndex = 11;
            this.label3.Text = "x";
            // 
            // cmbDCMHeight
            // 
            this.cmbDCMHeight.FormattingEnabled = true;
            this.cmbDCMHeight.Location = new System.Drawing.Point(270, 9);
            this.cmbDCMHeight.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cmbDCMHeight.Name = "cmbDCMHeight";
            this.cmbDCMHeight.Size = new System.Drawing.Size(69, 23);
            this.cmbDCMHeight.TabIndex = 10;
            this.cmbDCMHeight.SelectedIndexChanged += new System.EventHandler(this.cmbDCMHeight_SelectedIndexChanged);
            // 
            // cmbDCMWidth
            // 
            this.cmbDCMWidth.FormattingEnabled = true;
            this.cmbDCMWidth.Location = new System.Drawing.Point(172, 9);
            this.cmbDCMWidth.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cmbDCMWidth.Name = "cmbDCMWidth";
            this.cmbDCMWidth.Size = new System.Drawing.Size(69, 23);
            this.cmbDCMWidth.TabIndex = 9;
            this.cmbDCMWidth.SelectedIndexChanged += new System.EventHandler(this.cmbDCMWidth_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 13);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(125, 15);
            this.label2.TabIndex = 8;
            this.label2.Text = "Maximum texture size:";
            // 
            // cmdMinimizeDrawcalls
            // 
            this.cmdMinimizeDrawcalls.Enabled = false;
            this.cmdMinimizeDrawcalls.Location = new System.Drawing.Point(166, 298);
            this.cmdMinimizeDrawcalls.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.cmdMinimizeDrawcalls.Name = "cmdMinimizeDrawcalls";
            this.cmdMinimizeDrawcalls.Size = new System.Drawing.Size(148, 39);
            this.cmdMinimizeDrawcalls.TabIndex = 4;
            this.cmdMinimizeDrawcalls.Text = "Minimize drawcalls";
            this.cmdMinimizeDrawcalls.UseVisualStyleBackColor = true;
            this.cmdMinimizeDrawcalls.Click += new System.EventHandler(this.cmdMinimizeDrawcalls_Click);
            // 
            // tabOptimize
            // 
            this.tabOptimize.Controls.Add(this.lstOptimize);
            this.tabOptimize.Location = new System.Drawing.Point(4, 4);
            this.tabOptimize.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabOptimize.Name = "tabOptimize";
            this.tabOptimize.Size = new System.Drawing.Size(914, 445);
            this.tabOptimize.TabIndex = 2;
            this.tabOptimize.Text = "Optimize";
            this.tabOptimize.UseVisualStyleBackColor = true;
            // 
            // lstOptimize
            // 
            this.lstOptimize.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstOptimize.FullRowSelect = true;
            this.lstOptimize.Location = new System.Drawing.Point(0, 0);
            this.lstOptimize.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.lstOptimize.Name = "lstOptimize";
            this.lstOptimize.Size = new System.Drawing.Size(914, 445);
            this.lstOptimize.TabIndex = 0;
            this.lstOptimize.UseCompatibleStateImageBehavior = false;
            this.lstOptimize.View = System.Windows.Forms.View.Details;
            this.lstOptimize.SelectedIndexChanged += new System.EventHandler(this.lstOptimize_SelectedIndexChanged);
            this.lstOptimize.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lstOptimize_MouseClick);
            // 
            // mnuOptimize
            // 
            this.mnuOptimize.Items.AddRange(new ToolStripItem[] {
            this.useLeftMenuItem,
            this.useRightMenuItem});
            this.mnuOptimize.Name = "mnuOptimize";
            this.mnuOptimize.Size = new System.Drawing.Size(153, 48);
            // 
            // useLeftMenuItem
            // 
            this.useLeftMenuItem.Name = "useLeftMenuItem";
            this.useLeftMenuItem.Size = new System.Drawing.Size(152, 22);
            this.useLeftMenuItem.Text = "Use left value";
            this.useLeftMenuItem.Click += new System.EventHandler(this.UseLeftMenuItemClick);
            // 
            // useRightMenuItem
            // 
            this.useRightMenuItem.Name = "useRightMenuItem";
            this.useRightMenuItem.Size = new System.Drawing.Size(152, 22);
            this.useRightMenuItem.Text = "Use right value";
            this.useRightMenuItem.Click += new System.EventHandler(this.UseRightMenuItemClick);
            // 
            // mnuTextures
            // 
            this.mnuTextures.Items.AddRange(new ToolStripItem[] {
            this.resizeToolStripMenuItem,
            this.resizeMultipleOfFourToolStripMenuItem,
            this.convertToToolStripMenuItem,
            this.flipVerticalToolStripMenuItem,
            this.flipHorizontalToolStripMenuItem,
            this.rotateClockwiseToolStripMenuItem,
            this.rotateCounterClockwiseToolStripMenuItem,
            this.removeAlphaToolStripMenuItem,
            this.normalMapToolStripMenuItem,
            this.pbrCompMapToolStripMenuItem,
            this.createUnwrapTextureMenuItem});
            this.mnuTextures.Name = "mnuTextures";
            this.mnuTextures.Size = new System.Drawing.Size(207, 224);
            this.mnuTextures.Opening += new CancelEventHandler(this.mnuTextures_Opening);
            // 
            // resizeToolStripMenuItem
            // 
            this.resizeToolStripMenuItem.Name = "resizeToolStripMenuItem";
            this.resizeToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
            this.resizeToolStripMenuItem.Text = "Resize power of two";
            // 
            // resizeMultipleOfFourToolStripMenuItem
            // 
            this.resizeMultipleOfFourToolStripMenuItem.Name = "resizeMultipleOfFourToolStripMenuItem";
            this.resizeMultipleOfFourToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
            this.resizeMultipleOfFourToolStripMenuItem.Text = "Resize multiple of four";
            this.resizeMultipleOfFourToolStripMenuItem.Click += new System.EventHandler(this.resizeMultipleOfFourToolStripMenuItem_Click);
            // 
            // convertToToolStripMenuItem
            // 
            this.convertToToolStripMenuItem.Name = "convertToToolStripMenuItem";
            this.convertToToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
            this.convertToToolStripMenuItem.Text = "Format convert";
            // 
            // flipVerticalToolStripMenuItem
            // 
            this.flipVerticalToolStripMenuItem.Name = "flipVerticalToolStripMenuItem";
            this.flipVerticalToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
            this.flipVerticalToolStripMenuItem.Text = "Flip vertical";
            this.flipVerticalToolStripMenuItem.Click += new System.EventHandler(this.FlipVerticalToolStripMenuItemClick);
            // 
            // flipHorizontalToolStripMenuItem
            // 
            this.flipHorizontalToolStripMenuItem.Name = "flipHorizontalToolStripMenuItem";
            this.flipHorizontalToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
            this.flipHorizontalToolStripMenuItem.Text = "Flip horizontal";
            this.flipHorizontalToolStripMenuItem.Click += new System.EventHandler(this.FlipHorizontalToolStripMenuItemClick);
            // 
            // rotateClockwiseToolStripMenuItem
            // 
            this.rotateClockwiseToolStripMenuItem.Name = "rotateClockwiseToolStripMenuItem";
            this.rotateClockwiseToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
            this.rotateClockwiseToolStripMenuItem.Text = "Rotate clockwise";
            this.rotateClockwiseToolStripMenuItem.Click += new System.EventHandler(this.RotateClockwiseToolStripMenuItemClick);
            // 
            // rotateCounterClockwiseToolStripMenuItem
            // 
            this.rotateCounterClockwiseToolStripMenuItem.Name = "rotateCounterClockwiseToolStripMenuItem";
            this.rotateCounterClockwiseToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
            this.rotateCounterClockwiseToolStripMenuItem.Text = "Rotate counter clockwise";
            this.rotateCounterClockwiseToolStripMenuItem.Click += new System.EventHandler(this.RotateCounterClockwiseToolStripMenuItemClick);
            // 
            // removeAlphaToolStripMenuItem
            // 
            this.removeAlphaToolStripMenuItem.Name = "removeAlphaToolStripMenuItem";
            this.removeAlphaToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
            this.removeAlphaToolStripMenuItem.Text = "Remove alpha";
            this.removeAlphaToolStripMenuItem.Click += new System.EventHandler(this.RemoveAlphaToolStripMenuItemClick);
            // 
            // normalMapToolStripMenuItem
            // 
            this.normalMapToolStripMenuItem.Name = "normalMapToolStripMenuItem";
            this.normalMapToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
            this.normalMapToolStripMenuItem.Text = "Normal map";
            // 
            // pbrCompMapToolStripMenuItem
            // 
            this.pbrCompMapToolStripMenuItem.Name = "pbrCompMapToolStripMenuItem";
            this.pbrCompMapToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
            this.pbrCompMapToolStripMenuItem.Text = "PBR composite map";
            // 
            // createUnwrapTextureMenuItem
            // 
            this.createUnwrapTextureMenuItem.Name = "createUnwrapTextureMenuItem";
            this.createUnwrapTextureMenuItem.Size = new System.Drawing.Size(206, 22);
            this.createUnwrapTextureMenuItem.Text = "Create unwrap texture...";
            this.createUnwrapTextureMenuItem.Click += new System.EventHandler(this.createUnwrapTextureMenuItem_Click);
            // 
            // makeBlueChannelWhiteToolStripMenuItem
            // 
            this.makeBlueChannelWhiteToolStripMenuItem.Name = "makeBlueChannelWhiteToolStripMenuItem";
            this.makeBlueChannelWhiteToolStripMenuItem.Size = new System.Drawing.Size(240, 22);
            this.makeBlueChannelWhiteToolStripMenuItem.Text = "Make blue channel white";
            this.makeBlueChannelWhiteToolStripMenuItem.Click += new System.EventHandler(this.makeBlueChannelWhiteToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(32, 19);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(32, 19);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(32, 19);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(32, 19);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(32, 19);
            // 
            // MaterialEditorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(922, 473);
            this.Controls.Add(this.tabMat);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Material Editor";
            this.Name = "MaterialEditorForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MaterialEditorForm_FormClosing);
            this.ResizeEnd += new System.EventHandler(this.MaterialEditorForm_ResizeEnd);
            this.SizeChanged += new System.EventHandler(this.MaterialEditorForm_SizeChanged);
            this.tabMat.ResumeLayout(false);
            this.tabProperties.ResumeLayout(false);
            this.tabProperties.PerformLayout();
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.tlstProperties.ResumeLayout(false);
            this.tlstProperties.PerformLayout();
            this.tabTextures.ResumeLayout(false);
            this.tabTextures.PerformLayout();
            this.tlstTextures2.ResumeLayout(false);
            this.tlstTextures2.PerformLayout();
            this.tlstTextures.ResumeLayout(false);
            this.tlstTextures.PerformLayout();
            this.tabDrawcalls.ResumeLayout(false);
            this.tabDrawcalls.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtBorder)).EndInit();
            this.tabOptimize.ResumeLayout(false);
            this.mnuOptimize.ResumeLayout(false);
            this.mnuTextures.ResumeLayout(false);
            this.ResumeLayout(false);

    }

    /// <summary>
    /// The container, and with it the context menus, is disposed only on an explicit dispose,
    /// before the base form cleans up.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}
