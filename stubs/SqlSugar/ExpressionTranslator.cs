// Stand-in for SqlSugar: turns LINQ lambdas into parameterised MySQL (conditions, projections, column lists, SET lists).
using System.Collections;
using System.Linq.Expressions;
using System.Reflection;

namespace SqlSugar
{
    /// <summary>Parameters of one statement, named @p0, @p1, ...</summary>
    internal class SqlParams
    {
        public List<SugarParameter> List { get; } = new List<SugarParameter>();

        public string Add(object value)
        {
            var name = "@p" + List.Count;
            List.Add(new SugarParameter(name, value));
            return name;
        }

        public SqlParams Clone()
        {
            var copy = new SqlParams();
            copy.List.AddRange(List);
            return copy;
        }
    }

    /// <summary>
    /// Members of the lambda's parameter become columns; everything that does not depend on the
    /// parameter (constants, captured variables, closures, method results) is evaluated and passed as a parameter.
    /// </summary>
    internal class ExpressionTranslator
    {
        private readonly SqlParams _pars;

        public ExpressionTranslator(SqlParams pars)
        {
            _pars = pars;
        }

        /// <summary>
        /// Names are always quoted with MySQL backticks in this stub, whatever the database is;
        /// SqlSugar itself quotes according to the configured database type, for example with
        /// square brackets for SQL Server.
        /// </summary>
        public static string Quote(string name) => "`" + name.Replace("`", "``") + "`";

        #region entry points

        /// <summary>A condition (WHERE / ON).</summary>
        public string Predicate(Expression e)
        {
            e = StripQuote(e);
            if (e is LambdaExpression lambda) return Predicate(lambda.Body);
            if (!DependsOnParameter(e)) return Evaluate(e) is true ? "1=1" : "1=0";
            if (IsColumn(StripConvert(e)) && (Nullable.GetUnderlyingType(e.Type) ?? e.Type) == typeof(bool))
                return "(" + Value(e) + " = 1)";
            return Value(e);
        }

        /// <summary>SELECT list: a member, the whole row, or new {...} / new Dto {...} with aliases matching the member names.</summary>
        public string Select(LambdaExpression lambda)
        {
            var body = StripConvert(lambda.Body);
            switch (body)
            {
                case ParameterExpression _:
                    return "*";
                case NewExpression n when n.Members != null:
                    return string.Join(", ", n.Arguments.Select((a, i) => Value(a) + " AS " + Quote(n.Members[i].Name)));
                case MemberInitExpression mi:
                    return string.Join(", ", mi.Bindings.OfType<MemberAssignment>().Select(b => Value(b.Expression) + " AS " + Quote(b.Member.Name)));
                default:
                    return Value(body);
            }
        }

        /// <summary>ORDER BY items for it => it.A or it => new { it.A, it.B }.</summary>
        public List<string> Items(LambdaExpression lambda)
        {
            var body = StripConvert(lambda.Body);
            if (body is NewExpression n) return n.Arguments.Select(Value).ToList();
            if (body is NewArrayExpression arr) return arr.Expressions.Select(a => Value(StripConvert(a))).ToList();
            return new List<string> { Value(body) };
        }

        /// <summary>SET items from it => it.A == v (joined by &amp;&amp;) or it => new T { A = v, ... }.</summary>
        public List<string> SetItems(LambdaExpression lambda)
        {
            var items = new List<string>();
            void Walk(Expression e)
            {
                e = StripConvert(e);
                switch (e)
                {
                    case BinaryExpression { NodeType: ExpressionType.AndAlso } and:
                        Walk(and.Left);
                        Walk(and.Right);
                        break;
                    case BinaryExpression { NodeType: ExpressionType.Equal } eq when IsColumn(StripConvert(eq.Left)):
                        items.Add(Value(StripConvert(eq.Left)) + " = " + Value(eq.Right));
                        break;
                    case MemberInitExpression mi:
                        foreach (var b in mi.Bindings.OfType<MemberAssignment>())
                            items.Add(Quote(EntityInfo.Get(mi.Type).ColumnName(b.Member.Name)) + " = " + Value(b.Expression));
                        break;
                    default:
                        throw new SqlSugarException("SetColumns expects it => it.Column == value or it => new T { Column = value }: " + e);
                }
            }
            Walk(lambda.Body);
            return items;
        }

        /// <summary>Property names of it => it.A / it => new { it.A, it.B } / it => new object[] { it.A }.</summary>
        public static List<string> MemberNames(LambdaExpression lambda)
        {
            var body = StripConvert(lambda.Body);
            IEnumerable<Expression> parts = body is NewExpression n ? n.Arguments
                : body is NewArrayExpression arr ? arr.Expressions
                : new[] { body };
            return parts.Select(p => StripConvert(p) is MemberExpression m ? m.Member.Name
                : throw new SqlSugarException("expected a column member: " + p)).ToList();
        }

        #endregion

        #region nodes

        private string Value(Expression e)
        {
            e = StripQuote(e);
            if (!DependsOnParameter(e)) return Param(Evaluate(e));
            switch (e)
            {
                case UnaryExpression u:
                    return Unary(u);
                case BinaryExpression b:
                    return Binary(b);
                case MemberExpression m:
                    return Member(m);
                case MethodCallExpression c:
                    return Call(c);
                case ConditionalExpression c:
                    return "(CASE WHEN " + Predicate(c.Test) + " THEN " + Value(c.IfTrue) + " ELSE " + Value(c.IfFalse) + " END)";
                case LambdaExpression l:
                    return Value(l.Body);
            }
            throw new SqlSugarException("expression not supported: " + e);
        }

        private string Param(object value)
        {
            if (value == null) return "NULL";
            return _pars.Add(value);
        }

        private string Unary(UnaryExpression u)
        {
            switch (u.NodeType)
            {
                case ExpressionType.Convert:
                case ExpressionType.ConvertChecked:
                case ExpressionType.TypeAs:
                    return Value(u.Operand);
                case ExpressionType.Not:
                    return (Nullable.GetUnderlyingType(u.Type) ?? u.Type) == typeof(bool)
                        ? "(NOT " + Predicate(u.Operand) + ")"
                        : "(~" + Value(u.Operand) + ")";
                case ExpressionType.Negate:
                case ExpressionType.NegateChecked:
                    return "(-" + Value(u.Operand) + ")";
            }
            throw new SqlSugarException("expression not supported: " + u);
        }

        private string Binary(BinaryExpression b)
        {
            var isBool = (Nullable.GetUnderlyingType(b.Left.Type) ?? b.Left.Type) == typeof(bool);
            switch (b.NodeType)
            {
                case ExpressionType.AndAlso:
                    return "(" + Predicate(b.Left) + " AND " + Predicate(b.Right) + ")";
                case ExpressionType.OrElse:
                    return "(" + Predicate(b.Left) + " OR " + Predicate(b.Right) + ")";
                case ExpressionType.And when isBool:
                    return "(" + Predicate(b.Left) + " AND " + Predicate(b.Right) + ")";
                case ExpressionType.Or when isBool:
                    return "(" + Predicate(b.Left) + " OR " + Predicate(b.Right) + ")";
                case ExpressionType.Equal:
                case ExpressionType.NotEqual:
                    var eq = b.NodeType == ExpressionType.Equal;
                    if (IsNullValue(b.Right)) return "(" + Value(b.Left) + (eq ? " IS NULL)" : " IS NOT NULL)");
                    if (IsNullValue(b.Left)) return "(" + Value(b.Right) + (eq ? " IS NULL)" : " IS NOT NULL)");
                    return "(" + Value(b.Left) + (eq ? " = " : " <> ") + Value(b.Right) + ")";
                case ExpressionType.Coalesce:
                    return "IFNULL(" + Value(b.Left) + ", " + Value(b.Right) + ")";
                case ExpressionType.Add when b.Type == typeof(string):
                    return "CONCAT(" + Value(b.Left) + ", " + Value(b.Right) + ")";
            }
            var op = b.NodeType switch
            {
                ExpressionType.LessThan => "<",
                ExpressionType.LessThanOrEqual => "<=",
                ExpressionType.GreaterThan => ">",
                ExpressionType.GreaterThanOrEqual => ">=",
                ExpressionType.Add or ExpressionType.AddChecked => "+",
                ExpressionType.Subtract or ExpressionType.SubtractChecked => "-",
                ExpressionType.Multiply or ExpressionType.MultiplyChecked => "*",
                ExpressionType.Divide => "/",
                ExpressionType.Modulo => "%",
                ExpressionType.And => "&",
                ExpressionType.Or => "|",
                ExpressionType.ExclusiveOr => "^",
                _ => throw new SqlSugarException("expression not supported: " + b)
            };
            return "(" + Value(b.Left) + " " + op + " " + Value(b.Right) + ")";
        }

        private string Member(MemberExpression m)
        {
            if (IsColumn(m)) return Quote(EntityInfo.Get(StripConvert(m.Expression).Type).ColumnName(m.Member.Name));
            var owner = m.Expression;
            if (owner != null && Nullable.GetUnderlyingType(owner.Type) != null)
            {
                if (m.Member.Name == "HasValue") return "(" + Value(owner) + " IS NOT NULL)";
                if (m.Member.Name == "Value") return Value(owner);
            }
            if (owner != null && owner.Type == typeof(string) && m.Member.Name == "Length") return "CHAR_LENGTH(" + Value(owner) + ")";
            if (owner != null && (Nullable.GetUnderlyingType(owner.Type) ?? owner.Type) == typeof(DateTime))
            {
                switch (m.Member.Name)
                {
                    case "Date": return "DATE(" + Value(owner) + ")";
                    case "Year": return "YEAR(" + Value(owner) + ")";
                    case "Month": return "MONTH(" + Value(owner) + ")";
                    case "Day": return "DAY(" + Value(owner) + ")";
                    case "Hour": return "HOUR(" + Value(owner) + ")";
                }
            }
            throw new SqlSugarException("member not supported in SQL: " + m);
        }

        private string Call(MethodCallExpression c)
        {
            var method = c.Method;
            var args = c.Arguments;
            if (method.DeclaringType == typeof(SqlFunc)) return SqlFuncCall(c);
            if (method.Name == "Contains" && TryCollection(c, out var collection, out var item))
            {
                var values = Flatten(Evaluate(collection)).ToList();
                if (values.Count == 0) return "(1=0)";
                return "(" + Value(item) + " IN (" + string.Join(", ", values.Select(Param)) + "))";
            }
            if (method.DeclaringType == typeof(string))
            {
                switch (method.Name)
                {
                    case "Contains": return "(" + Value(c.Object) + " LIKE CONCAT('%', " + Value(args[0]) + ", '%'))";
                    case "StartsWith": return "(" + Value(c.Object) + " LIKE CONCAT(" + Value(args[0]) + ", '%'))";
                    case "EndsWith": return "(" + Value(c.Object) + " LIKE CONCAT('%', " + Value(args[0]) + "))";
                    case "IsNullOrEmpty": return "(" + Value(args[0]) + " IS NULL OR " + Value(args[0]) + " = '')";
                    case "IsNullOrWhiteSpace": return "(" + Value(args[0]) + " IS NULL OR TRIM(" + Value(args[0]) + ") = '')";
                    case "Trim" when args.Count == 0: return "TRIM(" + Value(c.Object) + ")";
                    case "ToUpper" when args.Count == 0: return "UPPER(" + Value(c.Object) + ")";
                    case "ToLower" when args.Count == 0: return "LOWER(" + Value(c.Object) + ")";
                    case "Substring" when args.Count == 2: return "SUBSTRING(" + Value(c.Object) + ", " + Value(args[0]) + " + 1, " + Value(args[1]) + ")";
                    case "Concat": return "CONCAT(" + string.Join(", ", args.Select(Value)) + ")";
                }
            }
            switch (method.Name)
            {
                case "Equals" when c.Object != null && args.Count == 1:
                    return "(" + Value(c.Object) + " = " + Value(args[0]) + ")";
                case "ToString" when c.Object != null && args.Count == 0:
                    return "CAST(" + Value(c.Object) + " AS CHAR)";
                case "GetValueOrDefault" when c.Object != null:
                    return "IFNULL(" + Value(c.Object) + ", " + (args.Count == 1 ? Value(args[0]) : Param(Activator.CreateInstance(c.Type))) + ")";
            }
            throw new SqlSugarException("method not supported in SQL: " + c);
        }

        private string SqlFuncCall(MethodCallExpression c)
        {
            var a = c.Arguments;
            switch (c.Method.Name)
            {
                case nameof(SqlFunc.IsNullOrEmpty): return "(" + Value(a[0]) + " IS NULL OR " + Value(a[0]) + " = '')";
                case nameof(SqlFunc.HasValue): return "(" + Value(a[0]) + " IS NOT NULL AND " + Value(a[0]) + " <> '')";
                case nameof(SqlFunc.HasNumber): return "(IFNULL(" + Value(a[0]) + ", 0) > 0)";
                case nameof(SqlFunc.Between): return "(" + Value(a[0]) + " BETWEEN " + Value(a[1]) + " AND " + Value(a[2]) + ")";
                case nameof(SqlFunc.ContainsArray):
                    var values = Flatten(Evaluate(a[0])).ToList();
                    return values.Count == 0 ? "(1=0)" : "(" + Value(a[1]) + " IN (" + string.Join(", ", values.Select(Param)) + "))";
                case nameof(SqlFunc.IsNull): return "IFNULL(" + Value(a[0]) + ", " + Value(a[1]) + ")";
                case nameof(SqlFunc.DateIsSame): return "(DATE(" + Value(a[0]) + ") = DATE(" + Value(a[1]) + "))";
            }
            // Only the SqlFunc members handled above are translated, and any other one throws
            // here. SqlSugar translates many more SqlFunc members.
            throw new SqlSugarException("SqlFunc member not supported: " + c.Method.Name);
        }

        #endregion

        #region helpers

        /// <summary>list.Contains(x) (instance), Enumerable.Contains(list, x), and the span form C# 14 binds for arrays.</summary>
        private bool TryCollection(MethodCallExpression c, out Expression collection, out Expression item)
        {
            collection = item = null;
            if (c.Object == null && c.Arguments.Count >= 2)
            {
                collection = c.Arguments[0];
                item = c.Arguments[1];
            }
            else if (c.Object != null && c.Arguments.Count == 1 && c.Object.Type != typeof(string))
            {
                collection = c.Object;
                item = c.Arguments[0];
            }
            else return false;
            while (collection is MethodCallExpression { Method.Name: "op_Implicit" } conv) collection = conv.Arguments[0];
            collection = StripConvert(collection);
            if (collection.Type == typeof(string) || DependsOnParameter(collection)) return false;
            return true;
        }

        private static IEnumerable<object> Flatten(object value)
        {
            if (value is IEnumerable items && !(value is string) && !(value is byte[]))
                return items.Cast<object>();
            return new[] { value };
        }

        private bool IsNullValue(Expression e) => !DependsOnParameter(e) && Evaluate(e) == null;

        private static bool IsColumn(Expression e)
            => e is MemberExpression m && m.Expression != null && StripConvert(m.Expression) is ParameterExpression;

        internal static Expression StripConvert(Expression e)
        {
            while (e is UnaryExpression u && (u.NodeType == ExpressionType.Convert || u.NodeType == ExpressionType.ConvertChecked || u.NodeType == ExpressionType.Quote))
                e = u.Operand;
            return e;
        }

        /// <summary>Drops a Quote and inlines an invoked lambda (what expression combinators such as And/Or build).</summary>
        private static Expression StripQuote(Expression e)
        {
            while (true)
            {
                if (e is UnaryExpression { NodeType: ExpressionType.Quote } q) e = q.Operand;
                else if (e is InvocationExpression inv && StripConvert(inv.Expression) is LambdaExpression target)
                    e = new ParameterReplacer(target.Parameters, inv.Arguments).Visit(target.Body);
                else return e;
            }
        }

        private sealed class ParameterReplacer : ExpressionVisitor
        {
            private readonly Dictionary<ParameterExpression, Expression> _map = new Dictionary<ParameterExpression, Expression>();

            public ParameterReplacer(IReadOnlyList<ParameterExpression> parameters, IReadOnlyList<Expression> arguments)
            {
                for (var i = 0; i < parameters.Count; i++) _map[parameters[i]] = arguments[i];
            }

            protected override Expression VisitParameter(ParameterExpression node) => _map.TryGetValue(node, out var arg) ? arg : node;
        }

        /// <summary>Value of an expression that does not use the lambda's parameter (constants, closures, calls).</summary>
        internal static object Evaluate(Expression e)
        {
            switch (e)
            {
                case ConstantExpression c:
                    return c.Value;
                case MemberExpression m when m.Expression == null || m.Expression is ConstantExpression || m.Expression is MemberExpression:
                    var target = m.Expression == null ? null : Evaluate(m.Expression);
                    if (target == null && m.Expression != null)
                        throw new NullReferenceException("null reference while evaluating " + m);
                    return m.Member is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)m.Member).GetValue(target);
            }
            return Expression.Lambda<Func<object>>(Expression.Convert(e, typeof(object))).Compile(true)();
        }

        private static bool DependsOnParameter(Expression e)
        {
            var finder = new ParameterFinder();
            finder.Visit(e);
            return finder.Found;
        }

        private sealed class ParameterFinder : ExpressionVisitor
        {
            private readonly HashSet<ParameterExpression> _inner = new HashSet<ParameterExpression>();
            public bool Found { get; private set; }

            public override Expression Visit(Expression node) => Found ? node : base.Visit(node);

            protected override Expression VisitLambda<T>(Expression<T> node)
            {
                foreach (var p in node.Parameters) _inner.Add(p);
                return base.VisitLambda(node);
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                if (!_inner.Contains(node)) Found = true;
                return node;
            }
        }

        #endregion
    }
}
