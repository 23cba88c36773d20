namespace EvviRex.scenProc
{
    partial class MainWindow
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindow));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.txtConfiguration = new DigitalRune.Windows.TextEditor.TextEditorControl();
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
            this.batchRunGeneratorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.autogenMergeToolToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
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
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.mnuSelectFile.SuspendLayout();
            this.mnuSelectFolder.SuspendLayout();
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
            this.splitContainer1.Panel1.Controls.Add(this.toolStrip1);
            this.splitContainer1.Panel1.Controls.Add(this.statusStrip);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.eventLog1);
            this.splitContainer1.Size = new System.Drawing.Size(878, 562);
            this.splitContainer1.SplitterDistance = 295;
            this.splitContainer1.TabIndex = 0;
            // 
            // txtConfiguration
            // 
            this.txtConfiguration.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtConfiguration.IsIconBarVisible = true;
            this.txtConfiguration.Location = new System.Drawing.Point(0, 25);
            this.txtConfiguration.Name = "txtConfiguration";
            this.txtConfiguration.ShowLineNumbers = false;
            this.txtConfiguration.ShowVRuler = false;
            this.txtConfiguration.Size = new System.Drawing.Size(878, 270);
            this.txtConfiguration.TabIndex = 0;
            this.txtConfiguration.CompletionRequest += new System.EventHandler<DigitalRune.Windows.TextEditor.Completion.CompletionEventArgs>(this.txtConfiguration_CompletionRequest);
            this.txtConfiguration.ToolTipRequest += new System.EventHandler<DigitalRune.Windows.TextEditor.ToolTipRequestEventArgs>(this.txtConfiguration_ToolTipRequest);
            this.txtConfiguration.ContextMenuRequest += new System.Windows.Forms.MouseEventHandler(this.txtConfiguration_ContextMenuRequest);
            this.txtConfiguration.DocumentChanged += new System.EventHandler<DigitalRune.Windows.TextEditor.Document.DocumentEventArgs>(this.txtConfiguration_DocumentChanged);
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
            this.cmdNew.Image = global::EvviRex.scenProc.Properties.Resources.document_new;
            this.cmdNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdNew.Name = "cmdNew";
            this.cmdNew.Size = new System.Drawing.Size(51, 22);
            this.cmdNew.Text = "New";
            this.cmdNew.Click += new System.EventHandler(this.cmdNew_Click);
            // 
            // cmdOpen
            // 
            this.cmdOpen.Image = global::EvviRex.scenProc.Properties.Resources.document_open;
            this.cmdOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdOpen.Name = "cmdOpen";
            this.cmdOpen.Size = new System.Drawing.Size(68, 22);
            this.cmdOpen.Text = "Open";
            this.cmdOpen.ButtonClick += new System.EventHandler(this.cmdOpen_Click);
            this.cmdOpen.DropDownOpening += new System.EventHandler(this.cmdOpen_DropDownOpening);
            // 
            // cmdSave
            // 
            this.cmdSave.Image = global::EvviRex.scenProc.Properties.Resources.document_save;
            this.cmdSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdSave.Name = "cmdSave";
            this.cmdSave.Size = new System.Drawing.Size(51, 22);
            this.cmdSave.Text = "Save";
            this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
            // 
            // cmdSaveAs
            // 
            this.cmdSaveAs.Image = global::EvviRex.scenProc.Properties.Resources.document_save_as;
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
            this.cmdUndo.Image = global::EvviRex.scenProc.Properties.Resources.edit_undo;
            this.cmdUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdUndo.Name = "cmdUndo";
            this.cmdUndo.Size = new System.Drawing.Size(23, 22);
            this.cmdUndo.Text = "Undo";
            this.cmdUndo.Click += new System.EventHandler(this.CmdUndoClick);
            // 
            // cmdRedo
            // 
            this.cmdRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdRedo.Image = global::EvviRex.scenProc.Properties.Resources.edit_redo;
            this.cmdRedo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdRedo.Name = "cmdRedo";
            this.cmdRedo.Size = new System.Drawing.Size(23, 22);
            this.cmdRedo.Text = "Redo";
            this.cmdRedo.Click += new System.EventHandler(this.CmdRedoClick);
            // 
            // cmdScanAttributes
            // 
            this.cmdScanAttributes.Image = global::EvviRex.scenProc.Properties.Resources.edit_find;
            this.cmdScanAttributes.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdScanAttributes.Name = "cmdScanAttributes";
            this.cmdScanAttributes.Size = new System.Drawing.Size(105, 22);
            this.cmdScanAttributes.Text = "Scan attributes";
            this.cmdScanAttributes.Click += new System.EventHandler(this.cmdScanAttributes_Click);
            // 
            // cmdRun
            // 
            this.cmdRun.Image = global::EvviRex.scenProc.Properties.Resources.play;
            this.cmdRun.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdRun.Name = "cmdRun";
            this.cmdRun.Size = new System.Drawing.Size(48, 22);
            this.cmdRun.Text = "Run";
            this.cmdRun.Click += new System.EventHandler(this.cmdRun_Click);
            // 
            // cmdStop
            // 
            this.cmdStop.Image = global::EvviRex.scenProc.Properties.Resources.process_stop;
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
            this.toolStripSplitButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripSplitButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.histogramFilterEditorToolStripMenuItem,
            this.batchRunGeneratorToolStripMenuItem,
            this.autogenMergeToolToolStripMenuItem});
            this.toolStripSplitButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripSplitButton1.Image")));
            this.toolStripSplitButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripSplitButton1.Name = "toolStripSplitButton1";
            this.toolStripSplitButton1.Size = new System.Drawing.Size(52, 22);
            this.toolStripSplitButton1.Text = "Tools";
            // 
            // histogramFilterEditorToolStripMenuItem
            // 
            this.histogramFilterEditorToolStripMenuItem.Name = "histogramFilterEditorToolStripMenuItem";
            this.histogramFilterEditorToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.histogramFilterEditorToolStripMenuItem.Text = "Texture Filter Editor...";
            this.histogramFilterEditorToolStripMenuItem.Click += new System.EventHandler(this.histogramFilterEditorToolStripMenuItem_Click);
            // 
            // batchRunGeneratorToolStripMenuItem
            // 
            this.batchRunGeneratorToolStripMenuItem.Name = "batchRunGeneratorToolStripMenuItem";
            this.batchRunGeneratorToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.batchRunGeneratorToolStripMenuItem.Text = "Batch Run Generator...";
            this.batchRunGeneratorToolStripMenuItem.Click += new System.EventHandler(this.batchRunGeneratorToolStripMenuItem_Click);
            // 
            // autogenMergeToolToolStripMenuItem
            // 
            this.autogenMergeToolToolStripMenuItem.Name = "autogenMergeToolToolStripMenuItem";
            this.autogenMergeToolToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
            this.autogenMergeToolToolStripMenuItem.Text = "Autogen Merge Tool...";
            this.autogenMergeToolToolStripMenuItem.Click += new System.EventHandler(this.autogenMergeToolToolStripMenuItem_Click);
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
            this.cmdOptions.Image = global::EvviRex.scenProc.Properties.Resources.document_properties;
            this.cmdOptions.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdOptions.Name = "cmdOptions";
            this.cmdOptions.Size = new System.Drawing.Size(69, 22);
            this.cmdOptions.Text = "Options";
            this.cmdOptions.Click += new System.EventHandler(this.cmdOptions_Click);
            // 
            // cmdShowManual
            // 
            this.cmdShowManual.Image = global::EvviRex.scenProc.Properties.Resources.help_browser;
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
            this.statusStrip.Size = new System.Drawing.Size(832, 22);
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
            this.txtStatus.Size = new System.Drawing.Size(415, 17);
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
            this.eventLog1.Size = new System.Drawing.Size(878, 263);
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
            this.validateTimer.Interval = 250;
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
            // MainWindow
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(878, 562);
            this.Controls.Add(this.splitContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "scenProc";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainWindow_FormClosing);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.txtConfiguration_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.txtConfiguration_DragEnter);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.mnuSelectFile.ResumeLayout(false);
            this.mnuSelectFolder.ResumeLayout(false);
            this.ResumeLayout(false);

        }


        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private DigitalRune.Windows.TextEditor.TextEditorControl txtConfiguration;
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
        private System.Windows.Forms.ToolStripMenuItem batchRunGeneratorToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton cmdShowManual;
        private System.Windows.Forms.ToolStripButton cmdStop;
        private System.Windows.Forms.Timer checkMemTimer;
        private System.Windows.Forms.ToolStripMenuItem autogenMergeToolToolStripMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel lblAvailableMemory;
        private System.Windows.Forms.ToolStripButton cmdUndo;
        private System.Windows.Forms.ToolStripButton cmdRedo;

    }
}
