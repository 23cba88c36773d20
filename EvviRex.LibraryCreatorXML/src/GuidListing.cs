using EvviRex.Object.DataModel;
using EvviRex.Utils.FS;
using System;
using System.IO;

namespace EvviRex.LibraryCreatorXML
{
    class GuidListing
    {
        private readonly Scenery activeScenery;
        private StreamWriter txtFile;

        public GuidListing(Scenery scenery)
        {
            this.activeScenery = scenery;
        }

        public void Create(string filename)
        {
            // Overwrites any existing file; if a line throws, Close is skipped and the file stays
            // open.
            txtFile = new StreamWriter(filename, false);
            foreach (ObjectReference objectRef in activeScenery.ObjectReferenceList)
            {
                WriteTXTLine(objectRef);
            }
            txtFile.Close();
        }

        private void WriteTXTLine(ObjectReference objectRef)
        {
            if (objectRef.HasStatistics())
            {
                // Only FS2004 entries get their GUID converted before writing; every other version
                // keeps it as stored.
                if (objectRef.Statistics.Version == FsVersion.FS2004)
                {
                    txtFile.WriteLine("{0} {1}", GuidConverter.FSXtoFS2004(objectRef.GUID), objectRef.Statistics.Name);
                }
                else
                {
                    // Doubled braces in the format string emit literal braces, so the GUID is
                    // written wrapped as {guid}. The FS2004 branch above writes the converted GUID
                    // with no braces.
                    txtFile.WriteLine("{{{0}}} {1}", objectRef.GUID, objectRef.Statistics.Name);
                }
            }
            else //FS6 bgl/xml or FSX
            {
                txtFile.WriteLine("{{{0}}} {1}", objectRef.GUID, Path.GetFileNameWithoutExtension(objectRef.Path));
            }
        }
    }
}
