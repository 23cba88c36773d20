/*
 * Lets a user load an MDL model, edit a few of its sections and save it again. Picking a file
 * reads it into a RiffObject, using a format chosen from the version MdlStatsReader reports.
 * UpdateForm then copies the MDLN, MDLG, SHAM, RADI and BBOX sections into the controls. From then
 * on, the change handlers of the name, radius and bounding box controls rewrite their section's
 * bytes in place, so the object in _mdlObject holds each edit as it is made. Saving writes that
 * object out, and a shadow model can be merged into it first. Saving or inserting a shadow does
 * nothing until a file has been loaded.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

using EvviRex.Utils.FS;

namespace EvviRex.ModelConverterX.UI
{
    public class MdlTweakerForm : Utils.FormMemory
    {
        private System.Windows.Forms.Button cmdSaveMDL;
        private System.Windows.Forms.Button cmdMDLFile;
        private System.Windows.Forms.TextBox txtMDLFile;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button cmdCustomShadow;
        private System.Windows.Forms.TextBox txtGUID;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown txtRadius;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown txtBBoxZmax;
        private System.Windows.Forms.NumericUpDown txtBBoxYmax;
        private System.Windows.Forms.NumericUpDown txtBBoxXmax;
        private System.Windows.Forms.NumericUpDown txtBBoxZmin;
        private System.Windows.Forms.NumericUpDown txtBBoxYmin;
        private System.Windows.Forms.NumericUpDown txtBBoxXmin;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox chkCustomShadow;
        /// <summary>
        /// The model being edited. It stays null until a file is picked and is replaced on every
        /// later load. Each handler that touches it returns early while it is null.
        /// </summary>
        private RiffObject _mdlObject = null;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Only builds the controls. No model exists until a file is picked.
        /// </summary>
        public MdlTweakerForm() : base(435, 311)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components are disposed only on an explicit Dispose, not from a finalizer, where
            // managed objects may already be gone.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MdlTweakerForm));
            this.cmdSaveMDL = new System.Windows.Forms.Button();
            this.cmdMDLFile = new System.Windows.Forms.Button();
            this.txtMDLFile = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkCustomShadow = new System.Windows.Forms.CheckBox();
            this.cmdCustomShadow = new System.Windows.Forms.Button();
            this.txtBBoxZmax = new System.Windows.Forms.NumericUpDown();
            this.txtBBoxYmax = new System.Windows.Forms.NumericUpDown();
            this.txtBBoxXmax = new System.Windows.Forms.NumericUpDown();
            this.txtBBoxZmin = new System.Windows.Forms.NumericUpDown();
            this.txtBBoxYmin = new System.Windows.Forms.NumericUpDown();
            this.txtBBoxXmin = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.txtRadius = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.txtGUID = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtBBoxZmax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBBoxYmax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBBoxXmax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBBoxZmin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBBoxYmin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBBoxXmin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRadius)).BeginInit();
            this.SuspendLayout();
            // 
            // cmdSaveMDL
            // 
            this.cmdSaveMDL.Location = new System.Drawing.Point(126, 236);
            this.cmdSaveMDL.Name = "cmdSaveMDL";
            this.cmdSaveMDL.Size = new System.Drawing.Size(165, 23);
            this.cmdSaveMDL.TabIndex = 0;
            this.cmdSaveMDL.Text = "Save MDL...";
            this.cmdSaveMDL.UseVisualStyleBackColor = true;
            this.cmdSaveMDL.Click += new System.EventHandler(this.cmdSaveMDL_Click);
            // 
            // cmdMDLFile
            // 
            this.cmdMDLFile.Location = new System.Drawing.Point(378, 10);
            this.cmdMDLFile.Name = "cmdMDLFile";
            this.cmdMDLFile.Size = new System.Drawing.Size(29, 22);
            this.cmdMDLFile.TabIndex = 1;
            this.cmdMDLFile.Text = "...";
            this.cmdMDLFile.UseVisualStyleBackColor = true;
            this.cmdMDLFile.Click += new System.EventHandler(this.cmdMDLFile_Click);
            // 
            // txtMDLFile
            // 
            this.txtMDLFile.Location = new System.Drawing.Point(67, 12);
            this.txtMDLFile.Name = "txtMDLFile";
            this.txtMDLFile.Size = new System.Drawing.Size(305, 20);
            this.txtMDLFile.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(49, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "MDL file:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkCustomShadow);
            this.groupBox1.Controls.Add(this.txtBBoxZmax);
            this.groupBox1.Controls.Add(this.txtBBoxYmax);
            this.groupBox1.Controls.Add(this.txtBBoxXmax);
            this.groupBox1.Controls.Add(this.txtBBoxZmin);
            this.groupBox1.Controls.Add(this.txtBBoxYmin);
            this.groupBox1.Controls.Add(this.txtBBoxXmin);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.txtRadius);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.txtGUID);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.txtName);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.cmdCustomShadow);
            this.groupBox1.Location = new System.Drawing.Point(12, 38);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(395, 192);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "MDL properties";
            // 
            // chkCustomShadow
            // 
            this.chkCustomShadow.AutoSize = true;
            this.chkCustomShadow.Location = new System.Drawing.Point(9, 157);
            this.chkCustomShadow.Name = "chkCustomShadow";
            this.chkCustomShadow.Size = new System.Drawing.Size(153, 17);
            this.chkCustomShadow.TabIndex = 19;
            this.chkCustomShadow.Text = "Has custom shadow model";
            this.chkCustomShadow.UseVisualStyleBackColor = true;
            // 
            // cmdCustomShadow
            // 
            this.cmdCustomShadow.Location = new System.Drawing.Point(195, 153);
            this.cmdCustomShadow.Name = "cmdCustomShadow";
            this.cmdCustomShadow.Size = new System.Drawing.Size(165, 23);
            this.cmdCustomShadow.TabIndex = 5;
            this.cmdCustomShadow.Text = "Insert custom shadow model...";
            this.cmdCustomShadow.UseVisualStyleBackColor = true;
            this.cmdCustomShadow.Click += new System.EventHandler(this.cmdCustomShadow_Click);
            // 
            // txtBBoxZmax
            // 
            this.txtBBoxZmax.DecimalPlaces = 2;
            this.txtBBoxZmax.Location = new System.Drawing.Point(277, 127);
            this.txtBBoxZmax.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.txtBBoxZmax.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.txtBBoxZmax.Name = "txtBBoxZmax";
            this.txtBBoxZmax.Size = new System.Drawing.Size(83, 20);
            this.txtBBoxZmax.TabIndex = 18;
            this.txtBBoxZmax.ValueChanged += new System.EventHandler(this.txtBBoxZmax_ValueChanged);
            // 
            // txtBBoxYmax
            // 
            this.txtBBoxYmax.DecimalPlaces = 2;
            this.txtBBoxYmax.Location = new System.Drawing.Point(186, 127);
            this.txtBBoxYmax.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.txtBBoxYmax.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.txtBBoxYmax.Name = "txtBBoxYmax";
            this.txtBBoxYmax.Size = new System.Drawing.Size(83, 20);
            this.txtBBoxYmax.TabIndex = 17;
            this.txtBBoxYmax.ValueChanged += new System.EventHandler(this.txtBBoxYmax_ValueChanged);
            // 
            // txtBBoxXmax
            // 
            this.txtBBoxXmax.DecimalPlaces = 2;
            this.txtBBoxXmax.Location = new System.Drawing.Point(97, 127);
            this.txtBBoxXmax.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.txtBBoxXmax.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.txtBBoxXmax.Name = "txtBBoxXmax";
            this.txtBBoxXmax.Size = new System.Drawing.Size(83, 20);
            this.txtBBoxXmax.TabIndex = 16;
            this.txtBBoxXmax.ValueChanged += new System.EventHandler(this.txtBBoxXmax_ValueChanged);
            // 
            // txtBBoxZmin
            // 
            this.txtBBoxZmin.DecimalPlaces = 2;
            this.txtBBoxZmin.Location = new System.Drawing.Point(277, 101);
            this.txtBBoxZmin.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.txtBBoxZmin.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.txtBBoxZmin.Name = "txtBBoxZmin";
            this.txtBBoxZmin.Size = new System.Drawing.Size(83, 20);
            this.txtBBoxZmin.TabIndex = 15;
            this.txtBBoxZmin.ValueChanged += new System.EventHandler(this.txtBBoxZmin_ValueChanged);
            // 
            // txtBBoxYmin
            // 
            this.txtBBoxYmin.DecimalPlaces = 2;
            this.txtBBoxYmin.Location = new System.Drawing.Point(186, 101);
            this.txtBBoxYmin.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.txtBBoxYmin.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.txtBBoxYmin.Name = "txtBBoxYmin";
            this.txtBBoxYmin.Size = new System.Drawing.Size(83, 20);
            this.txtBBoxYmin.TabIndex = 14;
            this.txtBBoxYmin.ValueChanged += new System.EventHandler(this.txtBBoxYmin_ValueChanged);
            // 
            // txtBBoxXmin
            // 
            this.txtBBoxXmin.DecimalPlaces = 2;
            this.txtBBoxXmin.Location = new System.Drawing.Point(97, 101);
            this.txtBBoxXmin.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.txtBBoxXmin.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.txtBBoxXmin.Name = "txtBBoxXmin";
            this.txtBBoxXmin.Size = new System.Drawing.Size(83, 20);
            this.txtBBoxXmin.TabIndex = 13;
            this.txtBBoxXmin.ValueChanged += new System.EventHandler(this.txtBBoxXmin_ValueChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 103);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(75, 13);
            this.label5.TabIndex = 12;
            this.label5.Text = "Bounding box:";
            // 
            // txtRadius
            // 
            this.txtRadius.DecimalPlaces = 2;
            this.txtRadius.Location = new System.Drawing.Point(97, 71);
            this.txtRadius.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.txtRadius.Name = "txtRadius";
            this.txtRadius.Size = new System.Drawing.Size(83, 20);
            this.txtRadius.TabIndex = 11;
            this.txtRadius.ValueChanged += new System.EventHandler(this.txtRadius_ValueChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 73);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(43, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "Radius:";
            // 
            // txtGUID
            // 
            this.txtGUID.Location = new System.Drawing.Point(97, 45);
            this.txtGUID.Name = "txtGUID";
            this.txtGUID.Size = new System.Drawing.Size(292, 20);
            this.txtGUID.TabIndex = 9;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 48);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(37, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "GUID:";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(97, 19);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(292, 20);
            this.txtName.TabIndex = 7;
            this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(38, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Name:";
            // 
            // MdlTweakerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(419, 272);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtMDLFile);
            this.Controls.Add(this.cmdMDLFile);
            this.Controls.Add(this.cmdSaveMDL);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MdlTweakerForm";
            this.Text = "MDL Tweaker";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtBBoxZmax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBBoxYmax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBBoxXmax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBBoxZmin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBBoxYmin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBBoxXmin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRadius)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Writes the model in memory, with all edits applied, to the chosen path. The loaded file
        /// name is offered as the default.
        /// </summary>
        private void cmdSaveMDL_Click(object sender, System.EventArgs e)
        {
            // Nothing is loaded yet, so there is nothing to save.
            if (this._mdlObject == null)
            {
                return;
            }

            using (SaveFileDialog ofd = new SaveFileDialog())
            {
                ofd.Title = "Save MDL object";
                ofd.Filter = "MDL file (*.mdl)|*.mdl|All files (*.*)|*.*";
                ofd.FilterIndex = 0;
                // The loaded path is the default name, so accepting the dialog unchanged targets
                // the source file. SaveFileDialog asks before overwriting by default.
                ofd.FileName = txtMDLFile.Text;

                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // Write serializes the sections as they now stand, including values written
                    // back by the change handlers and any inserted shadow model.
                    _mdlObject.Write(ofd.FileName);
                }
            }
        }

        private void cmdMDLFile_Click(object sender, System.EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Title = "Select MDL object";
                ofd.Filter = "MDL file (*.mdl)|*.mdl|All files (*.*)|*.*";
                ofd.FilterIndex = 0;

                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // The path is stored in the text box first. The statistics reader then reads
                    // it back from there, and the save dialog later offers it as the default name.
                    txtMDLFile.Text = ofd.FileName;

                    MdlStatsReader reader = new MdlStatsReader();
                    // The statistics are used only to pick the read format below.
                    ObjectStatistics statistics = reader.GetStatistics(txtMDLFile.Text);

                    // _mdlObject is replaced before UpdateForm runs, so the change handlers fired
                    // while filling the form write into the newly read model, not the previous
                    // one.
                    this._mdlObject = new RiffObject();

                    // FS2K2 and FS2K4 files are read with the FS2004 layout. Every other version
                    // is read with the FSX layout.
                    if (statistics.Version == FsVersion.FS2002 || statistics.Version == FsVersion.FS2004)
                    {
                        this._mdlObject.Read(ofd.FileName, RiffFormatInfo.GetFs2004FormatInfo());
                    }
                    else
                    {
                        this._mdlObject.Read(ofd.FileName, RiffFormatInfo.GetFsxFormatInfo(false));
                    }

                    // Filling the controls must come after Read, because FindChild searches the
                    // sections that Read produced.
                    UpdateForm();
                }
            }
        }

        /// <summary>
        /// Copies the sections of the loaded model into the controls. Setting a control's Value or
        /// Text fires its change handler while _mdlObject is already set, so each assignment here
        /// also writes the value straight back into its section.
        /// </summary>
        private void UpdateForm()
        {
            // ASCII decodes any byte above 127 as a question mark.
            Encoding encoding = Encoding.ASCII;

            // Handle MDLN section
            RiffSection mdlnSection = this._mdlObject.FindChild("MDLN");
            if (mdlnSection != null)
            {
                this.txtName.Text = encoding.GetString(mdlnSection.Data);
            }

            // Handle MDLG section
            RiffSection mdlgSection = this._mdlObject.FindChild("MDLG");
            if (mdlgSection != null)
            {
                // The Guid byte-array constructor takes exactly 16 bytes and throws for any other
                // length.
                Guid guid = new Guid(mdlgSection.Data);
                // The GUID is shown in braces, for example {00112233-4455-6677-8899-aabbccddeeff}.
                this.txtGUID.Text = $"{{{guid}}}";
            }

            // Handle SHAM section
            RiffSection shamSection = this._mdlObject.FindChild("SHAM");
            // The box shows whether the model has a SHAM section. It is also set after a shadow is
            // inserted, and is not read anywhere else.
            this.chkCustomShadow.Checked = (shamSection != null);

            // Handle RADI section
            RiffSection radiSection = this._mdlObject.FindChild("RADI");
            if (radiSection != null)
            {
                // RADI is read as one little-endian 32-bit float from its first 4 bytes. Shorter
                // data makes ReadSingle throw EndOfStreamException.
                using (BinaryReader br = new BinaryReader(new MemoryStream(radiSection.Data)))
                {
                    // NumericUpDown throws ArgumentOutOfRangeException for a value outside its
                    // range, which InitializeComponent sets to 0 to 10000 for the radius. Setting
                    // the value it already holds raises no ValueChanged, so in that case the
                    // section is left exactly as read.
                    this.txtRadius.Value = Convert.ToDecimal(br.ReadSingle());
                }
            }

            // Handle BBOX section
            RiffSection bboxSection = this._mdlObject.FindChild("BBOX");
            // The six assignments below each fire UpdateBoundingBox, which rebuilds BBOX from all
            // six controls. Early calls mix new and old values, but after the last one the section
            // holds exactly the six values read here.
            if (bboxSection != null)
            using (BinaryReader br = new BinaryReader(new MemoryStream(bboxSection.Data)))
            {
                // BBOX must hold at least 24 bytes for these six reads. The bounding box controls
                // accept -100000 to 10000, and any value outside that range makes the assignment
                // throw.
                this.txtBBoxXmin.Value = Convert.ToDecimal(br.ReadSingle());
                this.txtBBoxYmin.Value = Convert.ToDecimal(br.ReadSingle());
                this.txtBBoxZmin.Value = Convert.ToDecimal(br.ReadSingle());
                this.txtBBoxXmax.Value = Convert.ToDecimal(br.ReadSingle());
                this.txtBBoxYmax.Value = Convert.ToDecimal(br.ReadSingle());
                this.txtBBoxZmax.Value = Convert.ToDecimal(br.ReadSingle());
            }
        }

        private void cmdCustomShadow_Click(object sender, EventArgs e)
        {
            // Inserting a shadow needs a loaded model to add it to.
            if (this._mdlObject == null)
            {
                return;
            }

            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Title = "Select shadow MDL object";
                ofd.Filter = "MDL file (*.mdl)|*.mdl|All files (*.*)|*.*";
                ofd.FilterIndex = 0;

                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // The shadow is added to the model in memory only. It reaches disk only when
                    // the model is saved.
                    this._mdlObject.AddShadowModel(ofd.FileName, true);
                    // The check box has no change handler, so this only shows the insert and
                    // writes nothing to the model.
                    this.chkCustomShadow.Checked = true;
                }
            }
        }

        private void txtName_TextChanged(object sender, EventArgs e)
        {
            // The change handlers can run before any file is loaded. With no model there is no
            // section to update.
            if (this._mdlObject == null)
            {
                return;
            }

            Encoding encoding = Encoding.ASCII;

            RiffSection mdlnSection = this._mdlObject.FindChild("MDLN");
            // A model without an MDLN section keeps none. Editing the name never adds one.
            if (mdlnSection != null)
            {
                // The name is stored as ASCII with a trailing null byte. For example, "Tower"
                // becomes 6 bytes.
                mdlnSection.Data = encoding.GetBytes(this.txtName.Text + "\0");
            }
        }

        private void txtRadius_ValueChanged(object sender, EventArgs e)
        {
            if (this._mdlObject == null)
            {
                return;
            }

            // Like the name, the radius is only written into an existing RADI section. None is
            // ever created.
            RiffSection radiSection = this._mdlObject.FindChild("RADI");
            if (radiSection != null)
            {
                // RADI holds a single 32-bit float, 4 bytes, in the same layout that
                // BinaryReader.ReadSingle reads in UpdateForm.
                using (MemoryStream ms = new MemoryStream())
                {
                    BinaryWriter br = new BinaryWriter(ms);
                    // Convert.ToSingle narrows the decimal to the nearest float, so for example
                    // 0.1 is stored as about 0.100000001.
                    br.Write(Convert.ToSingle(txtRadius.Value));

                    // The section's byte array is replaced, not patched, so its length is set by
                    // what was written: 4 bytes here.
                    radiSection.Data = ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Each of the six bounding box handlers delegates here, so changing any one value rewrites
        /// all 24 bytes from the current controls.
        /// </summary>
        private void txtBBoxXmin_ValueChanged(object sender, EventArgs e)
        {
            this.UpdateBoundingBox();
        }

        /// <summary>
        /// BBOX is six 32-bit floats: X, Y, Z minimum, then X, Y, Z maximum, 24 bytes in all. The
        /// order must match the read order in UpdateForm.
        /// </summary>
        private void UpdateBoundingBox()
        {
            if (this._mdlObject == null)
            {
                return;
            }

            RiffSection bboxSection = this._mdlObject.FindChild("BBOX");
            // With no BBOX section the edits stay in the controls only. None is created.
            if (bboxSection != null)
            using (MemoryStream ms = new MemoryStream())
            {
                // BinaryWriter writes floats little-endian on every platform, matching
                // BinaryReader in UpdateForm.
                BinaryWriter br = new BinaryWriter(ms);
                br.Write(Convert.ToSingle(txtBBoxXmin.Value));
                br.Write(Convert.ToSingle(txtBBoxYmin.Value));
                br.Write(Convert.ToSingle(txtBBoxZmin.Value));
                br.Write(Convert.ToSingle(txtBBoxXmax.Value));
                br.Write(Convert.ToSingle(txtBBoxYmax.Value));
                br.Write(Convert.ToSingle(txtBBoxZmax.Value));

                bboxSection.Data = ms.ToArray();
            }
        }

        private void txtBBoxYmin_ValueChanged(object sender, EventArgs e)
        {
            this.UpdateBoundingBox();
        }

        private void txtBBoxZmin_ValueChanged(object sender, EventArgs e)
        {
            this.UpdateBoundingBox();
        }

        private void txtBBoxXmax_ValueChanged(object sender, EventArgs e)
        {
            this.UpdateBoundingBox();
        }

        private void txtBBoxYmax_ValueChanged(object sender, EventArgs e)
        {
            this.UpdateBoundingBox();
        }

        private void txtBBoxZmax_ValueChanged(object sender, EventArgs e)
        {
            this.UpdateBoundingBox();
        }
    }
}
