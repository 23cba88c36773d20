using System;

namespace EvviRex.Autogen
{
	/// <summary>
	/// Base class of all AGN objects
	/// </summary>
	public abstract class AgnObject
	{
		/// <summary>
		/// Builds a new instance from a split text line; the receiving instance is not changed.
		/// </summary>
		public abstract AgnObject Parse(string[] elem);
		public Guid GUID { get; set; }
	}
}
