using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace RT_QbDesktopLink.QBDesktopClasses.HelperClass
{
    /// <summary>
    /// Text helpers for the values the sync sends to QuickBooks and compares with its lists.
    /// </summary>
    public static class clsCommon
    {
        private static readonly object LogLock = new object();

        /// <summary>
        /// Punctuation kept by RemoveSpecialCharacters for each field type, besides letters, digits
        /// and spaces. Memo keeps every printable character; an unknown type keeps the default set.
        /// </summary>
        private static readonly Dictionary<string, string> KeptPunctuation = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "REFNUMBER", "-_./#" },
            { "REFNUMBERSHORT", "-_./#" },
            { "Customer", "&'-.,()/" },
            { "Address", "&'-.,/#" },
            { "City", "'-." },
            { "State", "-." },
            { "Zip", "-" },
            { "Phone", "()-+.,#/" },
            { "Email", "@._-+'" },
            { "", "&'-.,()/#@_+:" },
        };

        /// <summary>The longest RefNumber QuickBooks takes: 20 on bills, 11 on invoices, credit memos and payments.</summary>
        private static readonly Dictionary<string, int> DefaultLength = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "REFNUMBER", 20 },
            { "REFNUMBERSHORT", 11 },
        };

        /// <summary>
        /// Turns a date written by DateTime.ToString() (current culture) into QuickBooks' date form,
        /// yyyy-MM-dd.
        /// </summary>
        public static string ConvertDate_QBFormat(string date)
        {
            return Convert.ToDateTime(date, CultureInfo.CurrentCulture).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Drops the characters QuickBooks does not take in a field of the given type, folds runs of
        /// spaces into one and trims. A maxLength above 0 (or the RefNumber limit of the type) cuts
        /// the result to that length. Null gives an empty string.
        /// </summary>
        public static string RemoveSpecialCharacters(this string value, string type, int maxLength = 0)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;
            type = type ?? string.Empty;
            var memo = type.Equals("Memo", StringComparison.OrdinalIgnoreCase);
            if (!KeptPunctuation.TryGetValue(type, out var kept)) kept = KeptPunctuation[""];

            var sb = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                if (char.IsWhiteSpace(c))
                {
                    if (sb.Length > 0 && sb[sb.Length - 1] != ' ') sb.Append(' ');
                }
                else if (memo ? !char.IsControl(c) : char.IsLetterOrDigit(c) || kept.IndexOf(c) >= 0)
                {
                    sb.Append(c);
                }
            }

            var result = sb.ToString().Trim();
            if (maxLength <= 0) DefaultLength.TryGetValue(type, out maxLength);
            return maxLength > 0 && result.Length > maxLength ? result.Substring(0, maxLength).TrimEnd() : result;
        }

        /// <summary>
        /// A name as QuickBooks returns it, with the escaped ampersand "&amp;amp;" turned back into
        /// "&amp;". Null stays null, so an entity whose name is cleaned without change stays unchanged.
        /// </summary>
        public static string NameRemoveSpecialChar(string name)
        {
            return name?.Replace("&amp;", "&");
        }

        /// <summary>A name ready for comparison: never null, trimmed and lower case.</summary>
        public static string CleanStringName(string name)
        {
            return (name ?? string.Empty).Trim().ToLower();
        }

        /// <summary>A phone number ready for comparison: its digits only, never null.</summary>
        public static string CleanStringPhone(string phone)
        {
            return new string((phone ?? string.Empty).Where(char.IsDigit).ToArray());
        }

        /// <summary>
        /// Whether two phone numbers have the same digits, whatever their punctuation; a leading
        /// country code 1 on an 11-digit number is ignored.
        /// </summary>
        public static bool ComparePhone(string qbPhone, string phone)
        {
            string Digits(string p)
            {
                var d = CleanStringPhone(p);
                return d.Length == 11 && d[0] == '1' ? d.Substring(1) : d;
            }

            return Digits(qbPhone) == Digits(phone);
        }

        /// <summary>Upper-case, trimmed text for name comparisons.</summary>
        public static string CleanToUpper(this string value)
        {
            return value.Trim().ToUpper();
        }

        /// <summary>Appends a time-stamped line to the day's error log in the log folder (LogFilePath).</summary>
        public static void WriteErrorLogs(string message)
        {
            try
            {
                var folder = Properties.Settings.Default.LogFilePath;
                Directory.CreateDirectory(folder);
                lock (LogLock)
                    File.AppendAllText(Path.Combine(folder, $"ErrorLog_{DateTime.Now:yyyyMMdd}.txt"),
                        $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {message}{Environment.NewLine}");
            }
            catch (Exception)
            {
                // A log line that cannot be written must not stop the sync.
            }
        }
    }
}
