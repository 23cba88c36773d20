using System;
using System.Collections.Generic;
using System.ComponentModel;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using EvviRex.Geometry;
using Emgu.CV.ML;
using Emgu.CV.ML.MlEnum;

namespace EvviRex.scenProc.DataModel.TextureFilter {

    /// <summary>
    /// Abstract base class for Machine Learning classification steps.
    /// Manages a collection of training samples for a model and handles
    /// validation and training execution.
    /// </summary>
    public abstract class MlStep : Step
    {
        /// <summary>
        /// Instantiates the ML step with specific input/output configurations.
        /// </summary>
        /// <param name="numInput">Number of input connectors.</param>
        /// <param name="numOutput">Number of output connectors.</param>
        /// <param name="trainDataClassType">Data type definition for training samples.</param>
        protected MlStep(int numInput, int numOutput, TrainDataClassType trainDataClassType) : base(numInput, numOutput)
        {
            Samples = new Dictionary<string, List<SamplePoint>>();
            TrainingData = string.Empty;
            RequiresReTraining = true;
            _trainingClassType = trainDataClassType;
        }

        private readonly TrainDataClassType _trainingClassType;
        private int _maxIterations;
        private double _epsilon;

        /// <summary>
        /// When implemented, returns the specific ML model to be trained.
        /// </summary>
        /// <param name="numDimensions">The number of features (channels) per pixel.</param>
        /// <returns>A configured <see cref="IStatModel"/> instance.</returns>
        protected abstract IStatModel ConstructModel(int numDimensions);

        /// <summary>
        /// Gets or sets the collection of training samples. Key is image filename, Value is list of points.
        /// </summary>
        [Browsable(false)]
        public Dictionary<string, List<SamplePoint>> Samples { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of iterations for the training termination criteria.
        /// </summary>
        [Description("The maximum number of iterations used for the termination criteria of the iterative ML training procedure which solves a partial case of constrained quadratic optimization problem.")]
        public int MaxIterations
        {
            get => _maxIterations;
            set
            {
                _maxIterations = value;
                RequiresReTraining = true;
            }
        }

        /// <summary>
        /// Gets or sets the epsilon tolerance for the training termination criteria.
        /// </summary>
        [Description("The tolerance used for the termination criteria of the iterative ML training procedure which solves a partial case of constrained quadratic optimization problem.")]
        public double Epsilon
        {
            get => _epsilon;
            set
            {
                _epsilon = value;
                RequiresReTraining = true;
            }
        }

        /// <summary>
        /// Gets or sets the serialized XML string containing the trained model parameters.
        /// </summary>
        [Browsable(false)]
        public string TrainingData { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the step requires retraining before execution.
        /// </summary>
        [Browsable(false)]
        public bool RequiresReTraining { get; set; }

        /// <summary>
        /// Determines the current training status based on model validity and parameter changes.
        /// </summary>
        /// <returns>The status of the training (Trained, Untrained, or OutdatedTraining).</returns>
        public MlStepTrainingStatus GetTrainingStatus()
        {
            // Empty TrainingData is checked first, so a never-trained step reports Untrained even
            // though RequiresReTraining is also true.
            if (string.IsNullOrEmpty(TrainingData))
            {
                return MlStepTrainingStatus.Untrained;
            }

            if (RequiresReTraining)
            {
                return MlStepTrainingStatus.OutdatedTraining;
            }

            return MlStepTrainingStatus.Trained;
        }

        /// <summary>
        /// Generates training data from rasterized label and class images.
        /// </summary>
        /// <param name="cell">The current process grid cell.</param>
        /// <param name="numDimensions">Output parameter for the number of image channels.</param>
        /// <returns>The constructed <see cref="TrainData"/> object.</returns>
        private TrainData GenerateTrainingDataRaster(GridCell cell, out int numDimensions)
        {
            Matrix<float> trainingSampleData = null;
            Matrix<float> trainingClasses = null;
            Matrix<int> testClasses = null;
            numDimensions = 0;
            foreach (String img in Chain.GetTestImages())
            {
                var source = ImageHelper.ReadImage(img, out BoundingBox bbox).Mat;
                var input = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, source, null);
                numDimensions = input.NumberOfChannels;
                var labels = InputConnectors[1].ConnectedOutputConnector.GetImage(cell, bbox, source, null);
                var classes = InputConnectors[2].ConnectedOutputConnector.GetImage(cell, bbox, source, null);
                labels.MinMax(out _, out var labelsMax, out _, out _);
                // The label image is copied into an int matrix so Data[row, col] can be read as
                // int whatever the source depth.
                var labelsWithGuaranteedSize = new Matrix<int>(labels.Size);
                labels.CopyTo(labelsWithGuaranteedSize);
                // The largest label value sets the row count for this image. This assumes labels
                // run from 1 up to that maximum.
                int samples = Convert.ToInt32(labelsMax[0]);
                Matrix<float> trainingSampleDataSingle = new Matrix<float>(samples, numDimensions);
                Matrix<float> trainingClassesSingle = new Matrix<float>(samples, 1);
                Matrix<int> testClassesSingle = new Matrix<int>(samples, 1);
                bool[] labelDone = new bool[samples];
                int sampleNum = 0;
                var imageData = input.GetData(true);
                var classesData = classes.GetData(true);
                for (int row = 0; row < input.Rows; row++)
                {
                    for (int col = 0; col < input.Cols; col++)
                    {
                        // Label values are used as 1-based indices: label L fills slot L-1. Only
                        // the first pixel of each label in row-major order becomes a sample. With
                        // a maximum label of 4, the image adds 4 rows.
                        int label = labelsWithGuaranteedSize.Data[row, col] - 1;
                        if (!labelDone[label])
                        {
                            var pixeldata = OpenCvHelper.GetPixelArray(imageData, row, col);
                            var classdata = OpenCvHelper.GetPixelArray(classesData, row, col);
                            for (int i = 0; i < numDimensions; i++)
                            {
                                trainingSampleDataSingle.GetRow(sampleNum).GetCol(i).SetValue(pixeldata[i]);
                            }
                            // Only the first channel of the class image is used as the class.
                            trainingClassesSingle.GetRow(sampleNum).GetCol(0).SetValue(classdata[0]);
                            testClassesSingle.GetRow(sampleNum).GetCol(0).SetValue(classdata[0]);
                            labelDone[label] = true;
                            sampleNum++;
                        }
                    }
                }

                if (trainingSampleData == null)
                {
                    // very first time
                    trainingSampleData = new Matrix<float>(0, numDimensions);
                    trainingClasses = new Matrix<float>(0, 1);
                    testClasses = new Matrix<int>(0, 1);
                }

                // combine with the existing matrices
                trainingSampleData = trainingSampleData.ConcateVertical(trainingSampleDataSingle);
                trainingClasses = trainingClasses.ConcateVertical(trainingClassesSingle);
                testClasses = testClasses.ConcateVertical(testClassesSingle);
            }
            Matrix<byte> varTypes = GenerateVarTypeArray(numDimensions);
            // Both float and int response matrices are filled. The constructor's class type
            // decides which one is passed to TrainData.
            if (_trainingClassType == TrainDataClassType.Float)
            {
                return new TrainData(trainingSampleData, DataLayoutType.RowSample, trainingClasses, null, null, null, varTypes);
            }
            return new TrainData(trainingSampleData, DataLayoutType.RowSample, testClasses, null, null, null, varTypes);
        }

        /// <summary>
        /// Generates training data directly from user-defined sample points.
        /// </summary>
        /// <param name="cell">The current process grid cell.</param>
        /// <param name="numDimensions">Output parameter for the number of image channels.</param>
        /// <returns>The constructed <see cref="TrainData"/> object.</returns>
        private TrainData GenerateTrainingDataSamples(GridCell cell, out int numDimensions)
        {
            int samples = CountSamples();
            Matrix<float> trainingSampleData = null;
            Matrix<float> trainingClasses = null;
            Matrix<int> testClasses = null;
            int sampleNum = 0; // numbered each sample point
            numDimensions = 0;
            foreach (string image in Samples.Keys)
            {
                var source = ImageHelper.ReadImage($"{EvviRex.Utils.TempFolder.TempFolderPath("textureFilterEditor")}\\TestImages\\{image}", out BoundingBox bbox).Mat;
                var input = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, source, null);
                numDimensions = input.NumberOfChannels;
                Array imageData = input.GetData(true);
                if (trainingSampleData == null)
                {
                    // very first time
                    trainingSampleData = new Matrix<float>(samples, numDimensions);
                    trainingClasses = new Matrix<float>(samples, 1);
                    testClasses = new Matrix<int>(samples, 1);
                }

                foreach (SamplePoint point in Samples[image])
                {
                    // A sample point's X is the column and Y is the row.
                    var pixeldata = OpenCvHelper.GetPixelArray(imageData, point.Y, point.X);
                    for (int i = 0; i < numDimensions; i++)
                    {
                        trainingSampleData.GetRow(sampleNum).GetCol(i).SetValue(pixeldata[i]);
                    }
                    trainingClasses.GetRow(sampleNum).GetCol(0).SetValue(point.Class);
                    testClasses.GetRow(sampleNum).GetCol(0).SetValue(point.Class);
                    sampleNum++;
                }
            }

            Matrix<byte> varTypes = GenerateVarTypeArray(numDimensions);
            if (_trainingClassType == TrainDataClassType.Float)
            {
                return new TrainData(trainingSampleData, DataLayoutType.RowSample, trainingClasses, null, null, null, varTypes);
            }
            return new TrainData(trainingSampleData, DataLayoutType.RowSample, testClasses, null, null, null, varTypes);
        }

        /// <summary>
        /// Generates the byte array defining variable types for OpenCV ML algorithms.
        /// </summary>
        /// <param name="numDimensions">Number of input dimensions (features).</param>
        /// <returns>The byte matrix representing variable types.</returns>
        private static Matrix<byte> GenerateVarTypeArray(int numDimensions)
        {
            // There is one entry per feature plus one for the response. Features are 0 (ordered)
            // and the response is 1 (categorical). For 3 bands this gives [0, 0, 0, 1].
            Matrix<byte> varTypes = new Matrix<byte>(numDimensions + 1, 1);
            for (int i = 0; i < varTypes.Rows; i++)
            {
                varTypes.GetRow(i).GetCol(0).SetValue(i == varTypes.Rows - 1 ? (byte)1 : (byte)0);
            }
            return varTypes;
        }

        /// <summary>
        /// Trains the processing model using the available training data (samples or rasters).
        /// </summary>
        /// <param name="cell">The current process grid cell.</param>
        public void Train(GridCell cell)
        {
            // check if required input images are set
            bool havePixelWiseInput = InputConnectors[1].ConnectedOutputConnector != null && InputConnectors[2].ConnectedOutputConnector != null;
            TrainData tData = null;
            int numDimensions = 0;
            // Raster training takes precedence over hand-picked samples when both training inputs
            // are connected.
            if (havePixelWiseInput)
            {
                // by pixel training data
                tData = GenerateTrainingDataRaster(cell, out numDimensions);
            }
            else if (HasSamplesAllClasses())
            {
                tData = GenerateTrainingDataSamples(cell, out numDimensions);
            }
            // Without raster inputs or samples of both classes, nothing is trained and status is
            // left as it was.
            if (tData != null)
            {
                var model = ConstructModel(numDimensions);
                bool trained = model.Train(tData);
                // Only a successful Train replaces TrainingData and clears the flag. A failed run
                // keeps the previous model and leaves it marked outdated.
                if (trained)
                {
                    TrainingData = model.SaveToString(".xml");
                    RequiresReTraining = false;
                }
            }
        }

        /// <summary>
        /// Processes an image region using the trained model to produce a classification output.
        /// </summary>
        /// <param name="outputConnectorIndex">The index of the output connector requesting the image.</param>
        /// <param name="cell">The current process grid cell.</param>
        /// <param name="bbox">The geographic extent to read.</param>
        /// <param name="overwriteInput">Optional pre-loaded image mat to use instead of reading from disk.</param>
        /// <param name="mask">Optional mask to restrict processing area.</param>
        /// <returns>The classified image <see cref="Mat"/>.</returns>
        public override Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
        {
            var input = InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);
            // The result starts zero-filled, so a step with no TrainingData returns an all-zero
            // image of the input size.
            Mat result = new Mat(input.Size, DepthType.Cv8U, 1);
            result.SetTo(new MCvScalar(0));
            int numDimensions = input.NumberOfChannels;
            if (!string.IsNullOrEmpty(TrainingData))
            {
                // The model is rebuilt from the current properties on every call, then the saved
                // weights are loaded. Layer sizes follow this input's channel count.
                var model = ConstructModel(numDimensions);
                model.LoadFromString(TrainingData);
                int samples = input.Rows * input.Cols;
                Matrix<float> resulting = new Matrix<float>(samples, 1);
                Matrix<float> sampleData = FillSampleData(input, samples, numDimensions);
                model.Predict(sampleData, resulting);
                // Predictions are multiplied by 255 and saturated to bytes: 1.0 becomes 255 and
                // 0.4 becomes 102.
                result = resulting.Reshape(1, input.Rows).Convert<byte>(255, 0).Mat;
                // The mask is multiplied per pixel, so 0 clears a pixel. A mask value above 1
                // saturates at 255. The mask must match the result's size and type.
                if(mask != null) CvInvoke.Multiply(result, mask, result);
            }

            return result;
        }

        /// <summary>
        /// Converts a raster image into a Float Matrix formatting for model prediction.
        /// </summary>
        /// <param name="input">The source image raster.</param>
        /// <param name="numPixel">Total number of pixels (rows * cols).</param>
        /// <param name="numDimensions">Number of channels in the image.</param>
        /// <returns>The formatted <see cref="Matrix{Single}"/>.</returns>
        private static Matrix<float> FillSampleData(Mat input, int numPixel, int numDimensions)
        {
            Array data = input.GetData(true);
            Matrix<float> sampleData = new Matrix<float>(numPixel, numDimensions);
            int rowsInput = input.Rows;
            int colsInput = input.Cols;
            for (int row = 0; row < rowsInput; row++)
            {
                for (int col = 0; col < colsInput; col++)
                {
                    var pixeldata = OpenCvHelper.GetPixelArray(data, row, col);
                    for (int j = 0; j < numDimensions; j++)
                    {
                        // Row-major order (row * cols + col) matches the Reshape to input.Rows.
                        // With 4 columns, pixel (2, 3) is sample row 11.
                        sampleData.Data[row * colsInput + col, j] = Convert.ToSingle(pixeldata[j]);
                    }
                }
            }

            return sampleData;
        }

        /// <summary>
        /// Handles step changes to invalidate training status if connections are modified.
        /// </summary>
        /// <param name="step">The step that changed.</param>
        /// <param name="changeType">The type of change.</param>
        public override void OnStepChanged(Step step, StepChangeType changeType)
        {
            // A change to any directly connected input step, or to this step, marks the model
            // outdated.
            if (IsInputConnectedTo(step) || step == this)
            {
                // input of this step has changed, retraining is required
                RequiresReTraining = true;
            }
        }

        /// <summary>
        /// Adds a training sample to the collection.
        /// </summary>
        /// <param name="image">Filename of the image.</param>
        /// <param name="point">Spatial coordinate of the sample.</param>
        /// <param name="sampleClass">Class ID of the sample.</param>
        public void AddSamplePoint(string image, System.Drawing.Point point, int sampleClass)
        {
            if (!Samples.ContainsKey(image))
            {
                // The first point for an image creates its list.
                Samples.Add(image, new List<SamplePoint>());
            }
            Samples[image].Add(new SamplePoint(point.X, point.Y, sampleClass));
            RequiresReTraining = true;
        }

        /// <summary>
        /// Clears all training samples.
        /// </summary>
        public void RemoveAllSamplePoints()
        {
            Samples.Clear();
            RequiresReTraining = true;
        }

        /// <summary>
        /// Clears all training samples for a specific image.
        /// </summary>
        /// <param name="image">The image filename.</param>
        public void RemoveAllSamplePointsImage(string image)
        {
            Samples.Remove(image);
            RequiresReTraining = true;
        }

        /// <summary>
        /// Removes a specific sample point.
        /// </summary>
        /// <param name="image">The image filename.</param>
        /// <param name="point">The sample point to remove.</param>
        public void RemoveSamplePoint(string image, SamplePoint point)
        {
            // The dictionary indexer throws KeyNotFoundException when the image has no entry.
            Samples[image].Remove(point);
            RequiresReTraining = true;
        }

        /// <summary>
        /// Calculates the total number of sample points across all images.
        /// </summary>
        /// <returns>The total count of samples.</returns>
        private int CountSamples()
        {
            int count = 0;
            foreach (List<SamplePoint> list in Samples.Values)
            {
                count += list.Count;
            }

            return count;
        }

        /// <summary>
        /// Only classes 0 and 1 are checked. Both must appear at least once, which also means at
        /// least two points exist.
        /// </summary>
        internal bool HasSamplesAllClasses()
        {
            bool sample1 = false;
            bool sample2 = false;
            foreach(List<SamplePoint> pointsImage in Samples.Values)
            {
                foreach (var point in pointsImage)
                {
                    if(point.Class == 0) sample1 = true;
                    if(point.Class == 1) sample2 = true;
                }
            }
            return sample1 && sample2;
        }

        /// <summary>
        /// Copies all samples from this step to another step, duplicating the data.
        /// </summary>
        /// <param name="toStep">The destination ML step.</param>
        public void CopySamplesTo(MlStep toStep)
        {
            foreach (KeyValuePair<string, List<SamplePoint>> entry in Samples)
            {
                List<SamplePoint> samplePoints = new List<SamplePoint>();
                foreach (SamplePoint samplePoint in entry.Value)
                {
                    // New SamplePoint objects and lists are created, so later edits to either step
                    // do not affect the other.
                    samplePoints.Add(new SamplePoint(samplePoint.X, samplePoint.Y, samplePoint.Class));
                }

                // Add throws ArgumentException if the target already has samples for the same
                // image. The target's RequiresReTraining is not changed here.
                toStep.Samples.Add(entry.Key, samplePoints);
            }
        }
    }
}
