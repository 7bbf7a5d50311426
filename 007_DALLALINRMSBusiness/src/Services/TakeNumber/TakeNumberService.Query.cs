/*
 * Reads pickup orders for the list view and the pickup screen. GetTakeNumberOrderList builds one
 * filtered, sorted and paged query for a business date. It writes the total row count back into
 * the parameter and turns the page into view models with dish details through ToViewModelsAsync.
 * GetMealPickupScreenItems splits the current business day's untaken numbers into those still
 * being made and those already called. The filter codes below are the values a caller puts in
 * TakeMeelStatusItems.
 */
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.TakeNumber;
using DALLALIN.RMS.Models.ViewModels.TakeNumber;
using SqlSugar;

namespace DALLALIN.RMS.Business.Services.TakeNumber
{
    public partial class TakeNumberService
    {
        /// <summary>
        /// 取餐号状态筛选：未核销（未取餐）
        /// </summary>
        private const int FilterNotTaken = 1;

        /// <summary>
        /// 取餐号状态筛选：已核销（已取餐）
        /// </summary>
        private const int FilterTaken = 2;

        /// <summary>
        /// 取餐号状态筛选：已叫号（未取餐）
        /// </summary>
        private const int FilterCalled = 3;

        /// <summary>
        /// 取餐号状态筛选：叫过号
        /// </summary>
        private const int FilterCalledBefore = 4;

        #region 取餐单列表、取餐屏

        /// <summary>
        /// 分页查询取餐单（含菜品明细），总条数写入 param.TotalCount
        /// </summary>
        /// <param name="param">营业日（未指定时为当前营业日）、来源、订单类型、取餐号状态（可多选，为空不限）、取餐号或单号、排序与分页</param>
        public async Task<List<TakeNumberViewModel>> GetTakeNumberOrderList(TakeNumberListParamModel param)
        {
            // A null parameter is treated as "no filters", but the total count is then written to
            // an object the caller never sees.
            param ??= new TakeNumberListParamModel();
            // An unset date falls back to the current business date, and the time of day is always
            // removed.
            var businessDate = param.BusinessDate.IsDefaultDateTime() ? DataCache.Instance.CurrentBusinessDate.Date : param.BusinessDate.Date;
            // Codes other than 1 to 4 are ignored; if the list holds only such codes, no status
            // filter is applied.
            var statusItems = param.TakeMeelStatusItems ?? new List<int>();
            var filterNotTaken = statusItems.Contains(FilterNotTaken);
            var filterTaken = statusItems.Contains(FilterTaken);
            var filterCalled = statusItems.Contains(FilterCalled);
            var filterCalledBefore = statusItems.Contains(FilterCalledBefore);
            // The chosen status codes are joined with OR; for example, [1, 3] returns every
            // untaken row, since "called but not taken" is a subset of "not taken".
            var anyStatus = filterNotTaken || filterTaken || filterCalled || filterCalledBefore;
            var searchNumber = param.SearchNumber?.Trim();

            var query = GetDb().Queryable<PosTakeNumberInfo>()
                .Where(t => t.StatusCode == StatusNormal && t.BusinessDate == businessDate)
                .WhereIF(param.Source.HasValue, t => t.Source == param.Source.Value)
                .WhereIF(param.TakeMeelType.HasValue, t => t.TakeMeelType == param.TakeMeelType.Value)
                .WhereIF(!searchNumber.IsNullOrWhiteSpace(), t => t.SnackTakeNumber.Contains(searchNumber) || t.ConsumptionSerialNumber.Contains(searchNumber))
                .WhereIF(anyStatus, t => (filterNotTaken && t.TakeMeelStatus == TakeMeelStatusNotTaken)
                    || (filterTaken && t.TakeMeelStatus == TakeMeelStatusTaken)
                    || (filterCalled && t.TakeMeelStatus == TakeMeelStatusNotTaken && t.CallNumberStatus == CallNumberStatusCalled)
                    || (filterCalledBefore && t.CallNumberTimes > 0))
                .OrderBy(t => t.OrderCreateTime, param.IsAsc ? OrderByType.Asc : OrderByType.Desc);

            var pageNum = param.PageNum > 0 ? param.PageNum : 1;
            // A page number or size of zero or less means page 1 and no size limit, so the whole
            // result comes back as one page.
            var pageSize = param.PageSize > 0 ? param.PageSize : int.MaxValue;
            RefAsync<int> total = 0;
            var list = await query.ToPageListAsync(pageNum, pageSize, total);
            // The total counts every matching row, not just this page's rows.
            param.TotalCount = total.Value;
            return await ToViewModelsAsync(list);
        }

        /// <summary>
        /// 取餐屏数据：当前营业日未取餐的取餐号，未叫号的为制作中，已叫号的为请取餐
        /// </summary>
        public async Task<MealPickupDataVModel> GetMealPickupScreenItems()
        {
            var businessDate = DataCache.Instance.CurrentBusinessDate.Date;
            var list = await GetDb().Queryable<PosTakeNumberInfo>()
                .Where(t => t.StatusCode == StatusNormal && t.BusinessDate == businessDate && t.TakeMeelStatus == TakeMeelStatusNotTaken)
                .ToListAsync();
            // Rows with a blank pickup number are left out because the screen has nothing to show
            // for them.
            list = list.Where(t => !t.SnackTakeNumber.IsNullOrWhiteSpace()).ToList();
            return new MealPickupDataVModel
            {
                MakingNumbers = list.Where(t => t.CallNumberStatus != CallNumberStatusCalled)
                    .OrderBy(t => t.OrderCreateTime).Select(t => t.SnackTakeNumber).ToList(),
                WaitTakeNumbers = list.Where(t => t.CallNumberStatus == CallNumberStatusCalled)
                    .OrderByDescending(t => t.LastCallNumberTime > t.CallNumberTime ? t.LastCallNumberTime : t.CallNumberTime).Select(t => t.SnackTakeNumber).ToList(),
                DataTime = DateTime.Now
            };
        }

        #endregion
    }
}
