// Stand-in for SqlSugar: the SqlSugar.Extensions conversions (ObjToInt, ObjToString, ...) that `using SqlSugar.Extensions` brings in.
using System.Globalization;

namespace SqlSugar.Extensions
{
    /// <summary>
    /// An enum value is turned into text by its name here, so ObjToInt gives 0 for it, whereas
    /// SqlSugar's ObjToInt returns the enum's integer value.
    /// </summary>
    public static class UtilExtensions
    {
        /// <summary>The value as int; 0 when it is not an integer.</summary>
        public static int ObjToInt(this object thisValue) => int.TryParse(Text(thisValue), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : 0;

        public static long ObjToLong(this object thisValue) => long.TryParse(Text(thisValue), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : 0L;

        public static decimal ObjToDecimal(this object thisValue) => decimal.TryParse(Text(thisValue), NumberStyles.Number, CultureInfo.InvariantCulture, out var v) ? v : 0m;

        /// <summary>Trimmed text; "" for null.</summary>
        public static string ObjToString(this object thisValue) => Text(thisValue).Trim();

        public static bool ObjToBool(this object thisValue)
        {
            var text = Text(thisValue);
            return text == "1" || bool.TryParse(text, out var v) && v;
        }

        public static DateTime ObjToDate(this object thisValue)
            => thisValue is DateTime dt ? dt : DateTime.TryParse(Text(thisValue), CultureInfo.InvariantCulture, DateTimeStyles.None, out var v) ? v : DateTime.MinValue;

        private static string Text(object value) => value == null || value is DBNull ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
