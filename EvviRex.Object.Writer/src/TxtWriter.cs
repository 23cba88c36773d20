using System;
using System.IO;

using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Utils.FS;

namespace EvviRex.Object.Writer
{
    /// <summary>
    /// Writer for a plain text object library, one line per object model, with two formats
    /// (FS2004 and FSX/P3D).
    /// </summary>
    public class TxtWriter : SceneryWriter
    {
        private StreamWriter txtWriter;

        public TxtWriter() : base(["txt", "txt"], ["FS2004 object library TXT", "FSX/P3D object library TXT"],
            [ShortFormat.TXT_9, ShortFormat.TXT_X], new MultipleRepresentationSupport[2])
        {
        }

        protected override void WriteFormat(string filename, Scenery scenery, ShortFormat format)
        {
            // TXT_9 converts each GUID with GuidConverter.FSXtoFS2004 and writes it without
            // braces; TXT_X writes the GUID inside braces.
            bool writeFSXLibrary = (format == ShortFormat.TXT_9);

            // setup txt name writer
            txtWriter = new StreamWriter(filename);

            foreach (ObjectModel m in scenery.ObjectModelList)
            {
                if (writeFSXLibrary)
                {
                    txtWriter.WriteLine("{0} {1}", GuidConverter.FSXtoFS2004(m.Guid),m.Name);
                }
                else
                {
                    // Doubled braces escape to literal braces, giving lines like "{guid} name".
                    txtWriter.WriteLine("{{{0}}} {1}", m.Guid, m.Name);
                }
            }

            txtWriter.Close();
        }
    }
}
