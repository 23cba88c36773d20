namespace EvviRex.ModelConverterX.UI
{
    partial class BatchConvertForm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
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
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BatchConvertForm));
            this.grpInput = new System.Windows.Forms.GroupBox();
            this.cmdClear = new System.Windows.Forms.Button();
            this.cmdRemove = new System.Windows.Forms.Button();
            this.cmdAdd = new System.Windows.Forms.Button();
            this.lstFiles = new System.Windows.Forms.ListBox();
            this.grpOutput = new System.Windows.Forms.GroupBox();
            this.chkSaveLog = new System.Windows.Forms.CheckBox();
            this.chkExportFiles = new System.Windows.Forms.CheckBox();
            this.cmdLoad = new System.Windows.Forms.Button();
            this.cmdSave = new System.Windows.Forms.Button();
            this.optScenery = new System.Windows.Forms.RadioButton();
            this.optObjects = new System.Windows.Forms.RadioButton();
            this.cmdProcess = new System.Windows.Forms.Button();
            this.cmdFolderSelect = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.txtOutputFolder = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cmbExporter = new System.Windows.Forms.ComboBox();
            this.grpOperator = new System.Windows.Forms.GroupBox();
            this.cmdRemoveOperator = new System.Windows.Forms.Button();
            this.cmdAddOperator = new System.Windows.Forms.Button();
            this.pgdOperator = new System.Windows.Forms.PropertyGrid();
            this.lstOperator = new System.Windows.Forms.ListBox();
            this.grpInput.SuspendLayout();
            this.grpOutput.SuspendLayout();
            this.grpOperator.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpInput
            // 
            this.grpInput.Controls.Add(this.cmdClear);
            this.grpInput.Controls.Add(this.cmdRemove);
            this.grpInput.Controls.Add(this.cmdAdd);
            this.grpInput.Controls.Add(this.lstFiles);
            this.grpInput.Location = new System.Drawing.Point(12, 12);
            this.grpInput.Name = "grpInput";
            this.grpInput.Size = new System.Drawing.Size(290, 343);
            this.grpInput.TabIndex = 9;
            this.grpInput.TabStop = false;
            this.grpInput.Text = "Input";
            // 
            // cmdClear
            // 
            this.cmdClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdClear.Location = new System.Drawing.Point(196, 314);
            this.cmdClear.Name = "cmdClear";
            this.cmdClear.Size = new System.Drawing.Size(88, 23);
            this.cmdClear.TabIndex = 6;
            this.cmdClear.Text = "Clear";
            this.cmdClear.UseVisualStyleBackColor = true;
            this.cmdClear.Click += new System.EventHandler(this.cmdClear_Click);
            // 
            // cmdRemove
            // 
            this.cmdRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdRemove.Location = new System.Drawing.Point(100, 314);
            this.cmdRemove.Name = "cmdRemove";
            this.cmdRemove.Size = new System.Drawing.Size(88, 23);
            this.cmdRemove.TabIndex = 5;
            this.cmdRemove.Text = "Remove";
            this.cmdRemove.UseVisualStyleBackColor = true;
            this.cmdRemove.Click += new System.EventHandler(this.cmdRemove_Click);
            // 
            // cmdAdd
            // 
            this.cmdAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdAdd.Location = new System.Drawing.Point(6, 314);
            this.cmdAdd.Name = "cmdAdd";
            this.cmdAdd.Size = new System.Drawing.Size(88, 23);
            this.cmdAdd.TabIndex = 4;
            this.cmdAdd.Text = "Add...";
            this.cmdAdd.UseVisualStyleBackColor = true;
            this.cmdAdd.Click += new System.EventHandler(this.cmdAdd_Click);
            // 
            // lstFiles
            // 
            this.lstFiles.AllowDrop = true;
            this.lstFiles.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lstFiles.FormattingEnabled = true;
            this.lstFiles.HorizontalScrollbar = true;
            this.lstFiles.Location = new System.Drawing.Point(6, 19);
            this.lstFiles.Name = "lstFiles";
            this.lstFiles.Size = new System.Drawing.Size(278, 277);
            this.lstFiles.TabIndex = 0;
            this.lstFiles.SelectedIndexChanged += new System.EventHandler(this.lstFiles_SelectedIndexChanged);
            this.lstFiles.DragDrop += new System.Windows.Forms.DragEventHandler(this.lstFiles_DragDrop);
            this.lstFiles.DragEnter += new System.Windows.Forms.DragEventHandler(this.lstFiles_DragEnter);
            // 
            // grpOutput
            // 
            this.grpOutput.Controls.Add(this.chkSaveLog);
            this.grpOutput.Controls.Add(this.chkExportFiles);
            this.grpOutput.Controls.Add(this.cmdLoad);
            this.grpOutput.Controls.Add(this.cmdSave);
            this.grpOutput.Controls.Add(this.optScenery);
            this.grpOutput.Controls.Add(this.optObjects);
            this.grpOutput.Controls.Add(this.cmdProcess);
            this.grpOutput.Controls.Add(this.cmdFolderSelect);
            this.grpOutput.Controls.Add(this.label3);
            this.grpOutput.Controls.Add(this.txtOutputFolder);
            this.grpOutput.Controls.Add(this.label2);
            this.grpOutput.Controls.Add(this.cmbExporter);
            this.grpOutput.Location = new System.Drawing.Point(308, 228);
            this.grpOutput.Name = "grpOutput";
            this.grpOutput.Size = new System.Drawing.Size(438, 127);
            this.grpOutput.TabIndex = 10;
            this.grpOutput.TabStop = false;
            this.grpOutput.Text = "Output";
            // 
            // chkSaveLog
            // 
            this.chkSaveLog.AutoSize = true;
            this.chkSaveLog.Location = new System.Drawing.Point(96, 19);
            this.chkSaveLog.Name = "chkSaveLog";
            this.chkSaveLog.Size = new System.Drawing.Size(89, 17);
            this.chkSaveLog.TabIndex = 20;
            this.chkSaveLog.Text = "Save log files";
            this.chkSaveLog.UseVisualStyleBackColor = true;
            // 
            // chkExportFiles
            // 
            this.chkExportFiles.AutoSize = true;
            this.chkExportFiles.Checked = true;
            this.chkExportFiles.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkExportFiles.Location = new System.Drawing.Point(8, 19);
            this.chkExportFiles.Name = "chkExportFiles";
            this.chkExportFiles.Size = new System.Drawing.Size(77, 17);
            this.chkExportFiles.TabIndex = 19;
            this.chkExportFiles.Text = "Export files";
            this.chkExportFiles.UseVisualStyleBackColor = true;
            this.chkExportFiles.CheckedChanged += new System.EventHandler(this.chkExportFiles_CheckedChanged);
            // 
            // cmdLoad
            // 
            this.cmdLoad.Image = ((System.Drawing.Image)(resources.GetObject("cmdLoad.Image")));
            this.cmdLoad.Location = new System.Drawing.Point(398, 92);
            this.cmdLoad.Name = "cmdLoad";
            this.cmdLoad.Size = new System.Drawing.Size(28, 28);
            this.cmdLoad.TabIndex = 18;
            this.cmdLoad.UseVisualStyleBackColor = true;
            this.cmdLoad.Click += new System.EventHandler(this.cmdLoad_Click);
            // 
            // cmdSave
            // 
            this.cmdSave.Image = ((System.Drawing.Image)(resources.GetObject("cmdSave.Image")));
            this.cmdSave.Location = new System.Drawing.Point(364, 92);
            this.cmdSave.Name = "cmdSave";
            this.cmdSave.Size = new System.Drawing.Size(28, 28);
            this.cmdSave.TabIndex = 17;
            this.cmdSave.UseVisualStyleBackColor = true;
            this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
            // 
            // optScenery
            // 
            this.optScenery.AutoSize = true;
            this.optScenery.Location = new System.Drawing.Point(157, 95);
            this.optScenery.Name = "optScenery";
            this.optScenery.Size = new System.Drawing.Size(95, 17);
            this.optScenery.TabIndex = 16;
            this.optScenery.Text = "Export scenery";
            this.optScenery.UseVisualStyleBackColor = true;
            this.optScenery.CheckedChanged += new System.EventHandler(this.optObjectScenery_CheckedChanged);
            // 
            // optObjects
            // 
            this.optObjects.AutoSize = true;
            this.optObjects.Checked = true;
            this.optObjects.Location = new System.Drawing.Point(59, 95);
            this.optObjects.Name = "optObjects";
            this.optObjects.Size = new System.Drawing.Size(92, 17);
            this.optObjects.TabIndex = 15;
            this.optObjects.TabStop = true;
            this.optObjects.Text = "Export objects";
            this.optObjects.UseVisualStyleBackColor = true;
            this.optObjects.CheckedChanged += new System.EventHandler(this.optObjectScenery_CheckedChanged);
            // 
            // cmdProcess
            // 
            this.cmdProcess.Location = new System.Drawing.Point(258, 92);
            this.cmdProcess.Name = "cmdProcess";
            this.cmdProcess.Size = new System.Drawing.Size(100, 23);
            this.cmdProcess.TabIndex = 14;
            this.cmdProcess.Text = "Process";
            this.cmdProcess.UseVisualStyleBackColor = true;
            this.cmdProcess.Click += new System.EventHandler(this.cmdProcess_Click);
            // 
            // cmdFolderSelect
            // 
            this.cmdFolderSelect.Location = new System.Drawing.Point(406, 41);
            this.cmdFolderSelect.Name = "cmdFolderSelect";
            this.cmdFolderSelect.Size = new System.Drawing.Size(24, 20);
            this.cmdFolderSelect.TabIndex = 13;
            this.cmdFolderSelect.Text = "...";
            this.cmdFolderSelect.UseVisualStyleBackColor = true;
            this.cmdFolderSelect.Click += new System.EventHandler(this.cmdFolderSelect_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(4, 45);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(39, 13);
            this.label3.TabIndex = 12;
            this.label3.Text = "Folder:";
            // 
            // txtOutputFolder
            // 
            this.txtOutputFolder.Location = new System.Drawing.Point(59, 42);
            this.txtOutputFolder.Name = "txtOutputFolder";
            this.txtOutputFolder.Size = new System.Drawing.Size(341, 20);
            this.txtOutputFolder.TabIndex = 11;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 71);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(38, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "Writer:";
            // 
            // cmbExporter
            // 
            this.cmbExporter.FormattingEnabled = true;
            this.cmbExporter.Location = new System.Drawing.Point(59, 68);
            this.cmbExporter.Name = "cmbExporter";
            this.cmbExporter.Size = new System.Drawing.Size(371, 21);
            this.cmbExporter.TabIndex = 9;
            // 
            // grpOperator
            // 
            this.grpOperator.Controls.Add(this.cmdRemoveOperator);
            this.grpOperator.Controls.Add(this.cmdAddOperator);
            this.grpOperator.Controls.Add(this.pgdOperator);
            this.grpOperator.Controls.Add(this.lstOperator);
            this.grpOperator.Location = new System.Drawing.Point(308, 12);
            this.grpOperator.Name = "grpOperator";
            this.grpOperator.Size = new System.Drawing.Size(438, 210);
            this.grpOperator.TabIndex = 11;
            this.grpOperator.TabStop = false;
            this.grpOperator.Text = "Operator";
            // 
            // cmdRemoveOperator
            // 
            this.cmdRemoveOperator.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdRemoveOperator.Location = new System.Drawing.Point(96, 181);
            this.cmdRemoveOperator.Name = "cmdRemoveOperator";
            this.cmdRemoveOperator.Size = new System.Drawing.Size(75, 23);
            this.cmdRemoveOperator.TabIndex = 7;
            this.cmdRemoveOperator.Text = "Remove";
            this.cmdRemoveOperator.UseVisualStyleBackColor = true;
            this.cmdRemoveOperator.Click += new System.EventHandler(this.cmdRemoveOperator_Click);
            // 
            // cmdAddOperator
            // 
            this.cmdAddOperator.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdAddOperator.Location = new System.Drawing.Point(10, 181);
            this.cmdAddOperator.Name = "cmdAddOperator";
            this.cmdAddOperator.Size = new System.Drawing.Size(75, 23);
            this.cmdAddOperator.TabIndex = 6;
            this.cmdAddOperator.Text = "Add...";
            this.cmdAddOperator.UseVisualStyleBackColor = true;
            this.cmdAddOperator.Click += new System.EventHandler(this.cmdAddOperator_Click);
            // 
            // pgdOperator
            // 
            this.pgdOperator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.pgdOperator.Location = new System.Drawing.Point(177, 19);
            this.pgdOperator.Name = "pgdOperator";
            this.pgdOperator.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
            this.pgdOperator.Size = new System.Drawing.Size(255, 185);
            this.pgdOperator.TabIndex = 1;
            this.pgdOperator.ToolbarVisible = false;
            // 
            // lstOperator
            // 
            this.lstOperator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lstOperator.FormattingEnabled = true;
            this.lstOperator.Location = new System.Drawing.Point(10, 19);
            this.lstOperator.Name = "lstOperator";
            this.lstOperator.Size = new System.Drawing.Size(161, 160);
            this.lstOperator.TabIndex = 0;
            this.lstOperator.SelectedIndexChanged += new System.EventHandler(this.lstOperator_SelectedIndexChanged);
            // 
            // BatchConvertForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(758, 366);
            this.Controls.Add(this.grpOperator);
            this.Controls.Add(this.grpOutput);
            this.Controls.Add(this.grpInput);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BatchConvertForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Batch Process";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BatchConvertForm_FormClosing);
            this.grpInput.ResumeLayout(false);
            this.grpOutput.ResumeLayout(false);
            this.grpOutput.PerformLayout();
            this.grpOperator.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.GroupBox grpInput;
        private System.Windows.Forms.Button cmdClear;
        private System.Windows.Forms.Button cmdRemove;
        private System.Windows.Forms.Button cmdAdd;
        private System.Windows.Forms.ListBox lstFiles;
        private System.Windows.Forms.GroupBox grpOutput;
        private System.Windows.Forms.ComboBox cmbExporter;
        private System.Windows.Forms.Button cmdFolderSelect;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtOutputFolder;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button cmdProcess;
        private System.Windows.Forms.RadioButton optScenery;
        private System.Windows.Forms.RadioButton optObjects;
        private System.Windows.Forms.GroupBox grpOperator;
        private System.Windows.Forms.Button cmdRemoveOperator;
        private System.Windows.Forms.Button cmdAddOperator;
        private System.Windows.Forms.PropertyGrid pgdOperator;
        private System.Windows.Forms.ListBox lstOperator;
        private System.Windows.Forms.Button cmdSave;
        private System.Windows.Forms.Button cmdLoad;
        private System.Windows.Forms.CheckBox chkExportFiles;
        private System.Windows.Forms.CheckBox chkSaveLog;
    }
}
