/*
 * Fetches the first page of credit customers that match a name or phone keyword, across all source
 * types and customer types, through CreditApi.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models.ViewModels.Credit;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 界面调用的云端查询
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>
        /// 按挂账人姓名或手机查找挂账客户（全部来源、全部类型，第一页）
        /// </summary>
        /// <param name="keyword">挂账人姓名或手机</param>
        /// <returns>挂账客户分页列表；云端未返回时为 null</returns>
        public static async Task<PagedList<CreditCustomerListViewModel>> GetCreditCustomerListSummary(string keyword)
        {
            var response = await new CreditApi().GetCreditCustomerListAsync(new CreditCustomerListParamModel
            {
                SearchKeyWord = keyword,
                SourceType = CreditCustomerSourceType.全部,
                Type = CreditCustomerType.全部,
                CustomerUseType = 0,
                PageNum = 1
            });
            // When the response is null the method returns null, so callers need a null check as
            // well as a check for an empty list.
            return response?.PagedList;
        }
    }
}
