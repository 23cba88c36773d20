using System;

namespace EvviRex.ObjectModel3D
{
    /// <summary>
    /// This class stores information about a certain vertex such as coordinates, normals texture and bone weights.
    /// In that sense it makes our lives easier when we don't have to write helper code in other classes to move these
    /// data together around.
    /// </summary>
    public class Vertex
    {
        /// <summary>The maximum number of bones this vertex can be connected to</summary>
        const int MAXBONES = 4;
        /// <summary>Array that stores the indexes of all the bones this vertex is connected to</summary>
        private int[] mBoneIndex;

        /// <summary>
        /// Constructor
        /// </summary>
        public Vertex()
        {
            // Weight holds one entry per bone slot and is written up to index MAXBONES - 1, so
            // Vector3d.Data must hold at least four entries.
            Coor = new Vector3d();
            Normal = new Vector3d(){ Type = Vector3d.VectorType.Normal};
            TexCoor = new Vector3d();
            Weight = new Vector3d() {Type = Vector3d.VectorType.Normal};
            mBoneIndex = new int[MAXBONES];
        }

        /// <summary>
        /// Constructor. Sets the three coordinates to (x, y, z)
        /// </summary>
        /// <param name="x">The x-coordinate</param>
        /// <param name="y">The y-coordinate</param>
        /// <param name="z">The z-coordinate</param>
        public Vertex(double x, double y, double z) : this()
        {
            // this() has already set every member. Here texture coordinates start as a copy of the
            // position.
            Coor = new Vector3d(x, y, z);
            Normal = new Vector3d() { Type = Vector3d.VectorType.Normal };
            TexCoor = new Vector3d(x, y, z);
            Weight = new Vector3d() { Type = Vector3d.VectorType.Normal };
            mBoneIndex = new int[MAXBONES];
        }

        /// <summary>
        /// Constructor. Sets the coordinate of this vertex equal to the parameter (copy constructor)
        /// </summary>
        /// <param name="pos">Coordinates to assign to this node</param>
        public Vertex(Vector3d pos)
            : this()
        {
            // The position is cloned, so later changes to pos do not move this vertex.
            Coor = pos.Clone();
            Normal = new Vector3d() { Type = Vector3d.VectorType.Normal };
            TexCoor = pos.Clone();
            Weight = new Vector3d() { Type = Vector3d.VectorType.Normal };
            mBoneIndex = new int[MAXBONES];
        }

        /// <summary>The coordinates of this vertex</summary>
        public Vector3d Coor { get; set; }
        /// <summary>The surface normal at the coordinates of this vertex</summary>
        public Vector3d Normal { get; set; }
        /// <summary>Texture coordinates that describe where on a certain texture this vertex is pointing</summary>
        public Vector3d TexCoor { get; set; }
        /// <summary>The bone weight of this vertex</summary>
        public Vector3d Weight { get; set; }
        /// <summary>The number of bone weights that are assigned this vertex</summary>
        public int NumberOfWeights { get; set; }

        /// <summary>
        /// Returns the array describing the bone indexes
        /// </summary>
        /// <returns>Array of bone indexes</returns>
        public int[] BoneIndex
        {
            get
            {
                return mBoneIndex;
            }
        }
        /// <summary>
        /// Adds a bone weight to this vertex by storing the corresponding information in the next free slot
        /// If we already have the maxlimit of bone indexes this index will be forgotten
        /// </summary>
        /// <param name="boneIndex">The index of the bone to add. The actual bone is decided elsewere</param>
        /// <param name="weight">The weight of this bone relative to all other bones</param>
        public void AddBoneWeight(int boneIndex, double weight)
        {
            // A fifth or later weight is dropped without notice. The same bone index added twice
            // takes two slots.
            if (NumberOfWeights >= MAXBONES)
                return;
            mBoneIndex[NumberOfWeights] = boneIndex;
            Weight.Data[NumberOfWeights] = weight;
            NumberOfWeights++;
        }
        /// <summary>
        /// Computes how many bone weights are set on this vertex
        /// </summary>
        /// <returns>The number of non-zero weights before the first zero weight</returns>
        public int GetNumberOfWeights()
        {
            for (int boneNum = 0; boneNum < MAXBONES; boneNum++)
            {
                // This counts weights up to the first zero, so it can differ from NumberOfWeights.
                // For example, adding weights 0.5, 0 and 0.3 gives NumberOfWeights 3 but returns 1
                // here.
                if (Weight.Data[boneNum] == 0)
                {
                    return boneNum;
                }
            }
            return MAXBONES;
        }
        /// <summary>
        /// Creates a deep copy of this vertex
        /// </summary>
        /// <returns>The copy</returns>
        public Vertex Copy()
        {
            // new Vertex() gives the copy its own bone array. Entries past NumberOfWeights stay 0.
            Vertex copy = new Vertex()
            {
                Coor = Coor.Clone(),
                Normal = Normal.Clone(),
                TexCoor = TexCoor.Clone(),
                Weight = Weight.Clone()
            };
            copy.NumberOfWeights = NumberOfWeights;

            for (int boneNum = 0; boneNum < NumberOfWeights; boneNum++)
            {
                copy.mBoneIndex[boneNum] = BoneIndex[boneNum];
            }
            return copy;
        }
        /// <summary>
        /// Determine if two vertices are identical. This includes position, normal, texture and bone stuff
        /// </summary>
        /// <param name="lhs">Left hand side vertex</param>
        /// <param name="rhs">Right hand side vertex</param>
        /// <returns>true if lhs and rhs are identical, false otherwise</returns>
        public static bool operator ==(Vertex lhs, Vertex rhs)
        {
            // Two null references are equal, and a null compared with a non-null vertex is not.
            if ((object)rhs == null)
            {
                return ((object)lhs == null);
            }
            else if ((object)lhs == null)
            {
                return false;
            }
            else if(lhs.Coor == rhs.Coor
                && lhs.Normal == rhs.Normal
                && lhs.TexCoor == rhs.TexCoor
                && lhs.Weight == rhs.Weight
                && lhs.NumberOfWeights == rhs.NumberOfWeights)
            {
                // make sure that bone indices are the same
                for (int i = 0; i < lhs.NumberOfWeights; i++)
                {
                    // Only the first NumberOfWeights bone indices are compared. Slots past that
                    // count are ignored.
                    if (lhs.BoneIndex[i] != rhs.BoneIndex[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        public static bool operator !=(Vertex lhs, Vertex rhs) { return !(lhs == rhs); }

        public override bool Equals(object obj)
        {
            if (!(obj is Vertex))
                return false;
            return this == (obj as Vertex);
        }

        public override int GetHashCode()
        {
            // Weight and bone indices are left out of the hash. Vertices that differ only there
            // share a hash code, which hashing permits.
            return Coor.GetHashCode() + Normal.GetHashCode() + TexCoor.GetHashCode();
        }
    }
}
