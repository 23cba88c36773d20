/*
 * Edits a texture filter chain: a graph of steps drawn on picSteps, which the user links by
 * dragging between connectors, next to previews of a chosen step's output on test images. Starting
 * a new chain or loading a .tf2 file replaces _textureFilter and rebuilds the image, vector,
 * sample image and sample point lists from it. Painting picSteps rebuilds the step and connector
 * hit-test rectangles only while _updateDictionaries is set, and the picSteps mouse handlers
 * search those rectangles, so any change to where steps are or which steps exist must set that
 * flag before invalidating. To preview, ReadRaster fills _inputImage and _bbox, ReadGridCell fills
 * _cell from the vector sources, and UpdateImage feeds the input to the chain and asks the
 * selected steps for their images. Edits set _unsavedChanges, which New, Open and closing check
 * through CheckUnsavedChanges.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.DataModel.TextureFilter;
using EvviRex.scenProc.Steps;
using EvviRex.Utils;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.UI;
using Emgu.CV.Util;
using BoundingBox = EvviRex.Geometry.BoundingBox;
using Vector3D = EvviRex.Geometry.Vector3D;
using SColor = System.Drawing.Color;

namespace EvviRex.scenProc.Editor;

public partial class TextureFilterEditor : FormMemory
{
    #region private members

    /// <summary>
    /// Diameter, in canvas units, of each connector circle, and also the side of its hit-test
    /// square; connection lines meet a connector at its middle, CONNECTOR_SIZE / 2 = 5 units from
    /// its edge.
    /// </summary>
    private const           int    CONNECTOR_SIZE           = 10;
    /// <summary>
    /// Width and height of a step box in canvas units: a step at (100, 50) covers x 100..180 and y
    /// 50..140 before zoom and pan are applied.
    /// </summary>
    private const           int    STEP_WIDTH               = 80;
    private const           int    STEP_HEIGHT              = 90;
    /// <summary>
    /// Space kept at the bottom of the box for the step type text, which is drawn at Position.Y +
    /// 90 - 14 - 1 = Position.Y + 75.
    /// </summary>
    private const           int    STEP_BORDER              = 14;
    /// <summary>
    /// While true, the next paint of picSteps creates new _stepRectangles and _connectorRectangles
    /// and the render methods add to them; the paint clears the flag at its end. It starts true so
    /// the first paint builds the maps, and it must be set whenever a step is added, removed or
    /// moved.
    /// </summary>
    private                 bool   _updateDictionaries      = true;
    private TextureFilterChain     _textureFilter;
    /// <summary>
    /// Point.Empty means no drag is in progress. The first move of a left drag stores either the
    /// step's offset from the mouse or the screen point where a pan began, and mouse up resets it.
    /// </summary>
    private Point                  _mouseMoveOffset         = Point.Empty;
    /// <summary>
    /// Image pixel under the cursor at mouse down in a preview; it is the fixed corner of a sample
    /// rectangle and the reference for right-button panning.
    /// </summary>
    private Point                  _mouseDownStartPoint;
    /// <summary>
    /// Rectangle being dragged out in image pixel units on the Samples tab; width or height zero
    /// means no area, and paint fills it with these same numbers on the control's graphics.
    /// </summary>
    private Rectangle              _sampleArea;
    /// <summary>
    /// Both flags are refreshed at the end of every picSteps paint and gate sampling with the mouse
    /// on the previews.
    /// </summary>
    private bool                   _hasSampleImageStep;
    private bool                   _hasMlStep;
    /// <summary>
    /// Hit-test maps from each step and connector to its rectangle in canvas units, that is before
    /// zoom and pan, filled during paint.
    /// </summary>
    private Dictionary<Step, Rectangle>            _stepRectangles;
    private Dictionary<Connector, Rectangle>       _connectorRectangles;
    /// <summary>
    /// _selectedStep feeds picImage and the property grid; _selectedStep2 is picked with Ctrl+click
    /// and feeds picImage2 while split view is on.
    /// </summary>
    private Step?                  _selectedStep;
    private Step?                  _selectedStep2;
    /// <summary>
    /// Connector under the mouse, recomputed on every move over picSteps.
    /// </summary>
    private Connector?             _selectedConnector;
    /// <summary>
    /// Connector where a connection drag started. With _newConnectionReverse true it is an
    /// unconnected input and the rubber-band line runs from the mouse to it; otherwise it is an
    /// output and the line runs from it to the mouse.
    /// </summary>
    private Connector?             _newConnectionConnector;
    /// <summary>
    /// Last mouse position over picSteps in canvas units; new steps from the context menu are
    /// placed relative to it.
    /// </summary>
    private Point                  _mousePosition;
    private bool                   _newConnectionReverse;
    /// <summary>
    /// Value of _stepPan when a pan drag began; each move adds the scaled drag distance to it.
    /// </summary>
    private Point                  _panOffset;
    /// <summary>
    /// Images last returned for picImage and picImage2; mouse moves read pixel values from them for
    /// the status bars.
    /// </summary>
    private Mat                    _mat;
    private Mat                    _mat2;
    /// <summary>
    /// Grid cell built from the vector sources and clipped to _bbox, the bounds read together with
    /// the current test image; both are passed to step evaluation and ML training.
    /// </summary>
    private GridCell _cell;
    private BoundingBox _bbox;
    /// <summary>
    /// Current test image, handed to the chain's InputImage step before each evaluation.
    /// </summary>
    private Image<Rgba, byte>      _inputImage;
    private bool                   _unsavedChanges;
    /// <summary>
    /// Image pixel under the mouse in whichever preview it last crossed; the other preview draws a
    /// cyan cross at the same coordinates.
    /// </summary>
    private Point                  _cursor;
    private object                 _mouseOverControl;
    /// <summary>
    /// Scale shared by both previews, 1 meaning 100%.
    /// </summary>
    private double                 _previewZoom;
    /// <summary>
    /// Canvas zoom and pan; the pan is in canvas units because paint applies it before scaling.
    /// </summary>
    private float                  _stepZoom;
    private Point                  _stepPan;
    /// <summary>
    /// Time of the last preview wheel zoom, used to allow one zoom step per 500 ms.
    /// </summary>
    private DateTime               _lastMouseWheel;
    /// <summary>
    /// True while Ctrl is held; preview zoom then changes by 1.1 instead of 2.0 per step.
    /// </summary>
    private bool                   _fineZoom;
    private readonly ToolTip       _toolTip;

    #endregion

    #region constructors

    public TextureFilterEditor()
    {
        // InitializeComponent must run first, since InitNewFilter clears and refills the
        // designer's lists and picture boxes.
        InitializeComponent();
        InitNewFilter();
        // The second preview stays hidden until Split view is toggled on.
        splitPreview.Panel2Collapsed =  true;
        // Scrolling either preview copies its position to the other. Wheel events are not wired in
        // the designer, so the preview and canvas wheel handlers are attached here.
        picImage.HorizontalScrollBar.Scroll += picImageScrollBarOnScroll;
        picImage.VerticalScrollBar.Scroll   += picImageScrollBarOnScroll;
        picImage.MouseWheel                 += PicImageOnMouseWheel;
        picImage2.HorizontalScrollBar.Scroll += picImageScrollBarOnScroll;
        picImage2.VerticalScrollBar.Scroll   += picImageScrollBarOnScroll;
        picImage2.MouseWheel                 += PicImageOnMouseWheel;
        splitPreview.Resize                  += SplitPreviewOnResize;
        picSteps.MouseWheel                  += PicStepsOnMouseWheel;
        // Previews start at 100%; UpdatePreviewZoom multiplies and divides this value.
        _previewZoom                         =  1;
        _toolTip                             =  new ToolTip();
        ResetStepPanZoom();
        ResetStepSelection();
    }

    #endregion

    #region private functions

    /// <summary>
    /// Clears both step selections, the connector under the mouse and any pending connection; the
    /// property grid keeps whatever object it was showing.
    /// </summary>
    private void ResetStepSelection()
    {
        _selectedStep = null;
        _selectedStep2 = null;
        _selectedConnector = null;
        _newConnectionConnector = null;
    }

    private void PicStepsOnMouseWheel(object sender, MouseEventArgs e)
    {
        // Wheel zoom moves in steps of 0.05 and stops near 0.1 and 2.0. The toolbar buttons call
        // UpdateStepZoom directly in steps of 0.1, and zoom out stops before reaching zero.
        if (e.Delta > 0 && _stepZoom < 1.99f
            || e.Delta < 0 && _stepZoom > 0.1f)
        {
            // Keeps the canvas point under the cursor fixed: find it before and after the zoom and
            // shift the pan by the difference. At zoom 1, pan 0 and mouse x 200 the point is 200;
            // after zooming to 1.05 the same mouse gives 190, so pan becomes 0 - 200 + 190 = -10
            // and 200 / 1.05 + 10 maps back to about 200.
            Point beforeZoom = GetStepMousePosition(e.X, e.Y);
            UpdateStepZoom(0.05f * Math.Sign(e.Delta));
            Point afterZoom = GetStepMousePosition(e.X, e.Y);
            _stepPan = new Point(_stepPan.X - beforeZoom.X + afterZoom.X,  _stepPan.Y - beforeZoom.Y + afterZoom.Y);
            picSteps.Invalidate();
        }
    }

    /// <summary>
    /// Adds delta to the canvas zoom without bounds, since callers check the range; 1.15 shows as
    /// "115%".
    /// </summary>
    private void UpdateStepZoom(float delta)
    {
        _stepZoom                  += delta;
        lblStepZoom.Text           =  $"{_stepZoom*100:0}%";
        picSteps.Invalidate();
    }

    /// <summary>
    /// Back to 100% with no pan; used by the reset button, on a new chain and on load.
    /// </summary>
    private void ResetStepPanZoom()
    {
        _stepZoom=1;
        _stepPan = new Point(0,0);
        lblStepZoom.Text=  "100%";
        picSteps.Invalidate();
    }

    /// <summary>
    /// At most one zoom step per 500 ms however fast the wheel turns; the sign of Delta picks in or
    /// out.
    /// </summary>
    private void PicImageOnMouseWheel(object sender, MouseEventArgs e)
    {
        if ((DateTime.Now-_lastMouseWheel).TotalMilliseconds > 500)
        {
            UpdatePreviewZoom(e.Delta > 0);
            _lastMouseWheel = DateTime.Now;
        }
    }

    /// <summary>
    /// Copies the scrolled preview's position to the other one. Moving picImage updates picImage2
    /// only in split view, while moving picImage2 always updates picImage; values go through
    /// SetScrollBarValue to stay in range.
    /// </summary>
    private void picImageScrollBarOnScroll(object sender, ScrollEventArgs e)
    {
        if (sender == picImage.HorizontalScrollBar
            || sender == picImage.VerticalScrollBar)
        {
            if (tlstiSplitView.Checked)
            {
                SetScrollBarValue(picImage2.HorizontalScrollBar,picImage.HorizontalScrollBar.Value);
                SetScrollBarValue(picImage2.VerticalScrollBar,picImage.VerticalScrollBar.Value);
                picImage2.Refresh();
            }
            picImage.Refresh();
        } else {
            SetScrollBarValue(picImage.HorizontalScrollBar, picImage2.HorizontalScrollBar.Value);
            SetScrollBarValue(picImage.VerticalScrollBar, picImage2.VerticalScrollBar.Value);
            picImage.Refresh();
            picImage2.Refresh();
        }
    }

    /// <summary>
    /// Clamps to the bar's range because ScrollBar.Value throws outside Minimum..Maximum: with
    /// range 0..300, 350 becomes 300 and -20 becomes 0.
    /// </summary>
    private static void SetScrollBarValue(ScrollBar scrollBar, int desiredValue)
    {
        scrollBar.Value = Math.Max(scrollBar.Minimum, Math.Min(desiredValue, scrollBar.Maximum));
    }

    /// <summary>
    /// Runs from Load, after the form has its size, so stored splitter distances apply to the final
    /// layout.
    /// </summary>
    private void RestoreSplitPositions()
    {
        splitSteps.SplitterDistance = scenProcSettings.Default.SplitStepsPosition;
        splitImages.SplitterDistance = scenProcSettings.Default.SplitImagesPosition;
        splitProperties.SplitterDistance = scenProcSettings.Default.SplitPropertiesPosition;
        splitSampleImages.SplitterDistance = scenProcSettings.Default.SplitSampleImagesPosition;
    }

    /// <summary>
    /// Called at the start of FormClosing, before the unsaved-changes prompt, so positions are
    /// stored even when the close is cancelled.
    /// </summary>
    private void SaveSplitPositions()
    {
        scenProcSettings.Default.SplitStepsPosition = splitSteps.SplitterDistance;
        scenProcSettings.Default.SplitImagesPosition = splitImages.SplitterDistance;
        scenProcSettings.Default.SplitPropertiesPosition = splitProperties.SplitterDistance;
        scenProcSettings.Default.SplitSampleImagesPosition = splitSampleImages.SplitterDistance;
    }

    private void InitNewFilter()
    {
        // LoadTextureFilterConfiguration and FormClosing use the same "textureFilterEditor" name
        // for the temp folder.
        _textureFilter = new("textureFilterEditor");
        ClearLists();
        ResetStepPanZoom();
        ResetStepSelection();
        UpdateStepsPictureSize();
        picSteps.Invalidate();
        picImage.Image = null;
        picImage2.Image = null;
        UpdateEnabled();
        UpdateTitle();
        // Cleared last, after every view has been reset to the empty chain.
        _unsavedChanges = false;
    }

    /// <summary>
    /// ListView.Clear drops columns as well as items, so the "Point" column is added again with a
    /// DPI-scaled width of 300. New image lists restart thumbnail indices at 0, and image items are
    /// sorted by text, which is why each carries its chain index in Tag.
    /// </summary>
    private void ClearLists()
    {
        lstImages.Clear();
        lstImages.LargeImageList = new ImageList { ImageSize = new (64, 64) };
        lstImages.Sorting        = SortOrder.Ascending;
        lstSampleImages.Clear();
        lstSampleImages.LargeImageList = new() { ImageSize = new (32, 32) };
        lstSamplePoints.Clear();
        lstSamplePoints.Columns.Add("Point", DpiScaling.GetScaledSize(this, 300));
        lstVectors.Items.Clear();
    }

    /// <summary>
    /// With checkExist, a path is listed by file name only if the file exists. With checkExist
    /// false the text is listed as given, which is how vector strings and entries from a loaded
    /// configuration appear.
    /// </summary>
    private void AddVectorToList(string vectorFile, bool checkExist = true)
    {
        if (checkExist)
        {
            if (File.Exists(vectorFile))
            {
                lstVectors.Items.Add(Path.GetFileName(vectorFile));
            }
        } else {
            lstVectors.Items.Add(vectorFile);
        }
    }

    /// <summary>
    /// Adds a 64x64 thumbnail. A missing or unreadable file gets a solid red tile, Bgr(0,0,255)
    /// being red in BGR order. Tag is the item count before adding, so the third image gets Tag 2,
    /// which ReadRaster and remove use as the index into the chain's test images.
    /// </summary>
    private void AddImageToList(string imgFile)
    {
        Image<Bgr, byte> image;
        if (File.Exists(imgFile))
        {
            try
            {
                image = ImageHelper.ReadImage(imgFile).Convert<Bgr, byte>();
                image = image.Resize(64, 64, Inter.Cubic);
            } catch {
                image = new (64, 64, new Bgr(0,0,255));
            }
        } else {
            image = new (64, 64, new Bgr(0,0,255));
        }
        lstImages.LargeImageList.Images.Add(image.ToBitmap());
        ListViewItem newItem = new ListViewItem
        {
            Text = Path.GetFileName(imgFile),
            ImageIndex = lstImages.LargeImageList.Images.Count-1,
            Tag = lstImages.Items.Count
        };
        lstImages.Items.Add(newItem);
    }

    /// <summary>
    /// 32x32 thumbnail; a file that does not exist is skipped and leaves no list entry.
    /// </summary>
    private void AddSampleImageToList(string imgFile)
    {
        if (File.Exists(imgFile))
        {
            Image<Rgba, byte> image = ImageHelper.ReadImage(imgFile);
            image = image.Resize(32, 32, Inter.Cubic);
            lstSampleImages.LargeImageList.Images.Add(image.GetInputArray().GetMat().ToBitmap());
            ListViewItem newItem = new ListViewItem { ImageIndex = lstSampleImages.LargeImageList.Images.Count-1 };
            lstSampleImages.Items.Add(newItem);
        }
    }

    /// <summary>
    /// With no file name the title is just "Texture Filter Editor".
    /// </summary>
    private void UpdateTitle(string filename = "")
    {
        Text = "Texture Filter Editor";
        if (!string.IsNullOrEmpty(filename))
        {
            Text += " - " + filename;
        }
    }

    private void tlstiOpen_Click(object sender, EventArgs e)
    {
        // A No answer to the unsaved-changes prompt leaves the current chain untouched.
        if (!CheckUnsavedChanges())
        {
            return;
        }
        using OpenFileDialog fileDialog = new OpenFileDialog();
        fileDialog.Filter = @"Texture Filter Configuration (*.tf2)|*.tf2";
        if (fileDialog.ShowDialog() == DialogResult.OK)
        {
            LoadTextureFilterConfiguration(fileDialog.FileName);
        }
    }

    private void LoadTextureFilterConfiguration(string filename)
    {
        // The file goes to the top of the recent list before loading, whatever the load does
        // afterwards.
        scenProcSettings.Default.TfeRecentFiles = LastOpenedFiles.SetRecentlyUsedFile(filename,scenProcSettings.Default.TfeRecentFiles);
        UpdateTitle(filename);
        // The temp folder is emptied before the chain is loaded with that same folder name.
        TempFolder.Remove("textureFilterEditor");
        ClearLists();
        ResetStepPanZoom();
        ResetStepSelection();
        // Views are cleared before the new chain is assigned, so the rebuilt lists hold only its
        // images, vectors and samples.
        _textureFilter = TextureFilterChain.Load(filename, true, "textureFilterEditor");
        foreach (string imgFile in _textureFilter.GetTestImages())
        {
            AddImageToList(imgFile);
        }
        foreach (string vecFile in _textureFilter.GetTestVectors())
        {
            // Vector entries are listed as stored, without checking that files exist, so list
            // positions match the chain's vector list for removal.
            AddVectorToList(vecFile, false);
        }
        SampleImageStep? sampleImageStep = _textureFilter.GetSampleImageStep();
        if (sampleImageStep != null)
        {
            foreach (string imgFile in sampleImageStep.GetSampleImages())
            {
                AddSampleImageToList(imgFile);
            }
        }
        if (_textureFilter.HasMlStep())
        {
            // Only the first ML step's samples fill the list, grouped by image name; clicks on a
            // preview add each point to every ML step.
            foreach (KeyValuePair<string, List<SamplePoint>> sample in _textureFilter.GetMlSteps()[0].Samples)
            {
                foreach (SamplePoint samplePoint in sample.Value)
                {
                    AddPointToSampleList(samplePoint, sample.Key);
                }
            }
        }
        UpdateStepsPictureSize();
        picSteps.Invalidate();
        if (lstImages.Items.Count>0)
        {
            // Selecting the first image raises LstImagesSelectedIndexChanged, which reads the
            // raster and renders the preview right away.
            lstImages.Items[0].Selected = true;
        }
        UpdateEnabled();
        // Set last so the next paint builds hit-test rectangles for the loaded steps.
        _updateDictionaries = true;
    }

    private void tlstiSave_Click(object sender, EventArgs e)
    {
        using SaveFileDialog fileDialog = new SaveFileDialog();
        fileDialog.Filter = @"Texture Filter Configuration (*.tf2)|*.tf2";
        if (fileDialog.ShowDialog() == DialogResult.OK)
        {
            // Saving sets the title and clears the unsaved flag; the recent list changes only when
            // a file is loaded.
            _textureFilter.Save(fileDialog.FileName);
            UpdateTitle(fileDialog.FileName);
            _unsavedChanges = false;
        }
    }

    private void tlstiAddImage_Click(object sender, EventArgs e)
    {
        using OpenFileDialog fileDialog = new OpenFileDialog();
        fileDialog.Multiselect = true;
        if (fileDialog.ShowDialog() == DialogResult.OK)
        {
            foreach (string imgFile in fileDialog.FileNames)
            {
                // A file already in the chain is skipped with a warning and the loop goes on with
                // the rest.
                if (!_textureFilter.ContainsTestImage(imgFile))
                {
                    // The list shows the path returned by AddTestImage rather than the one picked.
                    string imagePath = _textureFilter.AddTestImage(imgFile, true);
                    AddImageToList(imagePath);
                } else {
                    MessageBox.Show(@"A sample image with the same name has already been added, this image is not added", @"Texture Filter Editor Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            UpdateEnabled();
        }
    }

    private void tlstiRemoveImage_Click(object sender, EventArgs e)
    {
        // The selected image's sample points are cleared first, because that handler reads
        // lstImages.SelectedItems[0], which is gone after the next lines.
        tlstiRemoveAllSamplePointsImage_Click(this, null);
        // Tag, not list position, is the chain index, because lstImages sorts its items by name.
        int imageIndex = Convert.ToInt32(lstImages.SelectedItems[0].Tag);
        lstImages.Items.Remove(lstImages.SelectedItems[0]);
        _textureFilter.RemoveTestImage(imageIndex);
        UpdateImageTags(imageIndex);
        UpdateEnabled();
    }

    /// <summary>
    /// Lowers every tag above the removed one: removing 1 from tags 0, 1, 2, 3 leaves 0, 1, 2.
    /// </summary>
    private void UpdateImageTags(int removedIndex)
    {
        foreach (ListViewItem item in lstImages.Items)
        {
            int tag = Convert.ToInt32(item.Tag);
            if (tag > removedIndex)
            {
                item.Tag = tag - 1;
            }
        }
    }

    /// <summary>
    /// Remove buttons follow their list's selection; Train ML needs an ML step in the chain and the
    /// whole chain passing Validate.
    /// </summary>
    private void UpdateEnabled()
    {
        tlstiRemoveImage.Enabled = lstImages.SelectedIndices.Count > 0;
        cmdRemoveSampleImage.Enabled = lstSampleImages.SelectedIndices.Count > 0;
        tlstiRemoveSamplePoint.Enabled = lstSamplePoints.SelectedIndices.Count > 0;
        cmdRemoveVector.Enabled = lstVectors.SelectedIndices.Count > 0;
        cmdTrainMl.Enabled = _textureFilter.HasMlStep() && _textureFilter.Validate();
    }

    private void TextureFilterEditor_FormClosing(object sender, FormClosingEventArgs e)
    {
        SaveSplitPositions();
        if (!CheckUnsavedChanges())
        {
            // Cancelling keeps the form open and skips the temp folder cleanup.
            e.Cancel = true;
            return;
        }
        // Forces a collection and waits for pending finalizers before the temp folder is removed.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        TempFolder.Remove("textureFilterEditor");
    }

    private void RenderStepRectangle(Step step, Graphics g)
    {
        // Box at the step's Position in canvas units; zoom and pan come from the Graphics
        // transform set in PicStepsPaint.
        Rectangle rect = new Rectangle(step.Position.X, step.Position.Y, STEP_WIDTH, STEP_HEIGHT);
        if (_updateDictionaries)
        {
            _stepRectangles.Add(step, rect);
        }
        // Blue for the primary selection, green for the Ctrl selection; red for a step failing
        // Validate replaces either colour but keeps the width of 2.
        Pen pen = new Pen(SColor.Black);
        if (step == _selectedStep)
        {
            pen.Width = 2;
            pen.Color = SColor.MediumBlue;
        }
        else if (step == _selectedStep2)
        {
            pen.Width = 2;
            pen.Color = SColor.ForestGreen;
        }
        if (!step.Validate())
        {
            pen.Color = SColor.Red;
        }
        // ML steps marked for retraining get an AntiqueWhite fill beneath the border.
        if (step is MlStep { RequiresReTraining: true })
        {
            g.FillRectangle(Brushes.AntiqueWhite, rect);
        }
        g.DrawRectangle(pen, rect);
        g.DrawImage(step.Icon(), step.Position.X+7, step.Position.Y+7, 66, 62);
        // Step type name inside the bottom of the box, the user's Name in italics just under it.
        g.DrawString(step.StepName(), new Font("Arial", 6, FontStyle.Regular, GraphicsUnit.Point), Brushes.Black, step.Position.X+3, step.Position.Y + STEP_HEIGHT-STEP_BORDER-1);
        g.DrawString(step.Name, new Font("Arial", 6,FontStyle.Italic, GraphicsUnit.Point), Brushes.Black, step.Position.X + 3, step.Position.Y+STEP_HEIGHT+2);
        // Inputs are spread down the left edge at STEP_HEIGHT / (n + 1): with 2 inputs 90 / 3 =
        // 30, so their centres sit at Y + 30 and Y + 60, each circle shifted up and left by 5 to
        // centre it.
        int horSpacing = STEP_HEIGHT / (step.NumberOfInputConnectors + 1);
        for (int i = 0; i < step.NumberOfInputConnectors; i++)
        {
            RenderConnector(step.Position.X - CONNECTOR_SIZE / 2, step.Position.Y +(i + 1) * horSpacing - CONNECTOR_SIZE / 2, step.InputConnectors[i].Validate(), false, g, step.InputConnectors[i]);
        }
        int vertSpacing = STEP_HEIGHT / (step.NumberOfOutputConnectors + 1);
        for (int i = 0; i < step.NumberOfOutputConnectors; i++)
        {
            // Outputs sit on the right edge, are always drawn as valid, and the one at
            // VisualizeOutputConnector gets the grey fill.
            RenderConnector(step.Position.X + STEP_WIDTH-CONNECTOR_SIZE/2, step.Position.Y+(i + 1) * vertSpacing - CONNECTOR_SIZE / 2, true, i==step.VisualizeOutputConnector, g, step.OutputConnectors[i]);
        }
    }

    /// <summary>
    /// Arrow head goes at (x1, y1); callers pass the output side first so the arrow points into the
    /// input.
    /// </summary>
    private static void RenderConnection(int x0, int y0, int x1, int y1, Graphics g)
    {
        Pen pen = new Pen(SColor.Black);
        pen.Width = 2;
        pen.CustomEndCap = new AdjustableArrowCap(6,6,false);
        g.DrawLine(pen,x0,y0,x1,y1 );
    }

    /// <summary>
    /// Red outline when invalid, dark green when optional, width 2 under the mouse; the output flag
    /// picks the light grey fill.
    /// </summary>
    private void RenderConnector(int x, int y, bool valid, bool output, Graphics g, Connector connector)
    {
        Pen pen = new Pen(SColor.Black);
        Brush fillBrush = new SolidBrush(SColor.White);
        if (connector==_selectedConnector)
        {
            pen.Width = 2;
        }
        if (!valid)
        {
            pen.Color = SColor.Red;
        } else if (!connector.Required)
        {
            pen.Color = SColor.DarkGreen;
        }
        if (output)
        {
            fillBrush = new SolidBrush(SColor.LightGray);
        }
        if (_updateDictionaries)
        {
            // Stored in canvas units, the same numbers as drawn, so hit tests must convert mouse
            // positions with GetStepMousePosition.
            Rectangle rect = new Rectangle(x, y, CONNECTOR_SIZE, CONNECTOR_SIZE);
            _connectorRectangles.Add(connector, rect);
        }
        g.FillEllipse(fillBrush, x, y,CONNECTOR_SIZE, CONNECTOR_SIZE);
        g.DrawEllipse(pen, x,y, CONNECTOR_SIZE, CONNECTOR_SIZE);
        g.DrawString(GetConnectorText(connector.ConnectorBands),  new Font("Arial", 5,FontStyle.Italic, GraphicsUnit.Point), Brushes.Black, x+2, y+2);
    }

    /// <summary>
    /// One character naming the band type, drawn inside the circle; any other type draws nothing.
    /// </summary>
    private static string GetConnectorText(ConnectorType connectorType)
    {
        return connectorType switch
        {
            ConnectorType.BlackWhite => "#",
            ConnectorType.OneBand => "1",
            ConnectorType.ThreeBand => "3",
            ConnectorType.FourBand => "4",
            ConnectorType.Labels => "L",
            _ => string.Empty
        };
    }

    private void LstImagesSelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateEnabled();
        // ReadRaster runs before ReadGridCell because the vector import is clipped to the _bbox
        // that ReadRaster sets.
        ReadRaster();
        ReadGridCell();
        UpdateImage();
    }

    /// <summary>
    /// Every vector source goes through ImportOgr into one cell list, clipped to
    /// "minX;maxX;minY;maxY" of _bbox, or "*" when none is known; bounds from (5, 50) to (6, 51)
    /// give "5;6;50;51". Only the first resulting cell is kept, and an empty GridCell stands when
    /// nothing was imported.
    /// </summary>
    private void ReadGridCell()
    {
        ImportOgr importOgr = new ImportOgr();
        List<GridCell> cells = new List<GridCell>();
        foreach (string vector in _textureFilter.GetTestVectors())
        {
            string bbox = @"*";
            if (_bbox != null)
            {
                bbox = $"{_bbox.Min.X};{_bbox.Max.X};{_bbox.Min.Y};{_bbox.Max.Y}";
            }
            string[] parameters = { vector, bbox, @"*", "NOREPROJ" };
            importOgr.Process(cells, parameters);
        }
        _cell = cells.Count > 0 ? cells[0] : new GridCell();
    }

    /// <summary>
    /// Reads the selected image into _inputImage. When a file exists, _bbox is overwritten by the
    /// read even if the image comes back null; a missing file or null image leaves the previous
    /// _inputImage in place.
    /// </summary>
    private void ReadRaster()
    {
        if (lstImages.SelectedIndices.Count > 0)
        {
            string imgFile = _textureFilter.GetTestImage(Convert.ToInt32(lstImages.SelectedItems[0].Tag));
            if (File.Exists(imgFile))
            {
                Image<Rgba, byte> img = ImageHelper.ReadImage(imgFile, out _bbox);
                if (img != null)
                {
                    _inputImage = img;
                }
            }
        }
    }

    /// <summary>
    /// Only the main preview updates the histogram tab; the split-view preview never does.
    /// </summary>
    private void UpdateHistogram(ImageBox imageBox, IInputArray image)
    {
        if (imageBox == picImage)
        {
            histogramBox1.ClearHistogram();
            histogramBox1.GenerateHistograms(image, 256);
            histogramBox1.Refresh();
        }
    }

    /// <summary>
    /// Renders only when an image is selected and an input image is loaded, otherwise both previews
    /// are blanked; the second preview is rendered only in split view.
    /// </summary>
    private void UpdateImage()
    {
        if (lstImages.SelectedIndices.Count > 0 && _inputImage != null)
        {
            _mat = UpdateImage(picImage, _selectedStep);
            if (tlstiSplitView.Checked)
            {
                _mat2 = UpdateImage(picImage2, _selectedStep2);
            }
        } else {
            picImage.Image = null;
            picImage2.Image = null;
        }
    }

    /// <summary>
    /// When a step is given and the whole chain validates, the input is set on the chain's
    /// InputImage step and the step returns the image at its visualised output for _cell and _bbox.
    /// Otherwise the plain input is shown and its Mat returned.
    /// </summary>
    private Mat UpdateImage(ImageBox imageBox, Step? step)
    {
        if (step != null && _textureFilter.Validate())
        {
            Cursor.Current = Cursors.WaitCursor;
            _textureFilter.InputImage.SetInputImage(_inputImage.Mat);
            Mat img = step.GetImage(step.VisualizeOutputConnector,_cell, _bbox);
            if (img.NumberOfChannels == 1)
            {
                // Single-channel 32-bit data is cut to 8 bits, and img is replaced through ref so
                // the returned Mat matches what is displayed.
                Image<Gray, Byte> c = img.Depth == DepthType.Cv32S ? Convert_32S_to_8U(ref img) : img.ToImage<Gray, Byte>();
                SetImageBoxImage(imageBox, c);
                UpdateHistogram(imageBox, c);
            } else if (img.NumberOfChannels == 3)
            {
                // Three channels are taken as RGB and turned to BGR for display.
                Image<Rgb, Byte> c = img.ToImage<Rgb, Byte>();
                SetImageBoxImage(imageBox, c.Convert<Bgr, Byte>());
                UpdateHistogram(imageBox, c);
            } else {
                if (img.NumberOfChannels > 4)
                {
                    // More than four channels are cut to the first four, then shown as RGBA.
                    img = ReduceToFourChannels(img);
                }
                Image<Rgba, Byte> c = img.ToImage<Rgba, Byte>();
                SetImageBoxImage(imageBox, c.Convert<Bgr, Byte>());
                UpdateHistogram(imageBox, c);
            }
            // Blending runs after the step image is set, since MergeInputImage reads it back from
            // imageBox.Image.
            MergeInputImage(imageBox);
            pgdStepProperties.Refresh();
            Cursor.Current = Cursors.Default;
            return img;
        }
        SetImageBoxImage(imageBox, _inputImage.Convert<Bgr, byte>());
        return _inputImage.Mat;
    }

    /// <summary>
    /// Scroll ranges count the other scroll bar's thickness: an image 1000 wide in a 212-wide box
    /// with a 17-wide vertical bar gets a horizontal maximum of 1000 + 17 - 212 = 805.
    /// </summary>
    private static void SetImageBoxImage(ImageBox imageBox, IInputArray image)
    {
        imageBox.Image = image;
        imageBox.HorizontalScrollBar.Visible = true;
        imageBox.VerticalScrollBar.Visible = true;
        imageBox.HorizontalScrollBar.Maximum = imageBox.Image.GetInputArray().GetSize().Width +  imageBox.VerticalScrollBar.Width - imageBox.Width;
        imageBox.HorizontalScrollBar.Minimum = 0;
        imageBox.VerticalScrollBar.Maximum = imageBox.Image.GetInputArray().GetSize().Height +  imageBox.HorizontalScrollBar.Height - imageBox.Height;
        imageBox.VerticalScrollBar.Minimum = 0;
    }

    /// <summary>
    /// Keeps the first byte of each 4-byte element, the low byte on little-endian machines, so 300
    /// (0x12C) shows as 44. Expects single-channel continuous data, since raw bytes are read at 4 *
    /// k for k below Rows * Cols.
    /// </summary>
    private static Image<Gray, byte> Convert_32S_to_8U(ref Mat mat)
    {
        byte[] raw = mat.GetRawData();
        byte[] data = new byte[mat.Rows * mat.Cols];
        for (int k = 0; k < data.Length; k++)
        {
            data[k] = raw[4 * k];
        }
        Image<Gray, byte> image = new Image<Gray, byte>(mat.Size);
        image.Mat.SetTo(data);
        mat = image.Mat;
        return image;
    }

    /// <summary>
    /// With Merge Results checked, the step image is blended 50/50 with the input. A grey result
    /// becomes R = value and G = B = 255, so 0 shows as cyan and 255 as white before blending;
    /// colour results are taken as RGB or converted from BGR.
    /// </summary>
    private void MergeInputImage(ImageBox imageBox)
    {
        if (chkMergeResults.Checked)
        {
            Image<Rgb, Byte> c;
            if (imageBox.Image is Image<Gray, Byte> image)
            {
                Image<Gray, byte>[] channelImages = new Image<Gray, byte>[3];
                channelImages[0] = image;
                channelImages[1] = new (channelImages[0].Width, channelImages[0].Height, new Gray(255));
                channelImages[2] = new (channelImages[0].Width, channelImages[0].Height, new Gray(255));
                c = new (channelImages);
            }
            else
            {
                c = imageBox.Image as Image<Rgb, Byte> ?? (imageBox.Image as Image<Bgr, Byte>)?.Convert<Rgb, Byte>();
            }
            SetImageBoxImage(imageBox, _inputImage.Convert<Rgb,Byte>().AddWeighted(c, 0.5, 0.5,0).Convert<Bgr,Byte>());
        }
    }

    /// <summary>
    /// Splits the planes and merges the first four into a new 4-channel 8-bit Mat; the rest are
    /// dropped.
    /// </summary>
    private static Mat ReduceToFourChannels(Mat image)
    {
        Mat[] channels = image.Split();
        Mat result = new Mat(image.Size, DepthType.Cv8U, 4);
        CvInvoke.Merge(new VectorOfMat(channels[0], channels[1], channels[2],channels[3]), result);
        return result;
    }

    private void PgdStepPropertiesPropertyValueChanged(object s, PropertyValueChangedEventArgs e)
    {
        if (_selectedStep != null)
        {
            // After an edit the step rechecks its properties and raises its change event, then
            // canvas colours, button states and the preview are refreshed.
            _selectedStep.CheckProperties();
            _selectedStep.RaiseStepChangedEvent(StepChangeType.Properties);
            picSteps.Invalidate();
            UpdateEnabled();
            UpdateImage();
        }
        // Marked unsaved even when no step is selected.
        _unsavedChanges = true;
    }

    private void RemoveSelectedStep()
    {
        if (_selectedStep != null)
        {
            // Input and output steps never arrive here, because the Delete key handler rejects
            // them.
            _textureFilter.RemoveDetectionStep(_selectedStep);
        }
        _selectedStep = null;
        // Rebuilding the dictionaries drops the removed step's rectangles, so it can't be hit or
        // selected later.
        _updateDictionaries = true;
        picSteps.Invalidate();
        _unsavedChanges = true;
    }

    private void ChkMergeResultsCheckedChanged(object sender, EventArgs e)
    {
        UpdateImage();
    }

    private void PicImageMouseDown(object sender, MouseEventArgs e)
    {
        // Stored in image pixels, the units mouse move uses for panning and sample rectangles.
        _mouseDownStartPoint = GetCursorPosition(e.Location, sender);
    }

    /// <summary>
    /// One byte shows as grey and three as R, G, B in the order the Mat holds them; any other
    /// length prints four values.
    /// </summary>
    private void SetStatusBarCursorInfo(ToolStripStatusLabel label, byte[] data)
    {
        if (data.Length == 1)
        {
            label.Text = string.Format(@"X: {0:000} y: {1:000} | G: {2:000}", _cursor.X, _cursor.Y, data[0]);
        } else 
        if (data.Length  == 3)
        {
            label.Text = string.Format(@"X: {0:000} y: {1:000} | R: {2:000} G: {3:000} B: {4:000}",  _cursor.X, _cursor.Y, data[0], data[1], data[2]);
        } else {
            label.Text = string.Format(@"X: {0:000} y: {1:000} | R: {2:000} G: {3:000} B: {4:000} A: {5:000}",  _cursor.X, _cursor.Y, data[0], data[1], data[2], data[3]);
        }
    }


    /// <summary>
    /// Scroll position plus control position divided by zoom: scroll 100, x 50 at zoom 2 gives
    /// pixel 125. Convert.ToInt32 rounds halves to even, so 24.5 becomes 24. The sender has to be
    /// an ImageBox.
    /// </summary>
    private Point GetCursorPosition(Point location, object sender)
    {
        ImageBox image = sender as ImageBox;
        return new Point
        {
            X = image.HorizontalScrollBar.Value + Convert.ToInt32(location.X / _previewZoom),
            Y = image.VerticalScrollBar.Value + Convert.ToInt32(location.Y / _previewZoom)
        };
    }

    private void PicImageMouseMove(object sender, MouseEventArgs e)
    {
        _mouseOverControl = sender;
        _cursor = GetCursorPosition(e.Location, sender);
        // Both status bars read the same pixel coordinates, so split view compares two steps at
        // one spot.
        if(picImage.Image != null && _cursor.X < _mat.Width && _cursor.Y < _mat.Height)
        {
            byte[] data = OpenCvHelper.GetPixelMat(_mat, _cursor.Y, _cursor.X);
            SetStatusBarCursorInfo(lblCursor, data);
        } else {
            lblCursor.Text = string.Empty;
        }
        if(picImage2.Image != null && _cursor.X < _mat2.Width && _cursor.Y < _mat2.Height)
        {
            byte[] data2 = OpenCvHelper.GetPixelMat(_mat2, _cursor.Y, _cursor.X);
            SetStatusBarCursorInfo(lblCursor2, data2);
        } else {
            lblCursor2.Text = string.Empty;
        }
        // Right drag pans by the pixel distance between the cursor and the mouse-down pixel,
        // moving both previews together in split view.
        if (e.Button == MouseButtons.Right)
        {
            Point mousePosition = GetCursorPosition(e.Location, sender);
            int offsetX = Convert.ToInt32(mousePosition.X-_mouseDownStartPoint.X);
            int offsetY = Convert.ToInt32(mousePosition.Y-_mouseDownStartPoint.Y);
            SetScrollBarValue(picImage.HorizontalScrollBar,picImage.HorizontalScrollBar.Value - offsetX);
            SetScrollBarValue(picImage.VerticalScrollBar,picImage.VerticalScrollBar.Value - offsetY);
            if (tlstiSplitView.Checked)
            {
                picImage2.HorizontalScrollBar.Value = picImage.HorizontalScrollBar.Value;
                picImage2.VerticalScrollBar.Value = picImage.VerticalScrollBar.Value;
            }
        }
        // Left drag on the Samples tab, with a sample image step in the chain, keeps the rectangle
        // valid in any drag direction: down at (50, 40) and now (20, 60) gives x 20, y 40, width
        // 30, height 20.
        if (_hasSampleImageStep && tabControl1.SelectedTab == tabSamples && (e.Button == MouseButtons.Left))
        {
            int x = Math.Min(_cursor.X, _mouseDownStartPoint.X);
            int y = Math.Min(_cursor.Y, _mouseDownStartPoint.Y);
            int width = Math.Abs(_mouseDownStartPoint.X - _cursor.X);
            int height = Math.Abs(_mouseDownStartPoint.Y - _cursor.Y);
            _sampleArea = new Rectangle(x, y, width, height);
        }
        // Both previews repaint so the ghost cross follows on the other one.
        InvalidatePicImage();
    }

    private void PicImageMouseUp(object sender, MouseEventArgs e)
    {
        // A sample is taken only on the Samples tab with an image selected and a non-empty
        // rectangle from the drag.
        if (_hasSampleImageStep && tabControl1.SelectedTab == tabSamples && lstImages.SelectedIndices.Count > 0 && _sampleArea.Width > 0 && _sampleArea.Height > 0)
        {
            // The full test image is read again through ImportGdal with no reprojection, and the
            // raster of the first feature of the first cell is cropped through ROI.
            string imgFile = _textureFilter.GetTestImage(Convert.ToInt32(lstImages.SelectedItems[0].Tag));
            ImportGdal importGdal = new ImportGdal();
            List<GridCell> cells = new List<GridCell>();
            string[] parameters = { imgFile, @"*", "NOREPROJ" };
            importGdal.Process(cells, parameters);
            IInputArray gdalRaster = ((RasterFeature)cells[0].Features[0]).GetRasterData();
            Image<Rgba, byte> sampleImage;
            if (gdalRaster is Image<Rgba, byte> rgba)
            {
                sampleImage = rgba;
                sampleImage.ROI = _sampleArea;
            } else if (gdalRaster is Image<Rgb, byte> rgb)
            {
                sampleImage = rgb.Convert<Rgba, byte>();
                sampleImage.ROI = _sampleArea;
            } else {
                // Only RGBA or RGB rasters are handled; any other type throws.
                throw new InvalidDataException($"image type {(gdalRaster).GetType()} not expected");
            }
            SampleImageStep sampleImageStep = _textureFilter.GetSampleImageStep();
            // A random temp name with a .tif extension receives the cropped area.
            string sampleFile = System.IO.Path.ChangeExtension(Path.Combine(System.IO.Path.GetTempPath(), Path.GetRandomFileName()), "tif");
            // The sample is written as a GeoTIFF with bounds from (0, 0) to (1, 1), one band per
            // channel of the crop.
            BoundingBox bbox = new BoundingBox { Min = new Vector3D(0, 0, 0), Max = new Vector3D(1, 1, 0) };
            GdalRaster gdalRaster2 = new GdalRaster(sampleImage.Split());
            gdalRaster2.SetUllr(bbox);
            gdalRaster2.SaveImage(sampleFile, "GTiff", bbox, sampleImage.NumberOfChannels);
            sampleImageStep.AddSampleImage(sampleFile);
            AddSampleImageToList(sampleFile);
            // The temp file is deleted once AddSampleImage and the thumbnail have used it.
            File.Delete(sampleFile);
            // Clearing the rectangle stops it being painted and stops a later release from adding
            // it again.
            _sampleArea = new Rectangle(0, 0, 0, 0);
            InvalidatePicImage();
            _unsavedChanges = true;
        }
    }

    private void InvalidatePicImage()
    {
        picImage.Invalidate();
        picImage2.Invalidate();
    }


    /// <summary>
    /// Ghost cursor first, then the sample rectangle, then sample points on top.
    /// </summary>
    private void PicImagePaint(object sender, PaintEventArgs e)
    {
        RenderGhostCursor(sender, e);
        RenderSampleArea(e);
        RenderSamplePoints(e);
    }

    private void RenderSampleArea(PaintEventArgs e)
    {
        if (_sampleArea.Width>0 && _sampleArea.Height>0)
        {
            // Alpha 64 keeps the image visible under the red fill.
            e.Graphics.FillRectangle(new SolidBrush(SColor.FromArgb(64,255,0,0)), _sampleArea);
        }
    }

    /// <summary>
    /// The cross appears only on the preview the mouse is not over, drawn at the image pixel
    /// coordinates in _cursor.
    /// </summary>
    private void RenderGhostCursor(object sender, PaintEventArgs e)
    {
        if (_mouseOverControl != sender)
        {
            e.Graphics.DrawLine(Pens.Cyan, _cursor.X - 5,_cursor.Y,_cursor.X + 5,_cursor.Y);
            e.Graphics.DrawLine(Pens.Cyan, _cursor.X,_cursor.Y - 5,_cursor.X,_cursor.Y + 5);
        }
    }

    /// <summary>
    /// Draws only on the Sample points tab, and only points whose group header equals the selected
    /// image's file name: selected in yellow, class 1 in green, everything else in red, as 8-unit
    /// circles centred on the point.
    /// </summary>
    private void RenderSamplePoints(PaintEventArgs e)
    {
        if (tabControl1.SelectedTab == tabSamplePoints)
        {
            Pen okPen = new Pen(SColor.FromArgb(255,0,255,0), 2);
            Pen failPen = new Pen(SColor.FromArgb(64,255,0,0), 2);
            Pen selectionPen = new Pen(Brushes.Yellow, 2);
            Brush okBrush = new SolidBrush(SColor.FromArgb(64,0,255,0));
            Brush failBrush = new SolidBrush(SColor.FromArgb(64,255,0,0));
            Brush selectionBrush = new SolidBrush(SColor.FromArgb(64,255,255,0));
            foreach (ListViewItem item in lstSamplePoints.Items)
            {
                if (lstImages.SelectedItems.Count > 0 && item.Group.Header == lstImages.SelectedItems[0].Text)
                {
                    SamplePoint point = (SamplePoint)item.Tag;
                    if (item.Selected)
                    {
                        e.Graphics.FillEllipse(selectionBrush, point.X - 4, point.Y - 4, 8, 8);
                        e.Graphics.DrawEllipse(selectionPen, point.X - 4, point.Y - 4, 8, 8);
                    } else if (point.Class==1)
                    {
                        e.Graphics.FillEllipse(okBrush, point.X - 4, point.Y - 4, 8, 8);
                        e.Graphics.DrawEllipse(okPen, point.X - 4, point.Y - 4, 8, 8);
                    } else {
                        e.Graphics.FillEllipse(failBrush, point.X - 4, point.Y - 4, 8, 8);
                        e.Graphics.DrawEllipse(failPen, point.X - 4, point.Y - 4, 8, 8);
                    }
                }
            }
        }
    }

    private void CmdRemoveSampleImageClick(object sender, EventArgs e)
    {
        SampleImageStep sampleImageStep = _textureFilter.GetSampleImageStep();
        if (sampleImageStep != null)
        {
            // The list index is used as the step's sample index, since both were filled in the
            // same order; the button is enabled only with a selection.
            int idx = lstSampleImages.SelectedIndices[0];
            sampleImageStep.RemoveSampleImage(idx);
            lstSampleImages.Items.RemoveAt(idx);
        }
    }

    private void LstSampleImagesSelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateEnabled();
    }

    /// <summary>
    /// Moves one item without wrapping at the ends. Setting Selected on another item in a
    /// single-select list drops the old one, and the selection event then reloads the preview.
    /// </summary>
    private static void CycleList(ListView list, bool forward)
    {
        if (list.Items.Count > 1 && list.SelectedIndices.Count>0)
        {
            int index = list.SelectedIndices[0];
            if (forward)
            {
                if (index<list.Items.Count-1)
                {
                    list.Items[index + 1].Selected = true;
                }
            } else {
                if (index>0)
                {
                    list.Items[index - 1].Selected = true;
                }
            }
        }
    }

    private void TextureFilterEditorKeyDown(object sender, KeyEventArgs e)
    {
        // Skipped while a property grid cell is being edited, so typing Delete or W, A, S, D in a
        // value edits the text instead of acting on the editor; KeyPreview lets the form see keys
        // first.
        if(pgdStepProperties.ActiveControl?.GetType().Name != "GridViewEdit")
        {
            // Delete removes the selected step unless it is the chain's input or output step.
            if (e.KeyCode == Keys.Delete && _selectedStep != null && !(_selectedStep is InputImage) && !(_selectedStep is OutputImage))
            {
                RemoveSelectedStep();
            } else if (e.KeyCode == Keys.W)
            {
                // W and S step through the test images; A and D step through the chain's steps.
                CycleList(lstImages, false);
            } else if (e.KeyCode == Keys.S)
            {
                CycleList(lstImages, true);
            } else if (e.KeyCode == Keys.A)
            {
                CycleSteps(false);
            } else if (e.KeyCode == Keys.D)
            {
                CycleSteps(true);
            }
        }
        // Ctrl is tracked even during property edits so fine zoom works whenever it is held.
        if (e.KeyCode == Keys.ControlKey)
        {
            _fineZoom = true;
        }
    }

    /// <summary>
    /// Wraps at both ends. With no step selected IndexOf gives -1, so forward picks step 0 and back
    /// picks the last.
    /// </summary>
    private void CycleSteps(bool forward)
    {
        IList<Step> steps = _textureFilter.GetDetectionSteps();
        int stepIndex = steps.IndexOf(_selectedStep);
        if (forward)
        {
            stepIndex++;
            if (stepIndex >= steps.Count)
            {
                stepIndex = 0;
            }
        } else {
            stepIndex--;
            if (stepIndex < 0)
            {
                stepIndex = steps.Count - 1;
            }
        }
        _selectedStep = steps[stepIndex];
        picSteps.Invalidate();
        UpdateImage();
    }

    private void PicStepsPaint(object sender, PaintEventArgs e)
    {
        if (_updateDictionaries)
        {
            // New dictionaries only when flagged; otherwise the maps from the last rebuild stay in
            // use for hit testing.
            _stepRectangles = [];
            _connectorRectangles = [];
        }
        e.Graphics.Clear(SColor.White);
        // Scale is set before translate, so the translate applies first: screen = (canvas + pan) *
        // zoom. Canvas x 100, pan 20, zoom 2 gives screen 240, and GetStepMousePosition maps 240
        // back to 240 / 2 - 20 = 100.
        e.Graphics.ScaleTransform(_stepZoom, _stepZoom);
        e.Graphics.TranslateTransform(_stepPan.X, _stepPan.Y);
        // Every box and connector is drawn before any connection, so each connector rectangle
        // exists when connections look them up.
        foreach (Step ds1 in _textureFilter.GetDetectionSteps())
        {
            RenderStepRectangle(ds1, e.Graphics);
        }
        foreach (Step ds in _textureFilter.GetDetectionSteps())
        {
            for (int i = 0; i < ds.NumberOfInputConnectors; i++)
            {
                if (ds.InputConnectors[i].ConnectedOutputConnector!=null)
                {
                    Rectangle recSource = _connectorRectangles[ds.InputConnectors[i]];
                    Rectangle recDestination = _connectorRectangles[ds.InputConnectors[i].ConnectedOutputConnector];
                    // Line from the middle of the output's right side to the middle of the input's
                    // left side.
                    RenderConnection(recDestination.X + CONNECTOR_SIZE, recDestination.Y + CONNECTOR_SIZE / 2, recSource.X, recSource.Y + CONNECTOR_SIZE / 2, e.Graphics);
                }
            }
        }
        // Rubber-band line for the connection being dragged, its direction set by
        // _newConnectionReverse.
        if (_newConnectionConnector != null)
        {
            Rectangle rec = _connectorRectangles[_newConnectionConnector];
            if (_newConnectionReverse)
            {
                RenderConnection(_mousePosition.X,_mousePosition.Y,rec.X, rec.Y + CONNECTOR_SIZE / 2, e.Graphics);
            } else {
                RenderConnection(rec.X + CONNECTOR_SIZE, rec.Y + CONNECTOR_SIZE / 2,_mousePosition.X,_mousePosition.Y, e.Graphics);
            }
        }
        // Refreshed every paint; without a sample image step, the sample thumbnails and their
        // image list are emptied.
        _hasSampleImageStep = _textureFilter.GetSampleImageStep() != null;
        if (!_hasSampleImageStep)
        {
            lstSampleImages.Items.Clear();
            lstSampleImages.LargeImageList.Images.Clear();
        }
        _hasMlStep = _textureFilter.HasMlStep();
        _updateDictionaries = false;
    }

    /// <summary>
    /// Inverse of the paint transform: screen divided by zoom minus pan.
    /// </summary>
    private Point GetStepMousePosition(int x, int y)
    {
        return new Point(Convert.ToInt32(x / _stepZoom - _stepPan.X), Convert.ToInt32(y / _stepZoom - _stepPan.Y));
    }

    /// <summary>
    /// Returns the last step whose box contains the point, in dictionary order, or null when none
    /// does.
    /// </summary>
    private Step SelectStep(MouseEventArgs e)
    {
        Step selectedStep = null;
        Point pos = GetStepMousePosition(e.X, e.Y);
        foreach (KeyValuePair<Step, Rectangle> stepRectangle in _stepRectangles)
        {
            if (stepRectangle.Value.Contains(pos.X, pos.Y))
            {
                selectedStep = stepRectangle.Key;
            }
        }
        return selectedStep;
    }

    private void PicStepsMouseDown(object sender, MouseEventArgs e)
    {
        // Only a bare Ctrl press picks the second step; Ctrl+Shift counts as a plain click.
        // Clicking empty canvas without Ctrl clears the primary selection.
        if (ModifierKeys == Keys.Control)
        {
            _selectedStep2 = SelectStep(e);
        }
        else
        {
            _selectedStep = SelectStep(e);
        }
        // Connectors stick out 5 units beyond the box, so a click on one outside it selects the
        // connector's step.
        if(_selectedStep == null && _selectedConnector != null)
        {
            _selectedStep = _selectedConnector.DetectionStep;
        }
        pgdStepProperties.SelectedObject = _selectedStep;
        // _selectedConnector comes from the last mouse move, so a press on a connector can start a
        // connection.
        SelectConnector(e);
        UpdateEnabled();
        UpdateImage();
        picSteps.Invalidate();
    }

    /// <summary>
    /// A left press on an unconnected input starts a reverse drag from it. On a connected input the
    /// link is removed at once and the drag carries its output end, so the release can attach it
    /// elsewhere. On an output a forward drag starts.
    /// </summary>
    private void SelectConnector(MouseEventArgs e)
    {
        _newConnectionConnector = null;
        if (e.Button == MouseButtons.Left && _selectedConnector != null)
        {
            if (_selectedConnector is InputConnector inCon)
            {
                if (inCon.ConnectedOutputConnector == null)
                {
                    _newConnectionReverse = true;
                    _newConnectionConnector = inCon;
                }
                else
                {
                    _newConnectionConnector = inCon.ConnectedOutputConnector;
                    _newConnectionReverse = false;
                    inCon.ConnectedOutputConnector = null;
                }
            } else if (_selectedConnector is OutputConnector)
            {
                _newConnectionConnector = _selectedConnector;
                _newConnectionReverse = false;
            }
        }
    }

    /// <summary>
    /// Hit tests _mousePosition against the connector rectangles; it stays null until the first
    /// paint has built them.
    /// </summary>
    private void SelectConnector()
    {
        _selectedConnector = null;
        if (_connectorRectangles != null)
        {
            foreach (KeyValuePair<Connector, Rectangle> connectorRectangle in _connectorRectangles)
            {
                if (connectorRectangle.Value.Contains(_mousePosition.X, _mousePosition.Y))
                {
                    _selectedConnector = connectorRectangle.Key;
                }
            }
        }
    }

    /// <summary>
    /// Shows the hovered connector's Description; the tooltip is switched off elsewhere.
    /// </summary>
    private void ShowTooltip()
    {
        if (_selectedConnector != null)
        {
            _toolTip.SetToolTip(picSteps, _selectedConnector.Description);
            _toolTip.Active = true;
        } else {
            _toolTip.Active = false;
        }
    }

    /// <summary>
    /// A left drag moves the selected step when not over a connector and no connection is pending,
    /// and otherwise pans unless a connection is pending. The canvas repaints on every move so the
    /// rubber-band line follows the mouse.
    /// </summary>
    private void PicStepsMouseMove(object sender, MouseEventArgs e)
    {
        _mousePosition = GetStepMousePosition(e.X, e.Y);
        SelectConnector();
        ShowTooltip();
        if (e.Button == MouseButtons.Left)
        {
            if(_selectedConnector == null && _newConnectionConnector == null && _selectedStep!=null)
            {
                if (_mouseMoveOffset == Point.Empty)
                {
                    // First move stores the grab offset: step at (100, 50), mouse at (130, 80)
                    // gives (-30, -30), so moving the mouse to (200, 120) puts the step at (170,
                    // 90).
                    _mouseMoveOffset = new(_selectedStep.Position.X-_mousePosition.X,_selectedStep.Position.Y-_mousePosition.Y);
                }
                _selectedStep.Position = new Point(_mousePosition.X+_mouseMoveOffset.X,_mousePosition.Y+_mouseMoveOffset.Y);
                _updateDictionaries = true;
                UpdateStepsPictureSize();
            } else if(_newConnectionConnector == null)
            {
                if (_mouseMoveOffset == Point.Empty)
                {
                    _mouseMoveOffset = new(e.X,e.Y);
                    _panOffset = new(_stepPan.X, _stepPan.Y);
                }
                // Screen distance is divided by zoom before being added to the starting pan: a
                // 100-pixel drag at zoom 2 moves the pan 50 canvas units.
                int xMouseZoom = Convert.ToInt32(((e.X - _mouseMoveOffset.X)/_stepZoom)); 
                int yMouseZoom = Convert.ToInt32(((e.Y - _mouseMoveOffset.Y)/_stepZoom));
                _stepPan = new (_panOffset.X + xMouseZoom, _panOffset.Y + yMouseZoom);
            }
        }
        picSteps.Invalidate();
    }

    /// <summary>
    /// The canvas is at least the panel's size and reaches 100 units past the farthest step origin:
    /// a step at x 900 in a 989-wide panel gives max(989, 1000) = 1000.
    /// </summary>
    private void UpdateStepsPictureSize()
    {
        int maxPositionX = 0;
        int maxPositionY = 0;
        foreach (Step step in _textureFilter.GetDetectionSteps())
        {
            maxPositionX = Math.Max(maxPositionX, step.Position.X);
            maxPositionY = Math.Max(maxPositionY, step.Position.Y);
        }
        picSteps.Width = Math.Max(splitSteps.Panel2.Width, maxPositionX+100);
        picSteps.Height = Math.Max(splitSteps.Panel2.Height, maxPositionY+100);
    }

    private void PicStepsMouseUp(object sender, MouseEventArgs e)
    {
        // Completes only on a connector other than the start and of the opposite kind: an output
        // for a reverse drag, an input for a forward one. Linking an input that already has a
        // connection replaces it.
        if (_newConnectionConnector != null && _selectedConnector != null && _newConnectionConnector!=_selectedConnector
            && (_newConnectionReverse ? _selectedConnector is OutputConnector : _selectedConnector is InputConnector))
        {
            if (_newConnectionReverse)
            {
                ((InputConnector)_newConnectionConnector).ConnectedOutputConnector = _selectedConnector as OutputConnector;
                ((InputConnector)_newConnectionConnector)!.ConnectedOutputConnector!.DetectionStep = ((OutputConnector)_selectedConnector)!.DetectionStep;
                // The change event goes to the step that owns the input, then the preview is
                // recomputed.
                _newConnectionConnector.DetectionStep.RaiseStepChangedEvent(StepChangeType.Connector);
                _unsavedChanges = true;
            } else {
                ((InputConnector)_selectedConnector).ConnectedOutputConnector = _newConnectionConnector as OutputConnector;
                ((InputConnector)_selectedConnector).ConnectedOutputConnector!.DetectionStep = ((OutputConnector)_newConnectionConnector)!.DetectionStep;
                _selectedConnector.DetectionStep.RaiseStepChangedEvent(StepChangeType.Connector);
                _unsavedChanges = true;
            }
            UpdateImage();
        }
        // Every release ends the pending connection and the move or pan drag, even when nothing
        // was linked.
        _newConnectionConnector = null;
        _mouseMoveOffset = Point.Empty;
    }

    /// <summary>
    /// Scans the DataModel assembly for concrete Step types, builds each with its first public
    /// constructor and no arguments, and keeps the first whose StepName matches the clicked text.
    /// </summary>
    private void MnuStepsItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
        Assembly dm = Assembly.Load(new AssemblyName("EvviRex.scenProc.DataModel"));
        Type baseClass = typeof(Step);
        foreach (Type dmType in dm.GetTypes())
        {
            if (baseClass.IsAssignableFrom(dmType) && dmType!=baseClass && !dmType.IsAbstract)
            {
                ConstructorInfo[] constructors = dmType.GetConstructors();
                if (constructors.Length != 0)
                {
                    object[] parameters = Array.Empty<object>();
                    Step step = (Step)constructors[0].Invoke(parameters);
                    if (step.StepName() == e.ClickedItem.Text)
                    {
                        // Centres the 80x90 box on the last canvas mouse position, half of each
                        // dimension being 40 and 45.
                        step.Position = new Point(_mousePosition.X-40, _mousePosition.Y-45);
                        if (step is MlStep && _textureFilter.HasMlStep())
                        {
                            // A new ML step starts with the first existing ML step's samples, so
                            // every ML step keeps the same points.
                            _textureFilter.GetMlSteps()[0].CopySamplesTo((MlStep)step);
                        }
                        _textureFilter.AddDetectionStep(step);
                        _updateDictionaries = true;
                        UpdateStepsPictureSize();
                        picSteps.Invalidate();
                        _unsavedChanges = true;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lists every concrete step type except input, output and deprecated ones. Blend mask, water
    /// mask and night output steps appear only when the chain has none of that type yet. StepName
    /// must be unique across listed types, since Dictionary.Add rejects a repeated key and the
    /// click handler matches on this name.
    /// </summary>
    private void mnuSteps_Opening(object sender, CancelEventArgs e)
    {
        Assembly dm = Assembly.Load(new AssemblyName("EvviRex.scenProc.DataModel"));
        Type baseClass = typeof(Step);
        Dictionary<string,Image> typesDictionary = [];
        foreach (Type dmType in dm.GetTypes())
        {
            if (baseClass.IsAssignableFrom(dmType) && dmType!=baseClass && !dmType.IsAbstract)
            {
                ConstructorInfo[] constructors = dmType.GetConstructors();
                if (constructors.Length != 0)
                {
                    object[] parameters = Array.Empty<object>();
                    Step step = (Step)constructors[0].Invoke(parameters);
                    if (!(step is InputImage) && !(step is OutputImage) && !step.Deprecated())
                    {
                        if ((step as OutputBlendmask != null) || (step as OutputWatermask != null) || (step as OutputNight != null))
                        {
                            if (!_textureFilter.ContainsStepType(step))
                            {
                                typesDictionary.Add(step.StepName(), step.Icon());
                            }
                        } else
                        {
                            typesDictionary.Add(step.StepName(), step.Icon());
                        }
                    }
                }
            }
        }
        mnuSteps.Items.Clear();
        var typesList = typesDictionary.Keys.ToList();
        // Menu items are sorted by name.
        typesList.Sort();
        foreach (string name in typesList)
        {
            mnuSteps.Items.Add(name, typesDictionary[name]);
        }
    }

    /// <summary>
    /// Each file goes to the chain, then to the list, and the grid cell is rebuilt so the next
    /// render sees the new vectors.
    /// </summary>
    private void AddVectorFile()
    {
        using OpenFileDialog fileDialog = new OpenFileDialog();
        fileDialog.Multiselect = true;
        if (fileDialog.ShowDialog() == DialogResult.OK)
        {
            foreach (string vecFile in fileDialog.FileNames)
            {
                _textureFilter.AddVectorData(vecFile);
                AddVectorToList(vecFile);
            }
            UpdateEnabled();
            ReadGridCell();
        }
    }

    private void AddVectorString()
    {
        string vecString = Microsoft.VisualBasic.Interaction.InputBox(@"Enter vector string", @"Enter vector string");
        // InputBox returns an empty string on Cancel, so cancelling or entering nothing adds no
        // vector.
        if (vecString != string.Empty)
        {
            _textureFilter.AddVectorData(vecString);
            AddVectorToList(vecString,false);
            UpdateEnabled();
            ReadGridCell();
        }
    }

    private void cmdAddVector_Click(object sender, EventArgs e)
    {
        AddVectorFile();
    }

    private void cmdRemoveVector_Click(object sender, EventArgs e)
    {
        // List index equals the chain's vector index because both are appended in the same order;
        // the button is enabled only with a selection.
        int idx = lstVectors.SelectedIndices[0];
        lstVectors.Items.RemoveAt(idx);
        _textureFilter.RemoveVectorData(idx);
        UpdateEnabled();
        ReadGridCell();
    }

    private void lstVectors_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateEnabled();
    }

    private void addVectorStringToolStripMenuItem_Click(object sender, EventArgs e)
    {
        AddVectorString();
    }

    private void cmdNew_Click(object sender, EventArgs e)
    {
        if (!CheckUnsavedChanges())
        {
            return;
        }
        InitNewFilter();
    }

    /// <summary>
    /// True when nothing is unsaved or the user answers Yes to continue.
    /// </summary>
    private bool CheckUnsavedChanges()
    {
        return !_unsavedChanges || !(
            MessageBox.Show(@"There are unsaved changes, do you want to continue?", @"Unsaved changes",
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No);
    }

    private void cmdOpen_DropDownOpening(object sender, EventArgs e)
    {
        // Rebuilt each time the drop-down opens, one item per recent path.
        cmdOpen.DropDownItems.Clear();
        foreach (string file in LastOpenedFiles.GetRecentlyUsedFiles(scenProcSettings.Default.TfeRecentFiles))
        {
            cmdOpen.DropDownItems.Add(file, null, OpenRecentFile_Click);
        }
    }

    private void OpenRecentFile_Click(object sender, EventArgs e)
    {
        if (CheckUnsavedChanges())
        {
            // ToolStripItem.ToString returns the item's Text, which holds the full path.
            LoadTextureFilterConfiguration(sender.ToString());
        }
    }

    private void cmdRemoveAllImages_Click(object sender, EventArgs e)
    {
        lstImages.Items.Clear();
        // Clears the list and every test image in the chain.
        _textureFilter.RemoveTestImages();
        UpdateEnabled();
    }

    private void cmdRemoveAllSamples_Click(object sender, EventArgs e)
    {
        SampleImageStep sampleImageStep = _textureFilter.GetSampleImageStep();
        if (sampleImageStep != null)
        {
            // The step and the thumbnail list are cleared together, so their indices stay aligned.
            sampleImageStep.RemoveAllSampleImages();
            lstSampleImages.Items.Clear();
        }
    }

    private void picImage_MouseClick(object sender, MouseEventArgs e)
    {
        // On the Sample points tab, with an image selected and an ML step present, a left click
        // adds a class 1 point and Ctrl+click a class 0 point, in image pixels.
        if (e.Button == MouseButtons.Left && lstImages.SelectedItems.Count > 0 && _hasMlStep && tabControl1.SelectedTab == tabSamplePoints)
        {
            int points = 1;
            if (ModifierKeys == Keys.Control)
            {
                points = 0;
            }
            Point point = GetCursorPosition(e.Location, sender);
            AddPointToSampleList(new SamplePoint(point.X, point.Y, points), lstImages.SelectedItems[0].Text);
            // The point is keyed by image file name and goes to every ML step; the canvas repaints
            // because ML step boxes may now be shown differently.
            foreach (MlStep mlStep in _textureFilter.GetMlSteps())
            {
                mlStep.AddSamplePoint(lstImages.SelectedItems[0].Text, point, points);
            }
            picSteps.Invalidate();
        }
    }

    /// <summary>
    /// Returns the group whose header matches, creating it on first use, so each image name gets
    /// one group.
    /// </summary>
    private ListViewGroup FindGround(string groupName)
    {
        foreach (ListViewGroup group in lstSamplePoints.Groups)
        {
            if (group.Header == groupName)
            {
                return group;
            }
        }
        ListViewGroup newGroup = new ListViewGroup { Header = groupName };
        lstSamplePoints.Groups.Add(newGroup);
        return newGroup;
    }

    /// <summary>
    /// Tag holds the SamplePoint for drawing and removal; dark green marks class 1, dark red
    /// anything else.
    /// </summary>
    private void AddPointToSampleList(SamplePoint point, string group)
    {
        ListViewItem item = new ListViewItem
        {
            Text = point.ToString(), 
            Tag = point,
            Group = FindGround(group),
            ForeColor = point.Class==1? SColor.DarkGreen : SColor.DarkRed
        };
        lstSamplePoints.Items.Add(item);
        InvalidatePicImage();
    }

    private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The overlays depend on the active tab, so both previews repaint.
        InvalidatePicImage();
    }

    private void lstSamplePoints_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateEnabled();
        InvalidatePicImage();
    }

    private void tlstiRemoveSamplePoint_Click(object sender, EventArgs e)
    {
        // Goes backwards so removing items doesn't shift the selected items still to visit.
        for (int i = lstSamplePoints.SelectedItems.Count-1; i >=0; i--)
        {
            ListViewItem item = lstSamplePoints.SelectedItems[i];
            SamplePoint point = (SamplePoint)item.Tag;
            foreach (MlStep mlStep in _textureFilter.GetMlSteps())
            {
                // Each ML step holds its own copy of the point, so it is found by value.
                SamplePoint? own = mlStep.Samples[item.Group.Header].Find(p => p.X == point.X && p.Y == point.Y && p.Class == point.Class);
                if (own != null)
                    mlStep.RemoveSamplePoint(item.Group.Header, own);
            }
            lstSamplePoints.Items.Remove(item);
        }
        InvalidatePicImage();
        UpdateEnabled();
    }

    /// <summary>
    /// Empties the sample points of every ML step and the list.
    /// </summary>
    private void tlstiRemoveAllSamplePoints_Click(object sender, EventArgs e)
    {
        foreach (MlStep mlStep in _textureFilter.GetMlSteps())
        {
            mlStep.RemoveAllSamplePoints();
            lstSamplePoints.Items.Clear();
            InvalidatePicImage();
        }
    }

    /// <summary>
    /// Removes the selected image's points from each ML step and from the list;
    /// tlstiRemoveImage_Click also calls it, before the image is removed.
    /// </summary>
    private void tlstiRemoveAllSamplePointsImage_Click(object sender, EventArgs e)
    {
        foreach (MlStep mlStep in _textureFilter.GetMlSteps())
        {
            string imageFile = lstImages.SelectedItems[0].Text;
            mlStep.RemoveAllSamplePointsImage(imageFile);
            foreach (ListViewItem item in lstSamplePoints.Items)
            {
                if (item.Group.Header == imageFile)
                {
                    lstSamplePoints.Items.Remove(item);
                }
            }
            InvalidatePicImage();
        }
    }

    /// <summary>
    /// When the connector under the mouse is one of the selected step's outputs, that output
    /// becomes the visualised one and both the preview and the canvas refresh.
    /// </summary>
    private void picSteps_MouseDoubleClick(object sender, MouseEventArgs e)
    {
        if (_selectedStep != null)
        {
            for (int i = 0; i < _selectedStep.OutputConnectors.Length; i++)
            {
                if (_selectedStep.OutputConnectors[i] == _selectedConnector)
                {
                    _selectedStep.VisualizeOutputConnector = i;
                    UpdateImage();
                    picSteps.Invalidate();
                    break;
                }
            }
        }
    }

    private void TextureFilterEditor_Load(object sender, EventArgs e)
    {
        RestoreSplitPositions();
    }

    private void tlstiSplitView_Click(object sender, EventArgs e)
    {
        // Checked is flipped by hand; the panel follows it, then the views re-render and zoom is
        // reapplied so both previews share one scale.
        tlstiSplitView.Checked = !tlstiSplitView.Checked;
        splitPreview.Panel2Collapsed = !tlstiSplitView.Checked;
        UpdateImage();
        SetZoom();
    }

    private void SplitPreviewOnResize(object sender, EventArgs e)
    {
        // Keeps the splitter in the middle and re-renders on every resize.
        splitPreview.SplitterDistance = splitPreview.Width / 2;
        UpdateImage();
    }

    private void toolStripSplitButton2_ButtonClick(object sender, EventArgs e)
    {
        // toolStripSplitButton2 zooms out and toolStripSplitButton1 zooms in.
        UpdatePreviewZoom(false);
    }

    private void toolStripSplitButton1_ButtonClick(object sender, EventArgs e)
    {
        UpdatePreviewZoom(true);
    }

    /// <summary>
    /// The range check comes before scaling: from 1 by twos it goes 2, 4, 8 and stops, while with
    /// Ctrl 7.5 becomes 8.25. The label shows 0.5 as "50%".
    /// </summary>
    private void UpdatePreviewZoom(bool zoomIn)
    {
        double factor = _fineZoom ? 1.1 : 2.0;
        if (zoomIn)
        {
            if (_previewZoom < 8.0)
            {
                _previewZoom *= factor;
            }
        } else {
            if (_previewZoom > 0.125)
            {
                _previewZoom /= factor;
            }
        }
        stiZoom.Text = $@"{(_previewZoom *100):F0}%";
        SetZoom();
    }

    /// <summary>
    /// Both previews get the same scale, centred on the middle of their visible area in scroll
    /// units.
    /// </summary>
    private void SetZoom()
    {
        picImage.SetZoomScale(_previewZoom, new Point(picImage.HorizontalScrollBar.Value + picImage.Width / 2, picImage.VerticalScrollBar.Value + picImage.Height / 2));
        picImage2.SetZoomScale(_previewZoom, new Point(picImage2.HorizontalScrollBar.Value + picImage2.Width / 2, picImage2.VerticalScrollBar.Value + picImage2.Height / 2));
    }

    private void cmdStepZoomReset_ButtonClick(object sender, EventArgs e)
    {
        ResetStepPanZoom();
    }

    private void cmdStepZoomOut_ButtonClick(object sender, EventArgs e)
    {
        // Going down by 0.1 from 0.2 gives 0.1, and 0.1 is not above 0.15, so the buttons stop
        // there.
        if (_stepZoom > 0.15f)
        {
            UpdateStepZoom(-0.1f);
        }
    }

    private void cmdStepZoomIn_ButtonClick(object sender, EventArgs e)
    {
        UpdateStepZoom(0.1f);
    }

    private void cmdTrainMl_Click(object sender, EventArgs e)
    {
        // Every ML step is marked for retraining and the canvas invalidated before any training
        // starts.
        foreach (MlStep mlStep in _textureFilter.GetMlSteps())
        {
            mlStep.RequiresReTraining = true;
        }
        picSteps.Invalidate();
        foreach (MlStep mlStep in _textureFilter.GetMlSteps())
        {
            // Each step trains on the current grid cell, then the canvas and preview refresh.
            mlStep.Train(_cell);
            picSteps.Invalidate();
            UpdateImage();
        }
    }

    private void TextureFilterEditor_KeyUp(object sender, KeyEventArgs e)
    {
        // Releasing Ctrl returns preview zoom to steps of 2.0.
        if (e.KeyCode == Keys.ControlKey)
        {
            _fineZoom = false;
        }
    }
    #endregion
}
