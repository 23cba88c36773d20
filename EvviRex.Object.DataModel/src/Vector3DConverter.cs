using System;
using EvviRex.Geometry;

namespace EvviRex.Object.DataModel
{
    using System.Globalization;
    using System.ComponentModel;

    /// <summary>
    /// Converts a Vector3d object to a string and from a string to a Vector3d object 
    /// </summary>
    public class Vector3DConverter: ExpandableObjectConverter
    {
        /// <summary>
        /// Determines is the converter can change an object of one data type to another data type 
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context that can be used to extract additional information about the environment from which this converter is invoked</param>
        /// <param name="destinationType">The Type to which the converter that changes the source Type</param>
        /// <returns>TRUE if this converter can convert the object to the specified type; otherwise False</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Only claims the Vector3d target here; ConvertTo below handles string and hands any
            // other target to the base class.
            if (destinationType == typeof(Vector3D))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Convers an Vector3d object to a string
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context that can be used to extract additional information about the environment from which this converter is invoked</param>
        /// <param name="culture">The CultureInfo object to format an string representation, an object is null then te curren culture is assumed</param>
        /// <param name="value">A Vector3d object to convert</param>
        /// <param name="destinationType">The Type to which to convert the value parameter</param>
        /// <returns>An object that represents the converted value</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Vector3D)
            {
                Vector3D vec = (Vector3D)value;
                // Uses two decimals and the current culture, so text may use a decimal comma;
                // semicolons keep that comma from splitting the parts, e.g. "(1.00; 2.50; -3.00)".
                return "(" + vec.X.ToString("0.00") + "; " + vec.Y.ToString("0.00") + "; " + vec.Z.ToString("0.00") + ")";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Determines is the converter can change ia string obejct into a Vector3d object
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context</param>
        /// <param name="sourceType">A Type that represents the type you want to convert from</param>
        /// <returns>TRUE if can convert, otherwise FALSE</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Returns the Vector3d object from the string object 
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context</param>
        /// <param name="culture">The CultureInfo object representing the string-formatted value</param>
        /// <param name="value">An object that specifies the value to convert</param>
        /// <returns></returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // split the string object into three pieces
            if (value is string)
            {
                try
                {
                    // "(1; 2; 3)" splits into an empty piece, three numbers and another empty
                    // piece, which is why exactly five pieces are expected and pieces 1 to 3 are
                    // read.
                    string[] s = ((string)value).Split(';', '(', ')');

                    // Any other piece count, such as text without parentheses, falls through to
                    // the base converter instead of raising the ArgumentException.
                    if (s.Length == 5)
                    {
                        // double.Parse uses the current culture and ignores the culture argument,
                        // matching the formatting in ConvertTo; leading spaces are allowed.
                        return new Vector3D(double.Parse(s[1]), double.Parse(s[2]), double.Parse(s[3]));
                    }
                }
                catch
                {
                    // A piece that is not a number ends up here; the original parse exception is
                    // replaced by this message.
                    throw new ArgumentException("Can not convert '" + (string)value + "' to type Vector3D");
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
