namespace EvviRex.ModelConverterX.UI
{
    partial class EarthCurveEditorForm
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

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EarthCurveEditorForm));
            lblGeomrtryMode = new System.Windows.Forms.Label();
            cmbGeometryMode = new System.Windows.Forms.ComboBox();
            lblAttachedObjectMode = new System.Windows.Forms.Label();
            cmbAttachedObjectMode = new System.Windows.Forms.ComboBox();
            cmdCorrect = new System.Windows.Forms.Button();
            locationControl1 = new LocationControl();
            SuspendLayout();
            // 
            // lblGeomrtryMode
            // 
            lblGeomrtryMode.AutoSize = true;
            lblGeomrtryMode.Location = new System.Drawing.Point(12, 15);
            lblGeomrtryMode.Name = "lblGeomrtryMode";
            lblGeomrtryMode.Size = new System.Drawing.Size(331, 19);
            lblGeomrtryMode.TabIndex = 26;
            lblGeomrtryMode.TabStop = true;
            lblGeomrtryMode.Text = "Geometry correction mode:";
            // 
            // cmbGeometryMode
            // 
            cmbGeometryMode.AutoSize = true;
            cmbGeometryMode.Location = new System.Drawing.Point(185, 12);
            cmbGeometryMode.Name = "cmbGeometryMode";
            cmbGeometryMode.Size = new System.Drawing.Size(120, 19);
            cmbGeometryMode.TabIndex = 27;
            cmbGeometryMode.TabStop = true;
            // 
            // lblAttachedObjectMode
            // 
            lblAttachedObjectMode.AutoSize = true;
            lblAttachedObjectMode.Location = new System.Drawing.Point(12, 46);
            lblAttachedObjectMode.Name = "lblAttachedObjectMode";
            lblAttachedObjectMode.Size = new System.Drawing.Size(261, 19);
            lblAttachedObjectMode.TabIndex = 28;
            lblAttachedObjectMode.Text = "Attachpoint correction mode:";
            // 
            // cmbAttachedObjectMode
            // 
            cmbAttachedObjectMode.AutoSize = true;
            cmbAttachedObjectMode.Location = new System.Drawing.Point(185, 43);
            cmbAttachedObjectMode.Name = "cmbAttachedObjectMode";
            cmbAttachedObjectMode.Size = new System.Drawing.Size(120, 19);
            cmbAttachedObjectMode.TabIndex = 29;
            // 
            // cmdCorrect
            // 
            cmdCorrect.Location = new System.Drawing.Point(12, 71);
            cmdCorrect.Name = "cmdCorrect";
            cmdCorrect.Size = new System.Drawing.Size(150, 23);
            cmdCorrect.TabIndex = 30;
            cmdCorrect.Text = "Apply correction";
            cmdCorrect.UseVisualStyleBackColor = true;
            cmdCorrect.Click += cmdCorrect_Click;
            // 
            // locationControl1
            // 
            locationControl1.Location = new System.Drawing.Point(376, 12);
            locationControl1.Name = "locationControl1";
            locationControl1.RequireAbsoluteAltitude = true;
            locationControl1.Size = new System.Drawing.Size(191, 223);
            locationControl1.TabIndex = 31;
            // 
            // EarthCurveEditorForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(574, 238);
            Controls.Add(locationControl1);
            Controls.Add(cmdCorrect);
            Controls.Add(cmbAttachedObjectMode);
            Controls.Add(lblAttachedObjectMode);
            Controls.Add(cmbGeometryMode);
            Controls.Add(lblGeomrtryMode);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Text = "Earth Curve Editor";
            Name = "EarthCurveEditor";
            FormClosing += EarthCurveEditorForm_FormClosing;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
        private System.Windows.Forms.Label lblGeomrtryMode;
        private System.Windows.Forms.ComboBox cmbGeometryMode;
        private System.Windows.Forms.Label lblAttachedObjectMode;
        private System.Windows.Forms.ComboBox cmbAttachedObjectMode;
        private System.Windows.Forms.Button cmdCorrect;
        private LocationControl locationControl1;
    }
}
