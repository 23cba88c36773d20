/*
 * Recognizes filter strings written in an older syntax and rewrites them into an expression
 * syntax. The new form joins terms with AND, quotes non-numeric values and writes not-equal as <>.
 * IsOldSyntax decides which form a filter is in, and UpdateSyntax converts it one
 * semicolon-separated term at a time.
 */
namespace EvviRex.scenProc.DataModel;

public class FilterTranslator
{
    /// <summary>
    /// The order of checks matters. ";" or "!" means old syntax even if new-syntax markers also
    /// appear. Otherwise, an unquoted non-numeric value after "=" means old: "TYPE=road" gives
    /// true, "TYPE=\"road\"" gives false and "HEIGHT=10" gives false.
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
        foreach (string val in filter.Split(';'))
        {
            if (val.Contains("="))
            {
                string[] parts = val.Split('=');
                if (!IsNumeric(parts[1]))
                {
                    return !parts[1].Contains("\"");
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Accepts only number characters and dots, so "-5" is not numeric and an empty string is.
    /// </summary>
    private static bool IsNumeric(string val)
    {
        foreach (char c in val)
        {
            if (!char.IsNumber(c) && c != '.')
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Example: "TYPE=road;HEIGHT!10" becomes TYPE="road" AND HEIGHT&lt;&gt;10. Terms using only
    /// "&lt;" or "&gt;" are copied through unchanged.
    /// </summary>
    public string UpdateSyntax(string filter)
    {
        string updated = string.Empty;
        foreach (string term in filter.Split(';'))
        {
            if (updated.Length > 0)
            {
                updated += " AND ";
            }
            string[] parts = term.Split(new string[] { "!=", "=", "!", "<", ">" }, StringSplitOptions.None);
            // "!" is tested before "=", so a term written with "!=" is handled as not-equal.
            if (term.Contains("=") && !term.Contains("!"))
            {
                if (IsNumeric(parts[1]))
                {
                    updated += string.Format("{0}={1}", parts[0], parts[1]);
                }
                else
                {
                    updated += string.Format("{0}=\"{1}\"", parts[0], parts[1]);
                }
            }
            else if (term.Contains("!"))
            {
                if (IsNumeric(parts[1]))
                {
                    updated += string.Format("{0}<>{1}", parts[0], parts[1]);
                }
                else
                {
                    updated += string.Format("{0}<>\"{1}\"", parts[0], parts[1]);
                }
            }
            else
            {
                updated += term;
            }
        }
        return updated;
    }
}
