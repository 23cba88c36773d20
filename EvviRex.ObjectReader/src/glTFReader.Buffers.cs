/*
 * Decodes glTF accessor data from the binary readers in buffers into arrays of boxed values.
 * ReadBuffer looks up the bufferView and checks the buffer index and element count. It then seeks
 * that buffer's stream to the view's byteOffset plus the accessor offset and reads count elements.
 * Each element goes through ReadVector or directly to ReadScalar. Both read at the stream's
 * current position and advance it, so ReadBuffer must set the position before its loop, and
 * elements must be read in order.
 */
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO.Compression;
using System.Linq;

namespace EvviRex.ObjectReader
{
    public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {
        #region Read Buffer
        /// <summary>
        /// Returns an empty array when bufferview is negative or past the end of bufferViews, or
        /// when a check below fails; an unknown type string throws instead.
        /// </summary>
        private object[] ReadBuffer(int bufferview, int componentType, string type, int accessorOffset, int count, bool normalizeNonFloat, bool flipY, bool shortAsFloat16)
        {
            if (bufferview >= 0 && (glTF.bufferViews as JArray).Count > bufferview)
            {
                dynamic bufferView = glTF.bufferViews[bufferview];
                int buffer = bufferView.buffer;

                if (buffer < 0 || buffer >= buffers.Count)
                {
                    RaiseLogEvent(string.Format("Buffer {0} not found", buffer), EventLogLevel.Error);
                    return new object[0];
                }

                int byteOffset = 0;
                if (bufferView.byteOffset != null)
                    byteOffset = bufferView.byteOffset;
                int byteLength = bufferView.byteLength;
                // -1 marks a view without byteStride: elements are treated as tightly packed and
                // no padding is skipped.
                int byteStride = -1;
                if (bufferView.byteStride != null)
                    byteStride = bufferView.byteStride;

                long startOffset = (long)byteOffset + accessorOffset;
                // Rejects a negative count or start, or a count larger than the bytes left in the
                // stream after startOffset. On rejection it logs an error and returns an empty
                // array.
                if (count < 0 || startOffset < 0 || count > buffers[buffer].BaseStream.Length - startOffset)
                {
                    RaiseLogEvent(string.Format("Accessor with {0} elements does not fit in buffer {1}", count, buffer), EventLogLevel.Error);
                    return new object[0];
                }

                // Move to start of bufferview
                buffers[buffer].BaseStream.Position = startOffset;

                object[] vals = new object[count];
                for (int i = 0; i < count; i++)
                {
                    // The start position lets the loop measure how many bytes this element
                    // consumed, for the stride skip below.
                    long startpos = buffers[buffer].BaseStream.Position;

                    switch (type)
                    {
                        case "SCALAR":
                            vals[i] = ReadScalar(buffer, componentType, normalizeNonFloat, shortAsFloat16);
                            break;
                        case "VEC2":
                            vals[i] = ReadVector(buffer, componentType, 2, normalizeNonFloat, flipY, shortAsFloat16);
                            break;
                        case "VEC3":
                            vals[i] = ReadVector(buffer, componentType, 3, normalizeNonFloat, flipY, shortAsFloat16);
                            break;
                        case "VEC4":
                            vals[i] = ReadVector(buffer, componentType, 4, normalizeNonFloat, flipY, shortAsFloat16);
                            break;
                        default:
                            throw new Exception("Unsupported type: " + type);
                    }

                    int read_length = Convert.ToInt32(buffers[buffer].BaseStream.Position - startpos);

                    // Example: a VEC3 of 4-byte floats reads 12 bytes, so with byteStride 32 the
                    // other 20 bytes are skipped and the next element starts on its stride. When
                    // the element fills or exceeds the stride, nothing is skipped.
                    if (byteStride > -1 && read_length < byteStride)
                    {
                        // Skip to end of vertex length
                        buffers[buffer].ReadBytes(byteStride - read_length);
                    }
                }
                return vals;
            }
            return new object[0];
        }
        #endregion
        #region Read Vector
        /// <summary>
        /// Reads length consecutive scalars of one componentType into an object array.
        /// </summary>
        private object ReadVector(int buffer, int componentType, int length, bool normalizeNonFloat, bool flipY, bool shortAsFloat16)
        {
            object[] vec = new object[length];
            for (int i = 0; i < length; i++)
            {
                vec[i] = ReadScalar(buffer, componentType, normalizeNonFloat, shortAsFloat16);

                // Only the second component is flipped, to 1 minus its value, which makes it a
                // double whatever componentType was read; 0.25 becomes 0.75. Scalars never pass
                // through here, so flipY has no effect on SCALAR accessors.
                if (i == 1 && flipY)
                {
                    vec[i] = 1.0 - Convert.ToDouble(vec[i]);
                }
            }
            return vec;
        }
        #endregion
        #region Read Scalar
        /// <summary>
        /// Reads one component and advances the stream by its size. Integer codes return the raw
        /// value boxed in its own type, or a double when normalizeNonFloat is set. 5126 reads a
        /// 4-byte float and ignores normalization.
        /// </summary>
        private object ReadScalar(int buffer, int componentType, bool normalizeNonFloat, bool shortAsFloat16)
        {
            switch (componentType)
            {
                case 5120:
                    sbyte sb = buffers[buffer].ReadSByte();
                    if (normalizeNonFloat)
                    {
                        // Divides by 127, so 64 gives about 0.504 and -127 gives -1.0.
                        return Convert.ToDouble(sb) / Convert.ToDouble(SByte.MaxValue);
                    }
                    else
                    {
                        return sb;
                    }
                case 5121:
                    byte ub = buffers[buffer].ReadByte();
                    if (normalizeNonFloat)
                    {
                        // Divides by 255, so 51 gives 0.2 and 255 gives 1.0.
                        return Convert.ToDouble(ub) / Convert.ToDouble(Byte.MaxValue);
                    }
                    else
                    {
                        return ub;
                    }
                case 5122:
                    // The 16 bits are read unsigned and reinterpreted as a half-precision value,
                    // bypassing normalizeNonFloat.
                    if (shortAsFloat16)
                    {
                        // When the data was packed as a float16
                        return SystemHalf.Half.ToHalf(buffers[buffer].ReadUInt16());
                    }
                    else
                    {
                        short s = buffers[buffer].ReadInt16();
                        if (normalizeNonFloat)
                        {
                            return Convert.ToDouble(s) / Convert.ToDouble(Int16.MaxValue);
                        }
                        else
                        {
                            return s;
                        }
                    }
                case 5123:
                    ushort us = buffers[buffer].ReadUInt16();
                    if (normalizeNonFloat)
                    {
                        return Convert.ToDouble(us) / Convert.ToDouble(UInt16.MaxValue);
                    }
                    else
                    {
                        return us;
                    }
                case 5124:
                    int i = buffers[buffer].ReadInt32();
                    if (normalizeNonFloat)
                    {
                        return Convert.ToDouble(i) / Convert.ToDouble(Int32.MaxValue);
                    }
                    else
                    {
                        return i;
                    }
                case 5125:
                    uint ui = buffers[buffer].ReadUInt32();
                    if (normalizeNonFloat)
                    {
                        return Convert.ToDouble(ui) / Convert.ToDouble(UInt32.MaxValue);
                    }
                    else
                    {
                        return ui;
                    }
                case 5126:
                    return buffers[buffer].ReadSingle();

                default:
                    // A code outside 5120 to 5126 throws, which aborts the whole ReadBuffer call
                    // instead of logging.
                    throw new Exception("Unsupported componentType " + componentType.ToString());
            }
        }
        #endregion
    }
}
