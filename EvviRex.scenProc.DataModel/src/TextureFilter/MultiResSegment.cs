using System;
using System.Drawing;
using System.Threading.Tasks;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using EvviRex.scenProc.DataModel.Properties;
using EvviRex.Geometry;
using EvviRex.Utils;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace EvviRex.scenProc.DataModel.TextureFilter
{
    /// <summary>
    /// This multi resolution segmentation works in a tiled manner in stead of on the entire image. This prevent huge memory requirements when the
    /// images are huge. This is accomplished by dividing the image in several tiles of 4096 (by default) columns and rows or smaller. The multi 
    /// resolution segmentation algorith is then run on each of the tiles individually (using parallellization where available). The labels of
    /// each tile are offset by the number of segments found before, so a label value is unique within the resulting image.
    /// </summary>
    public class MultiResSegment : CacheStep
    {
        #region private properties

        /// <summary>
        /// Backon for Scale
        /// </summary>
        private double _scale;
        
        /// <summary>
        /// Backon for ColorBandWeights
        /// </summary>
        private float[] _colorBandWeights;
        
        /// <summary>
        /// Backon for CompactnessWeight
        /// </summary>
        private double _compactnessWeight;
        
        /// <summary>
        /// Backon for ColorWeight
        /// </summary>
        private double _colorWeight;
        
        /// <summary>
        /// Backon for NumberOfIterations
        /// </summary>
        private int _numberOfIterations;
        
        /// <summary>
        /// Backon for RandomSeed
        /// </summary>
        private int _randomSeed;
        
        /// <summary>
        /// Backon for MaximumTileSize
        /// </summary>
        private int _maximumTileSize;
        
        /// <summary>
        /// Backon for MutuallyBestMerge
        /// </summary>
        private bool _mutuallyBestMerge;

        #endregion

        #region public properties

        /// <summary>
        /// Gets the number of segments that have been created by the algorithm. This is not an input parameter, but an
        /// output parameter to give an idea of how the segmentation worked.
        /// </summary>
        [System.ComponentModel.Description("The number of segments that have been created by the algorithm. This is not an input parameter, but an output parameter to give an idea of how the segmentation worked.")]
        public int NumberOfSegments { get; internal set; }

        /// <summary>
        /// Gets the number of iterations that have been performed by the algorithm. This is not an input parameter, but an
        /// output parameter to give an idea of how the segmentation worked.
        /// </summary>
        [System.ComponentModel.Description("The number of iterations that have been performed by the algorithm. This is not an input parameter, but an output parameter to give an idea of how the segmentation worked.")]
        public int PerformedIterations { get; internal set; }

        /// <summary>
        /// Gets or sets the maximum tile size. This is the maximum allowed number of rows and columns in one tiles.
        /// </summary>
        [System.ComponentModel.Description("The maximum number of pixels per tile. If the image is wider or taller than this number of pixels it will be processed in different tiles in parallel to improve the performance.")]
        public int MaximumTileSize
        {
            get { return _maximumTileSize; }
            set
            {
                _maximumTileSize = value;
                // Each parameter setter clears the cached result, so a changed setting is never
                // answered with labels made under the old one.
                ClearPreviousResult();
            }
        }

        /// <summary>
        /// Gets or sets the scale. The scale determines how big the segments will be, only segments for which the calculated
        /// factor is less than the scale are merged.
        /// </summary>
        [System.ComponentModel.Description("The scale determines how big the segments will be, only segments for which the calculated factor is less than the scale are merged.")]
        public double Scale
        {
            get { return _scale; }
            set
            {
                _scale = value;
                ClearPreviousResult();
            }
        }

        /// <summary>
        /// Gets or sets the color band weights. The weights that are assigned to each of the 4 bands of the input image when calculating the color
        /// factor in the segmentation algorithm. The range is between 0.0 and 1.0.
        /// </summary>
        [System.ComponentModel.Description("The weight that is assigned to each of the 4 bands of the input image when calculating the color factor in the segmentation algorithm. The range is between 0.0 and 1.0.")]
        public float[] ColorBandWeights
        {
            get { return _colorBandWeights; }
            set
            {
                _colorBandWeights = value;
                ClearPreviousResult();
            }
        }

        /// <summary>
        /// Gets or sets the compactness weight. The weight that determines the balance between the compactness factor and the smoothness factor when
        /// calculating the shape factor. The range is between 0.0 and 1.0.
        /// </summary>
        [System.ComponentModel.Description("The weight that determines the balance between the compactness factor and the smoothness factor when calculating the shape factor. The range is between 0.0 and 1.0.")]
        public double CompactnessWeight
        {
            get { return _compactnessWeight; }
            set
            {
                _compactnessWeight = value;
                ClearPreviousResult();
            }
        }

        /// <summary>
        /// Gets or sets the color weight. The weight that determines the balance between the color factor and the shape factor in the segmentation
        /// algorithm. The range is between 0.0 and 1.0.
        /// </summary>
        [System.ComponentModel.Description("The weight that determines the balance between the color factor and the shape factor in the segmentation algorithm. The range is between 0.0 and 1.0.")]
        public double ColorWeight
        {
            get { return _colorWeight; }
            set
            {
                _colorWeight = value;
                ClearPreviousResult();
            }
        }

        /// <summary>
        /// Gets or sets the number of iterations. The number of iterations that are performed to cluster segments. The algorithm can also terminate
        /// earlier when no more segments can be merged.
        /// </summary>
        [System.ComponentModel.Description("The number of iterations that are performed to cluster segments. The algorithm can also terminate earlier when no more segments can be merged.")]
        public int NumberOfIterations
        {
            get { return _numberOfIterations; }
            set
            {
                _numberOfIterations = value;
                ClearPreviousResult();
            }
        }

        /// <summary>
        /// Gets or sets the random seed. The seed used for the random order in which the segments are considered for merging.
        /// </summary>
        [System.ComponentModel.Description("The seed used for the random order in which the segments are considered for merging.")]
        public int RandomSeed
        {
            get { return _randomSeed; }
            set
            {
                _randomSeed = value;
                ClearPreviousResult();
            }
        }

        /// <summary>
        /// Gets or sets whether to use mutual best merge. Only merge two segments when the merge is the best option for both segments. This improves the quality,
        /// but at the cost of extra calculation time.
        /// </summary>
        [System.ComponentModel.Description("Only merge two segments when the merge is the best option for both segments. This improves the quality, but at the cost of extra calculation time.")]
        public bool MutuallyBestMerge
        {
            get { return _mutuallyBestMerge; }
            set
            {
                _mutuallyBestMerge = value;
                ClearPreviousResult();
            }
        }

        #endregion

        #region constructors

        /// <summary>
        /// Default constructor. Initializes some class members.
        /// </summary>
        public MultiResSegment()
            : base(1, 1)
        {
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image", true);
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.Labels, "Resulting label image", true);
            Scale = 100;
            ColorBandWeights = new[] { 0.25f, 0.25f, 0.25f, 0.25f };
            CompactnessWeight = 0.5;
            ColorWeight = 0.5;
            NumberOfIterations = 100;
            // The default seed differs per instance, so the same labels only come back while the
            // seed is kept.
            RandomSeed = RandomHelper.Instance.Next(10000);
            MaximumTileSize = 4096;
            MutuallyBestMerge = true;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Get the resulting image for the given grid cell.
        /// </summary>
        /// <param name="outputConnectorIndex">The index of the selected output connector.</param>
        /// <param name="cell">The cell of the grid requested.</param>
        /// <param name="bbox">The boundingbox that can be used to crop the data that is needed.</param>
        /// <param name="overwriteInput">If not null, this image can be used as input in stead of the connected
        /// image. This is needed when the class must select randomly from a set of samples.</param>
        /// <param name="mask">A mask used for intelligent rendering (e.g. the threshold detection result).</param>
        /// <returns>The resulting image.</returns>
        public override Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            var inputMat = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);
            
            // When the input matches the last one and no setting changed since, the stored labels
            // are returned without segmenting again.
            if (MatchesPreviousResult(inputMat))
                return GetPreviousResult();

            // Ceiling division: a width of 10000 with a maximum of 4096 needs 3 tiles across.
            var widthTiles = (inputMat.Width + MaximumTileSize - 1) / MaximumTileSize;
            var heightTiles = (inputMat.Height + MaximumTileSize - 1) / MaximumTileSize;

            var tiles = widthTiles * heightTiles;

            var tileInputs = new Mat[tiles];
            var tileOutputs = new Mat[tiles];
            var rois = new Rectangle[tiles];

            var numSegments = 0;
            var iterations = 0;

            // Tiles share the size evenly instead of filling up to the maximum. A width of 10000
            // over 3 tiles gives 3334, so tiles start at 0, 3334 and 6668 with widths 3334, 3334
            // and 3332.
            var tileWidth = (inputMat.Width + widthTiles - 1)  / widthTiles;
            var tileHeight = (inputMat.Height + heightTiles - 1)  / heightTiles;

            for (var x = 0; x < widthTiles; x++)
            {
                for (var y = 0; y < heightTiles; y++)
                {
                    // Tiles are numbered column by column.
                    var index = x * heightTiles + y;
                    rois[index] = new Rectangle();
                    rois[index].X = x * tileWidth;
                    rois[index].Y = y * tileHeight;
                    rois[index].Width = Math.Min(tileWidth, inputMat.Width - x * tileWidth);
                    rois[index].Height = Math.Min(tileHeight, inputMat.Height - y * tileHeight);
                    // A view on inputMat, not a copy.
                    tileInputs[index] = new Mat(inputMat, rois[index]);
                }
            }

            // One-channel 32-bit label image. Each tile writes only into its own region, and the
            // regions do not overlap.
            var labels = new Mat(inputMat.Size, DepthType.Cv32S, 1);

            var lockToken = new object();

            Parallel.For(0, tiles, i =>
            {
                // No local references outside this function, to prevent memory leaks!

                var mrs = new Mrs();

                // Each tile gets its own Mrs because Mrs keeps all its working state in fields.
                // All tiles use the same seed.
                mrs.Scale = _scale;
                mrs.ColorWeight = _colorWeight;
                mrs.CompactnessWeight = _compactnessWeight;
                mrs.ColorBandWeights = _colorBandWeights;
                mrs.RandomSeed = _randomSeed;
                mrs.NumberOfIterations = _numberOfIterations;
                mrs.MutuallyBestMerge = _mutuallyBestMerge;
                
                // A view on labels, so copying into it fills this tile's part of the result.
                tileOutputs[i] = new Mat(labels, rois[i]);

                // Tile labels run from 1 to that tile's segment count. Segments never cross a tile
                // edge, so a region spanning two tiles gets two labels.
                var result = mrs.Segment(tileInputs[i]);

                // Reading and raising numSegments must happen as one step so that every tile gets
                // its own label range. If the first tile to finish has 120 segments, it keeps
                // labels 1 to 120 and the next starts at 121. Ranges follow completion order,
                // which can differ between runs.
                lock (lockToken)
                {
                    var adder = new Mat(result.Size, DepthType.Cv32S, 1);
                    adder.SetTo(new MCvScalar(numSegments));
                    var unique = new Mat(result.Size, DepthType.Cv32S, 1);
                    CvInvoke.Add(result, adder, unique);
                    unique.CopyTo(tileOutputs[i]);
                    unique.Dispose();
                    adder.Dispose();
                    result.Dispose();
                    numSegments += mrs.NumberOfSegments;
                    // Reports the largest iteration count of any tile.
                    iterations = Math.Max(iterations, mrs.PerformedIterations);
                }
            });

            PerformedIterations = iterations;
            NumberOfSegments = numSegments;

            // Stored for the MatchesPreviousResult check on the next call.
            StorePreviousResult(inputMat, labels);

            return labels;
        }

        /// <summary>
        /// Returns the name of the step for internal and external display purposes.
        /// </summary>
        /// <returns>The name of this step</returns>
        public override string StepName()
        {
            return "Multi Res Segment";
        }

        /// <summary>
        /// Gets the icon associated with this step.
        /// </summary>
        /// <returns>An icon to use in display-worthy applications.</returns>
        public override Bitmap Icon()
        {
            return CVDetectStepIcons.segmentation;
        }

        #endregion
    }
}
