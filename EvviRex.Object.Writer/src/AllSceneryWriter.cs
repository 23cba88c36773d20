/*
 * Exports a scenery to a file. It picks, from the writers a factory supplies, the first one that
 * supports the requested format, and writes a copy of the scenery cut down to what that writer can
 * hold. Requests come either from the event distributor, which this object registers with on
 * construction, or from direct Write calls. Asynchronous requests run on a single
 * BackgroundWorker, so only one export runs at a time, and ExportFinished announces when it ends.
 * Failures go to an optional error reporter. The Get methods flatten the descriptions, extensions
 * and formats of all writers into lists and a file-dialog filter string.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace EvviRex.Object.Writer
{
    public class AllSceneryWriter : IReaderWriterInfo, IAllSceneryWriter, ITransmitExportFinished, IReceiveExportScenery, ITransmitEventLogMessages
    {
        /// <summary>
        /// Writer order from the factory matters: WriteScenery takes the first writer that supports
        /// a format, and the listing methods report entries in this order.
        /// </summary>
        private readonly List<SceneryWriter> _writers;
        private readonly BackgroundWorker _backgroundWorker;
        private readonly IErrorReporter _errorReporter;

        public event ExportFinished? ExportFinished;

        private void RaiseExportFinished()
        {
            ExportFinished?.Invoke();
        }

        public event EventLogMessages? EventLogMessages;

        private void RaiseEventLogMessage(string message, EventLogLevel level)
        {
            EventLogMessages?.Invoke([new EventLogMessage(message, nameof(AllSceneryWriter), DateTime.Now, level, string.Empty)]);
        }

        /// <summary>
        /// The event distributor calls this for export requests, and it always takes the
        /// asynchronous route.
        /// </summary>
        public void OnExportScenery(ExporterParametersScenery sceneryExporterParameters)
        {
            Write(sceneryExporterParameters);
        }

        private void BackgroundWorkerDoWork(object? sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread; the argument is the parameters object that was passed to
            // RunWorkerAsync.
            WriteScenery(e.Argument as ExporterParametersScenery);
        }

        private void BackgroundWorkerRunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            // BackgroundWorker raises this after every background run, so ExportFinished fires
            // whether or not the file was written.
            RaiseExportFinished();
        }

        public AllSceneryWriter(SceneryWriterFactory sceneryWriterFactory, IErrorReporter? errorReporter = null)
        {
            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.DoWork += BackgroundWorkerDoWork;
            _backgroundWorker.RunWorkerCompleted += BackgroundWorkerRunWorkerCompleted;
            _writers = sceneryWriterFactory.CreateAllWriters();
            _errorReporter = errorReporter!;
            // Registering is what makes the distributor call OnExportScenery; the finalizer undoes
            // it.
            EventDistributor.Instance.RegisterComponent(this);
        }

        ~AllSceneryWriter()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        /// <summary>
        /// With asynchronous set, the call returns at once and ExportFinished follows later. With
        /// it cleared, the export runs on the caller's thread and ExportFinished is not raised.
        /// </summary>
        public void Write(object scenery, string filename, ShortFormat format, bool asynchronous = true)
        {
            ExporterParametersScenery arg = new ExporterParametersScenery {Scenery = scenery, FileName = filename, Format = format };
            if (asynchronous)
            {
                Write(arg);
            }
            else
            {
                WriteScenery(arg);
            }
        }

        private void Write(ExporterParametersScenery param)
        {
            // Only one background export can run at a time. A request that arrives while the
            // worker is busy is not queued; it is dropped with an error log message.
            if (!_backgroundWorker.IsBusy)
            {
                _backgroundWorker.RunWorkerAsync(param);
            }
            else
            {
                RaiseEventLogMessage("Background worker still busy, failed to start reading " + param.FileName, EventLogLevel.Error);
            }
        }

        public void WriteScenery(ExporterParametersScenery param)
        {
            var scenery = (Scenery)param.Scenery!;
            try
            {
                // First throws when no writer supports the format, and that exception lands in the
                // catch below like any write failure.
                var writer = _writers.First(writer => writer.SupportsFormat(param.Format));
                // The writer gets a rebuilt scenery, so representations are removed from clones
                // rather than from the caller's models.
                scenery = CheckRepresentations(writer, param.Format, scenery);
                writer.Write(param.FileName, scenery, param.Format);
            }
            catch (Exception ex)
            {
                // Without a reporter, the exception goes no further than this block.
                if (_errorReporter != null)
                {
                    var processEx = new FileProcessException("An error occured during exporting " + param.FileName + " from object " + scenery.Path, ex, param.FileName);
                    _errorReporter.ReportError(processEx);
                }
            }

        }

        /// <summary>
        /// Builds a new scenery in which object models are clones trimmed to the representations
        /// the writer can take. Other items are added as the same instances. Shadow is removed
        /// first when the format has no shadow support. A model still holding more than one
        /// representation is then reduced by writer support and user preference, and a model with a
        /// single representation is added as it is.
        /// </summary>
        private static Scenery CheckRepresentations(SceneryWriter writer, ShortFormat format, Scenery scenery)
        {
            Scenery testScenery = new Scenery();
            foreach (var item in scenery.Items)
            {
                if (item is ObjectModel objectModel)
                {
                    ObjectModel cloneModel = objectModel.Clone();
                    if (!writer.SupportsShadowModel(format) &&
                        objectModel.HasRepresentation(NodeRepresentation.Shadow))
                    {
                        cloneModel = cloneModel.RemoveRepresentation(NodeRepresentation.Shadow);
                    }

                    // If the preference matches none of the branches below, this item is not added
                    // to the result at all.
                    if (cloneModel.GetNumberOfRepresentations() > 1)
                    {
                        // Example: a clone with Internal, External and Shadow, written by an
                        // ExternalShadow writer under PreferExternalModel, loses Internal and
                        // keeps External plus Shadow. The same happens under PreferActive when
                        // External or Shadow is the active representation.
                        if (writer.SupportsMultipleRepresentations(format) == MultipleRepresentationSupport.ExternalShadow &&
                            (((ObjectWriterSettings.Default.MultipleRepresentationPreference == MultipleRepresentationPreference.PreferActive)
                              && (cloneModel.ActiveRepresentation == NodeRepresentation.External || cloneModel.ActiveRepresentation == NodeRepresentation.Shadow))
                             ||
                             (ObjectWriterSettings.Default.MultipleRepresentationPreference ==
                             MultipleRepresentationPreference.PreferExternalModel)))
                        {
                            testScenery.AddItem(cloneModel.RemoveRepresentation(NodeRepresentation.Internal));
                        }
                        else if (ObjectWriterSettings.Default.MultipleRepresentationPreference == MultipleRepresentationPreference.PreferActive)
                        {
                            // Without that combined support, PreferActive keeps External when it
                            // is active and otherwise keeps Internal.
                            testScenery.AddItem(cloneModel.ActiveRepresentation == NodeRepresentation.External
                                ? cloneModel.RemoveRepresentation(NodeRepresentation.Internal)
                                : cloneModel.RemoveRepresentation(NodeRepresentation.External));
                        }
                        else if (ObjectWriterSettings.Default.MultipleRepresentationPreference == MultipleRepresentationPreference.PreferExternalModel)
                        {
                            testScenery.AddItem(cloneModel.RemoveRepresentation(NodeRepresentation.Internal));
                        }
                        else if (ObjectWriterSettings.Default.MultipleRepresentationPreference == MultipleRepresentationPreference.PreferInternalModel)
                        {
                            testScenery.AddItem(cloneModel.RemoveRepresentation(NodeRepresentation.External));
                        }
                        else if (ObjectWriterSettings.Default.MultipleRepresentationPreference == MultipleRepresentationPreference.SeparateFiles)
                        {
                            // SeparateFiles adds two items, one without Internal and one without
                            // External, and the clone gets a new Guid before the second one is
                            // derived.
                            testScenery.AddItem(cloneModel.RemoveRepresentation(NodeRepresentation.Internal));
                            cloneModel.Guid = Guid.NewGuid();
                            testScenery.AddItem(cloneModel.RemoveRepresentation(NodeRepresentation.External));
                        }
                    }
                    else
                    {
                        testScenery.AddItem(cloneModel);
                    }
                }
                else
                {
                    testScenery.AddItem(item);
                }
            }

            return testScenery;
        }

        /// <summary>
        /// Concatenates the entries of every writer in writer order; an empty writer list gives an
        /// empty list.
        /// </summary>
        public List<string> GetDescriptions()
        {
            List<string> descriptions = new List<string>();
            foreach (var writer in _writers)
            {
                descriptions.AddRange(writer.Descriptions);
            }

            return descriptions;
        }

        public List<string> GetExtensions()
        {
            List<string> extensions = new List<string>();
            foreach (var writer in _writers)
            {
                extensions.AddRange(writer.Extensions);
            }

            return extensions;
        }

        public List<ShortFormat> GetShortFormats()
        {
            List<ShortFormat> extensions = new List<ShortFormat>();
            foreach (var writer in _writers)
            {
                extensions.AddRange(writer.ShortFormats);
            }

            return extensions;
        }

        /// <summary>
        /// Pairs each description with the extension at the same index, so "Model" and "mdl" become
        /// "Model (mdl)". Each writer's Extensions must be at least as long as its Descriptions.
        /// </summary>
        public List<string> GetDescriptionExtensionStrings()
        {
            List<string> descriptionExtensions = [];
            
            foreach (SceneryWriter writer in _writers)
            {
                for (int fileCounter = 0; fileCounter < writer.Descriptions.Length; fileCounter++)
                {
                    descriptionExtensions.Add(writer.Descriptions[fileCounter] + " (" + writer.Extensions[fileCounter] + ")");
                }
            }

            return descriptionExtensions;
        }

        /// <summary>
        /// Builds the description|pattern pairs joined by '|' that file dialog Filter properties
        /// take, so two formats give "A|*.x|B|*.y". The separator goes only between pairs, so no
        /// writers gives an empty string.
        /// </summary>
        public string GetFilterString()
        {
            var filters = new StringBuilder();
            foreach (SceneryWriter writer in _writers)
            {
                for (int fileCounter = 0; fileCounter < writer.Descriptions.Length; fileCounter++)
                {
                    if (filters.Length > 0)
                    {
                        filters.Append('|');
                    }
                    filters.Append($"{writer.Descriptions[fileCounter]}|*.{writer.Extensions[fileCounter]}");
                }
            }

            return filters.ToString();
        }
    }
}
