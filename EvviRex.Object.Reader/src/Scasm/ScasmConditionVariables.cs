/*
 * Lets the user set a value for each variable found at a hex offset, editing a dictionary the
 * caller still holds. The constructor builds the grid once through FillGrid. FillGrid names each
 * offset from the offset-to-name dictionary or from the FsVariableInfo instance, and records a
 * minimum and maximum for each row. Edits pass through the CellValidating handler, which checks
 * those row limits and switches the two labels. The Set button copies every row back through
 * CopyVariables and then closes the dialog. The ranges dictionary only feeds tooltips, but it must
 * hold every key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using EvviRex.Utils;
using EvviRex.Utils.FS;

namespace EvviRex.Object.Reader.Scasm;

/// <summary>
/// Dialog with one row per key of the value dictionary. Set writes the edited values back into that
/// same dictionary.
/// </summary>
public class ScasmConditionVariables : FormMemory
{
    private readonly Dictionary<string, int> _valueDict;

    private readonly Dictionary<string, string> _offsetGuidDict;

    private readonly Dictionary<string, List<string>> _rangesListDict;

    private readonly FsVariableInfo _fsVariables;

    /// <summary>
    /// Row i of the grid reads its lower limit at index i, and _maxValue holds the upper limit the
    /// same way.
    /// </summary>
    private List<long> _minValue;

    private List<long> _maxValue;

    private IContainer components;

    private Label labelError;

    private Label labelHelp;

    private Button cmdSet;

    private DataGridView valueGrid;

    private DataGridViewTextBoxColumn Variable;

    private DataGridViewTextBoxColumn NumValue;
	    public ScasmConditionVariables(Dictionary<string, int> valueDict, Dictionary<string, string> offsetGuidDict, Dictionary<string, List<string>> rangesListDict)
	        : base(360, 260)
	    {
	        // InitializeComponent must run first, since FillGrid adds rows to the grid it creates.
	        // The dictionaries are stored before FillGrid for the same reason.
	        InitializeComponent();
	        _fsVariables = FsVariableInfo.Instance;
	        _valueDict = valueDict;
	        _offsetGuidDict = offsetGuidDict;
	        _rangesListDict = rangesListDict;
	        FillGrid();
	    }

	    private void FillGrid()
	    {
	        // Both lists are indexed by grid row, so rows must be added only through AddRow.
	        _minValue = new List<long>();
	        _maxValue = new List<long>();
	        // A key that is not hex text makes int.Parse throw, so the constructor fails instead
	        // of skipping that entry.
	        foreach (KeyValuePair<string, int> entry in _valueDict)
	        {
	            // Keys are hex offsets, and a variable may be registered two below its key: "0A2C"
	            // gives "A2A". ToString("X") drops leading zeros, so only keys written without
	            // them match.
	            string offsetTwoBelow = (int.Parse(entry.Key, NumberStyles.HexNumber) - 2).ToString("X");
	            if (_offsetGuidDict.ContainsKey(entry.Key) || _offsetGuidDict.ContainsKey(offsetTwoBelow))
	            {
	                FillVariableFromGuid(entry.Key, entry.Value, offsetTwoBelow);
	            }
	            else
	            {
	                FillVariableFromOffset(entry.Key, entry.Value);
	            }
	        }
	    }

	    private void AddRow(string variable, string name, int value, long minValue, long maxValue, string description)
	    {
	        valueGrid.Rows.Add(name, value);
	        DataGridViewRowCollection rows = valueGrid.Rows;
	        // AllowUserToAddRows is false, so no placeholder row trails the grid and Count - 1 is
	        // the row just added. The Tag keeps the dictionary key even when column 0 shows a name
	        // instead.
	        rows[rows.Count - 1].Tag = variable;
	        _minValue.Add(minValue);
	        _maxValue.Add(maxValue);
	        string tooltipText = GetTooltipText(variable, description);
	        rows[rows.Count - 1].Cells[0].ToolTipText = tooltipText;
	    }

	    private void FillVariableFromOffset(string variable, int value)
	    {
	        string nameFromOffset = _fsVariables.GetNameFromOffset(variable);
	        if (nameFromOffset != null)
	        {
	            string descriptionFromName = _fsVariables.GetDescriptionFromName(nameFromOffset);
	            // A known variable starts at its default, not at the value passed in.
	            int defaultValueFromName = _fsVariables.GetDefaultValueFromName(nameFromOffset);
	            AddRow(variable, nameFromOffset, defaultValueFromName, _fsVariables.GetMinValueFromName(nameFromOffset), _fsVariables.GetMaxValueFromName(nameFromOffset), descriptionFromName);
	        }
	        else
	        {
	            // An unknown offset shows the raw key and its value, limited to the signed 16-bit
	            // range.
	            AddRow(variable, variable, value, short.MinValue, short.MaxValue, string.Empty);
	        }
	    }

	    private void FillVariableFromGuid(string variable, int value, string fallbackVariable)
	    {
	        // The key itself takes precedence over the offset two below it. FillGrid calls this
	        // only when one of them exists. A null name falls back to a raw row.
	        string name = _offsetGuidDict.TryGetValue(variable, out var keyName) ? keyName : _offsetGuidDict[fallbackVariable];
	        string description = string.Empty;
	        if (name != null)
	        {
	            description = _fsVariables.GetDescriptionFromName(name);
	            int defaultValueFromName = _fsVariables.GetDefaultValueFromName(name);
	            AddRow(variable, name, defaultValueFromName, _fsVariables.GetMinValueFromName(name), _fsVariables.GetMaxValueFromName(name), description);
	        }
	        else
	        {
	            AddRow(variable, variable, value, short.MinValue, short.MaxValue, description);
	        }
	    }

	    private string GetTooltipText(string variable, string description)
	    {
	        // With a description, the tooltip is that text, then a blank line, then one line per
	        // range entry. Without one, it holds only the range lines.
	        StringWriter stringWriter = new StringWriter();
	        if (description != string.Empty)
	        {
	            stringWriter.WriteLine(description);
	            stringWriter.WriteLine(string.Empty);
	        }

	        // Every key needs an entry in the ranges dictionary, or this throws.
	        foreach (string item in _rangesListDict[variable])
	        {
	            stringWriter.WriteLine(item);
	        }

	        return stringWriter.ToString();
	    }

	    /// <summary>
	    /// Every row overwrites its key, edited or not. A row named from FsVariableInfo therefore
	    /// writes back the default it was shown with, not the value passed in. Convert.ToInt32
	    /// parses the cell's text, which is either the int given to Rows.Add or the text the user
	    /// entered.
	    /// </summary>
	    public void CopyVariables()
	    {
	        foreach (DataGridViewRow row in valueGrid.Rows)
	        {
	            // Tag holds the dictionary key and column 1 holds the value. Validation keeps
	            // non-integers out of that cell.
	            _valueDict[Convert.ToString(row.Tag)] = Convert.ToInt32(row.Cells[1].Value.ToString());
	        }
	    }

	    /// <summary>
	    /// Closing the dialog any other way leaves the dictionary untouched, unless a caller
	    /// invokes CopyVariables itself.
	    /// </summary>
	    private void cmdApply_Click(object sender, EventArgs e)
	    {
	        CopyVariables();
	        Close();
	    }

	    private void valueGrid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
	    {
	        // Only the value column is checked. The entry must parse as int and lie within its
	        // row's range, so 40000 for an unknown offset is refused. Cancel keeps the cell in
	        // edit until the value is corrected.
	        if (e.ColumnIndex != 1)
	        {
	            return;
	        }

	        if (int.TryParse(e.FormattedValue.ToString(), out var result))
	        {
	            if (result < _minValue[e.RowIndex] || result > _maxValue[e.RowIndex])
	            {
	                SetLabelError();
	                e.Cancel = true;
	            }
	            else
	            {
	                SetLabelHelp();
	            }
	        }
	        else
	        {
	            SetLabelError();
	            e.Cancel = true;
	        }
	    }

	    /// <summary>
	    /// Shows the help text again once an entry passes its range check.
	    /// </summary>
	    private void SetLabelHelp()
	    {
	        labelError.Visible = false;
	        labelHelp.Visible = true;
	    }

	    /// <summary>
	    /// Both labels share one spot, so exactly one is shown.
	    /// </summary>
	    private void SetLabelError()
	    {
	        labelError.Visible = true;
	        labelHelp.Visible = false;
	    }

	    protected override void Dispose(bool disposing)
	    {
	        if (disposing && components != null)
	        {
	            components.Dispose();
	        }

	        base.Dispose(disposing);
	    }

	    /// <summary>
	    /// The Variable column is read-only, so only the value column can be edited, which is why
	    /// validation looks at column index 1 alone. labelError starts hidden, so the help label
	    /// shows first.
	    /// </summary>
	    private void InitializeComponent()
	    {
	        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EvviRex.Object.Reader.Scasm.ScasmConditionVariables));
	        this.cmdSet = new System.Windows.Forms.Button();
	        this.valueGrid = new System.Windows.Forms.DataGridView();
	        this.Variable = new System.Windows.Forms.DataGridViewTextBoxColumn();
	        this.NumValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
	        this.labelHelp = new System.Windows.Forms.Label();
	        this.labelError = new System.Windows.Forms.Label();
	        ((System.ComponentModel.ISupportInitialize)(this.valueGrid)).BeginInit();
	        this.SuspendLayout();
	        // 
	        // cmdSet
	        // 
	        this.cmdSet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
	        this.cmdSet.Location = new System.Drawing.Point(261, 189);
	        this.cmdSet.Name = "cmdSet";
	        this.cmdSet.Size = new System.Drawing.Size(75, 23);
	        this.cmdSet.TabIndex = 8;
	        this.cmdSet.Text = "Set";
	        this.cmdSet.UseVisualStyleBackColor = true;
	        this.cmdSet.Click += new System.EventHandler(this.cmdApply_Click);
	        // 
	        // valueGrid
	        // 
	        this.valueGrid.AllowUserToAddRows = false;
	        this.valueGrid.AllowUserToDeleteRows = false;
	        this.valueGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
	            | System.Windows.Forms.AnchorStyles.Left) 
	            | System.Windows.Forms.AnchorStyles.Right)));
	        this.valueGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
	        this.valueGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
	            this.Variable,
	            this.NumValue});
	        this.valueGrid.Location = new System.Drawing.Point(12, 12);
	        this.valueGrid.MultiSelect = false;
	        this.valueGrid.Name = "valueGrid";
	        this.valueGrid.RowHeadersVisible = false;
	        this.valueGrid.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
	        this.valueGrid.ShowEditingIcon = false;
	        this.valueGrid.Size = new System.Drawing.Size(324, 173);
	        this.valueGrid.TabIndex = 9;
	        this.valueGrid.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.valueGrid_CellValidating);
	        // 
	        // Variable
	        // 
	        this.Variable.Frozen = true;
	        this.Variable.HeaderText = "Variable";
	        this.Variable.Name = "Variable";
	        this.Variable.ReadOnly = true;
	        this.Variable.Width = 150;
	        // 
	        // NumValue
	        // 
	        this.NumValue.Frozen = true;
	        this.NumValue.HeaderText = "Value";
	        this.NumValue.Name = "NumValue";
	        this.NumValue.Width = 120;
	        // 
	        // labelHelp
	        // 
	        this.labelHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
	        this.labelHelp.Image = ((System.Drawing.Image)(resources.GetObject("label2.Image")));
	        this.labelHelp.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
	        this.labelHelp.Location = new System.Drawing.Point(12, 194);
	        this.labelHelp.Name = "labelHelp";
	        this.labelHelp.Size = new System.Drawing.Size(243, 23);
	        this.labelHelp.TabIndex = 11;
	        this.labelHelp.Text = "       Hover over the variable name to see help text";
	        // 
	        // labelError
	        // 
	        this.labelError.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
	        this.labelError.Image = ((System.Drawing.Image)(resources.GetObject("label1.Image")));
	        this.labelError.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
	        this.labelError.Location = new System.Drawing.Point(12, 194);
	        this.labelError.Name = "labelError";
	        this.labelError.Size = new System.Drawing.Size(243, 23);
	        this.labelError.TabIndex = 12;
	        this.labelError.Text = "       Invalid value for variable";
	        this.labelError.Visible = false;
	        // 
	        // ScasmConditionVariables
	        // 
	        this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
	        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
	        this.ClientSize = new System.Drawing.Size(344, 221);
	        this.Controls.Add(this.labelError);
	        this.Controls.Add(this.labelHelp);
	        this.Controls.Add(this.valueGrid);
	        this.Controls.Add(this.cmdSet);
	        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
	        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
	        this.MaximizeBox = false;
	        this.MinimizeBox = false;
	        this.Name = "ScasmConditionVariables";
	        this.Text = "Set condition variables";
	        ((System.ComponentModel.ISupportInitialize)(this.valueGrid)).EndInit();
	        this.ResumeLayout(false);

	    }
}
