namespace EvviRex.ModelConverterX.UI
{
    partial class MissingTextureFinder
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MissingTextureFinder));
            toolStrip1 = new System.Windows.Forms.ToolStrip();
            tlstiAddLibrary = new System.Windows.Forms.ToolStripButton();
            tlstiRemoveLibrary = new System.Windows.Forms.ToolStripButton();
            tlstiScan = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            tlstiMainTexture = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            tlstiSaveReport = new System.Windows.Forms.ToolStripButton();
            sptainer1 = new System.Windows.Forms.SplitContainer();
            lstLibraries = new System.Windows.Forms.ListBox();
            tvwTextures = new System.Windows.Forms.TreeView();
            chkOnlyMissing = new EvviRex.Utils.ToolStripCheckBox();
            toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)sptainer1).BeginInit();
            sptainer1.Panel1.SuspendLayout();
            sptainer1.Panel2.SuspendLayout();
            sptainer1.SuspendLayout();
            SuspendLayout();
            // 
            // toolStrip1
            // 
            toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { tlstiAddLibrary, tlstiRemoveLibrary, tlstiScan, chkOnlyMissing, toolStripSeparator1, tlstiMainTexture, toolStripSeparator2, tlstiSaveReport });
            toolStrip1.Location = new System.Drawing.Point(0, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Size = new System.Drawing.Size(631, 25);
            toolStrip1.TabIndex = 12;
            toolStrip1.Text = "toolStrip1";
            // 
            // tlstiAddLibrary
            // 
            tlstiAddLibrary.Image = (System.Drawing.Image)resources.GetObject("tlstiAddLibrary.Image");
            tlstiAddLibrary.ImageTransparentColor = System.Drawing.Color.Magenta;
            tlstiAddLibrary.Name = "tlstiAddLibrary";
            tlstiAddLibrary.Size = new System.Drawing.Size(85, 22);
            tlstiAddLibrary.Text = "Add library";
            tlstiAddLibrary.Click += tlstiAddLibrary_Click;
            // 
            // tlstiRemoveLibrary
            // 
            tlstiRemoveLibrary.Image = (System.Drawing.Image)resources.GetObject("tlstiRemoveLibrary.Image");
            tlstiRemoveLibrary.ImageTransparentColor = System.Drawing.Color.Magenta;
            tlstiRemoveLibrary.Name = "tlstiRemoveLibrary";
            tlstiRemoveLibrary.Size = new System.Drawing.Size(106, 22);
            tlstiRemoveLibrary.Text = "Remove library";
            tlstiRemoveLibrary.Click += tlstiRemoveLibrary_Click;
            // 
            // tlstiScan
            // 
            tlstiScan.Image = (System.Drawing.Image)resources.GetObject("tlstiScan.Image");
            tlstiScan.ImageTransparentColor = System.Drawing.Color.Magenta;
            tlstiScan.Name = "tlstiScan";
            tlstiScan.Size = new System.Drawing.Size(52, 22);
            tlstiScan.Text = "Scan";
            tlstiScan.Click += tlstiScan_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // tlstiMainTexture
            // 
            tlstiMainTexture.Image = (System.Drawing.Image)resources.GetObject("tlstiMainTexture.Image");
            tlstiMainTexture.ImageTransparentColor = System.Drawing.Color.Magenta;
            tlstiMainTexture.Name = "tlstiMainTexture";
            tlstiMainTexture.Size = new System.Drawing.Size(147, 22);
            tlstiMainTexture.Text = "Set main texture folder";
            tlstiMainTexture.Click += tlstiMainTexture_Click;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // tlstiSaveReport
            // 
            tlstiSaveReport.Image = (System.Drawing.Image)resources.GetObject("tlstiSaveReport.Image");
            tlstiSaveReport.ImageTransparentColor = System.Drawing.Color.Magenta;
            tlstiSaveReport.Name = "tlstiSaveReport";
            tlstiSaveReport.Size = new System.Drawing.Size(86, 22);
            tlstiSaveReport.Text = "Save report";
            tlstiSaveReport.Click += tlstiSaveReport_Click;
            // 
            // sptainer1
            // 
            sptainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            sptainer1.Location = new System.Drawing.Point(0, 25);
            sptainer1.Name = "sptainer1";
            // 
            // sptainer1.Panel1
            // 
            sptainer1.Panel1.Controls.Add(lstLibraries);
            // 
            // sptainer1.Panel2
            // 
            sptainer1.Panel2.Controls.Add(tvwTextures);
            sptainer1.Size = new System.Drawing.Size(631, 320);
            sptainer1.SplitterDistance = 210;
            sptainer1.SplitterWidth = 3;
            sptainer1.TabIndex = 13;
            // 
            // lstLibraries
            // 
            lstLibraries.Dock = System.Windows.Forms.DockStyle.Fill;
            lstLibraries.FormattingEnabled = true;
            lstLibraries.Location = new System.Drawing.Point(0, 0);
            lstLibraries.Name = "lstLibraries";
            lstLibraries.Size = new System.Drawing.Size(210, 320);
            lstLibraries.TabIndex = 1;
            lstLibraries.SelectedIndexChanged += lstLibraries_SelectedIndexChanged;
            // 
            // tvwTextures
            // 
            tvwTextures.Dock = System.Windows.Forms.DockStyle.Fill;
            tvwTextures.Location = new System.Drawing.Point(0, 0);
            tvwTextures.Name = "tvwTextures";
            tvwTextures.Size = new System.Drawing.Size(418, 320);
            tvwTextures.TabIndex = 0;
            // 
            // chkOnlyMissing
            // 
            chkOnlyMissing.Checked = false;
            chkOnlyMissing.Name = "chkOnlyMissing";
            chkOnlyMissing.Size = new System.Drawing.Size(126, 22);
            chkOnlyMissing.Text = "Only show missing";
            // 
            // MissingTextureFinder
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(631, 345);
            Controls.Add(sptainer1);
            Controls.Add(toolStrip1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "MissingTextureFinder";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Missing Texture Finder";
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            sptainer1.Panel1.ResumeLayout(false);
            sptainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)sptainer1).EndInit();
            sptainer1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.SplitContainer sptainer1;
        private System.Windows.Forms.ListBox lstLibraries;
        private System.Windows.Forms.ToolStripButton tlstiAddLibrary;
        private System.Windows.Forms.ToolStripButton tlstiRemoveLibrary;
        private System.Windows.Forms.ToolStripButton tlstiScan;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.TreeView tvwTextures;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton tlstiMainTexture;
        private System.Windows.Forms.ToolStripButton tlstiSaveReport;
    }
}
