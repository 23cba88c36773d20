namespace EvviRex.ObjectModel3D {
    using System;

    /// <summary>
    /// This is an abstract interface class for a general transformation
    /// </summary>
    public interface TransformItem
    {
        /// <summary>
        /// clone the transformation
        /// </summary>
        TransformItem Clone();

        /// <summary>
        /// apply the transformation on the vertex
        /// </summary>
        /// <param name="dataIn">input data</param>
        /// <returns>output data</returns>
        Vector3d Apply(Vector3d dataIn);

        /// <summary>
        /// Apply
        /// </summary>
        /// <param name="dataIn">data</param>
        /// <param name="time">time paremater</param>
        /// <returns>the modifed data object</returns>
        Vector3d Apply(Vector3d dataIn, double time);

        /// <summary>
        /// returns the transformation matrix
        /// </summary>
        /// <returns>the transformation matrix</returns>
        Transformation GetTransformation();

        /// <summary>
        /// returns the transformation matrix at the specified time
        /// </summary>
        /// <param name="time">the time</param>
        /// <returns>the transformation matrix</returns>
        Transformation GetTransformation(double time);

        /// <summary>
        /// lenth of the transformation (this is usefull if this is an animation)
        /// </summary>
        /// <returns>the time length of the transformation</returns>
        double GetLength();

        /// <summary>
        /// returns the information that this is an animation
        /// </summary>
        /// <returns>true if this is an animation</returns>
        bool IsAnimation();

        /// <summary>
        /// Compares two objects to determine if they are equal.
        /// </summary>
        /// <param name="obj">the object to compare with this object</param>
        /// <returns></returns>
        bool Equals(Object obj);

        /// <summary>
        /// Generate the hash code for this object. If two objects
        /// are equal, they MUST have the same hash code
        /// </summary>
        /// <returns></returns>
        int GetHashCode();
    }
}
