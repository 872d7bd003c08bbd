/*
 * Reads a DataRow column as text, or null if the column is missing.
 */
using System.Data;

namespace RT_QbDesktopLink
{
    public static class DataRowUtils
    {
        /// <summary>
        /// DBNull values become empty strings rather than null.
        /// </summary>
        public static string GetValue(DataRow dataRow, string column) => dataRow.Table.Columns.Contains(column) ? dataRow[column].ToString() : null;
    }
}
