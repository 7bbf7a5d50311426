/*
 * Reads enabled sale-out records from pos_dish_sale_out and turns them into SaleOutVModel objects.
 * Every public getter goes through QuerySaleOutList and differs only in the item type filter and
 * the dish ID filter. GetDishOrCookingSaleOutList then keeps only dish and feeding items.
 * End-of-day records count only when their business date falls on the cached current business
 * date, while other sale-out types apply on any date. ToVModel also parses each record's JSON
 * timespan config and falls back to an empty list.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using Newtonsoft.Json;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 菜品售罄（pos_dish_sale_out）
    /// </summary>
    public class DishSaleOutBusiness : CommonBusiness
    {
        /// <summary>
        /// 售罄状态：启用
        /// </summary>
        public const int StatusEnabled = 1;

        /// <summary>
        /// 售罄项类型：菜品
        /// </summary>
        public const int ItemTypeDish = 1;

        /// <summary>
        /// 售罄项类型：加料
        /// </summary>
        public const int ItemTypeFeeding = 2;

        /// <summary>
        /// 售罄项类型：做法
        /// </summary>
        public const int ItemTypeRequest = 3;

        /// <summary>
        /// 当前有效的全部售罄（今日沽清只取当前营业日的，其他沽清方式一直有效）
        /// </summary>
        public async Task<List<SaleOutVModel>> GetAllSaleOutList()
        {
            return await QuerySaleOutList(null, null);
        }

        /// <summary>
        /// 当前有效的菜品售罄
        /// </summary>
        public async Task<List<SaleOutVModel>> GetDishSaleOutList()
        {
            return await QuerySaleOutList(ItemTypeDish, null);
        }

        /// <summary>
        /// 当前有效的加料售罄
        /// </summary>
        public async Task<List<SaleOutVModel>> GetFeedingSaleOutList()
        {
            return await QuerySaleOutList(ItemTypeFeeding, null);
        }

        /// <summary>
        /// 当前有效的做法售罄
        /// </summary>
        public async Task<List<SaleOutVModel>> GetRequestSaleOutList()
        {
            return await QuerySaleOutList(ItemTypeRequest, null);
        }

        /// <summary>
        /// 指定菜品（含加料菜品）当前有效的售罄
        /// </summary>
        public async Task<List<SaleOutVModel>> GetDishOrCookingSaleOutList(List<long> dishIds)
        {
            // Null or empty input returns an empty list without querying, so QuerySaleOutList
            // never gets an empty ID list from this caller.
            if (dishIds == null || dishIds.Count == 0)
            {
                return new List<SaleOutVModel>();
            }
            var list = await QuerySaleOutList(null, dishIds);
            // Request-type items whose DishId matched are dropped here. The enum is cast to int so
            // it can be compared with the int constants.
            return list.Where(t => (int)t.ItemType == ItemTypeDish || (int)t.ItemType == ItemTypeFeeding).ToList();
        }

        /// <summary>
        /// 查询当前有效的售罄：今日沽清只取营业日期为当前营业日的，其他沽清方式一直有效
        /// </summary>
        private async Task<List<SaleOutVModel>> QuerySaleOutList(int? itemType, List<long> dishIds)
        {
            // The half-open range [businessDate, nextDate) matches an end-of-day record stamped at
            // any time on the business day. For example, 23:59 that day passes, and 00:00 of the
            // next day does not.
            var businessDate = DataCache.Instance.CurrentBusinessDate.Date;
            var nextDate = businessDate.AddDays(1);
            var endDay = (int)DishSaleOutType.EndDay;
            var rows = await GetDb().Queryable<PosDishSaleOutInfo>()
                .Where(t => t.StatusCode == StatusEnabled && (t.SaleOutType != endDay || (t.BusinessDate >= businessDate && t.BusinessDate < nextDate)))
                .WhereIF(itemType.HasValue, t => t.ItemType == itemType.Value)
                .WhereIF(dishIds != null, t => dishIds.Contains(t.DishId))
                .OrderBy(t => t.ModifiedOn, SqlSugar.OrderByType.Desc)
                .ToListAsync();
            return rows.Select(ToVModel).ToList();
        }

        /// <summary>
        /// 售罄记录转视图模型
        /// </summary>
        internal static SaleOutVModel ToVModel(PosDishSaleOutInfo row)
        {
            var timespans = new List<SaleOutCycleModeTimespanVModel>();
            // An empty or whitespace config leaves timespans as an empty list, never null.
            if (!row.TimespanConfig.IsNullOrWhiteSpace())
            {
                try
                {
                    // A JSON literal null deserializes to null, so the ?? keeps the empty list.
                    timespans = JsonConvert.DeserializeObject<List<SaleOutCycleModeTimespanVModel>>(row.TimespanConfig) ?? timespans;
                }
                catch (Exception ex)
                {
                    // A malformed config is logged with the record Id, and the model is still
                    // built with an empty timespan list.
                    LogUtil.Error($"售罄[{row.Id}]市别配置解析失败", ex);
                }
            }
            return new SaleOutVModel
            {
                Id = row.Id,
                DishId = row.DishId,
                DishName = row.DishName,
                SpecId = row.SpecId,
                SpecName = row.SpecName,
                ItemType = (DishSaleOutItemType)row.ItemType,
                RequestId = row.RequestId,
                RequestName = row.RequestName,
                RequestTypeName = row.RequestTypeName,
                SaleOutType = (DishSaleOutType)row.SaleOutType,
                CycleMode = (DishSaleoutCycleMode)row.CycleMode,
                CycleSaleNum = row.CycleSaleNum,
                TodaySaleNum = row.TodaySaleNum,
                TotalSaleNum = row.TotalSaleNum,
                SaleoutCycleModeTimespanConfig = timespans,
                ModifiedOn = row.ModifiedOn,
            };
        }
    }
}
