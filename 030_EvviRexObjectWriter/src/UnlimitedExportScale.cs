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
}
