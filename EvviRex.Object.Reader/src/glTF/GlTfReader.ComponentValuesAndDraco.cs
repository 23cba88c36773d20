/*
 * Decodes glTF binary accessor data into numbers and hands Draco-compressed primitive data to a
 * decompressor. ReadVector calls ReadScalar once per component, and ReadScalar picks a typed
 * reader by componentType code. Each typed reader can scale an integer into a fraction of its
 * type's maximum, and the 16-bit readers can instead pass their bits to Half.ToHalf.
 * GetBufferViewParameters supplies defaults for absent buffer view fields. ProcessPrimitiveDraco
 * moves the shared buffer reader to the view's offset before slicing out its bytes.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Numerics;

using EvviRex.Object.DataModel;
using EvviRex.Utils.glTf;

using Newtonsoft.Json;

namespace EvviRex.Object.Reader.glTF
{
    public partial class GlTfReader : ObjectReader
    {
        /// <summary>
        /// Uses offset 0 when byteOffset is missing, and -1 as a marker for a missing byteStride,
        /// so callers must test the stride for -1 rather than 0.
        /// </summary>
        private static void GetBufferViewParameters(dynamic view, out int viewOffset, out int stride)
        {
            viewOffset = 0;
            if (view.byteOffset != null) viewOffset = view.byteOffset;
            stride = -1;
            if (view.byteStride != null) stride = view.byteStride;
        }

        /// <summary>
        /// Reads length components one after another from the reader's current position and leaves
        /// the reader just past the last one. No stride is applied here, so the caller must
        /// position the reader for each element.
        /// </summary>
        private dynamic ReadVector(BinaryReader binaryReader, int componentType, int length,
            bool normalizeNonFloat, bool shortAsFloat16)
        {
            dynamic arr = new object[length];
            for (var i = 0; i < length; i++)
            {
                arr[i] = ReadScalar(binaryReader, componentType, normalizeNonFloat, shortAsFloat16);
            }
            return arr;
        }

        private dynamic ReadScalar(BinaryReader binaryReader, int componentType, bool normalizeNonFloat, bool shortAsFloat16)
        {
            // The codes follow the glTF componentType values, and any other code throws
            // NotSupportedException before any bytes are read.
            switch (componentType)
            {
                case 5120: return ReadScalarSByte(binaryReader, normalizeNonFloat);
                case 5121: return ReadScalarByte(binaryReader, normalizeNonFloat);
                case 5122: return ReadScalarShort(binaryReader, normalizeNonFloat, shortAsFloat16);
                case 5123: return ReadScalarUShort(binaryReader, normalizeNonFloat, shortAsFloat16);
                case 5124: return ReadScalarInt(binaryReader, normalizeNonFloat);
                case 5125: return ReadScalarUInt(binaryReader, normalizeNonFloat);
                case 5126: return ReadScalarFloat(binaryReader);
                default: throw new NotSupportedException("Unsupported componentType " + componentType);
            }
        }

        private dynamic ReadScalarFloat(BinaryReader binaryReader)
        {
            return binaryReader.ReadSingle();
        }

        private dynamic ReadScalarUInt(BinaryReader binaryReader, bool normalizeNonFloat)
        {
            var i = binaryReader.ReadUInt32();
            // Normalization divides by the type's maximum, so 4294967295 becomes 1.0 and 0 stays
            // 0.0.
            if (normalizeNonFloat) return Convert.ToDouble(i) / Convert.ToDouble(uint.MaxValue);
            return i;
        }

        private dynamic ReadScalarInt(BinaryReader binaryReader, bool normalizeNonFloat)
        {
            var i = binaryReader.ReadInt32();
            if (normalizeNonFloat) return Convert.ToDouble(i) / Convert.ToDouble(int.MaxValue);
            return i;
        }

        private dynamic ReadScalarUShort(BinaryReader binaryReader, bool normalizeNonFloat, bool shortAsFloat16)
        {
            // When shortAsFloat16 is set it takes precedence over normalizeNonFloat, and the raw
            // 16 bits go to Half.ToHalf unscaled.
            if (shortAsFloat16) return EvviRex.Utils.glTf.Half.ToHalf(binaryReader.ReadUInt16());
            var i = binaryReader.ReadUInt16();
            if (normalizeNonFloat) return Convert.ToDouble(i) / Convert.ToDouble(ushort.MaxValue);
            return i;
        }

        private dynamic ReadScalarShort(BinaryReader binaryReader, bool normalizeNonFloat, bool shortAsFloat16)
        {
            // The half-float path reads the 16 bits as unsigned, the same as the unsigned reader.
            if (shortAsFloat16) return EvviRex.Utils.glTf.Half.ToHalf(binaryReader.ReadUInt16());
            var i = binaryReader.ReadInt16();

            if (normalizeNonFloat) return Convert.ToDouble(i) / Convert.ToDouble(short.MaxValue);
            return i;
        }

        private dynamic ReadScalarByte(BinaryReader binaryReader, bool normalizeNonFloat)
        {
            var i = binaryReader.ReadByte();
            // For example, 255 becomes 1.0 and 128 becomes about 0.502.
            if (normalizeNonFloat) return Convert.ToDouble(i) / Convert.ToDouble(byte.MaxValue);
            return i;
        }

        private dynamic ReadScalarSByte(BinaryReader binaryReader, bool normalizeNonFloat)
        {
            var i = binaryReader.ReadSByte();

            // The divisor is 127, so 127 becomes 1.0 and -64 becomes about -0.504.
            if (normalizeNonFloat) return Convert.ToDouble(i) / Convert.ToDouble(sbyte.MaxValue);
            return i;
        }

        /// <summary>
        /// Copies the compressed bytes named by the Draco extension's bufferView and passes them,
        /// with part, to DracoDecompressor.DecompressMesh.
        /// </summary>
        private void ProcessPrimitiveDraco(dynamic draco, ModelPart part)
        {
            int bufferView = draco.bufferView;
            var view = _glTf.bufferViews[bufferView];
            int bufferId = view.buffer;
            int bufferLength = view.byteLength;
            int bufferOffset = 0;
            if (view.byteOffset != null)
            {
                // if there's a bufferview offset, apply it
                bufferOffset = view.byteOffset;
            }

            var buffer = _buffers[bufferId];
            // The position is set absolutely, so the offset counts from the start of the buffer
            // stream. This moves the shared reader, and later reads from the same buffer start
            // from wherever this call leaves it.
            buffer.BaseStream.Position = bufferOffset;
            var slice = buffer.ReadBytes(bufferLength);
            
            //decode mesh using draco
            DracoDecompressor dracoDecompressor = new DracoDecompressor();
            dracoDecompressor.DecompressMesh(slice, part);
        }

    }
}
