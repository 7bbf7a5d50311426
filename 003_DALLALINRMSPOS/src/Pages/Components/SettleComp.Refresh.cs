/*
 * Rebuilds the settle component's payment lists from the current Settle on demand and redraws
 * through the renderer's dispatcher, for callers outside the parameter cycle.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.POS.Pages.Components;

public partial class SettleComp
{
    /// <summary>
    /// 刷新：按当前 Settle 重新生成已收、异常、退款明细和溢收信息，再重绘
    /// （订单数据重新加载后由点菜页调用，参数未变时 SetParametersAsync 不会再执行）
    /// </summary>
    public async Task Refresh()
    {
        var settle = Settle;
        if (settle != null)
        {
            successPays = settle.OrderLogic?.Pays?.Where(t => t.Pay.IsSuccessPay).ToList();
            exceptionPays = settle.OrderLogic?.Pays?.Where(t => t.Pay.PayStatus == PayStatus.WaitforConfirm || t.Pay.PayStatus == PayStatus.UnConfirm || t.Pay.PayStatus == PayStatus.ConfirmFail).ToList();
            // Refunds of every pay are flattened into one list, which is empty rather than null
            // when there are no pays; the two lists above stay null in that case.
            totalRefundPays = settle.OrderLogic?.Pays?.SelectMany(t => t.Refunds ?? []).ToList() ?? [];
            CalcOverflowPayInfo(settle);
        }
        // When Settle is null the lists keep their previous values, but the promotion flag is
        // reset to false.
        hasCanUsedPromo = settle?.OrderLogic?.HasCanUsePromoActivity() ?? false;
        await InvokeAsync(StateHasChanged);
    }
}
