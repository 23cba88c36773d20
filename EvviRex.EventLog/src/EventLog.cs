using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvviRex.Interfaces.Events;
using EvviRex.Utils;

namespace EvviRex.EventLog;

/// <summary>
/// User control to display the collected log entries in the form of a table.
/// An entry is made up of an entry time, sender, message, level and action text.
/// The entry table can be saved to a text file and the event log can be cleared.
/// </summary>
public partial class EventLog : UserControl, IReceiveEventLogMessages, IReceiveObjectChanged
{
    #region Fields

    // Table to hold the event data including their time of arrival
    private readonly DataTable _eventLog = new();
    private readonly BindingSource _filteredBindingSource = new();
    private EventLogLevel _highestLevel;

    #endregion

    #region Events

    /// <summary>
    /// Delegate for the event to inform the containing form about event log messages and their highest level.
    /// </summary>
    public delegate void HighestEventLevel(EventLogLevel level);

    /// <summary>
    /// This event informs the containing form about event log messages and their highest level.
    /// </summary>
    public event HighestEventLevel HighestEventLevelChanged;

    #endregion

    #region Constructors

    public EventLog()
    {
        InitializeComponent();

        cmbFilterLog.SelectedIndex = 0;
        InitEventLog();

        // Registration comes after the table and grid are set up, so that delivered messages
        // always find the columns in place.
        EventDistributor.Instance.RegisterComponent(this);
        // the finalizer below never runs while the distributor holds the log
        Disposed += (_, _) => EventDistributor.Instance.UnRegisterComponent(this);
    }

    ~EventLog()
    {
        EventDistributor.Instance.UnRegisterComponent(this);
    }

    #endregion

    #region Interface - IReceiveEventLogMessages

    /// <summary>
    /// Receives logs from event distributor.
    /// </summary>
    public void OnEventLogMessages(List<EventLogMessage> logMessages)
    {
        AddLog(logMessages);
    }

    /// <summary>
    /// Make sure all log entries are written on the UI thread.
    /// 
    /// Disable refreshing of the UI while adding multiple log entries.
    /// The UI is updated once when all logs are added.
    /// </summary>
    private void AddLog(List<EventLogMessage> log)
    {
        if (logDataGrid.InvokeRequired)
        {
            // Re-enters this method on the UI thread and returns without waiting. The same list
            // object is read later, when the queued call runs.
            logDataGrid.BeginInvoke(() => AddLog(log));
            return;
        }

        if (log.Count > 1)
        {
            // Batches suppress list-change notifications so the grid redraws once instead of once
            // per row. A single entry updates the grid normally.
            _filteredBindingSource.RaiseListChangedEvents = false;
        }

        foreach (EventLogMessage? entry in log)
        {
            _eventLog.Rows.Add(entry.Time, entry.Sender, entry.Message, entry.Level, entry.Action);

            // Relies on EventLogLevel ordering, where a higher value means higher severity.
            // _highestLevel only ever rises, and the event fires only when an entry exceeds the
            // level reached so far.
            if (entry.Level <= _highestLevel) continue;

            _highestLevel = entry.Level;
            RaiseHighestLevelChanged(_highestLevel);
        }

        // This must use the same condition as the suppression above. Without ResetBindings, the
        // rows added while notifications were off would not be shown.
        if (log.Count > 1)
        {
            _filteredBindingSource.RaiseListChangedEvents = true;
            _filteredBindingSource.ResetBindings(false);
        }

        if (logDataGrid.RowCount > 0)
        {
            // RowCount counts only rows that pass the current filter, so this scrolls to the
            // newest visible entry.
            logDataGrid.FirstDisplayedScrollingRowIndex = logDataGrid.RowCount - 1;
        }
    }

    #endregion

    /// <summary>
    /// Set background color and font color according to the message level.
    /// </summary>
    private void logGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
    {
        // A row index of -1 is the header row. Indices outside the filtered list have no data row
        // to read a level from.
        if (e.RowIndex < 0 || e.RowIndex >= _filteredBindingSource.Count || e.CellStyle == null)
        {
            return;
        }

        // Index 3 is the Level column by its position among the grid columns added in
        // InitEventLog, not by its position in the DataTable.
        var value = logDataGrid.Rows[e.RowIndex].Cells[3].Value; // level
        // An entry without a level keeps the default cell style. So does any level other than the
        // three below.
        if (value == DBNull.Value) return;

        switch ((EventLogLevel)value)
        {
            case EventLogLevel.Error:
                e.CellStyle.BackColor = Color.Salmon;
                e.CellStyle.ForeColor = Color.Black;
                break;
            case EventLogLevel.Warning:
                e.CellStyle.BackColor = Color.PeachPuff;
                e.CellStyle.ForeColor = Color.Black;
                break;
            case EventLogLevel.Information:
                e.CellStyle.BackColor = Color.White;
                e.CellStyle.ForeColor = Color.Black;
                break;
        }
    }

    /// <summary>
    /// React to object changed event.
    /// </summary>
    /// <param name="level">The level describes the kind of object that was changed.</param>
    /// <param name="obj">The object that holds the new data.</param>
    /// <param name="sender">This is the sender of the event notification.</param>
    /// <param name="changeDescription">Text to inform about the state of the change.</param>
    public void OnObjectChanged(ObjectChangeLevel level, object obj, object sender, string? changeDescription)
    {
        // Only a Clear, sent before a file is imported, clears the entries; every other change level is ignored.
        if (level != ObjectChangeLevel.Clear)
        {
            return;
        }
        // new monitor set, clear log
        _eventLog.Clear();
    }

    /// <summary>
    /// Send event about highest entry in event log.
    /// This is being used to change an indicator image in the containing form.
    /// </summary>
    /// <param name="level">Highest event log message level so far.</param>
    private void RaiseHighestLevelChanged(EventLogLevel level)
    {
        HighestEventLevelChanged?.Invoke(level);
    }

    /// <summary>
    /// Creates a dataview for the event log with all the columns. 
    /// </summary>
    private void InitEventLog()
    {
        // To make rows appear smoother when adding quickly
        typeof(DataGridView).InvokeMember("DoubleBuffered", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.SetProperty, null, logDataGrid, new object[] { true });

        // Table columns
        _eventLog.Columns.Add("Time", typeof(DateTime));
        _eventLog.Columns.Add("Sender", typeof(string));
        _eventLog.Columns.Add("Message", typeof(string));
        _eventLog.Columns.Add("Level", typeof(EventLogLevel));
        _eventLog.Columns.Add("Action", typeof(string));

        // Set grid properties
        logDataGrid.ReadOnly = true;
        // A read-only log takes no new rows; Mono would otherwise keep a pending new row in the bound view.
        logDataGrid.AllowUserToAddRows = false;
        // Without this, the grid would also create a column for Action, which is kept only for the
        // double-click link.
        logDataGrid.AutoGenerateColumns = false;
        logDataGrid.EnableHeadersVisualStyles = false;
        logDataGrid.GridColor = Color.LightGray;
        logDataGrid.BackgroundColor = Color.White;
        // Row height is scaled to the control's DPI. The Message column needs no scaling because
        // Fill mode sizes it to the remaining width.
        logDataGrid.RowTemplate.Height = DpiScaling.GetScaledSize(this, 18);
        logDataGrid.ColumnHeadersDefaultCellStyle.SelectionBackColor = logDataGrid.ColumnHeadersDefaultCellStyle.BackColor;
        logDataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        logDataGrid.ContextMenuStrip = mnuLogCopy;

        // The columns to show
        logDataGrid.Columns.Clear();
        logDataGrid.Columns.Add(new DataGridViewTextBoxColumn
        {
            DataPropertyName = @"Time",
            HeaderText = @"Time",
            Width = DpiScaling.GetScaledSize(this, 60),
            DefaultCellStyle = {Format = @"T"}
        });
        logDataGrid.Columns.Add(new DataGridViewTextBoxColumn
        {
            DataPropertyName = @"Sender",
            HeaderText = @"Sender",
            Width = DpiScaling.GetScaledSize(this, 120)
        });
        logDataGrid.Columns.Add(new DataGridViewTextBoxColumn
        {
            DataPropertyName = @"Message",
            HeaderText = @"Message",
            Width = 250,
            AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
        });
        logDataGrid.Columns.Add(new DataGridViewTextBoxColumn
        {
            DataPropertyName = @"Level",
            HeaderText = @"Level",
            Width = DpiScaling.GetScaledSize(this, 80)
        });

        // Bind DataTable to DataGridView
        _filteredBindingSource.DataSource = _eventLog;
        logDataGrid.DataSource = _filteredBindingSource;
        logDataGrid.EnableHeadersVisualStyles = false;
        logDataGrid.RowHeadersVisible = false;

        // Reset highest level
        _highestLevel = EventLogLevel.None;
        RaiseHighestLevelChanged(_highestLevel);
    }

    /// <summary>
    /// Filter the log entries by their level.
    /// </summary>
    private void cmbFilterLog_TextChanged(object sender, EventArgs e)
    {
        // These numbers must match the underlying values of EventLogLevel.Information, Warning and Error.
        // "Any" and any other item give an empty filter, which shows all rows.
        _filteredBindingSource.Filter = (cmbFilterLog.SelectedItem as string) switch
        {
            "Info" => "Level = 1",
            "Warning" => "Level = 2",
            "Error" => "Level = 3",
            _ => ""
        };
    }

    /// <summary>
    /// Clear the log when the user clicks on the Clear Log button
    /// </summary>
    private void cmdClearLog_Click(object sender, EventArgs e)
    {
        ClearEventLog();
    }

    /// <summary>
    /// Clears the event log.
    /// </summary>
    public void ClearEventLog()
    {
        // Clearing removes the rows but keeps _highestLevel. After a clear, new entries raise the
        // event only above the level already reached.
        _eventLog.Clear();
    }

    /// <summary>
    /// Save log to file
    /// </summary>
    private void cmdSaveLog_Click(object sender, EventArgs e)
    {
        using var dialog = new SaveFileDialog { Filter = @"Text file (*.txt)|*.txt", FilterIndex = 0 };

        if (dialog.ShowDialog() != DialogResult.OK) return;

        WriteEventLogToFile(dialog.FileName);
    }

    /// <summary>
    /// Write entire event log to file
    /// </summary>
    /// <param name="filename">Name (including path) of file to save data to.</param>
    public void WriteEventLogToFile(string filename)
    {
        using var sw = new StreamWriter(filename, false);
        foreach (DataRow row in _eventLog.Rows)
        {
            var level = (EventLogLevel)row[3];
            // Non-Info entries get a second tab between the level name and the message. The level
            // is written before the message, unlike the table column order.
            sw.WriteLine(level == EventLogLevel.Information ? "{0}\t{1}\t{2}\t{3}" : "{0}\t{1}\t{2}\t\t{3}",
                ((DateTime)row[0]).ToShortTimeString(), // time string
                row[1], // sender
                Enum.GetName(typeof(EventLogLevel), level), // level
                row[2]); // log message
        }
        sw.Close();
    }

    /// <summary>
    /// Copy the selected event log entries to the clipboard.
    /// </summary>
    private void copyEntryToClipboardToolStripMenuItem_Click(object sender, EventArgs e)
    {
        if (!(logDataGrid.SelectedRows.Count > 0)) return;

        using var ms = new StringWriter();
        // SelectedRows is in selection order, not display order, so sorting by Index copies the
        // entries top to bottom.
        var selectedRows = logDataGrid.SelectedRows.Cast<DataGridViewRow>().OrderBy(row => row.Index).ToList();
        foreach (var row in selectedRows)
        {
            var level = (EventLogLevel)row.Cells[3].Value;
            ms.WriteLine(level == EventLogLevel.Information ? "{0}\t{1}\t{2}\t{3}" : "{0}\t{1}\t{2}\t\t{3}",
                ((DateTime)row.Cells[0].Value).ToShortTimeString(), // time string
                row.Cells[1].Value, // sender
                level, // level
                row.Cells[2].Value); // log message
        }
        Clipboard.SetText(ms.ToString());
    }

    /// <summary>
    /// Prevent context menu from opening when no row is selected.
    /// </summary>
    private void mnuLogCopy_Opening(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (logDataGrid.SelectedRows.Count == 0)
        {
            e.Cancel = true;
        }
    }

    private void LogDataGridOnDoubleClick(object sender, EventArgs e)
    {
        if (logDataGrid.SelectedRows.Count != 1) return;

        // The grid row index is used as an index into the filtered binding source. Column 4 is
        // Action, which exists only in the DataTable. An empty Action opens nothing.
        var data = ((DataRowView)_filteredBindingSource[logDataGrid.SelectedRows[0].Index])[4];
        if (!string.IsNullOrEmpty(data.ToString()))
        {
            OpenFileLink.Open(data.ToString() ?? string.Empty, "");
        }
    }
}
