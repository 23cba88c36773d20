/*
 * Turns a node's flat sixteen-value matrix into a Transformation: each entry is converted to
 * double, placed into a 4x4 array, and the array is wrapped in a Geometry.Matrix.
 */
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Runtime.CompilerServices;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        #region Methods

        /// <summary>
        /// The node is read through dynamic binding, so a missing or wrong-typed matrix member
        /// fails only at run time.
        /// </summary>
        private static Transformation GetMatrixTransformation(dynamic node)
        {
            double[,] matrix = new double[4, 4];
            // Entry k goes to row k / 4, column k % 4, so each run of four values fills one row;
            // for example, entry 7 lands at [1, 3].
            matrix[0, 0] = (double)Convert.ToDouble(node.matrix[0]);
            matrix[0, 1] = (double)Convert.ToDouble(node.matrix[1]);
            matrix[0, 2] = (double)Convert.ToDouble(node.matrix[2]);
            matrix[0, 3] = (double)Convert.ToDouble(node.matrix[3]);
            matrix[1, 0] = (double)Convert.ToDouble(node.matrix[4]);
            matrix[1, 1] = (double)Convert.ToDouble(node.matrix[5]);
            matrix[1, 2] = (double)Convert.ToDouble(node.matrix[6]);
            matrix[1, 3] = (double)Convert.ToDouble(node.matrix[7]);
            matrix[2, 0] = (double)Convert.ToDouble(node.matrix[8]);
            matrix[2, 1] = (double)Convert.ToDouble(node.matrix[9]);
            matrix[2, 2] = (double)Convert.ToDouble(node.matrix[10]);
            matrix[2, 3] = (double)Convert.ToDouble(node.matrix[11]);
            matrix[3, 0] = (double)Convert.ToDouble(node.matrix[12]);
            matrix[3, 1] = (double)Convert.ToDouble(node.matrix[13]);
            matrix[3, 2] = (double)Convert.ToDouble(node.matrix[14]);
            matrix[3, 3] = (double)Convert.ToDouble(node.matrix[15]);
            
            // The Matrix is the only member this method sets on the Transformation.
            return new Transformation { Matrix = new Geometry.Matrix(matrix) };
        }

        #endregion
    }
}
