namespace EvviRex.ObjectModel3D
{
    /// <summary>
    /// Options for generating normals in manual tree reconstruction
    /// </summary>
    public enum AutoNormalOptions
    {
        /// <summary>
        /// No manual normal
        /// </summary>
        manual_noarg = 0,
        /// <summary>
        /// Manual normal (cos * other normal)
        /// </summary>
        manual,
        /// <summary>
        /// Automatic (cos * linear interpol)
        /// </summary>
        auto,
        /// <summary>
        /// Automatic inner (inwards correction)
        /// </summary>
        autoinner,
        /// <summary>
        /// Automatic down (downwards correction)
        /// </summary>
        autodown,
        /// <summary>
        /// Automatic up (upwards correction)
        /// </summary>
        autoup
    }
}
