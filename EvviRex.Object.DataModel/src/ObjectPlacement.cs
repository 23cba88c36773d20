/*
 * Holds one placed object with its scale, GUID and attached objects. Every constructor chains back
 * to the parameterless one, so the defaults are set first and later overloads then overwrite
 * location, complexity or GUID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace EvviRex.Object.DataModel
{
    public class ObjectPlacement : GenericPlacement
    {
        public ObjectPlacement()
        {
            Altitude = 0;
            Scale = 1;
            Heading = 0;
            Pitch = 0;
            Roll = 0;
            // This is read once, at construction, from the current settings value.
            Complexity = ObjectModel3DSettings.Default.DefaultImageComplexity;
            AltIsAgl = true;
            SnapToGround = true;
            SnapToNormal = false;
            NoAutogenSuppresion = false;
            GUID = Guid.Empty;
            // The list is created once and the property has no setter, so callers add to this list
            // rather than replace it.
            AttachedObjects = new List<BglXAttachedObject>();
        }

        public ObjectPlacement(double lat, double lon) : this()
        {
            Latitude = lat;
            Longitude = lon;
        }

        public ObjectPlacement(double lat, double lon, ImageComplexity complex) : this(lat, lon)
        {
            Complexity = complex;
        }

        public ObjectPlacement(double lat, double lon, Guid guid) : this(lat, lon)
        {
            GUID = guid;
        }

        /// <summary>
        /// This chains through the complexity overload, so GUID is assigned last.
        /// </summary>
        public ObjectPlacement(double lat, double lon, Guid guid, ImageComplexity complex) : this(lat, lon, complex)
        {
            GUID = guid;
        }

        public double Scale   { get; set; }
        [Browsable(false)]
        public Guid GUID { get; set; }

        public List<BglXAttachedObject> AttachedObjects { get; }
    }
}
