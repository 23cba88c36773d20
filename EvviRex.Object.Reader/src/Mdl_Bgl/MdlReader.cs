/*
 * Dispatches .mdl reading to one of four format-specific readers by probing them in a fixed order:
 * the X reader, the glTF reader, then the 9 and 7 readers. The first reader that accepts the file
 * or stream does the work. File reads go through ReadFormat. Streams go through ReadStream, which
 * also stamps the file path and runs that reader's post-processing. CheckVersion uses the same
 * probe order to map a stream to a simulator version, and CleanUp resets all four readers.
 */
using System.Collections.Generic;
using System.IO;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Utils.FS;

namespace EvviRex.Object.Reader.Mdl_Bgl
{
    public class MdlReader : ObjectReader
    {
        #region objects and variables

        private readonly MdlXReader readerX;
        private readonly Mdl9Reader reader9;
        private readonly Mdl7Reader reader7;
        private readonly MdlGlTfReader readerglTF;

        #endregion

        #region constructors, destructors, etc.

        internal MdlReader(MdlXReader mdlXReader, Mdl9Reader mdl9Reader, Mdl7Reader mdl7Reader, MdlGlTfReader mdlGlTfReader) : base(false, new[] { "mdl" }, new[] { "FS MDL object" },
            new[] { ShortFormat.MDL },
            new ObjectProcessorType[] {  }, true,
            TextureLayoutStyle.FS_P3D, false, false)
        {
            readerX = mdlXReader;
            reader9 = mdl9Reader;
            reader7 = mdl7Reader;
            readerglTF = mdlGlTfReader;
        }

        #endregion

        #region reading

        public override bool CanRead(string filename)
        {

            if (Path.GetExtension(filename.ToLower()) != ".mdl")
            {
                return false;
            }

            // Although it is a .mdl file, it might belong to a Cfg file
            if (CfgReader.HasParentCfgFile(filename, out _))
            {
                return false;
            }

            return true;
        }

        internal override void CleanUp()
        {
            reader7.CleanUp();
            reader9.CleanUp();
            readerX.CleanUp();
            readerglTF.CleanUp();
        }

        internal override Scenery ReadFormat(string filename, List<string> liveries = null)
        {
            // The liveries argument is forwarded (an empty list when none is given), and the cfg
            // check is always applied on this path.
            return ReadFormat(filename, false, liveries ?? new List<string>());
        }

        /// <summary>
        /// ignoreCgfCheck is passed to the X, 9 and 7 probes, while the glTF probe only checks the
        /// extension and header tag. Because probing stops at the first match, a looser check
        /// placed earlier would shadow the formats after it.
        /// </summary>
        public Scenery ReadFormat(string filename, bool ignoreCgfCheck, List<string> liveries)
        {
            if (readerX.CanRead(filename, ignoreCgfCheck))
            {
                return readerX.Read(filename, liveries);
            }

            if (readerglTF.CanRead(filename))
            {
                return readerglTF.Read(filename, liveries);
            }

            if (reader9.CanRead(filename, ignoreCgfCheck))
            {
                return reader9.Read(filename, liveries);
            }

            if (reader7.CanRead(filename, ignoreCgfCheck))
            {
                return reader7.Read(filename, liveries);
            }

            // When no reader matches, an error is logged and an empty Scenery is returned rather
            // than null.
            RaiseLogEvent("The file " + Path.GetFileName(filename) + " is of a non-supported MDL format", EventLogLevel.Error);
            return new Scenery();
        }

        public void SetDeflectionLimits(Dictionary<string, double> deflectionLimits)
        {
            // Deflection limits are forwarded only to the 9 reader.
            reader9.SetDeflectionLimits(deflectionLimits);
        }

        /// <summary>
        /// The 7 reader is not probed here, so such streams report Unknown.
        /// </summary>
        public FsVersion CheckVersion(BinaryReader stream)
        {
            if (readerX.ValidateStream(stream))
            {
                return FsVersion.FSX;
            }

            if (readerglTF.ValidateStream(stream))
            {
                return FsVersion.MSFS2020;
            }

            if (reader9.ValidateStream(stream))
            {
                return FsVersion.FS2004;
            }

            return FsVersion.Unknown;
        }

        /// <summary>
        /// Unlike ReadFormat, this has no 7-format path, and an unrecognized stream returns null.
        /// The glTF probe restores the stream position before returning, so the read starts at the
        /// offset it checked.
        /// </summary>
        public ObjectModel ReadStream(BinaryReader read, uint len, string filename)
        {
            if (readerX.ValidateStream(read))
            {
                var om = readerX.ReadStream(read, len);
                // The stream carries no file name of its own, so the caller's path is set on the
                // returned model.
                om.FilePath = filename;
                readerX.PerformPostProcessing(om);
                return om;
            }

            if (readerglTF.ValidateStream(read))
            {
                var om = readerglTF.ReadStream(read, len);
                om.FilePath = filename;
                readerglTF.PerformPostProcessing(om);
                return om;
            }

            if (reader9.ValidateStream(read))
            {
                var om = reader9.ReadStream(read, len, null);
                om.FilePath = filename;
                reader9.PerformPostProcessing(om);
                return om;
            }

            return null;
        }

        #endregion
    }
}
