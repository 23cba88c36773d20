/*
 * Main editor window for scenProc configuration files. It loads a file into a DigitalRune text
 * editor and checks each line against the SceneryProcessor as the user types. It runs the
 * configuration, or scans its attributes, on background workers. Document edits arm two timers:
 * one validates after 500 ms and one starts a quick attribute scan after 2000 ms, and a finished
 * scan raises a configuration reload. Runs and scans copy the editor text into configContent, lock
 * the UI through SetEnabled(true), and report progress through OnProgressMessage. Command-line
 * arguments can name a file, batch variables and /run, which validates, substitutes the variables,
 * runs and then closes through closeTimer.
 */
#region

using EvviRex.EventLog;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.Building;
using EvviRex.scenProc.DataModel;
using EvviRex.scenProc.Processor;
using EvviRex.scenProc.Steps.Arguments;
using EvviRex.Utils;
using EvviRex.Utils.Error;
using EvviRex.Utils.FS;
using FsVersion = EvviRex.Utils.FS.FsVersion;
using DigitalRune.Windows.TextEditor.Document;
using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.GUI.Completion;
using DigitalRune.Windows.TextEditor.Util;
using Microsoft.WindowsAPICodePack.Taskbar;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

#endregion

namespace EvviRex.scenProc.Editor;

public partial class MainWindow : FormMemory, IReceiveProgressMessage, ITransmitEventLogMessages, ITransmitTriggerConfigurationReload
{
    /// <summary>
    /// Detaches the process from its console, if it has one; the constructor calls this as its last
    /// step.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "FreeConsole")]
    private static extern bool FreeConsole();

    /// <summary>
    /// Path of the open configuration. It stays null until a file is opened, created or dropped,
    /// and while it is null SetEnabled keeps the editor read-only and Run, Scan and Save disabled.
    /// </summary>
    private string? spcFilename;
    /// <summary>
    /// Copy of the editor text taken on the UI thread just before a run or scan starts; GetCommands
    /// reads it from the worker thread instead of reading the editor control.
    /// </summary>
    private string? configContent;
    /// <summary>
    /// Assigned only after LoadConfiguration and CheckPaths have run in the constructor, so
    /// handlers triggered during construction can find it null.
    /// </summary>
    private readonly SceneryProcessor scenProc;
    /// <summary>
    /// Set only by the constructor from a /log argument; closeTimer_Tick writes the log to
    /// saveLogFileName when this is true.
    /// </summary>
    private readonly bool saveLogAfterFinish;
    private readonly string? saveLogFileName;
    /// <summary>
    /// When true, the first validation immediately starts a run and the window closes afterwards.
    /// The timed quick scan and the reload after a scan are also suppressed.
    /// </summary>
    private readonly bool autoRun;
    /// <summary>
    /// Becomes true on the first edit after the load events. It drives the asterisk in the title
    /// and the save prompt in CheckUnsavedChanges.
    /// </summary>
    private bool unsavedChanges;
    /// <summary>
    /// Number of DocumentChanged events still to ignore after a load; LoadConfiguration sets it to
    /// 2 so that loading does not mark the file as modified.
    /// </summary>
    private int firstLoad;
    private readonly List<string> batchVariables;


    #region Events

    /// <summary>
    /// Subscribers receive lists of log entries; RaiseEventLogMessage sends them one entry at a
    /// time.
    /// </summary>
    public event EventLogMessages? EventLogMessages;
    /// <summary>
    /// Raised when the options, the simulator version or the attribute dictionary change, with a
    /// ConfigurationChange value telling listeners what to reload.
    /// </summary>
    public event TriggerConfigurationReload? TriggerConfigurationReload;

    #endregion

    #region Events implementation

    /// <summary>
    /// Raises the event log message.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="level">The level.</param>
    private void RaiseEventLogMessage(string message, EventLogLevel level)
    {
        // The entry is not built when nobody is subscribed.
        if (EventLogMessages is not null)
        {
            // Each message goes out as a one-item list tagged with source scenProcGUI, the local
            // time and an empty last field.
            List<EventLogMessage> msg = [
                new EventLogMessage(message, "scenProcGUI", DateTime.Now, level, String.Empty)
                ];
            EventLogMessages(msg);
        }
    }

    /// <summary>
    /// Raises the reload configuration event.
    /// </summary>
    /// <param name="change">The change.</param>
    private void RaiseTriggerConfigurationReload(ConfigurationChange change)
    {
        // With no subscribers the change is dropped.
        TriggerConfigurationReload?.Invoke(change);
    }
    #endregion

    #region IReceiveProgressMessage Members

    /// <summary>
    /// Called when [progress message].
    /// </summary>
    /// <param name="progress">The progress.</param>
    /// <param name="activity">The activity.</param>
    public void OnProgressMessage(double progress, string activity)
    {
        // Progress arrives as a fraction from 0 to 1 and is scaled to a percentage; 0.456 becomes
        // Convert.ToInt32(45.6) = 46. ReportProgress hands the value and the activity text to the
        // UI thread, where the ProgressChanged handlers update the status strip.
        if (bwRun.IsBusy)
            bwRun.ReportProgress(Convert.ToInt32(progress * 100), activity);

        // Each worker is checked on its own, so whichever one is running gets the message; if
        // neither is busy, the message is dropped.
        if (bwScan.IsBusy)
            bwScan.ReportProgress(Convert.ToInt32(progress * 100), activity);
    }
    #endregion


    #region Constructor/Destructor
    /// <summary>
    /// Initializes a new instance of the <see cref="MainWindow"/> class.
    /// </summary>
    /// <param name="args">The args.</param>
    public MainWindow(string[] args)
    {
        // Must run first, because every later step uses the controls and timers it creates.
        InitializeComponent();

        txtConfiguration.IsIconBarVisible = false;

        // Makes sure the temporary folder exists; MainWindow_FormClosing removes it again.
        TempFolder.EnsureExists("");

        // Runs before any file is loaded, so the title starts without a file name.
        SetTitle();
        batchVariables = new List<string>();
        bool showFileLoadFailed = false;
        // args[0] is the configuration file. It can be followed by any mix of /run, /log with a
        // log path after it, and plain values that become batch variables in order. For example,
        // x.spc /run /log out.txt A B gives autoRun, the log file out.txt and the variables A and
        // B.
        if (args.Length > 0)
        {
            // The file must exist and must not be locked for read/write. Otherwise nothing is
            // loaded, the other arguments are ignored, and an error is logged at the end of
            // construction.
            if (File.Exists(args[0]) && !FileLocked.IsFileLocked(args[0], FileAccess.ReadWrite))
            {
                spcFilename = args[0];
                // Loading arms the validation and scan timers through DocumentChanged before
                // scenProc is assigned; validateTimer_Tick checks for that.
                LoadConfiguration();
                if (args.Length > 1)
                {
                    for (int iLoop = 1; iLoop < args.Length; iLoop++)
                    {
                        if (args[iLoop] == "/run")
                            autoRun = true;
                        else if (args[iLoop] == "/log")
                        {
                            // The argument after /log is taken as the log file name, and the extra
                            // increment skips it.
                            saveLogAfterFinish = true;
                            //find the log filename
                            saveLogFileName = args[iLoop + 1];
                            iLoop++;
                        }
                        else
                            batchVariables.Add(args[iLoop]);
                    }
                }
            }
            else
                showFileLoadFailed = true;
        }

        // Can block here on a modal options dialog when the start-up path check fails.
        CheckPaths();

        // Register for application-wide logging events
        EventDistributor.Instance.RegisterComponent(this);

        // Fills the mode list; selecting an item here already publishes the preferred simulator
        // version through cmbMode_SelectedIndexChanged.
        SetModeCombobox();
        var errorHandler = new ErrorHandler();
        scenProc = new SceneryProcessor(errorHandler);
        // Puts the toolbar into the idle state; with no file name, this keeps the editor
        // read-only.
        SetEnabled(false);

        CheckForUpdatedVersion();

        // Reading args[0] is valid here, because showFileLoadFailed is set only inside the
        // args.Length > 0 branch.
        if (showFileLoadFailed)
            RaiseEventLogMessage("File not found or no access: " + args[0], EventLogLevel.Error);

        FreeConsole();

    }

    /// <summary>
    /// Runs only when the start-up update check setting is on. A development release always checks,
    /// including unstable builds; a regular release includes unstable builds only if that setting
    /// is on.
    /// </summary>
    static void CheckForUpdatedVersion()
    {
        //Check for updates
        if (EvviRex.scenProc.Editor.scenProcSettings.Default.CheckForUpdateAtStartUp)
        {
            if (!VersionInformation.IsDevelopmentRelease)
                new CheckForUpdate().Perform(scenProcSettings.Default.CheckForUpdateUnstable);
            else //always check frist if it's a pre-release or alpha, before looking for updates
                new CheckForUpdate().Perform(true);
        }
    }

    private void SetModeCombobox()
    {
        // The list is rebuilt from scratch each time, because cmdOptions_Click calls this again
        // after the options change which versions offer auto-complete.
        cmbMode.ComboBox!.Items.Clear();
        if (scenProcSettings.Default.FS2004_AutoComplete)
            cmbMode.ComboBox.Items.Add(FsVersion.FS2004);
        if (scenProcSettings.Default.FSX_AutoComplete)
            cmbMode.ComboBox.Items.Add(FsVersion.FSX);
        if (scenProcSettings.Default.P3Dv1_AutoComplete)
            cmbMode.ComboBox.Items.Add(FsVersion.Prepar3D);
        if (scenProcSettings.Default.P3Dv2_AutoComplete)
            cmbMode.ComboBox.Items.Add(FsVersion.Prepar3Dv2);
        if (scenProcSettings.Default.P3Dv3_AutoComplete)
            cmbMode.ComboBox.Items.Add(FsVersion.Prepar3Dv3);
        if (scenProcSettings.Default.P3Dv4_AutoComplete)
            cmbMode.ComboBox.Items.Add(FsVersion.Prepar3Dv4);
        if (scenProcSettings.Default.P3Dv5_AutoComplete)
            cmbMode.ComboBox.Items.Add(FsVersion.Prepar3Dv5);
        if (scenProcSettings.Default.P3Dv6_AutoComplete)
            cmbMode.ComboBox.Items.Add(FsVersion.Prepar3Dv6);

        // With no version enabled, the list stays empty and nothing is selected. Otherwise the
        // preferred version is kept if it is still listed, else the first entry is chosen. For
        // example, preferred Prepar3Dv5 with only FSX and Prepar3Dv4 enabled selects FSX.
        if (cmbMode.ComboBox.Items.Count > 0)
        {
            if (cmbMode.ComboBox.Items.Contains(scenProcSettings.Default.PreferredVersion))
                cmbMode.ComboBox.SelectedItem = scenProcSettings.Default.PreferredVersion;
            else
                cmbMode.ComboBox.SelectedIndex = 0;
        }
    }

    private static void CheckPaths()
    {
        // Only when CheckPathAtStartup is set: if the options form reports invalid settings, a
        // warning is shown and then the options dialog, once. The settings are not checked again
        // afterwards.
        if (scenProcSettings.Default.CheckPathAtStartup)
        {
            using (var frmOptions = new EvviRex.scenProc.Editor.OptionsForm())
            {
                if (!frmOptions.AreSettingsValid())
                {
                    MessageBox.Show("Some options are invalid, please correct them before using scenProc.",
                                                       "scenProc options",
                                                       MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    frmOptions.ShowDialog();
                }
            }
        }
    }
    #endregion

    #region Menu Open events

    /// <summary>
    /// Offers to save pending edits first; cancelling the file dialog keeps the current file,
    /// already saved if the user agreed.
    /// </summary>
    private void cmdOpen_Click(object sender, EventArgs e)
    {
        CheckUnsavedChanges();

        using(OpenFileDialog dialog = new())
        {
            dialog.Title = "Select SPC file";
            dialog.Filter = "scenProc configuration (*.spc)|*.spc|All files (*.*)|*.*";
            dialog.FilterIndex = 0;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                spcFilename = dialog.FileName;
                LoadConfiguration();
            }
        }
    }

    private void LoadConfiguration()
    {
        // Moves the file to the top of the recent-files setting before loading, so the Open
        // drop-down lists it even if loading later throws.
        EvviRex.scenProc.Editor.scenProcSettings.Default.RecentFiles = EvviRex.Utils.LastOpenedFiles.SetRecentlyUsedFile(spcFilename!, EvviRex.scenProc.Editor.scenProcSettings.Default.RecentFiles);
        // The next two DocumentChanged events only count this down and do not mark the newly
        // loaded file as modified.
        firstLoad = 2;

        // Clears the attributes scanned from the previous file so they do not carry over.
        AttributeSummaryDictionary.Instance.Clear();

        // Sets the processor's working folder from the file path before the text is loaded and
        // validated.
        SceneryProcessor.SetWorkingFolder(spcFilename!);

        txtConfiguration.LoadFile(spcFilename);
        SetTitle();
        // Unlocks the toolbar and the editor now that spcFilename is set.
        SetEnabled(false);
    }

    private void SetTitle()
    {
        var version = VersionInformation.GetExecutingAssemblyVersion(Application.ExecutablePath);
        // The file name is joined into the format string, and {0} becomes the modified marker. For
        // roads.spc with unsaved edits the title reads "scenProc - roads.spc* - v" followed by the
        // assembly version.
        this.Text = String.Format("scenProc - "+ spcFilename + "{0} - v" + version, unsavedChanges ? "*" : "");
    }

    private void SaveConfiguration()
    {
        // Clears the modified flag and the title asterisk, then writes the editor contents to
        // spcFilename.
        unsavedChanges = false;
        SetTitle();
        txtConfiguration.SaveFile(spcFilename);
    }

    #endregion

    private void cmdSave_Click(object sender, EventArgs e)
    {
        SaveConfiguration();
    }

    private void cmdRun_Click(object sender, EventArgs e)
    {
        // Stops both pending timers, so a delayed validation cannot clear the log and a timed
        // quick scan cannot start bwScan while the run begins.
        validateTimer.Enabled = false;
        scanAttrTimer.Enabled = false;
        RunConfiguration(true);
    }

    private void RunConfiguration(bool clearLog)
    {
        // Manual runs clear the log first; autorun passes false, so the validation messages and
        // batch variable warnings stay visible.
        if (clearLog)
            eventLog1.ClearEventLog();

        statusStrip.Visible = true;
        if (TaskbarManager.IsPlatformSupported)
        {
            TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.Normal, Handle);
        }
        // Locks the toolbar and makes the document read-only, so the text cannot change while the
        // worker uses the copy taken below.
        SetEnabled(true);

        configContent = txtConfiguration.Text;

        // RunWorkerAsync throws if bwRun is already busy; SetEnabled(true) disables the Run button
        // and Ctrl+R, so the UI cannot start a second run.
        bwRun.RunWorkerAsync();
    }

    private void ScanAttributesConfiguration(bool quick = false)
    {
        // Does nothing while a scan is already running, so repeated quick-scan triggers from the
        // timers and from validation are ignored rather than queued.
        if (!bwScan.IsBusy)
        {
            eventLog1.ClearEventLog();

            statusStrip.Visible = true;
            if (TaskbarManager.IsPlatformSupported)
                TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.Normal, Handle);
            // A quick scan, started by a timer or by validation, leaves the UI enabled; only the
            // full scan from the button locks it.
            if (!quick)
                SetEnabled(true);

            configContent = txtConfiguration.Text;

            // The quick flag reaches bwScan_DoWork as the worker argument.
            bwScan.RunWorkerAsync(quick);
        }
    }

    private void MainWindow_FormClosing(object sender, FormClosingEventArgs e)
    {
        // Offers to save before closing; the prompt has only Yes and No, so closing cannot be
        // cancelled here.
        CheckUnsavedChanges();
        // unregister from application-wide logging events
        EventDistributor.Instance.UnRegisterComponent(this);

        // Deletes the temporary folder created in the constructor.
        TempFolder.Remove("");

        // Saves each settings store used by the editor and its libraries, including the
        // recent-files list and the preferred simulator version.
        scenProcSettings.Default.Save();
        scenProcDataModelSettings.Default.Save();
        FsUtilsSettingsWrapper.Save();
        EvviRex.Object.Writer.ObjectWriterSettingsWrapper.Save();
        EvviRex.Utils.AF2.AF2SettingsWrapper.Save();
        UtilsSettingsWrapper.Save();
    }

    private void bwRun_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
        // Values are percentages from OnProgressMessage and UserState is the activity text; the
        // taskbar shows the same value out of 100.
        if (bwRun.IsBusy)
        {
            txtStatus.Text = (string)e.UserState!;
            pgbProgress.Value = e.ProgressPercentage;

            if (TaskbarManager.IsPlatformSupported)
                TaskbarManager.Instance.SetProgressValue(e.ProgressPercentage, 100, Handle);
        }
    }


    #region Background worker events
    private void bwRun_DoWork(object sender, DoWorkEventArgs e)
    {
        // Runs on a worker thread; GetCommands supplies the copied lines, so the editor control is
        // not touched here.
        scenProc.ProcessConfig(spcFilename!, GetCommands());
    }

    private List<string> GetCommands()
    {
        List<string> configLines = new List<string>();
#pragma warning disable S6590 // Use 'char' overload for better performance
        // Splitting on both \n and \r with empty entries removed handles CRLF, LF and CR line
        // endings and drops blank lines, so "A\r\n\r\nB" yields ["A", "B"]. List positions
        // therefore do not match editor line numbers when the file has blank lines.
        configLines.AddRange(configContent!.Split(new string[] { "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries));
#pragma warning restore S6590 // Use 'char' overload for better performance
        return configLines;
    }

    private void bwRun_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        // Returns the status strip, taskbar and toolbar to the idle state when the worker ends.
        statusStrip.Visible = false;
        if (TaskbarManager.IsPlatformSupported)
        {
            TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.NoProgress, Handle);
        }
        SetEnabled(false);

        // In autorun mode the window closes through closeTimer after its 500 ms interval, first
        // writing the log if /log was given.
        if (autoRun)
            CloseAutorun();
    }

    private void CloseAutorun()
    {
        closeTimer.Enabled = true;
    }
    #endregion

    #region Editor events
    private void txtConfiguration_ToolTipRequest(object sender, ToolTipRequestEventArgs e)
    {
        // Acts only for positions inside the document and only when the editor has not already
        // shown a tooltip.
        if (e.InDocument && !e.ToolTipShown)
        {
            var logPos = e.LogicalPosition;
            IDocument doc = txtConfiguration.Document!;
            var line = doc.GetLineSegment(logPos.Y);
            var modeDetected = false;
            if (line is not null)
            {
                string txt = doc.GetText(line);
                // attr is the step argument under the mouse. currAttrib is that argument's text,
                // split on ';' as well, so each item of a semicolon list gets its own tooltip.
                StepArgument? attr = GetCurrentAttribute(logPos.X, txt);
                string? currAttrib = GetCurrentAttributeString(logPos.X, txt, true);

                if (attr is not null)
                {
                    // First choice: the tooltip for the argument value under the mouse.
                    string ttip = attr.GetTooltipText(currAttrib!);
                    if (ttip != string.Empty)
                    {
                        e.ShowToolTip(ttip);
                        modeDetected = true;
                    }
                    else
                    {
                        //check if there's a key word on this position (that we apparently don't recognise)
                        var word = line.GetWord(logPos.Column);
                        if (word != null)
                        {
                            ttip = attr.GetTooltipText(word.Word);
                            if (ttip != string.Empty)
                            {
                                e.ShowToolTip(ttip);
                                modeDetected = true;
                            }
                        }
                    }
                }

                // Last fallback: when neither the value nor the word under the mouse gives text,
                // the first word of the line is treated as the verb and its documentation is
                // shown.
                if (!modeDetected)
                {
                    //show short documentation of the current verb
                    var word = line.GetWord(0);
                    if (word is not null && !string.IsNullOrEmpty(word.Word))
                    {
                        var ttip = scenProc.GetTooltipText(word.Word);
                        if (ttip != string.Empty)
                            e.ShowToolTip(ttip);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Splits the line on '|', and on ';' when asked, and walks the pieces, adding each length plus
    /// one for the separator until the column falls inside a piece. For "ImportOGR|roads.shp|*" and
    /// column 12 the running offsets are 10 then 20, so "roads.shp" is returned. A column on a
    /// separator belongs to the piece before it, and a column past the end yields null.
    /// </summary>
    private static string? GetCurrentAttributeString(int col, string line, bool splitSemiColon = false)
    {
        var attrs = splitSemiColon ? line.Split(['|', ';'])
            : line.Split('|');

        int offset = 0;
        for (int iLoop = 0; iLoop < attrs.Length; iLoop++)
        {
            offset += attrs[iLoop].Length + 1;
            if (col < offset)
                return attrs[iLoop];
        }
        return null;
    }

    /// <summary>
    /// Maps a caret column to a step argument. The text before the first '|' is the verb, and the
    /// number of '|' characters before the column, minus one, is the zero-based argument index. In
    /// "A|b|c", column 2 gives index 0 for verb A and column 4 gives index 1; any column within the
    /// verb, or a line without '|', gives null.
    /// </summary>
    private StepArgument? GetCurrentAttribute(int col, string line)
    {
        var pos = line.IndexOf('|');
        if (pos == -1)
            return null;

        string verb = line.Substring(0, pos);

        int attribCount = -1;
        for (int iLoop = 0; iLoop < col; iLoop++)
        {
            if (line[iLoop] == '|')
                attribCount++;
        }

        if (attribCount == -1)
            return null;

        var attr = scenProc.GetAttribute(verb, attribCount);
        return attr;
    }

    /// <summary>
    /// Picks what the completion window lists from the caret position. Before the first '|' on a
    /// non-comment line it completes verbs, with the processor itself as provider. Otherwise it
    /// asks the argument under the caret for its completion data, or returns null.
    /// </summary>
    private ICompletionDataProvider? GetCompletionProvider()
    {
        IDocument doc = txtConfiguration.Document!;

        var caret = txtConfiguration.ActiveTextAreaControl!.Caret;
        var row = caret.Line;
        var col = caret.Column;

        var line = doc.GetLineSegment(row);
        var txtLine = doc.GetText(line);

        int pos = txtLine.IndexOf('|');
        // A line starting with '#' never gets verb completion; without a '|' it then gets nothing,
        // because GetCurrentAttribute returns null.
        if (!txtLine.StartsWith('#') && (pos == -1 || pos > col))
        {
            return scenProc;
        }
        var attr = GetCurrentAttribute(col, txtLine);
        if (attr is not null)
            return attr.GetCodeCompletion();

        return null;
    }

    private void txtConfiguration_CompletionRequest(object sender, CompletionEventArgs e)
    {
        // A new request while the window is open is ignored, so typing inside the list does not
        // reopen it.
        if (txtConfiguration.CompletionWindowVisible) return;
        ICompletionDataProvider? provider = GetCompletionProvider();
        if (provider is not null)
        {
            // A request carrying the zero character opens the window at once. A typed letter opens
            // it with openingFromTab set to true. Any other key, such as a digit or '|', opens
            // nothing.
            if (e.Key == '\0')
            {
                txtConfiguration.ShowCompletionWindow(provider, trigger: e.Key, openingFromTab: false);
                return;
            }
            else if (Char.IsLetter(e.Key))
            {
                txtConfiguration.ShowCompletionWindow(provider, trigger: e.Key, openingFromTab: true);
            }
        }
    }

    #endregion

    #region Document validation

    private void txtConfiguration_DocumentChanged(object sender, DocumentEventArgs e)
    {
        // The events after a load only count down firstLoad. After that, the first real edit sets
        // the modified flag and the asterisk, and later edits skip the title update.
        if (firstLoad > 0)
            firstLoad--;
        else
            if (!unsavedChanges)
        {
            unsavedChanges = true;
            SetTitle();
        }

        // Every change, load events included, arms validation (500 ms) and the quick attribute
        // scan (2000 ms). Enabling a Windows Forms timer that is already running does not restart
        // its interval.
        validateTimer.Enabled = true;
        scanAttrTimer.Enabled = true;
    }

    private void ValidateDocument()
    {
        // Starts a background quick scan if no attribute scan has run yet, so later passes have
        // attribute data; this pass can go ahead before that scan finishes.
        if (!scenProc.AttributeScanRan)
            ScanAttributesConfiguration(true);

        // Clears the log and every marker, search highlights included, before validating again
        // from scratch.
        eventLog1.ClearEventLog();

        IDocument doc = txtConfiguration.Document!;
        doc.MarkerStrategy.Clear();
        List<string> lines = new List<string>();
        scenProc.CleanBatchVariables();

        // Each non-empty line is validated with its 1-based line number, and a failing line gets a
        // red wave underline over its full length. Empty lines are still added to lines, so the
        // document-wide checks see every line in order.
        for (int iLoop = 0; iLoop < doc.TotalNumberOfLines; iLoop++)
        {
            var line = doc.LineSegmentCollection[iLoop];
            var txt = doc.GetText(line);
            lines.Add(txt);
            if (txt.Length > 0)
            {
                if (!scenProc.ValidateLine(txt, iLoop + 1))
                {
                    Marker marker = new Marker(line.Offset, line.Length, MarkerType.WaveLine, Color.Red);
                    doc.MarkerStrategy.AddMarker(marker);
                }
            }
        }

        // The two document-wide checks run after all per-line validation, on the full list of
        // lines.
        scenProc.ValidateSplitGridPresent(lines);
        scenProc.ValidateStepPresence(lines);

        txtConfiguration.Refresh();
    }

    private int GetNumberBatchVariables()
    {
        int numVariablesFound = 0;
        bool foundSomething = true;
        IDocument doc = txtConfiguration.Document!;

        while (foundSomething)
        {
            foundSomething = false;
            for (var iLoop = 0; iLoop < doc.TotalNumberOfLines; iLoop++)
            {
                var lookFor = "@" + numVariablesFound.ToString() + "@";

                var line = doc.LineSegmentCollection[iLoop];
                var txt = doc.GetText(line);
                if (!txt.StartsWith('#') && txt.Contains(lookFor))
                {
                    numVariablesFound++;
                    foundSomething = true;
                    break;
                }
            }
        }
        return numVariablesFound;
    }

    /// <summary>
    /// While a scan is running the timer stays enabled and tries again on its next 500 ms tick; it
    /// is disabled only when validation actually starts.
    /// </summary>
    private void validateTimer_Tick(object sender, EventArgs e)
    {
        // a file given on the command line starts this timer while the start-up options check may
        // still hold the constructor, before the processor exists
        if (!bwScan.IsBusy && scenProc is not null)
        {
            validateTimer.Enabled = false;
            ValidateDocument();

            // Autorun path: after validation, checks the number of batch variables and starts the
            // run without clearing the validation log.
            if (autoRun)
            {
                // Processes pending window messages before the log is cleared.
                Application.DoEvents();
                eventLog1.ClearEventLog();
                var numberOfVariables = GetNumberBatchVariables();
                // Fewer values than placeholders stops the autorun and closes the window. More
                // values only log a warning, and all of them are still passed to
                // SetBatchVariables.
                if (numberOfVariables > batchVariables.Count)
                {
                    RaiseEventLogMessage("Not enough batch variables provided", EventLogLevel.Error);
                    CloseAutorun();
                    return; //stop autorun
                }

                if (numberOfVariables < batchVariables.Count)
                    RaiseEventLogMessage("More batch variables provided than expected, only " + numberOfVariables + " will be used", EventLogLevel.Warning);

                scenProc.SetBatchVariables(batchVariables.ToArray());
                RunConfiguration(false);
            }
        }
    }
    #endregion

    /// <summary>
    /// After the options dialog is confirmed, listeners reload their steps, the mode list is
    /// rebuilt for the new auto-complete choices, and validation is scheduled.
    /// </summary>
    private void cmdOptions_Click(object sender, EventArgs e)
    {
        using OptionsForm frmOptions = new OptionsForm();
        frmOptions.ShowDialog();
        if (frmOptions.DialogResult == DialogResult.OK)
        {
            RaiseTriggerConfigurationReload(ConfigurationChange.ReloadSteps);
            SetModeCombobox();
            validateTimer.Enabled = true; //trigger a validation, in case anything changed in the options
        }
    }

    /// <summary>
    /// Picks the context menu from the argument under the caret, not under the mouse. The menu
    /// opens at the mouse location, and argument types without a menu show nothing.
    /// </summary>
    private void txtConfiguration_ContextMenuRequest(object sender, MouseEventArgs e)
    {
        IDocument doc = txtConfiguration.Document!;

        var carret = txtConfiguration.ActiveTextAreaControl!.Caret;
        var row = carret.Line;
        var col = carret.Column;

        var line = doc.GetLineSegment(row);
        var txtLine = doc.GetText(line);
        var attr = GetCurrentAttribute(col, txtLine);

        if (attr is not null)
        {
            switch (attr.GetContextMenuType())
            {
                case ContextMenuType.SelectFile:
                    mnuSelectFile.Show(txtConfiguration, e.Location);
                    break;
                case ContextMenuType.SelectFolder:
                    mnuSelectFolder.Show(txtConfiguration, e.Location);
                    break;
                case ContextMenuType.SelectGUID:
                    mnuSelectGUID.Show(txtConfiguration, e.Location);
                    break;
            }
        }
    }

    /// <summary>
    /// Puts a chosen file path into the argument at the caret; the dialog starts from the
    /// argument's current value.
    /// </summary>
    private void selectFileToolStripMenuItem_Click(object sender, EventArgs e)
    {
        IDocument doc = txtConfiguration.Document!;

        var carret = txtConfiguration.ActiveTextAreaControl!.Caret;

        var row = carret.Line;

        var line = doc.GetLineSegment(row);
        var txtLine = doc.GetText(line);
        var currAttr = GetCurrentAttributeString(carret.Column, txtLine);
        using (OpenFileDialog dialog = new())
        {
            dialog.FileName = currAttr;
            dialog.Filter = "Shapefile (*.shp)|*.shp|OpenStreetMap (*.osm)|*.osm|DXF (*.dxf)|*.dxf|KML (*.kml)|*.kml|GML (*.gml)|*.gml|BLN (*.bln)|*.bln|DDS (*.dds)|*.dds|BMP (*.bmp)|*.bmp|Resample INF file (*.inf)|*.inf|GeoTIFF (*.tif)|*.tif|Texture Filter Configuration (*.tf2)|*.tf2|All files (*.*)|*.*";
            dialog.FilterIndex = 0;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                string newFile = dialog.FileName;
                // A non-empty value is swapped with string.Replace, which acts on every occurrence
                // of that text in the line; for an empty value, the path is inserted at the caret
                // column.
                if (currAttr!.Length > 0)
                    txtLine = txtLine.Replace(currAttr, newFile);
                else
                    txtLine = txtLine.Insert(carret.Column, newFile);
                // Writes the rebuilt line back over the original line segment in a single replace
                // call.
                txtConfiguration.Document!.Replace(line.Offset, line.Length, txtLine);
            }
        }
    }

    /// <summary>
    /// Same flow as the file selection, using a folder browser that starts from the argument's
    /// current value.
    /// </summary>
    private void selectFolderToolStripMenuItem_Click(object sender, EventArgs e)
    {
        IDocument doc = txtConfiguration.Document!;

        var carret = txtConfiguration.ActiveTextAreaControl!.Caret;
        var row = carret.Line;

        var line = doc.GetLineSegment(row);
        var txtLine = doc.GetText(line);
        var currAttr = GetCurrentAttributeString(carret.Column, txtLine);

        using (FolderBrowserDialog dialog = new())
        {
            dialog.SelectedPath = currAttr;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                string newFile = dialog.SelectedPath;
                if (currAttr!.Length > 0)
                    txtLine = txtLine.Replace(currAttr, newFile);
                else
                    txtLine = txtLine.Insert(carret.Column, newFile);

                txtConfiguration.Document!.Replace(line.Offset, line.Length, txtLine);
            }
        }
    }

    #region Enable/Disable controls
    /// <summary>
    /// compile=true is the busy state for runs and full scans: everything except Stop is disabled
    /// and the document is read-only. compile=false turns Open, New and Options back on, and
    /// enables editing, Run, Scan and Save only when a file name exists.
    /// </summary>
    private void SetEnabled(bool compile)
    {
        if (compile)
        {
            cmdScanAttributes.Enabled = false;
            cmdRun.Enabled = false;
            cmdOpen.Enabled = false;
            cmdSave.Enabled = false;
            cmdSaveAs.Enabled = false;
            cmdOptions.Enabled = false;
            cmdNew.Enabled = false;
            txtConfiguration.Document!.ReadOnly = true;
            cmdStop.Enabled = true;
        }
        else
        {
            cmdOptions.Enabled = true;
            cmdOpen.Enabled = true;
            cmdNew.Enabled = true;
            cmdStop.Enabled = false;

            if (spcFilename is not null)
            {
                cmdScanAttributes.Enabled = true;
                cmdRun.Enabled = true;
                cmdSave.Enabled = true;
                cmdSaveAs.Enabled = true;
                txtConfiguration.Document!.ReadOnly = false;
            }
            else
            {
                cmdScanAttributes.Enabled = false;
                cmdRun.Enabled = false;
                cmdSave.Enabled = false;
                cmdSaveAs.Enabled = false;
                txtConfiguration.Document!.ReadOnly = true;
            }
        }
    }
    #endregion

    /// <summary>
    /// Saves under the new name and then reloads that file. This records it as recent, resets the
    /// working folder and the load counter.
    /// </summary>
    private void cmdSaveAs_Click(object sender, EventArgs e)
    {
        using SaveFileDialog dialog = new SaveFileDialog();
        dialog.Filter = "scenProc configuration (*.spc)|*.spc|All files (*.*)|*.*";
        dialog.FilterIndex = 0;
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            spcFilename = dialog.FileName;
            SaveConfiguration();
            LoadConfiguration();
        }
    }

    /// <summary>
    /// Asks where the new file goes first, then empties the editor, writes the empty file and loads
    /// it, so a new configuration always has a file name. Cancelling leaves the current document
    /// untouched.
    /// </summary>
    private void cmdNew_Click(object sender, EventArgs e)
    {
        CheckUnsavedChanges();


        using (SaveFileDialog dialog = new SaveFileDialog())
        {
            dialog.Filter = "scenProc configuration (*.spc)|*.spc|All files (*.*)|*.*";
            dialog.FilterIndex = 0;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                spcFilename = dialog.FileName;
                txtConfiguration.Document!.TextContent = String.Empty;
                SaveConfiguration();
                LoadConfiguration();
            }
        }
    }

    /// <summary>
    /// Loads only the first dropped file; any exception while reading the drop data or loading is
    /// caught and ignored.
    /// </summary>
    private void txtConfiguration_DragDrop(object sender, DragEventArgs e)
    {
        try
        {
            var files = e.Data!.GetData(DataFormats.FileDrop) as Array;
            CheckUnsavedChanges();
            spcFilename = files!.GetValue(0)!.ToString();
            LoadConfiguration();
        }
        catch
        { //ignore
        }
    }

    private void txtConfiguration_DragEnter(object sender, DragEventArgs e)
    {
        // Accepts file drops as a copy and refuses any other data.
        if (e.Data!.GetDataPresent(DataFormats.FileDrop)) e.Effect = DragDropEffects.Copy;
        else e.Effect = DragDropEffects.None;
    }

    private void cmbMode_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Publishes the chosen simulator version globally and asks listeners to reload data that
        // depends on it.
        FsUtilsSettingsWrapper.PreferredFsVersion = (FsVersion)cmbMode.SelectedItem!;

        //Cause a signal to be sent out that reloading the data and refreshing the display is needed.
        RaiseTriggerConfigurationReload(ConfigurationChange.FSVersionChanged);
    }

    private void cmdScanAttributes_Click(object sender, EventArgs e)
    {
        ScanAttributesConfiguration();
    }

    private void bwScan_DoWork(object sender, DoWorkEventArgs e)
    {
        // The worker argument tells whether this is a quick scan; only full scans log start and
        // finish messages.
        var quickScan = (bool)e.Argument!;
        if(!quickScan)
            RaiseEventLogMessage("Starting attribute scan", EventLogLevel.Information);
        scenProc.ScanAttributesFile(spcFilename!, GetCommands(), quickScan);
        if(!quickScan)
            RaiseEventLogMessage("Finished attribute scan", EventLogLevel.Information);
    }

    private void bwScan_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
        if (bwScan.IsBusy)
        {
            txtStatus.Text = (string)e.UserState!;
            pgbProgress.Value = e.ProgressPercentage;

            if (TaskbarManager.IsPlatformSupported)
                TaskbarManager.Instance.SetProgressValue(e.ProgressPercentage, 100, Handle);
        }
    }

    private void bwScan_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        // Skipped in autorun mode.
        if(!autoRun)
            RaiseTriggerConfigurationReload(ConfigurationChange.AttributeDictChanged);//even if we cancel in the middle, update file lists etc. with what we know

        statusStrip.Visible = false;
        if (TaskbarManager.IsPlatformSupported)
            TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.NoProgress, Handle);
        // Returns to the idle state; after a quick scan, which never locked the UI, this has no
        // visible effect.
        SetEnabled(false);
    }

    private void cmdOpen_DropDownOpening(object sender, EventArgs e)
    {
        // Rebuilds the recent-files list each time the drop-down opens. Each item's text is a
        // path, which OpenRecentFile_Click reads back through ToString.
        cmdOpen.DropDownItems.Clear();
        var items = EvviRex.Utils.LastOpenedFiles.GetRecentlyUsedFiles(EvviRex.scenProc.Editor.scenProcSettings.Default.RecentFiles);
        foreach (var item in items)
        {
            cmdOpen.DropDownItems.Add(item, null, OpenRecentFile_Click);
        }
    }

    private void OpenRecentFile_Click(object? sender, EventArgs e)
    {
        CheckUnsavedChanges();
        spcFilename = sender!.ToString();
        LoadConfiguration();
    }

    private void histogramFilterEditorToolStripMenuItem_Click(object? sender, EventArgs e)
    {
        // Each click opens a new, separate editor window; the same holds for the other tool menu
        // items.
        new TextureFilterEditor().Show();
    }

    private void closeTimer_Tick(object sender, EventArgs e)
    {
        // Runs once after an autorun: writes the log if /log was given, then closes, which also
        // goes through MainWindow_FormClosing.
        if (saveLogAfterFinish)
            eventLog1.WriteEventLogToFile(saveLogFileName!);
        Close();
    }

    private void cmdShowManual_Click(object sender, EventArgs e)
    {
        // Opens scenProc.pdf from the program folder and does nothing if that file is missing.
        var fn = Path.Combine(Application.StartupPath, @"scenProc.pdf");
        if (!File.Exists(fn))
            return;
        OpenFileLink.Open(fn, "");
    }

    private void cmdStop_Click(object sender, EventArgs e)
    {
        // bwRun is not configured for cancellation; Stop instead starts a new instance of this
        // executable on the same quoted file and closes this window.
        OpenFileLink.Open(Application.ExecutablePath, "\"" + spcFilename + "\"");
        Close();
    }

    private void checkMemTimer_Tick(object sender, EventArgs e)
    {
        // Every 5 s shows the available physical memory in MiB, coloured red below 100 and orange
        // below 250; 180 gives orange.
        var memAvailable = PerformanceInfo.GetPhysicalAvailableMemoryInMiB();
        lblAvailableMemory.Text = "Available memory: " + memAvailable + " MB";
        if (memAvailable < 100)
            lblAvailableMemory.BackColor = Color.Red;
        else if (memAvailable < 250)
            lblAvailableMemory.BackColor = Color.Orange;
        else
            lblAvailableMemory.BackColor = Color.Transparent;
    }

    private void autogenMergeToolToolStripMenuItem_Click(object sender, EventArgs e)
    {
        new AutogenMergeToolForm().Show();
    }

    private void CmdRedoClick(object? sender, EventArgs e)
    {
        // Undo and redo act on the editor's own history.
        txtConfiguration.Redo();
    }

    private void CmdUndoClick(object? sender, EventArgs e)
    {
        txtConfiguration.Undo();
    }

    private void CheckUnsavedChanges()
    {
        // Yes saves to the current file; No keeps the edits unsaved and lets the caller continue.
        if (unsavedChanges)
        {
            if (MessageBox.Show("There are unsaved changes in your scenProc configuration file. Do you want to save these before continueing?", "Unsaved changes", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                SaveConfiguration();
        }
    }

    private void ScanAttrTimerTick(object sender, EventArgs e)
    {
        // One-shot: disabled on entry and armed again only by the next document change.
        scanAttrTimer.Enabled = false;

        if (!autoRun)//block trigger a number of times - causes files scans to hang
        {
            // The quick scan is followed by a validation pass so the markers reflect the newly
            // scanned attributes; validateTimer_Tick waits until the scan is done.
            ScanAttributesConfiguration(true);

            validateTimer.Enabled = true;
        }
    }

    private void MainWindowKeyDown(object sender, KeyEventArgs e)
    {
        // KeyPreview is on, so the form sees these shortcuts before the editor. Save, Open, New,
        // Run and Scan check the button's Enabled state, so they do nothing during a run, while
        // Ctrl+F and Ctrl+H only move focus. The handlers get null event args, which they do not
        // use.
        if (e.Control)
        {
            if (e.KeyCode == Keys.S && cmdSave.Enabled)
            {
                cmdSave_Click(this, null);
            }
            else if (e.KeyCode == Keys.O && cmdOpen.Enabled)
            {
                cmdOpen_Click(this, null);
            }
            else if (e.KeyCode == Keys.N && cmdNew.Enabled)
            {
                cmdNew_Click(this, null);
            }
            else if (e.KeyCode == Keys.F)
            {
                txtFind.Focus();
            }
            else if (e.KeyCode == Keys.H)
            {
                txtReplace.Focus();
            }
            else if (e.KeyCode == Keys.R && cmdRun.Enabled)
            {
                cmdRun_Click(this, null);
            }
            else if (e.KeyCode == Keys.T && cmdScanAttributes.Enabled)
            {
                cmdScanAttributes_Click(this, null);
            }
        }
        else if (e.Shift)
        {
            // Shift+F3 searches backwards and plain F3 forwards; Ctrl+F3 goes to the Control
            // branch and does nothing.
            if (e.KeyCode == Keys.F3)
            {
                CmdFindPreviousClick(this, null);
            }
        }
        else if (e.KeyCode == Keys.F3)
        {
            CmdFindNextClick(this, null);
        }
    }

    /// <summary>
    /// Highlights every occurrence of the search text in yellow and returns their start offsets in
    /// ascending order. Clearing all markers first also removes the validation underlines until the
    /// next validation. Each search restarts one character after the previous hit, so overlapping
    /// matches count: "aa" in "aaa" gives 0 and 1. The comparison is case-sensitive, and an empty
    /// search text only clears the markers.
    /// </summary>
    private List<int> FindAndShowSearchMatches()
    {
        var matches = new List<int>();
        txtConfiguration.Document!.MarkerStrategy.Clear();
        if (txtFind.Text.Length > 0)
        {
            var index = 0;
            while (index >= 0)
            {
                var newIndex = txtConfiguration.Document.TextContent.IndexOf(txtFind.Text, index);
                if (newIndex != -1)
                {
                    Marker marker = new Marker(newIndex, txtFind.Text.Length, MarkerType.SolidBlock, Color.Yellow);
                    txtConfiguration.Document.MarkerStrategy.AddMarker(marker);
                    matches.Add(newIndex);
                    index = newIndex + 1;
                }
                else
                {
                    index = newIndex;
                }
            }
        }
        txtConfiguration.Refresh();

        return matches;
    }

    /// <summary>
    /// Moves the caret to an absolute offset. It jumps to that offset's line at column 0, updates
    /// the caret so Offset becomes the line start, then sets the column to the difference. A match
    /// at offset 127 on a line starting at 120 lands in column 7.
    /// </summary>
    private void SetCaretAtSearchIndex(int index)
    {
        txtConfiguration.ActiveTextAreaControl!.Caret.Line = txtConfiguration.Document!.GetLineNumberForOffset(index);
        txtConfiguration.ActiveTextAreaControl.Caret.Column = 0;
        txtConfiguration.ActiveTextAreaControl.Caret.UpdateCaretPosition();
        txtConfiguration.ActiveTextAreaControl.Caret.Column = index - txtConfiguration.ActiveTextAreaControl.Caret.Offset;
    }

    /// <summary>
    /// Jumps to the first match after the caret, wrapping to the first match in the document when
    /// none follows. The caret lands at the start of a match, so the strict comparison moves on to
    /// the next one.
    /// </summary>
    private void CmdFindNextClick(object? sender, EventArgs e)
    {
        var matches = FindAndShowSearchMatches();
        if (matches.Count > 0)
        {
            foreach (var i in matches)
            {
                if (i > txtConfiguration.ActiveTextAreaControl!.Caret.Offset)
                {
                    SetCaretAtSearchIndex(i);
                    return;
                }
            }
            SetCaretAtSearchIndex(matches[0]);
        }
    }

    /// <summary>
    /// Works like find next in reverse: the list is reversed, the first match before the caret is
    /// chosen, and matches[0] is then the last match in the document, used for wrap-around.
    /// </summary>
    private void CmdFindPreviousClick(object? sender, EventArgs e)
    {
        var matches = FindAndShowSearchMatches();
        matches.Reverse();
        if (matches.Count > 0)
        {
            foreach (var i in matches)
            {
                if (i < txtConfiguration.ActiveTextAreaControl!.Caret.Offset)
                {
                    SetCaretAtSearchIndex(i);
                    return;
                }
            }
            SetCaretAtSearchIndex(matches[0]);
        }
    }

    private void TxtFindTextChanged(object sender, EventArgs e)
    {
        // Updates the highlighting as the search text changes without moving the caret.
        FindAndShowSearchMatches();
    }

    private void CmdReplaceClick(object? sender, EventArgs e)
    {
        // After confirmation, replaces every occurrence in the whole document text; nothing
        // happens for an empty search text.
        if (txtFind.Text.Length > 0)
        {
            if (MessageBox.Show($"Are you sure you want to replace all occurances of \"{txtFind.Text}\" with \"{txtReplace.Text}\"?", "Replace", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                txtConfiguration.Document!.TextContent = txtConfiguration.Document.TextContent.Replace(txtFind.Text, txtReplace.Text);
        }
    }

    /// <summary>
    /// Lets the user pick a GUID from the argument's own GUID dictionary, starting from the current
    /// value, then writes it back the same way as the file and folder selections.
    /// </summary>
    private void SelectGUIDToolStripMenuItemClick(object? sender, EventArgs e)
    {
        IDocument doc = txtConfiguration.Document!;

        var carret = txtConfiguration.ActiveTextAreaControl!.Caret;

        var row = carret.Line;

        var line = doc.GetLineSegment(row);
        var txtLine = doc.GetText(line);
        var currAttrib = GetCurrentAttributeString(carret.Column, txtLine);
        var attr = GetCurrentAttribute(carret.Column, txtLine);

        var dialog = new EvviRex.Utils.SelectGuidForm(attr!.GetGuidDictionary(), false) { Guid = currAttrib };
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            string newText = dialog.Guid;

            if (currAttrib!.Length > 0)
                txtLine = txtLine.Replace(currAttrib, newText);
            else
                txtLine = txtLine.Insert(carret.Column, newText);

            txtConfiguration.Document!.Replace(line.Offset, line.Length, txtLine);
        }
    }

    private void LODQMIDCalculatoToolStripMenuItemClick(object? sender, EventArgs e)
    {
        new LodQmidCalculatorForm().Show();
    }

    private void BuildingTextureConfigurationEditorToolStripMenuItemClick(object? sender, EventArgs e)
    {
        new BuildingTextureConfigEditor().Show();
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    /// <param name="disposing">
    /// <see langword="true"/> to release both managed and unmanaged resources; <see langword="false"/> to release only unmanaged resources.
    /// </param>
    protected override void Dispose(bool disposing)
    {
        // Disposes the components container, which owns the timers and context menus created with
        // it; the base call disposes the controls.
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}
