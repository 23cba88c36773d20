/*
 * A Windows Forms dialog that collects scenery file paths and options, feeds them into one
 * SceneBuilder and generates a Scenery on the UI thread. The constructor builds the controls,
 * widens the coordinate limits, creates the builder and registers with EventDistributor. Closing
 * the form unregisters it. While a scene is generated, the processing flag lets OnProgressMessage
 * drive the status bar, and UpdateEnabled locks the file and generate buttons. Afterwards the
 * first model is activated, and the scenery and that model go out through SceneryChanged and
 * ObjectChanged.
 */
using System;
using System.Windows.Forms;

using EvviRex.Utils;
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Interfaces.Events;

namespace EvviRex.ModelConverterX.UI
{
	/// <summary>
	/// Collects scenery files and area and curvature options, runs the SceneBuilder and passes the
	/// resulting scenery and its first model on through the change events.
	/// </summary>
	public class SceneBuilderWizard : FormMemory, ITransmitSceneryChanged, ITransmitObjectChanged, IReceiveProgressMessage
	{
		/// <summary>
		/// Created once in the constructor and used by every run. The placed and missing counts and
		/// the missing GUID list are all read from it.
		/// </summary>
		readonly SceneBuilder builder;

		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton cmdAddBGLFile;
		private System.Windows.Forms.ToolStripButton cmdRemoveBGLFile;
		private System.Windows.Forms.ToolStripButton cmdClearFiles;
		private System.Windows.Forms.Button cmdGenerateScene;
		private System.Windows.Forms.ListBox lstBGLFiles;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.CheckBox chkLimitArea;
		private System.Windows.Forms.CheckBox chkRoundEarthOutput;
		private System.Windows.Forms.CheckBox chkRoundEarthInput;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.NumericUpDown txtMaxLon;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.NumericUpDown txtMaxLat;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown txtMinLon;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown txtMinLat;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripProgressBar progressBar;
		private System.Windows.Forms.ToolStripStatusLabel lblProgress;
		private System.Windows.Forms.Label lblMissing;
		private System.Windows.Forms.Label lblPlaced;
		private System.Windows.Forms.Button cmdShowMissingGUIDs;
		private System.Windows.Forms.CheckBox chkOnlyHighestLOD;

		
		/// <summary>
		/// Both events are null-checked in their Raise methods, so with no subscribers nothing is
		/// sent.
		/// </summary>
		public event SceneryChanged SceneryChanged;
		public event ObjectChanged ObjectChanged;


		/// <summary>
		/// True only inside the try block of CmdGenerateSceneClick.
		/// </summary>
		private bool processing = false;

		private System.ComponentModel.IContainer components = null;

		
		/// <summary>
		/// allReader is handed straight to the SceneBuilder.
		/// </summary>
		public SceneBuilderWizard(IAllObjectReader allReader)
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
			// Overrides the limits set in InitializeComponent, where every Minimum equals its
			// Maximum (90 or 180). This must run before any value is read, or the area boxes
			// cannot leave their starting value.
			SetNumericLimits();
			// Sets the starting state: the progress bar and label are hidden, Remove is disabled
			// because no row is selected, and the coordinate boxes are disabled because Limit Area
			// starts unchecked.
			UpdateEnabled(false);
			
			builder = new SceneBuilder(allReader);
			EventDistributor.Instance.RegisterComponent(this);
		}

		void SetNumericLimits() {
			txtMaxLat.Minimum = -90;
			txtMaxLat.Maximum = 90;
			txtMinLat.Minimum = -90;
			txtMinLat.Maximum = 90;
			txtMaxLon.Minimum = -180;
			txtMaxLon.Maximum = 180;
			txtMinLon.Minimum = -180;
			txtMinLon.Maximum = 180;
		}
		
		void SceneBuilderWizardFormClosing(object sender, FormClosingEventArgs e)
		{
			// Unregisters from EventDistributor.Instance, the same instance the constructor
			// registered with, so a closed form gets no more events.
			EventDistributor.Instance.UnRegisterComponent(this);
		}

		/// <summary>
		/// Always reports the change level as NewScenery.
		/// </summary>
		void RaiseSceneryChanged(Scenery scen) {
			if (SceneryChanged != null) {
				SceneryChanged(SceneryChangeLevel.NewScenery, scen);
			}
		}

		/// <summary>
		/// Passes this form as the source, with the fixed text "New object".
		/// </summary>
		void RaiseObjectChanged(ObjectModel obj) {
			if (ObjectChanged != null) {
				ObjectChanged(ObjectChangeLevel.NewObject, obj, this, "New object");
			}
		}

		public void OnProgressMessage(double progress, string activity)
		{
			// Messages arriving while no scene is being generated are dropped, so other senders do
			// not move this bar.
			if (processing) {
				// progress is read as a fraction from 0 to 1, so 0.42 becomes 42 on the bar. This
				// assumes the bar keeps its default range of 0 to 100.
				progressBar.Value = System.Convert.ToInt32(progress*100);
				lblProgress.Text = activity;
				// Lets the form repaint while the scene is built on the UI thread. Clicks can also
				// be handled here, which is why UpdateEnabled(true) disables the buttons first.
				Application.DoEvents();
			}
		}

		/// <summary>
		/// Every selected path is appended without a duplicate check, so the same file can be
		/// listed and passed to AddBglFile twice. Cancelling the dialog adds nothing.
		/// </summary>
		void CmdAddBGLFileClick(object sender, EventArgs e)
		{
			var fd = new OpenFileDialog();
			fd.Multiselect = true;
			fd.Title = "Select scenery files (placement or library)";
			fd.Filter = "Scenery files (*.bgl)|*.bgl|X-Plane DSF file (*.dsf)|*.dsf";
			if (fd.ShowDialog() == DialogResult.OK) {
				foreach(string s in fd.FileNames) {
					lstBGLFiles.Items.Add(s);
				}
			}
		}
		
		/// <summary>
		/// Empties only the visible list; the builder is left as it is.
		/// </summary>
		void CmdClearFilesClick(object sender, EventArgs e)
		{
			lstBGLFiles.Items.Clear();
		}
		
		/// <summary>
		/// Keeps Remove enabled only while a row is selected.
		/// </summary>
		void LstBGLFilesSelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateEnabled(false);
		}

		void UpdateEnabled(bool running) {
			// Remove needs a selected row, because CmdRemoveBGLFileClick passes SelectedIndex
			// straight to RemoveAt.
			cmdRemoveBGLFile.Enabled = (!running) && (lstBGLFiles.SelectedIndex != -1);
			cmdClearFiles.Enabled = (!running);
			cmdAddBGLFile.Enabled = (!running);
			cmdGenerateScene.Enabled = (!running);
			// The coordinate boxes follow the Limit Area checkbox whether or not a run is in
			// progress.
			txtMaxLat.Enabled = chkLimitArea.Checked;
			txtMaxLon.Enabled = chkLimitArea.Checked;
			txtMinLat.Enabled = chkLimitArea.Checked;
			txtMinLon.Enabled = chkLimitArea.Checked;
			progressBar.Visible = running;
			lblProgress.Visible = running;
			cmdShowMissingGUIDs.Enabled = !running;
			Application.DoEvents();
		}

		/// <summary>
		/// Relies on UpdateEnabled leaving this button disabled when SelectedIndex is -1.
		/// </summary>
		void CmdRemoveBGLFileClick(object sender, EventArgs e)
		{
			lstBGLFiles.Items.RemoveAt(lstBGLFiles.SelectedIndex);
		}

		void CmdGenerateSceneClick(object sender, EventArgs e)
		{
			// The labels are reset to "?" first, so if the run throws they stay "?" instead of
			// showing the previous run's counts.
			lblPlaced.Text = "Placed objects: ?";
			lblMissing.Text = "Missing objects: ?";
			UpdateEnabled(true);
			processing = true;
			Scenery scen;
			try {
				// Files are passed to the builder in list order.
				foreach (string s in lstBGLFiles.Items) {
					builder.AddBglFile(s);
				}
				// When the box is unchecked, LimitArea is not called at all.
				if (chkLimitArea.Checked) {
					BoundingBox bb = new BoundingBox();
					// The box holds longitude as X and latitude as Y, with Z left at 0.
					bb.Min = new Vector3D(Convert.ToDouble(txtMinLon.Value),Convert.ToDouble(txtMinLat.Value),0);
					bb.Max = new Vector3D(Convert.ToDouble(txtMaxLon.Value),Convert.ToDouble(txtMaxLat.Value),0);
					builder.LimitArea(bb);
				}
				// The checkboxes are passed in the order round-earth input, round-earth output,
				// only highest LOD.
				scen = builder.GenerateScene(chkRoundEarthInput.Checked, chkRoundEarthOutput.Checked, chkOnlyHighestLOD.Checked);
				lblPlaced.Text = "Placed objects: " + builder.PlacedObjects();
				lblMissing.Text = "Missing objects: " + builder.MissingObjects();
				// The file list is emptied after each run, so the next run starts from a fresh list of
				// files.
				lstBGLFiles.Items.Clear();
			} finally {
				progressBar.Value = 0;
				lblProgress.Text = "";
				UpdateEnabled(false);
				// processing is cleared only after the bar has been reset, so late messages cannot
				// refill it.
				processing = false;
			}
			// A model must be active before ObjectChanged is raised, because that event passes
			// scen.ActiveObjectModel.
			scen.ActivateFirstModel();
			RaiseSceneryChanged(scen);
			RaiseObjectChanged(scen.ActiveObjectModel);
		}
		
		/// <summary>
		/// Turns the four coordinate boxes on or off to match the checkbox.
		/// </summary>
		void ChkLimitAreaCheckedChanged(object sender, EventArgs e)
		{
			UpdateEnabled(false);
		}
		
		void CmdShowMissingGUIDsClick(object sender, EventArgs e)
		{
			var s = string.Empty;
			// One GUID per line. An empty list shows an empty message box.
			foreach (var guid in builder.MissingGuids()) {
				s += guid.ToString() + Environment.NewLine;
			}
			MessageBox.Show(s, "GUIDs of missing objects");
		}

		/// <summary>
		/// Releases the designer container when disposing, then lets the base form release itself.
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

		/// <summary>
		/// Builds and lays out every control and wires the Click, CheckedChanged,
		/// SelectedIndexChanged and FormClosing handlers to the methods above. Renaming a handler
		/// means changing its line here.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SceneBuilderWizard));
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.chkOnlyHighestLOD = new System.Windows.Forms.CheckBox();
			this.cmdShowMissingGUIDs = new System.Windows.Forms.Button();
			this.lblMissing = new System.Windows.Forms.Label();
			this.lblPlaced = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.txtMaxLon = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.txtMaxLat = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.txtMinLon = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.txtMinLat = new System.Windows.Forms.NumericUpDown();
			this.chkLimitArea = new System.Windows.Forms.CheckBox();
			this.cmdGenerateScene = new System.Windows.Forms.Button();
			this.chkRoundEarthOutput = new System.Windows.Forms.CheckBox();
			this.chkRoundEarthInput = new System.Windows.Forms.CheckBox();
			this.lstBGLFiles = new System.Windows.Forms.ListBox();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.cmdAddBGLFile = new System.Windows.Forms.ToolStripButton();
			this.cmdRemoveBGLFile = new System.Windows.Forms.ToolStripButton();
			this.cmdClearFiles = new System.Windows.Forms.ToolStripButton();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.progressBar = new System.Windows.Forms.ToolStripProgressBar();
			this.lblProgress = new System.Windows.Forms.ToolStripStatusLabel();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtMaxLon)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtMaxLat)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtMinLon)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtMinLat)).BeginInit();
			this.toolStrip1.SuspendLayout();
			this.statusStrip1.SuspendLayout();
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
			this.splitContainer1.Panel1.Controls.Add(this.chkOnlyHighestLOD);
			this.splitContainer1.Panel1.Controls.Add(this.cmdShowMissingGUIDs);
			this.splitContainer1.Panel1.Controls.Add(this.lblMissing);
			this.splitContainer1.Panel1.Controls.Add(this.lblPlaced);
			this.splitContainer1.Panel1.Controls.Add(this.label4);
			this.splitContainer1.Panel1.Controls.Add(this.txtMaxLon);
			this.splitContainer1.Panel1.Controls.Add(this.label3);
			this.splitContainer1.Panel1.Controls.Add(this.txtMaxLat);
			this.splitContainer1.Panel1.Controls.Add(this.label2);
			this.splitContainer1.Panel1.Controls.Add(this.txtMinLon);
			this.splitContainer1.Panel1.Controls.Add(this.label1);
			this.splitContainer1.Panel1.Controls.Add(this.txtMinLat);
			this.splitContainer1.Panel1.Controls.Add(this.chkLimitArea);
			this.splitContainer1.Panel1.Controls.Add(this.cmdGenerateScene);
			this.splitContainer1.Panel1.Controls.Add(this.chkRoundEarthOutput);
			this.splitContainer1.Panel1.Controls.Add(this.chkRoundEarthInput);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.lstBGLFiles);
			this.splitContainer1.Panel2.Controls.Add(this.toolStrip1);
			this.splitContainer1.Size = new System.Drawing.Size(697, 352);
			this.splitContainer1.SplitterDistance = 232;
			this.splitContainer1.TabIndex = 2;
			// 
			// chkOnlyHighestLOD
			// 
			this.chkOnlyHighestLOD.Location = new System.Drawing.Point(12, 63);
			this.chkOnlyHighestLOD.Name = "chkOnlyHighestLOD";
			this.chkOnlyHighestLOD.Size = new System.Drawing.Size(209, 24);
			this.chkOnlyHighestLOD.TabIndex = 15;
			this.chkOnlyHighestLOD.Text = "Only Highest LOD";
			this.chkOnlyHighestLOD.UseVisualStyleBackColor = true;
			// 
			// cmdShowMissingGUIDs
			// 
			this.cmdShowMissingGUIDs.Location = new System.Drawing.Point(12, 323);
			this.cmdShowMissingGUIDs.Name = "cmdShowMissingGUIDs";
			this.cmdShowMissingGUIDs.Size = new System.Drawing.Size(204, 23);
			this.cmdShowMissingGUIDs.TabIndex = 14;
			this.cmdShowMissingGUIDs.Text = "Showing missing GUIDs";
			this.cmdShowMissingGUIDs.UseVisualStyleBackColor = true;
			this.cmdShowMissingGUIDs.Click += new System.EventHandler(this.CmdShowMissingGUIDsClick);
			// 
			// lblMissing
			// 
			this.lblMissing.Location = new System.Drawing.Point(12, 300);
			this.lblMissing.Name = "lblMissing";
			this.lblMissing.Size = new System.Drawing.Size(159, 23);
			this.lblMissing.TabIndex = 13;
			this.lblMissing.Text = "Missing objects: ?";
			// 
			// lblPlaced
			// 
			this.lblPlaced.Location = new System.Drawing.Point(12, 273);
			this.lblPlaced.Name = "lblPlaced";
			this.lblPlaced.Size = new System.Drawing.Size(159, 23);
			this.lblPlaced.TabIndex = 12;
			this.lblPlaced.Text = "Placed objects: ?";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(11, 205);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(100, 23);
			this.label4.TabIndex = 11;
			this.label4.Text = "Maximum longitude:";
			// 
			// txtMaxLon
			// 
			this.txtMaxLon.DecimalPlaces = 8;
			this.txtMaxLon.Increment = new decimal(new int[] {
									1,
									0,
									0,
									196608});
			this.txtMaxLon.Location = new System.Drawing.Point(117, 203);
			this.txtMaxLon.Maximum = new decimal(new int[] {
									180,
									0,
									0,
									0});
			this.txtMaxLon.Minimum = new decimal(new int[] {
									180,
									0,
									0,
									0});
			this.txtMaxLon.Name = "txtMaxLon";
			this.txtMaxLon.Size = new System.Drawing.Size(99, 20);
			this.txtMaxLon.TabIndex = 10;
			this.txtMaxLon.Value = new decimal(new int[] {
									180,
									0,
									0,
									0});
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(11, 179);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 23);
			this.label3.TabIndex = 9;
			this.label3.Text = "Maximum latitude:";
			// 
			// txtMaxLat
			// 
			this.txtMaxLat.DecimalPlaces = 8;
			this.txtMaxLat.Increment = new decimal(new int[] {
									1,
									0,
									0,
									196608});
			this.txtMaxLat.Location = new System.Drawing.Point(117, 177);
			this.txtMaxLat.Maximum = new decimal(new int[] {
									90,
									0,
									0,
									0});
			this.txtMaxLat.Minimum = new decimal(new int[] {
									90,
									0,
									0,
									0});
			this.txtMaxLat.Name = "txtMaxLat";
			this.txtMaxLat.Size = new System.Drawing.Size(99, 20);
			this.txtMaxLat.TabIndex = 8;
			this.txtMaxLat.Value = new decimal(new int[] {
									90,
									0,
									0,
									0});
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(11, 151);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 23);
			this.label2.TabIndex = 7;
			this.label2.Text = "Minimum longitude:";
			// 
			// txtMinLon
			// 
			this.txtMinLon.DecimalPlaces = 8;
			this.txtMinLon.Increment = new decimal(new int[] {
									1,
									0,
									0,
									196608});
			this.txtMinLon.Location = new System.Drawing.Point(117, 149);
			this.txtMinLon.Maximum = new decimal(new int[] {
									180,
									0,
									0,
									0});
			this.txtMinLon.Minimum = new decimal(new int[] {
									180,
									0,
									0,
									0});
			this.txtMinLon.Name = "txtMinLon";
			this.txtMinLon.Size = new System.Drawing.Size(99, 20);
			this.txtMinLon.TabIndex = 6;
			this.txtMinLon.Value = new decimal(new int[] {
									180,
									0,
									0,
									0});
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(11, 125);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 23);
			this.label1.TabIndex = 5;
			this.label1.Text = "Minimum latitude:";
			// 
			// txtMinLat
			// 
			this.txtMinLat.DecimalPlaces = 8;
			this.txtMinLat.Increment = new decimal(new int[] {
									1,
									0,
									0,
									196608});
			this.txtMinLat.Location = new System.Drawing.Point(117, 123);
			this.txtMinLat.Maximum = new decimal(new int[] {
									90,
									0,
									0,
									0});
			this.txtMinLat.Minimum = new decimal(new int[] {
									90,
									0,
									0,
									0});
			this.txtMinLat.Name = "txtMinLat";
			this.txtMinLat.Size = new System.Drawing.Size(99, 20);
			this.txtMinLat.TabIndex = 4;
			this.txtMinLat.Value = new decimal(new int[] {
									90,
									0,
									0,
									0});
			// 
			// chkLimitArea
			// 
			this.chkLimitArea.Location = new System.Drawing.Point(12, 93);
			this.chkLimitArea.Name = "chkLimitArea";
			this.chkLimitArea.Size = new System.Drawing.Size(209, 24);
			this.chkLimitArea.TabIndex = 3;
			this.chkLimitArea.Text = "Limit Area";
			this.chkLimitArea.UseVisualStyleBackColor = true;
			this.chkLimitArea.CheckedChanged += new System.EventHandler(this.ChkLimitAreaCheckedChanged);
			// 
			// cmdGenerateScene
			// 
			this.cmdGenerateScene.Location = new System.Drawing.Point(11, 235);
			this.cmdGenerateScene.Name = "cmdGenerateScene";
			this.cmdGenerateScene.Size = new System.Drawing.Size(205, 31);
			this.cmdGenerateScene.TabIndex = 2;
			this.cmdGenerateScene.Text = "Generate Scene";
			this.cmdGenerateScene.UseVisualStyleBackColor = true;
			this.cmdGenerateScene.Click += new System.EventHandler(this.CmdGenerateSceneClick);
			// 
			// chkRoundEarthOutput
			// 
			this.chkRoundEarthOutput.Location = new System.Drawing.Point(12, 33);
			this.chkRoundEarthOutput.Name = "chkRoundEarthOutput";
			this.chkRoundEarthOutput.Size = new System.Drawing.Size(209, 24);
			this.chkRoundEarthOutput.TabIndex = 1;
			this.chkRoundEarthOutput.Text = "Round Earth Output";
			this.chkRoundEarthOutput.UseVisualStyleBackColor = true;
			// 
			// chkRoundEarthInput
			// 
			this.chkRoundEarthInput.Location = new System.Drawing.Point(12, 3);
			this.chkRoundEarthInput.Name = "chkRoundEarthInput";
			this.chkRoundEarthInput.Size = new System.Drawing.Size(209, 24);
			this.chkRoundEarthInput.TabIndex = 0;
			this.chkRoundEarthInput.Text = "Round Earth Input";
			this.chkRoundEarthInput.UseVisualStyleBackColor = true;
			// 
			// lstBGLFiles
			// 
			this.lstBGLFiles.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstBGLFiles.FormattingEnabled = true;
			this.lstBGLFiles.Location = new System.Drawing.Point(0, 25);
			this.lstBGLFiles.Name = "lstBGLFiles";
			this.lstBGLFiles.Size = new System.Drawing.Size(461, 327);
			this.lstBGLFiles.TabIndex = 2;
			this.lstBGLFiles.SelectedIndexChanged += new System.EventHandler(this.LstBGLFilesSelectedIndexChanged);
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.cmdAddBGLFile,
									this.cmdRemoveBGLFile,
									this.cmdClearFiles});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(461, 25);
			this.toolStrip1.TabIndex = 3;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// cmdAddBGLFile
			// 
			this.cmdAddBGLFile.Image = ((System.Drawing.Image)(resources.GetObject("cmdAddBGLFile.Image")));
			this.cmdAddBGLFile.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.cmdAddBGLFile.Name = "cmdAddBGLFile";
			this.cmdAddBGLFile.Size = new System.Drawing.Size(114, 22);
			this.cmdAddBGLFile.Text = "Add Scenery File";
			this.cmdAddBGLFile.Click += new System.EventHandler(this.CmdAddBGLFileClick);
			// 
			// cmdRemoveBGLFile
			// 
			this.cmdRemoveBGLFile.Image = ((System.Drawing.Image)(resources.GetObject("cmdRemoveBGLFile.Image")));
			this.cmdRemoveBGLFile.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.cmdRemoveBGLFile.Name = "cmdRemoveBGLFile";
			this.cmdRemoveBGLFile.Size = new System.Drawing.Size(135, 22);
			this.cmdRemoveBGLFile.Text = "Remove Scenery File";
			this.cmdRemoveBGLFile.Click += new System.EventHandler(this.CmdRemoveBGLFileClick);
			// 
			// cmdClearFiles
			// 
			this.cmdClearFiles.Image = ((System.Drawing.Image)(resources.GetObject("cmdClearFiles.Image")));
			this.cmdClearFiles.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.cmdClearFiles.Name = "cmdClearFiles";
			this.cmdClearFiles.Size = new System.Drawing.Size(80, 22);
			this.cmdClearFiles.Text = "Clear Files";
			this.cmdClearFiles.Click += new System.EventHandler(this.CmdClearFilesClick);
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.progressBar,
									this.lblProgress});
			this.statusStrip1.Location = new System.Drawing.Point(0, 352);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(697, 22);
			this.statusStrip1.TabIndex = 5;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// progressBar
			// 
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(400, 16);
			// 
			// lblProgress
			// 
			this.lblProgress.Name = "lblProgress";
			this.lblProgress.Size = new System.Drawing.Size(0, 17);
			// 
			// SceneBuilderWizard
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(697, 374);
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.statusStrip1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "SceneBuilderWizard";
			this.Text = "Scene Builder Wizard";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SceneBuilderWizardFormClosing);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.txtMaxLon)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtMaxLat)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtMinLon)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtMinLat)).EndInit();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
