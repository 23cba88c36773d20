namespace EvviRex.Object.Writer
{
    /// <summary>
    /// Values are the scale factors themselves, doubling each step from 1 to 32.
    /// </summary>
    public enum UnlimitedExportScale
    {
        One = 1,
        Two = 2,
        Four = 4,
        Eight = 8,
        Sixteen = 16,
        ThirtyTwo = 32
    }

    public static class UnlimitedExportScaleExtensions
    {
        /// <summary>The scale factor (the enum value).</summary>
        public static int Scale(this UnlimitedExportScale scale) => (int)scale;

        /// <summary>The power of two of the factor, e.g. 3 for Eight.</summary>
        public static int ScalePower(this UnlimitedExportScale scale) => (int)Math.Round(Math.Log((int)scale, 2));
    }
}
