/*
 * Lets the user pick several dining tables to join into one group, then closes the dialog with the
 * newly picked ones. On initialization it loads the tables, either from the AllTables parameter or
 * from OrderBusiness. It then blocks occupied entries that are already grouped or that share a
 * TableId with a virtual-serial order, and seeds the selection with the pre-selected
 * SelectedItems. Every area, status and keyword change goes through DoSearchTable, which refilters
 * allTables into displayTables and re-initializes the table pager after the next render. Card
 * clicks toggle entries in selectedTables, and Submit checks the new picks before closing.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Image;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.AutoPager;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;

using System.Diagnostics.CodeAnalysis;

namespace DALLALIN.RMS.POS.Pages.Restaurant;

public class SelectGroupOrderTableDialog : BaseDialog<List<TableOrderVModel>>
{
    /// <summary>
    /// 样式隔离标识
    /// </summary>
    private const string CssScope = "b-uoj031h534";

    /// <summary>
    /// 每行可选的桌台数
    /// </summary>
    private static readonly int[] TableColumnOptions = [5, 6, 7, 8, 10, 12];

    /// <summary>
    /// Floor filter passed to FilterTables. 0 means all areas, which also highlights the 全部 item
    /// and lets BuildTableRows group by floor.
    /// </summary>
    private long selectedAreaId = 0;
    /// <summary>
    /// Status filter passed to FilterTables. It is set from TableStatusFilterComp through
    /// SelectTableStatus.
    /// </summary>
    private DiningTableStatusType currentSelectedStatus = DiningTableStatusType.None;

    /// <summary>
    /// Result of the last DoSearchTable run. It is what the table pager renders.
    /// </summary>
    private List<TableOrderVModel> displayTables = [];
    private List<BiFloorInfo> allAreas = [];
    private List<TableOrderVModel> allTables = [];
    private ShopSystemConfigVModel onlineConfig = null!;
    /// <summary>
    /// Per-status counts shown by TableStatusFilterComp. DoSearchTable updates this instance in
    /// place rather than replacing it.
    /// </summary>
    private Dictionary<DiningTableStatusType, int> tableStatusCountMaps = [];
    /// <summary>
    /// True only when LoadTables fetched the tables itself. The "no tables" messages in BuildBody
    /// are shown only in that case.
    /// </summary>
    private bool hasInitTable = false;
    /// <summary>
    /// Captured from the table AutoPagerComp, so it stays null until displayTables has been
    /// non-empty at render time.
    /// </summary>
    private AutoPagerComp? tablePagerComp = null;
    /// <summary>
    /// Set by OnAfterRenderAsync and cleared by DoSearchTable, so DoSearchTable can wait for the
    /// render that shows the new rows.
    /// </summary>
    private bool isRender = false;
    /// <summary>
    /// 1 shows the table placeholder in the search box and any other value shows the dish-name one.
    /// The value is also handed to FilterTables.
    /// </summary>
    private int selectedTableSearchType = 1;
    private string searchKeyword = string.Empty;

    /// <summary>
    /// 已选择桌台(主台在首位)
    /// </summary>
    private List<TableOrderVModel> selectedTables = [];

    /// <summary>
    /// 不可用桌台
    /// </summary>
    private List<string> disableTables = [];

    /// <summary>
    /// 桌卡设置
    /// </summary>
    private Dictionary<OrderTableCardInformationFuncType, bool> tableCardInfo = [];
    /// <summary>
    /// Per-device settings, read with the device serial. TableCardSize sets the cards per row and
    /// IsShowTableByFloor sets the floor grouping.
    /// </summary>
    private PosLocalConfigVModel localConfig = new();

    /// <summary>
    /// 候选桌台集合
    /// </summary>
    [Parameter]
    public List<TableOrderVModel>? AllTables { get; set; }

    /// <summary>
    /// 已预选桌台
    /// </summary>
    [Parameter]
    public List<string> SelectedItems { get; set; } = [];

    /// <summary>
    /// 背景图片Base64编码
    /// </summary>
    private string bgImageBase64;
    /// <summary>
    /// 当前选中桌台，不含已预选桌台
    /// </summary>
    private List<TableOrderVModel> currentSelects
    {
        // Builds a new list on each read, keeping the order of selectedTables and dropping any
        // entry whose SignFlag is in SelectedItems. For example, with SelectedItems {A} and
        // selectedTables [A, B, C], it yields [B, C].
        get
        {
            return selectedTables.Where(t => !SelectedItems.Contains(t.SignFlag)).ToList();
        }
    }

    /// <summary>
    /// 初始化方法
    /// </summary>
    /// <returns></returns>
    protected override async Task OnInitializedAsync()
    {
        // The configuration reads come first, so the wallpaper and card size are known before the
        // first table render.
        await base.OnInitializedAsync();
        try
        {
            // Shared cached configuration. Its TableBackgroupCardCustomColor decides the page
            // background.
            this.onlineConfig = DataCache.Instance.OnlineConfig;
            this.localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());

            // The wallpaper is fetched only when a custom color setting exists, the default
            // wallpaper is off and a wallpaper path is set. Otherwise bgImageBase64 stays null and
            // BuildRenderTree writes an empty style.
            if (this.onlineConfig.TableBackgroupCardCustomColor != null &&
                    !this.onlineConfig.TableBackgroupCardCustomColor.IsUseDefaultWallpaper &&
                    !this.onlineConfig.TableBackgroupCardCustomColor.Wallpaper.IsNullOrWhiteSpace())
            {
                bgImageBase64 = await ImageUtil.GetLocalImgForBase64AndAutoDown(onlineConfig.TableBackgroupCardCustomColor.Wallpaper);
            }

            // Must run before the disabled-table rules below, because they read allTables.
            await LoadTables();
            //已经在使用的虚拟台号
            var virtualTableIds = allTables.Where(t => !t.IsEmpty && t.CurrentOrder.VirtualTableSerial > 0).Select(t => t.TableId).Distinct().ToList();
            //禁用桌台
            this.disableTables = allTables.Where(t => !t.IsEmpty && (t.CurrentOrder.GroupSerial > 0 || virtualTableIds.Contains(t.TableId))).Select(t => t.SignFlag).ToList();
            // Pre-selected tables are never disabled, even if they are already grouped. This lets
            // them show as selected rather than blocked.
            this.disableTables.RemoveAll(t => SelectedItems.Contains(t));

            // The pre-selected tables take their order from allTables and sit at the front of
            // selectedTables. Tables clicked later are appended after them, so the first entry
            // shown as 主台 is the first pre-selected table, or the first clicked table when nothing
            // is pre-selected.
            this.selectedTables = allTables.Where(t => SelectedItems.Contains(t.SignFlag)).ToList();
            this.tableCardInfo = LocalData.GetTableCardInformationFuncGetIsShow();
        }
        catch (Exception ex)
        {
            // On failure the error is only logged, and the dialog keeps whatever state was filled
            // before the exception.
            LogUtil.Error($"加载数据数据错误", ex);
        }
    }

    /// <summary>
    /// Runs after every render. Setting the flag releases the wait in DoSearchTable.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        isRender = true;
    }

    /// <summary>
    /// 桌台选中
    /// </summary>
    /// <param name="table"></param>
    /// <returns></returns>
    private async Task OnTableSelected(TableOrderVModel table)
    {
        // Clicks are ignored for tables with a shared order, for disabled tables and for
        // pre-selected ones. Pre-selected tables therefore cannot be removed by clicking.
        if (table.HasShareOrder) return;
        if (disableTables.Contains(table.SignFlag)) return;
        if (SelectedItems.Contains(table.SignFlag)) return;

        // Acts as a toggle keyed by SignFlag. A second click removes the table, and later clicks
        // are appended at the end, so the main table at index 0 only changes through
        // ClearSelected.
        if (!selectedTables.Exists(t => t.SignFlag == table.SignFlag))
            selectedTables.Add(table);
        else
            selectedTables.RemoveAll(t => t.SignFlag == table.SignFlag);

        StateHasChanged();
        await Task.CompletedTask;
    }

    /// <summary>
    /// 加载桌台数据
    /// </summary>
    /// <returns></returns>
    private async Task LoadTables()
    {
        // The load runs inside the base class's loading wrapper, so the filtering is done before
        // the wrapper returns.
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // A null or empty parameter triggers a fetch. A non-empty one is used as the same list
            // instance, with no copy.
            if (AllTables.IsNullOrEmpty())
            {
                this.allTables = await new OrderBusiness().FindTableOrderList(true);
                hasInitTable = true;
            }
            else
            {
                this.allTables = AllTables;
            }

            this.allAreas = ObjectCopyUtil.DeepCloneByEmit(DataCache.Instance.Floors);
            // The first filter runs here, before any render. tablePagerComp is still null, so no
            // pager re-init happens yet.
            await DoSearchTable();
        });
    }

    /// <summary>
    /// 查询关键字变更
    /// </summary>
    /// <returns></returns>
    private async Task SearchKeywordChanged()
    {
        // Called on every keystroke from the search input's oninput binder.
        await DoSearchTable();
    }

    /// <summary>
    /// 清除选择
    /// </summary>
    private void ClearSelected()
    {
        // Keeps the pre-selected tables, so the first entry remains the main table when any were
        // pre-selected.
        selectedTables.RemoveAll(t => !SelectedItems.Contains(t.SignFlag));
    }

    private async Task SelectArea(BiFloorInfo area)
    {
        // Clicking the area that is already selected does nothing.
        if (area?.FloorId == this.selectedAreaId) return;

        this.selectedAreaId = area.FloorId;
        await DoSearchTable();
    }

    private async Task SelectTableStatus(DiningTableStatusType status)
    {
        // Reselecting the current status does nothing.
        if (status == this.currentSelectedStatus)
            return;
        this.currentSelectedStatus = status;
        await DoSearchTable();
    }

    private async Task DoSearchTable()
    {
        // A fresh dictionary collects this run's counts. Its keys are copied into the field so the
        // instance given to TableStatusFilterComp stays the same; a status missing from this run
        // keeps its earlier count.
        var tableStatusCountMaps = new Dictionary<DiningTableStatusType, int>();
        var newDisplayTables = LocalBusiness.FilterTables(this.allTables, this.selectedAreaId, this.searchKeyword, tableStatusCountMaps, this.currentSelectedStatus, onlineConfig, this.selectedTableSearchType);
        foreach (var key in tableStatusCountMaps.Keys)
        {
            this.tableStatusCountMaps[key] = tableStatusCountMaps[key];

        }
        this.displayTables = newDisplayTables.ToList();
        // The pager only exists once it has been rendered with rows. Before that, the normal
        // render after this call shows the new list.
        if (tablePagerComp != null)
        {
            // The flag is cleared before re-rendering. This way the wait resumes only after the
            // render that contains the new rows, and the pager's JavaScript is initialized against
            // them.
            isRender = false;
            await InvokeAsync(async () =>
            {
                StateHasChanged();
                await WaitIf(() => isRender, 3);
                await tablePagerComp!.JsInitAsync();
            });
        }
        await Task.CompletedTask;
    }

    /// <summary>
    /// 提交
    /// </summary>
    /// <returns></returns>
    public override async Task Submit()
    {
        // All checks run inside the base class's Invoke wrapper. Any failed check returns without
        // closing the dialog.
        await Invoke(async () =>
        {
            var selected = this.currentSelects;
            // The user must have added at least one table beyond the pre-selected ones.
            if (IEnumerableExtend.IsNullOrEmpty(selected))
            {
                await AlertDialog.ShowErrorMessage("请选择桌台！");
                return;
            }

            // At least two tables in total, pre-selected included, are needed to form a group.
            // With fewer, it returns silently, matching the disabled state of the 确定 button.
            if (selectedTables.Count < 2) return;

            // Only newly picked tables are checked. Empty tables skip every check, and the first
            // occupied table with a payment, coupon promotion, deposit or banquet type stops the
            // submit with a message.
            foreach (var item in selected)
            {
                if (item.IsEmpty) continue;

                if (item.OrderLogic.ExistsPay)
                {
                    await AlertDialog.ShowErrorMessage("待联台的桌台有支付，请撤销支付再重试");
                    return;
                }

                if (item.OrderLogic.ConsumptionPromos.Any(t => t.CouponId > 0))
                {
                    await AlertDialog.ShowErrorMessage("待联台的桌台有票券优惠，请先撤销再重试");
                    return;
                }

                if (item.OrderLogic.ConsumptionDeposits.Count > 0)
                {
                    await AlertDialog.ShowErrorMessage("待联台的桌台有订金，请先撤销再重试");
                    return;
                }

                if (item.OrderLogic.Consumption.BanquetType > 0)
                {
                    await AlertDialog.ShowErrorMessage($"桌台【{item.OrderLogic.MainOrder.Order.DisplayTableName}】为宴席，不能联台");
                    return;
                }
            }

            // Collects the list items shown in the confirmation. If no occupied pick has
            // promotions or member card info, extInfo stays empty and the dialog closes without
            // asking.
            string extInfo = "";
            if (selected.Any(t => !t.IsEmpty && t.OrderLogic.ConsumptionPromos.Any()))
                extInfo += "<li>已参与的优惠仅保留赠送、单品手动折扣(减免)，其它优惠将移除</li>";
            if (selected.Any(t => !t.IsEmpty && t.OrderLogic.CardInfo != null))
                extInfo += "<li>会员信息将被移除</li>";
            if (!extInfo.IsNullOrWhiteSpace() && await AlertDialog.ShowConfirm($"<div>联台后将发生如下变化，是否继续？</div><div>{extInfo}</div>", "联台提醒", size: Size.Small, confirmText: "继续", cancelText: "取消") != DialogResult.Yes)
                return;

            // Only the newly picked tables are passed to Close, not the pre-selected ones.
            await Close(selected);
        });
    }

    /// <summary>
    /// 页面布局
    /// </summary>
    /// <param name="builder"></param>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals grouped by method (0, 10, 100, 200, 300, 400, 500
        // ranges). They must stay unique and constant per source position for the render diff to
        // work.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "page m-page");
        // Embeds the wallpaper loaded in OnInitializedAsync as a data URI background.
        builder.AddAttribute(2, "style", !bgImageBase64.IsNullOrWhiteSpace() ? $"background-image:url('data:image/jpeg;base64,{bgImageBase64}')" : "");
        builder.AddAttribute(3, "data-flag", "SelectGroupOrderTableDialog");
        // The scope attribute is added to every element, and the literal markup strings repeat the
        // same attribute, so the scoped styles apply to them.
        builder.AddAttribute(4, CssScope);
        BuildHeader(builder);
        BuildBody(builder);
        BuildFooter(builder);
        builder.CloseElement();
    }

    /// <summary>
    /// 顶部导航栏
    /// </summary>
    /// <param name="builder"></param>
    private void BuildHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(10, "header");
        builder.AddAttribute(11, "class", "page__header");
        builder.AddAttribute(12, CssScope);
        builder.OpenElement(13, "nav");
        builder.AddAttribute(14, "class", "m-navbar page-navbar");
        builder.AddAttribute(15, CssScope);
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "m-navbar__left");
        builder.AddAttribute(18, CssScope);

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "m-navbar__menu");
        // 返回 closes the dialog without a result, the same as the footer's 取消.
        builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(22, CssScope);
        builder.AddMarkupContent(23, "<i class=\"iconfont icon-back\" b-uoj031h534></i><span b-uoj031h534>返回</span>");
        builder.CloseElement();

        builder.AddMarkupContent(24, "<div class=\"m-navbar__title\" b-uoj031h534>联台</div>");
        // The selection summary and clear button appear only while something is selected.
        if (!selectedTables.IsNullOrEmpty())
        {
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "m-navbar__dining-table-name");
            builder.AddAttribute(27, CssScope);
            builder.AddMarkupContent(28, "<span b-uoj031h534>已选 </span>");
            builder.OpenElement(29, "span");
            builder.AddAttribute(30, "class", "m-navbar__dining-table-name-color--light");
            builder.AddAttribute(31, CssScope);
            // Lists the selected names separated by 、 and marks the entry equal to the first one
            // as 主台. For example, [A, B] renders "A(主台)、B".
            builder.AddContent(32, string.Join("、", selectedTables.Select(t => t.DisplayTableName + (t.Equals(selectedTables.FirstOrDefault()) ? "(主台)" : ""))));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(33, "button");
            builder.AddAttribute(34, "class", "m-btn m-btn--sm m-btn--primary page-navbar__clear-btn");
            builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearSelected));
            builder.AddAttribute(36, CssScope);
            builder.AddContent(37, "清除选择");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 主体区域：区域、搜索、桌台列表、状态筛选
    /// </summary>
    /// <param name="builder"></param>
    private void BuildBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(100, "main");
        builder.AddAttribute(101, "class", "page__body");
        builder.AddAttribute(102, CssScope);
        builder.OpenElement(103, "section");
        builder.AddAttribute(104, "class", "dining-tables-layout");
        builder.AddAttribute(105, CssScope);

        builder.OpenElement(106, "section");
        builder.AddAttribute(107, "class", "dining-tables-layout__toolbar toolbar");
        builder.AddAttribute(108, CssScope);

        builder.OpenElement(109, "div");
        builder.AddAttribute(110, "class", "toolbar__left");
        builder.AddAttribute(111, CssScope);
        // The area pager appears only when there is more than one area.
        if (!allAreas.IsNullOrEmpty() && allAreas.Count > 1)
        {
            builder.OpenElement(112, "div");
            builder.AddAttribute(113, "class", "areas");
            builder.AddAttribute(114, CssScope);
            builder.OpenComponent<AutoPagerComp>(115);
            builder.AddComponentParameter(116, "ItemClassName", "areas__item");
            builder.AddComponentParameter(117, "Direction", DirectionType.horizontal);
            builder.AddAttribute(118, "ChildContent", (RenderFragment)BuildAreaPager);
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(119, "div");
        builder.AddAttribute(120, "class", "toolbar__right");
        builder.AddAttribute(121, CssScope);
        builder.OpenElement(122, "div");
        builder.AddAttribute(123, "class", "search");
        builder.AddAttribute(124, CssScope);
        builder.OpenElement(125, "div");
        builder.AddAttribute(126, "class", "search__content");
        builder.AddAttribute(127, CssScope);
        builder.OpenElement(128, "input");
        builder.AddAttribute(129, "class", "search__input");
        builder.AddAttribute(130, "placeholder", selectedTableSearchType == 1 ? "请输入桌台" : "请输入菜品名");
        builder.AddAttribute(131, "value", BindConverter.FormatValue(searchKeyword));
        // Each keystroke updates searchKeyword and refilters immediately. SetUpdatesAttributeName
        // keeps the value attribute in step with what the user typed.
        builder.AddAttribute(132, "oninput", EventCallback.Factory.CreateBinder(this, async value =>
        {
            searchKeyword = value;
            await SearchKeywordChanged();
        }, searchKeyword));
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(133, CssScope);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(134, "<div class=\"search__suffix\" b-uoj031h534><i class=\"iconfont icon-search\" b-uoj031h534></i></div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The pager is rendered only when there are rows to page. An empty result instead shows
        // one of two messages, but only when tables were fetched here.
        if (!displayTables.IsNullOrEmpty())
        {
            builder.OpenComponent<AutoPagerComp>(140);
            builder.AddComponentParameter(141, "PageListItemClassName", "dining-table-pagination__page-item");
            builder.AddComponentParameter(142, "PageListItemActiveClassName", "dining-table-pagination__page-item--active");
            builder.AddComponentParameter(143, "ItemClassName", "dining-tables__target-row");
            builder.AddComponentParameter(144, "Direction", DirectionType.vertical);
            builder.AddAttribute(145, "ChildContent", (RenderFragment)BuildTablePager);
            // Captures the pager so DoSearchTable can call JsInitAsync on it after later filters.
            builder.AddComponentReferenceCapture(146, value => tablePagerComp = (AutoPagerComp)value);
            builder.CloseComponent();
        }
        else if (hasInitTable)
        {
            builder.OpenElement(150, "section");
            builder.AddAttribute(151, "class", "dining-tables-layout__main");
            builder.AddAttribute(152, CssScope);
            if (allTables.IsNullOrEmpty())
                builder.AddMarkupContent(153, "<div class=\"m-empty dining-tables-layout__empty\" b-uoj031h534><div class=\"m-empty__text\" b-uoj031h534>没有桌台</div></div>");
            else
                builder.AddMarkupContent(154, "<div class=\"m-empty dining-tables-layout__empty\" b-uoj031h534><div class=\"m-empty__text\" b-uoj031h534>没有满足条件的桌台</div></div>");
            builder.CloseElement();
        }

        builder.OpenElement(160, "section");
        builder.AddAttribute(161, "class", "dining-tables-layout__footer");
        builder.AddAttribute(162, CssScope);
        builder.OpenComponent<TableStatusFilterComp>(163);
        // Passes the same dictionary instance that DoSearchTable updates in place.
        builder.AddComponentParameter(164, "TableStatusMaps", tableStatusCountMaps);
        builder.AddComponentParameter(165, "OnTableStatusChanged", EventCallback.Factory.Create<DiningTableStatusType>(this, SelectTableStatus));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 区域分页内容
    /// </summary>
    /// <param name="builder"></param>
    private void BuildAreaPager(RenderTreeBuilder builder)
    {
        builder.OpenElement(200, "div");
        builder.AddAttribute(201, "class", "areas__content");
        builder.AddAttribute(202, CssScope);

        builder.OpenElement(203, "div");
        // The 全部 item is highlighted while selectedAreaId is 0.
        builder.AddAttribute(204, "class", "areas__item " + (selectedAreaId == 0 ? "selected" : ""));
        builder.AddAttribute(205, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectArea(new BiFloorInfo())));
        builder.AddAttribute(206, CssScope);
        builder.AddContent(207, "全部");
        builder.CloseElement();

        builder.OpenComponent<AutoPagerScrollContainerComp>(208);
        builder.AddComponentParameter(209, "ClassName", "areas__list j-mouse-x-scroll");
        builder.AddAttribute(210, "ChildContent", (RenderFragment)(areaBuilder =>
        {
            foreach (var area in allAreas)
            {
                areaBuilder.OpenElement(211, "div");
                areaBuilder.AddAttribute(212, "class", "areas__item " + (area.FloorId == selectedAreaId ? "selected" : ""));
                // Each item captures its own area, so a click passes that floor to SelectArea.
                areaBuilder.AddAttribute(213, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectArea(area)));
                areaBuilder.AddAttribute(214, CssScope);
                areaBuilder.AddContent(215, area.FloorName);
                areaBuilder.CloseElement();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(216, "div");
        builder.AddAttribute(217, "class", "areas__pagination");
        builder.AddAttribute(218, CssScope);
        builder.OpenComponent<AutoPagerPrevComp>(219);
        builder.AddComponentParameter(220, "ClassName", "areas__pagination-prev");
        builder.AddAttribute(221, "ChildContent", (RenderFragment)(prevBuilder =>
            prevBuilder.AddMarkupContent(222, "<i class=\"iconfont icon-home-pre\" b-uoj031h534></i>")));
        builder.CloseComponent();
        builder.OpenComponent<AutoPagerNextComp>(223);
        builder.AddComponentParameter(224, "ClassName", "areas__pagination-next");
        builder.AddAttribute(225, "ChildContent", (RenderFragment)(nextBuilder =>
            nextBuilder.AddMarkupContent(226, "<i class=\"iconfont icon-home-next\" b-uoj031h534></i>")));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// 桌台分页内容
    /// </summary>
    /// <param name="builder"></param>
    private void BuildTablePager(RenderTreeBuilder builder)
    {
        builder.OpenElement(300, "section");
        builder.AddAttribute(301, "class", "dining-tables-layout__main");
        builder.AddAttribute(302, CssScope);

        builder.OpenComponent<AutoPagerScrollContainerComp>(303);
        builder.AddComponentParameter(304, "ClassName", "dining-tables j-mouse-y-scroll");
        builder.AddAttribute(305, "ChildContent", (RenderFragment)BuildTableRows);
        builder.CloseComponent();

        builder.OpenElement(306, "div");
        builder.AddAttribute(307, "class", "dining-table-pagination");
        builder.AddAttribute(308, CssScope);
        builder.OpenComponent<AutoPagerListNumberComp>(309);
        builder.AddComponentParameter(310, "ClassName", "dining-table-pagination__page-list j-mouse-x-scroll");
        builder.CloseComponent();
        builder.OpenComponent<AutoPagerPrevComp>(311);
        builder.AddComponentParameter(312, "ClassName", "dining-table-pagination__prev");
        builder.AddAttribute(313, "ChildContent", (RenderFragment)(prevBuilder =>
            prevBuilder.AddMarkupContent(314, "<i class=\"iconfont icon-d-arrow-up\" b-uoj031h534></i><span b-uoj031h534>向上滑</span>")));
        builder.CloseComponent();
        builder.OpenComponent<AutoPagerNextComp>(315);
        builder.AddComponentParameter(316, "ClassName", "dining-table-pagination__next");
        builder.AddAttribute(317, "ChildContent", (RenderFragment)(nextBuilder =>
            nextBuilder.AddMarkupContent(318, "<i class=\"iconfont icon-d-arrow-down\" b-uoj031h534></i><span b-uoj031h534>向下滑</span>")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// 桌台行（按楼层分组或整体显示）
    /// </summary>
    /// <param name="builder"></param>
    private void BuildTableRows(RenderTreeBuilder builder)
    {
        // TableCardSize is used only when it is one of TableColumnOptions. Any other value falls
        // back to 6 columns.
        var columnCount = TableColumnOptions.Contains(localConfig.TableCardSize) ? localConfig.TableCardSize : 6;
        // Floor grouping applies only when IsShowTableByFloor is set and no single area is chosen.
        // Each floor gets a name row even if none of its tables pass the filter.
        if (localConfig.IsShowTableByFloor && selectedAreaId == 0)
        {
            foreach (var area in allAreas)
            {
                var floorTables = displayTables.Where(t => t.FloorId == area.FloorId).ToList();
                builder.OpenElement(400, "div");
                // The name row shares the dining-tables__target-row class that the table pager
                // uses as ItemClassName, so it counts as a pageable row.
                builder.AddAttribute(401, "class", "dining-tables__floor-name dining-tables__target-row");
                builder.AddAttribute(402, CssScope);
                builder.AddContent(403, area.FloorName);
                builder.CloseElement();
                BuildTableGrid(builder, floorTables, columnCount);
            }
        }
        else
        {
            BuildTableGrid(builder, displayTables, columnCount);
        }
    }

    /// <summary>
    /// 按列数分行显示桌卡
    /// </summary>
    /// <param name="builder"></param>
    /// <param name="tables"></param>
    /// <param name="columnCount"></param>
    private void BuildTableGrid(RenderTreeBuilder builder, List<TableOrderVModel> tables, int columnCount)
    {
        // Each card is laid out at full size and then scaled to fit its column. With 8 columns the
        // scale is 0.75: the column width is (100% − 7 × gap) / 8, the card width is that divided
        // by 0.75, and after scale(0.75) it fills exactly one column. The row height becomes 11rem
        // × 0.75 = 8.25rem.
        var scale = GetCardScale(columnCount);
        const string gap = "0.3125rem";
        var columnWidth = $"calc((100% - ({gap} * {columnCount - 1})) / {columnCount})";
        var cardWidth = $"calc((100% - ({gap} * {columnCount - 1})) / ({columnCount} * {scale}))";
        const string cardHeight = "11rem";
        var rowHeight = $"calc(11rem * {scale})";

        // Each block from GetBlockList becomes one row div, and columnIndex restarts at 0 for
        // every row.
        foreach (var row in IEnumerableExtend.GetBlockList(tables, columnCount))
        {
            var columnIndex = 0;
            builder.OpenElement(410, "div");
            builder.AddAttribute(411, "class", "dining-tables__row dining-tables__target-row");
            builder.AddAttribute(412, "style", $"height: {rowHeight};");
            builder.AddAttribute(413, CssScope);
            foreach (var table in row)
            {
                // The left offset is columnIndex column widths plus columnIndex gaps. For
                // columnIndex 2 that is 2 × columnWidth + 2 × 0.3125rem.
                var left = $"calc(({columnWidth}) * {columnIndex} + ({gap} * {columnIndex}))";
                builder.OpenElement(414, "div");
                builder.AddAttribute(415, "class", "dining-tables__col");
                builder.AddAttribute(416, "style", $"position: absolute; width: {cardWidth}; height: {cardHeight}; left: {left}; top: 0; transform: scale({scale}); transform-origin: left top;");
                builder.AddAttribute(417, CssScope);
                builder.OpenComponent<SelectTableCardDetailComp>(418);
                // The card receives the shared disableTables and selectedTables lists, and it
                // reports clicks through OnTableSelected.
                builder.AddComponentParameter(419, "DisableTables", disableTables);
                builder.AddComponentParameter(420, "SelectedTables", selectedTables);
                builder.AddComponentParameter(421, "SelectedTitle", "已选");
                builder.AddComponentParameter(422, "Table", table);
                builder.AddComponentParameter(423, "TableCardInfo", tableCardInfo);
                builder.AddComponentParameter(424, "TableSelected", new Func<TableOrderVModel, Task>(OnTableSelected));
                // The key ties each card component to its table across refilters. SignFlag
                // therefore has to be unique among the tables in one render.
                builder.SetKey("table_select_" + table.SignFlag);
                builder.CloseComponent();
                builder.CloseElement();
                columnIndex++;
            }
            builder.CloseElement();
        }
    }

    /// <summary>
    /// 桌卡缩放比例
    /// </summary>
    /// <param name="columnCount"></param>
    /// <returns></returns>
    private static double GetCardScale(int columnCount) => columnCount switch
    {
        5 => 1.25,
        6 => 1d,
        7 => 0.857,
        8 => 0.75,
        9 => 0.667,
        10 => 0.6,
        11 => 0.545,
        12 => 0.5,
        _ => 1d
    };

    /// <summary>
    /// 底部按钮
    /// </summary>
    /// <param name="builder"></param>
    private void BuildFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(500, "footer");
        builder.AddAttribute(501, "class", "page__footer");
        builder.AddAttribute(502, CssScope);

        builder.OpenElement(503, "button");
        builder.AddAttribute(504, "class", "m-btn page__footer-btn");
        builder.AddAttribute(505, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(506, CssScope);
        builder.AddContent(507, "取消");
        builder.CloseElement();

        builder.OpenComponent<Button>(508);
        builder.AddComponentParameter(509, "class", "m-bs-btn m-bs-btn--lg page__footer-bs-btn");
        builder.AddComponentParameter(510, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
        // The button is disabled under the same two conditions that make Submit stop: fewer than
        // two tables in total, or no new picks.
        builder.AddComponentParameter(511, "IsDisabled", selectedTables?.Count < 2 || currentSelects.Count == 0);
        builder.AddAttribute(512, "ChildContent", (RenderFragment)(contentBuilder => contentBuilder.AddContent(513, "确定")));
        builder.CloseComponent();

        builder.CloseElement();
    }
}
