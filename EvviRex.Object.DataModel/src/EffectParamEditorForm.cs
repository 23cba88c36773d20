/*
 * A WinForms dialog that edits a ';'-separated list of effect parameters through a working list,
 * _parameters. The Load handler parses Params into that list, and lstParam shows one row per entry
 * in the same order, so a row's index is also its list index. Add, Remove, Update and the two
 * presets change the list and then rebuild the view. Close writes the list back into Params before
 * it returns OK, while Cancel returns without touching Params.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace EvviRex.Object.DataModel;

/// <summary>
/// Dialog for editing the effect parameter string in Params. Params is parsed on Load and written
/// back only when Close is clicked; Cancel leaves it unchanged.
/// </summary>
public class EffectParamEditorForm : Form
{
    /// <summary>
    /// This is the working copy that every button edits. Row i of lstParam shows _parameters[i],
    /// and the handlers use SelectedIndices[0] directly as a list index.
    /// </summary>
    private readonly List<EffectParam> _parameters;
    private IContainer? components;
    private ListView lstParam;
    private Button cmdAdd;
    private Button cmdRemove;
    private ComboBox cmbType;
    private Label lblMin;
    private Label lblMax;
    private Button cmdClose;
    private NumericUpDown txtMin;
    private NumericUpDown txtMax;
    private Button cmdCancel;
    private Button cmdUpdate;
    private Button cmdPresetDayNight;
    private Button cmdPresetDuskDawn;

    public EffectParamEditorForm()
    {
        InitializeComponent();
        _parameters = [];
        cmbType.Items.Clear();
        // Items are sorted by name, so combo indices don't follow enum order. Lookups therefore go
        // through the name string.
        cmbType.Sorted = true;
        // The combo holds plain name strings, not enum values, so each read turns SelectedItem
        // back into an EffectParamName with Enum.Parse.
        string[] types = Enum.GetNames<EffectParam.EffectParamName>();
        cmbType.Items.AddRange(types);
        // Handlers are wired in InitializeComponent, so this fires cmbType_SelectedIndexChanged
        // and sets labels and ranges for the first type.
        cmbType.SelectedIndex = 0;
    }

    private void UpdateList()
    {
        // Rebuilding the whole view keeps rows aligned with the list after inserts and removals.
        // Rows show only the name, so two entries with the same name look identical.
        lstParam.Clear();
        foreach (EffectParam param in _parameters)
            lstParam.Items.Add(param.Name.ToString());
    }

    private void UpdateEnabled()
    {
        // Remove and Update both read SelectedIndices[0], so they are enabled only while a row is
        // selected.
        if (lstParam.SelectedIndices.Count > 0)
        {
            cmdRemove.Enabled = true;
            cmdUpdate.Enabled = true;
        }
        else
        {
            cmdRemove.Enabled = false;
            cmdUpdate.Enabled = false;
        }
    }

    /// <summary>
    /// Joins entries with ';' and adds no trailing separator. An empty list yields "".
    /// </summary>
    private void List2String()
    {
        // Params is built again from the start, so an emptied list is written back as "" and not
        // as "0".
        Params = "";
        foreach (EffectParam param in _parameters)
        {
            Params += param.ToString();
            if (_parameters.IndexOf(param) < _parameters.Count - 1)
                Params += ";";
        }
    }

    /// <summary>
    /// Accepts "NAME=min" or "NAME=min,max", e.g. "NIGHT=1,1" gives Min 1 and Max 1. Null or "0"
    /// leaves the list untouched, and empty segments are skipped. A name that is not an enum member
    /// makes Enum.Parse throw.
    /// </summary>
    private void String2List()
    {
        if (Params != null && Params != "0")
        {
            string[] params_ = Params.Split(';');
            _parameters.Clear();
            foreach (string param in params_)
            {
                if (param.Length > 0)
                {
                    EffectParam p = new();
                    // Both searches start at the beginning of the segment. A segment without '='
                    // gives eqIndex -1, and param[..-1] then throws.
                    int eqIndex = param.IndexOf('=');
                    int commaIndex = param.IndexOf(',');
                    p.Name = Enum.Parse<EffectParam.EffectParamName>(param[..eqIndex]);
                    // Example: "DAY=5,7" has eqIndex 3 and commaIndex 5, so Min comes from "5" and
                    // Max from "7". Without a comma, Max keeps whatever value a new EffectParam
                    // starts with.
                    if (commaIndex > 0)
                    {
                        p.Min = int.Parse(param.Substring(eqIndex + 1, commaIndex - (eqIndex + 1)));
                        p.Max = int.Parse(param.Substring(commaIndex + 1));
                    }
                    else
                        p.Min = int.Parse(param.Substring(eqIndex + 1));

                    _parameters.Add(p);
                }
            }
        }
    }

    /// <summary>
    /// Hidden stops the designer from writing Params into InitializeComponent.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string? Params { get; set; }

    private void cmdClose_Click(object sender, EventArgs e)
    {
        // Params is filled before DialogResult is set, so a caller that gets OK from ShowDialog
        // reads the edited string.
        List2String();
        DialogResult = DialogResult.OK;
        Close();
    }

    private void EffectParamEditorForm_Load(object sender, EventArgs e)
    {
        // The list must be parsed before the view is filled. UpdateEnabled runs last because
        // nothing is selected after the view is rebuilt.
        String2List();
        UpdateList();
        UpdateEnabled();
    }

    private void cmbType_SelectedIndexChanged(object sender, EventArgs e)
    {
        EffectParam.EffectParamName name = Enum.Parse<EffectParam.EffectParamName>(cmbType.SelectedItem.ToString()!);
        // The category returned for the name picks which spinners and labels are shown below.
        EffectParam.EffectParamType type = EffectParam.GetType(name);

        // ON_OFF stores its value in Min only. RANDOM reuses Min as the range and Max as the
        // threshold.
        if (type == EffectParam.EffectParamType.ON_OFF)
        {
            txtMax.Visible = false;
            lblMax.Visible = false;
            lblMin.Text = "Value:";
        }
        else if (type == EffectParam.EffectParamType.RANDOM)
        {
            txtMax.Visible = true;
            lblMax.Visible = true;
            lblMin.Text = "Range:";
            lblMax.Text = "Threshold:";
        }
        else
        {
            txtMax.Visible = true;
            lblMax.Visible = true;
            lblMin.Text = "Min:";
            lblMax.Text = "Max:";
        }

        // Both spinners share the bounds of the selected name. NumericUpDown pulls an out-of-range
        // Value into the new bounds.
        txtMin.Minimum = EffectParam.MinValue(name);
        txtMin.Maximum = EffectParam.MaxValue(name);
        txtMax.Minimum = EffectParam.MinValue(name);
        txtMax.Maximum = EffectParam.MaxValue(name);
    }

    private void cmdRemove_Click(object sender, EventArgs e)
    {
        // Removing an entry shifts every later entry down by one, and UpdateList then rebuilds the
        // rows to match.
        _parameters.RemoveAt(lstParam.SelectedIndices[0]);
        UpdateList();
    }

    private void cmdAdd_Click(object sender, EventArgs e)
    {
        // Max is read even when its spinner is hidden for ON_OFF types, so it holds the last value
        // left in that spinner.
        EffectParam param = new()
        {
            Name = Enum.Parse<EffectParam.EffectParamName>(cmbType.SelectedItem.ToString()!),
            Min = (int)txtMin.Value,
            Max = (int)txtMax.Value
        };
        _parameters.Add(param);
        UpdateList();
        // Selecting the new item fires lstParam_SelectedIndexChanged, which loads it into the
        // editors and enables Remove and Update.
        lstParam.Items[^1].Selected = true;
    }

    private void cmdCancel_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    private void lstParam_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (lstParam.SelectedIndices.Count > 0)
        {
            // This must run before Min and Max are assigned. Changing the type resets the spinner
            // bounds, and assigning a Value outside those bounds throws.
            cmbType.SelectedIndex = cmbType.Items.IndexOf(_parameters[lstParam.SelectedIndices[0]].Name.ToString());
            txtMin.Value = _parameters[lstParam.SelectedIndices[0]].Min;
            txtMax.Value = _parameters[lstParam.SelectedIndices[0]].Max;
        }

        UpdateEnabled();
    }

    private void cmdUpdate_Click(object sender, EventArgs e)
    {
        // The selected entry is changed in place, so its position in the list stays the same.
        _parameters[lstParam.SelectedIndices[0]].Name = Enum.Parse<EffectParam.EffectParamName>(cmbType.SelectedItem.ToString()!);
        _parameters[lstParam.SelectedIndices[0]].Min = (int)txtMin.Value;
        _parameters[lstParam.SelectedIndices[0]].Max = (int)txtMax.Value;

        UpdateList();
    }

    /// <summary>
    /// The preset appends to the list, so pressing it twice adds duplicate entries.
    /// </summary>
    private void cmdPresetDayNight_Click(object sender, EventArgs e)
    {
        // DAY is stored with 0/0 and NIGHT with 1/1. Because the last row is then selected, NIGHT
        // is what loads into the editors.
        EffectParam param = new()
        {
            Name = EffectParam.EffectParamName.DAY,
            Min = 0,
            Max = 0
        };
        _parameters.Add(param);
        param = new EffectParam
        {
            Name = EffectParam.EffectParamName.NIGHT,
            Min = 1,
            Max = 1
        };
        _parameters.Add(param);
        UpdateList();
        lstParam.Items[^1].Selected = true;
    }

    private void cmdPresetDuskDawn_Click(object sender, EventArgs e)
    {
        EffectParam param = new()
        {
            Name = EffectParam.EffectParamName.DUSK,
            Min = 1,
            Max = 1
        };
        _parameters.Add(param);
        param = new EffectParam
        {
            Name = EffectParam.EffectParamName.DAWN,
            Min = 1,
            Max = 1
        };
        _parameters.Add(param);
        UpdateList();
        lstParam.Items[^1].Selected = true;
    }

    protected override void Dispose(bool disposing)
    {
        // components holds non-control components. The child controls are disposed through the
        // base Form.
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates and lays out the controls and wires every event handler. The constructor calls it
    /// first because it then uses cmbType and relies on cmbType_SelectedIndexChanged being
    /// attached. BeginInit and EndInit bracket the spinner setup.
    /// </summary>
    private void InitializeComponent()
    {
        global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(global::EvviRex.Object.DataModel.EffectParamEditorForm));
        this.lstParam = new global::System.Windows.Forms.ListView();
        this.cmdAdd = new global::System.Windows.Forms.Button();
        this.cmdRemove = new global::System.Windows.Forms.Button();
        this.cmbType = new global::System.Windows.Forms.ComboBox();
        this.lblMin = new global::System.Windows.Forms.Label();
        this.lblMax = new global::System.Windows.Forms.Label();
        this.cmdClose = new global::System.Windows.Forms.Button();
        this.txtMin = new global::System.Windows.Forms.NumericUpDown();
        this.txtMax = new global::System.Windows.Forms.NumericUpDown();
        this.cmdCancel = new global::System.Windows.Forms.Button();
        this.cmdUpdate = new global::System.Windows.Forms.Button();
        this.cmdPresetDayNight = new global::System.Windows.Forms.Button();
        this.cmdPresetDuskDawn = new global::System.Windows.Forms.Button();
        ((global::System.ComponentModel.ISupportInitialize)(this.txtMin)).BeginInit();
        ((global::System.ComponentModel.ISupportInitialize)(this.txtMax)).BeginInit();

        this.SuspendLayout();

        this.lstParam.Location = new global::System.Drawing.Point(13, 13);
        this.lstParam.Name = "lstParam";
        this.lstParam.Size = new global::System.Drawing.Size(144, 170);
        this.lstParam.TabIndex = 0;
        this.lstParam.UseCompatibleStateImageBehavior = false;
        this.lstParam.View = global::System.Windows.Forms.View.List;
        this.lstParam.SelectedIndexChanged += new global::System.EventHandler(this.lstParam_SelectedIndexChanged);

        this.cmdAdd.Location = new global::System.Drawing.Point(164, 13);
        this.cmdAdd.Name = "cmdAdd";
        this.cmdAdd.Size = new global::System.Drawing.Size(123, 23);
        this.cmdAdd.TabIndex = 1;
        this.cmdAdd.Text = "Add";
        this.cmdAdd.UseVisualStyleBackColor = true;
        this.cmdAdd.Click += new global::System.EventHandler(this.cmdAdd_Click);

        this.cmdRemove.Location = new global::System.Drawing.Point(164, 43);
        this.cmdRemove.Name = "cmdRemove";
        this.cmdRemove.Size = new global::System.Drawing.Size(122, 23);
        this.cmdRemove.TabIndex = 2;
        this.cmdRemove.Text = "Remove";
        this.cmdRemove.UseVisualStyleBackColor = true;
        this.cmdRemove.Click += new global::System.EventHandler(this.cmdRemove_Click);

        this.cmbType.FormattingEnabled = true;
        this.cmbType.Location = new global::System.Drawing.Point(163, 101);
        this.cmbType.Name = "cmbType";
        this.cmbType.Size = new global::System.Drawing.Size(121, 21);
        this.cmbType.TabIndex = 3;
        this.cmbType.SelectedIndexChanged += new global::System.EventHandler(this.cmbType_SelectedIndexChanged);

        this.lblMin.AutoSize = true;
        this.lblMin.Location = new global::System.Drawing.Point(163, 132);
        this.lblMin.Name = "lblMin";
        this.lblMin.Size = new global::System.Drawing.Size(27, 13);
        this.lblMin.TabIndex = 6;
        this.lblMin.Text = "Min:";

        this.lblMax.AutoSize = true;
        this.lblMax.Location = new global::System.Drawing.Point(163, 159);
        this.lblMax.Name = "lblMax";
        this.lblMax.Size = new global::System.Drawing.Size(30, 13);
        this.lblMax.TabIndex = 7;
        this.lblMax.Text = "Max:";

        this.cmdClose.Location = new global::System.Drawing.Point(162, 218);
        this.cmdClose.Name = "cmdClose";
        this.cmdClose.Size = new global::System.Drawing.Size(123, 23);
        this.cmdClose.TabIndex = 8;
        this.cmdClose.Text = "Close";
        this.cmdClose.UseVisualStyleBackColor = true;
        this.cmdClose.Click += new global::System.EventHandler(this.cmdClose_Click);

        this.txtMin.Location = new global::System.Drawing.Point(221, 130);
        this.txtMin.Name = "txtMin";
        this.txtMin.Size = new global::System.Drawing.Size(64, 20);
        this.txtMin.TabIndex = 9;

        this.txtMax.Location = new global::System.Drawing.Point(221, 157);
        this.txtMax.Name = "txtMax";
        this.txtMax.Size = new global::System.Drawing.Size(64, 20);
        this.txtMax.TabIndex = 10;

        this.cmdCancel.Location = new global::System.Drawing.Point(163, 189);
        this.cmdCancel.Name = "cmdCancel";
        this.cmdCancel.Size = new global::System.Drawing.Size(123, 23);
        this.cmdCancel.TabIndex = 11;
        this.cmdCancel.Text = "Cancel";
        this.cmdCancel.UseVisualStyleBackColor = true;
        this.cmdCancel.Click += new global::System.EventHandler(this.cmdCancel_Click);

        this.cmdUpdate.Location = new global::System.Drawing.Point(162, 72);
        this.cmdUpdate.Name = "cmdUpdate";
        this.cmdUpdate.Size = new global::System.Drawing.Size(122, 23);
        this.cmdUpdate.TabIndex = 12;
        this.cmdUpdate.Text = "Update";
        this.cmdUpdate.UseVisualStyleBackColor = true;
        this.cmdUpdate.Click += new global::System.EventHandler(this.cmdUpdate_Click);

        this.cmdPresetDayNight.Location = new global::System.Drawing.Point(13, 189);
        this.cmdPresetDayNight.Name = "cmdPresetDayNight";
        this.cmdPresetDayNight.Size = new global::System.Drawing.Size(144, 23);
        this.cmdPresetDayNight.TabIndex = 13;
        this.cmdPresetDayNight.Text = "Preset DAY/NIGHT";
        this.cmdPresetDayNight.UseVisualStyleBackColor = true;
        this.cmdPresetDayNight.Click += new global::System.EventHandler(this.cmdPresetDayNight_Click);

        this.cmdPresetDuskDawn.Location = new global::System.Drawing.Point(13, 218);
        this.cmdPresetDuskDawn.Name = "cmdPresetDuskDawn";
        this.cmdPresetDuskDawn.Size = new global::System.Drawing.Size(144, 23);
        this.cmdPresetDuskDawn.TabIndex = 14;
        this.cmdPresetDuskDawn.Text = "Preset DUSK/DAWN";
        this.cmdPresetDuskDawn.UseVisualStyleBackColor = true;
        this.cmdPresetDuskDawn.Click += new global::System.EventHandler(this.cmdPresetDuskDawn_Click);

        this.AutoScaleDimensions = new global::System.Drawing.SizeF(96F, 96F);
        this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
        this.ClientSize = new global::System.Drawing.Size(310, 266);
        this.Controls.Add(this.cmdPresetDuskDawn);
        this.Controls.Add(this.cmdPresetDayNight);
        this.Controls.Add(this.cmdUpdate);
        this.Controls.Add(this.cmdCancel);
        this.Controls.Add(this.txtMax);
        this.Controls.Add(this.txtMin);
        this.Controls.Add(this.cmdClose);
        this.Controls.Add(this.lblMax);
        this.Controls.Add(this.lblMin);
        this.Controls.Add(this.cmbType);
        this.Controls.Add(this.cmdRemove);
        this.Controls.Add(this.cmdAdd);
        this.Controls.Add(this.lstParam);
        this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.Icon = ((global::System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "EffectParamEditorForm";
        this.Text = "Effect Parameter Editor";
        this.Load += new global::System.EventHandler(this.EffectParamEditorForm_Load);
        ((global::System.ComponentModel.ISupportInitialize)(this.txtMin)).EndInit();
        ((global::System.ComponentModel.ISupportInitialize)(this.txtMax)).EndInit();

        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
