/*
 * Shows day-settlement records for a date range in a tree table, and opens a full-screen dialog
 * either to view one record or to rerun settlement for a record's business date and time span.
 * Initialization creates the service, sets both range ends to the current business date and loads
 * once. Querying reloads the flat list, and each load ends by renewing the key string and asking
 * the page to re-render.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services.DaySettlement;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.DaySettlement;

namespace DALLALIN.RMS.POS.Pages.DaySettlement;

[Route("/daysettlement-log")]
public partial class DaySettlementLogPage : BasePage
{
    /// <summary>
    /// Set in OnInitializedAsync before the first LoadData; LoadData dereferences it with ! and so
    /// depends on that order.
    /// </summary>
    private DaySettlementService? daySettlementService;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await Invoke(async () =>
        {
            daySettlementService = DaySettlementService.CreateService();

            DateRange.Start = DataCache.Instance.CurrentBusinessDate;
            DateRange.End = DataCache.Instance.CurrentBusinessDate;

            await LoadData();
        });
    }

    #region 数据

    //查询参数
    private DateTimeRangeValue DateRange = new DateTimeRangeValue();
    // 数据
    private List<DaySettlementRecordViewModel> DaySettlementList = new();

    async Task LoadData()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // The whole flat list is replaced on each query; all tree levels come from this one
            // list.
            DaySettlementList = await daySettlementService!.GetDaySettlementRecord(DateRange.Start, DateRange.End);
        });

        // A fresh key after the list changes means the table sees a new value on every load, even
        // when the data is identical.
        key = Guid.NewGuid().ToString();
        StateHasChanged();
    }

    #endregion 数据

    #region 事件

    async Task OnClickQuery()
    {
        await LoadData();
    }

    /// <summary>
    /// Read once when the page instance is built, so a later business-date change is not seen until
    /// the page is recreated.
    /// </summary>
    DateTime MaxDate = DataCache.Instance.CurrentBusinessDate;

    static Task<IEnumerable<TableTreeNode<DaySettlementRecordViewModel>>> TreeNodeConverter(IEnumerable<DaySettlementRecordViewModel> items)
    {
        return Task.FromResult(GetTreeNodes(items, 0));

        // Records with the given parent id become nodes, and each node's children are the records
        // whose parent id equals its id. Example: A(id 1, parent 0) and B(id 2, parent 1) give
        // root A with HasChildren true and Items [B].
        IEnumerable<TableTreeNode<DaySettlementRecordViewModel>> GetTreeNodes(IEnumerable<DaySettlementRecordViewModel> items, long parentId)
        {
            var nodes = new List<TableTreeNode<DaySettlementRecordViewModel>>();
            nodes.AddRange(items.Where(i => i.ParentDaySettlementId == parentId).Select((foo, index) => new TableTreeNode<DaySettlementRecordViewModel>(foo)
            {
                HasChildren = items.Any(i => i.ParentDaySettlementId == foo.DaySettlementId),
                Items = GetTreeNodes(items.Where(i => i.ParentDaySettlementId == foo.DaySettlementId), foo.DaySettlementId)
            }));

            return nodes;
        }
    }

    async Task<IEnumerable<TableTreeNode<DaySettlementRecordViewModel>>> OnTreeExpand(DaySettlementRecordViewModel foo)
    {
        // Passes only the expanded record's direct children from the full list to the converter.
        return await TreeNodeConverter(DaySettlementList.FindAll(x => x.ParentDaySettlementId == foo.DaySettlementId));
    }

    // 查看详情
    async Task OnClickDetail(long daySettlementId)
    {
        // The dialog receives just the record id, under the key DaySettlementId.
        var c = new DialogCompOption
        {
            Title = "",
            FullScreen = true,
            ModalClass = "m-bs-fullscreen-modal",
            IsKeyboard = false,
            ComponentParamters = new Dictionary<string, object>
            {
                { "DaySettlementId", daySettlementId }
            },
        };

        await AlertDialog.ShowDialog<DaySettlementDetailDialog, DialogResult>(c);
    }

    /// <summary>
    /// 重新日结
    /// </summary>
    /// <param name="recordViewModel"></param>
    /// <returns></returns>
    async Task ReDaySettlement(DaySettlementRecordViewModel recordViewModel)
    {
        // Opens the same dialog as OnClickDetail, but passes the record's business date and
        // begin/end times instead of an id.
        var c = new DialogCompOption
        {
            Title = "",
            FullScreen = true,
            ModalClass = "m-bs-fullscreen-modal",
            IsKeyboard = false,
            ComponentParamters = new Dictionary<string, object>
            {
                { "BusinessDate", recordViewModel.BusinessDate },
                { "TimeRange", new DALLALIN.RMS.BusinessLogicCommon.Models.DateTimeRange()
                {
                    BeginTime = recordViewModel.BeginTime,
                    EndTime = recordViewModel.EndTime
                } }
            }
        };

        await AlertDialog.ShowDialog<DaySettlementDetailDialog, DialogResult>(c);
    }
    #endregion 事件

    #region 刷新控制

    // 用于刷新Table
    string key = Guid.NewGuid().ToStr();

    #endregion 刷新控制
}
