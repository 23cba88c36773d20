using EvviRex.EventLog;
using DigitalRune.Windows.TextEditor.GUI;
namespace EvviRex.scenProc.Editor
{
    partial class MainWindow
    {
        /// <summary>
        /// Verplichte designervariabele.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Windows Form Designer generated code
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindow));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.txtConfiguration = new DigitalRune.Windows.TextEditor.GUI.TextEditorControl();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.txtFind = new System.Windows.Forms.ToolStripTextBox();
            this.cmdFindPrevious = new System.Windows.Forms.ToolStripButton();
            this.cmdFindNext = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
            this.txtReplace = new System.Windows.Forms.ToolStripTextBox();
            this.cmdReplace = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.cmdNew = new System.Windows.Forms.ToolStripButton();
            this.cmdOpen = new System.Windows.Forms.ToolStripSplitButton();
            this.cmdSave = new System.Windows.Forms.ToolStripButton();
            this.cmdSaveAs = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.cmdUndo = new System.Windows.Forms.ToolStripButton();
            this.cmdRedo = new System.Windows.Forms.ToolStripButton();
            this.cmdScanAttributes = new System.Windows.Forms.ToolStripButton();
            this.cmdRun = new System.Windows.Forms.ToolStripButton();
            this.cmdStop = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSplitButton1 = new System.Windows.Forms.ToolStripSplitButton();
            this.histogramFilterEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.autogenMergeToolToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lODQMIDCalculatoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.buildingTextureConfigurationEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.cmbMode = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.cmdOptions = new System.Windows.Forms.ToolStripButton();
            this.cmdShowManual = new System.Windows.Forms.ToolStripButton();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.pgbProgress = new System.Windows.Forms.ToolStripProgressBar();
            this.txtStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblAvailableMemory = new System.Windows.Forms.ToolStripStatusLabel();
            this.eventLog1 = new EvviRex.EventLog.EventLog();
            this.bwRun = new System.ComponentModel.BackgroundWorker();
            this.validateTimer = new System.Windows.Forms.Timer(this.components);
            this.mnuSelectFile = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.selectFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSelectFolder = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.selectFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bwScan = new System.ComponentModel.BackgroundWorker();
            this.closeTimer = new System.Windows.Forms.Timer(this.components);
            this.checkMemTimer = new System.Windows.Forms.Timer(this.components);
            this.scanAttrTimer = new System.Windows.Forms.Timer(this.components);
            this.mnuSelectGUID = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.selectGUIDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.mnuSelectFile.SuspendLayout();
            this.mnuSelectFolder.SuspendLayout();
            this.mnuSelectGUID.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.txtConfiguration);
            this.splitContainer1.Panel1.Controls.Add(this.toolStrip2);
            this.splitContainer1.Panel1.Controls.Add(this.toolStrip1);
            this.splitContainer1.Panel1.Controls.Add(this.statusStrip);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.eventLog1);
            this.splitContainer1.Size = new System.Drawing.Size(878, 562);
            this.splitContainer1.SplitterDistance = 303;
            this.splitContainer1.TabIndex = 0;
            // 
            // txtConfiguration
            // 
            this.txtConfiguration.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.txtConfiguration.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtConfiguration.IsIconBarVisible = true;
            this.txtConfiguration.Location = new System.Drawing.Point(0, 50);
            this.txtConfiguration.Name = "txtConfiguration";
            this.txtConfiguration.ShowVRuler = false;
            this.txtConfiguration.Size = new System.Drawing.Size(878, 253);
            this.txtConfiguration.TabIndex = 0;
            this.txtConfiguration.CompletionRequest += new System.EventHandler<DigitalRune.Windows.TextEditor.GUI.Completion.CompletionEventArgs>(this.txtConfiguration_CompletionRequest);
            this.txtConfiguration.ToolTipRequest += new System.EventHandler<DigitalRune.Windows.TextEditor.GUI.ToolTipRequestEventArgs>(this.txtConfiguration_ToolTipRequest);
            this.txtConfiguration.ContextMenuRequest += new System.Windows.Forms.MouseEventHandler(this.txtConfiguration_ContextMenuRequest);
            this.txtConfiguration.DocumentChanged += new System.EventHandler<DigitalRune.Windows.TextEditor.Document.DocumentEventArgs>(this.txtConfiguration_DocumentChanged);
            // 
            // toolStrip2
            // 
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel2,
            this.txtFind,
            this.cmdFindPrevious,
            this.cmdFindNext,
            this.toolStripSeparator5,
            this.toolStripLabel3,
            this.txtReplace,
            this.cmdReplace});
            this.toolStrip2.Location = new System.Drawing.Point(0, 25);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(878, 25);
            this.toolStrip2.TabIndex = 3;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(30, 22);
            this.toolStripLabel2.Text = "Find";
            // 
            // txtFind
            // 
            this.txtFind.Name = "txtFind";
            this.txtFind.Size = new System.Drawing.Size(200, 25);
            this.txtFind.TextChanged += new System.EventHandler(this.TxtFindTextChanged);
            // 
            // cmdFindPrevious
            // 
            this.cmdFindPrevious.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdFindPrevious.Image = ((System.Drawing.Image)(resources.GetObject("cmdFindPrevious.Image")));
            this.cmdFindPrevious.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdFindPrevious.Name = "cmdFindPrevious";
            this.cmdFindPrevious.Size = new System.Drawing.Size(23, 22);
            this.cmdFindPrevious.Text = "Find previous";
            this.cmdFindPrevious.Click += new System.EventHandler(this.CmdFindPreviousClick);
            // 
            // cmdFindNext
            // 
            this.cmdFindNext.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdFindNext.Image = ((System.Drawing.Image)(resources.GetObject("cmdFindNext.Image")));
            this.cmdFindNext.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdFindNext.Name = "cmdFindNext";
            this.cmdFindNext.Size = new System.Drawing.Size(23, 22);
            this.cmdFindNext.Text = "Find next";
            this.cmdFindNext.Click += new System.EventHandler(this.CmdFindNextClick);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabel3
            // 
            this.toolStripLabel3.Name = "toolStripLabel3";
            this.toolStripLabel3.Size = new System.Drawing.Size(48, 22);
            this.toolStripLabel3.Text = "Replace";
            // 
            // txtReplace
            // 
            this.txtReplace.Name = "txtReplace";
            this.txtReplace.Size = new System.Drawing.Size(200, 25);
            // 
            // cmdReplace
            // 
            this.cmdReplace.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdReplace.Image = ((System.Drawing.Image)(resources.GetObject("cmdReplace.Image")));
            this.cmdReplace.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdReplace.Name = "cmdReplace";
            this.cmdReplace.Size = new System.Drawing.Size(23, 22);
            this.cmdReplace.Text = "Replace all";
            this.cmdReplace.Click += new System.EventHandler(this.CmdReplaceClick);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmdNew,
            this.cmdOpen,
            this.cmdSave,
            this.cmdSaveAs,
            this.toolStripSeparator1,
            this.cmdUndo,
            this.cmdRedo,
            this.cmdScanAttributes,
            this.cmdRun,
            this.cmdStop,
            this.toolStripSeparator2,
            this.toolStripSplitButton1,
            this.toolStripSeparator4,
            this.toolStripLabel1,
            this.cmbMode,
            this.toolStripSeparator3,
            this.cmdOptions,
            this.cmdShowManual});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(878, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // cmdNew
            // 
            this.cmdNew.Image = ((System.Drawing.Image)(resources.GetObject("cmdNew.Image")));
            this.cmdNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdNew.Name = "cmdNew";
            this.cmdNew.Size = new System.Drawing.Size(51, 22);
            this.cmdNew.Text = "New";
            this.cmdNew.Click += new System.EventHandler(this.cmdNew_Click);
            // 
            // cmdOpen
            // 
            this.cmdOpen.Image = ((System.Drawing.Image)(resources.GetObject("cmdOpen.Image")));
            this.cmdOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdOpen.Name = "cmdOpen";
            this.cmdOpen.Size = new System.Drawing.Size(68, 22);
            this.cmdOpen.Text = "Open";
            this.cmdOpen.ButtonClick += new System.EventHandler(this.cmdOpen_Click);
            this.cmdOpen.DropDownOpening += new System.EventHandler(this.cmdOpen_DropDownOpening);
            // 
            // cmdSave
            // 
            this.cmdSave.Image = ((System.Drawing.Image)(resources.GetObject("cmdSave.Image")));
            this.cmdSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdSave.Name = "cmdSave";
            this.cmdSave.Size = new System.Drawing.Size(51, 22);
            this.cmdSave.Text = "Save";
            this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
            // 
            // cmdSaveAs
            // 
            this.cmdSaveAs.Image = ((System.Drawing.Image)(resources.GetObject("cmdSaveAs.Image")));
            this.cmdSaveAs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdSaveAs.Name = "cmdSaveAs";
            this.cmdSaveAs.Size = new System.Drawing.Size(65, 22);
            this.cmdSaveAs.Text = "Save as";
            this.cmdSaveAs.Click += new System.EventHandler(this.cmdSaveAs_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // cmdUndo
            // 
            this.cmdUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdUndo.Image = ((System.Drawing.Image)(resources.GetObject("cmdUndo.Image")));
            this.cmdUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdUndo.Name = "cmdUndo";
            this.cmdUndo.Size = new System.Drawing.Size(23, 22);
            this.cmdUndo.Text = "Undo";
            this.cmdUndo.Click += new System.EventHandler(this.CmdUndoClick);
            // 
            // cmdRedo
            // 
            this.cmdRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdRedo.Image = ((System.Drawing.Image)(resources.GetObject("cmdRedo.Image")));
            this.cmdRedo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdRedo.Name = "cmdRedo";
            this.cmdRedo.Size = new System.Drawing.Size(23, 22);
            this.cmdRedo.Text = "Redo";
            this.cmdRedo.Click += new System.EventHandler(this.CmdRedoClick);
            // 
            // cmdScanAttributes
            // 
            this.cmdScanAttributes.Image = ((System.Drawing.Image)(resources.GetObject("cmdScanAttributes.Image")));
            this.cmdScanAttributes.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdScanAttributes.Name = "cmdScanAttributes";
            this.cmdScanAttributes.Size = new System.Drawing.Size(105, 22);
            this.cmdScanAttributes.Text = "Scan attributes";
            this.cmdScanAttributes.Click += new System.EventHandler(this.cmdScanAttributes_Click);
            // 
            // cmdRun
            // 
            this.cmdRun.Image = ((System.Drawing.Image)(resources.GetObject("cmdRun.Image")));
            this.cmdRun.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdRun.Name = "cmdRun";
            this.cmdRun.Size = new System.Drawing.Size(48, 22);
            this.cmdRun.Text = "Run";
            this.cmdRun.Click += new System.EventHandler(this.cmdRun_Click);
            // 
            // cmdStop
            // 
            this.cmdStop.Image = ((System.Drawing.Image)(resources.GetObject("cmdStop.Image")));
            this.cmdStop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdStop.Name = "cmdStop";
            this.cmdStop.Size = new System.Drawing.Size(51, 22);
            this.cmdStop.Text = "Stop";
            this.cmdStop.Click += new System.EventHandler(this.cmdStop_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripSplitButton1
            // 
            this.toolStripSplitButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.histogramFilterEditorToolStripMenuItem,
            this.autogenMergeToolToolStripMenuItem,
            this.lODQMIDCalculatoToolStripMenuItem,
            this.buildingTextureConfigurationEditorToolStripMenuItem});
            this.toolStripSplitButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripSplitButton1.Image")));
            this.toolStripSplitButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripSplitButton1.Name = "toolStripSplitButton1";
            this.toolStripSplitButton1.Size = new System.Drawing.Size(66, 22);
            this.toolStripSplitButton1.Text = "Tools";
            // 
            // histogramFilterEditorToolStripMenuItem
            // 
            this.histogramFilterEditorToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("histogramFilterEditorToolStripMenuItem.Image")));
            this.histogramFilterEditorToolStripMenuItem.Name = "histogramFilterEditorToolStripMenuItem";
            this.histogramFilterEditorToolStripMenuItem.Size = new System.Drawing.Size(279, 22);
            this.histogramFilterEditorToolStripMenuItem.Text = "Texture Filter Editor...";
            this.histogramFilterEditorToolStripMenuItem.Click += new System.EventHandler(this.histogramFilterEditorToolStripMenuItem_Click);
            // 
            // autogenMergeToolToolStripMenuItem
            // 
            this.autogenMergeToolToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("autogenMergeToolToolStripMenuItem.Image")));
            this.autogenMergeToolToolStripMenuItem.Name = "autogenMergeToolToolStripMenuItem";
            this.autogenMergeToolToolStripMenuItem.Size = new System.Drawing.Size(279, 22);
            this.autogenMergeToolToolStripMenuItem.Text = "Autogen Merge Tool...";
            this.autogenMergeToolToolStripMenuItem.Click += new System.EventHandler(this.autogenMergeToolToolStripMenuItem_Click);
            // 
            // lODQMIDCalculatoToolStripMenuItem
            // 
            this.lODQMIDCalculatoToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("lODQMIDCalculatoToolStripMenuItem.Image")));
            this.lODQMIDCalculatoToolStripMenuItem.Name = "lODQMIDCalculatoToolStripMenuItem";
            this.lODQMIDCalculatoToolStripMenuItem.Size = new System.Drawing.Size(279, 22);
            this.lODQMIDCalculatoToolStripMenuItem.Text = "LOD && QMID Calculator...";
            this.lODQMIDCalculatoToolStripMenuItem.Click += new System.EventHandler(this.LODQMIDCalculatoToolStripMenuItemClick);
            // 
            // buildingTextureConfigurationEditorToolStripMenuItem
            // 
            this.buildingTextureConfigurationEditorToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("buildingTextureConfigurationEditorToolStripMenuItem.Image")));
            this.buildingTextureConfigurationEditorToolStripMenuItem.Name = "buildingTextureConfigurationEditorToolStripMenuItem";
            this.buildingTextureConfigurationEditorToolStripMenuItem.Size = new System.Drawing.Size(279, 22);
            this.buildingTextureConfigurationEditorToolStripMenuItem.Text = "Building Texture Configuration Editor...";
            this.buildingTextureConfigurationEditorToolStripMenuItem.Click += new System.EventHandler(this.BuildingTextureConfigurationEditorToolStripMenuItemClick);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(38, 22);
            this.toolStripLabel1.Text = "Mode";
            // 
            // cmbMode
            // 
            this.cmbMode.Name = "cmbMode";
            this.cmbMode.Size = new System.Drawing.Size(75, 25);
            this.cmbMode.SelectedIndexChanged += new System.EventHandler(this.cmbMode_SelectedIndexChanged);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // cmdOptions
            // 
            this.cmdOptions.Image = ((System.Drawing.Image)(resources.GetObject("cmdOptions.Image")));
            this.cmdOptions.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdOptions.Name = "cmdOptions";
            this.cmdOptions.Size = new System.Drawing.Size(69, 22);
            this.cmdOptions.Text = "Options";
            this.cmdOptions.Click += new System.EventHandler(this.cmdOptions_Click);
            // 
            // cmdShowManual
            // 
            this.cmdShowManual.Image = ((System.Drawing.Image)(resources.GetObject("cmdShowManual.Image")));
            this.cmdShowManual.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdShowManual.Name = "cmdShowManual";
            this.cmdShowManual.Size = new System.Drawing.Size(99, 22);
            this.cmdShowManual.Text = "Show manual";
            this.cmdShowManual.Click += new System.EventHandler(this.cmdShowManual_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pgbProgress,
            this.txtStatus,
            this.lblAvailableMemory});
            this.statusStrip.Location = new System.Drawing.Point(0, 273);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(878, 22);
            this.statusStrip.TabIndex = 2;
            this.statusStrip.Visible = false;
            // 
            // pgbProgress
            // 
            this.pgbProgress.Name = "pgbProgress";
            this.pgbProgress.Size = new System.Drawing.Size(400, 16);
            // 
            // txtStatus
            // 
            this.txtStatus.Name = "txtStatus";
            this.txtStatus.Size = new System.Drawing.Size(461, 17);
            this.txtStatus.Spring = true;
            // 
            // lblAvailableMemory
            // 
            this.lblAvailableMemory.BackColor = System.Drawing.SystemColors.Control;
            this.lblAvailableMemory.Name = "lblAvailableMemory";
            this.lblAvailableMemory.Size = new System.Drawing.Size(0, 17);
            // 
            // eventLog1
            //
            this.eventLog1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.eventLog1.Location = new System.Drawing.Point(0, 0);
            this.eventLog1.Name = "eventLog1";
            this.eventLog1.Size = new System.Drawing.Size(878, 255);
            this.eventLog1.TabIndex = 0;
            // 
            // bwRun
            // 
            this.bwRun.WorkerReportsProgress = true;
            this.bwRun.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwRun_DoWork);
            this.bwRun.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bwRun_ProgressChanged);
            this.bwRun.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwRun_RunWorkerCompleted);
            // 
            // validateTimer
            // 
            this.validateTimer.Interval = 500;
            this.validateTimer.Tick += new System.EventHandler(this.validateTimer_Tick);
            // 
            // mnuSelectFile
            // 
            this.mnuSelectFile.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectFileToolStripMenuItem});
            this.mnuSelectFile.Name = "mnuSelectFile";
            this.mnuSelectFile.Size = new System.Drawing.Size(134, 26);
            // 
            // selectFileToolStripMenuItem
            // 
            this.selectFileToolStripMenuItem.Name = "selectFileToolStripMenuItem";
            this.selectFileToolStripMenuItem.Size = new System.Drawing.Size(133, 22);
            this.selectFileToolStripMenuItem.Text = "Select file...";
            this.selectFileToolStripMenuItem.Click += new System.EventHandler(this.selectFileToolStripMenuItem_Click);
            // 
            // mnuSelectFolder
            // 
            this.mnuSelectFolder.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectFolderToolStripMenuItem});
            this.mnuSelectFolder.Name = "mnuSelectFolder";
            this.mnuSelectFolder.Size = new System.Drawing.Size(149, 26);
            // 
            // selectFolderToolStripMenuItem
            // 
            this.selectFolderToolStripMenuItem.Name = "selectFolderToolStripMenuItem";
            this.selectFolderToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.selectFolderToolStripMenuItem.Text = "Select folder...";
            this.selectFolderToolStripMenuItem.Click += new System.EventHandler(this.selectFolderToolStripMenuItem_Click);
            // 
            // bwScan
            // 
            this.bwScan.WorkerReportsProgress = true;
            this.bwScan.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwScan_DoWork);
            this.bwScan.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bwScan_ProgressChanged);
            this.bwScan.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwScan_RunWorkerCompleted);
            // 
            // closeTimer
            // 
            this.closeTimer.Interval = 500;
            this.closeTimer.Tick += new System.EventHandler(this.closeTimer_Tick);
            // 
            // checkMemTimer
            // 
            this.checkMemTimer.Enabled = true;
            this.checkMemTimer.Interval = 5000;
            this.checkMemTimer.Tick += new System.EventHandler(this.checkMemTimer_Tick);
            // 
            // scanAttrTimer
            // 
            this.scanAttrTimer.Interval = 2000;
            this.scanAttrTimer.Tick += new System.EventHandler(this.ScanAttrTimerTick);
            // 
            // mnuSelectGUID
            // 
            this.mnuSelectGUID.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectGUIDToolStripMenuItem});
            this.mnuSelectGUID.Name = "mnuSelectGUID";
            this.mnuSelectGUID.Size = new System.Drawing.Size(145, 26);
            // 
            // selectGUIDToolStripMenuItem
            // 
            this.selectGUIDToolStripMenuItem.Name = "selectGUIDToolStripMenuItem";
            this.selectGUIDToolStripMenuItem.Size = new System.Drawing.Size(144, 22);
            this.selectGUIDToolStripMenuItem.Text = "Select GUID...";
            this.selectGUIDToolStripMenuItem.Click += new System.EventHandler(this.SelectGUIDToolStripMenuItemClick);
            // 
            // MainWindow
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(878, 562);
            this.Controls.Add(this.splitContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "MainWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "scenProc";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainWindow_FormClosing);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.txtConfiguration_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.txtConfiguration_DragEnter);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainWindowKeyDown);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.mnuSelectFile.ResumeLayout(false);
            this.mnuSelectFolder.ResumeLayout(false);
            this.mnuSelectGUID.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private TextEditorControl txtConfiguration;
        private EvviRex.EventLog.EventLog eventLog1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton cmdSave;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton cmdRun;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel txtStatus;
        private System.Windows.Forms.ToolStripProgressBar pgbProgress;
        private System.ComponentModel.BackgroundWorker bwRun;
        private System.Windows.Forms.Timer validateTimer;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton cmdOptions;
        private System.Windows.Forms.ContextMenuStrip mnuSelectFile;
        private System.Windows.Forms.ContextMenuStrip mnuSelectFolder;
        private System.Windows.Forms.ToolStripMenuItem selectFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectFolderToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton cmdSaveAs;
        private System.Windows.Forms.ToolStripButton cmdNew;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripComboBox cmbMode;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton cmdScanAttributes;
        private System.ComponentModel.BackgroundWorker bwScan;
        private System.Windows.Forms.ToolStripSplitButton cmdOpen;
        private System.Windows.Forms.ToolStripSplitButton toolStripSplitButton1;
        private System.Windows.Forms.ToolStripMenuItem histogramFilterEditorToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.Timer closeTimer;
        private System.Windows.Forms.ToolStripButton cmdShowManual;
        private System.Windows.Forms.ToolStripButton cmdStop;
        private System.Windows.Forms.Timer checkMemTimer;
        private System.Windows.Forms.ToolStripMenuItem autogenMergeToolToolStripMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel lblAvailableMemory;
        private System.Windows.Forms.ToolStripButton cmdUndo;
        private System.Windows.Forms.ToolStripButton cmdRedo;
        private System.Windows.Forms.Timer scanAttrTimer;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripTextBox txtFind;
        private System.Windows.Forms.ToolStripButton cmdFindPrevious;
        private System.Windows.Forms.ToolStripButton cmdFindNext;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripTextBox txtReplace;
        private System.Windows.Forms.ToolStripButton cmdReplace;
        private System.Windows.Forms.ToolStripLabel toolStripLabel2;
        private System.Windows.Forms.ToolStripLabel toolStripLabel3;
        private System.Windows.Forms.ContextMenuStrip mnuSelectGUID;
        private System.Windows.Forms.ToolStripMenuItem selectGUIDToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem lODQMIDCalculatoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem buildingTextureConfigurationEditorToolStripMenuItem;
    }
}
