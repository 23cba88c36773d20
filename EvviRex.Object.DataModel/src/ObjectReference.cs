/*
 * A scenery item that refers to an object by path and GUID, with optional statistics that
 * HasStatistics detects through a null check.
 */
using EvviRex.Utils.FS;
using System;

namespace EvviRex.Object.DataModel
{
    public class ObjectReference : ISceneryItem
    {
        public string Path { get; set; }

        public Guid GUID { get; set; }

        public ObjectStatistics Statistics { get; set; }

        public bool HasStatistics()
        {
            return Statistics != null;
        }

    }
}
