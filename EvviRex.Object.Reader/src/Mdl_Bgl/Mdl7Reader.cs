/*
 * Reads MDL files whose first two characters are "MZ" by scanning for where the object data
 * begins. A RIFF marker sends the stream to Mdl9Reader; otherwise the remaining bytes are decoded
 * by BglDecoder into SCASM commands, which ScasmReader turns into a Scenery. Variable dictionary
 * entries met during the scan become VarDict commands placed ahead of the decoded ones.
 * DecodeToSca follows the same path but returns the commands.
 */
using System.Text;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Object.Reader.Scasm;
using EvviRex.Utils.FS;

namespace EvviRex.Object.Reader.Mdl_Bgl
{
  public class Mdl7Reader : ObjectReader
  {
    /// <summary>
    /// The scan leaves this positioned at the object start that the Riff and Other paths read from.
    /// </summary>
    private BinaryReader? _binReader;
    private List<ScasmCommand>? _varDict;
    private readonly Mdl9Reader _mdl9Read;
    private readonly ScasmReader _scaRead;

    internal Mdl7Reader(ScasmReader scasmReader, Mdl9Reader mdl9Reader)
      : base(true, new[] { "mdl" }, new[] { "Pre-FS2004 MDL object" },
             new[] { ShortFormat.MDL_7 },
             [
               ObjectProcessorType.SetAlphaTextures,
               ObjectProcessorType.SetFinalAlpha
             ],
             true, TextureLayoutStyle.FS_P3D, false, false)
    {
      _scaRead = scasmReader;
      _mdl9Read = mdl9Reader;
    }

    public override bool CanRead(string filename)
    {
      return CanRead(filename, false);
    }

    /// <summary>
    /// Files with a parent cfg are declined unless ignoreCfgCheck is set, leaving them to
    /// CfgReader. A file shorter than two characters gives a shorter string and is rejected.
    /// </summary>
    public bool CanRead(string filename, bool ignoreCfgCheck)
    {
      if (Path.GetExtension(filename.ToLower()) == ".mdl")
      {
        if (!ignoreCfgCheck &&
            CfgReader.HasParentCfgFile(filename, out _)) return false;
        var fileInfo = new FileInfo(filename);
        _binReader = new BinaryReader(fileInfo.Open(FileMode.Open,
                                                    FileAccess.Read,
                                                    FileShare.ReadWrite),
                                      Encoding.ASCII);
        var testString = new string(_binReader.ReadChars(2));
        _binReader.Close();
        if (testString == "MZ")
        {
          return true;
        }
      }

      return false;
    }

    internal override void CleanUp()
    {
      _scaRead.CleanUp();
      _mdl9Read.CleanUp();
      _binReader?.Close();
      _binReader = null;
      _varDict = null;
    }

    public List<ScasmCommand> DecodeToSca(string filename)
    {
      _varDict = [];
      var fileInfo = new FileInfo(filename);
      _binReader = new BinaryReader(fileInfo.Open(FileMode.Open, FileAccess.Read,
                                                  FileShare.ReadWrite),
                                    Encoding.ASCII);
      var type = LocateStartOfObject();
      if (type == MdlType.Other)
      {
        return DecodeScaOtherMdl();
      }

      return DecodeScaRiffMdl();
    }

    private List<ScasmCommand> DecodeScaRiffMdl()
    {
      // Reads the 4-byte tag and the 32-bit length, then rewinds 8 bytes so Mdl9Reader starts at
      // the tag with the length known.
      _binReader!.ReadChars(4);
      var objectLength = _binReader.ReadUInt32();
      _binReader.BaseStream.Position -= 8;
      return _mdl9Read.DecodeToSca(_binReader, objectLength);
    }

    private List<ScasmCommand> DecodeScaOtherMdl()
    {
      var stream = new MemoryStream();
      // Everything from the scan's final position to the end of file is copied, so that position
      // decides where decoding starts.
      var objectLength = (int)(_binReader!.BaseStream.Length
                               - _binReader.BaseStream.Position);
      stream.Write(_binReader.ReadBytes(objectLength), 0, objectLength);
      _binReader.Close();
      BglDecoder decoder = new BglDecoder();
      var sca = decoder.DecodeMemoryStream(stream);
      sca.InsertRange(0, _varDict!);
      return sca;
    }

    internal override Scenery ReadFormat(string filename,
                                         List<string>? liveries = null)
    {
      _varDict = [];

      var fileInfo = new FileInfo(filename);
      _binReader = new BinaryReader(fileInfo.Open(FileMode.Open, FileAccess.Read,
                                                  FileShare.ReadWrite),
                                    Encoding.ASCII);
      var type = LocateStartOfObject();
      if (type == MdlType.Other)
      {
        return ReadOtherMdl(liveries);
      }

      return ReadRiffMdl(liveries);
    }
    
    private Scenery ReadRiffMdl(List<string>? liveries)
    {
      _binReader!.ReadChars(4);
      var objectLength = _binReader.ReadUInt32();
      _binReader.BaseStream.Position -= 8;
      var om = _mdl9Read.ReadStream(_binReader, objectLength, liveries);
      _mdl9Read.CleanUp();
      Scenery s = new Scenery();
      s.AddItem(om);
      return s;
    }

    private Scenery ReadOtherMdl(List<string>? liveries)
    {
      Scenery scenery = new Scenery();
      MemoryStream stream = new MemoryStream();
      var objectLength = (int)(_binReader!.BaseStream.Length
                               - _binReader.BaseStream.Position);
      stream.Write(_binReader.ReadBytes(objectLength), 0, objectLength);
      _binReader.Close();
      BglDecoder decoder = new BglDecoder();
      var sca = decoder.DecodeMemoryStream(stream);
      sca.InsertRange(0, _varDict!);
      if (ObjectReaderSettings.Default.DebugMode)
      {
        foreach (var command in sca)
        {
          RaiseLogEvent(command.ToString(), EventLogLevel.Information);
        }
      }

      // With no commands, an empty Scenery is returned.
      if (sca.Count > 0)
      {
        scenery = _scaRead.ProcessCommandList(sca, false, liveries);
        _scaRead.CleanUp();
      }

      return scenery;
    }

    /// <summary>
    /// Scans 16-bit little-endian words from the start, two bytes at a time, so markers are only
    /// seen at even offsets. It stops at a single-instance or RIFF marker or a failed dictionary
    /// read; reaching the end without a match also gives Other.
    /// </summary>
    private MdlType LocateStartOfObject()
    {
      var mdlType = MdlType.Other;
      _binReader!.BaseStream.Position = 0;

      var prev = _binReader.ReadInt16();
      // Correction for files which have no VariableDictionary heading
      bool varDictFound = false;
      while (_binReader.BaseStream.Position < _binReader.BaseStream.Length)
      {
        var curr = _binReader.ReadInt16();
        
        // Single Instance
        if (prev == 0x76 && curr == 0x3A || (varDictFound && curr == 0x3A))
        {
          mdlType = MdlType.Other;
          break;
        }

        // VariableDictionary Start
        if (prev == 0x4643 && curr == 0x3253)
        {
          varDictFound = true;
          // On success the stream has moved past the dictionary entries and scanning resumes
          // there.
          if (TryReadVariableDict())
          {
            prev = curr;
            continue;
          }

          mdlType = MdlType.Other;
          break;
        }

        // RIFF formatting
        if (prev == 0x4952 && curr == 0x4646)
        {
          mdlType = MdlType.Riff;
          break;
        }

        prev = curr;
      }
      // Other skips 10 more bytes and decoding starts there; Riff steps back 4 bytes to the first
      // marker word.
      if (mdlType == MdlType.Other)
      {
        _binReader.ReadBytes(10);
      }
      else
      {
        _binReader.BaseStream.Position -= 4;
      }

      return mdlType;
    }    
  
    /// <summary>
    /// Skips the four bytes after the identifier, then reads 32-bit values until one fits a
    /// dictionary length: above 4, below 4096, and 4 more than a multiple of 28, the entry size in
    /// ReadVarDict. For 60 that gives (60-4)/28 = 2 entries. If the end value comes first, the
    /// stream rewinds 14 bytes and false is returned.
    /// </summary>
    private bool TryReadVariableDict()
    {
      // Check there is a length stated, discount length of first identifier
      var varDictLength = _binReader!.ReadBytes(4);
      var found = false;
      do
      {
        var value = _binReader.ReadUInt32();
        if (value > 4 && ((value - 4) % 28) == 0 && value < 4096)
        {
          found = true;
          ReadVarDict((value - 4) / 28);
        }
        // Finished reading
        if (value == 0x64008E)
        {
          _binReader.BaseStream.Position -= 14;
          break;
        }
      } while (!found);

      return found;
    }

    /// <summary>
    /// Each 28-byte entry is an ignored 32-bit value, two 32-bit fields and a 16-byte GUID looked
    /// up in FsVariableInfo ("unknown" if absent), giving e.g. VarDict( 1A 3 name ) with the first
    /// field in hex.
    /// </summary>
    private void ReadVarDict(uint count)
    {
      for (var i = 0; i < count; i++)
      {
        _ = _binReader!.ReadUInt32();
        var field1 = _binReader.ReadUInt32();
        var field2 = _binReader.ReadUInt32();
        var guid = _binReader.ReadBytes(16);
        var guidStr = new Guid(guid);
        var name = FsVariableInfo.Instance.GetNameFromGuid(guidStr) ?? "unknown";
        var command =
          new ScasmCommand($"VarDict( {field1:X} {field2} {name} )");
        _varDict!.Add(command);
      }
    }
    
    private enum MdlType
    {
      Riff,
      Other
    }
  }
}
