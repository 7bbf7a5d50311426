/*
 * Reminds the user during shift handover that orders are still unsettled; each button closes the
 * dialog with a DialogResult, and the settle button also sets ShopOrderPage's static status filter
 * to TakeOrder and then navigates to the order page.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.Web.WebView2.Core;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Order;

namespace DALLALIN.RMS.POS.Pages.Handover;

/// <summary>
/// HandoverNotSettleRemindDialog 交班未结账提醒弹框
/// </summary>
public partial class HandoverNotSettleRemindDialog : BaseDialog<DialogResult>
{
    [Parameter] public int NotSettleOrderNum { get; set; } = 0;

    protected override Task OnInitializedAsync()
    {
        return base.OnInitializedAsync();
    }

    /// <summary>
    /// 去结账
    /// </summary>
    private async Task GoSettle()
    {
        // Settling closes with No, the same result as cancelling, so to the caller only confirming
        // yields Yes.
        await Close(DialogResult.No);
        ShopOrderPage.InitFilterOrderStatus = (int)BusinessLogicCommon.Enums.FilterConsumpotionOrderStatus.TakeOrder;
        NavigateToPage("/order-index/1");
    }

    private async Task OnCancel()
    {
        await Close(DialogResult.No);
    }

    private async Task OnConfirm()
    {
        await Close(DialogResult.Yes);
    }
}
