/*
 * Abstract base for attribute values, each readable as text, integer or double with a caller
 * default.
 */
namespace EvviRex.scenProc.DataModel
{
    public abstract class AttributeValue
    {
        #region Public methods

        public abstract string StringValue();
        public abstract int IntegerValue(int def = 0);
        public abstract double DoubleValue(double def = 0.0);

        #endregion
    }
}
