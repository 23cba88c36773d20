/*
 * Stores a feature's attributes as raw int, double or string values keyed by category and wraps
 * them in AttributeValue objects on read. Every add first registers the category and its type in
 * the shared AttributeSummaryDictionary, then stores the value through SetAttributeValue. A
 * category not stored here is handed to the subclass's GetSpecialAttributes, so a subclass can
 * supply values for categories it does not store. Category names may carry a type prefix such as
 * "Integer;LANES", which the static helpers split apart.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace EvviRex.scenProc.DataModel
{
    public abstract class Attributes
    {
        /// <summary>
        /// GetAttribute reads back only boxed int, double or string; any other stored type makes it
        /// throw.
        /// </summary>
        private readonly Dictionary<string, object> attributes;

        public abstract AttributeValue GetSpecialAttributes(string category);

        #region Constructors

        protected Attributes()
        {
            attributes = new Dictionary<string, object>();
        }

        #endregion

        /// <summary>
        /// Integer text goes through decimal and is floored: "3.7" stores 3, "-3.2" stores -4 and
        /// "1,000" stores 1000, while text outside the int range makes the cast throw
        /// OverflowException and unparsable text stores 0. The append flag is honored only for the
        /// string type.
        /// </summary>
        public void AddAttribute(string category, string value, AttributeType type, bool append = false)
        {
            AttributeSummaryDictionary.Instance.AddAttribute(category, type);

            if (type == AttributeType.Integer)
            {
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out var dvalue))
                {
                    var ivalue = (int)Math.Floor(dvalue);
                    SetAttributeValue(category, ivalue);
                }
                else
                {
                    SetAttributeValue(category, 0);
                }
            }
            else if (type == AttributeType.Double)
            {
                // Unparsable text stores 0.0. Parsing uses the invariant culture.
                if (double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var dvalue))
                    SetAttributeValue(category, dvalue);
                else
                    SetAttributeValue(category, 0.0);
            }
            else
                SetAttributeValue(category, value, append);
        }

        /// <summary>
        /// Re-dispatches to the object overload with the unwrapped string, int or double; a
        /// null-marked wrapper stores its 0, 0.0 or empty string, and AttributeMissing throws
        /// NotSupportedException.
        /// </summary>
        public void AddAttribute(string category, AttributeValue value)
        {
            if (value is AttributeString)
                AddAttribute(category, value.StringValue());
            else if (value is AttributeInteger)
                AddAttribute(category, value.IntegerValue());
            else if (value is AttributeDouble)
                AddAttribute(category, value.DoubleValue());
            else
                throw new NotSupportedException("Unsupported attribute type");
        }

        /// <summary>
        /// Widens byte and short to int and float to double before choosing the summary type; any
        /// other type, such as long or bool, is registered as String but stored unconverted, and
        /// GetAttribute later throws NotSupportedException for it.
        /// </summary>
        public void AddAttribute(string category, object value)
        {
            Type t = value.GetType();
            if (t == typeof(byte) || t == typeof(short))
            {
                value = Convert.ToInt32(value);
                t = typeof(int);
            }
            else if (t == typeof(float))
            {
                value = Convert.ToDouble(value);
                t = typeof(double);
            }

            AttributeType type = AttributeType.String;
            if (t == typeof(int) || t == typeof(short) || t == typeof(byte))
                type = AttributeType.Integer;
            else if (t == typeof(double) || t == typeof(float))
                type = AttributeType.Double;

            AttributeSummaryDictionary.Instance.AddAttribute(category, type);

            SetAttributeValue(category, value);
        }

        /// <summary>
        /// Inserts or overwrites; with append, the old and new values are joined as text with ";",
        /// so "A" then "B" stores "A;B".
        /// </summary>
        private void SetAttributeValue(string category, object value, bool append = false)
        {
            if (!HasAttribute(category))
                attributes.Add(category, value);
            else
            {
                if (append) attributes[category] = attributes[category] + ";" + value;
                else attributes[category] = value;
            }
        }

        public void RemoveAttribute(string category)
        {
            if (HasAttribute(category))
                attributes.Remove(category);
        }

        public bool HasAttribute(string category)
        {
            return attributes.ContainsKey(category);
        }

        /// <summary>
        /// Lists the same nineteen names that AttributeSummaryDictionary seeds.
        /// </summary>
        public static bool IsSpecialCategory(string category)
        {
            if(category == "FTYPE" || category == "FRAND" || 
               category == "FNUMVERT" || category == "FMAXSIDE" || category == "FMINSIDE" || 
               category == "FAREA" || category == "FAREARAT" || category == "FLENGTH" || category == "FWIDTH" || 
               category == "FHEADING" || category == "FCIRCUM" || category == "FRATIO" || category == "FNUMPERPANG" || category == "FNUMNOTPAR" || category == "FCONVEX" ||
               category == "FROMFILE" || category == "FROMPATH" || category == "FLAYER" ||
               category == "FSHAPE")
                return true;

            return false;
        }

        /// <summary>
        /// Types agree with the seeded summaries; any other category maps to AttributeMissing.
        /// </summary>
        public static Type GetSpecialAttributesType(string category)
        {
            if (category == "FNUMVERT" || category == "FNUMPERPANG" || category == "FNUMNOTPAR" || category == "FCONVEX")
                return typeof(AttributeInteger);

            if (category == "FRAND" || category == "FMAXSIDE" || category == "FMINSIDE" ||
               category == "FAREA" || category == "FAREARAT" || category == "FLENGTH" || category == "FWIDTH" ||
               category == "FHEADING" || category == "FCIRCUM" || category == "FRATIO")
                return typeof(AttributeDouble);

            if (category == "FTYPE" || category == "FLAYER" || category == "FROMFILE" || category == "FROMPATH" || category == "FSHAPE")
                return typeof(AttributeString);

            return typeof(AttributeMissing);
        }

        /// <summary>
        /// Stored values win over special attributes with the same name; only unstored categories
        /// reach GetSpecialAttributes.
        /// </summary>
        public AttributeValue GetAttribute(string category)
        {
            if (HasAttribute(category))
            {
                object o = attributes[category];
                if (o is string)
                    return new AttributeString(o as string);
                if (o is int)
                    return new AttributeInteger((int)o);
                if (o is double)
                    return new AttributeDouble((double)o);

                throw new NotSupportedException("Unsupported attribute type");
            }

            return GetSpecialAttributes(category);
        }

        /// <summary>
        /// The ten special names come first, then the stored keys; a stored key with one of those
        /// names appears twice.
        /// </summary>
        public List<string> GetAttributes(bool includeSpecialAttributes)
        {
            List<string> res = new List<string>();
            if (includeSpecialAttributes)
            {
                res.Add("FWIDTH");
                res.Add("FLENGTH");
                res.Add("FHEADING");
                res.Add("FCIRCUM");
                res.Add("FAREA");
                res.Add("FAREARAT");
                res.Add("FRAND");
                res.Add("FSHAPE");
                res.Add("FMINSIDE");
                res.Add("FMAXSIDE");
            }

            foreach (string category in this.attributes.Keys)
                res.Add(category);

            return res;
        }

        /// <summary>
        /// Goes through the public object overload, so each copied category is also registered in
        /// the summary catalog and overwrites any value the target holds; special attributes are
        /// not copied.
        /// </summary>
        public void CopyAttributesTo(Attributes toAttributes)
        {
            foreach (var attr in this.attributes)
                toAttributes.AddAttribute(attr.Key, attr.Value);
        }

        /// <summary>
        /// For "Double;HEIGHT" this returns "HEIGHT"; only the second segment is taken, so "a;b;c"
        /// gives "b".
        /// </summary>
        public static string GetCategoryName(string category)
        {
            if (category.Contains(";"))
                return category.Split(';')[1];
            return category;
        }

        /// <summary>
        /// The prefix before the first ";" must parse as an AttributeType, case-sensitively, so
        /// "Integer;LANES" gives Integer; otherwise String is returned.
        /// </summary>
        public static AttributeType GetCategoryAttributeType(string category)
        {
            if (category.Contains(";") && Enum.TryParse(category.Split(';')[0], out AttributeType type))
                return type;
            return AttributeType.String;
        }
    }
}
