/*
 * Writes a plain-text listing of a scenery's object references: a bracketed header with the
 * scenery file name, then one line per object giving its GUID, a type number, its width and depth
 * and its name. Create opens the writer that WriteTXTLine appends to, so WriteTXTLine only works
 * during a Create call.
 */
#region ================== Namespaces

using EvviRex.Object.DataModel;
using EvviRex.Utils.FS;
using System;
using System.IO;

#endregion

namespace EvviRex.LibraryCreatorXML
{
    internal class SBuilderListing
    {
        #region ================== Constructor

        public SBuilderListing(Scenery scenery)
        {
            activeScenery = scenery;
        }
        #endregion

        #region ================== Methods

        /// <summary>
        /// Opening with append set to false overwrites any existing file; the header is the scenery
        /// path's file name without extension in square brackets.
        /// </summary>
        public void Create(string filename, FsVersion version)
        {
            txtFile = new StreamWriter(filename, false);
            txtFile.WriteLine("[{0}]", Path.GetFileNameWithoutExtension(activeScenery.Path));
            foreach (ObjectReference objectRef in activeScenery.ObjectReferenceList)
            {
                WriteTXTLine(objectRef, version);
            }
            txtFile.Close();
        }
        #endregion
        #region ================== Private methods

        private void WriteTXTLine(ObjectReference objectRef, FsVersion version)
        {
            double radiusX;
            double radiusY;
            int depth;
            int width;
            // The footprint is made symmetric about the origin by doubling the larger absolute
            // extent on each axis, so X from -3.2 to 5.1 gives width Math.Round(10.2) = 10;
            // Math.Round rounds halves to even, so 4.5 becomes 4.
            radiusX = Math.Max(Math.Abs(objectRef.Statistics.BoundingBox.Min.X), Math.Abs(objectRef.Statistics.BoundingBox.Max.X));
            radiusY = Math.Max(Math.Abs(objectRef.Statistics.BoundingBox.Min.Y), Math.Abs(objectRef.Statistics.BoundingBox.Max.Y));            
            depth = (int)Math.Round(2 * radiusY);
            width = (int)Math.Round(2 * radiusX);
            if (version == FsVersion.FS2004)
            {
                // The FS2004 line passes the GUID through GuidConverter.FSXtoFS2004 and uses 1 in
                // the second field.
                txtFile.WriteLine("{0} 1 {1} {2} 1 {3}",
                    GuidConverter.FSXtoFS2004(objectRef.GUID),
                    width,
                    depth,
                    objectRef.Statistics.Name);
            }
            else
            {
                // Doubled braces are format escapes, so the GUID is written inside literal braces,
                // with 2 in the second field instead of the 1 used for FS2004.
                txtFile.WriteLine("{{{0}}} 2 {1} {2} 1 {3}",
                    objectRef.GUID,
                    width,
                    depth,
                    objectRef.Statistics.Name);
            }
        }
        #endregion
        #region ================== Variables

        private readonly Scenery activeScenery;
        private StreamWriter txtFile;
        #endregion
    }
}
