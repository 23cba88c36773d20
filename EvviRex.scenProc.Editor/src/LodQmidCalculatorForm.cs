/*
 * A dialog that converts between a latitude/longitude plus LOD level and a terrain tile name with
 * its bounding extents. Editing the coordinate or picking a level runs UpdateOutput, which asks
 * TerrainLod for the tile around the coordinate and fills the read-only output fields. Typing an
 * all-digit name reverses this: the name is parsed, the level is set from its length, and the
 * inputs move to the tile centre, which runs UpdateOutput again. The LOD and QMID lists share
 * indexes, so each QMID entry is its LOD minus 2.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using EvviRex.Autogen;
using EvviRex.Geometry;

namespace EvviRex.scenProc.Editor
{
    public class LodQmidCalculatorForm : Form
    {
        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown txtLat;
        private System.Windows.Forms.NumericUpDown txtLon;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cmbLOD;
        private System.Windows.Forms.ComboBox cmbQMID;
        private System.Windows.Forms.Label label4;

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.NumericUpDown txtLonMax;
        private System.Windows.Forms.NumericUpDown txtLatMin;
        private System.Windows.Forms.NumericUpDown txtLonMin;
        private System.Windows.Forms.NumericUpDown txtLatMax;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button cmdCopyExtends;

        #endregion

        public LodQmidCalculatorForm()
        {
            // Controls must exist before FillComboBoxes fills them.
            InitializeComponent();
            FillComboBoxes();
        }

        private void FillComboBoxes()
        {
            // Adds 11 entries to each list: LOD 3 to 13 and QMID 1 to 11.
            for (int i = 3; i < 14; i++)
            {
                cmbLOD.Items.Add(i);
                cmbQMID.Items.Add(i - 2);
            }

            // Selects LOD 8 (QMID 6), and the change handler then produces the first output.
            cmbLOD.SelectedIndex = 5;
        }

        private void CmbQMIDSelectedIndexChanged(object sender, EventArgs e)
        {
            cmbLOD.SelectedIndex = cmbQMID.SelectedIndex;
        }

        private void CmbLODSelectedIndexChanged(object sender, EventArgs e)
        {
            cmbQMID.SelectedIndex = cmbLOD.SelectedIndex;

            UpdateOutput();
        }

        private void UpdateOutput()
        {
            var lat = Convert.ToDouble(txtLat.Value);

            var coord = new Vector3D(Convert.ToDouble(txtLon.Value), lat, 0d);
            var lod = Convert.ToInt32(cmbLOD.SelectedItem);

            // The level is shifted by 2 before the lookup, so LOD 8 queries level 10.
            var tLod = TerrainLod.GetFromCenterCoordinate(coord, lod + 2);
            txtName.Text = tLod.Name;
            txtLatMin.Value = Convert.ToDecimal(tLod.Extends.Min.Y);
            txtLatMax.Value = Convert.ToDecimal(tLod.Extends.Max.Y);
            txtLonMin.Value = Convert.ToDecimal(tLod.Extends.Min.X);
            txtLonMax.Value = Convert.ToDecimal(tLod.Extends.Max.X);
        }

        private void CmdCopyExtendsClick(object sender, EventArgs e)
        {
            const string fString = "{0};{1};{2};{3}";
            // Copies in the order lonMin;lonMax;latMin;latMax, with decimals formatted for the
            // current culture.
            var exts = new object[] {txtLonMin.Value, txtLonMax.Value, txtLatMin.Value, txtLatMax.Value};
            Clipboard.SetText(string.Format(fString, exts));
        }

        private void TxtLatValueChanged(object sender, EventArgs e)
        {
            UpdateOutput();
        }

        private void TxtLonValueChanged(object sender, EventArgs e)
        {
            UpdateOutput();
        }

        private void txtName_TextChanged(object sender, EventArgs e)
        {
            // Accepts only names of 5 to 15 digits, since length minus 5 must be a valid list
            // index.
            if (txtName.Text.Length >= 5 && txtName.Text.Length - 5 < cmbLOD.Items.Count && txtName.Text.All(char.IsDigit))
            {
                var tLod = TerrainLod.GetFromString(txtName.Text);
                // Name length picks the level, so a 7-digit name gives index 2, which is LOD 5.
                cmbLOD.SelectedIndex = txtName.Text.Length - 5;
                // Each assignment here raises ValueChanged, which runs UpdateOutput with the
                // current inputs.
                txtLon.Value = Convert.ToDecimal(tLod.Extends.Center.X);
                txtLat.Value = Convert.ToDecimal(tLod.Extends.Center.Y);
            }
        }

        #region Windows.Form

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LodQmidCalculatorForm));
            groupBox1 = new GroupBox();
            cmbQMID = new ComboBox();
            label4 = new Label();
            cmbLOD = new ComboBox();
            label3 = new Label();
            txtLon = new NumericUpDown();
            label2 = new Label();
            txtLat = new NumericUpDown();
            label1 = new Label();
            groupBox2 = new GroupBox();
            cmdCopyExtends = new Button();
            txtLatMax = new NumericUpDown();
            label6 = new Label();
            txtLonMax = new NumericUpDown();
            txtLatMin = new NumericUpDown();
            txtLonMin = new NumericUpDown();
            txtName = new TextBox();
            label5 = new Label();
            groupBox1.SuspendLayout();
            ((ISupportInitialize)txtLon).BeginInit();
            ((ISupportInitialize)txtLat).BeginInit();
            groupBox2.SuspendLayout();
            ((ISupportInitialize)txtLatMax).BeginInit();
            ((ISupportInitialize)txtLonMax).BeginInit();
            ((ISupportInitialize)txtLatMin).BeginInit();
            ((ISupportInitialize)txtLonMin).BeginInit();
            SuspendLayout();
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(cmbQMID);
            groupBox1.Controls.Add(label4);
            groupBox1.Controls.Add(cmbLOD);
            groupBox1.Controls.Add(label3);
            groupBox1.Controls.Add(txtLon);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(txtLat);
            groupBox1.Controls.Add(label1);
            groupBox1.Location = new System.Drawing.Point(12, 12);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(262, 114);
            groupBox1.TabIndex = 8;
            groupBox1.TabStop = false;
            groupBox1.Text = "Input";
            // 
            // cmbQMID
            // 
            cmbQMID.FormattingEnabled = true;
            cmbQMID.Location = new System.Drawing.Point(167, 79);
            cmbQMID.Name = "cmbQMID";
            cmbQMID.Size = new System.Drawing.Size(50, 21);
            cmbQMID.TabIndex = 15;
            cmbQMID.SelectedIndexChanged += CmbQMIDSelectedIndexChanged;
            // 
            // label4
            // 
            label4.Location = new System.Drawing.Point(117, 82);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(100, 23);
            label4.TabIndex = 14;
            label4.Text = "QMID:";
            // 
            // cmbLOD
            // 
            cmbLOD.FormattingEnabled = true;
            cmbLOD.Location = new System.Drawing.Point(56, 79);
            cmbLOD.Name = "cmbLOD";
            cmbLOD.Size = new System.Drawing.Size(50, 21);
            cmbLOD.TabIndex = 13;
            cmbLOD.SelectedIndexChanged += CmbLODSelectedIndexChanged;
            // 
            // label3
            // 
            label3.Location = new System.Drawing.Point(6, 82);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(100, 23);
            label3.TabIndex = 12;
            label3.Text = "LOD:";
            // 
            // txtLon
            // 
            txtLon.DecimalPlaces = 8;
            txtLon.Location = new System.Drawing.Point(73, 51);
            txtLon.Maximum = new decimal(new int[] { 180, 0, 0, 0 });
            txtLon.Minimum = new decimal(new int[] { 180, 0, 0, int.MinValue });
            txtLon.Name = "txtLon";
            txtLon.Size = new System.Drawing.Size(144, 20);
            txtLon.TabIndex = 11;
            txtLon.ValueChanged += TxtLonValueChanged;
            // 
            // label2
            // 
            label2.Location = new System.Drawing.Point(6, 53);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(100, 23);
            label2.TabIndex = 10;
            label2.Text = "Longitude:";
            // 
            // txtLat
            // 
            txtLat.DecimalPlaces = 8;
            txtLat.Location = new System.Drawing.Point(73, 23);
            txtLat.Maximum = new decimal(new int[] { 90, 0, 0, 0 });
            txtLat.Minimum = new decimal(new int[] { 90, 0, 0, int.MinValue });
            txtLat.Name = "txtLat";
            txtLat.Size = new System.Drawing.Size(144, 20);
            txtLat.TabIndex = 9;
            txtLat.ValueChanged += TxtLatValueChanged;
            // 
            // label1
            // 
            label1.Location = new System.Drawing.Point(6, 25);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(100, 23);
            label1.TabIndex = 8;
            label1.Text = "Latitude:";
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(cmdCopyExtends);
            groupBox2.Controls.Add(txtLatMax);
            groupBox2.Controls.Add(label6);
            groupBox2.Controls.Add(txtLonMax);
            groupBox2.Controls.Add(txtLatMin);
            groupBox2.Controls.Add(txtLonMin);
            groupBox2.Controls.Add(txtName);
            groupBox2.Controls.Add(label5);
            groupBox2.Location = new System.Drawing.Point(12, 132);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(262, 153);
            groupBox2.TabIndex = 9;
            groupBox2.TabStop = false;
            groupBox2.Text = "Output";
            // 
            // cmdCopyExtends
            // 
            cmdCopyExtends.Location = new System.Drawing.Point(199, 64);
            cmdCopyExtends.Name = "cmdCopyExtends";
            cmdCopyExtends.Size = new System.Drawing.Size(53, 23);
            cmdCopyExtends.TabIndex = 7;
            cmdCopyExtends.Text = "Copy";
            cmdCopyExtends.UseVisualStyleBackColor = true;
            cmdCopyExtends.Click += CmdCopyExtendsClick;
            // 
            // txtLatMax
            // 
            txtLatMax.DecimalPlaces = 8;
            txtLatMax.Location = new System.Drawing.Point(73, 67);
            txtLatMax.Maximum = new decimal(new int[] { 90, 0, 0, 0 });
            txtLatMax.Minimum = new decimal(new int[] { 90, 0, 0, int.MinValue });
            txtLatMax.Name = "txtLatMax";
            txtLatMax.ReadOnly = true;
            txtLatMax.Size = new System.Drawing.Size(120, 20);
            txtLatMax.TabIndex = 2;
            // 
            // label6
            // 
            label6.Location = new System.Drawing.Point(6, 45);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(100, 23);
            label6.TabIndex = 6;
            label6.Text = "Extends:";
            // 
            // txtLonMax
            // 
            txtLonMax.DecimalPlaces = 8;
            txtLonMax.Location = new System.Drawing.Point(132, 93);
            txtLonMax.Maximum = new decimal(new int[] { 180, 0, 0, 0 });
            txtLonMax.Minimum = new decimal(new int[] { 180, 0, 0, int.MinValue });
            txtLonMax.Name = "txtLonMax";
            txtLonMax.ReadOnly = true;
            txtLonMax.Size = new System.Drawing.Size(120, 20);
            txtLonMax.TabIndex = 5;
            // 
            // txtLatMin
            // 
            txtLatMin.DecimalPlaces = 8;
            txtLatMin.Location = new System.Drawing.Point(73, 119);
            txtLatMin.Maximum = new decimal(new int[] { 90, 0, 0, 0 });
            txtLatMin.Minimum = new decimal(new int[] { 90, 0, 0, int.MinValue });
            txtLatMin.Name = "txtLatMin";
            txtLatMin.ReadOnly = true;
            txtLatMin.Size = new System.Drawing.Size(120, 20);
            txtLatMin.TabIndex = 4;
            // 
            // txtLonMin
            // 
            txtLonMin.DecimalPlaces = 8;
            txtLonMin.Location = new System.Drawing.Point(6, 93);
            txtLonMin.Maximum = new decimal(new int[] { 180, 0, 0, 0 });
            txtLonMin.Minimum = new decimal(new int[] { 180, 0, 0, int.MinValue });
            txtLonMin.Name = "txtLonMin";
            txtLonMin.ReadOnly = true;
            txtLonMin.Size = new System.Drawing.Size(120, 20);
            txtLonMin.TabIndex = 3;
            // 
            // txtName
            // 
            txtName.Location = new System.Drawing.Point(73, 19);
            txtName.Name = "txtName";
            txtName.Size = new System.Drawing.Size(144, 20);
            txtName.TabIndex = 0;
            txtName.TextChanged += txtName_TextChanged;
            // 
            // label5
            // 
            label5.Location = new System.Drawing.Point(6, 22);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(100, 23);
            label5.TabIndex = 1;
            label5.Text = "Name:";
            // 
            // LodQmidCalculatorForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(286, 292);
            Controls.Add(groupBox2);
            Controls.Add(groupBox1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "LodQmidCalculatorForm";
            Text = "LOD & QMID Calculator";
            groupBox1.ResumeLayout(false);
            ((ISupportInitialize)txtLon).EndInit();
            ((ISupportInitialize)txtLat).EndInit();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            ((ISupportInitialize)txtLatMax).EndInit();
            ((ISupportInitialize)txtLonMax).EndInit();
            ((ISupportInitialize)txtLatMin).EndInit();
            ((ISupportInitialize)txtLonMin).EndInit();
            ResumeLayout(false);
        }
        #endregion
    }
}
