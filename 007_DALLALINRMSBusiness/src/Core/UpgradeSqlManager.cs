/*
 * Brings the MySQL schema in line with the SqlSugar entity classes found by reflection.
 * GetEntityTypes collects the mapped classes; ExistsUpgradeSql compares their tables and columns
 * with information_schema for the current database; ExeUpgrade lets SqlSugar CodeFirst create
 * missing tables and add missing columns, then resets ShopConfig so it is read again from the
 * upgraded schema.
 */
using System.Reflection;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using SqlSugar;

namespace DALLALIN.RMS.Business.UpgradeSql
{
    /// <summary>
    /// 数据库结构升级：按实体（DALLALIN.RMS.Models.Entitys 下带 SugarTable 的类，含业务库中的）创建缺少的表、补充缺少的列
    /// </summary>
    public static class UpgradeSqlManager
    {
        private const string EntityNamespace = "DALLALIN.RMS.Models.Entitys";

        private static readonly SemaphoreSlim _upgradeLocker = new SemaphoreSlim(1, 1);

        /// <summary>
        /// 所有实体类型（实体库与业务库中 DALLALIN.RMS.Models.Entitys 下带 SugarTable 的类）
        /// </summary>
        public static List<Type> GetEntityTypes()
        {
            // Distinct prevents scanning one assembly twice when both types live in it; sorting by
            // full name keeps the upgrade order the same on every run.
            return new[] { typeof(PosOrderInfo).Assembly, typeof(UpgradeSqlManager).Assembly }
                .Distinct()
                .SelectMany(a => a.GetTypes())
                .Where(t => t.IsClass && !t.IsAbstract && t.Namespace == EntityNamespace && t.GetCustomAttribute<SugarTable>() != null)
                .OrderBy(t => t.FullName)
                .ToList();
        }

        /// <summary>
        /// 是否需要升级：有实体的表或列在数据库中不存在
        /// </summary>
        public static bool ExistsUpgradeSql()
        {
            var db = DbConnectHelper.Db;
            // Both sides are lowercased so a case difference is not reported as missing; a missing
            // table shows up as its first column missing.
            var existing = db.Ado.SqlQuery<SchemaColumn>(
                    "SELECT TABLE_NAME AS TableName, COLUMN_NAME AS ColumnName FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE()")
                .Select(c => (c.TableName + "." + c.ColumnName).ToLowerInvariant())
                .ToHashSet();

            foreach (var type in GetEntityTypes())
            {
                var entity = EntityInfo.Get(type);
                foreach (var column in entity.Columns)
                {
                    if (!existing.Contains((entity.DbTableName + "." + column.DbColumnName).ToLowerInvariant()))
                    {
                        LogUtil.Info($"数据库需要升级：{entity.DbTableName}.{column.DbColumnName} 不存在");
                        // Returns at the first gap, so only that one is logged.
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 执行升级：创建缺少的表、补充缺少的列，完成后重新读取门店配置
        /// </summary>
        public static async Task ExeUpgrade()
        {
            // Concurrent upgrade calls run one at a time.
            await _upgradeLocker.WaitAsync();
            try
            {
                var types = GetEntityTypes();
                // The synchronous schema work runs on a thread-pool thread so the caller's thread
                // is not blocked.
                await Task.Run(() =>
                {
                    var db = DbConnectHelper.Db;
                    foreach (var type in types)
                    {
                        try
                        {
                            db.CodeFirst.InitTables(type);
                        }
                        catch (Exception ex)
                        {
                            LogUtil.Error($"升级数据表失败：{type.Name}", ex);
                            // Rethrowing stops the remaining tables and skips the completion log
                            // and the ShopConfig reset; the finally still releases the semaphore.
                            throw;
                        }
                    }
                });
                LogUtil.Info($"数据库升级完成，共 {types.Count} 张表");
                // Runs only after every table succeeded, so cached shop settings are reread from
                // the new schema.
                ShopConfig.Instance.Reset();
            }
            finally
            {
                _upgradeLocker.Release();
            }
        }

        /// <summary>
        /// 数据库中的列
        /// </summary>
        private class SchemaColumn
        {
            public string TableName { get; set; }

            public string ColumnName { get; set; }
        }
    }
}
