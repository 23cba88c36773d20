/*
 * Keeps an undo and redo history as snapshots of an object model and texture cache, built from
 * object-change events and replayed by raising events of its own. A new-object or clear event
 * empties both lists and takes a fresh snapshot as the current state. Other recorded changes push
 * the previous current snapshot onto the undo list, empty the redo list and clone the new state as
 * current. Undo and Redo move the current snapshot between the two lists and raise an event with
 * this instance as sender, so its own handler ignores the echo. The constructor registers with the
 * event distributor and the finalizer unregisters.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using System.Collections.Generic;
using System.Diagnostics;

namespace EvviRex.ModelConverterX.UI
{
    public class UndoRedo : IReceiveObjectChanged, ITransmitObjectChanged
    {
        private readonly List<UndoRedoState> _undoStack;
        private readonly List<UndoRedoState> _redoStack;
        private UndoRedoState _currentState;
        private readonly ITextureCache _textureCache;

        #region events

        public event ObjectChanged ObjectChanged;

        public void OnObjectChanged(ObjectChangeLevel level, object obj, object sender, string changeDescription)
        {
            if (!ModelConverterXUISettings.Default.EnableUndo)
            {
                // Just clear the stack and don't bother
                _undoStack.Clear();
                _redoStack.Clear();
            }
            else 
            {
                // Events it raised itself are skipped, so a restore never records a new
                // checkpoint.
                if (sender == this || level == ObjectChangeLevel.MinorChangeNoUndo)
                    return;

                ObjectModel objectModel = (ObjectModel)obj;
                if (level == ObjectChangeLevel.NewObject || level == ObjectChangeLevel.Clear)
                {
                    _undoStack.Clear();
                    _redoStack.Clear();
                    // A null object gives a state with no model or cache, which is why Undo and
                    // Redo clone the model with a null check.
                    _currentState = obj != null ? new UndoRedoState(objectModel.Clone(), _textureCache.Clone(), changeDescription) : new UndoRedoState(null, null, changeDescription);
                }
                else if (level != ObjectChangeLevel.MaterialHighlightChange) // Completely ignore material changes
                {
                    // Always add a checkpoint when we make a change
                    // Drop the oldest undo state when memory use is too high
                    Process proc = Process.GetCurrentProcess();
                    // Converts the working set from bytes to megabytes, e.g. 524288000 bytes gives
                    // 500.
                    long virtMem = proc.WorkingSet64 / 1024 / 1024; // 1MB = 1024kB = 1048576b
                    if (virtMem > ModelConverterXUISettings.Default.MaximumUndoMemory && _undoStack.Count > 0)
                    {
                        // Only the oldest entry is dropped, and one is added just below, so the
                        // list stops growing while memory stays over the limit.
                        _undoStack.RemoveAt(0);
                    }

                    // The state before this change becomes the checkpoint, and any new change
                    // discards the redo history.
                    _undoStack.Add(_currentState);
                    _redoStack.Clear();
                    _currentState = new UndoRedoState(objectModel.Clone(), _textureCache.Clone(), changeDescription);
                }
            }
        }

        private void RaiseObjectChanged(ObjectChangeLevel level, ObjectModel obj, string changeDescription)
        {
            ObjectChanged?.Invoke(level, obj, this, changeDescription);
        }

        #endregion

        public UndoRedo(ITextureCache textureCache)
        {
            _undoStack = new List<UndoRedoState>();
            _redoStack = new List<UndoRedoState>();
            _textureCache = textureCache;

            EventDistributor.Instance.RegisterComponent(this);
        }

        // Dtor
        ~UndoRedo()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        public bool CanUndo() => _undoStack.Count > 0;

        /// <summary>
        /// Shows the current state's description, because undoing reverts the change that produced
        /// that state.
        /// </summary>
        public string NextUndoText() => CanUndo() ? _currentState.Description : string.Empty;

        /// <summary>
        /// Callers must check CanUndo first, since with an empty undo list the index lookup throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void Undo()
        {
            string desc = _currentState.Description;
            _redoStack.Add(_currentState);
            _currentState = _undoStack[_undoStack.Count - 1];
            _undoStack.Remove(_currentState);
            // Receivers get a clone of the snapshot's model rather than the stored instance.
            RaiseObjectChanged(ObjectChangeLevel.UndoRedoObjectRestore, _currentState.ObjectModel?.Clone(), "Undo " + desc);
        }

        public bool CanRedo() => _redoStack.Count > 0;

        public string NextRedoText() => CanRedo() ? _redoStack[_redoStack.Count - 1].Description : string.Empty;

        /// <summary>
        /// Callers must check CanRedo first, for the same reason as Undo.
        /// </summary>
        public void Redo()
        {
            _undoStack.Add(_currentState);
            _currentState = _redoStack[_redoStack.Count - 1];
            _redoStack.Remove(_currentState);
            RaiseObjectChanged(ObjectChangeLevel.UndoRedoObjectRestore, _currentState.ObjectModel?.Clone(), "Redo " + _currentState.Description);
        }
    }

    /// <summary>
    /// Read-only snapshot that pairs a model and a texture cache with the description of the change
    /// that produced them.
    /// </summary>
    public class UndoRedoState
    {
        public UndoRedoState(ObjectModel obj, ITextureCache textureCache, string description)
        {
            ObjectModel = obj;
            TextureCache = textureCache;
            Description = description;
        }

        public string Description { get; }
        public ObjectModel ObjectModel { get; }
        public ITextureCache TextureCache { get; }
    }
}
