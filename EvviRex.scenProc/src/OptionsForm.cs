/*
 * Shows and edits scenProc's settings in a fixed-size WinForms dialog built on FormMemory. On
 * construction it creates its controls and fills them with the auto-complete flags, the preferred
 * simulator, the startup and experimental options, the simulator folders, the tool executables and
 * the AF2 folder. Browse buttons change a box only when the user confirms the picker. Save first
 * runs AreSettingsValid, which recolours every box, and only on success does SaveSettings copy the
 * controls into the settings objects and wrappers before the dialog closes with OK. The controls
 * are the only state the methods share, so InitializeComponent has to run before any init,
 * validate or save step reads or writes them.
 */
using EvviRex.AF2Utils;
using EvviRex.FSUtils;
using EvviRex.Object.Writer;
using EvviRex.Utils;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EvviRex.scenProc.DataModel;

namespace EvviRex.scenProc
{
	public class OptionsForm : FormMemory
	{
		private System.ComponentModel.IContainer components;

		private Label label11;

		private Button cmdFS2004MakeMDL;

		private TextBox txtFS2004MakeMDL;

		private RadioButton optP3Dv6;

		private Button cmdP3Dv6;

		private TextBox txtP3Dv6;

		private CheckBox chkP3Dv6;

		private Label label10;

		private Button cmdFSPackageToolPath;

		private TextBox txtFSPackageToolPath;

		private Button cmdFSXXtoMDL;

		private Button cmdP3Dv2XtoMDL;

		private Button cmdP3Dv4XtoMDL;

		private Label label7;

		private Label label8;

		private Label label9;

		private TextBox txtFSXXtoMDL;

		private TextBox txtP3Dv2XtoMDL;

		private TextBox txtP3Dv4XtoMDL;

		private Button cmdP3Dv4BGLComp;

		private Button cmdResamplePath;

		private Button cmdShp2VecPath;

		private Label label4;

		private Label label5;

		private Label label6;

		private TextBox txtP3Dv4BGLComp;

		private TextBox txtResamplePath;

		private TextBox txtShp2VecPath;

		/// <summary>
		/// Unlike the other check boxes, this one is read from and written to
		/// scenProcDataModelSettings rather than scenProcSettings.
		/// </summary>
		private CheckBox chkExperimentalSteps;

		private CheckBox chkCheckOptions;

		private CheckBox chkCheckUpdate;

		/// <summary>
		/// Each simulator check box is stored as that simulator's AutoComplete flag. It also tells
		/// CheckFolderValid whether that simulator's folder box must name an existing directory.
		/// </summary>
		private CheckBox chkFS2004;

		private CheckBox chkFSX;

		private CheckBox chkP3Dv1;

		private CheckBox chkP3Dv2;

		private CheckBox chkP3Dv3;

		private CheckBox chkP3Dv4;

		private CheckBox chkP3Dv5;

		private CheckBox chkUpdateUnstable;

		private Button cmdAF2Path;

		private Button cmdCancel;

		private Button cmdFS2004;

		private Button cmdFS2004BGLComp;

		private Button cmdFSX;

		private Button cmdFSXBGLComp;

		private Button cmdP3Dv1;

		private Button cmdP3Dv2;

		private Button cmdP3Dv2BGLComp;

		private Button cmdP3Dv3;

		private Button cmdP3Dv4;

		private Button cmdP3Dv5;

		private Button cmdSave;

		private GroupBox groupBox2;

		private GroupBox grpAutoCompletion;

		private GroupBox grpBGLComp;

		private GroupBox grpCheckStartup;

		private Label label1;

		private Label label2;

		private Label label3;

		/// <summary>
		/// All eight opt buttons, including optP3Dv6, are added to grpAutoCompletion. WinForms lets
		/// only one radio button per container be checked, and that one becomes PreferredVersion on
		/// save.
		/// </summary>
		private RadioButton optFS2004;

		private RadioButton optFSX;

		private RadioButton optP3Dv1;

		private RadioButton optP3Dv2;

		private RadioButton optP3Dv3;

		private RadioButton optP3Dv4;

		private RadioButton optP3Dv5;

		/// <summary>
		/// Loaded and saved like the simulator folders, but AreSettingsValid does not check it, so
		/// any text in this box is assigned on save.
		/// </summary>
		private TextBox txtAF2Path;

		/// <summary>
		/// Simulator folder boxes start empty and are filled by InitFsPaths. Their text is assigned
		/// back unchanged by SaveSettings, including an empty string.
		/// </summary>
		private TextBox txtFS2004;

		/// <summary>
		/// Tool executable boxes may be left empty. CheckFileValid treats an empty box as not
		/// configured rather than as an error.
		/// </summary>
		private TextBox txtFS2004BGLComp;

		private TextBox txtFSX;

		private TextBox txtFSXBGLComp;

		private TextBox txtP3Dv1;

		private TextBox txtP3Dv2;

		private TextBox txtP3Dv2BGLComp;

		private TextBox txtP3Dv3;

		private TextBox txtP3Dv4;

		private TextBox txtP3Dv5;

		/// <summary>
		/// Builds the settings dialog and fills it from stored and auto-detected settings as soon
		/// as it is constructed. Nothing is written back until Save passes validation, so Cancel or
		/// closing the window leaves every setting untouched.
		/// </summary>
		public OptionsForm()
		{
			// Must run before InitSettings. The init methods write straight into the controls,
			// which are only created here.
			InitializeComponent();
			InitSettings();
		}

		/// <summary>
		/// A detected simulator folder is shown only if it exists right now. Otherwise the box
		/// keeps its empty designer text. A stored path to a removed folder therefore shows as
		/// blank, and Save will then assign that blank text back.
		/// </summary>
		private void InitFsPaths()
		{
			// This is a fresh wrapper, and the values shown are whatever it holds after
			// AutoDetectSettings. Calling that before reading means a path found by detection can
			// appear even if none was stored.
			FsUtilsSettingsWrapper fsUtilsSettingsWrapper = new FsUtilsSettingsWrapper();
			fsUtilsSettingsWrapper.AutoDetectSettings();
			if (Directory.Exists(fsUtilsSettingsWrapper.Fs2004Path))
			{
				txtFS2004.Text = fsUtilsSettingsWrapper.Fs2004Path;
			}
			if (Directory.Exists(fsUtilsSettingsWrapper.FsxPath))
			{
				txtFSX.Text = fsUtilsSettingsWrapper.FsxPath;
			}
			if (Directory.Exists(fsUtilsSettingsWrapper.P3DPath))
			{
				txtP3Dv1.Text = fsUtilsSettingsWrapper.P3DPath;
			}
			if (Directory.Exists(fsUtilsSettingsWrapper.P3Dv2Path))
			{
				txtP3Dv2.Text = fsUtilsSettingsWrapper.P3Dv2Path;
			}
			if (Directory.Exists(fsUtilsSettingsWrapper.P3Dv3Path))
			{
				txtP3Dv3.Text = fsUtilsSettingsWrapper.P3Dv3Path;
			}
			if (Directory.Exists(fsUtilsSettingsWrapper.P3Dv4Path))
			{
				txtP3Dv4.Text = fsUtilsSettingsWrapper.P3Dv4Path;
			}
			if (Directory.Exists(fsUtilsSettingsWrapper.P3Dv5Path))
			{
				txtP3Dv5.Text = fsUtilsSettingsWrapper.P3Dv5Path;
			}
			if (Directory.Exists(fsUtilsSettingsWrapper.P3Dv6Path))
			{
				txtP3Dv6.Text = fsUtilsSettingsWrapper.P3Dv6Path;
			}
			// The AF2 folder is read straight from AF2SettingsWrapper.AF2Path, with no
			// AutoDetectSettings step like the other paths get.
			if (Directory.Exists(AF2SettingsWrapper.AF2Path))
			{
				txtAF2Path.Text = AF2SettingsWrapper.AF2Path;
			}
		}

		/// <summary>
		/// Tool executables follow the same rule as the simulator folders, but are tested with
		/// File.Exists. A stored path to a missing tool is not shown and is saved back as an empty
		/// string.
		/// </summary>
		private void InitCompilerPaths()
		{
			ObjectWriterSettingsWrapper objectWriterSettingsWrapper = new ObjectWriterSettingsWrapper();
			objectWriterSettingsWrapper.AutoDetectSettings();
			if (File.Exists(objectWriterSettingsWrapper.FS2004_BGLCompPath))
			{
				txtFS2004BGLComp.Text = objectWriterSettingsWrapper.FS2004_BGLCompPath;
			}
			if (File.Exists(objectWriterSettingsWrapper.FSX_BGLCompPath))
			{
				txtFSXBGLComp.Text = objectWriterSettingsWrapper.FSX_BGLCompPath;
			}
			if (File.Exists(objectWriterSettingsWrapper.P3Dv2_BGLCompPath))
			{
				txtP3Dv2BGLComp.Text = objectWriterSettingsWrapper.P3Dv2_BGLCompPath;
			}
			if (File.Exists(objectWriterSettingsWrapper.P3Dv4_BGLCompPath))
			{
				txtP3Dv4BGLComp.Text = objectWriterSettingsWrapper.P3Dv4_BGLCompPath;
			}
			// MakeMDLPath fills the box labelled FS2004 MakeMDL. The names differ, but this
			// pairing matches the one in SaveSettings.
			if (File.Exists(objectWriterSettingsWrapper.MakeMDLPath))
			{
				txtFS2004MakeMDL.Text = objectWriterSettingsWrapper.MakeMDLPath;
			}
			if (File.Exists(objectWriterSettingsWrapper.FSX_XtoMDLPath))
			{
				txtFSXXtoMDL.Text = objectWriterSettingsWrapper.FSX_XtoMDLPath;
			}
			if (File.Exists(objectWriterSettingsWrapper.P3Dv2_XtoMDLPath))
			{
				txtP3Dv2XtoMDL.Text = objectWriterSettingsWrapper.P3Dv2_XtoMDLPath;
			}
			if (File.Exists(objectWriterSettingsWrapper.P3Dv4_XtoMDLPath))
			{
				txtP3Dv4XtoMDL.Text = objectWriterSettingsWrapper.P3Dv4_XtoMDLPath;
			}
			if (File.Exists(objectWriterSettingsWrapper.shp2vecPath))
			{
				txtShp2VecPath.Text = objectWriterSettingsWrapper.shp2vecPath;
			}
			if (File.Exists(objectWriterSettingsWrapper.resamplePath))
			{
				txtResamplePath.Text = objectWriterSettingsWrapper.resamplePath;
			}
			if (File.Exists(objectWriterSettingsWrapper.FSPackageToolPath))
			{
				txtFSPackageToolPath.Text = objectWriterSettingsWrapper.FSPackageToolPath;
			}
		}

		/// <summary>
		/// Copies the stored flags and the preferred version into the controls. It only reads
		/// settings, so calling it again just resets the controls to the stored values.
		/// </summary>
		private void InitScenProcOptions()
		{
			chkFS2004.Checked = scenProcSettings.Default.FS2004_AutoComplete;
			chkFSX.Checked = scenProcSettings.Default.FSX_AutoComplete;
			chkP3Dv1.Checked = scenProcSettings.Default.P3Dv1_AutoComplete;
			chkP3Dv2.Checked = scenProcSettings.Default.P3Dv2_AutoComplete;
			chkP3Dv3.Checked = scenProcSettings.Default.P3Dv3_AutoComplete;
			chkP3Dv4.Checked = scenProcSettings.Default.P3Dv4_AutoComplete;
			chkP3Dv5.Checked = scenProcSettings.Default.P3Dv5_AutoComplete;
			chkP3Dv6.Checked = scenProcSettings.Default.P3Dv6_AutoComplete;
			chkCheckOptions.Checked = scenProcSettings.Default.CheckPathAtStartup;
			chkCheckUpdate.Checked = scenProcSettings.Default.CheckForUpdateAtStartUp;
			chkUpdateUnstable.Checked = scenProcSettings.Default.CheckForUpdateUnstable;
			// The experimental-steps flag comes from scenProcDataModelSettings. SaveSettings
			// writes it back to that same class.
			chkExperimentalSteps.Checked = scenProcDataModelSettings.Default.UseExperimentalSteps;
			// A PreferredVersion that matches no case leaves every radio button unchecked.
			// SaveSettings then assigns no version, so the stored value survives a save unchanged.
			switch (scenProcSettings.Default.PreferredVersion)
			{
			case FsVersion.FS2004:
				optFS2004.Checked = true;
				break;
			case FsVersion.FSX:
				optFSX.Checked = true;
				break;
			case FsVersion.P3Dv1:
				optP3Dv1.Checked = true;
				break;
			case FsVersion.P3Dv2:
				optP3Dv2.Checked = true;
				break;
			case FsVersion.P3Dv3:
				optP3Dv3.Checked = true;
				break;
			case FsVersion.P3Dv4:
				optP3Dv4.Checked = true;
				break;
			case FsVersion.P3Dv5:
				optP3Dv5.Checked = true;
				break;
			case FsVersion.P3Dv6:
				optP3Dv6.Checked = true;
				break;
			}
		}

		private void InitSettings()
		{
			InitScenProcOptions();
			InitFsPaths();
			InitCompilerPaths();
		}

		/// <summary>
		/// Copies the dialog state into the settings objects. Call it only after AreSettingsValid
		/// has returned true; cmdSave_Click keeps that order.
		/// </summary>
		private void SaveSettings()
		{
			// The flags are assigned straight from the check boxes. An unticked simulator is
			// stored as false even if its folder box still has text.
			scenProcSettings.Default.FS2004_AutoComplete = chkFS2004.Checked;
			scenProcSettings.Default.FSX_AutoComplete = chkFSX.Checked;
			scenProcSettings.Default.P3Dv1_AutoComplete = chkP3Dv1.Checked;
			scenProcSettings.Default.P3Dv2_AutoComplete = chkP3Dv2.Checked;
			scenProcSettings.Default.P3Dv3_AutoComplete = chkP3Dv3.Checked;
			scenProcSettings.Default.P3Dv4_AutoComplete = chkP3Dv4.Checked;
			scenProcSettings.Default.P3Dv5_AutoComplete = chkP3Dv5.Checked;
			scenProcSettings.Default.P3Dv6_AutoComplete = chkP3Dv6.Checked;
			scenProcSettings.Default.CheckPathAtStartup = chkCheckOptions.Checked;
			scenProcSettings.Default.CheckForUpdateAtStartUp = chkCheckUpdate.Checked;
			scenProcSettings.Default.CheckForUpdateUnstable = chkUpdateUnstable.Checked;
			// Each checked radio button overwrites PreferredVersion in turn. When none is checked,
			// the earlier value stays.
			if (optFS2004.Checked)
			{
				scenProcSettings.Default.PreferredVersion = FsVersion.FS2004;
			}
			if (optFSX.Checked)
			{
				scenProcSettings.Default.PreferredVersion = FsVersion.FSX;
			}
			if (optP3Dv1.Checked)
			{
				scenProcSettings.Default.PreferredVersion = FsVersion.P3Dv1;
			}
			if (optP3Dv2.Checked)
			{
				scenProcSettings.Default.PreferredVersion = FsVersion.P3Dv2;
			}
			if (optP3Dv3.Checked)
			{
				scenProcSettings.Default.PreferredVersion = FsVersion.P3Dv3;
			}
			if (optP3Dv4.Checked)
			{
				scenProcSettings.Default.PreferredVersion = FsVersion.P3Dv4;
			}
			if (optP3Dv5.Checked)
			{
				scenProcSettings.Default.PreferredVersion = FsVersion.P3Dv5;
			}
			if (optP3Dv6.Checked)
			{
				scenProcSettings.Default.PreferredVersion = FsVersion.P3Dv6;
			}
			// The experimental-steps flag is kept apart from the other flags in
			// scenProcDataModelSettings.
			scenProcDataModelSettings.Default.UseExperimentalSteps = chkExperimentalSteps.Checked;
			// The wrappers run auto-detection before the box texts are assigned over the detected
			// values. An empty box is assigned as an empty path, not left at the detected one.
			FsUtilsSettingsWrapper fsUtilsSettingsWrapper = new FsUtilsSettingsWrapper();
			fsUtilsSettingsWrapper.AutoDetectSettings();
			fsUtilsSettingsWrapper.Fs2004Path = txtFS2004.Text;
			fsUtilsSettingsWrapper.FsxPath = txtFSX.Text;
			fsUtilsSettingsWrapper.P3DPath = txtP3Dv1.Text;
			fsUtilsSettingsWrapper.P3Dv2Path = txtP3Dv2.Text;
			fsUtilsSettingsWrapper.P3Dv3Path = txtP3Dv3.Text;
			fsUtilsSettingsWrapper.P3Dv4Path = txtP3Dv4.Text;
			fsUtilsSettingsWrapper.P3Dv5Path = txtP3Dv5.Text;
			fsUtilsSettingsWrapper.P3Dv6Path = txtP3Dv6.Text;
			ObjectWriterSettingsWrapper objectWriterSettingsWrapper = new ObjectWriterSettingsWrapper();
			objectWriterSettingsWrapper.AutoDetectSettings();
			objectWriterSettingsWrapper.FS2004_BGLCompPath = txtFS2004BGLComp.Text;
			objectWriterSettingsWrapper.FSX_BGLCompPath = txtFSXBGLComp.Text;
			objectWriterSettingsWrapper.P3Dv2_BGLCompPath = txtP3Dv2BGLComp.Text;
			objectWriterSettingsWrapper.P3Dv4_BGLCompPath = txtP3Dv4BGLComp.Text;
			objectWriterSettingsWrapper.MakeMDLPath = txtFS2004MakeMDL.Text;
			objectWriterSettingsWrapper.FSX_XtoMDLPath = txtFSXXtoMDL.Text;
			objectWriterSettingsWrapper.P3Dv2_XtoMDLPath = txtP3Dv2XtoMDL.Text;
			objectWriterSettingsWrapper.P3Dv4_XtoMDLPath = txtP3Dv4XtoMDL.Text;
			objectWriterSettingsWrapper.shp2vecPath = txtShp2VecPath.Text;
			objectWriterSettingsWrapper.resamplePath = txtResamplePath.Text;
			objectWriterSettingsWrapper.FSPackageToolPath = txtFSPackageToolPath.Text;
			// The AF2 folder is assigned without validation, so text the user typed by hand is
			// stored as is.
			AF2SettingsWrapper.AF2Path = txtAF2Path.Text;
		}

		/// <summary>
		/// Validates every field and recolours each box as a side effect: red when invalid, black
		/// otherwise.
		/// </summary>
		public bool AreSettingsValid()
		{
			// The result starts at true, so the return value is simply the AND of all nineteen
			// checks. Example: FSX ticked with a missing folder plus a non-empty shp2vec path to a
			// missing file turns both boxes red and returns false, while every other box is set to
			// black.
			bool result = true;
			// Uses non-short-circuit & on purpose, so every check runs and every bad box turns red
			// in one pass. With && the first failure would stop the rest, leaving later boxes with
			// stale colours.
			return result & CheckFolderValid(chkFS2004.Checked, txtFS2004) & CheckFolderValid(chkFSX.Checked, txtFSX) & CheckFolderValid(chkP3Dv1.Checked, txtP3Dv1) & CheckFolderValid(chkP3Dv2.Checked, txtP3Dv2) & CheckFolderValid(chkP3Dv3.Checked, txtP3Dv3) & CheckFolderValid(chkP3Dv4.Checked, txtP3Dv4) & CheckFolderValid(chkP3Dv5.Checked, txtP3Dv5) & CheckFolderValid(chkP3Dv6.Checked, txtP3Dv6) & CheckFileValid(txtFS2004BGLComp) & CheckFileValid(txtFSXBGLComp) & CheckFileValid(txtP3Dv2BGLComp) & CheckFileValid(txtP3Dv4BGLComp) & CheckFileValid(txtFS2004MakeMDL) & CheckFileValid(txtFSXXtoMDL) & CheckFileValid(txtP3Dv2XtoMDL) & CheckFileValid(txtP3Dv4XtoMDL) & CheckFileValid(txtShp2VecPath) & CheckFileValid(txtResamplePath) & CheckFileValid(txtFSPackageToolPath);
		}

		/// <summary>
		/// A folder is required only when its simulator is ticked. An unticked simulator always
		/// passes, even with junk text. A ticked one with an empty box fails, because
		/// Directory.Exists returns false for an empty path.
		/// </summary>
		private bool CheckFolderValid(bool simActive, TextBox textBox)
		{
			// Example: simActive is false and the text is "junk", so the condition is false and
			// the box turns black and passes. With simActive true and the same text,
			// Directory.Exists fails, so the box turns red and the check returns false.
			if (simActive && !Directory.Exists(textBox.Text))
			{
				textBox.ForeColor = Color.Red;
				return false;
			}
			// Resetting to black clears red left over from an earlier failed Save.
			textBox.ForeColor = Color.Black;
			return true;
		}

		/// <summary>
		/// An empty box counts as valid, meaning the tool is not configured. Any non-empty text
		/// must name an existing file. Example: "" passes, while "C:\\x\\BGLComp.exe" fails if that
		/// file is missing.
		/// </summary>
		private bool CheckFileValid(TextBox textBox)
		{
			// Only the length is tested for emptiness, so a box holding just a space has length 1.
			// File.Exists then fails and the box turns red.
			if (textBox.Text.Length > 0 && !File.Exists(textBox.Text))
			{
				textBox.ForeColor = Color.Red;
				return false;
			}
			textBox.ForeColor = Color.Black;
			return true;
		}

		/// <summary>
		/// The browser opens at the box's current text. The box changes only when the user confirms
		/// with OK; cancelling keeps the old text.
		/// </summary>
		private void SelectFolder(TextBox textBox, string description, string initialFolder)
		{
			// SelectedPath is seeded from the box's text, so the browser opens where the current
			// path points. With an empty box the dialog starts at its own default location.
			FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
			folderBrowserDialog.Description = description;
			folderBrowserDialog.SelectedPath = initialFolder;
			if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				textBox.Text = folderBrowserDialog.SelectedPath;
			}
		}

		/// <summary>
		/// The picker opens on the current path. InitialDirectory is set only when there is text to
		/// take a directory from. Cancelling leaves the box unchanged.
		/// </summary>
		private void SelectFile(TextBox textBox, string description, string initialFile)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Title = description;
			openFileDialog.FileName = initialFile;
			// Example: "D:\\Tools\\shp2vec.exe" sets InitialDirectory to "D:\\Tools", so the
			// picker opens beside the current file with that file name prefilled.
			if (initialFile != string.Empty)
			{
				openFileDialog.InitialDirectory = Path.GetDirectoryName(initialFile);
			}
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				textBox.Text = openFileDialog.FileName;
			}
		}

		/// <summary>
		/// Each folder browse handler passes its own box twice, as the target and as the start
		/// path. The picker therefore opens at the current value and writes back only into that
		/// box.
		/// </summary>
		private void cmdFS2004_Click(object sender, EventArgs e)
		{
			SelectFolder(txtFS2004, "Select FS2004 folder", txtFS2004.Text);
		}

		private void cmdFSX_Click(object sender, EventArgs e)
		{
			SelectFolder(txtFSX, "Select FSX folder", txtFSX.Text);
		}

		private void cmdP3Dv1_Click(object sender, EventArgs e)
		{
			SelectFolder(txtP3Dv1, "Select Prepar3D v1 folder", txtP3Dv1.Text);
		}

		private void cmdP3Dv2_Click(object sender, EventArgs e)
		{
			SelectFolder(txtP3Dv2, "Select Prepar3D v2 folder", txtP3Dv2.Text);
		}

		private void cmdP3Dv3_Click(object sender, EventArgs e)
		{
			SelectFolder(txtP3Dv3, "Select Prepar3D v3 folder", txtP3Dv3.Text);
		}

		private void cmdP3Dv4_Click(object sender, EventArgs e)
		{
			SelectFolder(txtP3Dv4, "Select Prepar3D v4 folder", txtP3Dv4.Text);
		}

		private void cmdP3Dv5_Click(object sender, EventArgs e)
		{
			SelectFolder(txtP3Dv5, "Select Prepar3D v5 folder", txtP3Dv5.Text);
		}

		/// <summary>
		/// Tool browse handlers use SelectFile instead of SelectFolder. The result is therefore a
		/// file path, which CheckFileValid later tests with File.Exists.
		/// </summary>
		private void cmdFS2004BGLComp_Click(object sender, EventArgs e)
		{
			SelectFile(txtFS2004BGLComp, "Select FS2004 BGLComp.exe", txtFS2004BGLComp.Text);
		}

		private void cmdFsxBglComp_Click(object sender, EventArgs e)
		{
			SelectFile(txtFSXBGLComp, "Select FSX BGLComp.exe", txtFSXBGLComp.Text);
		}

		private void cmdP3Dv2BGLComp_Click(object sender, EventArgs e)
		{
			SelectFile(txtP3Dv2BGLComp, "Select Prepar3D v2 BGLComp.exe", txtP3Dv2BGLComp.Text);
		}

		/// <summary>
		/// Closes without calling SaveSettings, so every setting keeps its value from before the
		/// dialog opened.
		/// </summary>
		private void cmdCancel_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Save closes the dialog only when every field is valid. Otherwise AreSettingsValid has
		/// already painted the bad boxes red, the message points at them, and the dialog stays open
		/// for correction.
		/// </summary>
		private void cmdSave_Click(object sender, EventArgs e)
		{
			if (AreSettingsValid())
			{
				SaveSettings();
				// DialogResult is set before Close so the caller can tell Save from Cancel.
				base.DialogResult = DialogResult.OK;
				Close();
			}
			else
			{
				MessageBox.Show("The options marked in red are not valid. Please correct them before saving again.", "scenProc options", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		private void CmdShp2VecPathClick(object sender, EventArgs e)
		{
			SelectFile(txtShp2VecPath, "Select shp2vec.exe", txtShp2VecPath.Text);
		}

		private void CmdResamplePathClick(object sender, EventArgs e)
		{
			SelectFile(txtResamplePath, "Select resample.exe", txtResamplePath.Text);
		}

		/// <summary>
		/// The AF2 path is picked as a folder, matching the Directory.Exists test InitFsPaths uses
		/// when loading it.
		/// </summary>
		private void cmdAF2Path_Click(object sender, EventArgs e)
		{
			SelectFolder(txtAF2Path, "Select AF2 folder", txtAF2Path.Text);
		}

		private void cmdP3Dv4BGLComp_Click(object sender, EventArgs e)
		{
			SelectFile(txtP3Dv4BGLComp, "Select Prepar3D v4 BGLComp.exe", txtP3Dv4BGLComp.Text);
		}

		private void cmdFSXXtoMDL_Click(object sender, EventArgs e)
		{
			SelectFile(txtFSXXtoMDL, "Select FSX XtoMDL.exe", txtFSXXtoMDL.Text);
		}

		private void cmdP3Dv2XtoMDL_Click(object sender, EventArgs e)
		{
			SelectFile(txtP3Dv2XtoMDL, "Select Prepar3D v2 XtoMDL.exe", txtP3Dv2XtoMDL.Text);
		}

		private void cmdP3Dv4XtoMDL_Click(object sender, EventArgs e)
		{
			SelectFile(txtP3Dv4XtoMDL, "Select Prepar3D v4 XtoMDL.exe", txtP3Dv4XtoMDL.Text);
		}

		private void cmdFSPackageToolPath_Click(object sender, EventArgs e)
		{
			SelectFile(txtFSPackageToolPath, "Select MSFS fspackagetool.exe", txtFSPackageToolPath.Text);
		}

		private void cmdP3Dv6_Click(object sender, EventArgs e)
		{
			SelectFolder(txtP3Dv6, "Select Prepar3D v6 folder", txtP3Dv6.Text);
		}

		private void cmdFS2004MakeMDL_Click(object sender, EventArgs e)
		{
			SelectFile(txtFS2004MakeMDL, "Select FS2004 MakeMDL.exe", txtFS2004MakeMDL.Text);
		}

		/// <summary>
		/// Releases the designer component container along with the form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates every control, wires each browse button plus Save and Cancel to their Click
		/// handlers, and places the controls in four group boxes. txtP3Dv6, chkP3Dv6 and cmdP3Dv6
		/// are children of the form itself, while optP3Dv6 sits in grpAutoCompletion, so their
		/// Location values are measured from different origins. MinimumSize and MaximumSize are
		/// equal, which fixes the window at 554 by 770. StartPosition is Manual, so the form's
		/// Location rather than Windows' default placement decides where it appears.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(OptionsForm));
			grpAutoCompletion = new System.Windows.Forms.GroupBox();
			optP3Dv5 = new System.Windows.Forms.RadioButton();
			cmdP3Dv5 = new System.Windows.Forms.Button();
			txtP3Dv5 = new System.Windows.Forms.TextBox();
			chkP3Dv5 = new System.Windows.Forms.CheckBox();
			optP3Dv4 = new System.Windows.Forms.RadioButton();
			cmdP3Dv4 = new System.Windows.Forms.Button();
			txtP3Dv4 = new System.Windows.Forms.TextBox();
			chkP3Dv4 = new System.Windows.Forms.CheckBox();
			optP3Dv3 = new System.Windows.Forms.RadioButton();
			cmdP3Dv3 = new System.Windows.Forms.Button();
			txtP3Dv3 = new System.Windows.Forms.TextBox();
			chkP3Dv3 = new System.Windows.Forms.CheckBox();
			optP3Dv2 = new System.Windows.Forms.RadioButton();
			optP3Dv1 = new System.Windows.Forms.RadioButton();
			optFSX = new System.Windows.Forms.RadioButton();
			optFS2004 = new System.Windows.Forms.RadioButton();
			cmdP3Dv2 = new System.Windows.Forms.Button();
			txtP3Dv2 = new System.Windows.Forms.TextBox();
			chkP3Dv2 = new System.Windows.Forms.CheckBox();
			cmdP3Dv1 = new System.Windows.Forms.Button();
			txtP3Dv1 = new System.Windows.Forms.TextBox();
			chkP3Dv1 = new System.Windows.Forms.CheckBox();
			cmdFSX = new System.Windows.Forms.Button();
			txtFSX = new System.Windows.Forms.TextBox();
			chkFSX = new System.Windows.Forms.CheckBox();
			cmdFS2004 = new System.Windows.Forms.Button();
			txtFS2004 = new System.Windows.Forms.TextBox();
			chkFS2004 = new System.Windows.Forms.CheckBox();
			grpBGLComp = new System.Windows.Forms.GroupBox();
			label11 = new System.Windows.Forms.Label();
			cmdFS2004MakeMDL = new System.Windows.Forms.Button();
			txtFS2004MakeMDL = new System.Windows.Forms.TextBox();
			label10 = new System.Windows.Forms.Label();
			cmdFSPackageToolPath = new System.Windows.Forms.Button();
			txtFSPackageToolPath = new System.Windows.Forms.TextBox();
			label7 = new System.Windows.Forms.Label();
			cmdP3Dv4XtoMDL = new System.Windows.Forms.Button();
			txtP3Dv4XtoMDL = new System.Windows.Forms.TextBox();
			label8 = new System.Windows.Forms.Label();
			label9 = new System.Windows.Forms.Label();
			cmdP3Dv2XtoMDL = new System.Windows.Forms.Button();
			txtP3Dv2XtoMDL = new System.Windows.Forms.TextBox();
			cmdFSXXtoMDL = new System.Windows.Forms.Button();
			txtFSXXtoMDL = new System.Windows.Forms.TextBox();
			label6 = new System.Windows.Forms.Label();
			cmdP3Dv4BGLComp = new System.Windows.Forms.Button();
			txtP3Dv4BGLComp = new System.Windows.Forms.TextBox();
			label5 = new System.Windows.Forms.Label();
			cmdShp2VecPath = new System.Windows.Forms.Button();
			txtShp2VecPath = new System.Windows.Forms.TextBox();
			label4 = new System.Windows.Forms.Label();
			cmdResamplePath = new System.Windows.Forms.Button();
			txtResamplePath = new System.Windows.Forms.TextBox();
			label3 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			label1 = new System.Windows.Forms.Label();
			cmdP3Dv2BGLComp = new System.Windows.Forms.Button();
			txtP3Dv2BGLComp = new System.Windows.Forms.TextBox();
			cmdFSXBGLComp = new System.Windows.Forms.Button();
			txtFSXBGLComp = new System.Windows.Forms.TextBox();
			cmdFS2004BGLComp = new System.Windows.Forms.Button();
			txtFS2004BGLComp = new System.Windows.Forms.TextBox();
			cmdSave = new System.Windows.Forms.Button();
			cmdCancel = new System.Windows.Forms.Button();
			grpCheckStartup = new System.Windows.Forms.GroupBox();
			chkExperimentalSteps = new System.Windows.Forms.CheckBox();
			chkUpdateUnstable = new System.Windows.Forms.CheckBox();
			chkCheckUpdate = new System.Windows.Forms.CheckBox();
			chkCheckOptions = new System.Windows.Forms.CheckBox();
			groupBox2 = new System.Windows.Forms.GroupBox();
			cmdAF2Path = new System.Windows.Forms.Button();
			txtAF2Path = new System.Windows.Forms.TextBox();
			optP3Dv6 = new System.Windows.Forms.RadioButton();
			cmdP3Dv6 = new System.Windows.Forms.Button();
			txtP3Dv6 = new System.Windows.Forms.TextBox();
			chkP3Dv6 = new System.Windows.Forms.CheckBox();
			grpAutoCompletion.SuspendLayout();
			grpBGLComp.SuspendLayout();
			grpCheckStartup.SuspendLayout();
			groupBox2.SuspendLayout();
			SuspendLayout();
			grpAutoCompletion.Controls.Add(optP3Dv5);
			grpAutoCompletion.Controls.Add(cmdP3Dv5);
			grpAutoCompletion.Controls.Add(txtP3Dv5);
			grpAutoCompletion.Controls.Add(chkP3Dv5);
			grpAutoCompletion.Controls.Add(optP3Dv4);
			grpAutoCompletion.Controls.Add(cmdP3Dv4);
			grpAutoCompletion.Controls.Add(txtP3Dv4);
			grpAutoCompletion.Controls.Add(chkP3Dv4);
			grpAutoCompletion.Controls.Add(optP3Dv3);
			grpAutoCompletion.Controls.Add(cmdP3Dv3);
			grpAutoCompletion.Controls.Add(txtP3Dv3);
			grpAutoCompletion.Controls.Add(chkP3Dv3);
			grpAutoCompletion.Controls.Add(optP3Dv2);
			grpAutoCompletion.Controls.Add(optP3Dv1);
			grpAutoCompletion.Controls.Add(optFSX);
			grpAutoCompletion.Controls.Add(optFS2004);
			grpAutoCompletion.Controls.Add(cmdP3Dv2);
			grpAutoCompletion.Controls.Add(txtP3Dv2);
			grpAutoCompletion.Controls.Add(chkP3Dv2);
			grpAutoCompletion.Controls.Add(cmdP3Dv1);
			grpAutoCompletion.Controls.Add(txtP3Dv1);
			grpAutoCompletion.Controls.Add(chkP3Dv1);
			grpAutoCompletion.Controls.Add(cmdFSX);
			grpAutoCompletion.Controls.Add(txtFSX);
			grpAutoCompletion.Controls.Add(chkFSX);
			grpAutoCompletion.Controls.Add(cmdFS2004);
			grpAutoCompletion.Controls.Add(txtFS2004);
			grpAutoCompletion.Controls.Add(chkFS2004);
			grpAutoCompletion.Location = new System.Drawing.Point(12, 12);
			grpAutoCompletion.Name = "grpAutoCompletion";
			grpAutoCompletion.Size = new System.Drawing.Size(517, 227);
			grpAutoCompletion.TabIndex = 0;
			grpAutoCompletion.TabStop = false;
			grpAutoCompletion.Text = "Auto completion supported FS versions";
			optP3Dv5.AutoSize = true;
			optP3Dv5.Location = new System.Drawing.Point(6, 175);
			optP3Dv5.Name = "optP3Dv5";
			optP3Dv5.Size = new System.Drawing.Size(14, 13);
			optP3Dv5.TabIndex = 28;
			optP3Dv5.TabStop = true;
			optP3Dv5.UseVisualStyleBackColor = true;
			cmdP3Dv5.Location = new System.Drawing.Point(476, 172);
			cmdP3Dv5.Name = "cmdP3Dv5";
			cmdP3Dv5.Size = new System.Drawing.Size(30, 20);
			cmdP3Dv5.TabIndex = 27;
			cmdP3Dv5.Text = "...";
			cmdP3Dv5.UseVisualStyleBackColor = true;
			cmdP3Dv5.Click += new System.EventHandler(cmdP3Dv5_Click);
			txtP3Dv5.Location = new System.Drawing.Point(120, 172);
			txtP3Dv5.Name = "txtP3Dv5";
			txtP3Dv5.Size = new System.Drawing.Size(350, 20);
			txtP3Dv5.TabIndex = 26;
			chkP3Dv5.AutoSize = true;
			chkP3Dv5.Location = new System.Drawing.Point(26, 174);
			chkP3Dv5.Name = "chkP3Dv5";
			chkP3Dv5.Size = new System.Drawing.Size(86, 17);
			chkP3Dv5.TabIndex = 25;
			chkP3Dv5.Text = "Prepar3D v5";
			chkP3Dv5.UseVisualStyleBackColor = true;
			optP3Dv4.AutoSize = true;
			optP3Dv4.Location = new System.Drawing.Point(6, 149);
			optP3Dv4.Name = "optP3Dv4";
			optP3Dv4.Size = new System.Drawing.Size(14, 13);
			optP3Dv4.TabIndex = 24;
			optP3Dv4.TabStop = true;
			optP3Dv4.UseVisualStyleBackColor = true;
			cmdP3Dv4.Location = new System.Drawing.Point(476, 146);
			cmdP3Dv4.Name = "cmdP3Dv4";
			cmdP3Dv4.Size = new System.Drawing.Size(30, 20);
			cmdP3Dv4.TabIndex = 23;
			cmdP3Dv4.Text = "...";
			cmdP3Dv4.UseVisualStyleBackColor = true;
			cmdP3Dv4.Click += new System.EventHandler(cmdP3Dv4_Click);
			txtP3Dv4.Location = new System.Drawing.Point(120, 146);
			txtP3Dv4.Name = "txtP3Dv4";
			txtP3Dv4.Size = new System.Drawing.Size(350, 20);
			txtP3Dv4.TabIndex = 22;
			chkP3Dv4.AutoSize = true;
			chkP3Dv4.Location = new System.Drawing.Point(26, 148);
			chkP3Dv4.Name = "chkP3Dv4";
			chkP3Dv4.Size = new System.Drawing.Size(86, 17);
			chkP3Dv4.TabIndex = 21;
			chkP3Dv4.Text = "Prepar3D v4";
			chkP3Dv4.UseVisualStyleBackColor = true;
			optP3Dv3.AutoSize = true;
			optP3Dv3.Location = new System.Drawing.Point(6, 123);
			optP3Dv3.Name = "optP3Dv3";
			optP3Dv3.Size = new System.Drawing.Size(14, 13);
			optP3Dv3.TabIndex = 20;
			optP3Dv3.TabStop = true;
			optP3Dv3.UseVisualStyleBackColor = true;
			cmdP3Dv3.Location = new System.Drawing.Point(476, 120);
			cmdP3Dv3.Name = "cmdP3Dv3";
			cmdP3Dv3.Size = new System.Drawing.Size(30, 20);
			cmdP3Dv3.TabIndex = 19;
			cmdP3Dv3.Text = "...";
			cmdP3Dv3.UseVisualStyleBackColor = true;
			cmdP3Dv3.Click += new System.EventHandler(cmdP3Dv3_Click);
			txtP3Dv3.Location = new System.Drawing.Point(120, 120);
			txtP3Dv3.Name = "txtP3Dv3";
			txtP3Dv3.Size = new System.Drawing.Size(350, 20);
			txtP3Dv3.TabIndex = 18;
			chkP3Dv3.AutoSize = true;
			chkP3Dv3.Location = new System.Drawing.Point(26, 122);
			chkP3Dv3.Name = "chkP3Dv3";
			chkP3Dv3.Size = new System.Drawing.Size(86, 17);
			chkP3Dv3.TabIndex = 17;
			chkP3Dv3.Text = "Prepar3D v3";
			chkP3Dv3.UseVisualStyleBackColor = true;
			optP3Dv2.AutoSize = true;
			optP3Dv2.Location = new System.Drawing.Point(6, 100);
			optP3Dv2.Name = "optP3Dv2";
			optP3Dv2.Size = new System.Drawing.Size(14, 13);
			optP3Dv2.TabIndex = 16;
			optP3Dv2.TabStop = true;
			optP3Dv2.UseVisualStyleBackColor = true;
			optP3Dv1.AutoSize = true;
			optP3Dv1.Location = new System.Drawing.Point(6, 75);
			optP3Dv1.Name = "optP3Dv1";
			optP3Dv1.Size = new System.Drawing.Size(14, 13);
			optP3Dv1.TabIndex = 15;
			optP3Dv1.TabStop = true;
			optP3Dv1.UseVisualStyleBackColor = true;
			optFSX.AutoSize = true;
			optFSX.Location = new System.Drawing.Point(6, 48);
			optFSX.Name = "optFSX";
			optFSX.Size = new System.Drawing.Size(14, 13);
			optFSX.TabIndex = 14;
			optFSX.TabStop = true;
			optFSX.UseVisualStyleBackColor = true;
			optFS2004.AutoSize = true;
			optFS2004.Location = new System.Drawing.Point(6, 22);
			optFS2004.Name = "optFS2004";
			optFS2004.Size = new System.Drawing.Size(14, 13);
			optFS2004.TabIndex = 13;
			optFS2004.TabStop = true;
			optFS2004.UseVisualStyleBackColor = true;
			cmdP3Dv2.Location = new System.Drawing.Point(476, 97);
			cmdP3Dv2.Name = "cmdP3Dv2";
			cmdP3Dv2.Size = new System.Drawing.Size(30, 20);
			cmdP3Dv2.TabIndex = 11;
			cmdP3Dv2.Text = "...";
			cmdP3Dv2.UseVisualStyleBackColor = true;
			cmdP3Dv2.Click += new System.EventHandler(cmdP3Dv2_Click);
			txtP3Dv2.Location = new System.Drawing.Point(120, 97);
			txtP3Dv2.Name = "txtP3Dv2";
			txtP3Dv2.Size = new System.Drawing.Size(350, 20);
			txtP3Dv2.TabIndex = 10;
			chkP3Dv2.AutoSize = true;
			chkP3Dv2.Location = new System.Drawing.Point(26, 99);
			chkP3Dv2.Name = "chkP3Dv2";
			chkP3Dv2.Size = new System.Drawing.Size(86, 17);
			chkP3Dv2.TabIndex = 9;
			chkP3Dv2.Text = "Prepar3D v2";
			chkP3Dv2.UseVisualStyleBackColor = true;
			cmdP3Dv1.Location = new System.Drawing.Point(476, 71);
			cmdP3Dv1.Name = "cmdP3Dv1";
			cmdP3Dv1.Size = new System.Drawing.Size(30, 20);
			cmdP3Dv1.TabIndex = 8;
			cmdP3Dv1.Text = "...";
			cmdP3Dv1.UseVisualStyleBackColor = true;
			cmdP3Dv1.Click += new System.EventHandler(cmdP3Dv1_Click);
			txtP3Dv1.Location = new System.Drawing.Point(120, 71);
			txtP3Dv1.Name = "txtP3Dv1";
			txtP3Dv1.Size = new System.Drawing.Size(350, 20);
			txtP3Dv1.TabIndex = 7;
			chkP3Dv1.AutoSize = true;
			chkP3Dv1.Location = new System.Drawing.Point(26, 74);
			chkP3Dv1.Name = "chkP3Dv1";
			chkP3Dv1.Size = new System.Drawing.Size(86, 17);
			chkP3Dv1.TabIndex = 6;
			chkP3Dv1.Text = "Prepar3D v1";
			chkP3Dv1.UseVisualStyleBackColor = true;
			cmdFSX.Location = new System.Drawing.Point(476, 45);
			cmdFSX.Name = "cmdFSX";
			cmdFSX.Size = new System.Drawing.Size(30, 20);
			cmdFSX.TabIndex = 5;
			cmdFSX.Text = "...";
			cmdFSX.UseVisualStyleBackColor = true;
			cmdFSX.Click += new System.EventHandler(cmdFSX_Click);
			txtFSX.Location = new System.Drawing.Point(120, 45);
			txtFSX.Name = "txtFSX";
			txtFSX.Size = new System.Drawing.Size(350, 20);
			txtFSX.TabIndex = 4;
			chkFSX.AutoSize = true;
			chkFSX.Location = new System.Drawing.Point(26, 47);
			chkFSX.Name = "chkFSX";
			chkFSX.Size = new System.Drawing.Size(46, 17);
			chkFSX.TabIndex = 3;
			chkFSX.Text = "FSX";
			chkFSX.UseVisualStyleBackColor = true;
			cmdFS2004.Location = new System.Drawing.Point(476, 19);
			cmdFS2004.Name = "cmdFS2004";
			cmdFS2004.Size = new System.Drawing.Size(30, 20);
			cmdFS2004.TabIndex = 2;
			cmdFS2004.Text = "...";
			cmdFS2004.UseVisualStyleBackColor = true;
			cmdFS2004.Click += new System.EventHandler(cmdFS2004_Click);
			txtFS2004.Location = new System.Drawing.Point(120, 19);
			txtFS2004.Name = "txtFS2004";
			txtFS2004.Size = new System.Drawing.Size(350, 20);
			txtFS2004.TabIndex = 1;
			chkFS2004.AutoSize = true;
			chkFS2004.Location = new System.Drawing.Point(26, 21);
			chkFS2004.Name = "chkFS2004";
			chkFS2004.Size = new System.Drawing.Size(63, 17);
			chkFS2004.TabIndex = 0;
			chkFS2004.Text = "FS2004";
			chkFS2004.UseVisualStyleBackColor = true;
			grpBGLComp.Controls.Add(label11);
			grpBGLComp.Controls.Add(cmdFS2004MakeMDL);
			grpBGLComp.Controls.Add(txtFS2004MakeMDL);
			grpBGLComp.Controls.Add(label10);
			grpBGLComp.Controls.Add(cmdFSPackageToolPath);
			grpBGLComp.Controls.Add(txtFSPackageToolPath);
			grpBGLComp.Controls.Add(label7);
			grpBGLComp.Controls.Add(cmdP3Dv4XtoMDL);
			grpBGLComp.Controls.Add(txtP3Dv4XtoMDL);
			grpBGLComp.Controls.Add(label8);
			grpBGLComp.Controls.Add(label9);
			grpBGLComp.Controls.Add(cmdP3Dv2XtoMDL);
			grpBGLComp.Controls.Add(txtP3Dv2XtoMDL);
			grpBGLComp.Controls.Add(cmdFSXXtoMDL);
			grpBGLComp.Controls.Add(txtFSXXtoMDL);
			grpBGLComp.Controls.Add(label6);
			grpBGLComp.Controls.Add(cmdP3Dv4BGLComp);
			grpBGLComp.Controls.Add(txtP3Dv4BGLComp);
			grpBGLComp.Controls.Add(label5);
			grpBGLComp.Controls.Add(cmdShp2VecPath);
			grpBGLComp.Controls.Add(txtShp2VecPath);
			grpBGLComp.Controls.Add(label4);
			grpBGLComp.Controls.Add(cmdResamplePath);
			grpBGLComp.Controls.Add(txtResamplePath);
			grpBGLComp.Controls.Add(label3);
			grpBGLComp.Controls.Add(label2);
			grpBGLComp.Controls.Add(label1);
			grpBGLComp.Controls.Add(cmdP3Dv2BGLComp);
			grpBGLComp.Controls.Add(txtP3Dv2BGLComp);
			grpBGLComp.Controls.Add(cmdFSXBGLComp);
			grpBGLComp.Controls.Add(txtFSXBGLComp);
			grpBGLComp.Controls.Add(cmdFS2004BGLComp);
			grpBGLComp.Controls.Add(txtFS2004BGLComp);
			grpBGLComp.Location = new System.Drawing.Point(12, 245);
			grpBGLComp.Name = "grpBGLComp";
			grpBGLComp.Size = new System.Drawing.Size(517, 316);
			grpBGLComp.TabIndex = 1;
			grpBGLComp.TabStop = false;
			grpBGLComp.Text = "Tool paths";
			label11.AutoSize = true;
			label11.Location = new System.Drawing.Point(5, 126);
			label11.Name = "label11";
			label11.Size = new System.Drawing.Size(97, 13);
			label11.TabIndex = 52;
			label11.Text = "FS2004 MakeMDL";
			cmdFS2004MakeMDL.Location = new System.Drawing.Point(476, 123);
			cmdFS2004MakeMDL.Name = "cmdFS2004MakeMDL";
			cmdFS2004MakeMDL.Size = new System.Drawing.Size(30, 20);
			cmdFS2004MakeMDL.TabIndex = 51;
			cmdFS2004MakeMDL.Text = "...";
			cmdFS2004MakeMDL.UseVisualStyleBackColor = true;
			cmdFS2004MakeMDL.Click += new System.EventHandler(cmdFS2004MakeMDL_Click);
			txtFS2004MakeMDL.Location = new System.Drawing.Point(136, 123);
			txtFS2004MakeMDL.Name = "txtFS2004MakeMDL";
			txtFS2004MakeMDL.Size = new System.Drawing.Size(334, 20);
			txtFS2004MakeMDL.TabIndex = 50;
			label10.AutoSize = true;
			label10.Location = new System.Drawing.Point(5, 283);
			label10.Name = "label10";
			label10.Size = new System.Drawing.Size(106, 13);
			label10.TabIndex = 49;
			label10.Text = "MSFS fspackagetool";
			cmdFSPackageToolPath.Location = new System.Drawing.Point(475, 280);
			cmdFSPackageToolPath.Name = "cmdFSPackageToolPath";
			cmdFSPackageToolPath.Size = new System.Drawing.Size(30, 20);
			cmdFSPackageToolPath.TabIndex = 48;
			cmdFSPackageToolPath.Text = "...";
			cmdFSPackageToolPath.UseVisualStyleBackColor = true;
			cmdFSPackageToolPath.Click += new System.EventHandler(cmdFSPackageToolPath_Click);
			txtFSPackageToolPath.Location = new System.Drawing.Point(134, 280);
			txtFSPackageToolPath.Name = "txtFSPackageToolPath";
			txtFSPackageToolPath.Size = new System.Drawing.Size(336, 20);
			txtFSPackageToolPath.TabIndex = 47;
			label7.AutoSize = true;
			label7.Location = new System.Drawing.Point(4, 205);
			label7.Name = "label7";
			label7.Size = new System.Drawing.Size(109, 13);
			label7.TabIndex = 46;
			label7.Text = "Prepar3D v4 XtoMDL";
			cmdP3Dv4XtoMDL.Location = new System.Drawing.Point(476, 201);
			cmdP3Dv4XtoMDL.Name = "cmdP3Dv4XtoMDL";
			cmdP3Dv4XtoMDL.Size = new System.Drawing.Size(30, 20);
			cmdP3Dv4XtoMDL.TabIndex = 45;
			cmdP3Dv4XtoMDL.Text = "...";
			cmdP3Dv4XtoMDL.UseVisualStyleBackColor = true;
			cmdP3Dv4XtoMDL.Click += new System.EventHandler(cmdP3Dv4XtoMDL_Click);
			txtP3Dv4XtoMDL.Location = new System.Drawing.Point(135, 201);
			txtP3Dv4XtoMDL.Name = "txtP3Dv4XtoMDL";
			txtP3Dv4XtoMDL.Size = new System.Drawing.Size(335, 20);
			txtP3Dv4XtoMDL.TabIndex = 44;
			label8.AutoSize = true;
			label8.Location = new System.Drawing.Point(5, 179);
			label8.Name = "label8";
			label8.Size = new System.Drawing.Size(109, 13);
			label8.TabIndex = 43;
			label8.Text = "Prepar3D v2 XtoMDL";
			label9.AutoSize = true;
			label9.Location = new System.Drawing.Point(5, 152);
			label9.Name = "label9";
			label9.Size = new System.Drawing.Size(69, 13);
			label9.TabIndex = 42;
			label9.Text = "FSX XtoMDL";
			cmdP3Dv2XtoMDL.Location = new System.Drawing.Point(477, 175);
			cmdP3Dv2XtoMDL.Name = "cmdP3Dv2XtoMDL";
			cmdP3Dv2XtoMDL.Size = new System.Drawing.Size(30, 20);
			cmdP3Dv2XtoMDL.TabIndex = 41;
			cmdP3Dv2XtoMDL.Text = "...";
			cmdP3Dv2XtoMDL.UseVisualStyleBackColor = true;
			cmdP3Dv2XtoMDL.Click += new System.EventHandler(cmdP3Dv2XtoMDL_Click);
			txtP3Dv2XtoMDL.Location = new System.Drawing.Point(136, 175);
			txtP3Dv2XtoMDL.Name = "txtP3Dv2XtoMDL";
			txtP3Dv2XtoMDL.Size = new System.Drawing.Size(335, 20);
			txtP3Dv2XtoMDL.TabIndex = 40;
			cmdFSXXtoMDL.Location = new System.Drawing.Point(476, 149);
			cmdFSXXtoMDL.Name = "cmdFSXXtoMDL";
			cmdFSXXtoMDL.Size = new System.Drawing.Size(30, 20);
			cmdFSXXtoMDL.TabIndex = 39;
			cmdFSXXtoMDL.Text = "...";
			cmdFSXXtoMDL.UseVisualStyleBackColor = true;
			cmdFSXXtoMDL.Click += new System.EventHandler(cmdFSXXtoMDL_Click);
			txtFSXXtoMDL.Location = new System.Drawing.Point(136, 149);
			txtFSXXtoMDL.Name = "txtFSXXtoMDL";
			txtFSXXtoMDL.Size = new System.Drawing.Size(334, 20);
			txtFSXXtoMDL.TabIndex = 38;
			label6.AutoSize = true;
			label6.Location = new System.Drawing.Point(4, 101);
			label6.Name = "label6";
			label6.Size = new System.Drawing.Size(118, 13);
			label6.TabIndex = 37;
			label6.Text = "Prepar3D v4 BGLComp";
			cmdP3Dv4BGLComp.Location = new System.Drawing.Point(476, 97);
			cmdP3Dv4BGLComp.Name = "cmdP3Dv4BGLComp";
			cmdP3Dv4BGLComp.Size = new System.Drawing.Size(30, 20);
			cmdP3Dv4BGLComp.TabIndex = 36;
			cmdP3Dv4BGLComp.Text = "...";
			cmdP3Dv4BGLComp.UseVisualStyleBackColor = true;
			cmdP3Dv4BGLComp.Click += new System.EventHandler(cmdP3Dv4BGLComp_Click);
			txtP3Dv4BGLComp.Location = new System.Drawing.Point(135, 97);
			txtP3Dv4BGLComp.Name = "txtP3Dv4BGLComp";
			txtP3Dv4BGLComp.Size = new System.Drawing.Size(335, 20);
			txtP3Dv4BGLComp.TabIndex = 35;
			label5.AutoSize = true;
			label5.Location = new System.Drawing.Point(7, 232);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(50, 13);
			label5.TabIndex = 34;
			label5.Text = "Shp2vec";
			cmdShp2VecPath.Location = new System.Drawing.Point(476, 227);
			cmdShp2VecPath.Name = "cmdShp2VecPath";
			cmdShp2VecPath.Size = new System.Drawing.Size(29, 20);
			cmdShp2VecPath.TabIndex = 33;
			cmdShp2VecPath.Text = "...";
			cmdShp2VecPath.UseVisualStyleBackColor = true;
			cmdShp2VecPath.Click += new System.EventHandler(CmdShp2VecPathClick);
			txtShp2VecPath.Location = new System.Drawing.Point(135, 228);
			txtShp2VecPath.Name = "txtShp2VecPath";
			txtShp2VecPath.Size = new System.Drawing.Size(335, 20);
			txtShp2VecPath.TabIndex = 32;
			label4.AutoSize = true;
			label4.Location = new System.Drawing.Point(6, 257);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(54, 13);
			label4.TabIndex = 31;
			label4.Text = "Resample";
			cmdResamplePath.Location = new System.Drawing.Point(476, 254);
			cmdResamplePath.Name = "cmdResamplePath";
			cmdResamplePath.Size = new System.Drawing.Size(30, 20);
			cmdResamplePath.TabIndex = 30;
			cmdResamplePath.Text = "...";
			cmdResamplePath.UseVisualStyleBackColor = true;
			cmdResamplePath.Click += new System.EventHandler(CmdResamplePathClick);
			txtResamplePath.Location = new System.Drawing.Point(135, 254);
			txtResamplePath.Name = "txtResamplePath";
			txtResamplePath.Size = new System.Drawing.Size(336, 20);
			txtResamplePath.TabIndex = 29;
			label3.AutoSize = true;
			label3.Location = new System.Drawing.Point(5, 75);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(118, 13);
			label3.TabIndex = 28;
			label3.Text = "Prepar3D v2 BGLComp";
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(5, 48);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(78, 13);
			label2.TabIndex = 27;
			label2.Text = "FSX BGLComp";
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(7, 22);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(95, 13);
			label1.TabIndex = 26;
			label1.Text = "FS2004 BGLComp";
			cmdP3Dv2BGLComp.Location = new System.Drawing.Point(477, 71);
			cmdP3Dv2BGLComp.Name = "cmdP3Dv2BGLComp";
			cmdP3Dv2BGLComp.Size = new System.Drawing.Size(30, 20);
			cmdP3Dv2BGLComp.TabIndex = 25;
			cmdP3Dv2BGLComp.Text = "...";
			cmdP3Dv2BGLComp.UseVisualStyleBackColor = true;
			cmdP3Dv2BGLComp.Click += new System.EventHandler(cmdP3Dv2BGLComp_Click);
			txtP3Dv2BGLComp.Location = new System.Drawing.Point(136, 71);
			txtP3Dv2BGLComp.Name = "txtP3Dv2BGLComp";
			txtP3Dv2BGLComp.Size = new System.Drawing.Size(335, 20);
			txtP3Dv2BGLComp.TabIndex = 24;
			cmdFSXBGLComp.Location = new System.Drawing.Point(476, 45);
			cmdFSXBGLComp.Name = "cmdFSXBGLComp";
			cmdFSXBGLComp.Size = new System.Drawing.Size(30, 20);
			cmdFSXBGLComp.TabIndex = 19;
			cmdFSXBGLComp.Text = "...";
			cmdFSXBGLComp.UseVisualStyleBackColor = true;
			cmdFSXBGLComp.Click += new System.EventHandler(cmdFsxBglComp_Click);
			txtFSXBGLComp.Location = new System.Drawing.Point(136, 45);
			txtFSXBGLComp.Name = "txtFSXBGLComp";
			txtFSXBGLComp.Size = new System.Drawing.Size(334, 20);
			txtFSXBGLComp.TabIndex = 18;
			cmdFS2004BGLComp.Location = new System.Drawing.Point(476, 19);
			cmdFS2004BGLComp.Name = "cmdFS2004BGLComp";
			cmdFS2004BGLComp.Size = new System.Drawing.Size(30, 20);
			cmdFS2004BGLComp.TabIndex = 16;
			cmdFS2004BGLComp.Text = "...";
			cmdFS2004BGLComp.UseVisualStyleBackColor = true;
			cmdFS2004BGLComp.Click += new System.EventHandler(cmdFS2004BGLComp_Click);
			txtFS2004BGLComp.Location = new System.Drawing.Point(136, 19);
			txtFS2004BGLComp.Name = "txtFS2004BGLComp";
			txtFS2004BGLComp.Size = new System.Drawing.Size(334, 20);
			txtFS2004BGLComp.TabIndex = 15;
			cmdSave.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			cmdSave.Location = new System.Drawing.Point(454, 698);
			cmdSave.Name = "cmdSave";
			cmdSave.Size = new System.Drawing.Size(75, 23);
			cmdSave.TabIndex = 2;
			cmdSave.Text = "Save";
			cmdSave.UseVisualStyleBackColor = true;
			cmdSave.Click += new System.EventHandler(cmdSave_Click);
			cmdCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			cmdCancel.Location = new System.Drawing.Point(372, 697);
			cmdCancel.Name = "cmdCancel";
			cmdCancel.Size = new System.Drawing.Size(75, 23);
			cmdCancel.TabIndex = 3;
			cmdCancel.Text = "Cancel";
			cmdCancel.UseVisualStyleBackColor = true;
			cmdCancel.Click += new System.EventHandler(cmdCancel_Click);
			grpCheckStartup.Controls.Add(chkExperimentalSteps);
			grpCheckStartup.Controls.Add(chkUpdateUnstable);
			grpCheckStartup.Controls.Add(chkCheckUpdate);
			grpCheckStartup.Controls.Add(chkCheckOptions);
			grpCheckStartup.Location = new System.Drawing.Point(9, 623);
			grpCheckStartup.Name = "grpCheckStartup";
			grpCheckStartup.Size = new System.Drawing.Size(517, 69);
			grpCheckStartup.TabIndex = 4;
			grpCheckStartup.TabStop = false;
			grpCheckStartup.Text = "Other";
			chkExperimentalSteps.AutoSize = true;
			chkExperimentalSteps.Location = new System.Drawing.Point(290, 19);
			chkExperimentalSteps.Name = "chkExperimentalSteps";
			chkExperimentalSteps.Size = new System.Drawing.Size(135, 17);
			chkExperimentalSteps.TabIndex = 3;
			chkExperimentalSteps.Text = "Use experimental steps";
			chkExperimentalSteps.UseVisualStyleBackColor = true;
			chkUpdateUnstable.AutoSize = true;
			chkUpdateUnstable.Location = new System.Drawing.Point(290, 42);
			chkUpdateUnstable.Name = "chkUpdateUnstable";
			chkUpdateUnstable.Size = new System.Drawing.Size(146, 17);
			chkUpdateUnstable.TabIndex = 2;
			chkUpdateUnstable.Text = "Include unstable releases";
			chkUpdateUnstable.UseVisualStyleBackColor = true;
			chkCheckUpdate.AutoSize = true;
			chkCheckUpdate.Location = new System.Drawing.Point(6, 42);
			chkCheckUpdate.Name = "chkCheckUpdate";
			chkCheckUpdate.Size = new System.Drawing.Size(252, 17);
			chkCheckUpdate.TabIndex = 1;
			chkCheckUpdate.Text = "Check if a newer version of scenProc is availble";
			chkCheckUpdate.UseVisualStyleBackColor = true;
			chkCheckOptions.AutoSize = true;
			chkCheckOptions.Location = new System.Drawing.Point(6, 19);
			chkCheckOptions.Name = "chkCheckOptions";
			chkCheckOptions.Size = new System.Drawing.Size(145, 17);
			chkCheckOptions.TabIndex = 0;
			chkCheckOptions.Text = "Check if options are valid";
			chkCheckOptions.UseVisualStyleBackColor = true;
			groupBox2.Controls.Add(cmdAF2Path);
			groupBox2.Controls.Add(txtAF2Path);
			groupBox2.Location = new System.Drawing.Point(9, 567);
			groupBox2.Name = "groupBox2";
			groupBox2.Size = new System.Drawing.Size(517, 49);
			groupBox2.TabIndex = 20;
			groupBox2.TabStop = false;
			groupBox2.Text = "AF2 path";
			cmdAF2Path.Location = new System.Drawing.Point(476, 19);
			cmdAF2Path.Name = "cmdAF2Path";
			cmdAF2Path.Size = new System.Drawing.Size(30, 20);
			cmdAF2Path.TabIndex = 18;
			cmdAF2Path.Text = "...";
			cmdAF2Path.UseVisualStyleBackColor = true;
			cmdAF2Path.Click += new System.EventHandler(cmdAF2Path_Click);
			txtAF2Path.Location = new System.Drawing.Point(5, 19);
			txtAF2Path.Name = "txtAF2Path";
			txtAF2Path.Size = new System.Drawing.Size(465, 20);
			txtAF2Path.TabIndex = 17;
			optP3Dv6.AutoSize = true;
			optP3Dv6.Location = new System.Drawing.Point(6, 201);
			optP3Dv6.Name = "optP3Dv6";
			optP3Dv6.Size = new System.Drawing.Size(14, 13);
			optP3Dv6.TabIndex = 32;
			optP3Dv6.TabStop = true;
			optP3Dv6.UseVisualStyleBackColor = true;
			cmdP3Dv6.Location = new System.Drawing.Point(488, 211);
			cmdP3Dv6.Name = "cmdP3Dv6";
			cmdP3Dv6.Size = new System.Drawing.Size(30, 20);
			cmdP3Dv6.TabIndex = 31;
			cmdP3Dv6.Text = "...";
			cmdP3Dv6.UseVisualStyleBackColor = true;
			cmdP3Dv6.Click += new System.EventHandler(cmdP3Dv6_Click);
			txtP3Dv6.Location = new System.Drawing.Point(132, 211);
			txtP3Dv6.Name = "txtP3Dv6";
			txtP3Dv6.Size = new System.Drawing.Size(350, 20);
			txtP3Dv6.TabIndex = 30;
			chkP3Dv6.AutoSize = true;
			chkP3Dv6.Location = new System.Drawing.Point(38, 213);
			chkP3Dv6.Name = "chkP3Dv6";
			chkP3Dv6.Size = new System.Drawing.Size(86, 17);
			chkP3Dv6.TabIndex = 29;
			chkP3Dv6.Text = "Prepar3D v6";
			chkP3Dv6.UseVisualStyleBackColor = true;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(538, 731);
			grpAutoCompletion.Controls.Add(optP3Dv6);
			base.Controls.Add(groupBox2);
			base.Controls.Add(cmdP3Dv6);
			base.Controls.Add(txtP3Dv6);
			base.Controls.Add(grpCheckStartup);
			base.Controls.Add(chkP3Dv6);
			base.Controls.Add(cmdCancel);
			base.Controls.Add(cmdSave);
			base.Controls.Add(grpBGLComp);
			base.Controls.Add(grpAutoCompletion);
			base.Icon = (System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon");
			MaximumSize = new System.Drawing.Size(554, 770);
			MinimumSize = new System.Drawing.Size(554, 770);
			base.Name = "OptionsForm";
			base.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			Text = "Options";
			grpAutoCompletion.ResumeLayout(false);
			grpAutoCompletion.PerformLayout();
			grpBGLComp.ResumeLayout(false);
			grpBGLComp.PerformLayout();
			grpCheckStartup.ResumeLayout(false);
			grpCheckStartup.PerformLayout();
			groupBox2.ResumeLayout(false);
			groupBox2.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
