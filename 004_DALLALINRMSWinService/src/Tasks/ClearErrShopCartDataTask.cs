/*
 * Runs a background loop that deletes table-order shopping-cart rows (OrderType 1 with a
 * consumption id) whose consumption already has an order marked IsClearTable = 1. Each pass first
 * waits until ServiceHelper.CanRun(true) succeeds, the database is reachable and the shop is
 * registered, then queries and deletes. A pass runs at most every ten minutes.
 */
using Microsoft.Extensions.Hosting;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.WinService.Cores;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DALLALIN.RMS.WinService.Tasks;
/// <summary>
/// 清理临时数据，加入购物车后不支付的餐桌加入的数据
/// </summary>
public class ClearErrShopCartDataTask : BackgroundService
{
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        #region 执行区域
        // The readiness checks sit outside the try/finally, so a failed check retries after a
        // short delay instead of the ten-minute pause.
        while (!stoppingToken.IsCancellationRequested)
        {
            if (!await ServiceHelper.CanRun(true).ConfigureAwait(false))
            {
                await Task.Delay(1000 * 5, stoppingToken).ConfigureAwait(false);
                continue;
            }
            //当数据接库可用且本机器已注册成功
            if (!DbConnectHelper.IsDbOk || !ShopConfig.Instance.IsRegistered)
            {
                await Task.Delay(2000, stoppingToken);
                continue;
            }
            try
            {
                try
                {
                    CommonBusiness businessOfPos = new CommonBusiness();
                    //获取所有餐桌消费数据
                    var shopCarts = await businessOfPos.GetDb().Queryable<PosShopCartInfo>().Where(t => t.ConsumptionId > 0 && t.OrderType == 1).Select(t => new { t.ConsumptionId, t.Id }).ToListAsync();
                    if (!shopCarts.IsNullOrEmpty())
                    {
                        List<long> cids = shopCarts.Select(t => t.ConsumptionId).ToList();
                        // Finds consumption ids from the carts whose order has the table cleared;
                        // a consumption id can appear more than once here.
                        List<long> errorIds = await businessOfPos.GetDb().Queryable<PosOrderInfo>().Where(t => cids.Contains(t.ConsumptionId) && t.IsClearTable == 1).Select(t => t.ConsumptionId).ToListAsync();//获取订单
                        if (!errorIds.IsNullOrEmpty())
                        {
                            //删除这个里面包含的内容
                            List<long> delIds = shopCarts.Where(t => errorIds.Contains(t.ConsumptionId)).Select(t => t.Id).ToList();
                            // Example: cart rows (cid 7, id 1), (cid 7, id 2) and (cid 9, id 3),
                            // with only cid 7 cleared, delete ids 1 and 2.
                            await businessOfPos.DeleteByIdsAsync<PosShopCartInfo, long>(delIds);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and the loop keeps running, so one bad pass does not
                    // stop the service.
                    LogUtil.Error("处理业务错误", ex);
                    await Task.Delay(1000 * 2, stoppingToken);
                }
            }
            finally
            {
                // Runs after both success and failure, so a failed pass waits about ten minutes
                // plus the two seconds above.
                await Task.Delay(1000 * 60 * 10, stoppingToken);
            }
        }

        #endregion
    }
}
