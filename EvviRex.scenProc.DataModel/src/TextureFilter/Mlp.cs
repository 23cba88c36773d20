/*
 * Classifies every pixel of an input image with an OpenCV multi-layer perceptron through Emgu.CV.
 * The MlStep base takes the three inputs, one output and float class data, and this class supplies
 * the model through ConstructModel. ConstructModel builds an ANN_MLP from the layer sizes and the
 * settings of the chosen train method. Every property setter here stores its value and sets
 * RequiresReTraining, so changing any network setting marks the current model as stale.
 * ConstructModel reads the property values when it is called, so later changes only reach a model
 * built after them.
 */
using System.ComponentModel;
using EvviRex.scenProc.DataModel.Properties;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.ML;
using System.Collections.Generic;

namespace EvviRex.scenProc.DataModel.TextureFilter
{

    public class Mlp : MlStep
    {
        /// <summary>
        /// The counts passed to the base match the three input slots and the one output slot filled
        /// below.
        /// </summary>
        public Mlp() : base(3, 1, TrainDataClassType.Float)
        {
            // Only the input image is marked required. Training from rasters happens only when
            // both training connectors are connected.
            InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image", true);
            InputConnectors[1] = new InputConnector(this, ConnectorType.Labels, "Training label image", false);
            InputConnectors[2] = new InputConnector(this, ConnectorType.AnyNumberBand, "Training class image", false);
            // Output is a single 8-bit band, one class value per pixel.
            OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.OneBand, "Resulting class image", true);

            // default values
            MaxIterations = 100000;
            Epsilon = 0.00001;
            // These defaults go through the property setters, so a new step also starts with
            // RequiresReTraining set to true.
            AnnealCoolingRatio = 0.95;
            AnnealFinalT = 0.1;
            AnnealInitialT = 10;
            AnnealItePerStep = 10;
            BackpropMomentumScale = 0.1;
            BackpropWeightScale = 0.1;
            RpropDW0 = 0.1;
            RpropDWMax = 50;
            RpropDWMin = 0.000000001;
            RpropDWMinus = 0.5;
            RpropDWPlus = 1.2;
            // Each constructed step gets its own list, so editing one step's layers in place does
            // not change another step's layers.
            HiddenLayers = new List<int> { 5 };
        }

        /// <summary>
        /// TrainMethod is not set in the constructor, so it keeps the enum's zero value, which is
        /// Backprop.
        /// </summary>
        private ANN_MLP.AnnMlpTrainMethod _trainMethod;
        private int _annealItePerStep;
        private double _annealCoolingRatio;
        private double _rpropDWMinus;
        private double _rpropDWPlus;
        private double _backpropWeightScale;
        private double _backpropMomentumScale;
        private double _rpropDW0;
        private double _rpropDWMax;
        private double _rpropDWMin;
        private double _annealInitialT;
        private double _annealFinalT;
        private List<int> _hiddenLayers;

        [Description("The MLP train method.")]
        public ANN_MLP.AnnMlpTrainMethod TrainMethod
        {
            get => _trainMethod;
            set
            {
                _trainMethod = value;
                // The flag is set even when the new value equals the old one, because the setter
                // does not compare them.
                RequiresReTraining = true;
            }
        }

        [Description("ANNEAL: iteration per step. It must be >0. Default value is 10.")]
        public int AnnealItePerStep
        {
            get => _annealItePerStep;
            set
            {
                // Values are stored as given, and the ranges in the Description are not enforced
                // here; the same holds for every setter below.
                _annealItePerStep = value;
                RequiresReTraining = true;
            }
        }

        [Description("ANNEAL: cooling ratio. It must be >0 and less than 1. Default value is 0.95.")]
        public double AnnealCoolingRatio
        {
            get => _annealCoolingRatio;
            set
            {
                _annealCoolingRatio = value;
                RequiresReTraining = true;
            }
        }

        [Description("ANNEAL: final temperature. It must be >=0 and less than initialT. Default value is 0.1.")]
        public double AnnealFinalT
        {
            get => _annealFinalT;
            set
            {
                _annealFinalT = value;
                RequiresReTraining = true;
            }
        }

        [Description("ANNEAL: initial temperature. It must be >=0. Default value is 10.")]
        public double AnnealInitialT
        {
            get => _annealInitialT;
            set
            {
                _annealInitialT = value;
                RequiresReTraining = true;
            }
        }

        [Description("BPROP: Strength of the momentum term (the difference between weights on the 2 previous iterations). This parameter provides some inertia to smooth the random fluctuations of the weights. It can vary from 0 (the feature is disabled) to 1 and beyond. The value 0.1 or so is good enough. Default value is 0.1.")]
        public double BackpropMomentumScale
        {
            get => _backpropMomentumScale;
            set
            {
                _backpropMomentumScale = value;
                RequiresReTraining = true;
            }
        }

        [Description("BPROP: Strength of the weight gradient term. The recommended value is about 0.1. Default value is 0.1.")]
        public double BackpropWeightScale
        {
            get => _backpropWeightScale;
            set
            {
                _backpropWeightScale = value;
                RequiresReTraining = true;
            }
        }

        [Description("RPROP: Initial value delta-zero of update-values delta-ij. Default value is 0.1.")]
        public double RpropDW0
        {
            get => _rpropDW0;
            set
            {
                _rpropDW0 = value;
                RequiresReTraining = true;
            }
        }

        [Description("RPROP: Update-values upper limit delta-max. It must be >1. Default value is 50.")]
        public double RpropDWMax
        {
            get => _rpropDWMax;
            set
            {
                _rpropDWMax = value;
                RequiresReTraining = true;
            }
        }

        [Description("RPROP: Update-values lower limit delta-min. It must be positive. Default value is FLT_EPSILON.")]
        public double RpropDWMin
        {
            get => _rpropDWMin;
            set
            {
                _rpropDWMin = value;
                RequiresReTraining = true;
            }
        }

        [Description("RPROP: Decrease factor eta. It must be <1. Default value is 0.5.")]
        public double RpropDWMinus
        {
            get => _rpropDWMinus;
            set
            {
                _rpropDWMinus = value;
                RequiresReTraining = true;
            }
        }

        [Description("RPROP: Increase factor eta. It must be >1. Default value is 1.2.")]
        public double RpropDWPlus
        {
            get => _rpropDWPlus;
            set
            {
                _rpropDWPlus = value;
                RequiresReTraining = true;
            }
        }

        /// <summary>
        /// Only assigning a new list sets RequiresReTraining. The setter does not see items added
        /// to or removed from the list in place.
        /// </summary>
        [Description("The number of neutrons in each of the hidden layers. The input and output layer are added automatically by scenProc.")]
        public List<int> HiddenLayers
        {
            get => _hiddenLayers;
            set
            {
                _hiddenLayers = value;
                RequiresReTraining = true;
            }
        }

        /// <summary>
        /// Layer sizes are input = numDimensions, then each HiddenLayers entry, then one output
        /// neuron. A 3-band image with HiddenLayers {5} gives [3, 5, 1]. An empty list gives
        /// [numDimensions, 1].
        /// </summary>
        protected override IStatModel ConstructModel(int numDimensions)
        {
            // The cooling ratio, iterations per step and Rprop step factors are set here whatever
            // TrainMethod is chosen. MaxIterations and Epsilon come from the base and are given as
            // both an iteration limit and an accuracy limit.
            ANN_MLP mlp = new ANN_MLP
            {
                AnnealCoolingRatio = AnnealCoolingRatio,
                AnnealItePerStep = AnnealItePerStep,
                RpropDW0 = RpropDW0,
                RpropDWMinus = RpropDWMinus,
                RpropDWPlus = RpropDWPlus,
                TermCriteria = new MCvTermCriteria(MaxIterations, Epsilon)
            };
            // HiddenLayers must be non-null. Its entries are used as given, with no check on their
            // values.
            int numHiddenLayers = HiddenLayers.Count;
            // The two extra slots hold the input and output layers. For a 3-band image with
            // HiddenLayers {8, 4}, the array has 4 entries and becomes [3, 8, 4, 1].
            int[] layerSizesData =  new int[numHiddenLayers + 2];
            layerSizesData[0] = numDimensions;
            // A single output neuron means the network gives one number per pixel, not one score
            // per class, which fits the float class data given to the base.
            layerSizesData[numHiddenLayers + 1] = 1;
            for (int i = 0; i < numHiddenLayers; i++)
            {
                layerSizesData[1 + i] = HiddenLayers[i];
            }
            // A one-dimensional array gives a single-column matrix with one row per layer, the
            // shape SetLayerSizes is given here.
            Matrix<int> layerSizes = new Matrix<int>(layerSizesData);
            mlp.SetLayerSizes(layerSizes.Mat);
            // symmetric sigmoid
            mlp.SetActivationFunction(ANN_MLP.AnnMlpActivationFunction.SigmoidSym, 2.5, 1);
            // Only the two values passed to SetTrainMethod for the chosen method are sent here.
            // The other method's settings have no effect on this model.
            if (TrainMethod == ANN_MLP.AnnMlpTrainMethod.Backprop)
            {
                // For backprop the two values are the weight gradient scale and the momentum
                // scale.
                mlp.SetTrainMethod(TrainMethod, BackpropWeightScale, BackpropMomentumScale);
            }
            else if (TrainMethod == ANN_MLP.AnnMlpTrainMethod.Rprop)
            {
                // For Rprop the two values are the initial update value and its lower limit.
                mlp.SetTrainMethod(TrainMethod, RpropDW0, RpropDWMin);
                // The upper limit is not one of SetTrainMethod's arguments, so it is assigned on
                // the model after the method is set.
                mlp.RpropDWMax = RpropDWMax;
            }
            else if (TrainMethod == ANN_MLP.AnnMlpTrainMethod.Anneal)
            {
                // For anneal the two values are the start and end temperatures. The cooling ratio
                // and iterations per step were already set in the initializer above.
                mlp.SetTrainMethod(TrainMethod, AnnealInitialT, AnnealFinalT);
            }
            else
            {
                // GetImage also calls ConstructModel before loading the saved model. An
                // unsupported TrainMethod therefore stops prediction as well as training.
                throw new System.NotSupportedException($"Unknown train method {TrainMethod}");
            }
            // The model is returned untrained; nothing in this method trains it or loads weights
            // into it.
            return mlp;
        }

        public override string StepName()
        {
            // This fixed string is the name the step reports for itself.
            return "MLP";
        }

        public override System.Drawing.Bitmap Icon()
        {
            // The icon bitmap is read from the CVDetectStepIcons resources in the Properties
            // namespace.
            return CVDetectStepIcons.mlp;
        }
    }
}
