/*
 * Wraps the cloud e-invoice endpoints for applying, red-flushing and listing records. Calls post
 * to Area plus the endpoint name through PostAsync, and null results from the apply and record
 * calls are replaced with empty objects.
 */
using DALLALIN.RMS.Models.ViewModels.Invoice;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 电子发票接口（云端）：开票、红冲、开票记录
    /// </summary>
    public partial class InvoiceApi : BaseApi
    {
        /// <summary>
        /// Route prefix for every call here, for example invoice/ApplyInvoice.
        /// </summary>
        private const string Area = "invoice";

        /// <summary>
        /// 申请开票，返回开票记录（含扫码开票二维码）
        /// </summary>
        public async Task<ApplyInvoiceResultVModel> ApplyInvoice(ApplyInvoiceRequestVModel param)
        {
            // A null result becomes a new, default-valued ApplyInvoiceResultVModel, so callers
            // never get null and must check its fields instead.
            return await PostAsync<ApplyInvoiceResultVModel>($"{Area}/ApplyInvoice", param) ?? new ApplyInvoiceResultVModel();
        }

        /// <summary>
        /// 发票红冲
        /// </summary>
        public async Task<bool> InvoiceFlushRed(InvoiceFlushRedRequestVModel param)
        {
            return await PostAsync<bool>($"{Area}/InvoiceFlushRed", param);
        }

        /// <summary>
        /// 开票记录
        /// </summary>
        public async Task<List<GetOpenInvoiceRecordResultVModel>> GetOpenInvoiceRecord(GetOpenInvoiceRecordRequestVModel param)
        {
            // A null result becomes an empty list.
            return await PostAsync<List<GetOpenInvoiceRecordResultVModel>>($"{Area}/GetOpenInvoiceRecord", param) ?? new List<GetOpenInvoiceRecordResultVModel>();
        }
    }
}
