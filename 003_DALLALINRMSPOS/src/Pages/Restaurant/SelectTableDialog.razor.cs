/*
 * Shows a full-screen dialog for picking restaurant tables and hands the chosen TableOrderVModel
 * list either to a BeforeConfirm callback or back as the dialog result. OnInitializedAsync reads
 * the online config and the per-device config, loads tables through LoadTables, folds locked
 * orders into LockSignFlags or disableTables, applies any preselection and then rebuilds the
 * disabled set. Area, status and keyword changes all go through DoSearchTable, which refilters
 * allTables into displayTables and the status counts, then reinitializes the table pager after the
 * next render. Card clicks arrive at OnTableSelected, which handles single, multiple and two-step
 * (first pick, then second pick) selection. For a table with shared orders it opens a sub-dialog
 * that calls back into the same method, and all markup is built by hand in BuildRenderTree and its
 * Render helpers.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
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
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Restaurant
{
    /// <summary>
    /// 选挽桌台Dialog
    /// </summary>
    public class SelectTableDialog : BaseDialog<List<TableOrderVModel>>
    {
        /// <summary>
        /// 样式作用域标记
        /// </summary>
        private const string CssScope = "b-fd7skyvood";

        /// <summary>
        /// 当前展示的列表数据
        /// </summary>
        private List<TableOrderVModel> displayTables = new List<TableOrderVModel>();

        /// <summary>
        /// 区域列表
        /// </summary>
        private List<DALLALIN.RMS.Models.Entitys.BiFloorInfo> allAreas = new List<DALLALIN.RMS.Models.Entitys.BiFloorInfo>();

        /// <summary>
        /// 选定区域Id
        /// </summary>
        private long selectedAreaId;

        /// <summary>
        /// 所有桌台
        /// </summary>
        private List<TableOrderVModel> allTables = new List<TableOrderVModel>();

        /// <summary>
        /// 桌台状态统计数据
        /// </summary>
        private Dictionary<DiningTableStatusType, int> tableStatusCountMaps = new Dictionary<DiningTableStatusType, int>();

        /// <summary>
        /// TableSearchType,1：桌台名，2：关联菜品
        /// </summary>
        private int selectedTableSearchType = 1;

        /// <summary>
        /// 检索关键字
        /// </summary>
        private string searchKeyword = string.Empty;

        /// <summary>
        /// 当前选挽的状态
        /// 
        ///     Empty = 1,//可下单
        ///     Eating = 2,//已下单
        ///     UnPrint = 3,//未打印
        ///     UnPayment = 4,//未结账
        ///     CheckOuted = 5,//待清台
        ///     WaitEatingCheckOut = 6,//待就餐
        /// 
        /// </summary>
        private DiningTableStatusType currentSelectedStatus;

        /// <summary>
        /// 线上配置信息
        /// </summary>
        private ShopSystemConfigVModel onlineConfig;

        /// <summary>
        /// 锁定的标记位
        /// </summary>
        [Parameter]
        public List<string> LockSignFlags { get; set; } = new List<string>();

        /// <summary>
        /// 锁定的OrderIds
        /// </summary>
        [Parameter]
        public List<long> LockOrderIds { get; set; } = new List<long>();

        /// <summary>
        /// 标题
        /// </summary>
        [Parameter]
        public string Title { get; set; }

        /// <summary>
        /// 锁定的标记
        /// </summary>
        [Parameter]
        public bool LockIsDisabled { get; set; } = false;

        /// <summary>
        /// 锁定的标记
        /// </summary>
        [Parameter]
        public string LockOrderTitle { get; set; }

        /// <summary>
        /// 选中
        /// </summary>
        [Parameter]
        public string SelectedTitle { get; set; }

        /// <summary>
        /// 标记多选
        /// </summary>
        [Parameter]
        public List<string> SelectedFlags { get; set; }

        /// <summary>
        /// 是否开启多选
        /// </summary>
        [Parameter]
        public bool Multiple { get; set; } = false;

        /// <summary>
        /// 是否开启两步选择
        /// </summary>
        [Parameter]
        public bool TwoStepMode { get; set; } = false;

        /// <summary>
        /// 两步选择的第一步
        /// </summary>
        [Parameter]
        public List<string> TwoStep1CanSelectSign { get; set; }

        /// <summary>
        /// 两步选择的第二步
        /// </summary>
        [Parameter]
        public List<string> TwoStep2CanSelectSign { get; set; }

        /// <summary>
        /// 两步选择标题1的名称
        /// </summary>
        [Parameter]
        public string TwoStep1TitleName { get; set; }

        /// <summary>
        /// 两步选择标题2的名称
        /// </summary>
        [Parameter]
        public string TwoStep2TitleName { get; set; }

        /// <summary>
        /// 所有桌台
        /// </summary>
        [Parameter]
        public List<TableOrderVModel> AllTables { get; set; }

        /// <summary>
        /// 两步换桌的第一步默认选择
        /// </summary>
        [Parameter]
        public string TwoStep1DefaultSelected { get; set; }

        /// <summary>
        /// Picked tables in click order; in two-step mode index 0 is the first-step pick and index
        /// 1 the second-step pick, and this same list instance is passed as SelectedTables to every
        /// card and to the shared-order sub-dialog.
        /// </summary>
        private List<TableOrderVModel> selectedTables = new List<TableOrderVModel>();

        /// <summary>
        /// Sign flags whose clicks OnTableSelected ignores; LoadTables fills it with group-order
        /// tables outside two-step mode, OnInitializedAsync replaces it with the locked flags when
        /// LockIsDisabled is set, and BuildDisableTables recomputes it in two-step mode.
        /// </summary>
        private List<string> disableTables = new List<string>();

        /// <summary>
        /// 选挽Before事件
        /// 
        ///     默认为空， 不为空，说明自行处理， 为空，就是直接调用Close
        /// 
        /// </summary>
        [Parameter]
        public Func<SelectTableDialog, List<TableOrderVModel>, Task> BeforeConfirm { get; set; }

        /// <summary>
        /// 桌台卡片信息
        /// </summary>
        private Dictionary<OrderTableCardInformationFuncType, bool> tableCardInfo = new Dictionary<OrderTableCardInformationFuncType, bool>();

        /// <summary>
        /// POS本地配置信息
        /// </summary>
        PosLocalConfigVModel localConfig = new PosLocalConfigVModel();

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        protected async override Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Any exception below is logged and swallowed, so the dialog still renders with
            // whatever state was set before the failure.
            try
            {
                //线上数据
                onlineConfig = DataCache.Instance.OnlineConfig;
                //线下数据
                localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
                //加载背景图片
                if (onlineConfig.TableBackgroupCardCustomColor != null
                    && !onlineConfig.TableBackgroupCardCustomColor.IsUseDefaultWallpaper
                    && !onlineConfig.TableBackgroupCardCustomColor.Wallpaper.IsNullOrWhiteSpace())
                {
                    // The wallpaper is fetched as base64 only when a custom background exists, is
                    // not set to the default wallpaper and has a non-blank path; BuildRenderTree
                    // turns it into a data URI background.
                    this.bgImageBase64 = await ImageUtil.GetLocalImgForBase64AndAutoDown(onlineConfig.TableBackgroupCardCustomColor.Wallpaper);
                }

                // Tables must be loaded before the lock and preselection steps below, because
                // those look up sign flags in allTables.
                await LoadTables();

                // Locked order ids are translated into the sign flags of the tables carrying those
                // orders and appended to any flags the caller passed, so later checks only consult
                // LockSignFlags.
                if (!LockOrderIds.IsNullOrEmpty())
                {
                    // A null lock list is replaced so the translated flags can be appended.
                    if (LockSignFlags == null)
                    {
                        LockSignFlags = new List<string>();
                    }
                    LockSignFlags.AddRange(allTables.Where(t => LockOrderIds.Contains(t.OrderId)).Select(t => t.SignFlag));
                }

                //锁定就认为本身就是不可选的
                if (LockIsDisabled)
                {
                    // With LockIsDisabled the locked flags become the disabled set instead,
                    // replacing what LoadTables put there, and LockSignFlags is emptied so those
                    // tables are handled through disableTables rather than as locked.
                    disableTables = LockSignFlags.ToList();
                    LockSignFlags.Clear();
                }

                //桌台卡片信息
                tableCardInfo = LocalData.GetTableCardInformationFuncGetIsShow();

                // A default first-step table is preselected by sign flag; if no table carries that
                // flag the selection stays empty.
                if (!TwoStep1DefaultSelected.IsNullOrEmpty())
                {
                    var selTable = allTables.FirstOrDefault(t => t.SignFlag == TwoStep1DefaultSelected);
                    if (selTable != null)
                    {
                        selectedTables = new List<TableOrderVModel>(1) { selTable };
                    }
                }

                // Outside two-step mode, multi-select starts with every table whose sign flag is
                // in SelectedFlags, and this overrides the default pick above.
                if (Multiple && !TwoStepMode && !SelectedFlags.IsNullOrEmpty())
                {
                    selectedTables = allTables.Where(t => SelectedFlags.Contains(t.SignFlag)).ToList();
                }

                // Runs last so the two-step disabled set reflects the preselection; for example a
                // preselected first table leaves only the second-step tables and that table itself
                // clickable.
                BuildDisableTables();
            }
            catch (Exception ex)
            {
                LogUtil.Error("加载数据数据错误", ex);
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // Marks that a render has completed; DoSearchTable clears this flag, requests a render
            // and waits on it before initializing the pager's JS.
            isRender = true;
        }

        /// <summary>
        /// 选择桌台
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        async Task OnTableSelected(TableOrderVModel table)
        {
            // Tables with shared orders are not selected directly: unless locked or disabled, a
            // sub-dialog lists their shared orders with the same mode settings and lists, and its
            // TableSelected callback re-enters this method, so the same selection rules and the
            // same selectedTables list apply.
            if (table.HasShareOrder)
            {
                if (LockSignFlags.Contains(table.SignFlag))
                {
                    return;
                }

                if (disableTables.Contains(table.SignFlag))
                {
                    return;
                }

                DialogCompOption options = new DialogCompOption()
                {
                    Title = "选择桌台",
                    IsKeyboard = true,
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, object> {
                        { "Tables", table.TableShareOrders },
                        { "TableCardInfo", this.tableCardInfo },
                        { "LockSignFlags", LockSignFlags },
                        { "LockOrderTitle", LockOrderTitle },
                        { "SelectedTitle", SelectedTitle },
                        { "Multiple", Multiple },
                        { "TwoStepMode", TwoStepMode },
                        { "TwoStep1CanSelectSign", TwoStep1CanSelectSign },
                        { "TwoStep2CanSelectSign", TwoStep2CanSelectSign },
                        { "TwoStep1TitleName", TwoStep1TitleName },
                        { "TwoStep2TitleName", TwoStep2TitleName },
                        { "Title", Title },
                        { "SelectedTables", selectedTables },
                        { "DisableTables", disableTables },
                        { "TableSelected", new Func<TableOrderVModel,Task>(c=> OnTableSelected(c)) }, //父子修改，要改用Func

                    }
                };
                // Returns once the sub-dialog finishes; the outer table itself is not added to the
                // selection on this path.
                await AlertDialog.ShowDialog<SelectShareOrderTableDialog, DialogResult>(options);
                return;
            }
            // Locked and disabled tables are ignored silently, with no message shown.
            if (LockSignFlags.Contains(table.SignFlag))
            {
                return;
            }
            if (disableTables.Contains(table.SignFlag))
            {
                return;
            }

            // TwoStepMode is only consulted inside the Multiple branch here, so in this method
            // two-step rules apply only when Multiple is also set.
            if (Multiple)
            {
                if (TwoStepMode)
                {
                    // Clicking a first-step table: clicking the current first pick clears both
                    // picks; with two picks, clicking the second pick removes it, while any other
                    // table restarts the selection with it; with zero or one pick it is appended.
                    // E.g. with [A] picked, a table in both sign lists is appended as the second
                    // pick.
                    if (TwoStep1CanSelectSign.Contains(table.SignFlag))
                    {
                        if (selectedTables.Count > 0 && selectedTables.FirstOrDefault().SignFlag == table.SignFlag)
                        {
                            selectedTables?.Clear();
                        }
                        else
                        {
                            if (selectedTables.Count == 2)
                            {
                                if (selectedTables[1].SignFlag == table.SignFlag)
                                {
                                    selectedTables.RemoveAt(1);
                                }
                                else
                                {
                                    selectedTables?.Clear();
                                    selectedTables.Add(table);
                                }
                            }
                            else
                            {
                                selectedTables?.Add(table);
                            }
                        }
                    }
                    else if (TwoStep2CanSelectSign.Contains(table.SignFlag))
                    {

                        if (selectedTables.IsNullOrEmpty())
                        {
                            return;
                        }
                        if (selectedTables.Count == 2)
                        {
                            selectedTables.RemoveAt(1);
                        }
                        if (!selectedTables.Exists(t => t.SignFlag == table.SignFlag))
                        {
                            selectedTables.Add(table);
                        }
                    }

                    // The disabled set depends on how many tables are picked, so it is rebuilt
                    // after every two-step click before re-rendering.
                    BuildDisableTables();

                    this.StateHasChanged();
                }
                else
                {
                    // Plain multi-select toggles membership by sign flag, removing every entry
                    // carrying that flag.
                    if (!selectedTables.Exists(t => t.SignFlag == table.SignFlag))
                    {
                        selectedTables.Add(table);
                    }
                    else
                    {
                        selectedTables.RemoveAll(t => t.SignFlag == table.SignFlag);
                    }

                    this.StateHasChanged();
                }
            }
            else
            {
                // Single select keeps exactly one table, the last one clicked.
                selectedTables.Clear();
                selectedTables.Add(table);

                this.StateHasChanged();
            }

            await Task.CompletedTask;
        }

        /// <summary>
        /// 加载桌台
        /// </summary>
        /// <returns></returns>
        Task LoadTables() => this.InvokeInLoadingWithLoadingTimer(async () =>
        {
            // Without a caller-supplied list the shared TableOrderDataManager list is used and
            // hasInitTable is set; hasInitTable is set only on this path, so RenderBody's
            // empty-state message appears only then.
            if (AllTables.IsNullOrEmpty())
            {
                allTables = TableOrderDataManager.AllTables;
                hasInitTable = true;
            }
            else
            {
                allTables = AllTables;
            }

            // Areas come from a copy of DataCache.Instance.Floors made by
            // ObjectCopyUtil.DeepCloneByEmit; their order sets the order of area buttons and of
            // floor groups in RenderTableGrid.
            allAreas = ObjectCopyUtil.DeepCloneByEmit(DataCache.Instance.Floors);

            // Outside two-step mode, non-empty tables whose order is a group order are disabled,
            // but only when nothing has filled disableTables yet.
            if (TwoStepMode)
            {
                BuildDisableTables();
            }
            else
            {
                if (disableTables.IsNullOrEmpty())
                {
                    disableTables = allTables.Where(t => !t.IsEmpty && t.OrderLogic.IsGroupOrder).Select(t => t.SignFlag).ToList();
                }
            }

            // Filtering here fills displayTables and the status counts used by the first full
            // render.
            await this.DoSearchTable();

        }); //加载桌台

        /// <summary>
        /// Two-step only. With one pick, every table outside TwoStep2CanSelectSign is disabled
        /// except the picked one, so it can be clicked again to undo; with zero (or more than two)
        /// picks, every table outside TwoStep1CanSelectSign is disabled; with two picks the
        /// one-pick list is kept. E.g. lists {A,B} and {C,D}: none picked leaves A and B enabled,
        /// picking A leaves A, C and D enabled, and picking C keeps that set so D can replace C.
        /// </summary>
        private void BuildDisableTables()
        {
            if (!TwoStepMode)
            {
                return;
            }

            var switchTable = selectedTables.Count == 1; //切换桌台
            var overlappingTable = selectedTables.Count == 2; //合桌

            if (switchTable)
            {
                disableTables = allTables.Where(t => !TwoStep2CanSelectSign.Contains(t.SignFlag)).Select(t => t.SignFlag).ToList();
                disableTables.RemoveAll(t => selectedTables.Exists(s => t == s.SignFlag));
            }
            else if (!overlappingTable)
            {
                disableTables = allTables.Where(t => !TwoStep1CanSelectSign.Contains(t.SignFlag)).Select(t => t.SignFlag).ToList();
            }


            this.StateHasChanged();
        }

        /// <summary>
        /// Both search handlers simply refilter from the current field values.
        /// </summary>
        async Task DoChangeSelectTableSearchType()
        {
            await DoSearchTable();
        }

        async Task SearchKeywordChanged()
        {
            await DoSearchTable();
        }

        async Task SelectArea(BiFloorInfo area)
        {
            // Clicking the already selected area is ignored. The All button passes a new
            // BiFloorInfo whose FloorId becomes selectedAreaId, and RenderAreaPager treats 0 as
            // All.
            if (area?.FloorId == selectedAreaId)
            {
                return;
            }

            selectedAreaId = area.FloorId;

            await DoSearchTable();
        }

        //点击餐桌状态
        async Task SelectTableStatus(DiningTableStatusType status)
        {
            // Clicking the active status again does not clear it; only a different status changes
            // the filter.
            if (status == currentSelectedStatus)
            {
                return;
            }

            currentSelectedStatus = status;

            await DoSearchTable();
        }

        async Task DoSearchTable()
        {
            // LocalBusiness.FilterTables returns the matching tables and fills this fresh map with
            // per-status counts.
            var tableStatusCountMap = new Dictionary<DiningTableStatusType, int>();

            var query = LocalBusiness.FilterTables(allTables, selectedAreaId, searchKeyword, tableStatusCountMap, currentSelectedStatus, onlineConfig, selectedTableSearchType);
            // Counts are copied key by key into the long-lived dictionary handed to
            // TableStatusFilterComp, so that instance is kept, and statuses absent from the new
            // map keep their previous count.
            foreach (var status in tableStatusCountMap.Keys)
            {
                tableStatusCountMaps[status] = tableStatusCountMap[status];
            }

           
            // Materialized so rendering and floor grouping enumerate a fixed list.
            displayTables = query.ToList();

            // Once the pager exists, the flag is cleared, a render is requested and WaitIf is
            // awaited on isRender, which OnAfterRenderAsync sets, so JsInitAsync runs after the
            // new rows are rendered; InvokeAsync runs this on the component's dispatcher.
            if (tablePagerComp != null)
            {
                isRender = false;
                await InvokeAsync(async () =>
                {
                    this.StateHasChanged();
                    await WaitIf(() => isRender, 3);

                    await tablePagerComp.JsInitAsync();
                });
            }

            await Task.CompletedTask;
        }

        public async override Task Submit()
        {
            await Invoke(async () =>
            {
                // An empty selection only shows an error and leaves the dialog open.
                if (selectedTables.IsNullOrEmpty())
                {
                    await AlertDialog.ShowErrorMessage("请选择桌台！");
                    return;
                }

                // With BeforeConfirm the dialog is not closed here; the callback receives this
                // instance and the live selectedTables list and decides what follows. Otherwise
                // the list becomes the dialog result.
                if (BeforeConfirm != null)
                {
                    await BeforeConfirm(this, selectedTables);
                }
                else
                {
                    await Close(selectedTables);
                }
            }, null);
        }

        /// <summary>
        /// 页面布局
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals grouped per helper (root 0-4, header 10-40, body
            // 50-72, toolbar 80-108, areas 120-154, tables 160-212, footer 220-232); Blazor's diff
            // relies on each call site keeping a constant number, so new elements need unused
            // literals, not computed values.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page m-page");
            // A loaded background is inlined as a JPEG data URI; otherwise an empty style is
            // written.
            builder.AddAttribute(2, "style", !bgImageBase64.IsNullOrWhiteSpace() ? "background-image:url('data:image/jpeg;base64," + bgImageBase64 + "')" : "");
            builder.AddAttribute(3, "data-flag", "SelectTableDialog");
            // Each element gets the valueless CssScope attribute so scoped CSS selectors match
            // this hand-built markup.
            builder.AddAttribute(4, CssScope);

            RenderHeader(builder);
            RenderBody(builder);
            RenderFooter(builder);

            builder.CloseElement();
        }

        /// <summary>
        /// 顶部导航
        /// </summary>
        /// <param name="builder"></param>
        private void RenderHeader(RenderTreeBuilder builder)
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

            //返回
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "m-navbar__menu");
            // Back calls the parameterless Close, the same handler as the footer's Cancel button.
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(22, CssScope);
            builder.AddMarkupContent(23, $"<i class=\"iconfont icon-back\" {CssScope}></i>");
            builder.AddMarkupContent(24, $"<span {CssScope}>返回</span>");
            builder.CloseElement();

            //标题
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "m-navbar__title");
            builder.AddAttribute(27, CssScope);
            builder.AddContent(28, Title);
            builder.CloseElement();

            //两步选择的桌台名称
            if (TwoStepMode)
            {
                // In two-step mode the header shows "(first -> second)", using picked table names
                // and falling back to the step titles until each pick exists.
                var firstName = selectedTables.Count > 0 ? selectedTables[0].DisplayTableName : TwoStep1TitleName;
                var secondName = selectedTables.Count > 1 ? selectedTables[1].DisplayTableName : TwoStep2TitleName;

                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "m-navbar__dining-table-name");
                builder.AddAttribute(31, CssScope);

                builder.OpenElement(32, "span");
                builder.AddAttribute(33, "class", "m-navbar__dining-table-name-color--light");
                builder.AddAttribute(34, CssScope);
                builder.AddContent(35, "(" + firstName);
                builder.CloseElement();

                builder.AddMarkupContent(36, $"<span {CssScope}> -> </span>");

                builder.OpenElement(37, "span");
                builder.AddAttribute(38, "class", "m-navbar__dining-table-name-color--light");
                builder.AddAttribute(39, CssScope);
                builder.AddContent(40, secondName + ")");
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 主体内容
        /// </summary>
        /// <param name="builder"></param>
        private void RenderBody(RenderTreeBuilder builder)
        {
            builder.OpenElement(50, "main");
            builder.AddAttribute(51, "class", "page__body");
            builder.AddAttribute(52, CssScope);
            builder.OpenElement(53, "section");
            builder.AddAttribute(54, "class", "dining-tables-layout");
            builder.AddAttribute(55, CssScope);

            RenderToolbar(builder);

            // The table pager renders only when something matches, so tablePagerComp is captured
            // only then; otherwise, once tables came from TableOrderDataManager, a message tells
            // apart having no tables at all from none matching the filters.
            if (!displayTables.IsNullOrEmpty())
            {
                builder.OpenComponent<AutoPagerComp>(56);
                builder.AddComponentParameter(57, "PageListItemClassName", "dining-table-pagination__page-item");
                builder.AddComponentParameter(58, "PageListItemActiveClassName", "dining-table-pagination__page-item--active");
                builder.AddComponentParameter(59, "ItemClassName", "dining-tables__target-row");
                builder.AddComponentParameter(60, "Direction", DirectionType.vertical);
                builder.AddComponentParameter(61, "ChildContent", (RenderFragment)RenderTableContent);
                // DoSearchTable uses this captured reference to reinitialize paging after
                // refiltering.
                builder.AddComponentReferenceCapture(62, comp => tablePagerComp = (AutoPagerComp)comp);
                builder.CloseComponent();
            }
            else if (hasInitTable)
            {
                var emptyText = allTables.IsNullOrEmpty() ? "没有桌台" : "没有满足条件的桌台";

                builder.OpenElement(63, "section");
                builder.AddAttribute(64, "class", "dining-tables-layout__main");
                builder.AddAttribute(65, CssScope);
                builder.AddMarkupContent(66, $"<div class=\"m-empty dining-tables-layout__empty\" {CssScope}><div class=\"m-empty__text\" {CssScope}>{emptyText}</div></div>");
                builder.CloseElement();
            }

            //桌台状态筛选
            builder.OpenElement(67, "section");
            builder.AddAttribute(68, "class", "dining-tables-layout__footer");
            builder.AddAttribute(69, CssScope);
            // The status filter is always shown and reports clicks to SelectTableStatus.
            builder.OpenComponent<TableStatusFilterComp>(70);
            builder.AddComponentParameter(71, "TableStatusMaps", tableStatusCountMaps);
            builder.AddComponentParameter(72, "OnTableStatusChanged", EventCallback.Factory.Create<DiningTableStatusType>(this, SelectTableStatus));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 工具栏：区域与搜索
        /// </summary>
        /// <param name="builder"></param>
        private void RenderToolbar(RenderTreeBuilder builder)
        {
            builder.OpenElement(80, "section");
            builder.AddAttribute(81, "class", "dining-tables-layout__toolbar toolbar");
            builder.AddAttribute(82, CssScope);

            builder.OpenElement(83, "div");
            builder.AddAttribute(84, "class", "toolbar__left");
            builder.AddAttribute(85, CssScope);
            // Area buttons appear only when there is more than one area.
            if (!allAreas.IsNullOrEmpty() && allAreas.Count > 1)
            {
                builder.OpenElement(86, "div");
                builder.AddAttribute(87, "class", "areas");
                builder.AddAttribute(88, CssScope);
                builder.OpenComponent<AutoPagerComp>(89);
                builder.AddComponentParameter(90, "ItemClassName", "areas__item");
                builder.AddComponentParameter(91, "Direction", DirectionType.horizontal);
                builder.AddComponentParameter(92, "ChildContent", (RenderFragment)RenderAreaPager);
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(93, "div");
            builder.AddAttribute(94, "class", "toolbar__right");
            builder.AddAttribute(95, CssScope);
            builder.OpenElement(96, "div");
            builder.AddAttribute(97, "class", "search");
            builder.AddAttribute(98, CssScope);
            builder.OpenElement(99, "div");
            builder.AddAttribute(100, "class", "search__content");
            builder.AddAttribute(101, CssScope);
            builder.OpenElement(102, "input");
            builder.AddAttribute(103, "class", "search__input");
            builder.AddAttribute(104, "placeholder", selectedTableSearchType == 1 ? "请输入桌台" : "请输入菜品名");
            builder.AddAttribute(105, "value", searchKeyword);
            // Each keystroke stores the text (null when the value is null) and refilters
            // immediately.
            builder.AddAttribute(106, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, async e =>
            {
                searchKeyword = e.Value?.ToString();
                await SearchKeywordChanged();
            }));
            // Tells Blazor the oninput handler updates value, so the input's value is treated as
            // bound, as with @bind.
            builder.SetUpdatesAttributeName("value");
            builder.AddAttribute(107, CssScope);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(108, $"<div class=\"search__suffix\" {CssScope}><i class=\"iconfont icon-search\" {CssScope}></i></div>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// 区域分页内容
        /// </summary>
        /// <param name="builder"></param>
        private void RenderAreaPager(RenderTreeBuilder builder)
        {
            builder.OpenElement(120, "div");
            builder.AddAttribute(121, "class", "areas__content");
            builder.AddAttribute(122, CssScope);

            //全部
            builder.OpenElement(123, "div");
            // All is highlighted when selectedAreaId is 0.
            builder.AddAttribute(124, "class", "areas__item " + (selectedAreaId == 0L ? "selected" : ""));
            builder.AddAttribute(125, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectArea(new BiFloorInfo())));
            builder.AddAttribute(126, CssScope);
            builder.AddContent(127, "全部");
            builder.CloseElement();

            builder.OpenComponent<AutoPagerScrollContainerComp>(128);
            builder.AddComponentParameter(129, "ClassName", "areas__list j-mouse-x-scroll");
            builder.AddComponentParameter(130, "ChildContent", (RenderFragment)RenderAreaItems);
            builder.CloseComponent();

            builder.CloseElement();

            builder.OpenElement(131, "div");
            builder.AddAttribute(132, "class", "areas__pagination");
            builder.AddAttribute(133, CssScope);

            builder.OpenComponent<AutoPagerPrevComp>(134);
            builder.AddComponentParameter(135, "ClassName", "areas__pagination-prev");
            builder.AddComponentParameter(136, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(0, $"<i class=\"iconfont icon-home-pre\" {CssScope}></i>")));
            builder.CloseComponent();

            builder.OpenComponent<AutoPagerNextComp>(137);
            builder.AddComponentParameter(138, "ClassName", "areas__pagination-next");
            builder.AddComponentParameter(139, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(0, $"<i class=\"iconfont icon-home-next\" {CssScope}></i>")));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// 区域列表
        /// </summary>
        /// <param name="builder"></param>
        private void RenderAreaItems(RenderTreeBuilder builder)
        {
            foreach (var area in allAreas)
            {
                builder.OpenElement(150, "div");
                builder.AddAttribute(151, "class", "areas__item " + (area.FloorId == selectedAreaId ? "selected" : ""));
                // A foreach variable is fresh per iteration, so each lambda selects its own area.
                builder.AddAttribute(152, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectArea(area)));
                builder.AddAttribute(153, CssScope);
                builder.AddContent(154, area.FloorName);
                builder.CloseElement();
            }
        }

        /// <summary>
        /// 桌台分页内容
        /// </summary>
        /// <param name="builder"></param>
        private void RenderTableContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(160, "section");
            builder.AddAttribute(161, "class", "dining-tables-layout__main");
            builder.AddAttribute(162, CssScope);

            builder.OpenComponent<AutoPagerScrollContainerComp>(163);
            builder.AddComponentParameter(164, "ClassName", "dining-tables j-mouse-y-scroll");
            builder.AddComponentParameter(165, "ChildContent", (RenderFragment)RenderTableGrid);
            builder.CloseComponent();

            builder.OpenElement(166, "div");
            builder.AddAttribute(167, "class", "dining-table-pagination");
            builder.AddAttribute(168, CssScope);

            builder.OpenComponent<AutoPagerListNumberComp>(169);
            builder.AddComponentParameter(170, "ClassName", "dining-table-pagination__page-list j-mouse-x-scroll");
            builder.CloseComponent();

            builder.OpenComponent<AutoPagerPrevComp>(171);
            builder.AddComponentParameter(172, "ClassName", "dining-table-pagination__prev");
            builder.AddComponentParameter(173, "ChildContent", (RenderFragment)(b =>
            {
                b.AddMarkupContent(0, $"<i class=\"iconfont icon-d-arrow-up\" {CssScope}></i>");
                b.AddMarkupContent(1, $"<span {CssScope}>向上滑</span>");
            }));
            builder.CloseComponent();

            builder.OpenComponent<AutoPagerNextComp>(174);
            builder.AddComponentParameter(175, "ClassName", "dining-table-pagination__next");
            builder.AddComponentParameter(176, "ChildContent", (RenderFragment)(b =>
            {
                b.AddMarkupContent(0, $"<i class=\"iconfont icon-d-arrow-down\" {CssScope}></i>");
                b.AddMarkupContent(1, $"<span {CssScope}>向下滑</span>");
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 桌台网格，按区域分组或直接展示
        /// </summary>
        /// <param name="builder"></param>
        private void RenderTableGrid(RenderTreeBuilder builder)
        {
            // Grouping by floor applies only when the device config asks for it and All is
            // selected; floors follow allAreas order, floors without matching tables are skipped,
            // and a table whose FloorId matches no area is not shown in this mode.
            if (localConfig.IsShowTableByFloor && selectedAreaId == 0L)
            {
                foreach (var area in allAreas)
                {
                    var floorTables = displayTables.Where(t => t.FloorId == area.FloorId).ToList();
                    if (floorTables.IsNullOrEmpty())
                    {
                        continue;
                    }

                    builder.OpenElement(180, "div");
                    builder.AddAttribute(181, "class", "dining-tables__floor-name dining-tables__target-row");
                    builder.AddAttribute(182, CssScope);
                    builder.AddContent(183, area.FloorName);
                    builder.CloseElement();

                    RenderTableRows(builder, floorTables);
                }
            }
            else
            {
                RenderTableRows(builder, displayTables);
            }
        }

        /// <summary>
        /// 按每行列数展示桌台
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="tables"></param>
        private void RenderTableRows(RenderTreeBuilder builder, List<TableOrderVModel> tables)
        {
            // Column count comes from the device's TableCardSize when it is 5, 6, 7, 8, 10 or 12,
            // and is 6 otherwise; rows come from IEnumerableExtend.GetBlockList with that size.
            int[] allTableCols = { 5, 6, 7, 8, 10, 12 };
            int cols = allTableCols.Contains(localConfig.TableCardSize) ? localConfig.TableCardSize : 6;
            var rows = IEnumerableExtend.GetBlockList(tables, cols);

            // Cards are laid out colWidth / scale wide and 11rem tall, then scaled from the
            // top-left so they fill one column. E.g. 8 columns: scale 0.75, seven gaps of
            // 0.3125rem, colWidth = (100% - 2.1875rem) / 8, card drawn at colWidth / 0.75 and
            // shrunk to colWidth, row height 8.25rem. For 6 to 12 columns cols x scale is about 6,
            // so the unscaled card is as wide as in a six-column layout.
            double scale = GetCardScale(cols);
            string gap = "0.3125rem";
            int gapCount = cols - 1;
            string colWidth = $"calc((100% - ({gap} * {gapCount})) / {cols})";
            string cardWidth = $"calc((100% - ({gap} * {gapCount})) / ({cols} * {scale}))";
            string cardHeight = "11rem";
            string rowHeight = $"calc(11rem * {scale})";

            foreach (var row in rows)
            {
                int index = 0;
                builder.OpenElement(190, "div");
                builder.AddAttribute(191, "class", "dining-tables__row dining-tables__target-row");
                builder.AddAttribute(192, "style", "height: " + rowHeight + ";");
                builder.AddAttribute(193, CssScope);

                foreach (var table in row)
                {
                    // Cards are absolutely positioned: the card at index n (from 0) starts after n
                    // columns and n gaps, e.g. index 2 at 2 x colWidth + 0.625rem.
                    string left = $"calc(({colWidth}) * {index} + ({gap} * {index}))";
                    builder.OpenElement(194, "div");
                    builder.AddAttribute(195, "class", "dining-tables__col");
                    builder.AddAttribute(196, "style", $"position: absolute; width: {cardWidth}; height: {cardHeight}; left: {left}; top: 0; transform: scale({scale}); transform-origin: left top;");
                    builder.AddAttribute(197, CssScope);
                    RenderTableCard(builder, table);
                    builder.CloseElement();
                    index++;
                }

                builder.CloseElement();
            }
        }

        /// <summary>
        /// 桌台卡片
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="table"></param>
        private void RenderTableCard(RenderTreeBuilder builder, TableOrderVModel table)
        {
            // Each card receives the live selection, disabled and lock lists plus OnTableSelected,
            // and SetKey on the sign flag keeps each card component tied to its table when
            // filtering changes the list.
            builder.OpenComponent<SelectTableCardDetailComp>(200);
            builder.AddComponentParameter(201, "DisableTables", disableTables);
            builder.AddComponentParameter(202, "LockSignFlags", LockSignFlags);
            builder.AddComponentParameter(203, "LockOrderTitle", LockOrderTitle);
            builder.AddComponentParameter(204, "SelectedTables", selectedTables);
            builder.AddComponentParameter(205, "SelectedTitle", SelectedTitle);
            builder.AddComponentParameter(206, "Table", table);
            builder.AddComponentParameter(207, "TableCardInfo", tableCardInfo);
            builder.AddComponentParameter(208, "TableSelected", new Func<TableOrderVModel, Task>(OnTableSelected));
            builder.AddComponentParameter(209, "Title", Title);
            builder.AddComponentParameter(210, "TwoStep1TitleName", TwoStep1TitleName);
            builder.AddComponentParameter(211, "TwoStep2TitleName", TwoStep2TitleName);
            builder.AddComponentParameter(212, "TwoStepMode", TwoStepMode);
            builder.SetKey("table_select_" + table.SignFlag);
            builder.CloseComponent();
        }

        /// <summary>
        /// 每行列数对应的卡片缩放比例
        /// </summary>
        /// <param name="cols"></param>
        /// <returns></returns>
        private static double GetCardScale(int cols)
        {
            // Gives the factor RenderTableRows scales cards by: 1.25 for 5 columns, about 6 / cols
            // from 6 to 12, and 1 for anything else.
            switch (cols)
            {
                case 5: return 1.25;
                case 6: return 1d;
                case 7: return 0.857;
                case 8: return 0.75;
                case 9: return 0.667;
                case 10: return 0.6;
                case 11: return 0.545;
                case 12: return 0.5;
                default: return 1d;
            }
        }

        /// <summary>
        /// 底部按钮
        /// </summary>
        /// <param name="builder"></param>
        private void RenderFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(220, "footer");
            builder.AddAttribute(221, "class", "page__footer");
            builder.AddAttribute(222, CssScope);

            builder.OpenElement(223, "button");
            builder.AddAttribute(224, "class", "m-btn page__footer-btn");
            builder.AddAttribute(225, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(226, CssScope);
            builder.AddContent(227, "取消");
            builder.CloseElement();

            builder.OpenComponent<Button>(228);
            builder.AddComponentParameter(229, "class", "m-bs-btn m-bs-btn--lg page__footer-bs-btn");
            builder.AddComponentParameter(230, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Submit)));
            // In two-step mode Confirm is enabled only with exactly two picks; otherwise it needs
            // at least one.
            builder.AddComponentParameter(231, "IsDisabled", TwoStepMode ? selectedTables.Count != 2 : selectedTables.IsNullOrEmpty());
            builder.AddComponentParameter(232, "ChildContent", (RenderFragment)(b => b.AddContent(0, "确定")));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Set by the reference capture in RenderBody; null until the table pager has rendered.
        /// </summary>
        private AutoPagerComp tablePagerComp;

        /// <summary>
        /// 是否已渲染
        /// </summary>
        private bool isRender = false;

        /// <summary>
        /// Re-renders, waits with WaitIf on isRender and then reinitializes the table pager's JS,
        /// in the same order DoSearchTable uses.
        /// </summary>
        async Task RefreshTablePagerAsync()
        {
            StateHasChanged();

            await WaitIf(() => isRender, 3);

            await tablePagerComp.JsInitAsync();
        }

        /// <summary>
        /// bg图片 
        /// </summary>
        private string bgImageBase64;

        /// <summary>
        /// 是否已加载表
        /// </summary>
        private bool hasInitTable;
    }
}
