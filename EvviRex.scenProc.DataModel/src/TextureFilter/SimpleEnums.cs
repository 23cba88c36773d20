namespace EvviRex.scenProc.DataModel.TextureFilter
{
    /// <summary>
    /// Representation of the central points for kmeans
    /// </summary>
    public enum KMeansCenter
    {
        /// <summary>
        /// Members take values from 0 in declaration order, as in every enum of this file, so
        /// inserting one shifts the values of those after it.
        /// </summary>
        RandomCenters,
        PPCenters
    }

    /// <summary>
    /// Differences in the classified map
    /// </summary>
    public enum TrainDataClassType
    {
        Integer,
        Float
    }

    /// <summary>
    /// Representation of the different connector types
    /// </summary>
    public enum ConnectorType
    {
        /// <summary>
        /// The threshold steps declare AnyNumberBand on both sides, while the USI and UWI steps
        /// declare OneBand for their single-channel result.
        /// </summary>
        AnyNumberBand,
        OneBand,
        ThreeBand,
        FourBand,
        Labels,
        BlackWhite
    }

    /// <summary>
    /// Representation of the step change types
    /// </summary>
    public enum StepChangeType
    {
        Connector,
        Properties
    }

    /// <summary>
    /// Representation of the status of the training process
    /// </summary>
    public enum MlStepTrainingStatus
    {
        Trained,
        OutdatedTraining,
        Untrained,
    }

    /// <summary>
    /// Representation of the different blur techniques
    /// </summary>
    public enum BlurType
    {
        Blur,
        Gaussian,
    }
}
