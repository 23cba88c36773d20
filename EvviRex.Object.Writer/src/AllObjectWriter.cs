/*
 * Combines every writer built by ObjectWriterFactory behind one export entry point. The info
 * methods merge descriptions, extensions, filter strings and short formats across the writers, in
 * writer order. An export runs either on the caller's thread through WriteObject or on one
 * BackgroundWorker, whose completion raises ExportFinished. WriteObject hands the object to the
 * first writer that supports the format. Before that it drops a Shadow representation the writer
 * cannot take, then picks which representations to write from MultipleRepresentationPreference.
 * The instance registers with EventDistributor when constructed and unregisters only in its
 * finalizer.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace EvviRex.Object.Writer
{
   public class AllObjectWriter : IReaderWriterInfo, IAllObjectWriter, IReceiveExportObject, ITransmitExportFinished, ITransmitEventLogMessages
    {
        #region public event handlers
        /// <summary>
        /// Raised only from bw_RunWorkerCompleted, so a synchronous WriteObject call never raises
        /// it.
        /// </summary>
        public event ExportFinished ExportFinished;
        public event EventLogMessages EventLogMessages;
        #endregion
        #region event raisers
        private void RaiseExportFinished()
        {
            ExportFinished?.Invoke();
        }

        private void RaiseEventLogMessage(string message, EventLogLevel level)
        {
            // Each log event carries a one-element list tagged with this class name and the
            // current local time.
            EventLogMessages?.Invoke(new List<EventLogMessage> { new EventLogMessage(message, nameof(AllObjectWriter), DateTime.Now, level, string.Empty) });
        }

        #endregion
        #region Private member variables
        /// <summary>
        /// Order matters: WriteObject uses the first writer that supports a format, and every Get
        /// method lists entries in this order.
        /// </summary>
        private readonly List<ObjectWriter> _writers;

        private readonly BackgroundWorker _backgroundWorker;
        private readonly IErrorReporter _errorReporter;
        #endregion

        #region EventHandlers
        /// <summary>
        /// Export requests arriving as events always take the background path.
        /// </summary>
        public void OnExportObject(ExporterParametersObject objectExporterParameters)
        {
             Write(objectExporterParameters);
        }

        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread; exceptions thrown inside WriteObject's try block are
            // caught there and never reach RunWorkerCompleted.
            WriteObject(e.Argument as ExporterParametersObject);
        }

        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Also fires when WriteObject returned early, such as on a missing folder permission
            // or when no writer matched, so it does not mean a file was written.
            RaiseExportFinished();
        }

        #endregion

        public AllObjectWriter(ObjectWriterFactory objectWriterFactory, IErrorReporter errorReporter = null)
        {
            _backgroundWorker = new System.ComponentModel.BackgroundWorker();
            _backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(bw_DoWork);
            _backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            _writers = objectWriterFactory.CreateAllWriters();
            _errorReporter = errorReporter;
            EventDistributor.Instance.RegisterComponent(this);
        }
        ~AllObjectWriter()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }
        #region IReaderWriterInfo
        /// <summary>
        /// For each writer, Descriptions and Extensions are read with the same index, so they must
        /// have equal lengths. Example: "AC3D object"/"ac" followed by "X"/"x" gives "AC3D
        /// object|*.ac|X|*.x".
        /// </summary>
        public string GetFilterString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var writer in _writers)
            {
                for (var i = 0; i < writer.Descriptions.Length; i++)
                {
                    if (sb.Length > 0)
                        sb.Append('|');

                    sb.Append($"{writer.Descriptions[i]}|*.{writer.Extensions[i]}");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Produces entries like "AC3D object (ac)", one per description.
        /// </summary>
        public List<string> GetDescriptionExtensionStrings()
        {
            var list = new List<string>();
            foreach (var writer in _writers)
            {
                for (var i = 0; i < writer.Descriptions.Length; i++)
                {
                    list.Add(writer.Descriptions[i] + " (" + writer.Extensions[i] + ")");
                }
            }

            return list;
        }

        public List<string> GetDescriptions()
        {
            var list = new List<string>();
            foreach (var writer in _writers)
            {
                list.AddRange(writer.Descriptions);
            }

            return list;
        }

        public List<string> GetExtensions()
        {
            var list = new List<string>();
            foreach (var writer in _writers)
            {
                list.AddRange(writer.Extensions);
            }

            return list;
        }

        /// <summary>
        /// Each writer adds its whole ShortFormats array; Ac3DWriter adds one default element.
        /// </summary>
        public List<ShortFormat> GetShortFormats()
        {
            var list = new List<ShortFormat>();
            foreach (var writer in _writers)
            {
                list.AddRange(writer.ShortFormats);
            }

            return list;
        }
        #endregion
        #region IObjectWriter

        public void WriteObject(ExporterParametersObject param)
        {
            var folderName = System.IO.Path.GetDirectoryName(param.FileName);
            // param.Object must be an ObjectModel; this cast runs before the try block.
            var objectToWrite = (EvviRex.Object.DataModel.ObjectModel)param.Object;

            // Without write access, an error is logged and nothing is written; no exception is
            // raised.
            if (!FolderCanWrite.HasWriteAccessToFolder(folderName))
            {
                RaiseEventLogMessage("No permission to write in folder " + folderName, EventLogLevel.Error);
                return;
            }
            
            try
            {
                foreach (var writer in _writers)
                {
                                            
                    // Only the first matching writer is used; the return below ends the loop once
                    // it has been handled.
                    if (writer.SupportsFormat(param.Format))
                    {
                        var objectToWriteNoShadow = objectToWrite;
                        // The stripped copy is used for writing, while objectToWrite stays as it
                        // was for the error message.
                        if(!writer.SupportsShadowModel(param.Format) && objectToWrite.HasRepresentation(DataModel.NodeRepresentation.Shadow))
                        {
                            objectToWriteNoShadow = objectToWrite.RemoveRepresentation(DataModel.NodeRepresentation.Shadow);
                        }

                        // With no representation left, such as an object holding only a shadow
                        // that was stripped, a warning is logged and no file is written.
                        if(objectToWriteNoShadow.GetNumberOfRepresentations().Equals(0))
                        {
                            RaiseEventLogMessage("Object is empty, nothing to export", EventLogLevel.Warning);
                        }
                        else if (objectToWriteNoShadow.GetNumberOfRepresentations().Equals(1) || writer.SupportsMultipleRepresentations(param.Format).Equals(MultipleRepresentationSupport.Full))
                        {
                            // write (1) always when there is only one representation or (2)
                            // if there are multiple representations and the format supports that
                            writer.Write(param.FileName, objectToWriteNoShadow, param.Format);
                        }
                        else
                        {
                            // when two representation are available and the exporter doesn't support that

                            // first check if MR support is External & Shadow and then if we want
                            // to have external - if not, check the preferences
                            if(writer.SupportsMultipleRepresentations(param.Format).Equals(MultipleRepresentationSupport.ExternalShadow) &&
                               ((ObjectWriterSettings.Default.MultipleRepresentationPreference == MultipleRepresentationPreference.PreferActive &&
                                  (objectToWriteNoShadow.ActiveRepresentation == DataModel.NodeRepresentation.External ||
                                  objectToWriteNoShadow.ActiveRepresentation == DataModel.NodeRepresentation.Shadow)) ||
                                 ObjectWriterSettings.Default.MultipleRepresentationPreference == MultipleRepresentationPreference.PreferExternalModel
                               )
                              )
                            {
                               // choose external, strip the converted model
                               writer.Write(param.FileName, objectToWriteNoShadow.RemoveRepresentation(EvviRex.Object.DataModel.NodeRepresentation.Internal), param.Format);
                            }
                            else
                            {
                                // Reached when the writer can't take several representations and
                                // the ExternalShadow case did not apply. One representation is
                                // kept according to the preference; a preference value matched by
                                // no branch leaves nothing written.
                                if (ObjectWriterSettings.Default.MultipleRepresentationPreference == MultipleRepresentationPreference.PreferActive)
                                {
                                   writer.Write(param.FileName, objectToWriteNoShadow.GetOnlyRepresentation(objectToWriteNoShadow.ActiveRepresentation), param.Format);
                                }
                                else if (ObjectWriterSettings.Default.MultipleRepresentationPreference == MultipleRepresentationPreference.PreferExternalModel)
                                {
                                    writer.Write(param.FileName, objectToWriteNoShadow.GetOnlyRepresentation(EvviRex.Object.DataModel.NodeRepresentation.External), param.Format);
                                }
                                else if (ObjectWriterSettings.Default.MultipleRepresentationPreference == MultipleRepresentationPreference.PreferInternalModel)
                                {
                                    writer.Write(param.FileName, objectToWriteNoShadow.GetOnlyRepresentation(EvviRex.Object.DataModel.NodeRepresentation.Internal), param.Format);
                                }
                                else if (ObjectWriterSettings.Default.MultipleRepresentationPreference == MultipleRepresentationPreference.SeparateFiles)
                                {
                                    writer.Write(param.FileName, objectToWriteNoShadow.GetOnlyRepresentation(EvviRex.Object.DataModel.NodeRepresentation.External), param.Format);
                                    var extension = System.IO.Path.GetExtension(param.FileName);
                                    // SeparateFiles writes the external model under the given name
                                    // and the internal one beside it: "car.ac" also yields
                                    // "car_internal.ac".
                                    var newFilename = param.FileName.Replace(extension, "_internal" + extension);

                                    writer.Write(newFilename, objectToWriteNoShadow.GetOnlyRepresentation(EvviRex.Object.DataModel.NodeRepresentation.Internal), param.Format);
                                }

                            }
                        }

                        // done
                        return;
                    }
                                   }
            }
            catch (System.Exception e)
            {
                // Without an error reporter the exception is not passed on, and the export ends
                // silently.
                if (_errorReporter != null)
                {
                   var fileProcessException = new FileProcessException(
                      $"An error occured during exporting {param.FileName} from object {objectToWrite.FilePath}",
                      e, objectToWrite.FilePath);
                                    _errorReporter.ReportError(fileProcessException);
                }
            }
      }
      public void Write(ExporterParametersObject param)
        {
            // There is only one worker, so a request arriving while it is busy is rejected with an
            // error log, not queued.
            if (!_backgroundWorker.IsBusy)
            {
                _backgroundWorker.RunWorkerAsync(param);
            }
            else
            {
                RaiseEventLogMessage("Background worker still busy, failed to start reading " + param.FileName, Interfaces.Events.EventLogLevel.Error);
            }
        }

      public void Write(object objectModel, string filename, ShortFormat format, bool asynchronous = true)
      {
         var param = new ExporterParametersObject()
         {
            Object = objectModel,
            FileName = filename,
            Format = format
         };
         // The synchronous path blocks the caller and does not raise ExportFinished.
         if (asynchronous)
         {
            Write(param);
         }
         else
         {
            WriteObject(param);
         }

         }


      #endregion
   }

}
