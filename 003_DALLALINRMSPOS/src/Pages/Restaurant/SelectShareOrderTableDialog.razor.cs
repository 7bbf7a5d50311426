/*
 * Lets the user pick tables from a dialog. The parent passes in the candidate tables and the
 * current selection, plus the disabled tables, the lock flags and the display titles. In two-step
 * mode the SignFlag lists decide which tables can be chosen in each step. Each pick is passed to
 * the parent's TableSelected callback, and then the dialog re-renders.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;

using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Restaurant;

public partial class SelectShareOrderTableDialog : BaseDialog<DialogResult>
{
    [Parameter]
    public List<TableOrderVModel>? Tables { get; set; }

    [Parameter]
    public Dictionary<OrderTableCardInformationFuncType, bool>? TableCardInfo { get; set; }

    [Parameter]
    public string? LockOrderTitle { get; set; }

    [Parameter]
    public string? SelectedTitle { get; set; }

    [Parameter]
    public bool Multiple { get; set; }
    [Parameter]
    public bool TwoStepMode { get; set; }

    /// <summary>
    /// 第一步可选择桌台的SignFlag列表
    /// </summary>
    [Parameter]
    public List<string>? TwoStep1CanSelectSign { get; set; }
    /// <summary>
    /// 第二步可选择桌台的SignFlag列表
    /// </summary>
    [Parameter]
    public List<string>? TwoStep2CanSelectSign { get; set; }
    /// <summary>
    /// 第一步选择桌台的标题显示
    /// </summary>
    [Parameter]
    public string? TwoStep1TitleName { get; set; }
    /// <summary>
    /// 第二步选择桌台的标题显示
    /// </summary>
    [Parameter]
    public string? TwoStep2TitleName { get; set; }
    [Parameter]
    public string? Title { get; set; }
    [Parameter]
    public List<TableOrderVModel>? SelectedTables { get; set; }
    /// <summary>
    /// This has no default value, so it stays null unless the parent sets it.
    /// </summary>
    [Parameter]
    public List<string> DisableTables { get; set; }
    /// <summary>
    /// This defaults to an empty list, so leaving the parameter out means no lock flags rather than
    /// null.
    /// </summary>
    [Parameter]
    public List<string> LockSignFlags { get; set; } = [];

    [Parameter]
    public Func<TableOrderVModel, Task> TableSelected { get; set; }

    /// <summary>
    /// If no TableSelected callback was supplied, a click does nothing, because the null check sits
    /// inside the Invoke wrapper.
    /// </summary>
    private async Task OnTableSelected(TableOrderVModel table)
    {
        await Invoke(async () =>
        {
            if (TableSelected != null)
            {
                await TableSelected.Invoke(table);
                // Requests a re-render after the callback finishes, so any state the callback
                // changed shows up in the dialog.
                StateHasChanged();
            }
        }, null, null);
    }
}
