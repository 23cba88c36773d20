/*
 * Wraps an int attribute value for feature filters, with comparison and arithmetic operators that
 * accept a right side of any type and branch on its runtime type. Addition, subtraction,
 * multiplication and modulo stay integral and return a new AttributeInteger, while division widens
 * to AttributeDouble. An instance built without a value is marked null, so every comparison on it
 * yields false, including inequality, while its accessors still return 0.
 */
using System;

namespace EvviRex.scenProc.DataModel
{
    public class AttributeInteger : AttributeValue
    {
        /// <summary>
        /// Set only by the parameterless constructor and read only by the comparison operators.
        /// </summary>
        private readonly bool _isNull;
        private readonly int _value;

        #region Public methods

        /// <summary>
        /// The def argument is ignored; the conversion to double is exact for every int.
        /// </summary>
        public override double DoubleValue(double def = 0)
        {
            return Convert.ToDouble(_value);
        }

        public override int IntegerValue(int def = 0)
        {
            return _value;
        }

        public override string StringValue()
        {
            return _value.ToString();
        }

        #endregion

        #region Constructors

        public AttributeInteger(int val)
        {
            _value = val;
            _isNull = false;
        }

        public AttributeInteger()
        {
            _value = 0;
            _isNull = true;
        }

        #endregion

        #region Operators

        /// <summary>
        /// Matches a boxed int or double, an AttributeInteger or AttributeDouble by numeric value,
        /// and the string "*" as a wildcard; anything else, including other strings and null, gives
        /// false. Example: 4 equals the double 4.0 but not 4.5.
        /// </summary>
        public static bool operator ==(AttributeInteger lhs, object rhs)
        {
            if (lhs._isNull)
                return false;

            if (rhs is int)
                return lhs.IntegerValue() == (int)rhs;

            if (rhs is double)
                return lhs.IntegerValue() == (double)rhs;
            
            if (rhs is string && (string)rhs == "*")
                return true;

            if (rhs is AttributeInteger)
                return lhs.IntegerValue() == ((AttributeInteger)rhs).IntegerValue();

            if (rhs is AttributeDouble)
                return lhs.IntegerValue() == ((AttributeDouble)rhs).DoubleValue();

            return false;
        }

        /// <summary>
        /// Numeric right sides negate the equality test, while any string, AttributeString or
        /// AttributeMissing gives false, so "*" is never unequal. Any other object gives true.
        /// </summary>
        public static bool operator !=(AttributeInteger lhs, object rhs)
        {
            if (lhs._isNull)
                return false;

            if (rhs is int)
                return !(lhs == (int)rhs);

            if (rhs is double)
                return !(lhs == (double)rhs);

            if (rhs is AttributeInteger)
                return !(lhs == ((AttributeInteger)rhs).IntegerValue());

            if (rhs is AttributeDouble)
                return !(lhs == ((AttributeDouble)rhs).DoubleValue());

            if (rhs is AttributeString || rhs is string) return false;

            if (rhs is AttributeMissing) return false;

            return true;
        }

        /// <summary>
        /// Attribute wrappers compare by value and strings give false; a remaining right side must
        /// be a boxed double or int, since the final unboxing cast throws InvalidCastException for
        /// any other type, such as a long. The three operators below repeat this order.
        /// </summary>
        public static bool operator >(AttributeInteger lhs, object rhs)
        {
            if (lhs._isNull)
                return false;

            if (rhs is AttributeInteger)
                return lhs.IntegerValue() > ((AttributeInteger)rhs).IntegerValue();

            if (rhs is AttributeDouble)
                return lhs.IntegerValue() > ((AttributeDouble)rhs).DoubleValue();

            if (rhs is AttributeString || rhs is string)
                return false;

            if (rhs is double)
            {
                var val = (double)rhs;
                return lhs.IntegerValue() > val;
            }

            return lhs.IntegerValue() > (int)rhs;
        }

        public static bool operator <(AttributeInteger lhs, object rhs)
        {
            if (lhs._isNull)
                return false;

            if (rhs is AttributeInteger)
                return lhs.IntegerValue() < ((AttributeInteger)rhs).IntegerValue();

            if (rhs is AttributeDouble)
                return lhs.IntegerValue() < ((AttributeDouble)rhs).DoubleValue();

            if (rhs is AttributeString || rhs is string)
                return false;

            if (rhs is double)
            {
                var val = (double)rhs;
                return lhs.IntegerValue() < val;
            }

            return lhs.IntegerValue() < (int)rhs;
        }

        public static bool operator >=(AttributeInteger lhs, object rhs)
        {
            if (lhs._isNull)
                return false;

            if (rhs is AttributeInteger)
                return lhs.IntegerValue() >= ((AttributeInteger)rhs).IntegerValue();

            if (rhs is AttributeDouble)
                return lhs.IntegerValue() >= ((AttributeDouble)rhs).DoubleValue();

            if (rhs is AttributeString || rhs is string)
                return false;

            if (rhs is double)
            {
                var val = (double)rhs;
                return lhs.IntegerValue() >= val;
            }

            return lhs.IntegerValue() >= (int)rhs;
        }

        public static bool operator <=(AttributeInteger lhs, object rhs)
        {
            if (lhs._isNull)
                return false;

            if (rhs is AttributeInteger)
                return lhs.IntegerValue() <= ((AttributeInteger)rhs).IntegerValue();

            if (rhs is AttributeDouble)
                return lhs.IntegerValue() <= ((AttributeDouble)rhs).DoubleValue();

            if (rhs is AttributeString || rhs is string)
                return false;

            if (rhs is double)
            {
                var val = (double)rhs;
                return lhs.IntegerValue() <= val;
            }

            return lhs.IntegerValue() <= (int)rhs;
        }

        /// <summary>
        /// Takes an AttributeInteger or a boxed int and returns a new non-null instance; a double
        /// right side such as 1.5 throws InvalidCastException rather than widening. Subtraction,
        /// multiplication and modulo below work the same way.
        /// </summary>
        public static AttributeInteger operator +(AttributeInteger lhs, object rhs)
        {
            if (rhs is AttributeInteger)
                return new AttributeInteger(lhs.IntegerValue() + ((AttributeInteger)rhs).IntegerValue());

            return new AttributeInteger(lhs.IntegerValue() + (int)rhs);
        }

        public static AttributeInteger operator -(AttributeInteger lhs, object rhs)
        {
            if (rhs is AttributeInteger)
                return new AttributeInteger(lhs.IntegerValue() - ((AttributeInteger)rhs).IntegerValue());

            return new AttributeInteger(lhs.IntegerValue() - (int)rhs);
        }

        public static AttributeInteger operator *(AttributeInteger lhs, object rhs)
        {
            if (rhs is AttributeInteger)
                return new AttributeInteger(lhs.IntegerValue() * ((AttributeInteger)rhs).IntegerValue());

            return new AttributeInteger(lhs.IntegerValue() * (int)rhs);
        }

        /// <summary>
        /// Always widens both sides to double before dividing, so 7 / 2 gives 3.5 and a zero
        /// divisor gives infinity or NaN instead of an exception. Unlike the other arithmetic
        /// operators it also accepts AttributeDouble and boxed double.
        /// </summary>
        public static AttributeDouble operator /(AttributeInteger lhs, object rhs)
        {
            if (rhs is AttributeInteger)
                return new AttributeDouble(lhs.DoubleValue() / ((AttributeInteger)rhs).DoubleValue());

            if (rhs is AttributeDouble)
                return new AttributeDouble(lhs.DoubleValue() / ((AttributeDouble)rhs).DoubleValue());

            if (rhs is int)
                return new AttributeDouble(lhs.DoubleValue() / (int)rhs);

            return new AttributeDouble(lhs.DoubleValue() / (double)rhs);
        }

        /// <summary>
        /// Integer remainder keeps the sign of the dividend, so -7 % 3 gives -1, and a zero divisor
        /// throws DivideByZeroException.
        /// </summary>
        public static AttributeInteger operator %(AttributeInteger lhs, object rhs)
        {
            if (rhs is AttributeInteger)
                return new AttributeInteger(lhs.IntegerValue() % ((AttributeInteger)rhs).IntegerValue());

            return new AttributeInteger(lhs.IntegerValue() % (int)rhs);
        }
        
        /// <summary>
        /// Only an AttributeInteger or a boxed int can be equal; a double or AttributeDouble gives
        /// false here although == compares them by value.
        /// </summary>
        public override bool Equals(object obj)
        {
            var aobj = obj as AttributeInteger;
            if (aobj is not null)
                return this == aobj;
            if (obj is int)
                return this == obj;

            return false;
        }

        /// <summary>
        /// Hashes the stored int; a null-marked instance hashes as 0.
        /// </summary>
        public override int GetHashCode()
        {
            return this.IntegerValue().GetHashCode();
        }

        #endregion
    }
}
