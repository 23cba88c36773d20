/*
 * Collects what is known about one attribute across features: its type, description, and either
 * the numeric range seen so far or the sorted set of distinct text values. SetDefaultPrecision
 * seeds Min and Max with inverted extremes so the first AddValue sets both, and ToString treats
 * values still at those extremes as an empty range.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace EvviRex.scenProc.DataModel;

public class AttributeSummary {
    
    public string Name { get; set; }
    public string Description { get; set; }
    public object? Min { get; set; }
    public object? Max { get; set; }
    public AttributeType AttributeType { get; set; }
    public List<string> PossibleValues { get; set; }
    public int Precision { get; set; }
    public int Length { get; set; }

    /// <summary>
    /// The description defaults to the name.
    /// </summary>
    public AttributeSummary(string name, AttributeType type) : this(name, type, name) { }

    public AttributeSummary(string name, AttributeType type, string description)
    {
        Name = name;
        Description = description;
        AttributeType = type;
        PossibleValues = [];
        SetDefaultPrecision(type);
    }

    /// <summary>
    /// Maps the enum to the matching AttributeValue class; any type other than Double or Integer
    /// gives AttributeString.
    /// </summary>
    public Type Type
    {
        get
        {
            if (AttributeType == AttributeType.Double)
                return typeof(AttributeDouble);
            if (AttributeType == AttributeType.Integer)
                return typeof(AttributeInteger);
            return typeof(AttributeString);
        }
    }

    /// <summary>
    /// Integers start with Min at int.MaxValue and Max at int.MinValue, doubles likewise with their
    /// extremes; the string branch leaves Min and Max as they were.
    /// </summary>
    public void SetDefaultPrecision(AttributeType type)
    {
        switch (type)
        {
            case AttributeType.Integer:
                Min = int.MaxValue;
                Max = int.MinValue;
                Precision = 0;
                Length = 16;
                break;
            case AttributeType.Double:
                Min = double.MaxValue;
                Max = double.MinValue;
                Precision = 8;
                Length = 24;
                break;
            default:
                Precision = 0;
                Length = 64;
                break;
        }
    }

    public override string ToString() {
        string res;
        if (AttributeType == AttributeType.String || (Min is int && (int)Min == int.MaxValue && (int)Max == int.MinValue) || (Max is double && (double)Min == double.MaxValue && (double)Max == double.MinValue))
            res = $"Name: {Name}   Type: {this.AttributeType}";
        else
            res = $"Name: {Name}   Type: {this.AttributeType}   Min: {Min}   Max: {Max}";
        res += "\r\nDescription: " + Description + "\r\n";
        foreach (string possibleValue in PossibleValues)
            res += "\r\n    " + possibleValue;
        return res;
    }

    /// <summary>
    /// Min and Max must already hold a boxed int or double matching the type, as
    /// SetDefaultPrecision leaves them, else unboxing throws. Unparsable text counts as 0, because
    /// TryParse sets its out value to 0 on failure. Trace: from the extremes, adding 5 then -2
    /// gives Min -2 and Max 5.
    /// </summary>
    public void AddValue(object value)
    {
        switch (AttributeType) {
            case AttributeType.Integer: {
                int ivalue = 0;
                if (value is string sval)
                    int.TryParse(sval, out ivalue);
                else
                    ivalue = Convert.ToInt32(value);

                Min = Math.Min((int)Min!, ivalue);
                Max = Math.Max((int)Max!, ivalue);
                break;
            }
            case AttributeType.Double: {
                double dvalue = 0;
                if (value is string sval)
                    double.TryParse(sval, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dvalue);
                else
                    dvalue = Convert.ToDouble(value);

                Min = Math.Min((double)Min!, dvalue);
                Max = Math.Max((double)Max!, dvalue);
                break;
            }
            default: {
                string strVal = value as string;
                // Keeps values distinct and sorted after each insert, so FTYPE lists LINE, POINT,
                // POLYGON, RASTER.
                if (!PossibleValues.Contains(strVal))
                {
                    PossibleValues.Add(strVal);
                    PossibleValues.Sort();
                }

                break;
            }
        }
    }
}
