/*
 * Applies System.Math operations to AttributeInteger and AttributeDouble values by unwrapping them
 * with IntegerValue or DoubleValue. This lets attribute expressions call absolute value, floor and
 * ceiling, trigonometry, pi, min and max. The integer overloads return int; all others return
 * double.
 */
using System;

namespace EvviRex.scenProc.DataModel;

public static class MathFunc
{
    public static int Abs(AttributeInteger val)
    {
        // Math.Abs throws OverflowException for int.MinValue.
        return Math.Abs(val.IntegerValue());
    }

    public static double Abs(AttributeDouble val)
    {
        return Math.Abs(val.DoubleValue());
    }

    public static double Floor(AttributeDouble val)
    {
        return Math.Floor(val.DoubleValue());
    }

    public static double Ceiling(AttributeDouble val)
    {
        return Math.Ceiling(val.DoubleValue());
    }

    /// <summary>
    /// Angles are in radians, as System.Math expects.
    /// </summary>
    public static double Sin(AttributeDouble val)
    {
        return Math.Sin(val.DoubleValue());
    }

    public static double Cos(AttributeDouble val)
    {
        return Math.Cos(val.DoubleValue());
    }

    public static double Tan(AttributeDouble val)
    {
        return Math.Tan(val.DoubleValue());
    }

    public static double Pi()
    {
        return Math.PI;
    }

    public static double Min(AttributeDouble val1, AttributeDouble val2)
    {
        return Math.Min(val1.DoubleValue(), val2.DoubleValue());
    }

    public static double Max(AttributeDouble val1, AttributeDouble val2)
    {
        return Math.Max(val1.DoubleValue(), val2.DoubleValue());
    }

    public static int Min(AttributeInteger val1, AttributeInteger val2)
    {
        return Math.Min(val1.IntegerValue(), val2.IntegerValue());
    }

    public static int Max(AttributeInteger val1, AttributeInteger val2)
    {
        return Math.Max(val1.IntegerValue(), val2.IntegerValue());
    }
}
