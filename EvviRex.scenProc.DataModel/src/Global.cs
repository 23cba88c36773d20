namespace EvviRex.scenProc.DataModel
{
    /// <summary>
    /// Representation of the different attribute types
    /// </summary>
    public enum AttributeType
    {
        /// <summary>
        /// Explicit numbers keep each member's value fixed even if members are reordered or
        /// inserted.
        /// </summary>
        String = 0,
        Integer = 1,
        Double = 2,
    }

    /// <summary>
    /// Averable processing methods of the GdalDem step
    /// </summary>
    public enum GdalDemProcessing
    {
        slope = 0,
        aspect = 1,
        hillshade = 2,
        TPI = 3,
        TRI = 4,
        roughness = 5
    }
}
