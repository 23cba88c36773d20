/*
 * Replaces every labelled region of an image with its average value per band. Row-parallel loops
 * sum pixel values and counts per label, and the sums are turned into byte means. A second
 * parallel pass spreads each mean back over the pixels of its label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Emgu.CV;
using System.Drawing;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using EvviRex.Geometry;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    public class Mean : Step
    {
        public Mean()  : base(2, 1)
        {
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image", true);
            InputConnectors[1] = new InputConnector(this, ConnectorType.Labels, "Input label image", true);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.AnyNumberBand, "Output image mean per label", true);
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            Mat inputImage = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);
            Mat inputLabels = InputConnectors[1].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);

            double[] min; double[] max; Point[] x; Point[] y;
            inputLabels.MinMax(out min, out max, out x, out y);

            int maxN = Convert.ToInt32(max[0]);
            byte[,] labelMeans;

            int numChannels = inputImage.NumberOfChannels;
            int numRow = inputImage.Rows;
            int numCol = inputImage.Cols;

            // Both tables are indexed by label minus one, with labels read as 1..maxN from the
            // label image's maximum.
            int[] count = new int[maxN];
            int[,] total = new int[maxN, numChannels];

            // lock-free aggregation.
            Matrix<int> matLabels = new Matrix<int>(inputLabels.Size);
            // Copying the labels into an int matrix lets both passes read them as ints by row and
            // column.
            inputLabels.CopyTo(matLabels);
            Array inputArray = inputImage.GetData(true);

            Parallel.For(0, numRow, (r) =>
            {
                for (int j = 0; j < numCol; j++)
                {
                    byte[] pixelData = OpenCvHelper.GetPixelArray(inputArray, r, j);
                    int label = (int)matLabels.Data.GetValue(r, j) - 1;
                    // Rows run on several threads and one label can span many rows, so each
                    // counter and sum is updated atomically.
                    Interlocked.Increment(ref count[label]);
                    for (int m = 0; m < pixelData.Length; m++)
                    {
                        Interlocked.Add(ref total[label, m], pixelData[m]);
                    }
                }
            });

            // calc the means.
            labelMeans = new byte[maxN, numChannels];
            for (int i = 0; i < maxN; i++)
            {
                for (int k = 0; k < numChannels; k++)
                {
                    // Integer division truncates: values 10 and 11 give 21/2 = 10, while 10, 11
                    // and 12 give 33/3 = 11; the clamp to 0..255 keeps Convert.ToByte in range.
                    labelMeans[i, k] = Convert.ToByte(Math.Max(0, Math.Min(255, total[i, k] / count[i])));
                }
            }
            
            // back to output format.
            byte[] meanData = new byte[numRow * numCol * numChannels];
            // Each row writes only its own slice of meanData, so this pass needs no locking.
            Parallel.For(0, numRow, (r) =>
            {
                for (int j = 0; j < numCol; j++)
                {
                    int label = (int)matLabels.Data.GetValue(r, j) - 1;
                    for (int m = 0; m < numChannels; m++) { meanData[(r * numCol + j) * numChannels + m] = labelMeans[label, m]; }
                }
            });

            Mat outputImage = new Mat(inputImage.Size, DepthType.Cv8U, inputImage.NumberOfChannels);
            // meanData is interleaved as (row*cols + col)*bands + band, the layout the 8-bit image
            // expects.
            outputImage.SetTo<byte>(meanData);
            return outputImage;
        }

        public override string StepName()
        {
            return "Mean";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.average;
        }
    }
}
