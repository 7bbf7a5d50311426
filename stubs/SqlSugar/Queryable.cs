// Stand-in for SqlSugar: Queryable<T> (SELECT with where/order/paging/projection/aggregates).
using System.Data;
using System.Linq.Expressions;

namespace SqlSugar
{
    /// <summary>
    /// This interface declares only part of SqlSugar's ISugarQueryable; joins, GroupBy, Having and
    /// the other members are absent.
    /// </summary>
    public interface ISugarQueryable<T>
    {
        ISugarQueryable<T> Where(Expression<Func<T, bool>> expression);
        ISugarQueryable<T> Where(string whereString, object parameters = null);
        ISugarQueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression);
        ISugarQueryable<T> WhereIF(bool isWhere, string whereString, object parameters = null);
        ISugarQueryable<T> In<TParamter>(params TParamter[] pkValues);
        ISugarQueryable<T> In<TParamter>(List<TParamter> pkValues);
        ISugarQueryable<T> In<TParamter>(Expression<Func<T, object>> expression, List<TParamter> inValues);
        ISugarQueryable<T> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
        ISugarQueryable<T> OrderBy(string orderFileds);
        ISugarQueryable<T> OrderByDescending(Expression<Func<T, object>> expression);
        ISugarQueryable<T> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc);
        ISugarQueryable<T> Distinct();
        ISugarQueryable<T> Take(int num);
        ISugarQueryable<T> Skip(int num);
        ISugarQueryable<T> Clone();
        ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression);
        ISugarQueryable<TResult> Select<TResult>(string selectSql);

        T First();
        T First(Expression<Func<T, bool>> expression);
        Task<T> FirstAsync();
        Task<T> FirstAsync(Expression<Func<T, bool>> expression);
        T Single();
        T Single(Expression<Func<T, bool>> expression);
        Task<T> SingleAsync();
        Task<T> SingleAsync(Expression<Func<T, bool>> expression);
        T InSingle(object pkValue);
        Task<T> InSingleAsync(object pkValue);
        bool Any();
        bool Any(Expression<Func<T, bool>> expression);
        Task<bool> AnyAsync();
        Task<bool> AnyAsync(Expression<Func<T, bool>> expression);
        int Count();
        int Count(Expression<Func<T, bool>> expression);
        Task<int> CountAsync();
        Task<int> CountAsync(Expression<Func<T, bool>> expression);
        TResult Sum<TResult>(Expression<Func<T, TResult>> expression);
        Task<TResult> SumAsync<TResult>(Expression<Func<T, TResult>> expression);
        TResult Max<TResult>(Expression<Func<T, TResult>> expression);
        Task<TResult> MaxAsync<TResult>(Expression<Func<T, TResult>> expression);
        TResult Min<TResult>(Expression<Func<T, TResult>> expression);
        Task<TResult> MinAsync<TResult>(Expression<Func<T, TResult>> expression);

        List<T> ToList();
        Task<List<T>> ToListAsync();
        List<T> ToPageList(int pageIndex, int pageSize);
        List<T> ToPageList(int pageIndex, int pageSize, ref int totalNumber);
        Task<List<T>> ToPageListAsync(int pageIndex, int pageSize);
        Task<List<T>> ToPageListAsync(int pageIndex, int pageSize, RefAsync<int> totalNumber);
        DataTable ToDataTable();
        Task<DataTable> ToDataTableAsync();
        KeyValuePair<string, List<SugarParameter>> ToSql();
    }

    /// <summary>The parts of one SELECT; Select&lt;TResult&gt; carries a copy into the projected query.</summary>
    internal class QueryState
    {
        public EntityInfo Entity { get; private set; }
        public string From { get; private set; }
        public List<string> Wheres { get; private set; } = new List<string>();
        public List<string> Orders { get; private set; } = new List<string>();
        public string SelectSql { get; set; }
        public bool IsDistinct { get; set; }
        public int? TakeNum { get; set; }
        public int? SkipNum { get; set; }
        public SqlParams Params { get; private set; } = new SqlParams();

        public static QueryState ForTable(EntityInfo entity) => new QueryState { Entity = entity, From = ExpressionTranslator.Quote(entity.DbTableName) };
        public static QueryState ForSql(EntityInfo entity, string sql) => new QueryState { Entity = entity, From = "(" + sql + ") t" };

        public QueryState Clone()
        {
            var copy = (QueryState)MemberwiseClone();
            copy.Wheres = new List<string>(Wheres);
            copy.Orders = new List<string>(Orders);
            copy.Params = Params.Clone();
            return copy;
        }

        public string Build(string select = null, bool withOrder = true, bool withLimit = true)
        {
            var sql = "SELECT " + (IsDistinct ? "DISTINCT " : "") + (select ?? SelectSql ?? "*") + " FROM " + From;
            if (Wheres.Count > 0) sql += " WHERE " + string.Join(" AND ", Wheres);
            if (withOrder && Orders.Count > 0) sql += " ORDER BY " + string.Join(", ", Orders);
            if (withLimit && (TakeNum.HasValue || SkipNum.HasValue))
                sql += " LIMIT " + (SkipNum ?? 0) + ", " + (TakeNum.HasValue ? TakeNum.Value.ToString() : "18446744073709551615");
            return sql;
        }

        /// <summary>COUNT over the filtered rows; a DISTINCT projection is counted as a subquery.</summary>
        public string BuildCount()
            => IsDistinct ? "SELECT COUNT(1) FROM (" + Build(withOrder: false, withLimit: false) + ") c" : Build("COUNT(1)", false, false);
    }

    internal class SugarQueryable<T> : ISugarQueryable<T>
    {
        private readonly SqlSugarClient _db;
        private readonly QueryState _state;

        public SugarQueryable(SqlSugarClient db, QueryState state)
        {
            _db = db;
            _state = state;
        }

        private ExpressionTranslator Translator => new ExpressionTranslator(_state.Params);

        #region building

        public ISugarQueryable<T> Where(Expression<Func<T, bool>> expression)
        {
            _state.Wheres.Add(Translator.Predicate(expression));
            return this;
        }

        public ISugarQueryable<T> Where(string whereString, object parameters = null)
        {
            if (string.IsNullOrWhiteSpace(whereString)) return this;
            _state.Wheres.Add("(" + whereString + ")");
            foreach (var p in AdoProvider.ToParameters(parameters))
                _state.Params.List.Add(p);
            return this;
        }

        public ISugarQueryable<T> WhereIF(bool isWhere, Expression<Func<T, bool>> expression) => isWhere ? Where(expression) : this;
        public ISugarQueryable<T> WhereIF(bool isWhere, string whereString, object parameters = null) => isWhere ? Where(whereString, parameters) : this;

        public ISugarQueryable<T> In<TParamter>(params TParamter[] pkValues) => InColumn(PrimaryKey(), pkValues.Cast<object>());
        public ISugarQueryable<T> In<TParamter>(List<TParamter> pkValues) => InColumn(PrimaryKey(), pkValues.Cast<object>());

        public ISugarQueryable<T> In<TParamter>(Expression<Func<T, object>> expression, List<TParamter> inValues)
            => InColumn(_state.Entity.ColumnName(ExpressionTranslator.MemberNames(expression)[0]), inValues.Cast<object>());

        private ISugarQueryable<T> InColumn(string column, IEnumerable<object> values)
        {
            var names = values.Select(v => _state.Params.Add(v)).ToList();
            _state.Wheres.Add(names.Count == 0 ? "(1=0)" : "(" + ExpressionTranslator.Quote(column) + " IN (" + string.Join(", ", names) + "))");
            return this;
        }

        private string PrimaryKey()
        {
            var keys = _state.Entity.PrimaryKeys;
            if (keys.Count != 1) throw new SqlSugarException(_state.Entity.Type.Name + " needs exactly one IsPrimaryKey column for In/InSingle");
            return keys[0].DbColumnName;
        }

        public ISugarQueryable<T> OrderBy(Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc)
        {
            foreach (var item in Translator.Items(expression))
                _state.Orders.Add(item + (type == OrderByType.Desc ? " DESC" : " ASC"));
            return this;
        }

        public ISugarQueryable<T> OrderBy(string orderFileds)
        {
            if (!string.IsNullOrWhiteSpace(orderFileds)) _state.Orders.Add(orderFileds);
            return this;
        }

        public ISugarQueryable<T> OrderByDescending(Expression<Func<T, object>> expression) => OrderBy(expression, OrderByType.Desc);
        public ISugarQueryable<T> OrderByIF(bool isOrderBy, Expression<Func<T, object>> expression, OrderByType type = OrderByType.Asc) => isOrderBy ? OrderBy(expression, type) : this;

        public ISugarQueryable<T> Distinct()
        {
            _state.IsDistinct = true;
            return this;
        }

        public ISugarQueryable<T> Take(int num)
        {
            _state.TakeNum = num;
            return this;
        }

        public ISugarQueryable<T> Skip(int num)
        {
            _state.SkipNum = num;
            return this;
        }

        public ISugarQueryable<T> Clone() => new SugarQueryable<T>(_db, _state.Clone());

        public ISugarQueryable<TResult> Select<TResult>(Expression<Func<T, TResult>> expression)
        {
            var state = _state.Clone();
            state.SelectSql = new ExpressionTranslator(state.Params).Select(expression);
            return new SugarQueryable<TResult>(_db, state);
        }

        public ISugarQueryable<TResult> Select<TResult>(string selectSql)
        {
            var state = _state.Clone();
            state.SelectSql = selectSql;
            return new SugarQueryable<TResult>(_db, state);
        }

        #endregion

        #region running

        public T First() => AdoProvider.Wait(FirstCore(false));
        public T First(Expression<Func<T, bool>> expression) => Where(expression).First();
        public Task<T> FirstAsync() => FirstCore(true);
        public Task<T> FirstAsync(Expression<Func<T, bool>> expression) => Where(expression).FirstAsync();

        private async Task<T> FirstCore(bool isAsync)
        {
            var state = _state.Clone();
            state.TakeNum = 1;
            return (await List(state.Build(), isAsync)).FirstOrDefault();
        }

        public T Single() => AdoProvider.Wait(SingleCore(false));
        public T Single(Expression<Func<T, bool>> expression) => Where(expression).Single();
        public Task<T> SingleAsync() => SingleCore(true);
        public Task<T> SingleAsync(Expression<Func<T, bool>> expression) => Where(expression).SingleAsync();

        private async Task<T> SingleCore(bool isAsync)
        {
            var state = _state.Clone();
            state.TakeNum = 2;
            var rows = await List(state.Build(), isAsync);
            if (rows.Count > 1) throw new SqlSugarException("Single() found more than one row");
            return rows.FirstOrDefault();
        }

        public T InSingle(object pkValue) => In(pkValue).Single();
        public Task<T> InSingleAsync(object pkValue) => In(pkValue).SingleAsync();

        public bool Any() => AdoProvider.Wait(AnyCore(false));
        public bool Any(Expression<Func<T, bool>> expression) => Where(expression).Any();
        public Task<bool> AnyAsync() => AnyCore(true);
        public Task<bool> AnyAsync(Expression<Func<T, bool>> expression) => Where(expression).AnyAsync();

        private async Task<bool> AnyCore(bool isAsync)
        {
            var state = _state.Clone();
            state.TakeNum = 1;
            state.IsDistinct = false;
            return await Scalar(state.Build("1", false), isAsync) != null;
        }

        public int Count() => AdoProvider.Wait(CountCore(false));
        public int Count(Expression<Func<T, bool>> expression) => Where(expression).Count();
        public Task<int> CountAsync() => CountCore(true);
        public Task<int> CountAsync(Expression<Func<T, bool>> expression) => Where(expression).CountAsync();

        private async Task<int> CountCore(bool isAsync) => (int)ValueConverter.Convert(await Scalar(_state.BuildCount(), isAsync), typeof(int));

        public TResult Sum<TResult>(Expression<Func<T, TResult>> expression) => AdoProvider.Wait(Aggregate("SUM", expression, false));
        public Task<TResult> SumAsync<TResult>(Expression<Func<T, TResult>> expression) => Aggregate("SUM", expression, true);
        public TResult Max<TResult>(Expression<Func<T, TResult>> expression) => AdoProvider.Wait(Aggregate("MAX", expression, false));
        public Task<TResult> MaxAsync<TResult>(Expression<Func<T, TResult>> expression) => Aggregate("MAX", expression, true);
        public TResult Min<TResult>(Expression<Func<T, TResult>> expression) => AdoProvider.Wait(Aggregate("MIN", expression, false));
        public Task<TResult> MinAsync<TResult>(Expression<Func<T, TResult>> expression) => Aggregate("MIN", expression, true);

        private async Task<TResult> Aggregate<TResult>(string function, Expression<Func<T, TResult>> expression, bool isAsync)
        {
            var state = _state.Clone();
            var column = new ExpressionTranslator(state.Params).Select(expression);
            var sql = state.Build(function + "(" + column + ")", false, false);
            return (TResult)ValueConverter.Convert(await Scalar(sql, isAsync, state.Params), typeof(TResult));
        }

        public List<T> ToList() => AdoProvider.Wait(List(_state.Build(), false));
        public Task<List<T>> ToListAsync() => List(_state.Build(), true);

        public List<T> ToPageList(int pageIndex, int pageSize) => AdoProvider.Wait(List(PageSql(pageIndex, pageSize), false));
        public Task<List<T>> ToPageListAsync(int pageIndex, int pageSize) => List(PageSql(pageIndex, pageSize), true);

        public List<T> ToPageList(int pageIndex, int pageSize, ref int totalNumber)
        {
            totalNumber = Count();
            return ToPageList(pageIndex, pageSize);
        }

        public async Task<List<T>> ToPageListAsync(int pageIndex, int pageSize, RefAsync<int> totalNumber)
        {
            totalNumber.Value = await CountAsync();
            return await ToPageListAsync(pageIndex, pageSize);
        }

        /// <summary>Page numbers start at 1.</summary>
        private string PageSql(int pageIndex, int pageSize)
        {
            var state = _state.Clone();
            state.SkipNum = (Math.Max(pageIndex, 1) - 1) * pageSize;
            state.TakeNum = pageSize;
            return state.Build();
        }

        public DataTable ToDataTable() => _db.Ado.GetDataTable(_state.Build(), _state.Params.List);
        public Task<DataTable> ToDataTableAsync() => _db.Ado.GetDataTableAsync(_state.Build(), _state.Params.List);

        public KeyValuePair<string, List<SugarParameter>> ToSql() => new KeyValuePair<string, List<SugarParameter>>(_state.Build(), _state.Params.List.ToList());

        private Task<List<T>> List(string sql, bool isAsync) => _db.Ado.QueryCore<T>(sql, _state.Params.List, isAsync);

        private Task<object> Scalar(string sql, bool isAsync, SqlParams pars = null) => _db.Ado.ScalarCore(sql, (pars ?? _state.Params).List, isAsync);

        #endregion
    }
}
