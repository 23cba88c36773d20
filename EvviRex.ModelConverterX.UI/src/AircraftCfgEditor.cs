/*
 * Shows the active scenery's aircraft cfg file in a text editor and keeps the rest of the program
 * in step with it. While this form is open, each edit is re-parsed into cfg points on the scenery
 * and announced as an object change. Moving the caret selects the cfg point named on the current
 * line. A scenery change reloads the file, or clears and disables the editor when there is no
 * path. The form registers with EventDistributor on construction and unregisters when closing.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.Object.Reader;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.Document;

namespace EvviRex.ModelConverterX.UI
{
    public partial class AircraftCfgEditor
        : FormMemory, IReceiveSceneryChanged, ITransmitObjectChanged, ITransmitSelectedNodesChanged
    {
        Scenery activeScenery = null;
        readonly EvviRex.Object.Reader.Mdl_Bgl.CfgReader cfgReader;

        public AircraftCfgEditor(Scenery scen, ObjectReaderFactory objectReaderFactory)
        {
            InitializeComponent();

            EventDistributor.Instance.RegisterComponent(this);
            // The ?. and the as cast mean cfgReader is null when no factory is given or the
            // created reader is not a CfgReader.
            cfgReader = objectReaderFactory?.CreateReader(ObjectReaderType.Cfg) as EvviRex.Object.Reader.Mdl_Bgl.CfgReader;

            activeScenery = scen;
            UpdateCFGAndEnabled();

            this.cfgEditor.ActiveTextAreaControl.Caret.PositionChanged += OnCaretPositionChanged;
        }

        /// <see cref="ITransmitObjectChanged"/>
        public event ObjectChanged ObjectChanged;

        void RaiseObjectChanged()
        {
            // The change is reported at CfgPointChanged level against the scenery's active object
            // model.
            if (ObjectChanged != null)
                ObjectChanged(ObjectChangeLevel.CfgPointChanged, activeScenery.ActiveObjectModel,
                    this, "Updated CFG points");
        }

        /// <see cref="ITransmitSelectedNodesChanged"/>
        public event SelectedNodesChanged SelectedNodesChanged;

        private void RaiseSelectedNodesChanges(SceneGraphNode node)
        {
            List<object> nodesList = new();
            // A null node yields an empty list, which listeners receive as a cleared selection.
            if (null != node)
                nodesList.Add(node);
            SelectedNodesChanged?.Invoke(nodesList, true, this);
        }

        public void OnSceneryChanged(SceneryChangeLevel level, object scenery)
        {
            activeScenery = scenery as Scenery;
            // The handler is detached during the reload so that replacing the text does not
            // re-parse cfg points or raise ObjectChanged for a load that is not a user edit.
            this.cfgEditor.DocumentChanged -= CfgEditorDocumentChanged;
            UpdateCFGAndEnabled();
            this.cfgEditor.DocumentChanged += CfgEditorDocumentChanged;
        }

        private void AircraftCfgEditorFormClosing(object sender, FormClosingEventArgs e)
        {
            // Clears the selection this editor may have set before the form leaves the event
            // distributor.
            RaiseSelectedNodesChanges(null);
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        private void UpdateCFGAndEnabled()
        {
            // A non-null scenery with an empty AircraftCfgPath disables the editor and toolbar
            // just as a missing scenery does.
            if (activeScenery != null && string.Empty != activeScenery.AircraftCfgPath)
            {
                this.cfgEditor.Enabled = true;
                this.cfgEditor.LoadFile(activeScenery.AircraftCfgPath);

                this.tlstiSave.Enabled = true;
                this.tlstiUndo.Enabled = true;
                this.tlstiRedo.Enabled = true;
                this.tlstiSearchText.Enabled = true;
                this.tlstiFindNext.Enabled = true;
                this.tlstiFindPrevious.Enabled = true;
            }
            else
            {
                this.cfgEditor.Document.TextContent = string.Empty;
                this.cfgEditor.Enabled = false;

                this.tlstiSave.Enabled = false;
                this.tlstiUndo.Enabled = false;
                this.tlstiRedo.Enabled = false;
                this.tlstiSearchText.Enabled = false;
                this.tlstiFindNext.Enabled = false;
                this.tlstiFindPrevious.Enabled = false;
            }
        }

        private void CfgEditorDocumentChanged(object sender, DocumentEventArgs e)
        {
            // Edits are only parsed back when the scenery holds at least one object model.
            if (null != activeScenery && activeScenery.ObjectModelList.Count > 0)
            {
                cfgReader.UpdateCfgPoints(cfgEditor.Document.TextContent, activeScenery);
                RaiseObjectChanged();
            }
        }

        private void TlstiUndoClick(object sender, EventArgs e)
        {
            this.cfgEditor.Undo();
        }

        private void TlstiRedoClick(object sender, EventArgs e)
        {
            this.cfgEditor.Redo();
        }

        private void FindAndGotoText(string findText, int startIndex, bool backwards)
        {
            // A start past the end of the text means there is nothing to search. A start equal to
            // the length is still passed on.
            if (startIndex > cfgEditor.Document.TextContent.Length)
                return;
            int foundPosition;
            if (backwards)
                foundPosition = cfgEditor.Document.TextContent.LastIndexOf(findText, startIndex, StringComparison.CurrentCultureIgnoreCase);
            else
                foundPosition = cfgEditor.Document.TextContent.IndexOf(findText, startIndex, StringComparison.CurrentCultureIgnoreCase);
            if (-1 != foundPosition)
            {
                cfgEditor.ActiveTextAreaControl.Caret.Position = cfgEditor.Document.OffsetToPosition(foundPosition);
            }
        }

        /// <summary>
        /// Typing restarts the search at offset 0, so the caret jumps to the first match in the
        /// document. Empty text matches at offset 0 itself.
        /// </summary>
        private void TlstiSearchTextTextChanged(object sender, EventArgs e)
        {
            FindAndGotoText(tlstiSearchText.Text, 0, false);
        }

        private void TlstiSaveClick(object sender, EventArgs e)
        {
            // The Enabled check matters because Ctrl+S calls this handler directly, even when the
            // button is disabled.
            if (null == activeScenery || !this.tlstiSave.Enabled)
                return;
            this.cfgEditor.SaveFile(activeScenery.AircraftCfgPath);
        }

        private void TlstiFindNextClick(object sender, EventArgs e)
        {
            // Starting one past the caret skips a match that begins at the caret. Example: caret
            // at 10 on a match, so the search starts at 11 and finds the next one.
            FindAndGotoText(tlstiSearchText.Text, cfgEditor.ActiveTextAreaControl.Caret.Offset + 1, false);
        }

        private void TlstiFindPreviousClick(object sender, EventArgs e)
        {
            FindAndGotoText(tlstiSearchText.Text, cfgEditor.ActiveTextAreaControl.Caret.Offset, true);
        }

        /// <summary>
        /// KeyPreview is set on the form, so these shortcuts reach the form before the editor
        /// handles the key.
        /// </summary>
        private void AircraftCfgEditorKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control)
            {
                if (e.KeyCode == Keys.S)
                {
                    TlstiSaveClick(this, null);
                }
                else if (e.KeyCode == Keys.N)
                {
                    TlstiFindNextClick(this, null);
                }
                else if (e.KeyCode == Keys.P)
                {
                    TlstiFindPreviousClick(this, null);
                }
                else if (e.KeyCode == Keys.F)
                {
                    // If the box held text, clearing it fires TlstiSearchTextTextChanged, which
                    // matches the empty text at offset 0 and moves the caret to the document
                    // start.
                    tlstiSearchText.Text = string.Empty;
                    tlstiSearchText.Focus();
                }
            }
        }

        void OnCaretPositionChanged(object sender, EventArgs eventArgs)
        {
            Caret caret = (Caret)sender;
            // The caret's line is parsed as a cfg entry, and its name is compared with every cfg
            // point of the active object model. The first point whose name is equal is selected;
            // if none is found, the selection is cleared.
            DigitalRune.Windows.TextEditor.Document.LineManager.LineSegment lineSinglet = cfgEditor.Document.GetLineSegment(caret.Line);
            string currentLine = cfgEditor.Document.GetText(lineSinglet.Offset, lineSinglet.Length);
            CfgLine parsedLine = new CfgLine(currentLine);
            if (null != activeScenery && null != activeScenery.ActiveObjectModel)
            {
                foreach (CfgPoint point in activeScenery.ActiveObjectModel.CfgPointList)
                {
                    if (point.Name == parsedLine.Name)
                    {
                        RaiseSelectedNodesChanges(point);
                        return;
                    }
                }
            }
            RaiseSelectedNodesChanges(null);
        }
    }
}
