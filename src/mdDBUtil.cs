using System;
using System.Globalization;
using System.Text;

namespace torvaBex
{
    /// <summary>Helpers that turn values into T-SQL text and back.</summary>
    public static class mdDBUtil
    {
        /// <summary>The number in a value; DBNull, empty or not a number give 0.</summary>
        public static double mdVal(object value)
        {
            double dVal;
            if (value == null || value == DBNull.Value)
            {
                return 0;
            }
            if (value is bool)
            {
                return (bool)value ? 1 : 0;
            }
            return double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out dVal) ? dVal : 0;
        }

        public static string mdSQLMkStr(string szText)
        {
            return (szText ?? "").Replace("'", "''");
        }

        static string mdSQLValue(object value, bool bAsIs)
        {
            if (bAsIs)
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (value is int || value is long || value is short || value is decimal || value is double || value is float)
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return "N'" + mdSQLMkStr(Convert.ToString(value, CultureInfo.InvariantCulture)) + "'";
        }

        /// <summary>
        /// Adds the column to szField and its value to szData, and name=value to szSet (the SET
        /// list of mdSqlTSql.mdSQLTransSet). With bAsIs the value is SQL text used as it stands;
        /// otherwise a number is written as it is and text as N'...'.
        /// </summary>
        public static void mdDBInstString(ref string szField, ref string szData, string szName, object value, ref string szSet, bool bAsIs)
        {
            string szValue = mdSQLValue(value, bAsIs);
            szField += (szField == "" ? "" : ",") + szName;
            szData += (szData == "" ? "" : ",") + szValue;
            szSet += (szSet == "" ? "" : ",") + szName + "=" + szValue;
        }

        public static void mdDBInstString(ref StringBuilder szField, ref StringBuilder szData, string szName, object value, ref StringBuilder szSet, bool bAsIs)
        {
            string szValue = mdSQLValue(value, bAsIs);
            szField.Append(szField.Length == 0 ? "" : ",").Append(szName);
            szData.Append(szData.Length == 0 ? "" : ",").Append(szValue);
            szSet.Append(szSet.Length == 0 ? "" : ",").Append(szName + "=" + szValue);
        }

        /// <summary>A language text kept in the registry under the section, else the default.</summary>
        public static string mdGetLangString(string szSection, string szKey, string szDefault)
        {
            return mdRegistry.mdRegGetString(mdRegistry.szRegKey + @"\" + szSection, szKey, szDefault);
        }
    }
}
