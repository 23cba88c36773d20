/*
 * Walks the section tables of a bgl file to collect one ObjectStatistics per model record.
 * ReadStatistics checks the header through CanRead, then descends section, subsection and record
 * tables. Each level saves the stream position, seeks to its child table and restores the
 * position, so the next entry of its own table is read in turn. The reader, file name, name
 * dictionary and result list are instance fields shared by all these steps, so calls on one
 * instance must not overlap.
 */
namespace EvviRex.Utils.FS;

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// It reads statistics of the 3d models used in a FSX bgl-file.
/// </summary>
public class BglXStatsReader
{
    /// <summary>
    /// GUID-to-name hints read from the text file beside the bgl; used only when the model data
    /// gives no name of its own.
    /// </summary>
    private Dictionary<Guid, string> _nameDict;
    private List<ObjectStatistics> _stats;
    private BinaryReader _binReader;
    private string _filename;

    /// <summary>
    /// Checks, whether the the bgl-file can be read.
    /// </summary>
    /// <param name="filename">The name of the bgl-file.</param>
    /// <returns>True if the file can be read, otherwise false.</returns>
    private bool CanRead(string filename)
    {
        if (Path.GetExtension(filename.ToLower()) != ".bgl")
        {
            return false;
        }

        int beginMarker = 0;
        int bglMarker = 0;
        // FileShare.ReadWrite lets the file be read while another process holds it open; this
        // reader is closed again before ReadStatistics opens its own.
        _binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
        // A file of four bytes or fewer leaves both markers at 0 and is rejected.
        if (_binReader.BaseStream.Length > 4)
        {
            beginMarker = _binReader.ReadUInt16();
            bglMarker = _binReader.ReadUInt16();
        }
        _binReader.Close();

        return (beginMarker == 0x201 && bglMarker == 0x1992);
    }

    /// <summary>
    /// Reads the statistics of the 3d models used in a bgl-file.
    /// It works similar to the approach in FSX, to find the models.
    /// </summary>
    /// <param name="filename">The name of the bgl-file.</param>
    /// <returns>The statistics in a list.</returns>
    public List<ObjectStatistics> ReadStatistics(string filename)
    {
        if (!CanRead(filename))
        {
            return new List<ObjectStatistics>();
        }

        _stats = new List<ObjectStatistics>();
        _filename = filename;
        _nameDict = BglNameDictionary.ReadNameDict(filename);
        _binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);

        ushort header = _binReader.ReadUInt16();
        ushort marker = _binReader.ReadUInt16();
        uint bglFileSize = _binReader.ReadUInt32();

        // After the 8 bytes just read and these 12, the section count sits at offset 20; the
        // 32-byte skip below puts the first section entry at offset 56.
        _binReader.BaseStream.Position += 12;
        uint numSectionPointers = _binReader.ReadUInt32();

        _binReader.BaseStream.Position += 32;
        for (int sect = 0; sect < numSectionPointers; sect++)
        {
            ReadSection();
        }
        _binReader.Close();

        return _stats;
    }

    private void ReadSection()
    {
        // Each section entry is 20 bytes and all of them are read before the type test, so the
        // stream lands on the next entry whatever the type; only type 0x2b is descended into.
        uint type = _binReader.ReadUInt32();
        _binReader.BaseStream.Position += 4;
        uint numSubSecPointers = _binReader.ReadUInt32();
        uint offsetSubSections = _binReader.ReadUInt32();
        _ = _binReader.ReadUInt32();

        if (type == 0x2b)
        {
            long removePoint = _binReader.BaseStream.Position;
            _binReader.BaseStream.Position = offsetSubSections;
            ReadModelDataSection(numSubSecPointers);
            _binReader.BaseStream.Position = removePoint;
        }
        else
        {
            return;
        }
    }

    private void ReadModelDataSection(uint numSubSectionPointers)
    {
        for (int i = 0; i < numSubSectionPointers; i++)
        {
            ReadModelDataSubSection();
        }
    }

    private void ReadModelDataSubSection()
    {
        _ = _binReader.ReadUInt32();
        uint numRecords = _binReader.ReadUInt32();
        uint offsetRecords = _binReader.ReadUInt32();
        _ = _binReader.ReadUInt32();

        long removePoint = _binReader.BaseStream.Position;
        _binReader.BaseStream.Position = offsetRecords;

        for (int i = 0; i < numRecords; i++)
        {
            ReadModelDataRecord(offsetRecords);
        }
        _binReader.BaseStream.Position = removePoint;
    }

    private void ReadModelDataRecord(uint subSectionOffset)
    {
        Guid guid = new Guid(_binReader.ReadBytes(0x10));
        uint recordOffset = _binReader.ReadUInt32();
        uint recordSize = _binReader.ReadUInt32();

        long removePoint = _binReader.BaseStream.Position;
        // Record offsets are relative to the start of the record table, e.g. a table at 4096 and a
        // record offset of 200 put the model bytes at 4296.
        _binReader.BaseStream.Position = subSectionOffset + recordOffset;
        ObjectStatistics? s = ReadObjectStats(recordSize, guid);
        if (s != null)
        {
            _stats.Add(s);
        }
        _binReader.BaseStream.Position = removePoint;
    }

    private ObjectStatistics? ReadObjectStats(uint mdlSize, Guid guid)
    {
        // Only mdlSize bytes are copied into a separate stream, so MdlStatsReader cannot read past
        // the record; Convert.ToInt32 throws OverflowException for sizes above int.MaxValue.
        using var binReader = new BinaryReader(new MemoryStream(_binReader.ReadBytes(Convert.ToInt32(mdlSize))));
        var stats = new MdlStatsReader();
        var s = stats.GetStatistics(binReader, _filename);
        if (s == null)
        {
            return null;
        }

        s!.Guid = guid;
        // A name already set by MdlStatsReader is kept; otherwise the dictionary hint is used,
        // else the file name plus a three-digit counter, e.g. 'airport.bgl' with four models
        // already collected gives 'airport005'.
        s.Name ??= _nameDict != null && _nameDict.TryGetValue(s.Guid, out var hint)
            ? hint
            : $"{Path.GetFileNameWithoutExtension(_filename)}{_stats.Count + 1:000}";
        return s;
    }
}
