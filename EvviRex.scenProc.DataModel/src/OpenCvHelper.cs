/*
 * Small Emgu CV utilities. They turn an MCvScalar into boxed per-channel values of a requested
 * numeric type, build scalars from arrays, find per-channel maxima, map an image's depth to a .NET
 * type, and read single pixels as bytes. GetDataType and ScalarToObjectArray use the same five
 * numeric types, so a type returned by the first can be passed to the second.
 */
using System;
using System.IO;
using Emgu.CV;
using Emgu.CV.Structure;

namespace EvviRex.scenProc.DataModel;

public static class OpenCvHelper
{
    public static object[] ScalarToObjectArray(MCvScalar scalar, int num, Type dataType, double offset = 0.0)
    {
        object[] outData = new object[num];
        double[] scalarData = scalar.ToArray();
        // num may be at most the scalar's four values. For integer types the offset is converted
        // on its own before adding, so a fractional offset is rounded first.
        for (int i = 0; i < num; i++)
        {
            if (dataType == typeof(byte))
            {
                // For example, value 200.4 with offset 2.6 becomes 200.4 + 3 = 203.4, which
                // Convert.ToByte rounds to 203; sums outside 0–255 throw OverflowException.
                outData[i] = Convert.ToByte(scalarData[i] + Convert.ToByte(offset));
            }
            else if (dataType == typeof(Int16))
            {
                outData[i] = (short)(Convert.ToInt16(scalarData[i]) + Convert.ToInt16(offset));
            }
            else if (dataType == typeof(Int32))
            {
                outData[i] = Convert.ToInt32(scalarData[i]) + Convert.ToInt32(offset);
            }
            else if (dataType == typeof(float))
            {
                outData[i] = Convert.ToSingle(scalarData[i]) + Convert.ToSingle(offset);
            }
            else if (dataType == typeof(double))
            {
                outData[i] = scalarData[i] + offset;
            }
            else
            {
                InvalidDataException e = new InvalidDataException("unexpected data type");
                throw e;
            }
        }

        return outData;
    }

    public static MCvScalar DoubleArrayToScalar(this double[] arr)
    {
        var scalar = new MCvScalar();
        // arr needs at least one element; channels beyond its length stay 0.
        scalar.V0 = arr[0];
        if (arr.Length > 1)
        {
            scalar.V1 = arr[1];
        }

        if (arr.Length > 2)
        {
            scalar.V2 = arr[2];
        }

        if (arr.Length > 3)
        {
            scalar.V3 = arr[3];
        }

        return scalar;
    }

    public static MCvScalar GetMaxValue(this IInputArray img)
    {
        double[] min;
        double[] max;
        System.Drawing.Point[] minLoc;
        System.Drawing.Point[] maxLoc;
        var mat = img.GetInputArray().GetMat();
        // MinMax reports the minimum and maximum of each channel; only the maxima are kept, packed
        // into a scalar.
        mat.MinMax(out min, out max, out minLoc, out maxLoc);
        return DoubleArrayToScalar(max);
    }

    public static Type GetDataType(this IInputArray tex)
    {
        // Only Gray, Ab, Rgb and Rgba images are recognised. The depth alone decides the result,
        // and any other image throws.
        if (tex is Image<Gray, byte> || tex is Image<Ab, byte> || tex is Image<Rgb, byte> || tex is Image<Rgba, byte>) return typeof(byte);
        if (tex is Image<Gray, short> || tex is Image<Ab, short> || tex is Image<Rgb, short> || tex is Image<Rgba, short>) return typeof(short);
        if (tex is Image<Gray, int> || tex is Image<Ab, int> || tex is Image<Rgb, int> || tex is Image<Rgba, int>) return typeof(int);
        if (tex is Image<Gray, float> || tex is Image<Ab, float> || tex is Image<Rgb, float> || tex is Image<Rgba, float>) return typeof(float);
        if (tex is Image<Gray, double> || tex is Image<Ab, double> || tex is Image<Rgb, double> || tex is Image<Rgba, double>) return typeof(double);
        throw new InvalidDataException("unsupported image type");
    }

    public static byte[] GetPixelMat(Mat mat, int row, int col)
    {
        if (mat.NumberOfChannels == 1)
        {
            // Single-channel data is indexed by row and column only, multi-channel data also by
            // channel. The unboxing cast to byte requires an 8-bit Mat; other depths throw
            // InvalidCastException.
            return new byte[] { (byte)mat.GetData(true).GetValue(row, col) };
        }
        else
        {
            byte[] value = new byte[mat.NumberOfChannels];
            var dat = mat.GetData(true);
            for (int i = 0; i < mat.NumberOfChannels; i++)
            {
                value[i] = (byte)dat.GetValue(row, col, i);
            }

            return value;
        }
    }

    public static byte[] GetPixelArray(Array data, int row, int col)
    {
        // data is expected as [row, col, channel], and its third dimension gives the channel
        // count.
        int numChannels = data.GetLength(2);
        byte[] value = new byte[numChannels];
        for (int i = 0; i < numChannels; i++)
        {
            value[i] = (byte)data.GetValue(row, col, i);
        }

        return value;
    }
}
