/*
 * Updates the kitchen-status fields (call-up, reminder, urgent) of ordered, non-returned items,
 * and handles manual round-off. Each status method resolves keys through GetOrderedItemIds and
 * writes the database with one update statement. It then copies the same values into
 * OrderLogic.OrderItems so the loaded order matches without a reload. Manual round-off goes
 * through the round-off helpers and then reloads the consumption.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消费单服务：已下单菜品的出品状态（起菜、催菜、加急），手动抹零
    /// </summary>
    public partial class ConsumptionService
    {
        /// <summary>
        /// 按菜品键（菜品组标识、条目标识或条目Id）找已下单、未退的菜品Id
        /// </summary>
        private List<long> GetOrderedItemIds(List<string> keys)
        {
            // Null or empty keys give an empty list, which each caller turns into an error.
            if (keys == null || keys.Count == 0) return new List<long>();
            // A key may match the group flag, the Guid or the Id as text, so one group key selects
            // every ordered item in that group. Cart items and returned items are never included.
            return OrderLogic.OrderItems
                .Where(t => !t.IsShopCart && t.IsReturn == 0 && (keys.Contains(t.GroupUniFlag) || keys.Contains(t.Guid) || keys.Contains(t.Id.ToString())))
                .Select(t => t.Id).ToList();
        }

        /// <summary>
        /// 起菜：菜品记为已起菜（is_call_up 2，起菜时间为现在）
        /// </summary>
        public async Task SetItemCallUp(List<string> keys)
        {
            var ids = GetOrderedItemIds(keys);
            if (ids.Count == 0) throw new MessageException("没有可起菜的菜品");
            // One timestamp is used for both the database and memory so the two agree.
            var now = DateTime.Now;
            // The in-memory copy is updated only after the database statement completes, so a
            // failed update leaves memory unchanged.
            await Db.Updateable<PosOrderDishInfo>().SetColumns(t => new PosOrderDishInfo { IsCallUp = 2, CallUpTime = now, ModifiedOn = now })
                .Where(t => ids.Contains(t.Id)).ExecuteCommandAsync();
            foreach (var item in OrderLogic.OrderItems.Where(t => ids.Contains(t.Id))) { item.IsCallUp = 2; item.CallUpTime = now; }
        }

        /// <summary>
        /// 催菜：菜品催菜次数加 1，记录催菜时间
        /// </summary>
        public async Task ReminderOrderItem(List<string> keys)
        {
            var ids = GetOrderedItemIds(keys);
            if (ids.Count == 0) throw new MessageException("没有可催的菜品");
            var now = DateTime.Now;
            // The count is incremented in SQL from the stored value and separately in memory, e.g.
            // a stored count of 2 becomes 3 in both places.
            await Db.Updateable<PosOrderDishInfo>().SetColumns(t => new PosOrderDishInfo { RemindCount = t.RemindCount + 1, LastRemindTime = now, ModifiedOn = now })
                .Where(t => ids.Contains(t.Id)).ExecuteCommandAsync();
            foreach (var item in OrderLogic.OrderItems.Where(t => ids.Contains(t.Id))) { item.RemindCount++; item.LastRemindTime = now; }
        }

        /// <summary>
        /// 设置或取消加急；设置时加急次数加 1 并记录时间
        /// </summary>
        /// <param name="keys">菜品键</param>
        /// <param name="isCancel">菜品已加急（调用方传菜品当前的加急状态）：为 true 时取消加急，否则加急</param>
        public async Task SetItemIsUrgent(List<string> keys, bool isCancel)
        {
            var ids = GetOrderedItemIds(keys);
            if (ids.Count == 0) throw new MessageException("没有可加急的菜品");
            var now = DateTime.Now;
            // Setting urgent always increments the count and resets the time, even for items that
            // are already urgent.
            if (!isCancel)
            {
                await Db.Updateable<PosOrderDishInfo>().SetColumns(t => new PosOrderDishInfo { IsUrgent = 1, UrgentRemindCount = t.UrgentRemindCount + 1, LastUrgentRemindTime = now, ModifiedOn = now })
                    .Where(t => ids.Contains(t.Id)).ExecuteCommandAsync();
                foreach (var item in OrderLogic.OrderItems.Where(t => ids.Contains(t.Id))) { item.IsUrgent = 1; item.UrgentRemindCount++; item.LastUrgentRemindTime = now; }
            }
            else
            {
                // Cancelling clears only the flag; the urgent count and last time are kept.
                await Db.Updateable<PosOrderDishInfo>().SetColumns(t => new PosOrderDishInfo { IsUrgent = 0, ModifiedOn = now })
                    .Where(t => ids.Contains(t.Id)).ExecuteCommandAsync();
                foreach (var item in OrderLogic.OrderItems.Where(t => ids.Contains(t.Id))) item.IsUrgent = 0;
            }
        }

        /// <summary>
        /// 手动抹零：替换已有抹零（金额为 0 时只取消），抹零不能超过应收，保存后重新读取
        /// </summary>
        public async Task ManualRoundoff(ManualRoundoffParamVModel param)
        {
            // The auth user is the authoriser when AuthId > 0, otherwise the operator; param is
            // dereferenced without a null check.
            var authUser = new LoginInfo { StaffId = param.AuthId > 0 ? param.AuthId : param.OperatorId, DisplayName = param.AuthId > 0 ? param.AuthName : param.OperatorName };
            // Exactly 0 removes the round-off; any other amount goes to
            // AddRoundOffPromotionsAsync.
            if (param.Amount == 0)
            {
                await DelRoundOffPromotionsAsync(OrderLogic.Consumption.Id, authUser);
            }
            else
            {
                await AddRoundOffPromotionsAsync(OrderLogic.Consumption.Id, ConsumptionRoundOffParam.CreateInstance(param.Amount), authUser);
            }
            // The consumption is reloaded afterwards so OrderLogic reflects what the round-off
            // helpers stored.
            await ThenRefreshConsumptionAsync();
        }
    }
}
