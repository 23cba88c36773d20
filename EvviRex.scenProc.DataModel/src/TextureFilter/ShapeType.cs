namespace EvviRex.scenProc.DataModel.TextureFilter
{
    /// <summary>
    /// Representation of the different shape types
    /// </summary>
    public enum ShapeType
    {
        /// <summary>
        /// Members take values from 0 in declaration order, so inserting one shifts the values of
        /// those after it.
        /// </summary>
        Circle,
        Cross,
        LineCross
    }
}
