/*
 * Edits the dish card size directly on the passed-in local config, which the dialog shares with
 * its caller. It saves the starting size so Cancel can undo the edit, and both buttons close the
 * dialog with the size that applies.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components.Cores;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.ShopSetting.Panel;

/// <summary>
/// 菜品卡片大小设置弹窗
/// </summary>
public partial class DishCardSizeDialog : BaseDialog<int>
{
    [Parameter]
    public PosLocalConfigVModel localConfig { get; set; } = new PosLocalConfigVModel();

    private int originalDishCardSize;

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // The snapshot is taken once, before any edit.
        originalDishCardSize = localConfig.DishCardSize;
    }

    private async Task OnCancel()
    {
        // The caller's object has to be reset, or the unconfirmed size would stay in place.
        localConfig.DishCardSize = originalDishCardSize;
        await Close(originalDishCardSize);
    }

    private async Task OnConfirm()
    {
        await Close(localConfig.DishCardSize);
    }
}
