/*
 * Serves the handheld pickup screen. TakeNumberBusiness reads today's waiting pickup orders from
 * the local database and has TakeNumberService turn them into view models.
 * BusinessTakeNumberService passes each take-meal or undo request to a new TakeNumberService.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services.TakeNumber;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.TakeNumber;
using DALLALIN.RMS.Models.ViewModels.TakeNumber;
using SqlSugar;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 叫号取餐业务（手持端）：按取餐号搜索待取餐单据
    /// </summary>
    public class TakeNumberBusiness : CommonBusiness
    {
        /// <summary>
        /// 搜索当前营业日未取餐的单据（取餐号包含 searchNumber，最新下单的在前）
        /// </summary>
        /// <param name="searchNumber">取餐号，为空时不按取餐号筛选</param>
        /// <param name="limit">最多返回条数</param>
        public async Task<List<TakeNumberViewModel>> SearchTakeNumberCallList(string searchNumber, int limit)
        {
            // Only orders of the cached current business date are listed. Taking .Date drops the
            // time part, so the comparison below uses midnight of that day.
            var businessDate = DataCache.Instance.CurrentBusinessDate.Date;
            // A null or blank search number becomes empty. WhereIF then skips the number filter
            // and lists every waiting order of the day.
            var keyword = searchNumber?.Trim() ?? string.Empty;
            // StatusCode 1 and TakeMeelStatus 0 select the uncollected rows. Take clamps limit, so
            // a limit of zero or less still returns at most one row; for example, limit -5 becomes
            // Take(1).
            var list = await GetDb().Queryable<PosTakeNumberInfo>()
                .Where(t => t.StatusCode == 1 && t.TakeMeelStatus == 0 && t.BusinessDate == businessDate)
                .WhereIF(keyword.Length > 0, t => t.SnackTakeNumber.Contains(keyword))
                .OrderBy(t => t.OrderCreateTime, OrderByType.Desc)
                .Take(Math.Max(limit, 1))
                .ToListAsync();
            return await new TakeNumberService().ToViewModelsAsync(list);
        }
    }

    /// <summary>
    /// 叫号取餐业务服务（手持端取餐、撤销取餐）
    /// </summary>
    public class BusinessTakeNumberService
    {
        /// <summary>
        /// 取餐
        /// </summary>
        public async Task TakeMeel(TakeMeelParamModel param)
        {
            await new TakeNumberService().TakeMeel(param);
        }

        /// <summary>
        /// 撤销取餐
        /// </summary>
        public async Task TakeMeelCancel(long id)
        {
            await new TakeNumberService().TakeMeelCancel(id);
        }
    }
}
