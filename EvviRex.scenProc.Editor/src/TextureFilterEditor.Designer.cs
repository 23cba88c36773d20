namespace EvviRex.scenProc.Editor
{
    partial class TextureFilterEditor
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextureFilterEditor));
            toolStrip1 = new System.Windows.Forms.ToolStrip();
            cmdNew = new System.Windows.Forms.ToolStripButton();
            cmdOpen = new System.Windows.Forms.ToolStripSplitButton();
            tlstiSave = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            tlstiAddImage = new System.Windows.Forms.ToolStripButton();
            tlstiRemoveImage = new System.Windows.Forms.ToolStripButton();
            cmdRemoveAllImages = new System.Windows.Forms.ToolStripButton();
            chkMergeResults = new EvviRex.Utils.ToolStripCheckBox();
            tlstiSplitView = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            cmdAddVector = new System.Windows.Forms.ToolStripSplitButton();
            addVectorFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            addVectorStringToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            cmdRemoveVector = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            cmdTrainMl = new System.Windows.Forms.ToolStripButton();
            splitSteps = new System.Windows.Forms.SplitContainer();
            splitImages = new System.Windows.Forms.SplitContainer();
            splitProperties = new System.Windows.Forms.SplitContainer();
            lstImages = new System.Windows.Forms.ListView();
            lstVectors = new System.Windows.Forms.ListBox();
            splitSampleImages = new System.Windows.Forms.SplitContainer();
            splitPreview = new System.Windows.Forms.SplitContainer();
            picImage = new Emgu.CV.UI.ImageBox();
            statusStrip1 = new System.Windows.Forms.StatusStrip();
            lblCursor = new System.Windows.Forms.ToolStripStatusLabel();
            toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            toolStripSplitButton2 = new System.Windows.Forms.ToolStripSplitButton();
            stiZoom = new System.Windows.Forms.ToolStripStatusLabel();
            toolStripSplitButton1 = new System.Windows.Forms.ToolStripSplitButton();
            picImage2 = new Emgu.CV.UI.ImageBox();
            statusStrip2 = new System.Windows.Forms.StatusStrip();
            toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            lblCursor2 = new System.Windows.Forms.ToolStripStatusLabel();
            tabControl1 = new System.Windows.Forms.TabControl();
            tabProperties = new System.Windows.Forms.TabPage();
            pgdStepProperties = new System.Windows.Forms.PropertyGrid();
            tabSamples = new System.Windows.Forms.TabPage();
            lstSampleImages = new System.Windows.Forms.ListView();
            toolStrip3 = new System.Windows.Forms.ToolStrip();
            cmdRemoveSampleImage = new System.Windows.Forms.ToolStripButton();
            cmdRemoveAllSamples = new System.Windows.Forms.ToolStripButton();
            tabSamplePoints = new System.Windows.Forms.TabPage();
            lstSamplePoints = new System.Windows.Forms.ListView();
            toolStrip2 = new System.Windows.Forms.ToolStrip();
            tlstiRemoveSamplePoint = new System.Windows.Forms.ToolStripButton();
            tlstiRemoveAllSamplePointsImage = new System.Windows.Forms.ToolStripButton();
            tlstiRemoveAllSamplePoints = new System.Windows.Forms.ToolStripButton();
            tabHisto = new System.Windows.Forms.TabPage();
            histogramBox1 = new Emgu.CV.UI.HistogramBox();
            statusStrip3 = new System.Windows.Forms.StatusStrip();
            cmdStepZoomOut = new System.Windows.Forms.ToolStripSplitButton();
            lblStepZoom = new System.Windows.Forms.ToolStripStatusLabel();
            cmdStepZoomIn = new System.Windows.Forms.ToolStripSplitButton();
            cmdStepZoomReset = new System.Windows.Forms.ToolStripSplitButton();
            picSteps = new System.Windows.Forms.PictureBox();
            mnuSteps = new System.Windows.Forms.ContextMenuStrip(components);
            toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitSteps).BeginInit();
            splitSteps.Panel1.SuspendLayout();
            splitSteps.Panel2.SuspendLayout();
            splitSteps.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitImages).BeginInit();
            splitImages.Panel1.SuspendLayout();
            splitImages.Panel2.SuspendLayout();
            splitImages.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitProperties).BeginInit();
            splitProperties.Panel1.SuspendLayout();
            splitProperties.Panel2.SuspendLayout();
            splitProperties.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitSampleImages).BeginInit();
            splitSampleImages.Panel1.SuspendLayout();
            splitSampleImages.Panel2.SuspendLayout();
            splitSampleImages.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitPreview).BeginInit();
            splitPreview.Panel1.SuspendLayout();
            splitPreview.Panel2.SuspendLayout();
            splitPreview.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)picImage).BeginInit();
            statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)picImage2).BeginInit();
            statusStrip2.SuspendLayout();
            tabControl1.SuspendLayout();
            tabProperties.SuspendLayout();
            tabSamples.SuspendLayout();
            toolStrip3.SuspendLayout();
            tabSamplePoints.SuspendLayout();
            toolStrip2.SuspendLayout();
            tabHisto.SuspendLayout();
            statusStrip3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)picSteps).BeginInit();
            SuspendLayout();
            // 
            // toolStrip1
            // 
            toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { cmdNew, cmdOpen, tlstiSave, toolStripSeparator1, toolStripSeparator2, tlstiAddImage, tlstiRemoveImage, cmdRemoveAllImages, chkMergeResults, tlstiSplitView, toolStripSeparator3, cmdAddVector, cmdRemoveVector, toolStripSeparator4, cmdTrainMl });
            toolStrip1.Location = new System.Drawing.Point(0, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Size = new System.Drawing.Size(989, 32);
            toolStrip1.TabIndex = 17;
            toolStrip1.Text = "toolStrip1";
            // 
            // cmdNew
            // 
            cmdNew.Image = (System.Drawing.Image)resources.GetObject("cmdNew.Image");
            cmdNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            cmdNew.Name = "cmdNew";
            cmdNew.Size = new System.Drawing.Size(67, 29);
            cmdNew.Text = "New";
            cmdNew.Click += cmdNew_Click;
            // 
            // cmdOpen
            // 
            cmdOpen.Image = (System.Drawing.Image)resources.GetObject("cmdOpen.Image");
            cmdOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            cmdOpen.Name = "cmdOpen";
            cmdOpen.Size = new System.Drawing.Size(88, 29);
            cmdOpen.Text = "Open";
            cmdOpen.ButtonClick += tlstiOpen_Click;
            cmdOpen.DropDownOpening += cmdOpen_DropDownOpening;
            // 
            // tlstiSave
            // 
            tlstiSave.Image = (System.Drawing.Image)resources.GetObject("tlstiSave.Image");
            tlstiSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            tlstiSave.Name = "tlstiSave";
            tlstiSave.Size = new System.Drawing.Size(69, 29);
            tlstiSave.Text = "Save";
            tlstiSave.Click += tlstiSave_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(6, 32);
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new System.Drawing.Size(6, 32);
            // 
            // tlstiAddImage
            // 
            tlstiAddImage.Image = Properties.Resources.image_add;
            tlstiAddImage.ImageTransparentColor = System.Drawing.Color.Magenta;
            tlstiAddImage.Name = "tlstiAddImage";
            tlstiAddImage.Size = new System.Drawing.Size(120, 29);
            tlstiAddImage.Text = "Add image";
            tlstiAddImage.Click += tlstiAddImage_Click;
            // 
            // tlstiRemoveImage
            // 
            tlstiRemoveImage.Image = Properties.Resources.image_delete;
            tlstiRemoveImage.ImageTransparentColor = System.Drawing.Color.Magenta;
            tlstiRemoveImage.Name = "tlstiRemoveImage";
            tlstiRemoveImage.Size = new System.Drawing.Size(151, 29);
            tlstiRemoveImage.Text = "Remove Image";
            tlstiRemoveImage.Click += tlstiRemoveImage_Click;
            // 
            // cmdRemoveAllImages
            // 
            cmdRemoveAllImages.Image = (System.Drawing.Image)resources.GetObject("cmdRemoveAllImages.Image");
            cmdRemoveAllImages.ImageTransparentColor = System.Drawing.Color.Magenta;
            cmdRemoveAllImages.Name = "cmdRemoveAllImages";
            cmdRemoveAllImages.Size = new System.Drawing.Size(184, 29);
            cmdRemoveAllImages.Text = "Remove All Images";
            cmdRemoveAllImages.Click += cmdRemoveAllImages_Click;
            // 
            // chkMergeResults
            // 
            chkMergeResults.Checked = false;
            chkMergeResults.Name = "chkMergeResults";
            chkMergeResults.Size = new System.Drawing.Size(149, 29);
            chkMergeResults.Text = "Merge Results";
            chkMergeResults.CheckedChanged += ChkMergeResultsCheckedChanged;
            // 
            // tlstiSplitView
            // 
            tlstiSplitView.Image = (System.Drawing.Image)resources.GetObject("tlstiSplitView.Image");
            tlstiSplitView.ImageTransparentColor = System.Drawing.Color.Magenta;
            tlstiSplitView.Name = "tlstiSplitView";
            tlstiSplitView.Size = new System.Drawing.Size(107, 29);
            tlstiSplitView.Text = "Split view";
            tlstiSplitView.Click += tlstiSplitView_Click;
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new System.Drawing.Size(6, 32);
            // 
            // cmdAddVector
            // 
            cmdAddVector.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { addVectorFileToolStripMenuItem, addVectorStringToolStripMenuItem });
            cmdAddVector.Image = (System.Drawing.Image)resources.GetObject("cmdAddVector.Image");
            cmdAddVector.ImageTransparentColor = System.Drawing.Color.Magenta;
            cmdAddVector.Name = "cmdAddVector";
            cmdAddVector.Size = new System.Drawing.Size(132, 29);
            cmdAddVector.Text = "Add vector";
            cmdAddVector.ButtonClick += cmdAddVector_Click;
            // 
            // addVectorFileToolStripMenuItem
            // 
            addVectorFileToolStripMenuItem.Name = "addVectorFileToolStripMenuItem";
            addVectorFileToolStripMenuItem.Size = new System.Drawing.Size(234, 30);
            addVectorFileToolStripMenuItem.Text = "Add vector file...";
            addVectorFileToolStripMenuItem.Click += cmdAddVector_Click;
            // 
            // addVectorStringToolStripMenuItem
            // 
            addVectorStringToolStripMenuItem.Name = "addVectorStringToolStripMenuItem";
            addVectorStringToolStripMenuItem.Size = new System.Drawing.Size(234, 30);
            addVectorStringToolStripMenuItem.Text = "Add vector string...";
            addVectorStringToolStripMenuItem.Click += addVectorStringToolStripMenuItem_Click;
            // 
            // cmdRemoveVector
            // 
            cmdRemoveVector.Image = (System.Drawing.Image)resources.GetObject("cmdRemoveVector.Image");
            cmdRemoveVector.ImageTransparentColor = System.Drawing.Color.Magenta;
            cmdRemoveVector.Name = "cmdRemoveVector";
            cmdRemoveVector.Size = new System.Drawing.Size(150, 29);
            cmdRemoveVector.Text = "Remove vector";
            cmdRemoveVector.Click += cmdRemoveVector_Click;
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            toolStripSeparator4.Size = new System.Drawing.Size(6, 32);
            // 
            // cmdTrainMl
            // 
            cmdTrainMl.Image = (System.Drawing.Image)resources.GetObject("cmdTrainMl.Image");
            cmdTrainMl.ImageTransparentColor = System.Drawing.Color.Magenta;
            cmdTrainMl.Name = "cmdTrainMl";
            cmdTrainMl.Size = new System.Drawing.Size(97, 29);
            cmdTrainMl.Text = "Train ML";
            cmdTrainMl.Click += cmdTrainMl_Click;
            // 
            // splitSteps
            // 
            splitSteps.Dock = System.Windows.Forms.DockStyle.Fill;
            splitSteps.Location = new System.Drawing.Point(0, 32);
            splitSteps.Name = "splitSteps";
            splitSteps.Orientation = System.Windows.Forms.Orientation.Horizontal;
            splitSteps.Panel1.Controls.Add(splitImages);
            splitSteps.Panel2.AutoScroll = true;
            splitSteps.Panel2.Controls.Add(statusStrip3);
            splitSteps.Panel2.Controls.Add(picSteps);
            splitSteps.Size = new System.Drawing.Size(989, 586);
            splitSteps.SplitterDistance = 375;
            splitSteps.TabIndex = 18;
            // 
            // splitImages
            // 
            splitImages.Dock = System.Windows.Forms.DockStyle.Fill;
            splitImages.Location = new System.Drawing.Point(0, 0);
            splitImages.Name = "splitImages";
            splitImages.Panel1.Controls.Add(splitProperties);
            splitImages.Panel2.Controls.Add(splitSampleImages);
            splitImages.Size = new System.Drawing.Size(989, 375);
            splitImages.SplitterDistance = 241;
            splitImages.TabIndex = 0;
            // 
            // splitProperties
            // 
            splitProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            splitProperties.Location = new System.Drawing.Point(0, 0);
            splitProperties.Name = "splitProperties";
            splitProperties.Orientation = System.Windows.Forms.Orientation.Horizontal;
            splitProperties.Panel1.Controls.Add(lstImages);
            splitProperties.Panel2.Controls.Add(lstVectors);
            splitProperties.Size = new System.Drawing.Size(241, 375);
            splitProperties.SplitterDistance = 255;
            splitProperties.TabIndex = 0;
            // 
            // lstImages
            // 
            lstImages.Dock = System.Windows.Forms.DockStyle.Fill;
            lstImages.HideSelection = false;
            lstImages.Location = new System.Drawing.Point(0, 0);
            lstImages.MultiSelect = false;
            lstImages.Name = "lstImages";
            lstImages.Size = new System.Drawing.Size(241, 255);
            lstImages.TabIndex = 0;
            lstImages.UseCompatibleStateImageBehavior = false;
            lstImages.SelectedIndexChanged += LstImagesSelectedIndexChanged;
            // 
            // lstVectors
            // 
            lstVectors.Dock = System.Windows.Forms.DockStyle.Fill;
            lstVectors.FormattingEnabled = true;
            lstVectors.Location = new System.Drawing.Point(0, 0);
            lstVectors.Name = "lstVectors";
            lstVectors.Size = new System.Drawing.Size(241, 116);
            lstVectors.TabIndex = 0;
            lstVectors.SelectedIndexChanged += lstVectors_SelectedIndexChanged;
            // 
            // splitSampleImages
            // 
            splitSampleImages.Dock = System.Windows.Forms.DockStyle.Fill;
            splitSampleImages.Location = new System.Drawing.Point(0, 0);
            splitSampleImages.Name = "splitSampleImages";
            splitSampleImages.Panel1.Controls.Add(splitPreview);
            splitSampleImages.Panel2.Controls.Add(tabControl1);
            splitSampleImages.Size = new System.Drawing.Size(744, 375);
            splitSampleImages.SplitterDistance = 405;
            splitSampleImages.TabIndex = 0;
            // 
            // splitPreview
            // 
            splitPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            splitPreview.Location = new System.Drawing.Point(0, 0);
            splitPreview.Name = "splitPreview";
            splitPreview.Panel1.Controls.Add(picImage);
            splitPreview.Panel1.Controls.Add(statusStrip1);
            splitPreview.Panel2.Controls.Add(picImage2);
            splitPreview.Panel2.Controls.Add(statusStrip2);
            splitPreview.Size = new System.Drawing.Size(405, 375);
            splitPreview.SplitterDistance = 212;
            splitPreview.TabIndex = 3;
            // 
            // picImage
            // 
            picImage.Cursor = System.Windows.Forms.Cursors.Cross;
            picImage.Dock = System.Windows.Forms.DockStyle.Fill;
            picImage.FunctionalMode = Emgu.CV.UI.ImageBox.FunctionalModeOption.Minimum;
            picImage.Location = new System.Drawing.Point(0, 0);
            picImage.Name = "picImage";
            picImage.Size = new System.Drawing.Size(212, 345);
            picImage.TabIndex = 2;
            picImage.TabStop = false;
            picImage.Paint += PicImagePaint;
            picImage.MouseClick += picImage_MouseClick;
            picImage.MouseDown += PicImageMouseDown;
            picImage.MouseMove += PicImageMouseMove;
            picImage.MouseUp += PicImageMouseUp;
            // 
            // statusStrip1
            // 
            statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { lblCursor, toolStripStatusLabel2, toolStripSplitButton2, stiZoom, toolStripSplitButton1 });
            statusStrip1.Location = new System.Drawing.Point(0, 345);
            statusStrip1.Name = "statusStrip1";
            statusStrip1.Size = new System.Drawing.Size(212, 30);
            statusStrip1.TabIndex = 3;
            statusStrip1.Text = "statusStrip1";
            // 
            // lblCursor
            // 
            lblCursor.Name = "lblCursor";
            lblCursor.Size = new System.Drawing.Size(0, 25);
            // 
            // toolStripStatusLabel2
            // 
            toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            toolStripStatusLabel2.Size = new System.Drawing.Size(98, 25);
            toolStripStatusLabel2.Spring = true;
            // 
            // toolStripSplitButton2
            // 
            toolStripSplitButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            toolStripSplitButton2.DropDownButtonWidth = 0;
            toolStripSplitButton2.Image = (System.Drawing.Image)resources.GetObject("toolStripSplitButton2.Image");
            toolStripSplitButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolStripSplitButton2.Name = "toolStripSplitButton2";
            toolStripSplitButton2.Size = new System.Drawing.Size(21, 28);
            toolStripSplitButton2.Text = "toolStripSplitButton2";
            toolStripSplitButton2.ButtonClick += toolStripSplitButton2_ButtonClick;
            // 
            // stiZoom
            // 
            stiZoom.Name = "stiZoom";
            stiZoom.Size = new System.Drawing.Size(57, 25);
            stiZoom.Text = "100%";
            // 
            // toolStripSplitButton1
            // 
            toolStripSplitButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            toolStripSplitButton1.DropDownButtonWidth = 0;
            toolStripSplitButton1.Image = (System.Drawing.Image)resources.GetObject("toolStripSplitButton1.Image");
            toolStripSplitButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            toolStripSplitButton1.Name = "toolStripSplitButton1";
            toolStripSplitButton1.Size = new System.Drawing.Size(21, 28);
            toolStripSplitButton1.Text = "toolStripSplitButton1";
            toolStripSplitButton1.ButtonClick += toolStripSplitButton1_ButtonClick;
            // 
            // picImage2
            // 
            picImage2.Cursor = System.Windows.Forms.Cursors.Cross;
            picImage2.Dock = System.Windows.Forms.DockStyle.Fill;
            picImage2.FunctionalMode = Emgu.CV.UI.ImageBox.FunctionalModeOption.Minimum;
            picImage2.Location = new System.Drawing.Point(0, 0);
            picImage2.Name = "picImage2";
            picImage2.Size = new System.Drawing.Size(189, 353);
            picImage2.TabIndex = 3;
            picImage2.TabStop = false;
            picImage2.Paint += PicImagePaint;
            picImage2.MouseClick += picImage_MouseClick;
            picImage2.MouseDown += PicImageMouseDown;
            picImage2.MouseMove += PicImageMouseMove;
            picImage2.MouseUp += PicImageMouseUp;
            // 
            // statusStrip2
            // 
            statusStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripStatusLabel1, lblCursor2 });
            statusStrip2.Location = new System.Drawing.Point(0, 353);
            statusStrip2.Name = "statusStrip2";
            statusStrip2.Size = new System.Drawing.Size(189, 22);
            statusStrip2.TabIndex = 4;
            statusStrip2.Text = "statusStrip2";
            // 
            // toolStripStatusLabel1
            // 
            toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
            // 
            // lblCursor2
            // 
            lblCursor2.Name = "lblCursor2";
            lblCursor2.Size = new System.Drawing.Size(0, 17);
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(tabProperties);
            tabControl1.Controls.Add(tabSamples);
            tabControl1.Controls.Add(tabSamplePoints);
            tabControl1.Controls.Add(tabHisto);
            tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            tabControl1.Location = new System.Drawing.Point(0, 0);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new System.Drawing.Size(335, 375);
            tabControl1.TabIndex = 1;
            tabControl1.SelectedIndexChanged += tabControl1_SelectedIndexChanged;
            // 
            // tabProperties
            // 
            tabProperties.Controls.Add(pgdStepProperties);
            tabProperties.Location = new System.Drawing.Point(4, 22);
            tabProperties.Name = "tabProperties";
            tabProperties.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            tabProperties.Size = new System.Drawing.Size(327, 349);
            tabProperties.TabIndex = 1;
            tabProperties.Text = "Properties";
            tabProperties.UseVisualStyleBackColor = true;
            // 
            // pgdStepProperties
            // 
            pgdStepProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            pgdStepProperties.Location = new System.Drawing.Point(3, 3);
            pgdStepProperties.Name = "pgdStepProperties";
            pgdStepProperties.Size = new System.Drawing.Size(321, 343);
            pgdStepProperties.TabIndex = 1;
            pgdStepProperties.PropertyValueChanged += PgdStepPropertiesPropertyValueChanged;
            // 
            // tabSamples
            // 
            tabSamples.Controls.Add(lstSampleImages);
            tabSamples.Controls.Add(toolStrip3);
            tabSamples.Location = new System.Drawing.Point(4, 22);
            tabSamples.Name = "tabSamples";
            tabSamples.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            tabSamples.Size = new System.Drawing.Size(326, 357);
            tabSamples.TabIndex = 0;
            tabSamples.Text = "Samples";
            tabSamples.UseVisualStyleBackColor = true;
            // 
            // lstSampleImages
            // 
            lstSampleImages.Dock = System.Windows.Forms.DockStyle.Fill;
            lstSampleImages.HideSelection = false;
            lstSampleImages.Location = new System.Drawing.Point(3, 35);
            lstSampleImages.MultiSelect = false;
            lstSampleImages.Name = "lstSampleImages";
            lstSampleImages.Size = new System.Drawing.Size(320, 319);
            lstSampleImages.TabIndex = 2;
            lstSampleImages.UseCompatibleStateImageBehavior = false;
            lstSampleImages.SelectedIndexChanged += LstSampleImagesSelectedIndexChanged;
            // 
            // toolStrip3
            // 
            toolStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { cmdRemoveSampleImage, cmdRemoveAllSamples });
            toolStrip3.Location = new System.Drawing.Point(3, 3);
            toolStrip3.Name = "toolStrip3";
            toolStrip3.Size = new System.Drawing.Size(320, 32);
            toolStrip3.TabIndex = 3;
            toolStrip3.Text = "toolStrip3";
            // 
            // cmdRemoveSampleImage
            // 
            cmdRemoveSampleImage.Image = (System.Drawing.Image)resources.GetObject("cmdRemoveSampleImage.Image");
            cmdRemoveSampleImage.ImageTransparentColor = System.Drawing.Color.Magenta;
            cmdRemoveSampleImage.Name = "cmdRemoveSampleImage";
            cmdRemoveSampleImage.Size = new System.Drawing.Size(96, 29);
            cmdRemoveSampleImage.Text = "Remove";
            cmdRemoveSampleImage.Click += CmdRemoveSampleImageClick;
            // 
            // cmdRemoveAllSamples
            // 
            cmdRemoveAllSamples.Image = (System.Drawing.Image)resources.GetObject("cmdRemoveAllSamples.Image");
            cmdRemoveAllSamples.ImageTransparentColor = System.Drawing.Color.Magenta;
            cmdRemoveAllSamples.Name = "cmdRemoveAllSamples";
            cmdRemoveAllSamples.Size = new System.Drawing.Size(118, 29);
            cmdRemoveAllSamples.Text = "Remove all";
            cmdRemoveAllSamples.Click += cmdRemoveAllSamples_Click;
            // 
            // tabSamplePoints
            // 
            tabSamplePoints.Controls.Add(lstSamplePoints);
            tabSamplePoints.Controls.Add(toolStrip2);
            tabSamplePoints.Location = new System.Drawing.Point(4, 22);
            tabSamplePoints.Name = "tabSamplePoints";
            tabSamplePoints.Size = new System.Drawing.Size(326, 357);
            tabSamplePoints.TabIndex = 3;
            tabSamplePoints.Text = "Sample points";
            tabSamplePoints.UseVisualStyleBackColor = true;
            // 
            // lstSamplePoints
            // 
            lstSamplePoints.Dock = System.Windows.Forms.DockStyle.Fill;
            lstSamplePoints.HideSelection = false;
            lstSamplePoints.Location = new System.Drawing.Point(0, 32);
            lstSamplePoints.Name = "lstSamplePoints";
            lstSamplePoints.Size = new System.Drawing.Size(326, 325);
            lstSamplePoints.TabIndex = 0;
            lstSamplePoints.UseCompatibleStateImageBehavior = false;
            lstSamplePoints.View = System.Windows.Forms.View.Details;
            lstSamplePoints.SelectedIndexChanged += lstSamplePoints_SelectedIndexChanged;
            // 
            // toolStrip2
            // 
            toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { tlstiRemoveSamplePoint, tlstiRemoveAllSamplePointsImage, tlstiRemoveAllSamplePoints });
            toolStrip2.Location = new System.Drawing.Point(0, 0);
            toolStrip2.Name = "toolStrip2";
            toolStrip2.Size = new System.Drawing.Size(326, 32);
            toolStrip2.TabIndex = 4;
            toolStrip2.Text = "toolStrip2";
            // 
            // tlstiRemoveSamplePoint
            // 
            tlstiRemoveSamplePoint.Image = (System.Drawing.Image)resources.GetObject("tlstiRemoveSamplePoint.Image");
            tlstiRemoveSamplePoint.ImageTransparentColor = System.Drawing.Color.Magenta;
            tlstiRemoveSamplePoint.Name = "tlstiRemoveSamplePoint";
            tlstiRemoveSamplePoint.Size = new System.Drawing.Size(98, 29);
            tlstiRemoveSamplePoint.Text = "Selected";
            tlstiRemoveSamplePoint.Click += tlstiRemoveSamplePoint_Click;
            // 
            // tlstiRemoveAllSamplePointsImage
            // 
            tlstiRemoveAllSamplePointsImage.Image = (System.Drawing.Image)resources.GetObject("tlstiRemoveAllSamplePointsImage.Image");
            tlstiRemoveAllSamplePointsImage.ImageTransparentColor = System.Drawing.Color.Magenta;
            tlstiRemoveAllSamplePointsImage.Name = "tlstiRemoveAllSamplePointsImage";
            tlstiRemoveAllSamplePointsImage.Size = new System.Drawing.Size(82, 29);
            tlstiRemoveAllSamplePointsImage.Text = "Image";
            tlstiRemoveAllSamplePointsImage.Click += tlstiRemoveAllSamplePointsImage_Click;
            // 
            // tlstiRemoveAllSamplePoints
            // 
            tlstiRemoveAllSamplePoints.Image = (System.Drawing.Image)resources.GetObject("tlstiRemoveAllSamplePoints.Image");
            tlstiRemoveAllSamplePoints.ImageTransparentColor = System.Drawing.Color.Magenta;
            tlstiRemoveAllSamplePoints.Name = "tlstiRemoveAllSamplePoints";
            tlstiRemoveAllSamplePoints.Size = new System.Drawing.Size(52, 29);
            tlstiRemoveAllSamplePoints.Text = "All";
            tlstiRemoveAllSamplePoints.Click += tlstiRemoveAllSamplePoints_Click;
            // 
            // tabHisto
            // 
            tabHisto.Controls.Add(histogramBox1);
            tabHisto.Location = new System.Drawing.Point(4, 22);
            tabHisto.Name = "tabHisto";
            tabHisto.Size = new System.Drawing.Size(326, 357);
            tabHisto.TabIndex = 2;
            tabHisto.Text = "Histogram";
            tabHisto.UseVisualStyleBackColor = true;
            // 
            // histogramBox1
            // 
            histogramBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            histogramBox1.Location = new System.Drawing.Point(0, 0);
            histogramBox1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            histogramBox1.Name = "histogramBox1";
            histogramBox1.Size = new System.Drawing.Size(326, 357);
            histogramBox1.TabIndex = 0;
            // 
            // statusStrip3
            // 
            statusStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { cmdStepZoomOut, lblStepZoom, cmdStepZoomIn, cmdStepZoomReset });
            statusStrip3.Location = new System.Drawing.Point(0, 177);
            statusStrip3.Name = "statusStrip3";
            statusStrip3.Padding = new System.Windows.Forms.Padding(1, 0, 9, 0);
            statusStrip3.Size = new System.Drawing.Size(989, 30);
            statusStrip3.TabIndex = 3;
            statusStrip3.Text = "statusStrip3";
            // 
            // cmdStepZoomOut
            // 
            cmdStepZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            cmdStepZoomOut.DropDownButtonWidth = 0;
            cmdStepZoomOut.Image = (System.Drawing.Image)resources.GetObject("cmdStepZoomOut.Image");
            cmdStepZoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
            cmdStepZoomOut.Name = "cmdStepZoomOut";
            cmdStepZoomOut.Size = new System.Drawing.Size(21, 28);
            cmdStepZoomOut.Text = "toolStripSplitButton3";
            cmdStepZoomOut.ButtonClick += cmdStepZoomOut_ButtonClick;
            // 
            // lblStepZoom
            // 
            lblStepZoom.Name = "lblStepZoom";
            lblStepZoom.Size = new System.Drawing.Size(57, 25);
            lblStepZoom.Text = "100%";
            // 
            // cmdStepZoomIn
            // 
            cmdStepZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            cmdStepZoomIn.DropDownButtonWidth = 0;
            cmdStepZoomIn.Image = (System.Drawing.Image)resources.GetObject("cmdStepZoomIn.Image");
            cmdStepZoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
            cmdStepZoomIn.Name = "cmdStepZoomIn";
            cmdStepZoomIn.Size = new System.Drawing.Size(21, 28);
            cmdStepZoomIn.Text = "toolStripSplitButton4";
            cmdStepZoomIn.ButtonClick += cmdStepZoomIn_ButtonClick;
            // 
            // cmdStepZoomReset
            // 
            cmdStepZoomReset.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            cmdStepZoomReset.DropDownButtonWidth = 0;
            cmdStepZoomReset.Image = (System.Drawing.Image)resources.GetObject("cmdStepZoomReset.Image");
            cmdStepZoomReset.ImageTransparentColor = System.Drawing.Color.Magenta;
            cmdStepZoomReset.Name = "cmdStepZoomReset";
            cmdStepZoomReset.Size = new System.Drawing.Size(21, 28);
            cmdStepZoomReset.Text = "toolStripSplitButton5";
            cmdStepZoomReset.ButtonClick += cmdStepZoomReset_ButtonClick;
            // 
            // picSteps
            // 
            picSteps.BackColor = System.Drawing.Color.White;
            picSteps.ContextMenuStrip = mnuSteps;
            picSteps.Dock = System.Windows.Forms.DockStyle.Fill;
            picSteps.Location = new System.Drawing.Point(0, 0);
            picSteps.Name = "picSteps";
            picSteps.Size = new System.Drawing.Size(989, 207);
            picSteps.TabIndex = 2;
            picSteps.TabStop = false;
            picSteps.Paint += PicStepsPaint;
            picSteps.MouseDoubleClick += picSteps_MouseDoubleClick;
            picSteps.MouseDown += PicStepsMouseDown;
            picSteps.MouseMove += PicStepsMouseMove;
            picSteps.MouseUp += PicStepsMouseUp;
            // 
            // mnuSteps
            // 
            mnuSteps.Name = "mnuSteps";
            mnuSteps.Size = new System.Drawing.Size(61, 4);
            mnuSteps.Opening += mnuSteps_Opening;
            mnuSteps.ItemClicked += MnuStepsItemClicked;
            // 
            // TextureFilterEditor
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(989, 618);
            Controls.Add(splitSteps);
            Controls.Add(toolStrip1);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            KeyPreview = true;
            Name = "TextureFilterEditor";
            StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            Text = "Texture Filter Editor";
            FormClosing += TextureFilterEditor_FormClosing;
            Load += TextureFilterEditor_Load;
            KeyDown += TextureFilterEditorKeyDown;
            KeyUp += TextureFilterEditor_KeyUp;
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            splitSteps.Panel1.ResumeLayout(false);
            splitSteps.Panel2.ResumeLayout(false);
            splitSteps.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)splitSteps).EndInit();
            splitSteps.ResumeLayout(false);
            splitImages.Panel1.ResumeLayout(false);
            splitImages.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitImages).EndInit();
            splitImages.ResumeLayout(false);
            splitProperties.Panel1.ResumeLayout(false);
            splitProperties.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitProperties).EndInit();
            splitProperties.ResumeLayout(false);
            splitSampleImages.Panel1.ResumeLayout(false);
            splitSampleImages.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitSampleImages).EndInit();
            splitSampleImages.ResumeLayout(false);
            splitPreview.Panel1.ResumeLayout(false);
            splitPreview.Panel1.PerformLayout();
            splitPreview.Panel2.ResumeLayout(false);
            splitPreview.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)splitPreview).EndInit();
            splitPreview.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)picImage).EndInit();
            statusStrip1.ResumeLayout(false);
            statusStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)picImage2).EndInit();
            statusStrip2.ResumeLayout(false);
            statusStrip2.PerformLayout();
            tabControl1.ResumeLayout(false);
            tabProperties.ResumeLayout(false);
            tabSamples.ResumeLayout(false);
            tabSamples.PerformLayout();
            toolStrip3.ResumeLayout(false);
            toolStrip3.PerformLayout();
            tabSamplePoints.ResumeLayout(false);
            tabSamplePoints.PerformLayout();
            toolStrip2.ResumeLayout(false);
            toolStrip2.PerformLayout();
            tabHisto.ResumeLayout(false);
            statusStrip3.ResumeLayout(false);
            statusStrip3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)picSteps).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ToolStripButton cmdTrainMl;
        private System.Windows.Forms.ToolStripSplitButton cmdStepZoomReset;
        private System.Windows.Forms.ToolStripSplitButton cmdStepZoomIn;
        private System.Windows.Forms.ToolStripStatusLabel lblStepZoom;
        private System.Windows.Forms.ToolStripSplitButton cmdStepZoomOut;
        private System.Windows.Forms.StatusStrip statusStrip3;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
        private System.Windows.Forms.ToolStripSplitButton toolStripSplitButton2;
        private System.Windows.Forms.ToolStripSplitButton toolStripSplitButton1;
        private System.Windows.Forms.ToolStripStatusLabel stiZoom;
        private System.Windows.Forms.ToolStripButton tlstiSplitView;
        private System.Windows.Forms.ToolStripStatusLabel lblCursor2;
        private System.Windows.Forms.StatusStrip statusStrip2;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private Emgu.CV.UI.ImageBox picImage2;
        private System.Windows.Forms.SplitContainer splitPreview;
        private System.Windows.Forms.ToolStripButton tlstiRemoveAllSamplePointsImage;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton tlstiRemoveSamplePoint;
        private System.Windows.Forms.ToolStripButton tlstiRemoveAllSamplePoints;
        private System.Windows.Forms.TabPage tabSamplePoints;
        private System.Windows.Forms.ListView lstSamplePoints;
        private System.Windows.Forms.ToolStripButton cmdRemoveAllSamples;
        private System.Windows.Forms.ToolStripButton cmdRemoveAllImages;
        private System.Windows.Forms.ToolStripSplitButton cmdOpen;
        private System.Windows.Forms.ToolStripButton cmdNew;
        private System.Windows.Forms.ToolStripMenuItem addVectorFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addVectorStringToolStripMenuItem;
        private EvviRex.Utils.ToolStripCheckBox chkMergeResults;
        private System.Windows.Forms.ToolStripSplitButton cmdAddVector;
        private System.Windows.Forms.ToolStripButton cmdRemoveSampleImage;
        private System.Windows.Forms.ToolStripButton cmdRemoveVector;
        private System.Windows.Forms.ToolStripStatusLabel lblCursor;
        private System.Windows.Forms.ListView lstImages;
        private System.Windows.Forms.ListView lstSampleImages;
        private System.Windows.Forms.ListBox lstVectors;
        private System.Windows.Forms.ContextMenuStrip mnuSteps;
        private System.Windows.Forms.PropertyGrid pgdStepProperties;
        private Emgu.CV.UI.ImageBox picImage;
        private System.Windows.Forms.PictureBox picSteps;
        private System.Windows.Forms.SplitContainer splitImages;
        private System.Windows.Forms.SplitContainer splitProperties;
        private System.Windows.Forms.SplitContainer splitSampleImages;
        private System.Windows.Forms.SplitContainer splitSteps;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabProperties;
        private System.Windows.Forms.TabPage tabSamples;
        private System.Windows.Forms.ToolStripButton tlstiAddImage;
        private System.Windows.Forms.ToolStripButton tlstiRemoveImage;
        private System.Windows.Forms.ToolStripButton tlstiSave;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStrip toolStrip3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.TabPage tabHisto;
        private Emgu.CV.UI.HistogramBox histogramBox1;
    }
}
