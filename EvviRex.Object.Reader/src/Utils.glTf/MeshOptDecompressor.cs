using System.Runtime.InteropServices;

namespace EvviRex.Utils.glTf
{
    /// <summary>
    /// Decodes EXT_meshopt_compression buffer views through Debian's libmeshoptimizer (its C API).
    /// </summary>
    public static class MeshOptDecompressor
    {
        private const string Library = "libmeshoptimizer.so.2d";

        [DllImport(Library)]
        private static extern int meshopt_decodeVertexBuffer(byte[] destination, UIntPtr vertexCount, UIntPtr vertexSize, byte[] buffer, UIntPtr bufferSize);

        [DllImport(Library)]
        private static extern int meshopt_decodeIndexBuffer(byte[] destination, UIntPtr indexCount, UIntPtr indexSize, byte[] buffer, UIntPtr bufferSize);

        [DllImport(Library)]
        private static extern int meshopt_decodeIndexSequence(byte[] destination, UIntPtr indexCount, UIntPtr indexSize, byte[] buffer, UIntPtr bufferSize);

        /// <summary>
        /// Reads byteLength compressed bytes from the current position of source and returns a reader over the
        /// count * byteStride decoded bytes. mode is ATTRIBUTES, TRIANGLES or INDICES.
        /// </summary>
        /// <exception cref="InvalidDataException">The data can't be decoded.</exception>
        public static BinaryReader DecompressMeshOpt(BinaryReader source, string mode, int byteLength, int count, int byteStride)
        {
            byte[] compressed = source.ReadBytes(byteLength);
            byte[] decoded = new byte[(long)count * byteStride];
            var n = (UIntPtr)(uint)count;
            var size = (UIntPtr)(uint)byteStride;
            var length = (UIntPtr)(uint)compressed.Length;
            int result = mode switch
            {
                "ATTRIBUTES" => meshopt_decodeVertexBuffer(decoded, n, size, compressed, length),
                "TRIANGLES" => meshopt_decodeIndexBuffer(decoded, n, size, compressed, length),
                "INDICES" => meshopt_decodeIndexSequence(decoded, n, size, compressed, length),
                _ => throw new InvalidDataException($"Unknown meshopt mode {mode}")
            };
            if (result != 0)
            {
                throw new InvalidDataException($"meshopt decoding failed ({result})");
            }
            return new BinaryReader(new MemoryStream(decoded));
        }
    }
}
