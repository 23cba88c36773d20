/*
 * Runs a batch conversion as a chain of event round-trips rather than a local loop. Process opens
 * an optional log and asks for the first queued file to be imported. The loaded scenery comes back
 * through OnSceneryChanged, where the configured operators run on its object models and an export
 * request is raised. Each OnExportFinished either moves to the next object model or imports the
 * next file. _currentScenery and _objectIndex carry the position between these callbacks, and the
 * file queue is used up as the run goes; once it is empty the object is cleared and the log
 * closed.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace EvviRex.Object.Processor
{
    public class BatchConverter : ITransmitImportObjects, ITransmitExportObject, ITransmitExportScenery,
        ITransmitObjectChanged, IReceiveExportFinished, IReceiveSceneryChanged, IReceiveEventLogMessages
    {
        /// <summary>
        /// Open only from a Process call with SaveLog set until the file queue runs empty; while it
        /// is null, incoming log messages are dropped.
        /// </summary>
        private StreamWriter? _logStream;
        private readonly ITextureCache _textureCache;
        /// <summary>
        /// Index of the object model being exported in Objects mode; reset to 0 on every scenery
        /// change, so other modes always read entry 0.
        /// </summary>
        private int _objectIndex;
        private Scenery? _currentScenery;

        /// <summary>
        /// Queue of pending input files; ImportObjectModel removes entries from the front, so after
        /// a complete run the list is empty.
        /// </summary>
        public BindingList<string> Files { get; }
        public BindingList<IBatchOperator> Operators { get; }
        public string OutputFolder { get; set; }
        public BatchOutputMode OutputMode { get; set; }
        public ShortFormat Format { get; set; }
        /// <summary>
        /// Passed to Path.ChangeExtension when target file names are built.
        /// </summary>
        public string ExporterExtension { get; set; }
        public bool SaveLog { get; set; }

        public event ImportObjects? ImportObjects;
        public event ExportObject? ExportObject;
        public event ExportScenery? ExportScenery;
        public event ObjectChanged? ObjectChanged;

        private void RaiseImportObject(string filename)
        {
            ImportObjects?.Invoke([filename]);
        }

        private void RaiseExportObject(ExporterParametersObject param)
        {
            ExportObject?.Invoke(param);
        }

        private void RaiseExportScenery(ExporterParametersScenery param)
        {
            ExportScenery?.Invoke(param);
        }

        private void RaiseObjectChanged(ObjectChangeLevel level, ObjectModel? obj, string changeDescription)
        {
            ObjectChanged?.Invoke(level, obj, this, changeDescription);
        }

        public void OnEventLogMessages(List<EventLogMessage> logMessages)
        {
            if (_logStream == null)
            {
                return;
            }
            foreach (var m in logMessages)
            {
                // Error entries use one tab after the level, while all other levels use two.
                _logStream.WriteLine(m.Level == EventLogLevel.Error ? "{0} | {1}\t| {2}\t| {3}" : "{0} | {1}\t\t| {2}\t| {3}", m.Time.ToLongTimeString(), m.Level, m.Sender, m.Message);
            }
        }

        /// <summary>
        /// Only a NewScenery change with a non-null scenery holding at least one object model
        /// starts processing; any other change, a null or non-Scenery argument, or an empty scenery
        /// goes straight on to the next file.
        /// </summary>
        public void OnSceneryChanged(SceneryChangeLevel level, object? scenery)
        {
            _currentScenery = scenery as Scenery;
            _objectIndex = 0;
            if (_currentScenery != null && level == SceneryChangeLevel.NewScenery && _currentScenery.ObjectModelList.Count > 0)
            {
                switch (OutputMode)
                {
                    // With no output, every object is processed and OnExportFinished is called
                    // directly; since the mode is not Objects, that imports the next file.
                    case BatchOutputMode.None:
                        foreach (var objectModel in _currentScenery.ObjectModelList)
                        {
                            PerformBatchOperators(objectModel);
                        }
                        OnExportFinished();
                        break;
                    case BatchOutputMode.Objects:
                        // Exports only the object at index 0; the others follow one per
                        // OnExportFinished callback.
                        ExportObjectModel();
                        break;
                    case BatchOutputMode.Scenery:
                        ExportSceneryModel();
                        break;
                }
            }
            else
            {
                ImportObjectModel();
            }
        }

        /// <summary>
        /// Example in Objects mode with 3 object models: index 0 is exported from OnSceneryChanged,
        /// calls one and two export indexes 1 and 2, and on the third call the index reaches 3, so
        /// the next file is imported.
        /// </summary>
        public void OnExportFinished()
        {
            if (OutputMode == BatchOutputMode.Objects)
            {
                _objectIndex++;
                if (_objectIndex < _currentScenery!.ObjectModelList.Count)
                {
                    ExportObjectModel();
                }
                else
                {
                    ImportObjectModel();
                }
            }
            else
            {
                ImportObjectModel();
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public BatchConverter(ITextureCache textureCache)
        {
            Files = [];
            Operators = [];
            OutputFolder = string.Empty;
            _textureCache = textureCache;
            // Registers with the shared EventDistributor instance; the finalizer unregisters it.
            EventDistributor.Instance.RegisterComponent(this);
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~BatchConverter()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        public void AddFile(string file)
        {
            Files.Add(file);
        }

        public void AddFiles(string[] files)
        {
            foreach (var file in files)
            {
                Files.Add(file);
            }
        }

        public void RemoveFile(int index)
        {
            Files.RemoveAt(index);
        }

        public void ClearFiles()
        {
            Files.Clear();
        }

        public void AddOperator(BatchOperator batchOperator)
        {
            Operators.Add(batchOperator);
        }

        public void RemoveOperator(int index)
        {
            Operators.RemoveAt(index);
        }

        public void ClearOperators()
        {
            Operators.Clear();
        }

        public bool ContainsOperator(System.Type operatorType)
        {
            foreach (var op in Operators)
            {
                // Compares exact runtime types, so an instance of a subclass of operatorType does
                // not count as a match.
                if (op.GetType() == operatorType)
                {
                    return true;
                }
            }
            return false;
        }

        public void Process()
        {
            if (SaveLog)
            {
                // The log is named batch_convert.log inside OutputFolder, and this StreamWriter
                // constructor overwrites an existing file.
                _logStream = new StreamWriter(Path.Combine(OutputFolder, "batch_convert.log"));
            }
            ImportObjectModel();
        }

        private void ImportObjectModel()
        {
            if (Files.Count > 0)
            {
                var file = Files[0];
                // The file leaves the queue before the import is requested, so a handler that
                // calls back synchronously moves on to the next file.
                Files.RemoveAt(0);
                RaiseImportObject(file);
            }
            else
            {
                // End of the batch: the empty queue clears the shared object and closes the log
                // that Process opened.
                RaiseObjectChanged(ObjectChangeLevel.Clear, null, "Cleared object");
                if (SaveLog)
                {
                    _logStream!.Close();
                    _logStream = null;
                }
            }
        }

        private void ExportObjectModel()
        {
            var objectModel = _currentScenery!.ObjectModelList[_objectIndex];
            // Operators run on just this object right before its export, not on the whole scenery
            // in advance.
            PerformBatchOperators(objectModel);
            var param = new ExporterParametersObject
            {
                FileName = Path.Combine(OutputFolder, GetActiveTargetFilename()),
                Format = Format,
                Object = objectModel
            };
            RaiseExportObject(param);
        }

        private void ExportSceneryModel()
        {
            foreach (var objectModel in _currentScenery!.ObjectModelList)
            {
                PerformBatchOperators(objectModel);
            }
            var param = new ExporterParametersScenery
            {
                FileName = Path.Combine(OutputFolder, GetActiveTargetFilename()),
                Format = Format,
                Scenery = _currentScenery
            };
            RaiseExportScenery(param);
        }

        private string GetActiveTargetFilename()
        {
            // With several objects in Objects mode, each output is named after the object's
            // cleaned name; otherwise the name comes from the object's source file. Example: a
            // FilePath of C:\in\house.obj with ExporterExtension ".x" gives "house.x". In Scenery
            // mode the index is 0, so the first object's file names the scenery.
            if (OutputMode == BatchOutputMode.Objects && _currentScenery!.ObjectModelList.Count > 1)
            {
                return Path.ChangeExtension(_currentScenery.ObjectModelList[_objectIndex].GetCleanedObjectName(), ExporterExtension);
            }
            return Path.ChangeExtension(Path.GetFileNameWithoutExtension(_currentScenery!.ObjectModelList[_objectIndex].FilePath), ExporterExtension);
        }

        private void PerformBatchOperators(ObjectModel objectModel)
        {
            // The texture cache is cleared, with argument false, before each object's operators
            // run.
            _textureCache.Clear(false);
            foreach (var operatorBase in Operators)
            {
                operatorBase.Perform(objectModel, _currentScenery!);
            }
        }
    }
}
