namespace EvviRex.LibraryCreatorXML
{
    partial class OptionsForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsForm));
            this.label1 = new System.Windows.Forms.Label();
            this.cmdBGLComp9 = new System.Windows.Forms.Button();
            this.txtBGLComp9 = new System.Windows.Forms.TextBox();
            this.cmdBGLCompX = new System.Windows.Forms.Button();
            this.txtBGLCompX = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.chkRelativePaths = new System.Windows.Forms.CheckBox();
            this.chkEZSceneryTXT = new System.Windows.Forms.CheckBox();
            this.cmdClose = new System.Windows.Forms.Button();
            this.cmdBGLCompP3D2 = new System.Windows.Forms.Button();
            this.txtBGLCompP3D2 = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cmdBGLCompP3D4 = new System.Windows.Forms.Button();
            this.txtBGLCompP3D4 = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cmdBGLCompP3D44 = new System.Windows.Forms.Button();
            this.txtBGLCompP3D44 = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(130, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "FS2004 BGLComp path:";
            // 
            // cmdBGLComp9
            // 
            this.cmdBGLComp9.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdBGLComp9.Location = new System.Drawing.Point(479, 29);
            this.cmdBGLComp9.Name = "cmdBGLComp9";
            this.cmdBGLComp9.Size = new System.Drawing.Size(29, 23);
            this.cmdBGLComp9.TabIndex = 4;
            this.cmdBGLComp9.Text = "...";
            this.cmdBGLComp9.UseVisualStyleBackColor = true;
            this.cmdBGLComp9.Click += new System.EventHandler(this.cmdBGLComp9_Click);
            // 
            // txtBGLComp9
            // 
            this.txtBGLComp9.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBGLComp9.Location = new System.Drawing.Point(14, 29);
            this.txtBGLComp9.Name = "txtBGLComp9";
            this.txtBGLComp9.Size = new System.Drawing.Size(458, 23);
            this.txtBGLComp9.TabIndex = 3;
            this.txtBGLComp9.TextChanged += new System.EventHandler(this.txtBGLComp9_TextChanged);
            // 
            // cmdBGLCompX
            // 
            this.cmdBGLCompX.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdBGLCompX.Location = new System.Drawing.Point(479, 74);
            this.cmdBGLCompX.Name = "cmdBGLCompX";
            this.cmdBGLCompX.Size = new System.Drawing.Size(29, 23);
            this.cmdBGLCompX.TabIndex = 7;
            this.cmdBGLCompX.Text = "...";
            this.cmdBGLCompX.UseVisualStyleBackColor = true;
            this.cmdBGLCompX.Click += new System.EventHandler(this.cmdBGLCompX_Click);
            // 
            // txtBGLCompX
            // 
            this.txtBGLCompX.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBGLCompX.Location = new System.Drawing.Point(14, 74);
            this.txtBGLCompX.Name = "txtBGLCompX";
            this.txtBGLCompX.Size = new System.Drawing.Size(458, 23);
            this.txtBGLCompX.TabIndex = 6;
            this.txtBGLCompX.TextChanged += new System.EventHandler(this.txtBGLCompX_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(14, 55);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(113, 15);
            this.label2.TabIndex = 5;
            this.label2.Text = "FSX BGLComp path:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 243);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(92, 15);
            this.label3.TabIndex = 8;
            this.label3.Text = "Default settings:";
            // 
            // chkRelativePaths
            // 
            this.chkRelativePaths.AutoSize = true;
            this.chkRelativePaths.Location = new System.Drawing.Point(13, 263);
            this.chkRelativePaths.Name = "chkRelativePaths";
            this.chkRelativePaths.Size = new System.Drawing.Size(176, 19);
            this.chkRelativePaths.TabIndex = 9;
            this.chkRelativePaths.Text = "Save XML with relative paths";
            this.chkRelativePaths.UseVisualStyleBackColor = true;
            this.chkRelativePaths.CheckedChanged += new System.EventHandler(this.chkRelativePaths_CheckedChanged);
            // 
            // chkEZSceneryTXT
            // 
            this.chkEZSceneryTXT.AutoSize = true;
            this.chkEZSceneryTXT.Location = new System.Drawing.Point(13, 288);
            this.chkEZSceneryTXT.Name = "chkEZSceneryTXT";
            this.chkEZSceneryTXT.Size = new System.Drawing.Size(187, 19);
            this.chkEZSceneryTXT.TabIndex = 10;
            this.chkEZSceneryTXT.Text = "Create EZ-Scenery TXT on save";
            this.chkEZSceneryTXT.UseVisualStyleBackColor = true;
            this.chkEZSceneryTXT.CheckedChanged += new System.EventHandler(this.chkEZSceneryTXT_CheckedChanged);
            // 
            // cmdClose
            // 
            this.cmdClose.Location = new System.Drawing.Point(199, 316);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(87, 27);
            this.cmdClose.TabIndex = 11;
            this.cmdClose.Text = "Close";
            this.cmdClose.UseVisualStyleBackColor = true;
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // cmdBGLCompP3D2
            // 
            this.cmdBGLCompP3D2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdBGLCompP3D2.Location = new System.Drawing.Point(479, 119);
            this.cmdBGLCompP3D2.Name = "cmdBGLCompP3D2";
            this.cmdBGLCompP3D2.Size = new System.Drawing.Size(29, 23);
            this.cmdBGLCompP3D2.TabIndex = 14;
            this.cmdBGLCompP3D2.Text = "...";
            this.cmdBGLCompP3D2.UseVisualStyleBackColor = true;
            this.cmdBGLCompP3D2.Click += new System.EventHandler(this.cmdBGLCompP3D2_Click);
            // 
            // txtBGLCompP3D2
            // 
            this.txtBGLCompP3D2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBGLCompP3D2.Location = new System.Drawing.Point(14, 119);
            this.txtBGLCompP3D2.Name = "txtBGLCompP3D2";
            this.txtBGLCompP3D2.Size = new System.Drawing.Size(458, 23);
            this.txtBGLCompP3D2.TabIndex = 13;
            this.txtBGLCompP3D2.TextChanged += new System.EventHandler(this.txtBGLCompP3D2_TextChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(14, 100);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(133, 15);
            this.label4.TabIndex = 12;
            this.label4.Text = "P3D 2.0 BGLComp path:";
            // 
            // cmdBGLCompP3D4
            // 
            this.cmdBGLCompP3D4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdBGLCompP3D4.Location = new System.Drawing.Point(479, 164);
            this.cmdBGLCompP3D4.Name = "cmdBGLCompP3D4";
            this.cmdBGLCompP3D4.Size = new System.Drawing.Size(29, 23);
            this.cmdBGLCompP3D4.TabIndex = 17;
            this.cmdBGLCompP3D4.Text = "...";
            this.cmdBGLCompP3D4.UseVisualStyleBackColor = true;
            this.cmdBGLCompP3D4.Click += new System.EventHandler(this.cmdBGLCompP3D4_Click);
            // 
            // txtBGLCompP3D4
            // 
            this.txtBGLCompP3D4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBGLCompP3D4.Location = new System.Drawing.Point(14, 164);
            this.txtBGLCompP3D4.Name = "txtBGLCompP3D4";
            this.txtBGLCompP3D4.Size = new System.Drawing.Size(458, 23);
            this.txtBGLCompP3D4.TabIndex = 16;
            this.txtBGLCompP3D4.TextChanged += new System.EventHandler(this.txtBGLCompP3D4_TextChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(14, 145);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(133, 15);
            this.label5.TabIndex = 15;
            this.label5.Text = "P3D 4.0 BGLComp path:";
            // 
            // cmdBGLCompP3D44
            // 
            this.cmdBGLCompP3D44.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdBGLCompP3D44.Location = new System.Drawing.Point(479, 209);
            this.cmdBGLCompP3D44.Name = "cmdBGLCompP3D44";
            this.cmdBGLCompP3D44.Size = new System.Drawing.Size(29, 23);
            this.cmdBGLCompP3D44.TabIndex = 20;
            this.cmdBGLCompP3D44.Text = "...";
            this.cmdBGLCompP3D44.UseVisualStyleBackColor = true;
            this.cmdBGLCompP3D44.Click += new System.EventHandler(this.cmdBGLCompP3D44_Click);
            // 
            // txtBGLCompP3D44
            // 
            this.txtBGLCompP3D44.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBGLCompP3D44.Location = new System.Drawing.Point(14, 209);
            this.txtBGLCompP3D44.Name = "txtBGLCompP3D44";
            this.txtBGLCompP3D44.Size = new System.Drawing.Size(458, 23);
            this.txtBGLCompP3D44.TabIndex = 19;
            this.txtBGLCompP3D44.TextChanged += new System.EventHandler(this.txtBGLCompP3D44_TextChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(14, 190);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(133, 15);
            this.label6.TabIndex = 18;
            this.label6.Text = "P3D 4.4 BGLComp path:";
            // 
            // OptionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(534, 365);
            this.Controls.Add(this.cmdBGLCompP3D44);
            this.Controls.Add(this.txtBGLCompP3D44);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.cmdBGLCompP3D4);
            this.Controls.Add(this.txtBGLCompP3D4);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.cmdBGLCompP3D2);
            this.Controls.Add(this.txtBGLCompP3D2);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.cmdClose);
            this.Controls.Add(this.chkEZSceneryTXT);
            this.Controls.Add(this.chkRelativePaths);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cmdBGLCompX);
            this.Controls.Add(this.txtBGLCompX);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cmdBGLComp9);
            this.Controls.Add(this.txtBGLComp9);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "OptionsForm";
            this.Text = "Options";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button cmdBGLComp9;
        private System.Windows.Forms.TextBox txtBGLComp9;
        private System.Windows.Forms.Button cmdBGLCompX;
        private System.Windows.Forms.TextBox txtBGLCompX;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox chkRelativePaths;
        private System.Windows.Forms.CheckBox chkEZSceneryTXT;
        private System.Windows.Forms.Button cmdClose;
        private System.Windows.Forms.Button cmdBGLCompP3D2;
        private System.Windows.Forms.TextBox txtBGLCompP3D2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button cmdBGLCompP3D4;
        private System.Windows.Forms.TextBox txtBGLCompP3D4;
        private System.Windows.Forms.Button cmdBGLCompP3D44;
        private System.Windows.Forms.TextBox txtBGLCompP3D44;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
    }
}
