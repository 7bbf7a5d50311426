// Stand-in for SqlSugar: SqlFunc helpers; inside query lambdas they become SQL, called directly they compute the same in C#.
using System.Collections;

namespace SqlSugar
{
    public static class SqlFunc
    {
        /// <summary>NULL or empty text.</summary>
        public static bool IsNullOrEmpty(object thisValue) => thisValue == null || thisValue is DBNull || thisValue.ToString() == "";

        /// <summary>Not NULL and not empty text.</summary>
        public static bool HasValue(object thisValue) => !IsNullOrEmpty(thisValue);

        /// <summary>A number greater than zero.</summary>
        public static bool HasNumber(object thisValue) => thisValue != null && !(thisValue is DBNull) && Convert.ToDecimal(thisValue) > 0;

        public static bool Between(object value, object start, object end)
            => Comparer.Default.Compare(value, start) >= 0 && Comparer.Default.Compare(value, end) <= 0;

        /// <summary>The value is one of the array's (SQL IN).</summary>
        public static bool ContainsArray<T>(T[] thisValue, object inField) => thisValue != null && thisValue.Any(v => Equals(v, inField));

        public static bool ContainsArray<T>(List<T> thisValue, object inField) => thisValue != null && thisValue.Any(v => Equals(v, inField));

        public static TResult IsNull<TResult>(TResult thisValue, TResult ifNullValue) => thisValue == null ? ifNullValue : thisValue;

        /// <summary>Both dates fall on the same day.</summary>
        public static bool DateIsSame(DateTime date1, DateTime date2) => date1.Date == date2.Date;
    }
}
