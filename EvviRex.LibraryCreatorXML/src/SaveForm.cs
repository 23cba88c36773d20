/*
 * A dialog that exports a scenery to a library BGL file, a library XML file, or both, plus an
 * optional EZ-Scenery TXT listing next to the BGL. The constructor fills the path boxes from the
 * scenery path and from a remembered XML-to-BGL mapping, which is kept as one string in
 * LibraryCreatorXMLSettings. UpdateActiveControls enables the path controls only for the checked
 * formats. Save validates the target directories, shows the event log over the panel, disables
 * itself, and runs the writers in BGL, XML, TXT order. It then records the pair when both files
 * were written and points the scenery at the XML path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using EvviRex.Geometry;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Writer;
using EvviRex.Utils;
using EvviRex.Utils.FS;

namespace EvviRex.LibraryCreatorXML
{
    public class SaveForm : FormMemory
    {
        /// <summary>
        /// The scenery being exported; its Path seeds the file names and is replaced by the XML
        /// path after a save.
        /// </summary>
        private readonly Scenery activeScenery;

        public SaveForm(Scenery scenery)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            activeScenery = scenery;

            // Both option boxes start from the saved settings, replacing the designer defaults;
            // the UpdateActiveControls call below may then clear them if their format is
            // unchecked.
            chkEZTXT.Checked = LibraryCreatorXMLSettings.Default.AutoCreateEZSceneryTXT;
            chkRelativePaths.Checked = LibraryCreatorXMLSettings.Default.RelativePaths;

            // Looks up the scenery path as an earlier XML export; if one is found, the BGL box
            // starts from the BGL path used with it, otherwise from the scenery path itself.
            var path = CheckPreviousBGLPath(activeScenery.Path);            
            // hidden once shown: under Mono the event log, created hidden, never maps when shown later
            Shown += (sender, e) => eventLog.Visible = false;
            // Only the extension is swapped, so lib\a.xml gives lib\a.bgl.
            txtBGLName.Text = Path.ChangeExtension(path, ".bgl");
            txtXMLName.Text = Path.ChangeExtension(activeScenery.Path, ".xml");
            // Runs once so that the enabled state matches the initial check boxes.
            UpdateActiveControls();
        }

        #region Remember prev exports
        /// <summary>
        /// Returns the remembered BGL path for an XML path, or the input unchanged when none is
        /// stored.
        /// </summary>
        private string CheckPreviousBGLPath(string path)
        {
            var exports = ParsePreviousExports();
            if(exports.ContainsKey(path))
            {
                return exports[path];
            }
            return path;
        }

        /// <summary>
        /// Reads the whole mapping, sets or replaces the entry for xmlFile, and writes it all back,
        /// so the last BGL exported alongside a given XML wins.
        /// </summary>
        private void AddExport(string xmlFile, string bglFile)
        {
            var exports = ParsePreviousExports();
            if(exports.ContainsKey(xmlFile))
            {
                exports[xmlFile] = bglFile;
            }
            else
            {
                exports.Add(xmlFile, bglFile);
            }
            SavePreviousExports(exports);
        }
        /// <summary>
        /// Writes each entry as key|value; so two entries give "a.xml|a.bgl;b.xml|b.bgl;". This
        /// method only assigns the settings property and does not save the settings itself.
        /// </summary>
        private static void SavePreviousExports(Dictionary<string, string> previousExports)
        {
			var str = "";
			foreach (var kvp in previousExports)
			{
				str += string.Format("{0}|{1};", kvp.Key, kvp.Value);
			}
			LibraryCreatorXMLSettings.Default.PreviousExport = str;
        }
		
        /// <summary>
        /// Splits on both ';' and '|' at once, so items alternate key, value:
        /// "a.xml|a.bgl;b.xml|b.bgl;" yields four items, paired as (0,1) and (2,3). Empty entries
        /// are dropped, so an empty setting gives an empty dictionary.
        /// </summary>
        private static Dictionary<string, string> ParsePreviousExports()
        {
			var str = LibraryCreatorXMLSettings.Default.PreviousExport;
			var prevEx = new Dictionary<string, string>();
			var seperator = new[] { ';', '|' };
			var items = str.Split(seperator, StringSplitOptions.RemoveEmptyEntries);
			for (var i = 0; i < items.Length; i += 2)
			{
				prevEx.Add(items[i], items[i + 1]);
			}
			return prevEx;
		}
        #endregion

        /// <summary>
        /// Enables each path box, browse button and option box only while its format is checked.
        /// When a format is off, it unchecks that format's option (EZ TXT for BGL, relative paths
        /// for XML), so cmdSave_Click does not act on a disabled option.
        /// </summary>
        private void UpdateActiveControls()
        {
            txtBGLName.Enabled = chkSaveBGL.Checked;
            cmdBGLName.Enabled = chkSaveBGL.Checked;
            chkEZTXT.Enabled = chkSaveBGL.Checked;

            txtXMLName.Enabled = chkSaveXML.Checked;
            cmdXMLName.Enabled = chkSaveXML.Checked;
            chkRelativePaths.Enabled = chkSaveXML.Checked;

            if (!chkSaveBGL.Checked)
                chkEZTXT.Checked = false;

            if (!chkSaveXML.Checked)
                chkRelativePaths.Checked = false;
        }

        private void chkSaveBGL_CheckedChanged(object sender, EventArgs e)
        {
            UpdateActiveControls();
        }

        private void chkSaveXML_CheckedChanged(object sender, EventArgs e)
        {
            UpdateActiveControls();
        }

        /// <summary>
        /// Checks only that the parent directory of each checked path exists, not the file itself;
        /// it warns and stops at the first failing format, testing BGL before XML.
        /// </summary>
        private bool ValidateInput()
        {
            if (chkSaveBGL.Checked && !Directory.Exists(Path.GetDirectoryName(txtBGLName.Text)))
            {
                System.Windows.Forms.MessageBox.Show("Directory to save BGL file not found. Please enter a full path.", System.Windows.Forms.Application.ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }

            if (chkSaveXML.Checked && !Directory.Exists(Path.GetDirectoryName(txtXMLName.Text)))
            {
                System.Windows.Forms.MessageBox.Show("Directory to save XML file not found. Please enter a full path.", System.Windows.Forms.Application.ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        private void cmdSave_Click(object sender, EventArgs e)
        {
            if (!chkSaveBGL.Checked && !chkSaveXML.Checked)
            {
                System.Windows.Forms.MessageBox.Show("You need to select at least one format to export", System.Windows.Forms.Application.ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
            if (!ValidateInput())
                return;

            // The event log is docked to fill the panel, so showing it and bringing it to front
            // covers the path controls. Save is not re-enabled anywhere in this form afterwards.
            eventLog.Visible = true;
            eventLog.BringToFront();
            cmdSave.Enabled = false;

            if (chkSaveBGL.Checked)
            {
                SaveBGL();
            }

            if (chkSaveXML.Checked)
            {
                SaveXML(chkRelativePaths.Checked);
            }

            // The TXT path comes from the BGL box with its extension swapped to .txt.
            if (chkEZTXT.Checked)
            {
                SaveEZSceneryTXT();
            }

            // The mapping is recorded only when both files were written, so a later dialog opened
            // for this XML path fills in the same BGL path.
            if (chkSaveBGL.Checked && chkSaveXML.Checked)
            {
                AddExport(txtXMLName.Text, txtBGLName.Text);
            }
            // A later SaveForm for this scenery then derives its names from the XML just written
            // and looks up its exports by that path.
            activeScenery.Path = txtXMLName.Text;
        }

        private void SaveEZSceneryTXT()
        {
            var txtPath = Path.ChangeExtension(txtBGLName.Text, ".txt");
            var guidListing = new GuidListing(activeScenery);
            guidListing.Create(txtPath);
        }

        private void SaveXML(bool useRelativePaths)
        {
            var xmlWriter = new XmlWriter();
            xmlWriter.UseRelativePaths = useRelativePaths;
            // FS2002 and FS2004 sceneries get XML_9; every other version gets XML_X.
            if (activeScenery.Version == FsVersion.FS2002 || activeScenery.Version == FsVersion.FS2004)
            {
                xmlWriter.Write(txtXMLName.Text, activeScenery, ShortFormat.XML_9);
            }
            else
            {
                xmlWriter.Write(txtXMLName.Text, activeScenery, ShortFormat.XML_X);
            }
        }

        private void SaveBGL()
        {
            // Sub-writer settings checks are turned off; the single CheckSettingsCorrectForUsage
            // call below decides whether anything is written. When that call returns false, no BGL
            // is produced and this method raises nothing.
            var bglWriter = new BglXWriter(null);
            bglWriter.CheckSubWriterSettings = false;
            ShortFormat bglVersion;
            // FS2002 and FS2004 map to BGL_9, while FSX, FSX Steam Edition and Prepar3D map to
            // BGL_X; any other version throws before the writer is used.
            switch (activeScenery.Version)
            {
                case FsVersion.FS2002:
                    bglVersion = ShortFormat.BGL_9;
                    break;
                case FsVersion.FS2004:
                    bglVersion = ShortFormat.BGL_9;
                    break;
                case FsVersion.FSX:
                    bglVersion = ShortFormat.BGL_X;
                    break;
                case FsVersion.FSX_SteamEdition:
                    bglVersion = ShortFormat.BGL_X;
                    break;
                case FsVersion.Prepar3D:
                    bglVersion = ShortFormat.BGL_X;
                    break;
                default:
                    throw new NotSupportedException(string.Format("FS version {0} is not supported", activeScenery.Version));
            }
            if (bglWriter.CheckSettingsCorrectForUsage(true, bglVersion))
            {
                bglWriter.Write(txtBGLName.Text, activeScenery, bglVersion);
            }
        }
        
        private void cmdBGLName_Click(object sender, EventArgs e)
        {
            using (var dlg = new System.Windows.Forms.SaveFileDialog())
            {
                dlg.Title = "Save Library BGL";
                dlg.Filter = "FS Scenery BGL (*.bgl)|*.bgl|All files (*.*)|*.*";
                dlg.FilterIndex = 0;
                // The dialog opens on the folder and file name currently in the box.
                dlg.InitialDirectory = System.IO.Path.GetDirectoryName(txtBGLName.Text);
                dlg.FileName = System.IO.Path.GetFileName(txtBGLName.Text);
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    txtBGLName.Text = dlg.FileName;
                    // When no file exists yet at the XML path, the XML name follows the chosen BGL
                    // name with an .xml extension; an existing XML file keeps its path.
                    if (!File.Exists(txtXMLName.Text))
                        txtXMLName.Text = Path.ChangeExtension(txtBGLName.Text, ".xml");
                }
            }
        }

        private void cmdXMLName_Click(object sender, EventArgs e)
        {
            using (var dlg = new System.Windows.Forms.SaveFileDialog())
            {
                dlg.Title = "Save Library XML";
                dlg.Filter = "BGLComp XML (*.xml)|*.xml|All files (*.*)|*.*";
                dlg.FilterIndex = 0;
                dlg.InitialDirectory = System.IO.Path.GetDirectoryName(txtXMLName.Text);
                dlg.FileName = System.IO.Path.GetFileName(txtXMLName.Text);

                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    txtXMLName.Text = dlg.FileName;
            }
        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private IContainer components;
        private System.Windows.Forms.CheckBox chkEZTXT;
        private System.Windows.Forms.CheckBox chkRelativePaths;
        private System.Windows.Forms.CheckBox chkSaveBGL;
        private System.Windows.Forms.CheckBox chkSaveXML;
        private System.Windows.Forms.Button cmdBGLName;
        private System.Windows.Forms.Button cmdClose;
        private System.Windows.Forms.Button cmdSave;
        private System.Windows.Forms.Button cmdXMLName;
        private EvviRex.EventLog.EventLog eventLog;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TextBox txtBGLName;
        private System.Windows.Forms.TextBox txtXMLName;

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveForm));
            panel1 = new System.Windows.Forms.Panel();
            chkRelativePaths = new System.Windows.Forms.CheckBox();
            chkEZTXT = new System.Windows.Forms.CheckBox();
            cmdXMLName = new System.Windows.Forms.Button();
            txtXMLName = new System.Windows.Forms.TextBox();
            chkSaveXML = new System.Windows.Forms.CheckBox();
            cmdBGLName = new System.Windows.Forms.Button();
            txtBGLName = new System.Windows.Forms.TextBox();
            chkSaveBGL = new System.Windows.Forms.CheckBox();
            cmdSave = new System.Windows.Forms.Button();
            cmdClose = new System.Windows.Forms.Button();
            eventLog = new EvviRex.EventLog.EventLog();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right) | System.Windows.Forms.AnchorStyles.Bottom)));
            panel1.Controls.Add(chkRelativePaths);
            panel1.Controls.Add(chkEZTXT);
            panel1.Controls.Add(cmdXMLName);
            panel1.Controls.Add(txtXMLName);
            panel1.Controls.Add(chkSaveXML);
            panel1.Controls.Add(cmdBGLName);
            panel1.Controls.Add(txtBGLName);
            panel1.Controls.Add(chkSaveBGL);
            panel1.Controls.Add(eventLog);
            panel1.Location = new Point(-1, 1);
            panel1.Name = "panel1";
            panel1.Size = new Size(677, 225);
            panel1.TabIndex = 0;
            // 
            // chkRelativePaths
            // 
            chkRelativePaths.AutoSize = true;
            chkRelativePaths.Checked = true;
            chkRelativePaths.CheckState = System.Windows.Forms.CheckState.Checked;
            chkRelativePaths.Location = new Point(9, 132);
            chkRelativePaths.Name = "chkRelativePaths";
            chkRelativePaths.Size = new Size(111, 17);
            chkRelativePaths.TabIndex = 17;
            chkRelativePaths.Text = "Use relative paths";
            chkRelativePaths.UseVisualStyleBackColor = true;
            // 
            // chkEZTXT
            // 
            chkEZTXT.AutoSize = true;
            chkEZTXT.Checked = true;
            chkEZTXT.CheckState = System.Windows.Forms.CheckState.Checked;
            chkEZTXT.Location = new Point(9, 109);
            chkEZTXT.Name = "chkEZTXT";
            chkEZTXT.Size = new Size(134, 17);
            chkEZTXT.TabIndex = 15;
            chkEZTXT.Text = "Save EZ-Scenery TXT";
            chkEZTXT.UseVisualStyleBackColor = true;
            // 
            // cmdXMLName
            // 
            cmdXMLName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            cmdXMLName.Location = new Point(642, 83);
            cmdXMLName.Name = "cmdXMLName";
            cmdXMLName.Size = new Size(25, 20);
            cmdXMLName.TabIndex = 14;
            cmdXMLName.Text = "...";
            cmdXMLName.UseVisualStyleBackColor = true;
            cmdXMLName.Click += cmdXMLName_Click;
            // 
            // txtXMLName
            // 
            txtXMLName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            txtXMLName.Location = new Point(9, 83);
            txtXMLName.Name = "txtXMLName";
            txtXMLName.Size = new Size(627, 20);
            txtXMLName.TabIndex = 13;
            // 
            // chkSaveXML
            // 
            chkSaveXML.AutoSize = true;
            chkSaveXML.Checked = true;
            chkSaveXML.CheckState = System.Windows.Forms.CheckState.Checked;
            chkSaveXML.Enabled = false;
            chkSaveXML.Location = new Point(9, 60);
            chkSaveXML.Name = "chkSaveXML";
            chkSaveXML.Size = new Size(106, 17);
            chkSaveXML.TabIndex = 12;
            chkSaveXML.Text = "Save library XML";
            chkSaveXML.UseVisualStyleBackColor = true;
            chkSaveXML.Click += chkSaveXML_CheckedChanged;
            // 
            // cmdBGLName
            // 
            cmdBGLName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            cmdBGLName.Location = new Point(642, 34);
            cmdBGLName.Name = "cmdBGLName";
            cmdBGLName.Size = new Size(25, 20);
            cmdBGLName.TabIndex = 11;
            cmdBGLName.Text = "...";
            cmdBGLName.UseVisualStyleBackColor = true;
            cmdBGLName.Click += cmdBGLName_Click;
            // 
            // txtBGLName
            // 
            txtBGLName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            txtBGLName.Location = new Point(9, 34);
            txtBGLName.Name = "txtBGLName";
            txtBGLName.Size = new Size(627, 20);
            txtBGLName.TabIndex = 10;
            // 
            // chkSaveBGL
            // 
            chkSaveBGL.AutoSize = true;
            chkSaveBGL.Checked = true;
            chkSaveBGL.CheckState = System.Windows.Forms.CheckState.Checked;
            chkSaveBGL.Location = new Point(9, 11);
            chkSaveBGL.Name = "chkSaveBGL";
            chkSaveBGL.Size = new Size(105, 17);
            chkSaveBGL.TabIndex = 9;
            chkSaveBGL.Text = "Save library BGL";
            chkSaveBGL.UseVisualStyleBackColor = true;
            chkSaveBGL.Click += chkSaveBGL_CheckedChanged;
            // 
            // cmdSave
            // 
            cmdSave.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            cmdSave.Location = new Point(249, 232);
            cmdSave.Name = "cmdSave";
            cmdSave.Size = new Size(88, 23);
            cmdSave.TabIndex = 17;
            cmdSave.Text = "Save";
            cmdSave.UseVisualStyleBackColor = true;
            cmdSave.Click += cmdSave_Click;
            // 
            // cmdClose
            // 
            cmdClose.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            cmdClose.Location = new Point(343, 232);
            cmdClose.Name = "cmdClose";
            cmdClose.Size = new Size(75, 23);
            cmdClose.TabIndex = 18;
            cmdClose.Text = "Close";
            cmdClose.UseVisualStyleBackColor = true;
            cmdClose.Click += cmdClose_Click;
            // 
            // eventLog
            // 
            eventLog.Dock = System.Windows.Forms.DockStyle.Fill;
            eventLog.Location = new Point(0, 0);
            eventLog.Name = "eventLog";
            eventLog.Size = new Size(677, 225);
            eventLog.TabIndex = 18;
            // 
            // SaveForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new Size(673, 258);
            Controls.Add(cmdClose);
            Controls.Add(cmdSave);
            Controls.Add(panel1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Name = "SaveForm";
            Text = "Save Library";
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
        }
        #endregion

    }
}
