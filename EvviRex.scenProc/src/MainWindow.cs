/*
 * Main editor window: it loads a configuration file into a text editor, checks it line by line
 * while the user types, and runs or scans it in the background. Both the Run and Scan attributes
 * actions first write the editor text to a temporary copy next to the configuration, pass that
 * copy to the shared SceneryProcessor on a BackgroundWorker, and delete it when the worker
 * completes. Progress from the processor arrives through OnProgressMessage and is forwarded to
 * whichever worker is busy, which updates the status strip on the UI thread. Autocompletion and
 * tooltips pick a provider or dictionary from the attribute type under the caret or mouse, and
 * those dictionaries are rebuilt whenever the mode combo box changes. When started with "/run",
 * the validation timer starts the run and a close timer ends the application afterwards.
 */
using System;
using System.IO;
using System.Windows.Forms;
using EvviRex.Utils;
using DigitalRune.Windows.TextEditor;
using DigitalRune.Windows.TextEditor.Completion;
using DigitalRune.Windows.TextEditor.Document;
using System.Collections.Generic;
using System.ComponentModel;
using EvviRex.Interfaces;

using System.Reflection;
using System.Drawing;
using System.Diagnostics;
using EvviRex.Autogen;
using System.Text.RegularExpressions;

namespace EvviRex.scenProc
{
    /// <summary>
    /// The main window of the scenProcs
    /// </summary>
    public partial class MainWindow : Form, ReceiveProgressMessage, TransmitEventLogMessage
    {
        /// <summary>
        /// Path of the configuration shown in the editor; it stays null until a file is loaded, and
        /// SetEnabled uses that null to keep editing and the file-dependent buttons off.
        /// </summary>
        private string spcFilename;
        /// <summary>
        /// Temporary copy in the configuration's folder that Run and Scan attributes write the
        /// current editor text to, so unsaved edits are processed without overwriting the real
        /// file.
        /// </summary>
        private string spcRunFilename;

        /// <summary>
        /// Shared processor used for validation, attribute type lookup, runs and scans; it is
        /// created after SetModeCombobox in the constructor and used by the worker threads.
        /// </summary>
        private SceneryProcessor scenProc;

        /// <summary>
        /// Maps each processing step name to its help text; filled by reflection in FillHelpDict
        /// and used for tooltips on the first word of a line.
        /// </summary>
        private Dictionary<string, string> helpDict;
        /// <summary>
        /// The GUID dictionaries below are looked up with the lowercased attribute text in the
        /// tooltip handler.
        /// </summary>
        private Dictionary<string, string> agnTerrainClassDict;
        private Dictionary<string, string> agnRoofDict;
        private Dictionary<string, string> agnExtrusionDict;
        private Dictionary<string, string> agnObjectDict;
        /// <summary>
        /// Maps a projection string to its display name; "NOREPROJ" is always present as both key
        /// and value.
        /// </summary>
        private Dictionary<string, string> projDict;
        /// <summary>
        /// Fixed vegetation class numbers "0" to "6" mapped to readable names.
        /// </summary>
        private Dictionary<string, string> vegetationClassDict;
        /// <summary>
        /// Set together with saveLogFileName by the "/log" argument; the log is written to that
        /// file just before an automatic run closes the window.
        /// </summary>
        private bool saveLogAfterFinish;
        private string saveLogFileName;
        /// <summary>
        /// Set by the "/run" argument; it makes the validation timer start a run and the completed
        /// run close the window, and it stops FillDicts from reading the autogen files.
        /// </summary>
        private bool autoRun;
        private bool unsavedChanges;
        /// <summary>
        /// Number of DocumentChanged events to ignore after LoadConfiguration, so that loading a
        /// file does not mark it as changed.
        /// </summary>
        private int firstLoad;

        /// <summary>
        /// Command line arguments after the file name that are neither "/run" nor "/log"; in
        /// autorun mode they are handed to the processor in their given order.
        /// </summary>
        private List<string> batchVariables;

        // Code completion providers
        private CodeCompletionFilter filterCompletetion;
        /// <summary>
        /// Each provider is built in PrepareCompletionData with the dictionaries current at that
        /// moment, so it must be rebuilt after any dictionary is replaced.
        /// </summary>
        private CodeCompletionSteps stepsCompletion;
        private CodeCompletionVegetation vegetationCompletion;
        private CodeCompletionVegetationClass vegetationCalssCompletion;
        private CodeCompletionRoof roofCompletion;
        private CodeCompletionExtrusion extrusionCompletion;
        private CodeCompletionLibObject libObjectCompletion;
        private CodeCompletionProjection projCompletion;
        private CodeCompletionFSVersion versionCompletion;
        private CodeCompletionAddAttributeOption addattributeoptionCompletion;
        private CodeCompletionSubtractFeaturesOption subtractFeaturesOptionCompletion;
        private CodeCompletionXMLObjectOption xmlObjectOptionCompletion;
        private CodeCompletionImportAgnOption importagnoptionCompletion;
        private CodeCompletionImportOgrOption importogroptionCompletion;
        private CodeCompletionExportBglOption exportbgloptionCompletion;
        private CodeCompletionExportShpOption exportshpoptionCompletion;
        private CodeCompletionAlongLineMode alongLineModeCompletion;
        private CodeCompletionEffectName effectNameCompletion;
        private CodeCompletionEffectParam effectParamCompletion;
        /// <summary>
        /// Attribute names and values found by the last attribute scan; it stays null until a scan
        /// succeeds and feeds the filter completion provider.
        /// </summary>
        private Dictionary<string, List<string>> attributesDict;

        #region events
        /// <summary>
        /// Occurs when an event should be written to the log
        /// </summary>
        public event EventLogMessage EventLogMessage;
        
        /// <summary>
        /// Raises the event log message event.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="level">The level.</param>
        private void RaiseEventLogMessage(string message, EventLogLevel level)
        {
            // There may be no subscriber, in which case the message is dropped.
            if (EventLogMessage != null)
            {
                // Every message from this window carries "scenProcGUI" as its source and the
                // current local time.
                EventLogMessage(message, "scenProcGUI", DateTime.Now, level);
            }
        }
        /// <summary>
        /// Method to receive the events triggered by a class implementing TransmitProgressMessage
        /// </summary>
        /// <param name="progress">Value between 0 and 1, indicating the progress being made.</param>
        /// <param name="action"></param>
        public void OnProgressMessage(double progress, string action)
        {
            // Progress is a fraction and is scaled to a percentage, for example 0.456 becomes
            // Convert.ToInt32(45.6) = 46; both workers are checked because the same callback
            // serves runs and scans.
            if (bwRun.IsBusy)
            {
                bwRun.ReportProgress(Convert.ToInt32(progress*100.0), action);
            }
            if (bwScan.IsBusy)
            {
                bwScan.ReportProgress(Convert.ToInt32(progress * 100.0), action);
            }
        }
 
        #endregion

        #region constructor / load / save / close
        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        /// <param name="args">The command line arguments.</param>
        public MainWindow(string[] args)
        {
            // Controls must exist before the settings, title and combo box below can be applied to
            // them.
            InitializeComponent();

            // Sets up the native DLL search path before any processing component is created.
            DLLSearchPath.SetDLLSearchPath();

            // The temporary folder under the user's temp path is created at startup and deleted
            // recursively in MainWindow_FormClosing.
            EnsureTempFolderExists();

            LoadFormPosition();
            SetTitle();

            batchVariables = new List<string>();
            bool fileArgumentError = false;

            // Arguments are read as: an existing file first, then "/run", "/log" followed by a
            // file name, or batch variables; for example "a.spc /run /log out.txt X Y" sets
            // autoRun, logs to out.txt and collects X and Y.
            if (args.Length > 0)
            {
                if (File.Exists(args[0]))
                {
                    spcFilename = args[0];
                    // Loading here fires DocumentChanged, which starts the validation timer; in
                    // autorun mode that timer tick is what starts the run.
                    LoadConfiguration();

                    if (args.Length > 1)
                    {
                        for (int i=1;i<args.Length;++i)
                        {
                            if (args[i] == "/run")
                            {
                                autoRun = true;                                
                            }
                            else if (args[i]=="/log")
                            {
                                saveLogAfterFinish = true;
                                // "/log" consumes the next argument as the log file name and skips
                                // over it.
                                saveLogFileName = args[i + 1];
                                i++;
                            }
                            else
                            {
                                batchVariables.Add(args[i]);
                            }
                        }
                    }
                }
                else
                {
                    // A missing file is reported only at the end of the constructor, after
                    // registering with EventDistributor and building the processor.
                    fileArgumentError = true;
                }                
            }

            CheckPaths();
            
            EventDistributor.Instance.RegisterComponent(this);
            // Selecting a mode fires cmbMode_SelectedIndexChanged, which fills the dictionaries
            // and completion providers.
            SetModeCombobox();

            // PrepareCompletionData is called again after this, so the providers exist even when
            // no mode selection happened.
            scenProc = new SceneryProcessor();

            PrepareCompletionData();

            // With no file loaded this leaves only Open, New and Options usable and the editor
            // read-only.
            SetEnabled(false);

            

            CheckForUpdatedVersion();

            if (fileArgumentError)
            {
                RaiseEventLogMessage("File not found: " + args[0], EventLogLevel.Error);
            }
        }

        private void CheckForUpdatedVersion()
        {
            // Settings are read fresh from a new scenProcSettings instance here and throughout
            // this window instead of being cached.
            scenProcSettings settings = new scenProcSettings();
            if (settings.CheckForUpdateAtStartUp)
            {
                // The unstable flag from the settings is passed through unchanged.
                CheckForUpdate cfu = new CheckForUpdate(settings.CheckForUpdateUnstable);
            }
        }

        private void SetModeCombobox()
        {
            // Items are rebuilt from the settings each time, so this is also called after the
            // options dialog closes with OK.
            cmbMode.ComboBox.Items.Clear();

            scenProcSettings settings = new scenProcSettings();
            if (settings.FS2004_AutoComplete)
            {
                cmbMode.ComboBox.Items.Add(FSVersion.FS2004);                
            }
            if (settings.FSX_AutoComplete)
            {
                cmbMode.ComboBox.Items.Add(FSVersion.FSX);
            }

            if (settings.P3Dv1_AutoComplete)
            {
                cmbMode.ComboBox.Items.Add(FSVersion.P3Dv1);
            }
            if (settings.P3Dv2_AutoComplete)
            {
                cmbMode.ComboBox.Items.Add(FSVersion.P3Dv2);
            }

            // Only versions enabled for autocompletion are listed; the preferred version is
            // selected if it is among them.
            cmbMode.ComboBox.SelectedItem = settings.PreferredVersion;
            // When no version is enabled there is no selection change to trigger
            // cmbMode_SelectedIndexChanged, so the dictionaries are filled directly and the
            // autogen ones stay empty.
            if (cmbMode.ComboBox.Items.Count==0)
            {
                FillDicts();
            }
        }

        private void FillAGNRoofDict(FSVersion version)
        {
            bool xmlLoaded;
            // The parser reports through xmlLoaded whether the XML or the SPB form was read, which
            // only changes the log text; an empty result is logged as a warning.
            agnRoofDict = AutogenConfiguration.ParseRoofDict(version, out xmlLoaded);
            if (agnRoofDict.Count == 0)
            {
                RaiseEventLogMessage("Failed to read RoofDescriptions", EventLogLevel.Warning);
            }
            else if (xmlLoaded)
            {
                RaiseEventLogMessage("Read RoofDescriptions.xml", EventLogLevel.Information);
            }
            else
            {
                RaiseEventLogMessage("Read RoofDescriptions.spb", EventLogLevel.Information);
            }
        }

        private void FillAGNTerrainClassDict(FSVersion version)
        {
            bool xmlLoaded;
            // Same pattern as the roof dictionary: empty result gives a warning, otherwise the log
            // names the XML or SPB source.
            agnTerrainClassDict = AutogenConfiguration.ParseTerrainClassDict(version, out xmlLoaded);
            if (agnTerrainClassDict.Count==0)
            {
                RaiseEventLogMessage("Failed to read AutogenDescriptions", EventLogLevel.Warning);
            }
            else if (xmlLoaded)
            {
                RaiseEventLogMessage("Read AutogenDescriptions.xml", EventLogLevel.Information);
            }
            else
            {
                RaiseEventLogMessage("Read AutogenDescriptions.spb", EventLogLevel.Information);
            }
        }

        private void FillAGNExtrusionDict(FSVersion version)
        {
            bool xmlLoaded;
            // Same pattern again for extrusions.
            agnExtrusionDict = AutogenConfiguration.ParseExtrusionDict(version, out xmlLoaded);
            if (agnExtrusionDict.Count == 0)
            {
                RaiseEventLogMessage("Failed to read Extrusions", EventLogLevel.Warning);
            }
            else if (xmlLoaded)
            {               
                RaiseEventLogMessage("Read Extrusions.xml", EventLogLevel.Information);
            }
            else
            {
                RaiseEventLogMessage("Read Extrusions.spb", EventLogLevel.Information);
            }
        }

        private void FillAGNObjectDict(FSVersion version)
        {
            // The object dictionary has only one source, so success or failure is all that is
            // logged.
            agnObjectDict = AutogenConfiguration.ParseObjectDict(version);
            if (agnObjectDict.Count == 0)
            {
                RaiseEventLogMessage("Failed to read Default.xml", EventLogLevel.Warning);
            }
            else
            {
                RaiseEventLogMessage("Read Default.xml", EventLogLevel.Information);
            }
        }
        private void FillDicts()
        {
            // Help, projection and vegetation class data do not depend on the selected version and
            // are rebuilt on every call.
            FillHelpDict();
            FillProjectionDict();            
            FillVegetationClassDict();
            // Autogen dictionaries are reset to empty first, so autorun mode or an empty combo box
            // still leaves non-null dictionaries for tooltips and providers.
            agnObjectDict = new Dictionary<string, string>();
            agnTerrainClassDict = new Dictionary<string, string>();
            agnRoofDict = new Dictionary<string, string>();
            agnExtrusionDict = new Dictionary<string, string>();
            if (!autoRun)
            {
                if (cmbMode.ComboBox.Items.Count > 0)
                {
                    FSVersion version = (FSVersion)cmbMode.ComboBox.SelectedItem;
                    // FS2004 gets only the library object dictionary; terrain class, roof and
                    // extrusion data are read for the other versions.
                    if (version!=FSVersion.FS2004)
                    {
                        FillAGNTerrainClassDict(version);
                        FillAGNRoofDict(version);
                        FillAGNExtrusionDict(version);
                    }
                    FillAGNObjectDict(version);
                }
            }

        }

        private void FillVegetationClassDict()
        {
            vegetationClassDict = new Dictionary<string, string>();
            vegetationClassDict.Add("0", "None");
            vegetationClassDict.Add("1", "Deciduous");
            vegetationClassDict.Add("2", "Coniferous1");
            vegetationClassDict.Add("3", "Coniferous2");
            vegetationClassDict.Add("4", "Shrub wet");
            vegetationClassDict.Add("5", "Shrub dry");
            vegetationClassDict.Add("6", "Palm trees");
        }

        private void FillProjectionDict()
        {
            projDict = new Dictionary<string, string>();
            projDict.Add("NOREPROJ","NOREPROJ");            
            // The projection resource is read as pairs of consecutive lines: a name line followed
            // by a definition line.
            string[] parts = Regex.Split(Properties.Resources.epsg, "\n");
            for (int i=0;i<parts.Length-1;++i)
            {
                string part = parts[i];
                string comment = parts[i + 1];
                // A pair is used only when the second line is non-empty and not a comment and the
                // first has more than one character.
                if (!comment.StartsWith("#") && comment.Length > 0 && part.Length > 1)
                {
                    // The name drops the first two characters of the first line and the key is the
                    // text starting two characters after ">" in the second; for "# Foo" followed
                    // by "<1> bar" the name is "Foo", idx is 2 and the key is "bar".
                    string name = part.Substring(2);
                    int idx = comment.IndexOf(">");
                    string stringref = comment.Substring(idx + 2);

                    // The first name found for a given key wins; later duplicates are skipped.
                    if (!projDict.ContainsKey(stringref))
                    {
                        projDict.Add(stringref, name);
                    }
                }
            }
        }

        private void CheckPaths()
        {
            scenProcSettings settings = new scenProcSettings();
            if (settings.CheckPathAtStartup)
            {
                // The options dialog is created only to test the settings and is shown modally
                // only when they fail that test.
                using (OptionsForm of = new OptionsForm())
                {
                    if (!of.AreSettingsValid())
                    {
                        MessageBox.Show("Some options are invalid, please correct them before using scenProc.", "scenProc options", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        of.ShowDialog();
                    }

                }
            }
        }

        private void PrepareCompletionData()
        {
            // attributesDict is null until an attribute scan has finished, and the filter provider
            // is built with whatever it holds at this moment.
            filterCompletetion = new CodeCompletionFilter(attributesDict);
            stepsCompletion = new CodeCompletionSteps();
            vegetationCompletion = new CodeCompletionVegetation(agnTerrainClassDict);
            vegetationCalssCompletion = new CodeCompletionVegetationClass(vegetationClassDict);
            roofCompletion = new CodeCompletionRoof(agnRoofDict);
            extrusionCompletion = new CodeCompletionExtrusion(agnExtrusionDict);
            libObjectCompletion = new CodeCompletionLibObject(agnObjectDict);
            projCompletion = new CodeCompletionProjection(projDict);
            versionCompletion = new CodeCompletionFSVersion();
            importagnoptionCompletion = new CodeCompletionImportAgnOption();
            importogroptionCompletion = new CodeCompletionImportOgrOption();
            exportbgloptionCompletion = new CodeCompletionExportBglOption();
            exportshpoptionCompletion = new CodeCompletionExportShpOption();
            alongLineModeCompletion = new CodeCompletionAlongLineMode();
            addattributeoptionCompletion = new CodeCompletionAddAttributeOption();
            subtractFeaturesOptionCompletion = new CodeCompletionSubtractFeaturesOption();
            xmlObjectOptionCompletion = new CodeCompletionXMLObjectOption();
            // Effect names depend on the selected version's path, so they are read again each time
            // this runs.
            effectNameCompletion = new CodeCompletionEffectName(GetEffectList());
            effectParamCompletion = new CodeCompletionEffectParam();
        }

        private List<string> GetEffectList()
        {
            List<string> effects = new List<string>();
            FSSetting settings = new FSSetting();
            // With no version selected the list stays empty.
            if (cmbMode.SelectedItem != null)
            {
                string folder;
                // The choice compares the selected item's text with each version name; FS2004 and
                // any other value fall through to the FS2004 path.
                if (cmbMode.SelectedItem.ToString()==FSVersion.FSX.ToString())
                {
                    folder = settings.FSXPath + "\\Effects";
                }
                else if (cmbMode.SelectedItem.ToString()==FSVersion.P3Dv1.ToString())
                {
                    folder = settings.P3DPath + "\\Effects";
                }
                else if (cmbMode.SelectedItem.ToString()==FSVersion.P3Dv2.ToString())
                {
                    folder = settings.P3Dv2Path + "\\Effects";
                }
                else
                {
                    folder = settings.FS2004Path + "\\Effects";
                }
                
                if (Directory.Exists(folder))
                {
                    // Only "*.fx" files directly in the Effects folder count, listed by their name
                    // without extension.
                    string[] files = Directory.GetFiles(folder, "*.fx");
                    foreach (string file in files)
                    {
                        effects.Add(Path.GetFileNameWithoutExtension(file));
                    }
                }
            }
            return effects;
        }

        private void FillHelpDict()
        {
            helpDict = new Dictionary<string, string>();
            
            Assembly assembly = Assembly.GetExecutingAssembly();

            Type baseType = typeof(ProcStep);
            // Every type in this assembly that derives from ProcStep is instantiated once to read
            // its name and help text.
            foreach (Type type in assembly.GetTypes())
            {
                if (baseType.IsAssignableFrom(type) && type!=baseType)
                {
                    ConstructorInfo[] construct = type.GetConstructors();
                    if (construct.Length>0)
                    {
                        object[] parms=new object[0];
                        // The first public constructor is invoked with no arguments.
                        ProcStep newProc = (ProcStep) construct[0].Invoke(parms);
                        // Dictionary.Add throws on a repeated key, so each step name must be
                        // unique.
                        helpDict.Add(newProc.Name(), newProc.HelpText());
                    }
                }
            }
        }

        private void cmdOpen_Click(object sender, EventArgs e)
        {
            // The save prompt comes before the file dialog, so a cancelled dialog still leaves any
            // accepted save done.
            CheckUnsavedChanges();
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Title = "Select SPC file";
                ofd.Filter = "scenProc configuration (*.spc)|*.spc|All files (*.*)|*.*";
                ofd.FilterIndex = 0;
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    spcFilename = ofd.FileName;
                    LoadConfiguration();
                }
            }

        }

        private void LoadConfiguration()
        {
            scenProcSettings settings = new scenProcSettings();
            // The file is moved into the recent files list and the settings are saved before the
            // editor loads it.
            settings.RecentFiles = LastOpenedFiles.SetRecentlyUsedFile(spcFilename, settings.RecentFiles);
            settings.Save();

            // Set before LoadFile so the DocumentChanged events raised by loading are swallowed
            // instead of marking the document as unsaved.
            firstLoad = 2;
            // The processor's working folder follows the configuration file's location.
            SceneryProcessor.SetWorkingFolder(spcFilename);
            txtConfiguration.LoadFile(spcFilename);
            SetTitle();
            SetEnabled(false);            
        }

        private void SetTitle()
        {
            string version = string.Format("v{0}", Application.ProductVersion);
            
            Text = string.Format("scenProc - {0}{2} - {1}", spcFilename, version, unsavedChanges?"*":"");
        }

        private void SetTempRunFile()
        {
            string path = Path.GetDirectoryName(spcFilename);
            // The fixed name means every run or scan of a configuration in the same folder reuses
            // the same temporary file.
            string newName = "__SCENPROC_TEMP_RUN.SPC";
            spcRunFilename = Path.Combine(path, newName);
        }

        private void RemoveTempRunFile()
        {
            if (File.Exists(spcRunFilename))
            {
                File.Delete(spcRunFilename);
            }
        }

        private void SaveConfiguration()
        {
            // The flag is cleared and the title updated before the file is written.
            unsavedChanges = false;
            SetTitle();
            txtConfiguration.SaveFile(spcFilename);
        }

        private void SaveConfiguration(String filename)
        {
            // Writing to another file leaves unsavedChanges and the title alone, which is how the
            // temporary run copy is written.
            txtConfiguration.SaveFile(filename);
        }


        #endregion

        #region gui methods
        private void cmdSave_Click(object sender, EventArgs e)
        {
            SaveConfiguration();
            
        }

        private void cmdRun_Click(object sender, EventArgs e)
        {
            // The editor text, including unsaved edits, is written to the temporary file and that
            // copy is what the worker processes.
            SetTempRunFile();
            SaveConfiguration(spcRunFilename);
            RunConfiguration(true);
        }

        private void RunConfiguration(bool clearLog)
        {
            if (clearLog)
            {
                // Interactive runs start with an empty log; autorun keeps the messages logged
                // during validation and batch variable checks.
                eventLog1.ClearEventLog();                
            }            
            statusStrip.Visible = true;
            // Locks the editor and every button except Stop until the worker's completion handler
            // unlocks them.
            SetEnabled(true);
            bwRun.RunWorkerAsync();
        }

        private void ScanAttributesConfiguration()
        {
            eventLog1.ClearEventLog();
            statusStrip.Visible = true;
            SetEnabled(true);
            bwScan.RunWorkerAsync();
        }

        private void SaveFormPosition()
        {
            scenProcSettings settings = new scenProcSettings();

            // Location is always stored, but size only in the normal state so that a maximized
            // window does not overwrite the restored size.
            settings.MainFormLocation = Location;                        

            if (WindowState == FormWindowState.Normal)
            {
                settings.MainFormSize = Size;
            }
            settings.MainFormMaximized = WindowState==FormWindowState.Maximized;
            settings.Save();
        }

        private void LoadFormPosition()
        {
            scenProcSettings settings = new scenProcSettings();
            // The stored location is applied only when the stored rectangle is visible on some
            // screen; the size is applied either way.
            if (MultiMonitor.IsVisibleOnAnyScreen(new Rectangle(settings.MainFormLocation, settings.MainFormSize)))
            {
                Location = settings.MainFormLocation;
            }            

            Size = settings.MainFormSize;

            if (settings.MainFormMaximized)
            {
                WindowState = FormWindowState.Maximized;
            }
        }

        private void MainWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The prompt offers only Yes or No, so closing cannot be cancelled from here.
            CheckUnsavedChanges();

            
            // Deletes the temp folder created by EnsureTempFolderExists and everything in it.
            RemoveTempFolder();
            SaveFormPosition();
            // Unregisters from EventDistributor, mirroring the registration in the constructor.
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        private void bwRun_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {            
            // Progress reports arriving after the worker has stopped are ignored.
            if (bwRun.IsBusy)
            {                
                txtStatus.Text = (string) e.UserState;                
                pgbProgress.Value = e.ProgressPercentage;
            }
        }

        private void bwRun_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread; progress comes back through OnProgressMessage and
            // bwRun.ReportProgress.
            scenProc.ProcessFile(spcRunFilename);
        }

        private void bwRun_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            statusStrip.Visible = false;
            SetEnabled(false);
            // Unlocking happens before deleting the temporary run file, and both happen whether or
            // not the run failed.
            RemoveTempRunFile();

            if (autoRun)
            {
                CloseAutorun();
            }
        }

        private void CloseAutorun()
        {
            // Closing is deferred to closeTimer, 500 ms later, where the log is saved and the
            // window closed.
            closeTimer.Enabled = true;
        }

        private void txtConfiguration_ToolTipRequest(object sender, ToolTipRequestEventArgs e)
        {
            // Nothing is shown outside the text or when another tooltip is already up.
            if (!e.InDocument || e.ToolTipShown)
                return;

            TextLocation pos = e.LogicalPosition;
            IDocument doc = txtConfiguration.Document;


            // Find the line segment at the mouse position.
            LineSegment lineSegment = doc.GetLineSegment(pos.Y);
            if (lineSegment != null)
            {
                // Show a tooltip if the mouse is over a character of the current line.
                string line = doc.GetText(lineSegment);
                // The first word of the line is the step name, used for the help tooltip when the
                // mouse is not over a known attribute type.
                DigitalRune.Windows.TextEditor.Highlighting.TextWord word = lineSegment.GetWord(0);

                // find attribute
                AttributeType atType = GetCurrentAttributeType(pos.X, line);
                string attr = GetCurrentAttribute(pos.X, line);

                switch (atType)
                {
                    case AttributeType.VegetationGUID:
                        // GUID lookups use the lowercased attribute text, while projection and
                        // vegetation class lookups below match it exactly.
                        if (agnTerrainClassDict.ContainsKey(attr.ToLower()))
                            e.ShowToolTip(agnTerrainClassDict[attr.ToLower()]);
                        break;
                    case AttributeType.RoofGUID:
                        if (agnRoofDict.ContainsKey(attr.ToLower()))
                            e.ShowToolTip(agnRoofDict[attr.ToLower()]);
                        break;
                    case AttributeType.PolyBuildingGUID:
                        if (agnExtrusionDict.ContainsKey(attr.ToLower()))
                            e.ShowToolTip(agnExtrusionDict[attr.ToLower()]);
                        break;
                    case AttributeType.LibraryObjectGUID:
                        if (agnObjectDict.ContainsKey(attr.ToLower()))
                            e.ShowToolTip(agnObjectDict[attr.ToLower()]);
                        break;
                    case AttributeType.Projection:
                        if (projDict.ContainsKey(attr))
                            e.ShowToolTip(projDict[attr]);
                        break;
                    case AttributeType.VegetationClass:
                        if (vegetationClassDict.ContainsKey(attr))
                            e.ShowToolTip(vegetationClassDict[attr]);
                        break;
                    default:
                        if (word != null && !String.IsNullOrEmpty(word.Word) && helpDict.ContainsKey(word.Word))
                            e.ShowToolTip(helpDict[word.Word]);
                        break;
                }
            }
        }

        private string GetCurrentAttribute(int col, string line)
        {
            // Walks the pipe-separated fields, adding each field's length plus one for its pipe;
            // for "Step|a|bc" and column 5, "Step" ends the count at 5 (not greater than 5), then
            // "a" brings it to 7, so "a" is returned.
            string[] attrs = line.Split(new char[] {'|'});
            int count = 0;
            for (int i=0;i<attrs.Length;++i)
            {
                count += attrs[i].Length + 1;
                if (col < count)
                {
                    return attrs[i];
                }
            }
            // A column past the end of the line yields null.
            return null;
        }

        /// <summary>
        /// Gets the type of the current attribute.
        /// </summary>
        /// <param name="col">The col.</param>
        /// <returns></returns>
        private AttributeType GetCurrentAttributeType(int col, string line)
        {
            // if no pipe is found, then no attribute
            int pipe = line.IndexOf('|');
            // A line with no pipe, such as a lone step name or an empty line, has no attributes.
            if (pipe == -1)
            {
                return AttributeType.None;
            }

            // get the step and build the current line number
            string step = line.Substring(0, pipe);

            // Counts the pipes before the column, starting at -1; in "Step|a|bc", column 5 gives 0
            // and column 7 gives 1, and a column at or before the first pipe gives -1.
            int lineNr = -1;
            for (int i = 0; i < col; ++i)
            {
                if (line[i] == '|')
                {
                    lineNr++;
                }
            }
            // The processor decides from the step name and the field index which kind of attribute
            // is there.
            return scenProc.GetAttributeType(step, lineNr);
            
        }

        /// <summary>
        /// Gets the completion provider for the current attribute.
        /// </summary>
        /// <returns></returns>
        private ICompletionDataProvider GetCompletionProvider()
        {            
            IDocument doc = txtConfiguration.Document;

            // Find the line segment at the mouse position.            
            Caret cret = txtConfiguration.ActiveTextAreaControl.Caret;
            // Completion works from the caret position, unlike tooltips, which use the mouse
            // position.
            int lineNum = cret.Line;
            int cNum = cret.Column;

            LineSegment lineSegment = doc.GetLineSegment(lineNum);
            string line = doc.GetText(lineSegment);
            // fixed completion issue with comments
            int firstPipe = line.IndexOf('|');
            // Lines starting with "#" skip the step-name check and go straight to the attribute
            // type lookup.
            if (!(line.StartsWith("#")))
            {
                // With no pipe, or the caret left of the first pipe, the caret is on the step name
                // and step names are offered.
                if (firstPipe == -1 || firstPipe > cNum)
                {
                    return stepsCompletion;
                }
            }
            AttributeType atType = GetCurrentAttributeType(cNum, line);
            
            switch (atType)
            {
                case AttributeType.Filter:
                    return filterCompletetion;
                case AttributeType.VegetationGUID:
                    return vegetationCompletion;
                case AttributeType.RoofGUID:
                    return roofCompletion;
                case AttributeType.PolyBuildingGUID:
                    return extrusionCompletion;
                case AttributeType.LibraryObjectGUID:
                    return libObjectCompletion;
                case AttributeType.Projection:
                    return projCompletion;
                case AttributeType.FSVersion:
                    return versionCompletion;
                case AttributeType.AddAttributeOptions:
                    return addattributeoptionCompletion;
                case AttributeType.SubtractFeaturesOptions:
                    return subtractFeaturesOptionCompletion;
                case AttributeType.XMLObjectOptions:
                    return xmlObjectOptionCompletion;
                case AttributeType.AgnOptions:
                    return importagnoptionCompletion;
                case AttributeType.ImportOgrOptions:
                    return importogroptionCompletion;
                case AttributeType.ExportBglOptions:
                    return exportbgloptionCompletion;
                case AttributeType.ExportShpOptions:
                    return exportshpoptionCompletion;
                case AttributeType.AlongLineMode:
                    return alongLineModeCompletion;
                case AttributeType.VegetationClass:
                    return vegetationCalssCompletion;
                case AttributeType.EffectName:
                    return effectNameCompletion;
                case AttributeType.EffectParam:
                    return effectParamCompletion;
                default:
                    // Attribute types without a provider, such as file names, get no completion
                    // window.
                    return null;
            }
        }

        private void txtConfiguration_CompletionRequest(object sender, CompletionEventArgs e)
        {
            // make sure that the window is not yet shown
            if (txtConfiguration.CompletionWindowVisible) { return; }

            ICompletionDataProvider provider = GetCompletionProvider();
            if (provider!=null)
            {
                // A zero key is handled separately from a typed letter; any other typed key shows
                // nothing.
                if (e.Key == '\0')
                {
                    txtConfiguration.ShowCompletionWindow(provider, e.Key, false);
                }
                else if (Char.IsLetter(e.Key))
                {
                    txtConfiguration.ShowCompletionWindow(provider, e.Key, true);
                }
            }
        }

        #endregion 

        private void txtConfiguration_DocumentChanged(object sender, DocumentEventArgs e)
        {
            // The first two changes after LoadConfiguration are skipped; later changes set
            // unsavedChanges once and refresh the title.
            if (firstLoad > 0)
            {
                firstLoad--;
            }
            else
            {
                if (!unsavedChanges)
                {
                    unsavedChanges = true;
                    SetTitle();
                }
            }
            // Validation runs on the timer's next 250 ms tick, and validateTimer_Tick turns the
            // timer off again.
            validateTimer.Enabled = true;
        }

        private void ValidateDocument()
        {
            eventLog1.ClearEventLog();
            IDocument doc = txtConfiguration.Document;
            // Old error markers and log entries are cleared so only the current problems remain.
            doc.MarkerStrategy.Clear();
            List<String> lines = new List<string>();

            // Batch variables are cleared before ValidateLine is called for each line.
            scenProc.CleanBatchVariables();
            for (int i = 0; i < doc.TotalNumberOfLines; i++)
            {
                LineSegment lineSegment = doc.LineSegmentCollection[i];
                string line = doc.GetText(lineSegment);
                lines.Add(line);
                // Empty lines are not validated; each failing line gets a red wave underline
                // across its full length.
                if (line.Length > 0 && !scenProc.ValidateLine(line))
                {
                    DigitalRune.Windows.TextEditor.Markers.Marker m = new DigitalRune.Windows.TextEditor.Markers.Marker(lineSegment.Offset, lineSegment.Length,
                        DigitalRune.Windows.TextEditor.Markers.MarkerType.WaveLine, Color.Red);
                    doc.MarkerStrategy.AddMarker(m);
                }
            }

            // The whole set of lines is also checked together after the per-line pass.
            scenProc.ValidateSplitGridPresent(lines);
            // Refresh makes the new markers visible.
            txtConfiguration.Refresh();
            
        }

        private int GetNumberBatchVariables()
        {
            // Finds the first n for which no non-comment line contains "@n@", rescanning from the
            // top after each hit; lines using @0@ and @1@ give 2, while @0@ and @2@ alone give 1.
            int maxVar = 0;
            bool changed = true;
            IDocument doc = txtConfiguration.Document;
            
            while (changed)
            {
                changed = false;
                for (int i = 0; i < doc.TotalNumberOfLines; i++)
                {                    
                    string searchPhrase = "@" + maxVar + "@";
                    LineSegment lineSegment = doc.LineSegmentCollection[i];
                    string line = doc.GetText(lineSegment);
                    // filter out comments
                    if (!line.StartsWith("#"))
                    {                        
                        if (line.Contains(searchPhrase))
                        {
                            maxVar++;
                            changed = true;
                            break;
                        }
                    }
                }
            }
            return maxVar;
        }
        private void validateTimer_Tick(object sender, EventArgs e)
        {
            // Turned off first so the check runs once per change.
            validateTimer.Enabled = false;
            ValidateDocument();

            if (autoRun)
            {
                // Lets pending UI messages, such as the repaint after validation, be handled
                // before the run starts.
                Application.DoEvents();
                eventLog1.ClearEventLog();
                int numVariables=GetNumberBatchVariables();
                // Too few command line values ends autorun without running; extra values only give
                // a warning.
                if (numVariables > batchVariables.Count)
                {
                    RaiseEventLogMessage("Not enough batch variables provided", EventLogLevel.Error);
                    CloseAutorun();
                }
                else
                {
                    if (numVariables < batchVariables.Count)
                    {
                        RaiseEventLogMessage("More batch variables provided than expected, only " + numVariables + " will be used", EventLogLevel.Warning);
                    }
                    scenProc.SetBatchVariables(batchVariables);
                    SetTempRunFile();
                    SaveConfiguration(spcRunFilename);
                    // Clearing the log is skipped here because the batch variable messages were
                    // just written.
                    RunConfiguration(false);
                }
                
            }
        }

        private void cmdOptions_Click(object sender, EventArgs e)
        {
            using (OptionsForm of = new OptionsForm())
            {
                of.ShowDialog();
                // Only an OK result rebuilds the mode list, and through it the dictionaries and
                // providers.
                if (of.DialogResult==DialogResult.OK)
                {
                    SetModeCombobox();
                }
            }
        }

        private void txtConfiguration_ContextMenuRequest(object sender, MouseEventArgs e)
        {
            IDocument doc = txtConfiguration.Document;

            // Find the line segment at the mouse position.            
            Caret cret = txtConfiguration.ActiveTextAreaControl.Caret;
            int lineNum = cret.Line;
            int cNum = cret.Column;

            LineSegment lineSegment = doc.GetLineSegment(lineNum);
            string line = doc.GetText(lineSegment);
            // The menu choice follows the attribute type at the caret, not at the mouse point.
            AttributeType atType = GetCurrentAttributeType(cNum, line);

            switch (atType)
            {
                case AttributeType.Filename:
                case AttributeType.FilenameWildcardMayNotExist:
                case AttributeType.FilenameWildcard:
                    // All three file name attribute types share the file menu; types other than
                    // files and folders show no menu.
                    mnuSelectFile.Show(txtConfiguration, e.Location);
                    break;
                case AttributeType.Folder:
                    mnuSelectFolder.Show(txtConfiguration, e.Location);
                    break;
            }

        }

        private void selectFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IDocument doc = txtConfiguration.Document;

            Caret cret = txtConfiguration.ActiveTextAreaControl.Caret;            
            LineSegment lineSegment = doc.GetLineSegment(cret.Line);
            string line = doc.GetText(lineSegment);
            // The dialog starts from the text of the attribute under the caret.
            string curr = GetCurrentAttribute(cret.Column, line);

            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.FileName = curr;
                ofd.Filter = "Shapefile (*.shp)|*.shp|OpenStreetMap (*.osm)|*.osm|DXF (*.dxf)|*.dxf|KML (*.kml)|*.kml|GML (*.gml)|*.gml|BLN (*.bln)|*.bln|DDS (*.dds)|*.dds|BMP (*.bmp)|*.bmp|Resample INF file (*.inf)|*.inf|GeoTIFF (*.tif)|*.tif|Texture Filter Configuration (*.tfc)|*.tfc|All files (*.*)|*.*";
                ofd.FilterIndex = 0;
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    string newFile = ofd.FileName;
                    // An empty attribute gets the new path inserted at the caret; otherwise the
                    // current text in the line is replaced by it.
                    if (curr.Length > 0)
                    {
                        line = line.Replace(curr, newFile);
                    }
                    else
                    {
                        line = line.Insert(cret.Column, newFile);
                    }

                    // The whole line is replaced in the document in one operation.
                    txtConfiguration.Document.Replace(lineSegment.Offset, lineSegment.Length, line);                                        
                }
            }
        }

        private void selectFolderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IDocument doc = txtConfiguration.Document;

            Caret cret = txtConfiguration.ActiveTextAreaControl.Caret;
            LineSegment lineSegment = doc.GetLineSegment(cret.Line);
            string line = doc.GetText(lineSegment);
            string curr = GetCurrentAttribute(cret.Column, line);
            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                fbd.SelectedPath = curr;
                if (fbd.ShowDialog()==DialogResult.OK)
                {
                    string newFolder = fbd.SelectedPath;
                    // The folder picker follows the same replace-or-insert steps as the file
                    // picker.
                    if (!string.IsNullOrEmpty(curr))
                    {
                        line = line.Replace(curr, newFolder);
                    }
                    else
                    {
                        line = line.Insert(cret.Column, newFolder);
                    }
                    txtConfiguration.Document.Replace(lineSegment.Offset, lineSegment.Length, line);
                }
            }
        }

        private void SetEnabled(bool compile)
        {
            // compile true means a run or scan is active: everything is disabled except Stop and
            // the editor is read-only.
            if (compile)
            {
                cmdScanAttributes.Enabled = false;
                cmdRun.Enabled = false;
                cmdOpen.Enabled = false;
                cmdSave.Enabled = false;
                cmdSaveAs.Enabled = false;
                cmdOptions.Enabled = false;
                cmdNew.Enabled = false;
                txtConfiguration.Document.ReadOnly = true;
                cmdStop.Enabled = true;
            }
            else
            {
                cmdOptions.Enabled = true;
                cmdOpen.Enabled = true;
                cmdNew.Enabled = true;
                cmdStop.Enabled = false;
                // Outside a run, the file-dependent buttons and editing depend on whether a
                // configuration file is loaded.
                if (spcFilename != null)
                {                    
                    cmdScanAttributes.Enabled = true;
                    cmdRun.Enabled = true;
                    cmdSave.Enabled = true;
                    cmdSaveAs.Enabled = true;
                    txtConfiguration.Document.ReadOnly = false;
                }
                else
                {
                    cmdScanAttributes.Enabled = false;
                    cmdRun.Enabled = false;
                    cmdSave.Enabled = false;
                    cmdSaveAs.Enabled = false;
                    txtConfiguration.Document.ReadOnly = true;
                }
            }
        }

        private void cmdSaveAs_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {                
                sfd.Filter = "scenProc configuration (*.spc)|*.spc|All files (*.*)|*.*";
                sfd.FilterIndex = 0;
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    spcFilename = sfd.FileName;
                    // The text is saved under the new name first, then loaded from it so the
                    // recent files list, working folder and title follow the new path.
                    SaveConfiguration();
                    LoadConfiguration();
                }
            }
        }

        private void cmdNew_Click(object sender, EventArgs e)
        {
            CheckUnsavedChanges();
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = "scenProc configuration (*.spc)|*.spc|All files (*.*)|*.*";
                sfd.FilterIndex = 0;
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    spcFilename = sfd.FileName;
                    // The editor is emptied and saved to the chosen path so that LoadConfiguration
                    // has an existing file to open.
                    txtConfiguration.Document.TextContent = string.Empty;
                    
                    SaveConfiguration();
                    LoadConfiguration();
                    
                }
            }
        }


        private void txtConfiguration_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                // Only the first dropped file is loaded; any exception during the drop is
                // swallowed.
                Array a = (Array)e.Data.GetData(DataFormats.FileDrop);
                CheckUnsavedChanges();
                spcFilename = a.GetValue(0).ToString();
                LoadConfiguration();
            }
            catch
            {
            }
        }

        private void txtConfiguration_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // File drops are accepted as copies; any other data is refused.
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void cmbMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The providers keep the dictionary objects they were built with, so they are rebuilt
            // after FillDicts replaces those dictionaries.
            FillDicts();
            PrepareCompletionData();
        }

        private void cmdScanAttributes_Click(object sender, EventArgs e)
        {
            SetTempRunFile();
            // Like Run, the scan reads the temporary copy of the current editor text.
            SaveConfiguration(spcRunFilename);
            ScanAttributesConfiguration();
        }

        private void bwScan_DoWork(object sender, DoWorkEventArgs e)
        {
            RaiseEventLogMessage("Starting attribute scan", EventLogLevel.Information);
            // The scan result is passed back through e.Result and picked up in
            // bwScan_RunWorkerCompleted.
            e.Result = scenProc.ScanAttributesFile(spcRunFilename);
            RaiseEventLogMessage("Finished attribute scan", EventLogLevel.Information);
        }

        private void bwScan_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (bwScan.IsBusy)
            {
                txtStatus.Text = (string)e.UserState;
                pgbProgress.Value = e.ProgressPercentage;                
            }
        }

        private void bwScan_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                // A successful scan replaces the attribute data and rebuilds all providers, so
                // filter completion sees the new attributes.
                attributesDict = (Dictionary<string, List<string>>) e.Result;
                PrepareCompletionData();
            }
            else
            {
                // A failed scan keeps the previous attribute data and only logs the exception
                // message.
                RaiseEventLogMessage(e.Error.Message, EventLogLevel.Error);
            }
            statusStrip.Visible = false;
            SetEnabled(false);
            RemoveTempRunFile();
        }

        private void cmdOpen_DropDownOpening(object sender, EventArgs e)
        {
            scenProcSettings settings = new scenProcSettings();
            // The recent files list is rebuilt from the settings every time the drop-down opens.
            cmdOpen.DropDownItems.Clear();
            List<string> files = LastOpenedFiles.GetRecentlyUsedFiles(settings.RecentFiles);
            foreach (string file in files)
            {
                cmdOpen.DropDownItems.Add(file, null, OpenRecentFile_Click);
            }
        }

        private void OpenRecentFile_Click(object sender, EventArgs e)
        {
            CheckUnsavedChanges();
            // A ToolStripItem's ToString returns its Text, which here is the file path the item
            // was created with.
            spcFilename = sender.ToString();
            LoadConfiguration();
        }

        private void EnsureTempFolderExists()
        {
            // The same path is built here and in RemoveTempFolder.
            string pa = Path.GetTempPath() + "scenProc";
            if (!Directory.Exists(pa))
            {
                Directory.CreateDirectory(pa);
            }
        }

        private void RemoveTempFolder()
        {
            string pa = Path.GetTempPath() + "scenProc";
            if (Directory.Exists(pa))
            {
                Directory.Delete(pa,true);
            }
        }

        private void histogramFilterEditorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TextureFilterEditor tfe = new TextureFilterEditor();
            tfe.Show();
        }

        private void closeTimer_Tick(object sender, EventArgs e)
        {
            if (saveLogAfterFinish)
            {
                // The log is written only when "/log" was given, and before the window closes.
                eventLog1.WriteEventLogToFile(saveLogFileName);
            }
            Close();
        }

        private void batchRunGeneratorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            BatchRunGenerator brg = new BatchRunGenerator();
            brg.Show();
        }

        private void cmdShowManual_Click(object sender, EventArgs e)
        {
            // The manual is looked for in the parent of the startup folder; if the file is absent
            // nothing happens.
            string path = Path.GetDirectoryName(Application.StartupPath) + "\\scenProc.pdf";
            if (File.Exists(path))
            {
                Process.Start(path);
            }
        }

        private void cmdStop_Click(object sender, EventArgs e)
        {
            // Stopping is done by starting a new instance of the program on the same configuration
            // file and then closing this window.
            Process.Start(Application.ExecutablePath, string.Format("\"{0}\"", spcFilename));
            Close();
        }

        private void checkMemTimer_Tick(object sender, EventArgs e)
        {
            // The timer fires every 5000 ms; below 100 MB the label turns red, below 250 MB
            // orange, for example 180 MB is orange.
            long availMem=PerformanceInfo.GetPhysicalAvailableMemoryInMiB();
            lblAvailableMemory.Text = "Available memory: " + availMem + " MB";
            if (availMem < 100)
            {
                lblAvailableMemory.BackColor = Color.Red;
            }
            else if (availMem < 250)
            {
                lblAvailableMemory.BackColor = Color.Orange;
            }
            else
            {
                lblAvailableMemory.BackColor = Color.Transparent;
            }
        }

        private void autogenMergeToolToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AutogenMergeToolForm amtf = new AutogenMergeToolForm();
            amtf.Show();
        }

        private void CmdRedoClick(object sender, EventArgs e)
        {
            txtConfiguration.Redo();
        }

        private void CmdUndoClick(object sender, EventArgs e)
        {
            txtConfiguration.Undo();
        }

        /// <summary>
        /// Checks the state of the unsaved changes.
        /// </summary>
        private void CheckUnsavedChanges()
        {
            // Yes saves to the current file; No continues without saving and leaves the flag set.
            if (unsavedChanges)
            {
                if (MessageBox.Show("There are unsaved changes in your scenProc configuration file. Do you want to save these before continueing?", "Unsaved changes", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    SaveConfiguration();
                }
            }
        }       
    }
}
