using System;
using EvviRex.Geometry;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Utils.FS;
using System.Drawing.Design;

namespace EvviRex.Object.DataModel
{
    /// <summary>
    /// A base area, this can be either a flattening area or shape area ect.
    /// </summary>
    public class Rectangle : ISceneryItem
    {
        /// <summary>
        /// Field-by-field copy. Every property is a value type (double, int, Guid), so the clone
        /// shares nothing with the original. A property added to the class must also be copied
        /// here, or it resets to its default in the clone.
        /// </summary>
        public Rectangle Clone()
        {
            // Corners are copied as given, without checking that corner 1 lies below-left of
            // corner 2.
            return new Rectangle(){Latitude1 = Latitude1, Longitude1 = Longitude1, Altitude1 = Altitude1, Latitude2 = Latitude2, Longitude2 = Longitude2, Altitude2 = Altitude2, Width = Width, Falloff = Falloff, Priority = Priority, Surface = Surface};
        }

        /// <summary>
        /// The left bottom latitude of the area.
        /// </summary>
        public double Latitude1 { get; set; }

        /// <summary>
        /// The left bottom longitude of the area.
        /// </summary>
        public double Longitude1 { get; set; }

        /// <summary>
        /// The left bottom altitude of the area.
        /// </summary>
        public double Altitude1 { get; set; }

        /// <summary>
        /// The right top latitude of the area.
        /// </summary>
        public double Latitude2 { get; set; }

        /// <summary>
        /// The right top longitude of the area.
        /// </summary>
        public double Longitude2 { get; set; }

        /// <summary>
        /// The right top altitude of the area.
        /// </summary>
        public double Altitude2 { get; set; }

        /// <summary>
        /// The width of the area.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// The Falloff width.
        /// </summary>
        public double Falloff { get; set; }

        /// <summary>
        /// The surface contained in the area, this is simply the image with Guid.Empty.
        /// </summary>
        public Guid Surface { get; set; }

        /// <summary>
        /// The priority used when overlapping with other areas.
        /// </summary>
        public int Priority { get; set; }
    }
}
