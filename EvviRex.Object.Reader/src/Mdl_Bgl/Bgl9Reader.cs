using System.Text;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Object.Reader.OpenFlight;
using EvviRex.Object.Reader.Scasm;
using EvviRex.Utils.FS;

namespace EvviRex.Object.Reader.Mdl_Bgl;

public class Bgl9Reader : ObjectReader
{
    private BinaryReader? binReader;
    private readonly ScasmReader scaRead;

    /// <summary>
    /// Clean up and reset the reader
    /// </summary>
    internal override void CleanUp()
    {
        scaRead.CleanUp();

        if (binReader != null) { binReader.Close(); }
        binReader = null;
    }


    /// <summary>
    /// Tests if the file to read is BGL section 9
    /// </summary>
    /// <param name="filename">The filename.</param>
    /// <returns><c>true</c> if the file is a section 9 BGL file, <c>false</c> otherwise.</returns>
    public override bool CanRead(string filename)
    {
        // Scenerys are BGL
        if (Path.GetExtension(filename.ToLower()) == ".bgl")
        {
            // Only the first two bytes are tested: a value of 1 marks the section 9 layout that
            // DecodeToSCA accepts.
            var scn16Bit = 0;
            using BinaryReader typeReader = binReader = new(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
            // Files of two bytes or less are rejected without reading.
            if (binReader.BaseStream.Length > 2)
            {
                scn16Bit = binReader.ReadUInt16();
            }
            binReader.Close();
            if (scn16Bit == 0x1)
            {
                return (true);
            }
            return (false);
        }
        return (false);
    }

    /// <summary>
    /// New instance
    /// </summary>
    internal Bgl9Reader(ScasmReader scasmReader) : base(true, new[] { "bgl" }, new[] { "Section9 BGL file" }, new[] { ShortFormat.BGL_9 }, new ObjectProcessorType[1], true, default, false, false) { scaRead = scasmReader; }

    /// <summary>
    /// Decode a section 9 BGL file into a list of SCASM commands
    /// </summary>
    /// <param name="filename">The filename with full path.</param>
    public List<ScasmCommand> DecodeToSCA(string filename)
    {            
        binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
        List<ScasmCommand> scas = DecodeToSCA();
        binReader.Close();
        return scas;
    }

    private List<ScasmCommand> DecodeToSCA()
    {
        List<ScasmCommand> scas = [];

        if (binReader.ReadUInt16() == 0x0001)
        {
            // The compression check only runs when at least one section pointer is non-zero,
            // because && skips the second read otherwise; it reads the two bytes that follow the
            // section table.
            if (ReadSectionPointers(out uint[] secPoint, out uint[] secEndPoint) && binReader.ReadUInt16() == 0xEEF1)
            {
                RaiseLogEvent("This BGL file is compressed and can not be read.", EventLogLevel.Error);
                return ([]);
            }

            if (secPoint[0x09] > 0)
            {
                ReadSection9Data(secPoint, secEndPoint, scas);
            }
            else if (secPoint[0x0A] > 0)
            {
                ReadSection10Data(secPoint, scas);
            }
        }
        return (scas);
    }

    private bool ReadSectionPointers(out uint[] secPoint, out uint[] secEndPoint)
    {
        secPoint = new uint[0x16];
        secEndPoint = new uint[0x16];
        binReader.ReadBytes(0x10);
        secPoint[0] = binReader.ReadUInt32() * 0x01;
        binReader.ReadInt16();
        binReader.ReadInt16();
        secPoint[1] = binReader.ReadUInt32() * 0x01;
        secPoint[2] = binReader.ReadUInt32();
        secPoint[3] = binReader.ReadUInt32();
        secPoint[4] = binReader.ReadUInt32();
        secPoint[5] = binReader.ReadUInt32();
        secPoint[6] = binReader.ReadUInt32() * 0x01;
        secPoint[7] = binReader.ReadUInt32();
        secPoint[8] = binReader.ReadUInt32();
        secPoint[9] = binReader.ReadUInt32() * 0x01;
        secPoint[10] = binReader.ReadUInt32() * 0x01;
        secPoint[11] = binReader.ReadUInt32() * 0x01;
        secPoint[12] = binReader.ReadUInt32() * 0x01;
        secPoint[13] = binReader.ReadUInt32();
        secPoint[14] = binReader.ReadUInt32() * 0x01;
        secPoint[15] = binReader.ReadUInt32();
        binReader.ReadBytes(0x10);
        secPoint[16] = binReader.ReadUInt32();
        secPoint[17] = binReader.ReadUInt32() * 0x01;
        secPoint[18] = binReader.ReadUInt32() * 0x01;
        secPoint[19] = binReader.ReadUInt32();
        secPoint[20] = binReader.ReadUInt32();
        secPoint[21] = binReader.ReadUInt32();
        binReader.ReadBytes(2);
        bool retStat = false;
        for (var i = 0; i < 0x16; i++)
        {
            // A section ends where the next non-zero section pointer starts, or at the end of the
            // file when no later section is present.
            secEndPoint[i] = Convert.ToUInt32(binReader.BaseStream.Length);
            for (int j = i + 1; j < 0x16; j++)
            {
                if (secPoint[j] > 0x00)
                {
                    // The result is true once any section after the first has a non-zero pointer.
                    retStat = true;
                    secEndPoint[i] = secPoint[j];
                    break;
                }
            }
        }
        return (retStat);
    }

    private void ReadSection10Data(uint[] secPoint, List<ScasmCommand> scas)
    {
        binReader.BaseStream.Position = secPoint[0x0A];
        var s10_delta = binReader.ReadUInt32();

        // This is implemented as a linked list structure so we jump from one record point to the next they are fixed size so we can seek even if do not know how to decode them.
        while (s10_delta != 0x00)
        {
            // Record offsets are relative to the start of section 10, so a delta of 0x20 with the
            // section at 0x1000 points at 0x1020.
            long recordPos = (long)secPoint[0x0A] + s10_delta;
            if (recordPos > binReader.BaseStream.Length)
            {
                RaiseLogEvent("Invalid section 10 pointer, stopping!", EventLogLevel.Error);
                return;
            }
            // Update progress
            RaiseProgressEvent(binReader.BaseStream.Position / (double)binReader.BaseStream.Length);

            // Read in the layer object header (do not require)
            var objID = binReader.ReadBytes(0x10);
            var lastPos = binReader.BaseStream.Position;

            // Read Library objects (in this section of the file there are no decaration commands)
            // These commands reference other parts of the file so we must return to the same poiton afterwards
            scas.InsertRange(scas.Count, ReadSection10Object(recordPos));
            // ReadSection10Object seeks elsewhere in the file, so the reader goes back to just
            // after this entry's 16-byte header before reading the next delta.
            binReader.BaseStream.Position = lastPos;
            s10_delta = binReader.ReadUInt32();
        }
    }

    private void ReadSection9Data(uint[] secPoint, uint[] secEndPoint, List<ScasmCommand> scas)
    {

        var decoder = new BglDecoder();

        binReader.BaseStream.Position = secPoint[0x09];

        while (binReader.BaseStream.Position < secEndPoint[0x09])
        {
            // Update progress
            RaiseProgressEvent(binReader.BaseStream.Position / (double)binReader.BaseStream.Length);


            int nextCommand = binReader.ReadByte();
            if (nextCommand == 0x00)
            {
                // A zero byte followed by another zero ends the section; a single zero is skipped
                // as padding.
                if (binReader.PeekChar() == 0x00) { return; }
            }
            // Read Vector surface line segments
            else if (nextCommand == 0x15)
            {
                binReader.ReadBytes(4);
                int bytes = binReader.ReadInt32();
                // The record length counts the 9 bytes of the opcode, the skipped field and this
                // length itself, so only bytes - 9 remain; a length below 9 or past the end of the
                // file stops the walk.
                if (bytes < 9 || bytes - 9 > binReader.BaseStream.Length - binReader.BaseStream.Position)
                {
                    RaiseLogEvent(string.Format("Invalid vector record size {0} at {1}", bytes.ToString("X"), binReader.BaseStream.Position.ToString("X")), EventLogLevel.Error);
                    return;
                }
                binReader.ReadBytes(bytes - 9);
            }

            // Read in sub commands
            else if (nextCommand >= 0x04 && nextCommand <= 0x0C)
            {
                // Sub command header
                binReader.ReadBytes(9);
                int size;
                switch (nextCommand)
                {
                    case 0x04:
                    case 0x07:
                    case 0x0A:
                        // Each length counts its own record header, so the header size is
                        // subtracted: 11 bytes with a one-byte length (1 opcode + 9 header + 1),
                        // 12 with two bytes, 14 with four.
                        size = binReader.ReadByte() - 11;
                        break;
                    case 0x05:
                    case 0x08:
                    case 0x0B:
                        size = binReader.ReadUInt16() - 12;
                        break;
                    default:
                        // 0x06
                        // 0x09
                        // 0x0C
                        size = binReader.ReadInt32() - 14;
                        break;
                }
                // A negative or oversized length would make ReadBytes return fewer bytes than
                // size, and the MemoryStream.Write call below would then throw, so the walk stops
                // here instead.
                if (size < 0 || size > binReader.BaseStream.Length - binReader.BaseStream.Position)
                {
                    RaiseLogEvent(string.Format("Invalid object record size at {0}", binReader.BaseStream.Position.ToString("X")), EventLogLevel.Error);
                    return;
                }
                using (MemoryStream memoryStream = new())
                {
                    memoryStream.Write(binReader.ReadBytes(size), 0, size);
                    scas.InsertRange(scas.Count, decoder.DecodeMemoryStream(memoryStream));
                    // Every decoded object is closed with EndA, so the SCASM processor sees one
                    // block per record.
                    scas.Add(new ScasmCommand("EndA"));
                }
            }
            else
            {
                RaiseLogEvent(string.Format("Unknown object header type {0} at {1}", nextCommand.ToString("X"), binReader.BaseStream.Position.ToString("X")), EventLogLevel.Error);
                return;
            }
        }
    }

    /// <summary>
    /// Read the specified format from disk and convert it into the library data model.
    /// </summary>
    /// <param name="filename">The filename.</param>
    /// <returns>This <see cref="Scenery"/></returns>
    internal override Scenery ReadFormat(string filename, List<string>? liveries = null)
    {            
        binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);

        var commands = DecodeToSCA();
            
        binReader.Close();
        // Now process the SCA file 
        Scenery scn = new();
        if (commands.Count > 0)
        {
            // The SCASM reader is cleaned up right after use because it is shared with the owner
            // that passes it in.
            scn = scaRead.ProcessCommandList(commands, true);
            scaRead.CleanUp();
        }
        return scn;
    }

    /// <summary>
    /// Reads the section 10 object from the given position in the BinaryReader
    /// </summary>
    /// <param name="pos">The position.</param>
    /// <returns>A library object record</returns>
    private List<ScasmCommand> ReadSection10Object(long pos)
    {
        binReader.BaseStream.Position = pos;
        List<ScasmCommand> scas = [];
        // Read record header
        var guid = new Guid(binReader.ReadBytes(0x10));
        var lclmsk = binReader.ReadByte();
        var tableLen = binReader.ReadInt32();
        var miscLen = binReader.ReadInt32();
        var iconNum = binReader.ReadInt32();
        // A stored value of 65536 gives a scale of 1.0 and 32768 gives 2.0; a stored zero gives
        // infinity rather than an exception because this is double division.
        var iconScale = 65536.0 / (binReader.ReadInt32());
        var pwr = binReader.ReadInt32();
        var libObjType = binReader.ReadInt32();

        // Read description nul terminated string
        StringBuilder sb = new();
        // The name is bounded by the record table length, so a missing terminator cannot run into
        // the misc data.
        while (binReader.PeekChar() != 0x00 && binReader.BaseStream.Position < pos + tableLen) { sb.Append(binReader.ReadChar()); }

        // The length check comes after the name read, so the reader position has already moved
        // past the name when a record is skipped.
        if (tableLen < 0 || miscLen < 0)
        {
            RaiseLogEvent("Library object length specified is negative, skipping this object", EventLogLevel.Error);
            return scas;
        }

        // Small validation check will read beyond the end of file and throw an exception
        if (pos + tableLen + miscLen > binReader.BaseStream.Length)
        {
            RaiseLogEvent("Library object length specified is bigger than file size, skipping this object", EventLogLevel.Error);
            return scas;
        }

        // Write SCASM records
        using StringWriter strWriter = new();
        string xplid = GuidConverter.FSXtoFS2004(guid.ToString());
        // The converted id is split into four 8-character groups, so it must be at least 32
        // characters long.
        strWriter.WriteLine("ObjID( {0} {1} {2} {3} )", [xplid[..8], xplid[8..16], xplid[16..24], xplid[24..32]]);
        scas.Add(new ScasmCommand(strWriter.ToString()));
        using StringWriter strWriter1 = new();
        strWriter1.WriteLine("LibObj( PWR {0} SIZE {1} SCALE {2} TYPE {3} PROP {4} NAME \"{5}\" )", [lclmsk, iconNum, iconScale, pwr, libObjType, sb.ToString()]);
        scas.Add(new ScasmCommand(strWriter1.ToString()));

        // Move to the start of the miscdata region.
        binReader.BaseStream.Position = pos + tableLen;

        // Read and decode File Misc region
        using MemoryStream memoryStream = new();
        memoryStream.Write(binReader.ReadBytes(miscLen), 0, miscLen);
        BglDecoder decoder = new();
        scas.InsertRange(scas.Count, decoder.DecodeMemoryStream(memoryStream));
        // Every library object is closed with EndObj to match the ObjID and LibObj commands that
        // open it.
        scas.Add(new ScasmCommand("EndObj"));


        return scas;
    }

}
