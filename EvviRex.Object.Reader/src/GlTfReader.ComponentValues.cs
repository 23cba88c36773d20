/*
 * Turns raw glTF buffer bytes into numbers, and hands Draco-compressed mesh data to a
 * decompressor. ReadVector calls ReadScalar once per component, and ReadScalar picks a typed
 * BinaryReader read from the componentType code. Integer types can be normalized into a double,
 * and 16-bit types can be read as halves. GetBufferViewParameters fills in the defaults for a
 * view's offset and stride. Every scalar read moves the shared reader forward by that component's
 * size, so the caller must position the stream before reading.
 */
using System;
using System.IO;
using System.IO.Compression;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using EvviRex.Utils.glTf;
using Newtonsoft.Json;
namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        /// <summary>
        /// https://github.com/AnalyticalGraphicsInc/gltf-loader.js/blob/master/lib/accessor.js
        /// This function uses dynamic to be code-compact for readers
        /// </summary>
        private static void GetBufferViewParameters(dynamic view, out int viewOffset, out int stride)
        {
            // A view without byteOffset starts at the beginning of its buffer.
            viewOffset = 0;
            if (view.byteOffset != null)
            {
                viewOffset = view.byteOffset;
            }

            // -1 marks a view that declared no byteStride, so it can be told apart from any stride
            // the file gives.
            stride = -1;
            if (view.byteStride != null)
            {
                stride = view.byteStride;
            }
        }


        /// <summary>
        /// Converts array of byte array fragments [byte, byte, byte...] into a vector = [.x, .y, y.]
        /// </summary>
        /// <exception cref="NotSupportedException"></exception>
        private static dynamic[] ReadVector(BinaryReader binaryReader, int componentType, int length, bool normalizeNonFloat, bool shortAsFloat16)
        {
            // Components are read one after another from the current position, so a length-3 FLOAT
            // vector uses 12 bytes.
            dynamic[] vector = new dynamic[length];
            for (var i = 0; i < length; i++)
            {
                vector[i] = ReadScalar(binaryReader, componentType, normalizeNonFloat, shortAsFloat16);
            }

            return vector;
        }

        /// <summary>
        /// Converts byte array fragment [byte, byte, byte...] into a scalar = x
        /// </summary>
        /// <exception cref="NotSupportedException"></exception>
        private static dynamic ReadScalar(BinaryReader binaryReader, int componentType, bool normalizeNonFloat, bool shortAsFloat16)
        {
            // An unknown code throws before any byte is read, so the stream position is left
            // unchanged.
            switch (componentType)
            {
                case 5120: // BYTE
                    return ReadScalarSByte(binaryReader, normalizeNonFloat);
                case 5121: // UNSIGNED_BYTE
                    return ReadScalarByte(binaryReader, normalizeNonFloat);
                case 5122: // SHORT
                    return ReadScalarShort(binaryReader, normalizeNonFloat, shortAsFloat16);
                case 5123: // UNSIGNED_SHORT
                    return ReadScalarUShort(binaryReader, normalizeNonFloat, shortAsFloat16);
                case 5124: // INT
                    return ReadScalarInt(binaryReader, normalizeNonFloat);
                case 5125: // UNSIGNED_INT
                    return ReadScalarUInt(binaryReader, normalizeNonFloat);
                case 5126: // FLOAT
                    return ReadScalarFloat(binaryReader);
                default:
                    throw new NotSupportedException("Unsupported componentType " + componentType);
            }
        }

        private static float ReadScalarFloat(BinaryReader binaryReader)
        {
            return binaryReader.ReadSingle();
        }

        private static dynamic ReadScalarUInt(BinaryReader binaryReader, bool normalizeNonFloat)
        {
            // Returns the raw uint unless normalizing, in which case it returns a double in 0..1,
            // with uint.MaxValue mapping to 1.0.
            var value = binaryReader.ReadUInt32();
            if (normalizeNonFloat)
            {
                return Convert.ToDouble(value) / Convert.ToDouble(uint.MaxValue);
            }

            return value;
        }

        private static dynamic ReadScalarInt(BinaryReader binaryReader, bool normalizeNonFloat)
        {
            var value = binaryReader.ReadInt32();
            if (normalizeNonFloat)
            {
                // Normalizing divides by int.MaxValue, so int.MaxValue becomes 1.0 and 0 stays
                // 0.0.
                return Convert.ToDouble(value) / Convert.ToDouble(int.MaxValue);
            }

            return value;
        }

        private static dynamic ReadScalarUShort(BinaryReader binaryReader, bool normalizeNonFloat, bool shortAsFloat16)
        {
            // The half path reads two bytes as raw bits, and it wins over normalizeNonFloat, which
            // is then ignored.
            if (shortAsFloat16)
            {
                return EvviRex.Utils.glTf.Half.ToHalf(binaryReader.ReadUInt16());
            }

            var value = binaryReader.ReadUInt16();
            if (normalizeNonFloat)
            {
                return Convert.ToDouble(value) / Convert.ToDouble(ushort.MaxValue);
            }

            return value;
        }

        private static dynamic ReadScalarShort(BinaryReader binaryReader, bool normalizeNonFloat, bool shortAsFloat16)
        {
            // The bits are read unsigned even for a signed short, because they are passed on as
            // half-precision bits and not as an integer value.
            if (shortAsFloat16)
            {
                return EvviRex.Utils.glTf.Half.ToHalf(binaryReader.ReadUInt16());
            }

            var value = binaryReader.ReadInt16();
            if (normalizeNonFloat)
            {
                // For example, 16384 / 32767 gives about 0.50002.
                return Convert.ToDouble(value) / Convert.ToDouble(short.MaxValue);
            }

            return value;
        }

        private static dynamic ReadScalarByte(BinaryReader binaryReader, bool normalizeNonFloat)
        {
            var value = binaryReader.ReadByte();
            if (normalizeNonFloat)
            {
                // For example, 128 / 255 gives about 0.502, and 255 gives exactly 1.0.
                return Convert.ToDouble(value) / Convert.ToDouble(byte.MaxValue);
            }

            return value;
        }

        private static dynamic ReadScalarSByte(BinaryReader binaryReader, bool normalizeNonFloat)
        {
            var value = binaryReader.ReadSByte();
            if (normalizeNonFloat)
            {
                // For example, 64 / 127 gives about 0.504.
                return Convert.ToDouble(value) / Convert.ToDouble(sbyte.MaxValue);
            }

            return value;
        }

        private void ProcessPrimitiveDraco(dynamic draco, ModelPart part)
        {           
            // The extension's bufferView index selects a view, and that view's buffer index
            // selects the reader in _buffers.
            int bufferViewId = draco.bufferView;
            dynamic bufferView = _glTf.bufferViews[bufferViewId];
            int bufferId = bufferView.buffer;
            int bufferByteLength = bufferView.byteLength;
            int byteOffset = 0;
            if (bufferView.byteOffset != null)
            {
                byteOffset = bufferView.byteOffset;
            }

            BinaryReader binaryReader = _buffers[bufferId];
            // The position is set absolutely from the view's offset, so wherever the shared reader
            // was left before does not matter; afterwards it sits just past the compressed bytes.
            binaryReader.BaseStream.Position = byteOffset;
            byte[] compressedData = binaryReader.ReadBytes(bufferByteLength);

            DracoDecompressor dc = new DracoDecompressor();
            // The decompressor receives only the view's bytes and writes the decoded mesh into
            // part.
            dc.DecompressMesh(compressedData, part);
        }
    }
}
