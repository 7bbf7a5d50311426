/*
 * Holds the table page's view state: search mode and keyword, floors, tables, per-status table
 * counts, card display options, local and online configs, and a debounce for table clicks. The
 * methods read this state to filter floors and look up status counts. They also close the table
 * detail and re-render, open the long-press menu, and reload the pager by re-rendering before
 * re-running its JavaScript setup.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.DebounceThrottle;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Cores;
using static DALLALIN.RMS.POS.Pages.Restaurant.DiningTablePage;
using BiFloorInfo = DALLALIN.RMS.Models.Entitys.BiFloorInfo;

namespace DALLALIN.RMS.POS.Pages.Restaurant;

public partial class DiningTablePage : POS.Components.Cores.BasePage, IOrderDishInteractive
{
    #region
    /// <summary>
    /// 搜索类型 
    /// 1、桌台搜索
    /// 2、 菜品搜索
    /// </summary>
    private readonly SelectedItem[] tableSearchTypeItems = [new SelectedItem { Text = "按桌台", Value = "1" }, new SelectedItem { Text = "按菜品", Value = "2" }];


    List<SelectedItem> quicklyFuncItems = new List<SelectedItem>();

    List<SelectedItem> flattenFuncItems = new List<SelectedItem>();


    /// <summary>
    /// Starts at 1, matching the "按桌台" item's Value in tableSearchTypeItems, so the page begins in
    /// table search mode.
    /// </summary>
    int selectedTableSearchType = 1;
    string searchKeyword = "";
    List<BiFloorInfo> allAreas = new List<BiFloorInfo>();
    List<TableOrderVModel> allTables = new(), displayTables = [];

    int showTablePageDetailStatus = 2;

    private readonly int checkSearchInterval = 1000;

    /// <summary>
    /// 桌台排序
    /// </summary>
    Dictionary<DiningTableStatusType, int> tableStatusCountMaps = new();

    Dictionary<OrderTableCardInformationFuncType, bool> tableCardInfo = new();

    PosLocalConfigVModel localConfig = new();

    ShopSystemConfigVModel onlineConfig = new();

    IDebounceThrottle tableClickDebounce = DebounceThrottleFactory.CreateDebounce(200);
    #endregion
    private async Task SelectAll()
    {
        // Returns early when no order detail is open, so nothing is closed and no re-render is
        // triggered.
        if (!showOrderDetail)
            return;

        // InvokeAsync runs the close and StateHasChanged on the component's dispatcher.
        await InvokeAsync(async () =>
        {
            await CloseTableDetail();
            StateHasChanged();
        });
    }

    private async Task ClearSelectLights()
    {
        await CloseTableDetail();
        StateHasChanged();
    }



    private bool IsShowFloors(BiFloorInfo t)
    {
        // A floor is shown unless its FloorId appears in the local config's HideFloorIds list.
        return !localConfig.HideFloorIds.Contains(t.FloorId);
    }


    private bool ContainsKeyTableStatus(DiningTableStatusType key) => tableStatusCountMaps.ContainsKey(key);

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for a status with no entry, so callers
    /// check ContainsKeyTableStatus first.
    /// </summary>
    private int GetTableStatusCount(DiningTableStatusType key) => tableStatusCountMaps[key];



    private async Task ShowTableOpenBtn()
    {
        await tableLongPressMenuComp.OnClickEvent();
    }


    private async Task TablePageReload()
    {
        // A re-render is requested first, then WaitIf is given the isRender check and 3, and only
        // after that does the pager's JavaScript initialisation run.
        StateHasChanged();

        await WaitIf(() => isRender, 3);

        await tablePagerComp.JsInitAsync();
    }
}
