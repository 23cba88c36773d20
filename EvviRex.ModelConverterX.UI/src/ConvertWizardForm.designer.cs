namespace EvviRex.ModelConverterX.UI
{
    public partial class ConvertWizardForm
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
            if (disposing && (components != null)) {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConvertWizardForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cmbTextureSize = new System.Windows.Forms.ComboBox();
            this.chkNoCrash = new System.Windows.Forms.CheckBox();
            this.chkNoAutogenSuppression = new System.Windows.Forms.CheckBox();
            this.chkOverwriteExistingTextures = new System.Windows.Forms.CheckBox();
            this.chkMinimizeAmountTextures = new System.Windows.Forms.CheckBox();
            this.chkPrefixTextureNames = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.optP3Dv44 = new System.Windows.Forms.RadioButton();
            this.optP3Dv4 = new System.Windows.Forms.RadioButton();
            this.optP3Dv1 = new System.Windows.Forms.RadioButton();
            this.optP3Dv3 = new System.Windows.Forms.RadioButton();
            this.optP3Dv2 = new System.Windows.Forms.RadioButton();
            this.optFSX = new System.Windows.Forms.RadioButton();
            this.optFS2004 = new System.Windows.Forms.RadioButton();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtOutputName = new System.Windows.Forms.TextBox();
            this.cmdOutputBrowse = new System.Windows.Forms.Button();
            this.txtOutputFolder = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.cmdInputBrowse = new System.Windows.Forms.Button();
            this.txtInput = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cmdConvert = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.locationControl1 = new EvviRex.ModelConverterX.UI.LocationControl();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cmbTextureSize);
            this.groupBox1.Controls.Add(this.chkNoCrash);
            this.groupBox1.Controls.Add(this.chkNoAutogenSuppression);
            this.groupBox1.Controls.Add(this.chkOverwriteExistingTextures);
            this.groupBox1.Controls.Add(this.chkMinimizeAmountTextures);
            this.groupBox1.Controls.Add(this.chkPrefixTextureNames);
            this.groupBox1.Location = new System.Drawing.Point(7, 475);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(325, 94);
            this.groupBox1.TabIndex = 11;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Options";
            // 
            // cmbTextureSize
            // 
            this.cmbTextureSize.FormattingEnabled = true;
            this.cmbTextureSize.Location = new System.Drawing.Point(188, 38);
            this.cmbTextureSize.Name = "cmbTextureSize";
            this.cmbTextureSize.Size = new System.Drawing.Size(99, 23);
            this.cmbTextureSize.TabIndex = 5;
            // 
            // chkNoCrash
            // 
            this.chkNoCrash.AutoSize = true;
            this.chkNoCrash.Location = new System.Drawing.Point(189, 65);
            this.chkNoCrash.Name = "chkNoCrash";
            this.chkNoCrash.Size = new System.Drawing.Size(73, 19);
            this.chkNoCrash.TabIndex = 4;
            this.chkNoCrash.Text = "No crash";
            this.chkNoCrash.UseVisualStyleBackColor = true;
            // 
            // chkNoAutogenSuppression
            // 
            this.chkNoAutogenSuppression.AutoSize = true;
            this.chkNoAutogenSuppression.Location = new System.Drawing.Point(6, 65);
            this.chkNoAutogenSuppression.Name = "chkNoAutogenSuppression";
            this.chkNoAutogenSuppression.Size = new System.Drawing.Size(155, 19);
            this.chkNoAutogenSuppression.TabIndex = 3;
            this.chkNoAutogenSuppression.Text = "No autogen suppression";
            this.chkNoAutogenSuppression.UseVisualStyleBackColor = true;
            // 
            // chkOverwriteExistingTextures
            // 
            this.chkOverwriteExistingTextures.AutoSize = true;
            this.chkOverwriteExistingTextures.Location = new System.Drawing.Point(6, 19);
            this.chkOverwriteExistingTextures.Name = "chkOverwriteExistingTextures";
            this.chkOverwriteExistingTextures.Size = new System.Drawing.Size(164, 19);
            this.chkOverwriteExistingTextures.TabIndex = 2;
            this.chkOverwriteExistingTextures.Text = "Overwrite existing textures";
            this.chkOverwriteExistingTextures.UseVisualStyleBackColor = true;
            // 
            // chkMinimizeAmountTextures
            // 
            this.chkMinimizeAmountTextures.AutoSize = true;
            this.chkMinimizeAmountTextures.Location = new System.Drawing.Point(5, 42);
            this.chkMinimizeAmountTextures.Name = "chkMinimizeAmountTextures";
            this.chkMinimizeAmountTextures.Size = new System.Drawing.Size(178, 19);
            this.chkMinimizeAmountTextures.TabIndex = 1;
            this.chkMinimizeAmountTextures.Text = "Minimize number of textures";
            this.chkMinimizeAmountTextures.UseVisualStyleBackColor = true;
            // 
            // chkPrefixTextureNames
            // 
            this.chkPrefixTextureNames.AutoSize = true;
            this.chkPrefixTextureNames.Location = new System.Drawing.Point(189, 19);
            this.chkPrefixTextureNames.Name = "chkPrefixTextureNames";
            this.chkPrefixTextureNames.Size = new System.Drawing.Size(132, 19);
            this.chkPrefixTextureNames.TabIndex = 0;
            this.chkPrefixTextureNames.Text = "Prefix texture names";
            this.chkPrefixTextureNames.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.optP3Dv44);
            this.groupBox2.Controls.Add(this.optP3Dv4);
            this.groupBox2.Controls.Add(this.optP3Dv1);
            this.groupBox2.Controls.Add(this.optP3Dv3);
            this.groupBox2.Controls.Add(this.optP3Dv2);
            this.groupBox2.Controls.Add(this.optFSX);
            this.groupBox2.Controls.Add(this.optFS2004);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.txtOutputName);
            this.groupBox2.Controls.Add(this.cmdOutputBrowse);
            this.groupBox2.Controls.Add(this.txtOutputFolder);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupBox2.Location = new System.Drawing.Point(7, 84);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(325, 138);
            this.groupBox2.TabIndex = 12;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Output";
            // 
            // optP3Dv44
            // 
            this.optP3Dv44.AutoSize = true;
            this.optP3Dv44.Location = new System.Drawing.Point(205, 107);
            this.optP3Dv44.Name = "optP3Dv44";
            this.optP3Dv44.Size = new System.Drawing.Size(70, 19);
            this.optP3Dv44.TabIndex = 23;
            this.optP3Dv44.Text = "P3D v4.4";
            this.optP3Dv44.UseVisualStyleBackColor = true;
            // 
            // optP3Dv4
            // 
            this.optP3Dv4.AutoSize = true;
            this.optP3Dv4.Location = new System.Drawing.Point(138, 107);
            this.optP3Dv4.Name = "optP3Dv4";
            this.optP3Dv4.Size = new System.Drawing.Size(61, 19);
            this.optP3Dv4.TabIndex = 22;
            this.optP3Dv4.Text = "P3D v4";
            this.optP3Dv4.UseVisualStyleBackColor = true;
            // 
            // optP3Dv1
            // 
            this.optP3Dv1.AutoSize = true;
            this.optP3Dv1.Location = new System.Drawing.Point(205, 82);
            this.optP3Dv1.Name = "optP3Dv1";
            this.optP3Dv1.Size = new System.Drawing.Size(61, 19);
            this.optP3Dv1.TabIndex = 21;
            this.optP3Dv1.Text = "P3D v1";
            this.optP3Dv1.UseVisualStyleBackColor = true;
            // 
            // optP3Dv3
            // 
            this.optP3Dv3.AutoSize = true;
            this.optP3Dv3.Location = new System.Drawing.Point(70, 107);
            this.optP3Dv3.Name = "optP3Dv3";
            this.optP3Dv3.Size = new System.Drawing.Size(61, 19);
            this.optP3Dv3.TabIndex = 20;
            this.optP3Dv3.Text = "P3D v3";
            this.optP3Dv3.UseVisualStyleBackColor = true;
            // 
            // optP3Dv2
            // 
            this.optP3Dv2.AutoSize = true;
            this.optP3Dv2.Location = new System.Drawing.Point(10, 107);
            this.optP3Dv2.Name = "optP3Dv2";
            this.optP3Dv2.Size = new System.Drawing.Size(61, 19);
            this.optP3Dv2.TabIndex = 19;
            this.optP3Dv2.Text = "P3D v2";
            this.optP3Dv2.UseVisualStyleBackColor = true;
            // 
            // optFSX
            // 
            this.optFSX.AutoSize = true;
            this.optFSX.Checked = true;
            this.optFSX.Location = new System.Drawing.Point(138, 84);
            this.optFSX.Name = "optFSX";
            this.optFSX.Size = new System.Drawing.Size(44, 19);
            this.optFSX.TabIndex = 18;
            this.optFSX.TabStop = true;
            this.optFSX.Text = "FSX";
            this.optFSX.UseVisualStyleBackColor = true;
            // 
            // optFS2004
            // 
            this.optFS2004.AutoSize = true;
            this.optFS2004.Location = new System.Drawing.Point(70, 84);
            this.optFS2004.Name = "optFS2004";
            this.optFS2004.Size = new System.Drawing.Size(61, 19);
            this.optFS2004.TabIndex = 17;
            this.optFS2004.Text = "FS2004";
            this.optFS2004.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 86);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(63, 15);
            this.label4.TabIndex = 16;
            this.label4.Text = "FS version:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 61);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(81, 15);
            this.label3.TabIndex = 15;
            this.label3.Text = "Output name:";
            // 
            // txtOutputName
            // 
            this.txtOutputName.Location = new System.Drawing.Point(83, 58);
            this.txtOutputName.Name = "txtOutputName";
            this.txtOutputName.Size = new System.Drawing.Size(204, 23);
            this.txtOutputName.TabIndex = 14;
            // 
            // cmdOutputBrowse
            // 
            this.cmdOutputBrowse.Location = new System.Drawing.Point(293, 32);
            this.cmdOutputBrowse.Name = "cmdOutputBrowse";
            this.cmdOutputBrowse.Size = new System.Drawing.Size(26, 21);
            this.cmdOutputBrowse.TabIndex = 13;
            this.cmdOutputBrowse.Text = "...";
            this.cmdOutputBrowse.UseVisualStyleBackColor = true;
            this.cmdOutputBrowse.Click += new System.EventHandler(this.cmdOutputBrowse_Click);
            // 
            // txtOutputFolder
            // 
            this.txtOutputFolder.Location = new System.Drawing.Point(9, 32);
            this.txtOutputFolder.Name = "txtOutputFolder";
            this.txtOutputFolder.Size = new System.Drawing.Size(278, 23);
            this.txtOutputFolder.TabIndex = 12;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(114, 15);
            this.label2.TabIndex = 11;
            this.label2.Text = "Select output folder:";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.cmdInputBrowse);
            this.groupBox3.Controls.Add(this.txtInput);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Location = new System.Drawing.Point(7, 12);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(325, 66);
            this.groupBox3.TabIndex = 13;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Input";
            // 
            // cmdInputBrowse
            // 
            this.cmdInputBrowse.Location = new System.Drawing.Point(293, 32);
            this.cmdInputBrowse.Name = "cmdInputBrowse";
            this.cmdInputBrowse.Size = new System.Drawing.Size(26, 21);
            this.cmdInputBrowse.TabIndex = 7;
            this.cmdInputBrowse.Text = "...";
            this.cmdInputBrowse.UseVisualStyleBackColor = true;
            this.cmdInputBrowse.Click += new System.EventHandler(this.cmdInputBrowse_Click);
            // 
            // txtInput
            // 
            this.txtInput.Location = new System.Drawing.Point(9, 32);
            this.txtInput.Name = "txtInput";
            this.txtInput.Size = new System.Drawing.Size(278, 23);
            this.txtInput.TabIndex = 6;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(117, 15);
            this.label1.TabIndex = 5;
            this.label1.Text = "Select file to convert:";
            // 
            // cmdConvert
            // 
            this.cmdConvert.Location = new System.Drawing.Point(145, 575);
            this.cmdConvert.Name = "cmdConvert";
            this.cmdConvert.Size = new System.Drawing.Size(75, 23);
            this.cmdConvert.TabIndex = 15;
            this.cmdConvert.Text = "Convert";
            this.cmdConvert.UseVisualStyleBackColor = true;
            this.cmdConvert.Click += new System.EventHandler(this.cmdConvert_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.locationControl1);
            this.groupBox4.Location = new System.Drawing.Point(7, 228);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(325, 241);
            this.groupBox4.TabIndex = 14;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Position";
            // 
            // locationControl1
            // 
            this.locationControl1.Location = new System.Drawing.Point(10, 19);
            this.locationControl1.Name = "locationControl1";
            this.locationControl1.RequireAbsoluteAltitude = false;
            this.locationControl1.Size = new System.Drawing.Size(203, 246);
            this.locationControl1.TabIndex = 0;
            // 
            // ConvertWizardForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(341, 604);
            this.Controls.Add(this.cmdConvert);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ConvertWizard";
            this.Text = "Convert Wizard";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConvertWizardForm_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox chkOverwriteExistingTextures;
        private System.Windows.Forms.CheckBox chkMinimizeAmountTextures;
        private System.Windows.Forms.CheckBox chkPrefixTextureNames;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton optFSX;
        private System.Windows.Forms.RadioButton optFS2004;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtOutputName;
        private System.Windows.Forms.Button cmdOutputBrowse;
        private System.Windows.Forms.TextBox txtOutputFolder;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button cmdInputBrowse;
        private System.Windows.Forms.TextBox txtInput;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button cmdConvert;
        private System.Windows.Forms.RadioButton optP3Dv2;
        private System.Windows.Forms.RadioButton optP3Dv3;
        private System.Windows.Forms.RadioButton optP3Dv1;
        private System.Windows.Forms.RadioButton optP3Dv4;
        private System.Windows.Forms.GroupBox groupBox4;
        private LocationControl locationControl1;
        private System.Windows.Forms.CheckBox chkNoCrash;
        private System.Windows.Forms.CheckBox chkNoAutogenSuppression;
        private System.Windows.Forms.ComboBox cmbTextureSize;
        private System.Windows.Forms.RadioButton optP3Dv44;
    }
}
