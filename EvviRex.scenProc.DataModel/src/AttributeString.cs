/*
 * Wraps a text attribute value, converting it to numbers on demand and comparing it against
 * patterns in which a leading or trailing "*" acts as a wildcard. An instance built without a
 * value is marked null and holds an empty string; it matches nothing under == and is unequal only
 * to "*".
 */
using System;
using System.Globalization;

namespace EvviRex.scenProc.DataModel
{
    public class AttributeString : AttributeValue
    {

        private readonly bool _isNull;
        private readonly string _value;

        #region Public methods 

        public override double DoubleValue(double def = 0)
        {
            // Parses with the invariant culture and returns def on failure.
            if (!double.TryParse(_value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value))
                value = def;
            return value;
        }

        /// <summary>
        /// Uses the current culture and integer style, so "12.0" or "1,000" fail and return def.
        /// </summary>
        public override int IntegerValue(int def = 0)
        {
            if (!int.TryParse(_value, out int value))
                value = def;
            return value;
        }

        public override string StringValue()
        {
            return _value;
        }

        #endregion

        #region Constructors

        public AttributeString(string val)
        {
            _value = val;
            _isNull = false;
        }

        public AttributeString()
        {
            _value = string.Empty;
            _isNull = true;
        }

        #endregion

        #region Operators
        
        /// <summary>
        /// A right side that is neither a string nor an AttributeString gives false. Patterns: "*"
        /// matches all, "*ROAD*" tests containment, "*ROAD" the end, "ROAD*" the start, and
        /// anything else must match exactly; Trim removes every leading and trailing asterisk.
        /// Example: "MAINROAD" == "*ROAD" is true.
        /// </summary>
        public static bool operator ==(AttributeString lhs, object rhs)
        {
            if (lhs is null)
                return rhs is null;
            if (lhs._isNull)
                return false;

            string rtext
                ;
            if (rhs is string)
                rtext = rhs as string;
            else if (rhs is AttributeString)
                rtext = (rhs as AttributeString).StringValue();
            else
                return false;

            if (rtext == "*")
                return true;

            if (rtext.StartsWith("*") && rtext.EndsWith("*"))
                return lhs.StringValue().Contains(rtext.Trim('*'));

            if (rtext.StartsWith("*"))
                return lhs.StringValue().EndsWith(rtext.Trim('*'));

            if (rtext.EndsWith("*"))
                return lhs.StringValue().StartsWith(rtext.Trim('*'));

            return lhs.StringValue() == rtext;
        }

        /// <summary>
        /// For a string or AttributeString this negates the pattern match, so "ROADS" != "ROAD*" is
        /// false, and "*" is never unequal for a valued instance. Other right sides give true,
        /// except AttributeMissing.
        /// </summary>
        public static bool operator !=(AttributeString lhs, object rhs)
        {
            if (lhs is null)
                return rhs is not null;
            if (lhs._isNull)
            {
                if (rhs is string && (string)rhs == "*")
                    return true;
                return false;
            }

            string rtext;
            if (rhs is string)
                rtext = rhs as string;
            else if (rhs is AttributeString)
                rtext = (rhs as AttributeString).StringValue();
            else
            {
                if (rhs is AttributeMissing) return false;
                return true;
            }

            if (rtext == "*") return false;

            return !(lhs == rtext);
        }

        /// <summary>
        /// Delegates to ==, so Equals also honors wildcards and a string pattern such as "A*"
        /// equals "ABC".
        /// </summary>
        public override bool Equals(object obj)
        {
            var sobj = obj as AttributeString;
            if (sobj is not null)
                return this == sobj;

            var sobj2 = obj as string;
            if (sobj2 != null)
                return this == sobj2;

            return false;
        }

        public override int GetHashCode()
        {
            return this.StringValue().GetHashCode();
        }

        #endregion 
    }

}
