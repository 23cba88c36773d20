/*
 * An attribute for properties that lists which MaterialType values they apply to. Without
 * arguments it lists every enum value, and Supports checks membership.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvviRex.Object.DataModel
{
    [AttributeUsage(AttributeTargets.Property)]
    public class MsfsMaterialType : Attribute
    {
        private readonly List<MaterialType> _supported;
        public MsfsMaterialType()
        {
            _supported = [];
            _supported.AddRange(Enum.GetValues<MaterialType>());
        }

         public MsfsMaterialType(params MaterialType[] mats)
        {
            _supported = [];
            // Duplicate values are kept but do not change what Supports returns.
            _supported.AddRange(mats);
        }

        public  bool Supports(MaterialType mat)
        {
            return _supported.Contains(mat);
        }
    }
}
