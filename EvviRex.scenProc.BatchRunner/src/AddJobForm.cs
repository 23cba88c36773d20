/*
 * The form gathers a scenProc script path plus one variable source, then turns them into Job
 * objects in the public Jobs list. The three CheckedChanged handlers enable only the chosen
 * source's controls. On Add, cmdAdd_Click runs ValidateInput first and then one of three builders.
 * Files mode and number mode make one job per value. Area mode hands the bounds, LOD and check-box
 * flags to JobGenerator. _selectedFiles keeps the last accepted file selection between picker
 * openings until Add reads it.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
namespace EvviRex.scenProc.BatchRunner
{
	/// <summary>
	/// Collects one or more jobs that all run the same .spc script, each with a single variable
	/// taken from files, area tiles or a number range.
	/// </summary>
	public class AddJobForm : Form
	{
		/// <summary>
		/// Set to an empty array in the constructor, so ValidateInput's Length check and
		/// AddFilesJob's loop never see null before the user picks files.
		/// </summary>
		private string[] _selectedFiles;

		private IContainer components;

		private GroupBox groupBox1;

		private RadioButton optFullPath;

		private RadioButton optFilename;

		private RadioButton optFilenameWithoutExtension;

		private Label label1;

		private TextBox txtSPCFile;

		private Button cmdSPCFile;

		private Button cmdAdd;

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

		private CheckBox chkTileName;

		private CheckBox chkExcludeWater;

		/// <summary>
		/// Hidden from designer serialization because the list is built at runtime.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public List<Job> Jobs { get; set; }

		public AddJobForm()
		{
			// Must run first: FillLodCombo and SetNumericMinMax touch controls that only exist
			// once this has created them. SetNumericMinMax must also follow it so the designer's
			// 90/180 ranges are overwritten rather than reapplied.
			InitializeComponent();
			FillLodCombo();
			SetNumericMinMax();
			_selectedFiles = Array.Empty<string>();
			// Starts empty for each form instance, and only cmdAdd_Click adds to it.
			Jobs = new List<Job>();
		}

		/// <summary>
		/// The designer leaves each coordinate box with Minimum, Maximum and Value all at +90 or
		/// +180, so this widens the ranges at runtime. Minimum must be set before Value, because
		/// NumericUpDown throws when Value falls outside its current range.
		/// </summary>
		private void SetNumericMinMax()
		{
			txtMinLat.Minimum = new decimal(-90);
			txtMinLat.Maximum = new decimal(90);
			txtMinLat.Value = new decimal(-90);
			txtMaxLat.Minimum = new decimal(-90);
			txtMaxLat.Maximum = new decimal(90);
			txtMaxLat.Value = new decimal(90);
			txtMinLon.Minimum = new decimal(-180);
			txtMinLon.Maximum = new decimal(180);
			txtMinLon.Value = new decimal(-180);
			txtMaxLon.Minimum = new decimal(-180);
			txtMaxLon.Maximum = new decimal(180);
			txtMaxLon.Value = new decimal(180);
		}

		/// <summary>
		/// The list holds LOD 3 to 13, and index 5 preselects LOD 8.
		/// </summary>
		private void FillLodCombo()
		{
			for (int i = 3; i < 14; i++)
			{
				cmbTerrainLOD.Items.Add(i);
			}
			cmbTerrainLOD.SelectedIndex = 5;
		}

		/// <summary>
		/// Each radio handler fires both when its button gains the check and when it loses it, so
		/// copying Checked into Enabled keeps only the active mode's inputs usable.
		/// </summary>
		private void optNumber_CheckedChanged(object sender, EventArgs e)
		{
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
			chkTileName.Enabled = true;
			chkExcludeWater.Enabled = true;
		}

		private void optFiles_CheckedChanged(object sender, EventArgs e)
		{
			// These controls start enabled because optFiles is checked in the designer, while the
			// area and number inputs start disabled there.
			cmdFiles.Enabled = optFiles.Checked;
			optFullPath.Enabled = optFiles.Checked;
			optFilename.Enabled = optFiles.Checked;
			optFilenameWithoutExtension.Enabled = optFiles.Checked;
		}

		private void cmdSPCFile_Click(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			// Reopens the picker at the current script when that path exists; otherwise the dialog
			// uses its default folder.
			if (File.Exists(txtSPCFile.Text))
			{
				openFileDialog.InitialDirectory = Path.GetDirectoryName(txtSPCFile.Text);
				openFileDialog.FileName = Path.GetFileName(txtSPCFile.Text);
			}
			openFileDialog.Title = "Select scenProc configuration file";
			openFileDialog.Filter = "scenProc configuration (*.spc)|*.spc";
			// Cancelling leaves the text box, and so the script path, unchanged.
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				txtSPCFile.Text = openFileDialog.FileName;
			}
		}

		private void cmdFiles_Click(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Title = "Select files to process";
			openFileDialog.Filter = "All files (*.*)|*.*";
			openFileDialog.Multiselect = true;
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				// Cancelling the picker keeps the earlier selection, and the label stays in step
				// with it.
				_selectedFiles = openFileDialog.FileNames;
				lblFiles.Text = _selectedFiles.Length.ToString() + " files selected";
			}
		}

		private bool ValidateInput()
		{
			// This check applies to every mode, so no job of any kind is built without an existing
			// script file; empty text fails File.Exists.
			if (!File.Exists(txtSPCFile.Text))
			{
				MessageBox.Show("Please select a valid SPC file", "scenProc", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
			if (optFiles.Checked)
			{
				// Only the selected mode's inputs are checked; values left in the other modes'
				// controls are ignored.
				if (_selectedFiles.Length == 0)
				{
					MessageBox.Show("Please select files to process", "scenProc", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return false;
				}
			}
			else if (optArea.Checked)
			{
				// Equal bounds are accepted, so a zero-size area still reaches the generator.
				if (txtMinLat.Value > txtMaxLat.Value)
				{
					MessageBox.Show("Minimum latitude should be smaller than maximum latitude", "scenProc", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return false;
				}
				if (txtMinLon.Value > txtMaxLon.Value)
				{
					MessageBox.Show("Minimum longitude should be smaller than maximum longitude", "scenProc", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return false;
				}
			}
			else if (optNumber.Checked && txtMinNum.Value > txtMaxNum.Value)
			{
				MessageBox.Show("Minimum number should be smaller than maximum number", "scenProc", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Jobs are only appended when validation passes, and the dialog closes with OK either way
		/// an option is chosen. Callers should read Jobs only after an OK result.
		/// </summary>
		private void cmdAdd_Click(object sender, EventArgs e)
		{
			// On failure a message box has already been shown, the form stays open and Jobs is
			// untouched, so the user can correct input and press Add again.
			if (ValidateInput())
			{
				if (optFiles.Checked)
				{
					AddFilesJob();
				}
				else if (optArea.Checked)
				{
					AddAreaJob();
				}
				else if (optNumber.Checked)
				{
					AddNumberJob();
				}
				base.DialogResult = DialogResult.OK;
				Close();
			}
		}

		/// <summary>
		/// Makes one job per selected file, in selection order. Under the Filename options, files
		/// with the same name in different folders produce jobs with identical variables.
		/// </summary>
		private void AddFilesJob()
		{
			foreach (string file in _selectedFiles)
			{
				// The full path is kept when neither name option is checked, which is the designer
				// default (optFullPath).
				string variable = file;
				if (optFilename.Checked)
				{
					variable = Path.GetFileName(file);
				}
				else if (optFilenameWithoutExtension.Checked)
				{
					variable = Path.GetFileNameWithoutExtension(file);
				}
				Job job = new Job
				{
					Script = txtSPCFile.Text
				};
				// Each job built here carries exactly one user variable.
				job.UserVariables.Add(variable);
				Jobs.Add(job);
			}
		}

		private void AddAreaJob()
		{
			// The coordinate boxes hold up to 10 decimal places, and converting them to double may
			// round them slightly.
			double lat_begin = Convert.ToDouble(txtMinLat.Value);
			double lat_end = Convert.ToDouble(txtMaxLat.Value);
			double lon_begin = Convert.ToDouble(txtMinLon.Value);
			double lon_end = Convert.ToDouble(txtMaxLon.Value);
			// The item is the boxed int that FillLodCombo added, so it converts back directly.
			int lod = Convert.ToInt32(cmbTerrainLOD.SelectedItem);
			JobGenerator jobGenerator = new JobGenerator(txtSPCFile.Text, lod, UserVariableType.LODBoundingBox, CheckTileNameVar(lod));
			// Arguments go in the order min lat, min lon, max lat, max lon, which interleaves the
			// locals rather than following their declaration order.
			List<Job> range = jobGenerator.GenerateAreaJobs(lat_begin, lon_begin, lat_end, lon_end, chkExcludeWater.Checked);
			Jobs.AddRange(range);
		}

		/// <summary>
		/// Encodes the tile-name variable as 100 plus the LOD, so LOD 8 gives 108. When the box is
		/// unchecked the result is None and no tile name is requested.
		/// </summary>
		private UserVariableType CheckTileNameVar(int lod)
		{
			if (chkTileName.Checked)
			{
				return (UserVariableType)(100 + lod);
			}
			return UserVariableType.None;
		}

		/// <summary>
		/// The range is inclusive at both ends. With the default min 0 and max 10 this makes 11
		/// jobs, and prefix "a_" with suffix ".txt" gives "a_0.txt" through "a_10.txt".
		/// ValidateInput has already ensured that min is not above max.
		/// </summary>
		private void AddNumberJob()
		{
			// Neither number box has decimal places, so these values are whole. The min box keeps
			// the default 0 to 100 range, while max reaches 10000, so min 0 and max 10000 yields
			// 10001 jobs.
			int min = Convert.ToInt32(txtMinNum.Value);
			int max = Convert.ToInt32(txtMaxNum.Value);
			for (int i = min; i <= max; i++)
			{
				// With empty prefix and suffix the variables are the bare numbers, for example "0"
				// through "10".
				string variable = $"{txtPrefix.Text}{i}{txtSuffix.Text}";
				Job job = new Job
				{
					Script = txtSPCFile.Text
				};
				job.UserVariables.Add(variable);
				Jobs.Add(job);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// InitializeComponent never assigns components, so it can stay null and the null check
			// avoids calling Dispose on it.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the controls, wires the Click and CheckedChanged handlers, and sets the starting
		/// state: optFiles and optFullPath are checked, the area and number inputs are disabled,
		/// both area check boxes are checked, and the number range is 0 to 10. Each NumericUpDown
		/// is wrapped in BeginInit/EndInit so its Minimum, Maximum and Value are applied together,
		/// which lets the coordinate boxes take the degenerate 90 or 180 range that
		/// SetNumericMinMax later widens.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(AddJobForm));
			label1 = new Label();
			txtSPCFile = new TextBox();
			cmdSPCFile = new Button();
			cmdAdd = new Button();
			optFiles = new RadioButton();
			optArea = new RadioButton();
			optNumber = new RadioButton();
			cmdFiles = new Button();
			lblFiles = new Label();
			label3 = new Label();
			cmbTerrainLOD = new ComboBox();
			label4 = new Label();
			txtMinLat = new NumericUpDown();
			txtMaxLat = new NumericUpDown();
			label5 = new Label();
			label6 = new Label();
			label7 = new Label();
			label8 = new Label();
			txtMaxLon = new NumericUpDown();
			txtMinLon = new NumericUpDown();
			label9 = new Label();
			label10 = new Label();
			label11 = new Label();
			txtMaxNum = new NumericUpDown();
			txtMinNum = new NumericUpDown();
			label12 = new Label();
			txtPrefix = new TextBox();
			label13 = new Label();
			label14 = new Label();
			txtSuffix = new TextBox();
			chkTileName = new CheckBox();
			chkExcludeWater = new CheckBox();
			groupBox1 = new GroupBox();
			optFilenameWithoutExtension = new RadioButton();
			optFilename = new RadioButton();
			optFullPath = new RadioButton();
			((ISupportInitialize)txtMinLat).BeginInit();
			((ISupportInitialize)txtMaxLat).BeginInit();
			((ISupportInitialize)txtMaxLon).BeginInit();
			((ISupportInitialize)txtMinLon).BeginInit();
			((ISupportInitialize)txtMaxNum).BeginInit();
			((ISupportInitialize)txtMinNum).BeginInit();
			groupBox1.SuspendLayout();
			SuspendLayout();
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(18, 23);
			label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(195, 20);
			label1.TabIndex = 0;
			label1.Text = "scenProc configuration file";
			txtSPCFile.Location = new System.Drawing.Point(258, 19);
			txtSPCFile.Margin = new System.Windows.Forms.Padding(4);
			txtSPCFile.Name = "txtSPCFile";
			txtSPCFile.Size = new System.Drawing.Size(574, 26);
			txtSPCFile.TabIndex = 1;
			cmdSPCFile.Location = new System.Drawing.Point(843, 16);
			cmdSPCFile.Margin = new System.Windows.Forms.Padding(4);
			cmdSPCFile.Name = "cmdSPCFile";
			cmdSPCFile.Size = new System.Drawing.Size(44, 36);
			cmdSPCFile.TabIndex = 2;
			cmdSPCFile.Text = "...";
			cmdSPCFile.UseVisualStyleBackColor = true;
			cmdSPCFile.Click += cmdSPCFile_Click;
			cmdAdd.Location = new System.Drawing.Point(769, 517);
			cmdAdd.Margin = new System.Windows.Forms.Padding(4);
			cmdAdd.Name = "cmdAdd";
			cmdAdd.Size = new System.Drawing.Size(112, 36);
			cmdAdd.TabIndex = 7;
			cmdAdd.Text = "Add";
			cmdAdd.UseVisualStyleBackColor = true;
			cmdAdd.Click += cmdAdd_Click;
			optFiles.AutoSize = true;
			optFiles.Checked = true;
			optFiles.Location = new System.Drawing.Point(18, 69);
			optFiles.Margin = new System.Windows.Forms.Padding(4);
			optFiles.Name = "optFiles";
			optFiles.Size = new System.Drawing.Size(186, 24);
			optFiles.TabIndex = 8;
			optFiles.TabStop = true;
			optFiles.Text = "Process different files";
			optFiles.UseVisualStyleBackColor = true;
			optFiles.CheckedChanged += optFiles_CheckedChanged;
			optArea.AutoSize = true;
			optArea.Location = new System.Drawing.Point(18, 167);
			optArea.Margin = new System.Windows.Forms.Padding(4);
			optArea.Name = "optArea";
			optArea.Size = new System.Drawing.Size(222, 24);
			optArea.TabIndex = 9;
			optArea.Text = "Process geographical area";
			optArea.UseVisualStyleBackColor = true;
			optArea.CheckedChanged += optArea_CheckedChanged;
			optNumber.AutoSize = true;
			optNumber.Location = new System.Drawing.Point(18, 336);
			optNumber.Margin = new System.Windows.Forms.Padding(4);
			optNumber.Name = "optNumber";
			optNumber.Size = new System.Drawing.Size(267, 24);
			optNumber.TabIndex = 10;
			optNumber.Text = "Process using increasing number";
			optNumber.UseVisualStyleBackColor = true;
			optNumber.CheckedChanged += optNumber_CheckedChanged;
			cmdFiles.Location = new System.Drawing.Point(45, 104);
			cmdFiles.Margin = new System.Windows.Forms.Padding(4);
			cmdFiles.Name = "cmdFiles";
			cmdFiles.Size = new System.Drawing.Size(166, 36);
			cmdFiles.TabIndex = 11;
			cmdFiles.Text = "Select files";
			cmdFiles.UseVisualStyleBackColor = true;
			cmdFiles.Click += cmdFiles_Click;
			lblFiles.AutoSize = true;
			lblFiles.Location = new System.Drawing.Point(249, 112);
			lblFiles.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lblFiles.Name = "lblFiles";
			lblFiles.Size = new System.Drawing.Size(114, 20);
			lblFiles.TabIndex = 12;
			lblFiles.Text = "0 files selected";
			label3.AutoSize = true;
			label3.Location = new System.Drawing.Point(40, 208);
			label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(95, 20);
			label3.TabIndex = 13;
			label3.Text = "Terrain LOD";
			cmbTerrainLOD.Enabled = false;
			cmbTerrainLOD.FormattingEnabled = true;
			cmbTerrainLOD.Location = new System.Drawing.Point(208, 203);
			cmbTerrainLOD.Margin = new System.Windows.Forms.Padding(4);
			cmbTerrainLOD.Name = "cmbTerrainLOD";
			cmbTerrainLOD.Size = new System.Drawing.Size(84, 28);
			cmbTerrainLOD.TabIndex = 14;
			label4.AutoSize = true;
			label4.Location = new System.Drawing.Point(40, 248);
			label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(67, 20);
			label4.TabIndex = 15;
			label4.Text = "Latitude";
			txtMinLat.DecimalPlaces = 10;
			txtMinLat.Enabled = false;
			txtMinLat.Location = new System.Drawing.Point(208, 244);
			txtMinLat.Margin = new System.Windows.Forms.Padding(4);
			txtMinLat.Maximum = new decimal(new int[4] { 90, 0, 0, 0 });
			txtMinLat.Minimum = new decimal(new int[4] { 90, 0, 0, 0 });
			txtMinLat.Name = "txtMinLat";
			txtMinLat.Size = new System.Drawing.Size(180, 26);
			txtMinLat.TabIndex = 16;
			txtMinLat.Value = new decimal(new int[4] { 90, 0, 0, 0 });
			txtMaxLat.DecimalPlaces = 10;
			txtMaxLat.Enabled = false;
			txtMaxLat.Location = new System.Drawing.Point(472, 244);
			txtMaxLat.Margin = new System.Windows.Forms.Padding(4);
			txtMaxLat.Maximum = new decimal(new int[4] { 90, 0, 0, 0 });
			txtMaxLat.Minimum = new decimal(new int[4] { 90, 0, 0, 0 });
			txtMaxLat.Name = "txtMaxLat";
			txtMaxLat.Size = new System.Drawing.Size(180, 26);
			txtMaxLat.TabIndex = 17;
			txtMaxLat.Value = new decimal(new int[4] { 90, 0, 0, 0 });
			label5.AutoSize = true;
			label5.Location = new System.Drawing.Point(424, 248);
			label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(38, 20);
			label5.TabIndex = 18;
			label5.Text = "max";
			label6.AutoSize = true;
			label6.Location = new System.Drawing.Point(165, 248);
			label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label6.Name = "label6";
			label6.Size = new System.Drawing.Size(34, 20);
			label6.TabIndex = 19;
			label6.Text = "min";
			label7.AutoSize = true;
			label7.Location = new System.Drawing.Point(165, 288);
			label7.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label7.Name = "label7";
			label7.Size = new System.Drawing.Size(34, 20);
			label7.TabIndex = 24;
			label7.Text = "min";
			label8.AutoSize = true;
			label8.Location = new System.Drawing.Point(424, 288);
			label8.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label8.Name = "label8";
			label8.Size = new System.Drawing.Size(38, 20);
			label8.TabIndex = 23;
			label8.Text = "max";
			txtMaxLon.DecimalPlaces = 10;
			txtMaxLon.Enabled = false;
			txtMaxLon.Location = new System.Drawing.Point(472, 284);
			txtMaxLon.Margin = new System.Windows.Forms.Padding(4);
			txtMaxLon.Maximum = new decimal(new int[4] { 180, 0, 0, 0 });
			txtMaxLon.Minimum = new decimal(new int[4] { 180, 0, 0, 0 });
			txtMaxLon.Name = "txtMaxLon";
			txtMaxLon.Size = new System.Drawing.Size(180, 26);
			txtMaxLon.TabIndex = 22;
			txtMaxLon.Value = new decimal(new int[4] { 180, 0, 0, 0 });
			txtMinLon.DecimalPlaces = 10;
			txtMinLon.Enabled = false;
			txtMinLon.Location = new System.Drawing.Point(208, 284);
			txtMinLon.Margin = new System.Windows.Forms.Padding(4);
			txtMinLon.Maximum = new decimal(new int[4] { 180, 0, 0, 0 });
			txtMinLon.Minimum = new decimal(new int[4] { 180, 0, 0, 0 });
			txtMinLon.Name = "txtMinLon";
			txtMinLon.Size = new System.Drawing.Size(180, 26);
			txtMinLon.TabIndex = 21;
			txtMinLon.Value = new decimal(new int[4] { 180, 0, 0, 0 });
			label9.AutoSize = true;
			label9.Location = new System.Drawing.Point(40, 288);
			label9.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label9.Name = "label9";
			label9.Size = new System.Drawing.Size(80, 20);
			label9.TabIndex = 20;
			label9.Text = "Longitude";
			label10.AutoSize = true;
			label10.Location = new System.Drawing.Point(165, 372);
			label10.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label10.Name = "label10";
			label10.Size = new System.Drawing.Size(34, 20);
			label10.TabIndex = 29;
			label10.Text = "min";
			label11.AutoSize = true;
			label11.Location = new System.Drawing.Point(350, 372);
			label11.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label11.Name = "label11";
			label11.Size = new System.Drawing.Size(38, 20);
			label11.TabIndex = 28;
			label11.Text = "max";
			txtMaxNum.Enabled = false;
			txtMaxNum.Location = new System.Drawing.Point(397, 369);
			txtMaxNum.Margin = new System.Windows.Forms.Padding(4);
			txtMaxNum.Maximum = new decimal(new int[4] { 10000, 0, 0, 0 });
			txtMaxNum.Name = "txtMaxNum";
			txtMaxNum.Size = new System.Drawing.Size(85, 26);
			txtMaxNum.TabIndex = 27;
			txtMaxNum.Value = new decimal(new int[4] { 10, 0, 0, 0 });
			txtMinNum.Enabled = false;
			txtMinNum.Location = new System.Drawing.Point(208, 369);
			txtMinNum.Margin = new System.Windows.Forms.Padding(4);
			txtMinNum.Name = "txtMinNum";
			txtMinNum.Size = new System.Drawing.Size(85, 26);
			txtMinNum.TabIndex = 26;
			label12.AutoSize = true;
			label12.Location = new System.Drawing.Point(40, 372);
			label12.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label12.Name = "label12";
			label12.Size = new System.Drawing.Size(65, 20);
			label12.TabIndex = 25;
			label12.Text = "Number";
			txtPrefix.Enabled = false;
			txtPrefix.Location = new System.Drawing.Point(170, 409);
			txtPrefix.Margin = new System.Windows.Forms.Padding(4);
			txtPrefix.Name = "txtPrefix";
			txtPrefix.Size = new System.Drawing.Size(311, 26);
			txtPrefix.TabIndex = 30;
			label13.AutoSize = true;
			label13.Location = new System.Drawing.Point(40, 413);
			label13.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label13.Name = "label13";
			label13.Size = new System.Drawing.Size(48, 20);
			label13.TabIndex = 31;
			label13.Text = "Prefix";
			label14.AutoSize = true;
			label14.Location = new System.Drawing.Point(40, 453);
			label14.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label14.Name = "label14";
			label14.Size = new System.Drawing.Size(49, 20);
			label14.TabIndex = 33;
			label14.Text = "Suffix";
			txtSuffix.Enabled = false;
			txtSuffix.Location = new System.Drawing.Point(170, 449);
			txtSuffix.Margin = new System.Windows.Forms.Padding(4);
			txtSuffix.Name = "txtSuffix";
			txtSuffix.Size = new System.Drawing.Size(311, 26);
			txtSuffix.TabIndex = 32;
			chkTileName.Checked = true;
			chkTileName.CheckState = CheckState.Checked;
			chkTileName.Enabled = false;
			chkTileName.Location = new System.Drawing.Point(333, 200);
			chkTileName.Margin = new System.Windows.Forms.Padding(4);
			chkTileName.Name = "chkTileName";
			chkTileName.Size = new System.Drawing.Size(186, 37);
			chkTileName.TabIndex = 34;
			chkTileName.Text = "Add LOD tile name";
			chkTileName.UseVisualStyleBackColor = true;
			chkExcludeWater.Checked = true;
			chkExcludeWater.CheckState = CheckState.Checked;
			chkExcludeWater.Enabled = false;
			chkExcludeWater.Location = new System.Drawing.Point(527, 199);
			chkExcludeWater.Margin = new System.Windows.Forms.Padding(4);
			chkExcludeWater.Name = "chkExcludeWater";
			chkExcludeWater.Size = new System.Drawing.Size(177, 37);
			chkExcludeWater.TabIndex = 35;
			chkExcludeWater.Text = "Exclude water tiles";
			chkExcludeWater.UseVisualStyleBackColor = true;
			groupBox1.Controls.Add(optFilenameWithoutExtension);
			groupBox1.Controls.Add(optFilename);
			groupBox1.Controls.Add(optFullPath);
			groupBox1.Location = new System.Drawing.Point(370, 91);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new System.Drawing.Size(513, 62);
			groupBox1.TabIndex = 39;
			groupBox1.TabStop = false;
			optFilenameWithoutExtension.Location = new System.Drawing.Point(260, 19);
			optFilenameWithoutExtension.Name = "optFilenameWithoutExtension";
			optFilenameWithoutExtension.Size = new System.Drawing.Size(232, 24);
			optFilenameWithoutExtension.TabIndex = 41;
			optFilenameWithoutExtension.Text = "Filename without extension";
			optFilenameWithoutExtension.UseVisualStyleBackColor = true;
			optFilename.Location = new System.Drawing.Point(150, 19);
			optFilename.Name = "optFilename";
			optFilename.Size = new System.Drawing.Size(104, 24);
			optFilename.TabIndex = 40;
			optFilename.Text = "Filename";
			optFilename.UseVisualStyleBackColor = true;
			optFullPath.Checked = true;
			optFullPath.Location = new System.Drawing.Point(20, 19);
			optFullPath.Name = "optFullPath";
			optFullPath.Size = new System.Drawing.Size(122, 24);
			optFullPath.TabIndex = 39;
			optFullPath.TabStop = true;
			optFullPath.Text = "Full path";
			optFullPath.UseVisualStyleBackColor = true;
			base.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			base.AutoScaleMode = AutoScaleMode.Dpi;
			base.ClientSize = new System.Drawing.Size(904, 573);
			base.Controls.Add(groupBox1);
			base.Controls.Add(chkExcludeWater);
			base.Controls.Add(chkTileName);
			base.Controls.Add(label14);
			base.Controls.Add(txtSuffix);
			base.Controls.Add(label13);
			base.Controls.Add(txtPrefix);
			base.Controls.Add(label10);
			base.Controls.Add(label11);
			base.Controls.Add(txtMaxNum);
			base.Controls.Add(txtMinNum);
			base.Controls.Add(label12);
			base.Controls.Add(label7);
			base.Controls.Add(label8);
			base.Controls.Add(txtMaxLon);
			base.Controls.Add(txtMinLon);
			base.Controls.Add(label9);
			base.Controls.Add(label6);
			base.Controls.Add(label5);
			base.Controls.Add(txtMaxLat);
			base.Controls.Add(txtMinLat);
			base.Controls.Add(label4);
			base.Controls.Add(cmbTerrainLOD);
			base.Controls.Add(label3);
			base.Controls.Add(lblFiles);
			base.Controls.Add(cmdFiles);
			base.Controls.Add(optNumber);
			base.Controls.Add(optArea);
			base.Controls.Add(optFiles);
			base.Controls.Add(cmdAdd);
			base.Controls.Add(cmdSPCFile);
			base.Controls.Add(txtSPCFile);
			base.Controls.Add(label1);
			base.Icon = (System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon");
			base.Margin = new System.Windows.Forms.Padding(4);
			base.Name = "AddJobForm";
			base.StartPosition = FormStartPosition.Manual;
			Text = "Add Job";
			((ISupportInitialize)txtMinLat).EndInit();
			((ISupportInitialize)txtMaxLat).EndInit();
			((ISupportInitialize)txtMaxLon).EndInit();
			((ISupportInitialize)txtMinLon).EndInit();
			((ISupportInitialize)txtMaxNum).EndInit();
			((ISupportInitialize)txtMinNum).EndInit();
			groupBox1.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
