namespace EvviRex.scenProc
{
    partial class TextureFilterEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextureFilterEditor));
            this.splitImage = new System.Windows.Forms.SplitContainer();
            this.splitImageList = new System.Windows.Forms.SplitContainer();
            this.lstImages = new System.Windows.Forms.ListBox();
            this.splitProperties = new System.Windows.Forms.SplitContainer();
            this.pgdFilter = new System.Windows.Forms.PropertyGrid();
            this.cmbFilterType = new System.Windows.Forms.ComboBox();
            this.splitStatistics = new System.Windows.Forms.SplitContainer();
            this.picAvgB = new System.Windows.Forms.PictureBox();
            this.picAvgG = new System.Windows.Forms.PictureBox();
            this.picAvgR = new System.Windows.Forms.PictureBox();
            this.picAvgA = new System.Windows.Forms.PictureBox();
            this.lblNDVI = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.lblPos = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.lblStdA = new System.Windows.Forms.Label();
            this.lblStdB = new System.Windows.Forms.Label();
            this.lblStdG = new System.Windows.Forms.Label();
            this.lblStdR = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.lblAvgA = new System.Windows.Forms.Label();
            this.lblAvgB = new System.Windows.Forms.Label();
            this.lblAvgG = new System.Windows.Forms.Label();
            this.lblAvgR = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tlstiProgress = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tlstiOpen = new System.Windows.Forms.ToolStripButton();
            this.tlstiSave = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tlstiViewMode = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tlstiAddImage = new System.Windows.Forms.ToolStripButton();
            this.tlstiRemoveImage = new System.Windows.Forms.ToolStripButton();
            this.tlstiStretch = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tlstiDetect = new System.Windows.Forms.ToolStripButton();
            this.splitImage.Panel1.SuspendLayout();
            this.splitImage.Panel2.SuspendLayout();
            this.splitImage.SuspendLayout();
            this.splitImageList.Panel1.SuspendLayout();
            this.splitImageList.Panel2.SuspendLayout();
            this.splitImageList.SuspendLayout();
            this.splitProperties.Panel1.SuspendLayout();
            this.splitProperties.Panel2.SuspendLayout();
            this.splitProperties.SuspendLayout();
            this.splitStatistics.Panel1.SuspendLayout();
            this.splitStatistics.Panel2.SuspendLayout();
            this.splitStatistics.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picAvgB)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picAvgG)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picAvgR)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picAvgA)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitImage
            // 
            this.splitImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitImage.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitImage.IsSplitterFixed = true;
            this.splitImage.Location = new System.Drawing.Point(0, 25);
            this.splitImage.Name = "splitImage";
            // 
            // splitImage.Panel1
            // 
            this.splitImage.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitImage.Panel1.Controls.Add(this.splitImageList);
            this.splitImage.Panel1MinSize = 280;
            // 
            // splitImage.Panel2
            // 
            this.splitImage.Panel2.AutoScroll = true;
            this.splitImage.Panel2.Controls.Add(this.pictureBox1);
            this.splitImage.Size = new System.Drawing.Size(710, 561);
            this.splitImage.SplitterDistance = 280;
            this.splitImage.TabIndex = 0;
            // 
            // splitImageList
            // 
            this.splitImageList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitImageList.Location = new System.Drawing.Point(0, 0);
            this.splitImageList.Name = "splitImageList";
            this.splitImageList.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitImageList.Panel1
            // 
            this.splitImageList.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitImageList.Panel1.Controls.Add(this.lstImages);
            // 
            // splitImageList.Panel2
            // 
            this.splitImageList.Panel2.Controls.Add(this.splitProperties);
            this.splitImageList.Size = new System.Drawing.Size(280, 561);
            this.splitImageList.SplitterDistance = 143;
            this.splitImageList.TabIndex = 19;
            // 
            // lstImages
            // 
            this.lstImages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstImages.FormattingEnabled = true;
            this.lstImages.Location = new System.Drawing.Point(0, 0);
            this.lstImages.Name = "lstImages";
            this.lstImages.Size = new System.Drawing.Size(280, 134);
            this.lstImages.TabIndex = 21;
            this.lstImages.SelectedIndexChanged += new System.EventHandler(this.lstImages_SelectedIndexChanged);
            // 
            // splitProperties
            // 
            this.splitProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitProperties.Location = new System.Drawing.Point(0, 0);
            this.splitProperties.Name = "splitProperties";
            this.splitProperties.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitProperties.Panel1
            // 
            this.splitProperties.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitProperties.Panel1.Controls.Add(this.pgdFilter);
            this.splitProperties.Panel1.Controls.Add(this.cmbFilterType);
            // 
            // splitProperties.Panel2
            // 
            this.splitProperties.Panel2.Controls.Add(this.splitStatistics);
            this.splitProperties.Size = new System.Drawing.Size(280, 414);
            this.splitProperties.SplitterDistance = 199;
            this.splitProperties.TabIndex = 0;
            // 
            // pgdFilter
            // 
            this.pgdFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pgdFilter.Location = new System.Drawing.Point(3, 30);
            this.pgdFilter.Name = "pgdFilter";
            this.pgdFilter.Size = new System.Drawing.Size(274, 166);
            this.pgdFilter.TabIndex = 24;
            // 
            // cmbFilterType
            // 
            this.cmbFilterType.FormattingEnabled = true;
            this.cmbFilterType.Location = new System.Drawing.Point(4, 3);
            this.cmbFilterType.Name = "cmbFilterType";
            this.cmbFilterType.Size = new System.Drawing.Size(274, 21);
            this.cmbFilterType.TabIndex = 23;
            this.cmbFilterType.SelectedIndexChanged += new System.EventHandler(this.cmbFilterType_SelectedIndexChanged);
            // 
            // splitStatistics
            // 
            this.splitStatistics.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitStatistics.Location = new System.Drawing.Point(0, 0);
            this.splitStatistics.Name = "splitStatistics";
            this.splitStatistics.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitStatistics.Panel1
            // 
            this.splitStatistics.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitStatistics.Panel1.Controls.Add(this.picAvgB);
            this.splitStatistics.Panel1.Controls.Add(this.picAvgG);
            this.splitStatistics.Panel1.Controls.Add(this.picAvgR);
            this.splitStatistics.Panel1.Controls.Add(this.picAvgA);
            // 
            // splitStatistics.Panel2
            // 
            this.splitStatistics.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.splitStatistics.Panel2.Controls.Add(this.lblNDVI);
            this.splitStatistics.Panel2.Controls.Add(this.label9);
            this.splitStatistics.Panel2.Controls.Add(this.lblPos);
            this.splitStatistics.Panel2.Controls.Add(this.label7);
            this.splitStatistics.Panel2.Controls.Add(this.lblStdA);
            this.splitStatistics.Panel2.Controls.Add(this.lblStdB);
            this.splitStatistics.Panel2.Controls.Add(this.lblStdG);
            this.splitStatistics.Panel2.Controls.Add(this.lblStdR);
            this.splitStatistics.Panel2.Controls.Add(this.label10);
            this.splitStatistics.Panel2.Controls.Add(this.label2);
            this.splitStatistics.Panel2.Controls.Add(this.label3);
            this.splitStatistics.Panel2.Controls.Add(this.label4);
            this.splitStatistics.Panel2.Controls.Add(this.label5);
            this.splitStatistics.Panel2.Controls.Add(this.lblAvgA);
            this.splitStatistics.Panel2.Controls.Add(this.lblAvgB);
            this.splitStatistics.Panel2.Controls.Add(this.lblAvgG);
            this.splitStatistics.Panel2.Controls.Add(this.lblAvgR);
            this.splitStatistics.Panel2.Controls.Add(this.label1);
            this.splitStatistics.Size = new System.Drawing.Size(280, 211);
            this.splitStatistics.SplitterDistance = 116;
            this.splitStatistics.TabIndex = 0;
            // 
            // picAvgB
            // 
            this.picAvgB.BackColor = System.Drawing.Color.White;
            this.picAvgB.Location = new System.Drawing.Point(12, 57);
            this.picAvgB.Name = "picAvgB";
            this.picAvgB.Size = new System.Drawing.Size(256, 20);
            this.picAvgB.TabIndex = 31;
            this.picAvgB.TabStop = false;
            // 
            // picAvgG
            // 
            this.picAvgG.BackColor = System.Drawing.Color.White;
            this.picAvgG.Location = new System.Drawing.Point(12, 31);
            this.picAvgG.Name = "picAvgG";
            this.picAvgG.Size = new System.Drawing.Size(256, 20);
            this.picAvgG.TabIndex = 30;
            this.picAvgG.TabStop = false;
            // 
            // picAvgR
            // 
            this.picAvgR.BackColor = System.Drawing.Color.White;
            this.picAvgR.Location = new System.Drawing.Point(12, 5);
            this.picAvgR.Name = "picAvgR";
            this.picAvgR.Size = new System.Drawing.Size(256, 20);
            this.picAvgR.TabIndex = 29;
            this.picAvgR.TabStop = false;
            // 
            // picAvgA
            // 
            this.picAvgA.BackColor = System.Drawing.Color.White;
            this.picAvgA.Location = new System.Drawing.Point(12, 83);
            this.picAvgA.Name = "picAvgA";
            this.picAvgA.Size = new System.Drawing.Size(256, 20);
            this.picAvgA.TabIndex = 28;
            this.picAvgA.TabStop = false;
            // 
            // lblNDVI
            // 
            this.lblNDVI.AutoSize = true;
            this.lblNDVI.Location = new System.Drawing.Point(194, 25);
            this.lblNDVI.Name = "lblNDVI";
            this.lblNDVI.Size = new System.Drawing.Size(27, 13);
            this.lblNDVI.TabIndex = 17;
            this.lblNDVI.Text = "ndvi";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(192, 9);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(37, 13);
            this.label9.TabIndex = 16;
            this.label9.Text = "NDVI";
            // 
            // lblPos
            // 
            this.lblPos.AutoSize = true;
            this.lblPos.Location = new System.Drawing.Point(62, 67);
            this.lblPos.Name = "lblPos";
            this.lblPos.Size = new System.Drawing.Size(24, 13);
            this.lblPos.TabIndex = 15;
            this.lblPos.Text = "pos";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(12, 67);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(28, 13);
            this.label7.TabIndex = 14;
            this.label7.Text = "Pos";
            // 
            // lblStdA
            // 
            this.lblStdA.AutoSize = true;
            this.lblStdA.Location = new System.Drawing.Point(160, 44);
            this.lblStdA.Name = "lblStdA";
            this.lblStdA.Size = new System.Drawing.Size(14, 13);
            this.lblStdA.TabIndex = 13;
            this.lblStdA.Text = "A";
            // 
            // lblStdB
            // 
            this.lblStdB.AutoSize = true;
            this.lblStdB.Location = new System.Drawing.Point(127, 44);
            this.lblStdB.Name = "lblStdB";
            this.lblStdB.Size = new System.Drawing.Size(14, 13);
            this.lblStdB.TabIndex = 12;
            this.lblStdB.Text = "B";
            // 
            // lblStdG
            // 
            this.lblStdG.AutoSize = true;
            this.lblStdG.Location = new System.Drawing.Point(96, 44);
            this.lblStdG.Name = "lblStdG";
            this.lblStdG.Size = new System.Drawing.Size(15, 13);
            this.lblStdG.TabIndex = 11;
            this.lblStdG.Text = "G";
            // 
            // lblStdR
            // 
            this.lblStdR.AutoSize = true;
            this.lblStdR.Location = new System.Drawing.Point(62, 44);
            this.lblStdR.Name = "lblStdR";
            this.lblStdR.Size = new System.Drawing.Size(15, 13);
            this.lblStdR.TabIndex = 10;
            this.lblStdR.Text = "R";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new System.Drawing.Point(12, 44);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(26, 13);
            this.label10.TabIndex = 9;
            this.label10.Text = "Std";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(160, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(15, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "A";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(127, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(15, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "B";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(96, 9);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(16, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "G";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(62, 9);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(16, 13);
            this.label5.TabIndex = 5;
            this.label5.Text = "R";
            // 
            // lblAvgA
            // 
            this.lblAvgA.AutoSize = true;
            this.lblAvgA.Location = new System.Drawing.Point(160, 25);
            this.lblAvgA.Name = "lblAvgA";
            this.lblAvgA.Size = new System.Drawing.Size(14, 13);
            this.lblAvgA.TabIndex = 4;
            this.lblAvgA.Text = "A";
            // 
            // lblAvgB
            // 
            this.lblAvgB.AutoSize = true;
            this.lblAvgB.Location = new System.Drawing.Point(127, 25);
            this.lblAvgB.Name = "lblAvgB";
            this.lblAvgB.Size = new System.Drawing.Size(14, 13);
            this.lblAvgB.TabIndex = 3;
            this.lblAvgB.Text = "B";
            // 
            // lblAvgG
            // 
            this.lblAvgG.AutoSize = true;
            this.lblAvgG.Location = new System.Drawing.Point(96, 25);
            this.lblAvgG.Name = "lblAvgG";
            this.lblAvgG.Size = new System.Drawing.Size(15, 13);
            this.lblAvgG.TabIndex = 2;
            this.lblAvgG.Text = "G";
            // 
            // lblAvgR
            // 
            this.lblAvgR.AutoSize = true;
            this.lblAvgR.Location = new System.Drawing.Point(62, 25);
            this.lblAvgR.Name = "lblAvgR";
            this.lblAvgR.Size = new System.Drawing.Size(15, 13);
            this.lblAvgR.TabIndex = 1;
            this.lblAvgR.Text = "R";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(12, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(29, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Avg";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Cross;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(415, 550);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseMove);
            this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlstiProgress});
            this.statusStrip1.Location = new System.Drawing.Point(0, 586);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(710, 22);
            this.statusStrip1.TabIndex = 16;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // tlstiProgress
            // 
            this.tlstiProgress.Name = "tlstiProgress";
            this.tlstiProgress.Size = new System.Drawing.Size(600, 16);
            this.tlstiProgress.Visible = false;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlstiOpen,
            this.tlstiSave,
            this.toolStripSeparator1,
            this.tlstiViewMode,
            this.toolStripSeparator2,
            this.tlstiAddImage,
            this.tlstiRemoveImage,
            this.tlstiStretch,
            this.toolStripSeparator3,
            this.tlstiDetect});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(710, 25);
            this.toolStrip1.TabIndex = 17;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tlstiOpen
            // 
            this.tlstiOpen.Image = global::EvviRex.scenProc.Properties.Resources.document_open;
            this.tlstiOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiOpen.Name = "tlstiOpen";
            this.tlstiOpen.Size = new System.Drawing.Size(56, 22);
            this.tlstiOpen.Text = "Open";
            this.tlstiOpen.Click += new System.EventHandler(this.tlstiOpen_Click);
            // 
            // tlstiSave
            // 
            this.tlstiSave.Image = global::EvviRex.scenProc.Properties.Resources.document_save;
            this.tlstiSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiSave.Name = "tlstiSave";
            this.tlstiSave.Size = new System.Drawing.Size(51, 22);
            this.tlstiSave.Text = "Save";
            this.tlstiSave.Click += new System.EventHandler(this.tlstiSave_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // tlstiViewMode
            // 
            this.tlstiViewMode.Name = "tlstiViewMode";
            this.tlstiViewMode.Size = new System.Drawing.Size(121, 25);
            this.tlstiViewMode.SelectedIndexChanged += new System.EventHandler(this.tlstiViewMode_SelectedIndexChanged);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // tlstiAddImage
            // 
            this.tlstiAddImage.Image = global::EvviRex.scenProc.Properties.Resources.image_add;
            this.tlstiAddImage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiAddImage.Name = "tlstiAddImage";
            this.tlstiAddImage.Size = new System.Drawing.Size(85, 22);
            this.tlstiAddImage.Text = "Add image";
            this.tlstiAddImage.Click += new System.EventHandler(this.tlstiAddImage_Click);
            // 
            // tlstiRemoveImage
            // 
            this.tlstiRemoveImage.Image = global::EvviRex.scenProc.Properties.Resources.image_delete;
            this.tlstiRemoveImage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiRemoveImage.Name = "tlstiRemoveImage";
            this.tlstiRemoveImage.Size = new System.Drawing.Size(106, 22);
            this.tlstiRemoveImage.Text = "Remove Image";
            this.tlstiRemoveImage.Click += new System.EventHandler(this.tlstiRemoveImage_Click);
            // 
            // tlstiStretch
            // 
            this.tlstiStretch.Image = global::EvviRex.scenProc.Properties.Resources.zoom;
            this.tlstiStretch.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiStretch.Name = "tlstiStretch";
            this.tlstiStretch.Size = new System.Drawing.Size(100, 22);
            this.tlstiStretch.Text = "Stretch Image";
            this.tlstiStretch.Click += new System.EventHandler(this.tlstiStretch_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // tlstiDetect
            // 
            this.tlstiDetect.Image = global::EvviRex.scenProc.Properties.Resources.application_lightning;
            this.tlstiDetect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tlstiDetect.Name = "tlstiDetect";
            this.tlstiDetect.Size = new System.Drawing.Size(61, 22);
            this.tlstiDetect.Text = "Detect";
            this.tlstiDetect.Click += new System.EventHandler(this.tlstiDetect_Click);
            // 
            // TextureFilterEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(710, 608);
            this.Controls.Add(this.splitImage);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "TextureFilterEditor";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Texture Filter Editor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TextureFilterEditor_FormClosing);
            this.splitImage.Panel1.ResumeLayout(false);
            this.splitImage.Panel2.ResumeLayout(false);
            this.splitImage.Panel2.PerformLayout();
            this.splitImage.ResumeLayout(false);
            this.splitImageList.Panel1.ResumeLayout(false);
            this.splitImageList.Panel2.ResumeLayout(false);
            this.splitImageList.ResumeLayout(false);
            this.splitProperties.Panel1.ResumeLayout(false);
            this.splitProperties.Panel2.ResumeLayout(false);
            this.splitProperties.ResumeLayout(false);
            this.splitStatistics.Panel1.ResumeLayout(false);
            this.splitStatistics.Panel2.ResumeLayout(false);
            this.splitStatistics.Panel2.PerformLayout();
            this.splitStatistics.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picAvgB)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picAvgG)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picAvgR)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picAvgA)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
