/*
 * Wraps WineApi for the wine-storage screens. Each method checks its input and throws a
 * MessageException before any remote call when the input is unusable. Otherwise it passes the
 * request to the one WineApi instance held by this object and returns its answer. Store and
 * take-out calls also log the business number and the wine order number.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.ViewModels.Wine;

namespace DALLALIN.RMS.Business.Services.Wine
{
    /// <summary>
    /// 存酒业务：存酒、取酒、存酒单搜索、酒柜位置与过期标签
    /// </summary>
    public class WineService
    {
        /// <summary>
        /// 搜索时一次取回的存酒单条数
        /// </summary>
        private const int SearchPageSize = 100;

        private readonly WineApi _wineApi = new WineApi();

        /// <summary>
        /// 存酒：酒品为空时不提交
        /// </summary>
        public async Task<WinSaveResponseModel> WineSaveAsync(WineSaveParamModel param)
        {
            if (param == null || param.DishItems.IsNullOrEmpty())
            {
                throw new MessageException("请选择寄存的商品");
            }
            var result = await _wineApi.WineSave(param);
            // result may be null here; the log line then shows an empty order number, and the null
            // is returned as is.
            LogUtil.Info($"存酒：业务号{param.BusinessNo}，存酒单{result?.WineSaveOrderNumber}");
            return result;
        }

        /// <summary>
        /// 取酒：没有取出数量的酒品不提交；返回存酒单取出后的状态
        /// </summary>
        public async Task<WinSaveResponseModel> WineTakeOutAsync(WineTakeOutParamModel param)
        {
            // A null param or list counts as empty. Rows with zero or negative quantity are
            // dropped; for example, quantities 2, 0 and 1 send two rows. If no rows remain, the
            // call stops here.
            var items = (param?.WineTakeOutDishItems ?? new List<WineTakeOutDishItem>()).Where(t => t.TakeOutQuantity > 0).ToList();
            if (items.Count == 0)
            {
                throw new MessageException("请选择取出的商品");
            }
            // The with expression sends a copy that holds only the filtered rows, so the caller's
            // param keeps its original list.
            var result = await _wineApi.WineTakeOut(param with { WineTakeOutDishItems = items });
            LogUtil.Info($"取酒：存酒单{param.WineSaveOrderNumber}，业务号{param.BusinessNo}");
            return result;
        }

        /// <summary>
        /// 按关键字搜索门店的存酒单
        /// </summary>
        /// <param name="searchKeyWord">客户姓名、手机号或存酒单号，为空时查全部</param>
        /// <param name="shopId">门店</param>
        /// <param name="userId">当前登录用户</param>
        public async Task<WineOrderSearchResult> GetOrderListByIdAsync(string searchKeyWord, long shopId, long userId)
        {
            // Only the first page of at most SearchPageSize (100) orders is fetched. Matches
            // beyond that are missing from List, even though TotalCount may count them.
            var response = await _wineApi.GetOrderList(new WineOrderListParamModel
            {
                SearchKeyWord = searchKeyWord?.Trim(),
                PageNum = 1,
                PageSize = SearchPageSize
            }, shopId, userId);
            // A null response gives an empty list. When the cloud sends no total, the number of
            // returned rows is used as TotalCount.
            var list = response?.Items ?? new List<WineOrderListResponseModel>();
            return new WineOrderSearchResult
            {
                List = list,
                TotalCount = response?.TotalCount ?? list.Count
            };
        }

        /// <summary>
        /// 新增酒柜位置，返回保存后的位置（含 Id）
        /// </summary>
        public async Task<WineLocationParamModel> SaveLocationAsync(WineLocationParamModel param)
        {
            if (param == null || param.Name.IsNullOrWhiteSpace())
            {
                throw new MessageException("请输入位置名称");
            }
            return await _wineApi.SaveLocation(param);
        }

        /// <summary>
        /// 新增过期标签，返回保存后的标签（含 Id）
        /// </summary>
        public async Task<WineExpiredLabParamModel> SaveExpiredLabAsync(WineExpiredLabParamModel param)
        {
            // Zero or negative day counts are refused before the remote call.
            if (param == null || param.Day <= 0)
            {
                throw new MessageException("请输入有效天数");
            }
            return await _wineApi.SaveExpiredLab(param);
        }
    }
}
