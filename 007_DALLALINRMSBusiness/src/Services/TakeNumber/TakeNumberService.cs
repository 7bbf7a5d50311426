/*
 * Runs the pickup-number life cycle over the PosTakeNumberInfo table. A number comes from the
 * daily serial and is saved as an uncalled, untaken row. CallNumber and TakeMeel then update it in
 * place, and TakeMeelCancel can reset the taken state. SystemTakeMeel marks every leftover from
 * earlier business days as taken so they leave the queues. The query methods return rows through
 * ToViewModelsAsync, which loads dish lines in a single query. Every write sets SyncStatus to 0
 * and stamps the modifier, using 0 when no staff user is in context.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.TakeNumber;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ParamModel.TakeNumber;
using DALLALIN.RMS.Models.ViewModels.TakeNumber;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SqlSugar;

namespace DALLALIN.RMS.Business.Services.TakeNumber
{
    /// <summary>
    /// 叫号取餐服务：叫号、取餐、撤销取餐、已取餐记录、系统自动取餐
    /// </summary>
    public partial class TakeNumberService : CommonBusiness
    {
        /// <summary>
        /// 叫号状态：已叫号
        /// </summary>
        private const int CallNumberStatusCalled = 1;

        /// <summary>
        /// 取餐状态：未取餐
        /// </summary>
        private const int TakeMeelStatusNotTaken = 0;

        /// <summary>
        /// 取餐状态：已取餐
        /// </summary>
        private const int TakeMeelStatusTaken = 1;

        /// <summary>
        /// 数据状态：正常
        /// </summary>
        private const int StatusNormal = 1;

        /// <summary>
        /// 菜品明细转换（类型不符的属性跳过）
        /// </summary>
        private static readonly JsonSerializer ItemSerializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            Error = (s, e) => e.ErrorContext.Handled = true
        });

        #region 取餐号

        /// <summary>
        /// 新取餐号：取小吃取号流水（pos_order_serial_number，流水类型 SnackWordTakeNumber）的下一个号，营业日期变了从 1 重新开始；4 位序号
        /// </summary>
        public async Task<string> NewSnackTakeNumberAsync(DateTime businessDate)
        {
            // The lambda moves the last serial up by one; the final argument is the starting value
            // passed to NextSerialAsync.
            var serial = await OrderService.NextSerialAsync((int)SerialNumberType.SnackWordTakeNumber, businessDate, last => last + 1, 1);
            // The "0000" format pads to four digits but never cuts: 7 becomes "0007" and 12345
            // stays "12345".
            return serial.LastSerial.ToString("0000");
        }

        /// <summary>
        /// 保存取餐号：写一条未叫号、未取餐的叫号取餐单据，进入叫号列表和取餐屏
        /// </summary>
        /// <returns>叫号单据Id</returns>
        public async Task<long> SaveTakeNumber(TakeNumberSaveParamModel param)
        {
            var now = DateTime.Now;
            // With no signed-in staff user, the creator and modifier are recorded as 0.
            var userId = ServiceContext.Current?.User?.StaffId ?? 0;
            var info = new PosTakeNumberInfo
            {
                Id = SnowFlakeUtil.GetId(),
                OrgId = ShopConfig.Instance.OrgId,
                BrandId = ShopConfig.Instance.BrandId,
                ShopCode = ShopConfig.Instance.ShopCode,
                ShopName = ShopConfig.Instance.ShopName,
                ConsumptionId = param.ConsumptionId,
                ConsumptionSerialNumber = param.ConsumptionSerialNumber,
                OrderType = (int)param.OrderType,
                SnackTakeNumber = param.SnackTakeNumber,
                BillDate = param.BillDate,
                OrderCreateTime = param.OrderCreateTime,
                Source = (int)param.Source,
                DishQuantity = param.DishQuantity,
                OnlineOrderIds = param.OnlineOrderIds,
                BusinessDate = param.BusinessDate.Date,
                HandoverId = param.HandoverId,
                CreatedOrg = ShopConfig.Instance.OrgId,
                CreatedBy = userId,
                CreatedOn = now,
                ModifiedBy = userId,
                ModifiedOn = now,
                StatusCode = StatusNormal
            };
            await GetDb().Insertable(info).ExecuteCommandAsync();
            return info.Id;
        }

        #endregion

        #region 叫号、取餐

        /// <summary>
        /// 叫号：记录叫号时间、方式和叫号人，叫号次数加一
        /// </summary>
        /// <returns>叫号次数</returns>
        public async Task<int> CallNumber(CallNumberParamModel param)
        {
            // A null parameter becomes id 0, which GetTakeNumberAsync rejects before param is read
            // again below.
            var item = await GetTakeNumberAsync(param?.Id ?? 0);
            var now = DateTime.Now;
            var userId = ServiceContext.Current?.User?.StaffId ?? 0;
            // The count goes up on every call, including repeat calls of a number that was already
            // called.
            var times = item.CallNumberTimes + 1;
            // The first call time is kept on repeat calls; a first call at 10:00 and a second at
            // 10:05 leave CallNumberTime at 10:00, LastCallNumberTime at 10:05 and the count at 2.
            var firstCallTime = item.CallNumberStatus == CallNumberStatusCalled && item.CallNumberTime != default ? item.CallNumberTime : now;
            var callType = (int)param.CallNumberType;

            await GetDb().Updateable<PosTakeNumberInfo>()
                .SetColumns(t => new PosTakeNumberInfo
                {
                    CallNumberStatus = CallNumberStatusCalled,
                    CallNumberTimes = times,
                    CallNumberTime = firstCallTime,
                    LastCallNumberTime = now,
                    CallNumberType = callType,
                    CallNumberOperator = userId,
                    ModifiedBy = userId,
                    ModifiedOn = now,
                    SyncStatus = 0
                })
                .Where(t => t.Id == item.Id)
                .ExecuteCommandAsync();
            // The returned count is the value just written, worked out from the row as it was
            // read.
            return times;
        }

        /// <summary>
        /// 取餐
        /// </summary>
        public async Task TakeMeel(TakeMeelParamModel param)
        {
            var item = await GetTakeNumberAsync(param?.Id ?? 0);
            // Taking an order twice is refused with a message that names the pickup number.
            if (item.TakeMeelStatus == TakeMeelStatusTaken)
            {
                throw new MessageException($"[{item.SnackTakeNumber}]已取餐");
            }
            var now = DateTime.Now;
            var userId = ServiceContext.Current?.User?.StaffId ?? 0;
            var takeType = (int)param.TakeMeelType;

            await GetDb().Updateable<PosTakeNumberInfo>()
                .SetColumns(t => new PosTakeNumberInfo
                {
                    TakeMeelStatus = TakeMeelStatusTaken,
                    TakeMeelTime = now,
                    TakeMeelType = takeType,
                    TakeMeelOperator = userId,
                    ModifiedBy = userId,
                    ModifiedOn = now,
                    SyncStatus = 0
                })
                .Where(t => t.Id == item.Id && t.TakeMeelStatus != TakeMeelStatusTaken)
                .ExecuteCommandAsync();
        }

        /// <summary>
        /// 撤销取餐：恢复为未取餐
        /// </summary>
        public async Task TakeMeelCancel(long id)
        {
            var item = await GetTakeNumberAsync(id);
            // Only taken orders can be reverted.
            if (item.TakeMeelStatus != TakeMeelStatusTaken)
            {
                throw new MessageException($"[{item.SnackTakeNumber}]未取餐，不能撤销");
            }
            var now = DateTime.Now;
            var userId = ServiceContext.Current?.User?.StaffId ?? 0;
            var noType = (int)TakeMeelType.initialization;

            // Only the taking fields are reset; the call state is kept, so a called number shows
            // again under "please take" on the pickup screen.
            await GetDb().Updateable<PosTakeNumberInfo>()
                .SetColumns(t => new PosTakeNumberInfo
                {
                    TakeMeelStatus = TakeMeelStatusNotTaken,
                    TakeMeelTime = default(DateTime),
                    TakeMeelType = noType,
                    TakeMeelOperator = 0,
                    ModifiedBy = userId,
                    ModifiedOn = now,
                    SyncStatus = 0
                })
                .Where(t => t.Id == item.Id)
                .ExecuteCommandAsync();
        }

        /// <summary>
        /// 系统自动取餐：以前营业日未取餐的单据由系统取餐，清出叫号队列
        /// </summary>
        public async Task SystemTakeMeel()
        {
            // Only rows with a business date strictly before the current one are affected; today's
            // untaken orders stay in the queue.
            var businessDate = DataCache.Instance.CurrentBusinessDate.Date;
            var now = DateTime.Now;
            var takeType = (int)TakeMeelType.Default;
            // The operator and modifier are recorded as 0 to mark the change as done by the
            // system, and the count is the number of rows updated.
            var count = await GetDb().Updateable<PosTakeNumberInfo>()
                .SetColumns(t => new PosTakeNumberInfo
                {
                    TakeMeelStatus = TakeMeelStatusTaken,
                    TakeMeelTime = now,
                    TakeMeelType = takeType,
                    TakeMeelOperator = 0,
                    ModifiedBy = 0,
                    ModifiedOn = now,
                    SyncStatus = 0
                })
                .Where(t => t.StatusCode == StatusNormal && t.TakeMeelStatus == TakeMeelStatusNotTaken && t.BusinessDate < businessDate)
                .ExecuteCommandAsync();
            if (count > 0)
            {
                LogUtil.Info($"系统自动取餐：{count} 单");
            }
        }

        #endregion

        #region 查询

        /// <summary>
        /// 当前营业日已取餐的单据（最近取餐的在前），含菜品明细
        /// </summary>
        public async Task<List<TakeNumberViewModel>> GetTakeNumberHistoryOrder()
        {
            // The newest pickups come first because the rows are sorted by pickup time in
            // descending order.
            var businessDate = DataCache.Instance.CurrentBusinessDate.Date;
            var db = GetDb();
            var list = await db.Queryable<PosTakeNumberInfo>()
                .Where(t => t.StatusCode == StatusNormal && t.TakeMeelStatus == TakeMeelStatusTaken && t.BusinessDate == businessDate)
                .OrderBy(t => t.TakeMeelTime, OrderByType.Desc)
                .ToListAsync();
            return await ToViewModelsAsync(list);
        }

        /// <summary>
        /// 叫号单据转为显示模型（含菜品明细、下单人与取餐人姓名）
        /// </summary>
        internal async Task<List<TakeNumberViewModel>> ToViewModelsAsync(List<PosTakeNumberInfo> list)
        {
            // An empty input returns at once, which avoids running a dish query with no ids.
            if (list.Count == 0)
            {
                return new List<TakeNumberViewModel>();
            }

            // All dish lines for the batch are loaded in one query and grouped by order, instead
            // of one query per row.
            var consumptionIds = list.Select(t => t.ConsumptionId).Distinct().ToList();
            var dishes = await GetDb().Queryable<PosOrderDishInfo>()
                .Where(t => consumptionIds.Contains(t.ConsumptionId))
                .ToListAsync();
            var dishMap = dishes.GroupBy(t => t.ConsumptionId).ToDictionary(g => g.Key, g => g.Select(ToOrderItem).ToList());

            return list.Select(t =>
            {
                dishMap.TryGetValue(t.ConsumptionId, out var items);
                // An order with no dish rows gets empty lists, never null.
                items ??= new List<OrderItemData>();
                return new TakeNumberViewModel
                {
                    Id = t.Id,
                    ConsumptionId = t.ConsumptionId,
                    ConsumptionSerialNumber = t.ConsumptionSerialNumber,
                    OrderType = (OrderType)t.OrderType,
                    SnackTakeNumber = t.SnackTakeNumber,
                    CallNumberStatus = (CallNumberStatus)t.CallNumberStatus,
                    TakeMeelStatus = (TakeMeelStatus)t.TakeMeelStatus,
                    OrderCreateTime = t.OrderCreateTime,
                    MainDishItems = items.Where(d => d.ParentItemId <= 0).ToList(),
                    DishItems = items,
                    Source = (TakeNumberSource)t.Source,
                    CallNumberTimes = t.CallNumberTimes,
                    TakeMeelType = (TakeMeelType)t.TakeMeelType,
                    TakeMeelTime = t.TakeMeelTime,
                    CreatedBy = t.CreatedBy,
                    CreatedByName = DataCache.Instance.GetStaffById(t.CreatedBy)?.StaffName,
                    TakeMeelOperator = t.TakeMeelOperator,
                    TakeMeelOperatorName = DataCache.Instance.GetStaffById(t.TakeMeelOperator)?.StaffName
                };
            }).ToList();
        }

        #endregion

        /// <summary>
        /// 按Id取叫号单据，不存在时抛出异常
        /// </summary>
        private async Task<PosTakeNumberInfo> GetTakeNumberAsync(long id)
        {
            // An id of zero or less skips the database and is treated as not found.
            var item = id > 0 ? await GetDb().Queryable<PosTakeNumberInfo>().InSingleAsync(id) : null;
            // A row whose status is not normal is reported the same way as a missing row.
            if (item == null || item.StatusCode != StatusNormal)
            {
                throw new MessageException("取餐单据不存在");
            }
            return item;
        }

        /// <summary>
        /// 订单菜品转为菜品明细（同名属性复制）
        /// </summary>
        private static OrderItemData ToOrderItem(PosOrderDishInfo dish)
        {
            // Copies same-named properties by round-tripping through JSON; properties with no
            // match or a mismatched type are skipped through ItemSerializer.
            return JObject.FromObject(dish, ItemSerializer).ToObject<OrderItemData>(ItemSerializer);
        }
    }
}
