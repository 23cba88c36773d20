namespace EvviRex.ObjectModel3D
{
    /// <summary>
    /// Defines the types and level of complexity in a texture.  This is used in the
    /// calculation to determine how small and, therefore, how pixellated a tile 
    /// may be rendered.
    /// </summary>
    public enum ImageComplexity
    {
        /// <summary>
        /// Ordered from least to most dense; values run 0 through 5, so comparisons by number
        /// follow density.
        /// </summary>
        VERY_SPARSE = 0,
        SPARSE,
        NORMAL,
        DENSE,
        VERY_DENSE,
        EXTREMELY_DENSE,
    }
}
