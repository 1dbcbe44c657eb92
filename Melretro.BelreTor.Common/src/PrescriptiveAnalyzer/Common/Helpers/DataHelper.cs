/*
 * Extension methods read one column of a SqlDataReader or DataRow by name or ordinal. Each passes
 * the raw value through As, which turns DBNull into null and then calls the matching Convert
 * method with a format provider. Because Convert treats null as the type's default, no reader
 * throws on NULL, but bad conversions and unknown columns still do.
 */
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

        /// <summary>
        /// Convert.ToInt32(null, culture) gives 0 and Convert.ToString(null, culture) gives an
        /// empty string, so swapping DBNull for null is what yields the defaults; the numeric
        /// Convert methods would throw on DBNull itself. The culture defaults to invariant, so text
        /// such as "1.5" parses the same way on any machine.
        /// </summary>
        private static T As<T>(object value, Func<object, IFormatProvider, T> convert, IFormatProvider culture = null)
        {
            return convert(value is DBNull ? null : value, culture ?? CultureInfo.InvariantCulture);
        }

        #endregion

        #region SqlDataReader

        public static bool ToBoolean(this SqlDataReader reader, string name) => As(reader[name], Convert.ToBoolean);

        public static byte ToTinyInt(this SqlDataReader reader, int ordinal) => As(reader[ordinal], Convert.ToByte);

        /// <summary>
        /// Convert rounds a non-integral value to even (2.5 gives 2, 3.5 gives 4), and a value
        /// outside the int range throws OverflowException.
        /// </summary>
        public static int ToInt32(this SqlDataReader reader, string name) => As(reader[name], Convert.ToInt32);

        public static long ToLong(this SqlDataReader reader, string name) => As(reader[name], Convert.ToInt64);

        /// <summary>
        /// A negative value throws OverflowException rather than wrapping.
        /// </summary>
        public static ulong ToUInt64(this SqlDataReader reader, string name) => As(reader[name], Convert.ToUInt64);

        public static double ToDouble(this SqlDataReader reader, string name) => As(reader[name], Convert.ToDouble);

        public static decimal ToDecimal(this SqlDataReader reader, string name) => As(reader[name], Convert.ToDecimal);

        public static DateTime ToDateTime(this SqlDataReader reader, string name) => As(reader[name], Convert.ToDateTime);

        /// <summary>
        /// A datetime column, or text parsed in the given culture.
        /// </summary>
        public static DateTime ToDateTime(this SqlDataReader reader, int ordinal, CultureInfo culture) => As(reader[ordinal], Convert.ToDateTime, culture);

        public static string ToString(this SqlDataReader reader, string name) => As(reader[name], Convert.ToString);

        public static string ToString(this SqlDataReader reader, int ordinal) => As(reader[ordinal], Convert.ToString);

        #endregion

        #region DataRow

        /// <summary>
        /// An unknown column name throws ArgumentException from the DataRow indexer rather than
        /// returning a default.
        /// </summary>
        public static int ToInt32(this DataRow row, string name) => As(row[name], Convert.ToInt32);

        public static long ToLong(this DataRow row, string name) => As(row[name], Convert.ToInt64);

        public static ulong ToUInt64(this DataRow row, string name) => As(row[name], Convert.ToUInt64);

        public static double ToDouble(this DataRow row, string name) => As(row[name], Convert.ToDouble);

        public static bool ToBoolean(this DataRow row, string name) => As(row[name], Convert.ToBoolean);

        public static DateTime ToDateTime(this DataRow row, string name) => As(row[name], Convert.ToDateTime);

        public static string ToString(this DataRow row, string name) => As(row[name], Convert.ToString);

        public static string ToString(this DataRow row, int ordinal) => As(row[ordinal], Convert.ToString);

        #endregion
    }
}
