using System.Drawing;
using System.Windows.Forms;

namespace EvviRex.Object.Renderer
{
    partial class PreviewOptions
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreviewOptions));
            groupBox1 = new System.Windows.Forms.GroupBox();
            txtCfgStationLoad = new System.Windows.Forms.TextBox();
            label15 = new System.Windows.Forms.Label();
            txtCfgSmokeSystem = new System.Windows.Forms.TextBox();
            label16 = new System.Windows.Forms.Label();
            txtCfgRotor = new System.Windows.Forms.TextBox();
            label17 = new System.Windows.Forms.Label();
            txtCfgLight = new System.Windows.Forms.TextBox();
            label18 = new System.Windows.Forms.Label();
            txtCfgFuelTank = new System.Windows.Forms.TextBox();
            label10 = new System.Windows.Forms.Label();
            txtCfgExit = new System.Windows.Forms.TextBox();
            label11 = new System.Windows.Forms.Label();
            txtCfgEngine = new System.Windows.Forms.TextBox();
            label12 = new System.Windows.Forms.Label();
            txtCfgContactPoint = new System.Windows.Forms.TextBox();
            label13 = new System.Windows.Forms.Label();
            txtCfgCamera = new System.Windows.Forms.TextBox();
            label14 = new System.Windows.Forms.Label();
            txtNormal = new System.Windows.Forms.TextBox();
            label9 = new System.Windows.Forms.Label();
            txtCrashbox = new System.Windows.Forms.TextBox();
            label8 = new System.Windows.Forms.Label();
            txtBone = new System.Windows.Forms.TextBox();
            label7 = new System.Windows.Forms.Label();
            txtAttachpointSelected = new System.Windows.Forms.TextBox();
            label6 = new System.Windows.Forms.Label();
            txtShadow = new System.Windows.Forms.TextBox();
            label5 = new System.Windows.Forms.Label();
            txtGround = new System.Windows.Forms.TextBox();
            label4 = new System.Windows.Forms.Label();
            txtAttachpoint = new System.Windows.Forms.TextBox();
            label3 = new System.Windows.Forms.Label();
            txtBackGroundNight = new System.Windows.Forms.TextBox();
            label2 = new System.Windows.Forms.Label();
            txtBackgroundDay = new System.Windows.Forms.TextBox();
            label1 = new System.Windows.Forms.Label();
            groupBox2 = new System.Windows.Forms.GroupBox();
            numGridStep = new System.Windows.Forms.NumericUpDown();
            label21 = new System.Windows.Forms.Label();
            label22 = new System.Windows.Forms.Label();
            numGridSize = new System.Windows.Forms.NumericUpDown();
            txtGridLineOrigin = new System.Windows.Forms.TextBox();
            label20 = new System.Windows.Forms.Label();
            txtGridLine = new System.Windows.Forms.TextBox();
            label19 = new System.Windows.Forms.Label();
            groupBox3 = new System.Windows.Forms.GroupBox();
            numWireframeWidthSelected = new System.Windows.Forms.NumericUpDown();
            label23 = new System.Windows.Forms.Label();
            label24 = new System.Windows.Forms.Label();
            numWireframeWidth = new System.Windows.Forms.NumericUpDown();
            groupBox4 = new System.Windows.Forms.GroupBox();
            chkDisablePreview = new System.Windows.Forms.CheckBox();
            groupBox5 = new System.Windows.Forms.GroupBox();
            chkShowShaderWarnings = new System.Windows.Forms.CheckBox();
            chkForceSimpleShader = new System.Windows.Forms.CheckBox();
            groupBox6 = new System.Windows.Forms.GroupBox();
            chkParticlePlaySound = new System.Windows.Forms.CheckBox();
            chkParticleFade = new System.Windows.Forms.CheckBox();
            groupBox7 = new System.Windows.Forms.GroupBox();
            label25 = new System.Windows.Forms.Label();
            numSpotLightWireframeStep = new System.Windows.Forms.NumericUpDown();
            chkSpotLightOnlyShowSelected = new System.Windows.Forms.CheckBox();
            groupBox8 = new System.Windows.Forms.GroupBox();
            numRotationY = new System.Windows.Forms.NumericUpDown();
            label28 = new System.Windows.Forms.Label();
            label29 = new System.Windows.Forms.Label();
            numRotationX = new System.Windows.Forms.NumericUpDown();
            numZoomScale = new System.Windows.Forms.NumericUpDown();
            label26 = new System.Windows.Forms.Label();
            label27 = new System.Windows.Forms.Label();
            numPanScale = new System.Windows.Forms.NumericUpDown();
            toolStrip1 = new System.Windows.Forms.ToolStrip();
            cmdRestoreDefault = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            cmdOK = new System.Windows.Forms.ToolStripButton();
            cmdCancel = new System.Windows.Forms.ToolStripButton();
            groupBox9 = new System.Windows.Forms.GroupBox();
            label31 = new System.Windows.Forms.Label();
            numSymbolScale = new System.Windows.Forms.NumericUpDown();
            groupBox1.SuspendLayout();
            groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numGridStep).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numGridSize).BeginInit();
            groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numWireframeWidthSelected).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numWireframeWidth).BeginInit();
            groupBox4.SuspendLayout();
            groupBox5.SuspendLayout();
            groupBox6.SuspendLayout();
            groupBox7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numSpotLightWireframeStep).BeginInit();
            groupBox8.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numRotationY).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numRotationX).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numZoomScale).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numPanScale).BeginInit();
            toolStrip1.SuspendLayout();
            groupBox9.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numSymbolScale).BeginInit();
            SuspendLayout();
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(txtCfgStationLoad);
            groupBox1.Controls.Add(label15);
            groupBox1.Controls.Add(txtCfgSmokeSystem);
            groupBox1.Controls.Add(label16);
            groupBox1.Controls.Add(txtCfgRotor);
            groupBox1.Controls.Add(label17);
            groupBox1.Controls.Add(txtCfgLight);
            groupBox1.Controls.Add(label18);
            groupBox1.Controls.Add(txtCfgFuelTank);
            groupBox1.Controls.Add(label10);
            groupBox1.Controls.Add(txtCfgExit);
            groupBox1.Controls.Add(label11);
            groupBox1.Controls.Add(txtCfgEngine);
            groupBox1.Controls.Add(label12);
            groupBox1.Controls.Add(txtCfgContactPoint);
            groupBox1.Controls.Add(label13);
            groupBox1.Controls.Add(txtCfgCamera);
            groupBox1.Controls.Add(label14);
            groupBox1.Controls.Add(txtNormal);
            groupBox1.Controls.Add(label9);
            groupBox1.Controls.Add(txtCrashbox);
            groupBox1.Controls.Add(label8);
            groupBox1.Controls.Add(txtBone);
            groupBox1.Controls.Add(label7);
            groupBox1.Controls.Add(txtAttachpointSelected);
            groupBox1.Controls.Add(label6);
            groupBox1.Controls.Add(txtShadow);
            groupBox1.Controls.Add(label5);
            groupBox1.Controls.Add(txtGround);
            groupBox1.Controls.Add(label4);
            groupBox1.Controls.Add(txtAttachpoint);
            groupBox1.Controls.Add(label3);
            groupBox1.Controls.Add(txtBackGroundNight);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(txtBackgroundDay);
            groupBox1.Controls.Add(label1);
            groupBox1.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            groupBox1.Location = new System.Drawing.Point(12, 12);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(424, 309);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            groupBox1.Text = "Colors";
            // 
            // txtCfgStationLoad
            // 
            txtCfgStationLoad.BackColor = System.Drawing.Color.White;
            txtCfgStationLoad.Cursor = System.Windows.Forms.Cursors.Cross;
            txtCfgStationLoad.Location = new System.Drawing.Point(341, 271);
            txtCfgStationLoad.Name = "txtCfgStationLoad";
            txtCfgStationLoad.ReadOnly = true;
            txtCfgStationLoad.Size = new System.Drawing.Size(42, 23);
            txtCfgStationLoad.TabIndex = 35;
            txtCfgStationLoad.Click += txtSelectColor_Click;
            // 
            // label15
            // 
            label15.AutoSize = true;
            label15.Location = new System.Drawing.Point(217, 274);
            label15.Name = "label15";
            label15.Size = new System.Drawing.Size(95, 15);
            label15.TabIndex = 34;
            label15.Text = "CFG Station load";
            // 
            // txtCfgSmokeSystem
            // 
            txtCfgSmokeSystem.BackColor = System.Drawing.Color.White;
            txtCfgSmokeSystem.Cursor = System.Windows.Forms.Cursors.Cross;
            txtCfgSmokeSystem.Location = new System.Drawing.Point(341, 242);
            txtCfgSmokeSystem.Name = "txtCfgSmokeSystem";
            txtCfgSmokeSystem.ReadOnly = true;
            txtCfgSmokeSystem.Size = new System.Drawing.Size(42, 23);
            txtCfgSmokeSystem.TabIndex = 33;
            txtCfgSmokeSystem.Click += txtSelectColor_Click;
            // 
            // label16
            // 
            label16.AutoSize = true;
            label16.Location = new System.Drawing.Point(217, 245);
            label16.Name = "label16";
            label16.Size = new System.Drawing.Size(108, 15);
            label16.TabIndex = 32;
            label16.Text = "CFG Smoke system";
            // 
            // txtCfgRotor
            // 
            txtCfgRotor.BackColor = System.Drawing.Color.White;
            txtCfgRotor.Cursor = System.Windows.Forms.Cursors.Cross;
            txtCfgRotor.Location = new System.Drawing.Point(341, 213);
            txtCfgRotor.Name = "txtCfgRotor";
            txtCfgRotor.ReadOnly = true;
            txtCfgRotor.Size = new System.Drawing.Size(42, 23);
            txtCfgRotor.TabIndex = 31;
            txtCfgRotor.Click += txtSelectColor_Click;
            // 
            // label17
            // 
            label17.AutoSize = true;
            label17.Location = new System.Drawing.Point(217, 216);
            label17.Name = "label17";
            label17.Size = new System.Drawing.Size(61, 15);
            label17.TabIndex = 30;
            label17.Text = "CFG Rotor";
            // 
            // txtCfgLight
            // 
            txtCfgLight.BackColor = System.Drawing.Color.White;
            txtCfgLight.Cursor = System.Windows.Forms.Cursors.Cross;
            txtCfgLight.Location = new System.Drawing.Point(341, 181);
            txtCfgLight.Name = "txtCfgLight";
            txtCfgLight.ReadOnly = true;
            txtCfgLight.Size = new System.Drawing.Size(42, 23);
            txtCfgLight.TabIndex = 29;
            txtCfgLight.Click += txtSelectColor_Click;
            // 
            // label18
            // 
            label18.AutoSize = true;
            label18.Location = new System.Drawing.Point(217, 184);
            label18.Name = "label18";
            label18.Size = new System.Drawing.Size(59, 15);
            label18.TabIndex = 28;
            label18.Text = "CFG Light";
            // 
            // txtCfgFuelTank
            // 
            txtCfgFuelTank.BackColor = System.Drawing.Color.White;
            txtCfgFuelTank.Cursor = System.Windows.Forms.Cursors.Cross;
            txtCfgFuelTank.Location = new System.Drawing.Point(341, 152);
            txtCfgFuelTank.Name = "txtCfgFuelTank";
            txtCfgFuelTank.ReadOnly = true;
            txtCfgFuelTank.Size = new System.Drawing.Size(42, 23);
            txtCfgFuelTank.TabIndex = 27;
            txtCfgFuelTank.Click += txtSelectColor_Click;
            // 
            // label10
            // 
            label10.AutoSize = true;
            label10.Location = new System.Drawing.Point(217, 155);
            label10.Name = "label10";
            label10.Size = new System.Drawing.Size(80, 15);
            label10.TabIndex = 26;
            label10.Text = "CFG Fuel tank";
            // 
            // txtCfgExit
            // 
            txtCfgExit.BackColor = System.Drawing.Color.White;
            txtCfgExit.Cursor = System.Windows.Forms.Cursors.Cross;
            txtCfgExit.Location = new System.Drawing.Point(341, 123);
            txtCfgExit.Name = "txtCfgExit";
            txtCfgExit.ReadOnly = true;
            txtCfgExit.Size = new System.Drawing.Size(42, 23);
            txtCfgExit.TabIndex = 25;
            txtCfgExit.Click += txtSelectColor_Click;
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Location = new System.Drawing.Point(217, 126);
            label11.Name = "label11";
            label11.Size = new System.Drawing.Size(50, 15);
            label11.TabIndex = 24;
            label11.Text = "CFG Exit";
            // 
            // txtCfgEngine
            // 
            txtCfgEngine.BackColor = System.Drawing.Color.White;
            txtCfgEngine.Cursor = System.Windows.Forms.Cursors.Cross;
            txtCfgEngine.Location = new System.Drawing.Point(341, 94);
            txtCfgEngine.Name = "txtCfgEngine";
            txtCfgEngine.ReadOnly = true;
            txtCfgEngine.Size = new System.Drawing.Size(42, 23);
            txtCfgEngine.TabIndex = 23;
            txtCfgEngine.Click += txtSelectColor_Click;
            // 
            // label12
            // 
            label12.AutoSize = true;
            label12.Location = new System.Drawing.Point(217, 97);
            label12.Name = "label12";
            label12.Size = new System.Drawing.Size(68, 15);
            label12.TabIndex = 22;
            label12.Text = "CFG Engine";
            // 
            // txtCfgContactPoint
            // 
            txtCfgContactPoint.BackColor = System.Drawing.Color.White;
            txtCfgContactPoint.Cursor = System.Windows.Forms.Cursors.Cross;
            txtCfgContactPoint.Location = new System.Drawing.Point(341, 62);
            txtCfgContactPoint.Name = "txtCfgContactPoint";
            txtCfgContactPoint.ReadOnly = true;
            txtCfgContactPoint.Size = new System.Drawing.Size(42, 23);
            txtCfgContactPoint.TabIndex = 21;
            txtCfgContactPoint.Click += txtSelectColor_Click;
            // 
            // label13
            // 
            label13.AutoSize = true;
            label13.Location = new System.Drawing.Point(217, 65);
            label13.Name = "label13";
            label13.Size = new System.Drawing.Size(105, 15);
            label13.TabIndex = 20;
            label13.Text = "CFG Contact point";
            // 
            // txtCfgCamera
            // 
            txtCfgCamera.BackColor = System.Drawing.Color.White;
            txtCfgCamera.Cursor = System.Windows.Forms.Cursors.Cross;
            txtCfgCamera.Location = new System.Drawing.Point(341, 33);
            txtCfgCamera.Name = "txtCfgCamera";
            txtCfgCamera.ReadOnly = true;
            txtCfgCamera.Size = new System.Drawing.Size(42, 23);
            txtCfgCamera.TabIndex = 19;
            txtCfgCamera.Click += txtSelectColor_Click;
            // 
            // label14
            // 
            label14.AutoSize = true;
            label14.Location = new System.Drawing.Point(217, 36);
            label14.Name = "label14";
            label14.Size = new System.Drawing.Size(73, 15);
            label14.TabIndex = 18;
            label14.Text = "CFG Camera";
            // 
            // txtNormal
            // 
            txtNormal.BackColor = System.Drawing.Color.White;
            txtNormal.Cursor = System.Windows.Forms.Cursors.Cross;
            txtNormal.Location = new System.Drawing.Point(130, 271);
            txtNormal.Name = "txtNormal";
            txtNormal.ReadOnly = true;
            txtNormal.Size = new System.Drawing.Size(42, 23);
            txtNormal.TabIndex = 17;
            txtNormal.Click += txtSelectColor_Click;
            // 
            // label9
            // 
            label9.AutoSize = true;
            label9.Location = new System.Drawing.Point(6, 274);
            label9.Name = "label9";
            label9.Size = new System.Drawing.Size(47, 15);
            label9.TabIndex = 16;
            label9.Text = "Normal";
            // 
            // txtCrashbox
            // 
            txtCrashbox.BackColor = System.Drawing.Color.White;
            txtCrashbox.Cursor = System.Windows.Forms.Cursors.Cross;
            txtCrashbox.Location = new System.Drawing.Point(130, 242);
            txtCrashbox.Name = "txtCrashbox";
            txtCrashbox.ReadOnly = true;
            txtCrashbox.Size = new System.Drawing.Size(42, 23);
            txtCrashbox.TabIndex = 15;
            txtCrashbox.Click += txtSelectColor_Click;
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new System.Drawing.Point(6, 245);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(56, 15);
            label8.TabIndex = 14;
            label8.Text = "Crashbox";
            // 
            // txtBone
            // 
            txtBone.BackColor = System.Drawing.Color.White;
            txtBone.Cursor = System.Windows.Forms.Cursors.Cross;
            txtBone.Location = new System.Drawing.Point(130, 213);
            txtBone.Name = "txtBone";
            txtBone.ReadOnly = true;
            txtBone.Size = new System.Drawing.Size(42, 23);
            txtBone.TabIndex = 13;
            txtBone.Click += txtSelectColor_Click;
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new System.Drawing.Point(6, 216);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(34, 15);
            label7.TabIndex = 12;
            label7.Text = "Bone";
            // 
            // txtAttachpointSelected
            // 
            txtAttachpointSelected.BackColor = System.Drawing.Color.White;
            txtAttachpointSelected.Cursor = System.Windows.Forms.Cursors.Cross;
            txtAttachpointSelected.Location = new System.Drawing.Point(130, 181);
            txtAttachpointSelected.Name = "txtAttachpointSelected";
            txtAttachpointSelected.ReadOnly = true;
            txtAttachpointSelected.Size = new System.Drawing.Size(42, 23);
            txtAttachpointSelected.TabIndex = 11;
            txtAttachpointSelected.Click += txtSelectColor_Click;
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(6, 184);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(124, 15);
            label6.TabIndex = 10;
            label6.Text = "Attachpoint (selected)";
            // 
            // txtShadow
            // 
            txtShadow.BackColor = System.Drawing.Color.White;
            txtShadow.Cursor = System.Windows.Forms.Cursors.Cross;
            txtShadow.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            txtShadow.Location = new System.Drawing.Point(130, 117);
            txtShadow.Name = "txtShadow";
            txtShadow.ReadOnly = true;
            txtShadow.Size = new System.Drawing.Size(42, 23);
            txtShadow.TabIndex = 9;
            txtShadow.Click += txtSelectColor_Click;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(6, 120);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(49, 15);
            label5.TabIndex = 8;
            label5.Text = "Shadow";
            // 
            // txtGround
            // 
            txtGround.BackColor = System.Drawing.Color.White;
            txtGround.Cursor = System.Windows.Forms.Cursors.Cross;
            txtGround.Location = new System.Drawing.Point(130, 88);
            txtGround.Name = "txtGround";
            txtGround.ReadOnly = true;
            txtGround.Size = new System.Drawing.Size(42, 23);
            txtGround.TabIndex = 7;
            txtGround.Click += txtSelectColor_Click;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(6, 91);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(47, 15);
            label4.TabIndex = 6;
            label4.Text = "Ground";
            // 
            // txtAttachpoint
            // 
            txtAttachpoint.BackColor = System.Drawing.Color.White;
            txtAttachpoint.Cursor = System.Windows.Forms.Cursors.Cross;
            txtAttachpoint.Location = new System.Drawing.Point(130, 152);
            txtAttachpoint.Name = "txtAttachpoint";
            txtAttachpoint.ReadOnly = true;
            txtAttachpoint.Size = new System.Drawing.Size(42, 23);
            txtAttachpoint.TabIndex = 5;
            txtAttachpoint.Click += txtSelectColor_Click;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(6, 155);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(70, 15);
            label3.TabIndex = 4;
            label3.Text = "Attachpoint";
            // 
            // txtBackGroundNight
            // 
            txtBackGroundNight.BackColor = System.Drawing.Color.White;
            txtBackGroundNight.Cursor = System.Windows.Forms.Cursors.Cross;
            txtBackGroundNight.Location = new System.Drawing.Point(130, 59);
            txtBackGroundNight.Name = "txtBackGroundNight";
            txtBackGroundNight.ReadOnly = true;
            txtBackGroundNight.Size = new System.Drawing.Size(42, 23);
            txtBackGroundNight.TabIndex = 3;
            txtBackGroundNight.Click += txtSelectColor_Click;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(6, 62);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(102, 15);
            label2.TabIndex = 2;
            label2.Text = "Background night";
            // 
            // txtBackgroundDay
            // 
            txtBackgroundDay.BackColor = System.Drawing.Color.White;
            txtBackgroundDay.Cursor = System.Windows.Forms.Cursors.Cross;
            txtBackgroundDay.Location = new System.Drawing.Point(130, 30);
            txtBackgroundDay.Name = "txtBackgroundDay";
            txtBackgroundDay.ReadOnly = true;
            txtBackgroundDay.Size = new System.Drawing.Size(42, 23);
            txtBackgroundDay.TabIndex = 1;
            txtBackgroundDay.Click += txtSelectColor_Click;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(6, 33);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(93, 15);
            label1.TabIndex = 0;
            label1.Text = "Background day";
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(numGridStep);
            groupBox2.Controls.Add(label21);
            groupBox2.Controls.Add(label22);
            groupBox2.Controls.Add(numGridSize);
            groupBox2.Controls.Add(txtGridLineOrigin);
            groupBox2.Controls.Add(label20);
            groupBox2.Controls.Add(txtGridLine);
            groupBox2.Controls.Add(label19);
            groupBox2.Location = new System.Drawing.Point(12, 327);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(424, 92);
            groupBox2.TabIndex = 1;
            groupBox2.TabStop = false;
            groupBox2.Text = "Grid";
            // 
            // numGridStep
            // 
            numGridStep.DecimalPlaces = 1;
            numGridStep.Location = new System.Drawing.Point(311, 52);
            numGridStep.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            numGridStep.Name = "numGridStep";
            numGridStep.Size = new System.Drawing.Size(72, 23);
            numGridStep.TabIndex = 17;
            // 
            // label21
            // 
            label21.AutoSize = true;
            label21.Location = new System.Drawing.Point(217, 54);
            label21.Name = "label21";
            label21.Size = new System.Drawing.Size(30, 15);
            label21.TabIndex = 16;
            label21.Text = "Step";
            // 
            // label22
            // 
            label22.AutoSize = true;
            label22.Location = new System.Drawing.Point(217, 25);
            label22.Name = "label22";
            label22.Size = new System.Drawing.Size(27, 15);
            label22.TabIndex = 15;
            label22.Text = "Size";
            // 
            // numGridSize
            // 
            numGridSize.DecimalPlaces = 1;
            numGridSize.Location = new System.Drawing.Point(311, 23);
            numGridSize.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            numGridSize.Name = "numGridSize";
            numGridSize.Size = new System.Drawing.Size(72, 23);
            numGridSize.TabIndex = 14;
            // 
            // txtGridLineOrigin
            // 
            txtGridLineOrigin.BackColor = System.Drawing.Color.White;
            txtGridLineOrigin.Cursor = System.Windows.Forms.Cursors.Cross;
            txtGridLineOrigin.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            txtGridLineOrigin.Location = new System.Drawing.Point(130, 51);
            txtGridLineOrigin.Name = "txtGridLineOrigin";
            txtGridLineOrigin.ReadOnly = true;
            txtGridLineOrigin.Size = new System.Drawing.Size(42, 23);
            txtGridLineOrigin.TabIndex = 13;
            txtGridLineOrigin.Click += txtSelectColor_Click;
            // 
            // label20
            // 
            label20.AutoSize = true;
            label20.Location = new System.Drawing.Point(6, 54);
            label20.Name = "label20";
            label20.Size = new System.Drawing.Size(93, 15);
            label20.TabIndex = 12;
            label20.Text = "Line origin color";
            // 
            // txtGridLine
            // 
            txtGridLine.BackColor = System.Drawing.Color.White;
            txtGridLine.Cursor = System.Windows.Forms.Cursors.Cross;
            txtGridLine.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            txtGridLine.Location = new System.Drawing.Point(130, 22);
            txtGridLine.Name = "txtGridLine";
            txtGridLine.ReadOnly = true;
            txtGridLine.Size = new System.Drawing.Size(42, 23);
            txtGridLine.TabIndex = 11;
            txtGridLine.Click += txtSelectColor_Click;
            // 
            // label19
            // 
            label19.AutoSize = true;
            label19.Location = new System.Drawing.Point(6, 25);
            label19.Name = "label19";
            label19.Size = new System.Drawing.Size(59, 15);
            label19.TabIndex = 10;
            label19.Text = "Line color";
            // 
            // groupBox3
            // 
            groupBox3.Controls.Add(numWireframeWidthSelected);
            groupBox3.Controls.Add(label23);
            groupBox3.Controls.Add(label24);
            groupBox3.Controls.Add(numWireframeWidth);
            groupBox3.Location = new System.Drawing.Point(442, 344);
            groupBox3.Name = "groupBox3";
            groupBox3.Size = new System.Drawing.Size(194, 92);
            groupBox3.TabIndex = 18;
            groupBox3.TabStop = false;
            groupBox3.Text = "Wireframe";
            // 
            // numWireframeWidthSelected
            // 
            numWireframeWidthSelected.DecimalPlaces = 1;
            numWireframeWidthSelected.Location = new System.Drawing.Point(111, 51);
            numWireframeWidthSelected.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            numWireframeWidthSelected.Name = "numWireframeWidthSelected";
            numWireframeWidthSelected.Size = new System.Drawing.Size(72, 23);
            numWireframeWidthSelected.TabIndex = 17;
            // 
            // label23
            // 
            label23.AutoSize = true;
            label23.Location = new System.Drawing.Point(6, 53);
            label23.Name = "label23";
            label23.Size = new System.Drawing.Size(93, 15);
            label23.TabIndex = 16;
            label23.Text = "Width (selected)";
            // 
            // label24
            // 
            label24.AutoSize = true;
            label24.Location = new System.Drawing.Point(6, 24);
            label24.Name = "label24";
            label24.Size = new System.Drawing.Size(39, 15);
            label24.TabIndex = 15;
            label24.Text = "Width";
            // 
            // numWireframeWidth
            // 
            numWireframeWidth.DecimalPlaces = 1;
            numWireframeWidth.Location = new System.Drawing.Point(111, 22);
            numWireframeWidth.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            numWireframeWidth.Name = "numWireframeWidth";
            numWireframeWidth.Size = new System.Drawing.Size(72, 23);
            numWireframeWidth.TabIndex = 14;
            // 
            // groupBox4
            // 
            groupBox4.Controls.Add(chkDisablePreview);
            groupBox4.Location = new System.Drawing.Point(442, 12);
            groupBox4.Name = "groupBox4";
            groupBox4.Size = new System.Drawing.Size(194, 56);
            groupBox4.TabIndex = 19;
            groupBox4.TabStop = false;
            groupBox4.Text = "General";
            // 
            // chkDisablePreview
            // 
            chkDisablePreview.AutoSize = true;
            chkDisablePreview.Location = new System.Drawing.Point(6, 29);
            chkDisablePreview.Name = "chkDisablePreview";
            chkDisablePreview.Size = new System.Drawing.Size(108, 19);
            chkDisablePreview.TabIndex = 0;
            chkDisablePreview.Text = "Disable preview";
            chkDisablePreview.UseVisualStyleBackColor = true;
            // 
            // groupBox5
            // 
            groupBox5.Controls.Add(chkShowShaderWarnings);
            groupBox5.Controls.Add(chkForceSimpleShader);
            groupBox5.Location = new System.Drawing.Point(442, 74);
            groupBox5.Name = "groupBox5";
            groupBox5.Size = new System.Drawing.Size(194, 84);
            groupBox5.TabIndex = 20;
            groupBox5.TabStop = false;
            groupBox5.Text = "Shaders";
            // 
            // chkShowShaderWarnings
            // 
            chkShowShaderWarnings.AutoSize = true;
            chkShowShaderWarnings.Location = new System.Drawing.Point(6, 54);
            chkShowShaderWarnings.Name = "chkShowShaderWarnings";
            chkShowShaderWarnings.Size = new System.Drawing.Size(106, 19);
            chkShowShaderWarnings.TabIndex = 1;
            chkShowShaderWarnings.Text = "Show warnings";
            chkShowShaderWarnings.UseVisualStyleBackColor = true;
            // 
            // chkForceSimpleShader
            // 
            chkForceSimpleShader.AutoSize = true;
            chkForceSimpleShader.Location = new System.Drawing.Point(6, 29);
            chkForceSimpleShader.Name = "chkForceSimpleShader";
            chkForceSimpleShader.Size = new System.Drawing.Size(93, 19);
            chkForceSimpleShader.TabIndex = 0;
            chkForceSimpleShader.Text = "Force simple";
            chkForceSimpleShader.UseVisualStyleBackColor = true;
            // 
            // groupBox6
            // 
            groupBox6.Controls.Add(chkParticlePlaySound);
            groupBox6.Controls.Add(chkParticleFade);
            groupBox6.Location = new System.Drawing.Point(442, 164);
            groupBox6.Name = "groupBox6";
            groupBox6.Size = new System.Drawing.Size(194, 84);
            groupBox6.TabIndex = 21;
            groupBox6.TabStop = false;
            groupBox6.Text = "Particle effects";
            // 
            // chkParticlePlaySound
            // 
            chkParticlePlaySound.AutoSize = true;
            chkParticlePlaySound.Location = new System.Drawing.Point(6, 54);
            chkParticlePlaySound.Name = "chkParticlePlaySound";
            chkParticlePlaySound.Size = new System.Drawing.Size(84, 19);
            chkParticlePlaySound.TabIndex = 1;
            chkParticlePlaySound.Text = "Play sound";
            chkParticlePlaySound.UseVisualStyleBackColor = true;
            // 
            // chkParticleFade
            // 
            chkParticleFade.AutoSize = true;
            chkParticleFade.Location = new System.Drawing.Point(6, 29);
            chkParticleFade.Name = "chkParticleFade";
            chkParticleFade.Size = new System.Drawing.Size(51, 19);
            chkParticleFade.TabIndex = 0;
            chkParticleFade.Text = "Fade";
            chkParticleFade.UseVisualStyleBackColor = true;
            // 
            // groupBox7
            // 
            groupBox7.Controls.Add(label25);
            groupBox7.Controls.Add(numSpotLightWireframeStep);
            groupBox7.Controls.Add(chkSpotLightOnlyShowSelected);
            groupBox7.Location = new System.Drawing.Point(442, 254);
            groupBox7.Name = "groupBox7";
            groupBox7.Size = new System.Drawing.Size(194, 84);
            groupBox7.TabIndex = 22;
            groupBox7.TabStop = false;
            groupBox7.Text = "Spot lights";
            // 
            // label25
            // 
            label25.AutoSize = true;
            label25.Location = new System.Drawing.Point(2, 56);
            label25.Name = "label25";
            label25.Size = new System.Drawing.Size(87, 15);
            label25.TabIndex = 17;
            label25.Text = "Wireframe step";
            // 
            // numSpotLightWireframeStep
            // 
            numSpotLightWireframeStep.DecimalPlaces = 1;
            numSpotLightWireframeStep.Location = new System.Drawing.Point(107, 54);
            numSpotLightWireframeStep.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            numSpotLightWireframeStep.Name = "numSpotLightWireframeStep";
            numSpotLightWireframeStep.Size = new System.Drawing.Size(72, 23);
            numSpotLightWireframeStep.TabIndex = 16;
            // 
            // chkSpotLightOnlyShowSelected
            // 
            chkSpotLightOnlyShowSelected.AutoSize = true;
            chkSpotLightOnlyShowSelected.Location = new System.Drawing.Point(6, 29);
            chkSpotLightOnlyShowSelected.Name = "chkSpotLightOnlyShowSelected";
            chkSpotLightOnlyShowSelected.Size = new System.Drawing.Size(128, 19);
            chkSpotLightOnlyShowSelected.TabIndex = 0;
            chkSpotLightOnlyShowSelected.Text = "Only show selected";
            chkSpotLightOnlyShowSelected.UseVisualStyleBackColor = true;
            // 
            // groupBox8
            // 
            groupBox8.Controls.Add(numRotationY);
            groupBox8.Controls.Add(label28);
            groupBox8.Controls.Add(label29);
            groupBox8.Controls.Add(numRotationX);
            groupBox8.Controls.Add(numZoomScale);
            groupBox8.Controls.Add(label26);
            groupBox8.Controls.Add(label27);
            groupBox8.Controls.Add(numPanScale);
            groupBox8.Location = new System.Drawing.Point(12, 425);
            groupBox8.Name = "groupBox8";
            groupBox8.Size = new System.Drawing.Size(424, 92);
            groupBox8.TabIndex = 18;
            groupBox8.TabStop = false;
            groupBox8.Text = "Navigation";
            // 
            // numRotationY
            // 
            numRotationY.DecimalPlaces = 1;
            numRotationY.Location = new System.Drawing.Point(100, 52);
            numRotationY.Maximum = new decimal(new int[] { 360, 0, 0, 0 });
            numRotationY.Name = "numRotationY";
            numRotationY.Size = new System.Drawing.Size(72, 23);
            numRotationY.TabIndex = 21;
            // 
            // label28
            // 
            label28.AutoSize = true;
            label28.Location = new System.Drawing.Point(6, 54);
            label28.Name = "label28";
            label28.Size = new System.Drawing.Size(62, 15);
            label28.TabIndex = 20;
            label28.Text = "Rotation Y";
            // 
            // label29
            // 
            label29.AutoSize = true;
            label29.Location = new System.Drawing.Point(6, 25);
            label29.Name = "label29";
            label29.Size = new System.Drawing.Size(62, 15);
            label29.TabIndex = 19;
            label29.Text = "Rotation X";
            // 
            // numRotationX
            // 
            numRotationX.DecimalPlaces = 1;
            numRotationX.Location = new System.Drawing.Point(100, 23);
            numRotationX.Maximum = new decimal(new int[] { 360, 0, 0, 0 });
            numRotationX.Name = "numRotationX";
            numRotationX.Size = new System.Drawing.Size(72, 23);
            numRotationX.TabIndex = 18;
            // 
            // numZoomScale
            // 
            numZoomScale.DecimalPlaces = 1;
            numZoomScale.Location = new System.Drawing.Point(311, 52);
            numZoomScale.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            numZoomScale.Name = "numZoomScale";
            numZoomScale.Size = new System.Drawing.Size(72, 23);
            numZoomScale.TabIndex = 17;
            // 
            // label26
            // 
            label26.AutoSize = true;
            label26.Location = new System.Drawing.Point(217, 54);
            label26.Name = "label26";
            label26.Size = new System.Drawing.Size(68, 15);
            label26.TabIndex = 16;
            label26.Text = "Zoom scale";
            // 
            // label27
            // 
            label27.AutoSize = true;
            label27.Location = new System.Drawing.Point(217, 25);
            label27.Name = "label27";
            label27.Size = new System.Drawing.Size(56, 15);
            label27.TabIndex = 15;
            label27.Text = "Pan scale";
            // 
            // numPanScale
            // 
            numPanScale.DecimalPlaces = 1;
            numPanScale.Location = new System.Drawing.Point(311, 23);
            numPanScale.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            numPanScale.Name = "numPanScale";
            numPanScale.Size = new System.Drawing.Size(72, 23);
            numPanScale.TabIndex = 14;
            // 
            // toolStrip1
            // 
            toolStrip1.Dock = System.Windows.Forms.DockStyle.Bottom;
            toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { cmdRestoreDefault, toolStripSeparator1, cmdOK, cmdCancel });
            toolStrip1.Location = new System.Drawing.Point(0, 530);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Size = new System.Drawing.Size(648, 25);
            toolStrip1.TabIndex = 23;
            toolStrip1.Text = "toolStrip1";
            // 
            // cmdRestoreDefault
            // 
            cmdRestoreDefault.Image = (Image)resources.GetObject("cmdRestoreDefault.Image");
            cmdRestoreDefault.ImageTransparentColor = System.Drawing.Color.Magenta;
            cmdRestoreDefault.Name = "cmdRestoreDefault";
            cmdRestoreDefault.Size = new System.Drawing.Size(150, 22);
            cmdRestoreDefault.Text = "Restore default settings";
            cmdRestoreDefault.Click += cmdRestoreDefault_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // cmdOK
            // 
            cmdOK.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            cmdOK.Image = (Image)resources.GetObject("cmdOK.Image");
            cmdOK.ImageTransparentColor = System.Drawing.Color.Magenta;
            cmdOK.Name = "cmdOK";
            cmdOK.Size = new System.Drawing.Size(43, 22);
            cmdOK.Text = "OK";
            cmdOK.ToolTipText = "OK";
            cmdOK.Click += cmdOK_Click;
            // 
            // cmdCancel
            // 
            cmdCancel.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            cmdCancel.Image = (Image)resources.GetObject("cmdCancel.Image");
            cmdCancel.ImageTransparentColor = System.Drawing.Color.Magenta;
            cmdCancel.Name = "cmdCancel";
            cmdCancel.Size = new System.Drawing.Size(63, 22);
            cmdCancel.Text = "Cancel";
            cmdCancel.ToolTipText = "Cancel";
            cmdCancel.Click += cmdCancel_Click;
            // 
            // groupBox9
            // 
            groupBox9.Controls.Add(label31);
            groupBox9.Controls.Add(numSymbolScale);
            groupBox9.Location = new System.Drawing.Point(444, 442);
            groupBox9.Name = "groupBox9";
            groupBox9.Size = new System.Drawing.Size(194, 58);
            groupBox9.TabIndex = 19;
            groupBox9.TabStop = false;
            groupBox9.Text = "Interactive edit";
            // 
            // label31
            // 
            label31.AutoSize = true;
            label31.Location = new System.Drawing.Point(6, 24);
            label31.Name = "label31";
            label31.Size = new System.Drawing.Size(76, 15);
            label31.TabIndex = 15;
            label31.Text = "Symbol scale";
            // 
            // numSymbolScale
            // 
            numSymbolScale.DecimalPlaces = 1;
            numSymbolScale.Location = new System.Drawing.Point(111, 22);
            numSymbolScale.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            numSymbolScale.Name = "numSymbolScale";
            numSymbolScale.Size = new System.Drawing.Size(72, 23);
            numSymbolScale.TabIndex = 14;
            // 
            // PreviewOptions
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(648, 590);
            ControlBox = false;
            Controls.Add(groupBox9);
            Controls.Add(toolStrip1);
            Controls.Add(groupBox8);
            Controls.Add(groupBox7);
            Controls.Add(groupBox6);
            Controls.Add(groupBox5);
            Controls.Add(groupBox4);
            Controls.Add(groupBox3);
            Controls.Add(groupBox2);
            Controls.Add(groupBox1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PreviewOptions";
            Text = "Preview Options";
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)numGridStep).EndInit();
            ((System.ComponentModel.ISupportInitialize)numGridSize).EndInit();
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)numWireframeWidthSelected).EndInit();
            ((System.ComponentModel.ISupportInitialize)numWireframeWidth).EndInit();
            groupBox4.ResumeLayout(false);
            groupBox4.PerformLayout();
            groupBox5.ResumeLayout(false);
            groupBox5.PerformLayout();
            groupBox6.ResumeLayout(false);
            groupBox6.PerformLayout();
            groupBox7.ResumeLayout(false);
            groupBox7.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)numSpotLightWireframeStep).EndInit();
            groupBox8.ResumeLayout(false);
            groupBox8.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)numRotationY).EndInit();
            ((System.ComponentModel.ISupportInitialize)numRotationX).EndInit();
            ((System.ComponentModel.ISupportInitialize)numZoomScale).EndInit();
            ((System.ComponentModel.ISupportInitialize)numPanScale).EndInit();
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            groupBox9.ResumeLayout(false);
            groupBox9.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)numSymbolScale).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox txtBackgroundDay;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtBackGroundNight;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtAttachpoint;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtGround;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtAttachpointSelected;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtShadow;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtCfgFuelTank;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox txtCfgExit;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox txtCfgEngine;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox txtCfgContactPoint;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox txtCfgCamera;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox txtNormal;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox txtCrashbox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txtBone;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtCfgStationLoad;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TextBox txtCfgSmokeSystem;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox txtCfgRotor;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox txtCfgLight;
        private System.Windows.Forms.Label label18;
        private GroupBox groupBox2;
        private TextBox txtGridLineOrigin;
        private Label label20;
        private TextBox txtGridLine;
        private Label label19;
        private NumericUpDown numGridStep;
        private Label label21;
        private Label label22;
        private NumericUpDown numGridSize;
        private GroupBox groupBox3;
        private NumericUpDown numWireframeWidthSelected;
        private Label label23;
        private Label label24;
        private NumericUpDown numWireframeWidth;
        private GroupBox groupBox4;
        private CheckBox chkDisablePreview;
        private GroupBox groupBox5;
        private CheckBox chkShowShaderWarnings;
        private CheckBox chkForceSimpleShader;
        private GroupBox groupBox6;
        private CheckBox chkParticlePlaySound;
        private CheckBox chkParticleFade;
        private GroupBox groupBox7;
        private Label label25;
        private NumericUpDown numSpotLightWireframeStep;
        private CheckBox chkSpotLightOnlyShowSelected;
        private GroupBox groupBox8;
        private NumericUpDown numZoomScale;
        private Label label26;
        private Label label27;
        private NumericUpDown numPanScale;
        private NumericUpDown numRotationY;
        private Label label28;
        private Label label29;
        private NumericUpDown numRotationX;
        private ToolStrip toolStrip1;
        private ToolStripButton cmdRestoreDefault;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton cmdOK;
        private ToolStripButton cmdCancel;
        private GroupBox groupBox9;
        private Label label31;
        private NumericUpDown numSymbolScale;
    }
}
