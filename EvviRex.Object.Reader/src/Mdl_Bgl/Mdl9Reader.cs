/*
 * Reads MDL8/MDL9 RIFF model files by walking their sections, turning each one into ScasmCommand
 * lines, and passing that list to a ScasmReader to build an ObjectModel. DecodeToSca drives a
 * single pass over the stream. TEXT, VERT, MATE and BGL sections are decoded into commands
 * straight away. TRAN, ANIP, ANIC, SCEN, ATTA, ATTO and DICT only fill instance fields, which
 * later steps read: ProcessAnic reads TRAN matrices and ANIP bytes, and ReplaceIndirect reads the
 * parent map and the transforms. After the loop, VarDict lines, an attach-point subroutine and the
 * expansion of every SetMatrixIndirect are added. Because all state lives in fields, an instance
 * handles one file at a time, and CleanUp resets it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Object.Reader.Scasm;
using EvviRex.Utils;
using EvviRex.Utils.FS;

namespace EvviRex.Object.Reader.Mdl_Bgl
{
    /// <summary>
    /// MDL reader registered through the base ObjectReader; it produces commands rather than
    /// geometry and leaves model building to the ScasmReader it is given.
    /// </summary>
    public class Mdl9Reader : ObjectReader
    {
        /// <summary>
        /// Current input; each entry point assigns it, and every section reader consumes bytes from
        /// its present position.
        /// </summary>
        private BinaryReader _binReader;
        /// <summary>
        /// Every recognised section tag. Tags not handled by a case in DecodeToSca are skipped in
        /// the default branch according to these entries.
        /// </summary>
        private readonly Dictionary<string, RiffSectionInfo> _sectionInfoDict;
        /// <summary>
        /// TRAN matrices in file order; TransformIndirect commands in ANIC refer to them by list
        /// index.
        /// </summary>
        private List<Transformation> _transformationList;
        /// <summary>
        /// Transform per scene node id, filled by ProcessAnic with TRAN matrices or with the base
        /// translation of an animated node.
        /// </summary>
        private Dictionary<int, Transformation> _translationDict;
        /// <summary>
        /// Animation per scene node id, filled from AnimateIndirect commands in ProcessAnic.
        /// </summary>
        private Dictionary<int, Animation> _animationDict;
        /// <summary>
        /// SCEN hierarchy as child node id to parent node id; the first node maps to -1.
        /// </summary>
        private Dictionary<int, int> _parentList;
        /// <summary>
        /// ATTA entries: node id to attach point label.
        /// </summary>
        private Dictionary<int, String> _attaDict;
        /// <summary>
        /// ATTO entries keyed by attach point label, matched against the labels in _attaDict.
        /// </summary>
        private Dictionary<String, AttachedObject> _attoDict;
        /// <summary>
        /// DICT variable offset to animation name; VarDict output and animation naming in
        /// ProcessAnic both read it.
        /// </summary>
        private Dictionary<int, String> _offsetAnimationNameDict;
        /// <summary>
        /// DICT variable offset to the variable length written into each VarDict command.
        /// </summary>
        private Dictionary<int, int> _offsetVarLengthDict;

        /// <summary>
        /// Stream positions of the ANIP and ANIC payloads, used to turn ANIC-relative references
        /// into offsets inside _anipData.
        /// </summary>
        private long _anipStart;
        private long _anicStart;
        /// <summary>
        /// Full copy of the ANIP payload, which AnimateIndirect commands index into.
        /// </summary>
        private MemoryStream _anipData;

        /// <summary>
        /// Turns the finished command list into a Scenery and is cleaned up after each use.
        /// </summary>
        private readonly ScasmReader _scaRead;

        #region Constructor
        internal Mdl9Reader(ScasmReader scasmReader) : base(
            true,
            new[] { "mdl" },
            new[] { "FS2002/FS2004 MDL object" },
            new ShortFormat[] { ShortFormat.MDL_9 },

            new ObjectProcessorType[] { ObjectProcessorType.SetAlphaTextures,
                ObjectProcessorType.SetFinalAlpha },
            true,
            TextureLayoutStyle.FS_P3D,
            false,
            false)
        {
            _scaRead = scasmReader;
            // Entries built with true plus a length make the default branch read only that many
            // bytes, so the loop then continues with the sections nested inside; other entries are
            // skipped whole.
            _sectionInfoDict = new Dictionary<string, RiffSectionInfo>
            {
                {"RIFF", new RiffSectionInfo(true, 4)},
                {"MDLH", new RiffSectionInfo()},
                {"ISFT", new RiffSectionInfo()},
                {"CRAS", new RiffSectionInfo()},
                {"BBOX", new RiffSectionInfo()},
                {"DICT", new RiffSectionInfo()},
                {"SHAD", new RiffSectionInfo(true, 0)},
                {"EXTE", new RiffSectionInfo(true, 0)},
                {"TEXT", new RiffSectionInfo()},
                {"MATE", new RiffSectionInfo()},
                {"VERT", new RiffSectionInfo()},
                {"BGL ", new RiffSectionInfo()},
                {"TRAN", new RiffSectionInfo()},
                {"ANIP", new RiffSectionInfo()},
                {"ANIC", new RiffSectionInfo()},
                {"SCEN", new RiffSectionInfo()},
                {"ATTA", new RiffSectionInfo()},
                {"ATTO", new RiffSectionInfo(false,0)},
                {"PLAT", new RiffSectionInfo()}
            };
        }
        #endregion

        #region CanRead()
        public override bool CanRead(string filename)
        {
            // The public check always applies the cfg test.
            return  CanRead(filename, false);
        }

        /// <summary>
        /// Returns true only for a .mdl extension, no parent cfg file (unless ignoreCfgCheck is
        /// set), and an MDL9 or MDL8 RIFF type.
        /// </summary>
        public bool CanRead(string filename, bool ignoreCfgCheck)
        {
            if (Path.GetExtension(filename.ToLower()) == ".mdl")
            {
                if (ignoreCfgCheck || !CfgReader.HasParentCfgFile(filename, out _))
                {
                    var fileInfo = new FileInfo(filename);
                    // FileShare.ReadWrite lets the file be opened while another process has it
                    // open for writing; the reader is closed again right after the peek.
                    _binReader = new BinaryReader(fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), System.Text.Encoding.ASCII);
                    // Offset 8 skips the 4-byte RIFF tag and the 4-byte length, landing on the
                    // type field.
                    _binReader.BaseStream.Position = 8;
                    string str = new string(_binReader.ReadChars(4));
                    _binReader.Close();
                    return str == "MDL9" || str == "MDL8";
                }
            }
            return false;
        }
        #endregion

        #region SetDeflectionLimits()
        /// <summary>
        /// Limits used only by ReadFormat; ReadStream passes an empty dictionary instead.
        /// </summary>
        private Dictionary<string, double> _deflectionLimits;
        #endregion

        public void SetDeflectionLimits(Dictionary<string, double> deflectionLimits)
        {
            _deflectionLimits = deflectionLimits;
        }

        /// <summary>
        /// Peeks at the RIFF type 8 bytes past the current position and restores the position;
        /// unlike CanRead, it accepts only MDL9. It also leaves _binReader set to the given reader.
        /// </summary>
        public bool ValidateStream(BinaryReader read)
        {
            _binReader = read;
            long start = _binReader.BaseStream.Position;
            _binReader.BaseStream.Position += 8;
            string str = new string(_binReader.ReadChars(4));
            _binReader.BaseStream.Position = start;
            return str == "MDL9";
        }

        #region CleanUp()
        /// <summary>
        /// Resets every per-file field so the instance can read another file; the file-based entry
        /// points close the reader themselves.
        /// </summary>
        internal override void CleanUp()
        {
            _scaRead.CleanUp();
            _binReader?.Close();
            _binReader = null;

            _transformationList = null;
            _translationDict = null;
            _animationDict = null;
            _parentList = null;

            _anipStart = 0;
            _anicStart = 0;
            _anipData = null;

            _attaDict = null;
            _attoDict = null;

            _offsetAnimationNameDict = null;
            _offsetVarLengthDict = null;
        }
        #endregion

        /// <summary>
        /// Reads len bytes starting at the reader's current position, with no deflection limits,
        /// and leaves the reader open for the caller.
        /// </summary>
        public ObjectModel ReadStream(BinaryReader read, uint len, List<string> liveries = null)
        {
            _binReader = read;
            return ReadMdl(len, new Dictionary<string, double>(), liveries);
        }

        #region DecodeToSca()
        /// <summary>
        /// Decodes the whole file, then closes it; the result is a command list without deflection
        /// limits.
        /// </summary>
        public List<ScasmCommand> DecodeToSca(string filename)
        {
            var fileInfo = new FileInfo(filename);
            _binReader = new BinaryReader(fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), System.Text.Encoding.ASCII);
            var commands = DecodeToSca(_binReader.BaseStream.Length);
            _binReader.Close();
            return commands;
        }

        public List<ScasmCommand> DecodeToSca(BinaryReader reader, long len)
        {
            _binReader = reader;
            return DecodeToSca(len);
        }

        /// <summary>
        /// Expects a 12-byte header of tag, length and type, then reads 8-byte section headers
        /// until one no longer fits inside start + len.
        /// </summary>
        private List<ScasmCommand> DecodeToSca(long len)
        {
            var bglDecoder = new BglDecoder();

            var scaCommands = new List<ScasmCommand>();

            _offsetAnimationNameDict = new Dictionary<int, string>();
            _offsetVarLengthDict = new Dictionary<int, int>();

            long start = _binReader.BaseStream.Position;
            var token = new string(_binReader.ReadChars(4));
            int tokenLength = _binReader.ReadInt32();
            string typ = new string(_binReader.ReadChars(4));

            bool quit = false;
            if (token == "RIFF" && (typ == "MDL9" || typ == "MDL8"))
            {
                while (!quit && _binReader.BaseStream.Position < start + len - 8)
                {
                    token = new string(_binReader.ReadChars(4));
                    // An all-zero tag, a "????" tag or fewer than 4 bytes left ends the walk
                    // without an error.
                    if (token == "\0\0\0\0" || token == "????" || _binReader.BaseStream.Length - _binReader.BaseStream.Position < 4)
                        break;

                    tokenLength = _binReader.ReadInt32();
                    // A negative length can't be skipped, so decoding stops and only the commands
                    // gathered so far are kept.
                    if (tokenLength < 0)
                    {
                        RaiseLogEvent($"Invalid length {tokenLength} for section {token}, stopping", EventLogLevel.Error);
                        break;
                    }
                    // Clamps the length to the bytes left in the stream, so a truncated last
                    // section reads only what is actually there.
                    long remaining = _binReader.BaseStream.Length - _binReader.BaseStream.Position;
                    if (tokenLength > remaining)
                        tokenLength = (int)remaining;

                    if (ObjectReaderSettings.Default.DebugMode)
                        RaiseLogEvent($"Found section {token} with length {tokenLength}", EventLogLevel.Information);
                    RaiseProgressEvent((double)_binReader.BaseStream.Position / _binReader.BaseStream.Length);
                    switch (token)
                    {
                        case "BBOX":
                            scaCommands.Add(ReadBbox(tokenLength));
                            break;
                        case "CRAS":
                            // Restores the position from the section length, so the stream stays
                            // aligned however many bytes ReadCras consumed.
                            long checkpoint = _binReader.BaseStream.Position;
                            scaCommands.Add(ReadCras(tokenLength));
                            _binReader.BaseStream.Position = checkpoint + tokenLength;
                            break;
                        case "SHAD":
                            // No bytes are consumed here, so the next header read is the first
                            // section nested inside SHAD.
                            scaCommands.Add(new ScasmCommand("StartShadowModel"));
                            break;
                        case "TEXT":
                        case "VERT":
                        case "MATE":
                            // These sections have their trailing Return stripped, so their
                            // commands flow into whatever follows; BGL keeps its Return.
                            var bglCommands1 = ReadBgl(tokenLength, bglDecoder, true);
                            if (bglCommands1.Count > 0)
                                scaCommands.AddRange(bglCommands1);
                            break;
                        case "BGL ":
                            var bglCommands2 = ReadBgl(tokenLength, bglDecoder, false);
                            if (bglCommands2.Count > 0)
                                scaCommands.AddRange(bglCommands2);
                            break;
                        case "TRAN":
                            // Each matrix is 16 floats of 4 bytes, so a 128-byte section holds two
                            // matrices.
                            ReadTran(tokenLength / 64);
                            break;
                        case "ANIP":
                            // ANIP is only stored here; AnimateIndirect commands in ANIC later
                            // read key data from this copy, so ANIP must come before ANIC in the
                            // file.
                            _anipStart = _binReader.BaseStream.Position;
                            _anipData = new MemoryStream();
                            _anipData.Write(_binReader.ReadBytes(tokenLength), 0, tokenLength);
                            break;
                        case "ANIC":
                            // ProcessAnic also indexes _transformationList, so the TRAN section
                            // has to be read before this one.
                            _anicStart = _binReader.BaseStream.Position;
                            using (var anicData = new MemoryStream())
                            {
                                anicData.Write(_binReader.ReadBytes(tokenLength), 0, tokenLength);
                                List<ScasmCommand> anicCommands = bglDecoder.DecodeMemoryStream(anicData);
                                if (anicCommands.Count > 0)
                                    ProcessAnic(anicCommands);
                            }
                            break;
                        case "SCEN":
                            ReadScen();
                            break;
                        case "ATTA":
                            ReadAtta(tokenLength);
                            break;
                        case "ATTO":
                            ReadAtto(tokenLength);
                            break;
                        case "DICT":
                            ReadDict(tokenLength);
                            break;
                        // Platforms become a subroutine: the call goes at the very front of the
                        // list, and its label, commands and Return go at the end.
                        case "PLAT":
                            var platCommands = ReadPlat(tokenLength);
                            if (platCommands.Count > 0)
                            {
                                scaCommands.Insert(0, new ScasmCommand("Call32( :mcx_platforms )"));
                                scaCommands.Add(new ScasmCommand(":mcx_platforms"));
                                scaCommands.AddRange(platCommands);
                                scaCommands.Add(new ScasmCommand("Return"));
                            }
                            break;
                        default:
                            // For known sections without a case above, consume either the whole
                            // body or just the header bytes given by the entry.
                            if (_sectionInfoDict.TryGetValue(token, out var sectionInfo))
                            {
                                if (!sectionInfo.HasChild)
                                {
                                    var data = new byte[tokenLength];
                                    _ = _binReader.Read(data, 0, tokenLength);
                                }
                                else
                                {
                                    var data = new byte[sectionInfo.DataLength];
                                    _ = _binReader.Read(data, 0, sectionInfo.DataLength);
                                }
                                continue;
                            }
                            RaiseLogEvent("Unsupported RIFF section: " + token, EventLogLevel.Warning);
                            // An unknown section is skipped only if its length is positive and
                            // smaller than what remains; a zero length also ends decoding.
                            if (tokenLength > 0 && tokenLength < _binReader.BaseStream.Length - _binReader.BaseStream.Position)
                            {
                                var data = new byte[tokenLength];
                                _ = _binReader.Read(data, 0, tokenLength);
                            }
                            else
                            {
                                RaiseLogEvent("Can not skip length of section, stopping", EventLogLevel.Error);
                                _binReader.Close();
                                quit = true;
                            }
                            break;
                    }
                }
                // VarDict lines go in front of all section commands, including the platform call.
                if (_offsetAnimationNameDict != null)
                    scaCommands.InsertRange(0, ProcessVarDict());

                // Always closes a shadow model, even when no SHAD section was seen.
                scaCommands.Add(new ScasmCommand("EndShadowModel"));

                // Inserted last at index 0, so the final list starts with the attach-point call,
                // then the VarDict lines, then any platform call.
                scaCommands.Insert(0, new ScasmCommand("Call32( :mcx_attachpoints )"));
                scaCommands.Add(new ScasmCommand(":mcx_attachpoints"));
                scaCommands.AddRange(ProcessAttachpoint());
                scaCommands.Add(new ScasmCommand("Return"));

                // Runs after the attach-point block is appended, so SetMatrixIndirect commands
                // from both BGL and ProcessAttachpoint are expanded.
                return ReplaceIndirect(scaCommands);
            }
            // A non-RIFF file or another type yields an empty list, which makes ReadMdl return
            // null.
            RaiseLogEvent("This is not a supported MDL file, file is of type " + typ, EventLogLevel.Error);
            return scaCommands;
        }

        /// <summary>
        /// Six floats give the minimum and then the maximum corner; any bytes past the 24 read are
        /// discarded. Invariant formatting keeps a dot as the decimal separator.
        /// </summary>
        private ScasmCommand ReadBbox(int length)
        {
            float minx = _binReader.ReadSingle();
            float miny = _binReader.ReadSingle();
            float minz = _binReader.ReadSingle();
            float maxx = _binReader.ReadSingle();
            float maxy = _binReader.ReadSingle();
            float maxz = _binReader.ReadSingle();
            if (length > 24) _binReader.ReadBytes(length - 24);
            return new ScasmCommand(FormattableString.Invariant($"OverrideBoundingBox( {minx} {miny} {minz} {maxx} {maxy} {maxz} )"));
        }

        /// <summary>
        /// A body of 2 bytes or less is an empty tree. Otherwise the first six shorts are skipped,
        /// the seventh gives the polygon count, then come six floats, eight shorts and 8 bytes per
        /// polygon; for example, 3 polygons give 24 byte values.
        /// </summary>
        private ScasmCommand ReadCras(int length)
        {
            if (length > 2)
            {
                using (StringWriter sw = new StringWriter())
                {
                    sw.Write("CrashOctTree( ");
                    _ = _binReader.ReadInt16();
                    _ = _binReader.ReadInt16();
                    _ = _binReader.ReadInt16();
                    _ = _binReader.ReadInt16();
                    _ = _binReader.ReadInt16();
                    _ = _binReader.ReadInt16();
                    var polygons = _binReader.ReadInt16();
                    sw.Write("{0} {1} {2} ", _binReader.ReadSingle().ToString("0.000000", NumberFormatInfo.InvariantInfo), _binReader.ReadSingle().ToString("0.000000", NumberFormatInfo.InvariantInfo), _binReader.ReadSingle().ToString("0.000000", NumberFormatInfo.InvariantInfo));
                    sw.Write("{0} {1} {2} ", _binReader.ReadSingle().ToString("0.000000", NumberFormatInfo.InvariantInfo), _binReader.ReadSingle().ToString("0.000000", NumberFormatInfo.InvariantInfo), _binReader.ReadSingle().ToString("0.000000", NumberFormatInfo.InvariantInfo));
                    sw.Write("{0} {1} {2} {3} {4} {5} {6} {7} ", _binReader.ReadInt16(), _binReader.ReadInt16(), _binReader.ReadInt16(), _binReader.ReadInt16(), _binReader.ReadInt16(), _binReader.ReadInt16(), _binReader.ReadInt16(), _binReader.ReadInt16());
                    for (var i = 0; i < polygons; i++)
                        sw.Write("{0} {1} {2} {3} {4} {5} {6} {7} ", _binReader.ReadByte(), _binReader.ReadByte(), _binReader.ReadByte(), _binReader.ReadByte(), _binReader.ReadByte(), _binReader.ReadByte(), _binReader.ReadByte(), _binReader.ReadByte());
                    _ = _binReader.ReadBytes(2);
                    sw.Write(")");
                    return new ScasmCommand(sw.ToString());
                }
            }
            else
            {
                _ = _binReader.ReadBytes(2);
                return new ScasmCommand("EmptyCrashOctTree");
            }
        }

        /// <summary>
        /// Each limit is inserted at index 0, so they end up ahead of every other command, in
        /// reverse order of enumeration.
        /// </summary>
        private static void AddDeflectionLimits(Dictionary<string, double> deflectionLimits, List<ScasmCommand> scaCommands)
        {
            if (deflectionLimits != null)
            {
                foreach (KeyValuePair<string, double> t in deflectionLimits)
                {
                    string command = FormattableString.Invariant($"DeflectionLimit( {t.Key} {t.Value} )");
                    scaCommands.Insert(0, new ScasmCommand(command));
                }

            }
        }

        /// <summary>
        /// Only the first model built by the ScasmReader is returned, after duplicate attach points
        /// are removed and their orientation is corrected; the result is null when there are no
        /// commands or no model.
        /// </summary>
        private ObjectModel ReadMdl(long len, Dictionary<string, double> deflectionLimits, List<string> liveries)
        {
            List<ScasmCommand> scaCommands = DecodeToSca(len);
            AddDeflectionLimits(deflectionLimits, scaCommands);
            if (scaCommands.Count > 0)
            {
                var scenery = _scaRead.ProcessCommandList(scaCommands, false, liveries);
                _scaRead.CleanUp();
                if (scenery.ObjectModelList.Count > 0)
                {
                    var model = scenery.ObjectModelList[0];
                    model.RemoveDuplicateAttachPoints();
                    model.CorrectAttachPointOrientationFs(true);
                    return model;
                }
            }
            return null;
        }

        /// <summary>
        /// Copies up to deslength bytes, clipped to what remains in the stream, into a memory
        /// stream for the BGL decoder.
        /// </summary>
        private List<ScasmCommand> ReadBgl(int deslength, BglDecoder bglDecoder, bool stripReturn)
        {
            using (var memStream = new MemoryStream())
            {
                var len = Math.Min(deslength, Convert.ToInt32(_binReader.BaseStream.Length - _binReader.BaseStream.Position));
                memStream.Write(_binReader.ReadBytes(len), 0, len);
                List<ScasmCommand> scas = bglDecoder.DecodeMemoryStream(memStream);
                if (stripReturn) scas = RemoveReturnAtEnd(scas);
                return scas;
            }
        }

        /// <summary>
        /// Walks back over trailing label lines (those starting with ':') and removes the command
        /// before them if it is "return" in any case. For [..., Return, :a, :b], the Return goes
        /// and both labels stay.
        /// </summary>
        private static List<ScasmCommand> RemoveReturnAtEnd(List<ScasmCommand> scas)
        {
            if (scas.Count == 0)
                return scas;
            bool checkComment = true;
            int count = scas.Count - 1;
            while (checkComment)
            {
                if (scas[count].Command.StartsWith(':'))
                {
                    count--;
                }
                else
                {
                    checkComment = false;
                }
            }

            if (string.Equals(scas[count].Command, "return", StringComparison.OrdinalIgnoreCase))
            {
                scas.RemoveAt(count);
            }
            return scas;
        }

        /// <summary>
        /// Emits one VarDict( offset-in-hex length name ) per named offset; offset 788 prints as
        /// 314. ReadDict stores a length before it adds any name for that offset, so the length
        /// lookup finds every key.
        /// </summary>
        private List<ScasmCommand> ProcessVarDict()
        {
            List<ScasmCommand> scaCommands = new List<ScasmCommand>();
            foreach (KeyValuePair<int, string> entry in _offsetAnimationNameDict)
            {
                using (StringWriter sw = new StringWriter())
                {
                    sw.Write("VarDict( {0:X} {1} {2} )", entry.Key, _offsetVarLengthDict[entry.Key], entry.Value);
                    scaCommands.Add(new ScasmCommand(sw.ToString()));
                }
            }
            return scaCommands;
        }

        /// <summary>
        /// For each ATTA node, this selects that node's matrix and places a GObj: an effect or
        /// library object when ATTO has that label, otherwise EMPTY. A final SetMatrixIndirect( -1
        /// ) resets the matrix. Without an ATTA section the result is empty.
        /// </summary>
        private List<ScasmCommand> ProcessAttachpoint()
        {
            var scaCommands = new List<ScasmCommand>();
            if (_attaDict != null)
            {
                foreach (KeyValuePair<int, string> entry in _attaDict)
                {
                    StringWriter sw = new StringWriter();
                    sw.WriteLine("SetMatrixIndirect( {0} )", entry.Key);
                    scaCommands.Add(new ScasmCommand(sw.ToString()));
                    if (_attoDict?.ContainsKey(entry.Value) ?? false)
                    {
                        if (_attoDict[entry.Value] is AttachedEffect eff)
                        {
                            sw = new StringWriter();
                            sw.WriteLine("GObj( EFFECT \"{0}\" \"{1}\" {2} )", eff.EffectName, eff.EffectParameters, entry.Value);
                            scaCommands.Add(new ScasmCommand(sw.ToString()));
                        }
                        else if (_attoDict[entry.Value] is AttachedLibraryObject glib)
                        {
                            sw = new StringWriter();
                            sw.WriteLine("GObj( OBJECT {0} {1} {2} )", glib.Guid, glib.Scale, entry.Value);
                            scaCommands.Add(new ScasmCommand(sw.ToString()));
                        }
                        else
                        {
                            sw = new StringWriter();
                            sw.WriteLine("GObj( EMPTY {0} )", entry.Value);
                            scaCommands.Add(new ScasmCommand(sw.ToString()));
                        }
                    }
                    else
                    {
                        sw = new StringWriter();
                        sw.WriteLine("GObj( EMPTY {0} )", entry.Value);
                        scaCommands.Add(new ScasmCommand(sw.ToString()));
                    }

                }
                StringWriter sw1 = new StringWriter();
                sw1.WriteLine("SetMatrixIndirect( -1 )");
                scaCommands.Add(new ScasmCommand(sw1.ToString()));
            }
            return scaCommands;
        }

        /// <summary>
        /// Replaces each SetMatrixIndirect with TransformEndAll, then the transforms of the node's
        /// ancestry, root first. With parents 5→3, 3→0 and 0→-1, id 5 collects [5,3,0] and emits 0,
        /// 3, 5. An id of -1 emits only TransformEndAll.
        /// </summary>
        private List<ScasmCommand> ReplaceIndirect(List<ScasmCommand> scas)
        {
            var result = new List<ScasmCommand>();
            foreach (ScasmCommand sca in scas)
            {
                if (sca.Command == "SetMatrixIndirect")
                {
                    result.Add(new ScasmCommand("TransformEndAll"));
                    List<int> parentList = new List<int>();
                    int id = Convert.ToInt32(sca.Arguments[0]);
                    if (id >= 0)
                    {
                        parentList.Add(id);
                        // The walk stops at a -1 parent, at a node that is its own parent, or at a
                        // node missing from the map.
                        while ((_parentList?.ContainsKey(id) ?? false) && (_parentList[id] != -1 && _parentList[id] != id))
                        {
                            id = _parentList[id];
                            parentList.Add(id);
                        }
                        parentList.Reverse();
                    }

                    foreach (int ptr in parentList)
                    {
                        if (_translationDict?.ContainsKey(ptr) ?? false)
                        {
                            // Static matrices are emitted only for nodes without an animation.
                            // Both dictionaries come from ProcessAnic, so a file without ANIC gets
                            // no Transform_Mat lines.
                            if (_animationDict?.ContainsKey(ptr) == false)
                            {
                                Matrix m = _translationDict[ptr].GetTransformation(0).Matrix;
                                using (var sw = new StringWriter())
                                {
                                    // The translation column (column 3, rows 0 to 2) is written
                                    // first, then the three columns of the 3×3 part.
                                    sw.Write("Transform_Mat( {0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10} {11} )",
                                    m.Data[0, 3].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                                    m.Data[1, 3].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                                    m.Data[2, 3].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                                    m.Data[0, 0].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                                    m.Data[1, 0].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                                    m.Data[2, 0].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                                    m.Data[0, 1].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                                    m.Data[1, 1].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                                    m.Data[2, 1].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                                    m.Data[0, 2].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                                    m.Data[1, 2].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                                    m.Data[2, 2].ToString("0.000000", NumberFormatInfo.InvariantInfo));
                                    result.Add(new ScasmCommand(sw.ToString()));
                                }
                            }
                        }
                        if (_translationDict != null && _animationDict != null && _animationDict.TryGetValue(ptr, out var value))
                        {
                            Vector3D translation = _translationDict[ptr].GetTransformation(0).GetTranslation();
                            using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
                            {
                                // Header: name, key count, a type code (1 for Rotation, otherwise
                                // 3) and the node's base translation. Then each key follows as
                                // time plus x y z, or as time plus the four quaternion parts.
                                sw.Write("AnimationData( {0} {1} {2} {3} {4} {5} ",
                                        value.Name,
                                        value.Keys.Count,
                                        value.Type == AnimationType.Rotation ? 1 : 3,
                                        translation.X,
                                        translation.Y,
                                        translation.Z
                                    );
                                foreach (AnimationKey ak in value.Keys)
                                {
                                    if (ak is AnimationKeyTranslation akt)
                                        sw.Write(
                                            " {0:0.000000} {1:0.000000} {2:0.000000} {3:0.000000}",
                                            ak.Time, akt.X, akt.Y, akt.Z
                                            );
                                    else if (ak is AnimationKeyRotation akr)
                                        sw.Write(
                                            " {0:0.000000} {1:0.000000} {2:0.000000} {3:0.000000} {4:0.000000}",
                                            ak.Time, akr.QX, akr.QY, akr.QZ, akr.QW
                                            );
                                }
                                sw.Write(" )");
                                result.Add(new ScasmCommand(sw.ToString()));
                            }
                        }
                    }
                    // Skips adding the original SetMatrixIndirect, since its expansion above
                    // replaces it.
                    continue;
                }
                result.Add(sca);
            }
            return result;
        }

        /// <summary>
        /// DICT is made of 28-byte records. A record with a nonzero mark holds an offset, a
        /// variable length and a 16-byte GUID. A record with a zero mark carries 24 characters
        /// appended to the parameter text of the last started offset. A repeated offset is ignored
        /// together with its continuation records.
        /// </summary>
        private void ReadDict(int length)
        {
            var offsetAnimationNameDict = new Dictionary<int, string>();
            var offsetAnimationGuidDict = new Dictionary<int, Guid>();
            int currentStart = -1;
            int count = length / 28;
            bool skip = false;
            for (int i = 0; i < count; i++)
            {
                int mark = _binReader.ReadInt32();
                if (mark != 0)
                {
                    var offset = _binReader.ReadInt32();
                    var offsetName = offset.ToString("X");
                    currentStart = offset;
                    var verLen = _binReader.ReadInt32();
                    var guid = new Guid(_binReader.ReadBytes(16));
                    _offsetVarLengthDict.TryAdd(offset, verLen);
                    // A name found from the GUID alone wins; the GUID-specific lookup below runs
                    // only for offsets still unnamed.
                    string name = FsVariableInfo.Instance.GetNameFromGuid(guid);
                    if (name != null && !_offsetAnimationNameDict.ContainsKey(offset))
                        _offsetAnimationNameDict.Add(offset, name);
                    if (offsetAnimationNameDict.TryAdd(offset, string.Empty))
                    {
                        offsetAnimationGuidDict.Add(offset, guid);
                        skip = false;
                    }
                    else
                    {
                        RaiseLogEvent("Animation with offset " + offsetName + " already defined, skipping this one", EventLogLevel.Warning);
                        skip = true;
                    }
                }
                else
                {
                    // NUL padding is trimmed before the pieces are joined, so a long parameter
                    // spread over several records reads as one string.
                    var part = new string(_binReader.ReadChars(24)).Trim('\0');
                    if (!skip)
                        offsetAnimationNameDict[currentStart] += part;
                }
            }
            foreach (KeyValuePair<int, string> kv in offsetAnimationNameDict)
            {
                if (!_offsetAnimationNameDict.ContainsKey(kv.Key))
                {
                    // For the SIM and CODE GUIDs, ModelDef is searched by parameter text; if
                    // nothing matches, a new animation is registered, and if a match has no
                    // definition, one is added.
                    Guid guid = offsetAnimationGuidDict[kv.Key];
                    string param = kv.Value;
                    string name = null;
                    if (guid == new Guid("0c30f248-0f3c-43ae-83fa-cd29f790aa3e"))  //SIM
                    {
                        name = ModelDef.Instance.FindAnimationSim(param);
                        if (name == null)
                        {
                            name = ModelDef.Instance.AddAnimationSim(Guid.NewGuid(), 100, "Sim", "AutoPlay", param);
                        }
                        else if (!ModelDef.Instance.HasAnimationName(name))
                        {
                            ModelDef.Instance.AddAnimationDef(Guid.NewGuid(), 100, "Sim", "AutoPlay", name);
                        }
                    }
                    else if (guid == new Guid("cfcbf645-206f-456c-a86c-0c0faec544c9"))  //CODE
                    {
                        name = ModelDef.Instance.FindAnimationCode(param);
                        if (name == null)
                        {
                            name = ModelDef.Instance.AddAnimationCode(Guid.NewGuid(), 100, "Sim", "AutoPlay", param);
                        }
                        else if (!ModelDef.Instance.HasAnimationName(name))
                        {
                            ModelDef.Instance.AddAnimationDef(Guid.NewGuid(), 100, "Sim", "AutoPlay", name);
                        }
                    }
                    else
                    {
                        RaiseLogEvent($"Unsupported animation GUID {guid} for parameters {param}", EventLogLevel.Warning);
                    }

                    if (name != null && !_offsetAnimationNameDict.ContainsKey(kv.Key))
                    {
                        _offsetAnimationNameDict.Add(kv.Key, name);
                    }

                }
            }
        }

        /// <summary>
        /// Reads the entry count followed by consecutive 8-byte headers. Each header's vector data
        /// lies at its own start plus its length field, and the position returns to the next header
        /// after reading. Entries are named platform00, platform01 and so on, and reading ends at
        /// the section's end.
        /// </summary>
        private List<ScasmCommand> ReadPlat(int length)
        {
            List<ScasmCommand> scaCommands = new List<ScasmCommand>();
            long checkpoint = _binReader.BaseStream.Position;
            int entryCount = _binReader.ReadInt32();
            // The loop stops early when another 8-byte header would not fit inside the section.
            for (int count = 0; count < entryCount && _binReader.BaseStream.Position + 8 <= checkpoint + length; count++)
            {
                _ = _binReader.ReadInt16();
                int mysteryLength = _binReader.ReadInt16();
                int nrVectors = _binReader.ReadInt16();
                int id = _binReader.ReadInt16();

                using (StringWriter sw = new StringWriter())
                {
                    sw.Write("Platform( platform{0:00} {1} ", count, id);
                    long start = _binReader.BaseStream.Position;
                    _binReader.BaseStream.Position += mysteryLength - 8;
                    for (int i = 0; i < nrVectors; i++)
                    {
                        sw.Write(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} ", _binReader.ReadSingle(), _binReader.ReadSingle(), _binReader.ReadSingle()));
                    }
                    sw.Write(")");
                    scaCommands.Add(new ScasmCommand(sw.ToString()));
                    _binReader.BaseStream.Position = start;
                }
            }
            _binReader.BaseStream.Position = checkpoint + length;
            return scaCommands;
        }

        /// <summary>
        /// A section shorter than 28 bytes holds no records and is skipped. In the 4-byte case, a
        /// following 'M' raises NotAllowedReadException.
        /// </summary>
        private void ReadAtto(int length)
        {
            _attoDict = new Dictionary<string, AttachedObject>();

            if (length < 28)
            {
                _binReader.BaseStream.Position += length;
                if (length == 4)
                {
                    if (_binReader.PeekChar() == 'M')
                        throw new NotAllowedReadException();
                }
                return;
            }

            long checkpoint = _binReader.BaseStream.Position;
            // Each record has 4 skipped bytes, then type, chunk length and string length, then 18
            // more skipped bytes, a body, and 4 trailing bytes. The chunk length counts 24 header
            // bytes plus the body.
            while (_binReader.BaseStream.Position < checkpoint + length)
            {
                _binReader.BaseStream.Position += 4;
                var type = _binReader.ReadUInt16();
                var chunklen = _binReader.ReadUInt16();
                var stringlen = _binReader.ReadUInt16();
                _binReader.BaseStream.Position += 18;
                if (type == 2) // glib
                {
                    AttachedLibraryObject aobj = new AttachedLibraryObject();
                    // A library object body is a 16-byte GUID, a float scale, and a label of
                    // chunklen - stringlen characters.
                    var rest = chunklen - stringlen;
                    aobj.Guid = new Guid(_binReader.ReadBytes(16));
                    aobj.Scale = _binReader.ReadSingle();
                    var label = new string(_binReader.ReadChars(rest)).Trim('\0');
                    aobj.Name = label;
                    // On a duplicate label the first object is kept and later ones are logged and
                    // dropped.
                    if (!_attoDict.TryAdd(label, aobj))
                    {
                        RaiseLogEvent("Attachpoint with duplicate name found, this one skipped: " + label, EventLogLevel.Warning);
                    }
                }
                else if (type == 4) // effect
                {
                    AttachedEffect eff = new AttachedEffect();
                    var rest = chunklen - stringlen;
                    // For chunklen 100 and stringlen 60, the label is 40 characters and the effect
                    // text is 36 characters. The text is split on NUL into a name and parameters,
                    // and parameters default to "0".
                    var param = chunklen - rest - 24;
                    var effectName = new string(_binReader.ReadChars(param)).Trim('\0');
                    var label = new string(_binReader.ReadChars(rest)).Trim('\0');
                    var dummy = effectName.Split(new char[1], StringSplitOptions.RemoveEmptyEntries);
                    eff.EffectName = dummy[0];
                    eff.EffectParameters = dummy.Length > 1 ? dummy[1] : "0";
                    eff.Name = label;
                    if (!_attoDict.TryAdd(label, eff))
                    {
                        RaiseLogEvent("Attachpoint with duplicate name found, this one skipped: " + label, EventLogLevel.Warning);
                    }
                }
                else
                {
                    _binReader.BaseStream.Position += chunklen - 24;
                }
                _binReader.BaseStream.Position += 4;
            }
        }

        /// <summary>
        /// Reads an entry count, then 4-byte entries of node id and offset. Each label is a
        /// NUL-terminated string that starts offset bytes after its own entry. A repeated id keeps
        /// its first label, and the stream ends at the section's end.
        /// </summary>
        private void ReadAtta(int length)
        {
            var checkpoint = _binReader.BaseStream.Position;
            _attaDict = new Dictionary<int, string>();
            int count = _binReader.ReadInt32();
            for (int i = 0; i < count && _binReader.BaseStream.Position + 4 <= checkpoint + length; i++)
            {
                long currentElement = _binReader.BaseStream.Position;
                int id = _binReader.ReadInt16();
                int len = _binReader.ReadInt16();
                var checkpoint2 = _binReader.BaseStream.Position;
                _binReader.BaseStream.Position = currentElement + len;
                char ch;
                string label = "";
                while ((ch = _binReader.ReadChar()) != 0x00)
                    label += ch;
                _attaDict.TryAdd(id, label);
                // Returns to the byte after this entry's 4-byte header, so the next entry is read
                // from the table rather than from the label data.
                _binReader.BaseStream.Position = checkpoint2;
            }
            _binReader.BaseStream.Position = checkpoint + length;
        }

        /// <summary>
        /// Reads a count of 12-byte records: node id, child index, sibling index and 6 skipped
        /// bytes. The child and sibling values are indices into the record list, not node ids.
        /// </summary>
        private void ReadScen()
        {
            var ids = new List<int>();
            var children = new List<int>();
            var siblings = new List<int>();
            int count = _binReader.ReadUInt16();
            for (int i = 0; i < count; i++)
            {
                ids.Add(_binReader.ReadInt16());
                children.Add(_binReader.ReadInt16());
                siblings.Add(_binReader.ReadInt16());
                _binReader.BaseStream.Position += 6;
            }
            // A child's parent is the current node; a sibling's parent is the current node's
            // parent. That parent must already be in the map, so nodes need to be linked before
            // their siblings. For example, records (10, child 1), (20, sibling 2), (30) give 20→10
            // and 30→10.
            _parentList = new Dictionary<int, int> { { ids[0], -1 } };
            for (int i = 0; i < count; i++)
            {
                if (children[i] != -1)
                {
                    _parentList.Add(ids[children[i]], ids[i]);
                }

                if (siblings[i] != -1)
                {
                    _parentList.Add(ids[siblings[i]], _parentList[ids[i]]);
                }
            }
        }

        /// <summary>
        /// Walks the decoded ANIC commands in order. TransformIndirect( index id ) binds a TRAN
        /// matrix to a node. VarBase sets the base offset into ANIP for later commands, and a zero
        /// argument keeps the previous base. AnimateIndirect reads an animation for node argument
        /// 7, from argument 3 bytes past that base.
        /// </summary>
        private void ProcessAnic(List<ScasmCommand> scas)
        {
            _translationDict = new Dictionary<int, Transformation>();
            _animationDict = new Dictionary<int, Animation>();
            long anipRefStart = 0;

            foreach (ScasmCommand sca in scas)
            {
                if (sca.Command == "TransformIndirect")
                {
                    _translationDict.Add(Convert.ToInt32(sca.Arguments[1]), _transformationList[Convert.ToInt32(sca.Arguments[0])]);
                }
                else if (sca.Command == "VarBase")
                {
                    var anipref = Convert.ToInt32(sca.Arguments[0]);
                    if (anipref != 0)
                        anipRefStart = _anicStart - _anipStart + sca.LineNumber + anipref;
                }
                else if (sca.Command == "AnimateIndirect")
                {
                    Transformation translation = new Transformation();
                    Animation animation = new Animation();

                    var anipReader = new BinaryReader(_anipData);
                    var animationId = Convert.ToInt32(sca.Arguments[1]);
                    var animationAnipref = anipRefStart + Convert.ToInt32(sca.Arguments[3]);
                    anipReader.BaseStream.Position = animationAnipref;
                    // The block has a 16-bit type, 68 skipped bytes and a key count. Type 1 keys
                    // are four floats (time, x, y, z); type 3 keys are five floats, with the last
                    // one negated. Any other type yields no keys.
                    var animationType = anipReader.ReadInt16();
                    anipReader.BaseStream.Position += 68;
                    var animationCount = anipReader.ReadInt16();
                    // The name comes from argument 1 looked up among the DICT offsets; without a
                    // match the animation stays unnamed, apart from the special case below.
                    if (_offsetAnimationNameDict.TryGetValue(animationId, out var anim_name))
                        animation.Name = anim_name;
                    else if (animationId == 788) // anim might be lost, add manually
                        animation.Name = "tick18";
                    for (int i = 0; i < animationCount; i++)
                    {
                        if (animationType == 1)
                        {
                            AnimationKey ak = new AnimationKeyTranslation(anipReader.ReadSingle(), anipReader.ReadSingle(), anipReader.ReadSingle(), anipReader.ReadSingle());
                            animation.AddKey(ak);
                        }
                        else if (animationType == 3)
                        {
                            AnimationKey ak = new AnimationKeyRotation(anipReader.ReadSingle(), anipReader.ReadSingle(), anipReader.ReadSingle(), anipReader.ReadSingle(), -anipReader.ReadSingle());
                            animation.AddKey(ak);
                        }
                    }

                    animation.EnsureZeroTimeKey();

                    var idfin = Convert.ToInt32(sca.Arguments[7]);
                    // The first animation and translation stored for a node id win; a translation
                    // already bound through TransformIndirect is not replaced by arguments 4 to 6.
                    _ = _animationDict.TryAdd(idfin, animation);
                    translation.SetTranslation(Converter.ToDouble(sca.Arguments[4]), Converter.ToDouble(sca.Arguments[5]), Converter.ToDouble(sca.Arguments[6]));
                    _ = _translationDict.TryAdd(idfin, translation);
                }
            }
        }

        /// <summary>
        /// Reads count matrices of 16 floats each, with the first index varying fastest. Floats 12
        /// to 14 of a matrix land in Data[0..2,3], which ReplaceIndirect writes out as the
        /// translation.
        /// </summary>
        private void ReadTran(int count)
        {
            _transformationList = new List<Transformation>();
            for (int i = 0; i < count; i++)
            {
                Transformation transformation = new Transformation();
                var matdata = new double[4, 4];
                for (int y = 0; y < 4; y++)
                    for (int x = 0; x < 4; x++)
                        matdata[x, y] = _binReader.ReadSingle();
                transformation.Matrix = new Matrix(matdata);
                _transformationList.Add(transformation);
            }
        }
        #endregion

        /// <summary>
        /// Uses limits set earlier through SetDeflectionLimits, closes the file, and always returns
        /// a Scenery, which is empty when no model was built.
        /// </summary>
        internal override Scenery ReadFormat(string filename, List<string> liveries = null)
        {
            var fileInfo = new FileInfo(filename);
            _binReader = new BinaryReader(fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), System.Text.Encoding.ASCII);
            var model = ReadMdl(_binReader.BaseStream.Length, _deflectionLimits, liveries);
            _binReader.Close();
            var scenery = new Scenery();
            if (model != null)
            {
                scenery.AddItem(model);
            }
            return scenery;
        }

    }
}
