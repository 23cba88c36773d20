namespace EvviRex.ModelConverterX.UI
{
    partial class GenerateObjectReportForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GenerateObjectReportForm));
            this.grpObjects = new System.Windows.Forms.GroupBox();
            this.optAllObjectsScenery = new System.Windows.Forms.RadioButton();
            this.optCurrentObject = new System.Windows.Forms.RadioButton();
            this.grpImage = new System.Windows.Forms.GroupBox();
            this.txtHeight = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtWidth = new System.Windows.Forms.NumericUpDown();
            this.cmdGenerate = new System.Windows.Forms.Button();
            this.grpOutput = new System.Windows.Forms.GroupBox();
            this.chkShowOutput = new System.Windows.Forms.CheckBox();
            this.cmdBrowse = new System.Windows.Forms.Button();
            this.txtOutputFile = new System.Windows.Forms.TextBox();
            this.grpInclude = new System.Windows.Forms.GroupBox();
            this.chkAttachedObjects = new System.Windows.Forms.CheckBox();
            this.chkTextures = new System.Windows.Forms.CheckBox();
            this.chkLevelOfDetail = new System.Windows.Forms.CheckBox();
            this.chkImage = new System.Windows.Forms.CheckBox();
            this.grpObjects.SuspendLayout();
            this.grpImage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtHeight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtWidth)).BeginInit();
            this.grpOutput.SuspendLayout();
            this.grpInclude.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpObjects
            // 
            this.grpObjects.Controls.Add(this.optAllObjectsScenery);
            this.grpObjects.Controls.Add(this.optCurrentObject);
            this.grpObjects.Location = new System.Drawing.Point(12, 12);
            this.grpObjects.Name = "grpObjects";
            this.grpObjects.Size = new System.Drawing.Size(274, 54);
            this.grpObjects.TabIndex = 6;
            this.grpObjects.TabStop = false;
            this.grpObjects.Text = "Objects";
            // 
            // optAllObjectsScenery
            // 
            this.optAllObjectsScenery.AutoSize = true;
            this.optAllObjectsScenery.Checked = true;
            this.optAllObjectsScenery.Location = new System.Drawing.Point(144, 19);
            this.optAllObjectsScenery.Name = "optAllObjectsScenery";
            this.optAllObjectsScenery.Size = new System.Drawing.Size(124, 17);
            this.optAllObjectsScenery.TabIndex = 3;
            this.optAllObjectsScenery.TabStop = true;
            this.optAllObjectsScenery.Text = "All objects in scenery";
            this.optAllObjectsScenery.UseVisualStyleBackColor = true;
            this.optAllObjectsScenery.CheckedChanged += new System.EventHandler(this.optAllObjectsScenery_CheckedChanged);
            // 
            // optCurrentObject
            // 
            this.optCurrentObject.AutoSize = true;
            this.optCurrentObject.Location = new System.Drawing.Point(6, 19);
            this.optCurrentObject.Name = "optCurrentObject";
            this.optCurrentObject.Size = new System.Drawing.Size(113, 17);
            this.optCurrentObject.TabIndex = 2;
            this.optCurrentObject.Text = "Current object only";
            this.optCurrentObject.UseVisualStyleBackColor = true;
            this.optCurrentObject.CheckedChanged += new System.EventHandler(this.optCurrentObject_CheckedChanged);
            // 
            // grpImage
            // 
            this.grpImage.Controls.Add(this.txtHeight);
            this.grpImage.Controls.Add(this.label2);
            this.grpImage.Controls.Add(this.label1);
            this.grpImage.Controls.Add(this.txtWidth);
            this.grpImage.Location = new System.Drawing.Point(12, 199);
            this.grpImage.Name = "grpImage";
            this.grpImage.Size = new System.Drawing.Size(274, 57);
            this.grpImage.TabIndex = 7;
            this.grpImage.TabStop = false;
            this.grpImage.Text = "Image";
            // 
            // txtHeight
            // 
            this.txtHeight.Location = new System.Drawing.Point(170, 25);
            this.txtHeight.Maximum = new decimal(new int[] {
            4096,
            0,
            0,
            0});
            this.txtHeight.Minimum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.txtHeight.Name = "txtHeight";
            this.txtHeight.Size = new System.Drawing.Size(58, 20);
            this.txtHeight.TabIndex = 9;
            this.txtHeight.Value = new decimal(new int[] {
            512,
            0,
            0,
            0});
            this.txtHeight.ValueChanged += new System.EventHandler(this.txtHeight_ValueChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(152, 27);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(12, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "x";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(30, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Size:";
            // 
            // txtWidth
            // 
            this.txtWidth.Location = new System.Drawing.Point(88, 25);
            this.txtWidth.Maximum = new decimal(new int[] {
            4096,
            0,
            0,
            0});
            this.txtWidth.Minimum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.txtWidth.Name = "txtWidth";
            this.txtWidth.Size = new System.Drawing.Size(58, 20);
            this.txtWidth.TabIndex = 6;
            this.txtWidth.Value = new decimal(new int[] {
            512,
            0,
            0,
            0});
            this.txtWidth.ValueChanged += new System.EventHandler(this.txtWidth_ValueChanged);
            // 
            // cmdGenerate
            // 
            this.cmdGenerate.Location = new System.Drawing.Point(111, 347);
            this.cmdGenerate.Name = "cmdGenerate";
            this.cmdGenerate.Size = new System.Drawing.Size(75, 23);
            this.cmdGenerate.TabIndex = 8;
            this.cmdGenerate.Text = "Generate";
            this.cmdGenerate.UseVisualStyleBackColor = true;
            this.cmdGenerate.Click += new System.EventHandler(this.cmdGenerate_Click);
            // 
            // grpOutput
            // 
            this.grpOutput.Controls.Add(this.chkShowOutput);
            this.grpOutput.Controls.Add(this.cmdBrowse);
            this.grpOutput.Controls.Add(this.txtOutputFile);
            this.grpOutput.Location = new System.Drawing.Point(12, 262);
            this.grpOutput.Name = "grpOutput";
            this.grpOutput.Size = new System.Drawing.Size(274, 79);
            this.grpOutput.TabIndex = 7;
            this.grpOutput.TabStop = false;
            this.grpOutput.Text = "Output file";
            // 
            // chkShowOutput
            // 
            this.chkShowOutput.AutoSize = true;
            this.chkShowOutput.Checked = true;
            this.chkShowOutput.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkShowOutput.Location = new System.Drawing.Point(9, 45);
            this.chkShowOutput.Name = "chkShowOutput";
            this.chkShowOutput.Size = new System.Drawing.Size(130, 17);
            this.chkShowOutput.TabIndex = 4;
            this.chkShowOutput.Text = "Show after generating";
            this.chkShowOutput.UseVisualStyleBackColor = true;
            // 
            // cmdBrowse
            // 
            this.cmdBrowse.Location = new System.Drawing.Point(242, 17);
            this.cmdBrowse.Name = "cmdBrowse";
            this.cmdBrowse.Size = new System.Drawing.Size(25, 23);
            this.cmdBrowse.TabIndex = 1;
            this.cmdBrowse.Text = "...";
            this.cmdBrowse.UseVisualStyleBackColor = true;
            this.cmdBrowse.Click += new System.EventHandler(this.cmdBrowse_Click);
            // 
            // txtOutputFile
            // 
            this.txtOutputFile.Location = new System.Drawing.Point(9, 19);
            this.txtOutputFile.Name = "txtOutputFile";
            this.txtOutputFile.Size = new System.Drawing.Size(227, 20);
            this.txtOutputFile.TabIndex = 0;
            // 
            // grpInclude
            // 
            this.grpInclude.Controls.Add(this.chkAttachedObjects);
            this.grpInclude.Controls.Add(this.chkTextures);
            this.grpInclude.Controls.Add(this.chkLevelOfDetail);
            this.grpInclude.Controls.Add(this.chkImage);
            this.grpInclude.Location = new System.Drawing.Point(12, 72);
            this.grpInclude.Name = "grpInclude";
            this.grpInclude.Size = new System.Drawing.Size(274, 121);
            this.grpInclude.TabIndex = 9;
            this.grpInclude.TabStop = false;
            this.grpInclude.Text = "Include";
            // 
            // chkAttachedObjects
            // 
            this.chkAttachedObjects.AutoSize = true;
            this.chkAttachedObjects.Checked = true;
            this.chkAttachedObjects.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAttachedObjects.Location = new System.Drawing.Point(9, 88);
            this.chkAttachedObjects.Name = "chkAttachedObjects";
            this.chkAttachedObjects.Size = new System.Drawing.Size(106, 17);
            this.chkAttachedObjects.TabIndex = 3;
            this.chkAttachedObjects.Text = "Attached objects";
            this.chkAttachedObjects.UseVisualStyleBackColor = true;
            this.chkAttachedObjects.CheckedChanged += new System.EventHandler(this.chkAttachedObjects_CheckedChanged);
            // 
            // chkTextures
            // 
            this.chkTextures.AutoSize = true;
            this.chkTextures.Checked = true;
            this.chkTextures.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkTextures.Location = new System.Drawing.Point(9, 65);
            this.chkTextures.Name = "chkTextures";
            this.chkTextures.Size = new System.Drawing.Size(93, 17);
            this.chkTextures.TabIndex = 2;
            this.chkTextures.Text = "Textures used";
            this.chkTextures.UseVisualStyleBackColor = true;
            this.chkTextures.CheckedChanged += new System.EventHandler(this.chkTextures_CheckedChanged);
            // 
            // chkLevelOfDetail
            // 
            this.chkLevelOfDetail.AutoSize = true;
            this.chkLevelOfDetail.Checked = true;
            this.chkLevelOfDetail.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkLevelOfDetail.Location = new System.Drawing.Point(9, 42);
            this.chkLevelOfDetail.Name = "chkLevelOfDetail";
            this.chkLevelOfDetail.Size = new System.Drawing.Size(165, 17);
            this.chkLevelOfDetail.TabIndex = 1;
            this.chkLevelOfDetail.Text = "Level of details and drawcalls";
            this.chkLevelOfDetail.UseVisualStyleBackColor = true;
            this.chkLevelOfDetail.CheckedChanged += new System.EventHandler(this.chkLevelOfDetail_CheckedChanged);
            // 
            // chkImage
            // 
            this.chkImage.AutoSize = true;
            this.chkImage.Checked = true;
            this.chkImage.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkImage.Location = new System.Drawing.Point(9, 19);
            this.chkImage.Name = "chkImage";
            this.chkImage.Size = new System.Drawing.Size(88, 17);
            this.chkImage.TabIndex = 0;
            this.chkImage.Text = "Object image";
            this.chkImage.UseVisualStyleBackColor = true;
            this.chkImage.CheckedChanged += new System.EventHandler(this.chkImage_CheckedChanged);
            // 
            // GenerateObjectReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(298, 382);
            this.Controls.Add(this.grpInclude);
            this.Controls.Add(this.grpOutput);
            this.Controls.Add(this.cmdGenerate);
            this.Controls.Add(this.grpImage);
            this.Controls.Add(this.grpObjects);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "GenerateObjectReportForm";
            this.Text = "Generate Object Report";

            this.grpObjects.ResumeLayout(false);
            this.grpObjects.PerformLayout();
            this.grpImage.ResumeLayout(false);
            this.grpImage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtHeight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtWidth)).EndInit();
            this.grpOutput.ResumeLayout(false);
            this.grpOutput.PerformLayout();
            this.grpInclude.ResumeLayout(false);
            this.grpInclude.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.CheckBox chkAttachedObjects;
        private System.Windows.Forms.CheckBox chkImage;
        private System.Windows.Forms.CheckBox chkLevelOfDetail;
        private System.Windows.Forms.CheckBox chkShowOutput;
        private System.Windows.Forms.CheckBox chkTextures;
        private System.Windows.Forms.Button cmdBrowse;
        private System.Windows.Forms.Button cmdGenerate;
        private System.Windows.Forms.GroupBox grpImage;
        private System.Windows.Forms.GroupBox grpInclude;
        private System.Windows.Forms.GroupBox grpObjects;
        private System.Windows.Forms.GroupBox grpOutput;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton optAllObjectsScenery;
        private System.Windows.Forms.RadioButton optCurrentObject;
        private System.Windows.Forms.NumericUpDown txtHeight;
        private System.Windows.Forms.TextBox txtOutputFile;
        private System.Windows.Forms.NumericUpDown txtWidth;
        #endregion
    }
}
