/*
 * Edits ground-polygon export settings for the active object model and writes the result as a BGL
 * file. OnSceneryChanged takes the model from each scenery event, can lower nearly flat polygons
 * and filter out non-ground ones, and fills a material grid whose edits are written straight back
 * into the model's materials. cmdConvert_Click runs the converter on a clone of the model and
 * hands the new scenery to one of two writers, chosen by the simulator radio buttons.
 * UpdateActiveControls decides which controls are enabled, and each simulator handler adds its own
 * rules after calling it. Settings round-trip through a line-based .mgp file, so SaveSettings and
 * LoadSettings must keep the same field order.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Object.Writer;
using EvviRex.Utils;
using EvviRex.Utils.FS;

namespace EvviRex.ModelConverterX.UI;

/// <summary>
/// Tool window that configures ground-polygon export for the active object model and writes a BGL
/// file. It listens for scenery changes and raises import, object-changed and scenery-changed
/// events through the EventDistributor.
/// </summary>
public class GroundPolyWizard : FormMemory, ITransmitImportObjects, ITransmitObjectChanged,IReceiveSceneryChanged, ITransmitSceneryChanged
{
    /// <summary>
    /// Raised only from cmdInputBrowse_Click, with a one-element array holding the chosen file
    /// path.
    /// </summary>
    public event ImportObjects? ImportObjects;
    /// <summary>
    /// Raised after each geometry or material edit this form makes, with the form itself as the
    /// source.
    /// </summary>
    public event ObjectChanged? ObjectChanged;
    /// <summary>
    /// Raised only after a BGL write succeeds, with the Clear level and a new empty Scenery.
    /// </summary>
    public event SceneryChanged? SceneryChanged;

    private void RaiseImportObject(string filename)
    {
        // The collection expression wraps the single path in an array. With no subscriber, the
        // null-conditional call does nothing.
        ImportObjects?.Invoke([filename]);
    }

    private void RaiseObjectChanged(ObjectChangeLevel level, ObjectModel? obj, string changeDescription)
    {
        // The form passes itself as the source, so listeners can tell which component made the
        // change.
        ObjectChanged?.Invoke(level, obj, this, changeDescription);
    }

    /// <summary>
    /// Scenery events go out through this event only. Incoming ones arrive in OnSceneryChanged.
    /// </summary>
    private void RaiseSceneryChanged(SceneryChangeLevel level, Scenery scenery)
    {
        SceneryChanged?.Invoke(level, scenery);

    }

    /// <summary>
    /// Null until a scenery with an active model arrives, and it is assigned only in
    /// OnSceneryChanged. Convert, seasons and settings load/save are enabled only while it is
    /// non-null.
    /// </summary>
    private ObjectModel? _objectModel;
    /// <summary>
    /// Handed to each BglXWriter that cmdConvert_Click creates.
    /// </summary>
    private readonly ITextureCache _textureCache;
    /// <summary>
    /// Passed to the import dialog helper in cmdInputBrowse_Click.
    /// </summary>
    private readonly IReaderWriterInfo _objectReaderInfo;
    private System.Windows.Forms.CheckBox chkAllLM;
    private System.Windows.Forms.CheckBox chkAllSeas;
    private System.Windows.Forms.CheckBox chkConvertTextures;
    private System.Windows.Forms.CheckBox chkDivideGrid;
    private System.Windows.Forms.CheckBox chkDX10Compatible;
    private System.Windows.Forms.CheckBox chkFilterNonGround;
    private System.Windows.Forms.CheckBox chkOptimizeRefPoint;
    private System.Windows.Forms.CheckBox chkOverwriteTextures;
    private System.Windows.Forms.CheckBox chkPreventAutogenSuppresion;
    private System.Windows.Forms.CheckBox chkProjectPolygons;
    private System.Windows.Forms.CheckBox chkSlicePolygons;
    private System.Windows.Forms.Button cmdBrowseTextures;
    private System.Windows.Forms.Button cmdConvert;
    private System.Windows.Forms.Button cmdDefineSeasons;
    private System.Windows.Forms.Button cmdInputBrowse;
    private System.Windows.Forms.Button cmdLoadSettings;
    private System.Windows.Forms.Button cmdOutputBrowse;
    private System.Windows.Forms.Button cmdSaveSettings;
    private System.Windows.Forms.GroupBox frmLayer;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.GroupBox groupBox3;
    private System.Windows.Forms.GroupBox groupBox4;
    private System.Windows.Forms.GroupBox groupBox5;
    private System.Windows.Forms.Label label1;
    /// <summary>
    /// InitLayerGridView replaces this designer-created grid with a new instance each time the
    /// material list is filled.
    /// </summary>
    private System.Windows.Forms.DataGridView layerGridView;
    private System.Windows.Forms.Label lblWait;
    /// <summary>
    /// Supplies latitude, longitude, altitude, heading and scale to the converter. SaveSettings and
    /// LoadSettings store four of these values.
    /// </summary>
    private LocationControl locationControl1;
    private System.Windows.Forms.RadioButton optFS2004;
    private System.Windows.Forms.RadioButton optFSX;
    private System.Windows.Forms.RadioButton optP3Dv2;
    private System.Windows.Forms.RadioButton optP3Dv4;
    private System.Windows.Forms.RadioButton optP3Dv44;
    private System.Windows.Forms.ToolTip toolTip1;
    /// <summary>
    /// The designer limits this to 10..5000 with a default of 500. It is passed to the converter as
    /// GridSize.
    /// </summary>
    private System.Windows.Forms.NumericUpDown txtGroupSize;
    private System.Windows.Forms.TextBox txtInput;
    private System.Windows.Forms.TextBox txtOutput;
    /// <summary>
    /// The designer limits the tolerance to 0..1 with three decimal places. OnSceneryChanged reads
    /// it when projection is checked.
    /// </summary>
    private System.Windows.Forms.NumericUpDown txtProjectTolerance;
    private System.Windows.Forms.TextBox txtTextureFolder;

    /// <summary>
    /// UpdateActiveControls runs before the object model is known, so Convert, seasons and settings
    /// load/save start disabled. The Clear event resets any listener still showing an earlier
    /// object.
    /// </summary>
    public GroundPolyWizard(ITextureCache textureCache, IReaderWriterInfo objectReaderInfo) : base(634, 0)
    {
        // InitializeComponent must run first, because UpdateActiveControls reads and sets the
        // controls it creates.
        InitializeComponent();
        UpdateActiveControls();

        // The matching UnRegisterComponent call is in GroundPolyWizard_FormClosing.
        EventDistributor.Instance.RegisterComponent(this);
        _textureCache = textureCache;
        _objectReaderInfo = objectReaderInfo;

        // The form has no model yet, so the Clear change is raised with a null object.
        RaiseObjectChanged(ObjectChangeLevel.Clear, null, "Clear object");
    }

    /// <summary>
    /// Called when the active scenery changes. It picks up its object model, fills in the input and
    /// output paths, optionally cleans the geometry, and rebuilds the material grid. A null scenery
    /// or model blanks both paths.
    /// </summary>
    public void OnSceneryChanged(SceneryChangeLevel level, object scenery)
    {
        // The parameter is cast to Scenery, so any other non-null type throws
        // InvalidCastException. A null scenery gives a null model through the null-conditional
        // access.
        _objectModel =  ((Scenery)scenery)?.ActiveObjectModel;
        if (_objectModel == null)
        {
            txtInput.Text = string.Empty;
            txtOutput.Text = string.Empty;
        }
        else
        {
            txtInput.Text = _objectModel.FilePath;
            // For example, C:\models\yard.mdl gives C:\models\yard.bgl. Setting this text also
            // fires txtOutput_TextChanged, which suggests a texture folder.
            txtOutput.Text = Path.ChangeExtension(_objectModel.FilePath, ".bgl");
        }

        // Projection runs before filtering, so polygons that are nearly flat are first lowered
        // onto the ground and are not removed as non-ground.
        if (chkProjectPolygons.Checked)
        {
            // The NumericUpDown gives a decimal, and the filter takes a double.
            ProjectPolygonsOnGround(Convert.ToDouble(txtProjectTolerance.Value));
        }

        // Both steps change the model itself, not a copy, and each raises GeometryChanged and
        // refills the grid.
        if (chkFilterNonGround.Checked)
        {
            FilterNonGroundPolygons();
        }

        // This runs after _objectModel is assigned, so Convert and the settings buttons follow the
        // new model.
        UpdateActiveControls();
        // The grid is filled again here even if projection or filtering already filled it, so it
        // also shows the model, or an empty grid, when neither step ran.
        FillMaterialLayerList();
    }

    /// <summary>
    /// Locks the inputs while a conversion runs and shows the wait label. UpdateActiveControls
    /// undoes this afterwards.
    /// </summary>
    private void UpdateActiveControlsCompile()
    {
        // Only the listed controls are locked. Everything else stays as UpdateActiveControls last
        // left it.
        cmdDefineSeasons.Enabled = false;

        cmdInputBrowse.Enabled = false;
        cmdConvert.Enabled = false;
        txtInput.Enabled = false;
        cmdOutputBrowse.Enabled = false;
        txtOutput.Enabled = false;
        chkDivideGrid.Enabled = false;
        txtGroupSize.Enabled = false;
        chkSlicePolygons.Enabled = false;
        chkPreventAutogenSuppresion.Enabled = false;
        optFS2004.Enabled = false;
        optFSX.Enabled = false;
        layerGridView.Enabled = false;
        chkConvertTextures.Enabled = false;
        chkOverwriteTextures.Enabled = false;
        txtTextureFolder.Enabled = false;
        cmdBrowseTextures.Enabled = false;

        // The label stays visible until UpdateActiveControls hides it again in cmdConvert_Click's
        // finally block.
        lblWait.Visible = true;
    }

    /// <summary>
    /// Re-derives which controls are enabled from the loaded model, the simulator choice and the
    /// texture option. Call it after any of those change.
    /// </summary>
    private void UpdateActiveControls()
    {
        // First it undoes everything UpdateActiveControlsCompile locked, then it applies the rules
        // that depend on state.
        lblWait.Visible = false;

        cmdInputBrowse.Enabled = true;
        txtInput.Enabled = true;
        cmdOutputBrowse.Enabled = true;
        txtOutput.Enabled = true;
        chkDivideGrid.Enabled = true;
        txtGroupSize.Enabled = true;
        chkSlicePolygons.Enabled = true;
        chkPreventAutogenSuppresion.Enabled = true;
        optFS2004.Enabled = true;
        optFSX.Enabled = true;
        layerGridView.Enabled = true;
        chkConvertTextures.Enabled = true;

        // Without a model there is nothing to convert, no season settings to edit, and no
        // materials for settings files to address.
        if (_objectModel == null)
        {
            cmdConvert.Enabled = false;
            cmdDefineSeasons.Enabled = false;
            cmdLoadSettings.Enabled = false;
            cmdSaveSettings.Enabled = false;
        }
        else
        {
            cmdConvert.Enabled = true;
            cmdDefineSeasons.Enabled = true;
            cmdLoadSettings.Enabled = true;
            cmdSaveSettings.Enabled = true;

            // P3D v2 output has no seasonal textures here, so the season editor and the "all
            // seasons" box are switched off and cleared.
            if (optP3Dv2.Checked)
            {
                // This overrides the unconditional enable just above, so the P3D v2 restriction
                // wins.
                cmdDefineSeasons.Enabled = false;
                // Unchecking the box fires chkAllSeas_CheckedChanged, which clears Seas on every
                // editable grid row.
                chkAllSeas.Checked = false;
                chkAllSeas.Enabled = false;
            }
            else
            {
                cmdDefineSeasons.Enabled = true;
                chkAllSeas.Enabled = true;
            }
        }

        // The DX10 option only applies to FSX output. Any P3D target clears it and locks it.
        if (optP3Dv2.Checked || optP3Dv4.Checked || optP3Dv44.Checked)
        {
            // If the box was checked, unchecking it fires chkDX10Compatible_CheckedChanged, which
            // calls ToggleNightTexture(true) and makes the LM cells editable again.
            chkDX10Compatible.Checked = false;
            chkDX10Compatible.Enabled = false;
        }
        else
        {
            chkDX10Compatible.Enabled = true;
        }

        // The texture folder, overwrite option and browse button are usable only while texture
        // conversion is checked.
        if (chkConvertTextures.Checked)
        {
            txtTextureFolder.Enabled = true;
            chkOverwriteTextures.Enabled = true;
            cmdBrowseTextures.Enabled = true;
        }
        else
        {
            txtTextureFolder.Enabled = false;
            chkOverwriteTextures.Enabled = false;
            cmdBrowseTextures.Enabled = false;
        }

    }

    /// <summary>
    /// Rebuilds the grid with one row per material, in MaterialList order. CellValueChanged writes
    /// edits back by row index, so row i must stay material i: no sorting, adding or removing rows.
    /// </summary>
    private void FillMaterialLayerList()
    {
        // The grid is rebuilt before the null check, so a missing model leaves an empty grid with
        // its columns.
        InitLayerGridView();

        if (_objectModel == null)
        {
            return;
        }

        // Filling the grid also changes the materials themselves (depth write, shadow, ZBias), and
        // no ObjectChanged is raised for these changes.
        foreach (Material m in _objectModel.MaterialList)
        {
            // Ground polygons must not write depth or cast shadows. A ZBias of 0 gets a default
            // layer of 8 so the polygon draws above the terrain.
            m.NoZWrite = true;
            m.NoShadow = true;
            if (m.ZBias == 0)
            {
                // Any nonzero bias is kept. For example, -4 stays -4 and 0 becomes 8.
                m.ZBias = 8;
            }

            // A material without textures cannot carry night or seasonal maps, so its LM and Seas
            // cells are added unchecked and read-only.
            if (m.HasTextures() == false)
            {
                // The values follow the fixed column order: name, layer, visibility, LM, Seas.
                layerGridView.Rows.Add(m.DisplayName, m.ZBias, m.VisibilityRange, false, false);
                // Rows[^1] counts from the end, so it is the row just added.
                layerGridView.Rows[^1].Cells[3].ReadOnly = true;
                layerGridView.Rows[^1].Cells[4].ReadOnly = true;
            }
            else
            {
                // LM starts checked when the material already has an emissive texture name. For
                // example, "" gives false and "night.dds" gives true.
                layerGridView.Rows.Add(m.DisplayName, m.ZBias, m.VisibilityRange, m.EmissiveTexture.Length>0, m.HasSeasonalTextures);
            }
        }

     }

    /// <summary>
    /// Replaces the grid control each time, so earlier rows and read-only flags are dropped. Column
    /// order is fixed: 0 name, 1 layer, 2 visibility, 3 LM, 4 Seas. The handlers and SaveSettings
    /// address cells by these indices.
    /// </summary>
    private void InitLayerGridView()
    {
        // Each call creates a new grid, so earlier rows and the ReadOnly flags set by the Toggle
        // methods are lost.
        layerGridView = new DataGridView();
        layerGridView.Name = "layerGridView";

        DataGridViewTextBoxColumn materialCol = new DataGridViewTextBoxColumn();
        materialCol.HeaderText = "Material";
        materialCol.Width = 180;
        materialCol.ReadOnly = true;
        // A text column sorts on a header click by default, which would break row i = material i.
        materialCol.SortMode = DataGridViewColumnSortMode.NotSortable;

        DataGridViewNumericUpDownColumn layerCol = new DataGridViewNumericUpDownColumn();
        layerCol.HeaderText = "Layer";
        layerCol.Width = 40;
        // Layer is limited to -64..64 in steps of 4, for example 8 -> 12 -> 16.
        layerCol.Minimum = -64;
        layerCol.Maximum = 64;
        layerCol.Increment = 4;

        DataGridViewNumericUpDownColumn visibCol = new DataGridViewNumericUpDownColumn();
        visibCol.HeaderText = "Visibility";
        visibCol.Width = 60;
        visibCol.Minimum = 0;
        visibCol.Maximum = 100000;
        // Visibility runs from 0 to 100000 in steps of 1000.
        visibCol.Increment = 1000;

        DataGridViewCheckBoxColumn LMCol = new DataGridViewCheckBoxColumn();
        LMCol.HeaderText = "LM";
        LMCol.Width = 35;

        DataGridViewCheckBoxColumn SeasCol = new DataGridViewCheckBoxColumn();
        SeasCol.HeaderText = "Seas";
        SeasCol.Width = 35;

        // The order of AddRange fixes the column indices 0..4 that every handler uses.
        layerGridView.Columns.AddRange(materialCol, layerCol,visibCol, LMCol, SeasCol);
        layerGridView.Parent = frmLayer;
        layerGridView.Dock = DockStyle.Fill;
        layerGridView.ShowEditingIcon = false;
        layerGridView.RowHeadersVisible = false;
        layerGridView.AllowUserToDeleteRows = false;
        layerGridView.AllowUserToAddRows = false;
        // The handler is attached to each new instance, because the designer wired the event only
        // on the first grid.
        layerGridView.CellValueChanged += layerGridView_CellValueChanged;
        // Assigning Parent above already added the new grid. Clear removes both the old and the
        // new grid, and Add puts back the new one as the only child.
        frmLayer.Controls.Clear();
        frmLayer.Controls.Add(layerGridView);
    }

    /// <summary>
    /// Sets the output path to the input path with a .bgl extension, records the file as recently
    /// used, and asks the host to import it. The scenery event that follows fills in this form.
    /// </summary>
    private void cmdInputBrowse_Click(object sender, EventArgs e)
    {
        // A null result, such as from a cancelled dialog, leaves every field and setting
        // unchanged.
        string? filename = OpenFileDialogOptions.SelectFileToImport(_objectReaderInfo);
        
        if (filename != null)
        {
            txtInput.Text = filename;
            // This is the same .bgl rule that OnSceneryChanged applies, set here before the import
            // finishes.
            txtOutput.Text = Path.ChangeExtension(filename, ".bgl");
            ModelConverterXUISettings.Default.LastFile = filename;
            // SetRecentlyUsedFile returns the updated list, which replaces the stored one.
            ModelConverterXUISettings.Default.RecentlyUsedFiles = LastOpenedFiles.SetRecentlyUsedFile(filename,
                ModelConverterXUISettings.Default.RecentlyUsedFiles);

            // The form only raises the import. Its own fields are filled when the scenery event
            // comes back.
            RaiseImportObject(filename);
        }
    }

    /// <summary>
    /// P3D radios map to their own formats, and everything else maps to BGL_X. For FS2004 and FSX
    /// this value is only computed, because the GP writer is called with BGL_GP.
    /// </summary>
    private ShortFormat GetShortFormat()
    {
        if (optP3Dv2.Checked)
        {
            return ShortFormat.BGL_P2;
        }

        if (optP3Dv4.Checked)
        {
            return ShortFormat.BGL_P4;
        }

        if (optP3Dv44.Checked)
        {
            return ShortFormat.BGL_P44;
        }
        return ShortFormat.BGL_X;
    }

    /// <summary>
    /// Checks the input, builds the ground-polygon scenery from a clone of the model and writes it.
    /// FS2004 and FSX go through the GP writer in FS2004 format; the P3D targets go through the X
    /// writer.
    /// </summary>
    private void cmdConvert_Click(object sender, EventArgs e)
    {
        if(ValidateInput() == false)
        { return; }

        // Both writers are created, but only the one matching the simulator choice is used below.
        BglGpWriter bglGpWriter = new BglGpWriter();
        BglXWriter bglXWriter = new BglXWriter(_textureCache);

        // This value is passed to the X writer's settings check and to its Write call.
        ShortFormat shortFormat = GetShortFormat();

        // The X writer's settings check applies only to P3D targets. Returning here leaves the
        // controls unlocked.
        if (!optFS2004.Checked && !optFSX.Checked && !bglXWriter.CheckSettingsCorrectForUsage(true, shortFormat))
        { return;}

        UpdateActiveControlsCompile();
        // Lets the disabled controls and the wait label repaint before the conversion blocks the
        // UI thread.
        Application.DoEvents();
        // The new scenery starts empty and is filled by the converter's Perform call.
        Scenery newScenery = new Scenery();
        // The conversion works on a clone, so slicing and grouping never alter the model shown in
        // the viewer.
        var newObject = _objectModel.Clone();
        // Every converter setting is read from the controls at the moment Convert is clicked.
        GroundPolygonConverter tempSplit = new GroundPolygonConverter
        {
            Latitude = locationControl1.Latitude,
            Longitude = locationControl1.Longitude,
            Altitude = locationControl1.Altitude,
            Heading = locationControl1.Heading,
            Scale = locationControl1.Scale,
            NoAutogenSuppression = chkPreventAutogenSuppresion.Checked,
            ConvertObjectTextures = chkConvertTextures.Checked,
            TextureFolder = txtTextureFolder.Text,
            OverwriteExistingTextures = chkOverwriteTextures.Checked,
            SlicePolygons = chkSlicePolygons.Checked,
            DivideInGrid = chkDivideGrid.Checked,
            GridSize = Convert.ToDouble(txtGroupSize.Value),
            OptimizeReferencePoint = chkOptimizeRefPoint.Checked,
            FsVersion = GetFsVersion()
        };
        // Perform runs before the try block, so only the write step is covered by the finally that
        // restores the controls.
        tempSplit.Perform(newObject , newScenery);

        try
        {
            if (optFS2004.Checked || optFSX.Checked)
            {
                // FS2004 and FSX both pass BGL_GP, so the two targets differ only in the FsVersion
                // given to the converter.
                bglGpWriter.Write(txtOutput.Text, newScenery, ShortFormat.BGL_GP);
            }
            else
            {
                // Draw-call batching is switched off only for this write and then put back, so the
                // global setting is unchanged afterwards, also when the write throws.
                bool original = ObjectWriterSettingsWrapper.DrawcallBatching;
                ObjectWriterSettingsWrapper.DrawcallBatching = false;
                try
                {
                    // The X writer receives the P3D format from GetShortFormat.
                    bglXWriter.Write(txtOutput.Text, newScenery, shortFormat);
                }
                finally
                {
                    ObjectWriterSettingsWrapper.DrawcallBatching = original;
                }
            }

            // After a successful write the active scenery is cleared, which also clears this form
            // through OnSceneryChanged.
            RaiseSceneryChanged(SceneryChangeLevel.Clear, new Scenery());
        }
        finally
        {
            // This runs whether the write succeeds or throws, and it unlocks what
            // UpdateActiveControlsCompile locked.
            UpdateActiveControls();
        }
    }

    /// <summary>
    /// FS9 is returned only when no simulator option is checked.
    /// </summary>
    private FsVersion GetFsVersion()
    {
        // The simulator radios share one group box, so at most one is checked and the order of
        // checks does not change the result.
        if (optFS2004.Checked)
        {
            return FsVersion.FS2004;
        }

        if (optFSX.Checked)
        {
            return FsVersion.FSX;
        }

        if (optP3Dv2.Checked)
        {
            return FsVersion.Prepar3Dv2;
        }

        if (optP3Dv4.Checked)
        {
            return FsVersion.Prepar3Dv4;
        }

        if (optP3Dv44.Checked)
        {
            return FsVersion.Prepar3Dv44;
        }

        // The same FS2004 value is also the fallback when no radio is checked.
        return FsVersion.FS2004;

    }

    /// <summary>
    /// A model counts as purely ground polygons only when its bounding box has Z exactly 0 at both
    /// ends. Otherwise the user may still choose to go on.
    /// </summary>
    private bool ValidateInput()
    {
        if (_objectModel == null)
        {
            MessageBox.Show("Please load an object first", Application.ProductName,
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }
        // Only the Z extent of the returned box is checked. X and Y play no part in the test.
        BoundingBox box = _objectModel.GetBoundingBox(0, false);
        // The comparison is exact. For example, Max.Z of 0.001 already triggers the question.
        if (box.Min.Z != 0 || box.Max.Z != 0)
        {
            if (MessageBox.Show("The object contains polygons that are not ground polygons or ground polygons floating above the ground. This will not work correctly. Please use the provided tool to remove or lower these polygons. Do you want to continue?", Application.ProductName,
                     MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                // Answering Yes falls through and allows conversion of a model that is not flat.
                return false;
            }
        }

        return true;
    }

    private void FilterNonGroundPolygons()
    {
        if (_objectModel != null)
        {
            // The filter is given the live model, not a clone, so its result is what the viewer
            // and later conversions see.
            ObjectFilter objectFilter = new ObjectFilter(_objectModel);
            objectFilter.FilterNonGroundPolygons();
            RaiseObjectChanged( ObjectChangeLevel.GeometryChanged, _objectModel, "Removed non-ground polygons");
            // The grid is refilled so its rows line up again with the model's material list by
            // index.
            FillMaterialLayerList();
        }
    }

    private void cmdOutputBrowse_Click(object sender, EventArgs e)
    {
        using SaveFileDialog dialog = new SaveFileDialog();
        dialog.Title = "Select BGL file to save";
        dialog.Filter = "FS scenery file (*.bgl)|*.bgl";
        dialog.FilterIndex = 0;
        // The dialog opens on the current output path.
        dialog.FileName = txtOutput.Text;

        if (dialog.ShowDialog() == DialogResult.OK)
        {
            // Assigning the text fires txtOutput_TextChanged, which updates the suggested texture
            // folder.
            txtOutput.Text = dialog.FileName;
        }
    }

    /// <summary>
    /// Writes a grid edit back to the material at the same index and announces it. Row -1 is the
    /// header. Setting cells in code (the "all" boxes, the toggles) also lands here.
    /// </summary>
    private void layerGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
        // Header cells report row -1, and there is no material at that index.
        if (e.RowIndex ==-1) return;

        if (e.ColumnIndex == 1)
        {
            // The cell value is converted to the double that ZBias holds.
            double newLayer = Convert.ToDouble(layerGridView[1, e.RowIndex].Value);
            // The row index is used directly as the material index, which depends on the row order
            // kept by FillMaterialLayerList.
            _objectModel.MaterialList[e.RowIndex].ZBias = newLayer;
            RaiseObjectChanged(ObjectChangeLevel.MaterialChanged, _objectModel,  "Material layer changed");
        }
        else if (e.ColumnIndex == 2)
        {
            // Visibility is converted to int before it is stored on the material.
            int newVisibility = Convert.ToInt32(layerGridView[2, e.RowIndex].Value);
            _objectModel.MaterialList[e.RowIndex].VisibilityRange = newVisibility;
            RaiseObjectChanged(ObjectChangeLevel.MaterialChanged, _objectModel, "Material visibility range changed");
        }
        else if (e.ColumnIndex == 3)
        {
            // Checking LM applies the night-texture template to the material. Unchecking clears
            // its emissive texture.
            bool isLM = Convert.ToBoolean(layerGridView[3, e.RowIndex].Value);
            if (isLM)
            {
                // The template is read from a relative path on every check, so the path resolves
                // against the process's current directory.
                MaterialTemplateUser t = MaterialTemplateUser.Read("templates\\night_texture.mcxmat");
                Material m = _objectModel.MaterialList[e.RowIndex];
                // Apply receives both the model and the material and changes the material in
                // place.
                t.Apply(_objectModel, m);
                RaiseObjectChanged(ObjectChangeLevel.MaterialChanged, _objectModel, "Material emissive texture added");
            }
            else
            {
                // An empty emissive name is what FillMaterialLayerList reads as LM off.
                _objectModel.MaterialList[e.RowIndex].EmissiveTexture = "";
                RaiseObjectChanged(ObjectChangeLevel.MaterialChanged, _objectModel, "Material emissive texture removed");
            }
        }
        else if (e.ColumnIndex == 4)
        {
            // The model flag follows the checkbox value exactly.
            _objectModel.MaterialList[e.RowIndex].HasSeasonalTextures = Convert.ToBoolean(layerGridView[4, e.RowIndex].Value);
            RaiseObjectChanged(ObjectChangeLevel.MaterialChanged, _objectModel, "Material has season textures changed");
        }
    }

    /// <summary>
    /// FS2004 output turns off slicing and DX10.
    /// </summary>
    private void optFS2004_CheckedChanged(object sender, EventArgs e)
    {
        // UpdateActiveControls runs first because it would enable DX10 again for a non-P3D target.
        // The lines below then override it for FS2004.
        UpdateActiveControls();
        // CheckedChanged fires both for the radio that loses its check and for the one that gains
        // it, so the Checked test limits this to selection.
        if (optFS2004.Checked)
        {
            chkSlicePolygons.Checked = false;
            // If DX10 was checked, clearing it fires chkDX10Compatible_CheckedChanged, which makes
            // the LM cells editable again.
            chkDX10Compatible.Checked = false;
            chkDX10Compatible.Enabled = false;
        }
    }

    /// <summary>
    /// FSX output turns slicing back on and allows DX10.
    /// </summary>
    private void optFSX_CheckedChanged(object sender, EventArgs e)
    {
        UpdateActiveControls();
        if (optFSX.Checked)
        {
            // DX10 stays unchecked. Only its Enabled state is restored.
            chkSlicePolygons.Checked = true;
            chkDX10Compatible.Enabled = true;
        }
    }

    private void cmdSaveSettings_Click(object sender, EventArgs e)
    {
        using SaveFileDialog dialog = new SaveFileDialog();
        dialog.Title = "Select settings file to save";
        dialog.Filter = "Ground polygon wizard settings (*.mgp)|*.mgp";
        dialog.FilterIndex = 0;
        // The settings file name defaults to the output name. For example, D:\x\yard.bgl gives
        // D:\x\yard.mgp.
        dialog.FileName = Path.ChangeExtension(txtOutput.Text, ".mgp");

        if (dialog.ShowDialog() == DialogResult.OK)
        {
            SaveSettings(dialog.FileName);
        }

    }

    private void cmdLoadSettings_Click(object sender, EventArgs e)
    {
        using OpenFileDialog dialog = new OpenFileDialog();
        dialog.Title = "Select settings file to load";
        dialog.Filter = "Ground polygon wizard settings (*.mgp)|*.mgp";
        dialog.FilterIndex = 0;

        if (dialog.ShowDialog() == DialogResult.OK)
        {
            LoadSettings(dialog.FileName);
        }
    }

    /// <summary>
    /// Reads the .mgp format written by SaveSettings line by line, so both methods must keep the
    /// same field order. Later blocks are guarded by EndOfStream so shorter files from fewer fields
    /// still load; new fields must be appended at the end behind a further check. Materials are
    /// matched by name, case-insensitively; names with no match are ignored.
    /// </summary>
    private void LoadSettings(string filename)
    {
        using StreamReader reader = new StreamReader(filename);
        // Assigning the output path fires txtOutput_TextChanged. A texture folder stored later in
        // the file replaces that suggestion.
        txtOutput.Text = reader.ReadLine();
        locationControl1.SetLocation(Convert.ToDouble(reader.ReadLine()), Convert.ToDouble(reader.ReadLine()), 
            Convert.ToDouble(reader.ReadLine()), Convert.ToDouble(reader.ReadLine()));
        chkSlicePolygons.Checked= Convert.ToBoolean(reader.ReadLine());
        chkDivideGrid.Checked = Convert.ToBoolean(reader.ReadLine());
        chkPreventAutogenSuppresion.Checked = Convert.ToBoolean(reader.ReadLine());
        // Setting a radio to true unchecks its group mates and fires their handlers. Setting one
        // to false changes nothing else.
        optFSX.Checked = Convert.ToBoolean(reader.ReadLine());
        optFS2004.Checked = Convert.ToBoolean(reader.ReadLine());

        // Material settings
        int count = Convert.ToInt32(reader.ReadLine());
        for (int i = 0; i < count; i++)
        {
            string line = reader.ReadLine();
            string[] items = line.Split(';');
            // The lower-casing has no effect on matching, which ignores case anyway.
            string texture = items[0].ToLower();
            // Layer and visibility are parsed as integers.
            int lay = Convert.ToInt32( items[1]);
            int vis = Convert.ToInt32(items[2]);
            StoreInMaterials(texture, lay,vis);
        }

        // Try to load season settings
        if (!reader.EndOfStream)
        {
            // Five season lines follow, one per Season value 0..4, as active;startDay;endDay.
            for (int i = 0; i < 5; i++)
            {
                string line = reader.ReadLine();
                string[] items = line.Split(';');
                // The loop index is cast to Season, covering values 0 through 4.
                _objectModel.SeasonSettings.SetSeason((Season)i, 
                    Convert.ToBoolean(items[0]),
                    Convert.ToInt32(items[1]),
                    Convert.ToInt32(items[2]) );
            }

            //Material LM/SEAS
            count = Convert.ToInt32(reader.ReadLine());
            for (int i = 0; i < count; i++)
            {
                string line = reader.ReadLine();
                string[] items = line.Split(';');
                string texture = items[0].ToLower();
                bool night = Convert.ToBoolean(items[1]);
                bool seas = Convert.ToBoolean(items[2]);
                // The night flag applies the template or clears the emissive texture for each
                // matching material.
                StoreInMaterials(texture, night, seas);
            }
        }

        if (!reader.EndOfStream)
        {
            // Assigning the checkbox fires chkDX10Compatible_CheckedChanged on the grid that
            // exists at this point.
            chkDX10Compatible.Checked = Convert.ToBoolean(reader.ReadLine());
            chkConvertTextures.Checked= Convert.ToBoolean(reader.ReadLine());
            chkOverwriteTextures.Checked = Convert.ToBoolean(reader.ReadLine());
            // This replaces the folder suggested when the output path was read.
            txtTextureFolder.Text = reader.ReadLine();
            // The texture list count is always written as 0 and any listed lines are skipped.
            count = Convert.ToInt32(reader.ReadLine());
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    reader.ReadLine();
                }
            }
        }
        

        // Later P3D options come last. A later true value can override an earlier simulator
        // choice, because the radio buttons are exclusive.
        if (!reader.EndOfStream)
        {
            optP3Dv2.Checked = Convert.ToBoolean(reader.ReadLine());
            // A group size outside the control's 10..5000 range makes the Value setter throw
            // ArgumentOutOfRangeException.
            txtGroupSize.Value = Convert.ToDecimal(reader.ReadLine());
        }

        if (!reader.EndOfStream)
        {
            optP3Dv4.Checked = Convert.ToBoolean(reader.ReadLine());
        }

        if (!reader.EndOfStream)
        {
            optP3Dv44.Checked = Convert.ToBoolean(reader.ReadLine());
        }

        // The using declaration would also dispose the reader at the end of the method.
        reader.Close();

        // Refilling applies the ground defaults again. For example, a loaded layer of 0 is shown
        // and stored as 8.
        FillMaterialLayerList();
    }

    /// <summary>
    /// Applies a saved layer and visibility to every material whose display name matches. Duplicate
    /// names all receive the same values.
    /// </summary>
    private void StoreInMaterials(string texture, int lay, int vis)
    {
        // For example, the saved name "roof" matches the materials "Roof" and "ROOF" alike.
        foreach (Material m in _objectModel.MaterialList.Where(mat => mat.DisplayName.Equals(texture, StringComparison.OrdinalIgnoreCase)))
        {
            m.ZBias = lay;
            m.VisibilityRange = vis;
        }
    }

    /// <summary>
    /// Applies saved LM and Seas flags to every material whose name matches, using the same night
    /// template as the grid.
    /// </summary>
    private void StoreInMaterials(string texture, bool night, bool season)
    {
        // The template is read once per call, even when no material matches.
        MaterialTemplateUser t = MaterialTemplateUser.Read("templates\\night_texture.mcxmat");
        foreach (Material m in _objectModel.MaterialList.Where(mat => mat.DisplayName.Equals(texture, StringComparison.OrdinalIgnoreCase)))
        {
            if (night)
            {
                t.Apply(_objectModel, m);
            }
            else
            {
                // Clearing the name here is the same LM-off marker used by the grid handler.
                m.EmissiveTexture = "";
            }
            m.HasSeasonalTextures = season;
        }
    }

    /// <summary>
    /// Writes settings as one value per line in a fixed order that LoadSettings reads back.
    /// Material rows are name;layer;visibility and then name;LM;Seas.
    /// </summary>
    private void SaveSettings(string filename)
    {
        using StreamWriter writer = new StreamWriter(filename);
        // Each value is on its own line, in the exact order LoadSettings reads.
        writer.WriteLine(txtOutput.Text);
        writer.WriteLine(locationControl1.Latitude);
        writer.WriteLine(locationControl1.Longitude);
        writer.WriteLine(locationControl1.Heading);
        writer.WriteLine(locationControl1.Altitude);
        writer.WriteLine(chkSlicePolygons.Checked);
        writer.WriteLine(chkDivideGrid.Checked);
        writer.WriteLine(chkPreventAutogenSuppresion.Checked);
        writer.WriteLine(optFSX.Checked);
        writer.WriteLine(optFS2004.Checked);
        // Adding rows is off in the grid, so Rows.Count equals the number of materials and
        // includes no placeholder row.
        writer.WriteLine(layerGridView.Rows.Count);
        for (int i = 0; i < layerGridView.Rows.Count; i++)
        {
            // Cell values are written as they are: the display name, then layer and visibility.
            writer.WriteLine("{0};{1};{2}", layerGridView.Rows[i].Cells[0].Value, layerGridView.Rows[i].Cells[1].Value,
                layerGridView.Rows[i].Cells[2].Value);
        }

        // Save season settings
        for (int i = 0; i < 5; i++)
        {
            // Season lines are written for Season values 0 through 4, in the order LoadSettings
            // reads them back.
            writer.WriteLine("{0};{1};{2}", _objectModel.SeasonSettings.IsActive((Season)i), 
                _objectModel.SeasonSettings.GetStartDay((Season)i),
                _objectModel.SeasonSettings.GetEndDay((Season)i));
        }

        // Material lm/seas
        writer.WriteLine(layerGridView.Rows.Count);
        for (int i = 0; i < layerGridView.Rows.Count; i++)
        {
            writer.WriteLine("{0};{1};{2}", layerGridView.Rows[i].Cells[0].Value, 
                layerGridView.Rows[i].Cells[3].Value, layerGridView.Rows[i].Cells[4].Value);
        }

        writer.WriteLine(chkDX10Compatible.Checked);
        writer.WriteLine(chkConvertTextures.Checked);
        writer.WriteLine(chkOverwriteTextures.Checked);
        writer.WriteLine(txtTextureFolder.Text);
        // The texture list count is always zero, so no texture lines follow it.
        writer.WriteLine("0");

        // The P3D v2 flag and the group size form the block that LoadSettings reads as a pair.
        writer.WriteLine(optP3Dv2.Checked);
        writer.WriteLine(txtGroupSize.Value);
        writer.WriteLine(optP3Dv4.Checked);

        writer.WriteLine(optP3Dv44.Checked);

        // The using declaration would also dispose the writer when the method ends.
        writer.Close();
    }

    /// <summary>
    /// Lowers nearly flat polygons onto the ground within the given normal tolerance, then
    /// refreshes the grid because materials may change.
    /// </summary>
    private void ProjectPolygonsOnGround(double tolerance)
    {
        if (_objectModel != null)
        {
            ObjectFilter objectFilter = new ObjectFilter(_objectModel);
            // Projection changes the live model, like the non-ground filter does.
            objectFilter.ProjectPolygonsOnGround(tolerance);
            RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, _objectModel, "Project polygons on ground");
            FillMaterialLayerList();
        }
    }

    private void cmdDefineSeasons_Click(object sender, EventArgs e)
    {
        using SeasonsEditorForm editor = new SeasonsEditorForm(_objectModel);
        // ShowDialog is modal, so this handler returns only after the editor closes.
        editor.ShowDialog();
    }


    #region Designer Created Code

    /// <summary>
    ///     Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    ///     Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // Only the designer container is disposed here. The base class handles the rest.
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    ///     Required method for Designer support - do not modify
    ///     the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroundPolyWizard));
            this.cmdConvert = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.locationControl1 = new LocationControl();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.txtProjectTolerance = new System.Windows.Forms.NumericUpDown();
            this.chkFilterNonGround = new System.Windows.Forms.CheckBox();
            this.chkProjectPolygons = new System.Windows.Forms.CheckBox();
            this.cmdInputBrowse = new System.Windows.Forms.Button();
            this.txtInput = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cmdOutputBrowse = new System.Windows.Forms.Button();
            this.txtOutput = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.optP3Dv44 = new System.Windows.Forms.RadioButton();
            this.optP3Dv4 = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.txtGroupSize = new System.Windows.Forms.NumericUpDown();
            this.optP3Dv2 = new System.Windows.Forms.RadioButton();
            this.chkDX10Compatible = new System.Windows.Forms.CheckBox();
            this.chkOptimizeRefPoint = new System.Windows.Forms.CheckBox();
            this.chkPreventAutogenSuppresion = new System.Windows.Forms.CheckBox();
            this.optFS2004 = new System.Windows.Forms.RadioButton();
            this.optFSX = new System.Windows.Forms.RadioButton();
            this.chkDivideGrid = new System.Windows.Forms.CheckBox();
            this.chkSlicePolygons = new System.Windows.Forms.CheckBox();
            this.frmLayer = new System.Windows.Forms.GroupBox();
            this.layerGridView = new System.Windows.Forms.DataGridView();
            this.cmdDefineSeasons = new System.Windows.Forms.Button();
            this.lblWait = new System.Windows.Forms.Label();
            this.cmdLoadSettings = new System.Windows.Forms.Button();
            this.cmdSaveSettings = new System.Windows.Forms.Button();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.cmdBrowseTextures = new System.Windows.Forms.Button();
            this.txtTextureFolder = new System.Windows.Forms.TextBox();
            this.chkOverwriteTextures = new System.Windows.Forms.CheckBox();
            this.chkConvertTextures = new System.Windows.Forms.CheckBox();
            this.chkAllLM = new System.Windows.Forms.CheckBox();
            this.chkAllSeas = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtProjectTolerance)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtGroupSize)).BeginInit();
            this.frmLayer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layerGridView)).BeginInit();
            this.groupBox5.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmdConvert
            // 
            this.cmdConvert.Location = new System.Drawing.Point(386, 529);
            this.cmdConvert.Name = "cmdConvert";
            this.cmdConvert.Size = new System.Drawing.Size(199, 23);
            this.cmdConvert.TabIndex = 20;
            this.cmdConvert.Text = "Convert";
            this.cmdConvert.UseVisualStyleBackColor = true;
            this.cmdConvert.Click += new System.EventHandler(this.cmdConvert_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.locationControl1);
            this.groupBox4.Location = new System.Drawing.Point(387, 13);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(219, 237);
            this.groupBox4.TabIndex = 19;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Position";
            // 
            // locationControl1
            // 
            this.locationControl1.Location = new System.Drawing.Point(12, 17);
            this.locationControl1.Name = "locationControl1";
            this.locationControl1.RequireAbsoluteAltitude = true;
            this.locationControl1.Size = new System.Drawing.Size(186, 219);
            this.locationControl1.TabIndex = 0;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.txtProjectTolerance);
            this.groupBox3.Controls.Add(this.chkFilterNonGround);
            this.groupBox3.Controls.Add(this.chkProjectPolygons);
            this.groupBox3.Controls.Add(this.cmdInputBrowse);
            this.groupBox3.Controls.Add(this.txtInput);
            this.groupBox3.Location = new System.Drawing.Point(12, 12);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(369, 96);
            this.groupBox3.TabIndex = 18;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Select file to convert";
            // 
            // txtProjectTolerance
            // 
            this.txtProjectTolerance.DecimalPlaces = 3;
            this.txtProjectTolerance.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.txtProjectTolerance.Location = new System.Drawing.Point(299, 42);
            this.txtProjectTolerance.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.txtProjectTolerance.Name = "txtProjectTolerance";
            this.txtProjectTolerance.Size = new System.Drawing.Size(64, 23);
            this.txtProjectTolerance.TabIndex = 10;
            this.txtProjectTolerance.Value = new decimal(new int[] {
            99,
            0,
            0,
            131072});
            // 
            // chkFilterNonGround
            // 
            this.chkFilterNonGround.AutoSize = true;
            this.chkFilterNonGround.Checked = true;
            this.chkFilterNonGround.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkFilterNonGround.Location = new System.Drawing.Point(9, 66);
            this.chkFilterNonGround.Name = "chkFilterNonGround";
            this.chkFilterNonGround.Size = new System.Drawing.Size(193, 19);
            this.chkFilterNonGround.TabIndex = 9;
            this.chkFilterNonGround.Text = "Filter out non-ground polygons";
            this.chkFilterNonGround.UseVisualStyleBackColor = true;
            // 
            // chkProjectPolygons
            // 
            this.chkProjectPolygons.AutoSize = true;
            this.chkProjectPolygons.Checked = true;
            this.chkProjectPolygons.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkProjectPolygons.Location = new System.Drawing.Point(9, 43);
            this.chkProjectPolygons.Name = "chkProjectPolygons";
            this.chkProjectPolygons.Size = new System.Drawing.Size(322, 19);
            this.chkProjectPolygons.TabIndex = 8;
            this.chkProjectPolygons.Text = "Project flat polygons on ground using normal tolerance:";
            this.chkProjectPolygons.UseVisualStyleBackColor = true;
            // 
            // cmdInputBrowse
            // 
            this.cmdInputBrowse.Location = new System.Drawing.Point(337, 18);
            this.cmdInputBrowse.Name = "cmdInputBrowse";
            this.cmdInputBrowse.Size = new System.Drawing.Size(26, 21);
            this.cmdInputBrowse.TabIndex = 7;
            this.cmdInputBrowse.Text = "...";
            this.cmdInputBrowse.UseVisualStyleBackColor = true;
            this.cmdInputBrowse.Click += new System.EventHandler(this.cmdInputBrowse_Click);
            // 
            // txtInput
            // 
            this.txtInput.Location = new System.Drawing.Point(9, 19);
            this.txtInput.Name = "txtInput";
            this.txtInput.Size = new System.Drawing.Size(322, 23);
            this.txtInput.TabIndex = 6;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cmdOutputBrowse);
            this.groupBox2.Controls.Add(this.txtOutput);
            this.groupBox2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupBox2.Location = new System.Drawing.Point(12, 114);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(369, 50);
            this.groupBox2.TabIndex = 17;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Select output BGL file";
            // 
            // cmdOutputBrowse
            // 
            this.cmdOutputBrowse.Location = new System.Drawing.Point(337, 18);
            this.cmdOutputBrowse.Name = "cmdOutputBrowse";
            this.cmdOutputBrowse.Size = new System.Drawing.Size(26, 21);
            this.cmdOutputBrowse.TabIndex = 13;
            this.cmdOutputBrowse.Text = "...";
            this.cmdOutputBrowse.UseVisualStyleBackColor = true;
            this.cmdOutputBrowse.Click += new System.EventHandler(this.cmdOutputBrowse_Click);
            // 
            // txtOutput
            // 
            this.txtOutput.Location = new System.Drawing.Point(9, 19);
            this.txtOutput.Name = "txtOutput";
            this.txtOutput.Size = new System.Drawing.Size(322, 23);
            this.txtOutput.TabIndex = 12;
            this.txtOutput.TextChanged += new System.EventHandler(this.txtOutput_TextChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.optP3Dv44);
            this.groupBox1.Controls.Add(this.optP3Dv4);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.txtGroupSize);
            this.groupBox1.Controls.Add(this.optP3Dv2);
            this.groupBox1.Controls.Add(this.chkDX10Compatible);
            this.groupBox1.Controls.Add(this.chkOptimizeRefPoint);
            this.groupBox1.Controls.Add(this.chkPreventAutogenSuppresion);
            this.groupBox1.Controls.Add(this.optFS2004);
            this.groupBox1.Controls.Add(this.optFSX);
            this.groupBox1.Controls.Add(this.chkDivideGrid);
            this.groupBox1.Controls.Add(this.chkSlicePolygons);
            this.groupBox1.Location = new System.Drawing.Point(389, 255);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(217, 185);
            this.groupBox1.TabIndex = 16;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Options";
            // 
            // optP3Dv44
            // 
            this.optP3Dv44.AutoSize = true;
            this.optP3Dv44.Location = new System.Drawing.Point(128, 157);
            this.optP3Dv44.Name = "optP3Dv44";
            this.optP3Dv44.Size = new System.Drawing.Size(70, 19);
            this.optP3Dv44.TabIndex = 12;
            this.optP3Dv44.Text = "P3D v4.4";
            this.optP3Dv44.UseVisualStyleBackColor = true;
            this.optP3Dv44.CheckedChanged += new System.EventHandler(this.OptP3Dv44CheckedChanged);
            // 
            // optP3Dv4
            // 
            this.optP3Dv4.AutoSize = true;
            this.optP3Dv4.Location = new System.Drawing.Point(66, 157);
            this.optP3Dv4.Name = "optP3Dv4";
            this.optP3Dv4.Size = new System.Drawing.Size(61, 19);
            this.optP3Dv4.TabIndex = 11;
            this.optP3Dv4.Text = "P3D v4";
            this.optP3Dv4.UseVisualStyleBackColor = true;
            this.optP3Dv4.CheckedChanged += new System.EventHandler(this.optP3Dv4_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(162, 43);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(18, 15);
            this.label1.TabIndex = 10;
            this.label1.Text = "m";
            // 
            // txtGroupSize
            // 
            this.txtGroupSize.Location = new System.Drawing.Point(108, 41);
            this.txtGroupSize.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.txtGroupSize.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.txtGroupSize.Name = "txtGroupSize";
            this.txtGroupSize.Size = new System.Drawing.Size(48, 23);
            this.txtGroupSize.TabIndex = 9;
            this.txtGroupSize.Value = new decimal(new int[] {
            500,
            0,
            0,
            0});
            // 
            // optP3Dv2
            // 
            this.optP3Dv2.AutoSize = true;
            this.optP3Dv2.Location = new System.Drawing.Point(3, 157);
            this.optP3Dv2.Name = "optP3Dv2";
            this.optP3Dv2.Size = new System.Drawing.Size(61, 19);
            this.optP3Dv2.TabIndex = 8;
            this.optP3Dv2.Text = "P3D v2";
            this.optP3Dv2.UseVisualStyleBackColor = true;
            this.optP3Dv2.CheckedChanged += new System.EventHandler(this.optP3Dv2_CheckedChanged);
            // 
            // chkDX10Compatible
            // 
            this.chkDX10Compatible.AutoSize = true;
            this.chkDX10Compatible.Location = new System.Drawing.Point(6, 111);
            this.chkDX10Compatible.Name = "chkDX10Compatible";
            this.chkDX10Compatible.Size = new System.Drawing.Size(116, 19);
            this.chkDX10Compatible.TabIndex = 7;
            this.chkDX10Compatible.Text = "DX10 compatible";
            this.chkDX10Compatible.UseVisualStyleBackColor = true;
            this.chkDX10Compatible.CheckedChanged += new System.EventHandler(this.chkDX10Compatible_CheckedChanged);
            // 
            // chkOptimizeRefPoint
            // 
            this.chkOptimizeRefPoint.AutoSize = true;
            this.chkOptimizeRefPoint.Checked = true;
            this.chkOptimizeRefPoint.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkOptimizeRefPoint.Enabled = false;
            this.chkOptimizeRefPoint.Location = new System.Drawing.Point(6, 65);
            this.chkOptimizeRefPoint.Name = "chkOptimizeRefPoint";
            this.chkOptimizeRefPoint.Size = new System.Drawing.Size(203, 19);
            this.chkOptimizeRefPoint.TabIndex = 6;
            this.chkOptimizeRefPoint.Text = "Optimize reference point location";
            this.chkOptimizeRefPoint.UseVisualStyleBackColor = true;
            // 
            // chkPreventAutogenSuppresion
            // 
            this.chkPreventAutogenSuppresion.AutoSize = true;
            this.chkPreventAutogenSuppresion.Location = new System.Drawing.Point(6, 88);
            this.chkPreventAutogenSuppresion.Name = "chkPreventAutogenSuppresion";
            this.chkPreventAutogenSuppresion.Size = new System.Drawing.Size(165, 19);
            this.chkPreventAutogenSuppresion.TabIndex = 5;
            this.chkPreventAutogenSuppresion.Text = "Prevent autogen exclusion";
            this.chkPreventAutogenSuppresion.UseVisualStyleBackColor = true;
            // 
            // optFS2004
            // 
            this.optFS2004.AutoSize = true;
            this.optFS2004.Location = new System.Drawing.Point(65, 134);
            this.optFS2004.Name = "optFS2004";
            this.optFS2004.Size = new System.Drawing.Size(61, 19);
            this.optFS2004.TabIndex = 4;
            this.optFS2004.Text = "FS2004";
            this.optFS2004.UseVisualStyleBackColor = true;
            this.optFS2004.CheckedChanged += new System.EventHandler(this.optFS2004_CheckedChanged);
            // 
            // optFSX
            // 
            this.optFSX.AutoSize = true;
            this.optFSX.Checked = true;
            this.optFSX.Location = new System.Drawing.Point(3, 134);
            this.optFSX.Name = "optFSX";
            this.optFSX.Size = new System.Drawing.Size(44, 19);
            this.optFSX.TabIndex = 3;
            this.optFSX.TabStop = true;
            this.optFSX.Text = "FSX";
            this.optFSX.UseVisualStyleBackColor = true;
            this.optFSX.CheckedChanged += new System.EventHandler(this.optFSX_CheckedChanged);
            // 
            // chkDivideGrid
            // 
            this.chkDivideGrid.AutoSize = true;
            this.chkDivideGrid.Checked = true;
            this.chkDivideGrid.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkDivideGrid.Location = new System.Drawing.Point(6, 42);
            this.chkDivideGrid.Name = "chkDivideGrid";
            this.chkDivideGrid.Size = new System.Drawing.Size(111, 19);
            this.chkDivideGrid.TabIndex = 2;
            this.chkDivideGrid.Text = "Group polygons";
            this.chkDivideGrid.UseVisualStyleBackColor = true;
            this.chkDivideGrid.CheckedChanged += new System.EventHandler(this.chkDivideGrid_CheckedChanged);
            // 
            // chkSlicePolygons
            // 
            this.chkSlicePolygons.AutoSize = true;
            this.chkSlicePolygons.Checked = true;
            this.chkSlicePolygons.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkSlicePolygons.Location = new System.Drawing.Point(6, 19);
            this.chkSlicePolygons.Name = "chkSlicePolygons";
            this.chkSlicePolygons.Size = new System.Drawing.Size(165, 19);
            this.chkSlicePolygons.TabIndex = 1;
            this.chkSlicePolygons.Text = "Slice polygons (100 meter)";
            this.chkSlicePolygons.UseVisualStyleBackColor = true;
            // 
            // frmLayer
            // 
            this.frmLayer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left));
            this.frmLayer.Controls.Add(this.layerGridView);
            this.frmLayer.Location = new System.Drawing.Point(12, 170);
            this.frmLayer.Name = "frmLayer";
            this.frmLayer.Size = new System.Drawing.Size(369, 329);
            this.frmLayer.TabIndex = 21;
            this.frmLayer.TabStop = false;
            this.frmLayer.Text = "Layering and visibility";
            // 
            // layerGridView
            // 
            this.layerGridView.AllowUserToAddRows = false;
            this.layerGridView.AllowUserToDeleteRows = false;
            this.layerGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left));
            this.layerGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.layerGridView.Location = new System.Drawing.Point(3, 16);
            this.layerGridView.Name = "layerGridView";
            this.layerGridView.RowHeadersVisible = false;
            this.layerGridView.ShowEditingIcon = false;
            this.layerGridView.Size = new System.Drawing.Size(363, 307);
            this.layerGridView.TabIndex = 0;
            this.layerGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.layerGridView_CellValueChanged);
            // 
            // cmdDefineSeasons
            // 
            this.cmdDefineSeasons.Location = new System.Drawing.Point(386, 500);
            this.cmdDefineSeasons.Name = "cmdDefineSeasons";
            this.cmdDefineSeasons.Size = new System.Drawing.Size(199, 23);
            this.cmdDefineSeasons.TabIndex = 23;
            this.cmdDefineSeasons.Text = "Define seasons...";
            this.cmdDefineSeasons.UseVisualStyleBackColor = true;
            this.cmdDefineSeasons.Click += new System.EventHandler(this.cmdDefineSeasons_Click);
            // 
            // lblWait
            // 
            this.lblWait.AutoSize = true;
            this.lblWait.Location = new System.Drawing.Point(387, 584);
            this.lblWait.Name = "lblWait";
            this.lblWait.Size = new System.Drawing.Size(137, 15);
            this.lblWait.TabIndex = 24;
            this.lblWait.Text = "Please wait, processing...";
            this.lblWait.Visible = false;
            // 
            // cmdLoadSettings
            // 
            this.cmdLoadSettings.Image = ((System.Drawing.Image)(resources.GetObject("cmdLoadSettings.Image")));
            this.cmdLoadSettings.Location = new System.Drawing.Point(553, 558);
            this.cmdLoadSettings.Name = "cmdLoadSettings";
            this.cmdLoadSettings.Size = new System.Drawing.Size(32, 30);
            this.cmdLoadSettings.TabIndex = 26;
            this.toolTip1.SetToolTip(this.cmdLoadSettings, "Load settings from mpg file");
            this.cmdLoadSettings.UseVisualStyleBackColor = true;
            this.cmdLoadSettings.Click += new System.EventHandler(this.cmdLoadSettings_Click);
            // 
            // cmdSaveSettings
            // 
            this.cmdSaveSettings.Image = ((System.Drawing.Image)(resources.GetObject("cmdSaveSettings.Image")));
            this.cmdSaveSettings.Location = new System.Drawing.Point(520, 558);
            this.cmdSaveSettings.Name = "cmdSaveSettings";
            this.cmdSaveSettings.Size = new System.Drawing.Size(32, 30);
            this.cmdSaveSettings.TabIndex = 25;
            this.toolTip1.SetToolTip(this.cmdSaveSettings, "Save settings to mpg file");
            this.cmdSaveSettings.UseVisualStyleBackColor = true;
            this.cmdSaveSettings.Click += new System.EventHandler(this.cmdSaveSettings_Click);
            // 
            // groupBox5
            // 
            this.groupBox5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox5.Controls.Add(this.cmdBrowseTextures);
            this.groupBox5.Controls.Add(this.txtTextureFolder);
            this.groupBox5.Controls.Add(this.chkOverwriteTextures);
            this.groupBox5.Controls.Add(this.chkConvertTextures);
            this.groupBox5.Location = new System.Drawing.Point(12, 505);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(366, 101);
            this.groupBox5.TabIndex = 27;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Textures";
            // 
            // cmdBrowseTextures
            // 
            this.cmdBrowseTextures.Location = new System.Drawing.Point(334, 41);
            this.cmdBrowseTextures.Name = "cmdBrowseTextures";
            this.cmdBrowseTextures.Size = new System.Drawing.Size(26, 21);
            this.cmdBrowseTextures.TabIndex = 15;
            this.cmdBrowseTextures.Text = "...";
            this.cmdBrowseTextures.UseVisualStyleBackColor = true;
            this.cmdBrowseTextures.Click += new System.EventHandler(this.cmdBrowseTextures_Click);
            // 
            // txtTextureFolder
            // 
            this.txtTextureFolder.Location = new System.Drawing.Point(6, 42);
            this.txtTextureFolder.Name = "txtTextureFolder";
            this.txtTextureFolder.Size = new System.Drawing.Size(322, 23);
            this.txtTextureFolder.TabIndex = 14;
            // 
            // chkOverwriteTextures
            // 
            this.chkOverwriteTextures.AutoSize = true;
            this.chkOverwriteTextures.Location = new System.Drawing.Point(6, 68);
            this.chkOverwriteTextures.Name = "chkOverwriteTextures";
            this.chkOverwriteTextures.Size = new System.Drawing.Size(164, 19);
            this.chkOverwriteTextures.TabIndex = 1;
            this.chkOverwriteTextures.Text = "Overwrite existing textures";
            this.chkOverwriteTextures.UseVisualStyleBackColor = true;
            // 
            // chkConvertTextures
            // 
            this.chkConvertTextures.AutoSize = true;
            this.chkConvertTextures.Location = new System.Drawing.Point(6, 19);
            this.chkConvertTextures.Name = "chkConvertTextures";
            this.chkConvertTextures.Size = new System.Drawing.Size(112, 19);
            this.chkConvertTextures.TabIndex = 0;
            this.chkConvertTextures.Text = "Convert textures";
            this.chkConvertTextures.UseVisualStyleBackColor = true;
            this.chkConvertTextures.CheckedChanged += new System.EventHandler(this.chkConvertTextures_CheckedChanged);
            // 
            // chkAllLM
            // 
            this.chkAllLM.AutoSize = true;
            this.chkAllLM.Location = new System.Drawing.Point(387, 446);
            this.chkAllLM.Name = "chkAllLM";
            this.chkAllLM.Size = new System.Drawing.Size(104, 19);
            this.chkAllLM.TabIndex = 28;
            this.chkAllLM.Text = "All textures LM";
            this.chkAllLM.UseVisualStyleBackColor = true;
            this.chkAllLM.CheckedChanged += new System.EventHandler(this.chkAllLM_CheckedChanged);
            // 
            // chkAllSeas
            // 
            this.chkAllSeas.AutoSize = true;
            this.chkAllSeas.Location = new System.Drawing.Point(387, 469);
            this.chkAllSeas.Name = "chkAllSeas";
            this.chkAllSeas.Size = new System.Drawing.Size(109, 19);
            this.chkAllSeas.TabIndex = 29;
            this.chkAllSeas.Text = "All textures seas";
            this.chkAllSeas.UseVisualStyleBackColor = true;
            this.chkAllSeas.CheckedChanged += new System.EventHandler(this.chkAllSeas_CheckedChanged);
            // 
            // GroundPolyWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(618, 613);
            this.Controls.Add(this.cmdLoadSettings);
            this.Controls.Add(this.cmdSaveSettings);
            this.Controls.Add(this.chkAllSeas);
            this.Controls.Add(this.chkAllLM);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.lblWait);
            this.Controls.Add(this.cmdDefineSeasons);
            this.Controls.Add(this.frmLayer);
            this.Controls.Add(this.cmdConvert);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultBounds;
            this.Text = "Ground Polygon Wizard";
            this.Name = "GroundPolygonWizard";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.GroundPolyWizard_FormClosing);
            this.groupBox4.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtProjectTolerance)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtGroupSize)).EndInit();
            this.frmLayer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layerGridView)).EndInit();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    #endregion

    /// <summary>
    /// Grouping polygons always needs an optimized reference point, so that option is forced on and
    /// locked while grouping is enabled.
    /// </summary>
    private void chkDivideGrid_CheckedChanged(object sender, EventArgs e)
    {
        // Checking the box locks the reference-point option on, and unchecking only unlocks it
        // while keeping its current value.
        if (chkDivideGrid.Checked)
        {
            chkOptimizeRefPoint.Checked = true;
            chkOptimizeRefPoint.Enabled = false;
        }
        else
        {
            chkOptimizeRefPoint.Enabled = true;
        }
    }

    private void chkConvertTextures_CheckedChanged(object sender, EventArgs e)
    {
        // UpdateActiveControls reads chkConvertTextures.Checked to enable or disable the texture
        // folder controls.
        UpdateActiveControls();
    }

    /// <summary>
    /// Suggests a texture folder from the output path. For example, an output in
    /// ...\Addon\scenery\x.bgl gives ...\Addon\texture; any other folder is used as it is.
    /// </summary>
    private void txtOutput_TextChanged(object sender, EventArgs e)
    {
        // An empty output leaves the current texture folder as it is.
        if (txtOutput.Text != string.Empty)
        {
            // GetDirectoryName returns null for a root such as C:\, and the text itself is then
            // used.
            string path = Path.GetDirectoryName(txtOutput.Text) ?? txtOutput.Text;
            // The match ignores case, so ...\Addon\Scenery also counts.
            if (path.EndsWith("scenery", StringComparison.OrdinalIgnoreCase))
            {
                string parent = Path.GetDirectoryName(path);
                // For example, D:\Addon\scenery gives D:\Addon\texture.
                txtTextureFolder.Text = Path.Combine(parent, "texture");
            }
            else
            {
                txtTextureFolder.Text = path;
            }
        }
    }

    private void cmdBrowseTextures_Click(object sender, EventArgs e)
    {
        FolderBrowserDialog dialog = new FolderBrowserDialog();
        // The folder dialog opens on the current texture folder.
        dialog.SelectedPath = txtTextureFolder.Text;
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            txtTextureFolder.Text = dialog.SelectedPath;
        }
    }

    /// <summary>
    /// Sets LM on every editable row. Each change goes through CellValueChanged, so templates are
    /// applied or removed per material. Read-only rows are skipped.
    /// </summary>
    private void chkAllLM_CheckedChanged(object sender, EventArgs e)
    {
        // RowCount is read from the grid that currently exists, so the loop covers exactly the
        // current materials.
        for (int i = 0; i < layerGridView.RowCount; i++)
        {
            if (layerGridView.Rows[i].Cells[3].ReadOnly==false)
            {
                // Assigning a cell value fires CellValueChanged, so each row applies or removes
                // the night template on its material.
                layerGridView.Rows[i].Cells[3].Value = chkAllLM.Checked;
            }
        }
    }

    private void chkAllSeas_CheckedChanged(object sender, EventArgs e)
    {
        for (int i = 0; i < layerGridView.RowCount; i++)
        {
            if (layerGridView.Rows[i].Cells[4].ReadOnly == false)
            {
                // Each change goes through CellValueChanged and updates HasSeasonalTextures on
                // that row's material.
                layerGridView.Rows[i].Cells[4].Value = chkAllSeas.Checked;
            }
        }
    }

    /// <summary>
    /// Enables or disables night textures across the grid. Rows whose name starts with "color" stay
    /// read-only when enabling. Disabling clears every LM cell, which also removes the emissive
    /// textures through CellValueChanged.
    /// </summary>
    private void ToggleNightTexture(bool available)
    {
        if (available)
        {
            chkAllLM.Enabled = true;
            for (int i = 0; i < layerGridView.RowCount; i++)
            {
                // Convert.ToString turns a null cell value into an empty string, which does not
                // start with "color".
                string txt = Convert.ToString(layerGridView.Rows[i].Cells[0].Value);
                // StartsWith(string) here is case-sensitive, so "Color" rows are made editable
                // too.
                if (txt.StartsWith("color") == false)
                {
                    layerGridView.Rows[i].Cells[3].ReadOnly = false;
                }
            }
        }
        else
        {
            // Unchecking fires chkAllLM_CheckedChanged first, and the loop below then clears and
            // locks every row, including read-only ones.
            chkAllLM.Checked = false;
            chkAllLM.Enabled = false;
            for (int i = 0; i < layerGridView.RowCount; i++)
            {
                // Each assignment raises CellValueChanged, which clears the material's emissive
                // texture.
                layerGridView.Rows[i].Cells[3].Value = false;
                layerGridView.Rows[i].Cells[3].ReadOnly = true;
            }
        }
    }

    /// <summary>
    /// Same as ToggleNightTexture for the seasonal column. Disabling clears every Seas flag.
    /// </summary>
    private void ToggleSeasonTexture(bool available)
    {
        if (available)
        {
            chkAllSeas.Enabled = true;
            for (int i = 0; i < layerGridView.RowCount; i++)
            {
                string txt = Convert.ToString(layerGridView.Rows[i].Cells[0].Value);
                if (txt.StartsWith("color") == false)
                {
                    layerGridView.Rows[i].Cells[4].ReadOnly = false;
                }
            }
        }
        else
        {
            // Unchecking fires chkAllSeas_CheckedChanged before the loop clears every row.
            chkAllSeas.Checked = false;
            chkAllSeas.Enabled = false;
            for (int i = 0; i < layerGridView.RowCount; i++)
            {
                // Each cleared cell sets HasSeasonalTextures to false on its material through
                // CellValueChanged.
                layerGridView.Rows[i].Cells[4].Value = false;
                layerGridView.Rows[i].Cells[4].ReadOnly = true;
            }
        }
    }

    /// <summary>
    /// Only column 2 is touched. Visibility values are kept and merely locked or unlocked.
    /// </summary>
    private void ToggleVisibility(bool available)
    {
        if (available)
        {
            for (int i = 0; i < layerGridView.RowCount; i++)
            {
                layerGridView.Rows[i].Cells[2].ReadOnly = false;
            }
        }
        else
        {
            for (int i = 0; i < layerGridView.RowCount; i++)
            {
                layerGridView.Rows[i].Cells[2].ReadOnly = true;
            }
        }
    }

    /// <summary>
    /// DX10 output turns off night textures in the grid.
    /// </summary>
    private void chkDX10Compatible_CheckedChanged(object sender, EventArgs e)
    {
        // Checking DX10 disables night textures, and unchecking makes them available again.
        ToggleNightTexture(!chkDX10Compatible.Checked);
    }

    /// <summary>
    /// P3D v2 forces slicing and has neither seasonal textures nor per-material visibility.
    /// </summary>
    private void optP3Dv2_CheckedChanged(object sender, EventArgs e)
    {
        // UpdateActiveControls runs before slicing is forced, so its DX10 and season rules are in
        // place first.
        UpdateActiveControls();
        if (optP3Dv2.Checked)
        {
            chkSlicePolygons.Checked = true;
        }
        // When another radio takes over, this handler runs with Checked false, which makes
        // seasonal cells available again.
        ToggleSeasonTexture(!optP3Dv2.Checked);
        ToggleVisibility(!optP3Dv2.Checked);
    }

    /// <summary>
    /// P3D v4 forces slicing and locks visibility but leaves seasonal cells as they are.
    /// </summary>
    private void optP3Dv4_CheckedChanged(object sender, EventArgs e)
    {
        UpdateActiveControls();

        if (optP3Dv4.Checked)
        {
            chkSlicePolygons.Checked = true;
        }
        // Visibility is unlocked again when another radio takes the check.
        ToggleVisibility(!optP3Dv4.Checked);
    }

    /// <summary>
    /// P3D v4.4 follows the same rules as P3D v4.
    /// </summary>
    private void OptP3Dv44CheckedChanged(object sender, EventArgs e)
    {
        UpdateActiveControls();

        if (optP3Dv44.Checked)
        {
            chkSlicePolygons.Checked = true;
        }
        // This handler fires for both selection and deselection, so the lock follows Checked
        // either way.
        ToggleVisibility(!optP3Dv44.Checked);
    }

    /// <summary>
    /// Unregisters from the EventDistributor so a closed form stops receiving scenery events.
    /// </summary>
    private void GroundPolyWizard_FormClosing(object sender, FormClosingEventArgs e)
    {
        // This is the counterpart of the RegisterComponent call in the constructor.
        EventDistributor.Instance.UnRegisterComponent(this);
    }
}
