// Stand-in for SqlSugar: Insertable<T> (INSERT of one entity or a list, identity returned on request).
using System.Linq.Expressions;

namespace SqlSugar
{
    public interface IInsertable<T>
    {
        IInsertable<T> InsertColumns(Expression<Func<T, object>> columns);
        IInsertable<T> InsertColumns(params string[] columns);
        IInsertable<T> IgnoreColumns(Expression<Func<T, object>> columns);
        IInsertable<T> IgnoreColumns(params string[] columns);
        IInsertable<T> IgnoreColumns(bool ignoreNullColumn);
        int ExecuteCommand();
        Task<int> ExecuteCommandAsync();
        int ExecuteReturnIdentity();
        Task<int> ExecuteReturnIdentityAsync();
        long ExecuteReturnBigIdentity();
        Task<long> ExecuteReturnBigIdentityAsync();
        T ExecuteReturnEntity();
        Task<T> ExecuteReturnEntityAsync();
    }

    internal class InsertableProvider<T> : IInsertable<T> where T : class, new()
    {
        private const int MaxParamsPerCommand = 20000;
        private readonly SqlSugarClient _db;
        private readonly List<T> _items;
        private readonly EntityInfo _entity = EntityInfo.Get(typeof(T));
        private readonly List<string> _only = new List<string>();
        private readonly List<string> _ignore = new List<string>();
        private bool _ignoreNull;

        public InsertableProvider(SqlSugarClient db, List<T> items)
        {
            _db = db;
            _items = (items ?? new List<T>()).Where(i => i != null).ToList();
        }

        public IInsertable<T> InsertColumns(Expression<Func<T, object>> columns) => InsertColumns(ExpressionTranslator.MemberNames(columns).ToArray());

        public IInsertable<T> InsertColumns(params string[] columns)
        {
            _only.AddRange(columns);
            return this;
        }

        public IInsertable<T> IgnoreColumns(Expression<Func<T, object>> columns) => IgnoreColumns(ExpressionTranslator.MemberNames(columns).ToArray());

        public IInsertable<T> IgnoreColumns(params string[] columns)
        {
            _ignore.AddRange(columns);
            return this;
        }

        /// <summary>
        /// This overload takes only one argument. SqlSugar's IgnoreColumns(bool) also has an
        /// optional second isOffIdentity parameter. In this stub, identity columns are always left
        /// out of the inserted columns.
        /// </summary>
        public IInsertable<T> IgnoreColumns(bool ignoreNullColumn)
        {
            _ignoreNull = ignoreNullColumn;
            return this;
        }

        public int ExecuteCommand() => AdoProvider.Wait(Insert(false));
        public Task<int> ExecuteCommandAsync() => Insert(true);
        public int ExecuteReturnIdentity() => (int)AdoProvider.Wait(InsertReturnId(false));
        public async Task<int> ExecuteReturnIdentityAsync() => (int)await InsertReturnId(true);
        public long ExecuteReturnBigIdentity() => AdoProvider.Wait(InsertReturnId(false));
        public Task<long> ExecuteReturnBigIdentityAsync() => InsertReturnId(true);
        public T ExecuteReturnEntity() => AdoProvider.Wait(InsertReturnEntity(false));
        public Task<T> ExecuteReturnEntityAsync() => InsertReturnEntity(true);

        /// <summary>Columns written: not identity, not IsOnlyIgnoreInsert, within InsertColumns, outside IgnoreColumns.</summary>
        private List<EntityColumnInfo> Columns(T item)
            => _entity.Columns.Where(c => !c.IsIdentity && !c.IsOnlyIgnoreInsert
                                          && (_only.Count == 0 || Named(_only, c))
                                          && !Named(_ignore, c)
                                          && !(_ignoreNull && item != null && c.GetValue(item) == null)).ToList();

        internal static bool Named(List<string> names, EntityColumnInfo c)
            => names.Any(n => string.Equals(n, c.PropertyName, StringComparison.OrdinalIgnoreCase) || string.Equals(n, c.DbColumnName, StringComparison.OrdinalIgnoreCase));

        private (string sql, SqlParams pars) Statement(IReadOnlyList<T> rows, List<EntityColumnInfo> columns)
        {
            var pars = new SqlParams();
            var values = rows.Select(r => "(" + string.Join(", ", columns.Select(c => pars.Add(ValueConverter.ToDbValue(c.GetValue(r))))) + ")");
            var sql = "INSERT INTO " + ExpressionTranslator.Quote(_entity.DbTableName)
                      + " (" + string.Join(", ", columns.Select(c => ExpressionTranslator.Quote(c.DbColumnName))) + ") VALUES "
                      + string.Join(", ", values);
            return (sql, pars);
        }

        private Task<int> Insert(bool isAsync)
        {
            var batches = new List<(string sql, SqlParams pars)>();
            if (_ignoreNull)
            {
                batches.AddRange(_items.Select(i => Statement(new[] { i }, Columns(i))));
            }
            else if (_items.Count > 0)
            {
                var columns = Columns(null);
                var perCommand = Math.Max(1, MaxParamsPerCommand / Math.Max(1, columns.Count));
                for (var i = 0; i < _items.Count; i += perCommand)
                    batches.Add(Statement(_items.Skip(i).Take(perCommand).ToList(), columns));
            }
            return _db.Ado.ExecuteBatch(batches, isAsync);
        }

        /// <summary>Inserts the (first) entity and returns LAST_INSERT_ID() of the same command.</summary>
        private async Task<long> InsertReturnId(bool isAsync)
        {
            if (_items.Count == 0) throw new SqlSugarException("nothing to insert");
            var item = _items[0];
            var (sql, pars) = Statement(new[] { item }, Columns(item));
            var id = await _db.Ado.ScalarCore(sql + "; SELECT LAST_INSERT_ID();", pars.List, isAsync);
            return (long)ValueConverter.Convert(id, typeof(long));
        }

        private async Task<T> InsertReturnEntity(bool isAsync)
        {
            var id = await InsertReturnId(isAsync);
            _entity.Identity?.SetValue(_items[0], id);
            return _items[0];
        }
    }
}
