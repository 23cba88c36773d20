namespace EvviRex.ModelConverterX.UI
{
    partial class ObjectInformationForm
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectInformationForm));
            this.cmdClose = new System.Windows.Forms.Button();
            this.grpBoundingBox = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.chkOverrideBoundingBox = new System.Windows.Forms.CheckBox();
            this.txtOverrideBBoxMaxX = new System.Windows.Forms.NumericUpDown();
            this.txtOverrideBBoxMinX = new System.Windows.Forms.NumericUpDown();
            this.txtOverrideBBoxMaxY = new System.Windows.Forms.NumericUpDown();
            this.txtOverrideBBoxMinY = new System.Windows.Forms.NumericUpDown();
            this.txtOverrideBBoxMaxZ = new System.Windows.Forms.NumericUpDown();
            this.txtOverrideBBoxMinZ = new System.Windows.Forms.NumericUpDown();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.txtBBminX = new System.Windows.Forms.TextBox();
            this.txtBBminY = new System.Windows.Forms.TextBox();
            this.txtBBminZ = new System.Windows.Forms.TextBox();
            this.txtBBmaxX = new System.Windows.Forms.TextBox();
            this.txtBBmaxY = new System.Windows.Forms.TextBox();
            this.txtBBmaxZ = new System.Windows.Forms.TextBox();
            this.grpDrawcall = new System.Windows.Forms.GroupBox();
            this.chkDetails = new System.Windows.Forms.CheckBox();
            this.listView1 = new System.Windows.Forms.ListView();
            this.grpInfo = new System.Windows.Forms.GroupBox();
            this.lstAttachpoints = new System.Windows.Forms.ListBox();
            this.label10 = new System.Windows.Forms.Label();
            this.lstTextures = new System.Windows.Forms.ListBox();
            this.label9 = new System.Windows.Forms.Label();
            this.grpNameGUID = new System.Windows.Forms.GroupBox();
            this.lblGUIDError = new System.Windows.Forms.Label();
            this.cmdEditGUID = new System.Windows.Forms.Button();
            this.cmdNewGUID = new System.Windows.Forms.Button();
            this.txtGUID = new System.Windows.Forms.TextBox();
            this.txtName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lblNumAnim = new System.Windows.Forms.Label();
            this.lblNumMouseRect = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblNumVisCond = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.grpRadius = new System.Windows.Forms.GroupBox();
            this.txtRadius = new System.Windows.Forms.TextBox();
            this.txtOverrideRadius = new System.Windows.Forms.NumericUpDown();
            this.chkOverrideRadius = new System.Windows.Forms.CheckBox();
            this.grpBoundingBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtOverrideBBoxMaxX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtOverrideBBoxMinX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtOverrideBBoxMaxY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtOverrideBBoxMinY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtOverrideBBoxMaxZ)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtOverrideBBoxMinZ)).BeginInit();
            this.grpDrawcall.SuspendLayout();
            this.grpInfo.SuspendLayout();
            this.grpNameGUID.SuspendLayout();
            this.grpRadius.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtOverrideRadius)).BeginInit();
            this.SuspendLayout();
            // 
            // cmdClose
            // 
            this.cmdClose.Location = new System.Drawing.Point(18, 409);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 0;
            this.cmdClose.Text = "Close";
            this.cmdClose.UseVisualStyleBackColor = true;
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // grpBoundingBox
            // 
            this.grpBoundingBox.Controls.Add(this.label2);
            this.grpBoundingBox.Controls.Add(this.label11);
            this.grpBoundingBox.Controls.Add(this.chkOverrideBoundingBox);
            this.grpBoundingBox.Controls.Add(this.txtOverrideBBoxMaxX);
            this.grpBoundingBox.Controls.Add(this.txtOverrideBBoxMinX);
            this.grpBoundingBox.Controls.Add(this.txtOverrideBBoxMaxY);
            this.grpBoundingBox.Controls.Add(this.txtOverrideBBoxMinY);
            this.grpBoundingBox.Controls.Add(this.txtOverrideBBoxMaxZ);
            this.grpBoundingBox.Controls.Add(this.txtOverrideBBoxMinZ);
            this.grpBoundingBox.Controls.Add(this.label8);
            this.grpBoundingBox.Controls.Add(this.label7);
            this.grpBoundingBox.Controls.Add(this.label6);
            this.grpBoundingBox.Controls.Add(this.label5);
            this.grpBoundingBox.Controls.Add(this.label4);
            this.grpBoundingBox.Controls.Add(this.txtBBminX);
            this.grpBoundingBox.Controls.Add(this.txtBBminY);
            this.grpBoundingBox.Controls.Add(this.txtBBminZ);
            this.grpBoundingBox.Controls.Add(this.txtBBmaxX);
            this.grpBoundingBox.Controls.Add(this.txtBBmaxY);
            this.grpBoundingBox.Controls.Add(this.txtBBmaxZ);
            this.grpBoundingBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpBoundingBox.Location = new System.Drawing.Point(18, 140);
            this.grpBoundingBox.Name = "grpBoundingBox";
            this.grpBoundingBox.Size = new System.Drawing.Size(271, 167);
            this.grpBoundingBox.TabIndex = 10;
            this.grpBoundingBox.TabStop = false;
            this.grpBoundingBox.Text = "Boundingbox";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(6, 142);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(26, 13);
            this.label2.TabIndex = 19;
            this.label2.Text = "max";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new System.Drawing.Point(6, 116);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(23, 13);
            this.label11.TabIndex = 18;
            this.label11.Text = "min";
            // 
            // chkOverrideBoundingBox
            // 
            this.chkOverrideBoundingBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkOverrideBoundingBox.Location = new System.Drawing.Point(6, 84);
            this.chkOverrideBoundingBox.Name = "chkOverrideBoundingBox";
            this.chkOverrideBoundingBox.Size = new System.Drawing.Size(76, 24);
            this.chkOverrideBoundingBox.TabIndex = 17;
            this.chkOverrideBoundingBox.Text = "Override";
            this.chkOverrideBoundingBox.UseVisualStyleBackColor = true;
            this.chkOverrideBoundingBox.CheckedChanged += new System.EventHandler(this.chkOverrideBoundingBox_CheckedChanged);
            // 
            // txtOverrideBBoxMaxX
            // 
            this.txtOverrideBBoxMaxX.DecimalPlaces = 3;
            this.txtOverrideBBoxMaxX.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtOverrideBBoxMaxX.Location = new System.Drawing.Point(35, 140);
            this.txtOverrideBBoxMaxX.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.txtOverrideBBoxMaxX.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648 });
            this.txtOverrideBBoxMaxX.Name = "txtOverrideBBoxMaxX";
            this.txtOverrideBBoxMaxX.Size = new System.Drawing.Size(73, 20);
            this.txtOverrideBBoxMaxX.TabIndex = 16;
            this.txtOverrideBBoxMaxX.ValueChanged += new System.EventHandler(this.txtOverrideBBoxMaxX_ValueChanged);
            // 
            // txtOverrideBBoxMinX
            // 
            this.txtOverrideBBoxMinX.DecimalPlaces = 3;
            this.txtOverrideBBoxMinX.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtOverrideBBoxMinX.Location = new System.Drawing.Point(35, 114);
            this.txtOverrideBBoxMinX.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.txtOverrideBBoxMinX.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648 });
            this.txtOverrideBBoxMinX.Name = "txtOverrideBBoxMinX";
            this.txtOverrideBBoxMinX.Size = new System.Drawing.Size(73, 20);
            this.txtOverrideBBoxMinX.TabIndex = 15;
            this.txtOverrideBBoxMinX.ValueChanged += new System.EventHandler(this.txtOverrideBBoxMinX_ValueChanged);
            // 
            // txtOverrideBBoxMaxY
            // 
            this.txtOverrideBBoxMaxY.DecimalPlaces = 3;
            this.txtOverrideBBoxMaxY.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtOverrideBBoxMaxY.Location = new System.Drawing.Point(113, 140);
            this.txtOverrideBBoxMaxY.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.txtOverrideBBoxMaxY.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648 });
            this.txtOverrideBBoxMaxY.Name = "txtOverrideBBoxMaxY";
            this.txtOverrideBBoxMaxY.Size = new System.Drawing.Size(73, 20);
            this.txtOverrideBBoxMaxY.TabIndex = 14;
            this.txtOverrideBBoxMaxY.ValueChanged += new System.EventHandler(this.txtOverrideBBoxMaxY_ValueChanged);
            // 
            // txtOverrideBBoxMinY
            // 
            this.txtOverrideBBoxMinY.DecimalPlaces = 3;
            this.txtOverrideBBoxMinY.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtOverrideBBoxMinY.Location = new System.Drawing.Point(113, 114);
            this.txtOverrideBBoxMinY.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.txtOverrideBBoxMinY.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648 });
            this.txtOverrideBBoxMinY.Name = "txtOverrideBBoxMinY";
            this.txtOverrideBBoxMinY.Size = new System.Drawing.Size(73, 20);
            this.txtOverrideBBoxMinY.TabIndex = 13;
            this.txtOverrideBBoxMinY.ValueChanged += new System.EventHandler(this.txtOverrideBBoxMinY_ValueChanged);
            // 
            // txtOverrideBBoxMaxZ
            // 
            this.txtOverrideBBoxMaxZ.DecimalPlaces = 3;
            this.txtOverrideBBoxMaxZ.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtOverrideBBoxMaxZ.Location = new System.Drawing.Point(192, 140);
            this.txtOverrideBBoxMaxZ.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.txtOverrideBBoxMaxZ.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648 });
            this.txtOverrideBBoxMaxZ.Name = "txtOverrideBBoxMaxZ";
            this.txtOverrideBBoxMaxZ.Size = new System.Drawing.Size(73, 20);
            this.txtOverrideBBoxMaxZ.TabIndex = 12;
            this.txtOverrideBBoxMaxZ.ValueChanged += new System.EventHandler(this.txtOverrideBBoxMaxZ_ValueChanged);
            // 
            // txtOverrideBBoxMinZ
            // 
            this.txtOverrideBBoxMinZ.DecimalPlaces = 3;
            this.txtOverrideBBoxMinZ.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtOverrideBBoxMinZ.Location = new System.Drawing.Point(192, 114);
            this.txtOverrideBBoxMinZ.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.txtOverrideBBoxMinZ.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648 });
            this.txtOverrideBBoxMinZ.Name = "txtOverrideBBoxMinZ";
            this.txtOverrideBBoxMinZ.Size = new System.Drawing.Size(73, 20);
            this.txtOverrideBBoxMinZ.TabIndex = 11;
            this.txtOverrideBBoxMinZ.ValueChanged += new System.EventHandler(this.txtOverrideBBoxMinZ_ValueChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(6, 61);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(26, 13);
            this.label8.TabIndex = 10;
            this.label8.Text = "max";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(6, 35);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(23, 13);
            this.label7.TabIndex = 9;
            this.label7.Text = "min";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(217, 16);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(14, 13);
            this.label6.TabIndex = 8;
            this.label6.Text = "Z";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(142, 16);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(14, 13);
            this.label5.TabIndex = 7;
            this.label5.Text = "Y";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(59, 16);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(14, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "X";
            // 
            // txtBBminX
            // 
            this.txtBBminX.BackColor = System.Drawing.SystemColors.Menu;
            this.txtBBminX.Enabled = false;
            this.txtBBminX.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtBBminX.Location = new System.Drawing.Point(36, 32);
            this.txtBBminX.Name = "txtBBminX";
            this.txtBBminX.Size = new System.Drawing.Size(71, 20);
            this.txtBBminX.TabIndex = 5;
            this.txtBBminX.Text = "0.000";
            // 
            // txtBBminY
            // 
            this.txtBBminY.BackColor = System.Drawing.SystemColors.Menu;
            this.txtBBminY.Enabled = false;
            this.txtBBminY.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtBBminY.Location = new System.Drawing.Point(113, 32);
            this.txtBBminY.Name = "txtBBminY";
            this.txtBBminY.Size = new System.Drawing.Size(71, 20);
            this.txtBBminY.TabIndex = 4;
            this.txtBBminY.Text = "0.000";
            // 
            // txtBBminZ
            // 
            this.txtBBminZ.BackColor = System.Drawing.SystemColors.Menu;
            this.txtBBminZ.Enabled = false;
            this.txtBBminZ.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtBBminZ.Location = new System.Drawing.Point(190, 32);
            this.txtBBminZ.Name = "txtBBminZ";
            this.txtBBminZ.Size = new System.Drawing.Size(71, 20);
            this.txtBBminZ.TabIndex = 3;
            this.txtBBminZ.Text = "0.000";
            // 
            // txtBBmaxX
            // 
            this.txtBBmaxX.BackColor = System.Drawing.SystemColors.Menu;
            this.txtBBmaxX.Enabled = false;
            this.txtBBmaxX.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtBBmaxX.Location = new System.Drawing.Point(36, 58);
            this.txtBBmaxX.Name = "txtBBmaxX";
            this.txtBBmaxX.Size = new System.Drawing.Size(71, 20);
            this.txtBBmaxX.TabIndex = 2;
            this.txtBBmaxX.Text = "0.000";
            // 
            // txtBBmaxY
            // 
            this.txtBBmaxY.BackColor = System.Drawing.SystemColors.Menu;
            this.txtBBmaxY.Enabled = false;
            this.txtBBmaxY.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtBBmaxY.Location = new System.Drawing.Point(113, 58);
            this.txtBBmaxY.Name = "txtBBmaxY";
            this.txtBBmaxY.Size = new System.Drawing.Size(71, 20);
            this.txtBBmaxY.TabIndex = 1;
            this.txtBBmaxY.Text = "0.000";
            // 
            // txtBBmaxZ
            // 
            this.txtBBmaxZ.BackColor = System.Drawing.SystemColors.Menu;
            this.txtBBmaxZ.Enabled = false;
            this.txtBBmaxZ.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtBBmaxZ.Location = new System.Drawing.Point(190, 58);
            this.txtBBmaxZ.Name = "txtBBmaxZ";
            this.txtBBmaxZ.Size = new System.Drawing.Size(71, 20);
            this.txtBBmaxZ.TabIndex = 0;
            this.txtBBmaxZ.Text = "0.000";
            // 
            // grpDrawcall
            // 
            this.grpDrawcall.Controls.Add(this.chkDetails);
            this.grpDrawcall.Controls.Add(this.listView1);
            this.grpDrawcall.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpDrawcall.Location = new System.Drawing.Point(295, 12);
            this.grpDrawcall.Name = "grpDrawcall";
            this.grpDrawcall.Size = new System.Drawing.Size(537, 227);
            this.grpDrawcall.TabIndex = 23;
            this.grpDrawcall.TabStop = false;
            this.grpDrawcall.Text = "Drawcall information";
            // 
            // chkDetails
            // 
            this.chkDetails.AutoSize = true;
            this.chkDetails.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkDetails.Location = new System.Drawing.Point(6, 201);
            this.chkDetails.Name = "chkDetails";
            this.chkDetails.Size = new System.Drawing.Size(86, 17);
            this.chkDetails.TabIndex = 15;
            this.chkDetails.Text = "Show details";
            this.chkDetails.UseVisualStyleBackColor = true;
            this.chkDetails.CheckedChanged += new System.EventHandler(this.chkDetails_CheckedChanged);
            // 
            // listView1
            // 
            this.listView1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listView1.HideSelection = false;
            this.listView1.Location = new System.Drawing.Point(6, 19);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(525, 176);
            this.listView1.TabIndex = 14;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView1_ColumnClick);
            // 
            // grpInfo
            // 
            this.grpInfo.Controls.Add(this.lstAttachpoints);
            this.grpInfo.Controls.Add(this.label10);
            this.grpInfo.Controls.Add(this.lstTextures);
            this.grpInfo.Controls.Add(this.label9);
            this.grpInfo.Location = new System.Drawing.Point(295, 245);
            this.grpInfo.Name = "grpInfo";
            this.grpInfo.Size = new System.Drawing.Size(537, 187);
            this.grpInfo.TabIndex = 24;
            this.grpInfo.TabStop = false;
            // 
            // lstAttachpoints
            // 
            this.lstAttachpoints.BackColor = System.Drawing.SystemColors.Control;
            this.lstAttachpoints.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lstAttachpoints.FormattingEnabled = true;
            this.lstAttachpoints.Location = new System.Drawing.Point(274, 32);
            this.lstAttachpoints.Name = "lstAttachpoints";
            this.lstAttachpoints.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.lstAttachpoints.Size = new System.Drawing.Size(257, 143);
            this.lstAttachpoints.TabIndex = 25;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new System.Drawing.Point(274, 16);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(78, 13);
            this.label10.TabIndex = 24;
            this.label10.Text = "Attachpoints";
            // 
            // lstTextures
            // 
            this.lstTextures.BackColor = System.Drawing.SystemColors.Control;
            this.lstTextures.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lstTextures.FormattingEnabled = true;
            this.lstTextures.Location = new System.Drawing.Point(8, 32);
            this.lstTextures.Name = "lstTextures";
            this.lstTextures.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.lstTextures.Size = new System.Drawing.Size(260, 143);
            this.lstTextures.TabIndex = 23;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(6, 16);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(56, 13);
            this.label9.TabIndex = 22;
            this.label9.Text = "Textures";
            // 
            // grpNameGUID
            // 
            this.grpNameGUID.Controls.Add(this.lblGUIDError);
            this.grpNameGUID.Controls.Add(this.cmdEditGUID);
            this.grpNameGUID.Controls.Add(this.cmdNewGUID);
            this.grpNameGUID.Controls.Add(this.txtGUID);
            this.grpNameGUID.Controls.Add(this.txtName);
            this.grpNameGUID.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpNameGUID.Location = new System.Drawing.Point(18, 12);
            this.grpNameGUID.Name = "grpNameGUID";
            this.grpNameGUID.Size = new System.Drawing.Size(271, 122);
            this.grpNameGUID.TabIndex = 26;
            this.grpNameGUID.TabStop = false;
            this.grpNameGUID.Text = "Name && GUID";
            // 
            // lblGUIDError
            // 
            this.lblGUIDError.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblGUIDError.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblGUIDError.Location = new System.Drawing.Point(3, 97);
            this.lblGUIDError.Name = "lblGUIDError";
            this.lblGUIDError.Size = new System.Drawing.Size(109, 16);
            this.lblGUIDError.TabIndex = 29;
            this.lblGUIDError.Text = "      Not a valid GUID!";
            this.lblGUIDError.Visible = false;
            // 
            // cmdEditGUID
            // 
            this.cmdEditGUID.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdEditGUID.Location = new System.Drawing.Point(31, 71);
            this.cmdEditGUID.Name = "cmdEditGUID";
            this.cmdEditGUID.Size = new System.Drawing.Size(96, 23);
            this.cmdEditGUID.TabIndex = 28;
            this.cmdEditGUID.Text = "Edit";
            this.cmdEditGUID.UseVisualStyleBackColor = true;
            this.cmdEditGUID.Click += new System.EventHandler(this.cmdEditGUID_Click);
            // 
            // cmdNewGUID
            // 
            this.cmdNewGUID.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdNewGUID.Location = new System.Drawing.Point(133, 71);
            this.cmdNewGUID.Name = "cmdNewGUID";
            this.cmdNewGUID.Size = new System.Drawing.Size(112, 23);
            this.cmdNewGUID.TabIndex = 27;
            this.cmdNewGUID.Text = "Set new GUID";
            this.cmdNewGUID.UseVisualStyleBackColor = true;
            this.cmdNewGUID.Click += new System.EventHandler(this.cmdNewGUID_Click);
            // 
            // txtGUID
            // 
            this.txtGUID.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtGUID.Location = new System.Drawing.Point(6, 45);
            this.txtGUID.Name = "txtGUID";
            this.txtGUID.Enabled = false;
            this.txtGUID.Size = new System.Drawing.Size(255, 20);
            this.txtGUID.TabIndex = 26;
            this.txtGUID.Validating += new System.ComponentModel.CancelEventHandler(this.txtGUID_Validating);
            // 
            // txtName
            // 
            this.txtName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtName.Location = new System.Drawing.Point(6, 19);
            this.txtName.Name = "txtName";
            this.txtName.Enabled = false;
            this.txtName.Size = new System.Drawing.Size(255, 20);
            this.txtName.TabIndex = 24;
            this.txtName.Leave += new System.EventHandler(this.txtName_Leave);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(18, 361);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(75, 23);
            this.label1.TabIndex = 27;
            this.label1.Text = "# Anim:";
            // 
            // lblNumAnim
            // 
            this.lblNumAnim.Location = new System.Drawing.Point(18, 384);
            this.lblNumAnim.Name = "lblNumAnim";
            this.lblNumAnim.Size = new System.Drawing.Size(75, 23);
            this.lblNumAnim.TabIndex = 28;
            this.lblNumAnim.Text = "0";
            // 
            // lblNumMouseRect
            // 
            this.lblNumMouseRect.Location = new System.Drawing.Point(108, 384);
            this.lblNumMouseRect.Name = "lblNumMouseRect";
            this.lblNumMouseRect.Size = new System.Drawing.Size(75, 23);
            this.lblNumMouseRect.TabIndex = 30;
            this.lblNumMouseRect.Text = "0";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(108, 361);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(75, 23);
            this.label3.TabIndex = 29;
            this.label3.Text = "# MRect:";
            // 
            // lblNumVisCond
            // 
            this.lblNumVisCond.Location = new System.Drawing.Point(208, 384);
            this.lblNumVisCond.Name = "lblNumVisCond";
            this.lblNumVisCond.Size = new System.Drawing.Size(75, 23);
            this.lblNumVisCond.TabIndex = 32;
            this.lblNumVisCond.Text = "0";
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(208, 361);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(75, 23);
            this.label12.TabIndex = 31;
            this.label12.Text = "# VisCond:";
            // 
            // grpRadius
            // 
            this.grpRadius.Controls.Add(this.txtRadius);
            this.grpRadius.Controls.Add(this.txtOverrideRadius);
            this.grpRadius.Controls.Add(this.chkOverrideRadius);
            this.grpRadius.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpRadius.Location = new System.Drawing.Point(18, 313);
            this.grpRadius.Name = "grpRadius";
            this.grpRadius.Size = new System.Drawing.Size(271, 45);
            this.grpRadius.TabIndex = 11;
            this.grpRadius.TabStop = false;
            this.grpRadius.Text = "Radius";
            // 
            // txtRadius
            // 
            this.txtRadius.BackColor = System.Drawing.SystemColors.Menu;
            this.txtRadius.Enabled = false;
            this.txtRadius.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRadius.Location = new System.Drawing.Point(6, 18);
            this.txtRadius.Name = "txtRadius";
            this.txtRadius.Size = new System.Drawing.Size(71, 20);
            this.txtRadius.TabIndex = 2;
            this.txtRadius.Text = "0.000";
            // 
            // txtOverrideRadius
            // 
            this.txtOverrideRadius.DecimalPlaces = 3;
            this.txtOverrideRadius.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtOverrideRadius.Location = new System.Drawing.Point(172, 18);
            this.txtOverrideRadius.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.txtOverrideRadius.Name = "txtOverrideRadius";
            this.txtOverrideRadius.Size = new System.Drawing.Size(73, 20);
            this.txtOverrideRadius.TabIndex = 1;
            this.txtOverrideRadius.ValueChanged += new System.EventHandler(this.txtOverrideRadius_ValueChanged);
            // 
            // chkOverrideRadius
            // 
            this.chkOverrideRadius.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkOverrideRadius.Location = new System.Drawing.Point(92, 16);
            this.chkOverrideRadius.Name = "chkOverrideRadius";
            this.chkOverrideRadius.Size = new System.Drawing.Size(76, 24);
            this.chkOverrideRadius.TabIndex = 0;
            this.chkOverrideRadius.Text = "Override";
            this.chkOverrideRadius.UseVisualStyleBackColor = true;
            this.chkOverrideRadius.CheckedChanged += new System.EventHandler(this.chkOverrideRadius_CheckedChanged);
            // 
            // ObjectInformationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(844, 446);
            this.Controls.Add(this.grpRadius);
            this.Controls.Add(this.lblNumVisCond);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.lblNumMouseRect);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lblNumAnim);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.grpNameGUID);
            this.Controls.Add(this.grpInfo);
            this.Controls.Add(this.grpDrawcall);
            this.Controls.Add(this.grpBoundingBox);
            this.Controls.Add(this.cmdClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ObjectInformationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Object information";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ObjectInformationForm_FormClosing);
            this.grpBoundingBox.ResumeLayout(false);
            this.grpBoundingBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtOverrideBBoxMaxX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtOverrideBBoxMinX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtOverrideBBoxMaxY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtOverrideBBoxMinY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtOverrideBBoxMaxZ)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtOverrideBBoxMinZ)).EndInit();
            this.grpDrawcall.ResumeLayout(false);
            this.grpDrawcall.PerformLayout();
            this.grpInfo.ResumeLayout(false);
            this.grpInfo.PerformLayout();
            this.grpNameGUID.ResumeLayout(false);
            this.grpNameGUID.PerformLayout();
            this.grpRadius.ResumeLayout(false);
            this.grpRadius.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtOverrideRadius)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.CheckBox chkOverrideBoundingBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.NumericUpDown txtOverrideBBoxMinZ;
        private System.Windows.Forms.NumericUpDown txtOverrideBBoxMaxZ;
        private System.Windows.Forms.NumericUpDown txtOverrideBBoxMaxY;
        private System.Windows.Forms.NumericUpDown txtOverrideBBoxMinY;
        private System.Windows.Forms.NumericUpDown txtOverrideBBoxMaxX;
        private System.Windows.Forms.NumericUpDown txtOverrideBBoxMinX;
        private System.Windows.Forms.GroupBox grpRadius;
        private System.Windows.Forms.TextBox txtRadius;
        private System.Windows.Forms.CheckBox chkOverrideRadius;
        private System.Windows.Forms.NumericUpDown txtOverrideRadius;
        private System.Windows.Forms.Button cmdClose;
        private System.Windows.Forms.GroupBox grpBoundingBox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtBBminX;
        private System.Windows.Forms.TextBox txtBBminY;
        private System.Windows.Forms.TextBox txtBBminZ;
        private System.Windows.Forms.TextBox txtBBmaxX;
        private System.Windows.Forms.TextBox txtBBmaxY;
        private System.Windows.Forms.TextBox txtBBmaxZ;
        private System.Windows.Forms.GroupBox grpDrawcall;
        private System.Windows.Forms.CheckBox chkDetails;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.GroupBox grpInfo;
        private System.Windows.Forms.ListBox lstAttachpoints;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ListBox lstTextures;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.GroupBox grpNameGUID;
        private System.Windows.Forms.Label lblGUIDError;
        private System.Windows.Forms.Button cmdEditGUID;
        private System.Windows.Forms.Button cmdNewGUID;
        private System.Windows.Forms.TextBox txtGUID;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblNumAnim;
        private System.Windows.Forms.Label lblNumMouseRect;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblNumVisCond;
        private System.Windows.Forms.Label label12;
    }
}
