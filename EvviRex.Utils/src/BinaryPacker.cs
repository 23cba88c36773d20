using System.Text;

namespace EvviRex.Utils
{
    /// <summary>
    /// A named header of a packed file or of one of its sections.
    /// </summary>
    public class BinaryPackerHeader
    {
        public BinaryPackerHeader(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// Packs byte blocks into one file: the file header name, the number of sections, then per section
    /// its name, length and bytes.
    /// </summary>
    public static class BinaryPacker
    {
        public static void PackData(string filename, BinaryPackerHeader fileHeader, BinaryPackerHeader header1, byte[] data1,
                                    BinaryPackerHeader header2, byte[] data2)
        {
            using var writer = new BinaryWriter(File.Create(filename), Encoding.ASCII);
            writer.Write(fileHeader.Name);
            writer.Write(2);
            foreach (var (header, data) in new[] { (header1, data1), (header2, data2) })
            {
                writer.Write(header.Name);
                writer.Write(data.Length);
                writer.Write(data);
            }
        }

        /// <summary>
        /// Returns the bytes of the named section.
        /// </summary>
        /// <exception cref="InvalidDataException">The file has another header or no such section.</exception>
        public static byte[] UnpackData(string filename, BinaryPackerHeader fileHeader, BinaryPackerHeader section)
        {
            using var reader = new BinaryReader(File.OpenRead(filename), Encoding.ASCII);
            if (reader.ReadString() != fileHeader.Name)
                throw new InvalidDataException($"{filename} is no {fileHeader.Name} file");
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string name = reader.ReadString();
                int length = reader.ReadInt32();
                if (name == section.Name)
                    return reader.ReadBytes(length);
                reader.BaseStream.Seek(length, SeekOrigin.Current);
            }
            throw new InvalidDataException($"{filename} has no {section.Name} section");
        }
    }
}
