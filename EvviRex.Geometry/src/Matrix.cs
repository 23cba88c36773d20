/*
 * Holds a dense rectangular matrix of doubles in a two-dimensional array and provides the
 * arithmetic used on it: products with other matrices and vectors, determinant, inverse for orders
 * 2 to 4, transpose, minors and elementwise operators. Rows and Columns are read from the array's
 * dimensions on each call, so replacing Data changes the shape at once. Flat float and double
 * arrays are read and written in column-major order, where element [r, c] sits at index c * Rows +
 * r. Determinant recurses through SubMatrix, and Inverse calls Determinant both to reject singular
 * input and to scale the adjugate. Equality and the identity test compare entries within the Eps
 * tolerance.
 */
using System;
using System.IO;

namespace EvviRex.Geometry;

public class Matrix
{

    /// <summary>
    /// Absolute tolerance for IsIdentityMatrix and the == operator: two entries that differ by 1E-6
    /// or less count as equal. CountNonZero and the zero-determinant test in Inverse compare
    /// exactly instead.
    /// </summary>
    private const double Eps = 1E-6;
    /// <summary>
    /// Backing store indexed [row, column]. It is public and settable, and every other member reads
    /// the shape from it rather than from stored counts.
    /// </summary>
    public double[,] Data { get; set; }

    /// <summary>
    /// Flattens into a fixed 16-element float array in column-major order, converting each double
    /// to float with possible rounding. For a 4x4 matrix, Data[1, 2] lands at index 2 * 4 + 1 = 9.
    /// For a smaller matrix the slots past Rows * Columns stay 0.
    /// </summary>
    public float[] GetData()
    {
        var dataFloat = new float[16];
        for ( var r = 0; r < Rows; r++ )
        {
            for ( var c = 0; c < Columns; c++ )
            {
                dataFloat[c * Rows + r] = Convert.ToSingle( Data[r, c] );
            }
        }

        return dataFloat;
    }

    public Matrix Clone()
    {
        // Array.Clone copies the double values into a new array, so edits to the clone's entries
        // don't reach this matrix. The zeroed array built by the constructor is replaced right
        // away.
        return new Matrix( Rows, Columns ) { Data = ( double[,] )Data.Clone() };
    }


    #region Constructor

    /// <summary>
    /// A new double array starts at 0, so this yields a zero matrix of the given shape. Multiply
    /// relies on those zeros when it accumulates with +=.
    /// </summary>
    public Matrix( int rows, int cols )
    {
        Data = new double[rows, cols];
    }

    /// <summary>
    /// Places a, b and c as columns 0, 1 and 2, reading elements 0 to 2 of each. Column j of the
    /// result is therefore the j-th argument.
    /// </summary>
    public Matrix( Vector3D a, Vector3D b, Vector3D c )
    {
        Data = new double[3, 3];
        for ( var i = 0; i < 3; i++ )
        {
            Data[i, 0] = a.GetElement( i );
            Data[i, 1] = b.GetElement( i );
            Data[i, 2] = c.GetElement( i );
        }
    }

    /// <summary>
    /// Construct a Matrix from a 2D-array of doubles.
    /// </summary>
    /// <param name="data">Matrix</param>
    public Matrix( double[,] data )
    {
        // Keeps the caller's array by reference, so later writes through either side are seen by
        // both.
        Data = data;
    }

    /// <summary>
    /// Construct a Matrix from a 1D-array of doubles.
    /// </summary>
    /// <param name="data">Matrix</param>
    /// <param name="rows">Number of rows</param>
    /// <param name="cols">Number of columns</param>
    public Matrix( double[] data, int rows, int cols )
    {
        // The loops below take Rows and Columns from this new array, so it must be allocated
        // before the copy.
        Data = new double[rows, cols];
        for ( var r = 0; r < Rows; r++ )
        {
            for ( var c = 0; c < Columns; c++ )
            {
                // Reads the flat array in column-major order, the same layout GetData writes. With
                // 2 rows and 3 columns, data[2 * 2 + 1] = data[5] becomes Data[1, 2]. The array
                // needs at least rows * cols elements.
                Data[r, c] = data[c * Rows + r];
            }
        }
    }

    /// <summary>
    ///     Construct a Matrix from a 1D-array of floats.
    /// </summary>
    /// <param name="data">Matrix</param>
    /// <param name="rows">Number of rows</param>
    /// <param name="cols">Number of columns</param>
    public Matrix( float[] data, int rows, int cols )
    {
        Data = new double[rows, cols];
        for ( var r = 0; r < Rows; r++ )
        {
            for ( var c = 0; c < Columns; c++ )
            {
                // Same column-major read as the double overload, widening each float to double.
                Data[r, c] = data[c * Rows + r];
            }
        }
    }
    #endregion

    #region Properties
    /// <summary>
    /// Get the number of rows in a Matrix.
    /// </summary>
    public int Rows => Data.GetLength( 0 );

    /// <summary>
    /// Get the number of columns in a Matrix.
    /// </summary>
    public int Columns => Data.GetLength( 1 );
    #endregion

    #region Math operations

    /// <summary>
    ///     Returns if the matrix is an identity matrix.
    /// </summary>
    /// <returns>Bool</returns>
    public bool IsIdentityMatrix()
    {
        // Returns false at the first diagonal entry more than Eps from 1, or the first
        // off-diagonal entry more than Eps from 0. Only the entries are compared; the shape is not
        // tested.
        for ( var r = 0; r < Rows; r++ )
        {
            for ( var c = 0; c < Columns; c++ )
            {
                if ( r == c )
                {
                    if ( Math.Abs( Data[r, c] - 1 ) > Eps )
                    {
                        return false;
                    }
                }
                else if ( Math.Abs( Data[r, c] ) > Eps )
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Return the identity matrix of given size.
    /// </summary>
    /// <param name="size">dimension</param>
    /// <returns>Matrix</returns>
    public static Matrix IdentityMatrix( int size )
    {
        // For size 3 the result has 1.0 at [0,0], [1,1] and [2,2]. The explicit 0 writes match the
        // zeros the new array already holds.
        var iMatrix = new Matrix( size, size );
        for ( var i = 0; i < size; i++ )
        {
            for ( var j = 0; j < size; j++ )
            {
                if ( i == j )
                { iMatrix.Data[i, j] = 1.0; }
                else
                { iMatrix.Data[i, j] = 0; }
            }
        }

        return iMatrix;
    }

    /// <summary>
    /// Matrix multiplication.
    /// </summary>
    /// <param name="matIn">Matrix to be multiplied with</param>
    /// <returns>Matrix or Null is matrices are incompatible</returns>
    public Matrix Multiply( Matrix matIn )
    {
        // A multiply is accepted only when matIn has as many rows as this matrix has columns.
        // Any other shape returns null instead of
        // throwing.
        if ( matIn.Data.GetLength( 0 ) != Data.GetLength( 1 ) )
        {
            return null;
        }
        // The product has this matrix's row count and matIn's column count; for example, a 2x3
        // times a 3x4 gives a 2x4.
        var matOut = new Matrix( Data.GetLength( 0 ), matIn.Data.GetLength( 1 ) );
        for ( var r = 0; r < Data.GetLength( 0 ); r++ )
        {
            for ( var c = 0; c < matIn.Data.GetLength( 1 ); c++ )
            {
                for ( var i = 0; i < Data.GetLength( 1 ); i++ )
                {
                    // Entry [r, c] is the dot product of row r here with column c of matIn. It
                    // starts at 0 in the new array and accumulates one term per shared index.
                    matOut.Data[r, c] += Data[r, i] * matIn.Data[i, c];
                }
            }
        }
        return matOut;
    }

    /// <summary>
    /// Multiplies all vectors of the Vector 'vecIn' with the matrix.
    /// </summary>
    /// <param name="vecIn">Vector</param>
    /// <returns>Vector</returns>
    public Vector Multiply( Vector vecIn )
    {
        // Only a vector whose Dimension equals Columns is accepted; any other length throws
        // InvalidDataException.
        if ( vecIn.Dimension == Columns )
        {
            var Vout = new Vector( Rows );
            for ( var r = 0; r < Rows; r++ )
            {
                for ( var c = 0; c < Columns; c++ )
                {
                    // Output element r accumulates row r of the matrix dotted with the input. A
                    // Rows x Columns matrix thus maps a Columns-long vector to a Rows-long one.
                    Vout.Data[r] += Data[r, c] * vecIn.Data[c];
                }
            }

            return Vout;
        }
        throw new InvalidDataException( "Vector::Distance: Vectors are not of equal length" );
    }

    /// <summary>
    /// Multiplies a Vector3D with the matrix.
    /// </summary>
    /// <param name="vecIn">Vector</param>
    /// <returns>Vector</returns>
    public Vector3D Multiply( Vector3D vecIn )
    {
        double x = 0;
        double y = 0;
        double z = 0;
        // The sum runs over as many indices as the matrix has rows, and only rows 0, 1 and 2 feed
        // x, y and z. For a 3x3 matrix this is the ordinary product: a diagonal of 2s turns (1, 2,
        // 3) into (2, 4, 6).
        for ( var i = 0; i < Data.GetLength( 0 ); i++ )
        {
            x += vecIn.GetElement( i ) * Data[0, i];
            y += vecIn.GetElement( i ) * Data[1, i];
            z += vecIn.GetElement( i ) * Data[2, i];
        }
        // The result carries over the input's Type unchanged.
        return new Vector3D( x, y, z, vecIn.Type );
    }

    /// <summary>
    /// Computed the Determinant of a square matric (order 2+)
    /// </summary>
    /// <returns>Double</returns>
    public double Determinant()
    {
        // Only square matrices of order 2 or more are handled. Anything else, including a 1x1
        // matrix, yields NaN rather than an exception.
        if ( Data.GetLength( 0 ) >= 2 && Data.GetLength( 0 ) == Data.GetLength( 1 ) )
        {
            if ( Data.GetLength( 0 ) == 2 )
            {
                // The 2x2 base case ends the recursion: [[1,2],[3,4]] gives 1*4 - 2*3 = -2.
                return Data[0, 0] * Data[1, 1] - Data[0, 1] * Data[1, 0];
            }
            var det = 0.0;
            for ( var i = 0; i < Data.GetLength( 0 ); i++ )
            {
                // Cofactor expansion along row 0. Each entry is multiplied by (-1)^i and by the
                // determinant of the minor without row 0 and column i, so an n x n matrix recurses
                // into n determinants of order n-1, down to the 2x2 case.
                det += Data[0, i] * Math.Pow( -1, i )
                                  * SubMatrix( 0, i ).Determinant();
            }
            return det;
        }

        return Double.NaN;
    }

    /// <summary>
    /// Returns the inverse of the matrix (only supports square matrices of order 2, 3 or 4).
    /// </summary>
    /// <returns>Matrix</returns>
    public Matrix Inverse()
    {
        // Shapes other than square orders 2, 3 and 4 throw NotSupportedException before any
        // arithmetic.
        if ( Data.GetLength( 0 ) != Data.GetLength( 1 ) ||
                (Data.GetLength( 0 ) < 2 || Data.GetLength( 0 ) > 4) )
        {
            throw new NotSupportedException( "Matrix inverse only support for square matrices that are 2, 3 or 4th order" );
        }
        // A singular matrix returns null instead of throwing. The comparison is exact, without
        // Eps.
        if ( Determinant() == 0.0 )
        {
            return null;
        }
        if ( Data.GetLength( 0 ) == 2 )
        {
            // The 2x2 adjugate swaps the diagonal and negates the off-diagonal, and is then
            // divided by the determinant. For [[4,7],[2,6]] the determinant is 10 and the inverse
            // is [[0.6,-0.7],[-0.2,0.4]].
            var t = new Matrix( 2, 2 );
            t.Data[0, 0] = Data[1, 1];
            t.Data[0, 1] = -Data[0, 1];
            t.Data[1, 0] = -Data[1, 0];
            t.Data[1, 1] = Data[0, 0];
            return t / Determinant();
        }
        if ( Data.GetLength( 0 ) == 3 )
        {
            // Each entry of t is a 2x2 cofactor written in transposed position, so t is the
            // adjugate and t divided by the determinant is the inverse.
            var t = new Matrix( 3, 3 );
            t.Data[0, 0] = Data[1, 1] * Data[2, 2] - Data[1, 2] * Data[2, 1];
            t.Data[0, 1] = Data[0, 2] * Data[2, 1] - Data[0, 1] * Data[2, 2];
            t.Data[0, 2] = Data[0, 1] * Data[1, 2] - Data[0, 2] * Data[1, 1];
            t.Data[1, 0] = Data[1, 2] * Data[2, 0] - Data[1, 0] * Data[2, 2];
            t.Data[1, 1] = Data[0, 0] * Data[2, 2] - Data[0, 2] * Data[2, 0];
            t.Data[1, 2] = Data[0, 2] * Data[1, 0] - Data[0, 0] * Data[1, 2];
            t.Data[2, 0] = Data[1, 0] * Data[2, 1] - Data[1, 1] * Data[2, 0];
            t.Data[2, 1] = Data[0, 1] * Data[2, 0] - Data[0, 0] * Data[2, 1];
            t.Data[2, 2] = Data[0, 0] * Data[1, 1] - Data[0, 1] * Data[1, 0];
            return t / Determinant();
        }
        if ( Data.GetLength( 0 ) == 4 )
        {
            // The 4x4 case writes out all sixteen adjugate entries. Each is a sum of six triple
            // products, a 3x3 cofactor expanded in place, and the whole matrix is then divided by
            // the determinant.
            var matOut = new Matrix( 4, 4 );
            matOut.Data[0, 0] = Data[1, 2] * Data[2, 3] * Data[3, 1] - Data[1, 3] * Data[2, 2] * Data[3, 1] +
                                Data[1, 3] * Data[2, 1] * Data[3, 2] - Data[1, 1] * Data[2, 3] * Data[3, 2] -
                                Data[1, 2] * Data[2, 1] * Data[3, 3] + Data[1, 1] * Data[2, 2] * Data[3, 3];
            matOut.Data[0, 1] = Data[0, 3] * Data[2, 2] * Data[3, 1] - Data[0, 2] * Data[2, 3] * Data[3, 1] -
                                Data[0, 3] * Data[2, 1] * Data[3, 2] + Data[0, 1] * Data[2, 3] * Data[3, 2] +
                                Data[0, 2] * Data[2, 1] * Data[3, 3] - Data[0, 1] * Data[2, 2] * Data[3, 3];
            matOut.Data[0, 2] = Data[0, 2] * Data[1, 3] * Data[3, 1] - Data[0, 3] * Data[1, 2] * Data[3, 1] +
                                Data[0, 3] * Data[1, 1] * Data[3, 2] - Data[0, 1] * Data[1, 3] * Data[3, 2] -
                                Data[0, 2] * Data[1, 1] * Data[3, 3] + Data[0, 1] * Data[1, 2] * Data[3, 3];
            matOut.Data[0, 3] = Data[0, 3] * Data[1, 2] * Data[2, 1] - Data[0, 2] * Data[1, 3] * Data[2, 1] -
                                Data[0, 3] * Data[1, 1] * Data[2, 2] + Data[0, 1] * Data[1, 3] * Data[2, 2] +
                                Data[0, 2] * Data[1, 1] * Data[2, 3] - Data[0, 1] * Data[1, 2] * Data[2, 3];
            matOut.Data[1, 0] = Data[1, 3] * Data[2, 2] * Data[3, 0] - Data[1, 2] * Data[2, 3] * Data[3, 0] -
                                Data[1, 3] * Data[2, 0] * Data[3, 2] + Data[1, 0] * Data[2, 3] * Data[3, 2] +
                                Data[1, 2] * Data[2, 0] * Data[3, 3] - Data[1, 0] * Data[2, 2] * Data[3, 3];
            matOut.Data[1, 1] = Data[0, 2] * Data[2, 3] * Data[3, 0] - Data[0, 3] * Data[2, 2] * Data[3, 0] +
                                Data[0, 3] * Data[2, 0] * Data[3, 2] - Data[0, 0] * Data[2, 3] * Data[3, 2] -
                                Data[0, 2] * Data[2, 0] * Data[3, 3] + Data[0, 0] * Data[2, 2] * Data[3, 3];
            matOut.Data[1, 2] = Data[0, 3] * Data[1, 2] * Data[3, 0] - Data[0, 2] * Data[1, 3] * Data[3, 0] -
                                Data[0, 3] * Data[1, 0] * Data[3, 2] + Data[0, 0] * Data[1, 3] * Data[3, 2] +
                                Data[0, 2] * Data[1, 0] * Data[3, 3] - Data[0, 0] * Data[1, 2] * Data[3, 3];
            matOut.Data[1, 3] = Data[0, 2] * Data[1, 3] * Data[2, 0] - Data[0, 3] * Data[1, 2] * Data[2, 0] +
                                Data[0, 3] * Data[1, 0] * Data[2, 2] - Data[0, 0] * Data[1, 3] * Data[2, 2] -
                                Data[0, 2] * Data[1, 0] * Data[2, 3] + Data[0, 0] * Data[1, 2] * Data[2, 3];
            matOut.Data[2, 0] = Data[1, 1] * Data[2, 3] * Data[3, 0] - Data[1, 3] * Data[2, 1] * Data[3, 0] +
                                Data[1, 3] * Data[2, 0] * Data[3, 1] - Data[1, 0] * Data[2, 3] * Data[3, 1] -
                                Data[1, 1] * Data[2, 0] * Data[3, 3] + Data[1, 0] * Data[2, 1] * Data[3, 3];
            matOut.Data[2, 1] = Data[0, 3] * Data[2, 1] * Data[3, 0] - Data[0, 1] * Data[2, 3] * Data[3, 0] -
                                Data[0, 3] * Data[2, 0] * Data[3, 1] + Data[0, 0] * Data[2, 3] * Data[3, 1] +
                                Data[0, 1] * Data[2, 0] * Data[3, 3] - Data[0, 0] * Data[2, 1] * Data[3, 3];
            matOut.Data[2, 2] = Data[0, 1] * Data[1, 3] * Data[3, 0] - Data[0, 3] * Data[1, 1] * Data[3, 0] +
                                Data[0, 3] * Data[1, 0] * Data[3, 1] - Data[0, 0] * Data[1, 3] * Data[3, 1] -
                                Data[0, 1] * Data[1, 0] * Data[3, 3] + Data[0, 0] * Data[1, 1] * Data[3, 3];
            matOut.Data[2, 3] = Data[0, 3] * Data[1, 1] * Data[2, 0] - Data[0, 1] * Data[1, 3] * Data[2, 0] -
                                Data[0, 3] * Data[1, 0] * Data[2, 1] + Data[0, 0] * Data[1, 3] * Data[2, 1] +
                                Data[0, 1] * Data[1, 0] * Data[2, 3] - Data[0, 0] * Data[1, 1] * Data[2, 3];
            matOut.Data[3, 0] = Data[1, 2] * Data[2, 1] * Data[3, 0] - Data[1, 1] * Data[2, 2] * Data[3, 0] -
                                Data[1, 2] * Data[2, 0] * Data[3, 1] + Data[1, 0] * Data[2, 2] * Data[3, 1] +
                                Data[1, 1] * Data[2, 0] * Data[3, 2] - Data[1, 0] * Data[2, 1] * Data[3, 2];
            matOut.Data[3, 1] = Data[0, 1] * Data[2, 2] * Data[3, 0] - Data[0, 2] * Data[2, 1] * Data[3, 0] +
                                Data[0, 2] * Data[2, 0] * Data[3, 1] - Data[0, 0] * Data[2, 2] * Data[3, 1] -
                                Data[0, 1] * Data[2, 0] * Data[3, 2] + Data[0, 0] * Data[2, 1] * Data[3, 2];
            matOut.Data[3, 2] = Data[0, 2] * Data[1, 1] * Data[3, 0] - Data[0, 1] * Data[1, 2] * Data[3, 0] -
                                Data[0, 2] * Data[1, 0] * Data[3, 1] + Data[0, 0] * Data[1, 2] * Data[3, 1] +
                                Data[0, 1] * Data[1, 0] * Data[3, 2] - Data[0, 0] * Data[1, 1] * Data[3, 2];
            matOut.Data[3, 3] = Data[0, 1] * Data[1, 2] * Data[2, 0] - Data[0, 2] * Data[1, 1] * Data[2, 0] +
                                Data[0, 2] * Data[1, 0] * Data[2, 1] - Data[0, 0] * Data[1, 2] * Data[2, 1] -
                                Data[0, 1] * Data[1, 0] * Data[2, 2] + Data[0, 0] * Data[1, 1] * Data[2, 2];
            return matOut / Determinant();
        }
        return null;
    }

    /// <summary>
    /// Transpose the matrix.
    /// </summary>
    /// <returns>Matrix</returns>
    public Matrix Transpose()
    {
        // The result swaps the shape, so a 2x3 becomes a 3x2 with Data[r, c] copied to [c, r].
        var matOut = new Matrix( Columns, Rows );
        for ( var r = 0; r < Rows; r++ )
        {
            for ( var c = 0; c < Columns; c++ )
            {
                matOut.Data[c, r] = Data[r, c];
            }
        }
        return matOut;
    }

    /// <summary>
    /// Returns a partial matrix of a larger matrix without the specified row and column.
    /// </summary>
    /// <param name="r">Row to be removed</param>
    /// <param name="c">Column to be removed</param>
    /// <returns>Matrix</returns>
    public Matrix SubMatrix( int r, int c )
    {
        // The result is one smaller in each dimension than this matrix.
        var subMat = new Matrix( Data.GetLength( 0 ) - 1, Data.GetLength( 1 ) - 1 );
        // p and q are the write row and column in the smaller matrix. They advance only for kept
        // entries, so skipped rows and columns leave no gaps.
        var p = 0;
        var q = 0;
        for ( var i = 0;
              i < Data.GetLength( 0 );
              i++ )
        {
            if ( i != r )
            {
                for ( var j = 0;
                      j < Data.GetLength( 1 );
                      j++ )
                {
                    if ( j != c )
                    {
                        subMat.Data[p, q] = Data[i, j];
                        q++;
                    }
                }
                p++;
                // q resets after each kept row so the next row starts at column 0. For a 3x3 with
                // r = 0 and c = 1, rows 1 and 2 are copied using columns 0 and 2.
                q = 0;
            }
        }
        return subMat;
    }

    /// <summary>
    ///     Count the number of non zero elements of a matrix.
    /// </summary>
    /// <returns>Int</returns>
    public int CountNonZero()
    {
        var reg = 0;
        for ( var r = 0; r < Rows; r++ )
        {
            for ( var c = 0; c < Columns; c++ )
            {
                // Exact comparison without Eps, so a residue such as 1E-12 counts as non-zero,
                // while -0.0 equals 0.0 and is not counted.
                if ( Data[r, c] != 0.0 ) reg++;
            }
        }

        return reg;
    }
    #endregion

    #region Operator

    /// <summary>
    /// Adds two matrices (elementwise).
    /// </summary>
    /// <param name="m1">Matrix</param>
    /// <param name="m2">Matrix</param>
    /// <returns>Matrix</returns>
    public static Matrix operator +( Matrix m1, Matrix m2 )
    {
        // The result takes m1's shape, and m2 is read at the same indices. m2 therefore needs at
        // least as many rows and columns as m1, since no shape check is made.
        var outMatrix = new Matrix( m1.Data.GetLength( 0 ), m1.Data.GetLength( 1 ) );
        for ( var r = 0; r < outMatrix.Data.GetLength( 0 ); r++ )
        {
            for ( var c = 0; c < outMatrix.Data.GetLength( 1 ); c++ )
            {
                outMatrix.Data[r, c] = m1.Data[r, c] + m2.Data[r, c];
            }
        }
        return outMatrix;
    }

    /// <summary>
    /// Substracts two matrices (elementwise).
    /// </summary>
    /// <param name="m1">Matrix</param>
    /// <param name="m2">Matrix</param>
    /// <returns>Matrix</returns>
    public static Matrix operator -( Matrix m1, Matrix m2 )
    {
        // As with +, the shape comes from m1 and m2 is read at the same positions.
        var matOut = new Matrix( m1.Rows, m1.Columns );
        for ( var r = 0; r < matOut.Rows; r++ )
        {
            for ( var c = 0; c < matOut.Columns; c++ )
            {
                matOut.Data[r, c] = m1.Data[r, c] - m2.Data[r, c];
            }
        }
        return matOut;
    }

    /// <summary>
    /// Subdivides a matrix with a double (elementwise)
    /// </summary>
    /// <param name="m">Matrix</param>
    /// <param name="d">Double</param>
    /// <returns>Matrix</returns>
    public static Matrix operator /( Matrix m, double d )
    {
        var matOut = new Matrix( m.Data.GetLength( 0 ), m.Data.GetLength( 1 ) );
        for ( var r = 0; r < matOut.Data.GetLength( 0 ); r++ )
        {
            for ( var c = 0; c < matOut.Data.GetLength( 1 ); c++ )
            {
                // Division follows IEEE rules, so d = 0 gives infinite or NaN entries rather than
                // an exception.
                matOut.Data[r, c] = m.Data[r, c] / d;
            }
        }
        return matOut;
    }

    /// <summary>
    /// Elementwise multiplies a matrix with a double.
    /// </summary>
    /// <param name="m">Matrix</param>
    /// <param name="d">Double</param>
    /// <returns>Matrix</returns>
    public static Matrix operator *( Matrix m, double d )
    {
        var matOut = new Matrix( m.Data.GetLength( 0 ), m.Data.GetLength( 1 ) );
        for ( var r = 0; r < matOut.Data.GetLength( 0 ); r++ )
        {
            for ( var c = 0; c < matOut.Data.GetLength( 1 ); c++ )
            {
                // Returns a new matrix; m itself is left unchanged.
                matOut.Data[r, c] = m.Data[r, c] * d;
            }
        }
        return matOut;
    }


    /// <summary>
    /// Elementwise multiplies a matrix with a double.
    /// </summary>
    /// <param name="m">Matrix</param>
    /// <param name="d">Double</param>
    /// <returns>Matrix</returns>
    public static Matrix operator *( double d, Matrix m )
    {
        var matOut = new Matrix( m.Data.GetLength( 0 ), m.Data.GetLength( 1 ) );
        for ( var r = 0; r < matOut.Data.GetLength( 0 ); r++ )
        {
            for ( var c = 0; c < matOut.Data.GetLength( 1 ); c++ )
            {
                // Same arithmetic as the matrix-first overload, so 2 * m and m * 2 give equal
                // results.
                matOut.Data[r, c] = m.Data[r, c] * d;
            }
        }
        return matOut;
    }

    /// <summary>
    ///     Returns if matrix A is equal to matrix B.
    /// </summary>
    /// <param name="lhs">Matrix</param>
    /// <param name="rhs">Matrix</param>
    /// <returns>Bool</returns>
    public static bool operator ==( Matrix lhs, Matrix rhs )
    {
        // Two nulls are equal and a single null is unequal. The checks use 'is null', so this
        // operator is not re-entered.
        if ( rhs is null )
        {
            return lhs is null;
        }
        if ( lhs is null )
        {
            return false;
        }
        // Shapes must match exactly, and then every pair of entries must lie within Eps. Entries
        // 1.0 and 1.0000005 count as equal, while 1.0 and 1.00001 don't.
        if ( lhs.Columns == rhs.Columns && lhs.Rows == rhs.Rows )
        {
            for ( var c = 0; c < lhs.Columns; c++ )
            {
                for ( var r = 0;
                      r < lhs.Rows;
                      r++ )
                {
                    if ( Math.Abs( lhs.Data[r, c] - rhs.Data[r, c] ) > Eps )
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    ///     Returns if two matrices are not the same.
    /// </summary>
    /// <param name="lhs">Matrix</param>
    /// <param name="rhs">Matrix</param>
    /// <returns>Bool</returns>
    public static bool operator !=( Matrix lhs, Matrix rhs )
    {
        // Negates ==, so it shares the same tolerance and null handling.
        return !( lhs == rhs );
    }

    /// <summary>
    /// Returns if a matrix is equal to an object.
    /// </summary>
    /// <param name="obj">Object</param>
    /// <returns>Bool</returns>
    public override bool Equals( object obj )
    {
        // The 'as' cast yields null for anything that isn't a Matrix, which then compares unequal;
        // otherwise the Eps-based == decides.
        var m = obj as Matrix;
        if ( m is null )
            return false;
        return this == m;
    }

    public override int GetHashCode()
    {
        // The hash comes from the array object itself, which arrays don't override, not from the
        // entry values.
        return Data.GetHashCode();
    }

    public override string ToString()
	{
		var stringWriter = new StringWriter();
		for ( var i = 0; i < Rows; i++ )
		{
			// Each row begins with a newline and '[ ', so the returned string itself starts with a
			// newline.
			stringWriter.Write( Environment.NewLine + "[ " );
			for ( var j = 0; j < Columns; j++ )
			{
				// The format's positive section has a leading space and the negative section a
				// minus sign, both with three decimals. 1.5 prints as ' 1.500' and -2 as '-2.000',
				// which keeps the columns aligned.
				stringWriter.Write( "{0: 0.000;-0.000} ", Data[i, j] );
			}
			stringWriter.Write( "]" );
		}
		return stringWriter.ToString();
	}
    #endregion
}
