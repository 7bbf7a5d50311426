/*
 * Manages sale-out records for dishes, specs and cooking requests: creating or updating them,
 * cancelling them, changing their remaining numbers and resetting those numbers when the business
 * day or time span changes. Each user action writes the records and matching log rows in one
 * transaction. NoticeSaleoutChanged then clears the sale-out cache and calls the upload callback.
 * Records are never removed, only switched between enabled and disabled. The day and time-span
 * jobs are static, use their own CommonBusiness client and write no log rows.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Entitys;
using Newtonsoft.Json;

namespace DALLALIN.RMS.Business.Services.Saleout
{
    /// <summary>
    /// 沽清服务：设置、取消沽清，修改剩余数量，营业日、餐段切换时重置数量
    /// </summary>
    public partial class SaleoutService : CommonBusiness
    {
        /// <summary>
        /// 沽清状态：启用
        /// </summary>
        private const int StatusEnabled = 1;

        /// <summary>
        /// 沽清状态：停用
        /// </summary>
        private const int StatusDisabled = 0;

        /// <summary>
        /// 沽清日志操作类型：增加
        /// </summary>
        private const int LogOperationAdd = 1;

        /// <summary>
        /// 沽清日志操作类型：修改启停状态
        /// </summary>
        private const int LogOperationChangeStatus = -1;

        /// <summary>
        /// 沽清日志操作类型：修改售罄数量
        /// </summary>
        private const int LogOperationChangeNum = -2;

        /// <summary>
        /// 售罄类型：做法售罄
        /// </summary>
        private const int ItemTypeRequest = 3;

        /// <summary>
        /// The callback is shared by all instances. While it is null, changes clear the cache but
        /// trigger no upload.
        /// </summary>
        private static Action _uploadSaleoutAction;

        #region 上传通知

        /// <summary>
        /// 设置沽清数据变化后的上传通知
        /// </summary>
        public static void SetUploadSaleoutAction(Action action)
        {
            // Each call replaces the previous callback, and passing null turns notification off.
            _uploadSaleoutAction = action;
        }

        /// <summary>
        /// 沽清数据变化：清除沽清缓存并通知上传
        /// </summary>
        private static void NoticeSaleoutChanged()
        {
            // Cache removal and the callback are both guarded. Their failures are only logged, so
            // a change already committed is not reported to the caller as failed.
            try
            {
                DataCache.Instance.RemoveCache<PosDishSaleOutInfo>(false);
                _uploadSaleoutAction?.Invoke();
            }
            catch (Exception ex)
            {
                LogUtil.Error("沽清上传通知失败", ex);
            }
        }

        #endregion

        #region 设置、取消沽清

        /// <summary>
        /// 保存沽清（有Id或同一菜品/规格/做法已有启用的沽清时修改，否则新增）
        /// </summary>
        /// <param name="model">沽清数据</param>
        /// <param name="timespans">按餐段沽清的各餐段数量，可为空</param>
        /// <param name="isStopSellToday">是否今日停售（今日剩余数量置 0）</param>
        public async Task SaveSaleout(SaleOutVModel model, List<SaleOutCycleModeTimespanVModel> timespans, bool isStopSellToday = false)
        {
            if (model == null)
            {
                throw new MessageException("沽清数据为空");
            }

            var db = GetDb();
            var now = DateTime.Now;
            var userId = ServiceContext.Current?.User?.StaffId ?? 0;
            // Rows are stamped with the cached current business date, not the calendar date.
            var businessDate = DataCache.Instance.CurrentBusinessDate.Date;

            PosDishSaleOutInfo entity = null;
            // The lookup by Id does not check status, so saving a disabled record by Id enables it
            // again.
            if (model.Id > 0)
            {
                entity = await db.Queryable<PosDishSaleOutInfo>().InSingleAsync(model.Id);
            }
            // If there is no Id, or the Id is not found, the code falls back to the enabled record
            // with the same item type, dish, spec and request. This keeps one enabled record per
            // such key on this path.
            entity ??= await db.Queryable<PosDishSaleOutInfo>()
                .Where(t => t.StatusCode == StatusEnabled && t.ItemType == (int)model.ItemType && t.DishId == model.DishId && t.SpecId == model.SpecId && t.RequestId == model.RequestId)
                .FirstAsync();

            var isNew = entity == null;
            // Only a new row gets a new Id, OrgId and creation stamp. An existing row keeps its
            // own.
            entity ??= new PosDishSaleOutInfo
            {
                Id = SnowFlakeUtil.GetId(),
                OrgId = ShopConfig.Instance.OrgId,
                CreatedOn = now,
                CreatedBy = userId
            };

            entity.ItemType = (int)model.ItemType;
            entity.DishId = model.DishId;
            entity.DishName = model.DishName ?? string.Empty;
            entity.SpecId = model.SpecId;
            entity.SpecName = model.SpecName ?? string.Empty;
            entity.RequestId = model.RequestId;
            entity.RequestName = model.RequestName ?? string.Empty;
            entity.RequestTypeName = model.RequestTypeName ?? string.Empty;
            // A positive RequestTypeId from the model wins. Otherwise the stored value is kept,
            // and if that is empty and a request is given, the type is looked up in the cookings
            // cache, with 0 when it is not found.
            if (model.RequestTypeId > 0)
            {
                entity.RequestTypeId = model.RequestTypeId;
            }
            else if (entity.RequestTypeId <= 0 && model.RequestId > 0)
            {
                entity.RequestTypeId = DataCache.Instance.Cookings.Find(t => t.RequestId == model.RequestId)?.RequestTypeId ?? 0;
            }
            entity.BusinessDate = businessDate;
            entity.SaleOutType = (int)model.SaleOutType;
            entity.CycleMode = (int)model.CycleMode;
            entity.TotalSaleNum = model.TotalSaleNum;
            entity.CycleSaleNum = model.CycleSaleNum;
            // Stopping sales today forces the remaining number for today to 0, whatever the model
            // says.
            entity.TodaySaleNum = isStopSellToday ? 0 : model.TodaySaleNum;
            // Null timespans keeps the stored config. An empty list replaces it with "[]".
            if (timespans != null)
            {
                entity.TimespanConfig = JsonConvert.SerializeObject(timespans);
            }
            entity.TimespanConfig ??= string.Empty;
            entity.ModifiedOn = now;
            entity.ModifiedBy = userId;
            // Saving always enables the record.
            entity.StatusCode = StatusEnabled;
            entity.SyncStatus = 0;

            // The row and its log are written together, with Add for a new row and ChangeNum for
            // an update. A failure rolls both back, and the error is logged and thrown.
            var result = await db.UseTranAsync(async () =>
            {
                if (isNew)
                {
                    await db.Insertable(entity).ExecuteCommandAsync();
                }
                else
                {
                    await db.Updateable(entity).ExecuteCommandAsync();
                }
                await db.Insertable(CreateLog(entity, isNew ? LogOperationAdd : LogOperationChangeNum, now, userId)).ExecuteCommandAsync();
            });
            if (!result.IsSuccess)
            {
                LogUtil.Error("保存沽清失败", result.ErrorException);
                throw new MessageException("保存沽清失败：" + result.ErrorMessage);
            }

            // Id and ModifiedOn are copied back to the caller's model only after a successful
            // commit.
            model.Id = entity.Id;
            model.ModifiedOn = now;
            NoticeSaleoutChanged();
        }

        /// <summary>
        /// 取消沽清
        /// </summary>
        /// <param name="saleoutIds">沽清Id</param>
        public async Task CancelSaleout(List<long> saleoutIds)
        {
            if (saleoutIds.IsNullOrEmpty())
            {
                return;
            }
            var db = GetDb();
            // Only enabled records are loaded, so ids that are unknown or already cancelled are
            // skipped silently.
            var list = await db.Queryable<PosDishSaleOutInfo>()
                .Where(t => saleoutIds.Contains(t.Id) && t.StatusCode == StatusEnabled)
                .ToListAsync();
            await CancelSaleoutsAsync(list);
        }

        /// <summary>
        /// 取消做法沽清（起售做法）
        /// </summary>
        /// <param name="requestId">做法Id</param>
        public async Task CancelRequestSaleout(long requestId)
        {
            var db = GetDb();
            // Only request-level sale-outs (item type 3) for this request are cancelled.
            var list = await db.Queryable<PosDishSaleOutInfo>()
                .Where(t => t.RequestId == requestId && t.ItemType == ItemTypeRequest && t.StatusCode == StatusEnabled)
                .ToListAsync();
            await CancelSaleoutsAsync(list);
        }

        /// <summary>
        /// 停用沽清并记录日志
        /// </summary>
        private async Task CancelSaleoutsAsync(List<PosDishSaleOutInfo> list)
        {
            // An empty list starts no transaction and sends no notice.
            if (list.Count == 0)
            {
                return;
            }
            var db = GetDb();
            var now = DateTime.Now;
            var userId = ServiceContext.Current?.User?.StaffId ?? 0;
            var ids = list.Select(t => t.Id).ToList();
            var result = await db.UseTranAsync(async () =>
            {
                await db.Updateable<PosDishSaleOutInfo>()
                    .SetColumns(t => new PosDishSaleOutInfo { StatusCode = StatusDisabled, SyncStatus = 0, ModifiedOn = now, ModifiedBy = userId })
                    .Where(t => ids.Contains(t.Id))
                    .ExecuteCommandAsync();
                // The loaded objects are marked disabled before the logs are built, so the log
                // rows record the disabled status.
                foreach (var item in list)
                {
                    item.StatusCode = StatusDisabled;
                }
                await db.Insertable(list.Select(t => CreateLog(t, LogOperationChangeStatus, now, userId)).ToList()).ExecuteCommandAsync();
            });
            if (!result.IsSuccess)
            {
                LogUtil.Error("取消沽清失败", result.ErrorException);
                throw new MessageException("取消沽清失败：" + result.ErrorMessage);
            }
            NoticeSaleoutChanged();
        }

        #endregion

        #region 剩余数量

        /// <summary>
        /// 修改剩余数量：按总数沽清改总数，其它改今日剩余数量
        /// </summary>
        /// <param name="saleouts">沽清</param>
        /// <param name="num">剩余数量</param>
        public async Task UpdateLeftNum(List<SaleOutVModel> saleouts, decimal num)
        {
            if (saleouts.IsNullOrEmpty())
            {
                return;
            }
            // Zero is allowed and means sold out. Only negative numbers are rejected.
            if (num < 0)
            {
                throw new MessageException("剩余数量不能小于0");
            }

            var db = GetDb();
            var ids = saleouts.Select(t => t.Id).ToList();
            // Disabled records are skipped. The method throws only when none of the given ids is
            // still enabled.
            var list = await db.Queryable<PosDishSaleOutInfo>()
                .Where(t => ids.Contains(t.Id) && t.StatusCode == StatusEnabled)
                .ToListAsync();
            if (list.Count == 0)
            {
                throw new MessageException("沽清已取消，请刷新后重试");
            }

            var now = DateTime.Now;
            var userId = ServiceContext.Current?.User?.StaffId ?? 0;
            foreach (var item in list)
            {
                // For example, num 5 on a total-limited sale-out sets TotalSaleNum to 5 and leaves
                // TodaySaleNum as it was. Every other type changes only TodaySaleNum.
                if (item.SaleOutType == (int)DishSaleOutType.LimitedForTotal)
                {
                    item.TotalSaleNum = num;
                }
                else
                {
                    item.TodaySaleNum = num;
                }
                item.ModifiedOn = now;
                item.ModifiedBy = userId;
                item.SyncStatus = 0;
            }

            var result = await db.UseTranAsync(async () =>
            {
                // Both number columns are listed. The one not changed for a row is written back
                // with the value just loaded.
                await db.Updateable(list).UpdateColumns(nameof(PosDishSaleOutInfo.TotalSaleNum), nameof(PosDishSaleOutInfo.TodaySaleNum), nameof(PosDishSaleOutInfo.ModifiedOn), nameof(PosDishSaleOutInfo.ModifiedBy), nameof(PosDishSaleOutInfo.SyncStatus)).ExecuteCommandAsync();
                await db.Insertable(list.Select(t => CreateLog(t, LogOperationChangeNum, now, userId)).ToList()).ExecuteCommandAsync();
            });
            if (!result.IsSuccess)
            {
                LogUtil.Error("修改沽清数量失败", result.ErrorException);
                throw new MessageException("修改沽清数量失败：" + result.ErrorMessage);
            }
            NoticeSaleoutChanged();
        }

        #endregion

        #region 营业日、餐段切换

        /// <summary>
        /// 营业日切换：停用今日沽清；按营业日周期沽清的今日剩余数量重置为周期数量
        /// </summary>
        /// <param name="businessDate">新的营业日</param>
        public static async Task ExecuteBusinessDateChange(DateTime businessDate)
        {
            var date = businessDate.Date;
            var now = DateTime.Now;
            // The method is static, so it needs no service instance and gets its database client
            // from a new CommonBusiness.
            var db = new CommonBusiness().GetDb();
            var endDay = (int)DishSaleOutType.EndDay;
            var cycle = (int)DishSaleOutType.LimitedForDay;
            var byDay = (int)DishSaleoutCycleMode.BusinessDay;

            // End-of-day sale-outs stamped with an earlier business date are disabled. Rows
            // already on the new date are left alone, so running again on the same day changes
            // nothing.
            var ended = await db.Updateable<PosDishSaleOutInfo>()
                .SetColumns(t => new PosDishSaleOutInfo { StatusCode = StatusDisabled, SyncStatus = 0, ModifiedOn = now })
                .Where(t => t.StatusCode == StatusEnabled && t.SaleOutType == endDay && t.BusinessDate < date)
                .ExecuteCommandAsync();

            // Business-day cycle sale-outs dated before the new day get their today number reset
            // to the cycle number and move to the new date. For example, CycleSaleNum 20 with
            // TodaySaleNum 3 becomes 20.
            var cycles = await db.Queryable<PosDishSaleOutInfo>()
                .Where(t => t.StatusCode == StatusEnabled && t.SaleOutType == cycle && t.CycleMode == byDay && t.BusinessDate < date)
                .ToListAsync();
            foreach (var item in cycles)
            {
                item.TodaySaleNum = item.CycleSaleNum;
                item.BusinessDate = date;
                item.ModifiedOn = now;
                item.SyncStatus = 0;
            }
            if (cycles.Count > 0)
            {
                await db.Updateable(cycles).UpdateColumns(nameof(PosDishSaleOutInfo.TodaySaleNum), nameof(PosDishSaleOutInfo.BusinessDate), nameof(PosDishSaleOutInfo.ModifiedOn), nameof(PosDishSaleOutInfo.SyncStatus)).ExecuteCommandAsync();
            }

            // The log entry and the change notice happen only when at least one row changed.
            if (ended > 0 || cycles.Count > 0)
            {
                LogUtil.Info($"营业日切换[{date:yyyy-MM-dd}]：停用今日沽清 {ended} 条，重置周期沽清 {cycles.Count} 条");
                NoticeSaleoutChanged();
            }
        }

        /// <summary>
        /// 餐段切换：按餐段周期沽清的今日剩余数量重置为该餐段的数量
        /// </summary>
        /// <param name="timespan">新的餐段</param>
        public static async Task ExecuteBusinessTimespanChange(BiBusinessTimespanInfo timespan)
        {
            if (timespan == null)
            {
                return;
            }
            var now = DateTime.Now;
            var db = new CommonBusiness().GetDb();
            var cycle = (int)DishSaleOutType.LimitedForDay;
            var byTimespan = (int)DishSaleoutCycleMode.Timespan;
            // Every enabled time-span cycle sale-out is loaded, whatever its BusinessDate.
            var list = await db.Queryable<PosDishSaleOutInfo>()
                .Where(t => t.StatusCode == StatusEnabled && t.SaleOutType == cycle && t.CycleMode == byTimespan)
                .ToListAsync();

            var changed = new List<PosDishSaleOutInfo>();
            foreach (var item in list)
            {
                // A blank config, or JSON that deserializes to null, counts as having no per-span
                // entries.
                var configs = item.TimespanConfig.IsNullOrWhiteSpace()
                    ? new List<SaleOutCycleModeTimespanVModel>()
                    : JsonConvert.DeserializeObject<List<SaleOutCycleModeTimespanVModel>>(item.TimespanConfig) ?? new List<SaleOutCycleModeTimespanVModel>();
                var config = configs.Find(t => t.TimespanId == timespan.BusinessTimespanId);
                // A matching span supplies TotalNum and also resets its own LeftNum in the JSON.
                // Without a match, CycleSaleNum is used and the JSON is left as it is. For
                // example, a span entry with TotalNum 8 gives TodaySaleNum 8 and LeftNum 8.
                var num = config?.TotalNum ?? item.CycleSaleNum;
                if (config != null)
                {
                    config.LeftNum = num;
                    item.TimespanConfig = JsonConvert.SerializeObject(configs);
                }
                item.TodaySaleNum = num;
                item.ModifiedOn = now;
                item.SyncStatus = 0;
                // Every loaded record is written back, even when its numbers did not change, so
                // all of them get a new ModifiedOn and SyncStatus 0.
                changed.Add(item);
            }
            if (changed.Count > 0)
            {
                await db.Updateable(changed).UpdateColumns(nameof(PosDishSaleOutInfo.TodaySaleNum), nameof(PosDishSaleOutInfo.TimespanConfig), nameof(PosDishSaleOutInfo.ModifiedOn), nameof(PosDishSaleOutInfo.SyncStatus)).ExecuteCommandAsync();
                LogUtil.Info($"餐段切换[{timespan.BusinessTimespanName}]：重置餐段沽清 {changed.Count} 条");
                NoticeSaleoutChanged();
            }
        }

        #endregion

        /// <summary>
        /// 生成沽清日志
        /// </summary>
        private static PosDishSaleOutLogInfo CreateLog(PosDishSaleOutInfo item, int operationType, DateTime now, long userId)
        {
            // The log is a snapshot of the record's current fields, so callers must set the final
            // values, such as StatusCode, before calling. Each log row gets its own Id and the
            // given time and user.
            return new PosDishSaleOutLogInfo
            {
                Id = SnowFlakeUtil.GetId(),
                OrgId = item.OrgId,
                OperationType = operationType,
                ItemType = item.ItemType,
                DishId = item.DishId,
                DishName = item.DishName,
                SpecId = item.SpecId,
                SpecName = item.SpecName,
                RequestId = item.RequestId,
                RequestName = item.RequestName,
                RequestTypeId = item.RequestTypeId,
                RequestTypeName = item.RequestTypeName,
                BusinessDate = item.BusinessDate,
                SaleOutType = item.SaleOutType,
                TotalSaleNum = item.TotalSaleNum,
                CycleMode = item.CycleMode,
                CycleSaleNum = item.CycleSaleNum,
                TodaySaleNum = item.TodaySaleNum,
                TimespanConfig = item.TimespanConfig,
                CreatedOn = now,
                CreatedBy = userId,
                ModifiedOn = now,
                ModifiedBy = userId,
                StatusCode = item.StatusCode,
                SyncStatus = 0
            };
        }
    }
}
