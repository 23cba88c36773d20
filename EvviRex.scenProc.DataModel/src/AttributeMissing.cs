/*
 * Stands for an attribute a feature does not have: accessors return the caller's default or an
 * empty string, and every comparison operator returns false whatever the right side.
 */
namespace EvviRex.scenProc.DataModel
{
    public class AttributeMissing : AttributeValue
    {

        #region Public methods 

        public override double DoubleValue(double def = 0)
        {
            return def;
        }

        public override int IntegerValue(int def = 0)
        {
            return def;
        }

        public override string StringValue()
        {
            return string.Empty;
        }

        #endregion

        #region Operators

        /// <summary>
        /// Both == and != are false, so a missing attribute never passes an equality or inequality
        /// filter, not even against "*".
        /// </summary>
        public static bool operator ==(AttributeMissing lhs, object rhs)
        {
            return false;
        }

        public static bool operator !=(AttributeMissing lhs, object rhs)
        {
            return false;
        }

        public static bool operator >(AttributeMissing lhs, object rhs)
        {
            return false;
        }

        public static bool operator >=(AttributeMissing lhs, object rhs)
        {
            return false;
        }

        public static bool operator <(AttributeMissing lhs, object rhs)
        {
            return false;
        }

        public static bool operator <=(AttributeMissing lhs, object rhs)
        {
            return false;
        }

        /// <summary>
        /// Equals returns true for any object, and the hash is a constant.
        /// </summary>
        public override bool Equals(object obj)
        {
            return true;
        }

        public override int GetHashCode()
        {
            return 1;
        }

        #endregion 
    }

}
