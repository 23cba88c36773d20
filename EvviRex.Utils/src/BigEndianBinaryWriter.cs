using System.Text;

namespace EvviRex.Utils
{
    /// <summary>
    /// BinaryWriter for big-endian files (SGI RGB, OpenFlight): multi-byte numbers are written most
    /// significant byte first. Bytes, byte and char arrays are written as they are.
    /// </summary>
    public class BigEndianBinaryWriter : BinaryWriter
    {
        public BigEndianBinaryWriter(Stream output, Encoding encoding) : base(output, encoding)
        {
        }

        void WriteReversed(byte[] bytes)
        {
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            base.Write(bytes);
        }

        public override void Write(short value) => WriteReversed(BitConverter.GetBytes(value));

        public override void Write(ushort value) => WriteReversed(BitConverter.GetBytes(value));

        public override void Write(int value) => WriteReversed(BitConverter.GetBytes(value));

        public override void Write(uint value) => WriteReversed(BitConverter.GetBytes(value));

        public override void Write(float value) => WriteReversed(BitConverter.GetBytes(value));

        public override void Write(double value) => WriteReversed(BitConverter.GetBytes(value));
    }
}
