/*
 * Exposes electronic-menu endpoints for member-code payment checks, staff last-login checks,
 * checkout, table clearing, consumption-code scan pay and its status query, and deposit orders.
 * Each action is named by an Api attribute and passes its request straight to
 * EMenuService.Instance(Request), then wraps the result in Success with the message "ok". The
 * actions keep no state between calls, and none of them calls another. Exceptions from the service
 * are not caught in any action, so they leave the action unhandled.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.WinService.Cores.ApiBiz;
using DALLALIN.RMS.WinService.Cores.Attributes;
using DALLALIN.RMS.Common.Attributes;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    /// <summary>
    /// 电子菜单
    /// </summary>
    public partial class EMenuApi : BaseApi
    {

        /// <summary>
        /// 检测会员码支付
        /// </summary>
        [Api("DALLALIN.EMenu.CheckMemberCardPay")]
        public async Task<IActionResult> CheckMemberCardPay(MPosCheckMemberCardPayRequest requestData)
        {
            // The service is obtained from the current Request on every call, so each action works
            // against the request it is serving.
            var data = await EMenuService.Instance(Request).CheckMemberCardPayAsync(requestData);
            // The service result is returned as the payload unchanged, with no checks or mapping.
            return Success("ok", data);
        }

        /// <summary>
        /// 检测员工上次登录
        /// </summary>
        [Api("DALLALIN.EMenu.CheckUserLastLogin")]
        [SkipAuthorize]
        [SkipHandover]
        public async Task<IActionResult> CheckUserLastLogin(CheckUserLastLoginRequest requestData)
        {
            // This is the only action here marked SkipAuthorize and SkipHandover; all the other
            // actions carry only the Api attribute.
            var data = await EMenuService.Instance(Request).CheckUserLastLoginAsync(requestData);
            return Success("ok", data);
        }

        /// <summary>
        /// 结账
        /// </summary>
        [Api("DALLALIN.EMenu.Checkout")]
        public async Task<IActionResult> Checkout(MPosCheckoutRequest requestData)
        {
            // The route is named Checkout, but it calls the service method MposCheckOut.
            var data = await EMenuService.Instance(Request).MposCheckOut(requestData);
            return Success("ok", data);
        }

        /// <summary>
        /// 清台
        /// </summary>
        [Api("DALLALIN.EMenu.ClearTable")]
        public async Task<IActionResult> ClearTable(ClearTableRequest requestData)
        {
            // ClearTable returns no data, so the response carries only the "ok" message.
            await EMenuService.Instance(Request).ClearTable(requestData);
            return Success("ok");
        }

        /// <summary>
        /// 消费码扫码支付
        /// </summary>
        [Api("DALLALIN.EMenu.ConsumptionScanPay")]
        public async Task<IActionResult> ConsumptionScanPay(ConsumptionScanPayRequest requestData)
        {
            // Passes the scan-pay request on and returns whatever the service produces for it.
            var data = await EMenuService.Instance(Request).ConsumptionScanPay(requestData);
            return Success("ok", data);
        }

        /// <summary>
        /// 查询消费码扫码支付
        /// </summary>
        [Api("DALLALIN.EMenu.ConsumptionScanPayQuery")]
        public async Task<IActionResult> ConsumptionScanPayQuery(ConsumptionScanPayQueryRequest requestData)
        {
            // The route ConsumptionScanPayQuery calls the service method
            // QueryConsumptionPayStatus, so the two names do not match.
            var data = await EMenuService.Instance(Request).QueryConsumptionPayStatus(requestData);
            return Success("ok", data);
        }

        /// <summary>
        /// 创建消费订单并使用保证金支付
        /// </summary>
        [Api("DALLALIN.EMenu.CreateConsumptionDeposit")]
        public async Task<IActionResult> CreateConsumptionDeposit(MPosCreateConsumptionDepositRequest requestData)
        {
            // One service call handles both creating the consumption order and paying it from the
            // deposit.
            var data = await EMenuService.Instance(Request).CreateConsumptionDeposit(requestData);
            return Success("ok", data);
        }

        /// <summary>
        /// 创建保证金订单
        /// </summary>
        [Api("DALLALIN.EMenu.CreateDeposit")]
        public async Task<IActionResult> CreateDeposit(DepositOrderCreateModel requestData)
        {
            // Unlike the other actions, this one takes a DepositOrderCreateModel rather than a
            // request type.
            var data = await EMenuService.Instance(Request).CreateDeposit(requestData);
            return Success("ok", data);
        }

        /// <summary>
        /// 删除预结菜
        /// </summary>
        [Api("DALLALIN.EMenu.DeletePreOrderMenu")]
        public async Task<IActionResult> DeletePreOrderMenu(long id)
        {
            // Takes a bare long id instead of a request object and passes it on without checking
            // it, even when it is zero or negative.
            await EMenuService.Instance(Request).DeletePreOrderMenu(id);
            // No payload is returned, only the "ok" message.
            return Success("ok");
        }

        /// <summary>
        /// 通过退押金订单转餐单
        /// </summary>
        [Api("DALLALIN.EMenu.DepositChangeConsumption")]
        public async Task<IActionResult> DepositChangeConsumption(MPosDepositChangeConsumptionRequest requestData)
        {
            // The service result of the deposit-to-consumption conversion is passed through
            // unchanged.
            var data = await EMenuService.Instance(Request).DepositChangeConsumption(requestData);
            return Success("ok", data);
        }

        /// <summary>
        /// 退押金订单全额退
        /// </summary>
        [Api("DALLALIN.EMenu.DepositFullRefund")]
        public async Task<IActionResult> DepositFullRefund(MPosDepositFullRefundRequest requestData)
        {
            // Full refund and conversion are separate routes that call separate service methods.
            var data = await EMenuService.Instance(Request).DepositFullRefund(requestData);
            return Success("ok", data);
        }

        /// <summary>
        /// 创建订单并使用押金支付
        /// </summary>
        [Api("DALLALIN.EMenu.DepositPayWithCreate")]
        public async Task<IActionResult> DepositPayWithCreate(MPosDepositPayWithCreateRequest requestData)
        {
            // Order creation and deposit payment both happen in a single call to
            // DepositPayWithCreate.
            var data = await EMenuService.Instance(Request).DepositPayWithCreate(requestData);
            return Success("ok", data);
        }
    }
}
