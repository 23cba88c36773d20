using System;
using System.Collections.Generic;

namespace EvviRex.Object.DataModel
{
    /// <summary>
    /// Defines supported <see cref="LightType"/> values for some usage.
    /// </summary>
    public class LightTypeFilter : Attribute
    {
        /// <summary>
        /// An empty list means no light type is supported, so applying this attribute with no
        /// arguments rejects every value.
        /// </summary>
        readonly List<LightType> _supported;

        /// <summary>
        /// Initialize the light type filter.
        /// </summary>
        /// <param name="lightTypes">The supported <see cref="LightType"/> values.</param>
        public LightTypeFilter(params LightType[] lightTypes)
        {
            _supported = new List<LightType>();
            foreach (LightType item in lightTypes)
            {
                // Duplicates are kept but harmless, since Supports only tests membership.
                _supported.Add(item);
            }
        }

        /// <summary>
        /// Check whether a <see cref="LightType"/> is supported.
        /// </summary>
        /// <param name="lightType">Test <see cref="LightType"/>.</param>
        /// <returns>True if supported.</returns>
        public bool Supports(LightType lightType)
        {
            // Values outside the given set, including undeclared enum casts, return false.
            return _supported.Contains(lightType);
        } // bool Supports
    }
}
