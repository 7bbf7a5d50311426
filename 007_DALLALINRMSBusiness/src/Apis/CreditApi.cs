/*
 * Wraps the cloud credit (on-account) endpoints. Each method posts to a route built from Area plus
 * the endpoint name through the inherited PostAsync, then returns whatever that call yields; the
 * class holds no state, cache or retries of its own. Lookups by id or trade number wrap their
 * single argument in an anonymous object. List, save, pay and reverse calls send their parameter
 * model as is. Pay and reverse each have a matching search by trade number that returns the same
 * CreditRepaymentResponseModel, so a search result can be handled the same way as a direct
 * response.
 */
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models.ViewModels.Credit;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 挂账接口（云端）：挂账客户、挂账/还款流水
    /// </summary>
    public partial class CreditApi : BaseApi
    {
        /// <summary>
        /// Route prefix for every call here; for example, GetCreditCustomerDetailAsync posts to
        /// credit/GetCreditCustomerDetail.
        /// </summary>
        private const string Area = "credit";

        /// <summary>
        /// 挂账客户详情
        /// </summary>
        public async Task<CreditCustomerListViewModel> GetCreditCustomerDetailAsync(long id)
        {
            // The anonymous object takes its property name from the parameter, so the request
            // carries a field named id; renaming the parameter renames the field sent.
            return await PostAsync<CreditCustomerListViewModel>($"{Area}/GetCreditCustomerDetail", new { id });
        }

        /// <summary>
        /// 挂账客户分页列表与各状态数量
        /// </summary>
        public async Task<CreditCustomerListSummaryResponse> GetCreditCustomerListAsync(CreditCustomerListParamModel param)
        {
            return await PostAsync<CreditCustomerListSummaryResponse>($"{Area}/GetCreditCustomerList", param);
        }

        /// <summary>
        /// 挂账客户编辑信息
        /// </summary>
        public async Task<CreditCustomerSaveModel> GetCreditCustomerSaveInfoAsync(long id)
        {
            return await PostAsync<CreditCustomerSaveModel>($"{Area}/GetCreditCustomerSaveInfo", new { id });
        }

        /// <summary>
        /// 挂账/还款流水分页列表与各类型数量
        /// </summary>
        public async Task<CreditTransactionListSummaryResponseModel> GetCreditTransactionListAsync(CreditTransactionListParamModel param)
        {
            return await PostAsync<CreditTransactionListSummaryResponseModel>($"{Area}/GetCreditTransactionList", param);
        }

        /// <summary>
        /// 客户未还清的挂账单
        /// </summary>
        public async Task<PagedList<CustomerUnpaidCreditListViewModel>> GetCreditUnpaidListAsync(CustomerUnpaidCreditListParamModel param)
        {
            // No null fallback is applied here, unlike the list calls in ExpiryApi and MemberApi,
            // so a null from PostAsync reaches the caller as null.
            return await PostAsync<PagedList<CustomerUnpaidCreditListViewModel>>($"{Area}/GetCreditUnpaidList", param);
        }

        /// <summary>
        /// 还款单详情
        /// </summary>
        public async Task<CreditRepaymentDetailViewModel> GetRepaymentDetailAsync(long id)
        {
            return await PostAsync<CreditRepaymentDetailViewModel>($"{Area}/GetRepaymentDetail", new { id });
        }

        /// <summary>
        /// 保存挂账客户（新增或修改），返回客户Id
        /// </summary>
        public async Task<long> CreditCustomerSaveAsync(CreditCustomerSaveModel model)
        {
            // The generic argument long means the whole response is read as the customer id, both
            // when adding and when editing.
            return await PostAsync<long>($"{Area}/CreditCustomerSave", model);
        }

        /// <summary>
        /// 挂账还款支付；支付结果见 PayStatus
        /// </summary>
        public async Task<CreditRepaymentResponseModel> CreditRepaymentPayAsync(CreditRepaymentPayParamModel param)
        {
            // The call completing is not the outcome: callers must read PayStatus on the returned
            // model to tell success from failure.
            return await PostAsync<CreditRepaymentResponseModel>($"{Area}/CreditRepaymentPay", param);
        }

        /// <summary>
        /// 按交易号查询还款支付结果；没有时返回 null
        /// </summary>
        public async Task<CreditRepaymentResponseModel> CreditRepaymentPaySearchAsync(string tradeNo)
        {
            // The trade number goes out in a field named tradeNo. A null result means no record,
            // so callers need a null check before reading PayStatus.
            return await PostAsync<CreditRepaymentResponseModel>($"{Area}/CreditRepaymentPaySearch", new { tradeNo });
        }

        /// <summary>
        /// 还款撤销；撤销结果见 PayStatus（Reversed 为已撤销）
        /// </summary>
        public async Task<CreditRepaymentResponseModel> CreditRepaymentReverseAsync(RepaymentReverseParamModel param)
        {
            // The reversal outcome comes back in the same model as a payment, so the same
            // PayStatus handling applies, with Reversed marking success.
            return await PostAsync<CreditRepaymentResponseModel>($"{Area}/CreditRepaymentReverse", param);
        }

        /// <summary>
        /// 按交易号查询还款撤销结果；没有时返回 null
        /// </summary>
        public async Task<CreditRepaymentResponseModel> CreditRepaymentReverseSearchAsync(string tradeNo)
        {
            // Mirrors CreditRepaymentPaySearchAsync for reversals; check for null before reading
            // PayStatus.
            return await PostAsync<CreditRepaymentResponseModel>($"{Area}/CreditRepaymentReverseSearch", new { tradeNo });
        }
    }
}
