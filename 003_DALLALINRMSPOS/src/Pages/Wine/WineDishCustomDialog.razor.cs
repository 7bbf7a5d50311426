/*
 * Takes a remaining amount and a bottle's total amount as text, checks that both are filled in and
 * nonzero, and closes the dialog with the remainder as a whole-number percentage of the total.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Wine;

public partial class WineDishCustomDialog : BaseDialog<int>
{
    private string? RemainMilliliter;
    private string? TotalMilliliter;
    protected override Task OnInitializedAsync()
    {
        return base.OnInitializedAsync();
    }

    public override async Task Submit()
    {
        if (RemainMilliliter.IsNullOrWhiteSpace())
        {
            await AlertDialog.ShowErrorMessage("请输入喝后余量");
            return;
        }

        if (TotalMilliliter.IsNullOrWhiteSpace())
        {
            await AlertDialog.ShowErrorMessage("请输入单瓶总量");
            return;
        }

        var totalMl = TotalMilliliter.ToInt();
        var remainMl = RemainMilliliter.ToInt();

        if (remainMl == 0)
        {
            await AlertDialog.ShowErrorMessage("喝后余量不能为0");
            return;
        }
        if (totalMl == 0)
        {
            await AlertDialog.ShowErrorMessage("单瓶总量不能为0");
            return;
        }

        // The decimal cast avoids integer division, which would yield 0 whenever the remainder is
        // below the total; for example, 375 of 750 gives 50.
        var pencent = TryConvertUtil.ToInt((decimal)remainMl / totalMl * 100);
        if (pencent < 1)
        {
            await AlertDialog.ShowErrorMessage("喝后余量百分比太小");
            return;
        }

        // The percentage becomes the dialog's int result.
        await Close(pencent);
    }
}
