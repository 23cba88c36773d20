namespace EvviRex.Geometry
{
    /// <summary>
    /// An interface containing all of the methods needed to transform a point in Euclidean three space
    /// </summary>
    public interface TransformItem
    {
        #region 接口函数

        /// <summary>
        /// Contract for one transform step. Steps that are not animated can ignore the time
        /// argument.
        /// </summary>
        TransformItem Clone();
        Vector3d Apply(Vector3d dataIn);
        /// <summary>
        /// time selects the state of an animated step.
        /// </summary>
        Vector3d Apply(Vector3d dataIn, double time);
        Transformation GetTransformation(double time = 0);
        double GetLength();

        bool IsAnimation();
        /// <summary>
        /// Combines the given transformation into this step.
        /// </summary>
        void ApplyTransformation(Transformation trans);

        bool Equals(object obj);
        int GetHashCode();

        #endregion
    }
}
