/*
 * Shows the shared ModelDef definition as XML in a text editor and lets the user search it, edit
 * it and save it. The form registers with EventDistributor when built and unregisters when
 * closing. Each load, object change or toggle of the "Only show used" filter rebuilds the text by
 * saving ModelDef to a temporary file and loading that file into the editor. In edit mode, each
 * document change parses the whole text back into ModelDef, and an XML error puts a red wave under
 * the line it reports.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using Color = System.Drawing.Color;
using System.Windows.Forms;
using System.Collections.Generic;

using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.Document;
using DigitalRune.Windows.TextEditor.Document.Markers;
using DigitalRune.Windows.TextEditor.Document.LineManager;

using EvviRex.Utils;
using EvviRex.Interfaces.Events;
using EvviRex.Utils.FS;
using EvviRex.Object.DataModel;

namespace EvviRex.ModelConverterX.UI
{
    public class ModelDefEditor : FormMemory, IReceiveObjectChanged
    {
        /// <summary>
        /// Holds the object whose used names filter the XML; it is null when no ObjectModel is set,
        /// and the filtered branches then fall back to the full definition.
        /// </summary>
        private ObjectModel _currentObject;
		
		#region Constructor and Destructor
		public ModelDefEditor(ObjectModel obj)
        {
            _currentObject = obj;

            // Paired with UnRegisterComponent in ModelDefViewerFormClosing, so the form stops
            // getting change events once it closes.
            EventDistributor.Instance.RegisterComponent(this);
			InitializeComponent();
		}
        #endregion

        #region private methods

        /// <summary>
        /// Called on load, on each object change and on each filter toggle, so the editor always
        /// shows a fresh render that replaces any unsaved edits.
        /// </summary>
        private void LoadModelDef()
        {
            this.Cursor = Cursors.WaitCursor;
            
            // The random file name with an .xml extension gives each render its own temporary
            // path, which is deleted once the editor has read it.
            String tempFile = Path.ChangeExtension(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), ".xml");

            if (tlstiShowUsedOnly.Checked && _currentObject != null)
            {
                List<string> usedContainer = new List<string>();
                // Animation, mouse rectangle and visibility condition names are appended in turn,
                // and duplicates are kept as they come.
                usedContainer.AddRange(_currentObject.GetAnimationNames());
                usedContainer.AddRange(_currentObject.GetMouseRectangleNames());
                usedContainer.AddRange(_currentObject.GetVisibilityConditionNames());
                
                // get the animation node comments
                ModelDef.Instance.AddCopyNames(usedContainer);
                ModelDef.Instance.Save(tempFile, usedContainer);
            }
            else
            {
                // Null is passed when the filter is off or no object is set, in place of a name
                // list.
                ModelDef.Instance.Save(tempFile, null);
            }
            this.xmlEditor.LoadFile(tempFile);
            File.Delete(tempFile);
            this.Cursor = Cursors.Default;
        }
        #endregion

        #region event handler 
        #region ModelDefViewerFormClosing
        private void ModelDefViewerFormClosing(object sender, FormClosingEventArgs e)
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }
        #endregion

        #region EventDistributor
        #region IReceiveObjectChanged Members
        public void OnObjectChanged(ObjectChangeLevel level, object obj, object sender, string changeDescription)
        {
            // The "as" cast gives null for anything that is not an ObjectModel, which sends
            // LoadModelDef down the unfiltered branch.
            _currentObject = obj as ObjectModel;
            LoadModelDef();
        }
        #endregion
        #endregion

        #region ShowModelDefForm_Load
        private void ShowModelDefForm_Load(object sender, EventArgs e)
        {
            LoadModelDef();
        }
        #endregion

        #region tlstiFindPrevious_Click
        private void TlstiFindPreviousClick(object sender, EventArgs e)
        {
            FindAndGotoText(tlstiSearchText.Text, xmlEditor.ActiveTextAreaControl.Caret.Offset, true);
        }
        #endregion

        #region tlstiFindNext_Click
        private void TlstiFindNextClick(object sender, EventArgs e)
        {
            // The search starts one past the caret so a repeated click moves off the match the
            // caret already sits on; Math.Min keeps the start at most TextLength, e.g. caret 10 in
            // a 10-char text gives 10, not 11.
            FindAndGotoText(tlstiSearchText.Text, Math.Min(xmlEditor.ActiveTextAreaControl.Caret.Offset + 1, xmlEditor.Document.TextLength), false);
        }

        private void FindAndGotoText(string findText, int startIndex, bool backwards)
        {
            int gotoIndex;

            if (backwards)
            {
                gotoIndex = xmlEditor.Document.TextContent.LastIndexOf(findText, startIndex, System.StringComparison.CurrentCultureIgnoreCase);
            }
            else
            {
                gotoIndex = xmlEditor.Document.TextContent.IndexOf(findText, startIndex, System.StringComparison.CurrentCultureIgnoreCase);
            }
            
            // When nothing is found the caret stays where it was.
            if (gotoIndex != -1)
            {
                xmlEditor.ActiveTextAreaControl.Caret.Position = xmlEditor.Document.OffsetToPosition(gotoIndex);
            }
        }
        #endregion

        #region tlstiShowUsedOnly_Click
        private void TlstiShowUsedOnlyClick(object sender, EventArgs e)
        {
            LoadModelDef();
        }
        #endregion

        #region tlstiSearchText_TextChanged
        private void TlstiSearchTextTextChanged(object sender, EventArgs e)
        {
            // search - highlight all 
            xmlEditor.Document.MarkerStrategy.Clear();
            // Starting at -1 with first set makes the first IndexOf begin at offset 0.
            int index = -1;
            bool first = true;
            String strSearchText = tlstiSearchText.Text;
            // An empty search text is skipped, since it would match at every offset.
            if (strSearchText.Length > 0)
            {
                while (first || index != -1)
                {
                    first = false;
                    // Each search restarts one past the last hit, so overlapping hits are all
                    // marked: "aa" in "aaa" gives markers at 0 and 1.
                    index = xmlEditor.Document.TextContent.IndexOf(strSearchText, index + 1, System.StringComparison.CurrentCultureIgnoreCase);
                    if (index != -1)
                    {
                        Marker marker = new Marker(index, strSearchText.Length, MarkerType.SolidBlock, Color.Yellow);
                        xmlEditor.Document.MarkerStrategy.AddMarker(marker);
                    }
                }
            }
            // Redraws the editor so the cleared and new markers show.
            xmlEditor.Refresh();
        }
        #endregion
        #region tlstiEditMode_Click
        private void CmdEditModeClick(object sender, EventArgs e)
        {
            // The editor starts read-only, so the first click makes it editable, and the button's
            // Checked state tracks whether editing is on.
            xmlEditor.IsReadOnly = !xmlEditor.IsReadOnly;
            cmdEditMode.Checked = !xmlEditor.IsReadOnly;

        }
        #endregion



        #region XmlEditor
        #region XmlEditor DocumentChanged
        private void XmlEditorDocumentChanged(object sender, DigitalRune.Windows.TextEditor.Document.DocumentEventArgs e)
        {
            // Text is parsed back only while editing is on; empty text is not parsed.
            if (!xmlEditor.IsReadOnly)
            {
                if (xmlEditor.Document.TextLength > 0)
                {
                    // Clearing the markers here also removes any search highlights.
                    IDocument doc = xmlEditor.Document;

                    // remove the old markers
                    doc.MarkerStrategy.Clear();

                    ModelDef bakModel = ModelDef.Instance;
                    try
                    {
                        // The whole document is reparsed on every change, so an error marker
                        // reflects only the latest text.
                        ModelDef.Instance.FromString(xmlEditor.Document.TextContent.ToString());
                    } 
                    catch (XmlException ex)
                    {
                        // restore the model definition 
                        ModelDef.Instance = bakModel;

                        // Line where the error occured
                        LineSegment currentSegment = doc.LineSegmentCollection[ex.LineNumber - 1];
                        Marker marker = new Marker(currentSegment.Offset, currentSegment.Length, MarkerType.WaveLine, Color.Red);
                        doc.MarkerStrategy.AddMarker(marker);
                    }
                }
            }
        }
        #endregion
        #endregion

        #region cmdSave_Click
        private void CmdSaveClick(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            // The dialog opens at the configured ModelDef path, with its file name filled in.
            dlg.InitialDirectory = Path.GetDirectoryName(FsUtilsSettingsWrapper.ModelDefPath);
            dlg.FileName = Path.GetFileName(FsUtilsSettingsWrapper.ModelDefPath);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Uses the separate "Only save used" box, not the display filter, and unlike
                // LoadModelDef it does not call AddCopyNames on the list.
                if (tlstiSaveOnlyUsed.Checked && _currentObject != null)
                {
                    List<string> usedContainer = new List<string>();
                    usedContainer.AddRange(_currentObject.GetAnimationNames());
                    usedContainer.AddRange(_currentObject.GetMouseRectangleNames());
                    usedContainer.AddRange(_currentObject.GetVisibilityConditionNames());
                    
                    ModelDef.Instance.Save(dlg.FileName, usedContainer);
                }
                else
                {
                    ModelDef.Instance.Save(dlg.FileName, null);
                }
            }
        }
        #endregion
        #endregion

        #region Windows Form Designer generated code
        private TextEditorControl xmlEditor;
        private ToolStrip toolStrip1;
        private ToolStripTextBox tlstiSearchText;
        private ToolStripButton tlstiFindPrevious;
        private ToolStripButton tlstiFindNext;
        private ToolStripCheckBox tlstiShowUsedOnly;
        private ToolStripButton cmdEditMode;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton cmdSave;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripCheckBox tlstiSaveOnlyUsed;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the starting state: the editor is read-only, "Only show used" is checked and "Only
        /// save used" is unchecked and has no click handler, as it is read only when saving.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModelDefEditor));
            this.xmlEditor = new TextEditorControl();
            this.toolStrip1 = new ToolStrip();
            this.tlstiSearchText = new ToolStripTextBox();
            this.tlstiFindPrevious = new ToolStripButton();
            this.tlstiFindNext = new ToolStripButton();
            this.tlstiShowUsedOnly = new ToolStripCheckBox();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.cmdEditMode = new ToolStripButton();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.cmdSave = new ToolStripButton();
            this.tlstiSaveOnlyUsed = new ToolStripCheckBox();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // xmlEditor
            // 
            this.xmlEditor.Dock = DockStyle.Fill;
            this.xmlEditor.IsReadOnly = true;
            this.xmlEditor.Location = new Point(0, 25);
            this.xmlEditor.Name = "xmlEditor";
            this.xmlEditor.Size = new Size(815, 471);
            this.xmlEditor.TabIndex = 0;
            this.xmlEditor.DocumentChanged += new EventHandler<DocumentEventArgs>(this.XmlEditorDocumentChanged);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
            this.tlstiSearchText,
            this.tlstiFindPrevious,
            this.tlstiFindNext,
            this.tlstiShowUsedOnly,
            this.toolStripSeparator1,
            this.cmdEditMode,
            this.toolStripSeparator2,
            this.cmdSave,
            this.tlstiSaveOnlyUsed});
            this.toolStrip1.Location = new Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new Size(815, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tlstiSearchText
            // 
            this.tlstiSearchText.Name = "tlstiSearchText";
            this.tlstiSearchText.Size = new Size(150, 25);
            this.tlstiSearchText.TextChanged += new EventHandler(this.TlstiSearchTextTextChanged);
            // 
            // tlstiFindPrevious
            // 
            this.tlstiFindPrevious.Image = Properties.Resources.go_previous;
            this.tlstiFindPrevious.ImageTransparentColor = Color.Magenta;
            this.tlstiFindPrevious.Name = "tlstiFindPrevious";
            this.tlstiFindPrevious.Size = new Size(98, 22);
            this.tlstiFindPrevious.Text = "Find previous";
            this.tlstiFindPrevious.Click += new EventHandler(this.TlstiFindPreviousClick);
            // 
            // tlstiFindNext
            // 
            this.tlstiFindNext.Image = Properties.Resources.go_next;
            this.tlstiFindNext.ImageTransparentColor = Color.Magenta;
            this.tlstiFindNext.Name = "tlstiFindNext";
            this.tlstiFindNext.Size = new Size(75, 22);
            this.tlstiFindNext.Text = "Find next";
            this.tlstiFindNext.Click += new EventHandler(this.TlstiFindNextClick);
            // 
            // tlstiShowUsedOnly
            // 
            this.tlstiShowUsedOnly.Checked = true;
            this.tlstiShowUsedOnly.Name = "tlstiShowUsedOnly";
            this.tlstiShowUsedOnly.Size = new Size(110, 22);
            this.tlstiShowUsedOnly.Text = "Only show used";
            this.tlstiShowUsedOnly.Click += new EventHandler(this.TlstiShowUsedOnlyClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(6, 25);
            // 
            // cmdEditMode
            // 
            this.cmdEditMode.Image = (Image)resources.GetObject("cmdEditMode.Image");
            this.cmdEditMode.ImageTransparentColor = Color.Magenta;
            this.cmdEditMode.Name = "cmdEditMode";
            this.cmdEditMode.Size = new Size(81, 22);
            this.cmdEditMode.Text = "Edit mode";
            this.cmdEditMode.Click += new EventHandler(this.CmdEditModeClick);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new Size(6, 25);
            // 
            // cmdSave
            // 
            this.cmdSave.Image = (Image)resources.GetObject("cmdSave.Image");
            this.cmdSave.ImageTransparentColor = Color.Magenta;
            this.cmdSave.Name = "cmdSave";
            this.cmdSave.Size = new Size(128, 22);
            this.cmdSave.Text = "Save ModelDef.xml";
            this.cmdSave.Click += new EventHandler(this.CmdSaveClick);
            // 
            // tlstiSaveOnlyUsed
            // 
            this.tlstiSaveOnlyUsed.Checked = false;
            this.tlstiSaveOnlyUsed.Name = "tlstiSaveOnlyUsed";
            this.tlstiSaveOnlyUsed.Size = new Size(105, 22);
            this.tlstiSaveOnlyUsed.Text = "Only save used";
            // 
            // ModelDefEditor
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(815, 496);
            this.Controls.Add(this.xmlEditor);
            this.Controls.Add(this.toolStrip1);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "ModelDefEditor";
            this.Text = "ModelDef Editor";
            this.FormClosing += new FormClosingEventHandler(this.ModelDefViewerFormClosing);
            this.Load += new EventHandler(this.ShowModelDefForm_Load);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
