using System;

using EvviRex.FSUtils;

namespace EvviRex.ObjectModel3D
{
	public class ObjectReference : ISceneryItem
	{
        /// <summary>
        /// Path to the .msg file relative to the Openrails/Content directory
        /// </summary>

        public string Path
        {
            get;
            set;
        }

        /// <summary>
        /// A globally unique identifier for this instance
        /// </summary>

        public Guid GUID
        {
            get;
            set;
        }

        /// <summary>
        /// Optional; null means no statistics are attached, which HasStatistics reports.
        /// </summary>
        public ObjectStatistics Statistics
        {
            get;
            set;
        }

        public bool HasStatistics()
        {
            return Statistics != null;
        }

		public ObjectReference()
		{
		}
	}
}
