using EvviRex.Interfaces.Events;
using EvviRex.Utils.glTf;
using Newtonsoft.Json.Linq;

namespace EvviRex.Object.Reader.glTF;

public partial class GlTfReader : ObjectReader
{
    /// <summary>
    /// Reads count accessor elements from a buffer view and returns one boxed value per element.
    /// Failed checks log an error and return an empty array, but an unknown element type throws
    /// NotSupportedException.
    /// </summary>
    private object[] ReadBuffer(int bufferView, int componentType, string type, int accessorOffset, int count,
        bool normalizeNonFloat, bool shortAsFloat16)
    {
        // An out-of-range view index returns an empty array without logging.
        if (bufferView < 0 || (_glTf.bufferViews as JArray).Count <= bufferView) return [];

        var decompressed = false;

        // If the view has meshopt compression, the extension object is used in its place, so the
        // buffer index, view parameters and decoding settings all come from the extension.
        dynamic tmpBufView = _glTf.bufferViews[bufferView];
        if (tmpBufView.extensions != null && tmpBufView.extensions.EXT_meshopt_compression != null)
        {
            tmpBufView = tmpBufView.extensions.EXT_meshopt_compression;
            decompressed = true;
        }

        var index = (int)tmpBufView.buffer;
        if (index < 0 || index >= _buffers.Count)
        {
            RaiseLogEvent($"Buffer {index} not found", EventLogLevel.Error);
            return [];
        }

        GetBufferViewParameters(tmpBufView, out int bstart, out int blen);
        var buffer = _buffers[index];
        if (bstart < 0 || bstart > buffer.BaseStream.Length)
        {
            RaiseLogEvent($"Buffer view {bufferView} is out of range", EventLogLevel.Error);
            return [];
        }
        // Later offsets are relative to the stream position, so the view start is applied first
        // and the accessor offset is added on top of it.
        buffer.BaseStream.Position = bstart;

        if (decompressed)
            try
            {
                buffer = MeshOptDecompressor.DecompressMeshOpt(buffer, (string)tmpBufView.mode, (int)tmpBufView.byteLength,
                    (int)tmpBufView.count, blen);
            }
            catch (InvalidDataException)
            {
                RaiseLogEvent("Failed to decompress data, skipping...", EventLogLevel.Error);
                return [];
            }

        // The offset is checked against the bytes left after the current position, not against the
        // whole stream.
        if (accessorOffset < 0 || accessorOffset > buffer.BaseStream.Length - buffer.BaseStream.Position)
        {
            RaiseLogEvent($"Accessor offset {accessorOffset} is out of range", EventLogLevel.Error);
            return [];
        }

        buffer.BaseStream.Position += accessorOffset;

        if (count < 0 || count > buffer.BaseStream.Length - buffer.BaseStream.Position)
        {
            RaiseLogEvent($"Accessor count {count} exceeds buffer data", EventLogLevel.Error);
            return [];
        }

        var result = new object[count];

        for (var i = 0; i < count; i++)
        {
            var startPos = buffer.BaseStream.Position;

            // Every element is read from the current position, and each read advances that
            // position.
            result[i] = type switch
            {
                "SCALAR" => ReadScalar(buffer, componentType, normalizeNonFloat, shortAsFloat16),
                "VEC2" => ReadVector(buffer, componentType, 2, normalizeNonFloat, shortAsFloat16),
                "VEC3" => ReadVector(buffer, componentType, 3, normalizeNonFloat, shortAsFloat16),
                "VEC4" => ReadVector(buffer, componentType, 4, normalizeNonFloat, shortAsFloat16),
                _ => throw new NotSupportedException("Unsupported type: " + type)
            };

            // blen acts as a per-element stride. For example, if an element uses 12 bytes and blen
            // is 16, the 4 remaining bytes are skipped. A blen of -1, or one not larger than the
            // element, skips nothing.
            var bytesRead = Convert.ToInt32(buffer.BaseStream.Position - startPos);
            if (blen > -1 && bytesRead < blen) buffer.ReadBytes(blen - bytesRead);
        }

        return result;
    }
}
