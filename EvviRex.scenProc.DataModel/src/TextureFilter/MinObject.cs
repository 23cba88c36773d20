/*
 * Finds the darkest value of every band in each labelled region and paints the whole region with
 * it. One pass gathers the minima per label and band. A second pass writes them into an
 * interleaved byte buffer that becomes the 8-bit output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Emgu.CV;
using System.Drawing;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using EvviRex.Geometry;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    public class MinObject : Step
    {
        public MinObject()
            : base(2, 1)
        {
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image", true);
            InputConnectors[1] = new InputConnector(this, ConnectorType.Labels, "Input label image", true);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.AnyNumberBand, "Resulting image min value per label", true);
        }

        public override Mat GetImage(int outputConnectorIndex, GridCell cell, EvviRex.Geometry.BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            Mat inputImage = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);
            Mat inputLabels = InputConnectors[1].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);


            double[] min; double[] max; Point[] x; Point[] y;
            inputLabels.MinMax(out min, out max, out x, out y);

            // The highest label gives the table size; labels are taken as 1..maxN and used minus
            // one as the row index.
            int maxN = Convert.ToInt32(max[0]);
            int numChannels = inputImage.NumberOfChannels;
            int numRow = inputImage.Rows;
            int numCol = inputImage.Cols;
            
            byte[,] labelMinima = new byte[maxN, numChannels];
            // Minima start at 255, the top of the byte range, so the first pixel of a label always
            // lowers its entry to that pixel's own value; left at the default 0, every minimum
            // would stay 0.
            for (int I = 0; I < maxN; I++) { for (int C = 0; C < numChannels; C++) { labelMinima[I, C] = 255; } }
            Matrix<int> matLabels = new Matrix<int>(inputLabels.Size);
            inputLabels.CopyTo(matLabels);
            Array inputArray = inputImage.GetData(true);

            for (int i = 0; i < numRow; i++)
            {
                for (int j = 0; j < numCol; j++)
                {
                    byte[] pixelData = OpenCvHelper.GetPixelArray(inputArray, i, j);
                    int label = (int)matLabels.Data.GetValue(i, j) - 1;
                    // For one band, pixels of 80, 40 and 120 in the same label leave its entry at
                    // 40.
                    for (int m = 0; m < pixelData.Length; m++) { labelMinima[label, m] = Math.Min(labelMinima[label, m], pixelData[m]); }
                }
            }

            byte[] minData = new byte[numRow * numCol * numChannels];
            
            for (int i = 0; i < numRow; i++)
            {
                for (int j = 0; j < numCol; j++)
                {
                    int label = (int)matLabels.Data.GetValue(i, j) - 1;
                    // Pixel (i,j) band m goes to (i*numCol+j)*numChannels+m; with 4 columns and 3
                    // bands, pixel (2,1) band 0 is at (2*4+1)*3 = 27.
                    for (int m = 0; m < numChannels; m++) { minData[(i * numCol + j) * numChannels + m] = labelMinima[label, m]; }
                }
            }

            Mat outputImage = new Mat(inputImage.Size, DepthType.Cv8U, inputImage.NumberOfChannels);
            // The buffer fills the new image exactly, since it holds rows×columns×bands bytes.
            outputImage.SetTo<byte>(minData);

            return outputImage;
        }

        public override string StepName()
        {
            return "Min value (object)";
        }

        public override Bitmap Icon()
        {
            return Properties.CVDetectStepIcons.min;
        }
    }
}
