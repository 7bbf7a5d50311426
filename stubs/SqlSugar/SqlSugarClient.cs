// Stand-in for SqlSugar: the client (SqlSugarClient / SqlSugarScope), its configuration and the small result types.
namespace SqlSugar
{
    /// <summary>Database kinds; this stand-in talks to MySQL / MariaDB only.</summary>
    public enum DbType
    {
        /// <summary>
        /// DbType lists only MySql here, while SqlSugar's enum also names SqlServer, PostgreSQL,
        /// Sqlite, Oracle and other databases.
        /// </summary>
        MySql = 0
    }

    /// <summary>Where the mapping comes from; the stand-in reads the attributes either way.</summary>
    public enum InitKeyType
    {
        SystemTable = 0,
        Attribute = 1
    }

    public enum OrderByType
    {
        Asc = 0,
        Desc = 1
    }

    public class ConnectionConfig
    {
        public object ConfigId { get; set; }
        public DbType DbType { get; set; }
        public string ConnectionString { get; set; }
        /// <summary>Connections are pooled and opened per command outside transactions, so they always close.</summary>
        public bool IsAutoCloseConnection { get; set; }
        public InitKeyType InitKeyType { get; set; } = InitKeyType.Attribute;
    }

    /// <summary>SQL hooks: logging before a command runs and the error a command raised.</summary>
    public class AopProvider
    {
        public Action<string, SugarParameter[]> OnLogExecuting { get; set; }
        public Action<SqlSugarException> OnError { get; set; }
    }

    public class SqlSugarException : Exception
    {
        public SqlSugarException(string message, Exception inner = null, string sql = null, object parametres = null) : base(message, inner)
        {
            Sql = sql;
            Parametres = parametres;
        }

        public string Sql { get; }
        public object Parametres { get; }
    }

    /// <summary>Value passed by reference into async paging (the total row count).</summary>
    public class RefAsync<T>
    {
        public RefAsync() { }
        public RefAsync(T value) { Value = value; }
        public T Value { get; set; }
        public static implicit operator RefAsync<T>(T value) => new RefAsync<T>(value);
        public static implicit operator T(RefAsync<T> value) => value == null ? default : value.Value;
        public override string ToString() => Value?.ToString();
    }

    public class DbResult<T>
    {
        public bool IsSuccess { get; set; }
        public Exception ErrorException { get; set; }
        public string ErrorMessage { get; set; }
        public T Data { get; set; }
    }

    public interface ISqlSugarClient : IDisposable
    {
        ConnectionConfig CurrentConnectionConfig { get; }
        AdoProvider Ado { get; }
        AopProvider Aop { get; }
        CodeFirstProvider CodeFirst { get; }
        DbMaintenanceProvider DbMaintenance { get; }
        ContextMethods Utilities { get; }

        ISugarQueryable<T> Queryable<T>();
        ISugarQueryable<T> SqlQueryable<T>(string sql) where T : class, new();
        IInsertable<T> Insertable<T>(T insertObj) where T : class, new();
        IInsertable<T> Insertable<T>(List<T> insertObjs) where T : class, new();
        IInsertable<T> Insertable<T>(T[] insertObjs) where T : class, new();
        IUpdateable<T> Updateable<T>() where T : class, new();
        IUpdateable<T> Updateable<T>(T updateObj) where T : class, new();
        IUpdateable<T> Updateable<T>(List<T> updateObjs) where T : class, new();
        IDeleteable<T> Deleteable<T>() where T : class, new();
        IDeleteable<T> Deleteable<T>(T deleteObj) where T : class, new();
        IDeleteable<T> Deleteable<T>(List<T> deleteObjs) where T : class, new();
        IStorageable<T> Storageable<T>(T data) where T : class, new();
        IStorageable<T> Storageable<T>(List<T> dataList) where T : class, new();

        SugarUnitOfWork CreateContext(bool isTran = true);
        void BeginTran();
        void CommitTran();
        void RollbackTran();
        Task BeginTranAsync();
        Task CommitTranAsync();
        Task RollbackTranAsync();
        DbResult<bool> UseTran(Action action, Action<Exception> errorCallBack = null);
        DbResult<T> UseTran<T>(Func<T> action, Action<Exception> errorCallBack = null);
        Task<DbResult<bool>> UseTranAsync(Func<Task> action, Action<Exception> errorCallBack = null);
        Task<DbResult<T>> UseTranAsync<T>(Func<Task<T>> action, Action<Exception> errorCallBack = null);
    }

    /// <summary>
    /// One configured database. Outside a transaction every command takes a pooled connection of its own,
    /// so one client may serve several threads; a transaction pins one connection until commit/rollback.
    /// </summary>
    public class SqlSugarClient : ISqlSugarClient
    {
        private AdoProvider _ado;

        public SqlSugarClient(ConnectionConfig config)
        {
            if (config == null || string.IsNullOrWhiteSpace(config.ConnectionString))
                throw new SqlSugarException("ConnectionConfig.ConnectionString is required");
            // Any DbType other than MySql throws here, unlike SqlSugar, which accepts each
            // database its DbType enum names.
            if (config.DbType != DbType.MySql)
                throw new SqlSugarException("only DbType.MySql is supported");
            CurrentConnectionConfig = config;
            Aop = new AopProvider();
            CodeFirst = new CodeFirstProvider(this);
            DbMaintenance = new DbMaintenanceProvider(this);
            Utilities = new ContextMethods();
        }

        public SqlSugarClient(ConnectionConfig config, Action<SqlSugarClient> configAction) : this(config)
        {
            configAction?.Invoke(this);
        }

        public ConnectionConfig CurrentConnectionConfig { get; }
        public virtual AdoProvider Ado => _ado ??= new AdoProvider(this);
        public AopProvider Aop { get; }
        public CodeFirstProvider CodeFirst { get; }
        public DbMaintenanceProvider DbMaintenance { get; }
        public ContextMethods Utilities { get; }

        public ISugarQueryable<T> Queryable<T>() => new SugarQueryable<T>(this, QueryState.ForTable(EntityInfo.Get(typeof(T))));
        public ISugarQueryable<T> SqlQueryable<T>(string sql) where T : class, new() => new SugarQueryable<T>(this, QueryState.ForSql(EntityInfo.Get(typeof(T)), sql));

        public IInsertable<T> Insertable<T>(T insertObj) where T : class, new() => new InsertableProvider<T>(this, new List<T> { insertObj });
        public IInsertable<T> Insertable<T>(List<T> insertObjs) where T : class, new() => new InsertableProvider<T>(this, insertObjs);
        public IInsertable<T> Insertable<T>(T[] insertObjs) where T : class, new() => new InsertableProvider<T>(this, insertObjs.ToList());

        public IUpdateable<T> Updateable<T>() where T : class, new() => new UpdateableProvider<T>(this, new List<T>());
        public IUpdateable<T> Updateable<T>(T updateObj) where T : class, new() => new UpdateableProvider<T>(this, new List<T> { updateObj });
        public IUpdateable<T> Updateable<T>(List<T> updateObjs) where T : class, new() => new UpdateableProvider<T>(this, updateObjs);

        public IDeleteable<T> Deleteable<T>() where T : class, new() => new DeleteableProvider<T>(this, new List<T>(), false);
        public IDeleteable<T> Deleteable<T>(T deleteObj) where T : class, new() => new DeleteableProvider<T>(this, new List<T> { deleteObj }, true);
        public IDeleteable<T> Deleteable<T>(List<T> deleteObjs) where T : class, new() => new DeleteableProvider<T>(this, deleteObjs, true);

        public IStorageable<T> Storageable<T>(T data) where T : class, new() => new StorageableProvider<T>(this, new List<T> { data });
        public IStorageable<T> Storageable<T>(List<T> dataList) where T : class, new() => new StorageableProvider<T>(this, dataList);

        /// <summary>Unit of work: begins a transaction when <paramref name="isTran"/>; disposing without Commit rolls it back.</summary>
        public SugarUnitOfWork CreateContext(bool isTran = true) => new SugarUnitOfWork(this, isTran);

        public void BeginTran() => Ado.BeginTran();
        public void CommitTran() => Ado.CommitTran();
        public void RollbackTran() => Ado.RollbackTran();
        public Task BeginTranAsync() => Ado.BeginTranAsync();
        public Task CommitTranAsync() => Ado.CommitTranAsync();
        public Task RollbackTranAsync() => Ado.RollbackTranAsync();
        public DbResult<bool> UseTran(Action action, Action<Exception> errorCallBack = null) => Ado.UseTran(action, errorCallBack);
        public DbResult<T> UseTran<T>(Func<T> action, Action<Exception> errorCallBack = null) => Ado.UseTran(action, errorCallBack);
        public Task<DbResult<bool>> UseTranAsync(Func<Task> action, Action<Exception> errorCallBack = null) => Ado.UseTranAsync(action, errorCallBack);
        public Task<DbResult<T>> UseTranAsync<T>(Func<Task<T>> action, Action<Exception> errorCallBack = null) => Ado.UseTranAsync(action, errorCallBack);

        public void Dispose() => Ado.Dispose();
    }

    /// <summary>
    /// Thread-safe client for singletons: each async flow (request, task) gets its own transaction state,
    /// so a transaction begun in one flow is never seen by another.
    /// </summary>
    public class SqlSugarScope : SqlSugarClient
    {
        private readonly AsyncLocal<AdoProvider> _flowAdo = new AsyncLocal<AdoProvider>();

        public SqlSugarScope(ConnectionConfig config) : base(config) { }
        public SqlSugarScope(ConnectionConfig config, Action<SqlSugarClient> configAction) : base(config, configAction) { }

        public override AdoProvider Ado => _flowAdo.Value ??= new AdoProvider(this);
    }

    public class SugarUnitOfWork : IDisposable
    {
        public SugarUnitOfWork(ISqlSugarClient db, bool isTran)
        {
            Db = db;
            IsTran = isTran;
            if (isTran) db.Ado.BeginTran();
        }

        public ISqlSugarClient Db { get; }
        public bool IsTran { get; }
        public bool IsCommit { get; private set; }

        public bool Commit()
        {
            if (IsTran && !IsCommit) Db.Ado.CommitTran();
            IsCommit = true;
            return true;
        }

        public void Dispose()
        {
            if (IsTran && !IsCommit) Db.Ado.RollbackTran();
        }
    }
}
