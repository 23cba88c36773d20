using EvviRex.Geometry;

namespace EvviRex.ObjectModel3D
{
	/// <summary>
	/// Represents a bone node in the scene graph.
	/// </summary>
	public sealed class Bone : SceneGraphNode, System.IEquatable<Bone>
	{
		private Transformation invInitialBoneTransform;
		private Transformation lastBoneTransform;
		private double lastTime;

		/// <summary>
		/// Zero based index of the bone.
		/// </summary>
		public int Index { get; set; }

		/// <summary>
		/// IK constraints.
		/// </summary>
		public IKConstraints IKConstraints { get; set; }

		/// <summary>
		/// Checks if the bone has a child with the given index.
		/// </summary>
		/// <param name="index">Bone index.</param>
		/// <returns><c>true</c> if child bone was found, <c>false</c> otherwise.</returns>
		public bool HasChildBone( int index )
		{
			// Searches the whole subtree depth first, but only descends through bones; bones under
			// a non-bone child are not found.
			foreach( SceneGraphNode sgn in Children )
			{
				if( sgn is Bone )
				{
					Bone b = ( Bone )sgn;
					if( b.Index == index )
					{
						return true;
					}
					else
					{
						bool bRes = b.HasChildBone( index );
						if( bRes )
							return bRes;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Clones the bone object to a new bone object.
		/// </summary>
		/// <returns>Returns a deep copy of the bone object.</returns>
		public override SceneGraphNode Clone()
		{
			Bone newNode = new Bone();
			CopyAttributesChildrenTransforms( newNode, true, true );
			newNode.Index = Index;
			if( this.IKConstraints != null )
			{
				newNode.IKConstraints = this.IKConstraints.Clone();
			}
			return newNode;
		}

		/// <summary>
		/// Checks if the bone has any content.
		/// </summary>
		/// <returns>Always returns true.</returns>
		public override bool HasContent()
		{
			return true;
		}
		/// <summary>
		/// Bones compare equal by Index alone, so two distinct bones with the same index are equal.
		/// </summary>
		public static bool operator ==( Bone lhs, Bone rhs )
		{
			// Checking rhs first lets null == null be true; a null lhs with a non-null rhs is
			// not equal.
			if( rhs is null )
				return lhs is null;
			if( lhs is null )
				return false;

			if( lhs.Index == rhs.Index )
				return true;
			return false;
		}
		public static bool operator !=( Bone lhs, Bone rhs )
			=> !( lhs == rhs );
		public bool Equals( Bone other )
			=> this == other;

		public override bool Equals( object obj )
		{
			if (!(obj is Bone))
			{
				return false;
			}

			return this == ( Bone )obj;
		}
		/// <summary>
		/// Hash uses Index only, matching equality; changing Index while a bone is in a hash set or
		/// dictionary loses it.
		/// </summary>
		public override int GetHashCode()
			=> Index.GetHashCode();

		/// <summary>
		/// Gets the current bone transformation corrected with the inverse initial bone transformation.
		/// </summary>
		/// <param name="rootNode">Root node.</param>
		/// <param name="time">Scene time.</param>
		/// <returns>THe currenct bone transformation.</returns>
		public Transformation GetTotalBoneTransform( SceneGraphNode rootNode, double time )
		{
			// The inverse rest pose is taken once at time 0.0 and kept; later changes to the
			// hierarchy do not refresh it.
			if( invInitialBoneTransform == null )
				invInitialBoneTransform = rootNode.GetTotalTransformation( this, 0.0, false, false ).Inverse();

			// On each animation update the same bone gets its total bone transformation calculated
			// more than once. Do caching to avoid unnecessary calculations.
			if( lastBoneTransform != null && lastTime == time )
				return lastBoneTransform;

			// Multiplying by the inverse rest pose gives the motion relative to the rest pose, so
			// at time 0 the result is identity.
			Transformation boneTransform = rootNode.GetTotalTransformation( this, time, false, false ).Multiply( invInitialBoneTransform );
			lastBoneTransform = boneTransform;
			lastTime = time;
			return boneTransform;
		}
		public override void ReNumberBones(int offset)
		{
			// Shifts this bone before the base call, which is expected to renumber the children,
			// so the whole subtree moves by the same offset.
			Index += offset;
			base.ReNumberBones(offset);
		}
	}
}
