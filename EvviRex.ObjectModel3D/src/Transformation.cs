using System;

namespace EvviRex.ObjectModel3D
{
    /// <summary>
    /// A specialized Transform object to do transform operations and animations
    /// Contains a transformation matrix that is used by all the Applyxxxxx functions to transform information
    /// Also there are functions for setting rotation, translation and scaling. 
    /// Note that this will overwrite any old data in the matrix (i.e. only one of the above operations can
    /// be done on a transformation.
    /// </summary>
    public class Transformation : TransformItem
    {
        #region ITransformable Members

        /// <summary>
        /// Deep copy a transform. Does a deep copy of the matrix as well
        /// </summary>
        /// <returns>A deep copy of the object</returns>
        public TransformItem Clone()
        {
            // The constructor's identity matrix is replaced by a clone, so the copy shares no
            // matrix storage with this transform.
            return new Transformation()
            {
                Matrix = Matrix.Clone()
            };
        }

        #endregion

        /// <summary>
        /// The matrix that stores the transform operations
        /// </summary>
        private Matrix m_matrix = new Matrix(4, 4);
        /// <summary>
        /// Constructor. Automatically sets this to the identity transform
        /// </summary>
        public Transformation()
        {
            // Setting the diagonal to 1 makes a new transform act as the identity. Each Set method
            // below writes only part of the matrix, so entries it does not touch keep these
            // values.
            for (int i = 0; i < 4; i++)
            {
                m_matrix.Data[i, i] = 1.0;
            }
        }

        /// <summary>
        /// Returns the inverse of this transform
        /// </summary>
        /// <returns>The inverse of this transform</returns>
        public Transformation Inverse()
        {
            // The inverse goes into a new transform, and this transform is not changed.
            return new Transformation()
            {
                Matrix = Matrix.Inverse()
            };
        }

        /// <summary>
        /// Apply this transform on a triangle
        /// </summary>
        /// <param name="t">The triangle to be transformed</param>
        /// <returns>A transformed triangle. Does not modify the original</returns>
        public Triangle Apply(Triangle t)
        {
            // Only the three vertices are carried over, each transformed on its own.
            Triangle output = new Triangle();
            for (int i = 0; i < 3; i++)
            {
                output.Vertices[i] = Apply(t.Vertices[i]);
            }
            return output;
        }

        /// <summary>
        /// Applys this transform on a vertex
        /// </summary>
        /// <param name="v">The vertex to be transformed</param>
        /// <returns>A transformed vertex. Does not modify the original</returns>
        public Vertex Apply(Vertex v)
        {
            // Copying first keeps texture coordinates, weights and bone indices. Only position and
            // normal are replaced.
            Vertex output = v.Copy();
            output.Coor = Apply(v.Coor);
            // A scaling transform changes the normal's length, so it is rescaled to unit length
            // after transforming.
            output.Normal = Apply(v.Normal).Normalize();
            return output;
        }
        /// <summary>
        /// Apply the transform on this dataIn
        /// Note that t stands for time in the case that the transform type
        /// has animation data.
        /// By having on Apply function you can also create an animation
        /// transform as shown below:
        ///   Transformation t = new Transformation();
        ///   Transformation q = new Transformation();
        ///   AnimationTransform p = new AnimationTransform();
        ///   p.AddTransform(t);
        ///   p.AddTransform(q);
        ///   q->apply(dataIn) uses the transform information in q
        ///   p->apply(dataIn,0) uses t
        ///   p->apply(dataIn,0.5) uses transformation value midway between q and p (interpol
        ///   p->apply(dataIn,0.9) uses transformation value close to q
        /// </summary>
        /// <param name="dataIn">The object to be transformed</param>
        /// <param name="time">Current timing of this transform</param>
        /// <returns>A vector containing the transformed object.</returns>
        public Vector3d Apply(Vector3d dataIn, double time)
        {
            // A static transform has no animation data, so time is ignored and any value gives the
            // same result.
            return Apply(dataIn);
        }
        /// <summary>
        /// Apply the transform on this dataIn
        /// Note that t stands for time in the case that the transform type
        /// has animation data.
        /// By having on Apply function you can also create an animation
        /// transform as shown above
        /// </summary>
        /// <param name="dataIn">object to transform</param>
        /// <returns>transformed object</returns>
        public Vector3d Apply(Vector3d dataIn)
        {
            return m_matrix.Multiply(dataIn);
        }

        /// <summary>
        /// Adds a rotation around a certain axi
        /// </summary>
        /// <param name="rotX">Amount of rotation in degrees that X-coordinates should be transformed</param>
        /// <param name="rotY">Amount of rotation in degrees that Y-coordinates should be transformed</param>
        /// <param name="rotZ">Amount of rotation in degrees that Z-coordinates should be transformed</param>
        public void SetRotationByAxis(double rotX, double rotY, double rotZ)
        {

            // X - axi
            Matrix X = new Matrix(3, 3);
            // Each angle is converted from degrees to radians. Only the upper-left 3x3 block is
            // written, so translation set earlier is kept.
            X.Data[0, 0] = 1;
            X.Data[1, 1] = Math.Cos(rotX * Math.PI / 180);
            X.Data[1, 2] = -Math.Sin(rotX * Math.PI / 180);
            X.Data[2, 1] = Math.Sin(rotX * Math.PI / 180);
            X.Data[2, 2] = Math.Cos(rotX * Math.PI / 180);

            // Y - axi
            Matrix Y = new Matrix(3, 3);
            Y.Data[0, 0] = Math.Cos(rotY * Math.PI / 180);
            Y.Data[0, 2] = Math.Sin(rotY * Math.PI / 180);
            Y.Data[1, 1] = 1;
            Y.Data[2, 0] = -Math.Sin(rotY * Math.PI / 180);
            Y.Data[2, 2] = Math.Cos(rotY * Math.PI / 180);

            // Z - axi
            Matrix Z = new Matrix(3, 3);
            Z.Data[0, 0] = Math.Cos(rotZ * Math.PI / 180);
            Z.Data[0, 1] = -Math.Sin(rotZ * Math.PI / 180);
            Z.Data[1, 0] = Math.Sin(rotZ * Math.PI / 180);
            Z.Data[1, 1] = Math.Cos(rotZ * Math.PI / 180);
            Z.Data[2, 2] = 1;

            // The product is X·Y·Z, so when applied as M·v the Z rotation acts first and X last.
            // For example, rotZ = 90 maps (1,0,0) to (0,1,0).
            Matrix m = X.Multiply(Y.Multiply(Z));
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    m_matrix.Data[i, j] = m.Data[i, j];
                }
            }
        }
        /// <summary>
        /// Sets the rotation by euler angles.
        /// </summary>
        /// <param name="heading">Heading.</param>
        /// <param name="pitch">Pitch.</param>
        /// <param name="roll">Roll.</param>
        public void SetRotationByEulerAngles(double heading, double pitch, double roll)
        {
            // Roll goes to the X axis, pitch to Y and heading to Z.
            SetRotationByAxis(roll, pitch, heading);
        }
        /// <summary>
        /// Sets the rotation by euler angles of FlightShim.
        /// </summary>
        /// <param name="heading">Heading.</param>
        /// <param name="pitch">Pitch.</param>
        /// <param name="roll">Roll.</param>
        public void SetRotationByEulerAnglesFS(double heading, double pitch, double roll)
        {
            // In this variant heading goes to the Y axis and pitch to Z, while roll stays on X.
            SetRotationByAxis(roll, heading, pitch);
        }
        /// <summary>
        /// This transform rotation described by axis and angle rotation representation
        /// Note that the rotation axi must be normalized
        /// </summary>
        /// <param name="x">X-coordinate of the axis normalised</param>
        /// <param name="y">Y-coordinate of the axis normalised</param>
        /// <param name="z">Z-coordinate of the axis normalised</param>
        /// <param name="angle">Amount of rotation in degrees</param>
        public void SetRotationAroundAxis(double x, double y, double z, double angle)
        {
            // The angle is in degrees. The axis is not normalised here, and an axis that is not
            // unit length does not give a pure rotation.
            angle = angle * Math.PI / 180;

            Matrix I = EvviRex.ObjectModel3D.Matrix.IdentityMatrix(3);

            Matrix aatT = new Matrix(3, 3);
            aatT.Data[0, 0] = x * x;
            aatT.Data[0, 1] = x * y;
            aatT.Data[0, 2] = x * z;
            aatT.Data[1, 0] = y * x;
            aatT.Data[1, 1] = y * y;
            aatT.Data[1, 2] = y * z;
            aatT.Data[2, 0] = z * x;
            aatT.Data[2, 1] = z * y;
            aatT.Data[2, 2] = z * z;

            // The sign layout of this skew matrix sets the turning direction. For example, axis
            // (0,0,1) with angle 90 gives rows (0,-1,0), (1,0,0), (0,0,1), which maps (1,0,0) to
            // (0,1,0).
            Matrix a = new Matrix(3, 3);
            a.Data[0, 1] = -z;
            a.Data[0, 2] = y;
            a.Data[1, 0] = z;
            a.Data[1, 2] = -x;
            a.Data[2, 0] = -y;
            a.Data[2, 1] = x;

            // Cos, sin and 1 - cos weight the identity, skew and outer-product terms.
            Matrix m = I * Math.Cos(angle) + a * Math.Sin(angle) + aatT * (1 - Math.Cos(angle));

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    m_matrix.Data[i, j] = m.Data[i, j];
                }
            }
        }

        // setTranslation
        /// <summary>
        /// Sets the translation of this matrix.
        /// </summary>
        /// <param name="t">New translation</param>
        public void SetTranslation(Vector3d t)
        {
            SetTranslation(t.x, t.y, t.z);
        }
        /// <summary>
        /// Sets the translation of this matrix.
        /// </summary>
        /// <param name="tx">X-coordinate of the translation</param>
        /// <param name="ty">Y-coordinate of the translation</param>
        /// <param name="tz">Z-coordinate of the translation</param>
        public void SetTranslation(double tx, double ty, double tz)
        {
            // Translation sits in column 3, the layout for applying the matrix as M·v. The
            // rotation block is left untouched.
            m_matrix.Data[0, 3] = tx;
            m_matrix.Data[1, 3] = ty;
            m_matrix.Data[2, 3] = tz;
        }
        // get members of the transform matrix
        /// <summary>
        /// gets the current rotation of the transformation in euler angles
        /// </summary>
        /// <returns>The rotation of the transformation in euler angles</returns>
        public Vector3d GetEulerAngles()
        {
            // For a matrix built by SetRotationByAxis(rx, ry, rz) with |ry| < 90, this returns
            // (rz, ry, rx), the (heading, pitch, roll) order of SetRotationByEulerAngles. If
            // scaling pushes Data[0,2] outside [-1, 1], y becomes NaN.
            return new Vector3d()
            {
                x = -(Math.Atan2(Matrix.Data[0, 1], Matrix.Data[0, 0]) * 180 / Math.PI),
                y = Math.Asin(Matrix.Data[0, 2]) * 180 / Math.PI,
                z = -(Math.Atan2(Matrix.Data[1, 2], Matrix.Data[2, 2]) * 180 / Math.PI)
            };
        }
        /// <summary>
        /// gets the current translation of the transformation
        /// </summary>
        /// <returns>The current translation</returns>
        public Vector3d GetTranslation()
        {
            return new Vector3d(Matrix.Data[0, 3], Matrix.Data[1, 3], Matrix.Data[2, 3]);
        }

        /// <summary>
        /// Sets the scaling of this transformation
        /// </summary>
        /// <param name="s_x">Scaling on X-axis</param>
        /// <param name="s_y">Scaling on Y-axis</param>
        /// <param name="s_z">Scaling on Z-axis</param>
        public void SetScale(double s_x, double s_y, double s_z)
        {
            // Only the diagonal is written. After a rotation, this replaces the rotation's
            // diagonal terms and keeps its off-diagonal ones.
            m_matrix.Data[0, 0] = s_x;
            m_matrix.Data[1, 1] = s_y;
            m_matrix.Data[2, 2] = s_z;
        }

        /// <summary>
        /// Sets the scaling of this transformation to all dimensions
        /// </summary>
        /// <param name="s">Amount of scaling to apply</param>
        public void SetScale(double s)
        {
            SetScale(s, s, s);
        }

        /// <summary>
        /// Sets the rotation of this transformation 
        /// </summary>
        /// <param name="m00">Column 0 row 0 of transformation matrix</param>
        /// <param name="m01">Column 0 row 1 of trasnformation matrix</param>
        /// <param name="m02">Column 0 row 2 of transformation matrix</param>
        /// <param name="m10">Column 1 row 0 of trasnformation matrix</param>
        /// <param name="m11">Column 1 row 1 of trasnformation matrix</param>
        /// <param name="m12">Column 1 row 2 of transformation matrix</param>
        /// <param name="m20">Column 2 row 0 of transformation matrix</param>
        /// <param name="m21">Column 2 row 1 of transformation matrix</param>
        /// <param name="m22">Column 2 row 2 of transformation matrix</param>
        public void SetRotationByMatrix(double m00, double m01, double m02,
                                  double m10, double m11, double m12,
                                  double m20, double m21, double m22)
        {
            // The first digit of each parameter name is used as the row index of Data. Translation
            // and row 3 are left as they are.
            m_matrix.Data[0, 0] = m00;
            m_matrix.Data[0, 1] = m01;
            m_matrix.Data[0, 2] = m02;
            m_matrix.Data[1, 0] = m10;
            m_matrix.Data[1, 1] = m11;
            m_matrix.Data[1, 2] = m12;
            m_matrix.Data[2, 0] = m20;
            m_matrix.Data[2, 1] = m21;
            m_matrix.Data[2, 2] = m22;
        }

        /// <summary>
        /// Sets the rotation of this transform by a quaternion
        /// </summary>
        /// <param name="qx">x-value of the quaternion</param>
        /// <param name="qy">y-value of the quaternion</param>
        /// <param name="qz">z-value of the quaternion</param>
        /// <param name="qw">w-value of the quaternion</param>
        public void SetRotationByQuaternion(double qx, double qy, double qz, double qw)
        {
            // s equals 2 only for a unit-length quaternion, so only normalised quaternions give a
            // rotation. For example, (0,0,0,1) gives the identity block. An all-zero quaternion
            // makes s infinite.
            double s = 2 / Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw);

            SetRotationByMatrix(1 - s * (qy * qy + qz * qz), s * (qx * qy - qw * qz), s * (qx * qz + qw * qy),
                             s * (qx * qy + qw * qz), 1 - s * (qx * qx + qz * qz), s * (qy * qz - qw * qx),
                             s * (qx * qz - qw * qy), s * (qy * qz + qw * qx), 1 - s * (qx * qx + qy * qy));
        }
        /// <summary>
        /// Sets the transform matrix of this transformation
        /// </summary>
        /// <param name="matrix">New transform matrix</param>
        public void SetMatrix(double[,] matrix)
        {
            // The values are copied, so later changes to the array do not affect this transform.
            // The array must be at least 4x4.
            for (int Row = 0; Row < 4; Row++)
            {
                for (int Col = 0; Col < 4; Col++)
                {
                    m_matrix.Data[Row, Col] = matrix[Row, Col];
                }
            }
        }

        /// <summary>
        /// Sets the transpose transform matrix of this transformation
        /// </summary>
        /// <param name="matrix">New transpose transform matrix</param>
        public void SetTransposeMatrix(float[,] matrix)
        {
            for (int Row = 0; Row < 4; Row++)
            {
                for (int Col = 0; Col < 4; Col++)
                {
                    // Rows and columns are swapped, so a matrix laid out by columns, as
                    // GetOpenGLMatrix produces, loads back unchanged.
                    m_matrix.Data[Row, Col] = matrix[Col, Row];
                }
            }
        }
        /// <summary>
        /// Transform this Transformation object into an array.
        /// This can then be used when working with OpenGL programs
        /// </summary>
        /// <returns>Transpose matrix describing this transformation</returns>
        public float[] GetOpenGLMatrix()
        {
            float[] returnMatrix = new float[16];

            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    // Element i*4+j takes Data[j,i], which is column-major order. Translation
                    // lands at indices 12, 13 and 14, and each value is narrowed to float.
                    returnMatrix[i * 4 + j] = Convert.ToSingle(m_matrix.Data[j, i]);
                }
            }
            return returnMatrix;
        }

        /// <summary>
        /// A transformation is a TransformItem. This function returns this transformation
        /// </summary>
        /// <returns>This transformation</returns>
        public Transformation GetTransformation()
        {
            // This returns this instance, not a copy, so changes made through the result change
            // this transform.
            return this;
        }
        /// <summary>
        /// A transformation is a TransformItem. This function returns this transformation
        /// </summary>
        /// <param name="time">Time at which the transform should take place. Is ignored!</param>
        /// <returns>This transformation</returns>
        public Transformation GetTransformation(double time)
        {
            return GetTransformation();
        }
        /// <summary>
        /// Multiplies two transformation. Equal to matrix multiplication
        /// </summary>
        /// <param name="tIn">Transformation to multiply by</param>
        /// <returns>This transformation * tIn</returns>
        public Transformation Multiply(Transformation tIn)
        {
            // When applied as M·v, the result transforms v by tIn first and then by this
            // transform.
            return new Transformation()
            {
                Matrix = Matrix.Multiply(tIn.Matrix)
            };
        }
        /// <summary>
        /// Gets and sets the matrix of this transformation
        /// </summary>
        public Matrix Matrix
        {
            get { return m_matrix; }
            // The setter stores the given reference, so two transforms given the same Matrix share
            // later Set changes.
            set { m_matrix = value; }
        }
        /// <summary>
        /// Retrieves the length of this transformation. A static transformation always returns 0
        /// </summary>
        /// <returns>0</returns>
        public double GetLength()
        {
            return 0.0;
        }

        /// <summary>
        /// Get the scaling of the transform matrix
        /// </summary>
        /// <returns>Length of the first row of the rotation/scale part</returns>
        public double GetScale()
        {
            // Only the first row is measured. For example, SetScale(2, 3, 4) on an identity
            // transform returns 2, and a pure rotation returns 1.
            Vector3d v = new Vector3d(m_matrix.Data[0, 0], m_matrix.Data[0, 1], m_matrix.Data[0, 2]);
            return v.Length();
        }

        /// <summary>
        /// Checks if the funtion is a animated transformation animation
        /// </summary>
        /// <returns>false</returns>
        public bool IsAnimation()
        {
            return false;
        }

        /// <summary>
        /// Compare if two transforms are equal
        /// </summary>
        /// <param name="lhs">Left side transform</param>
        /// <param name="rhs">Right side transform</param>
        /// <returns>true if lhs and rhs are equal, false otherwiese</returns>
        public static bool operator ==(Transformation lhs, Transformation rhs)
        {
            if ((object)rhs == null)
            {
                // Two null references are equal, and a null compared with a non-null transform is
                // not.
                return ((object)lhs == null);
            }
            else if ((object)lhs == null)
            {
                // rhs is known to be non-null here, so this always yields false.
                return ((object)rhs == null);
            }
            else if (lhs.Matrix == rhs.Matrix)
                return true;

            return false;
        }

        public static bool operator !=(Transformation lhs, Transformation rhs) { return !(lhs == rhs); }

        public override bool Equals(object obj)
        {
            // Null and objects of other types are never equal to a transform.
            if (!(obj is Transformation))
                return false;

            return this == (Transformation)obj;
        }

        public override int GetHashCode()
        {
            // The hash comes from the matrix alone, matching == which compares only Matrix.
            return m_matrix.GetHashCode();
        }

    }
}
