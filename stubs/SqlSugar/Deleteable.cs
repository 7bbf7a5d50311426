// Stand-in for SqlSugar: Deleteable<T> (DELETE by condition, by primary key values, or by entities).
using System.Linq.Expressions;

namespace SqlSugar
{
    /// <summary>
    /// Builds a DELETE statement for T's table. Each condition becomes a parenthesised clause, and
    /// the clauses are joined with AND. A condition can match entity keys (OR-ed together), be an
    /// expression or raw SQL predicate, or be an IN list. All parameters collect in one SqlParams.
    /// An empty entity list returns 0 without running SQL, an empty IN list adds (1=0), and no
    /// condition at all covers the whole table.
    /// </summary>
    public interface IDeleteable<T>
    {
        IDeleteable<T> Where(Expression<Func<T, bool>> expression);
        IDeleteable<T> Where(string whereString, object parameters = null);
        IDeleteable<T> In<PkType>(PkType primaryKeyValue);
        IDeleteable<T> In<PkType>(PkType[] primaryKeyValues);
        IDeleteable<T> In<PkType>(List<PkType> primaryKeyValues);
        IDeleteable<T> In<PkType>(Expression<Func<T, object>> inField, List<PkType> primaryKeyValues);
        int ExecuteCommand();
        Task<int> ExecuteCommandAsync();
        bool ExecuteCommandHasChange();
        Task<bool> ExecuteCommandHasChangeAsync();
    }

    internal class DeleteableProvider<T> : IDeleteable<T> where T : class, new()
    {
        private readonly SqlSugarClient _db;
        private readonly EntityInfo _entity = EntityInfo.Get(typeof(T));
        private readonly SqlParams _pars = new SqlParams();
        private readonly List<string> _wheres = new List<string>();
        private readonly bool _nothing;

        /// <summary>Entities given here are deleted by their primary key values; an empty entity list deletes nothing.</summary>
        public DeleteableProvider(SqlSugarClient db, List<T> items, bool byEntities)
        {
            _db = db;
            items = (items ?? new List<T>()).Where(i => i != null).ToList();
            _nothing = byEntities && items.Count == 0;
            if (items.Count == 0) return;
            var keys = _entity.PrimaryKeys;
            if (keys.Count == 0) throw new SqlSugarException(typeof(T).Name + " has no primary key to delete entities by");
            _wheres.Add("(" + string.Join(" OR ", items.Select(item =>
                "(" + string.Join(" AND ", keys.Select(k => ExpressionTranslator.Quote(k.DbColumnName) + " = " + _pars.Add(ValueConverter.ToDbValue(k.GetValue(item))))) + ")")) + ")");
        }

        public IDeleteable<T> Where(Expression<Func<T, bool>> expression)
        {
            _wheres.Add(new ExpressionTranslator(_pars).Predicate(expression));
            return this;
        }

        public IDeleteable<T> Where(string whereString, object parameters = null)
        {
            _wheres.Add("(" + whereString + ")");
            _pars.List.AddRange(AdoProvider.ToParameters(parameters));
            return this;
        }

        public IDeleteable<T> In<PkType>(PkType primaryKeyValue) => InColumn(PrimaryKey(), new object[] { primaryKeyValue });
        public IDeleteable<T> In<PkType>(PkType[] primaryKeyValues) => InColumn(PrimaryKey(), primaryKeyValues.Cast<object>());
        public IDeleteable<T> In<PkType>(List<PkType> primaryKeyValues) => InColumn(PrimaryKey(), primaryKeyValues.Cast<object>());

        public IDeleteable<T> In<PkType>(Expression<Func<T, object>> inField, List<PkType> primaryKeyValues)
            => InColumn(_entity.ColumnName(ExpressionTranslator.MemberNames(inField)[0]), primaryKeyValues.Cast<object>());

        private IDeleteable<T> InColumn(string column, IEnumerable<object> values)
        {
            var names = values.Select(v => _pars.Add(ValueConverter.ToDbValue(v))).ToList();
            _wheres.Add(names.Count == 0 ? "(1=0)" : "(" + ExpressionTranslator.Quote(column) + " IN (" + string.Join(", ", names) + "))");
            return this;
        }

        private string PrimaryKey()
        {
            var keys = _entity.PrimaryKeys;
            if (keys.Count != 1) throw new SqlSugarException(typeof(T).Name + " needs exactly one IsPrimaryKey column for In");
            return keys[0].DbColumnName;
        }

        public int ExecuteCommand() => _nothing ? 0 : _db.Ado.ExecuteCommand(Sql(), _pars.List);
        public Task<int> ExecuteCommandAsync() => _nothing ? Task.FromResult(0) : _db.Ado.ExecuteCommandAsync(Sql(), _pars.List);
        public bool ExecuteCommandHasChange() => ExecuteCommand() > 0;
        public async Task<bool> ExecuteCommandHasChangeAsync() => await ExecuteCommandAsync() > 0;

        /// <summary>Without any condition every row of the table is deleted.</summary>
        private string Sql()
            => "DELETE FROM " + ExpressionTranslator.Quote(_entity.DbTableName) + (_wheres.Count > 0 ? " WHERE " + string.Join(" AND ", _wheres) : "");
    }
}
