using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

namespace Melretro.PrescriptiveAnalytics.PrescriptiveAnalyzer.Common.Helpers
{
    /// <summary>
    /// Reads columns of a data reader or data row as .NET values, by name or position. NULL reads as
    /// the type's default (0, false, DateTime.MinValue) and as an empty string.
    /// </summary>
    public static class DataHelper
    {
        #region values

        public static bool IsNull(object value)
        {
            return value == null || value is DBNull;
        }

        private static object Value(object value)
        {
            return value is DBNull ? null : value;
        }

        #endregion

        #region SqlDataReader

        public static bool ToBoolean(this SqlDataReader reader, string name)
        {
            return Convert.ToBoolean(Value(reader[name]), CultureInfo.InvariantCulture);
        }

        public static byte ToTinyInt(this SqlDataReader reader, int ordinal)
        {
            return Convert.ToByte(Value(reader[ordinal]), CultureInfo.InvariantCulture);
        }

        public static int ToInt32(this SqlDataReader reader, string name)
        {
            return Convert.ToInt32(Value(reader[name]), CultureInfo.InvariantCulture);
        }

        public static long ToLong(this SqlDataReader reader, string name)
        {
            return Convert.ToInt64(Value(reader[name]), CultureInfo.InvariantCulture);
        }

        public static ulong ToUInt64(this SqlDataReader reader, string name)
        {
            return Convert.ToUInt64(Value(reader[name]), CultureInfo.InvariantCulture);
        }

        public static double ToDouble(this SqlDataReader reader, string name)
        {
            return Convert.ToDouble(Value(reader[name]), CultureInfo.InvariantCulture);
        }

        public static decimal ToDecimal(this SqlDataReader reader, string name)
        {
            return Convert.ToDecimal(Value(reader[name]), CultureInfo.InvariantCulture);
        }

        public static DateTime ToDateTime(this SqlDataReader reader, string name)
        {
            return Convert.ToDateTime(Value(reader[name]), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A datetime column, or text parsed in the given culture.
        /// </summary>
        public static DateTime ToDateTime(this SqlDataReader reader, int ordinal, CultureInfo culture)
        {
            return Convert.ToDateTime(Value(reader[ordinal]), culture);
        }

        public static string ToString(this SqlDataReader reader, string name)
        {
            return Convert.ToString(Value(reader[name]), CultureInfo.InvariantCulture);
        }

        public static string ToString(this SqlDataReader reader, int ordinal)
        {
            return Convert.ToString(Value(reader[ordinal]), CultureInfo.InvariantCulture);
        }

        #endregion

        #region DataRow

        public static int ToInt32(this DataRow row, string name)
        {
            return Convert.ToInt32(Value(row[name]), CultureInfo.InvariantCulture);
        }

        public static long ToLong(this DataRow row, string name)
        {
            return Convert.ToInt64(Value(row[name]), CultureInfo.InvariantCulture);
        }

        public static string ToString(this DataRow row, string name)
        {
            return Convert.ToString(Value(row[name]), CultureInfo.InvariantCulture);
        }

        public static string ToString(this DataRow row, int ordinal)
        {
            return Convert.ToString(Value(row[ordinal]), CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
