// Stand-in for SqlSugar: Ado (raw SQL with parameters, transactions) over MySqlConnector.
using System.Collections;
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace SqlSugar
{
    public class SugarParameter
    {
        public SugarParameter(string name, object value)
        {
            ParameterName = name.StartsWith("@") ? name : "@" + name;
            Value = value;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public class AdoProvider : IDisposable
    {
        private readonly SqlSugarClient _context;
        private MySqlConnection _tranConnection;
        private MySqlTransaction _transaction;
        private int _tranDepth;

        public AdoProvider(SqlSugarClient context)
        {
            _context = context;
        }

        /// <summary>Command timeout in seconds.</summary>
        public int CommandTimeOut { get; set; } = 30;

        public MySqlTransaction Transaction => _transaction;

        /// <summary>True when no transaction is open on this client (or on this flow, for SqlSugarScope).</summary>
        public bool IsNoTran() => _transaction == null;

        public bool IsAnyTran() => _transaction != null;

        #region commands

        public int ExecuteCommand(string sql, params SugarParameter[] parameters) => Wait(ExecuteCore(sql, parameters, false));
        public int ExecuteCommand(string sql, object parameters) => Wait(ExecuteCore(sql, ToParameters(parameters), false));
        public Task<int> ExecuteCommandAsync(string sql, params SugarParameter[] parameters) => ExecuteCore(sql, parameters, true);
        public Task<int> ExecuteCommandAsync(string sql, object parameters) => ExecuteCore(sql, ToParameters(parameters), true);

        public object GetScalar(string sql, params SugarParameter[] parameters) => Wait(ScalarCore(sql, parameters, false));
        public object GetScalar(string sql, object parameters) => Wait(ScalarCore(sql, ToParameters(parameters), false));
        public Task<object> GetScalarAsync(string sql, params SugarParameter[] parameters) => ScalarCore(sql, parameters, true);
        public Task<object> GetScalarAsync(string sql, object parameters) => ScalarCore(sql, ToParameters(parameters), true);

        public int GetInt(string sql, params SugarParameter[] parameters) => (int)ValueConverter.Convert(GetScalar(sql, parameters), typeof(int));
        public int GetInt(string sql, object parameters) => (int)ValueConverter.Convert(GetScalar(sql, parameters), typeof(int));
        public async Task<int> GetIntAsync(string sql, params SugarParameter[] parameters) => (int)ValueConverter.Convert(await GetScalarAsync(sql, parameters), typeof(int));
        public async Task<int> GetIntAsync(string sql, object parameters) => (int)ValueConverter.Convert(await GetScalarAsync(sql, parameters), typeof(int));
        public long GetLong(string sql, object parameters = null) => (long)ValueConverter.Convert(GetScalar(sql, parameters), typeof(long));
        public string GetString(string sql, object parameters = null) => (string)ValueConverter.Convert(GetScalar(sql, parameters), typeof(string));
        public decimal GetDecimal(string sql, object parameters = null) => (decimal)ValueConverter.Convert(GetScalar(sql, parameters), typeof(decimal));

        public List<T> SqlQuery<T>(string sql, params SugarParameter[] parameters) => Wait(QueryCore<T>(sql, parameters, false));
        public List<T> SqlQuery<T>(string sql, object parameters) => Wait(QueryCore<T>(sql, ToParameters(parameters), false));
        public Task<List<T>> SqlQueryAsync<T>(string sql, params SugarParameter[] parameters) => QueryCore<T>(sql, parameters, true);
        public Task<List<T>> SqlQueryAsync<T>(string sql, object parameters) => QueryCore<T>(sql, ToParameters(parameters), true);
        public T SqlQuerySingle<T>(string sql, object parameters = null) => SqlQuery<T>(sql, parameters).FirstOrDefault();
        public async Task<T> SqlQuerySingleAsync<T>(string sql, object parameters = null) => (await SqlQueryAsync<T>(sql, parameters)).FirstOrDefault();

        public DataTable GetDataTable(string sql, params SugarParameter[] parameters) => Wait(TableCore(sql, parameters, false));
        public DataTable GetDataTable(string sql, object parameters) => Wait(TableCore(sql, ToParameters(parameters), false));
        public Task<DataTable> GetDataTableAsync(string sql, params SugarParameter[] parameters) => TableCore(sql, parameters, true);
        public Task<DataTable> GetDataTableAsync(string sql, object parameters) => TableCore(sql, ToParameters(parameters), true);

        #endregion

        #region transactions

        public void BeginTran() => Wait(BeginCore(IsolationLevel.Unspecified, false));
        public void BeginTran(IsolationLevel level) => Wait(BeginCore(level, false));
        public Task BeginTranAsync() => BeginCore(IsolationLevel.Unspecified, true);
        public void CommitTran() => Wait(EndCore(true, false));
        public Task CommitTranAsync() => EndCore(true, true);
        public void RollbackTran() => Wait(EndCore(false, false));
        public Task RollbackTranAsync() => EndCore(false, true);

        public DbResult<bool> UseTran(Action action, Action<Exception> errorCallBack = null)
            => UseTran(() => { action(); return true; }, errorCallBack);

        public DbResult<T> UseTran<T>(Func<T> action, Action<Exception> errorCallBack = null)
        {
            var result = new DbResult<T>();
            try
            {
                BeginTran();
                result.Data = action();
                CommitTran();
                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                RollbackTran();
                Fail(result, ex, errorCallBack);
            }
            return result;
        }

        public Task<DbResult<bool>> UseTranAsync(Func<Task> action, Action<Exception> errorCallBack = null)
            => UseTranAsync(async () => { await action(); return true; }, errorCallBack);

        public async Task<DbResult<T>> UseTranAsync<T>(Func<Task<T>> action, Action<Exception> errorCallBack = null)
        {
            var result = new DbResult<T>();
            try
            {
                await BeginTranAsync();
                result.Data = await action();
                await CommitTranAsync();
                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                await RollbackTranAsync();
                Fail(result, ex, errorCallBack);
            }
            return result;
        }

        private static void Fail<T>(DbResult<T> result, Exception ex, Action<Exception> errorCallBack)
        {
            result.IsSuccess = false;
            result.ErrorException = ex;
            result.ErrorMessage = ex.Message;
            errorCallBack?.Invoke(ex);
        }

        /// <summary>A nested BeginTran joins the open transaction; the outermost Commit commits, any Rollback rolls all back.</summary>
        private async Task<bool> BeginCore(IsolationLevel level, bool isAsync)
        {
            if (_transaction != null)
            {
                _tranDepth++;
                return true;
            }
            var conn = new MySqlConnection(_context.CurrentConnectionConfig.ConnectionString);
            if (isAsync) await conn.OpenAsync(); else conn.Open();
            _transaction = isAsync ? await conn.BeginTransactionAsync(level) : conn.BeginTransaction(level);
            _tranConnection = conn;
            _tranDepth = 1;
            return true;
        }

        private async Task<bool> EndCore(bool commit, bool isAsync)
        {
            if (_transaction == null) return false;
            if (commit && --_tranDepth > 0) return true;
            var tran = _transaction;
            var conn = _tranConnection;
            _transaction = null;
            _tranConnection = null;
            _tranDepth = 0;
            try
            {
                if (commit)
                {
                    if (isAsync) await tran.CommitAsync(); else tran.Commit();
                }
                else if (conn.State == ConnectionState.Open)
                {
                    if (isAsync) await tran.RollbackAsync(); else tran.Rollback();
                }
            }
            finally
            {
                tran.Dispose();
                if (isAsync) await conn.DisposeAsync(); else conn.Dispose();
            }
            return true;
        }

        public void Dispose()
        {
            if (_transaction != null) RollbackTran();
        }

        #endregion

        #region core

        internal Task<int> ExecuteCore(string sql, IReadOnlyList<SugarParameter> pars, bool isAsync)
            => Run(sql, pars, isAsync, async cmd => isAsync ? await cmd.ExecuteNonQueryAsync() : cmd.ExecuteNonQuery());

        internal Task<object> ScalarCore(string sql, IReadOnlyList<SugarParameter> pars, bool isAsync)
            => Run(sql, pars, isAsync, async cmd =>
            {
                var value = isAsync ? await cmd.ExecuteScalarAsync() : cmd.ExecuteScalar();
                return value is DBNull ? null : value;
            });

        internal Task<List<T>> QueryCore<T>(string sql, IReadOnlyList<SugarParameter> pars, bool isAsync)
            => Run(sql, pars, isAsync, async cmd =>
            {
                using var reader = isAsync ? await cmd.ExecuteReaderAsync() : cmd.ExecuteReader();
                return await RowReader.ReadAll<T>(reader, isAsync);
            });

        private Task<DataTable> TableCore(string sql, IReadOnlyList<SugarParameter> pars, bool isAsync)
            => Run(sql, pars, isAsync, async cmd =>
            {
                using var reader = isAsync ? await cmd.ExecuteReaderAsync() : cmd.ExecuteReader();
                var table = new DataTable();
                table.Load(reader);
                return table;
            });

        /// <summary>
        /// Runs one command: on the transaction's connection when one is open, otherwise on a pooled
        /// connection opened and closed around it. With isAsync false every await completes synchronously.
        /// </summary>
        private async Task<TResult> Run<TResult>(string sql, IReadOnlyList<SugarParameter> pars, bool isAsync, Func<MySqlCommand, Task<TResult>> body)
        {
            pars ??= Array.Empty<SugarParameter>();
            _context.Aop.OnLogExecuting?.Invoke(sql, pars.ToArray());
            var conn = _tranConnection;
            var own = conn == null;
            try
            {
                if (own)
                {
                    // Every command and transaction in this stub goes through MySqlConnector,
                    // whatever database type the connection config names, unlike SqlSugar, which
                    // picks its ADO provider from ConnectionConfig.DbType.
                    conn = new MySqlConnection(_context.CurrentConnectionConfig.ConnectionString);
                    if (isAsync) await conn.OpenAsync(); else conn.Open();
                }
                using var cmd = new MySqlCommand(sql, conn, _transaction) { CommandTimeout = CommandTimeOut };
                foreach (var p in pars)
                    cmd.Parameters.AddWithValue(p.ParameterName, ValueConverter.ToDbValue(p.Value));
                return await body(cmd);
            }
            catch (Exception ex) when (_context.Aop.OnError != null)
            {
                _context.Aop.OnError(new SqlSugarException(ex.Message, ex, sql, pars));
                throw;
            }
            finally
            {
                if (own && conn != null)
                {
                    if (isAsync) await conn.DisposeAsync(); else conn.Dispose();
                }
            }
        }

        /// <summary>Several statements as one unit: inside a transaction of their own unless one is already open.</summary>
        internal async Task<int> ExecuteBatch(IReadOnlyList<(string sql, SqlParams pars)> batches, bool isAsync)
        {
            if (batches.Count == 0) return 0;
            if (batches.Count == 1) return await ExecuteCore(batches[0].sql, batches[0].pars.List, isAsync);
            var ownTran = IsNoTran();
            if (ownTran) await BeginCore(IsolationLevel.Unspecified, isAsync);
            try
            {
                var total = 0;
                foreach (var (sql, pars) in batches)
                    total += await ExecuteCore(sql, pars.List, isAsync);
                if (ownTran) await EndCore(true, isAsync);
                return total;
            }
            catch
            {
                if (ownTran) await EndCore(false, isAsync);
                throw;
            }
        }

        internal static T Wait<T>(Task<T> task) => task.GetAwaiter().GetResult();

        /// <summary>Parameters given as SugarParameter list/array, a dictionary, or an object whose properties name them.</summary>
        internal static IReadOnlyList<SugarParameter> ToParameters(object parameters)
        {
            switch (parameters)
            {
                case null:
                    return Array.Empty<SugarParameter>();
                case SugarParameter one:
                    return new[] { one };
                case IEnumerable<SugarParameter> many:
                    return many.ToList();
                case IEnumerable<DbParameter> dbPars:
                    return dbPars.Select(p => new SugarParameter(p.ParameterName, p.Value)).ToList();
                case IDictionary<string, object> dict:
                    return dict.Select(kv => new SugarParameter(kv.Key, kv.Value)).ToList();
                case IDictionary dict:
                    return dict.Keys.Cast<object>().Select(k => new SugarParameter(k.ToString(), dict[k])).ToList();
                default:
                    return parameters.GetType().GetProperties()
                        .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                        .Select(p => new SugarParameter(p.Name, p.GetValue(parameters))).ToList();
            }
        }

        #endregion
    }
}
