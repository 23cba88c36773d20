/*
 * Edits a ';'-separated parameter string as a list of EffectParam entries in a dialog. A caller
 * sets Params before showing the form, and Load parses it into mParamList, whose order the list
 * view mirrors row for row. Add, Update, Remove and the two preset buttons change mParamList and
 * then rebuild the view. Close turns the list back into mParams and returns OK. Cancel returns
 * without rewriting mParams, so Params keeps the value it was given.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvviRex.ObjectModel3D
{
    public partial class EffectParamEditorForm : Form
    {
        /// <summary>
        /// Serialized parameter text behind Params; it is rebuilt from mParamList only in
        /// cmdClose_Click.
        /// </summary>
        private string mParams;
        /// <summary>
        /// Working list; row i of lstParam always shows entry i, so selected indices of the view
        /// index straight into this list.
        /// </summary>
        private readonly List<EffectParam> mParamList;

        public EffectParamEditorForm()
        {
            InitializeComponent();
            mParamList = new List<EffectParam>();
            cmbType.Items.Clear();
            // Sorting is switched on before items are added, so names appear alphabetically and
            // later lookups go by name string, not enum position; setting SelectedIndex below
            // fires cmbType_SelectedIndexChanged, which sets labels and ranges for the first name.
            cmbType.Sorted = true;
            foreach (string name in Enum.GetNames(typeof(EffectParam.EffectParamName)))
            {
                cmbType.Items.Add(name);
            }
            cmbType.SelectedIndex = 0;
        }

        /// <summary>
        /// Clears and refills the view from mParamList, one row per entry showing its enum name;
        /// this also drops any selection.
        /// </summary>
        private void UpdateList()
        {
            lstParam.Clear();
            foreach (EffectParam param in mParamList)
            {
                lstParam.Items.Add(Enum.GetName(typeof(EffectParam.EffectParamName), param.Name));
            }
        }

        private void UpdateEnabled()
        {
            if (lstParam.SelectedIndices.Count > 0)
            {
                cmdRemove.Enabled = true;
                cmdUpdate.Enabled = true;
                return;
            }
            cmdRemove.Enabled = false;
            cmdUpdate.Enabled = false;
        }

        /// <summary>
        /// Joins each entry's ToString with ';' between entries and none after the last, so three
        /// entries give "a;b;c" and an empty list gives "".
        /// </summary>
        private void List2String()
        {
            mParams = "";
            foreach (EffectParam param in mParamList)
            {
                mParams += param.ToString();
                if (mParamList.IndexOf(param) < mParamList.Count - 1)
                {
                    mParams += ";";
                }
            }
        }

        /// <summary>
        /// Parses entries of the form Name=Min or Name=Min,Max separated by ';'; null or "0" leaves
        /// mParamList as it is, and empty parts such as one after a trailing ';' are skipped. A
        /// part without '=', a name not in the enum or a non-integer number throws from Substring,
        /// Enum.Parse or int.Parse.
        /// </summary>
        private void String2List()
        {
            if (mParams != null && mParams != "0")
            {
                string[] parts = mParams.Split(new char[] { ';' });
                mParamList.Clear();
                foreach (string part in parts)
                {
                    if (part.Length > 0)
                    {
                        EffectParam param = new EffectParam();
                        int eqPos = part.IndexOf('=');
                        int commaPos = part.IndexOf(',');
                        param.Name = (EffectParam.EffectParamName)Enum.Parse(typeof(EffectParam.EffectParamName), part.Substring(0, eqPos));
                        if (commaPos > 0)
                        {
                            // For "DAY=3,7" eqPos is 3 and commaPos 5, so Min comes from
                            // Substring(4, 1) = "3" and Max from Substring(6) = "7".
                            param.Min = int.Parse(part.Substring(eqPos + 1, commaPos - eqPos - 1));
                            param.Max = int.Parse(part.Substring(commaPos + 1));
                        }
                        else
                        {
                            param.Min = int.Parse(part.Substring(eqPos + 1));
                        }
                        mParamList.Add(param);
                    }
                }
            }
        }

        public string Params
        {
            get { return mParams; }
            set { mParams = value; }
        }

        /// <summary>
        /// Serializes before setting OK so that Params reflects the edits once the dialog returns.
        /// </summary>
        private void cmdClose_Click(object sender, EventArgs e)
        {
            List2String();
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Parse first, then fill the view, then set button state; with no selection yet, Remove
        /// and Update start disabled.
        /// </summary>
        private void EffectParamEditorForm_Load(object sender, EventArgs e)
        {
            String2List();
            UpdateList();
            UpdateEnabled();
        }

        /// <summary>
        /// Shapes the editor for the chosen name's type: ON_OFF hides Max and labels Min as Value,
        /// RANDOM shows Range and Threshold, any other type Min and Max. Both boxes get the name's
        /// value range, and NumericUpDown moves a current value outside it onto the new limit.
        /// </summary>
        private void cmbType_SelectedIndexChanged(object sender, EventArgs e)
        {
            EffectParam.EffectParamName name = (EffectParam.EffectParamName)Enum.Parse(typeof(EffectParam.EffectParamName), cmbType.SelectedItem.ToString());
            EffectParam.EffectParamType type = EffectParam.GetType(name);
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
            txtMin.Minimum = (decimal)EffectParam.MinValue(name);
            txtMin.Maximum = (decimal)EffectParam.MaxValue(name);
            txtMax.Minimum = (decimal)EffectParam.MinValue(name);
            txtMax.Maximum = (decimal)EffectParam.MaxValue(name);
        }

        /// <summary>
        /// Takes the first selected row; UpdateEnabled keeps this button disabled while nothing is
        /// selected.
        /// </summary>
        private void cmdRemove_Click(object sender, EventArgs e)
        {
            mParamList.RemoveAt(lstParam.SelectedIndices[0]);
            UpdateList();
        }

        /// <summary>
        /// Stores both box values, including Max while it is hidden for ON_OFF names; selecting the
        /// new last row fires lstParam_SelectedIndexChanged, which loads it back and enables Remove
        /// and Update.
        /// </summary>
        private void cmdAdd_Click(object sender, EventArgs e)
        {
            EffectParam param = new EffectParam();
            param.Name = (EffectParam.EffectParamName)Enum.Parse(typeof(EffectParam.EffectParamName), cmbType.SelectedItem.ToString());
            param.Min = (int)txtMin.Value;
            param.Max = (int)txtMax.Value;
            mParamList.Add(param);
            UpdateList();
            lstParam.Items[lstParam.Items.Count - 1].Selected = true;
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Setting cmbType first fires cmbType_SelectedIndexChanged and resets the boxes' ranges
        /// before Min and Max are assigned; a stored value outside that range makes NumericUpDown
        /// throw ArgumentOutOfRangeException.
        /// </summary>
        private void lstParam_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstParam.SelectedIndices.Count > 0)
            {
                EffectParam selected = mParamList[lstParam.SelectedIndices[0]];
                cmbType.SelectedIndex = cmbType.Items.IndexOf(selected.Name.ToString());
                txtMin.Value = (decimal)selected.Min;
                txtMax.Value = (decimal)selected.Max;
            }
            UpdateEnabled();
        }

        /// <summary>
        /// Overwrites the selected entry in place, then rebuilds the view.
        /// </summary>
        private void cmdUpdate_Click(object sender, EventArgs e)
        {
            EffectParam selected = mParamList[lstParam.SelectedIndices[0]];
            selected.Name = (EffectParam.EffectParamName)Enum.Parse(typeof(EffectParam.EffectParamName), cmbType.SelectedItem.ToString());
            selected.Min = (int)txtMin.Value;
            selected.Max = (int)txtMax.Value;
            UpdateList();
        }

        /// <summary>
        /// Appends DAY with 0/0 and NIGHT with 1/1 without checking existing entries, so each click
        /// adds another pair.
        /// </summary>
        private void cmdPresetDayNight_Click(object sender, EventArgs e)
        {
            EffectParam day = new EffectParam();
            day.Name = EffectParam.EffectParamName.DAY;
            day.Min = 0;
            day.Max = 0;
            mParamList.Add(day);
            EffectParam night = new EffectParam();
            night.Name = EffectParam.EffectParamName.NIGHT;
            night.Min = 1;
            night.Max = 1;
            mParamList.Add(night);
            UpdateList();
            lstParam.Items[lstParam.Items.Count - 1].Selected = true;
        }

        /// <summary>
        /// Appends DUSK and DAWN, both with 1/1, and selects DAWN.
        /// </summary>
        private void cmdPresetDuskDawn_Click(object sender, EventArgs e)
        {
            EffectParam dusk = new EffectParam();
            dusk.Name = EffectParam.EffectParamName.DUSK;
            dusk.Min = 1;
            dusk.Max = 1;
            mParamList.Add(dusk);
            EffectParam dawn = new EffectParam();
            dawn.Name = EffectParam.EffectParamName.DAWN;
            dawn.Min = 1;
            dawn.Max = 1;
            mParamList.Add(dawn);
            UpdateList();
            lstParam.Items[lstParam.Items.Count - 1].Selected = true;
        }
    }
}
