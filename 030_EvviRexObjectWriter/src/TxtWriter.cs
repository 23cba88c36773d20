using System;
using System.IO;

using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.FSUtils;

namespace EvviRex.ObjectWriter
{
    /// <summary>
    /// Writer for a plain text object library, one line per object model, with two sub-writers
    /// chosen by index.
    /// </summary>
    public class TXTWriter : ISceneryWriter, TransmitEventLogMessage, TransmitProgressMessage
    {
        public event EventLogMessage EventLogMessage;
        public event ProgressMessage ProgressMessage;

        private StreamWriter txtWriter;

        public TXTWriter()
        {
            EventDistributor.Instance.RegisterComponent(this);
        }

        ~TXTWriter()
        {
            // Unregistration happens only when the finalizer runs, so the component stays
            // registered with the distributor until garbage collection.
            EventDistributor.Instance.UnRegisterComponent(this);
        }


        public string[] GetDescription()
        {
            // Order matters: the array position is the subWriterIndex passed to Write.
            string[] info = new string[2] {
                "FS2004 object library TXT",
                "FSX/P3D object library TXT"};
            return info;
        }
        public string[] GetExtension()
        {
            string[] info = new string[2] {"txt", "txt"};
            return info;
        }

        public bool CheckSettingsCorrectForUsage(bool giveVisualFeedback, int subWriterIndex)
        {
            return true;
        }

        // --------------- log an progress events (following the observer pattern!) -----------------------------
        private void RaiseLogEvent(string message, EventLogLevel level)
        {
            if (EventLogMessage != null)
            {
                EventLogMessage(message, "TXTWriter", DateTime.Now, level);
            }
        }

        private void RaiseProgressEvent(double progress)
        {
            if (ProgressMessage != null)
            {
                ProgressMessage(progress, "Writing TXT");
            }
        }


        public void Write(string filename, Scenery scenery, int subWriterIndex)
        {
            RaiseLogEvent("Starting writing of file " + filename, EventLogLevel.moreDetail);
            RaiseProgressEvent(0);

            // Index 0 converts each GUID with GUIDConverter.FSXtoFS2004 and writes it without
            // braces; any other index writes the GUID inside braces.
            bool writeFSXLibrary = (subWriterIndex == 0);

            // setup txt name writer
            txtWriter = new StreamWriter(filename);

            foreach (ObjectModel m in scenery.ObjectModelList)
            {
                if (writeFSXLibrary)
                {
                    txtWriter.WriteLine("{0} {1}", GUIDConverter.FSXtoFS2004(m.GUID),m.Name);
                }
                else
                {
                    // Doubled braces escape to literal braces, giving lines like "{guid} name".
                    txtWriter.WriteLine("{{{0}}} {1}", m.GUID, m.Name);
                }
            }

            txtWriter.Close();
            RaiseLogEvent("Starting writing of file " + filename, EventLogLevel.moreDetail);
            // Progress is reported only as 0 at the start and 1 at the end, never in between.
            RaiseProgressEvent(1);
        }
    }
}
