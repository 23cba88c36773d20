/*
 * Tests Converter's number parsing and formatting under a German culture, the big-endian binary
 * writer and reader against a traced byte layout, and ModelDef's animation lookups. ModelDef is
 * used through its shared Instance, which each test reloads from the same data file before
 * checking it. The culture is swapped at the start and restored in finally.
 */
using System.Globalization;
using System.Threading;
using EvviRex.Utils;
using Xunit;

namespace EvviRex.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void ConverterReadsAndWritesInvariantNumbersWhateverTheCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE reads a comma as the decimal separator, so correct results below show the
            // parse ignores the thread culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(1.5, Converter.ToDouble("1.5", 0));
                Assert.Equal(-2.5e-3, Converter.ToDouble("-2.5e-3"));
                Assert.Equal(7.0, Converter.ToDouble("abc", 7.0));
                // A comma is not a decimal point unless the third argument is true, so this falls
                // back to the default 0.
                Assert.Equal(0.0, Converter.ToDouble("1,5", 0));
                Assert.Equal(1.5, Converter.ToDouble("1,5", 0, true));
                Assert.Equal(-1, Converter.ToInt("x", -1));
                Assert.Equal(0.25f, Converter.ToFloat("0.25", 0f));
                // Without a default, bad text throws instead of returning a value.
                Assert.Throws<FormatException>(() => Converter.ToDouble("abc"));
                Assert.Equal("1.5", Converter.ToString(1.5, false));
                // Small values are written out in full, not in exponent form.
                Assert.Equal("0.00001", Converter.ToString(0.00001));
                Assert.Equal("0.1", Converter.ToString(0.1f, false));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void BigEndianWriterAndReaderRoundTrip()
        {
            var stream = new MemoryStream();
            using (var writer = new BigEndianBinaryWriter(stream, System.Text.Encoding.ASCII))
            {
                writer.Write(0x01020304);
                writer.Write((short)-2);
                writer.Write((ushort)0xABCD);
                writer.Write(1.5f);
                writer.Write(-0.25);
                writer.Write((byte)9);
            }
            byte[] bytes = stream.ToArray();
            // 0x01020304 gives 01 02 03 04, -2 as a short gives FF FE, and 1.5f gives 3F C0 00 00:
            // most significant byte first.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 0xFF, 0xFE, 0xAB, 0xCD, 0x3F, 0xC0, 0, 0 }, bytes.Take(12).ToArray());

            using var reader = new BigEndianBinaryReader(new MemoryStream(bytes), System.Text.Encoding.ASCII);
            Assert.Equal(0x01020304, reader.ReadInt32());
            Assert.Equal(-2, reader.ReadInt16());
            Assert.Equal(0xABCD, reader.ReadUInt16());
            Assert.Equal(1.5f, reader.ReadSingle());
            Assert.Equal(-0.25, reader.ReadDouble());
            Assert.Equal(9, reader.ReadByte());
            // 4 + 2 + 2 + 4 + 8 + 1 = 21 bytes have been read, so no four bytes are left.
            Assert.Throws<EndOfStreamException>(() => reader.ReadInt32());
        }

        [Fact]
        public void ModelDefFindsAnimationsOfAModelDefFile()
        {
            // The path is relative to the test's working folder.
            ModelDef.Instance.FromString(File.ReadAllText(Path.Combine("data", "EvviRex.Utils", "modeldef.xml")));
            ModelDef modelDef = ModelDef.Instance;

            Assert.True(modelDef.HasAnimationName("sample_gear"));
            Assert.False(modelDef.HasAnimationName("sample_flap"));
            // The name is matched without regard to case.
            Assert.Equal("c4e2a7d9-81b3-4f06-a5d2-93e1f0b7c622", modelDef.FindGuid("Sample_Gear"));
            Assert.Equal("sample_door", modelDef.FindAnimationName(new Guid("6b3a1f52-0d6c-4a8e-9c1e-2f7d4b5a9e01")));
            // An id with no entry yields "unknown" instead of null.
            Assert.Equal("unknown", modelDef.FindAnimationName(Guid.Empty));
            Assert.Equal(new[] { "sample_door", "sample_gear" }, modelDef.GetAnimationNames());
        }

        [Fact]
        public void ModelDefFindsAnAnimationCodeAddedWithLag()
        {
            ModelDef.Instance.FromString(File.ReadAllText(Path.Combine("data", "EvviRex.Utils", "modeldef.xml")));
            ModelDef modelDef = ModelDef.Instance;
            string condition = "door#0.5#(L:DoorOpen, number) 100 *";

            string name = modelDef.AddAnimationCode(Guid.NewGuid(), 100, "Sim", "AutoPlay", condition);

            // The returned name is found again from the condition text alone.
            Assert.Equal(name, modelDef.FindAnimationCode(condition));
        }
    }
}
