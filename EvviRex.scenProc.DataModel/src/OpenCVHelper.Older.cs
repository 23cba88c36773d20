/*
 * Converts between Emgu CV scalars, double arrays and typed pixel values, and reads an image's
 * element type and per-channel maximum. GetMaxValue passes the per-channel maxima from MinMax
 * through DoubleArrayToScalar. GetDataType gives the element type that ScalarToObjectArray can use
 * to box scalar values so they match an image's depth.
 */
using Emgu.CV;
using Emgu.CV.Structure;
using System;
using System.Drawing;
using System.IO;

namespace EvviRex.scenProc.DataModel
{
    public static class OpenCVHelper
    {
        /// <summary>
        /// converts an Emgu.CV.Structure.MCvScalar to an object array
        /// </summary>
        /// <param name="scalar"></param>
        /// <param name="num"></param>
        /// <param name="dataType"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static object[] ScalarToObjectArray(MCvScalar scalar, int num, Type dataType, double offset = 0.0)
        {
            // The type check sits inside the loop, so a num of 0 returns an empty array even for
            // an unsupported type; a num above 4 fails, because the scalar has only four
            // components.
            object[] output = new object[num];

            double[] array = scalar.ToArray();

            for (int i = 0; i < num; i++)
            {
                if (dataType == typeof(byte))
                {
                    // Convert.ToByte rounds to the nearest integer and throws OverflowException
                    // outside 0..255, for the offset as well as the sum; for example, 100.4 with
                    // offset 2 gives 102.4, which is stored as 102.
                    output[i] = Convert.ToByte(array[i] + Convert.ToByte(offset));
                }
                else if (dataType == typeof(Int16))
                {
                    // Both parts are rounded to short separately and their int sum is cast back to
                    // short; for example, 10.6 with offset 1.2 gives 11 + 1 = 12.
                    output[i] = (short)(Convert.ToInt16(array[i]) + Convert.ToInt16(offset));
                }
                else if (dataType == typeof(int))
                {
                    output[i] = Convert.ToInt32(array[i]) + Convert.ToInt32(offset);
                }
                else if (dataType == typeof(float))
                {
                    output[i] = Convert.ToSingle(array[i]) + Convert.ToSingle(offset);
                }
                else if (dataType == typeof(double))
                {
                    output[i] = array[i] + offset;
                }
                else
                {
                    throw new InvalidDataException("unexpected data type");
                }
            }
            return output;
        }

        /// <summary>
        /// concerts a double array to Emgu.CV.Structure.MCvScalar
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static MCvScalar DoubleArrayToScalar(double[] arr)
        {
            MCvScalar output = new MCvScalar();
            // arr must have at least one element. Components past its length stay 0 and elements
            // after the fourth are ignored, so {5, 7} gives (5, 7, 0, 0).
            output.V0 = arr[0];
            if (arr.Length > 1)
                output.V1 = arr[1];
            if (arr.Length > 2)
                output.V2 = arr[2];
            if (arr.Length > 3)
                output.V3 = arr[3];

            return output;
        }

        public static MCvScalar GetMaxValue(IImage img)
        {
            Point[] minPoints = new Point[] { new Point() };
            Point[] maxPoints = new Point[] { new Point() };
            double[] minVal = new double[1];
            double[] maxVal = new double[1];
            // MinMax replaces the one-element arrays with arrays holding one minimum and one
            // maximum per channel, so a three-channel image fills V0..V2 and leaves V3 at 0.
            img.MinMax(out minVal, out maxVal, out minPoints, out maxPoints);

            return OpenCVHelper.DoubleArrayToScalar(maxVal);
        }

        public static Type GetDataType(IImage tex)
        {
            // Only the Gray, Ab, Rgb and Rgba color types with byte, Int16, int, float or double
            // depth are recognised; any other combination throws.
            if (tex is Image<Gray, byte> || tex is Image<Ab, byte> || tex is Image<Rgb, byte> || tex is Image<Rgba, byte>)
            {
                return typeof(byte);
            }
            else if (tex is Image<Gray, Int16> || tex is Image<Ab, Int16> || tex is Image<Rgb, Int16> || tex is Image<Rgba, Int16>)
            {
                return typeof(Int16);
            }
            else if (tex is Image<Gray, int> || tex is Image<Ab, int> || tex is Image<Rgb, int> || tex is Image<Rgba, int>)
            {
                return typeof(int);
            }
            else if (tex is Image<Gray, float> || tex is Image<Ab, float> || tex is Image<Rgb, float> || tex is Image<Rgba, float>)
            {
                return typeof(float);
            }
            else if (tex is Image<Gray, double> || tex is Image<Ab, double> || tex is Image<Rgb, double> || tex is Image<Rgba,double>)
            {
                return typeof(double);
            }
            else
            {
                throw new InvalidDataException("unsupported image type");
            }
        }
    }
}
