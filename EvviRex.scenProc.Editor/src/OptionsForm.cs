/*
 * Lets the user edit simulator folders, tool executable paths, auto completion flags, the
 * preferred simulator version and startup flags, held in two settings objects and three settings
 * wrappers. The constructor builds the controls, then fills them: flags from the settings objects,
 * and paths from the wrappers after their AutoDetectSettings calls, each box only when its path
 * exists on disk. Each "..." button opens a folder or file dialog that writes into its box. Save
 * runs AreSettingsValid, which colours the checked boxes, and calls SaveSettings to copy every
 * control back only if all checks pass. Cancel writes nothing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EvviRex.scenProc.DataModel;
using EvviRex.Object.Writer;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using EvviRex.Utils.AF2;

namespace EvviRex.scenProc.Editor {
    /// <summary>
    /// Closing the window with its title bar button skips SaveSettings, just as Cancel does, and
    /// under ShowDialog that close reports DialogResult.Cancel.
    /// </summary>
    public class OptionsForm : FormMemory {
        /// <summary>
        /// No code in this class assigns it, so it stays null and Dispose skips its branch.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Each tool row is a Label, a TextBox holding an executable path and a "..." Button whose
        /// Click handler opens a file dialog for that box.
        /// </summary>
        private Label label14;
        private Button cmdP3Dv44XtoMDL;
        private TextBox txtP3Dv44XtoMDL;
        private Label label13;
        private Button cmdP3Dv44BGLComp;
        private TextBox txtP3Dv44BGLComp;
        private Label label12;
        private Button cmd2024FsPackageTool;
        private TextBox txt2024FsPackageToolPath;
        private Label label11;
        private Button cmdFS2004MakeMDL;
        private TextBox txtFS2004MakeMDL;
        /// <summary>
        /// Each simulator row has a RadioButton for the preferred version, a CheckBox for auto
        /// completion, a TextBox for the folder and a "..." Button that opens a folder dialog.
        /// </summary>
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
        private CheckBox chkExperimentalSteps;
        private CheckBox chkCheckOptions;
        private CheckBox chkCheckUpdate;
        /// <summary>
        /// Each of the eight simulator check boxes is saved as that simulator's auto completion
        /// flag. In AreSettingsValid it also decides whether its row's folder must exist.
        /// </summary>
        private CheckBox chkFS2004;
        private CheckBox chkFSX;
        private CheckBox chkP3Dv1;
        private CheckBox chkP3Dv2;
        private CheckBox chkP3Dv3;
        private CheckBox chkP3Dv4;
        private CheckBox chkP3Dv5;
        /// <summary>
        /// This flag is stored independently of chkCheckUpdate, and nothing in this form disables
        /// it when update checks are turned off.
        /// </summary>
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
        /// All eight radio buttons, including optP3Dv6, are children of grpAutoCompletion, so a
        /// user click on one unchecks the others.
        /// </summary>
        private RadioButton optFS2004;
        private RadioButton optFSX;
        private RadioButton optP3Dv1;
        private RadioButton optP3Dv2;
        private RadioButton optP3Dv3;
        private RadioButton optP3Dv4;
        private RadioButton optP3Dv5;
        /// <summary>
        /// InitFsPaths fills this box and SaveSettings writes it to AF2SettingsWrapper.AF2Path. It
        /// has no check in AreSettingsValid, so its text is saved as typed and never turns red.
        /// </summary>
        private TextBox txtAF2Path;
        private TextBox txtFS2004;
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
        /// InitSettings has to run after InitializeComponent, because it writes straight into the
        /// check boxes, radio buttons and text boxes that InitializeComponent creates.
        /// </summary>
        public OptionsForm() : base(554, 850) {
            InitializeComponent();
            InitSettings();
        }

        #region Init settings
        /// <summary>
        /// Runs detection, then copies each simulator and AF2 folder into its box only when that
        /// folder exists on disk. A box whose folder does not exist keeps the text it already has,
        /// which is empty on first load.
        /// </summary>
        private void InitFsPaths() {
            // AutoDetectSettings runs before any property is read, so each Directory.Exists test
            // below sees the values as they stand after detection.
            FsUtilsSettingsWrapper.AutoDetectSettings();
            // Directory.Exists is false for null, for empty text and for a path that names a file,
            // so each of these leaves the box as it is. For example, a stored FS2004 path that
            // points at an .exe does not appear in txtFS2004.
            if (Directory.Exists(FsUtilsSettingsWrapper.Fs2004Path))
                txtFS2004.Text = FsUtilsSettingsWrapper.Fs2004Path;

            if (Directory.Exists(FsUtilsSettingsWrapper.FsxPath))
                txtFSX.Text = FsUtilsSettingsWrapper.FsxPath;

            if (Directory.Exists(FsUtilsSettingsWrapper.P3DPath))
                txtP3Dv1.Text = FsUtilsSettingsWrapper.P3DPath;

            if (Directory.Exists(FsUtilsSettingsWrapper.P3Dv2Path))
                txtP3Dv2.Text = FsUtilsSettingsWrapper.P3Dv2Path;

            if (Directory.Exists(FsUtilsSettingsWrapper.P3Dv3Path))
                txtP3Dv3.Text = FsUtilsSettingsWrapper.P3Dv3Path;

            if (Directory.Exists(FsUtilsSettingsWrapper.P3Dv4Path))
                txtP3Dv4.Text = FsUtilsSettingsWrapper.P3Dv4Path;

            if (Directory.Exists(FsUtilsSettingsWrapper.P3Dv5Path))
                txtP3Dv5.Text = FsUtilsSettingsWrapper.P3Dv5Path;

            if (Directory.Exists(FsUtilsSettingsWrapper.P3Dv6Path))
                txtP3Dv6.Text = FsUtilsSettingsWrapper.P3Dv6Path;

            // The AF2 folder comes from its own wrapper but follows the same exists-or-skip rule.
            if (Directory.Exists(AF2SettingsWrapper.AF2Path))
                txtAF2Path.Text = AF2SettingsWrapper.AF2Path;
        }

        /// <summary>
        /// Works like InitFsPaths, but tests with File.Exists because these values are executables,
        /// not folders. A missing tool leaves its box unchanged, so the user sees a blank field
        /// rather than a stale path.
        /// </summary>
        private void InitCompilerPaths() {

            // The order matches InitFsPaths: detection runs first, then each File.Exists test
            // reads the property as it stands afterwards.
            ObjectWriterSettingsWrapper.AutoDetectSettings();
            // File.Exists is false for a folder, so a tool setting that names a directory leaves
            // its box empty on load, since InitializeComponent gives every box no text.
            if (File.Exists(ObjectWriterSettingsWrapper.FS2004_BGLCompPath))
                txtFS2004BGLComp.Text = ObjectWriterSettingsWrapper.FS2004_BGLCompPath;

            if (File.Exists(ObjectWriterSettingsWrapper.FSX_BGLCompPath))
                txtFSXBGLComp.Text = ObjectWriterSettingsWrapper.FSX_BGLCompPath;

            if (File.Exists(ObjectWriterSettingsWrapper.P3Dv2_BGLCompPath))
                txtP3Dv2BGLComp.Text = ObjectWriterSettingsWrapper.P3Dv2_BGLCompPath;

            if (File.Exists(ObjectWriterSettingsWrapper.P3Dv4_BGLCompPath))
                txtP3Dv4BGLComp.Text = ObjectWriterSettingsWrapper.P3Dv4_BGLCompPath;

            if (File.Exists(ObjectWriterSettingsWrapper.P3Dv44_BGLCompPath))
                txtP3Dv44BGLComp.Text = ObjectWriterSettingsWrapper.P3Dv44_BGLCompPath;

            // FS2004 has a MakeMDL path, while FSX, P3Dv2, P3Dv4 and P3Dv4.4 each have an XtoMDL
            // path, so there are five model tool boxes in all.
            if (File.Exists(ObjectWriterSettingsWrapper.MakeMDLPath))
                txtFS2004MakeMDL.Text = ObjectWriterSettingsWrapper.MakeMDLPath;

            if (File.Exists(ObjectWriterSettingsWrapper.FSX_XtoMDLPath))
                txtFSXXtoMDL.Text = ObjectWriterSettingsWrapper.FSX_XtoMDLPath;

            if (File.Exists(ObjectWriterSettingsWrapper.P3Dv2_XtoMDLPath))
                txtP3Dv2XtoMDL.Text = ObjectWriterSettingsWrapper.P3Dv2_XtoMDLPath;

            if (File.Exists(ObjectWriterSettingsWrapper.P3Dv4_XtoMDLPath))
                txtP3Dv4XtoMDL.Text = ObjectWriterSettingsWrapper.P3Dv4_XtoMDLPath;

            if (File.Exists(ObjectWriterSettingsWrapper.P3Dv44_XtoMDLPath))
                txtP3Dv44XtoMDL.Text = ObjectWriterSettingsWrapper.P3Dv44_XtoMDLPath;

            if (File.Exists(ObjectWriterSettingsWrapper.shp2vecPath))
                txtShp2VecPath.Text = ObjectWriterSettingsWrapper.shp2vecPath;

            if (File.Exists(ObjectWriterSettingsWrapper.resamplePath))
                txtResamplePath.Text = ObjectWriterSettingsWrapper.resamplePath;

            if (File.Exists(ObjectWriterSettingsWrapper.Msfs2020FsPackageToolPath))
                txtFSPackageToolPath.Text = ObjectWriterSettingsWrapper.Msfs2020FsPackageToolPath;

            if (File.Exists(ObjectWriterSettingsWrapper.Msfs2024FsPackageToolPath))
                txt2024FsPackageToolPath.Text = ObjectWriterSettingsWrapper.Msfs2024FsPackageToolPath;
        }

        /// <summary>
        /// This method only fills controls and colours no box, so red text first appears when Save
        /// is pressed with an invalid value.
        /// </summary>
        private void InitScenProcOptions() {
            // Each auto completion check box mirrors one stored flag, and SaveSettings writes that
            // flag back. Add a new simulator in both places.
            chkFS2004.Checked = global::EvviRex.scenProc.Editor.scenProcSettings.Default.FS2004_AutoComplete;
            chkFSX.Checked = global::EvviRex.scenProc.Editor.scenProcSettings.Default.FSX_AutoComplete;
            chkP3Dv1.Checked = global::EvviRex.scenProc.Editor.scenProcSettings.Default.P3Dv1_AutoComplete;
            chkP3Dv2.Checked = global::EvviRex.scenProc.Editor.scenProcSettings.Default.P3Dv2_AutoComplete;
            chkP3Dv3.Checked = global::EvviRex.scenProc.Editor.scenProcSettings.Default.P3Dv3_AutoComplete;
            chkP3Dv4.Checked = global::EvviRex.scenProc.Editor.scenProcSettings.Default.P3Dv4_AutoComplete;
            chkP3Dv5.Checked = global::EvviRex.scenProc.Editor.scenProcSettings.Default.P3Dv5_AutoComplete;
            chkP3Dv6.Checked = global::EvviRex.scenProc.Editor.scenProcSettings.Default.P3Dv6_AutoComplete;

            // The control and setting names differ: chkCheckOptions maps to CheckPathAtStartup,
            // chkCheckUpdate to CheckForUpdateAtStartUp and chkUpdateUnstable to
            // CheckForUpdateUnstable, both here and in SaveSettings.
            chkCheckOptions.Checked = global::EvviRex.scenProc.Editor.scenProcSettings.Default.CheckPathAtStartup;
            chkCheckUpdate.Checked = global::EvviRex.scenProc.Editor.scenProcSettings.Default.CheckForUpdateAtStartUp;
            chkUpdateUnstable.Checked = global::EvviRex.scenProc.Editor.scenProcSettings.Default.CheckForUpdateUnstable;
            // This flag lives in the data model settings, not the editor settings, so it is loaded
            // and saved separately from the flags around it.
            chkExperimentalSteps.Checked = scenProcDataModelSettings.Default.UseExperimentalSteps;

            // The switch has no default branch. If the stored version matches no case, every radio
            // button stays unchecked. SaveSettings then leaves PreferredVersion as it was.
            switch (global::EvviRex.scenProc.Editor.scenProcSettings.Default.PreferredVersion) {
                // Prepar3D v1 is FsVersion.Prepar3D with no version suffix, both here and in
                // SaveSettings, while every other Prepar3D case name carries its number.
                case FsVersion.FS2004:
                    optFS2004.Checked = true;
                    break;
                case FsVersion.FSX:
                    optFSX.Checked = true;
                    break;
                case FsVersion.Prepar3D:
                    optP3Dv1.Checked = true;
                    break;
                case FsVersion.Prepar3Dv2:
                    optP3Dv2.Checked = true;
                    break;
                case FsVersion.Prepar3Dv3:
                    optP3Dv3.Checked = true;
                    break;
                case FsVersion.Prepar3Dv4:
                    optP3Dv4.Checked = true;
                    break;
                case FsVersion.Prepar3Dv5:
                    optP3Dv5.Checked = true;
                    break;
                case FsVersion.Prepar3Dv6:
                    optP3Dv6.Checked = true;
                    break;

            }
        }

        /// <summary>
        /// Startup flags and the preferred version load first, then the folder paths, then the tool
        /// paths. Each step fills its own controls, so the three steps do not overwrite each other.
        /// </summary>
        private void InitSettings() {
            InitScenProcOptions();
            InitFsPaths();
            InitCompilerPaths();
        }
        #endregion

        #region Save settings
        /// <summary>
        /// Call this only after AreSettingsValid has passed. It writes every value without checking
        /// it again.
        /// </summary>
        private void SaveSettings() {
            // Every flag is assigned unconditionally, so an unticked box stores false rather than
            // keeping the old value.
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

            // These are separate ifs, not else-ifs. If no radio button is checked,
            // PreferredVersion keeps its stored value. If more than one is checked, the last
            // matching line wins.
            if (optFS2004.Checked) scenProcSettings.Default.PreferredVersion = FsVersion.FS2004;
            if (optFSX.Checked) scenProcSettings.Default.PreferredVersion = FsVersion.FSX;
            if (optP3Dv1.Checked) scenProcSettings.Default.PreferredVersion = FsVersion.Prepar3D;
            if (optP3Dv2.Checked) scenProcSettings.Default.PreferredVersion = FsVersion.Prepar3Dv2;
            if (optP3Dv3.Checked) scenProcSettings.Default.PreferredVersion = FsVersion.Prepar3Dv3;
            if (optP3Dv4.Checked) scenProcSettings.Default.PreferredVersion = FsVersion.Prepar3Dv4;
            if (optP3Dv5.Checked) scenProcSettings.Default.PreferredVersion = FsVersion.Prepar3Dv5;
            if (optP3Dv6.Checked) scenProcSettings.Default.PreferredVersion = FsVersion.Prepar3Dv6;

            scenProcDataModelSettings.Default.UseExperimentalSteps = chkExperimentalSteps.Checked;

            // Detection runs before the assignments. Every box value is then written over whatever
            // detection produced, so the user's text is what remains. An empty box is stored as an
            // empty path, not replaced by a detected one.
            FsUtilsSettingsWrapper.AutoDetectSettings();
            // Each box text is passed on as typed, with no trimming here. For example, a box
            // holding "D:\P3D " passes that trailing space to the setter.
            FsUtilsSettingsWrapper.Fs2004Path = txtFS2004.Text;
            FsUtilsSettingsWrapper.FsxPath = txtFSX.Text;
            FsUtilsSettingsWrapper.P3DPath = txtP3Dv1.Text;
            FsUtilsSettingsWrapper.P3Dv2Path = txtP3Dv2.Text;
            FsUtilsSettingsWrapper.P3Dv3Path = txtP3Dv3.Text;
            FsUtilsSettingsWrapper.P3Dv4Path = txtP3Dv4.Text;
            FsUtilsSettingsWrapper.P3Dv5Path = txtP3Dv5.Text;
            FsUtilsSettingsWrapper.P3Dv6Path = txtP3Dv6.Text;

            // Same order as above for the tool paths: detect first, then write each box over the
            // result.
            ObjectWriterSettingsWrapper.AutoDetectSettings();

            // Only five BGLComp paths are written: FS2004, FSX, P3Dv2, P3Dv4 and P3Dv4.4.
            ObjectWriterSettingsWrapper.FS2004_BGLCompPath = txtFS2004BGLComp.Text;
            ObjectWriterSettingsWrapper.FSX_BGLCompPath = txtFSXBGLComp.Text;
            ObjectWriterSettingsWrapper.P3Dv2_BGLCompPath = txtP3Dv2BGLComp.Text;
            ObjectWriterSettingsWrapper.P3Dv4_BGLCompPath = txtP3Dv4BGLComp.Text;
            ObjectWriterSettingsWrapper.P3Dv44_BGLCompPath = txtP3Dv44BGLComp.Text;

            ObjectWriterSettingsWrapper.MakeMDLPath = txtFS2004MakeMDL.Text;
            ObjectWriterSettingsWrapper.FSX_XtoMDLPath = txtFSXXtoMDL.Text;
            ObjectWriterSettingsWrapper.P3Dv2_XtoMDLPath = txtP3Dv2XtoMDL.Text;
            ObjectWriterSettingsWrapper.P3Dv4_XtoMDLPath = txtP3Dv4XtoMDL.Text;
            ObjectWriterSettingsWrapper.P3Dv44_XtoMDLPath = txtP3Dv44XtoMDL.Text;
            ObjectWriterSettingsWrapper.shp2vecPath = txtShp2VecPath.Text;
            ObjectWriterSettingsWrapper.resamplePath = txtResamplePath.Text;

            // The MSFS 2020 and 2024 package tool paths are separate settings, so either may be
            // empty while the other is set.
            ObjectWriterSettingsWrapper.Msfs2020FsPackageToolPath = txtFSPackageToolPath.Text;
            ObjectWriterSettingsWrapper.Msfs2024FsPackageToolPath = txt2024FsPackageToolPath.Text;

            // AF2SettingsWrapper gets no AutoDetectSettings call before this write, unlike the
            // other two wrappers in this method.
            AF2SettingsWrapper.AF2Path = txtAF2Path.Text;
        }
        #endregion

        #region Check settings
        /// <summary>
        /// Each check is combined with &amp;= rather than &amp;&amp;, so every check still runs
        /// after the first failure. That way every invalid box is turned red and every valid one
        /// black in a single pass. The result is true only when all checks pass.
        /// </summary>
        public bool AreSettingsValid() {
            bool settingsValid = true;
            // Example: FS2004 unticked and FSX ticked with a missing folder gives true, then
            // false. The remaining checks still run and recolour their boxes, but the result stays
            // false.
            settingsValid &= CheckFolderValid(chkFS2004.Checked, txtFS2004);
            settingsValid &= CheckFolderValid(chkFSX.Checked, txtFSX);
            settingsValid &= CheckFolderValid(chkP3Dv1.Checked, txtP3Dv1);
            settingsValid &= CheckFolderValid(chkP3Dv2.Checked, txtP3Dv2);
            settingsValid &= CheckFolderValid(chkP3Dv3.Checked, txtP3Dv3);
            settingsValid &= CheckFolderValid(chkP3Dv4.Checked, txtP3Dv4);
            settingsValid &= CheckFolderValid(chkP3Dv5.Checked, txtP3Dv5);
            settingsValid &= CheckFolderValid(chkP3Dv6.Checked, txtP3Dv6);

            // The tool paths are checked no matter which simulators are ticked, so a bad P3Dv4
            // BGLComp path blocks saving even when only FSX is ticked.
            settingsValid &= CheckFileValid(txtFS2004BGLComp);
            settingsValid &= CheckFileValid(txtFSXBGLComp);
            settingsValid &= CheckFileValid(txtP3Dv2BGLComp);
            settingsValid &= CheckFileValid(txtP3Dv4BGLComp);
            settingsValid &= CheckFileValid(txtP3Dv44BGLComp);

            settingsValid &= CheckFileValid(txtFS2004MakeMDL);
            settingsValid &= CheckFileValid(txtFSXXtoMDL);
            settingsValid &= CheckFileValid(txtP3Dv2XtoMDL);
            settingsValid &= CheckFileValid(txtP3Dv4XtoMDL);
            settingsValid &= CheckFileValid(txtP3Dv44XtoMDL);

            settingsValid &= CheckFileValid(txtShp2VecPath);
            settingsValid &= CheckFileValid(txtResamplePath);

            settingsValid &= CheckFileValid(txtFSPackageToolPath);
            settingsValid &= CheckFileValid(txt2024FsPackageToolPath);

            return settingsValid;
        }

        /// <summary>
        /// A folder is required only for a simulator whose check box is ticked. An unticked
        /// simulator's box always passes and is reset to black, even if its text is not an existing
        /// folder. For example, an unticked FSX with a path of "C:\nowhere" is valid.
        /// </summary>
        private static bool CheckFolderValid(bool simActive, TextBox textBox) {
            // Directory.Exists is also false for an empty box, so a ticked simulator with no
            // folder fails. A relative path is resolved against the process's current directory.
            if (simActive && !Directory.Exists(textBox.Text)) {
                textBox.ForeColor = Color.Red;
                return false;
            }
            // The colour is reset here, so a box that failed an earlier validation turns black
            // again once it is corrected.
            textBox.ForeColor = Color.Black;
            return true;
        }

        /// <summary>
        /// The tool paths are optional. An empty box always passes. A non-empty box passes only if
        /// File.Exists is true, so " " (a single space) fails.
        /// </summary>
        private static bool CheckFileValid(TextBox textBox) {
            // Length is tested first, so an empty box never reaches File.Exists. A path that names
            // a folder fails, because File.Exists is false for directories.
            if (textBox.Text.Length > 0 && !File.Exists(textBox.Text)) {
                textBox.ForeColor = Color.Red;
                return false;
            }
            textBox.ForeColor = Color.Black;
            return true;
        }
        #endregion

        #region Select paths
        /// <summary>
        /// Opens the folder browser at the box's current text. The box changes only when the user
        /// confirms with OK, so cancelling keeps the old value.
        /// </summary>
        private static void SelectFolder(TextBox textBox, string description, string initialFolder) {
            var folderWindow = new FolderBrowserDialog {
                Description = description,
                SelectedPath = initialFolder
            };
            // ShowDialog blocks until the user closes the dialog, so the box is written at most
            // once per click.
            if (folderWindow.ShowDialog() == DialogResult.OK) {
                textBox.Text = folderWindow.SelectedPath;
            }
        }

        /// <summary>
        /// The file name is preset to the current text. The box is updated only on OK.
        /// </summary>
        private static void SelectFile(TextBox textBox, string description, string initialFile) {
            // Title sets the dialog caption, and FileName prefills the name field with the current
            // text.
            var fileWindow = new OpenFileDialog {
                Title = description,
                FileName = initialFile
            };
            // The dialog starts in the folder of the current path, if it has one. For example,
            // "C:\Tools\BGLComp.exe" starts in "C:\Tools". A bare "BGLComp.exe" has no directory,
            // so the dialog's own default folder is used. An empty box skips this step entirely.
            if (initialFile != string.Empty) {
                // GetDirectoryName gives null for a root such as "C:\" and an empty string for a
                // bare name. IsNullOrEmpty covers both cases and leaves InitialDirectory unset.
                string? dir = Path.GetDirectoryName(initialFile);
                if (!string.IsNullOrEmpty(dir)) {
                    fileWindow.InitialDirectory = dir;
                }
            }
            // The box receives the full path the dialog returns, and whether that file still
            // exists is checked again only when Save is pressed.
            if (fileWindow.ShowDialog() == DialogResult.OK) {
                textBox.Text = fileWindow.FileName;
            }
        }

        /// <summary>
        /// Each handler passes its own box twice, as the target and as the starting path, so the
        /// dialog opens at the current value and replaces it only on OK.
        /// </summary>
        private void cmdFS2004_Click(object sender, EventArgs e) {
            SelectFolder(txtFS2004, "Select FS2004 folder", txtFS2004.Text);
        }

        private void cmdFSX_Click(object sender, EventArgs e) {
            SelectFolder(txtFSX, "Select FSX folder", txtFSX.Text);
        }

        private void cmdP3Dv1_Click(object sender, EventArgs e) {
            SelectFolder(txtP3Dv1, "Select Prepar3D v1 folder", txtP3Dv1.Text);
        }

        private void cmdP3Dv2_Click(object sender, EventArgs e) {
            SelectFolder(txtP3Dv2, "Select Prepar3D v2 folder", txtP3Dv2.Text);
        }

        private void cmdP3Dv3_Click(object sender, EventArgs e) {
            SelectFolder(txtP3Dv3, "Select Prepar3D v3 folder", txtP3Dv3.Text);
        }

        private void cmdP3Dv4_Click(object sender, EventArgs e) {
            SelectFolder(txtP3Dv4, "Select Prepar3D v4 folder", txtP3Dv4.Text);
        }

        private void cmdP3Dv5_Click(object sender, EventArgs e) {
            SelectFolder(txtP3Dv5, "Select Prepar3D v5 folder", txtP3Dv5.Text);
        }

        /// <summary>
        /// The file handlers follow the same pattern through SelectFile, and the middle argument
        /// becomes the dialog title.
        /// </summary>
        private void cmdFS2004BGLComp_Click(object sender, EventArgs e) {
            SelectFile(txtFS2004BGLComp, "Select FS2004 BGLComp.exe", txtFS2004BGLComp.Text);
        }

        /// <summary>
        /// InitializeComponent wires cmdFSXBGLComp.Click to this handler, so renaming the handler
        /// means changing that line too.
        /// </summary>
        private void cmdFsxBglComp_Click(object sender, EventArgs e) {
            SelectFile(txtFSXBGLComp, "Select FSX BGLComp.exe", txtFSXBGLComp.Text);
        }

        private void cmdP3Dv2BGLComp_Click(object sender, EventArgs e) {
            SelectFile(txtP3Dv2BGLComp, "Select Prepar3D v2 BGLComp.exe", txtP3Dv2BGLComp.Text);
        }

        /// <summary>
        /// Closes without calling SaveSettings, so nothing typed in the dialog is stored.
        /// </summary>
        private void cmdCancel_Click(object sender, EventArgs e) {
            // Setting DialogResult on a modal form already ends ShowDialog, and Close also closes
            // the form when it was opened with Show.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Saving happens only after every field passes. On failure the dialog stays open with the
        /// bad fields in red, and nothing is written, not even the valid fields.
        /// </summary>
        private void cmdSave_Click(object sender, EventArgs e) {
            // AreSettingsValid runs on every click, so each press recolours the checked boxes
            // against the disk as it is at that moment.
            if (AreSettingsValid()) {
                SaveSettings();
                // DialogResult is set before Close, so a caller using ShowDialog sees OK only when
                // the settings were actually saved.
                DialogResult = DialogResult.OK;
                Close();
            }
            else {
                // The message names no field, so the red text in each failing box is the only
                // pointer to what must change.
                MessageBox.Show("The options marked in red are not valid. Please correct them before saving again.",
                    "scenProc options", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// InitializeComponent wires this handler to cmdShp2VecPath.Click, and the resample handler
        /// below is wired the same way to cmdResamplePath.
        /// </summary>
        private void CmdShp2VecPathClick(object sender, EventArgs e) {
            SelectFile(txtShp2VecPath, "Select shp2vec.exe", txtShp2VecPath.Text);
        }

        private void CmdResamplePathClick(object sender, EventArgs e) {
            SelectFile(txtResamplePath, "Select resample.exe", txtResamplePath.Text);
        }

        private void cmdAF2Path_Click(object sender, EventArgs e) {
            SelectFolder(txtAF2Path, "Select AF2 folder", txtAF2Path.Text);
        }

        private void cmdP3Dv4BGLComp_Click(object sender, EventArgs e) {
            SelectFile(txtP3Dv4BGLComp, "Select Prepar3D v4 BGLComp.exe", txtP3Dv4BGLComp.Text);
        }

        private void cmdP3Dv44BGLComp_Click(object sender, EventArgs e) {
            SelectFile(txtP3Dv44BGLComp, "Select Prepar3D v4.4 BGLComp.exe", txtP3Dv44BGLComp.Text);
        }

        private void cmdFSXXtoMDL_Click(object sender, EventArgs e) {
            SelectFile(txtFSXXtoMDL, "Select FSX XtoMDL.exe", txtFSXXtoMDL.Text);
        }

        private void cmdP3Dv2XtoMDL_Click(object sender, EventArgs e) {
            SelectFile(txtP3Dv2XtoMDL, "Select Prepar3D v2 XtoMDL.exe", txtP3Dv2XtoMDL.Text);
        }

        private void cmdP3Dv4XtoMDL_Click(object sender, EventArgs e) {
            SelectFile(txtP3Dv4XtoMDL, "Select Prepar3D v4 XtoMDL.exe", txtP3Dv4XtoMDL.Text);
        }

        private void cmdP3Dv44XtoMDL_Click(object sender, EventArgs e) {
            SelectFile(txtP3Dv44XtoMDL, "Select Prepar3D v4.4 XtoMDL.exe", txtP3Dv44XtoMDL.Text);
        }

        private void cmdFSPackageToolPath_Click(object sender, EventArgs e) {
            SelectFile(txtFSPackageToolPath, "Select MSFS 2020 FSPackageTool.exe", txtFSPackageToolPath.Text);
        }
        /// <summary>
        /// This works like the other folder handlers and targets txtP3Dv6, which InitFsPaths,
        /// CheckFolderValid and SaveSettings also handle.
        /// </summary>
        private void cmdP3Dv6_Click(object sender, EventArgs e) {
            SelectFolder(txtP3Dv6, "Select Prepar3D v6 folder", txtP3Dv6.Text);
        }

        private void cmdFS2004MakeMDL_Click(object sender, EventArgs e) {
            SelectFile(txtFS2004MakeMDL, "Select FS2004 MakeMDL.exe", txtFS2004MakeMDL.Text);
        }

        /// <summary>
        /// This targets the MSFS 2024 box, which AreSettingsValid checks the same way as the 2020
        /// one.
        /// </summary>
        private void cmd2024FsPackageTool_Click(object sender, EventArgs e) {
            SelectFile(txt2024FsPackageToolPath, "Select MSFS 2024 FSPackageTool.exe", txt2024FsPackageToolPath.Text);
        }
        #endregion

        #region Designer
        /// <summary>
        /// Disposes only the components container when disposing. The controls themselves belong to
        /// the form's control tree and are released by base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // components is disposed only when disposing is true, because a call made from a
            // finalizer must not touch other managed objects.
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The layout code is kept in the form in the style of generated designer code. Each group
        /// box suspends layout while its children are added, then resumes, to avoid repeated
        /// relayouts. The Click handlers wired here are the only link between the "..." buttons and
        /// the Select methods.
        /// </summary>
        private void InitializeComponent() {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsForm));
            grpAutoCompletion = new GroupBox();
            optP3Dv5 = new RadioButton();
            cmdP3Dv5 = new Button();
            txtP3Dv5 = new TextBox();
            chkP3Dv5 = new CheckBox();
            optP3Dv4 = new RadioButton();
            cmdP3Dv4 = new Button();
            txtP3Dv4 = new TextBox();
            chkP3Dv4 = new CheckBox();
            optP3Dv3 = new RadioButton();
            cmdP3Dv3 = new Button();
            txtP3Dv3 = new TextBox();
            chkP3Dv3 = new CheckBox();
            optP3Dv2 = new RadioButton();
            optP3Dv1 = new RadioButton();
            optFSX = new RadioButton();
            optFS2004 = new RadioButton();
            cmdP3Dv2 = new Button();
            txtP3Dv2 = new TextBox();
            chkP3Dv2 = new CheckBox();
            cmdP3Dv1 = new Button();
            txtP3Dv1 = new TextBox();
            chkP3Dv1 = new CheckBox();
            cmdFSX = new Button();
            txtFSX = new TextBox();
            chkFSX = new CheckBox();
            cmdFS2004 = new Button();
            txtFS2004 = new TextBox();
            chkFS2004 = new CheckBox();
            grpBGLComp = new GroupBox();
            label14 = new Label();
            cmdP3Dv44XtoMDL = new Button();
            txtP3Dv44XtoMDL = new TextBox();
            label13 = new Label();
            cmdP3Dv44BGLComp = new Button();
            txtP3Dv44BGLComp = new TextBox();
            label12 = new Label();
            cmd2024FsPackageTool = new Button();
            txt2024FsPackageToolPath = new TextBox();
            label11 = new Label();
            cmdFS2004MakeMDL = new Button();
            txtFS2004MakeMDL = new TextBox();
            label10 = new Label();
            cmdFSPackageToolPath = new Button();
            txtFSPackageToolPath = new TextBox();
            label7 = new Label();
            cmdP3Dv4XtoMDL = new Button();
            txtP3Dv4XtoMDL = new TextBox();
            label8 = new Label();
            label9 = new Label();
            cmdP3Dv2XtoMDL = new Button();
            txtP3Dv2XtoMDL = new TextBox();
            cmdFSXXtoMDL = new Button();
            txtFSXXtoMDL = new TextBox();
            label6 = new Label();
            cmdP3Dv4BGLComp = new Button();
            txtP3Dv4BGLComp = new TextBox();
            label5 = new Label();
            cmdShp2VecPath = new Button();
            txtShp2VecPath = new TextBox();
            label4 = new Label();
            cmdResamplePath = new Button();
            txtResamplePath = new TextBox();
            label3 = new Label();
            label2 = new Label();
            label1 = new Label();
            cmdP3Dv2BGLComp = new Button();
            txtP3Dv2BGLComp = new TextBox();
            cmdFSXBGLComp = new Button();
            txtFSXBGLComp = new TextBox();
            cmdFS2004BGLComp = new Button();
            txtFS2004BGLComp = new TextBox();
            cmdSave = new Button();
            cmdCancel = new Button();
            grpCheckStartup = new GroupBox();
            chkExperimentalSteps = new CheckBox();
            chkUpdateUnstable = new CheckBox();
            chkCheckUpdate = new CheckBox();
            chkCheckOptions = new CheckBox();
            groupBox2 = new GroupBox();
            cmdAF2Path = new Button();
            txtAF2Path = new TextBox();
            optP3Dv6 = new RadioButton();
            cmdP3Dv6 = new Button();
            txtP3Dv6 = new TextBox();
            chkP3Dv6 = new CheckBox();
            grpAutoCompletion.SuspendLayout();
            grpBGLComp.SuspendLayout();
            grpCheckStartup.SuspendLayout();
            groupBox2.SuspendLayout();
            SuspendLayout();
            //
            // grpAutoCompletion
            //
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
            grpAutoCompletion.Location = new Point(12, 12);
            grpAutoCompletion.Name = "grpAutoCompletion";
            grpAutoCompletion.Size = new Size(517, 227);
            grpAutoCompletion.TabIndex = 0;
            grpAutoCompletion.TabStop = false;
            grpAutoCompletion.Text = "Auto completion supported FS versions";
            //
            // optP3Dv5
            //
            optP3Dv5.AutoSize = true;
            optP3Dv5.Location = new Point(6, 175);
            optP3Dv5.Name = "optP3Dv5";
            optP3Dv5.Size = new Size(14, 13);
            optP3Dv5.TabIndex = 28;
            optP3Dv5.TabStop = true;
            optP3Dv5.UseVisualStyleBackColor = true;
            //
            // cmdP3Dv5
            //
            cmdP3Dv5.Location = new Point(476, 172);
            cmdP3Dv5.Name = "cmdP3Dv5";
            cmdP3Dv5.Size = new Size(30, 20);
            cmdP3Dv5.TabIndex = 27;
            cmdP3Dv5.Text = "...";
            cmdP3Dv5.UseVisualStyleBackColor = true;
            cmdP3Dv5.Click += cmdP3Dv5_Click;
            //
            // txtP3Dv5
            //
            txtP3Dv5.Location = new Point(120, 172);
            txtP3Dv5.Name = "txtP3Dv5";
            txtP3Dv5.Size = new Size(350, 23);
            txtP3Dv5.TabIndex = 26;
            //
            // chkP3Dv5
            //
            chkP3Dv5.AutoSize = true;
            chkP3Dv5.Location = new Point(26, 174);
            chkP3Dv5.Name = "chkP3Dv5";
            chkP3Dv5.Size = new Size(89, 19);
            chkP3Dv5.TabIndex = 25;
            chkP3Dv5.Text = "Prepar3D v5";
            chkP3Dv5.UseVisualStyleBackColor = true;
            //
            // optP3Dv4
            //
            optP3Dv4.AutoSize = true;
            optP3Dv4.Location = new Point(6, 149);
            optP3Dv4.Name = "optP3Dv4";
            optP3Dv4.Size = new Size(14, 13);
            optP3Dv4.TabIndex = 24;
            optP3Dv4.TabStop = true;
            optP3Dv4.UseVisualStyleBackColor = true;
            //
            // cmdP3Dv4
            //
            cmdP3Dv4.Location = new Point(476, 146);
            cmdP3Dv4.Name = "cmdP3Dv4";
            cmdP3Dv4.Size = new Size(30, 20);
            cmdP3Dv4.TabIndex = 23;
            cmdP3Dv4.Text = "...";
            cmdP3Dv4.UseVisualStyleBackColor = true;
            cmdP3Dv4.Click += cmdP3Dv4_Click;
            //
            // txtP3Dv4
            //
            txtP3Dv4.Location = new Point(120, 146);
            txtP3Dv4.Name = "txtP3Dv4";
            txtP3Dv4.Size = new Size(350, 23);
            txtP3Dv4.TabIndex = 22;
            //
            // chkP3Dv4
            //
            chkP3Dv4.AutoSize = true;
            chkP3Dv4.Location = new Point(26, 148);
            chkP3Dv4.Name = "chkP3Dv4";
            chkP3Dv4.Size = new Size(89, 19);
            chkP3Dv4.TabIndex = 21;
            chkP3Dv4.Text = "Prepar3D v4";
            chkP3Dv4.UseVisualStyleBackColor = true;
            //
            // optP3Dv3
            //
            optP3Dv3.AutoSize = true;
            optP3Dv3.Location = new Point(6, 123);
            optP3Dv3.Name = "optP3Dv3";
            optP3Dv3.Size = new Size(14, 13);
            optP3Dv3.TabIndex = 20;
            optP3Dv3.TabStop = true;
            optP3Dv3.UseVisualStyleBackColor = true;
            //
            // cmdP3Dv3
            //
            cmdP3Dv3.Location = new Point(476, 120);
            cmdP3Dv3.Name = "cmdP3Dv3";
            cmdP3Dv3.Size = new Size(30, 20);
            cmdP3Dv3.TabIndex = 19;
            cmdP3Dv3.Text = "...";
            cmdP3Dv3.UseVisualStyleBackColor = true;
            cmdP3Dv3.Click += cmdP3Dv3_Click;
            //
            // txtP3Dv3
            //
            txtP3Dv3.Location = new Point(120, 120);
            txtP3Dv3.Name = "txtP3Dv3";
            txtP3Dv3.Size = new Size(350, 23);
            txtP3Dv3.TabIndex = 18;
            //
            // chkP3Dv3
            //
            chkP3Dv3.AutoSize = true;
            chkP3Dv3.Location = new Point(26, 122);
            chkP3Dv3.Name = "chkP3Dv3";
            chkP3Dv3.Size = new Size(89, 19);
            chkP3Dv3.TabIndex = 17;
            chkP3Dv3.Text = "Prepar3D v3";
            chkP3Dv3.UseVisualStyleBackColor = true;
            //
            // optP3Dv2
            //
            optP3Dv2.AutoSize = true;
            optP3Dv2.Location = new Point(6, 100);
            optP3Dv2.Name = "optP3Dv2";
            optP3Dv2.Size = new Size(14, 13);
            optP3Dv2.TabIndex = 16;
            optP3Dv2.TabStop = true;
            optP3Dv2.UseVisualStyleBackColor = true;
            //
            // optP3Dv1
            //
            optP3Dv1.AutoSize = true;
            optP3Dv1.Location = new Point(6, 75);
            optP3Dv1.Name = "optP3Dv1";
            optP3Dv1.Size = new Size(14, 13);
            optP3Dv1.TabIndex = 15;
            optP3Dv1.TabStop = true;
            optP3Dv1.UseVisualStyleBackColor = true;
            //
            // optFSX
            //
            optFSX.AutoSize = true;
            optFSX.Location = new Point(6, 48);
            optFSX.Name = "optFSX";
            optFSX.Size = new Size(14, 13);
            optFSX.TabIndex = 14;
            optFSX.TabStop = true;
            optFSX.UseVisualStyleBackColor = true;
            //
            // optFS2004
            //
            optFS2004.AutoSize = true;
            optFS2004.Location = new Point(6, 22);
            optFS2004.Name = "optFS2004";
            optFS2004.Size = new Size(14, 13);
            optFS2004.TabIndex = 13;
            optFS2004.TabStop = true;
            optFS2004.UseVisualStyleBackColor = true;
            //
            // cmdP3Dv2
            //
            cmdP3Dv2.Location = new Point(476, 97);
            cmdP3Dv2.Name = "cmdP3Dv2";
            cmdP3Dv2.Size = new Size(30, 20);
            cmdP3Dv2.TabIndex = 11;
            cmdP3Dv2.Text = "...";
            cmdP3Dv2.UseVisualStyleBackColor = true;
            cmdP3Dv2.Click += cmdP3Dv2_Click;
            //
            // txtP3Dv2
            //
            txtP3Dv2.Location = new Point(120, 97);
            txtP3Dv2.Name = "txtP3Dv2";
            txtP3Dv2.Size = new Size(350, 23);
            txtP3Dv2.TabIndex = 10;
            //
            // chkP3Dv2
            //
            chkP3Dv2.AutoSize = true;
            chkP3Dv2.Location = new Point(26, 99);
            chkP3Dv2.Name = "chkP3Dv2";
            chkP3Dv2.Size = new Size(89, 19);
            chkP3Dv2.TabIndex = 9;
            chkP3Dv2.Text = "Prepar3D v2";
            chkP3Dv2.UseVisualStyleBackColor = true;
            //
            // cmdP3Dv1
            //
            cmdP3Dv1.Location = new Point(476, 71);
            cmdP3Dv1.Name = "cmdP3Dv1";
            cmdP3Dv1.Size = new Size(30, 20);
            cmdP3Dv1.TabIndex = 8;
            cmdP3Dv1.Text = "...";
            cmdP3Dv1.UseVisualStyleBackColor = true;
            cmdP3Dv1.Click += cmdP3Dv1_Click;
            //
            // txtP3Dv1
            //
            txtP3Dv1.Location = new Point(120, 71);
            txtP3Dv1.Name = "txtP3Dv1";
            txtP3Dv1.Size = new Size(350, 23);
            txtP3Dv1.TabIndex = 7;
            //
            // chkP3Dv1
            //
            chkP3Dv1.AutoSize = true;
            chkP3Dv1.Location = new Point(26, 74);
            chkP3Dv1.Name = "chkP3Dv1";
            chkP3Dv1.Size = new Size(89, 19);
            chkP3Dv1.TabIndex = 6;
            chkP3Dv1.Text = "Prepar3D v1";
            chkP3Dv1.UseVisualStyleBackColor = true;
            //
            // cmdFSX
            //
            cmdFSX.Location = new Point(476, 45);
            cmdFSX.Name = "cmdFSX";
            cmdFSX.Size = new Size(30, 20);
            cmdFSX.TabIndex = 5;
            cmdFSX.Text = "...";
            cmdFSX.UseVisualStyleBackColor = true;
            cmdFSX.Click += cmdFSX_Click;
            //
            // txtFSX
            //
            txtFSX.Location = new Point(120, 45);
            txtFSX.Name = "txtFSX";
            txtFSX.Size = new Size(350, 23);
            txtFSX.TabIndex = 4;
            //
            // chkFSX
            //
            chkFSX.AutoSize = true;
            chkFSX.Location = new Point(26, 47);
            chkFSX.Name = "chkFSX";
            chkFSX.Size = new Size(45, 19);
            chkFSX.TabIndex = 3;
            chkFSX.Text = "FSX";
            chkFSX.UseVisualStyleBackColor = true;
            //
            // cmdFS2004
            //
            cmdFS2004.Location = new Point(476, 19);
            cmdFS2004.Name = "cmdFS2004";
            cmdFS2004.Size = new Size(30, 20);
            cmdFS2004.TabIndex = 2;
            cmdFS2004.Text = "...";
            cmdFS2004.UseVisualStyleBackColor = true;
            cmdFS2004.Click += cmdFS2004_Click;
            //
            // txtFS2004
            //
            txtFS2004.Location = new Point(120, 19);
            txtFS2004.Name = "txtFS2004";
            txtFS2004.Size = new Size(350, 23);
            txtFS2004.TabIndex = 1;
            //
            // chkFS2004
            //
            chkFS2004.AutoSize = true;
            chkFS2004.Location = new Point(26, 21);
            chkFS2004.Name = "chkFS2004";
            chkFS2004.Size = new Size(62, 19);
            chkFS2004.TabIndex = 0;
            chkFS2004.Text = "FS2004";
            chkFS2004.UseVisualStyleBackColor = true;
            //
            // grpBGLComp
            //
            grpBGLComp.Controls.Add(label14);
            grpBGLComp.Controls.Add(cmdP3Dv44XtoMDL);
            grpBGLComp.Controls.Add(txtP3Dv44XtoMDL);
            grpBGLComp.Controls.Add(label13);
            grpBGLComp.Controls.Add(cmdP3Dv44BGLComp);
            grpBGLComp.Controls.Add(txtP3Dv44BGLComp);
            grpBGLComp.Controls.Add(label12);
            grpBGLComp.Controls.Add(cmd2024FsPackageTool);
            grpBGLComp.Controls.Add(txt2024FsPackageToolPath);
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
            grpBGLComp.Location = new Point(12, 245);
            grpBGLComp.Name = "grpBGLComp";
            grpBGLComp.Size = new Size(517, 394);
            grpBGLComp.TabIndex = 1;
            grpBGLComp.TabStop = false;
            grpBGLComp.Text = "Tool paths";
            //
            // label14
            //
            label14.AutoSize = true;
            label14.Location = new Point(4, 257);
            label14.Name = "label14";
            label14.Size = new Size(122, 15);
            label14.TabIndex = 61;
            label14.Text = "Prepar3D v4.4 XtoMDL";
            //
            // cmdP3Dv44XtoMDL
            //
            cmdP3Dv44XtoMDL.Location = new Point(476, 253);
            cmdP3Dv44XtoMDL.Name = "cmdP3Dv44XtoMDL";
            cmdP3Dv44XtoMDL.Size = new Size(30, 20);
            cmdP3Dv44XtoMDL.TabIndex = 60;
            cmdP3Dv44XtoMDL.Text = "...";
            cmdP3Dv44XtoMDL.UseVisualStyleBackColor = true;
            cmdP3Dv44XtoMDL.Click += cmdP3Dv44XtoMDL_Click;
            //
            // txtP3Dv44XtoMDL
            //
            txtP3Dv44XtoMDL.Location = new Point(155, 253);
            txtP3Dv44XtoMDL.Name = "txtP3Dv44XtoMDL";
            txtP3Dv44XtoMDL.Size = new Size(315, 23);
            txtP3Dv44XtoMDL.TabIndex = 59;
            //
            // label13
            //
            label13.AutoSize = true;
            label13.Location = new Point(4, 127);
            label13.Name = "label13";
            label13.Size = new Size(127, 15);
            label13.TabIndex = 58;
            label13.Text = "Prepar3D v4.4 BGLComp";
            //
            // cmdP3Dv44BGLComp
            //
            cmdP3Dv44BGLComp.Location = new Point(476, 123);
            cmdP3Dv44BGLComp.Name = "cmdP3Dv44BGLComp";
            cmdP3Dv44BGLComp.Size = new Size(30, 20);
            cmdP3Dv44BGLComp.TabIndex = 57;
            cmdP3Dv44BGLComp.Text = "...";
            cmdP3Dv44BGLComp.UseVisualStyleBackColor = true;
            cmdP3Dv44BGLComp.Click += cmdP3Dv44BGLComp_Click;
            //
            // txtP3Dv44BGLComp
            //
            txtP3Dv44BGLComp.Location = new Point(155, 123);
            txtP3Dv44BGLComp.Name = "txtP3Dv44BGLComp";
            txtP3Dv44BGLComp.Size = new Size(315, 23);
            txtP3Dv44BGLComp.TabIndex = 56;
            //
            // label12
            //
            label12.AutoSize = true;
            label12.Location = new Point(8, 361);
            label12.Name = "label12";
            label12.Size = new Size(145, 15);
            label12.TabIndex = 55;
            label12.Text = "MSFS 2024 FSPackageTool";
            //
            // cmd2024FsPackageTool
            //
            cmd2024FsPackageTool.Location = new Point(478, 358);
            cmd2024FsPackageTool.Name = "cmd2024FsPackageTool";
            cmd2024FsPackageTool.Size = new Size(30, 20);
            cmd2024FsPackageTool.TabIndex = 54;
            cmd2024FsPackageTool.Text = "...";
            cmd2024FsPackageTool.UseVisualStyleBackColor = true;
            cmd2024FsPackageTool.Click += cmd2024FsPackageTool_Click;
            //
            // txt2024FsPackageToolPath
            //
            txt2024FsPackageToolPath.Location = new Point(157, 358);
            txt2024FsPackageToolPath.Name = "txt2024FsPackageToolPath";
            txt2024FsPackageToolPath.Size = new Size(316, 23);
            txt2024FsPackageToolPath.TabIndex = 53;
            //
            // label11
            //
            label11.AutoSize = true;
            label11.Location = new Point(5, 152);
            label11.Name = "label11";
            label11.Size = new Size(100, 15);
            label11.TabIndex = 52;
            label11.Text = "FS2004 MakeMDL";
            //
            // cmdFS2004MakeMDL
            //
            cmdFS2004MakeMDL.Location = new Point(476, 149);
            cmdFS2004MakeMDL.Name = "cmdFS2004MakeMDL";
            cmdFS2004MakeMDL.Size = new Size(30, 20);
            cmdFS2004MakeMDL.TabIndex = 51;
            cmdFS2004MakeMDL.Text = "...";
            cmdFS2004MakeMDL.UseVisualStyleBackColor = true;
            cmdFS2004MakeMDL.Click += cmdFS2004MakeMDL_Click;
            //
            // txtFS2004MakeMDL
            //
            txtFS2004MakeMDL.Location = new Point(156, 149);
            txtFS2004MakeMDL.Name = "txtFS2004MakeMDL";
            txtFS2004MakeMDL.Size = new Size(314, 23);
            txtFS2004MakeMDL.TabIndex = 50;
            //
            // label10
            //
            label10.AutoSize = true;
            label10.Location = new Point(6, 335);
            label10.Name = "label10";
            label10.Size = new Size(145, 15);
            label10.TabIndex = 49;
            label10.Text = "MSFS 2020 FSPackageTool";
            //
            // cmdFSPackageToolPath
            //
            cmdFSPackageToolPath.Location = new Point(476, 332);
            cmdFSPackageToolPath.Name = "cmdFSPackageToolPath";
            cmdFSPackageToolPath.Size = new Size(30, 20);
            cmdFSPackageToolPath.TabIndex = 48;
            cmdFSPackageToolPath.Text = "...";
            cmdFSPackageToolPath.UseVisualStyleBackColor = true;
            cmdFSPackageToolPath.Click += cmdFSPackageToolPath_Click;
            //
            // txtFSPackageToolPath
            //
            txtFSPackageToolPath.Location = new Point(155, 332);
            txtFSPackageToolPath.Name = "txtFSPackageToolPath";
            txtFSPackageToolPath.Size = new Size(316, 23);
            txtFSPackageToolPath.TabIndex = 47;
            //
            // label7
            //
            label7.AutoSize = true;
            label7.Location = new Point(4, 231);
            label7.Name = "label7";
            label7.Size = new Size(116, 15);
            label7.TabIndex = 46;
            label7.Text = "Prepar3D v4 XtoMDL";
            //
            // cmdP3Dv4XtoMDL
            //
            cmdP3Dv4XtoMDL.Location = new Point(476, 227);
            cmdP3Dv4XtoMDL.Name = "cmdP3Dv4XtoMDL";
            cmdP3Dv4XtoMDL.Size = new Size(30, 20);
            cmdP3Dv4XtoMDL.TabIndex = 45;
            cmdP3Dv4XtoMDL.Text = "...";
            cmdP3Dv4XtoMDL.UseVisualStyleBackColor = true;
            cmdP3Dv4XtoMDL.Click += cmdP3Dv4XtoMDL_Click;
            //
            // txtP3Dv4XtoMDL
            //
            txtP3Dv4XtoMDL.Location = new Point(155, 227);
            txtP3Dv4XtoMDL.Name = "txtP3Dv4XtoMDL";
            txtP3Dv4XtoMDL.Size = new Size(315, 23);
            txtP3Dv4XtoMDL.TabIndex = 44;
            //
            // label8
            //
            label8.AutoSize = true;
            label8.Location = new Point(5, 205);
            label8.Name = "label8";
            label8.Size = new Size(116, 15);
            label8.TabIndex = 43;
            label8.Text = "Prepar3D v2 XtoMDL";
            //
            // label9
            //
            label9.AutoSize = true;
            label9.Location = new Point(5, 178);
            label9.Name = "label9";
            label9.Size = new Size(72, 15);
            label9.TabIndex = 42;
            label9.Text = "FSX XtoMDL";
            //
            // cmdP3Dv2XtoMDL
            //
            cmdP3Dv2XtoMDL.Location = new Point(477, 201);
            cmdP3Dv2XtoMDL.Name = "cmdP3Dv2XtoMDL";
            cmdP3Dv2XtoMDL.Size = new Size(30, 20);
            cmdP3Dv2XtoMDL.TabIndex = 41;
            cmdP3Dv2XtoMDL.Text = "...";
            cmdP3Dv2XtoMDL.UseVisualStyleBackColor = true;
            cmdP3Dv2XtoMDL.Click += cmdP3Dv2XtoMDL_Click;
            //
            // txtP3Dv2XtoMDL
            //
            txtP3Dv2XtoMDL.Location = new Point(156, 201);
            txtP3Dv2XtoMDL.Name = "txtP3Dv2XtoMDL";
            txtP3Dv2XtoMDL.Size = new Size(315, 23);
            txtP3Dv2XtoMDL.TabIndex = 40;
            //
            // cmdFSXXtoMDL
            //
            cmdFSXXtoMDL.Location = new Point(476, 175);
            cmdFSXXtoMDL.Name = "cmdFSXXtoMDL";
            cmdFSXXtoMDL.Size = new Size(30, 20);
            cmdFSXXtoMDL.TabIndex = 39;
            cmdFSXXtoMDL.Text = "...";
            cmdFSXXtoMDL.UseVisualStyleBackColor = true;
            cmdFSXXtoMDL.Click += cmdFSXXtoMDL_Click;
            //
            // txtFSXXtoMDL
            //
            txtFSXXtoMDL.Location = new Point(156, 175);
            txtFSXXtoMDL.Name = "txtFSXXtoMDL";
            txtFSXXtoMDL.Size = new Size(314, 23);
            txtFSXXtoMDL.TabIndex = 38;
            //
            // label6
            //
            label6.AutoSize = true;
            label6.Location = new Point(4, 101);
            label6.Name = "label6";
            label6.Size = new Size(127, 15);
            label6.TabIndex = 37;
            label6.Text = "Prepar3D v4 BGLComp";
            //
            // cmdP3Dv4BGLComp
            //
            cmdP3Dv4BGLComp.Location = new Point(476, 97);
            cmdP3Dv4BGLComp.Name = "cmdP3Dv4BGLComp";
            cmdP3Dv4BGLComp.Size = new Size(30, 20);
            cmdP3Dv4BGLComp.TabIndex = 36;
            cmdP3Dv4BGLComp.Text = "...";
            cmdP3Dv4BGLComp.UseVisualStyleBackColor = true;
            cmdP3Dv4BGLComp.Click += cmdP3Dv4BGLComp_Click;
            //
            // txtP3Dv4BGLComp
            //
            txtP3Dv4BGLComp.Location = new Point(155, 97);
            txtP3Dv4BGLComp.Name = "txtP3Dv4BGLComp";
            txtP3Dv4BGLComp.Size = new Size(315, 23);
            txtP3Dv4BGLComp.TabIndex = 35;
            //
            // label5
            //
            label5.AutoSize = true;
            label5.Location = new Point(8, 284);
            label5.Name = "label5";
            label5.Size = new Size(51, 15);
            label5.TabIndex = 34;
            label5.Text = "Shp2vec";
            //
            // cmdShp2VecPath
            //
            cmdShp2VecPath.Location = new Point(477, 279);
            cmdShp2VecPath.Name = "cmdShp2VecPath";
            cmdShp2VecPath.Size = new Size(29, 20);
            cmdShp2VecPath.TabIndex = 33;
            cmdShp2VecPath.Text = "...";
            cmdShp2VecPath.UseVisualStyleBackColor = true;
            cmdShp2VecPath.Click += CmdShp2VecPathClick;
            //
            // txtShp2VecPath
            //
            txtShp2VecPath.Location = new Point(156, 280);
            txtShp2VecPath.Name = "txtShp2VecPath";
            txtShp2VecPath.Size = new Size(315, 23);
            txtShp2VecPath.TabIndex = 32;
            //
            // label4
            //
            label4.AutoSize = true;
            label4.Location = new Point(7, 309);
            label4.Name = "label4";
            label4.Size = new Size(58, 15);
            label4.TabIndex = 31;
            label4.Text = "Resample";
            //
            // cmdResamplePath
            //
            cmdResamplePath.Location = new Point(477, 306);
            cmdResamplePath.Name = "cmdResamplePath";
            cmdResamplePath.Size = new Size(30, 20);
            cmdResamplePath.TabIndex = 30;
            cmdResamplePath.Text = "...";
            cmdResamplePath.UseVisualStyleBackColor = true;
            cmdResamplePath.Click += CmdResamplePathClick;
            //
            // txtResamplePath
            //
            txtResamplePath.Location = new Point(156, 306);
            txtResamplePath.Name = "txtResamplePath";
            txtResamplePath.Size = new Size(316, 23);
            txtResamplePath.TabIndex = 29;
            //
            // label3
            //
            label3.AutoSize = true;
            label3.Location = new Point(5, 75);
            label3.Name = "label3";
            label3.Size = new Size(127, 15);
            label3.TabIndex = 28;
            label3.Text = "Prepar3D v2 BGLComp";
            //
            // label2
            //
            label2.AutoSize = true;
            label2.Location = new Point(5, 48);
            label2.Name = "label2";
            label2.Size = new Size(83, 15);
            label2.TabIndex = 27;
            label2.Text = "FSX BGLComp";
            //
            // label1
            //
            label1.AutoSize = true;
            label1.Location = new Point(7, 22);
            label1.Name = "label1";
            label1.Size = new Size(100, 15);
            label1.TabIndex = 26;
            label1.Text = "FS2004 BGLComp";
            //
            // cmdP3Dv2BGLComp
            //
            cmdP3Dv2BGLComp.Location = new Point(477, 71);
            cmdP3Dv2BGLComp.Name = "cmdP3Dv2BGLComp";
            cmdP3Dv2BGLComp.Size = new Size(30, 20);
            cmdP3Dv2BGLComp.TabIndex = 25;
            cmdP3Dv2BGLComp.Text = "...";
            cmdP3Dv2BGLComp.UseVisualStyleBackColor = true;
            cmdP3Dv2BGLComp.Click += cmdP3Dv2BGLComp_Click;
            //
            // txtP3Dv2BGLComp
            //
            txtP3Dv2BGLComp.Location = new Point(156, 71);
            txtP3Dv2BGLComp.Name = "txtP3Dv2BGLComp";
            txtP3Dv2BGLComp.Size = new Size(315, 23);
            txtP3Dv2BGLComp.TabIndex = 24;
            //
            // cmdFSXBGLComp
            //
            cmdFSXBGLComp.Location = new Point(476, 45);
            cmdFSXBGLComp.Name = "cmdFSXBGLComp";
            cmdFSXBGLComp.Size = new Size(30, 20);
            cmdFSXBGLComp.TabIndex = 19;
            cmdFSXBGLComp.Text = "...";
            cmdFSXBGLComp.UseVisualStyleBackColor = true;
            cmdFSXBGLComp.Click += cmdFsxBglComp_Click;
            //
            // txtFSXBGLComp
            //
            txtFSXBGLComp.Location = new Point(156, 45);
            txtFSXBGLComp.Name = "txtFSXBGLComp";
            txtFSXBGLComp.Size = new Size(314, 23);
            txtFSXBGLComp.TabIndex = 18;
            //
            // cmdFS2004BGLComp
            //
            cmdFS2004BGLComp.Location = new Point(476, 19);
            cmdFS2004BGLComp.Name = "cmdFS2004BGLComp";
            cmdFS2004BGLComp.Size = new Size(30, 20);
            cmdFS2004BGLComp.TabIndex = 16;
            cmdFS2004BGLComp.Text = "...";
            cmdFS2004BGLComp.UseVisualStyleBackColor = true;
            cmdFS2004BGLComp.Click += cmdFS2004BGLComp_Click;
            //
            // txtFS2004BGLComp
            //
            txtFS2004BGLComp.Location = new Point(156, 19);
            txtFS2004BGLComp.Name = "txtFS2004BGLComp";
            txtFS2004BGLComp.Size = new Size(314, 23);
            txtFS2004BGLComp.TabIndex = 15;
            //
            // cmdSave
            //
            cmdSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cmdSave.Location = new Point(454, 778);
            cmdSave.Name = "cmdSave";
            cmdSave.Size = new Size(75, 23);
            cmdSave.TabIndex = 2;
            cmdSave.Text = "Save";
            cmdSave.UseVisualStyleBackColor = true;
            cmdSave.Click += cmdSave_Click;
            //
            // cmdCancel
            //
            cmdCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cmdCancel.Location = new Point(372, 777);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.Size = new Size(75, 23);
            cmdCancel.TabIndex = 3;
            cmdCancel.Text = "Cancel";
            cmdCancel.UseVisualStyleBackColor = true;
            cmdCancel.Click += cmdCancel_Click;
            //
            // grpCheckStartup
            //
            grpCheckStartup.Controls.Add(chkExperimentalSteps);
            grpCheckStartup.Controls.Add(chkUpdateUnstable);
            grpCheckStartup.Controls.Add(chkCheckUpdate);
            grpCheckStartup.Controls.Add(chkCheckOptions);
            grpCheckStartup.Location = new Point(12, 700);
            grpCheckStartup.Name = "grpCheckStartup";
            grpCheckStartup.Size = new Size(517, 69);
            grpCheckStartup.TabIndex = 4;
            grpCheckStartup.TabStop = false;
            grpCheckStartup.Text = "Other";
            //
            // chkExperimentalSteps
            //
            chkExperimentalSteps.AutoSize = true;
            chkExperimentalSteps.Location = new Point(290, 19);
            chkExperimentalSteps.Name = "chkExperimentalSteps";
            chkExperimentalSteps.Size = new Size(146, 19);
            chkExperimentalSteps.TabIndex = 3;
            chkExperimentalSteps.Text = "Use experimental steps";
            chkExperimentalSteps.UseVisualStyleBackColor = true;
            //
            // chkUpdateUnstable
            //
            chkUpdateUnstable.AutoSize = true;
            chkUpdateUnstable.Location = new Point(290, 42);
            chkUpdateUnstable.Name = "chkUpdateUnstable";
            chkUpdateUnstable.Size = new Size(157, 19);
            chkUpdateUnstable.TabIndex = 2;
            chkUpdateUnstable.Text = "Include unstable releases";
            chkUpdateUnstable.UseVisualStyleBackColor = true;
            //
            // chkCheckUpdate
            //
            chkCheckUpdate.AutoSize = true;
            chkCheckUpdate.Location = new Point(6, 42);
            chkCheckUpdate.Name = "chkCheckUpdate";
            chkCheckUpdate.Size = new Size(273, 19);
            chkCheckUpdate.TabIndex = 1;
            chkCheckUpdate.Text = "Check if a newer version of scenProc is availble";
            chkCheckUpdate.UseVisualStyleBackColor = true;
            //
            // chkCheckOptions
            //
            chkCheckOptions.AutoSize = true;
            chkCheckOptions.Location = new Point(6, 19);
            chkCheckOptions.Name = "chkCheckOptions";
            chkCheckOptions.Size = new Size(159, 19);
            chkCheckOptions.TabIndex = 0;
            chkCheckOptions.Text = "Check if options are valid";
            chkCheckOptions.UseVisualStyleBackColor = true;
            //
            // groupBox2
            //
            groupBox2.Controls.Add(cmdAF2Path);
            groupBox2.Controls.Add(txtAF2Path);
            groupBox2.Location = new Point(12, 645);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new Size(517, 49);
            groupBox2.TabIndex = 20;
            groupBox2.TabStop = false;
            groupBox2.Text = "AF2 path";
            //
            // cmdAF2Path
            //
            cmdAF2Path.Location = new Point(476, 19);
            cmdAF2Path.Name = "cmdAF2Path";
            cmdAF2Path.Size = new Size(30, 20);
            cmdAF2Path.TabIndex = 18;
            cmdAF2Path.Text = "...";
            cmdAF2Path.UseVisualStyleBackColor = true;
            cmdAF2Path.Click += cmdAF2Path_Click;
            //
            // txtAF2Path
            //
            txtAF2Path.Location = new Point(5, 19);
            txtAF2Path.Name = "txtAF2Path";
            txtAF2Path.Size = new Size(465, 23);
            txtAF2Path.TabIndex = 17;
            //
            // optP3Dv6
            //
            optP3Dv6.AutoSize = true;
            optP3Dv6.Location = new Point(6, 201);
            optP3Dv6.Name = "optP3Dv6";
            optP3Dv6.Size = new Size(14, 13);
            optP3Dv6.TabIndex = 32;
            optP3Dv6.TabStop = true;
            optP3Dv6.UseVisualStyleBackColor = true;
            //
            // cmdP3Dv6
            //
            cmdP3Dv6.Location = new Point(488, 211);
            cmdP3Dv6.Name = "cmdP3Dv6";
            cmdP3Dv6.Size = new Size(30, 20);
            cmdP3Dv6.TabIndex = 31;
            cmdP3Dv6.Text = "...";
            cmdP3Dv6.UseVisualStyleBackColor = true;
            cmdP3Dv6.Click += cmdP3Dv6_Click;
            //
            // txtP3Dv6
            //
            txtP3Dv6.Location = new Point(132, 211);
            txtP3Dv6.Name = "txtP3Dv6";
            txtP3Dv6.Size = new Size(350, 23);
            txtP3Dv6.TabIndex = 30;
            //
            // chkP3Dv6
            //
            chkP3Dv6.AutoSize = true;
            chkP3Dv6.Location = new Point(38, 213);
            chkP3Dv6.Name = "chkP3Dv6";
            chkP3Dv6.Size = new Size(89, 19);
            chkP3Dv6.TabIndex = 29;
            chkP3Dv6.Text = "Prepar3D v6";
            chkP3Dv6.UseVisualStyleBackColor = true;
            //
            // OptionsForm
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(538, 811);
            grpAutoCompletion.Controls.Add(optP3Dv6);
            Controls.Add(groupBox2);
            Controls.Add(cmdP3Dv6);
            Controls.Add(txtP3Dv6);
            Controls.Add(grpCheckStartup);
            Controls.Add(chkP3Dv6);
            Controls.Add(cmdCancel);
            Controls.Add(cmdSave);
            Controls.Add(grpBGLComp);
            Controls.Add(grpAutoCompletion);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Name = "OptionsForm";
            StartPosition = FormStartPosition.Manual;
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
        #endregion
    }
}
