/*
 * Reads object statistics out of a .bgl file by walking its binary section table and handing each
 * embedded record's bytes to MDLStatsReader. ReadStatistics first calls CanRead to check the
 * extension and the two leading UInt16 values. It then calls ReadNameDict, which fills nameDict
 * from a text file beside the BGL. Each record found in type 43 subsections becomes an
 * ObjectStatistics tagged with its GUID. Where no name comes from the record, one is taken from
 * nameDict or generated from the file name.
 */
using EvviRex.FSUtils;
using EvviRex.ObjectModel3D;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace EvviRex.ObjectReader {
  public class BGLXStatsReader {
    private BinaryReader binReader;
    private Dictionary<Guid, string> nameDict;

    /// <summary>
    /// Returns true only for a .bgl extension, ignoring case, whose first two UInt16 values are 513
    /// and 6546; a file of 4 bytes or fewer leaves both at zero and is rejected.
    /// </summary>
    public bool CanRead(string filename) {
      if (Path.GetExtension(filename.ToLower()) == ".bgl") {
        UInt16 bglHeader = 0;
        UInt16 bglIndex2 = 0;
        BinaryReader rdr = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
        if (rdr.BaseStream.Length > 4) {
          bglHeader = rdr.ReadUInt16();
          bglIndex2 = rdr.ReadUInt16();
        }
        rdr.Close();
        if (bglHeader == 513 && bglIndex2 == 6546)
          return true;
        else
          return false;
      } else
        return false;
    }

    /// <summary>
    /// Only lines that pass StartsWithGUID are used; each is split at its first space into a GUID
    /// and a name, and the first name seen for a GUID is kept.
    /// </summary>
    private void ReadNameDict(string filename) {
      try {
        string ntname = FindNameTXT(filename);
        if (ntname != null) {
          nameDict = new Dictionary<Guid, string>();
          StreamReader ntReader = new StreamReader(ntname);
          while (!ntReader.EndOfStream) {
            String currLine = ntReader.ReadLine();
            currLine = currLine.Trim();
            if (StartsWithGUID(currLine)) {
              // A matching line with no space makes IndexOf return -1 and Substring throw, and the
              // catch then sets nameDict to null, so every record gets a generated name.
              int gdlen = currLine.IndexOf(' ');
              string sgid = currLine.Substring(0, gdlen);
              string sname = currLine.Substring(gdlen + 1);
              Guid nkey = new Guid(GUIDConverter.FS2004toFSX(sgid));
              if (!nameDict.ContainsKey(nkey))
                nameDict.Add(nkey, sname);
            }
          }
          ntReader.Close();
        }
      } catch {
        nameDict = null;
      }
    }

    /// <summary>
    /// Checks only the first 32 characters for 0-9 or A-F after upper-casing, so lower-case hex
    /// passes; ':' and 'G' are the exclusive upper bounds of the two ranges.
    /// </summary>
    private bool StartsWithGUID(string line) {
      string lneUp = line.ToUpper();
      if (lneUp.Length > 32 && !lneUp.StartsWith("#")) {
        for (int i = 0; i < 32; i++)
          if ((lneUp[i] < '0' || lneUp[i] >= ':') && (lneUp[i] < 'A' || lneUp[i] >= 'G'))
            return false;
        return true;
      } else
        return false;
    }

    /// <summary>
    /// Tries the BGL path with a .txt extension, then the same path with spaces replaced by '+',
    /// and returns null if neither exists.
    /// </summary>
    private string FindNameTXT(string filename) {
      string ntname = Path.ChangeExtension(filename, ".txt");
      if (File.Exists(ntname)) {
        return ntname;
      } else {
        string ntname2 = ntname.Replace(' ', '+');
        if (File.Exists(ntname2)) {
          return ntname2;
        } else
          return null;
      }
    }

    public List<ObjectStatistics> ReadStatistics(string filename) {
      List<ObjectStatistics> readStats = new List<ObjectStatistics>();
      if (CanRead(filename)) {
        ReadNameDict(filename);
        binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
        UInt16 bgHeader = binReader.ReadUInt16();
        UInt16 bgIndex2 = binReader.ReadUInt16();
        if (bgHeader == 513 && bgIndex2 == 6546) {
          binReader.ReadUInt32();
          binReader.BaseStream.Position = binReader.BaseStream.Position + 12;
          // The subsection count follows skipped header bytes; each later table entry is 20 bytes,
          // of which type, count, offset and size are read.
          uint subsects = binReader.ReadUInt32();
          binReader.BaseStream.Position = binReader.BaseStream.Position + 32;
          for (int sni = 0; sni < subsects; sni++) {
            uint subSubSecType = binReader.ReadUInt32();
            binReader.BaseStream.Position = binReader.BaseStream.Position + 4;
            uint ivalue = binReader.ReadUInt32();
            uint offset = binReader.ReadUInt32();
            uint size = binReader.ReadUInt32();
            // Saves the table position so the walk can resume at the next entry after jumping to
            // this subsection's data.
            long tmpRet = binReader.BaseStream.Position;
            if (subSubSecType == 43) {
              binReader.BaseStream.Position = offset;
              for (int i = 0; i < ivalue; i++) {
                binReader.ReadUInt32();   // cidRecordNumber
                uint nRecords = binReader.ReadUInt32();   // nRecords
                uint VTableOffset = binReader.ReadUInt32();
                binReader.ReadUInt32();
                long tmpRet2 = binReader.BaseStream.Position;
                binReader.BaseStream.Position = VTableOffset;
                for (int j = 0; j < nRecords; j++) {
                  // Each record holds a 16-byte GUID, an offset relative to VTableOffset and a
                  // byte size; for example, VTableOffset 1000 and carrierItemOffset 40 give
                  // position 1040.
                  Guid itemGUID = new Guid(binReader.ReadBytes(16));
                  uint carrierItemOffset = binReader.ReadUInt32();
                  uint carrierSize = binReader.ReadUInt32();
                  long tmpRet3 = binReader.BaseStream.Position;
                  binReader.BaseStream.Position = VTableOffset + carrierItemOffset;
                  // The record bytes are copied into a memory stream, so MDLStatsReader reads a
                  // buffer that starts at zero instead of the file stream.
                  using (BinaryReader BinReaderCarrier = new BinaryReader(new MemoryStream(binReader.ReadBytes(Convert.ToInt32(carrierSize))))) {
                    MDLStatsReader strt = new MDLStatsReader();
                    ObjectStatistics stat = strt.GetStatistics(BinReaderCarrier, filename);
                    if (stat != null) {
                      stat.GUID = itemGUID;
                      readStats.Add(stat);
                      if (stat.Name == null) {
                        if (nameDict != null && nameDict.ContainsKey(stat.GUID))
                          stat.Name = nameDict[stat.GUID];
                        else
                          stat.Name = Path.GetFileNameWithoutExtension(filename) + readStats.IndexOf(stat).ToString("00");
                      }
                    }
                  }
                  // Restores the record-table position saved before the jump, so the next record
                  // is read from the table.
                  binReader.BaseStream.Position = tmpRet3;
                }
                binReader.BaseStream.Position = tmpRet2;
              }
              binReader.BaseStream.Position = tmpRet;
            }
          }
        }
        binReader.Close();
      }
      return readStats;
    }
  }
}
