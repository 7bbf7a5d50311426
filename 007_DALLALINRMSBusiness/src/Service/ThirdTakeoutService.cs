/*
 * Runs due third-party takeout order tasks against the cloud and triggers the incremental takeout
 * sync. TakeoutOrderTaskHandle reads this shop's waiting tasks whose ExecuteTime has passed and
 * posts each one to thirdTakeout/OperateOrder. It then writes back Executed or Failed for each
 * task. Only Waiting tasks are selected, so this method sends a task at most once and never picks
 * a failed one up again.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Business.Services.ThirdTakeout
{
    /// <summary>
    /// 三方外卖：同步外卖订单，执行到期的外卖订单任务（自动/手动接单、取消）
    /// 云端接口：
    ///   thirdTakeout/OperateOrder 请求 { thirdTakeoutOrderId, operationType }（operationType 同 pos_third_takeout_order_task.operation_type）
    /// </summary>
    public partial class ThirdTakeoutService : BaseApi
    {
        /// <summary>
        /// 任务状态：待执行
        /// </summary>
        private const int TaskStatusWaiting = 1;

        /// <summary>
        /// 任务状态：已执行
        /// </summary>
        private const int TaskStatusExecuted = 2;

        /// <summary>
        /// 任务状态：执行失败
        /// </summary>
        private const int TaskStatusFailed = 3;

        /// <summary>
        /// 同步三方外卖订单（增量下载外卖订单与订单事件）
        /// </summary>
        public async Task SyncThirdTakeout()
        {
            await new SyncDataService().SyncThirdTakeoutData();
        }

        /// <summary>
        /// 执行已到执行时间的外卖订单任务：逐个交给云端执行（接单/取消），成功记为已执行，失败记为执行失败
        /// </summary>
        public async Task TakeoutOrderTaskHandle()
        {
            var db = DbConnectHelper.Db;
            var now = DateTime.Now;
            var orgId = ShopConfig.Instance.OrgId;
            // Tasks run oldest ExecuteTime first, one after another, so an earlier operation on an
            // order is posted before a later one.
            var tasks = await db.Queryable<PosThirdTakeoutOrderTaskInfo>()
                .Where(t => t.OrgId == orgId && t.StatusCode == 1 && t.TaskStatus == TaskStatusWaiting && t.ExecuteTime <= now)
                .OrderBy(t => t.ExecuteTime)
                .ToListAsync();
            foreach (var task in tasks)
            {
                var status = TaskStatusExecuted;
                // A failure on one task is caught and logged, and the loop goes on with the
                // remaining tasks.
                try
                {
                    await PostAsync<object>("thirdTakeout/OperateOrder", new
                    {
                        thirdTakeoutOrderId = task.ThirdTakeoutOrderId,
                        operationType = task.OperationType
                    });
                }
                catch (Exception ex)
                {
                    status = TaskStatusFailed;
                    LogUtil.Error($"执行外卖订单任务失败：{task.Id}", ex);
                }
                // The id is copied into a local so the update's Where expression compares against
                // a plain value.
                var taskId = task.Id;
                var modifiedOn = DateTime.Now;
                // The status write runs for every task, whether it succeeded or failed. An
                // exception thrown here leaves the rest of the list unprocessed.
                await db.Updateable<PosThirdTakeoutOrderTaskInfo>()
                    .SetColumns(t => new PosThirdTakeoutOrderTaskInfo { TaskStatus = status, ModifiedOn = modifiedOn })
                    .Where(t => t.Id == taskId)
                    .ExecuteCommandAsync();
            }
        }
    }
}
