using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    /// <summary>
    /// Multiresolution segmentation algorithm. Pixels are merged step by step into segments, based on the increase in
    /// color and shape heterogeneity that a merge of two neighboring segments would cause.
    /// </summary>
    public class Mrs
    {
        #region private fields

        /// <summary>
        /// Holds the data about all the segments that are used during segmentation.
        /// </summary>
        private MrsSegment[] _segments;

        /// <summary>
        /// Holds the information whether a certain segment has already been visited during segmentation.
        /// </summary>
        private bool[] _visited;

        /// <summary>
        /// Holds the information whether a certain segment(s) has already been completely processed. This is used
        /// as an optimalization to avoid redundant computations which do not contribute to the end result.
        /// </summary>
        private bool[] _finished;

        /// <summary>
        /// Another cache to avoid redundant computations during the segmentation process.
        /// </summary>
        private int[] _scratchMap;

        /// <summary>
        /// The random number generator used to determine the order in which the segments are visited during
        /// segmentation.
        /// </summary>
        private Random _random;

        /// <summary>
        /// The seed used to generate the _scratchMap.
        /// </summary>
        private int _scratchSeed;

        /// <summary>
        /// Used to cache the mean values during the segmentation. The first index is the direction (neighbor) plus the
        /// cache offset and the second index is the band of the image.
        /// </summary>
        private double[][] _meanCache;

        /// <summary>
        /// Used to cache the standard deviations during the segmentation. The first index is the direction (neighbor) plus the
        /// cache offset and the second index is the band of the image.
        /// </summary>
        private double[][] _sigmaCache;

        /// <summary>
        /// Used to cache the perimeters during the segmentation. The index is the direction (neighbor) plus the cache offset.
        /// </summary>
        private int[] _perimeterCache;

        /// <summary>
        /// Used to cache the bounding perimeters during the segmentation. The index is the direction (neighbor) plus the cache offset.
        /// </summary>
        private int[] _boundingPerimeterCache;

        /// <summary>
        /// Used to cache the factors during the segmentation. The index is the direction (neighbor) plus the cache offset.
        /// </summary>
        private double[] _factorCache;

        /// <summary>
        /// Used to cache the individual segments during the segmentation. The index is the direction (neighbor) plus the cache offset.
        /// </summary>
        private MrsSegment[] _segmentCache;

        /// <summary>
        /// Used to cache neighbors during the algorithm to avoid redundant computations. The first index is the index of the pixel,
        /// the second index contains the 4 neighbors in the direction (0, 1, 2, 3).
        /// </summary>
        private int[,] _neighbors;

        /// <summary>
        /// Used to cache index values during the segmentation. The index is the direction (neighbor) plus the cache offset.
        /// </summary>
        private int[] _indexCache;

        /// <summary>
        /// The total number of pixels that have to be segmented.
        /// </summary>
        private int _numPixels;

        /// <summary>
        /// The number of rows in the input image.
        /// </summary>
        private int _rows;

        /// <summary>
        /// The number of columns in the input image.
        /// </summary>
        private int _cols;
        
        /// <summary>
        /// Needed as a temporary variable during calculation of the common border length of two segments.
        /// </summary>
        private int _borderCount;

        #endregion

        /// <summary>
        /// Gets the number of segments that have been created by the algorithm. This is not an input parameter, but an
        /// output parameter to give an idea of how the segmentation worked.
        /// </summary>
        public int NumberOfSegments { get; internal set; }

        /// <summary>
        /// Gets the number of iterations that have been performed by the algorithm. This is not an input parameter, but an
        /// output parameter to give an idea of how the segmentation worked.
        /// </summary>
        public int PerformedIterations { get; internal set; }

        /// <summary>
        /// Gets or sets the scale. The scale determines how big the segments will be, only segments for which the calculated
        /// factor is less than the scale are merged.
        /// </summary>
        public double Scale { get; set; }

        /// <summary>
        /// Gets or sets the weights that are assigned to each of the 4 bands of the input image when calculating the color
        /// factor in the segmentation algorithm. The range is between 0.0 and 1.0.
        /// </summary>
        public float[] ColorBandWeights { get; set; }

        /// <summary>
        /// Gets or sets the weight that determines the balance between the compactness factor and the smoothness factor when
        /// calculating the shape factor. The range is between 0.0 and 1.0.
        /// </summary>
        public double CompactnessWeight { get; set; }

        /// <summary>
        /// Gets or sets the weight that determines the balance between the color factor and the shape factor in the segmentation
        /// algorithm. The range is between 0.0 and 1.0.
        /// </summary>
        public double ColorWeight { get; set; }

        /// <summary>
        /// Gets or sets the number of iterations that are performed to cluster segments. The algorithm can also terminate
        /// earlier when no more segments can be merged.
        /// </summary>
        public int NumberOfIterations { get; set; }

        /// <summary>
        /// Gets or sets the seed used for the random order in which the segments are considered for merging.
        /// </summary>
        public int RandomSeed { get; set; }

        /// <summary>
        /// When true, only merge two segments when the merge is the best option for both segments. This improves the quality,
        /// but at the cost of extra calculation time.
        /// </summary>
        public bool MutuallyBestMerge { get; set; }
        
        #region constructors
        
        /// <summary>
        /// Default constructor.
        /// </summary>
        public Mrs()
        {
            InitInternalCacheData();
        }

        /// <summary>
        /// Initialize caches.
        /// </summary>
        private void InitInternalCacheData()
        {
            // Eight slots per cache. Slots 0 to 3 hold the candidate merges in the four directions
            // of the pixel being processed. Slots 4 to 7 hold the check from the chosen neighbor
            // pixel when MutuallyBestMerge is on, so that check never overwrites the slot that is
            // merged right after it.
            _perimeterCache = new int[8];
            _boundingPerimeterCache = new int[8];
            _factorCache = new double[8];
            _segmentCache = new MrsSegment[8];
            _indexCache = new int[8];

            _meanCache = new double[8][];
            _sigmaCache = new double[8][];

            for (var i = 0; i < 8; i++)
            {
                // Four entries per slot, one per band, the most this segmentation handles.
                _meanCache[i] = new double[4];
                _sigmaCache[i] = new double[4];
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Perform the segmentation on the given input image.
        /// </summary>
        /// <param name="input">An image to segment, maximum of 4 bands.</param>
        /// <returns>An image with resulting segment labels.</returns>
        public Mat Segment(Mat input)
        {
            // All per-pixel state is rebuilt here, so one instance can segment several images in
            // turn, but not two at the same time.
            InitPixelsSegments(input);

            // A new generator per call makes the visiting order, and so the result, repeat for the
            // same seed and input.
            _random = new Random(RandomSeed);

            // With NumberOfIterations at 0 nothing is merged and every pixel becomes its own
            // segment.
            for (var i = 0; i < NumberOfIterations; i++)
            {
                var hasMerges = CheckPixelMerges();

                // Pixels are drawn at random with replacement, so one pass can miss some of them.
                // The loop only stops early once every pixel has been drawn at least once and the
                // last pass merged nothing.
                var done = AllPixelsVisited();

                PerformedIterations = i + 1;

                if (!hasMerges && done)
                    break;
            }

            return GenerateLabels(input.Size);
        }

        private bool AllPixelsVisited()
        {
            return !_visited.Contains(false);

        }

        private Mat GenerateLabels(Size size)
        {
            AssignSegmentIndices();

            var pixels = size.Width * size.Height;
            var labels = new int[pixels];

            for (var i = 0; i < pixels; i++)
            {
                // After merging, all pixels of one segment point at the same MrsSegment object, so
                // they all receive the same Id.
                labels[i] = _segments[i].Id;
            }

            var indexMap = new Mat(size, DepthType.Cv32S, 1);
            indexMap.SetTo(labels);

            return indexMap;
        }

        private void AssignSegmentIndices()
        {
            // Ids start at 1 and are consecutive. A segment is numbered the first time one of its
            // pixels is met in row-major order, because after that its Id is no longer -1.
            var segmentIndex = 1;
            foreach (var segment in _segments)
            {
                if (segment.Id == -1)
                {
                    segment.Id = segmentIndex;
                    segmentIndex++;
                }
            }
            NumberOfSegments = segmentIndex - 1;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Initialize the internal data structures to store all the segment data during segmentation.
        /// </summary>
        /// <param name="input">The image to segment.</param>
        private void InitPixelsSegments(Mat input)
        {
            _cols = input.Cols;
            _rows = input.Rows;
            _numPixels = _rows * _cols;
            _segments = new MrsSegment[_numPixels];
            _visited = new bool[_numPixels];
            _finished = new bool[_numPixels];
            _scratchMap = new int[_numPixels];

            var numBands = input.NumberOfChannels;
            // The conversion always yields four channels, so indices 0 to 3 below exist, while
            // numBands keeps the real band count that MrsSegment uses.
            var imageData = input.ToImage<Rgba, byte>().Data;

            for (var r = 0; r < _rows; r++)
            {
                for (var c = 0; c < _cols; c++)
                {
                    // The pixel index is r * _cols + c: with 10 columns, row 2 column 3 is index
                    // 23.
                    _segments[(r * _cols) + c] = new MrsSegment(r, c, numBands, imageData[r, c, 0], imageData[r, c, 1], imageData[r, c, 2], imageData[r, c, 3]);
                }
            }

            InitNeighbors();
        }

        private void InitNeighbors()
        {
            _neighbors = new int[_numPixels, 4];

            for (var r = 0; r < _rows; r++)
            {
                for (var c = 0; c < _cols; c++)
                {
                    var index = (r * _cols) + c;

                    for (var d = 0; d < 4; d++)
                    {
                        SetNeighbor(index, d, r, c);
                    }
                }
            }
        }

        private void SetNeighbor(int index, int d, int r, int c)
        {
            // Directions run clockwise: 0 up, 1 right, 2 down, 3 left, and -1 marks a neighbor
            // outside the image. Because of this order (d + 1) % 4 and (d + 3) % 4 are the two
            // sideways directions and (d + 2) % 4 is the way back.
            _neighbors[index, d] = -1;
            if (d == 0 && r > 0)
            {
                _neighbors[index, d] = index - _cols;
            }

            if (d == 1 && c < _cols - 1)
            {
                _neighbors[index, d] = index + 1;
            }

            if (d == 2 && r < _rows - 1)
            {
                _neighbors[index, d] = index + _cols;
            }

            if (d == 3 && c > 0)
            {
                _neighbors[index, d] = index - 1;
            }
        }

        /// <summary>
        /// Check all segments and merge them if applicable.
        /// </summary>
        /// <returns>True when at least one segment has been merged.</returns>
        private bool CheckPixelMerges()
        {
            var mergesExist = false;

            for (var i = 0; i < _numPixels; i++)
            {
                // One draw per pixel per iteration, with replacement.
                var segmentIndex = _random.Next(0, _numPixels);
                var segment = _segments[segmentIndex];
                _visited[segmentIndex] = true;

                if (_finished[segmentIndex])
                    continue;

                for (var j = 0; j < 4; j++)
                {
                    CalculatePixelFactor(segment, segmentIndex, j);
                }

                // Returns the slot with the lowest factor strictly below Scale, or -1 when no
                // neighbor qualifies.
                var bestIndex = SelectBestIndex();
                if (bestIndex != -1)
                {
                    if (MutuallyBestMerge && HasLowerFactorMerges(bestIndex))
                        continue;

                    var mergedSegment = _segmentCache[bestIndex];

                    // Reuses the mean, sigma and perimeter already computed for this pair in the
                    // chosen slot instead of computing them again.
                    segment.Merge(mergedSegment, ref _meanCache[bestIndex], ref _sigmaCache[bestIndex], ref _perimeterCache[bestIndex]);

                    // Raising the seed invalidates every earlier mark in _scratchMap without
                    // clearing the array. The start pixel is marked so the flood fill never steps
                    // back onto it.
                    _scratchSeed++;
                    _scratchMap[segmentIndex] = _scratchSeed;

                    // Repoints the pixels of the absorbed segment reachable from the start pixel
                    // to the surviving segment, so later lookups in _segments find the merged
                    // segment.
                    MergeSegments(segmentIndex, mergedSegment, segment, 0);
                    MergeSegments(segmentIndex, mergedSegment, segment, 1);
                    MergeSegments(segmentIndex, mergedSegment, segment, 2);
                    MergeSegments(segmentIndex, mergedSegment, segment, 3);

                    mergesExist = true;
                }
                else
                {
                    // No neighbor has a factor below Scale. Nothing here clears this flag, so the
                    // pixel is skipped for the rest of the run.
                    _finished[segmentIndex] = true;
                }
            }

            return mergesExist;
        }

        private bool HasLowerFactorMerges(int bestIndex)
        {
            // Checks the three directions seen from the chosen neighbor pixel other than the one
            // pointing back at this segment: best - 1, best and best + 1. Adding 4 keeps the
            // modulo non-negative, e.g. best 0 with i = -1 gives 3.
            for (var i = -1; i < 2; i++)
            {
                var currentIndex = (bestIndex + i + 4) % 4;
                var neighborIndex = _indexCache[bestIndex];
                var neighbor = _segmentCache[bestIndex];

                // Slots 4 to 7 are filled here in wrap-around order, so the lower slots CopyCache
                // would read may still hold results from an earlier check; the cache lookup is
                // therefore skipped.
                CalculatePixelFactor(neighbor, neighborIndex, currentIndex, 4, false);

                // Only a strictly lower factor blocks the merge; a tie lets it go ahead.
                if (_factorCache[4 + currentIndex] < _factorCache[bestIndex])
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Merge all segments in the the given direction.
        /// </summary>
        /// <param name="index">The index of the merged segment.</param>
        /// <param name="from">The segment to merge.</param>
        /// <param name="to">The segment to merge into.</param>
        /// <param name="direction">The direction in which to merge.</param>
        private void MergeSegments(int index, MrsSegment from, MrsSegment to, int direction)
        {
            // Flood fill over the pixels of from. It continues straight on and to both sides,
            // never back the way it came, and the scratch mark keeps any pixel from being visited
            // twice in one fill.
            var pending = new Stack<KeyValuePair<int, int>>();
            pending.Push(new KeyValuePair<int, int>(index, direction));
            while (pending.Count > 0)
            {
                var current = pending.Pop();
                var neighborIndex = _neighbors[current.Key, current.Value];
                if (neighborIndex != -1 && _scratchMap[neighborIndex] != _scratchSeed)
                {
                    _scratchMap[neighborIndex] = _scratchSeed;
                    if (from == _segments[neighborIndex])
                    {
                        _segments[neighborIndex] = to;
                        pending.Push(new KeyValuePair<int, int>(neighborIndex, (current.Value + 3) % 4));
                        pending.Push(new KeyValuePair<int, int>(neighborIndex, (current.Value + 1) % 4));
                        pending.Push(new KeyValuePair<int, int>(neighborIndex, current.Value));
                    }
                }
            }
        }

        /// <summary>
        /// Calculate the factor of the given direction.
        /// </summary>
        /// <param name="segment">The segment.</param>
        /// <param name="segmentsIndex">The index of that segment.</param>
        /// <param name="direction">The direction in which to calculate the factor.</param>
        /// <param name="cacheOffset">The cache offset.</param>
        /// <param name="checkCache">When true, results already cached for the same neighbor segment are reused.</param>
        private void CalculatePixelFactor(MrsSegment segment, int segmentsIndex, int direction, int cacheOffset = 0, bool checkCache = true)
        {
            // MaxValue marks a direction that cannot be merged (image border or same segment), so
            // SelectBestIndex never picks it.
            _factorCache[direction + cacheOffset] = double.MaxValue;
            _segmentCache[direction + cacheOffset] = null;
            var neighborIndex = _neighbors[segmentsIndex, direction];
            if (neighborIndex != -1)
            {
                var neighbor = _segments[neighborIndex];
                // Stored before the early returns, so the slot always names the segment this
                // direction touches.
                _segmentCache[direction + cacheOffset] = neighbor;
                _indexCache[direction + cacheOffset] = neighborIndex;

                if (neighbor == segment)
                    return;

                // Two directions can touch the same neighbor segment. With the same start pixel
                // and the same pair of segments the result would be identical, so the earlier slot
                // is reused.
                if (checkCache && CopyCache(neighbor, cacheOffset, direction))
                    return;

                CalculateFactor(segment, neighbor, direction + cacheOffset, segmentsIndex);
            }
        }

        /// <summary>
        /// Copy the results from a previous part in the cache, to avoid redundant calculations.
        /// </summary>
        /// <param name="neighbor">The neighbor under consideration.</param>
        /// <param name="cacheOffset">The offset of the cache. Only neighbor segments that were saved in the cached from this
        /// index up to (but not including) this + direction are checked.</param>
        /// <param name="direction">The direction of the neighbor as seen from the segment.</param>
        /// <returns>True when there are cache results available for the neighbor segment.</returns>
        private bool CopyCache(MrsSegment neighbor, int cacheOffset, int direction)
        {
            var copied = false;

            // Only lower slots of the same block are scanned, that is, directions already handled
            // for this pixel.
            for (var i = cacheOffset; i < cacheOffset + direction; i++)
            {
                if (_segmentCache[i] != neighbor)
                    continue;

                _meanCache[direction + cacheOffset][0] = _meanCache[i][0];
                _meanCache[direction + cacheOffset][1] = _meanCache[i][1];
                _meanCache[direction + cacheOffset][2] = _meanCache[i][2];
                _meanCache[direction + cacheOffset][3] = _meanCache[i][3];

                _sigmaCache[direction + cacheOffset][0] = _sigmaCache[i][0];
                _sigmaCache[direction + cacheOffset][1] = _sigmaCache[i][1];
                _sigmaCache[direction + cacheOffset][2] = _sigmaCache[i][2];
                _sigmaCache[direction + cacheOffset][3] = _sigmaCache[i][3];

                _perimeterCache[direction + cacheOffset] = _perimeterCache[i];
                _boundingPerimeterCache[direction + cacheOffset] = _boundingPerimeterCache[i];

                _factorCache[direction + cacheOffset] = _factorCache[i];

                copied = true;
            }

            return copied;
        }

        private int SelectBestIndex(int cacheOffset = 0)
        {
            var bestFactor = double.MaxValue;
            var index = -1;

            for (var i = 0; i < 4; i++)
            {
                // The comparisons are negated so that a NaN factor is never selected. On a tie the
                // lower direction is kept.
                if (!(_factorCache[i + cacheOffset] < Scale) || !(_factorCache[i + cacheOffset] < bestFactor))
                    continue;

                bestFactor = _factorCache[i + cacheOffset];
                index = i + cacheOffset;
            }

            return index;
        }

        /// <summary>
        /// Get the common border between the segments in the given direction.
        /// </summary>
        /// <param name="index">The index of the segment.</param>
        /// <param name="segmentA">One of the two segments that have a common border.</param>
        /// <param name="segmentB">The second of two segments that have a common border.</param>
        /// <param name="direction">The direction in which we are checking for the border.</param>
        private void GetCommonBorder(int index, MrsSegment segmentA, MrsSegment segmentB, int direction)
        {
            var neighborIndex = _neighbors[index, direction];
            // Walks through the pixels of segmentA from the marked start pixel and counts each
            // pixel of segmentB it steps onto. Because of the scratch mark, each segmentB pixel
            // adds at most one, even when it touches several segmentA pixels.
            if (neighborIndex != -1 && _scratchMap[neighborIndex] != _scratchSeed)
            {
                _scratchMap[neighborIndex] = _scratchSeed;
                var neighbor = _segments[neighborIndex];
                if (neighbor == segmentA)
                {
                    GetCommonBorder(neighborIndex, segmentA, segmentB, direction);
                    GetCommonBorder(neighborIndex, segmentA, segmentB, (direction + 1) % 4);
                    GetCommonBorder(neighborIndex, segmentA, segmentB, (direction + 3) % 4);
                }
                else if (neighbor == segmentB)
                {
                    _borderCount++;
                }
            }
        }

        /// <summary>
        /// Calculate the factor from merging segmentA with segmentB
        /// </summary>
        /// <param name="segmentA">One of the segments</param>
        /// <param name="segmentB">The other segment</param>
        /// <param name="cacheIndex">The index into the cache where the resulting factor will be stored.</param>
        /// <param name="segmentsIndex">The index in the segments array of the first segment (segmentA).</param>

        private void CalculateFactor(MrsSegment segmentA, MrsSegment segmentB, int cacheIndex, int segmentsIndex)
        {
            // A new seed value makes marks from earlier fills count as unvisited.
            _scratchSeed++;
            _scratchMap[segmentsIndex] = _scratchSeed;

            _borderCount = 0;
            GetCommonBorder(segmentsIndex, segmentA, segmentB, 0);
            GetCommonBorder(segmentsIndex, segmentA, segmentB, 1);
            GetCommonBorder(segmentsIndex, segmentA, segmentB, 2);
            GetCommonBorder(segmentsIndex, segmentA, segmentB, 3);

            // _borderCount is taken as the common border, and the merged perimeter is both
            // perimeters minus twice that. For example, two adjacent single pixels give 4 + 4 - 2
            // = 6.
            segmentA.CalculateMerge(segmentB, ref _meanCache[cacheIndex], ref _sigmaCache[cacheIndex], ref _perimeterCache[cacheIndex], ref _boundingPerimeterCache[cacheIndex], _borderCount);

            var colorFactor = CalculateColorFactor(segmentA, segmentB, _sigmaCache[cacheIndex]);
            var shapeFactor = CalculateShapeFactor(segmentA, segmentB, _perimeterCache[cacheIndex], _boundingPerimeterCache[cacheIndex]);

            // Weighted blend. With ColorWeight 0.5, a color factor of 2.5 and a shape factor of
            // 0.49 give about 1.5, which merges at any Scale above that.
            _factorCache[cacheIndex] = ColorWeight * colorFactor + (1 - ColorWeight) * shapeFactor;
        }

        private double CalculateColorFactor(MrsSegment segment1, MrsSegment segment2, double[] sigma)
        {
            var n = segment1.NumberOfPixels + segment2.NumberOfPixels;
            var mergeFactor = 0.0;
            for (var i = 0; i < segment1.NumberOfBands; i++)
            {
                // Growth in pixel-weighted standard deviation per band. Single pixels with values
                // 10 and 20 merge to sigma 5, so 2 * 5 - 0 - 0 = 10, and a weight of 0.25 gives
                // 2.5. ColorBandWeights needs at least NumberOfBands entries.
                mergeFactor += ColorBandWeights[i] * ((n * sigma[i]) - (segment1.NumberOfPixels * segment1.Sigma[i]) - (segment2.NumberOfPixels * segment2.Sigma[i]));
            }
            return mergeFactor;
        }

        private double CalculateShapeFactor(MrsSegment segment1, MrsSegment segment2, int perimeter, int boundingPerimeter)
        {
            var numPixels = segment1.NumberOfPixels + segment2.NumberOfPixels;

            // For two adjacent single pixels this is sqrt(2) * 6 - 4 - 4, about 0.49.
            var compactnessFactor = Math.Sqrt(numPixels) * perimeter - Math.Sqrt(segment1.NumberOfPixels) * segment1.Perimeter - Math.Sqrt(segment2.NumberOfPixels) * segment2.Perimeter;
            // All operands are integers (the products in long, so they do not wrap), so each term
            // is truncated: the same two pixels give 2 * 6 / 6 - 1 * 4 / 4 - 1 * 4 / 4 = 0.
            // Bounding perimeters are at least 4, so no term divides by zero.
            var smoothnessFactor = ((long)numPixels * perimeter / boundingPerimeter) - ((long)segment1.NumberOfPixels * segment1.Perimeter / segment1.BoundingPerimeter) - ((long)segment2.NumberOfPixels * segment2.Perimeter / segment2.BoundingPerimeter);

            return CompactnessWeight * compactnessFactor + (1 - CompactnessWeight) * smoothnessFactor;
        }

        #endregion
    }
}
