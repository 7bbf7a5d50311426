/*
 * Runs the restaurant dining-table screen: it loads the online and per-device settings, builds the
 * floor list, the ordered status filters and the quick-function menus, then subscribes to
 * TableOrderDataManager and waits for its data. Each DataChanged event copies the shared table
 * list, recomputes the order, people and amount totals, and re-runs DoSearchTable. DoSearchTable
 * filters the tables by floor, keyword, status and search type, refreshes the status counts and
 * re-initialises the pager after the next render. A timer keeps the search box focused while no
 * dialog is open. Table actions open dialogs and hand newly opened tables to
 * AfterOpenTableToOrderDish, and DisposeAsync stops the timer and unsubscribes.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Image;
using static DALLALIN.RMS.Common.KeyboardHelper;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.AutoPager;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Components.DallalinPopover;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.PreOrderMenu;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using BootstrapBlazor.Components;
using Flurl.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using Microsoft.VisualBasic;
using Timer = System.Threading.Timer;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;

namespace DALLALIN.RMS.POS.Pages.Restaurant
{

    [Route("/table-index")]
    public partial class DiningTablePage : BasePage, IOrderDishInteractive
    {
        /// <summary>
        /// Running totals rebuilt from zero on every DataChanged event, counting only tables that
        /// are not empty.
        /// </summary>
        private int totalOrderCount;
        private int totalPeopleNum;
        private decimal totalAmount;

        /// <summary>
        /// Static, so one value is shared by every instance of this page.
        /// </summary>
        private static bool hideConsumptionInfo;
        private TableOrderDetailComp detailComp;
        /// <summary>
        /// Cleared just before a newly opened table is passed to AfterOpenTableToOrderDish.
        /// </summary>
        private bool isBusinessing;

        [Parameter]
        public string? Action { get; set; }

        protected override bool HandleScanReceive => true;




        /// <summary>
        /// Floor filter passed to FilterTables; starts at 0 and is compared in SelectArea to skip
        /// re-filtering the same floor.
        /// </summary>
        long selectedAreaId;

        /// <summary>
        /// The base is disposed first, then the timer is stopped and released. The field is set to
        /// null so a callback still in flight returns at its null check and does not restart the
        /// timer. The page then unsubscribes so the manager stops calling into a disposed page.
        /// </summary>
        public async override ValueTask DisposeAsync()
        {
            await base.DisposeAsync();
            // Stopping the timer before Dispose keeps a new tick from starting between the two
            // calls.
            this.checkSearchTimer?.Change(Timeout.Infinite, Timeout.Infinite);
            checkSearchTimer?.Dispose();
            checkSearchTimer = null;
            // Removing a handler that was never added does nothing, so this is harmless when
            // initialisation returned early.
            TableOrderDataManager.DataChanged -= TableOrderDataManager_DataChanged;
        }

        protected override bool EnabledShortcutKey => true;




        protected override async Task OnInitializedAsync()
        {
            try
            {
                #region 快捷键
                // Escape only acts while a table's detail panel is open; otherwise the key is
                // ignored.
                AddShortcutKey(VirtualKeyCode.Escape, async () =>
                {
                    if (showOrderDetail == true)
                    {

                        // Closing and re-rendering run through InvokeAsync so both happen on the
                        // component's dispatcher.
                        await InvokeAsync(async () => { await CloseTableDetail(); StateHasChanged(); });
                    }
                });
                #endregion

                onlineConfig = DataCache.Instance.OnlineConfig;
                // The local settings are looked up by this device's serial, so each terminal keeps
                // its own layout options.
                localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());

                //背景图片
                if (onlineConfig.TableBackgroupCardCustomColor != null && onlineConfig.TableBackgroupCardCustomColor.IsUseDefaultWallpaper == false && !onlineConfig.TableBackgroupCardCustomColor.Wallpaper.IsNullOrWhiteSpace())
                {
                    // A custom wallpaper is fetched only when custom card colours exist, the
                    // default wallpaper is switched off and a path is set; the image is kept as
                    // base64 for the background.
                    bgImageBase64 = await ImageUtil.GetLocalImgForBase64AndAutoDown(onlineConfig.TableBackgroupCardCustomColor.Wallpaper);
                }

                // Maps the two local settings to a three-way mode: hidden gives 0, shown with mode
                // 0 gives 1, and shown with any other mode, e.g. 2, gives 2.
                showTablePageDetailStatus = localConfig.HideTablePageDetailStatus ? 0 : // 不显示详细状态
                    localConfig.TablePageDetailShowMode == 0 ? 1 : // 已开台显示详细状态
                    2; // 全部显示详细状态

                // Only ordering modes 1 and 3 allow table service. Any other mode shows an error
                // and leaves the page before the data subscription is made.
                if (onlineConfig.OrderingMode != 1 && onlineConfig.OrderingMode != 3)
                {
                    await AlertDialog.ShowErrorMessage("没有开启正餐点餐");
                    base.NavigateToPage("navigation-menu");
                    return;
                }

                // Opening this page switches the terminal to restaurant mode; only the RunMode
                // field is named for the save.
                if (localConfig.RunMode != (int)RunModeType.Restaurant) //P3202102051519 POS第一次启动 默认为正餐模式
                {
                    localConfig.RunMode = (int)RunModeType.Restaurant;
                    new PosConfigService().SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, nameof(localConfig.RunMode));
                }

                tableCardInfo = LocalData.GetTableCardInformationFuncGetIsShow(); //初始化 餐台卡片展示信息
                await SetQuicklyFuncItem();
                // Floors come from the shared cache, then may be narrowed by the hidden-floor list
                // below.
                allAreas = DataCache.Instance.Floors.DeepCloneByEmit();

                // 隐藏某楼层
                if (localConfig.IsHidePartFloor && !localConfig.HideFloorIds.IsNullOrEmpty())
                {
                    // Floors are hidden only when the option is on and the id list has entries; a
                    // floor stays if its FloorId is not listed.
                    allAreas = allAreas.Where(t => !localConfig.HideFloorIds.Contains(t.FloorId)).ToList();
                }

                // 初始化状态数量字典
                tableStatusCountMaps = System.Enum.GetValues(typeof(DiningTableStatusType))
                    .Cast<DiningTableStatusType>()
                    .ToDictionary(k => k, v => 0);

                // 根据配置顺序重新排序字典
                {
                    // Builds the status keys from the visible configured items in SortIndex order.
                    // For example, items with ids 2 (sort 1), 0 (sort 0) and a hidden 5 give keys
                    // 0 then 2. ToDictionary throws on a repeated id, and the outer catch then
                    // logs and ends initialisation.
                    var orderedKeys = localConfig.TableFilterCustomizeRow.DragDropItems //已排序
                        .Where(x => x.IsShow)
                        .OrderBy(x => x.SortIndex)
                        .Select(k => ((DiningTableStatusType)k.Id)).ToDictionary(k => k, v => 0).Keys.ToList();

                    // Only ids that are real DiningTableStatusType values survive, each starting
                    // at zero; DoSearchTable later fills in their counts.
                    tableStatusCountMaps = orderedKeys
                        .Where(key => tableStatusCountMaps.ContainsKey(key))
                        .ToDictionary(key => key, key => tableStatusCountMaps[key]);
                }

                // The handler is attached before the refresh is triggered, so the resulting change
                // event reaches this page and fills allTables.
                TableOrderDataManager.DataChanged += TableOrderDataManager_DataChanged;
                TableOrderDataManager.OnManualDataChanged();
                await TableOrderDataManager.ManaulQuery();

                await base.OnInitializedAsync();
                #region 判断班次是否的打开 打开开班窗口
                // The shift-opening dialog is shown only after the table data and base
                // initialisation have run, and only when the handover service reports that a shift
                // must be opened.
                if (await HandoverService.IsNeedOpenHandoverAsync())
                {
                    var param = new DialogCompOption()
                    {
                        Title = "开班",
                        IsKeyboard = false,
                        Size = Size.Medium,
                        ComponentParamters = new()
                    };

                    await AlertDialog.ShowDialog<DALLALIN.RMS.POS.Pages.Handover.OpenHandoverDialog, DialogResult>(param);


                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any failure above is logged and the page keeps whatever state was already set.
                LogUtil.Error("加载桌台界面异常！", ex);
            }
        }




        #region 快捷按钮

        /// <summary>
        /// Only scans from the register's own device are decoded, and of those only deposit
        /// barcodes do anything: they start a deposit refund, and any exception is shown to the
        /// user as a message.
        /// </summary>
        protected async override Task OnScanReceive(string scanValue, bool isFromRegisterDevice)
        {
            if (isFromRegisterDevice)
            {
                var dallalinBarcode = new DecodeBarcodeRule(scanValue);
                if (dallalinBarcode.IsDallalinBarcode)
                {
                    //存押金条码
                    if (dallalinBarcode.IsDespositBarcode)
                    {
                        await InvokeAsync(async () =>
                        {
                            try
                            {
                                await UIHelper.SnackRefundDeposit(AlertDialog, dallalinBarcode.Barcode);
                            }
                            catch (Exception ex)
                            {

                                await AlertDialog.ShowErrorMessage(ex.Message);
                            }


                        });
                    }
                }
            }
        }

        #endregion


        // 给快捷下拉框生成一次数据，避免绑定自带随机数的数据，影响界面渲染
        private async Task SetQuicklyFuncItem()
        {
            // 确保列表不为空
            var navigationBarTable_AllFuncs = localConfig.NavigationBarTableOrder.DragDropItems ?? new List<DragDropItemVModel>();

            // With no saved layout, the defaults come from the enum. Two blank items are appended
            // and the first two are removed, e.g. [A,B,C,D] becomes [A,B,C,D,_,_] and then
            // [C,D,_,_], so the count stays the same.
            if (navigationBarTable_AllFuncs.IsNullOrEmpty())
            {
                navigationBarTable_AllFuncs = Enum.GetValues<NavigationBarTableOrderType>().Select(e => e.GetNavigationBarTableOrderTypeToDragDropItemVModel()).ToList(); // 默认菜单功能

                navigationBarTable_AllFuncs.AddRange(
                    navigationBarTable_AllFuncs.Take(2).Select(e => new DragDropItemVModel()) // 赠送临时的 2 个 空 功能列表, 配合下面操作
                ); // 填充临时的数据

                navigationBarTable_AllFuncs.RemoveAt(0);
                navigationBarTable_AllFuncs.RemoveAt(0); //移除前两个
            }

            // The flat buttons are the first two visible items by SortIndex, and the dropdown
            // holds all visible items in the same order.
            flattenFuncItems = navigationBarTable_AllFuncs
                                    .Where(v => v.IsShow)
                                    .OrderBy(t => t.SortIndex).Take(2).Select(t => new SelectedItem(t.Id.ToString(), t.Text)).ToList();

            quicklyFuncItems = navigationBarTable_AllFuncs
                .Where(v => v.IsShow)
                .OrderBy(t => t.SortIndex)
                .Select(t => new SelectedItem(t.Id.ToString(), t.Text)).ToList();// 下面的下拉选择

            //更名为“快捷”更名为“快餐”
            foreach (var item in flattenFuncItems)
            {
                // Each list holds its own SelectedItem objects, so the restaurant-page entry is
                // renamed in both; only the first match in each is changed.
                if (item.Value.Equals(((int)NavigationBarTableOrderType.RestaurantPage).ToString()))
                {
                    item.Text = "快餐";
                    break;
                }
            }
            foreach (var item in quicklyFuncItems)
            {
                if (item.Value.Equals(((int)NavigationBarTableOrderType.RestaurantPage).ToString()))
                {
                    item.Text = "快餐";
                    break;
                }
            }

            // There is no real await, so the completed task keeps the async signature.
            await Task.CompletedTask;
        }

        // 计时器保持搜索框有焦点
        private async Task CheckSearchFocus()
        {
            // The timer fires at once and then every checkSearchInterval; any earlier timer is
            // disposed so only one runs.
            checkSearchTimer?.Dispose(); // 释放计时器
            checkSearchTimer = new Timer(
               async (stateInfo) =>
               {
                   try
                   {
                       // DisposeAsync sets the field to null, which ends the tick here; the
                       // finally block checks for null again before restarting.
                       if (checkSearchTimer == null) return;

                       // The timer is paused during the tick because the work below awaits, and a
                       // new tick would otherwise overlap it.
                       checkSearchTimer.Change(Timeout.Infinite, Timeout.Infinite); //取消计时器
                       // While any dialog is open, focus is left alone so dialog inputs keep it.
                       if (AlertDialog.DisplayDialogCount > 0)
                       {
                           return;
                       }

                       await Task.Delay(1);

                       // The search box is focused only when the browser reports that no text
                       // field currently has focus, so typing elsewhere is not interrupted.
                       if (!await JSRuntime.InvokeAsync<bool>("isTextFoucs"))
                       {
                           await searchInput.FocusAsync(); // 获取焦点
                       }

                   }
                   catch
                   {
                   }
                   finally
                   {

                       if (checkSearchTimer != null)
                       {
                           try
                           {
                               // Change can fail if the timer was disposed after the null check,
                               // so the error is swallowed.
                               checkSearchTimer.Change(checkSearchInterval, checkSearchInterval);//恢复计时器
                           }
                           catch
                           {

                           }
                       }
                   }


               },
               new AutoResetEvent(false),
               0,
               checkSearchInterval
           );

            await Task.CompletedTask;
        }





        /// <summary>
        /// Null before the first render and after disposal; the focus callback tests for that.
        /// </summary>
        private Timer? checkSearchTimer;


        /// <summary>
        /// Starts on All, so every status is shown until the user picks one.
        /// </summary>
        private DiningTableStatusType currentSelectedStatus = DiningTableStatusType.All;
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // The focus timer starts only after the first render, when the searchInput
                // reference exists.
                await CheckSearchFocus();
            }

            // Set after every render; DoSearchTable clears it and waits for it to come back before
            // touching the pager.
            isRender = true;
        }

        DallalinInput searchInput;

        #region 菜单管理

        /// <summary>
        /// Set by the popover once rendered; OnLongPressTable polls it before opening the menu.
        /// </summary>
        DallalinPopover tableLongPressMenuComp;


        bool showOrderDetail = false;

        string bgImageBase64;
        bool isRender;


        private async Task OnMergeOrder(TableOrderVModel table)
        {
            await MergeOrder(table);
        }

        private async Task OnOpenTable(TableOrderVModel table)
        {
            await BeginOpenTable(table);
        }

        private async Task OnSwitchTable(TableOrderVModel table)
        {
            await ChangeOrderTable(table);
        }

        /// <summary>
        /// Table sharing needs the shared-session permission and opens the table with TableShare
        /// set. Only the three to-order outcomes continue, and the new card is looked up in the
        /// last table list received.
        /// </summary>
        private async Task OnTableShare(TableOrderVModel table)
        {
            var verifyPowerResult = await RightVerifyPower(Role.PosOperateType.FleaMarketSessions);
            if (verifyPowerResult == false) return;
            var openTableResult = await UIHelper.InternalBeginOpenTable(AlertDialog, table, new InternalBeginOpenTableParam() { TableShare = true });

            if (openTableResult != null)
            {
                if (openTableResult.AfterAction == OpenTableAfterAction.ToOrderItem
                    || openTableResult.AfterAction == OpenTableAfterAction.ToOrderItemAndDeposit
                    || openTableResult.AfterAction == OpenTableAfterAction.ToOrderItemAndCheckGroupCoupon)
                {
                    isBusinessing = false;

                    var targetCard = allTables.FirstOrDefault(t => t.OrderId == openTableResult.OrderId);

                    // If the new order is not yet in allTables, nothing further happens.
                    if (targetCard != null)
                    {
                        // The two flags tell the ordering step whether to also take a deposit or
                        // check a group coupon.
                        await AfterOpenTableToOrderDish(targetCard, openTableResult.AfterAction == OpenTableAfterAction.ToOrderItemAndDeposit, openTableResult.AfterAction == OpenTableAfterAction.ToOrderItemAndCheckGroupCoupon);
                    }
                }
            }

        }

        private async Task OnPrintTableBill(TableOrderVModel table)
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // The service is rebuilt from the table's current consumption id, and the bill is
                // reprinted under the loading indicator; the success message follows the reprint.
                var consumeService = await ConsumptionService.CreateConsumptionServiceFromShopCart(table.CurrentOrder.ConsumptionId);
                await consumeService.RepairPrintTableBill();

                await AlertDialog.ShowInfoMessage("补打成功");
            }, loadingMsg: "加载中，请稍候...");

        }

        private async Task OnPrintPreSettleBill(TableOrderVModel table)
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // Same flow as the table bill, but prints the pre-settlement bill.
                var consumeService = await ConsumptionService.CreateConsumptionServiceFromShopCart(table.CurrentOrder.ConsumptionId);
                await consumeService.PrintPreSettleBill();

                await AlertDialog.ShowInfoMessage("补打成功");
            }, loadingMsg: "加载中，请稍候...");

        }

        /// <summary>
        /// 长按桌位
        /// </summary>
        /// <param name="point"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        private async Task OnLongPressTable(System.Drawing.Point point, TableOrderVModel table)
        {

            // Stores the press position and table, then renders so the popover markup exists.
            leftMenuTable = new LongPressTableEvent() { Left = point.X, Top = point.Y, Table = table };

            await InvokeAsync(StateHasChanged);

            int count = 0;
            // Polls every 10 ms, up to 200 times (about two seconds), for the popover to exist and
            // report that it has rendered.
            while (tableLongPressMenuComp == null || tableLongPressMenuComp.IsRender == false)
            {
                count++;
                if (count > 200)
                {
                    break;
                }

                // ConfigureAwait(false) can resume off the dispatcher, which is why the click
                // below goes through InvokeAsync.
                await Task.Delay(10).ConfigureAwait(false);
            }

            await InvokeAsync(async () => { await tableLongPressMenuComp.OnClickEvent(); }); //覆盖其位置使其可见
        }

        private LongPressTableEvent leftMenuTable;

        private Task ClearLongPressTable()
        {
            // A null value removes the long-press menu's target table.
            leftMenuTable = null;
            return Task.CompletedTask;
        }


        private async Task ChangeGroupOrderManagerMode()
        {
            var param = new DialogCompOption()
            {
                Title = "联台管理",
                FullScreen = true,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new()
            };
            await AlertDialog.ShowDialog<GroupOrderManagerDialog, DialogResult>(param);
            // Group changes made in the dialog are picked up by asking the manager to raise
            // DataChanged again.
            TableOrderDataManager.OnManualDataChanged();
        }


        private async Task PreOrderMenu()
        {
            var param = new DialogCompOption()
            {
                Title = "",
                FullScreen = true,
                Size = Size.ExtraExtraLarge,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new()
            };
            var dialogResult = await AlertDialog.ShowDialog<PreOrderMenuManagerDialog, PreOrderMenuManagerDialogResult>(param);

            //预点菜单如果结账了 并且 确认开台 跳转去点餐页面
            if (dialogResult != null && dialogResult.ResultType == 2)
            {
                // Same continuation as table sharing: only the to-order outcomes move on to
                // ordering, with the deposit and coupon flags taken from the outcome.
                if (dialogResult.OpenTableResult.AfterAction == OpenTableAfterAction.ToOrderItem
                    || dialogResult.OpenTableResult.AfterAction == OpenTableAfterAction.ToOrderItemAndDeposit
                    || dialogResult.OpenTableResult.AfterAction == OpenTableAfterAction.ToOrderItemAndCheckGroupCoupon)
                {
                    isBusinessing = false;
                    var targetCard = allTables.FirstOrDefault(t => t.OrderId == dialogResult.OpenTableResult.OrderId);

                    if (targetCard != null)
                    {
                        await AfterOpenTableToOrderDish(targetCard, dialogResult.OpenTableResult.AfterAction == OpenTableAfterAction.ToOrderItemAndDeposit, dialogResult.OpenTableResult.AfterAction == OpenTableAfterAction.ToOrderItemAndCheckGroupCoupon);
                    }
                }
            }

        }


        /// <summary>
        /// async void is needed for an event handler, so all errors are caught here, because
        /// nothing can observe them from the caller. Example: three cards, two occupied with 4 and
        /// 2 people and amounts 100 and 50, give 2 orders, 6 people and 150.
        /// </summary>
        async void TableOrderDataManager_DataChanged(object? sender, EventArgs e)
        {
            try
            {
                allTables = TableOrderDataManager.AllTables;
                totalOrderCount = 0;
                totalPeopleNum = 0;
                totalAmount = 0;

                foreach (var card in this.allTables)
                {
                    if (!card.IsEmpty)
                    {
                        totalOrderCount++;
                        totalPeopleNum += card.CurrentOrder.PeopleNum;

                        totalAmount += card.CurrentOrder.TotalActualAmount;
                    }
                }

                // The filter is re-run after the totals, so the displayed list and the status
                // counts follow the new data, on the page's dispatcher (the event comes off it).
                await InvokeAsync(DoSearchTable);

                // A final render after filtering shows the new totals even when the pager is not
                // yet created.
                await InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                LogUtil.Error("获取桌台数据错误！", ex);
            }
        }

        private async Task DoChangeSelectTableSearchType()
        {
            // The keyword is cleared first so a term typed for the old search type is not applied
            // to the new one.
            this.searchKeyword = string.Empty;

            await DoSearchTable();
        }


        private async Task SearchKeywordChanged()
        {
            await DoSearchTable();
        }

        AutoPagerComp tablePagerComp;

        bool isDbClick;
        /// <summary>
        /// 点击功能项
        /// </summary>
        private async Task OnFuncItemSelected(SelectedItem func)
        {

            // The selected item's value is the function id as a string, built in
            // SetQuicklyFuncItem.
            await GoNavigateIndex(func.Value, this);
        }

        TableOrderVModel clickTable;



        /// <summary>
        /// 选择区域
        /// </summary>
        private async Task SelectArea(BiFloorInfo area)
        {
            // Picking the floor already selected does nothing, so the open detail panel is not
            // closed.
            if (area?.FloorId == selectedAreaId)
            {
                return;
            }

            this.selectedAreaId = area.FloorId;
            await DoSearchTable();
        }


        /// <summary>
        /// 选择状态
        /// </summary>
        private async Task SelectTableStatus(DiningTableStatusType status)
        {
            // Re-selecting the current status does nothing, so the list is not filtered again.
            if (status == currentSelectedStatus)
            {
                return;
            }

            this.currentSelectedStatus = status;
            await DoSearchTable();
        }

        /// <summary>
        /// 执行搜索
        /// </summary>
        private async Task DoSearchTable()
        {
            // Every filter change closes an open table detail first, since its table may no longer
            // be listed.
            await CloseTableDetail();

            // FilterTables fills this fresh map with counts. Only statuses kept in
            // tableStatusCountMaps during initialisation are copied over, so hidden statuses keep
            // no count.
            Dictionary<DiningTableStatusType, int> localTableStatusCountMaps = new Dictionary<DiningTableStatusType, int>();
            var displayTables = LocalBusiness.FilterTables(allTables,
                selectedAreaId,
                searchKeyword,
                localTableStatusCountMaps,
                currentSelectedStatus,
                onlineConfig,
                selectedTableSearchType);
            foreach (var key in tableStatusCountMaps.Keys)
            {
                tableStatusCountMaps[key] = localTableStatusCountMaps[key];
            }

            this.displayTables = displayTables.ToList();
            if (tablePagerComp != null)
            {
                // isRender is cleared and a render is requested, then the code waits until
                // OnAfterRenderAsync sets it again. The pager's script re-initialises only after
                // the new table list is in the page, and only once the pager itself exists.
                isRender = false;
                await InvokeAsync(async () =>
                {
                    StateHasChanged();
                    await WaitIf(() => isRender, 3); //等待界面渲染完毕
                    await tablePagerComp.JsInitAsync();
                });
            }
        }

        #endregion
    }
}
