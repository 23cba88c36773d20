/*
 * Holds an attached library object as a GUID and a scale; Clone copies the base fields through
 * CopyTo, then both values.
 */
using System;

namespace EvviRex.ObjectModel3D
{
	public class BglXAttachedObjectLibrary : BglXAttachedObject
	{
		public Guid GUID { get; set; } = Guid.Empty;
		public double Scale { get; set; }

		public override BglXAttachedObject Clone()
		{
			BglXAttachedObjectLibrary newObj = new BglXAttachedObjectLibrary();
			CopyTo( newObj );
			newObj.GUID = GUID;
			newObj.Scale = Scale;
			return newObj;
		}
	}
}
