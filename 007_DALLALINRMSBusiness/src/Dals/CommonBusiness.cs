/*
 * Base class for data-access classes, giving each a shortcut to the shared SqlSugar client plus
 * generic helpers for lookup by key, filtered and paged queries, scalar SQL, updates and deletes.
 * Every helper calls GetDb on each use, so it follows whichever client DbConnectHelper currently
 * holds and throws when none has been initialized.
 */
using System.Linq.Expressions;
using SqlSugar;

namespace DALLALIN.RMS.Business.Dals
{
    /// <summary>
    /// 通用数据访问（各业务数据访问类的基类）：取数据库客户端以及按主键、按条件的增删改查
    /// </summary>
    public class CommonBusiness
    {
        /// <summary>
        /// 获取当前数据库客户端（数据库未初始化时抛出异常）
        /// </summary>
        public ISqlSugarClient GetDb()
        {
            return DbConnectHelper.Db;
        }

        #region 查询

        /// <summary>
        /// 按主键查询，没有时返回 null
        /// </summary>
        /// <param name="id">主键值</param>
        /// <param name="selectFields">要读取的列（如 "id,order_ids"），为空时读取全部列</param>
        public async Task<T> GetByIdAsync<T>(object id, string selectFields = "") where T : class, new()
        {
            var query = GetDb().Queryable<T>();
            // Blank or "*" reads every column; anything else is passed as a raw select list, so it
            // must hold column names.
            if (!string.IsNullOrWhiteSpace(selectFields) && selectFields.Trim() != "*")
            {
                query = query.Select<T>(selectFields);
            }
            return await query.InSingleAsync(id);
        }

        /// <summary>
        /// 按条件查询列表
        /// </summary>
        public async Task<List<T>> QueryAsync<T>(Expression<Func<T, bool>> where) where T : class, new()
        {
            // A null condition returns every row of the table.
            return await GetDb().Queryable<T>().WhereIF(where != null, where).ToListAsync();
        }

        /// <summary>
        /// 按条件分页查询，返回当前页数据与总条数
        /// </summary>
        public async Task<(List<T> list, int total)> QueryPageListAsync<T>(Expression<Func<T, bool>> where, Expression<Func<T, object>> orderBy, OrderByType orderByType, int pageIndex, int pageSize) where T : class, new()
        {
            // ToPageListAsync fills this reference with the total row count across all pages,
            // which is returned alongside the current page.
            RefAsync<int> total = 0;
            var list = await GetDb().Queryable<T>()
                .WhereIF(where != null, where)
                .OrderByIF(orderBy != null, orderBy, orderByType)
                .ToPageListAsync(pageIndex, pageSize, total);
            return (list, total.Value);
        }

        /// <summary>
        /// 执行SQL返回第一行第一列
        /// </summary>
        public object AdoGetScalar(string sql, params SugarParameter[] parameters)
        {
            return GetDb().Ado.GetScalar(sql, parameters);
        }

        #endregion

        #region 修改、删除

        /// <summary>
        /// 按主键修改；指定 updateColumns（属性名）时只修改这些列
        /// </summary>
        public int Update<T>(T entity, string[] updateColumns = null) where T : class, new()
        {
            var updateable = GetDb().Updateable(entity);
            // With no column list every column is written, matched by primary key; the names given
            // are property names.
            if (updateColumns != null && updateColumns.Length > 0)
            {
                updateable = updateable.UpdateColumns(updateColumns);
            }
            return updateable.ExecuteCommand();
        }

        /// <summary>
        /// 按主键批量删除，空列表不执行
        /// </summary>
        public async Task<int> DeleteByIdsAsync<T, TKey>(List<TKey> ids) where T : class, new()
        {
            // A null or empty list returns 0 without touching the database.
            if (ids == null || ids.Count == 0) return 0;
            return await GetDb().Deleteable<T>().In(ids).ExecuteCommandAsync();
        }

        #endregion
    }
}
