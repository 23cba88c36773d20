/*
 * Attribute that records which MaterialViewMode values something accepts, built the same way as
 * MSFSMaterialType. With no arguments it accepts every enum value; otherwise it accepts only the
 * values given, and Supports checks whether a value is in the list.
 */
using System;

namespace EvviRex.ObjectModel3D
{
    public class SupportedViewMode : Attribute
    {
        readonly System.Collections.Generic.List<MaterialViewMode>
            _supported;

        public SupportedViewMode()
        {
            _supported = new System.Collections.Generic.List<MaterialViewMode>();
            // Enum.GetValues is read when the attribute is constructed, so the list covers every
            // member the enum declares.
            foreach (MaterialViewMode mode in Enum.GetValues(typeof(MaterialViewMode)))
            {
                _supported.Add(mode);
            }
        }

        public SupportedViewMode(params MaterialViewMode[] modes)
        {
            _supported = new System.Collections.Generic.List<MaterialViewMode>();
            foreach (MaterialViewMode mode in modes)
            {
                _supported.Add(mode);
            }
        }

        public bool Supports(MaterialViewMode mode)
        {
            return _supported.Contains(mode);
        }
    }
}
