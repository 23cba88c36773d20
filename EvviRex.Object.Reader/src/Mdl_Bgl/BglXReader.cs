/*
 * Reads a BGL scenery file with a fixed header and collects its object models, placements,
 * effects, sim objects, car parkings and exclusion rectangles into one Scenery. ReadFormat walks
 * the section table, ReadSection and ReadSubSection jump to each block and dispatch on the section
 * type, and the record readers parse fields in file order. All of them share one BinaryReader
 * whose position is the parse cursor, so each jump saves and restores it. Embedded MDL blobs are
 * copied into memory and handed to the MdlReader, which is cleaned up after every object. An
 * optional GUID filter limits which models are read.
 */
using System.Text;
using System.Windows.Forms;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Utils.FS;

namespace EvviRex.Object.Reader.Mdl_Bgl;

public class BglXReader : ObjectReader
{
    /// <summary>
    /// Bit values tested one by one in ParseSceneryObject; any combination may be set.
    /// </summary>
    [Flags]
    private enum SceneryObjectFlags : ushort
    {
        None = 0,
        AltIsAgl = 1,
        NoAutogenSuppression = 2,
        NoCrash = 4,
        NoFog = 8,
        NoShadow = 0x10,
        NoZWrite = 0x20,
        NoZTest = 0x40
    }

    /// <summary>
    /// Values are compared with the 16-bit opcode at the start of each placement record; the FS2004
    /// variants are read without the 16-byte instance id.
    /// </summary>
    private enum BglCompOpcodes
    {
        LibraryObjectFs2004 = 2,
        EffectFs2004 = 4,
        LibraryObject = 11,
        Effect = 13,
        Beacon = 17,
        CarParking = 22,
        SimObject = 25
    }

    /// <summary>
    /// Shared cursor for every parse method; methods that jump elsewhere must put the position back
    /// before returning.
    /// </summary>
    private BinaryReader _binReader;
    private Dictionary<Guid, string> _nameDict;
    private readonly MdlReader _mdlReader;
    private DataModel.Scenery _scenery;
    private string _filename;
    /// <summary>
    /// An empty list means no filtering: every model record is read.
    /// </summary>
    private List<Guid> _filterOnGuid = [];

    /// <summary>
    /// Reads only the first two 16-bit values; a file of 4 bytes or fewer leaves both at 0 and is
    /// rejected.
    /// </summary>
    public override bool CanRead(string filename)
    {
        if (Path.GetExtension(filename.ToLower()) != ".bgl") return false;
        int sceneryId = 0;
        int version = 0;
        _binReader =
            new BinaryReader(
                new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
        if (_binReader.BaseStream.Length > 4)
        {
            sceneryId = _binReader.ReadUInt16();
            version = _binReader.ReadUInt16();
        }

        _binReader.Close();
        // Both header values must match exactly for the file to be accepted.
        return sceneryId == 0x201 && version == 0x1992;
    }

    /// <summary>
    /// Resets all per-file state so the same instance can read another file, and clears the GUID
    /// filter back to "read everything".
    /// </summary>
    internal override void CleanUp()
    {
        _mdlReader.CleanUp();
        _binReader?.Close();
        _binReader = null;
        _nameDict = null;
        _scenery = null;
        _filename = null;
        _filterOnGuid = [];
    }

    internal BglXReader(MdlReader mdlReader) : base(true, ["bgl"],
        ["BGLComp BGL file"], [ShortFormat.BGL_X], [], true, default, false, false)
    {
        _mdlReader = mdlReader;
    }

    /// <summary>
    /// Validates the header again, optionally asks the user for a GUID filter, then reads the
    /// section table that starts after a 56-byte header (2+2+4 bytes, 12 skipped, 4-byte section
    /// count, 32 skipped).
    /// </summary>
    internal override DataModel.Scenery ReadFormat(string filename, List<string> liveries = null)
    {
        if (!CanRead(filename))
        {
            RaiseLogEvent("This is not a supported BGL file", EvviRex.Interfaces.Events.EventLogLevel.Error);
            return new DataModel.Scenery();
        }

        if (ObjectReaderSettings.Default.SaveMDLFiles)
        {
            RaiseLogEvent("The option to decompile the BGL file into MDL files is enabled",
                EvviRex.Interfaces.Events.EventLogLevel.Information);
        }

        // The filter must be set before any model record is read, because ReadModelDataRecord
        // checks it.
        if (ObjectReaderSettings.Default.SelectObjects) SelectObjectFilter(filename);

        _scenery = new DataModel.Scenery();
        // Loaded before parsing so ReadMdlObject can name models that carry no name of their own.
        _nameDict = BglNameDictionary.ReadNameDict(filename);
        _binReader =
            new BinaryReader(
                new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
        _filename = filename;
        _binReader.ReadUInt16(); // scenery Id
        _binReader.ReadUInt16(); // version
        _binReader.ReadUInt32(); // file size in bytes
        _binReader.BaseStream.Position += 12; // reserved: language ID + unknown
        var numberSections = _binReader.ReadUInt32();
        _binReader.BaseStream.Position += 32; // possible padding section

        for (var i = 0; i < numberSections; ++i)
        {
            // Each section header is 20 bytes; fewer remaining bytes means the count overstates
            // the file, and the partial scenery is returned.
            if (_binReader.BaseStream.Length - _binReader.BaseStream.Position < 20)
            {
                RaiseLogEvent("BGL file is corrupt, reading will stop", EvviRex.Interfaces.Events.EventLogLevel.Error);
                return _scenery;
            }

            ReadSection();
        }

        _binReader.Close();
        RaiseLogEvent(
            $"Read {_scenery.ObjectModelList.Count} object models, {_scenery.PlacementList.Count} object placements, {_scenery.EffectList.Count} effect placements",
            EvviRex.Interfaces.Events.EventLogLevel.Information);
        return _scenery;
    }

    /// <summary>
    /// Fills the GUID filter from a selection dialog built from the file's model statistics;
    /// cancelling leaves the previous filter in place.
    /// </summary>
    private void SelectObjectFilter(string filename)
    {
        var statsReader = new BglXStatsReader();
        var objectStats = statsReader.ReadStatistics(filename);
        var filterForm = new Utils.SelectGuidForm(objectStats.ToDictionary(p => p.Guid.ToString(), p => p.Name), true);
        // The form returns the chosen GUIDs as one ';'-separated string, which is split and parsed
        // into the filter list.
        if (filterForm.ShowDialog() == DialogResult.OK)
            _filterOnGuid = filterForm.Guid.Split(';').Select(Guid.Parse).ToList();
    }

    /// <summary>
    /// Reads a 20-byte section header (type, size, subsection count, subsection offset, reserved),
    /// reads the subsections at their absolute offset, then returns to just after the header so the
    /// next section header follows.
    /// </summary>
    private void ReadSection()
    {
        var sectionType = _binReader.ReadUInt32();
        _binReader.BaseStream.Position += 4; //skip section size
        var numSubSections = _binReader.ReadUInt32();
        var subSectionOffset = _binReader.ReadUInt32();
        _ = _binReader.ReadUInt32(); // reserved
        // Saved so the section table can be resumed after jumping to the subsection block.
        var position = _binReader.BaseStream.Position;
        _binReader.BaseStream.Position = subSectionOffset;
        for (var i = 0; i < numSubSections; ++i)
            ReadSubSection(sectionType);
        _binReader.BaseStream.Position = position;
    }

    /// <summary>
    /// Reads a 16-bit-field header (enum, record count, offset, size) and parses that many records
    /// of the section's kind; section types other than the three handled ones advance nothing.
    /// </summary>
    private void ReadSubSection(uint sectionType)
    {
        _binReader.ReadUInt32(); // subsection enum
        var numRec = _binReader.ReadUInt32();
        var subSectionOffset = _binReader.ReadUInt32();
        // A zero size skips the subsection; the cursor is already past this header, so the next
        // header follows directly.
        if (_binReader.ReadUInt32() == 0) return;
        var position = _binReader.BaseStream.Position;
        if (subSectionOffset > _binReader.BaseStream.Length)
        {
            RaiseLogEvent("Failed to read subsection, stopping!", EvviRex.Interfaces.Events.EventLogLevel.Error);
            return;
        }

        _binReader.BaseStream.Position = subSectionOffset;
        for (var i = 0; i < numRec; ++i)
        {
            RaiseProgressEvent(_binReader.BaseStream.Position / (double)_binReader.BaseStream.Length);
            // 0x25 holds placement records, 0x2b model data records and 0x2e exclusion rectangles;
            // the record readers advance the cursor themselves.
            switch (sectionType)
            {
                case 0x25:
                    ReadPlacementRecord();
                    break;
                case 0x2b:
                    ReadModelDataRecord(subSectionOffset);
                    break;
                case 0x2e:
                    ReadExclusionRectangleRecord();
                    break;
            }
        }

        _binReader.BaseStream.Position = position;
    }

    /// <summary>
    /// Corners come in the order min longitude, max latitude, max longitude, min latitude; latitude
    /// is 90 minus the scaled value, so the smaller raw value is the northern edge.
    /// </summary>
    private void ReadExclusionRectangleRecord()
    {
        var result = new DataModel.ExclusionRectangle();

        result.ExclusionFlags = (DataModel.ExclusionRectangle.EExclusionFlags)_binReader.ReadUInt16();
        _ = _binReader.ReadInt16(); // reserved
        // Longitude maps the raw range 0..0x30000000 to -180..180, e.g. 0x18000000 gives 180 - 180
        // = 0.
        result.LongitudeMinimum = _binReader.ReadInt32() * 360.0 / 0x30000000 - 180;
        // Latitude is 90 minus raw times 180/2^29, e.g. raw 2^28 gives 90 - 90 = 0 and raw 0 gives
        // 90.
        result.LatitudeMaximum = 90 - _binReader.ReadInt32() * 180.0 / (1L << 29);
        result.LongitudeMaximum = _binReader.ReadInt32() * 360.0 / 0x30000000 - 180;
        result.LatitudeMinimum = 90 - _binReader.ReadInt32() * 180.0 / (1L << 29);

        _scenery.AddItem(result);
    }

    /// <summary>
    /// Each 24-byte record holds a GUID, an offset relative to the subsection start and a byte
    /// size; the MDL bytes are copied out, optionally saved, and parsed into a model tagged with
    /// that GUID.
    /// </summary>
    private void ReadModelDataRecord(uint subSectionOffset)
    {
        var guid = new Guid(_binReader.ReadBytes(16));
        var mdlRelOffset = _binReader.ReadUInt32();
        var mdlSize = _binReader.ReadUInt32();

        // Filtered-out records are skipped before any seek, so the cursor is already at the next
        // 24-byte record.
        if (_filterOnGuid.Count > 0 && !_filterOnGuid.Contains(guid)) return;

        if (ObjectReaderSettings.Default.DebugMode)
            RaiseLogEvent($"[{_scenery.ObjectModelList.Count}] Starting reading object {guid} with length {mdlSize}",
                EvviRex.Interfaces.Events.EventLogLevel.Information);
        var position = _binReader.BaseStream.Position;
        // The offset in the record is relative to the subsection, e.g. subsection at 1000 and
        // offset 64 means the MDL starts at byte 1064.
        _binReader.BaseStream.Position = subSectionOffset + mdlRelOffset;
        var mdlMemStream = new MemoryStream(_binReader.ReadBytes(Convert.ToInt32(mdlSize)));
        if (ObjectReaderSettings.Default.SaveMDLFiles)
        {
            SaveMdlFile(guid, mdlSize, mdlMemStream);
            // With saving on but importing off, only the file is written and the cursor is
            // restored for the next record.
            if (!ObjectReaderSettings.Default.ImportWhileSaveMDLFiles)
            {
                _binReader.BaseStream.Position = position;
                return;
            }
        }


        using (var mdlStream = new BinaryReader(mdlMemStream, Encoding.ASCII))
        {
            var model = ReadMdlObject(mdlStream, mdlSize);
            if (model != null)
            {
                model.Guid = guid;
                _scenery.AddItem(model);
            }
        }

        _binReader.BaseStream.Position = position;
    }

    /// <summary>
    /// Detects the MDL version, lets MdlReader parse the stream, and assigns a name when none was
    /// read; any exception is logged and yields null, so the caller adds nothing.
    /// </summary>
    private DataModel.ObjectModel ReadMdlObject(BinaryReader mdlStream, uint mdlSize)
    {
        DataModel.ObjectModel res;
        try
        {
            // MdlReader restores the stream position during version checks, so ReadStream still
            // starts at the first byte.
            var mdlVersion = _mdlReader.CheckVersion(mdlStream);


            res = _mdlReader.ReadStream(mdlStream, mdlSize, _filename);
            // Name falls back first to the BGL name dictionary, then to the BGL file name plus the
            // current model count in three digits, e.g. "airport" with 7 models read gives
            // "airport007".
            if (string.IsNullOrEmpty(res.Name))
                if (_nameDict != null && _nameDict.TryGetValue(res.Guid, out var name))
                    res.Name = name;
                else
                    res.Name = Path.GetFileNameWithoutExtension(_filename) + _scenery.ObjectModelList.Count.ToString("000");

            if (mdlVersion == FsVersion.FSX)
            {
                res.FilePath = _filename;
                PerformPostProcessing(res);
            }
        }
        catch (Exception e)
        {
            RaiseLogEvent("Failed to read MDL object from BGL file", EvviRex.Interfaces.Events.EventLogLevel.Error);
            RaiseLogEvent(e.Message, EvviRex.Interfaces.Events.EventLogLevel.Error);
            res = null;
        }
        finally
        {
            // Runs after success or failure so state from one embedded model does not carry into
            // the next.
            _mdlReader.CleanUp();
        }

        return res;
    }

    /// <summary>
    /// Writes the blob as "&lt;guid&gt;.mdl" next to the BGL file, replacing any file of that name.
    /// </summary>
    private void SaveMdlFile(Guid guid, uint mdlSize, MemoryStream mdlMemStream)
    {
        var modelPathFileName = Path.Combine(Path.GetDirectoryName(_filename), $"{guid}.mdl");
        var mdlBinStream = new BinaryWriter(new FileStream(modelPathFileName, FileMode.Create));
        var byteArray = new byte[mdlSize];
        mdlMemStream.ReadExactly(byteArray, 0, Convert.ToInt32(mdlSize));
        mdlBinStream.Write(byteArray);
        mdlBinStream.Close();
        // Reading the bytes moved the memory stream to its end; rewinding lets the same stream be
        // parsed afterwards.
        mdlMemStream.Position = 0;
    }

    /// <summary>
    /// Each record starts with a 16-bit opcode and a 16-bit size that includes those 4 header
    /// bytes; unknown opcodes are skipped by size - 4.
    /// </summary>
    private void ReadPlacementRecord()
    {
        var opcode = _binReader.ReadInt16();
        var size = _binReader.ReadInt16();
        switch (opcode)
        {
            case (int)BglCompOpcodes.Effect:
            case (int)BglCompOpcodes.EffectFs2004:
                ReadEffectRecord(opcode == (int)BglCompOpcodes.Effect, size);
                break;
            case (int)BglCompOpcodes.SimObject:
                ReadSimObjectRecord();
                break;
            case (int)BglCompOpcodes.LibraryObject:
            case (int)BglCompOpcodes.LibraryObjectFs2004:
                ReadLibraryObjectSection(opcode == (int)BglCompOpcodes.LibraryObject);
                break;
            case (int)BglCompOpcodes.CarParking:
                ReadCarParkingRecord();
                break;
            default:
                _binReader.BaseStream.Position += size - 4;
                break;
        }
    }

    /// <summary>
    /// Fixed part is the 4-byte header, 24 bytes of placement data, 16 bytes of instance id in the
    /// newer form, and an 80-char name: 124 or 108 bytes; the remainder is the parameter string,
    /// e.g. size 140 in the newer form leaves 16 chars.
    /// </summary>
    private void ReadEffectRecord(bool isFsX, int recordSize)
    {
        var effectPlacement = new DataModel.EffectPlacement();
        ParseSceneryObject(effectPlacement, isFsX);
        effectPlacement.EffectName = ParseString(80);
        var sizeRest = recordSize - (isFsX ? 124 : 108);
        if (sizeRest > 0)
            effectPlacement.EffectParam = ParseString(sizeRest);
        _scenery.AddItem(effectPlacement);
    }

    /// <summary>
    /// Reads placement data, the model GUID and the scale, then any attached-object list that
    /// directly follows.
    /// </summary>
    private void ReadLibraryObjectSection(bool readInstanceId)
    {
        var placement = new DataModel.ObjectPlacement();
        ParseSceneryObject(placement, readInstanceId);
        placement.GUID = ParseGuid();
        placement.Scale = _binReader.ReadSingle();
        // The attached-object block is optional; if it is absent, the cursor is restored.
        TryParseAttachedObject(placement);
        _scenery.AddItem(placement);
    }

    /// <summary>
    /// Vertex count is a 16-bit value followed by latitude/longitude double pairs; each vertex
    /// stores longitude as X and latitude as Y with Z set to 0.
    /// </summary>
    private void ReadCarParkingRecord()
    {
        var park = new DataModel.CarParking();
        ParseSceneryObject(park, true);
        var vertexCount = _binReader.ReadInt16();
        for (var i = 0; i < vertexCount; ++i)
        {
            var lat = _binReader.ReadDouble();
            var lon = _binReader.ReadDouble();
            park.AddVertex(new Geometry.Vector3D(lon, lat, 0));
        }
        _scenery.AddItem(park);
    }

    private void ReadSimObjectRecord()
    {
        var simObject = new DataModel.SimObjectPlacement();
        ParseSceneryObject(simObject, true);
        simObject.Scale = _binReader.ReadSingle();
        var containerLength = _binReader.ReadInt16();
        var pathLength = _binReader.ReadInt16();
        // One more character than the stored length is read; ParseString trims trailing NUL
        // characters.
        simObject.ContainerTitle = ParseString(containerLength + 1);
        simObject.ContainerPath = ParseString(pathLength + 1);
        _scenery.AddItem(simObject);
    }

    /// <summary>
    /// Reads 24 bytes of shared placement fields (position, flags, orientation, complexity,
    /// reserved), plus 16 bytes of instance id when requested.
    /// </summary>
    private void ParseSceneryObject(DataModel.GenericPlacement place, bool readInstanceId)
    {
        // Altitude is stored in thousandths, e.g. 125000 gives 125.0.
        place.Longitude = _binReader.ReadInt32() * 360.0 / 0x30000000 - 180;
        place.Latitude = 90 - _binReader.ReadInt32() * 180.0 / (1L << 29);
        place.Altitude = _binReader.ReadInt32() / 1000.0;
        var sceneryObjectFlags = (SceneryObjectFlags)_binReader.ReadUInt16();
        place.AltIsAgl = (sceneryObjectFlags & SceneryObjectFlags.AltIsAgl) == SceneryObjectFlags.AltIsAgl;
        place.NoAutogenSuppresion = (sceneryObjectFlags & SceneryObjectFlags.NoAutogenSuppression) ==
                                    SceneryObjectFlags.NoAutogenSuppression;
        place.NoCrash = (sceneryObjectFlags & SceneryObjectFlags.NoCrash) == SceneryObjectFlags.NoCrash;
        place.NoFog = (sceneryObjectFlags & SceneryObjectFlags.NoFog) == SceneryObjectFlags.NoFog;
        place.NoShadow = (sceneryObjectFlags & SceneryObjectFlags.NoShadow) == SceneryObjectFlags.NoShadow;
        place.NoZTest = (sceneryObjectFlags & SceneryObjectFlags.NoZTest) == SceneryObjectFlags.NoZTest;
        place.NoZWrite = (sceneryObjectFlags & SceneryObjectFlags.NoZWrite) == SceneryObjectFlags.NoZWrite;
        // Angles map the signed 16-bit range onto a full turn, e.g. 16384 gives 90 degrees and
        // -16384 gives -90.
        place.Pitch = _binReader.ReadInt16() * 360.0 / (1 << 16);
        place.Roll = _binReader.ReadInt16() * 360.0 / (1 << 16);
        place.Heading = _binReader.ReadInt16() * 360.0 / (1 << 16);
        place.Complexity = (DataModel.ImageComplexity)_binReader.ReadInt16();
        _ = _binReader.ReadBytes(2); //reserved 
        if (readInstanceId) place.InstanceID = new Guid(_binReader.ReadBytes(16));
    }

    private Guid ParseGuid()
    {
        return new Guid(_binReader.ReadBytes(16));
    }

    /// <summary>
    /// With the ASCII reader each char is one byte, so length is also the byte count; NUL padding
    /// is trimmed from both ends.
    /// </summary>
    private string ParseString(int length)
    {
        return new string(_binReader.ReadChars(length)).Trim(new char());
    }

    /// <summary>
    /// Looks for an attached-object block that starts with a 0x1002 marker of size 4 and ends with
    /// a 0x1003 marker, parsing library objects, effects and beacons between them and skipping
    /// other opcodes by their size.
    /// </summary>
    private void TryParseAttachedObject(DataModel.ObjectPlacement place)
    {
        var pos = _binReader.BaseStream.Position;
        if (pos > _binReader.BaseStream.Length - 4) return;
        var refOpcode = _binReader.ReadInt16();
        var refSize = _binReader.ReadInt16();
        // Anything other than the start marker is not part of this placement, so the cursor goes
        // back to before the 4 bytes just peeked.
        if (refOpcode == 0x1002 && refSize == 4)
        {
            refOpcode = _binReader.ReadInt16();
            refSize = _binReader.ReadInt16();
            while (refOpcode != 0x1003)
            {
                // A size below 4 would not advance the cursor past the header and could loop
                // forever on the same bytes.
                if (refSize < 4)
                {
                    RaiseLogEvent("Attached object record has an invalid size, skipping remaining attached objects",
                        EvviRex.Interfaces.Events.EventLogLevel.Warning);
                    break;
                }

                var offset = _binReader.BaseStream.Position;
                if (refOpcode == (int)BglCompOpcodes.LibraryObject)
                {
                    var attach = new DataModel.BglXAttachedObjectLibrary();
                    ParseAttachedObject(attach, refSize);
                    attach.GUID = ParseGuid();
                    attach.Scale = _binReader.ReadSingle();
                    place.AttachedObjects.Add(attach);
                }
                else if (refOpcode == (int)BglCompOpcodes.Effect)
                {
                    var attach = new DataModel.BglXAttachedObjectEffect();
                    var attachSize = ParseAttachedObject(attach, refSize);
                    attach.EffectName = ParseString(80);
                    var sizeLeft = attachSize - 124;
                    if (sizeLeft > 0)
                        attach.EffectParam = ParseString(sizeLeft);
                    place.AttachedObjects.Add(attach);
                }
                else if (refOpcode == (int)BglCompOpcodes.Beacon)
                {
                    var attach = new DataModel.BglXAttachedObjectBeacon();
                    ParseAttachedObject(attach, refSize);
                    attach.SetBeaconType(_binReader.ReadInt32());
                    place.AttachedObjects.Add(attach);
                }

                // The record began 4 bytes before offset, so the next header is at record start
                // plus refSize regardless of how much a handler read.
                _binReader.BaseStream.Position = offset + refSize - 4;
                // Stops when fewer than 4 bytes remain for another header, even without an end
                // marker.
                if (_binReader.BaseStream.Position > _binReader.BaseStream.Length - 4) break;
                refOpcode = _binReader.ReadInt16();
                refSize = _binReader.ReadInt16();
            }
        }
        else
        {
            _binReader.BaseStream.Position = pos;
        }
    }

    /// <summary>
    /// Reads the common attached-object fields, which end 44 bytes into the record, and returns the
    /// 16-bit value that gives where the attach point name starts.
    /// </summary>
    private int ParseAttachedObject(DataModel.BglXAttachedObject attach, int size)
    {
        var subCurrent = _binReader.ReadUInt16();
        var offset = _binReader.BaseStream.Position;
        // Offset is 6 bytes into the record (4 header, 2 for this value), so this seek lands at
        // record start plus subCurrent, where the name begins.
        _binReader.BaseStream.Position += subCurrent - 6;
        // The name runs from subCurrent to the record end, e.g. record size 160 and subCurrent 140
        // give a 20-char name.
        attach.AttachPointName = ParseString(size - subCurrent);
        _binReader.BaseStream.Position = offset;
        attach.Pitch = _binReader.ReadInt16() * 360.0 / (1 << 16);
        attach.Bank = _binReader.ReadInt16() * 360.0 / (1 << 16);
        attach.Heading = _binReader.ReadInt16() * 360.0 / (1 << 16);
        attach.Bias = new Geometry.Vector3D(_binReader.ReadSingle(), _binReader.ReadSingle(), _binReader.ReadSingle());
        attach.InstanceId = new Guid(_binReader.ReadBytes(16));
        attach.Probability = _binReader.ReadUInt16();
        attach.Randomness = _binReader.ReadUInt16();
        return subCurrent;
    }

    /// <summary>
    /// Replaces the filter list by reference; an empty list disables filtering.
    /// </summary>
    public void SetFilterOnGuid(List<Guid> filterGuids)
    {
        _filterOnGuid = filterGuids;
    }
}
