/*
 * Holds the state for a single table card. The parent passes in the selection lists, the disabled
 * tables and the lock flags, the titles and the two-step flag. Clicks are forwarded to the
 * parent's TableSelected callback.
 */
using Microsoft.AspNetCore.Components;

using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Restaurant;

public partial class SelectTableCardDetailComp : BaseComponent
{
    [Parameter]
    public bool TwoStepMode { get; set; }

    [Parameter]
    public List<string> LockSignFlags { get; set; } = [];

    /// <summary>
    /// Unlike LockSignFlags, this has no default and is null unless the parent sets it.
    /// </summary>
    [Parameter]
    public List<TableOrderVModel> SelectedTables { get; set; }//选中的桌台集合
    [Parameter]
    public TableOrderVModel Table { get; set; }//桌台信息

    [Parameter]
    public string? SelectedTitle { get; set; }

    [Parameter]
    public string? LockOrderTitle { get; set; }

    [Parameter]
    public Dictionary<OrderTableCardInformationFuncType, bool>? TableCardInfo { get; set; }

    [Parameter]
    public List<string>? DisableTables { get; set; } //不可选择的桌台集合

    [Parameter]
    public string? Title { get; set; }
    [Parameter]
    public string? TwoStep1TitleName { get; set; }
    [Parameter]
    public string? TwoStep2TitleName { get; set; }

    [Parameter]
    public Func<TableOrderVModel, Task> TableSelected { get; set; }//选择桌台回调

    /// <summary>
    /// Read-only alias that always returns LockOrderTitle. Any title change must therefore be made
    /// through that parameter.
    /// </summary>
    private string? disableTitle => LockOrderTitle;

    /// <summary>
    /// Unlike the dialog's handler, this awaits the callback without calling StateHasChanged
    /// afterwards.
    /// </summary>
    private async Task OnTableSelected(TableOrderVModel table)
    {
        await Invoke(async () =>
        {
            if (TableSelected != null)
            {
                await TableSelected.Invoke(table);
            }
        }, null, null);
    }
}
