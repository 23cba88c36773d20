using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EvviRex.FSUtils;
using EvviRex.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;

namespace EvviRex.Object.Reader
{
    /// <summary>
    /// Class to read pre-FS2004 .mdl object files
    /// </summary>
    public class Mdl7Reader : ObjectReader
    {
        /// <summary>
        /// Riff files are handed to the FS2004 MDL reader; Other files are decoded as BGL commands.
        /// </summary>
        private enum MdlType
        {
            Riff,
            Other
        }

        private BinaryReader _binReader;
        private List<ScasmCommand> _varDict;

        private readonly Mdl9Reader _mdl9Read;
        private readonly ScasmReader _scaRead;

        #region Public inherited methods

        internal Mdl7Reader(ScasmReader scasmReader, Mdl9Reader mdl9Reader) : base(true, new[]{"mdl"}, new[] { "Pre-FS2004 MDL object" },
            new[] { ShortFormat.Mdl7 }, new[]{ObjectProcessorType.MdlObj, ObjectProcessorType.Animation, ObjectProcessorType.CollisionGeometry}, true)
        {
            _scaRead = scasmReader;
            _mdl9Read = mdl9Reader;
        }

        public override bool CanRead(string filename)
        {
            return CanRead(filename, false);
        }

        public bool CanRead(string filename, bool ignoreCfgCheck)
        {
            if (Path.GetExtension(filename.ToLower()) == ".mdl")
            {
                // A .mdl inside an aircraft folder is left to CfgReader unless ignoreCfgCheck is
                // set.
                if (ignoreCfgCheck || !CfgReader.HasParentCfgFile(filename, out _))
                {
                    // FileShare.ReadWrite allows the check while another program holds the file
                    // open. Only the first two characters are compared with "MZ".
                    _binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
                    string start = new string(_binReader.ReadChars(2));
                    _binReader.Close();

                    //check the file signature
                    if (start == "MZ") return true;
                }
            }
            return false;
        }

        public override void CleanUp()
        {
            _scaRead.CleanUp();
            _mdl9Read.CleanUp();
            _binReader?.Close();
            _binReader = null;
            _varDict = null;
        }

        public List<ScasmCommand> DecodeToSca(string filename)
        {
            _varDict = new List<ScasmCommand>();
            _binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);

            if (LocateStartOfObject() == MdlType.Other)
            {
                return DecodeScaOtherMdl();
            }

            return DecodeScaRiffMdl();
        }

        #endregion

        private List<ScasmCommand> DecodeScaRiffMdl()
        {
            _binReader.ReadChars(4); //skip first 4 bytes
            uint size = _binReader.ReadUInt32();

            // The 8 bytes just read (the tag and size) are rewound so the FS2004 reader sees the
            // whole RIFF chunk from its start.
            _binReader.BaseStream.Position -= 8; //now jump back to beginning
            return _mdl9Read.DecodeToSca(_binReader, size);
        }

        private List<ScasmCommand> DecodeScaOtherMdl()
        {
            MemoryStream mem = new MemoryStream();

            // The rest of the file from the current position is copied. The int cast assumes the
            // rest is under 2 GB.
            int bytesToRead = (int)(this._binReader.BaseStream.Length - this._binReader.BaseStream.Position);
            mem.Write(_binReader.ReadBytes(bytesToRead), 0, bytesToRead);

            //Create dictionary with commands to be decoded
            _binReader.Close();
            BglDecoder dec = new BglDecoder();
            List<ScasmCommand> comDict = dec.DecodeMemoryStream(mem);
            comDict.InsertRange(0, this._varDict);
            return comDict;
        }

        #region Internal methods

        //Reads the beginning of the file, looking for various MDL headers. Stops reading once a valid header has been found
        //If the valid header was not RIFF, the rest of the headers are read and VariableDict added
        //If the file has a VariableDict, the datatypes for each variable index will be stored

        internal override Scenery ReadFormat(string filename, List<string> liveries = null)
        {
            _varDict = new List<ScasmCommand>();
            _binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);

            if (LocateStartOfObject() == MdlType.Other)
            {
                return ReadOtherMdl(liveries);
            }

            return ReadRiffMdl(liveries);
        }

        #endregion

        #region Mdl Readers

        private Scenery ReadRiffMdl(List<string> liveries)
        {
            _binReader.ReadChars(4); //skip first 4 bytes
            uint size = _binReader.ReadUInt32();

            _binReader.BaseStream.Position -= 8; //now jump back to beginning

            ObjectModel objMod = _mdl9Read.ReadStream(_binReader, size, liveries);

            _mdl9Read.CleanUp(); //don't keep it in memory

            Scenery scen = new Scenery();
            scen.AddItem(objMod);
            return scen;
        }

        private Scenery ReadOtherMdl(List<string> liveries)
        {
            Scenery scen = new Scenery();

            MemoryStream mem = new MemoryStream();

            int bytesToRead = (int)(this._binReader.BaseStream.Length - this._binReader.BaseStream.Position);
            mem.Write(_binReader.ReadBytes(bytesToRead), 0, bytesToRead);

            //Create dictionary with commands to be decoded
            _binReader.Close();
            BglDecoder dec = new BglDecoder();
            List<ScasmCommand> comDict = dec.DecodeMemoryStream(mem);

            // Variable dictionary entries are put first so their VarDict commands come before the
            // commands that use them.
            comDict.InsertRange(0, this._varDict);

            if (ObjectReaderSettings.Default.DebugMode == true)
            {
                foreach (ScasmCommand cmd in comDict)
                {
                    RaiseLogEvent(cmd.ToString());
                }
            }

            // An empty command list returns an empty Scenery rather than null.
            if (comDict.Count > 0)
            {
                scen = this._scaRead.ProcessCommandList(comDict, false, liveries);

                _scaRead.CleanUp(); //Don't allow it to keep things in memory
            }
            return scen;
        }

        #endregion


        private MdlType LocateStartOfObject()
        {
            MdlType retVal = MdlType.Other;

            _binReader.BaseStream.Position = 0;

            // Values are read as little-endian 16-bit pairs: 118/58 is "v:", 17987/12883 is
            // "CFS2", and 18770/17990 is "RIFF".
            int byte1 = _binReader.ReadInt16();

            bool foundVarDict = false;
            while (_binReader.BaseStream.Position < _binReader.BaseStream.Length)
            {
                int byte2 = _binReader.ReadInt16();

                if ((byte1 == 118 && byte2 == 58) //'v:
                    || (foundVarDict && byte2 == 58)) //first data after VarDict is garbage
                {
                    retVal = MdlType.Other;
                    break;
                }

                if (byte1 == 17987 && byte2 == 12883)
                {
                    //'CFS2', followed by the variable dictionary
                    foundVarDict = true;
                    if (TryReadVariableDict())
                    {
                        //found dictionary, keep looking for the start of the data
                        byte1 = byte2;
                        continue;
                    }

                    retVal = MdlType.Other;
                    break;
                }
                if (byte1 == 18770 && byte2 == 17990)
                {
                    //'RI', as in RIFF header
                    retVal = MdlType.Riff;
                    break;
                }

                byte1 = byte2;
            }

            //read remainder of 10 bytes before main data
            if (retVal == MdlType.Other)
                _binReader.ReadBytes(10);
            else
                _binReader.BaseStream.Position -= 4; //stay inside "RIFF"

            return retVal;
        }

        /// <summary>
        /// Attempts to read variable dictionary. Returns true if dictionary found and read, false if it could not be initialised
        /// </summary>
        /// <returns></returns>
        private bool TryReadVariableDict()
        {
            // Four bytes are skipped before the candidate size values are probed.
            _binReader.ReadBytes(4); //skip "VariableDict"

            bool found = false;
            do
            {
                //check if we have valid header
                uint size = _binReader.ReadUInt32();

                // Each entry is 28 bytes (seven 4-byte fields), so a size of 60 holds (60 - 4) /
                // 28 = 2 entries.
                if (size > 4 && //need at least this size, i.e. not an empty dict
                    (size - 4) % (4 * 7) == 0 && //needs to be a multiple of the size of a dict entry
                    size < 4096) //some reasonable maximum number of elements in the dict
                {
                    found = true;

                    ReadVarDict((size - 4) / (4 * 7));
                }
                // This value ends the search without finding a dictionary; the position is moved
                // back 14 bytes before returning false.
                if (size == 0x64008E)
                {
                    //end of VarDict
                    _binReader.BaseStream.Position -= 14;
                    break;
                }
            } while (!found);
            return found;
        }

        /// <summary>
        /// Once the start of the variable dictionary has been found, this reads it and stores it in the dictionary
        /// </summary>
        /// <param name="count"></param>
        private void ReadVarDict(uint count)
        {
            for (int i = 0; i < count; i++)
            {
                // Each 28-byte entry holds a zero field, a data type, a variable id and a 16-byte
                // GUID. A GUID with no known name becomes "unknown".
                _ = _binReader.ReadUInt32(); //zero
                uint dataType = _binReader.ReadUInt32();
                uint varId = _binReader.ReadUInt32();
                Guid guid = new Guid(_binReader.ReadBytes(16));

                string varName = FsVariableInfo.Instance.GetNameFromGuid(guid) ?? "unknown";

                var scasmCommand = new ScasmCommand($"VarDict( {dataType:X} {varId} {varName} )");
                _varDict.Add(scasmCommand);
            }
        }
    }
}
