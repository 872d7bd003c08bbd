/*
 * Reads a named value from a NameValueCollection and always returns a string: a null collection, a
 * missing key, a blank value or any exception gives an empty string. GetValue_WithCleanup also
 * undoes escaped ampersands.
 */
using System;
using System.Collections.Specialized;

namespace RT_QbDesktopLink
{
    public static class NameValueUtils
    {
        public static string GetValue(this NameValueCollection collection, string name)
        {
            try
            {
                if (collection == null)
                {
                    return string.Empty;
                }

                var val = collection[name];
                if (val == null)
                {
                    return string.Empty;
                }

                // Whitespace-only values such as "  " count as missing.
                if (!string.IsNullOrWhiteSpace(val))
                {
                    return val;
                }

                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Unlike GetValue, this is not an extension method. Example: "A&amp;amp;amp;B" becomes
        /// "A&amp;amp;B" after the first replace and "A&amp;B" after the second.
        /// </summary>
        public static string GetValue_WithCleanup(NameValueCollection collection, string name)
        {
            var val = GetValue(collection, name);

            try
            {
                if (!string.IsNullOrWhiteSpace(val))
                {
                    val = val.Replace("&amp;", "&");
                }

                if (!string.IsNullOrWhiteSpace(val))
                {
                    val = val.Replace("amp;", "");
                }

                if (val == null)
                {
                    val = string.Empty;
                }
            }
            catch
            {
                val = string.Empty;
            }

            return val;
        }
    }
}
