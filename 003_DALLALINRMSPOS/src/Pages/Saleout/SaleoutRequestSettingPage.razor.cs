/*
 * Renders a sale-out settings screen for requests. The left panel lists the current sold-out
 * records, grouped by request type name, with a restore button for each record and one for all
 * records. The right panel shows request-type tabs above a virtualized grid of requests, filtered
 * by the Keyword parameter and the selected type. On first render the page loads the cached types
 * and the sold-out list, measures the grid container through JavaScript to size the cards, then
 * fills the virtual list. Keyword changes and tab clicks repeat the measure-and-refill steps, and
 * clicking a card either restores a sold-out request or opens a dialog to mark it sold out.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Saleout;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Saleout;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using Blazor.Virtualization;

namespace DALLALIN.RMS.POS.Pages.Saleout
{
    public class SaleoutRequestSettingPage : BasePage
    {
        /// <summary>
        /// Sold-out records for requests, replaced as a whole by RefreshSaleOutList. IsSaleout
        /// reads it for the card tags and the left panel renders from it. It starts empty so the
        /// panel can render before the first load.
        /// </summary>
        List<SaleOutVModel> saleOutDatas = [];
        List<BiRequestTypeInfo> requestTypes = [];
        List<BiRequestInfo> requests = [];

        /// <summary>
        /// 列表间距占比系数，用于根据根字体大小计算列表横向间距
        /// </summary>
        private static readonly decimal HorizontalSpacingRate = 0.3125m;
        /// <summary>
        /// 列表间距占比系数，用于根据根字体大小计算列表纵向间距
        /// </summary>
        private static readonly decimal VerticalSpacingRate = 0.3125m;

        /// <summary>
        /// An empty instance has RequestTypeId 0, which means no type filter; the "all" tab is
        /// highlighted in that state.
        /// </summary>
        BiRequestTypeInfo selectedRequestType = new();

        /// <summary>
        /// Gap in pixels between grid columns; it stays 8 until CalcPageInfo recomputes it from the
        /// root font size.
        /// </summary>
        int HorizontalSpacing = 8;

        int VerticalSpacing = 8;

        /// <summary>
        /// Card size in pixels passed to the grid layout; CalcPageInfo recomputes it from the
        /// measured container width.
        /// </summary>
        int itemHeight = 100;
        int itemWidth = 100;

        /// <summary>
        /// Number of grid columns, 5 unless OnInitializedAsync picks 4, 6 or 8. It drives card
        /// width, the number of placeholder entries and the scale lookup, so it must remain a key
        /// of scaleMaps.
        /// </summary>
        int colCount = 5;

        /// <summary>
        /// 做法搜索关键字
        /// </summary>
        [Parameter]
        public string? Keyword { get; set; }

        /// <summary>
        /// Raised after a card click once the permission check passes, whether or not anything was
        /// changed.
        /// </summary>
        [Parameter]
        public EventCallback AfterItemClick { get; set; }

        /// <summary>
        /// Set by the component reference capture during rendering, so it is null until the first
        /// render completes; the methods that use it check for null.
        /// </summary>
        VirtualList<BiRequestInfo>? virtualList;

        /// <summary>
        /// Scale factor per column count, used by the card template. A card's layout box is divided
        /// by the factor and then scaled by it, so its visual size stays itemWidth by itemHeight.
        /// </summary>
        private static readonly Dictionary<int, float> scaleMaps = new Dictionary<int, float>
        {
             { 3, 1 }, { 5, 1 }, { 4, 1.25f },{ 6, 0.8333333f }, { 8, 0.625f }
        };

        /// <summary>
        /// Container size and font size from the last successful measurement. CalcPageInfo compares
        /// against them to skip repeated JS initialization of the virtual list.
        /// </summary>
        int lastListWidth;

        int lastListHeight;

        decimal lastRootFontSize;

        /// <summary>
        /// True once virtualList.JsInit has reported success; while it is false, every measurement
        /// retries the initialization.
        /// </summary>
        bool virtualListJsInited;

        /// <summary>
        /// Scroll offset reported by the virtual list and passed back to it on each render, so
        /// re-renders keep the scroll position.
        /// </summary>
        float scrollTop;

        /// <summary>
        /// Regroups saleOutDatas by RequestTypeName on every read, so each access builds a new
        /// dictionary keyed by type name with that type's records as values.
        /// </summary>
        public Dictionary<string, List<SaleOutVModel>> saleOutDic
        {
            get
            {
                return saleOutDatas.GroupBy(x => x.RequestTypeName).ToDictionary(k => k.Key, v => v.ToList());
            }
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Any failure while reading the local config is swallowed and leaves colCount at 5.
            try
            {
                // Card size setting for this device: 1 gives 4 columns, 3 gives 6, 4 gives 8, and
                // any other value keeps the default of 5.
                var localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
                if (localConfig.DishCardSize == 1)
                {
                    colCount = 4;
                }
                else if (localConfig.DishCardSize == 3)
                {
                    colCount = 6;
                }
                else if (localConfig.DishCardSize == 4)
                {
                    colCount = 8;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Intercepts parameter updates. An unchanged Keyword (compared ignoring case) returns
        /// without passing the ParameterView to the base. A changed Keyword triggers a re-measure
        /// and refilter once the page has rendered.
        /// </summary>
        public override async Task SetParametersAsync(ParameterView parameters)
        {
            if (parameters.TryGetValue<string>(nameof(Keyword), out var value))
            {
                // Same keyword ignoring case: nothing is applied, including any other parameters
                // in this update.
                if (string.Equals(value, Keyword, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                // Proceeds when the new keyword has text, or when it is blank but the current one
                // is not (clearing the search). A change from blank to blank falls through to the
                // plain base call at the end.
                if (!value.IsNullOrWhiteSpace() || (value.IsNullOrWhiteSpace() && !Keyword.IsNullOrWhiteSpace()))
                {
                    await base.SetParametersAsync(parameters);

                    try
                    {
                        // Before the first render the grid does not exist yet; OnAfterRenderAsync
                        // then loads and filters with the keyword already applied.
                        if (hasRender)
                        {
                            await CalcPageInfo();

                            await RefreshAsync();
                        }
                        return;
                    }
                    catch
                    {

                    }
                }
            }
            await base.SetParametersAsync(parameters);
        }

        /// <summary>
        /// Set after the first OnAfterRenderAsync, so keyword changes refresh the grid only once it
        /// exists.
        /// </summary>
        bool hasRender;
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // Loading runs after the first render because virtualList is only captured then, and
            // the container must be in the DOM to be measured.
            if (firstRender)
            {
                await Invoke(async () =>
                {
                    await LoadData();

                    await CalcPageInfo();

                    await RefreshAsync();
                });
            }

            hasRender = true;
        }

        private async Task LoadData()
        {
            // Only types with RequestType 0 appear as tabs, matching the RequestType 0 filter that
            // RefreshAsync applies to requests. The selection resets to the "all" state.
            requestTypes = DataCache.Instance.RequestTypes.Where(t => t.RequestType == 0).ToList();
            selectedRequestType = new();

            await RefreshSaleOutList();
        }

        /// <summary>
        /// A null type (the "all" tab) becomes an empty instance with RequestTypeId 0, which turns
        /// off the type filter. Errors from measuring or refreshing are swallowed.
        /// </summary>
        private async Task OnClickRequestType(BiRequestTypeInfo? requestType)
        {
            try
            {
                selectedRequestType = requestType ?? new();

                await CalcPageInfo();

                await RefreshAsync();
            }
            catch { }
        }

        /// <summary>
        /// Measures the grid container and derives spacing and card size from it. The JS helper
        /// returns a comma-separated string of width, height and root font size. A missing, short
        /// or non-positive result leaves the previous values untouched.
        /// </summary>
        private async Task CalcPageInfo()
        {
            string? listSize = null;
            try
            {
                listSize = await JSRuntime.InvokeAsync<string>("getElementSizeById", "request_list_" + Id);
            }
            catch (JSException e)
            {
                LogUtil.Error("获取做法列表尺寸失败", e);
            }
            if (string.IsNullOrWhiteSpace(listSize))
            {
                return;
            }

            var arys = listSize.Split(",");
            if (arys.Length < 3)
            {
                return;
            }

            var listWidth = arys[0].ToDecimal().ToInt();
            var listHeight = arys[1].ToDecimal().ToInt();
            var rootFontSize = (decimal)arys[2].ToDecimal();
            if (listWidth <= 0 || listHeight <= 0 || rootFontSize <= 0)
            {
                return;
            }

            // Example: "800,600,16" with 5 columns gives spacing (int)(16*0.3125)=5, item width
            // (800-5*4)/5=156 and item height (int)(156*0.756)=117.
            HorizontalSpacing = (int)(rootFontSize * HorizontalSpacingRate);
            VerticalSpacing = (int)(rootFontSize * VerticalSpacingRate);

            // Width is what remains after colCount-1 gaps, split evenly and truncated; height
            // keeps a fixed 0.756 ratio to width.
            itemWidth = (int)((listWidth - (HorizontalSpacing * (colCount - 1))) / (colCount * 1.0m));
            itemHeight = (int)((itemWidth * 1.0m) * 0.756m);

            // JS initialization is repeated only when it has not succeeded yet or when any
            // measured value has changed.
            var needInvokeJsInit = !virtualListJsInited
                || listWidth != lastListWidth
                || listHeight != lastListHeight
                || rootFontSize != lastRootFontSize;

            // These are stored even when virtualList is null. The flag then stays false, so the
            // next call still initializes.
            lastListWidth = listWidth;
            lastListHeight = listHeight;
            lastRootFontSize = rootFontSize;

            if (needInvokeJsInit && virtualList is not null)
            {
                virtualListJsInited = await virtualList.JsInit();
            }
        }

        /// <summary>
        /// Rebuilds the grid source from the cache each time rather than filtering the current
        /// list. It applies the RequestType 0 filter, then the trimmed keyword against name or
        /// mnemonic code ignoring case, then the selected type when its id is positive.
        /// </summary>
        private async Task RefreshAsync()
        {
            IEnumerable<BiRequestInfo> data = DataCache.Instance.Cookings.Where(t => t.RequestType == 0);

            if (!Keyword.IsNullOrWhiteSpace())
            {
                var keyword = Keyword.Trim();
                data = data.Where(x => x.RequestName.Contains(keyword, StringComparison.OrdinalIgnoreCase) || x.MnemonicCode.Contains(keyword, StringComparison.OrdinalIgnoreCase));
            }

            if (selectedRequestType is not null && selectedRequestType.RequestTypeId > 0)
            {
                data = data.Where(x => x.RequestTypeId == selectedRequestType.RequestTypeId);
            }

            requests = data.ToList();

            // A non-empty result gets colCount*2 null entries appended, for example 10 for 5
            // columns, which the item template draws as blank boxes. An empty result stays empty.
            if (requests.Count > 0)
            {
                for (int i = 0; i < colCount * 2; i++)
                {
                    requests.Add(null!);
                }
            }

            // Before the reference is captured, the filtered list is kept in requests but not
            // pushed to the grid.
            if (virtualList is not null)
            {
                await virtualList.RefreshItems(requests);
                StateHasChanged();
            }
        }

        private void ListFirstLoad()
        {
        }

        /// <summary>
        /// Linear search of the sold-out records by RequestId; it runs for each card during
        /// rendering and before acting on a click.
        /// </summary>
        private bool IsSaleout(BiRequestInfo request)
        {
            return saleOutDatas is not null && saleOutDatas.Find(x => x.RequestId == request.RequestId) is not null;
        }

        /// <summary>
        /// A failed permission check returns without raising AfterItemClick. Otherwise an already
        /// sold-out request is offered for restore, and any other request opens a dialog asking how
        /// to sell it out. The finally block raises AfterItemClick on every path past the
        /// permission check, including declined confirmations.
        /// </summary>
        private async Task OnClickRequest(BiRequestInfo request)
        {
            if (!await RightVerifyPower(PosOperateType.DishSaleOut))
            {
                return;
            }
            try
            {
                if (IsSaleout(request))
                {
                    if (await AlertDialog.ShowConfirm($"是否确定起售做法[{request.RequestName}] ？", "操作提示") != BootstrapBlazor.Components.DialogResult.Yes)
                    {
                        return;
                    }

                    await InvokeInLoadingWithLoadingTimer(async () =>
                    {
                        var svr = new SaleoutService();
                        // Restores by request id, unlike OnCancelSaleout, which restores by
                        // sold-out record id.
                        await svr.CancelRequestSaleout(request.RequestId);

                        await AlertDialog.ShowInfoMessage("恢复成功");

                        await RefreshSaleOutList();
                    });

                    return;
                }

                // The dialog receives only the request name; its result carries IsConfirm and
                // SaleoutType.
                DialogCompOption option = new DialogCompOption()
                {
                    Title = "",
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, object?>()
                    {
                        ["RequestName"] = request.RequestName
                    }
                };

                var result = await AlertDialog.ShowDialog<SaleoutRequestSettingDialog, RequestSaleoutResultViewModel>(option);

                if (result is not null && result.IsConfirm)
                {
                    await InvokeInLoadingWithLoadingTimer(async () =>
                    {
                        // The type name is looked up in the cache so the saved record carries it;
                        // the left panel groups records by that name.
                        var requestType = DataCache.Instance.RequestTypes.Find(x => x.RequestTypeId == request.RequestTypeId);

                        // SaleoutType 1 saves a permanent record. Any other confirmed value saves
                        // a cycle record in natural-week mode with TotalSaleNum -1 and
                        // CycleSaleNum 1.
                        if (result.SaleoutType == 1)
                        {
                            // 永久沽清此做法
                            await new SaleoutService().SaveSaleout(new()
                            {
                                ItemType = DishSaleOutItemType.Request,
                                RequestId = request.RequestId,
                                RequestName = request.RequestName,
                                RequestTypeId = request.RequestTypeId,
                                RequestTypeName = requestType.RequestTypeName,
                                DishId = 0,
                                DishName = string.Empty,
                                SpecId = 0,
                                SpecName = string.Empty,
                                SaleOutType = DishSaleOutType.Permanent,
                                TotalSaleNum = 0,
                                TodaySaleNum = 0,
                                CycleSaleNum = 0
                            }, null);
                        }
                        else
                        {
                            // 按周期沽清此做法
                            await new SaleoutService().SaveSaleout(new()
                            {
                                ItemType = DishSaleOutItemType.Request,
                                RequestId = request.RequestId,
                                RequestName = request.RequestName,
                                RequestTypeId = request.RequestTypeId,
                                RequestTypeName = requestType.RequestTypeName,
                                DishId = 0,
                                DishName = string.Empty,
                                SpecId = 0,
                                SpecName = string.Empty,
                                SaleOutType = DishSaleOutType.Cycle,
                                CycleMode = DishSaleoutCycleMode.NatureWeek,
                                TotalSaleNum = -1,
                                TodaySaleNum = 0,
                                CycleSaleNum = 1,
                            }, null);
                        }

                        await AlertDialog.ShowInfoMessage("沽清成功");

                        // Reloads the records that IsSaleout and the left panel read.
                        await RefreshSaleOutList();
                    });
                }
            }
            finally
            {
                if (AfterItemClick.HasDelegate)
                {
                    await AfterItemClick.InvokeAsync();
                }
            }
        }

        /// <summary>
        /// Restores a single record from the left panel by its record Id, after the permission
        /// check and a confirmation.
        /// </summary>
        private async Task OnCancelSaleout(SaleOutVModel data)
        {
            if (!await RightVerifyPower(PosOperateType.DishSaleOut))
            {
                return;
            }

            if (await AlertDialog.ShowConfirm($"是否确定起售做法[{data.RequestName}] ？", "操作提示") != BootstrapBlazor.Components.DialogResult.Yes)
            {
                return;
            }

            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                var svr = new SaleoutService();
                await svr.CancelSaleout([data.Id]);
                await AlertDialog.ShowInfoMessage("恢复成功");

                await RefreshSaleOutList();
            });
        }

        /// <summary>
        /// Restores every record currently in saleOutDatas, with one service call per record in
        /// sequence, then reloads the list. The button is disabled when the list is empty.
        /// </summary>
        private async Task OnAllCancelSaleout()
        {
            if (!await RightVerifyPower(PosOperateType.DishSaleOut))
            {
                return;
            }

            if (await AlertDialog.ShowConfirm($"是否确定起售全部做法？", "操作提示") != BootstrapBlazor.Components.DialogResult.Yes)
            {
                return;
            }

            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                var svr = new SaleoutService();
                // Iterates the list loaded before the loop; the list is replaced only afterwards,
                // by RefreshSaleOutList.
                foreach (var item in saleOutDatas)
                {
                    await svr.CancelSaleout([item.Id]);
                }
                await AlertDialog.ShowInfoMessage("全部恢复成功");

                await RefreshSaleOutList();
            });
        }

        /// <summary>
        /// Replaces saleOutDatas with a fresh query; both the left panel and the card tags read the
        /// result.
        /// </summary>
        private async Task RefreshSaleOutList()
        {
            saleOutDatas = await new DishSaleOutBusiness().GetRequestSaleOutList();
        }

        /// <summary>
        /// Hand-written render tree. Fixed sequence numbers identify each frame across renders, so
        /// any change in structure must keep them unique and stable.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-pd-panel sor-panel");
            builder.AddAttribute(2, "data-flag", "SaleoutRequestSettingPage");

            // 左侧：已沽清做法列表
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-pd-panel__left sor-panel__left");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "sor-panel__left-title");

            builder.OpenElement(7, "div");
            builder.AddMarkupContent(8, "<span>已沽清做法列表</span>\n                ");
            builder.OpenElement(9, "span");
            builder.AddMarkupContent(10, "（");
            builder.AddContent(11, saleOutDatas.Count);
            builder.AddMarkupContent(12, "）");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.OpenElement(14, "button");
            // Greyed out and disabled when no records exist, so the bulk restore cannot run on an
            // empty list.
            builder.AddAttribute(15, "class", "m-btn m-btn--default sor-panel__left-title-btn " + (saleOutDatas.Count <= 0 ? "disabled" : ""));
            builder.AddAttribute(16, "disabled", saleOutDatas.Count <= 0);
            builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAllCancelSaleout));
            builder.AddMarkupContent(18, "全部恢复售卖");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(19, "<div>做法停售后，点单时则不可选择对应的做法</div>");
            builder.CloseElement();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "sor-panel__left-content");
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "sor-list");

            // Each type name becomes a heading followed by its records; saleOutDic is regrouped on
            // each access here.
            if (saleOutDic != null && saleOutDic.Keys.Count > 0)
            {
                foreach (var typeName in saleOutDic.Keys)
                {
                    builder.OpenElement(24, "div");
                    builder.AddAttribute(25, "class", "sor-list__title");
                    builder.AddContent(26, typeName);
                    builder.CloseElement();

                    foreach (var item in saleOutDic[typeName])
                    {
                        builder.OpenElement(27, "div");
                        builder.AddAttribute(28, "class", "sor-list__item");

                        builder.OpenElement(29, "div");
                        builder.AddAttribute(30, "class", "sor-list__item-left");
                        builder.OpenElement(31, "span");
                        builder.AddContent(32, item.RequestName);
                        builder.CloseElement();
                        builder.OpenElement(33, "span");
                        builder.AddMarkupContent(34, "（");
                        // Permanent records show one label, and every other sale-out type shows
                        // the other.
                        builder.AddContent(35, item.SaleOutType == DishSaleOutType.Permanent ? "长期沽清" : "今日沽清");
                        builder.AddMarkupContent(36, "）");
                        builder.CloseElement();
                        builder.CloseElement();

                        builder.OpenElement(37, "div");
                        builder.AddAttribute(38, "class", "sor-list__item-right");
                        builder.OpenElement(39, "button");
                        builder.AddAttribute(40, "class", "m-btn m-btn--primary-outlined sor-list__item-right-btn");
                        // The lambda captures the loop's item, so each button restores its own
                        // record.
                        builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCancelSaleout(item)));
                        builder.AddMarkupContent(42, "恢复售卖");
                        builder.CloseElement();
                        builder.CloseElement();

                        builder.CloseElement();
                    }
                }
            }
            else
            {
                builder.AddMarkupContent(43, "<div class=\"sor-list__empty\">暂未设置做法沽清</div>");
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 右侧：做法分类与做法列表
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "m-pd-panel__right sor-panel__right");

            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "sor-type__list");
            // Tabs render only when types exist. The "all" tab comes first and is selected when
            // RequestTypeId is 0.
            if (requestTypes != null && requestTypes.Count > 0)
            {
                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "class", selectedRequestType.RequestTypeId == 0 ? "selected" : "");
                builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickRequestType(null)));
                builder.AddMarkupContent(51, "全部");
                builder.CloseElement();

                foreach (var item in requestTypes)
                {
                    builder.OpenElement(52, "div");
                    builder.AddAttribute(53, "class", selectedRequestType.RequestTypeId == item.RequestTypeId ? "selected" : "");
                    builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickRequestType(item)));
                    builder.AddContent(55, item.RequestTypeName);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "sor-item__list j-mouse-y-scroll");
            // This id is what CalcPageInfo passes to getElementSizeById, so the two must stay in
            // step.
            builder.AddAttribute(58, "id", "request_list_" + Id);

            // The grid layout receives the spacing and card size computed by CalcPageInfo, read
            // from the fields on each render.
            RenderFragment<IVirtualList<BiRequestInfo>> layout = context => layoutBuilder =>
            {
                layoutBuilder.OpenComponent<VirtualGridLayout<BiRequestInfo>>(0);
                layoutBuilder.AddComponentParameter(1, "VirtualList", context);
                layoutBuilder.AddComponentParameter(2, "HorizontalSpacing", HorizontalSpacing);
                layoutBuilder.AddComponentParameter(3, "VerticalSpacing", VerticalSpacing);
                layoutBuilder.AddComponentParameter(4, "Mode", 1);
                layoutBuilder.AddComponentParameter(5, "ItemWidth", itemWidth);
                layoutBuilder.AddComponentParameter(6, "ItemHeight", itemHeight);
                layoutBuilder.AddComponentParameter(7, "OnFirstLoad", EventCallback.Factory.Create(this, ListFirstLoad));
                layoutBuilder.CloseComponent();
            };

            RenderFragment<BiRequestInfo> itemTemplate = context => itemBuilder =>
            {
                // Null entries are the padding that RefreshAsync appends.
                if (context is null)
                {
                    itemBuilder.AddMarkupContent(0, "<div class=\"w-100 h-100\"></div>");
                    return;
                }

                // Throws if colCount is not a key of scaleMaps; OnInitializedAsync only sets
                // values that are keys.
                var scale = scaleMaps[colCount];

                itemBuilder.OpenElement(1, "div");
                itemBuilder.AddAttribute(2, "class", "sor-item__card");
                // Example: itemWidth 200 with 4 columns (scale 1.25) gives a 160px box scaled up
                // to 200px, so the content is enlarged while the footprint matches the grid slot.
                itemBuilder.AddAttribute(3, "style", $"width:calc({itemWidth}px / {scale});height:calc({itemHeight}px / {scale});transform:scale({scale});transform-origin:left top");
                itemBuilder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickRequest(context)));

                itemBuilder.OpenElement(5, "span");
                itemBuilder.AddAttribute(6, "class", "sor-item__card-name");
                itemBuilder.AddContent(7, context.RequestName);
                itemBuilder.CloseElement();

                itemBuilder.OpenElement(8, "div");
                itemBuilder.AddAttribute(9, "class", "sor-item__tags");
                // Sold-out state is read from saleOutDatas at render time.
                if (IsSaleout(context))
                {
                    itemBuilder.AddMarkupContent(10, "<div class=\"b-product-tag b-product-tag-color b-product-tag-color--saleout\">售罄</div>");
                }
                itemBuilder.CloseElement();

                itemBuilder.CloseElement();
            };

            RenderFragment emptyTemplate = emptyBuilder =>
            {
                emptyBuilder.AddMarkupContent(0, "<div class=\"sor-item__empty\">暂无做法数据</div>");
            };

            builder.OpenComponent<VirtualList<BiRequestInfo>>(59);
            builder.AddComponentParameter(60, "ScrollTop", scrollTop);
            // Stores the offset without calling StateHasChanged; it is passed back as ScrollTop on
            // the next render.
            builder.AddComponentParameter(61, "ScrollTopChanged", EventCallback.Factory.Create<float>(this, value => { scrollTop = value; }));
            builder.AddComponentParameter(62, "VLayout", layout);
            builder.AddComponentParameter(63, "ItemTemplate", itemTemplate);
            builder.AddComponentParameter(64, "EmptyTemplate", emptyTemplate);
            // Captures the component instance during rendering; CalcPageInfo and RefreshAsync use
            // it once it is set.
            builder.AddComponentReferenceCapture(65, value => virtualList = (VirtualList<BiRequestInfo>)value);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
