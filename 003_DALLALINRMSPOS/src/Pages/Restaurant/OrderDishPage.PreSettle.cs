using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;

namespace DALLALIN.RMS.POS.Pages.Restaurant
{
    public partial class OrderDishPage
    {
        /// <summary>
        /// 整单备注气泡的触发图标（与快餐点菜页的整单备注相同）
        /// </summary>
        private RenderFragment RemarkPopoverTrigger => builder =>
        {
            builder.AddMarkupContent(0, "<i class=\"iconfont icon-danchuang-tishitanhao\" b-ae60anrmeu></i>");
        };

        /// <summary>
        /// 预结/撤销预结：执行预结操作，开启了锁台且自动锁台时，预结后锁定订单
        /// </summary>
        private async Task OrderPreSettle()
        {
            // 2025-06-16 预算时锁定订单
            var isLock = false;
            // Only an order that is not yet settled can be locked; a null service, logic or
            // consumption counts as unsettled.
            if (this.consumptionService?.OrderLogic?.Consumption?.ConsumptionStatus != DiningOrderStatus.已结账)
            {
                // Both shop settings must be 1, table locking and its automatic mode, before
                // pre-settlement locks the order.
                if (DataCache.Instance.OnlineConfig.TableLocking == 1
                    && DataCache.Instance.OnlineConfig.AutoTableLockingSettings == 1)
                {
                    isLock = true;
                }
            }

            await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
            {
                EventType = OrderOpeationEventType.OrderPreSettle,
            });

            if (isLock)
            {
                // The lock is sent only after the pre-settle operation has finished, so
                // pre-settlement is never skipped for a locked order.
                await this.orderDishInteractive.ExecuteOpeation(new OrderOpeationEventArg()
                {
                    EventType = OrderOpeationEventType.LockOrder,
                });
            }
        }
    }
}
