using System;
using System.Collections.Generic;

namespace EvviRex.Object.DataModel
{
    /// <summary>
    /// Viewport supported view mode.
    /// </summary>
    public class SupportedViewMode : Attribute
    {
        readonly List<MaterialViewMode> _supported;

        /// <summary>
        /// Initialize a new instance of <see cref="SupportedViewMode"/> class.
        /// </summary>
        public SupportedViewMode()
        {
            // Written with no arguments, the attribute binds to this constructor, not the params
            // one, so every declared mode is allowed.
            _supported = new List<MaterialViewMode>();
            foreach (var item in Enum.GetValues(typeof(MaterialViewMode)))
            {
                // Only declared enum members are listed, so a cast undeclared value still fails
                // Supports.
                _supported.Add((MaterialViewMode)item);
            }
        }

        /// <summary>
        /// Initialize a new instance of <see cref="SupportedViewMode"/> class.
        /// </summary>
        /// <param name="modes">The supported <see cref="MaterialViewMode"/>.</param>
        public SupportedViewMode(params MaterialViewMode[] modes)
        {
            // An explicitly empty array reaches here and leaves the list empty, so nothing is
            // supported.
            _supported = new List<MaterialViewMode>();
            foreach (MaterialViewMode item in modes)
            {
                _supported.Add(item);
            }
        }

        /// <summary>
        /// Check whether a <see cref="MaterialViewMode"/> is supported.
        /// </summary>
        /// <param name="mode">Test <see cref="MaterialViewMode"/>.</param>
        /// <returns>True if supported.</returns>
        public bool Supports(MaterialViewMode mode)
        {
            // Linear search, fine for the small size of the enum.
            return _supported.Contains(mode);
        } // bool Supports
    }
}
