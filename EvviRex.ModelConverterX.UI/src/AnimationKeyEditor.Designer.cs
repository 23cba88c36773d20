namespace EvviRex.ModelConverterX.UI
{
    partial class AnimationKeyEditor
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnimationKeyEditor));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.lstKeys = new System.Windows.Forms.ListBox();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.cmdAddKey = new System.Windows.Forms.ToolStripButton();
            this.cmdRemoveKey = new System.Windows.Forms.ToolStripButton();
            this.txtLength = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.lblOrder = new System.Windows.Forms.Label();
            this.cmbOrder = new System.Windows.Forms.ComboBox();
            this.lblNormalizeWarning = new System.Windows.Forms.Label();
            this.cmdNormalize = new System.Windows.Forms.Button();
            this.lblRotZ = new System.Windows.Forms.Label();
            this.lblRotY = new System.Windows.Forms.Label();
            this.lblRotX = new System.Windows.Forms.Label();
            this.txtRotZ = new System.Windows.Forms.NumericUpDown();
            this.txtRotY = new System.Windows.Forms.NumericUpDown();
            this.txtRotX = new System.Windows.Forms.NumericUpDown();
            this.cmbType = new System.Windows.Forms.ComboBox();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.txtW = new System.Windows.Forms.NumericUpDown();
            this.txtZ = new System.Windows.Forms.NumericUpDown();
            this.txtY = new System.Windows.Forms.NumericUpDown();
            this.txtX = new System.Windows.Forms.NumericUpDown();
            this.txtTime = new System.Windows.Forms.NumericUpDown();
            this.lblW = new System.Windows.Forms.Label();
            this.lblZ = new System.Windows.Forms.Label();
            this.lblY = new System.Windows.Forms.Label();
            this.lblX = new System.Windows.Forms.Label();
            this.lblTime = new System.Windows.Forms.Label();
            this.lblType = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtLength)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRotZ)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRotY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRotX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtW)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtZ)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTime)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.lstKeys);
            this.splitContainer1.Panel1.Controls.Add(this.toolStrip1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.txtLength);
            this.splitContainer1.Panel2.Controls.Add(this.label1);
            this.splitContainer1.Panel2.Controls.Add(this.lblOrder);
            this.splitContainer1.Panel2.Controls.Add(this.cmbOrder);
            this.splitContainer1.Panel2.Controls.Add(this.lblNormalizeWarning);
            this.splitContainer1.Panel2.Controls.Add(this.cmdNormalize);
            this.splitContainer1.Panel2.Controls.Add(this.lblRotZ);
            this.splitContainer1.Panel2.Controls.Add(this.lblRotY);
            this.splitContainer1.Panel2.Controls.Add(this.lblRotX);
            this.splitContainer1.Panel2.Controls.Add(this.txtRotZ);
            this.splitContainer1.Panel2.Controls.Add(this.txtRotY);
            this.splitContainer1.Panel2.Controls.Add(this.txtRotX);
            this.splitContainer1.Panel2.Controls.Add(this.cmbType);
            this.splitContainer1.Panel2.Controls.Add(this.cmdOK);
            this.splitContainer1.Panel2.Controls.Add(this.cmdCancel);
            this.splitContainer1.Panel2.Controls.Add(this.txtW);
            this.splitContainer1.Panel2.Controls.Add(this.txtZ);
            this.splitContainer1.Panel2.Controls.Add(this.txtY);
            this.splitContainer1.Panel2.Controls.Add(this.txtX);
            this.splitContainer1.Panel2.Controls.Add(this.txtTime);
            this.splitContainer1.Panel2.Controls.Add(this.lblW);
            this.splitContainer1.Panel2.Controls.Add(this.lblZ);
            this.splitContainer1.Panel2.Controls.Add(this.lblY);
            this.splitContainer1.Panel2.Controls.Add(this.lblX);
            this.splitContainer1.Panel2.Controls.Add(this.lblTime);
            this.splitContainer1.Panel2.Controls.Add(this.lblType);
            this.splitContainer1.Size = new System.Drawing.Size(362, 374);
            this.splitContainer1.SplitterDistance = 124;
            this.splitContainer1.TabIndex = 1;
            // 
            // lstKeys
            // 
            this.lstKeys.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstKeys.FormattingEnabled = true;
            this.lstKeys.ItemHeight = 15;
            this.lstKeys.Location = new System.Drawing.Point(0, 25);
            this.lstKeys.Name = "lstKeys";
            this.lstKeys.Size = new System.Drawing.Size(124, 349);
            this.lstKeys.TabIndex = 1;
            this.lstKeys.SelectedIndexChanged += new System.EventHandler(this.LstKeysSelectedIndexChanged);
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmdAddKey,
            this.cmdRemoveKey});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(124, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // cmdAddKey
            // 
            this.cmdAddKey.Image = ((System.Drawing.Image)(resources.GetObject("cmdAddKey.Image")));
            this.cmdAddKey.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdAddKey.Name = "cmdAddKey";
            this.cmdAddKey.Size = new System.Drawing.Size(49, 22);
            this.cmdAddKey.Text = "Add";
            this.cmdAddKey.Click += new System.EventHandler(this.CmdAddKeyClick);
            // 
            // cmdRemoveKey
            // 
            this.cmdRemoveKey.Image = ((System.Drawing.Image)(resources.GetObject("cmdRemoveKey.Image")));
            this.cmdRemoveKey.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdRemoveKey.Name = "cmdRemoveKey";
            this.cmdRemoveKey.Size = new System.Drawing.Size(70, 22);
            this.cmdRemoveKey.Text = "Remove";
            this.cmdRemoveKey.Click += new System.EventHandler(this.CmdRemoveKeyClick);
            // 
            // txtLength
            // 
            this.txtLength.DecimalPlaces = 3;
            this.txtLength.Location = new System.Drawing.Point(73, 7);
            this.txtLength.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.txtLength.Name = "txtLength";
            this.txtLength.Size = new System.Drawing.Size(120, 23);
            this.txtLength.TabIndex = 52;
            this.txtLength.ValueChanged += new System.EventHandler(this.txtLength_ValueChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 23);
            this.label1.TabIndex = 51;
            this.label1.Text = "Length:";
            // 
            // lblOrder
            // 
            this.lblOrder.Location = new System.Drawing.Point(12, 304);
            this.lblOrder.Name = "lblOrder";
            this.lblOrder.Size = new System.Drawing.Size(55, 23);
            this.lblOrder.TabIndex = 50;
            this.lblOrder.Text = "Order:";
            // 
            // cmbOrder
            // 
            this.cmbOrder.FormattingEnabled = true;
            this.cmbOrder.Location = new System.Drawing.Point(73, 301);
            this.cmbOrder.Name = "cmbOrder";
            this.cmbOrder.Size = new System.Drawing.Size(102, 23);
            this.cmbOrder.TabIndex = 49;
            // 
            // lblNormalizeWarning
            // 
            this.lblNormalizeWarning.ForeColor = System.Drawing.Color.Red;
            this.lblNormalizeWarning.Location = new System.Drawing.Point(89, 194);
            this.lblNormalizeWarning.Name = "lblNormalizeWarning";
            this.lblNormalizeWarning.Size = new System.Drawing.Size(143, 23);
            this.lblNormalizeWarning.TabIndex = 22;
            this.lblNormalizeWarning.Text = "Quaternion is not normalized!";
            this.lblNormalizeWarning.Visible = false;
            // 
            // cmdNormalize
            // 
            this.cmdNormalize.Location = new System.Drawing.Point(12, 189);
            this.cmdNormalize.Name = "cmdNormalize";
            this.cmdNormalize.Size = new System.Drawing.Size(75, 23);
            this.cmdNormalize.TabIndex = 21;
            this.cmdNormalize.Text = "Normalize";
            this.cmdNormalize.UseVisualStyleBackColor = true;
            this.cmdNormalize.Visible = false;
            this.cmdNormalize.Click += new System.EventHandler(this.CmdNormalizeClick);
            // 
            // lblRotZ
            // 
            this.lblRotZ.Location = new System.Drawing.Point(12, 277);
            this.lblRotZ.Name = "lblRotZ";
            this.lblRotZ.Size = new System.Drawing.Size(48, 23);
            this.lblRotZ.TabIndex = 20;
            this.lblRotZ.Text = "Rot Z:";
            this.lblRotZ.Visible = false;
            // 
            // lblRotY
            // 
            this.lblRotY.Location = new System.Drawing.Point(12, 251);
            this.lblRotY.Name = "lblRotY";
            this.lblRotY.Size = new System.Drawing.Size(48, 23);
            this.lblRotY.TabIndex = 19;
            this.lblRotY.Text = "Rot Y:";
            this.lblRotY.Visible = false;
            // 
            // lblRotX
            // 
            this.lblRotX.Location = new System.Drawing.Point(12, 225);
            this.lblRotX.Name = "lblRotX";
            this.lblRotX.Size = new System.Drawing.Size(48, 23);
            this.lblRotX.TabIndex = 18;
            this.lblRotX.Text = "Rot X:";
            this.lblRotX.Visible = false;
            // 
            // txtRotZ
            // 
            this.txtRotZ.DecimalPlaces = 3;
            this.txtRotZ.Location = new System.Drawing.Point(73, 275);
            this.txtRotZ.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.txtRotZ.Name = "txtRotZ";
            this.txtRotZ.Size = new System.Drawing.Size(120, 23);
            this.txtRotZ.TabIndex = 17;
            this.txtRotZ.Visible = false;
            this.txtRotZ.ValueChanged += new System.EventHandler(this.UpdateRotationOnChanges);
            // 
            // txtRotY
            // 
            this.txtRotY.DecimalPlaces = 3;
            this.txtRotY.Location = new System.Drawing.Point(73, 249);
            this.txtRotY.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.txtRotY.Name = "txtRotY";
            this.txtRotY.Size = new System.Drawing.Size(120, 23);
            this.txtRotY.TabIndex = 16;
            this.txtRotY.Visible = false;
            this.txtRotY.ValueChanged += new System.EventHandler(this.UpdateRotationOnChanges);
            // 
            // txtRotX
            // 
            this.txtRotX.DecimalPlaces = 3;
            this.txtRotX.Location = new System.Drawing.Point(73, 223);
            this.txtRotX.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.txtRotX.Name = "txtRotX";
            this.txtRotX.Size = new System.Drawing.Size(120, 23);
            this.txtRotX.TabIndex = 15;
            this.txtRotX.Visible = false;
            this.txtRotX.ValueChanged += new System.EventHandler(this.UpdateRotationOnChanges);
            // 
            // cmbType
            // 
            this.cmbType.FormattingEnabled = true;
            this.cmbType.Location = new System.Drawing.Point(74, 58);
            this.cmbType.Name = "cmbType";
            this.cmbType.Size = new System.Drawing.Size(120, 23);
            this.cmbType.TabIndex = 14;
            this.cmbType.SelectedIndexChanged += new System.EventHandler(this.CmbTypeSelectedIndexChanged);
            // 
            // cmdOK
            // 
            this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOK.Location = new System.Drawing.Point(66, 339);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 23);
            this.cmdOK.TabIndex = 13;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.CmdOkClick);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.Location = new System.Drawing.Point(147, 339);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 12;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.CmdCancelClick);
            // 
            // txtW
            // 
            this.txtW.DecimalPlaces = 5;
            this.txtW.Location = new System.Drawing.Point(74, 163);
            this.txtW.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.txtW.Name = "txtW";
            this.txtW.Size = new System.Drawing.Size(120, 23);
            this.txtW.TabIndex = 8;
            this.txtW.Visible = false;
            this.txtW.ValueChanged += new System.EventHandler(this.TxtXyzwValueChanged);
            // 
            // txtZ
            // 
            this.txtZ.DecimalPlaces = 5;
            this.txtZ.Location = new System.Drawing.Point(74, 137);
            this.txtZ.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.txtZ.Name = "txtZ";
            this.txtZ.Size = new System.Drawing.Size(120, 23);
            this.txtZ.TabIndex = 6;
            this.txtZ.ValueChanged += new System.EventHandler(this.TxtXyzwValueChanged);
            // 
            // txtY
            // 
            this.txtY.DecimalPlaces = 5;
            this.txtY.Location = new System.Drawing.Point(74, 111);
            this.txtY.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.txtY.Name = "txtY";
            this.txtY.Size = new System.Drawing.Size(120, 23);
            this.txtY.TabIndex = 4;
            this.txtY.ValueChanged += new System.EventHandler(this.TxtXyzwValueChanged);
            // 
            // txtX
            // 
            this.txtX.DecimalPlaces = 5;
            this.txtX.Location = new System.Drawing.Point(74, 85);
            this.txtX.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.txtX.Name = "txtX";
            this.txtX.Size = new System.Drawing.Size(120, 23);
            this.txtX.TabIndex = 2;
            this.txtX.ValueChanged += new System.EventHandler(this.TxtXyzwValueChanged);
            // 
            // txtTime
            // 
            this.txtTime.DecimalPlaces = 3;
            this.txtTime.Location = new System.Drawing.Point(74, 32);
            this.txtTime.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.txtTime.Name = "txtTime";
            this.txtTime.Size = new System.Drawing.Size(120, 23);
            this.txtTime.TabIndex = 0;
            this.txtTime.ValueChanged += new System.EventHandler(this.TxtTimeValueChanged);
            // 
            // lblW
            // 
            this.lblW.Location = new System.Drawing.Point(12, 165);
            this.lblW.Name = "lblW";
            this.lblW.Size = new System.Drawing.Size(48, 23);
            this.lblW.TabIndex = 9;
            this.lblW.Text = "W:";
            this.lblW.Visible = false;
            // 
            // lblZ
            // 
            this.lblZ.Location = new System.Drawing.Point(12, 139);
            this.lblZ.Name = "lblZ";
            this.lblZ.Size = new System.Drawing.Size(48, 23);
            this.lblZ.TabIndex = 7;
            this.lblZ.Text = "Z:";
            // 
            // lblY
            // 
            this.lblY.Location = new System.Drawing.Point(12, 113);
            this.lblY.Name = "lblY";
            this.lblY.Size = new System.Drawing.Size(48, 23);
            this.lblY.TabIndex = 5;
            this.lblY.Text = "Y:";
            // 
            // lblX
            // 
            this.lblX.Location = new System.Drawing.Point(12, 87);
            this.lblX.Name = "lblX";
            this.lblX.Size = new System.Drawing.Size(48, 23);
            this.lblX.TabIndex = 3;
            this.lblX.Text = "X:";
            // 
            // lblTime
            // 
            this.lblTime.Location = new System.Drawing.Point(12, 34);
            this.lblTime.Name = "lblTime";
            this.lblTime.Size = new System.Drawing.Size(48, 23);
            this.lblTime.TabIndex = 1;
            this.lblTime.Text = "Time:";
            // 
            // lblType
            // 
            this.lblType.Location = new System.Drawing.Point(12, 61);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(48, 23);
            this.lblType.TabIndex = 10;
            this.lblType.Text = "Type:";
            // 
            // AnimationKeyEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(362, 374);
            this.Controls.Add(this.splitContainer1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Text = "Animation key editor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AnimationKeyEditor_FormClosing);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtLength)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRotZ)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRotY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRotX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtW)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtZ)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTime)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox cmbOrder;
        private System.Windows.Forms.ComboBox cmbType;
        private System.Windows.Forms.ToolStripButton cmdAddKey;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Button cmdNormalize;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.ToolStripButton cmdRemoveKey;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblNormalizeWarning;
        private System.Windows.Forms.Label lblOrder;
        private System.Windows.Forms.Label lblRotX;
        private System.Windows.Forms.Label lblRotY;
        private System.Windows.Forms.Label lblRotZ;
        private System.Windows.Forms.Label lblTime;
        private System.Windows.Forms.Label lblType;
        private System.Windows.Forms.Label lblW;
        private System.Windows.Forms.Label lblX;
        private System.Windows.Forms.Label lblY;
        private System.Windows.Forms.Label lblZ;
        private System.Windows.Forms.ListBox lstKeys;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.NumericUpDown txtLength;
        private System.Windows.Forms.NumericUpDown txtRotX;
        private System.Windows.Forms.NumericUpDown txtRotY;
        private System.Windows.Forms.NumericUpDown txtRotZ;
        private System.Windows.Forms.NumericUpDown txtTime;
        private System.Windows.Forms.NumericUpDown txtW;
        private System.Windows.Forms.NumericUpDown txtX;
        private System.Windows.Forms.NumericUpDown txtY;
        private System.Windows.Forms.NumericUpDown txtZ;
    }
}
