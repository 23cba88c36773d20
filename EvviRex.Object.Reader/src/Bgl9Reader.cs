/*
 * Reads BGL scenery files and turns their section 9 or section 10 object records into a list of
 * ScasmCommand entries, which ReadFormat then hands to the shared ScasmReader to build a Scenery.
 * Each entry point opens the file into the binReader field, and all private readers work from that
 * field's current position, so the private DecodeToSCA must start with binReader at offset zero.
 * The header word and pointer table are read first, and each section's end comes from the next
 * non-zero pointer. Section 9 records are walked in sequence and decoded by BglDecoder. Section 10
 * is a table of offsets to library objects, each wrapped in ObjID, LibObj and EndObj commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EvviRex.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.FSUtils;

namespace EvviRex.Object.Reader
{
    /// <summary>
    /// Methods that open a file overwrite binReader, so one instance works on one file at a time.
    /// </summary>
    public class Bgl9Reader : ObjectReader
    {
        /// <summary>
        /// Shared cursor over the open file; every decoding method reads from its current position,
        /// and CleanUp closes it and sets it to null.
        /// </summary>
        private BinaryReader binReader;
        /// <summary>
        /// Receives the decoded command list in ReadFormat; its CleanUp runs after each conversion
        /// and from this reader's CleanUp.
        /// </summary>
        private readonly ScasmReader scaRead;

        /// <summary>
        /// Resets the ScasmReader and releases any file handle left in binReader; setting binReader
        /// to null lets a repeated call skip the close.
        /// </summary>
        public override void CleanUp()
        {
            scaRead.CleanUp();
            if (binReader != null)
            {
                binReader.Close();
            }

            binReader = null;
        }

        /// <summary>
        /// Accepts a file only when its extension is .bgl in any letter case and its first
        /// little-endian 16-bit word is 1, the same header value DecodeToSCA checks; files of two
        /// bytes or fewer keep val at 0 and are rejected.
        /// </summary>
        public override bool CanRead(string filename)
        {
            if (Path.GetExtension(filename.ToLower()) == ".bgl")
            {
                var val = 0;
                // This reuses and disposes the binReader field, so CanRead must not run while a
                // decode is in progress.
                using (binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII))
                {
                    if (binReader.BaseStream.Length > 2)
                        val = binReader.ReadUInt16();

                    binReader.Close();
                }

                if (val == 1)
                    return true;

                return false;
            }

            return false;
        }

        /// <summary>
        /// The base call registers the bgl extension, the Section9 BGL description and the SECTION9
        /// format; the ScasmReader is kept to turn decoded commands into scenery.
        /// </summary>
        internal Bgl9Reader(ScasmReader scasmReader)
            : base(true, new[] { "bgl" }, new[] { "Section9 BGL file" }, new[] { ShortFormat.SECTION9 }, new ObjectProcessorType[1])
        {
            scaRead = scasmReader;
        }

        /// <summary>
        /// Returns the raw command list without building scenery; the file is opened into binReader
        /// and closed after decoding.
        /// </summary>
        public List<ScasmCommand> DecodeToSCA(string filename)
        {
            binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
            var output = DecodeToSCA();
            binReader.Close();
            return output;
        }

        /// <summary>
        /// Returns an empty list when the first word is not 1 or the file is flagged compressed;
        /// when both pointers are set, section 9 is read and section 10 is ignored.
        /// </summary>
        private List<ScasmCommand> DecodeToSCA()
        {
            var output = new List<ScasmCommand>();

            if (binReader.ReadUInt16() == 0x0001) // This is BGL header
            {
                if (ReadSectionPointers(out var secPoint, out var secEndPoint))
                {
                    // The compression marker is the word right after the pointer table, at byte
                    // 128, and is checked only when some pointer past slot 0 is non-zero.
                    if (binReader.ReadUInt16() == 0xEF01)
                    {
                        RaiseLogEvent("This BGL file is compressed and can not be read.", EventLogLevel.ERROR);
                        return new List<ScasmCommand>();
                    }
                }

                // First read normal section 9
                if (secPoint[9] > 0)
                {
                    ReadSection9Data(secPoint, secEndPoint, output);
                }
                else if (secPoint[10] > 0)
                {
                    ReadSection10Data(secPoint, output);
                }
            }

            return output;
        }

        /// <summary>
        /// Fills 22 pointer slots from the header, skipping the GUID, two flag words and a second
        /// 16-byte block; the result is true when any slot after 0 is non-zero.
        /// </summary>
        private bool ReadSectionPointers(out uint[] secPoint, out uint[] secEndPoint)
        {
            secPoint = new uint[22];
            secEndPoint = new uint[22];

            // 0x10 Footer Headers
            _ = binReader.ReadBytes(16);// GUID
            secPoint[0] = binReader.ReadUInt32(); // bgl pointer
            _ = binReader.ReadInt16(); // is bgl compiled
            _ = binReader.ReadInt16(); // file type (0x0005 for scenery, 0x0002 autogen objects, 0x0000 for saved data, 0x0001 for all others).

            // 0x30 File section pointers
            secPoint[1] = binReader.ReadUInt32(); // section1 pointer to facade code
            secPoint[2] = binReader.ReadUInt32(); // section2 pointer to model data
            secPoint[3] = binReader.ReadUInt32(); // section3 pointer to general file data (texture and other files names)
            secPoint[4] = binReader.ReadUInt32(); // section4 pointer general file data (texture and other files names)
            secPoint[5] = binReader.ReadUInt32(); // section5 seems to be always 0
            secPoint[6] = binReader.ReadUInt32(); // section6 pointer to AI data
            secPoint[7] = binReader.ReadUInt32(); // section7 pointer to AI road networks
            secPoint[8] = binReader.ReadUInt32(); // section8 pointer to facade file names
            secPoint[9] = binReader.ReadUInt32(); // section9 pointer to scenery data
            secPoint[10] = binReader.ReadUInt32(); // section10, sometimes used as sec9? (contains encoded object data)
            secPoint[11] = binReader.ReadUInt32(); // section 11
            secPoint[12] = binReader.ReadUInt32(); // section 12
            secPoint[13] = binReader.ReadUInt32(); // section 13
            secPoint[14] = binReader.ReadUInt32(); // section 14
            secPoint[15] = binReader.ReadUInt32(); // section 15

            // 0x70 Another header
            _ = binReader.ReadBytes(16);

            secPoint[16] = binReader.ReadUInt32(); // section 16
            secPoint[17] = binReader.ReadUInt32(); // section 17
            secPoint[18] = binReader.ReadUInt32(); // section 18
            secPoint[19] = binReader.ReadUInt32(); // section 19
            secPoint[20] = binReader.ReadUInt32(); // section 20
            secPoint[21] = binReader.ReadUInt32(); // section 21

            _ = binReader.ReadBytes(2);

            var rtn = false;
            // Each section ends where the next higher-numbered non-zero pointer starts, or at the
            // end of the file: with section 9 at 0x200, section 10 at 0 and section 11 at 0x500,
            // section 9 ends at 0x500. Only slot order is used, not the order of the offsets.
            for (var i = 0; i < 22; i++)
            {
                secEndPoint[i] = Convert.ToUInt32(binReader.BaseStream.Length);

                for (var j = i + 1; j < 22; j++)
                {
                    // A uint is never negative, so this skips only zero pointers.
                    if (secPoint[j] <= 0) continue;

                    rtn = true;

                    secEndPoint[i] = secPoint[j];
                    break;
                }
            }

            return rtn;
        }

        /*
         * This read section 10 objects, normally referenced in section 9 for
         * objects that have an GUID
         */
        private void ReadSection10Data(uint[] secPoint, List<ScasmCommand> scas)
        {
            // Section 10 starts with a table of 20-byte entries, a 4-byte offset relative to the
            // section start followed by a 16-byte GUID, ended by a zero offset.
            binReader.BaseStream.Position = secPoint[10];
            var recSize = binReader.ReadUInt32();
            while (recSize != 0)
            {
                // An offset pointing past the file ends the whole table rather than skipping one
                // entry.
                if ((long)secPoint[10] + recSize > binReader.BaseStream.Length)
                {
                    RaiseLogEvent("Invalid section 10 pointer, stopping!", EventLogLevel.WARNING);
                    return;
                }

                RaiseProgressEvent(binReader.BaseStream.Position / (double)binReader.BaseStream.Length);

                // GUID for the object
                _ = binReader.ReadBytes(16);

                // ReadSection10Object moves the stream to the object, so the position after the
                // table entry is saved and restored to read the next offset.
                var pos = binReader.BaseStream.Position;

                scas.InsertRange(scas.Count, ReadSection10Object((long)secPoint[10] + recSize));

                binReader.BaseStream.Position = pos;
                recSize = binReader.ReadUInt32();
            }
        }

        /// <summary>
        /// Walks section 9 record by record until its end pointer, two zero bytes, a bad length or
        /// an unknown type byte; type 21 records are skipped whole and types 4 to 12 are decoded.
        /// </summary>
        private void ReadSection9Data(uint[] secPoint, uint[] secEndPoint, List<ScasmCommand> scas)
        {
            // One decoder instance serves every record in this section, whereas each section 10
            // object gets a new one.
            var bd = new BglDecoder();

            binReader.BaseStream.Position = secPoint[9];

            while (binReader.BaseStream.Position < secEndPoint[9])
            {
                RaiseProgressEvent(binReader.BaseStream.Position / (double)binReader.BaseStream.Length);

                var type = binReader.ReadByte();

                switch (type)
                {
                    // A lone zero byte is treated as padding and skipped; two zero bytes in a row
                    // end the section.
                    case 0:
                        if (binReader.PeekChar() == 0)
                            return;
                        break;
                    // The Int32 after four skipped bytes is the full record length, including the
                    // type byte and these eight bytes, hence the minus 9: a length of 0x40 skips
                    // 55 more bytes.
                    case 21:
                        // Skip the whole record
                        _ = binReader.ReadBytes(4);
                        var offs = binReader.ReadInt32();
                        if (!IsWithinStream((long)offs - 9))
                        {
                            RaiseLogEvent($"Invalid record length at {binReader.BaseStream.Position:X}, stopping!", EventLogLevel.WARNING);
                            return;
                        }

                        _ = binReader.ReadBytes(offs - 9);
                        break;
                    // After nine skipped bytes comes a size field whose width depends on the type:
                    // one byte for 4, 7 and 10, two for 5, 8 and 11, four for 6, 9 and 12.
                    // Subtracting 11, 12 or 14 removes the type byte, the nine bytes and the size
                    // field, so a type 5 record with size 48 has 36 payload bytes.
                    case var recordType when recordType >= 4 && recordType <= 12:
                        _ = binReader.ReadBytes(9);
                        int length;
                        if (recordType == 4 || recordType == 7 || recordType == 10)
                        {
                            length = binReader.ReadByte() - 11;
                        }
                        else if (recordType == 5 || recordType == 8 || recordType == 11)
                        {
                            length = binReader.ReadUInt16() - 12;
                        }
                        else
                        {
                            // Widening to long before subtracting keeps values near int.MinValue
                            // from wrapping to a large positive number; the clamped result is
                            // negative and fails IsWithinStream.
                            length = (int)Math.Max(int.MinValue, (long)binReader.ReadInt32() - 14);
                        }

                        // Byte or UInt16 sizes smaller than their header size also give a negative
                        // length and stop the walk here.
                        if (!IsWithinStream(length))
                        {
                            RaiseLogEvent($"Invalid record length at {binReader.BaseStream.Position:X}, stopping!", EventLogLevel.WARNING);
                            return;
                        }

                        DecodeBytes(length, scas, bd);
                        // Every decoded record is closed with EndA.
                        scas.Add(new ScasmCommand("EndA"));
                        break;
                    default:
                        RaiseLogEvent($"Unknown object header type {type:X} at {binReader.BaseStream.Position:X}", EventLogLevel.WARNING);
                        return;
                }
            }

            return;

            // Copies exactly length bytes from the current position into a memory stream for the
            // decoder, leaving binReader at the next record's type byte.
            void DecodeBytes(int length, List<ScasmCommand> output, BglDecoder converter)
            {
                using (var stream = new MemoryStream())
                {
                    var bytes = binReader.ReadBytes(length);
                    stream.Write(bytes, 0, bytes.Length);
                    output.InsertRange(output.Count, converter.DecodeMemoryStream(stream));
                }
            }
        }

        /// <summary>
        /// True only for a non-negative count that fits in the bytes left after the current
        /// position.
        /// </summary>
        private bool IsWithinStream(long length)
        {
            return length >= 0 && length <= binReader.BaseStream.Length - binReader.BaseStream.Position;
        }

        /// <summary>
        /// When nothing was decoded, an empty Scenery is returned without calling the ScasmReader;
        /// otherwise it builds the scenery and is then cleaned up.
        /// </summary>
        internal override Scenery ReadFormat(string filename, List<string> liveries = null)
        {
            binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);

            var scas = DecodeToSCA();

            binReader.Close();

            var scenery = new Scenery();

            if (scas.Count <= 0)
            {
                return scenery;
            }

            scenery = scaRead.ProcessCommandList(scas, true);
            scaRead.CleanUp();
            return scenery;
        }

        /// <summary>
        /// pos is the absolute object start; the header length and the payload position are both
        /// counted from it, with the GUID as the first header bytes.
        /// </summary>
        private List<ScasmCommand> ReadSection10Object(long pos)
        {
            binReader.BaseStream.Position = pos;

            var scas = new List<ScasmCommand>();

            // Read GUID
            var guid = new Guid(binReader.ReadBytes(16));

            var pwr = binReader.ReadByte();
            var headerLength = binReader.ReadInt32();
            var bglLength = binReader.ReadInt32();
            var size = binReader.ReadInt32();
            // Scale is 65536 divided by the stored integer: raw 65536 gives 1.0 and raw 32768
            // gives 2.0.
            var scale = 65536d / binReader.ReadInt32();
            var type = binReader.ReadInt32();
            var prop = binReader.ReadInt32();

            var name = new StringBuilder();

            // Negative lengths or a header running past the file skip only this object;
            // ReadSection10Data still goes on to the next table entry.
            if (headerLength < 0 || bglLength < 0 || pos + headerLength > binReader.BaseStream.Length)
            {
                RaiseLogEvent("Library object length specified is bigger than file size, skipping this object", EventLogLevel.ERROR);
                return scas;
            }

            // The name is read as single ASCII characters up to a zero byte, but never past the
            // header end, so an unterminated name stops at pos plus headerLength.
            while (binReader.PeekChar() != 0)
            {
                if (binReader.BaseStream.Position >= pos + headerLength)
                    break;
                name.Append(binReader.ReadChar());
            }

            // Header plus payload must also fit in the file before any command is emitted.
            if (pos + headerLength + bglLength > binReader.BaseStream.Length)
            {
                RaiseLogEvent("Library object length specified is bigger than file size, skipping this object", EventLogLevel.ERROR);
                return scas;
            }

            // Add in command list
            using (var sw = new StringWriter())
            {
                // The converted GUID text is split into four 8-character groups; WriteLine leaves
                // a newline at the end of each command text.
                var str = GuidConverter.FSXtoFS2004(guid.ToString());

                sw.WriteLine("ObjID( {0} {1} {2} {3} )", str.Substring(0, 8), str.Substring(8, 8), str.Substring(16, 8), str.Substring(24, 8));

                scas.Add(new ScasmCommand(sw.ToString()));
            }

            using (var sw = new StringWriter())
            {
                sw.WriteLine("LibObj( PWR {0} SIZE {1} SCALE {2} TYPE {3} PROP {4} NAME \"{5}\" )", pwr, size, scale, type, prop, name);

                scas.Add(new ScasmCommand(sw.ToString()));
            }

            // The payload starts right after the declared header, wherever the name ended.
            binReader.BaseStream.Position = pos + headerLength;
            using (var stream = new MemoryStream())
            {
                var bytes = binReader.ReadBytes(bglLength);
                stream.Write(bytes, 0, bytes.Length);
                var bd = new BglDecoder();
                scas.InsertRange(scas.Count, bd.DecodeMemoryStream(stream));
            }

            // EndObj closes the object opened by ObjID and LibObj.
            scas.Add(new ScasmCommand("EndObj"));

            return scas;
        }
    }
}
