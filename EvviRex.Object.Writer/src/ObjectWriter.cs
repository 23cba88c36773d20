/*
 * Base for format writers. Write checks that no target file is locked and that settings suit the
 * format. It then clones the model, optionally strips visibility conditions and mouse rectangles,
 * asks event subscribers to convert textures, and passes the clone to the subclass's WriteFormat.
 * Subclasses supply parallel arrays of extensions, descriptions, formats and
 * multiple-representation support through the constructor. They may override the settings check
 * and the list of files tested for locks. Log and progress messages go out through events, and
 * each instance registers with the shared event distributor while it lives.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Writer
{
    public abstract class ObjectWriter : ITransmitEventLogMessages, ITransmitProgressMessage, ITransmitConvertTextures
    {
        // Write
        protected abstract void WriteFormat(string filename, DataModel.ObjectModel objectModel, ShortFormat format);

        //Properties
        public string[] Extensions { get; }
        public string[] Descriptions { get; }
        public ShortFormat[] ShortFormats { get; }

        /// <summary>
        /// Read by index in parallel with ShortFormats, so it must list at least as many entries in
        /// the same order.
        /// </summary>
        private MultipleRepresentationSupport[] HasMultipleRepresentationSupport { get; }
        /// <summary>
        /// Linear search for the format's index. With duplicates the first match wins, and a format
        /// not listed gives None.
        /// </summary>
        public MultipleRepresentationSupport SupportsMultipleRepresentations(ShortFormat format)
        {
            for (int c = 0; c < ShortFormats.Length; c++)
            {
                if (ShortFormats[c] == format)
                {
                    return HasMultipleRepresentationSupport[c];
                }
            }

            return MultipleRepresentationSupport.None;
        }
        public bool SupportsShadowModel(ShortFormat format)
        {
            for (int c = 0; c < ShortFormats.Length; c++)
            {
                if (ShortFormats[c] == format)
                {
                    // Follows the same entry as SupportsMultipleRepresentations: any value other
                    // than None counts as shadow model support.
                    return HasMultipleRepresentationSupport[c] != MultipleRepresentationSupport.None;
                }
            }

            return false;
        }

        protected ObjectWriter(string[] extensions, string[] descriptions, ShortFormat[] shortFormats, MultipleRepresentationSupport[] hasMultipleRepresentationSupport)
        {
            //Properties
            Extensions = extensions;
            Descriptions = descriptions;
            ShortFormats = shortFormats;
            HasMultipleRepresentationSupport = hasMultipleRepresentationSupport;

            // Runs in the base constructor, so the writer is registered before any subclass
            // constructor body executes.
            EventDistributor.Instance.RegisterComponent(this);
        }
        /// <summary>
        /// Unregistering is tied to garbage collection, so it happens at an unspecified time after
        /// the writer is last used.
        /// </summary>
        ~ObjectWriter()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        // Events
        public event EventLogMessages? EventLogMessages;
        public event ProgressMessage? ProgressMessage;
        public event ConvertTextures? ConvertTextures;

        
        /// <summary>
        /// With visual feedback, shows an error dialog instead of logging. If an action is given,
        /// the dialog asks Yes/No and Yes opens the action. Without visual feedback the message
        /// becomes an Error log event carrying the action.
        /// </summary>
        protected void RaiseFeedback(bool visualFeedback, string message, string action = "")
        {
            if (visualFeedback)
            {
                if (action != string.Empty)
                {
                    if (System.Windows.Forms.MessageBox.Show(message, System.Windows.Forms.Application.ProductName, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Error) == System.Windows.Forms.DialogResult.Yes)
                    {
                        Utils.OpenFileLink.Open(action);
                    }
                }
                else
                {
                    _ = System.Windows.Forms.MessageBox.Show(message, System.Windows.Forms.Application.ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }

                return;
            }

            RaiseLogEvent(message, EventLogLevel.Error, action: action);
        }
        protected void RaiseLogEvent(string message, EventLogLevel level, string sender = "", string action = "")
        {
            if (string.IsNullOrEmpty(sender))
            {
                // A null or empty sender falls back to the concrete class name, so a subclass
                // FooWriter logs as "FooWriter".
                sender = GetType().Name;
            }

            // Wraps the single message in a one-element list stamped with local time. With no
            // subscribers the message is dropped.
            EventLogMessages?.Invoke([new EventLogMessage(message, sender, DateTime.Now, level, action)]);
        }
        protected void RaiseLogEvent(List<EventLogMessage> log)
        {
            EventLogMessages?.Invoke(log);
        }

        protected void RaiseProgressEvent(double progress)
        {
            string senderName = GetType().Name;

            // Drops the last six characters of the class name, so "GltfWriter" reports "Writing
            // Gltf". A name shorter than six characters makes the range throw.
            ProgressMessage?.Invoke(progress, "Writing " + senderName[..^6]); //Cut off "Writer"
        }
        

        public bool SupportsFormat(ShortFormat format)
        {
            return ShortFormats.Contains(format);
        }
        public void Write(string filename, DataModel.ObjectModel objectModel, ShortFormat format)
        {
            // Do not directly write the file if it's locked
            var files = GetAllFiles(filename, format);
            foreach (var file in files)
            {
                if (Utils.FileLocked.IsFileLocked(file, FileAccess.ReadWrite))
                {
                    RaiseLogEvent(Utils.FileLocked.ErrorMessage(file), EventLogLevel.Error);
                    return;
                }
            }

            // Called with visual feedback off. A false result returns without logging anything
            // here.
            if (!CheckSettingsCorrectForUsage(false, format))
            {
                return;
            }

            RaiseLogEvent("Starting writing of file " + filename, EventLogLevel.Information);
            RaiseProgressEvent(0.0);

            // Cleanup, texture conversion and WriteFormat all work on this clone rather than on
            // objectModel.
            var modelToWrite = objectModel.Clone();

            // Cleanup
            if (ObjectWriterSettings.Default.RemoveAllVisibilityConditions)
            {
                modelToWrite.RemoveAllVisibilityConditions();
            }
            if (ObjectWriterSettings.Default.RemoveAllMouseRectangles)
            {
                modelToWrite.RemoveAllMouseRectangles();
            }

            // Convert Textures (if required)
            if (ObjectWriterSettings.Default.WriteTextures)
            {
                var outputFolder = GetTextureFolder(filename);

                // The MSFS texture XML flag is set only for the two MSFS glTF formats, and only
                // when that setting is on.
                var args = new ConvertTexturesParameters()
                {
                    ObjectModel = modelToWrite,
                    TextureFormat = ObjectWriterSettings.Default.WriteTextureFormat,
                    OutputPath = outputFolder,
                    OverwriteExistingTextures = ObjectWriterSettings.Default.WriteTextureOverwriteExisting,
                    RequireTextureSize = ObjectWriterSettings.Default.WriteTextureRequiredSize,
                    WriteMsfsTextureXml = (format == ShortFormat.MSFS_2020_GLTF || format == ShortFormat.MSFS_2024_GLTF) && ObjectWriterSettings.Default.WriteTextureMsfsXml,
                    TextureOrigin = ObjectWriterSettings.Default.WriteTextureOrigin,
                };

                // Conversion is done by whatever handler subscribes. With none attached, no
                // textures are converted and writing still goes on.
                ConvertTextures?.Invoke(args);
            }

            WriteFormat(filename, modelToWrite, format);

            RaiseLogEvent("Finished writing of file " + filename, EventLogLevel.Information);
            RaiseProgressEvent(1.0);
        }

        private static string GetTextureFolder(string filename)
        {
            var outputFolder = ObjectWriterSettings.Default.WriteTextureFolder;
            // A relative setting resolves against the output file's directory, e.g. "textures"
            // with "C:\out\a.gltf" gives "C:\out\textures".
            if (!Path.IsPathRooted(outputFolder))
            {
                // Is relative
                outputFolder = Path.Combine(Path.GetDirectoryName(filename)!, outputFolder);
            }

            // An empty setting already combines to the file's directory, so this fallback matters
            // only when that combine yields an empty string.
            if (string.IsNullOrEmpty(outputFolder))
            {
                outputFolder = Path.GetDirectoryName(filename);
            }
            return outputFolder!;
        }

        /// <summary>
        /// The base implementation accepts every format.
        /// </summary>
        public virtual bool CheckSettingsCorrectForUsage(bool visualFeedback, ShortFormat format)
        {
            return true;
        }

        /// <summary>
        /// The base reports just the target file. Write calls this without lodCount, so the default
        /// of 1 applies there.
        /// </summary>
        protected virtual List<string> GetAllFiles(string filename, ShortFormat format, int lodCount = 1)
        {
            return [filename];
        }
    }
}
