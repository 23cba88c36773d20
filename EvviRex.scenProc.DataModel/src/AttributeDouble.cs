/*
 * Wraps a double attribute value so feature filters can compare and combine it with plain numbers,
 * other attribute wrappers and the wildcard string. Each operator takes an object on the right and
 * picks a branch by its runtime type, and arithmetic always returns a new instance. An instance
 * built without a value is marked null: every comparison on it, including inequality, yields
 * false, while its accessors still report 0.0.
 */
using System;

namespace EvviRex.scenProc.DataModel
{
    public class AttributeDouble : AttributeValue
    {
        /// <summary>
        /// Set only by the parameterless constructor; the comparison operators test it first, but
        /// the arithmetic operators and accessors ignore it.
        /// </summary>
        private readonly bool _isNull;
        private readonly double _value;

        #region Public methods

        /// <summary>
        /// The def argument is ignored; a null-marked instance returns 0.0.
        /// </summary>
        public override double DoubleValue(double def = 0.0)
        {
            return _value;
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5 gives 2 and 3.5
        /// gives 4.
        /// </summary>
        public override int IntegerValue(int def = 0)
        {
            return Convert.ToInt32(_value);
        }

        /// <summary>
        /// Always four decimals in the current culture, so 1.23456 gives 1.2346.
        /// </summary>
        public override string StringValue()
        {
            return _value.ToString("0.0000");
        }

        #endregion

        #region Constructors

        public AttributeDouble(double val)
        {
            _value = val;
            _isNull = false;
        }

        public AttributeDouble()
        {
            _value = 0.0;
            _isNull = true;
        }

        #endregion

        #region Operators

        /// <summary>
        /// Numbers and AttributeInteger compare by value, the string "*" matches any non-null
        /// value, and every other right side, including other strings and null, gives false.
        /// Example: a value of 3.0 equals the int 3.
        /// </summary>
        public static bool operator ==(AttributeDouble lhs, object rhs)
        {
            if (lhs._isNull)
                return false;

            if (rhs is double)
                return lhs.DoubleValue() == (double)rhs;

            if (rhs is int)
                return lhs.DoubleValue() == (int)rhs;

            if (rhs is string && (string)rhs == "*")
                return true;

            if (rhs is AttributeDouble)
                return lhs.DoubleValue() == ((AttributeDouble)rhs).DoubleValue();

            if (rhs is AttributeInteger)
                return lhs.DoubleValue() == ((AttributeInteger)rhs).IntegerValue();

            return false;
        }

        /// <summary>
        /// Numeric right sides negate the equality test; AttributeString and AttributeMissing give
        /// false, and any other object, such as a plain string, gives true.
        /// </summary>
        public static bool operator !=(AttributeDouble lhs, object rhs)
        {
            if (lhs._isNull)
                return false;

            if (rhs is double)
                return !(lhs == (double)rhs);

            if (rhs is int)
                return !(lhs == (int)rhs);

            if (rhs is AttributeDouble)
                return !(lhs == ((AttributeDouble)rhs).DoubleValue());

            if (rhs is AttributeInteger)
                return !(lhs == ((AttributeInteger)rhs).IntegerValue());

            if (rhs is AttributeString) return false;
            if (rhs is AttributeMissing) return false;

            return true;
        }

        /// <summary>
        /// An AttributeDouble or AttributeInteger right side compares by value and strings give
        /// false; otherwise rhs must be a boxed int or double, as any other type makes the unboxing
        /// cast throw InvalidCastException. The three operators below follow the same order.
        /// </summary>
        public static bool operator >(AttributeDouble lhs, object rhs)
        {
            if (lhs._isNull)
                return false;

            if (rhs is AttributeDouble)
                return lhs.DoubleValue() > ((AttributeDouble)rhs).DoubleValue();

            if (rhs is AttributeInteger)
                return lhs.DoubleValue() > ((AttributeInteger)rhs).IntegerValue();

            if (rhs is AttributeString || rhs is string)
                return false;

            if (rhs is int)
            {
                int val = (int)rhs;
                return lhs.DoubleValue() > val;
            }

            return lhs.DoubleValue() > (double)rhs;
        }

        public static bool operator <(AttributeDouble lhs, object rhs)
        {
            if (lhs._isNull)
                return false;

            if (rhs is AttributeDouble) 
                return lhs.DoubleValue() < ((AttributeDouble)rhs).DoubleValue();

            if (rhs is AttributeInteger)
                return lhs.DoubleValue() < ((AttributeInteger)rhs).IntegerValue();

            if (rhs is AttributeString || rhs is string)
                return false;

            if (rhs is int)
            {
                int val = (int)rhs;
                return lhs.DoubleValue() < val;
            }

            return lhs.DoubleValue() < (double)rhs;
        }

        public static bool operator >=(AttributeDouble lhs, object rhs)
        {
            if (lhs._isNull)
                return false;

            if (rhs is AttributeDouble )
                return lhs.DoubleValue() >= ((AttributeDouble)rhs).DoubleValue();

            if (rhs is AttributeInteger)
                return lhs.DoubleValue() >= ((AttributeInteger)rhs).IntegerValue();

            if (rhs is AttributeString || rhs is string)
                return false;

            if (rhs is int)
            {
                int val = (int)rhs;
                return lhs.DoubleValue() >= val;
            }

            return lhs.DoubleValue() >= (double)rhs;
        }

        public static bool operator <=(AttributeDouble lhs, object rhs)
        {
            if (lhs._isNull)
                return false;

            if (rhs is AttributeDouble)
                return lhs.DoubleValue() <= ((AttributeDouble)rhs).DoubleValue();

            if (rhs is AttributeInteger)
                return lhs.DoubleValue() <= ((AttributeInteger)rhs).IntegerValue();

            if (rhs is AttributeString || rhs is string)
                return false;

            if (rhs is int)
            {
                int val = (int)rhs;
                return lhs.DoubleValue() <= val;
            }

            return lhs.DoubleValue() <= (double)rhs;
        }

        /// <summary>
        /// The sum is a new non-null instance even if lhs is null-marked; rhs must be an
        /// AttributeDouble or a boxed double, so an int such as 2 throws InvalidCastException on
        /// unboxing. Subtraction, multiplication and division below follow the same rule.
        /// </summary>
        public static AttributeDouble operator +(AttributeDouble lhs, object rhs)
        {
            if (rhs is AttributeDouble)
                return new AttributeDouble(lhs.DoubleValue() + ((AttributeDouble)rhs).DoubleValue());

            return new AttributeDouble(lhs.DoubleValue() + (double)rhs);
        }

        public static AttributeDouble operator -(AttributeDouble lhs, object rhs)
        {
            if (rhs is AttributeDouble)
                return new AttributeDouble(lhs.DoubleValue() - ((AttributeDouble)rhs).DoubleValue());

            return new AttributeDouble(lhs.DoubleValue() - (double)rhs);
        }

        public static AttributeDouble operator *(AttributeDouble lhs, object rhs)
        {
            if (rhs is AttributeDouble)
                return new AttributeDouble(lhs.DoubleValue() * ((AttributeDouble)rhs).DoubleValue());

            return new AttributeDouble(lhs.DoubleValue() * (double)rhs);
        }

        /// <summary>
        /// Division follows IEEE rules, so 1.0 / 0.0 yields positive infinity rather than an
        /// exception.
        /// </summary>
        public static AttributeDouble operator /(AttributeDouble lhs, object rhs)
        {
            if (rhs is AttributeDouble)
                return new AttributeDouble(lhs.DoubleValue() / ((AttributeDouble)rhs).DoubleValue());

            return new AttributeDouble(lhs.DoubleValue() / (double)rhs);
        }

        /// <summary>
        /// Only an AttributeDouble or a boxed double can be equal; an int or AttributeInteger gives
        /// false here even though the == operator compares them by value.
        /// </summary>
        public override bool Equals(object obj)
        {
            var dobj = obj as AttributeDouble;
            if (dobj is not null)
                return this == dobj;
            if (obj is double)
                return this == obj;

            return false;
        }

        /// <summary>
        /// Hashes the stored value, so equal values hash alike; a null-marked instance hashes as
        /// 0.0.
        /// </summary>
        public override int GetHashCode()
        {
            return this.DoubleValue().GetHashCode();
        }

        #endregion
    }
}
