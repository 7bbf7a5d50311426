// Stand-in for SqlSugar: Updateable<T> (UPDATE of entities by primary key / where columns, or SET lists with a where).
using System.Linq.Expressions;

namespace SqlSugar
{
    /// <summary>
    /// SetColumns and Where are queued as functions of a SqlParams, so their parameter names are
    /// made only when Update builds the command. Update works in one of two modes. If there is any
    /// SetColumns, or there are no entities, it writes one UPDATE ... SET ... WHERE statement;
    /// nothing runs without SetColumns, and it throws without a Where. Otherwise it writes one
    /// UPDATE per entity, matched by WhereColumns or primary keys unless a Where is given, and it
    /// skips key, identity and ignored columns. Up to 100 statements share a command, or 1 once a
    /// raw SQL Where is used, because each statement adds that Where's parameters to the shared
    /// list again. An entity with no column left to set gives no statement.
    /// </summary>
    public interface IUpdateable<T>
    {
        IUpdateable<T> SetColumns(Expression<Func<T, bool>> columns);
        IUpdateable<T> SetColumns(Expression<Func<T, T>> columns);
        IUpdateable<T> SetColumnsIF(bool isUpdateColumns, Expression<Func<T, bool>> columns);
        IUpdateable<T> UpdateColumns(Expression<Func<T, object>> columns);
        IUpdateable<T> UpdateColumns(params string[] columns);
        IUpdateable<T> IgnoreColumns(Expression<Func<T, object>> columns);
        IUpdateable<T> IgnoreColumns(params string[] columns);
        IUpdateable<T> IgnoreColumns(bool ignoreAllNullColumns, bool isOffIdentity = false, bool ignoreAllDefaultValue = false);
        IUpdateable<T> WhereColumns(Expression<Func<T, object>> columns);
        IUpdateable<T> WhereColumns(params string[] columns);
        IUpdateable<T> Where(Expression<Func<T, bool>> expression);
        IUpdateable<T> Where(string whereSql, object parameters = null);
        int ExecuteCommand();
        Task<int> ExecuteCommandAsync();
        bool ExecuteCommandHasChange();
        Task<bool> ExecuteCommandHasChangeAsync();
    }

    internal class UpdateableProvider<T> : IUpdateable<T> where T : class, new()
    {
        private const int EntitiesPerCommand = 100;
        private readonly SqlSugarClient _db;
        private readonly List<T> _items;
        private readonly EntityInfo _entity = EntityInfo.Get(typeof(T));
        private readonly List<Func<SqlParams, string>> _sets = new List<Func<SqlParams, string>>();
        private readonly List<Func<SqlParams, string>> _wheres = new List<Func<SqlParams, string>>();
        private readonly List<string> _only = new List<string>();
        private readonly List<string> _ignore = new List<string>();
        private readonly List<string> _whereColumns = new List<string>();
        private bool _ignoreNull;
        private bool _ignoreDefault;
        private bool _hasSqlWhere;

        public UpdateableProvider(SqlSugarClient db, List<T> items)
        {
            _db = db;
            _items = (items ?? new List<T>()).Where(i => i != null).ToList();
        }

        #region building

        public IUpdateable<T> SetColumns(Expression<Func<T, bool>> columns)
        {
            _sets.Add(pars => string.Join(", ", new ExpressionTranslator(pars).SetItems(columns)));
            return this;
        }

        public IUpdateable<T> SetColumns(Expression<Func<T, T>> columns)
        {
            _sets.Add(pars => string.Join(", ", new ExpressionTranslator(pars).SetItems(columns)));
            return this;
        }

        public IUpdateable<T> SetColumnsIF(bool isUpdateColumns, Expression<Func<T, bool>> columns) => isUpdateColumns ? SetColumns(columns) : this;

        public IUpdateable<T> UpdateColumns(Expression<Func<T, object>> columns) => UpdateColumns(ExpressionTranslator.MemberNames(columns).ToArray());

        public IUpdateable<T> UpdateColumns(params string[] columns)
        {
            _only.AddRange(columns);
            return this;
        }

        public IUpdateable<T> IgnoreColumns(Expression<Func<T, object>> columns) => IgnoreColumns(ExpressionTranslator.MemberNames(columns).ToArray());

        public IUpdateable<T> IgnoreColumns(params string[] columns)
        {
            _ignore.AddRange(columns);
            return this;
        }

        public IUpdateable<T> IgnoreColumns(bool ignoreAllNullColumns, bool isOffIdentity = false, bool ignoreAllDefaultValue = false)
        {
            _ignoreNull = ignoreAllNullColumns;
            _ignoreDefault = ignoreAllDefaultValue;
            return this;
        }

        public IUpdateable<T> WhereColumns(Expression<Func<T, object>> columns) => WhereColumns(ExpressionTranslator.MemberNames(columns).ToArray());

        public IUpdateable<T> WhereColumns(params string[] columns)
        {
            _whereColumns.AddRange(columns);
            return this;
        }

        public IUpdateable<T> Where(Expression<Func<T, bool>> expression)
        {
            _wheres.Add(pars => new ExpressionTranslator(pars).Predicate(expression));
            return this;
        }

        public IUpdateable<T> Where(string whereSql, object parameters = null)
        {
            _hasSqlWhere = true;
            _wheres.Add(pars =>
            {
                pars.List.AddRange(AdoProvider.ToParameters(parameters));
                return "(" + whereSql + ")";
            });
            return this;
        }

        #endregion

        public int ExecuteCommand() => AdoProvider.Wait(Update(false));
        public Task<int> ExecuteCommandAsync() => Update(true);
        public bool ExecuteCommandHasChange() => ExecuteCommand() > 0;
        public async Task<bool> ExecuteCommandHasChangeAsync() => await ExecuteCommandAsync() > 0;

        private string Table => ExpressionTranslator.Quote(_entity.DbTableName);

        private Task<int> Update(bool isAsync)
        {
            var batches = new List<(string sql, SqlParams pars)>();
            if (_sets.Count > 0 || _items.Count == 0)
            {
                // SET list mode: UPDATE ... SET <SetColumns> WHERE <Where>
                if (_sets.Count == 0) return Task.FromResult(0);
                if (_wheres.Count == 0) throw new SqlSugarException("Updateable.SetColumns needs a Where");
                var pars = new SqlParams();
                var sql = "UPDATE " + Table + " SET " + string.Join(", ", _sets.Select(s => s(pars))) + " WHERE " + string.Join(" AND ", _wheres.Select(w => w(pars)));
                batches.Add((sql, pars));
            }
            else
            {
                // entity mode: one UPDATE per entity, several per command
                var keys = _whereColumns.Count > 0 ? _entity.Columns.Where(c => InsertableProvider<T>.Named(_whereColumns, c)).ToList() : _entity.PrimaryKeys;
                if (_wheres.Count == 0 && keys.Count == 0) throw new SqlSugarException(typeof(T).Name + " has no primary key: use WhereColumns or Where");
                var perCommand = _hasSqlWhere ? 1 : EntitiesPerCommand;
                for (var i = 0; i < _items.Count; i += perCommand)
                {
                    var pars = new SqlParams();
                    var statements = _items.Skip(i).Take(perCommand).Select(item => Statement(item, keys, pars)).Where(s => s != null).ToList();
                    if (statements.Count > 0) batches.Add((string.Join(";\n", statements), pars));
                }
            }
            return _db.Ado.ExecuteBatch(batches, isAsync);
        }

        private string Statement(T item, List<EntityColumnInfo> keys, SqlParams pars)
        {
            var sets = new List<string>();
            foreach (var c in _entity.Columns)
            {
                if (c.IsPrimarykey || c.IsIdentity || c.IsOnlyIgnoreUpdate || keys.Contains(c)) continue;
                if (_only.Count > 0 && !InsertableProvider<T>.Named(_only, c)) continue;
                if (InsertableProvider<T>.Named(_ignore, c)) continue;
                var value = c.GetValue(item);
                if (_ignoreNull && value == null) continue;
                if (_ignoreDefault && (value == null || (value.GetType().IsValueType && value.Equals(Activator.CreateInstance(value.GetType()))))) continue;
                sets.Add(ExpressionTranslator.Quote(c.DbColumnName) + " = " + pars.Add(ValueConverter.ToDbValue(value)));
            }
            if (sets.Count == 0) return null;
            var where = _wheres.Count > 0
                ? string.Join(" AND ", _wheres.Select(w => w(pars)))
                : string.Join(" AND ", keys.Select(k => ExpressionTranslator.Quote(k.DbColumnName) + " = " + pars.Add(ValueConverter.ToDbValue(k.GetValue(item)))));
            return "UPDATE " + Table + " SET " + string.Join(", ", sets) + " WHERE " + where;
        }
    }
}
