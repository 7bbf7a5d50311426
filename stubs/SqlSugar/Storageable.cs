// Stand-in for SqlSugar: Storageable<T> (insert-or-update by primary key or chosen where columns).
using System.Globalization;
using System.Linq.Expressions;

namespace SqlSugar
{
    public interface IStorageable<T> where T : class, new()
    {
        IStorageable<T> WhereColumns(Expression<Func<T, object>> columns);
        StorageableResult<T> ToStorage();
        Task<StorageableResult<T>> ToStorageAsync();
        int ExecuteCommand();
        Task<int> ExecuteCommandAsync();
    }

    public class StorageableInfo<T>
    {
        public T Item { get; set; }
    }

    /// <summary>The rows split into those to insert (no row with their key yet) and those to update.</summary>
    public class StorageableResult<T> where T : class, new()
    {
        internal StorageableResult(ISqlSugarClient db, List<T> inserts, List<T> updates, List<string> keyColumns)
        {
            InsertList = inserts.Select(i => new StorageableInfo<T> { Item = i }).ToList();
            UpdateList = updates.Select(i => new StorageableInfo<T> { Item = i }).ToList();
            AsInsertable = db.Insertable(inserts);
            AsUpdateable = db.Updateable(updates).WhereColumns(keyColumns.ToArray());
        }

        /// <summary>
        /// Only insert and update lists exist in this stub, each StorageableInfo holding just the
        /// row. SqlSugar's StorageableResult also has error, ignore, delete and other lists and an
        /// AsDeleteable, which are filled by its Split methods.
        /// </summary>
        public List<StorageableInfo<T>> InsertList { get; }
        public List<StorageableInfo<T>> UpdateList { get; }
        public IInsertable<T> AsInsertable { get; }
        public IUpdateable<T> AsUpdateable { get; }
    }

    internal class StorageableProvider<T> : IStorageable<T> where T : class, new()
    {
        private readonly SqlSugarClient _db;
        private readonly List<T> _items;
        private readonly EntityInfo _entity = EntityInfo.Get(typeof(T));
        private List<EntityColumnInfo> _keys;

        public StorageableProvider(SqlSugarClient db, List<T> items)
        {
            _db = db;
            _items = (items ?? new List<T>()).Where(i => i != null).ToList();
            _keys = _entity.PrimaryKeys;
        }

        public IStorageable<T> WhereColumns(Expression<Func<T, object>> columns)
        {
            var names = ExpressionTranslator.MemberNames(columns);
            _keys = _entity.Columns.Where(c => names.Contains(c.PropertyName)).ToList();
            return this;
        }

        public StorageableResult<T> ToStorage() => AdoProvider.Wait(Split(false));
        public Task<StorageableResult<T>> ToStorageAsync() => Split(true);

        public int ExecuteCommand() => AdoProvider.Wait(Execute(false));
        public Task<int> ExecuteCommandAsync() => Execute(true);

        private async Task<int> Execute(bool isAsync)
        {
            var result = await Split(isAsync);
            if (isAsync)
                return await result.AsInsertable.ExecuteCommandAsync() + await result.AsUpdateable.ExecuteCommandAsync();
            return result.AsInsertable.ExecuteCommand() + result.AsUpdateable.ExecuteCommand();
        }

        /// <summary>Looks up which keys already exist (one query) and splits the rows accordingly.</summary>
        private async Task<StorageableResult<T>> Split(bool isAsync)
        {
            if (_keys.Count == 0) throw new SqlSugarException(typeof(T).Name + " has no primary key: use WhereColumns");
            var existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (_items.Count > 0)
            {
                var pars = new SqlParams();
                var conditions = _items.Select(item => "(" + string.Join(" AND ", _keys.Select(k =>
                    ExpressionTranslator.Quote(k.DbColumnName) + " = " + pars.Add(ValueConverter.ToDbValue(k.GetValue(item))))) + ")");
                var sql = "SELECT " + string.Join(", ", _keys.Select(k => ExpressionTranslator.Quote(k.DbColumnName)))
                          + " FROM " + ExpressionTranslator.Quote(_entity.DbTableName) + " WHERE " + string.Join(" OR ", conditions);
                var rows = await _db.Ado.QueryCore<T>(sql, pars.List, isAsync);
                foreach (var row in rows) existing.Add(Key(row));
            }
            var inserts = _items.Where(i => !existing.Contains(Key(i))).ToList();
            var updates = _items.Where(i => existing.Contains(Key(i))).ToList();
            return new StorageableResult<T>(_db, inserts, updates, _keys.Select(k => k.PropertyName).ToList());
        }

        /// <summary>Key values as text; compared without case like the database's default collation.</summary>
        private string Key(T item)
            => string.Join("\u0001", _keys.Select(k => Convert.ToString(ValueConverter.ToDbValue(k.GetValue(item)), CultureInfo.InvariantCulture)));
    }
}
