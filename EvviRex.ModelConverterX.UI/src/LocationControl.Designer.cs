using System.ComponentModel;
using System.Windows.Forms;

namespace EvviRex.ModelConverterX.UI
{
    partial class LocationControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LocationControl));
            cmbLocations = new ComboBox();
            txtName = new TextBox();
            label1 = new Label();
            txtLat = new NumericUpDown();
            label2 = new Label();
            label3 = new Label();
            txtLon = new NumericUpDown();
            label4 = new Label();
            txtAlt = new NumericUpDown();
            label5 = new Label();
            txtHdg = new NumericUpDown();
            label6 = new Label();
            txtScale = new NumericUpDown();
            cmdSaveLocation = new Button();
            cmdDeleteLocation = new Button();
            cmdShowMap = new Button();
            chkAltAGL = new CheckBox();
            lblAltWarning = new Label();
            toolTip1 = new ToolTip(components);
            ((ISupportInitialize)txtLat).BeginInit();
            ((ISupportInitialize)txtLon).BeginInit();
            ((ISupportInitialize)txtAlt).BeginInit();
            ((ISupportInitialize)txtHdg).BeginInit();
            ((ISupportInitialize)txtScale).BeginInit();
            SuspendLayout();
            // 
            // cmbLocations
            // 
            cmbLocations.FormattingEnabled = true;
            cmbLocations.Location = new System.Drawing.Point(3, 3);
            cmbLocations.Name = "cmbLocations";
            cmbLocations.Size = new System.Drawing.Size(121, 23);
            cmbLocations.TabIndex = 0;
            cmbLocations.SelectedIndexChanged += new System.EventHandler(cmbLocations_SelectedIndexChanged);
            // 
            // txtName
            // 
            txtName.Location = new System.Drawing.Point(71, 30);
            txtName.Name = "txtName";
            txtName.Size = new System.Drawing.Size(111, 23);
            txtName.TabIndex = 1;
            // 
            // label1
            // 
            label1.Location = new System.Drawing.Point(3, 33);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(64, 23);
            label1.TabIndex = 2;
            label1.Text = "Name:";
            // 
            // txtLat
            // 
            txtLat.DecimalPlaces = 9;
            txtLat.Location = new System.Drawing.Point(71, 56);
            txtLat.Name = "txtLat";
            txtLat.Size = new System.Drawing.Size(111, 23);
            txtLat.TabIndex = 3;
            txtLat.ValueChanged += new System.EventHandler(txtLat_ValueChanged);
            // 
            // label2
            // 
            label2.Location = new System.Drawing.Point(0, 58);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(64, 23);
            label2.TabIndex = 4;
            label2.Text = "Latitude:";
            // 
            // label3
            // 
            label3.Location = new System.Drawing.Point(0, 84);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(64, 23);
            label3.TabIndex = 6;
            label3.Text = "Longitude:";
            // 
            // txtLon
            // 
            txtLon.DecimalPlaces = 9;
            txtLon.Location = new System.Drawing.Point(71, 82);
            txtLon.Name = "txtLon";
            txtLon.Size = new System.Drawing.Size(111, 23);
            txtLon.TabIndex = 5;
            txtLon.ValueChanged += new System.EventHandler(txtLon_ValueChanged);
            // 
            // label4
            // 
            label4.Location = new System.Drawing.Point(0, 110);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(64, 23);
            label4.TabIndex = 8;
            label4.Text = "Altitude (m):";
            // 
            // txtAlt
            // 
            txtAlt.DecimalPlaces = 3;
            txtAlt.Location = new System.Drawing.Point(71, 108);
            txtAlt.Name = "txtAlt";
            txtAlt.Size = new System.Drawing.Size(62, 23);
            txtAlt.TabIndex = 7;
            txtAlt.ValueChanged += new System.EventHandler(txtAlt_ValueChanged);
            // 
            // label5
            // 
            label5.Location = new System.Drawing.Point(0, 136);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(67, 23);
            label5.TabIndex = 10;
            label5.Text = "Heading:";
            // 
            // txtHdg
            // 
            txtHdg.DecimalPlaces = 5;
            txtHdg.Location = new System.Drawing.Point(71, 134);
            txtHdg.Name = "txtHdg";
            txtHdg.Size = new System.Drawing.Size(111, 23);
            txtHdg.TabIndex = 9;
            txtHdg.ValueChanged += new System.EventHandler(txtHdg_ValueChanged);
            // 
            // label6
            // 
            label6.Location = new System.Drawing.Point(0, 162);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(64, 23);
            label6.TabIndex = 12;
            label6.Text = "Scale:";
            // 
            // txtScale
            // 
            txtScale.DecimalPlaces = 3;
            txtScale.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            txtScale.Location = new System.Drawing.Point(71, 160);
            txtScale.Name = "txtScale";
            txtScale.Size = new System.Drawing.Size(111, 23);
            txtScale.TabIndex = 11;
            txtScale.Value = new decimal(new int[] { 1, 0, 0, 0 });
            txtScale.ValueChanged += new System.EventHandler(txtScale_ValueChanged);
            // 
            // cmdSaveLocation
            // 
            cmdSaveLocation.Image = ((System.Drawing.Image)(resources.GetObject("cmdSaveLocation.Image")));
            cmdSaveLocation.Location = new System.Drawing.Point(130, 1);
            cmdSaveLocation.Name = "cmdSaveLocation";
            cmdSaveLocation.Size = new System.Drawing.Size(23, 23);
            cmdSaveLocation.TabIndex = 14;
            toolTip1.SetToolTip(cmdSaveLocation, "Save location");
            cmdSaveLocation.UseVisualStyleBackColor = true;
            cmdSaveLocation.Click += new System.EventHandler(cmdSaveLocation_Click);
            // 
            // cmdDeleteLocation
            // 
            cmdDeleteLocation.Image = ((System.Drawing.Image)(resources.GetObject("cmdDeleteLocation.Image")));
            cmdDeleteLocation.Location = new System.Drawing.Point(159, 1);
            cmdDeleteLocation.Name = "cmdDeleteLocation";
            cmdDeleteLocation.Size = new System.Drawing.Size(23, 23);
            cmdDeleteLocation.TabIndex = 15;
            toolTip1.SetToolTip(cmdDeleteLocation, "Delete location");
            cmdDeleteLocation.UseVisualStyleBackColor = true;
            cmdDeleteLocation.Click += new System.EventHandler(cmdDeleteLocation_Click);
            // 
            // cmdShowMap
            // 
            cmdShowMap.Location = new System.Drawing.Point(3, 188);
            cmdShowMap.Name = "cmdShowMap";
            cmdShowMap.Size = new System.Drawing.Size(179, 24);
            cmdShowMap.TabIndex = 16;
            cmdShowMap.Text = "Show map";
            cmdShowMap.UseVisualStyleBackColor = true;
            cmdShowMap.Click += new System.EventHandler(cmdShowMap_Click);
            // 
            // chkAltAGL
            // 
            chkAltAGL.Checked = true;
            chkAltAGL.CheckState = System.Windows.Forms.CheckState.Checked;
            chkAltAGL.Location = new System.Drawing.Point(139, 105);
            chkAltAGL.Name = "chkAltAGL";
            chkAltAGL.Size = new System.Drawing.Size(61, 24);
            chkAltAGL.TabIndex = 17;
            chkAltAGL.Text = "AGL";
            chkAltAGL.UseVisualStyleBackColor = true;
            chkAltAGL.CheckedChanged += ChkAltAglCheckedChanged;
            // 
            // lblAltWarning
            // 
            lblAltWarning.ForeColor = System.Drawing.Color.DarkRed;
            lblAltWarning.Location = new System.Drawing.Point(140, 109);
            lblAltWarning.Name = "lblAltWarning";
            lblAltWarning.Size = new System.Drawing.Size(42, 24);
            lblAltWarning.TabIndex = 18;
            lblAltWarning.Text = "AGL!";
            lblAltWarning.Visible = false;
            // 
            // LocationControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(cmdShowMap);
            Controls.Add(chkAltAGL);
            Controls.Add(cmdDeleteLocation);
            Controls.Add(cmdSaveLocation);
            Controls.Add(label6);
            Controls.Add(txtScale);
            Controls.Add(label5);
            Controls.Add(txtHdg);
            Controls.Add(label4);
            Controls.Add(txtAlt);
            Controls.Add(label3);
            Controls.Add(txtLon);
            Controls.Add(label2);
            Controls.Add(txtLat);
            Controls.Add(label1);
            Controls.Add(txtName);
            Controls.Add(cmbLocations);
            Controls.Add(lblAltWarning);
            Name = "LocationControl";
            Size = new System.Drawing.Size(192, 223);
            ((ISupportInitialize)txtLat).EndInit();
            ((ISupportInitialize)txtLon).EndInit();
            ((ISupportInitialize)txtAlt).EndInit();
            ((ISupportInitialize)txtHdg).EndInit();
            ((ISupportInitialize)txtScale).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion

        private ComboBox cmbLocations;
        private TextBox txtName;
        private Label label1;
        private NumericUpDown txtLat;
        private Label label2;
        private Label label3;
        private NumericUpDown txtLon;
        private Label label4;
        private NumericUpDown txtAlt;
        private Label label5;
        private NumericUpDown txtHdg;
        private Label label6;
        private NumericUpDown txtScale;
        private Button cmdSaveLocation;
        private Button cmdDeleteLocation;
        private Button cmdShowMap;
        private CheckBox chkAltAGL;
        private Label lblAltWarning;
        private ToolTip toolTip1;
    }
}
