namespace EvviRex.scenProc.DataModel;

/// <summary>
/// Converts the older ';'-separated filter syntax into Flee expressions.
/// </summary>
public class FilterTranslator
{
    /// <summary>
    /// Checks in order: ';' or '!' means old syntax; AND, OR, &gt;=, &lt;= or parentheses mean new
    /// syntax; otherwise a '=' term with an unquoted non-numeric value means old. So FTYPE=POLYGON
    /// is old, while FTYPE="POLYGON" and HEIGHT=10 are new.
    /// </summary>
    public bool IsOldSyntax(string filter)
    {
        if (filter.Contains(";") || filter.Contains("!"))
        {
            return true;
        }
        if (filter.Contains(" and ", StringComparison.OrdinalIgnoreCase) || filter.Contains(" or ", StringComparison.OrdinalIgnoreCase) || filter.Contains(">=") || filter.Contains("<=") || filter.Contains("(") || filter.Contains(")"))
        {
            return false;
        }
        string[] array = filter.Split(';');
        foreach (string val in array)
        {
            if (val.Contains("="))
            {
                string[] array2 = val.Split('=');
                if (!IsNumeric(array2[1]))
                {
                    return !array2[1].Contains("\"");
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Accepts digits and dots only. An empty string counts as numeric, and a leading minus does
    /// not, so "-5" gets quoted.
    /// </summary>
    private static bool IsNumeric(string val)
    {
        string text = val;
        foreach (char c in text)
        {
            if (!char.IsNumber(c) && c != '.')
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Terms are joined with AND; "=" stays equality and "!" becomes "&lt;&gt;". Non-numeric values
    /// are quoted, so FTYPE=POLYGON;HEIGHT!10 gives FTYPE="POLYGON" AND HEIGHT&lt;&gt;10. Terms
    /// with neither operator are copied unchanged.
    /// </summary>
    public string UpdateSyntax(string filter)
    {
        string text = string.Empty;
        string[] array = filter.Split(';');
        foreach (string text2 in array)
        {
            if (text.Length > 0)
            {
                text += " AND ";
            }
            string[] array2 = text2.Split(new string[] { "!=", "=", "!", "<", ">" }, StringSplitOptions.None);
            // "!" is tested before "=", so a term written with "!=" is handled as not-equal.
            if (text2.Contains("=") && !text2.Contains("!"))
            {
                if (IsNumeric(array2[1]))
                {
                    text += string.Format("{0}={1}", array2[0], array2[1]);
                }
                else
                {
                    text += string.Format("{0}=\"{1}\"", array2[0], array2[1]);
                }
            }
            else if (text2.Contains("!"))
            {
                if (IsNumeric(array2[1]))
                {
                    text += string.Format("{0}<>{1}", array2[0], array2[1]);
                }
                else
                {
                    text += string.Format("{0}<>\"{1}\"", array2[0], array2[1]);
                }
            }
            else
            {
                text += text2;
            }
        }
        return text;
    }
}
