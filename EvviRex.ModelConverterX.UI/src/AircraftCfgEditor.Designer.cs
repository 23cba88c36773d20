using System.Windows.Forms;

namespace EvviRex.ModelConverterX.UI
{
    partial class AircraftCfgEditor
    {
        private System.ComponentModel.IContainer components = null;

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

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AircraftCfgEditor));
            cfgEditor = new DigitalRune.Windows.TextEditor.GUI.TextEditorControl();
            toolStrip1 = new ToolStrip();
            tlstiSave = new ToolStripButton();
            toolStripSeparator1 = new ToolStripSeparator();
            tlstiUndo = new ToolStripButton();
            tlstiRedo = new ToolStripButton();
            toolStripSeparator2 = new ToolStripSeparator();
            tlstiSearchText = new ToolStripTextBox();
            tlstiFindPrevious = new ToolStripButton();
            tlstiFindNext = new ToolStripButton();
            toolStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // cfgEditor
            // 
            cfgEditor.Dock = DockStyle.Fill;
            cfgEditor.LineViewerStyle = DigitalRune.Windows.TextEditor.Document.LineViewerStyle.FullRow;
            cfgEditor.Location = new System.Drawing.Point(0, 25);
            cfgEditor.Name = "cfgEditor";
            cfgEditor.Size = new System.Drawing.Size(565, 394);
            cfgEditor.TabIndex = 0;
            cfgEditor.DocumentChanged += this.CfgEditorDocumentChanged;
            // 
            // toolStrip1
            // 
            toolStrip1.Items.AddRange(new ToolStripItem[] { tlstiSave, toolStripSeparator1, tlstiUndo, tlstiRedo, toolStripSeparator2, tlstiSearchText, tlstiFindPrevious, tlstiFindNext });
            toolStrip1.Location = new System.Drawing.Point(0, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Size = new System.Drawing.Size(565, 25);
            toolStrip1.TabIndex = 1;
            toolStrip1.Text = "toolStrip1";
            // 
            // tlstiSave
            // 
            tlstiSave.Image = Properties.Resources.document_save;
            tlstiSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            tlstiSave.Name = "tlstiSave";
            tlstiSave.Size = new System.Drawing.Size(51, 22);
            tlstiSave.Text = "Save";
            tlstiSave.Click += this.TlstiSaveClick;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // tlstiUndo
            // 
            tlstiUndo.Image = Properties.Resources.edit_undo;
            tlstiUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
            tlstiUndo.Name = "tlstiUndo";
            tlstiUndo.Size = new System.Drawing.Size(56, 22);
            tlstiUndo.Text = "Undo";
            tlstiUndo.Click += this.TlstiUndoClick;
            // 
            // tlstiRedo
            // 
            tlstiRedo.Image = Properties.Resources.edit_redo;
            tlstiRedo.ImageTransparentColor = System.Drawing.Color.Magenta;
            tlstiRedo.Name = "tlstiRedo";
            tlstiRedo.Size = new System.Drawing.Size(54, 22);
            tlstiRedo.Text = "Redo";
            tlstiRedo.Click += this.TlstiRedoClick;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // tlstiSearchText
            // 
            tlstiSearchText.Name = "tlstiSearchText";
            tlstiSearchText.Size = new System.Drawing.Size(150, 25);
            tlstiSearchText.TextChanged += this.TlstiSearchTextTextChanged;
            // 
            // tlstiFindPrevious
            // 
            tlstiFindPrevious.Image = Properties.Resources.go_previous;
            tlstiFindPrevious.ImageTransparentColor = System.Drawing.Color.Magenta;
            tlstiFindPrevious.Name = "tlstiFindPrevious";
            tlstiFindPrevious.Size = new System.Drawing.Size(98, 22);
            tlstiFindPrevious.Text = "Find previous";
            tlstiFindPrevious.Click += this.TlstiFindPreviousClick;
            // 
            // tlstiFindNext
            // 
            tlstiFindNext.Image = Properties.Resources.go_next;
            tlstiFindNext.ImageTransparentColor = System.Drawing.Color.Magenta;
            tlstiFindNext.Name = "tlstiFindNext";
            tlstiFindNext.Size = new System.Drawing.Size(75, 22);
            tlstiFindNext.Text = "Find next";
            tlstiFindNext.Click += this.TlstiFindNextClick;
            // 
            // AircraftCfgEditor
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(565, 419);
            Controls.Add(cfgEditor);
            Controls.Add(toolStrip1);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            KeyPreview = true;
            Name = "AircraftCfgEditor";
            Text = "Aircraft.cfg Editor";
            FormClosing += AircraftCfgEditorFormClosing;
            KeyDown += AircraftCfgEditorKeyDown;
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private DigitalRune.Windows.TextEditor.GUI.TextEditorControl cfgEditor;
        private ToolStrip toolStrip1;
        private ToolStripButton tlstiSave;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton tlstiUndo;
        private ToolStripButton tlstiRedo;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripTextBox tlstiSearchText;
        private ToolStripButton tlstiFindPrevious;
        private ToolStripButton tlstiFindNext;
    }
}
