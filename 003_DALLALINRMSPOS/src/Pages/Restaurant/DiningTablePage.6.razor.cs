using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Image;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Common.Utils;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.Entitys.Orders.RequestParams;
using DALLALIN.RMS.BusinessLogicCommon.Entitys.Tables;
using DALLALIN.RMS.BusinessLogicCommon.Extends;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums.BizWeb;
using DALLALIN.RMS.Models.Enums.Config;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Components.POSBiz;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Handover;
using DALLALIN.RMS.POS.Pages.Orders;
using DALLALIN.RMS.POS.Pages.Restaurant.DiningTableChildPages;
using DALLALIN.RMS.POS.Utils;

namespace DALLALIN.RMS.POS.Pages.Restaurant;

/// <summary>
/// 桌台界面
/// </summary>
[Route("/table-index")]
public partial class DiningTablePage : BasePage, IOrderDishInteractive
{
    protected override async Task OnInitializedAsync()
    {
        try
        {
            AddShortcutKey(KeyboardHelper.VirtualKeyCode.ESCAPE, Guest_HomeBtnClick);

            onlineConfig = DataCache.Instance.OnlineConfig;
            localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
            // The wallpaper is fetched (and downloaded if not yet local) only when a custom
            // wallpaper is configured and the default is not in use.
            if (onlineConfig.TableBackgroupCardCustomColor != null && !onlineConfig.TableBackgroupCardCustomColor.IsUseDefaultWallpaper
                  && !onlineConfig.TableBackgroupCardCustomColor.Wallpaper.IsNullOrWhiteSpace())
            {
                bgImageBase64 = await ImageUtil.GetLocalImgForBase64AndAutoDown(onlineConfig.TableBackgroupCardCustomColor.Wallpaper);
            }

            // Hiding wins over the show mode; mode 0 means detail, any other value means preview.
            showTablePageDetailStatus = localConfig.HideTablePageDetailStatus ? TablePageDetailStatus.Hidden
                : (localConfig.TablePageDetailShowMode == 0 ? TablePageDetailStatus.DetailMode : TablePageDetailStatus.PreviewMode);

            // Table ordering must be enabled either alone or together with the other home mode;
            // otherwise the page sends the user back to the navigation menu.
            if (onlineConfig.OrderingMode != PosHomeType.RestaurantTable && onlineConfig.OrderingMode != PosHomeType.Both)
            {
                await AlertDialog.ShowErrorMessage("没有开启正餐点餐");
                NavigateToPage("navigation-menu");
                return;
            }
            // The table page always runs in mode 1; the save is not awaited so opening the page is
            // not held up by persisting the setting.
            if (localConfig.RunMode != 1)
            {
                localConfig.RunMode = 1;
                _ = new PosConfigService().SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, nameof(localConfig.RunMode));
            }
            tableCardInfo = LocalData.StandardTableCardInfo;
            await SetQuicklyFuncItem();
            // A deep copy, so hiding floors below leaves the shared cache untouched.
            allAreas = DataCache.Instance.Floors.DeepCloneByEmit();
            // Floors are hidden only when the option is on and at least one id is listed.
            if (localConfig.IsHidePartFloor && !localConfig.HideFloorIds.IsNullOrEmpty())
            {
                allAreas = allAreas.Where(x => !localConfig.HideFloorIds.Contains(x.Id)).ToList();
            }

            tableStatusCountMaps = Enum.GetValues<DiningTableStatusType>()
                                        .ToDictionary(k => k, v => 0);

            //获取桌码配置的
            Dictionary<DiningTableStatusType, int> validTypes = localConfig.TableFilterCustomizeRow!.DragDropItems
                                                        .Where(x => x.IsShow)
                                                        .OrderBy(x => x.SortIndex)
                                                        .ToDictionary(k => (DiningTableStatusType)k.Id,
                                   v => 0);
            // Keeps only statuses that the customized filter row marks as shown and that exist in
            // the enum, in SortIndex order; every counter starts at zero and is filled when table
            // data arrives.
            tableStatusCountMaps = validTypes.Keys.Where(x => tableStatusCountMaps.ContainsKey(x))
                                         .ToDictionary(
                                             key => key,
                                             key => tableStatusCountMaps[key]
                                         );

            // Subscribes before the manual refresh and query so the change they raise reaches
            // GetTableData.
            TableOrderDataManager.DataChanged += TableOrderDataManager_DataChanged;
            TableOrderDataManager.OnManualDataChanged();
            await TableOrderDataManager.ManaulQuery();
            await PopupOrderSheetRemind();
            // When a shift still needs opening, the open-shift dialog is shown automatically.
            bool isNeedOpenHandover = await HandoverService.IsNeedOpenHandoverAsync();
            if (isNeedOpenHandover)//自动弹窗开班
            {
                var dialogOption = new DialogCompOption
                {
                    Title = "开班",
                    IsKeyboard = false,
                    Size = Size.Medium,
                    ComponentParamters = new Dictionary<string, object>()
                    {
                    }
                };

                await AlertDialog.ShowDialog<OpenHandoverDialog, DialogResult>(dialogOption);
            }
        }
        catch (Exception ex)
        {
            LogUtil.Error("加载桌台界面异常！", ex);
        }
    }
    /// <summary>
    /// Event handler for table data changes, so it is async void and must catch everything itself;
    /// an escaped exception would not reach any caller.
    /// </summary>
    private async void GetTableData()
    {
        try
        {
            allTables = TableOrderDataManager.AllTables;
            // Totals are rebuilt from zero on every change; only occupied tables count toward
            // orders, people and amount.
            totalOrderCount = 0;
            totalPeopleNum = 0;
            totalAmount = 0;
            foreach (var table in allTables)
            {
                if (!table.IsEmpty)
                {
                    totalOrderCount++;
                    totalPeopleNum += table.CurrentOrder.PeopleNum;
                    totalAmount += table.CurrentOrder.TotalActualAmount;
                }
            }

            await DoSearchTable();
            // Marshals the re-render onto the component's dispatcher, since data changes can
            // arrive from other threads.
            await InvokeAsync(StateHasChanged);
        }
        catch (Exception ex)
        {
            LogUtil.Error("获取桌台数据错误！", ex);
        }
    }
    private async Task DragHandleQrScannerEvent(bool isFromRegisterDevice, string scanValue)
    {
        // Only scans from the registered device are handled, and of those only deposit barcodes in
        // the app's own format.
        if (isFromRegisterDevice)
        {
            //闪卡充值，直接进入查询
            var dallalinBarcode = new DecodeBarcodeRule(scanValue);
            if (dallalinBarcode.IsDallalinBarcode && dallalinBarcode.IsDespositBarcode)
            {
                await InvokeAsync(async () =>
                {
                });
            }
        }
    }
    private LongPressTableEvent leftMenuTable;
    private async Task TableMenuForLongPress(Point point, TableOrderVModel table)
    {
        leftMenuTable = new LongPressTableEvent
        {
            Left = point.X,
            Top = point.Y,
            Table = table
        };
        await InvokeAsync(StateHasChanged);
        int times = 0;
        // Polls every 10 ms until the long-press menu component exists and has rendered, giving up
        // after 200 tries (about 2 seconds) so a menu that never renders cannot hang this handler.
        while (tableLongPressMenuComp == null || !tableLongPressMenuComp.IsRender) //等待组件创建并加载
        {
            times++;
            if (times > 200)
            {
                break;
            }
            await Task.Delay(10).ConfigureAwait(false);
        }
        // Runs on the renderer's context because the loop above resumes off it after
        // ConfigureAwait(false).
        await InvokeAsync(async () => await tableLongPressMenuComp.OnClickEvent());
    }
}

/// <summary>
/// Position and table of a long-pressed card, used to place the long-press menu.
/// </summary>
internal class LongPressTableEvent
{
    public TableOrderVModel Table { get; set; }

    public int Left { get; set; }

    public int Top { get; set; }
}

public class ExecuteTablePageOrderFuncParam
{
    /// <summary>
    /// 功能类型
    /// </summary>
    public TableOrderDetailFuncType FuncType { get; set; }
    /// <summary>
    /// 当前桌台标识
    /// </summary>
    public string TableFlag { get; set; }

    /// <summary>
    /// 是否为开台后，直接打开操作，处理提示创建好订单后无法结算的问题 
    /// </summary>
    public bool IsFromOpenTable { get; set; } = false;

    public object Tag { get; set; }
}
