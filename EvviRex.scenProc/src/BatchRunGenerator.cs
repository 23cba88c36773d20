/*
 * Builds a Windows batch file in which each line reruns this executable on a chosen configuration
 * with /run, an optional /log file per run, and one run argument. A radio button picks where the
 * arguments come from: the input files the user selected, the terrain tiles that cover a latitude
 * and longitude box at a chosen LOD, or each number in a range wrapped in a prefix and suffix. The
 * constructor restores the window position and the last inputs. Generate checks the active mode,
 * asks for a target, saves the inputs, opens batFile, lets one WriteBAT method append lines
 * through WriteInitBATLine, and then closes it. The window position is stored on its own when the
 * form closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using EvviRex.Coordinates;
using EvviRex.Utils;

namespace EvviRex.scenProc
{
	public class BatchRunGenerator : Form
	{
		/// <summary>
		/// Holds the files picked in file mode. ValidateInput reads its Length and WriteBATFiles
		/// loops over it.
		/// </summary>
		private string[] selectedFiles = null;
		/// <summary>
		/// Opened and closed inside cmdGenerate_Click. Each WriteBAT method writes through it, so
		/// they may only be called while that handler has it open.
		/// </summary>
		private StreamWriter batFile = null;
		private System.ComponentModel.IContainer components;
		private Label label1;
		private TextBox txtSPCFile;
		private Button cmdSPCFile;
		private CheckBox chkLogFiles;
		private Button cmdLogFileFolder;
		private TextBox txtLogFileFolder;
		private Label label2;
		private Button cmdGenerate;
		private RadioButton optFiles;
		private RadioButton optArea;
		private RadioButton optNumber;
		private Button cmdFiles;
		private Label lblFiles;
		private Label label3;
		private ComboBox cmbTerrainLOD;
		private Label label4;
		private NumericUpDown txtMinLat;
		private NumericUpDown txtMaxLat;
		private Label label5;
		private Label label6;
		private Label label7;
		private Label label8;
		private NumericUpDown txtMaxLon;
		private NumericUpDown txtMinLon;
		private Label label9;
		private Label label10;
		private Label label11;
		private NumericUpDown txtMaxNum;
		private NumericUpDown txtMinNum;
		private Label label12;
		private TextBox txtPrefix;
		private Label label13;
		private Label label14;
		private TextBox txtSuffix;

		public BatchRunGenerator()
		{
			InitializeComponent();
			// This runs after InitializeComponent because the visibility check uses the form's
			// designed Size.
			LoadFormPosition();
			FillLODCombo();
			// An empty array rather than null lets ValidateInput read Length before any files have
			// been picked.
			selectedFiles = new string[0];
			// This must run after FillLODCombo so the saved LOD can match an existing combo item.
			FillLastSettings();
		}

		private void SaveFormPosition()
		{
			scenProcSettings settings = new scenProcSettings();
			settings.BatchFormLocation = Location;
			settings.Save();
		}
		private void LoadFormPosition()
		{
			scenProcSettings settings = new scenProcSettings();
			// The saved spot is used only if a window of the current size placed there is visible
			// on some screen. Otherwise the form keeps its designed position, which StartPosition
			// Manual leaves in place.
			if (MultiMonitor.IsVisibleOnAnyScreen(new Rectangle(settings.BatchFormLocation, Size)))
			{
				Location = settings.BatchFormLocation;
			}
		}
		private void FillLastSettings()
		{
			scenProcSettings settings = new scenProcSettings();
			txtSPCFile.Text = settings.LastBATSPC;
			txtLogFileFolder.Text = settings.LastBATLogFolder;
			chkLogFiles.Checked = settings.LastBATLog;
			cmbTerrainLOD.SelectedItem = settings.LastBATTerrainLOD;
			// NumericUpDown.Value throws ArgumentOutOfRangeException for a value outside the
			// control's Minimum and Maximum, so saved values must fit the designer ranges of ±90
			// for latitude and ±180 for longitude.
			txtMinLat.Value = (decimal)settings.LastBATMinLat;
			txtMaxLat.Value = (decimal)settings.LastBATMaxLat;
			txtMinLon.Value = (decimal)settings.LastBATMinLon;
			txtMaxLon.Value = (decimal)settings.LastBATMaxLon;
			txtMinNum.Value = (decimal)settings.LastBATMinNum;
			txtMaxNum.Value = (decimal)settings.LastBATMaxNum;
			txtPrefix.Text = settings.LastBATPrefix;
			txtSuffix.Text = settings.LastBATSuffix;
		}
		private void SaveSettings()
		{
			scenProcSettings settings = new scenProcSettings();
			settings.LastBATSPC = txtSPCFile.Text;
			settings.LastBATLogFolder = txtLogFileFolder.Text;
			settings.LastBATLog = chkLogFiles.Checked;
			// SelectedItem holds a boxed int from FillLODCombo.
			settings.LastBATTerrainLOD = Convert.ToInt32(cmbTerrainLOD.SelectedItem);
			settings.LastBATMinLat = txtMinLat.Value;
			settings.LastBATMaxLat = txtMaxLat.Value;
			settings.LastBATMinLon = txtMinLon.Value;
			settings.LastBATMaxLon = txtMaxLon.Value;
			settings.LastBATMinNum = txtMinNum.Value;
			settings.LastBATMaxNum = txtMaxNum.Value;
			settings.LastBATPrefix = txtPrefix.Text;
			settings.LastBATSuffix = txtSuffix.Text;
			settings.Save();
		}

		private void FillLODCombo()
		{
			// These are boxed ints 5 to 11, which SaveSettings and WriteBATArea read back with
			// Convert.ToInt32. By the formula in WriteBATArea, LOD 5 gives tiles 2.8125 degrees
			// tall and LOD 11 gives about 0.044.
			cmbTerrainLOD.Items.Add(5);
			cmbTerrainLOD.Items.Add(6);
			cmbTerrainLOD.Items.Add(7);
			cmbTerrainLOD.Items.Add(8);
			cmbTerrainLOD.Items.Add(9);
			cmbTerrainLOD.Items.Add(10);
			cmbTerrainLOD.Items.Add(11);
			// Index 3 selects LOD 8 as the default.
			cmbTerrainLOD.SelectedIndex = 3;
		}
		private void chkLogFiles_CheckedChanged(object sender, EventArgs e)
		{
			// Unchecking only disables the controls and keeps the folder text. ValidateInput and
			// WriteInitBATLine ignore the folder while the box is clear.
			txtLogFileFolder.Enabled = chkLogFiles.Checked;
			cmdLogFileFolder.Enabled = chkLogFiles.Checked;
		}
		private void optNumber_CheckedChanged(object sender, EventArgs e)
		{
			// Radio buttons in one group raise CheckedChanged on both the old and the new button,
			// so the previous mode's controls are disabled as the new ones are enabled.
			txtMinNum.Enabled = optNumber.Checked;
			txtMaxNum.Enabled = optNumber.Checked;
			txtPrefix.Enabled = optNumber.Checked;
			txtSuffix.Enabled = optNumber.Checked;
		}
		private void optArea_CheckedChanged(object sender, EventArgs e)
		{
			cmbTerrainLOD.Enabled = optArea.Checked;
			txtMinLat.Enabled = optArea.Checked;
			txtMinLon.Enabled = optArea.Checked;
			txtMaxLat.Enabled = optArea.Checked;
			txtMaxLon.Enabled = optArea.Checked;
		}
		/// <summary>
		/// The designer starts with optFiles checked and the area and number controls disabled,
		/// which matches these handlers.
		/// </summary>
		private void optFiles_CheckedChanged(object sender, EventArgs e)
		{
			cmdFiles.Enabled = optFiles.Checked;
		}

		private void cmdLogFileFolder_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog browser = new FolderBrowserDialog();
			browser.SelectedPath = txtLogFileFolder.Text;
			browser.Description = "Select log file folder";
			if (browser.ShowDialog() == DialogResult.OK)
			{
				txtLogFileFolder.Text = browser.SelectedPath;
			}
		}
		private void cmdSPCFile_Click(object sender, EventArgs e)
		{
			OpenFileDialog browser = new OpenFileDialog();

			// The dialog starts at the current path only when that names an existing file.
			// Otherwise it opens at its default place.
			if (File.Exists(txtSPCFile.Text))
			{
				browser.InitialDirectory = Path.GetDirectoryName(txtSPCFile.Text);
				browser.FileName = Path.GetFileName(txtSPCFile.Text);
			}

			browser.Title = "Select scenProc configuration file";
			browser.Filter = "scenProc configuration (*.spc)|*.spc";
			if (browser.ShowDialog() == DialogResult.OK)
			{
				txtSPCFile.Text = browser.FileName;
			}
		}
		private void cmdFiles_Click(object sender, EventArgs e)
		{
			OpenFileDialog browser = new OpenFileDialog();
			browser.Title = "Select files to process";
			browser.Filter = "All files (*.*)|*.*";
			browser.Multiselect = true;
			if (browser.ShowDialog() == DialogResult.OK)
			{
				// The selection is replaced only when the dialog is confirmed. It is kept when the
				// mode changes.
				selectedFiles = browser.FileNames;
				lblFiles.Text = selectedFiles.Length + " files selected";
			}
		}

		/// <summary>
		/// Only the inputs of the selected mode are checked. An equal minimum and maximum passes.
		/// </summary>
		private bool ValidateInput()
		{
			// The checks stop at the first failure, so the user sees one message per click.
			if (!File.Exists(txtSPCFile.Text))
			{
				MessageBox.Show("Please select a valid SPC file", "scenProc", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			if (chkLogFiles.Checked && !Directory.Exists(txtLogFileFolder.Text))
			{
				MessageBox.Show("Please select a valid log file folder", "scenProc", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			if (optFiles.Checked)
			{
				// The count covers the last confirmed selection, even one made before switching
				// modes and back.
				if (selectedFiles.Length == 0)
				{
					MessageBox.Show("Please select files to process", "scenProc", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}
			else if (optArea.Checked)
			{
				if (txtMinLat.Value > txtMaxLat.Value)
				{
					MessageBox.Show("Minimum latitude should be smaller than maximum latitude", "scenProc", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
				if (txtMinLon.Value > txtMaxLon.Value)
				{
					MessageBox.Show("Minimum longitude should be smaller than maximum longitude", "scenProc", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}
			else if (optNumber.Checked)
			{
				if (txtMinNum.Value > txtMaxNum.Value)
				{
					MessageBox.Show("Minimum number should be smaller than maximum number", "scenProc", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}
			return true;
		}
		private void cmdGenerate_Click(object sender, EventArgs e)
		{
			if (ValidateInput())
			{
				SaveFileDialog browser = new SaveFileDialog();
				browser.Title = "Save scenProc BAT file";
				browser.Filter = "Batch file (*.bat)|*.bat";
				// Cancelling here writes nothing and leaves the stored settings as they were.
				if (browser.ShowDialog() == DialogResult.OK)
				{
					// Settings are stored only once the user has confirmed a target file.
					SaveSettings();
					// The batch file is overwritten if it exists. It is only open inside this
					// handler, and the WriteBAT methods depend on that.
					batFile = new StreamWriter(browser.FileName);
					// The three options share one group, so one writer runs per click.
					if (optFiles.Checked)
					{
						WriteBATFiles();
					}
					else if (optArea.Checked)
					{
						WriteBATArea();
					}
					else if (optNumber.Checked)
					{
						WriteBATNumber();
					}
					// Close flushes the buffered lines to disk before the message appears.
					batFile.Close();
					MessageBox.Show("Done!", "scenProc", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
		}

		/// <summary>
		/// Returns the part of the line every mode shares, and each caller appends its run
		/// argument. logFileName is used only when logging is on.
		/// </summary>
		private string WriteInitBATLine(string logFileName)
		{
			// Each batch line reruns this same executable on the chosen configuration with /run.
			// The paths are quoted so that spaces in them survive.
			string sBase = String.Format("\"{0}\" \"{1}\" /run", Application.ExecutablePath, txtSPCFile.Text);
			if (chkLogFiles.Checked)
			{
				// One log file per run, placed in the chosen folder and named by the caller.
				string sLogFile = String.Format("{0}\\{1}.log", txtLogFileFolder.Text, logFileName);
				sBase += String.Format(" /log \"{0}\"", sLogFile);
			}
			return sBase;
		}
		private void WriteBATFiles()
		{
			foreach (string file in selectedFiles)
			{
				// The log is named after the input file without its extension. Selected files that
				// share a base name in different folders produce the same log path.
				string sLine = WriteInitBATLine(Path.GetFileNameWithoutExtension(file));
				// The full path goes last and is quoted like the other paths.
				sLine += String.Format(" \"{0}\"", file);
				batFile.WriteLine(sLine);
			}
		}
		private void WriteBATArea()
		{
			double minLat = Convert.ToDouble(txtMinLat.Value);
			double maxLat = Convert.ToDouble(txtMaxLat.Value);
			double minLon = Convert.ToDouble(txtMinLon.Value);
			double maxLon = Convert.ToDouble(txtMaxLon.Value);
			// Tile height in degrees halves with each detail level: 90 / 2^LOD. At LOD 8 this is
			// 90 / 256 = 0.3515625 degrees, and the tile width is 4/3 of that, 0.46875 degrees.
			double tileLatSize = 90 / Math.Pow(2, Convert.ToInt32(cmbTerrainLOD.SelectedItem));
			double tileLonSize = tileLatSize * 4 / 3;

			// Floor on the minimum and Ceiling on the maximum widen the area outward to whole
			// tiles. The loops stop before the maximum index, so the last tile ends exactly at
			// maxTiles * size, which is at or beyond the entered maximum.
			int minTilesLat = Convert.ToInt32(Math.Floor(minLat / tileLatSize));
			int maxTilesLat = Convert.ToInt32(Math.Ceiling(maxLat / tileLatSize));
			int minTilesLon = Convert.ToInt32(Math.Floor(minLon / tileLonSize));
			int maxTilesLon = Convert.ToInt32(Math.Ceiling(maxLon / tileLonSize));
			// If a minimum equals its maximum and lies on a tile edge, Floor and Ceiling agree and
			// the loops write no lines. Equal values inside a tile still give one row or column.
			int count = 0;

			// Latitude is the outer loop, so tiles are numbered row by row from south to north,
			// and west to east within each row.
			for (int lat = minTilesLat; lat < maxTilesLat; lat++)
			{
				for (int lon = minTilesLon; lon < maxTilesLon; lon++)
				{
					// The running count names each tile's log file, so log names follow the loop
					// order rather than the tile coordinates.
					string sLine = WriteInitBATLine(count.ToString());
					// The bounds are written as lonMin;lonMax;latMin;latMax. String.Format uses
					// the current culture's number format for these doubles.
					sLine += String.Format(" {0};{1};{2};{3}", lon * tileLonSize, (lon + 1) * tileLonSize, lat * tileLatSize, (lat + 1) * tileLatSize);
					count++;
					batFile.WriteLine(sLine);
				}
			}
		}
		private void WriteBATNumber()
		{
			// txtMinNum has no custom Maximum, so it keeps NumericUpDown's default range of 0 to
			// 100, while txtMaxNum goes up to 10000. Neither control has decimal places, so the
			// values are whole.
			int minNum = Convert.ToInt32(txtMinNum.Value);
			int maxNum = Convert.ToInt32(txtMaxNum.Value);

			// The range includes both ends. For example, prefix "a", range 3..5 and suffix "b"
			// give runs a3b, a4b and a5b, and each value also names its log file.
			for (int i = minNum; i <= maxNum; i++)
			{
				// Unlike the file paths, this value is appended below without quotes. A prefix or
				// suffix that contains spaces therefore reaches the command line as several words.
				string sOutput = String.Format("{0}{1}{2}", txtPrefix.Text, i, txtSuffix.Text);
				string sLine = WriteInitBATLine(sOutput);
				sLine += " " + sOutput;
				batFile.WriteLine(sLine);
			}
		}

		private void BatchRunGenerator_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The position is saved on every close, while the inputs are saved only by Generate.
			SaveFormPosition();
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components is released only on an explicit Dispose. base.Dispose runs in both cases.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Each Checked value is set before its CheckedChanged handler is attached, so no handler
		/// runs while the controls are built. The first handler calls come later, from user clicks
		/// or FillLastSettings.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(BatchRunGenerator));
			this.label1 = new System.Windows.Forms.Label();
			this.txtSPCFile = new System.Windows.Forms.TextBox();
			this.cmdSPCFile = new System.Windows.Forms.Button();
			this.chkLogFiles = new System.Windows.Forms.CheckBox();
			this.cmdLogFileFolder = new System.Windows.Forms.Button();
			this.txtLogFileFolder = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cmdGenerate = new System.Windows.Forms.Button();
			this.optFiles = new System.Windows.Forms.RadioButton();
			this.optArea = new System.Windows.Forms.RadioButton();
			this.optNumber = new System.Windows.Forms.RadioButton();
			this.cmdFiles = new System.Windows.Forms.Button();
			this.lblFiles = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.cmbTerrainLOD = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.txtMinLat = new System.Windows.Forms.NumericUpDown();
			this.txtMaxLat = new System.Windows.Forms.NumericUpDown();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.txtMaxLon = new System.Windows.Forms.NumericUpDown();
			this.txtMinLon = new System.Windows.Forms.NumericUpDown();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.txtMaxNum = new System.Windows.Forms.NumericUpDown();
			this.txtMinNum = new System.Windows.Forms.NumericUpDown();
			this.label12 = new System.Windows.Forms.Label();
			this.txtPrefix = new System.Windows.Forms.TextBox();
			this.label13 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.txtSuffix = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.txtMinLat)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtMaxLat)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtMaxLon)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtMinLon)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtMaxNum)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtMinNum)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(132, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "scenProc configuration file";
			// 
			// txtSPCFile
			// 
			this.txtSPCFile.Location = new System.Drawing.Point(172, 12);
			this.txtSPCFile.Name = "txtSPCFile";
			this.txtSPCFile.Size = new System.Drawing.Size(384, 20);
			this.txtSPCFile.TabIndex = 1;
			// 
			// cmdSPCFile
			// 
			this.cmdSPCFile.Location = new System.Drawing.Point(562, 10);
			this.cmdSPCFile.Name = "cmdSPCFile";
			this.cmdSPCFile.Size = new System.Drawing.Size(29, 23);
			this.cmdSPCFile.TabIndex = 2;
			this.cmdSPCFile.Text = "...";
			this.cmdSPCFile.UseVisualStyleBackColor = true;
			this.cmdSPCFile.Click += new System.EventHandler(this.cmdSPCFile_Click);
			// 
			// chkLogFiles
			// 
			this.chkLogFiles.AutoSize = true;
			this.chkLogFiles.Checked = true;
			this.chkLogFiles.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkLogFiles.Location = new System.Drawing.Point(15, 45);
			this.chkLogFiles.Name = "chkLogFiles";
			this.chkLogFiles.Size = new System.Drawing.Size(89, 17);
			this.chkLogFiles.TabIndex = 3;
			this.chkLogFiles.Text = "Save log files";
			this.chkLogFiles.UseVisualStyleBackColor = true;
			this.chkLogFiles.CheckedChanged += new System.EventHandler(this.chkLogFiles_CheckedChanged);
			// 
			// cmdLogFileFolder
			// 
			this.cmdLogFileFolder.Location = new System.Drawing.Point(562, 60);
			this.cmdLogFileFolder.Name = "cmdLogFileFolder";
			this.cmdLogFileFolder.Size = new System.Drawing.Size(29, 23);
			this.cmdLogFileFolder.TabIndex = 6;
			this.cmdLogFileFolder.Text = "...";
			this.cmdLogFileFolder.UseVisualStyleBackColor = true;
			this.cmdLogFileFolder.Click += new System.EventHandler(this.cmdLogFileFolder_Click);
			// 
			// txtLogFileFolder
			// 
			this.txtLogFileFolder.Location = new System.Drawing.Point(172, 62);
			this.txtLogFileFolder.Name = "txtLogFileFolder";
			this.txtLogFileFolder.Size = new System.Drawing.Size(384, 20);
			this.txtLogFileFolder.TabIndex = 5;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 65);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(70, 13);
			this.label2.TabIndex = 4;
			this.label2.Text = "Log file folder";
			// 
			// cmdGenerate
			// 
			this.cmdGenerate.Location = new System.Drawing.Point(516, 394);
			this.cmdGenerate.Name = "cmdGenerate";
			this.cmdGenerate.Size = new System.Drawing.Size(75, 23);
			this.cmdGenerate.TabIndex = 7;
			this.cmdGenerate.Text = "Generate...";
			this.cmdGenerate.UseVisualStyleBackColor = true;
			this.cmdGenerate.Click += new System.EventHandler(this.cmdGenerate_Click);
			// 
			// optFiles
			// 
			this.optFiles.AutoSize = true;
			this.optFiles.Checked = true;
			this.optFiles.Location = new System.Drawing.Point(15, 103);
			this.optFiles.Name = "optFiles";
			this.optFiles.Size = new System.Drawing.Size(125, 17);
			this.optFiles.TabIndex = 8;
			this.optFiles.TabStop = true;
			this.optFiles.Text = "Process different files";
			this.optFiles.UseVisualStyleBackColor = true;
			this.optFiles.CheckedChanged += new System.EventHandler(this.optFiles_CheckedChanged);
			// 
			// optArea
			// 
			this.optArea.AutoSize = true;
			this.optArea.Location = new System.Drawing.Point(15, 166);
			this.optArea.Name = "optArea";
			this.optArea.Size = new System.Drawing.Size(151, 17);
			this.optArea.TabIndex = 9;
			this.optArea.Text = "Process geographical area";
			this.optArea.UseVisualStyleBackColor = true;
			this.optArea.CheckedChanged += new System.EventHandler(this.optArea_CheckedChanged);
			// 
			// optNumber
			// 
			this.optNumber.AutoSize = true;
			this.optNumber.Location = new System.Drawing.Point(15, 276);
			this.optNumber.Name = "optNumber";
			this.optNumber.Size = new System.Drawing.Size(180, 17);
			this.optNumber.TabIndex = 10;
			this.optNumber.Text = "Process using increasing number";
			this.optNumber.UseVisualStyleBackColor = true;
			this.optNumber.CheckedChanged += new System.EventHandler(this.optNumber_CheckedChanged);
			// 
			// cmdFiles
			// 
			this.cmdFiles.Location = new System.Drawing.Point(33, 126);
			this.cmdFiles.Name = "cmdFiles";
			this.cmdFiles.Size = new System.Drawing.Size(111, 23);
			this.cmdFiles.TabIndex = 11;
			this.cmdFiles.Text = "Select files";
			this.cmdFiles.UseVisualStyleBackColor = true;
			this.cmdFiles.Click += new System.EventHandler(this.cmdFiles_Click);
			// 
			// lblFiles
			// 
			this.lblFiles.AutoSize = true;
			this.lblFiles.Location = new System.Drawing.Point(169, 131);
			this.lblFiles.Name = "lblFiles";
			this.lblFiles.Size = new System.Drawing.Size(77, 13);
			this.lblFiles.TabIndex = 12;
			this.lblFiles.Text = "0 files selected";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(30, 193);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(65, 13);
			this.label3.TabIndex = 13;
			this.label3.Text = "Terrain LOD";
			// 
			// cmbTerrainLOD
			// 
			this.cmbTerrainLOD.Enabled = false;
			this.cmbTerrainLOD.FormattingEnabled = true;
			this.cmbTerrainLOD.Location = new System.Drawing.Point(142, 190);
			this.cmbTerrainLOD.Name = "cmbTerrainLOD";
			this.cmbTerrainLOD.Size = new System.Drawing.Size(57, 21);
			this.cmbTerrainLOD.TabIndex = 14;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(30, 219);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(45, 13);
			this.label4.TabIndex = 15;
			this.label4.Text = "Latitude";
			// 
			// txtMinLat
			// 
			this.txtMinLat.DecimalPlaces = 10;
			this.txtMinLat.Enabled = false;
			this.txtMinLat.Location = new System.Drawing.Point(142, 217);
			this.txtMinLat.Maximum = new decimal(new int[] {
            90,
            0,
            0,
            0});
			this.txtMinLat.Minimum = new decimal(new int[] {
            90,
            0,
            0,
            -2147483648});
			this.txtMinLat.Name = "txtMinLat";
			this.txtMinLat.Size = new System.Drawing.Size(120, 20);
			this.txtMinLat.TabIndex = 16;
			this.txtMinLat.Value = new decimal(new int[] {
            51,
            0,
            0,
            0});
			// 
			// txtMaxLat
			// 
			this.txtMaxLat.DecimalPlaces = 10;
			this.txtMaxLat.Enabled = false;
			this.txtMaxLat.Location = new System.Drawing.Point(318, 217);
			this.txtMaxLat.Maximum = new decimal(new int[] {
            90,
            0,
            0,
            0});
			this.txtMaxLat.Minimum = new decimal(new int[] {
            90,
            0,
            0,
            -2147483648});
			this.txtMaxLat.Name = "txtMaxLat";
			this.txtMaxLat.Size = new System.Drawing.Size(120, 20);
			this.txtMaxLat.TabIndex = 17;
			this.txtMaxLat.Value = new decimal(new int[] {
            90,
            0,
            0,
            -2147483648});
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(286, 219);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(26, 13);
			this.label5.TabIndex = 18;
			this.label5.Text = "max";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(113, 219);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(23, 13);
			this.label6.TabIndex = 19;
			this.label6.Text = "min";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(113, 245);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(23, 13);
			this.label7.TabIndex = 24;
			this.label7.Text = "min";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(286, 245);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(26, 13);
			this.label8.TabIndex = 23;
			this.label8.Text = "max";
			// 
			// txtMaxLon
			// 
			this.txtMaxLon.DecimalPlaces = 10;
			this.txtMaxLon.Enabled = false;
			this.txtMaxLon.Location = new System.Drawing.Point(318, 243);
			this.txtMaxLon.Maximum = new decimal(new int[] {
            180,
            0,
            0,
            0});
			this.txtMaxLon.Minimum = new decimal(new int[] {
            180,
            0,
            0,
            -2147483648});
			this.txtMaxLon.Name = "txtMaxLon";
			this.txtMaxLon.Size = new System.Drawing.Size(120, 20);
			this.txtMaxLon.TabIndex = 22;
			this.txtMaxLon.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
			// 
			// txtMinLon
			// 
			this.txtMinLon.DecimalPlaces = 10;
			this.txtMinLon.Enabled = false;
			this.txtMinLon.Location = new System.Drawing.Point(142, 243);
			this.txtMinLon.Maximum = new decimal(new int[] {
            180,
            0,
            0,
            0});
			this.txtMinLon.Minimum = new decimal(new int[] {
            180,
            0,
            0,
            -2147483648});
			this.txtMinLon.Name = "txtMinLon";
			this.txtMinLon.Size = new System.Drawing.Size(120, 20);
			this.txtMinLon.TabIndex = 21;
			this.txtMinLon.Value = new decimal(new int[] {
            45,
            0,
            0,
            65536});
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(30, 245);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(54, 13);
			this.label9.TabIndex = 20;
			this.label9.Text = "Longitude";
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(113, 300);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(23, 13);
			this.label10.TabIndex = 29;
			this.label10.Text = "min";
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(236, 300);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(26, 13);
			this.label11.TabIndex = 28;
			this.label11.Text = "max";
			// 
			// txtMaxNum
			// 
			this.txtMaxNum.Enabled = false;
			this.txtMaxNum.Location = new System.Drawing.Point(268, 298);
			this.txtMaxNum.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.txtMaxNum.Name = "txtMaxNum";
			this.txtMaxNum.Size = new System.Drawing.Size(57, 20);
			this.txtMaxNum.TabIndex = 27;
			this.txtMaxNum.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
			// 
			// txtMinNum
			// 
			this.txtMinNum.Enabled = false;
			this.txtMinNum.Location = new System.Drawing.Point(142, 298);
			this.txtMinNum.Name = "txtMinNum";
			this.txtMinNum.Size = new System.Drawing.Size(57, 20);
			this.txtMinNum.TabIndex = 26;
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(30, 300);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(44, 13);
			this.label12.TabIndex = 25;
			this.label12.Text = "Number";
			// 
			// txtPrefix
			// 
			this.txtPrefix.Enabled = false;
			this.txtPrefix.Location = new System.Drawing.Point(116, 324);
			this.txtPrefix.Name = "txtPrefix";
			this.txtPrefix.Size = new System.Drawing.Size(209, 20);
			this.txtPrefix.TabIndex = 30;
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(30, 327);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(33, 13);
			this.label13.TabIndex = 31;
			this.label13.Text = "Prefix";
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(30, 353);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(33, 13);
			this.label14.TabIndex = 33;
			this.label14.Text = "Suffix";
			// 
			// txtSuffix
			// 
			this.txtSuffix.Enabled = false;
			this.txtSuffix.Location = new System.Drawing.Point(116, 350);
			this.txtSuffix.Name = "txtSuffix";
			this.txtSuffix.Size = new System.Drawing.Size(209, 20);
			this.txtSuffix.TabIndex = 32;
			// 
			// BatchRunGenerator
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(603, 429);
			this.Controls.Add(this.label14);
			this.Controls.Add(this.txtSuffix);
			this.Controls.Add(this.label13);
			this.Controls.Add(this.txtPrefix);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.txtMaxNum);
			this.Controls.Add(this.txtMinNum);
			this.Controls.Add(this.label12);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.txtMaxLon);
			this.Controls.Add(this.txtMinLon);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.txtMaxLat);
			this.Controls.Add(this.txtMinLat);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.cmbTerrainLOD);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.lblFiles);
			this.Controls.Add(this.cmdFiles);
			this.Controls.Add(this.optNumber);
			this.Controls.Add(this.optArea);
			this.Controls.Add(this.optFiles);
			this.Controls.Add(this.cmdGenerate);
			this.Controls.Add(this.cmdLogFileFolder);
			this.Controls.Add(this.txtLogFileFolder);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.chkLogFiles);
			this.Controls.Add(this.cmdSPCFile);
			this.Controls.Add(this.txtSPCFile);
			this.Controls.Add(this.label1);
			this.Icon = ((System.Drawing.Icon)(componentResourceManager.GetObject("$this.Icon")));
			this.Name = "BatchRunGenerator";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Batch Run Generator";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BatchRunGenerator_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.txtMinLat)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtMaxLat)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtMaxLon)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtMinLon)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtMaxNum)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtMinNum)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#endregion
	}
}
