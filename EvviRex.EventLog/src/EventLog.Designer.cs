namespace EvviRex.EventLog
{
    partial class EventLog
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new(typeof(EventLog));
            mnuLogCopy = new System.Windows.Forms.ContextMenuStrip(this.components);
            copyEntryToClipboardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            tlstLog = new System.Windows.Forms.ToolStrip();
            cmdSaveLog = new System.Windows.Forms.ToolStripButton();
            cmdClearLog = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            cmbFilterLog = new System.Windows.Forms.ToolStripComboBox();
            logDataGrid = new System.Windows.Forms.DataGridView();
            mnuLogCopy.SuspendLayout();
            tlstLog.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(logDataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // mnuLogCopy
            // 
            mnuLogCopy.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { copyEntryToClipboardToolStripMenuItem });
            mnuLogCopy.Name = "mnuLogCopy";
            mnuLogCopy.Size = new System.Drawing.Size(200, 26);
            mnuLogCopy.Opening += this.mnuLogCopy_Opening;
            // 
            // copyEntryToClipboardToolStripMenuItem
            // 
            copyEntryToClipboardToolStripMenuItem.Name = "copyEntryToClipboardToolStripMenuItem";
            copyEntryToClipboardToolStripMenuItem.Size = new System.Drawing.Size(199, 22);
            copyEntryToClipboardToolStripMenuItem.Text = "&Copy entry to clipboard";
            copyEntryToClipboardToolStripMenuItem.Click += this.copyEntryToClipboardToolStripMenuItem_Click;
            // 
            // tlstLog
            // 
            tlstLog.Dock = System.Windows.Forms.DockStyle.Bottom;
            tlstLog.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            tlstLog.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { cmdSaveLog, cmdClearLog, toolStripSeparator1, cmbFilterLog });
            tlstLog.Location = new System.Drawing.Point(0, 405);
            tlstLog.Name = "tlstLog";
            tlstLog.Size = new System.Drawing.Size(564, 25);
            tlstLog.TabIndex = 13;
            tlstLog.Text = "tlstLog";
            // 
            // cmdSaveLog
            // 
            cmdSaveLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            cmdSaveLog.Image = (System.Drawing.Image)resources.GetObject("cmdSaveLog.Image");
            cmdSaveLog.ImageTransparentColor = System.Drawing.Color.Magenta;
            cmdSaveLog.Name = "cmdSaveLog";
            cmdSaveLog.Size = new System.Drawing.Size(23, 22);
            cmdSaveLog.Text = "Save event log to file";
            cmdSaveLog.Click += this.cmdSaveLog_Click;
            // 
            // cmdClearLog
            // 
            cmdClearLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            cmdClearLog.Image = (System.Drawing.Image)resources.GetObject("cmdClearLog.Image");
            cmdClearLog.ImageTransparentColor = System.Drawing.Color.Magenta;
            cmdClearLog.Name = "cmdClearLog";
            cmdClearLog.Size = new System.Drawing.Size(23, 22);
            cmdClearLog.Text = "Clear event log";
            cmdClearLog.Click += this.cmdClearLog_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // cmbFilterLog
            // 
            cmbFilterLog.Items.AddRange(new object[] { "Any", "Info", "Warning", "Error" });
            cmbFilterLog.Name = "cmbFilterLog";
            cmbFilterLog.Size = new System.Drawing.Size(121, 25);
            cmbFilterLog.Text = "Set event log filter level";
            cmbFilterLog.TextChanged += this.cmbFilterLog_TextChanged;
            // 
            // logDataGrid
            // 
            logDataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            logDataGrid.Location = new System.Drawing.Point(0, 0);
            logDataGrid.Name = "logDataGrid";
            logDataGrid.Size = new System.Drawing.Size(564, 405);
            logDataGrid.TabIndex = 14;
            logDataGrid.CellFormatting += this.logGridView_CellFormatting;
            logDataGrid.DoubleClick += LogDataGridOnDoubleClick;
            // 
            // EventLog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(logDataGrid);
            this.Controls.Add(tlstLog);
            this.Size = new System.Drawing.Size(564, 430);
            mnuLogCopy.ResumeLayout(false);
            tlstLog.ResumeLayout(false);
            tlstLog.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(logDataGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.DataGridView logDataGrid;
        private System.Windows.Forms.ToolStrip tlstLog;
        private System.Windows.Forms.ToolStripButton cmdSaveLog;
        private System.Windows.Forms.ToolStripButton cmdClearLog;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripComboBox cmbFilterLog;
        private System.Windows.Forms.ContextMenuStrip mnuLogCopy;
        private System.Windows.Forms.ToolStripMenuItem copyEntryToClipboardToolStripMenuItem;
    }
}
