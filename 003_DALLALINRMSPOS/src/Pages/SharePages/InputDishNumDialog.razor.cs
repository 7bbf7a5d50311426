/*
 * Dialog for typing a dish quantity: it starts from the passed dish's current number and selects
 * the text after the open animation. On submit it returns the parsed value in an
 * InputDishNumDialogResult.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.WinForms.Controls;
using static DALLALIN.RMS.POS.Components.DallalinInput;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public partial class InputDishNumDialog
{
    DallalinInput inputComp;

    [Parameter]
    public OrderItemData Dish { get; set; }

    /// <summary>
    /// 数量
    /// </summary>
    string number = "1";

    protected override Task OnInitializedAsync()
    {
        // Without a Dish the field keeps its default of "1".
        if (Dish != null)
        {
            number = Dish.ItemNum.ToString("g0");
        }

        return base.OnInitializedAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            // 对话框弹出时有动画效果，必须延时聚焦
            await Task.Delay(100);

            // inputComp is only assigned once the input has rendered, so it is checked before use.
            if (inputComp != null)
            {
                await inputComp.SelectAllTextAsync();
            }
        }
    }

    public override ValueTask DisposeAsync()
    {
        return base.DisposeAsync();
    }

    /// <summary>
    /// 确定关闭弹窗
    /// </summary>
    public override async Task Submit()
    {
        // An empty or non-numeric string is rejected before it goes to TryConvertUtil.ToDecimal.
        if (string.IsNullOrWhiteSpace(number) || !decimal.TryParse(number, out _))
        {
            await AlertDialog.ShowErrorMessage("请输入数量");
            return;
        }

        // number has already passed decimal.TryParse, so ToDecimal receives a parseable string.
        await Close(new InputDishNumDialogResult
        {
            Action = 1,
            ItemNum = TryConvertUtil.ToDecimal(number)
        });
    }

    /// <summary>
    /// 发送前
    /// </summary>
    /// <returns></returns>
    private async Task OnBeforSendKey()
    {
        await Invoke(async () =>
        {
            // Focus moves to the quantity input only when the script reports that no text field
            // has focus, so a text box that already has focus keeps it.
            if (!await JSRuntime.InvokeAsync<bool>("isTextFoucs"))
            {
                await inputComp.FocusAsync();
            }
        });

    }
}
