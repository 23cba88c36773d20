namespace EvviRex.ObjectModel3D
{
    /// <summary>
    /// Determines if the PBR material layout is for msfs, xplane or Prepar3D
    /// </summary>
    public enum PBRLayoutStyle
    {
        /// <summary>
        /// Prepar3D is the default value 0 of this enum.
        /// </summary>
        Prepar3D,
        MSFS,
        XPlane
    }
}
