/*
 * Shows the promo activities offered by a ConsumptionLogic and lets the user switch each one on or
 * off. The list is read once at initialization. A click asks AmountLogic whether the activity is
 * already used, calls the parent's cancel or use callback, and adopts the ConsumptionLogic that
 * callback returns. Rendering is switched off after the first render and reopened only for the
 * single redraw after a toggle.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public partial class SelectPromoActivityDialog : BaseDialog<DialogResult>
{
    protected override bool ShouldRender()
    {
        return shouldRender;
    }

    [Parameter] public ConsumptionLogic AmountLogic { get; set; }
    [Parameter] public Func<long, Task<ConsumptionLogic>> OnUseActivity { get; set; }
    [Parameter] public Func<long, Task<ConsumptionLogic>> OnCancelUseActivity { get; set; }
    private List<PromoBaseVModel> promoActivities = [];
    private bool shouldRender = true;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // A null result from GetPromoActivities becomes an empty list. The list is never reloaded,
        // so later toggles replace only AmountLogic.
        promoActivities = AmountLogic.GetPromoActivities() ?? [];
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            // From here on the dialog redraws only when UseActivity opens the flag.
            shouldRender = false;
        }
    }

    private async Task UseActivity(PromoBaseVModel activity)
    {
        await Invoke(async () =>
        {
            // A used activity is cancelled instead of applied. A null callback result leaves
            // AmountLogic unchanged.
            if (AmountLogic.IsPromoActivityUsed(activity.Id))
            {
                var cancelResult = await OnCancelUseActivity(activity.Id);
                if (cancelResult != null)
                {
                    AmountLogic = cancelResult;
                }
            }
            else
            {
                // When the check fails, the reason is not shown and the method returns before the
                // redraw.
                if (!AmountLogic.CheckCanUseActivityPromo(activity.Id, out var reason))
                {
                    return;
                }

                var useResult = await OnUseActivity(activity.Id);
                if (useResult != null)
                {
                    // A result that applies no PromotionActivity discount for this id is rejected
                    // with an error and discarded, so the previous AmountLogic stays.
                    if (!useResult.ConsumptionPromos.Any(t =>
                            t.ActivityId == activity.Id && t.PromoType == OrderPromoType.PromotionActivity))
                    {
                        await AlertDialog.ShowErrorMessage("使用失败,无法抵扣到金额");
                        return;
                    }
                    else
                    {
                        AmountLogic = useResult;
                    }
                }
            }

            // StateHasChanged consults ShouldRender when it is called, so the flag is opened just
            // around that call and closed again.
            shouldRender = true;
            StateHasChanged();
            shouldRender = false;
        });
    }

    private async Task ShowPromoActivityDetail(PromoBaseVModel promo)
    {
        var option = new DialogCompOption()
        {
            Title = "活动详情",
            IsKeyboard = true,
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object>()
            {
                [nameof(PromoActivityDetailDialog.PromoActivity)] = promo
            }
        };
        await AlertDialog.ShowDialog<PromoActivityDetailDialog, DialogResult>(option);
    }

    /// <summary>
    /// Counts each basic Han character as 2 and any other character as 1, so "中a" gives 3; null or
    /// empty gives 0.
    /// </summary>
    private int CalculateChineseLength(string str)
    {
        if (string.IsNullOrEmpty(str)) return 0;

        int length = 0;
        foreach (char c in str)
        {
            // 判断是否为中文字符
            if (IsChineseChar(c))
            {
                length += 2; // 中文字符计2个长度
            }
            else
            {
                length += 1; // 其他字符计1个长度
            }
        }

        return length;
    }

    private bool IsChineseChar(char c)
    {
        // 基本汉字范围
        return c >= 0x4E00 && c <= 0x9FA5;
    }
}
