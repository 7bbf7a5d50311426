/*
 * Joins two single-parameter predicates with && or ||, rewriting the right one so that both halves
 * use the left one's parameter. The result stays an expression tree, so a query provider can
 * translate it instead of needing compiled delegates.
 */
using System.Linq.Expressions;

namespace DALLALIN.RMS.Common.Extends
{
    /// <summary>
    /// 条件表达式组合（组合后的表达式只有一个参数，可交给 SqlSugar 的 Where 翻译）
    /// </summary>
    public static class ExpressionExtend
    {
        /// <summary>
        /// 两个条件同时成立（AndAlso）
        /// </summary>
        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            return Combine(left, right, Expression.AndAlso);
        }

        /// <summary>
        /// 两个条件任一成立（OrElse）
        /// </summary>
        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            return Combine(left, right, Expression.OrElse);
        }

        private static Expression<Func<T, bool>> Combine<T>(Expression<Func<T, bool>> left, Expression<Func<T, bool>> right, Func<Expression, Expression, BinaryExpression> merge)
        {
            // A null side returns the other predicate unchanged, so conditions can be built up
            // starting from null.
            if (left == null) return right;
            if (right == null) return left;
            var parameter = left.Parameters[0];
            // Without this rewrite the right body would refer to a parameter the new lambda does
            // not declare, and compiling or translating it would fail. For example, x => x.A > 0
            // combined by And with y => y.B == 1 gives x => x.A > 0 && x.B == 1.
            var rightBody = new ParameterReplacer(right.Parameters[0], parameter).Visit(right.Body);
            return Expression.Lambda<Func<T, bool>>(merge(left.Body, rightBody), parameter);
        }

        /// <summary>
        /// 把表达式中的一个参数换成另一个参数
        /// </summary>
        private sealed class ParameterReplacer : ExpressionVisitor
        {
            private readonly ParameterExpression _from;
            private readonly ParameterExpression _to;

            public ParameterReplacer(ParameterExpression from, ParameterExpression to)
            {
                _from = from;
                _to = to;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                // Parameters are matched by reference, so other parameters, such as those of
                // nested lambdas, are left alone.
                return node == _from ? _to : base.VisitParameter(node);
            }
        }
    }
}
