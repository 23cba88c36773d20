/*
 * Collects a BGLComp XML input path and a SCASM output path, then passes both to
 * Xml2SurfaceTypeConverter.ConvertXml2Sca. Choosing the XML file also proposes an output path next
 * to it, which the second browse button can override. Convert runs only when the XML file and the
 * output folder exist, and then closes the dialog with OK; Cancel closes it with Cancel.
 */
using System;
using System.Windows.Forms;
using System.IO;
using EvviRex.Object.Processor;
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.Utils;

namespace EvviRex.ModelConverterX.UI
{
    public class Xml2SurfaceTypeForm : FormMemory
    {
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button cmdScaFile;
        private System.Windows.Forms.TextBox txtScaFile;
        private System.Windows.Forms.TextBox txtXmlFile;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Button cmdConvert;

        private System.ComponentModel.IContainer components = null;

        public Xml2SurfaceTypeForm() : base(332, 136)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        private void cmdXmlFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "BGLComp XML file (*.xml)|*.xml";
            dlg.FilterIndex = 0;
            dlg.Title = "Select BGLComp XML apron file";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // The path is lowercased so the replace below finds the extension whatever its
                // case, e.g. C:\Data\Apron.XML becomes c:\data\apron.xml, and the proposed output
                // becomes c:\data\apron_surfacetype.sca.
                this.txtXmlFile.Text = dlg.FileName.ToLower();
                this.txtScaFile.Text = this.txtXmlFile.Text.Replace(".xml", "_surfacetype.sca");
            }
        }

        private void cmdScaFile_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "SCASM file (*.sca)|*.sca";
            dlg.FilterIndex = 0;
            dlg.Title = "Select SCASM output file";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Overrides the proposed output path; it is lowercased like the XML path.
                this.txtScaFile.Text = dlg.FileName.ToLower();
            }
        }

        private void cmdConvert_Click(object sender, EventArgs e)
        {
            // The output file need not exist yet, only its folder; a bare file name with no folder
            // gives an empty directory name, which fails this check and shows the error.
            if (File.Exists(this.txtXmlFile.Text) &&
                (Directory.Exists(Path.GetDirectoryName(this.txtScaFile.Text))))
            {
                Xml2SurfaceTypeConverter.ConvertXml2Sca(this.txtXmlFile.Text, this.txtScaFile.Text);
                // OK tells the caller of ShowDialog that the conversion ran.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Please enter a valid XML and SCA file", "ModelConverterX error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            // The Cancel result lets the caller of ShowDialog tell this close from a finished
            // conversion.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        #region Dispose and disposing

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if (disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cmdScaFile = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.txtScaFile = new System.Windows.Forms.TextBox();
            this.txtXmlFile = new System.Windows.Forms.TextBox();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdConvert = new System.Windows.Forms.Button();
            System.Windows.Forms.Button cmdXmlFile;
            cmdXmlFile = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(2, 44);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(47, 13);
            this.label2.TabIndex = 33;
            this.label2.Text = "SCA file:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(2, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 13);
            this.label1.TabIndex = 32;
            this.label1.Text = "XML file:";
            // 
            // cmdScaFile
            // 
            this.cmdScaFile.Location = new System.Drawing.Point(281, 36);
            this.cmdScaFile.Name = "cmdScaFile";
            this.cmdScaFile.Size = new System.Drawing.Size(25, 20);
            this.cmdScaFile.TabIndex = 31;
            this.cmdScaFile.Text = "...";
            this.cmdScaFile.UseVisualStyleBackColor = true;
            this.cmdScaFile.Click += new System.EventHandler(this.cmdScaFile_Click);
            // 
            // txtScaFile
            // 
            this.txtScaFile.Location = new System.Drawing.Point(70, 38);
            this.txtScaFile.Name = "txtScaFile";
            this.txtScaFile.Size = new System.Drawing.Size(205, 20);
            this.txtScaFile.TabIndex = 30;
            this.toolTip1.SetToolTip(this.txtScaFile, "Path to the SHP file to be generated");
            // 
            // txtXmlFile
            // 
            this.txtXmlFile.Location = new System.Drawing.Point(70, 12);
            this.txtXmlFile.Name = "txtXmlFile";
            this.txtXmlFile.Size = new System.Drawing.Size(205, 20);
            this.txtXmlFile.TabIndex = 29;
            this.toolTip1.SetToolTip(this.txtXmlFile, "Path to the BGLComp XML placement file that needs to be converted");
            // 
            // cmdXmlFile
            // 
            cmdXmlFile.Location = new System.Drawing.Point(281, 10);
            cmdXmlFile.Name = "cmdXmlFile";
            cmdXmlFile.Size = new System.Drawing.Size(25, 20);
            cmdXmlFile.TabIndex = 28;
            cmdXmlFile.Text = "...";
            cmdXmlFile.UseVisualStyleBackColor = true;
            cmdXmlFile.Click += new System.EventHandler(this.cmdXmlFile_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Location = new System.Drawing.Point(150, 64);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 27;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdConvert
            // 
            this.cmdConvert.Location = new System.Drawing.Point(231, 64);
            this.cmdConvert.Name = "cmdConvert";
            this.cmdConvert.Size = new System.Drawing.Size(75, 23);
            this.cmdConvert.TabIndex = 26;
            this.cmdConvert.Text = "Convert";
            this.cmdConvert.UseVisualStyleBackColor = true;
            this.cmdConvert.Click += new System.EventHandler(this.cmdConvert_Click);
            // 
            // Xml2SurfaceTypeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(316, 97);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmdScaFile);
            this.Controls.Add(this.txtScaFile);
            this.Controls.Add(this.txtXmlFile);
            this.Controls.Add(cmdXmlFile);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdConvert);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "Xml2SurfaceTypeForm";
            this.Text = "XML apron to SurfaceType converter";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
