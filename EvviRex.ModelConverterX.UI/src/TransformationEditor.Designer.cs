namespace EvviRex.ModelConverterX.UI
{
    partial class TransformationEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #region Windows Form Designer generated code

        private System.Windows.Forms.ComboBox cmbOrder;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.GroupBox grpDecompose;
        private System.Windows.Forms.GroupBox grpMatrix;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.NumericUpDown txtMat00;
        private System.Windows.Forms.NumericUpDown txtMat01;
        private System.Windows.Forms.NumericUpDown txtMat02;
        private System.Windows.Forms.NumericUpDown txtMat03;
        private System.Windows.Forms.NumericUpDown txtMat10;
        private System.Windows.Forms.NumericUpDown txtMat11;
        private System.Windows.Forms.NumericUpDown txtMat12;
        private System.Windows.Forms.NumericUpDown txtMat13;
        private System.Windows.Forms.NumericUpDown txtMat20;
        private System.Windows.Forms.NumericUpDown txtMat21;
        private System.Windows.Forms.NumericUpDown txtMat22;
        private System.Windows.Forms.NumericUpDown txtMat23;
        private System.Windows.Forms.NumericUpDown txtMat30;
        private System.Windows.Forms.NumericUpDown txtMat31;
        private System.Windows.Forms.NumericUpDown txtMat32;
        private System.Windows.Forms.NumericUpDown txtMat33;
        private System.Windows.Forms.NumericUpDown txtRotX;
        private System.Windows.Forms.NumericUpDown txtRotY;
        private System.Windows.Forms.NumericUpDown txtRotZ;
        private System.Windows.Forms.NumericUpDown txtScaleX;
        private System.Windows.Forms.NumericUpDown txtScaleY;
        private System.Windows.Forms.NumericUpDown txtScaleZ;
        private System.Windows.Forms.NumericUpDown txtTransX;
        private System.Windows.Forms.NumericUpDown txtTransY;
        private System.Windows.Forms.NumericUpDown txtTransZ;
        private void InitializeComponent() {
            this.grpMatrix = new System.Windows.Forms.GroupBox();
            this.txtMat33 = new System.Windows.Forms.NumericUpDown();
            this.txtMat23 = new System.Windows.Forms.NumericUpDown();
            this.txtMat13 = new System.Windows.Forms.NumericUpDown();
            this.txtMat03 = new System.Windows.Forms.NumericUpDown();
            this.txtMat32 = new System.Windows.Forms.NumericUpDown();
            this.txtMat22 = new System.Windows.Forms.NumericUpDown();
            this.txtMat12 = new System.Windows.Forms.NumericUpDown();
            this.txtMat02 = new System.Windows.Forms.NumericUpDown();
            this.txtMat31 = new System.Windows.Forms.NumericUpDown();
            this.txtMat21 = new System.Windows.Forms.NumericUpDown();
            this.txtMat11 = new System.Windows.Forms.NumericUpDown();
            this.txtMat01 = new System.Windows.Forms.NumericUpDown();
            this.txtMat30 = new System.Windows.Forms.NumericUpDown();
            this.txtMat20 = new System.Windows.Forms.NumericUpDown();
            this.txtMat10 = new System.Windows.Forms.NumericUpDown();
            this.txtMat00 = new System.Windows.Forms.NumericUpDown();
            this.grpDecompose = new System.Windows.Forms.GroupBox();
            this.label7 = new System.Windows.Forms.Label();
            this.cmbOrder = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtScaleZ = new System.Windows.Forms.NumericUpDown();
            this.txtRotZ = new System.Windows.Forms.NumericUpDown();
            this.txtTransZ = new System.Windows.Forms.NumericUpDown();
            this.txtScaleY = new System.Windows.Forms.NumericUpDown();
            this.txtRotY = new System.Windows.Forms.NumericUpDown();
            this.txtTransY = new System.Windows.Forms.NumericUpDown();
            this.txtScaleX = new System.Windows.Forms.NumericUpDown();
            this.txtRotX = new System.Windows.Forms.NumericUpDown();
            this.txtTransX = new System.Windows.Forms.NumericUpDown();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this.grpMatrix.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat33)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat23)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat13)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat03)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat32)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat22)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat12)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat02)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat31)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat21)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat11)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat01)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat30)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat20)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat10)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat00)).BeginInit();
            this.grpDecompose.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtScaleZ)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRotZ)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTransZ)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtScaleY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRotY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTransY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtScaleX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRotX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTransX)).BeginInit();
            this.SuspendLayout();
            // 
            // grpMatrix
            // 
            this.grpMatrix.Controls.Add(this.txtMat33);
            this.grpMatrix.Controls.Add(this.txtMat23);
            this.grpMatrix.Controls.Add(this.txtMat13);
            this.grpMatrix.Controls.Add(this.txtMat03);
            this.grpMatrix.Controls.Add(this.txtMat32);
            this.grpMatrix.Controls.Add(this.txtMat22);
            this.grpMatrix.Controls.Add(this.txtMat12);
            this.grpMatrix.Controls.Add(this.txtMat02);
            this.grpMatrix.Controls.Add(this.txtMat31);
            this.grpMatrix.Controls.Add(this.txtMat21);
            this.grpMatrix.Controls.Add(this.txtMat11);
            this.grpMatrix.Controls.Add(this.txtMat01);
            this.grpMatrix.Controls.Add(this.txtMat30);
            this.grpMatrix.Controls.Add(this.txtMat20);
            this.grpMatrix.Controls.Add(this.txtMat10);
            this.grpMatrix.Controls.Add(this.txtMat00);
            this.grpMatrix.Location = new System.Drawing.Point(12, 12);
            this.grpMatrix.Name = "grpMatrix";
            this.grpMatrix.Size = new System.Drawing.Size(405, 132);
            this.grpMatrix.TabIndex = 16;
            this.grpMatrix.TabStop = false;
            this.grpMatrix.Text = "Matrix";
            // 
            // txtMat33
            // 
            this.txtMat33.DecimalPlaces = 6;
            this.txtMat33.Location = new System.Drawing.Point(297, 97);
            this.txtMat33.Name = "txtMat33";
            this.txtMat33.Size = new System.Drawing.Size(91, 20);
            this.txtMat33.TabIndex = 31;
            this.txtMat33.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtMat23
            // 
            this.txtMat23.DecimalPlaces = 6;
            this.txtMat23.Location = new System.Drawing.Point(297, 71);
            this.txtMat23.Name = "txtMat23";
            this.txtMat23.Size = new System.Drawing.Size(91, 20);
            this.txtMat23.TabIndex = 30;
            this.txtMat23.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtMat13
            // 
            this.txtMat13.DecimalPlaces = 6;
            this.txtMat13.Location = new System.Drawing.Point(297, 45);
            this.txtMat13.Name = "txtMat13";
            this.txtMat13.Size = new System.Drawing.Size(91, 20);
            this.txtMat13.TabIndex = 29;
            this.txtMat13.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtMat03
            // 
            this.txtMat03.DecimalPlaces = 6;
            this.txtMat03.Location = new System.Drawing.Point(297, 19);
            this.txtMat03.Name = "txtMat03";
            this.txtMat03.Size = new System.Drawing.Size(91, 20);
            this.txtMat03.TabIndex = 28;
            this.txtMat03.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtMat32
            // 
            this.txtMat32.DecimalPlaces = 6;
            this.txtMat32.Location = new System.Drawing.Point(200, 97);
            this.txtMat32.Name = "txtMat32";
            this.txtMat32.Size = new System.Drawing.Size(91, 20);
            this.txtMat32.TabIndex = 27;
            this.txtMat32.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtMat22
            // 
            this.txtMat22.DecimalPlaces = 6;
            this.txtMat22.Location = new System.Drawing.Point(200, 71);
            this.txtMat22.Name = "txtMat22";
            this.txtMat22.Size = new System.Drawing.Size(91, 20);
            this.txtMat22.TabIndex = 26;
            this.txtMat22.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtMat12
            // 
            this.txtMat12.DecimalPlaces = 6;
            this.txtMat12.Location = new System.Drawing.Point(200, 45);
            this.txtMat12.Name = "txtMat12";
            this.txtMat12.Size = new System.Drawing.Size(91, 20);
            this.txtMat12.TabIndex = 25;
            this.txtMat12.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtMat02
            // 
            this.txtMat02.DecimalPlaces = 6;
            this.txtMat02.Location = new System.Drawing.Point(200, 19);
            this.txtMat02.Name = "txtMat02";
            this.txtMat02.Size = new System.Drawing.Size(91, 20);
            this.txtMat02.TabIndex = 24;
            this.txtMat02.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtMat31
            // 
            this.txtMat31.DecimalPlaces = 6;
            this.txtMat31.Location = new System.Drawing.Point(103, 97);
            this.txtMat31.Name = "txtMat31";
            this.txtMat31.Size = new System.Drawing.Size(91, 20);
            this.txtMat31.TabIndex = 23;
            this.txtMat31.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtMat21
            // 
            this.txtMat21.DecimalPlaces = 6;
            this.txtMat21.Location = new System.Drawing.Point(103, 71);
            this.txtMat21.Name = "txtMat21";
            this.txtMat21.Size = new System.Drawing.Size(91, 20);
            this.txtMat21.TabIndex = 22;
            this.txtMat21.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtMat11
            // 
            this.txtMat11.DecimalPlaces = 6;
            this.txtMat11.Location = new System.Drawing.Point(103, 45);
            this.txtMat11.Name = "txtMat11";
            this.txtMat11.Size = new System.Drawing.Size(91, 20);
            this.txtMat11.TabIndex = 21;
            this.txtMat11.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtMat01
            // 
            this.txtMat01.DecimalPlaces = 6;
            this.txtMat01.Location = new System.Drawing.Point(103, 19);
            this.txtMat01.Name = "txtMat01";
            this.txtMat01.Size = new System.Drawing.Size(91, 20);
            this.txtMat01.TabIndex = 20;
            this.txtMat01.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtMat30
            // 
            this.txtMat30.DecimalPlaces = 6;
            this.txtMat30.Location = new System.Drawing.Point(6, 97);
            this.txtMat30.Name = "txtMat30";
            this.txtMat30.Size = new System.Drawing.Size(91, 20);
            this.txtMat30.TabIndex = 19;
            this.txtMat30.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtMat20
            // 
            this.txtMat20.DecimalPlaces = 6;
            this.txtMat20.Location = new System.Drawing.Point(6, 71);
            this.txtMat20.Name = "txtMat20";
            this.txtMat20.Size = new System.Drawing.Size(91, 20);
            this.txtMat20.TabIndex = 18;
            this.txtMat20.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtMat10
            // 
            this.txtMat10.DecimalPlaces = 6;
            this.txtMat10.Location = new System.Drawing.Point(6, 45);
            this.txtMat10.Name = "txtMat10";
            this.txtMat10.Size = new System.Drawing.Size(91, 20);
            this.txtMat10.TabIndex = 17;
            this.txtMat10.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtMat00
            // 
            this.txtMat00.DecimalPlaces = 6;
            this.txtMat00.Location = new System.Drawing.Point(6, 19);
            this.txtMat00.Name = "txtMat00";
            this.txtMat00.Size = new System.Drawing.Size(91, 20);
            this.txtMat00.TabIndex = 16;
            this.txtMat00.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // grpDecompose
            // 
            this.grpDecompose.Controls.Add(this.label7);
            this.grpDecompose.Controls.Add(this.cmbOrder);
            this.grpDecompose.Controls.Add(this.label6);
            this.grpDecompose.Controls.Add(this.label5);
            this.grpDecompose.Controls.Add(this.label4);
            this.grpDecompose.Controls.Add(this.label3);
            this.grpDecompose.Controls.Add(this.label2);
            this.grpDecompose.Controls.Add(this.label1);
            this.grpDecompose.Controls.Add(this.txtScaleZ);
            this.grpDecompose.Controls.Add(this.txtRotZ);
            this.grpDecompose.Controls.Add(this.txtTransZ);
            this.grpDecompose.Controls.Add(this.txtScaleY);
            this.grpDecompose.Controls.Add(this.txtRotY);
            this.grpDecompose.Controls.Add(this.txtTransY);
            this.grpDecompose.Controls.Add(this.txtScaleX);
            this.grpDecompose.Controls.Add(this.txtRotX);
            this.grpDecompose.Controls.Add(this.txtTransX);
            this.grpDecompose.Location = new System.Drawing.Point(12, 150);
            this.grpDecompose.Name = "grpDecompose";
            this.grpDecompose.Size = new System.Drawing.Size(405, 158);
            this.grpDecompose.TabIndex = 17;
            this.grpDecompose.TabStop = false;
            this.grpDecompose.Text = "Decomposition";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(6, 128);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(91, 23);
            this.label7.TabIndex = 48;
            this.label7.Text = "Rotation order:";
            // 
            // cmbOrder
            // 
            this.cmbOrder.FormattingEnabled = true;
            this.cmbOrder.Location = new System.Drawing.Point(103, 125);
            this.cmbOrder.Name = "cmbOrder";
            this.cmbOrder.Size = new System.Drawing.Size(102, 21);
            this.cmbOrder.TabIndex = 47;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(297, 21);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(91, 23);
            this.label6.TabIndex = 46;
            this.label6.Text = "Z";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(200, 21);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(91, 23);
            this.label5.TabIndex = 45;
            this.label5.Text = "Y";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(103, 21);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(91, 23);
            this.label4.TabIndex = 44;
            this.label4.Text = "X";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(6, 101);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(91, 23);
            this.label3.TabIndex = 43;
            this.label3.Text = "Scale:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(6, 75);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(91, 23);
            this.label2.TabIndex = 42;
            this.label2.Text = "Rotation:";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(6, 49);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(91, 23);
            this.label1.TabIndex = 41;
            this.label1.Text = "Translation:";
            // 
            // txtScaleZ
            // 
            this.txtScaleZ.DecimalPlaces = 6;
            this.txtScaleZ.Location = new System.Drawing.Point(297, 99);
            this.txtScaleZ.Name = "txtScaleZ";
            this.txtScaleZ.Size = new System.Drawing.Size(91, 20);
            this.txtScaleZ.TabIndex = 40;
            this.txtScaleZ.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtRotZ
            // 
            this.txtRotZ.DecimalPlaces = 6;
            this.txtRotZ.Location = new System.Drawing.Point(297, 73);
            this.txtRotZ.Name = "txtRotZ";
            this.txtRotZ.Size = new System.Drawing.Size(91, 20);
            this.txtRotZ.TabIndex = 39;
            this.txtRotZ.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtTransZ
            // 
            this.txtTransZ.DecimalPlaces = 6;
            this.txtTransZ.Location = new System.Drawing.Point(297, 47);
            this.txtTransZ.Name = "txtTransZ";
            this.txtTransZ.Size = new System.Drawing.Size(91, 20);
            this.txtTransZ.TabIndex = 38;
            this.txtTransZ.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtScaleY
            // 
            this.txtScaleY.DecimalPlaces = 6;
            this.txtScaleY.Location = new System.Drawing.Point(200, 99);
            this.txtScaleY.Name = "txtScaleY";
            this.txtScaleY.Size = new System.Drawing.Size(91, 20);
            this.txtScaleY.TabIndex = 37;
            this.txtScaleY.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtRotY
            // 
            this.txtRotY.DecimalPlaces = 6;
            this.txtRotY.Location = new System.Drawing.Point(200, 73);
            this.txtRotY.Name = "txtRotY";
            this.txtRotY.Size = new System.Drawing.Size(91, 20);
            this.txtRotY.TabIndex = 36;
            this.txtRotY.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtTransY
            // 
            this.txtTransY.DecimalPlaces = 6;
            this.txtTransY.Location = new System.Drawing.Point(200, 47);
            this.txtTransY.Name = "txtTransY";
            this.txtTransY.Size = new System.Drawing.Size(91, 20);
            this.txtTransY.TabIndex = 35;
            this.txtTransY.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtScaleX
            // 
            this.txtScaleX.DecimalPlaces = 6;
            this.txtScaleX.Location = new System.Drawing.Point(103, 99);
            this.txtScaleX.Name = "txtScaleX";
            this.txtScaleX.Size = new System.Drawing.Size(91, 20);
            this.txtScaleX.TabIndex = 34;
            this.txtScaleX.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtRotX
            // 
            this.txtRotX.DecimalPlaces = 6;
            this.txtRotX.Location = new System.Drawing.Point(103, 73);
            this.txtRotX.Name = "txtRotX";
            this.txtRotX.Size = new System.Drawing.Size(91, 20);
            this.txtRotX.TabIndex = 33;
            this.txtRotX.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtTransX
            // 
            this.txtTransX.DecimalPlaces = 6;
            this.txtTransX.Location = new System.Drawing.Point(103, 47);
            this.txtTransX.Name = "txtTransX";
            this.txtTransX.Size = new System.Drawing.Size(91, 20);
            this.txtTransX.TabIndex = 32;
            this.txtTransX.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.Location = new System.Drawing.Point(342, 316);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 18;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.CmdCancelClick);
            // 
            // cmdOK
            // 
            this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOK.Location = new System.Drawing.Point(261, 316);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 23);
            this.cmdOK.TabIndex = 19;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.CmdOkClick);
            // 
            // TransformationEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(425, 347);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.grpDecompose);
            this.Controls.Add(this.grpMatrix);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "TransformationEditor";
            this.Text = "Transformation Editor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TransformationEditor_FormClosing);
            this.grpMatrix.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtMat33)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat23)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat13)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat03)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat32)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat22)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat12)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat02)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat31)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat21)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat11)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat01)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat30)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat20)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat10)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMat00)).EndInit();
            this.grpDecompose.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtScaleZ)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRotZ)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTransZ)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtScaleY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRotY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTransY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtScaleX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtRotX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTransX)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
