/*
 * Reads BGL scenery files by handing each one to one of two format-specific readers. ReadFormat
 * first asks the BglXReader whether its header matches, then falls back to the Bgl9Reader. When
 * neither accepts the file, it logs an error and returns an empty Scenery.
 */
using EvviRex.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using System.Collections.Generic;
using System.IO;

namespace EvviRex.Object.Reader
{
    public class BglReader : ObjectReader
    {
        private readonly BglXReader readerX;
        private readonly Bgl9Reader reader9;

        internal BglReader(BglXReader bglXReader, Bgl9Reader bgl9Reader) : base(false, new string[] { "bgl" }, new string[] { "FS BGL object" }, new ShortFormat[] { ShortFormat.Bgl }, new ObjectProcessorType[] { }, true, default(TextureLayoutStyle))
        {
            readerX = bglXReader;
            reader9 = bgl9Reader;
        }

        public override bool CanRead(string filename)
        {
            // Only the extension is checked, case-insensitively by lowering the name; the actual
            // format is chosen later in ReadFormat.
            if (Path.GetExtension(filename.ToLower()) == ".bgl")
            {
                return true;
            }

            return false;
        }

        public override void CleanUp()
        {
            reader9.CleanUp();
            readerX.CleanUp();
        }

        internal override Scenery ReadFormat(string filename, List<string> liveries = null)
        {
            var scene = new Scenery();
            
            // The header-checking reader is asked first, so the fallback reader only sees files it
            // rejects.
            if (readerX.CanRead(filename))
            {
                scene = readerX.Read(filename, null);
            }
            else if (reader9.CanRead(filename))
            {
                scene = reader9.Read(filename, null);
            }
            else
            {
                RaiseLogEvent($"The file {Path.GetFileName(filename)} is of a non-supported BGL format", EventLogLevel.LOG_ERROR);
            }
            return scene;
        }
    }
}
