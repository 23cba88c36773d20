/*
 * Reads big-endian numbers by taking the bytes the type needs from the stream and reversing them
 * on little-endian hosts before BitConverter decodes them; all other BinaryReader reads keep the
 * base behaviour.
 */
using System.Text;

namespace EvviRex.Utils
{
    /// <summary>
    /// BinaryReader for big-endian files (SGI RGB, Photoshop PSD, OpenFlight): multi-byte numbers
    /// are read most significant byte first.
    /// </summary>
    public class BigEndianBinaryReader : BinaryReader
    {
        public BigEndianBinaryReader(Stream input, Encoding encoding) : base(input, encoding)
        {
        }

        /// <summary>
        /// The file is opened read-only with shared read access and belongs to the reader, so
        /// disposing the reader closes it.
        /// </summary>
        public BigEndianBinaryReader(string filename) : base(File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
        }

        byte[] ReadReversed(int count)
        {
            byte[] bytes = ReadBytes(count);
            // A short read means the stream has ended; throwing here keeps BitConverter from
            // decoding fewer bytes than the type needs.
            if (bytes.Length < count)
            {
                throw new EndOfStreamException();
            }
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }

        public override short ReadInt16() => BitConverter.ToInt16(ReadReversed(2), 0);

        public override ushort ReadUInt16() => BitConverter.ToUInt16(ReadReversed(2), 0);

        public override int ReadInt32() => BitConverter.ToInt32(ReadReversed(4), 0);

        public override float ReadSingle() => BitConverter.ToSingle(ReadReversed(4), 0);

        public override double ReadDouble() => BitConverter.ToDouble(ReadReversed(8), 0);
    }
}
