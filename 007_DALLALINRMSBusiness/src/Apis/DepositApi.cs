/*
 * Wraps the cloud deposit endpoints: listing and detail, collecting a deposit, refunding,
 * transferring the remainder out, and binding to a consumption order. Every call posts to Area
 * plus the endpoint name through the inherited PostAsync and returns the result unchanged, with no
 * fallback for null. Collect and refund each have a search by trade number that returns the same
 * model as the operation, so a retry can read the outcome with the same status handling.
 */
using DALLALIN.RMS.Models.ViewModels.Deposit;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 订金接口（云端）
    /// </summary>
    public partial class DepositApi : BaseApi
    {
        /// <summary>
        /// Route prefix for every call in this class, for example deposit/DepositOrderPay.
        /// </summary>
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
            // Returns the same model as DepositOrderPayAsync and DepositOrderTransferAsync, so one
            // handler can read status from any of the three.
            return await PostAsync<DepositOrderResponseModel>($"{Area}/QueryDeposit", new { id });
        }

        /// <summary>
        /// 按交易号查询订金收款结果（幂等重试用）；没有时返回 null
        /// </summary>
        public async Task<DepositOrderResponseModel> DepositPaySearchAsync(string tradeNo)
        {
            // Sent as a field named tradeNo; the result type matches DepositOrderPayAsync. Callers
            // must handle null before reading PayStatus or Status.
            return await PostAsync<DepositOrderResponseModel>($"{Area}/DepositPaySearch", new { tradeNo });
        }

        /// <summary>
        /// 按交易号查询订金退款结果（幂等重试用）；没有时返回 null
        /// </summary>
        public async Task<DepositRefundResponseModel> DepositRefundSearchAsync(string tradeNo)
        {
            // Pairs with DepositOrderRefundAsync and shares its DepositRefundResponseModel; null
            // means no refund is recorded under that trade number.
            return await PostAsync<DepositRefundResponseModel>($"{Area}/DepositRefundSearch", new { tradeNo });
        }

        /// <summary>
        /// 订金收款（新建订金单并支付）；支付结果见 PayStatus/Status
        /// </summary>
        public async Task<DepositOrderResponseModel> DepositOrderPayAsync(DepositOrderCreateModel param)
        {
            return await PostAsync<DepositOrderResponseModel>($"{Area}/DepositOrderPay", param);
        }

        /// <summary>
        /// 订金退款（或多退部分转结）；退款结果见 PayStatus
        /// </summary>
        public async Task<DepositRefundResponseModel> DepositOrderRefundAsync(DepositOrderRefundParamModel param)
        {
            return await PostAsync<DepositRefundResponseModel>($"{Area}/DepositOrderRefund", param);
        }

        /// <summary>
        /// 订金转结（剩余金额转出）
        /// </summary>
        public async Task<DepositOrderResponseModel> DepositOrderTransferAsync(DepositOrderTransferParamModel param)
        {
            return await PostAsync<DepositOrderResponseModel>($"{Area}/DepositOrderTransfer", param);
        }

        /// <summary>
        /// 订金单绑定（或解绑）消费单
        /// </summary>
        public async Task<bool> DepositBindConsumptionAsync(DepositBindConsumptionParamModel param)
        {
            // The whole response is read as a bool, and binding and unbinding share this one
            // route, so the parameter model alone tells the server which to do.
            return await PostAsync<bool>($"{Area}/DepositBindConsumption", param);
        }
    }
}
