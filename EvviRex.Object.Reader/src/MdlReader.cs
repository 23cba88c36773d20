/*
 * Picks one of four injected MDL readers and delegates to it. File reads try the X, glTF, 9 and 7
 * readers in that order, and the first whose CanRead accepts does the read. Stream reads and
 * CheckVersion try only the X, glTF and 9 readers through ValidateStream. CleanUp passes on to
 * every wrapped reader.
 */
using EvviRex.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using System.Collections.Generic;
using System.IO;

namespace EvviRex.Object.Reader
{
    public class MdlReader : ObjectReader
    {
        private readonly MdlXReader readerX;
        private readonly Mdl9Reader reader9;
        private readonly Mdl7Reader reader7;
        private readonly MdlGlTfReader readerglTF;

        internal MdlReader(MdlXReader mdlXReader, Mdl9Reader mdl9Reader, Mdl7Reader mdl7Reader, MdlGlTfReader mdlGlTfReader) : base(false, new[] { "mdl" }, new[] { "FS MDL object" }, new[] { ShortFormat.FS2020Model }, new ObjectProcessorType[0], true, TextureLayoutStyle.Standard)
        {
            readerX = mdlXReader;
            reader9 = mdl9Reader;
            reader7 = mdl7Reader;            
            readerglTF = mdlGlTfReader;
        }

        #region Override Methods

        public override bool CanRead(string filename)
        {
            // Only .mdl files without a parent cfg file are claimed here.
            if (Path.GetExtension(filename.ToLower()) == ".mdl" && !CfgReader.HasParentCfgFile(filename, out string _)) return true;
            else return false;
        }

        public override void CleanUp()
        {
            reader7.CleanUp();
            reader9.CleanUp();
            readerX.CleanUp();
            readerglTF.CleanUp();
        }

        internal override Scenery ReadFormat(string filename, List<string> liveries = null)
        {
            // The liveries argument is passed on (an empty list when none is given).
            return ReadFormat(filename, false, liveries ?? new List<string>());
        }

        #endregion Override Methods

        public Scenery ReadFormat(string filename, bool ignoreCgfCheck, List<string> liveries)
        {

            // Order matters because several formats share the .mdl extension. The glTF reader's
            // CanRead takes no cfg flag and checks only the header bytes.
            if (readerX.CanRead(filename, ignoreCgfCheck)) return readerX.Read(filename, liveries);
            else if (readerglTF.CanRead(filename)) return readerglTF.Read(filename, liveries);
            else if (reader9.CanRead(filename, ignoreCgfCheck)) return reader9.Read(filename, liveries);
            else if (reader7.CanRead(filename, ignoreCgfCheck)) return reader7.Read(filename, liveries);
            else RaiseLogEvent($"The file {Path.GetFileName(filename)} is of a non-supported MDL format", EventLogLevel.LogError);


            // Reached only after logging that no reader matched; the caller gets an empty Scenery
            // rather than null.
            return new Scenery();
        }

        public void SetDeflectionLimits(Dictionary<string, double> deflectionLimits)
        {
            // Only the 9 reader receives deflection limits.
            reader9.SetDeflectionLimits(deflectionLimits);
        }

        /// <summary>
        /// FS9 is the fallback whenever none of the three validations match; the 7 reader is not
        /// consulted.
        /// </summary>
        public FSUtils.FsVersion CheckVersion(BinaryReader stream)
        {
            if (readerX.ValidateStream(stream))
                return FSUtils.FsVersion.FS2024;
            else if (readerglTF.ValidateStream(stream))
                return FSUtils.FsVersion.FS2020GLTF;
            else if (reader9.ValidateStream(stream))
                return FSUtils.FsVersion.FSXSE;
            else
                return FSUtils.FsVersion.FS9;

        }

        /// <summary>
        /// Returns null when no validation matches, so callers must check for it.
        /// </summary>
        public ObjectModel ReadStream(BinaryReader read, uint len,string filename)
        {
            if (readerX.ValidateStream(read))
            {
                ObjectModel _objectModel = readerX.ReadStream(read, len);
                // FilePath is set before post-processing runs.
                _objectModel.FilePath = filename;
                readerX.PerformPostProcessing(_objectModel);
                return _objectModel;


            }
            // The glTF ValidateStream restores the stream position, so the next check still sees
            // the same bytes.
            if (readerglTF.ValidateStream(read))
            {
                ObjectModel _objectModel = readerglTF.ReadStream(read, len);

                _objectModel.FilePath = filename;
                readerglTF.PerformPostProcessing(_objectModel);                
                return _objectModel;
            }

            if (reader9.ValidateStream(read))
            {
                ObjectModel _objectModel = reader9.ReadStream(read, len);

                _objectModel.FilePath = filename;
                reader9.PerformPostProcessing(_objectModel);
                return _objectModel;

            }

            return null;

        }
    }
}
