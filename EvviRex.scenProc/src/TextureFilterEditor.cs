/*
 * Lets a user load test images, choose a histogram or NDVI texture filter, tune it in the property
 * grid, train a histogram filter by clicking pixels, run the filter over every loaded image and
 * view the source, detection or merged result. The lists texs, trees and merges are kept
 * index-parallel with the items of lstImages, and UpdateImage picks one of them by currentViewMode
 * and the selected index. Detect fills trees by applying the filter to each image in order, then
 * MergeResults builds merges from texs and trees. The filter's TestImages holds the image paths,
 * so saving a filter stores its images and opening one reloads them. Window placement is kept in
 * scenProcSettings, loaded on construction and saved on closing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EvviRex.TextureObject;
using EvviRex.TextureLoader;
using EvviRex.Utils;
using EvviRex.Autogen;

namespace EvviRex.scenProc
{
    public partial class TextureFilterEditor : Form
    {
        /// <summary>
        /// The view combo is bound to Enum.GetValues of this enum, so each combo index equals the
        /// enum value; Detect relies on index 2 meaning Merge.
        /// </summary>
        private enum ViewMode
        {
            Image = 0,
            Detection = 1,
            Merge = 2
        }
        /// <summary>
        /// Loaded source images, in the same order as the names in lstImages.
        /// </summary>
        private List<TextureImage> texs;
        /// <summary>
        /// Detection output, one per source image after Detect; it can be shorter than texs when
        /// images were added since the last run.
        /// </summary>
        private List<TextureImage> trees;
        /// <summary>
        /// Images built by MergeResults, indexed like texs and trees.
        /// </summary>
        private List<TextureImage> merges;
        /// <summary>
        /// The filter being edited; it is replaced whenever the filter type changes or a file is
        /// opened, and pgdFilter shows whichever instance is current.
        /// </summary>
        private TextureFilter textureFilter;
        /// <summary>
        /// Starts as Image (value 0) and changes only through the view combo handler.
        /// </summary>
        private ViewMode currentViewMode;
        private SplitContainer splitImage;
        private PictureBox pictureBox1;
        private StatusStrip statusStrip1;
        private ToolStrip toolStrip1;
        private ToolStripButton tlstiOpen;
        private ToolStripButton tlstiSave;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripComboBox tlstiViewMode;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton tlstiAddImage;
        private ToolStripButton tlstiRemoveImage;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton tlstiDetect;
        private SplitContainer splitImageList;
        private SplitContainer splitProperties;
        private ListBox lstImages;
        private PropertyGrid pgdFilter;
        private ComboBox cmbFilterType;
        private SplitContainer splitStatistics;
        private PictureBox picAvgB;
        private PictureBox picAvgG;
        private PictureBox picAvgR;
        private PictureBox picAvgA;
        private ToolStripButton tlstiStretch;
        private ToolStripProgressBar tlstiProgress;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label lblAvgA;
        private Label lblAvgB;
        private Label lblAvgG;
        private Label lblAvgR;
        private Label label1;
        private Label lblStdA;
        private Label lblStdB;
        private Label lblStdG;
        private Label lblStdR;
        private Label label10;
        private Label lblNDVI;
        private Label label9;
        private Label lblPos;
        private Label label7;

        /// <summary>
        /// A filter must exist before the filter type is set, because setting SelectedIndex to 1
        /// fires cmbFilterType_SelectedIndexChanged, which reads textureFilter.TestImages and
        /// replaces the HistogramFilter with a new NDVIFilter.
        /// </summary>
        public TextureFilterEditor()
        {
            InitializeComponent();
            LoadFormPosition();
            
            this.textureFilter = new HistogramFilter();
            this.texs = new List<TextureImage>();
            this.trees = new List<TextureImage>();
            this.merges = new List<TextureImage>();

            this.tlstiViewMode.ComboBox.DataSource = Enum.GetValues(typeof(ViewMode));
            this.tlstiViewMode.ComboBox.SelectedIndex = 0;

            this.cmbFilterType.Items.Add("Historgram Filter");
            this.cmbFilterType.Items.Add("NDVI Filter");
            this.cmbFilterType.SelectedIndex = 1;

            // No images are loaded yet, so Remove and Detect come up disabled.
            this.UpdateEnabled(false);
        }

        /// <summary>
        /// The location is saved in every window state, but the size only in the Normal state, so
        /// closing while maximized keeps the last restored size.
        /// </summary>
        private void SaveFormPosition()
        {
            scenProcSettings settings = new scenProcSettings();
            settings.TextureFilterEditorLocation = this.Location;
            if (this.WindowState == FormWindowState.Normal)
            {
                settings.TextureFilterEditorSize = this.Size;
            }
            settings.TextureFilterEditorMaximized = (this.WindowState == FormWindowState.Maximized);
            settings.Save();
        }

        /// <summary>
        /// The saved location is applied only if the saved rectangle shows on some screen,
        /// otherwise the form keeps its current location; the size and the maximized flag are
        /// always applied. The designer sets StartPosition to Manual, so Location is honoured.
        /// </summary>
        private void LoadFormPosition()
        {
            scenProcSettings settings = new scenProcSettings();
            if (MultiMonitor.IsVisibleOnAnyScreen(new Rectangle(settings.TextureFilterEditorLocation, settings.TextureFilterEditorSize)))
            {
                this.Location = settings.TextureFilterEditorLocation;
            }
            this.Size = settings.TextureFilterEditorSize;
            if (settings.TextureFilterEditorMaximized)
            {
                this.WindowState = FormWindowState.Maximized;
            }
        }

        /// <summary>
        /// Shows statistics for the sample window under the cursor of the selected image; it
        /// assumes lstImages has a valid selection whenever texs is not empty.
        /// </summary>
        private void pictureBox1_MouseMove(object sender, MouseEventArgs e)
        {
            if (texs.Count > 0)
            {
                TextureImage image = texs[lstImages.SelectedIndex];
                Point p = e.Location;
                // In stretch mode the mouse position is scaled to image pixels: an image 1024 wide
                // shown in a box 512 wide gives ratioX 2, so mouse x 100 becomes pixel 200.
                if (pictureBox1.SizeMode == PictureBoxSizeMode.StretchImage && pictureBox1.Image != null)
                {
                    float ratioX = (float)pictureBox1.Image.Width / (float)pictureBox1.Width;
                    float ratioY = (float)pictureBox1.Image.Height / (float)pictureBox1.Height;
                    p.X = Convert.ToInt32(p.X * ratioX);
                    p.Y = Convert.ToInt32(p.Y * ratioY);
                }
                // Pixel rows are counted from the bottom of the image, so the screen row is
                // flipped; for an image 512 high, a mouse y of 12 becomes row 499.
                p.Y = image.Size.Height - 1 - p.Y;

                // GetStatistics takes the row first, then the column, over a window sized by the
                // filter's SampleSize.
                HistogramStats stats = image.GetStatistics(p.Y, p.X, textureFilter.SampleSize);
                // The "000" format pads to three digits, so an average of 7 shows as 007.
                lblAvgR.Text = stats.Average_R.ToString("000");
                lblStdR.Text = stats.StandardDeviation_R.ToString("000");
                lblAvgG.Text = stats.Average_G.ToString("000");
                lblStdG.Text = stats.StandardDeviation_G.ToString("000");
                lblAvgB.Text = stats.Average_B.ToString("000");
                lblStdB.Text = stats.StandardDeviation_B.ToString("000");
                lblAvgA.Text = stats.Average_A.ToString("000");
                lblStdA.Text = stats.StandardDeviation_A.ToString("000");
                // The NDVI readout uses the single pixel under the cursor and the band choices set
                // on the NDVI filter, shown with two decimals.
                if (textureFilter is NDVIFilter)
                {
                    NDVIFilter ndviFilter = textureFilter as NDVIFilter;
                    Pixel pixel = image.GetPixel(p.Y, p.X);
                    lblNDVI.Text = "ndvi: " + pixel.GetNDVI(ndviFilter.RedBand, ndviFilter.NirBand).ToString("0.00");
                }
                else
                {
                    lblNDVI.Text = "ndvi: n/a";
                }
                // The reported y is the flipped row, not the screen y.
                lblPos.Text = string.Format("x: {0} y: {1}", p.X, p.Y);

                // Histogram bars are drawn only for a histogram filter; with an NDVI filter the
                // bar boxes are not repainted here.
                if (textureFilter is HistogramFilter)
                {
                    HistogramFilter filter = textureFilter as HistogramFilter;
                    filter.PaintToPictureBox(picAvgR.CreateGraphics(), stats, HistogramComponent.Red);
                    filter.PaintToPictureBox(picAvgG.CreateGraphics(), stats, HistogramComponent.Green);
                    filter.PaintToPictureBox(picAvgB.CreateGraphics(), stats, HistogramComponent.Blue);
                    filter.PaintToPictureBox(picAvgA.CreateGraphics(), stats, HistogramComponent.Alpha);
                }
            }
        }

        /// <summary>
        /// Needs trees to hold one entry per image in texs, which Detect ensures just before
        /// calling it. The first coordinate is the row, matching GetPixel(row, column) use
        /// elsewhere, so x runs over the height.
        /// </summary>
        private void MergeResults()
        {
            merges.Clear();
            for (int i = 0; i < texs.Count; i++)
            {
                TextureImage image = texs[i];
                TextureImage tree = trees[i];
                TextureImage result = new TextureImage(image.Size.Width, image.Size.Height);
                merges.Add(result);
                for (int x = 0; x < result.Size.Height; x++)
                {
                    for (int y = 0; y < result.Size.Width; y++)
                    {
                        Pixel p1 = image.GetPixel(x, y);
                        Pixel p2 = tree.GetPixel(x, y);
                        // Pixels with zero red in the detection image are copied unchanged;
                        // elsewhere red is averaged with the detection's red, for example (100 +
                        // 255) / 2 = 177 after integer division, while green, blue and alpha stay
                        // from the source.
                        if (p2.r == 0)
                        {
                            result.SetPixel(x, y, p1.r, p1.g, p1.b, p1.a);
                        }
                        else
                        {
                            result.SetPixel(x, y, (byte)((p1.r + p2.r) / 2), p1.g, p1.b, p1.a);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Trains a histogram filter: a left click adds the statistics of the sample window under
        /// the cursor as allowed values, a right click as disallowed values; other buttons and NDVI
        /// filters do nothing. The coordinate mapping is the same as in the mouse move handler.
        /// </summary>
        private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
        {
            if (textureFilter is HistogramFilter)
            {
                HistogramFilter filter = textureFilter as HistogramFilter;
                if (texs.Count > 0)
                {
                    TextureImage image = texs[lstImages.SelectedIndex];
                    Point p = e.Location;
                    if (pictureBox1.SizeMode == PictureBoxSizeMode.StretchImage && pictureBox1.Image != null)
                    {
                        float ratioX = (float)pictureBox1.Image.Width / (float)pictureBox1.Width;
                        float ratioY = (float)pictureBox1.Image.Height / (float)pictureBox1.Height;
                        p.X = Convert.ToInt32(p.X * ratioX);
                        p.Y = Convert.ToInt32(p.Y * ratioY);
                    }
                    p.Y = image.Size.Height - 1 - p.Y;
                    HistogramStats stats = image.GetStatistics(p.Y, p.X, textureFilter.SampleSize);
                    if (e.Button == MouseButtons.Left)
                    {
                        filter.AddAllowedValues(stats);
                    }
                    else if (e.Button == MouseButtons.Right)
                    {
                        filter.AddDisallowedValues(stats);
                    }
                }
            }
        }

        /// <summary>
        /// Only adds the image to texs and lstImages; callers decide whether its path also goes
        /// into TestImages.
        /// </summary>
        private void LoadImage(string path)
        {
            AllTextureLoader il = new AllTextureLoader();
            TextureImage image = il.Read(path);
            texs.Add(image);
            lstImages.Items.Add(Path.GetFileNameWithoutExtension(path));
            
            // The view switches to Image before the new item is selected, and selecting it fires
            // lstImages_SelectedIndexChanged, which shows the new image.
            tlstiViewMode.SelectedIndex = 0;
            lstImages.SelectedIndex = lstImages.Items.Count - 1;
        }

        /// <summary>
        /// Each branch checks the list length because trees and merges can be shorter than texs;
        /// when the index is out of range the picture box keeps whatever it showed before.
        /// </summary>
        private void UpdateImage()
        {
            if (lstImages.SelectedIndex != -1)
            {
                if (currentViewMode == ViewMode.Image)
                {
                    if (texs.Count > lstImages.SelectedIndex)
                    {
                        pictureBox1.Image = texs[lstImages.SelectedIndex].RGBChannels.Image;
                    }
                }
                else if (currentViewMode == ViewMode.Merge)
                {
                    if (merges.Count > lstImages.SelectedIndex)
                    {
                        pictureBox1.Image = merges[lstImages.SelectedIndex].Image;
                    }
                }
                else if (currentViewMode == ViewMode.Detection)
                {
                    if (trees.Count > lstImages.SelectedIndex)
                    {
                        pictureBox1.Image = trees[lstImages.SelectedIndex].Image;
                    }
                }
            }
            else
            {
                pictureBox1.Image = null;
            }
        }


        /// <summary>
        /// The filter type combo is set before textureFilter is assigned: if the index changes, its
        /// handler builds a fresh filter, which the loaded filter then overwrites. Reversing the
        /// two steps would discard the loaded filter.
        /// </summary>
        private void tlstiOpen_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "Texture Filter Configuration (*.tfc)|*.tfc";
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    TextureFilter newFilter = TextureFilter.Load(dlg.FileName);
                    if (newFilter is HistogramFilter)
                    {
                        cmbFilterType.SelectedIndex = 0;
                    }
                    else
                    {
                        cmbFilterType.SelectedIndex = 1;
                    }
                    textureFilter = newFilter;
                    pgdFilter.SelectedObject = textureFilter;
                    lstImages.Items.Clear();
                    texs.Clear();
                    trees.Clear();
                    merges.Clear();
                    // Paths whose files no longer exist are skipped but stay in TestImages, so
                    // they are saved again with the filter.
                    foreach (string path in textureFilter.TestImages)
                    {
                        if (File.Exists(path))
                        {
                            LoadImage(path);
                        }
                    }
                    UpdateEnabled(false);
                }
            }
        }

        private void tlstiSave_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "Texture Filter Configuration (*.tfc)|*.tfc";
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // Writes the current filter, including its TestImages list.
                    textureFilter.Save(dlg.FileName);
                }
            }
        }

        /// <summary>
        /// Runs the filter on the UI thread; the toolbar buttons are disabled for the run and
        /// DoEvents keeps the progress bar painting, with the maximum set to the image count so the
        /// bar is full after the last image.
        /// </summary>
        private void tlstiDetect_Click(object sender, EventArgs e)
        {
            tlstiProgress.Value = 0;

            UpdateEnabled(true);
            trees.Clear();
            int n = 0;
            int cnt = texs.Count;
            tlstiProgress.Maximum = cnt;
            foreach (TextureImage image in texs)
            {
                Application.DoEvents();
                n++;
                tlstiProgress.Value = n;

                trees.Add(textureFilter.AppyToImage(image));
            }
            MergeResults();
            // Selecting index 2 switches to Merge through the view combo handler, so the merged
            // result for the selected image is shown.
            tlstiViewMode.SelectedIndex = 2;
            UpdateImage();
            UpdateEnabled(false);
        }

        private void tlstiAddImage_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    LoadImage(dlg.FileName);
                    // The path is added to TestImages so that a saved filter can reload this
                    // image.
                    textureFilter.TestImages.Add(dlg.FileName);
                    this.UpdateEnabled(false);
                }
            }
        }

        /// <summary>
        /// Needs a selected item; UpdateEnabled keeps this button disabled when nothing is
        /// selected.
        /// </summary>
        private void tlstiRemoveImage_Click(object sender, EventArgs e)
        {
            int index = lstImages.SelectedIndex;
            string name = lstImages.Items[index].ToString();
            texs.RemoveAt(index);
            lstImages.Items.RemoveAt(index);
            string removedPath = null;
            // Matches TestImages paths by file name without extension, the same text LoadImage put
            // in lstImages, and removes only the first match.
            foreach (string path in textureFilter.TestImages)
            {
                if (Path.GetFileNameWithoutExtension(path) == name)
                {
                    removedPath = path;
                    break;
                }
            }
            if (removedPath != null)
            {
                textureFilter.TestImages.Remove(removedPath);
            }
            // trees and merges lose the entry only if they have one at this index, which keeps all
            // lists index-parallel.
            if (trees.Count > index)
            {
                trees.RemoveAt(index);
            }
            if (merges.Count > index)
            {
                merges.RemoveAt(index);
            }
            if (texs.Count > 0)
            {
                lstImages.SelectedIndex = 0;
            }
            else
            {
                pictureBox1.Image = null;
            }
            UpdateEnabled(false);
        }

        private void tlstiViewMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected item is a ViewMode value because the combo is bound to the enum values.
            currentViewMode = (ViewMode)tlstiViewMode.ComboBox.SelectedItem;
            UpdateImage();
        }

        /// <summary>
        /// Both modes clear the image and size the box to the image panel before changing SizeMode,
        /// then UpdateImage sets the image again; in AutoSize the box then takes the image's size,
        /// in StretchImage the image fills the panel size at the time of the click.
        /// </summary>
        private void tlstiStretch_Click(object sender, EventArgs e)
        {
            tlstiStretch.Checked = !tlstiStretch.Checked;
            if (tlstiStretch.Checked)
            {
                pictureBox1.Image = null;
                pictureBox1.Width = splitImage.Panel2.Width;
                pictureBox1.Height = splitImage.Panel2.Height;
                pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
                UpdateImage();
            }
            else
            {
                pictureBox1.Image = null;
                pictureBox1.Width = splitImage.Panel2.Width;
                pictureBox1.Height = splitImage.Panel2.Height;
                pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
                UpdateImage();
            }
        }

        /// <summary>
        /// Index 0 builds a HistogramFilter and any other index an NDVIFilter, each with default
        /// settings; only TestImages is copied over, so trained values and other settings of the
        /// previous filter are dropped.
        /// </summary>
        private void cmbFilterType_SelectedIndexChanged(object sender, EventArgs e)
        {
            TextureFilter newFilter;
            if (cmbFilterType.SelectedIndex == 0)
            {
                newFilter = new HistogramFilter();                
            }
            else
            {
                newFilter = new NDVIFilter();
            }

            foreach (string path in textureFilter.TestImages)
            {
                newFilter.TestImages.Add(path);
            }
            textureFilter = newFilter;
            pgdFilter.SelectedObject = textureFilter;
        }

        /// <summary>
        /// With running true every toolbar action except Stretch is disabled and the progress bar
        /// shown; otherwise Remove needs a selected image and Detect needs at least one image.
        /// </summary>
        private void UpdateEnabled(bool running)
        {
            if (running)
            {
                tlstiProgress.Visible = true;
                tlstiOpen.Enabled = false;
                tlstiSave.Enabled = false;
                tlstiAddImage.Enabled = false;
                tlstiRemoveImage.Enabled = false;
                tlstiViewMode.Enabled = false;
                tlstiDetect.Enabled = false;
            }
            else
            {
                tlstiProgress.Visible = false;
                tlstiOpen.Enabled = true;
                tlstiSave.Enabled = true;
                tlstiAddImage.Enabled = true;
                if (lstImages.SelectedIndex != -1)
                {
                    tlstiRemoveImage.Enabled = true;
                }
                else
                {
                    tlstiRemoveImage.Enabled = false;
                }
                tlstiViewMode.Enabled = true;
                tlstiDetect.Enabled = lstImages.Items.Count > 0;
            }
        }

        /// <summary>
        /// Shows the selected image in the current view mode.
        /// </summary>
        private void lstImages_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateImage();
        }

        /// <summary>
        /// Stores the window placement so LoadFormPosition can restore it next time.
        /// </summary>
        private void TextureFilterEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveFormPosition();
        }
    }
}
