/*
 * Dialog for entering a pickup number. It copies the BrandNo parameter into a local field once at
 * init and selects the input's text after the first render. Submit closes with an
 * InputBrandNoDialogResult unless the value is blank.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using Microsoft.JSInterop;

namespace DALLALIN.RMS.POS.Pages.Snack;

public partial class InputBrandNoDialog : BaseDialog<InputBrandNoDialogResult>
{
    private DallalinInput? inputComp;
    [Parameter]
    public string? BrandNo { get; set; }

    private string? brandNo = "";

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Copied only here, so later changes to the BrandNo parameter do not overwrite what the
        // user typed.
        brandNo = BrandNo;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            await Task.Delay(100);
            if(inputComp != null)
            {
                await inputComp.SelectAllTextAsync();
            }
        }
    }

    private async Task OnBeforSendKey()
    {
        await Invoke(async () =>
        {
            // Moves focus back to the input only when the JS function isTextFoucs returns false;
            // inputComp must be set by this point.
            if(!(await JSRuntime.InvokeAsync<bool>("isTextFoucs")))
            {
                await inputComp!.FocusAsync();
            }
        });
    }

    public override Task Submit()
    {
        return Invoke(async () =>
        {
            // A null, empty or whitespace-only value leaves the dialog open and shows an error
            // message instead of closing.
            if(brandNo.IsNullOrWhiteSpace())
            {
                await AlertDialog.ShowErrorMessage("请输入取餐号牌");
                return;
            }
            await Close(new InputBrandNoDialogResult { BrandNo = brandNo });
        });
    }
}
