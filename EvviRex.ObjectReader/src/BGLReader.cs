using EvviRex.ObjectModel3D;
using System;
using System.IO;
using EvviRex.Interfaces;

namespace EvviRex.ObjectReader
{
    /// <summary>
    /// Picks between two BGL readers for one file: the header-checked BGLXReader first, then
    /// BGL9Reader. If neither accepts the file, it logs an error and returns an empty Scenery,
    /// never null.
    /// </summary>
    public class BGLReader : ISceneryReader, TransmitEventLogMessage
    {
        /// <summary>
        /// Log an event message through an event
        /// </summary>
        /// <param name="message">Log message</param>
        /// <param name="level">Log eventlevel</param>
        private void RaiseLogEvent(string message, EventLogLevel level)
        {
            if (EventLogMessage != null)
            {
                // With no subscriber the message is dropped silently.
                EventLogMessage(message, "BGLReader", DateTime.Now, level);
            }
        }

        /// <summary>
        /// Raise a progress event
        /// </summary>
        /// <param name="progress">Progress value between 0.0f and 1.0f</param>
        private void RaiseProgressEvent(double progress, string activity)
        {
            if (ProgressMessage!= null)
            {
                ProgressMessage(progress, activity);
            }
        }

        public bool HasParentReader()
        {
            return false;
        }

        private readonly BGLXReader readerX;
        private readonly BGL9Reader reader9;

        public event EventLogMessage EventLogMessage;
        public event ProgressMessage ProgressMessage;

        /// <summary>
        /// Constructor
        /// </summary>
        public BGLReader()
        {
            readerX = new BGLXReader();
            // Progress from both inner readers is re-raised through this reader's own
            // ProgressMessage event. Only progress is wired here, not log messages.
            readerX.ProgressMessage += new ProgressMessage(RaiseProgressEvent);
            reader9 = new BGL9Reader();
            reader9.ProgressMessage += new ProgressMessage(RaiseProgressEvent);
        }

        /// <summary>
        /// Gets the filetypes that can be exported by this class
        /// </summary>
        /// <returns>File extension</returns>
        public string[] GetExtension()
        {
            return new string[] { "bgl" };
        }

        /// <summary>
        /// Gets the description of the formats that can be exported by this class
        /// </summary>
        /// <returns>File description</returns>
        public string[] GetDescription()
        {
            return new string[] { "FS BGL object" };
        }

        /// <summary>
        /// Can this reader read/import the specified file?
        /// </summary>
        /// <param name="filename">The filename to check</param>
        /// <returns>True if the reader can read the specified file.</returns>
        public bool CanRead(string filename)
        {
            filename.ToLower();
            // Only the extension is compared, case-insensitively. The content is checked later,
            // when Read asks each inner reader.
            if (Path.GetExtension(filename.ToLower()) == ".bgl")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clear any temporary files or data after export/save or when there is an error
        /// </summary>
        public void CleanUp()
        {
            // Both inner readers are cleaned up, whichever of them did the reading.
            reader9.CleanUp();
            readerX.CleanUp();
        }

        /// <summary>
        /// Read the specified file
        /// </summary>
        /// <param name="filename">Filename to read</param>
        /// <returns>Scenery read from the file</returns>
        public Scenery Read(string filename)
        {
            // Stays empty when neither inner reader accepts the file.
            Scenery scen = new Scenery();
            // Order matters: readerX identifies its files by header bytes, so it is asked first.
            // reader9 only gets files that readerX rejects.
            if (readerX.CanRead(filename))
            {
                scen = readerX.Read(filename);
            }
            else if (reader9.CanRead(filename))
            {
                scen = reader9.Read(filename);
            }
            else
            {
                RaiseLogEvent(string.Format("The file {0} is of a non-supported BGL format", Path.GetFileName(filename)), EventLogLevel.ERROR);
            }
            return scen;
        }
    }
}
