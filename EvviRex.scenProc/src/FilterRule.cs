/*
 * Turns strings of the form attribute, operator, value into one of four rule subclasses, each of
 * which tests a BaseFeature's attribute against the stored value. Parse picks the subclass and
 * fills Attribute and Value. Matches then reads the feature's value through GetAttribute, which
 * keeps only the text before the first ';'. The equal and not-equal rules accept '*' at the start
 * or end of the value, while the greater and smaller rules compare numerically and count equality
 * as a match.
 */
using System;
using System.Linq;
using EvviRex.Utils;

namespace EvviRex.scenProc
{
    /// <summary>
    /// Filter expression "attribute op value". The operator is chosen by priority: '!' over '=',
    /// over '&gt;', with '&lt;' as the fallback. So both "a!=b" and "a!b" parse as not-equal.
    /// </summary>
    public abstract class FilterRule
    {
        public string Attribute { get; set; }
        public string Value { get; set; }

        public static FilterRule Parse(string ruleString)
        {
            FilterRule result;
            if (ruleString.Contains("!"))
                result = new FilterRuleNotEqual();
            else if (ruleString.Contains("="))
                result = new FilterRuleEqual();
            else if (ruleString.Contains(">"))
                result = new FilterRuleGreater();
            else
                result = new FilterRuleSmaller();
            // Splitting on every operator ("!=" taken as one) leaves Value null when the string
            // yields other than two tokens.
            string[] tokenized = ruleString.Split(new string[] { "!=", ">", "<", "!", "=" }, StringSplitOptions.None);
            // Attribute is the trimmed text before the first operator, so "height > 10" gives
            // Attribute "height" and Value "10".
            result.Attribute = tokenized[0].Trim();
            if (tokenized.Length == 2)
            {
                result.Value = tokenized[1].Trim();
            }           
            return result;
        }

        public abstract bool Matches(BaseFeature feat);
        
        /// <summary>
        /// Returns the feature's value as text cut at the first ';', so a stored "12;15" compares
        /// as "12".
        /// </summary>
        internal string GetAttribute(BaseFeature feat)
        {
            string val = feat.GetAttribute(Attribute).StringValue();
            if (val.Contains(";"))
            {
               // the first number
                val = val.Split(';')[0];
            }
            return val;
        }

        internal string StripWildcard(string value)
        {
            // Trim removes every leading and trailing '*', so "*road*" becomes "road", while
            // asterisks inside the text stay.
            return value.Trim(new char[] { '*' });
        }
    }

    public class FilterRuleEqual : FilterRule
    {
        public override bool Matches(BaseFeature feat)
        {
            // A feature without the attribute fails unless the name is a special category, which
            // still goes through GetAttribute.
            if (!feat.HasAttribute(this.Attribute) && !BaseFeature.IsSpecialCategory(Attribute)) return false;
            string attr = GetAttribute(feat);
            // A value of "*" matches anything, "*x*" tests containment, "*x" tests the suffix and
            // "x*" tests the prefix.
            if (Value.Contains("*"))
            {
                string cmp = StripWildcard(Value);
                if (Value == "*") return true;
                if (Value.StartsWith("*") && Value.EndsWith("*"))
                    return attr.Contains(cmp);
                else if (Value.StartsWith("*"))
                    return attr.EndsWith(cmp);
                else
                    return attr.StartsWith(cmp);
            }
            else
            {
                // The string == comparison is ordinal and case-sensitive.
                return attr == Value;
            }
        }
    }
    public class FilterRuleNotEqual : FilterRule
    {
        public override bool Matches(BaseFeature feat)
        {
            // This is the inverse of FilterRuleEqual: a missing attribute counts as a match and
            // "*" matches nothing.
            if (!feat.HasAttribute(this.Attribute) && !BaseFeature.IsSpecialCategory(Attribute)) return true;
            string attr = GetAttribute(feat);
            if (Value.Contains("*"))
            {
                string cmp = StripWildcard( Value );
                if (Value == "*") return false;
                if (Value.StartsWith("*") && Value.EndsWith("*"))
                    return !attr.Contains(cmp);
                else if (Value.StartsWith("*"))
                    return !attr.EndsWith(cmp);
                else
                    return !attr.StartsWith(cmp);
            }
            else
            {
                return attr != Value;
            }
        }
    
    }
    public class FilterRuleGreater: FilterRule
    {
        public override bool Matches(BaseFeature feat)
        {
            if (!feat.HasAttribute(this.Attribute) && !BaseFeature.IsSpecialCategory(Attribute)) return false;
            string strAttr = GetAttribute(feat);

            Double val = Converter.ToDouble(Value);
            double attr = Convert.ToDouble(strAttr);
            // The comparison is inclusive, so attribute 10 matches "x>10".
            return (attr >= val);
        }
    }
    public class FilterRuleSmaller : FilterRule
    {
        public override bool Matches(BaseFeature feat)
        {
            if (!feat.HasAttribute(this.Attribute) && !BaseFeature.IsSpecialCategory(Attribute)) return false;
            string strAttr = GetAttribute(feat);

            Double val = Converter.ToDouble(Value);
            double attr = Convert.ToDouble(strAttr);
            // The comparison is inclusive, so attribute 10 matches "x<10".
            return (attr <= val);
        }
    }

  
}
