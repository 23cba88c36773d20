using System;
using System.Drawing;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    /// <summary>
    /// Class holds the data about a single segment of pixels that all belong to the same class/object (field,
    /// house, tractor, tree, haystack, ...).
    /// </summary>
    public class MrsSegment
    {
        #region private fields

        /// <summary>
        /// The bounding box of this segment.
        /// </summary>
        private Rectangle _boundingRectangle;

        /// <summary>
        /// The means of each pixel band in this segment.
        /// </summary>
        private readonly double[] _mean;

        #endregion

        #region public properties

        /// <summary>
        /// Gets the id of the segment. This *is* an output (result) parameter of the segementation algorithm.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets the perimeter of the bounding box of this segment.
        /// </summary>
        public int BoundingPerimeter => CalculateBoundingPerimeter(_boundingRectangle);

        /// <summary>
        /// Gets the standard deviation values in each band of the segment.
        /// </summary>
        public double[] Sigma { get; }

        /// <summary>
        /// Gets the perimeter length of the segment.
        /// </summary>
        public int Perimeter { get; internal set; }

        /// <summary>
        /// Gets the nummber of pixels in this segment.
        /// </summary>
        public int NumberOfPixels { get; internal set; }

        /// <summary>
        /// Gets the number of image bands.
        /// </summary>

        public int NumberOfBands { get; }

        #endregion

        #region constructors

        /// <summary>
        /// The only constructor for this class.
        /// </summary>
        /// <param name="row">The original row position of this segment.</param>
        /// <param name="col">The original column position of this segment.</param>
        /// <param name="numBands">The number of image bands.</param>
        /// <param name="r">The red color value of this segment</param>
        /// <param name="g">The green color value of this segment</param>
        /// <param name="b">The blue color value of this segment</param>
        /// <param name="a">The alpha channel color value of this segment</param>
        public MrsSegment(int row, int col, int numBands, byte r, byte g, byte b, byte a)
        {
            // Id -1 means not yet numbered; AssignSegmentIndices only numbers segments still at
            // -1.
            Id = -1;
            // A single pixel has four unit edges, a 1 by 1 bounding box and zero sigma.
            Perimeter = 4;
            NumberOfPixels = 1;

            NumberOfBands = numBands;

            Sigma = new double[NumberOfBands];

            // Rectangle takes x first, so the column goes in X and the row in Y.
            _boundingRectangle = new Rectangle(col, row, 1, 1);

            _mean = new double[NumberOfBands];

            _mean[0] = r;
            _mean[1] = g;
            _mean[2] = b;
            // The alpha byte is only kept as a band when the input has more than three bands.
            if (numBands > 3)
                _mean[3] = a;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Merge two segments into a single segment.
        /// </summary>
        /// <param name="otherSegment">The segment that has to be merged to this segment.</param>
        /// <param name="mean">The mean vector resulting from the merge.</param>
        /// <param name="sigma">The sigma (standard deviation) vector resulting from the merge.</param>
        /// <param name="perimeter">The perimeter resulting from the merge.</param>   
        public void Merge(MrsSegment otherSegment, ref double[] mean, ref double[] sigma, ref int perimeter)
        {
            // mean and sigma must come from CalculateMerge for this same pair, computed before
            // NumberOfPixels grows below.
            _boundingRectangle = Rectangle.Union(_boundingRectangle, otherSegment._boundingRectangle);

            _mean[0] = mean[0];
            _mean[1] = mean[1];
            _mean[2] = mean[2];
            if (NumberOfBands > 3)
                _mean[3] = mean[3];

            Sigma[0] = sigma[0];
            Sigma[1] = sigma[1];
            Sigma[2] = sigma[2];
            if (NumberOfBands > 3)
                Sigma[3] = sigma[3];

            Perimeter = perimeter;

            NumberOfPixels += otherSegment.NumberOfPixels;
        }

        /// <summary>
        /// Calculate the mean, standard deviation, perimeter and bounding perimeter in the case of a supposed merge between
        /// this segment and another segment.
        /// </summary>
        /// <param name="otherSegment">The other segment.</param>
        /// <param name="mean">A vector holding the resulting mean values for each band.</param>
        /// <param name="sigma">A vector holding the resulting sigma (standard deviation) values for each band.</param>
        /// <param name="perimeter">The resulting perimeter.</param>
        /// <param name="boundingPerimeter">The resulting bounding perimeter.</param>
        /// <param name="commonBorder">The length of the coomon border of the two segments.</param>
        public void CalculateMerge(MrsSegment otherSegment, ref double[] mean, ref double[] sigma, ref int perimeter, ref int boundingPerimeter, int commonBorder)
        {
            CalculateMeanSigma(otherSegment, ref mean, ref sigma);
            // Each unit of common border is an edge that both segments counted and that becomes
            // interior after the merge.
            perimeter = Perimeter + otherSegment.Perimeter - (2 * commonBorder);
            boundingPerimeter = CalculateBoundingPerimeter(Rectangle.Union(_boundingRectangle, otherSegment._boundingRectangle));
        }

        #endregion

        #region private methods

        /// <summary>
        /// Calculate the resulting mean and sigma values for all bands when merging this segment with another segment.
        /// </summary>
        /// <param name="otherSegment">The other segment that has to be involved in the calculation.</param>
        /// <param name="mean">A vector to store the resulting mean values.</param>
        /// <param name="sigma">A vector to store the resulting sigma (standard deviation) values.</param>
        private void CalculateMeanSigma(MrsSegment otherSegment, ref double[] mean, ref double[] sigma)
        {
            var n1 = NumberOfPixels;
            var n2 = otherSegment.NumberOfPixels;
            var n = n1 + n2;

            for (var i = 0; i < NumberOfBands; i++)
            {
                var mean1 = _mean[i];
                var mean2 = otherSegment._mean[i];
                var deltaMean = mean1 - mean2;
                var sigma1 = Sigma[i];
                var sigma2 = otherSegment.Sigma[i];

                mean[i] = (n1 * mean1 + n2 * mean2) / n;
                // Pooled standard deviation of the union. Single pixels with values 10 and 20 give
                // mean 15 and sigma sqrt(0 + 1 * 1 * 100 / 4) = 5.
                sigma[i] = Math.Sqrt((n1 * sigma1 * sigma1 + n2 * sigma2 * sigma2) / n + ((double)n1 * n2 * deltaMean * deltaMean) / ((double)n * n));
            }
        }

        private static int CalculateBoundingPerimeter(Rectangle boundingRectangle)
        {
            // A 1 by 2 box gives 2 * (2 + 1) = 6. The smallest value is 4, for a single pixel.
            return 2 * (boundingRectangle.Width + boundingRectangle.Height);
        }

        #endregion
    }
}
