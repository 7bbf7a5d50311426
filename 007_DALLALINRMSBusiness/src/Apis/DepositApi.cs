using DALLALIN.RMS.Models.ViewModels.Deposit;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 订金接口（云端）
    /// </summary>
    public class DepositApi : BaseApi
    {
        private const string Area = "deposit";

        /// <summary>
        /// 订金单分页列表与各状态数量
        /// </summary>
        public async Task<DepositOrderListSummaryResponseModel> GetDepositOrderListAsync(DepositOrderListParamModel param)
        {
            return await PostAsync<DepositOrderListSummaryResponseModel>($"{Area}/GetDepositOrderList", param);
        }

        /// <summary>
        /// 订金单详情
        /// </summary>
        public async Task<DepositOrderDetailViewModel> GetDepositOrderDetailAsync(long id)
        {
            return await PostAsync<DepositOrderDetailViewModel>($"{Area}/GetDepositOrderDetail", new { id });
        }

        /// <summary>
        /// 订金单（含状态）
        /// </summary>
        public async Task<DepositOrderResponseModel> QueryDeposit(long id)
        {
            return await PostAsync<DepositOrderResponseModel>($"{Area}/QueryDeposit", new { id });
        }

        /// <summary>
        /// 按交易号查询订金收款结果（幂等重试用）；没有时返回 null
        /// </summary>
        public async Task<DepositOrderResponseModel> DepositPaySearchAsync(string tradeNo)
        {
            return await PostAsync<DepositOrderResponseModel>($"{Area}/DepositPaySearch", new { tradeNo });
        }

        /// <summary>
        /// 按交易号查询订金退款结果（幂等重试用）；没有时返回 null
        /// </summary>
        public async Task<DepositRefundResponseModel> DepositRefundSearchAsync(string tradeNo)
        {
            return await PostAsync<DepositRefundResponseModel>($"{Area}/DepositRefundSearch", new { tradeNo });
        }
    }
}
