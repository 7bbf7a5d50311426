// Stand-in for SqlSugar: the in-memory WhereIF extension on IEnumerable<T> that SqlSugar brings in with `using SqlSugar`.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SqlSugar
{
    public static class EnumerableExtensions
    {
        /// <summary>Filters by <paramref name="predicate"/> only when <paramref name="isWhere"/> is true; otherwise the sequence as it is.</summary>
        public static IEnumerable<T> WhereIF<T>(this IEnumerable<T> thisValue, bool isWhere, Func<T, bool> predicate)
        {
            return isWhere ? thisValue.Where(predicate) : thisValue;
        }
    }
}
