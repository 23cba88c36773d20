/*
 * Reads revision details from resource strings: the revision number trimmed, and the revision date
 * parsed from text.
 */
using System;
using EvviRex.Utils.Properties;

namespace EvviRex.Utils
{
    public static class Revision
    {
        public static string GetRevisionNumber()
        {
            return UtilsResource.rev.Trim();
        }

        public static DateTime GetRevisionDate()
        {
            string t_strDate = UtilsResource.lastrev;
            // Empty text yields the current local time instead; other text is parsed with the
            // current culture.
            if (t_strDate.Length > 0)
            {
                return Convert.ToDateTime(t_strDate);
            }
            else
            {
                return DateTime.Now;
            }
        }
    }
}
