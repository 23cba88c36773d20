using EvviRex.Geometry;
using System;

namespace EvviRex.ObjectModel3D
{
	/// <summary>
	/// Base for objects placed on a model; subclasses copy their own fields after calling CopyTo so
	/// every copy carries the shared placement data.
	/// </summary>
	public abstract class BglXAttachedObject
	{
		public double Pitch { get; set; } = 0.0;

		public double Bank { get; set; } = 0.0;

		public double Heading { get; set; } = 0.0;

		public Vector3d Bias { get; set; }

		public Guid InstanceId { get; set; } = Guid.Empty;

		public int Probability { get; set; }

		public int Randomness { get; set; } = 0;

		public string AttachPointName { get; set; }

		public BglXAttachedObject CopyTo( BglXAttachedObject newObj )
		{
			newObj.Pitch = Pitch;
			newObj.Bank = Bank;
			newObj.Heading = Heading;
			// Bias is cloned so the copy and the source do not share one vector; an unset
			// Bias stays unset.
			newObj.Bias = Bias?.Clone();
			newObj.InstanceId = InstanceId;
			newObj.Probability = Probability;
			newObj.Randomness = Randomness;
			newObj.AttachPointName = AttachPointName;
			return newObj;
		}

		public abstract BglXAttachedObject Clone();
	}
}
