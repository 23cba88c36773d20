namespace EvviRex.ObjectModel3D
{
    partial class EffectParamEditorForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EffectParamEditorForm));
            this.lstParam = new System.Windows.Forms.ListView();
            this.cmdAdd = new System.Windows.Forms.Button();
            this.cmdRemove = new System.Windows.Forms.Button();
            this.cmbType = new System.Windows.Forms.ComboBox();
            this.lblMin = new System.Windows.Forms.Label();
            this.lblMax = new System.Windows.Forms.Label();
            this.cmdClose = new System.Windows.Forms.Button();
            this.txtMin = new System.Windows.Forms.NumericUpDown();
            this.txtMax = new System.Windows.Forms.NumericUpDown();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdUpdate = new System.Windows.Forms.Button();
            this.cmdPresetDayNight = new System.Windows.Forms.Button();
            this.cmdPresetDuskDawn = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.txtMin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMax)).BeginInit();
            this.SuspendLayout();
            // 
            // lstParam
            // 
            this.lstParam.Location = new System.Drawing.Point(13, 13);
            this.lstParam.Name = "lstParam";
            this.lstParam.Size = new System.Drawing.Size(144, 170);
            this.lstParam.TabIndex = 0;
            this.lstParam.UseCompatibleStateImageBehavior = false;
            this.lstParam.View = System.Windows.Forms.View.List;
            this.lstParam.SelectedIndexChanged += new System.EventHandler(this.lstParam_SelectedIndexChanged);
            // 
            // cmdAdd
            // 
            this.cmdAdd.Location = new System.Drawing.Point(164, 13);
            this.cmdAdd.Name = "cmdAdd";
            this.cmdAdd.Size = new System.Drawing.Size(123, 23);
            this.cmdAdd.TabIndex = 1;
            this.cmdAdd.Text = "Add";
            this.cmdAdd.UseVisualStyleBackColor = true;
            this.cmdAdd.Click += new System.EventHandler(this.cmdAdd_Click);
            // 
            // cmdRemove
            // 
            this.cmdRemove.Location = new System.Drawing.Point(164, 43);
            this.cmdRemove.Name = "cmdRemove";
            this.cmdRemove.Size = new System.Drawing.Size(122, 23);
            this.cmdRemove.TabIndex = 2;
            this.cmdRemove.Text = "Remove";
            this.cmdRemove.UseVisualStyleBackColor = true;
            this.cmdRemove.Click += new System.EventHandler(this.cmdRemove_Click);
            // 
            // cmbType
            // 
            this.cmbType.FormattingEnabled = true;
            this.cmbType.Location = new System.Drawing.Point(163, 101);
            this.cmbType.Name = "cmbType";
            this.cmbType.Size = new System.Drawing.Size(121, 21);
            this.cmbType.TabIndex = 3;
            this.cmbType.SelectedIndexChanged += new System.EventHandler(this.cmbType_SelectedIndexChanged);
            // 
            // lblMin
            // 
            this.lblMin.AutoSize = true;
            this.lblMin.Location = new System.Drawing.Point(163, 132);
            this.lblMin.Name = "lblMin";
            this.lblMin.Size = new System.Drawing.Size(27, 13);
            this.lblMin.TabIndex = 6;
            this.lblMin.Text = "Min:";
            // 
            // lblMax
            // 
            this.lblMax.AutoSize = true;
            this.lblMax.Location = new System.Drawing.Point(163, 159);
            this.lblMax.Name = "lblMax";
            this.lblMax.Size = new System.Drawing.Size(30, 13);
            this.lblMax.TabIndex = 7;
            this.lblMax.Text = "Max:";
            // 
            // cmdClose
            // 
            this.cmdClose.Location = new System.Drawing.Point(162, 218);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(123, 23);
            this.cmdClose.TabIndex = 8;
            this.cmdClose.Text = "Close";
            this.cmdClose.UseVisualStyleBackColor = true;
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // txtMin
            // 
            this.txtMin.Location = new System.Drawing.Point(221, 130);
            this.txtMin.Name = "txtMin";
            this.txtMin.Size = new System.Drawing.Size(64, 20);
            this.txtMin.TabIndex = 9;
            // 
            // txtMax
            // 
            this.txtMax.Location = new System.Drawing.Point(221, 157);
            this.txtMax.Name = "txtMax";
            this.txtMax.Size = new System.Drawing.Size(64, 20);
            this.txtMax.TabIndex = 10;
            // 
            // cmdCancel
            // 
            this.cmdCancel.Location = new System.Drawing.Point(163, 189);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(123, 23);
            this.cmdCancel.TabIndex = 11;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdUpdate
            // 
            this.cmdUpdate.Location = new System.Drawing.Point(162, 72);
            this.cmdUpdate.Name = "cmdUpdate";
            this.cmdUpdate.Size = new System.Drawing.Size(122, 23);
            this.cmdUpdate.TabIndex = 12;
            this.cmdUpdate.Text = "Update";
            this.cmdUpdate.UseVisualStyleBackColor = true;
            this.cmdUpdate.Click += new System.EventHandler(this.cmdUpdate_Click);
            // 
            // cmdPresetDayNight
            // 
            this.cmdPresetDayNight.Location = new System.Drawing.Point(13, 189);
            this.cmdPresetDayNight.Name = "cmdPresetDayNight";
            this.cmdPresetDayNight.Size = new System.Drawing.Size(144, 23);
            this.cmdPresetDayNight.TabIndex = 13;
            this.cmdPresetDayNight.Text = "Preset DAY/NIGHT";
            this.cmdPresetDayNight.UseVisualStyleBackColor = true;
            this.cmdPresetDayNight.Click += new System.EventHandler(this.cmdPresetDayNight_Click);
            // 
            // cmdPresetDuskDawn
            // 
            this.cmdPresetDuskDawn.Location = new System.Drawing.Point(13, 218);
            this.cmdPresetDuskDawn.Name = "cmdPresetDuskDawn";
            this.cmdPresetDuskDawn.Size = new System.Drawing.Size(144, 23);
            this.cmdPresetDuskDawn.TabIndex = 14;
            this.cmdPresetDuskDawn.Text = "Preset DUSK/DAWN";
            this.cmdPresetDuskDawn.UseVisualStyleBackColor = true;
            this.cmdPresetDuskDawn.Click += new System.EventHandler(this.cmdPresetDuskDawn_Click);
            // 
            // EffectParamEditorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(310, 266);
            this.Controls.Add(this.cmdPresetDuskDawn);
            this.Controls.Add(this.cmdPresetDayNight);
            this.Controls.Add(this.cmdUpdate);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.txtMax);
            this.Controls.Add(this.txtMin);
            this.Controls.Add(this.cmdClose);
            this.Controls.Add(this.lblMax);
            this.Controls.Add(this.lblMin);
            this.Controls.Add(this.cmbType);
            this.Controls.Add(this.cmdRemove);
            this.Controls.Add(this.cmdAdd);
            this.Controls.Add(this.lstParam);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(316, 290);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(316, 290);
            this.Name = "EffectParamEditorForm";
            this.Text = "Effect Parameter Editor";
            this.Load += new System.EventHandler(this.EffectParamEditorForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.txtMin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMax)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ListView lstParam;
        private System.Windows.Forms.Button cmdAdd;
        private System.Windows.Forms.Button cmdRemove;
        private System.Windows.Forms.ComboBox cmbType;
        private System.Windows.Forms.Label lblMin;
        private System.Windows.Forms.Label lblMax;
        private System.Windows.Forms.Button cmdClose;
        private System.Windows.Forms.NumericUpDown txtMin;
        private System.Windows.Forms.NumericUpDown txtMax;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Button cmdUpdate;
        private System.Windows.Forms.Button cmdPresetDayNight;
        private System.Windows.Forms.Button cmdPresetDuskDawn;
    }
}
