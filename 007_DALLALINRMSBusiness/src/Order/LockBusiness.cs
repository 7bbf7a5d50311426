/*
 * Clears every operation lock left by a previous run at startup. All four statements run inside
 * one transaction, so either every lock is cleared or none is. On failure the error is logged and
 * rethrown.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 订单与桌台的操作锁
    /// </summary>
    public static class LockBusiness
    {
        /// <summary>
        /// 服务启动时初始化锁数据：上次运行留下的桌台操作锁（pos_table_operate_lock）全部释放，
        /// 消费单、订单、购物车的锁定状态清零，避免设备因已不存在的会话而无法操作订单
        /// </summary>
        public static async Task InitData()
        {
            var db = new CommonBusiness().GetDb();
            var result = await db.UseTranAsync(async () =>
            {
                // Id > 0 matches every row, so all table operation locks are deleted.
                await db.Deleteable<PosTableOperateLockInfo>().Where(t => t.Id > 0).ExecuteCommandAsync();
                // In SqlSugar SetColumns, t.LockStatus == 0 assigns 0; the Where limits the write
                // to rows that are still locked.
                await db.Updateable<PosConsumptionInfo>().SetColumns(t => t.LockStatus == 0).Where(t => t.LockStatus != 0).ExecuteCommandAsync();
                await db.Updateable<PosOrderInfo>().SetColumns(t => t.LockStatus == 0).Where(t => t.LockStatus != 0).ExecuteCommandAsync();
                await db.Updateable<PosShopCartInfo>().SetColumns(t => t.LockStatus == 0).Where(t => t.LockStatus != 0).ExecuteCommandAsync();
            });
            if (!result.IsSuccess)
            {
                LogUtil.Error("初始化订单锁数据失败：" + result.ErrorMessage);
                throw result.ErrorException ?? new Exception(result.ErrorMessage);
            }
        }
    }
}
