/*
 * Holds one candidate edge for quadric-error mesh simplification: its two endpoints, a 4x4 quadric
 * Q, a position Vopt and the resulting error, plus material and triangle lists for callers to
 * fill. Q is not created by the constructor, so callers must assign it before calling
 * CalculateError. Edges compare equal regardless of endpoint order.
 */
using EvviRex.ObjectModel3D;
using System.Collections.Generic;
using System;

namespace EvviRex.ObjectEditor
{
    class QEMEdge
    {
        private Matrix mQ;
        private Matrix mQ_mat;
        private Vector3d[] mV;
        private Vector mVopt;
        private double mError;
        private List<Material> mMaterialList;
        private List<Triangle> mTriangleList;

        public QEMEdge(Vector3d v1, Vector3d v2)
        {
            mV = new Vector3d[2];
            mV[0] = v1;
            mV[1] = v2;
            mVopt = new Vector(3);
            mMaterialList = new List<Material>();
            mTriangleList = new List<Triangle>();
            Q_mat = new Matrix(4, 4);
        }

        /// <summary>
        /// Evaluates the quadric at Vopt as v·Av + 2b·v + d, where A is Q's upper-left 3x3 block, b
        /// is the first three entries of its last column and d is Q[3,3].
        /// </summary>
        public void CalculateError()
        {
            Vector b = new Vector(3);
            b.Data[0] = mQ.Data[0, 3];
            b.Data[1] = mQ.Data[1, 3];
            b.Data[2] = mQ.Data[2, 3];

            var qM = mQ.SubMatrix(3, 3);

            // Vopt is always the endpoint midpoint, e.g. (0,0,0) and (2,4,0) give (1,2,0). The
            // values are written into the existing Vopt, so an assigned Vopt needs at least three
            // entries.
            Vopt.Data[0] = (mV[0].x + mV[1].x) / 2;
            Vopt.Data[1] = (mV[0].y + mV[1].y) / 2;
            Vopt.Data[2] = (mV[0].z + mV[1].z) / 2;

            mError = Vopt.Dot(qM.Multiply(Vopt)) + 2 * b.Dot(Vopt) + mQ.Data[3, 3];
        }

        public List<Triangle> TriangleList
        {
            get { return mTriangleList; }
        }

        public double Error
        {
            get { return mError; }
            set { mError = value; }
        }

        public Matrix Q
        {
            get { return mQ; }
            set { mQ = value; }
        }

        public Matrix Q_mat
        {
            get { return mQ_mat; }
            set { mQ_mat = value; }
        }

        public Vector3d[] Vertices
        {
            get { return mV; }
        }

        public List<Material> MaterialList
        {
            get { return mMaterialList; }
        }

        public Vector Vopt
        {
            get { return mVopt; }
            set { mVopt = value; }
        }

        /// <summary>
        /// Orders edges by ascending error, so sorting with it puts the cheapest edge first.
        /// </summary>
        public static Comparison<QEMEdge> ErrorComparison = delegate (QEMEdge e1, QEMEdge e2)
        {
            return e1.Error.CompareTo(e2.Error);
        };

        public static bool operator ==(QEMEdge lhs, QEMEdge rhs)
        {
            if (rhs is null)
            {
                return lhs is null;
            }
            else
            {
                if (lhs is null) return false;
                // The second check makes (a,b) equal (b,a); endpoints are compared with Vector3d's
                // own == operator.
                if ((lhs.Vertices[0] == rhs.Vertices[0]) && (lhs.Vertices[1] == rhs.Vertices[1])) return true;
                if ((lhs.Vertices[0] == rhs.Vertices[1]) && (lhs.Vertices[1] == rhs.Vertices[0])) return true;
                return false;
            }
        }

        public static bool operator !=(QEMEdge lhs, QEMEdge rhs) => !(lhs == rhs);

        public override bool Equals(object obj)
        {
            return (obj is QEMEdge) && (this == (QEMEdge)obj);
        }

        public override int GetHashCode()
        {
            // The sum does not depend on endpoint order, so (a,b) and (b,a) hash alike.
            return mV[0].GetHashCode() + mV[1].GetHashCode();
        }
    }
}
