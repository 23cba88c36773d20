/*
 * Reads glTF accessor data from one of the loaded buffers into an array of boxed elements, one per
 * accessor item. ReadBuffer resolves the buffer view in the parsed _glTf document and picks the
 * matching BinaryReader from _buffers. If the view carries EXT_meshopt_compression, it reads the
 * data through MeshOptDecompressor first. It then hands each element to ReadScalar or ReadVector
 * by accessor type. Missing buffers, failed decompression and out-of-range accessors are logged
 * through RaiseLogEvent and give an empty array. An unknown type throws instead. The shared
 * reader's stream position is moved as a side effect.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using EvviRex.Utils.glTf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.IO.Compression;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader: ObjectReader
    {
        private object[] ReadBuffer(int bufferView, int componentType, string type, int accessorOffset, int count, bool normalizeNonFloat, bool shortAsFloat16)
        {
            // The dynamic bufferViews node is cast to JArray so its Count can bound the index; a
            // negative or too-large view index quietly yields an empty array without logging.
            if (bufferView < 0 || ((JArray)_glTf.bufferViews).Count <= bufferView) return Array.Empty<object>();
            bool isCompressed = false;
            dynamic bufferViewData = _glTf.bufferViews[bufferView];
            if (bufferViewData.extensions?.EXT_meshopt_compression != null)
            {
                // From here on, buffer, offset and length are taken from the extension object
                // rather than the plain view.
                bufferViewData = bufferViewData.extensions.EXT_meshopt_compression;
                isCompressed = true;
            }
            int bufferIndex = bufferViewData.buffer;
            if (bufferIndex < 0 || bufferIndex >= _buffers.Count)
            {
                RaiseLogEvent($"Buffer {bufferIndex} not found", EventLogLevel.Error);
                return Array.Empty<object>();
            }
            int referenceOffset = 0;
            int referenceLength = 0;
            GetBufferViewParameters(bufferViewData, out referenceOffset, out referenceLength);
            BinaryReader buf = _buffers[bufferIndex];
            // Positioning before decompression lets the decompressor start reading at the view's
            // offset in the source buffer.
            buf.BaseStream.Position = referenceOffset;
            if (isCompressed)
            {
                try
                {
                    // On success, buf is replaced, so the bounds check and all reads below work on
                    // the decompressed data.
                    buf = MeshOptDecompressor.DecompressMeshOpt(buf, (string)bufferViewData.mode, (int)bufferViewData.byteLength, (int)bufferViewData.count, referenceLength);
                }
                catch (InvalidDataException)
                {
                    RaiseLogEvent($"Failed to decompress data, skipping...", EventLogLevel.Error);
                    return Array.Empty<object>();
                }
            }
            long available = buf.BaseStream.Length - buf.BaseStream.Position - (long)accessorOffset;
            // Negative offset or count, or a count larger than the bytes left after the accessor
            // offset, is rejected before anything is read.
            if (accessorOffset < 0 || count < 0 || count > available)
            {
                RaiseLogEvent($"Accessor data exceeds buffer {bufferIndex}, skipping...", EventLogLevel.Error);
                return Array.Empty<object>();
            }
            buf.BaseStream.Position += accessorOffset;
            object[] values = new object[count];
            for (int i = 0; i < count; i++)
            {
                long start = buf.BaseStream.Position;
                switch (type)
                {
                    case "SCALAR":
                        values[i] = ReadScalar(buf, componentType, normalizeNonFloat, shortAsFloat16);
                        break;
                    case "VEC2":
                        values[i] = ReadVector(buf, componentType, 2, normalizeNonFloat, shortAsFloat16);
                        break;
                    case "VEC3":
                        values[i] = ReadVector(buf, componentType, 3, normalizeNonFloat, shortAsFloat16);
                        break;
                    case "VEC4":
                        values[i] = ReadVector(buf, componentType, 4, normalizeNonFloat, shortAsFloat16);
                        break;
                    case "MAT4":
                        values[i] = ReadVector(buf, componentType, 16, normalizeNonFloat, shortAsFloat16);
                        break;
                    default:
                        throw new NotSupportedException("Unsupported type: " + type);
                }
                int readByteSize = Convert.ToInt32(buf.BaseStream.Position - start);
                // Treats referenceLength as a per-element stride: a float VEC3 reads 12 bytes, so
                // with a length of 16 the next 4 bytes are skipped.
                if (referenceLength > -1 && readByteSize < referenceLength)
                {
                    buf.ReadBytes(referenceLength - readByteSize);
                }
            }
            return values;
        }
    }
}
