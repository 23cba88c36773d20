/*
 * Attribute that records which MaterialType values something accepts, queried through Supports.
 * The parameterless form accepts every enum value; the params form accepts only the values it is
 * given.
 */
using System;

using System.Collections.Generic;

namespace EvviRex.ObjectModel3D
{
    public class MSFSMaterialType : Attribute
    {
        readonly List<MaterialType>
            _supported;

        public MSFSMaterialType()
        {
            _supported = new List<MaterialType>();
            foreach (MaterialType mode in Enum.GetValues(typeof(MaterialType)))
            {
                _supported.Add(mode);
            }
        }

        /// <summary>
        /// With no arguments the list stays empty, so Supports returns false for every value.
        /// Duplicate arguments do not change the result.
        /// </summary>
        public MSFSMaterialType(params MaterialType[] mats)
        {
            _supported = new List<MaterialType>();
            foreach (MaterialType mode in mats)
            {
                _supported.Add(mode);
            }
        }

        public bool Supports(MaterialType mat)
        {
            return _supported.Contains(mat);
        }
    }
}
