/*
 * Fetches pages of wine dishes that can be stored or taken out, from
 * "wineDishMenu/GetPagedWineSaveDishList".
 */
using DALLALIN.RMS.Models.ViewModels.Wine;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 存酒酒品接口（云端）
    /// 云端接口：wineDishMenu/GetPagedWineSaveDishList 请求 GetPagedWineSaveDishListRequest，应答 { Data: [酒品], TotalCount }
    /// </summary>
    public class WineDishMenuApi : BaseApi
    {
        private const string Area = "wineDishMenu";

        /// <summary>
        /// 可存取的酒品（按使用场景、关键字分页）
        /// </summary>
        public async Task<GetPagedWineSaveDishListResponse> GetPagedWineSaveDishList(GetPagedWineSaveDishListRequest request)
        {
            // The request carries scenario, keyword and paging; the reply holds Data and
            // TotalCount.
            return await PostAsync<GetPagedWineSaveDishListResponse>($"{Area}/GetPagedWineSaveDishList", request);
        }
    }
}
