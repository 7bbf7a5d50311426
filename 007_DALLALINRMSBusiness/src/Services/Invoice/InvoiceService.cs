/*
 * Validates invoice requests, logs them, and hands issuing and red-flush to InvoiceApi.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.ViewModels.Invoice;

namespace DALLALIN.RMS.Business.Services.Invoice
{
    /// <summary>
    /// 电子发票：开票申请、红冲（由云端对接税控平台）
    /// </summary>
    public class InvoiceService
    {
        private readonly InvoiceApi _api = new InvoiceApi();

        /// <summary>
        /// 申请开票；返回开票记录（含扫码开票二维码），开票金额须大于 0 且不超过单据金额
        /// </summary>
        public async Task<ApplyInvoiceResultVModel> ApplyInvoice(ApplyInvoiceRequestVModel param)
        {
            // A request needs either an order id or a card id.
            if (param == null || (param.OrderId <= 0 && param.CardId <= 0))
            {
                throw new MessageException("参数错误");
            }
            if (param.InvoiceAmount <= 0)
            {
                throw new MessageException("开票金额必需大于0");
            }
            // The upper bound is checked only when an order amount is given: order amount 0 lets
            // invoice amount 50 pass, while order 100 with invoice 120 is rejected.
            if (param.OrderAmount > 0 && param.InvoiceAmount > param.OrderAmount)
            {
                throw new MessageException($"开票金额不能大于{param.OrderAmount}");
            }
            if (param.StaffId == 0)
            {
                // A missing staff id falls back to the logged-in user, or 0.
                param.StaffId = ServiceContext.Current?.User?.StaffId ?? 0;
            }
            LogUtil.Info($"申请开票：{param.OrderType} {param.OrderSerial}（{param.OrderId}），金额 {param.InvoiceAmount}");
            var result = await _api.ApplyInvoice(param);
            // A null record list is replaced with an empty one so callers can iterate without null
            // checks.
            result.InvoiceRecrods ??= new List<ApplyInvoiceResultVModel.InvoiceRecord>();
            return result;
        }

        /// <summary>
        /// 发票红冲（作废已开发票）
        /// </summary>
        public async Task InvoiceFlushRed(InvoiceFlushRedRequestVModel param)
        {
            if (param == null || param.InvoiceRecordIds == null || param.InvoiceRecordIds.Count == 0)
            {
                throw new MessageException("请选择要红冲的发票");
            }
            LogUtil.Info($"发票红冲：{param.OrderType} {param.OrderId}，记录 {string.Join(",", param.InvoiceRecordIds)}");
            // A false result from the API becomes a MessageException.
            if (!await _api.InvoiceFlushRed(param))
            {
                throw new MessageException("发票红冲失败");
            }
        }
    }
}
