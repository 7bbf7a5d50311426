/*
 * Shows a paged, virtualized grid of dish cards for the point-of-sale screens and filters it by
 * search text, category, display plan, label or promotion. GetOrderDishDatas supplies the data,
 * which is stored in _dishes and _dishTypes. BindData filters and pads it into _displayProducts,
 * InitPageInfo cuts the scroll height into fixed-height pages, and a VirtualList with a grid
 * layout draws the cards while the footer page component shows the page and moves between pages.
 * CalcDishPageInfo measures the list element through JavaScript and has to run before BindData and
 * InitPageInfo, because card size, spacing, padding and page height all come from that
 * measurement. This component redraws only while the shouldRender flag is set: most handlers clear
 * it, and only the mode switch, multi-select clicks and list refreshes raise it. Under the
 * sale-out parent, a batch mode collects selected dish keys and passes the matching dishes to the
 * parent to set or cancel sale-out.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.DebounceThrottle;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.Models.ViewModels.Dish;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using System.Linq.Expressions;
using static DALLALIN.RMS.POS.Pages.Components.DishDataListDishComp;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System.Linq;
using Blazor.Virtualization;

namespace DALLALIN.RMS.POS.Pages.Components
{
    /// <summary>
    /// CalcDishPageInfo fills the layout fields (spacing, card size, total height). BindData's
    /// padding, InitPageInfo and the render tree all read them, so a measurement should precede
    /// each rebuild.
    /// </summary>
    public class DishDataListDishComp : BaseModuleComp
    {
        /// <summary>
        /// The gap between cards is the root font size times this rate, truncated to whole pixels.
        /// A 16px root font gives (int)(16 × 0.3125) = 5px gaps, both across and down.
        /// </summary>
        private static readonly decimal HorizontalSpacingRate = 0.3125M;
        private static readonly decimal VerticalSpacingRate = 0.3125M;
        /// <summary>
        /// Holds the visual scale for each column count. BuildDishItem reads it with the indexer,
        /// so colCount must be one of these keys: 3, 4, 5, 6 or 8.
        /// </summary>
        private static readonly Dictionary<int, float> scaleMaps = new()
        {
            { 3, 1f },
            { 5, 1f },
            { 4, 1.25f },
            { 6, 0.83333333f },
            { 8, 0.625f }
        };
        /// <summary>
        /// -1 means nothing is selected. BindData treats only values above zero as a chosen
        /// category, so the 0 set by ClearSelectedType has the same effect.
        /// </summary>
        private long selectedBigTypeId = -1; // 选中的大类id
        private long selectedSmallTypeId = -1; // 选中的小类id

        /// <summary>
        /// Each Refresh replaces _dishTypes and _dishes as a whole from GetOrderDishDatas.
        /// _displayProducts is the filtered list, with its placeholder and padding cells, that goes
        /// to the virtual list.
        /// </summary>
        private List<BiDishTypeInfo> _dishTypes = [];
        private List<DishPriceModel> _dishes = [];
        private List<DishExtModel> _displayProducts = [];

        /// <summary>
        /// These defaults stay in place until CalcDishPageInfo gets a valid measurement. After that
        /// they hold pixel values derived from the list width and the root font size.
        /// </summary>
        private int HorizontalSpacing = 8;
        private int VerticalSpacing = 8;
        private int itemHeight = 100;
        private int itemWidth = 100;
        /// <summary>
        /// Columns per row. OnInitializedAsync may change it from the card-size setting or from
        /// FixedColumn. The card width, the page line count, the padding count and the card scale
        /// all depend on it.
        /// </summary>
        private int colCount = 5;

        /// <summary>
        /// These are set from the last category click. When there is no search text, they decide
        /// which filtering branch BindData takes.
        /// </summary>
        private bool isShowPlanType = false;
        private bool isActivityType = false;

        private VirtualList<DishExtModel>? virtualList;
        /// <summary>
        /// The visible list height in pixels from the last good measurement. It is the end of page
        /// 1 and also the height that InitPageInfo divides into whole lines.
        /// </summary>
        private int totalHeight = 0;
        /// <summary>
        /// The last measured width, height and root font size. CalcDishPageInfo runs the virtual
        /// list's JsInit again only when one of these changes, or when the previous JsInit did not
        /// report success.
        /// </summary>
        private int lastListWidth = 0;
        private int lastListHeight = 0;
        private decimal lastRootFontSize = 0;
        private bool virtualListJsInited = false;
        private DishDataListDishPageInfoComp? pageInfoComp;
        /// <summary>
        /// The scroll offset reported by the virtual list through ScrollTopChanged.
        /// CalcCurrentPageInfo turns it into a page number.
        /// </summary>
        private float scrollTop = 0;
        private bool isShowImg = false;
        private PosLocalConfigVModel localConfig = null!;
        private ShopSystemConfigVModel onlineConfig = null!;
        /// <summary>
        /// True when any payment type has a group coupon binding. Together with enabledGroupVerity,
        /// it decides whether the group-coupon action appears in the footer.
        /// </summary>
        private bool existsGroupBind = false; // 是否存在团购券相关的绑定
        private bool isMuiltSaleoutMode = false;
        /// <summary>
        /// Becomes true after the first render. Until then, OnParametersSetAsync ignores keyword
        /// changes.
        /// </summary>
        private bool hasRender = false;
        /// <summary>
        /// ShouldRender returns this flag, so after the first render this component redraws only
        /// while it is true. The Invoke calls clear it in their before delegates, and the paths
        /// that must redraw set it.
        /// </summary>
        private bool shouldRender = false;

        /// <summary>
        /// One entry per page, with pixel Start and End offsets into the scroll area. InitPageInfo
        /// rebuilds it, and the page navigation and scroll handlers search it by page number or
        /// offset.
        /// </summary>
        List<VirtualListPageInfo> pageInfos = [];
        private VirtualListPageInfo currentPage = new();

        [Parameter]
        public ParentContainerType ParentType { get; set; }
        [Parameter]
        public EventCallback<OrderOpeationEventArg> OnOpeationClick { get; set; }
        [Parameter]
        public EventCallback<string> SearchKeywordChanged { get; set; }
        [Parameter]
        public string SearchKeyword { get; set; } = string.Empty;
        /// <summary>
        /// Only BindData's display-plan branch reads this, so it must be set whenever a category
        /// click arrives with IsShowPlan true.
        /// </summary>
        [Parameter]
        public DishShowPlanVModel ShowPlanInfo { get; set; }
        /// <summary>
        /// Passed unchanged to every dish card. DisposeAsync clears it.
        /// </summary>
        [Parameter]
        public Func<GetDishOrderNumbersArg, decimal>? HasOrderNum { get; set; }
        /// <summary>
        /// 0 means the column count follows the local DishCardSize setting. Any other value sets
        /// the column count directly and must be a key of scaleMaps.
        /// </summary>
        [Parameter]
        public int FixedColumn { get; set; } = 0;
        [Parameter]
        public EventCallback<bool> OnMutilSelectStatusChanged { get; set; }
        [Parameter]
        public EventCallback<DishClickEventData> OnDishClick { get; set; }
        /// <summary>
        /// Refresh calls this through a null-forgiving operator, so the parent must supply it. It
        /// returns the dish types and the dishes together.
        /// </summary>
        [Parameter]
        public Func<Tuple<List<BiDishTypeInfo>, List<DishPriceModel>>>? GetOrderDishDatas { get; set; }
        [Parameter]
        public Func<bool>? IsEnabledGroupVerity { get; set; }
        [Parameter]
        public EventCallback<decimal> OnElecSaleStable { get; set; }
        [Parameter]
        public EventCallback<BatchSaleoutEventArgs> OnBatchSaleoutSave { get; set; }
        /// <summary>
        /// Used to move sold-out dishes to the end and passed to each card. When it is missing,
        /// BindData falls back to the flag on SaleoutCheckResult.Empty.
        /// </summary>
        [Parameter]
        public Func<DishPriceModel, SaleoutCheckResult>? CheckDishSaleout { get; set; }
        [Parameter]
        public bool ShowSpec { get; set; } = false;

        /// <summary>
        /// With no IsEnabledGroupVerity delegate, the group-coupon check counts as enabled.
        /// Otherwise the delegate is asked on every read, which happens each time the footer is
        /// built.
        /// </summary>
        private bool enabledGroupVerity
        {
            get
            {
                if (this.IsEnabledGroupVerity == null)
                {
                    return true;
                }
                return this.IsEnabledGroupVerity();
            }
        }

        private string searchText = string.Empty;
        /// <summary>
        /// Holds the keys from GetMutilSelectKey for dishes picked in batch sale-out mode. Because
        /// it is a set, clicking the same card again removes its key instead of adding a duplicate.
        /// </summary>
        private HashSet<string> mutilSelectedList = [];
        /// <summary>
        /// OnParametersSetAsync sends keyword changes through this throttle, created with 600,
        /// before it remeasures and rebinds.
        /// </summary>
        private IDebounceThrottle searchThrottle = DebounceThrottleFactory.CreateThrottle(600);

        public override async ValueTask DisposeAsync()
        {
            // Drops the reference to the parent's counting function before the base disposal runs.
            this.HasOrderNum = null;
            await base.DisposeAsync();
        }

        protected override bool ShouldRender()
        {
            // Blazor skips re-rendering when this returns false. The first render still happens,
            // and after that state changes stay hidden until some path sets shouldRender.
            return shouldRender;
        }


        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            try
            {
                // The local config is fetched once, by this device's serial, and kept for the
                // component's lifetime. Image mode, the search options and the footer buttons read
                // it, but BindData's often-ordered list reads the config again each time.
                this.localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
                this.onlineConfig = DataCache.Instance.OnlineConfig;
                this.existsGroupBind = DataCache.Instance.PaymentTypes.Any(t => t.ExtraVm?.GroupCouponIsBind ?? false);


                // The Other and DishOrderDish parents share the normal-card image setting, and
                // SnackOrderDish has its own. Any other parent type keeps images off.
                if (this.ParentType == ParentContainerType.Other || this.ParentType == ParentContainerType.DishOrderDish)
                {
                    this.isShowImg = this.localConfig.IsNormalDishCardShowProductImg;
                }
                else if (this.ParentType == ParentContainerType.SnackOrderDish)
                {
                    this.isShowImg = this.localConfig.IsSnackShowDishCardImgMode;
                }


                // Mapping: DishCardSize 1 gives 4 columns, 3 gives 6, and 4 gives 8. Any other
                // size keeps the default of 5 columns.
                if (this.FixedColumn == 0)
                {

                    if (this.localConfig.DishCardSize == 1)
                    {
                        this.colCount = 4;
                    }
                    else if (this.localConfig.DishCardSize == 3)
                    {
                        this.colCount = 6;
                    }
                    else if (this.localConfig.DishCardSize == 4)
                    {
                        this.colCount = 8;
                    }
                }
                else
                {
                    this.colCount = this.FixedColumn;
                }

            }
            catch (Exception ex)
            {
                // A failure here is only logged. The layout fields keep their defaults of 5
                // columns with no images.
                LogUtil.Error("菜品显示初始化失败", ex);
            }

        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Measuring needs the rendered list element. So the first size read and the first data
            // load wait until after the first render, and they run in that order.
            if (firstRender)
            {
                await this.Invoke(async () =>
                {
                    await this.CalcDishPageInfo();
                    await this.Refresh();
                });
            }

            // Set after every render. Only the first setting matters, to open OnParametersSetAsync
            // for keyword searches.
            this.hasRender = true;
        }

        private async Task CalcDishPageInfo()
        {
            // Any JS failure leaves the previous layout values in place, as does a blank result,
            // fewer than three parts, or a width, height or font that is not positive.
            string sizeInfo = null!;

            try
            {
                // The helper is expected to return "width,height,rootFontSize" for the list div.
                // That div's id is built from the same prefix and this.Id in BuildRenderTree, so
                // both must stay in step.
                sizeInfo = await this.JSRuntime.InvokeAsync<string>("getElementSizeById", "product_list_" + this.Id);
            }
            catch (JSException jsEx)
            {
                LogUtil.Error("获取菜品列表尺寸失败", jsEx);
                return;
            }

            if (string.IsNullOrWhiteSpace(sizeInfo))
            {
                return;
            }

            var ss = sizeInfo.Split(",");

            if (ss.Length < 3)
            {
                return;
            }

            var width = ss[0].ToDecimal().ToInt();

            var height = ss[1].ToDecimal().ToInt();

            var rootFontSize = ss[2].ToDecimal();

            if (width <= 0 || height <= 0 || rootFontSize <= 0)
            {
                return;
            }

            // Both gaps scale with the root font. At 16px they are 5px each, and at 20px they are
            // (int)6.25 = 6px.
            this.HorizontalSpacing = (int)(rootFontSize * HorizontalSpacingRate);
            this.VerticalSpacing = (int)(rootFontSize * VerticalSpacingRate);
            this.totalHeight = height;

            // The card width shares the row width after the gaps between columns. For example,
            // 800px wide with 5 columns and 5px gaps gives (800 − 5 × 4) / 5 = 156px.
            itemWidth = (int)((width - (HorizontalSpacing * (colCount - 1))) / (colCount * 1M));
            // The height keeps a 0.756 ratio to the width, truncated. A 156px-wide card is
            // (int)117.936 = 117px tall.
            itemHeight = (int)(itemWidth * (decimal)(7.56 / 10));

            // JsInit runs again when the virtual list has not yet reported a successful init, or
            // when the width, height or root font changed since the last measurement. That keeps
            // the JavaScript side in line with the current layout.
            bool jsInitRefresh = false;
            if (!this.virtualListJsInited)
            {
                jsInitRefresh = true;
            }
            else if (width != lastListWidth || height != lastListHeight || rootFontSize != lastRootFontSize)
            {
                jsInitRefresh = true;
            }

            // These are stored after the decision, so the next call compares against this
            // measurement whether or not JsInit ran.
            lastListWidth = width;
            lastListHeight = height;
            lastRootFontSize = rootFontSize;
            if (jsInitRefresh)
            {
                // Before the component reference is captured there is nothing to initialize.
                // virtualListJsInited then stays false, so a later measurement tries again.
                if (this.virtualList != null)
                {
                    virtualListJsInited = await this.virtualList.JsInit();
                }
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            // searchText holds the keyword last applied. Only a SearchKeyword that differs from it
            // can start a new search.
            if (this.searchText != SearchKeyword)
            {
                //直接在输入框输入的文字需要先赋值给searchText，因为输入框不会触发SearchKeyword的改变
                if (this.SearchKeyword.IsNullOrWhiteSpace() && searchText.IsNullOrWhiteSpace())
                {
                    // Two blank values differ only in whitespace, so the list is not filtered
                    // again.
                    return;
                }

                // Before the first render the keyword is not copied. The mismatch remains, and the
                // search runs on a later parameter update after rendering.
                if (hasRender)
                {
                    this.searchText = this.SearchKeyword;

                    // The list is measured first because card size affects the padding count and
                    // the page heights that DoSearchProduct builds.
                    await this.searchThrottle.ExecuteAsync(async () =>
                    {
                        await this.CalcDishPageInfo();
                        await DoSearchProduct();
                    });
                }

            }
        }

        private async Task SaleoutManage()
        {
            // If the parent supplied no handler, nothing is raised.
            if (OnOpeationClick.HasDelegate)
            {
                await OnOpeationClick.InvokeAsync(new OrderOpeationEventArg() { EventType = OrderOpeationEventType.SaleoutManage });
            }
        }

        /// <summary>
        /// 点击【团购验券】
        /// </summary>
        /// <returns></returns>
        private async Task ThirdGroupPayOrderDish()
        {
            if (OnOpeationClick.HasDelegate)
            {
                await OnOpeationClick.InvokeAsync(new OrderOpeationEventArg() { EventType = OrderOpeationEventType.ThirdGroupPayOrderDish });
            }
        }

        /// <summary>
        /// 切换可批量沽清模式
        /// </summary>
        /// <returns></returns>
        private async Task OnSwitchMuiltSaleoutMode()
        {
            // The same method enters and leaves batch mode. Both directions clear the selection
            // and tell the parent the new mode.
            this.isMuiltSaleoutMode = !this.isMuiltSaleoutMode;

            this.shouldRender = true;
            try
            {
                // shouldRender is raised first so that this redraw of the footer buttons goes
                // through. It stays true afterwards unless an exception resets it.
                this.StateHasChanged();//按钮变了有可能多渲染一次没有影响
                this.mutilSelectedList?.Clear();
                if (this.OnMutilSelectStatusChanged.HasDelegate)
                {
                    await this.OnMutilSelectStatusChanged.InvokeAsync(this.isMuiltSaleoutMode);
                }
            }
            catch
            {
                // Any exception from the redraw or the parent callback is swallowed. Its only
                // effect is to stop further renders.
                this.shouldRender = false;
            }

        }

        /// <summary>
        /// 批量取消沽清
        /// </summary>
        /// <returns></returns>
        private Task OnMuiltCancelSaleout()
        {
            // Runs inside Invoke with the default options, unlike the list handlers, which pass a
            // before delegate that clears shouldRender.
            return this.Invoke(async () =>
            {
                //批量沽清模式下才能点击
                if (!this.isMuiltSaleoutMode)
                {
                    return;
                }

                // An empty selection shows the same message as a selection that matches no loaded
                // dish.
                if (this.mutilSelectedList.IsNullOrEmpty())
                {
                    await this.AlertDialog.ShowErrorMessage("请选择菜品");
                    return;
                }

                // Keys are matched against the current _dishes. A selected key whose dish is no
                // longer loaded after a Refresh is skipped. The query is lazy, so both Any and
                // ToList evaluate it.
                var selectedDishes = this._dishes.Where(t => this.mutilSelectedList.Contains(GetMutilSelectKey(t)));

                if (!selectedDishes.Any())
                {
                    await this.AlertDialog.ShowErrorMessage("请选择菜品");
                    return;
                }
                BatchSaleoutEventArgs ev = new BatchSaleoutEventArgs();
                ev.Result = false;//赋值false，这样在回调前点X按钮的话值就不会有问题
                // Without a parent handler, Result stays false, so batch mode and its selection
                // remain.
                if (this.OnBatchSaleoutSave.HasDelegate)
                {
                    ev.IsCancelSaleout = true;//false设置沽清，true取消沽清
                    ev.Dishes = selectedDishes.ToList();
                    await this.OnBatchSaleoutSave.InvokeAsync(ev);
                }

                // Only a confirmed result leaves batch mode. Because batch mode was on, the toggle
                // switches it off and empties the selection.
                if (ev.Result)
                {
                    await OnSwitchMuiltSaleoutMode();
                }
            });
        }

        /// <summary>
        /// 批量设置沽清
        /// </summary>
        /// <returns></returns>
        private Task OnMuiltSaveSaleout()
        {
            // Follows the same flow as OnMuiltCancelSaleout. The only difference is that the event
            // goes out with IsCancelSaleout false.
            return this.Invoke(async () =>
            {
                //批量沽清模式下才能点击
                if (!this.isMuiltSaleoutMode)
                {
                    return;
                }

                if (this.mutilSelectedList.IsNullOrEmpty())
                {
                    await this.AlertDialog.ShowErrorMessage("请选择菜品");
                    return;
                }

                var selectedDishes = this._dishes.Where(t => this.mutilSelectedList.Contains(GetMutilSelectKey(t)));

                if (!selectedDishes.Any())
                {
                    await this.AlertDialog.ShowErrorMessage("请选择菜品");
                    return;
                }

                BatchSaleoutEventArgs ev = new BatchSaleoutEventArgs();
                ev.Result = false;//赋值false，这样在回调前点X按钮的话值就不会有问题
                if (this.OnBatchSaleoutSave.HasDelegate)
                {
                    ev.IsCancelSaleout = false;//false设置沽清，true取消沽清
                    ev.Dishes = selectedDishes.ToList();
                    await this.OnBatchSaleoutSave.InvokeAsync(ev);
                }

                if (ev.Result)
                {
                    await OnSwitchMuiltSaleoutMode();
                }
            });
        }

        private async Task DoSearchProduct()
        {
            // Rebinds and rebuilds pages from the current measurement without measuring again.
            // Callers that need fresh sizes call CalcDishPageInfo first, as the keyword path does.
            await this.Invoke(async () =>
            {
                await this.BindData();
                await this.InitPageInfo();
            }, before: () =>
            {
                this.shouldRender = false;
                return Task.CompletedTask;
            }//实际上菜品列表会触发渲染导致重复渲染，所以搜索的时候不需要刷新当前界面
            );
        }

        private async Task BindData()
        {

            // Starts from every loaded dish and narrows the list with lazy Where calls. Nothing is
            // evaluated until the foreach below enumerates tempDishes.
            IEnumerable<DishPriceModel> tempDishes = this._dishes.AsEnumerable();
            //搜索
            if (!this.searchText.IsNullOrWhiteSpace())
            {
                // When search text is present it takes precedence: the category, display-plan and
                // activity selections are ignored completely.
                var keyword = this.searchText.Trim();

                // Each enabled search option ORs one more clause onto this expression. Text
                // clauses are case-insensitive substring checks in the current culture.
                Expression<Func<DishPriceModel, bool>>? searchExpression = null;

                if (this.localConfig.IsDishSearchName)
                {
                    searchExpression = obj => obj.Dish.DishName.Contains(keyword, StringComparison.CurrentCultureIgnoreCase);
                }

                if (this.localConfig.IsDishSearchInitial)
                {
                    if (searchExpression != null)
                    {
                        searchExpression = searchExpression.Or(obj => CommonUtil.ToFirstChineseSpell(obj.Dish.DishName).Contains(keyword, StringComparison.CurrentCultureIgnoreCase));
                    }
                    else
                    {
                        searchExpression = obj => CommonUtil.ToFirstChineseSpell(obj.Dish.DishName).Contains(keyword, StringComparison.CurrentCultureIgnoreCase);
                    }
                }

                if (this.localConfig.IsDishSearchName)
                {
                    if (searchExpression != null)
                    {
                        searchExpression = searchExpression.Or(obj => obj.Dish.MnemonicCode.Contains(keyword, StringComparison.CurrentCultureIgnoreCase));
                    }
                    else
                    {
                        searchExpression = obj => obj.Dish.MnemonicCode.Contains(keyword, StringComparison.CurrentCultureIgnoreCase);
                    }
                }

                if (this.localConfig.IsDishSearchAlias)
                {
                    if (searchExpression != null)
                    {
                        searchExpression = searchExpression.Or(obj => obj.Dish.DishAlias.Contains(keyword, StringComparison.CurrentCultureIgnoreCase));
                    }
                    else
                    {
                        searchExpression = obj => obj.Dish.DishAlias.Contains(keyword, StringComparison.CurrentCultureIgnoreCase);
                    }
                }


                if (this.localConfig.IsDishSearchPrice)
                {
                    // The keyword counts as a price only if it parses to a positive decimal. For
                    // example, "12" also matches any dish with a spec whose sale price is exactly
                    // 12, while "0" or "abc" add no price clause.
                    var price = TryConvertUtil.ToDecimal(keyword, 0M);
                    if (price > 0)
                    {
                        if (searchExpression != null)
                        {
                            searchExpression = searchExpression.Or(obj => obj.Specs.Any(p => obj.GetSaleInfo(p).SalePrice == price));
                        }
                        else
                        {
                            searchExpression = obj => obj.Specs.Any(p => obj.GetSaleInfo(p).SalePrice == price);
                        }
                    }
                }

                if (this.localConfig.IsDishSearchSerial)
                {
                    if (searchExpression != null)
                    {
                        searchExpression = searchExpression.Or(obj => obj.Dish.DishSerial.Contains(keyword, StringComparison.CurrentCultureIgnoreCase));
                    }
                    else
                    {
                        searchExpression = obj => obj.Dish.DishSerial.Contains(keyword, StringComparison.CurrentCultureIgnoreCase);
                    }
                }

                // With every search option off, a non-blank keyword matches nothing rather than
                // everything.
                if (searchExpression == null)
                {
                    tempDishes = new List<DishPriceModel>();
                }
                else
                {
                    // The combined expression is compiled into a delegate and run in memory
                    // against the loaded dishes.
                    tempDishes = tempDishes.Where(searchExpression.Compile());
                }
            }
            else if (!this.isShowPlanType)  //非方案显示类型
            {
                // In this branch, ids below int.MaxValue are ordinary big selections. Larger ids
                // are either a big category found in _dishTypes or a dish label.
                var isHasCategory = false;//是否显示有菜品
                BiDishTypeInfo bigCategory = null!;
                BiDishTypeInfo smallCategory = null!;

                if (this.selectedBigTypeId > 0)
                {
                    if (this.selectedBigTypeId < int.MaxValue)//传统大类
                    {
                        // Among ids below int.MaxValue, only the package, promotion and
                        // often-ordered ids filter here. Any other such id still sets
                        // isHasCategory and leaves bigCategory null, so only the small-type filter
                        // further down can narrow the list.
                        isHasCategory = true;
                        //套餐菜
                        if (this.selectedBigTypeId == LocalData.DEFAULT_PACKAGE_CATEGORY_ID)
                        {
                            // Package dishes are those whose DishProperty is SetDish or later in
                            // the enum's order.
                            tempDishes = tempDishes.Where(o => o.Dish.DishProperty >= SetDishProperty.SetDish);
                        }
                        else if (this.selectedBigTypeId == LocalData.DEFAULT_PROMO_CATEGORY_ID)
                        {
                            // Keeps dishes with at least one promo activity. A null activity list
                            // counts as none.
                            tempDishes = tempDishes.Where(o => o.PromoActivites?.Count > 0);
                        }
                        else if (this.selectedBigTypeId == LocalData.DEFAULT_OFTEN_CATEGORY_ID)
                        {
                            // The often-ordered ids are read from config on every bind, so changes
                            // saved through AddOftenDishes show on the next bind. Snack and
                            // standard parents use separate lists.
                            List<long> setDishIds = new List<long>();
                            if (this.ParentType == ParentContainerType.SnackOrderDish)
                            {
                                setDishIds = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()).SnackOftenDishIds;
                            }
                            else
                            {
                                setDishIds = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()).StandardOftenDishIds;
                            }
                            if (setDishIds == null)
                            {
                                setDishIds = [];
                            }
                            tempDishes = tempDishes.Where(t => setDishIds.Contains(t.Dish.DishId));
                            if (this.selectedSmallTypeId > 0)
                            {
                                tempDishes = tempDishes.Where(t => t.Dish.DishTypeId == this.selectedSmallTypeId);
                            }
                            // Keeps the configured order. With ids [30, 10, 20], the dishes appear
                            // as 30, 10, 20, and the add-button placeholder is put in front of
                            // them later.
                            tempDishes = tempDishes.OrderBy(t => setDishIds.IndexOf(t.Dish.DishId));
                        }
                    }
                    else if ((bigCategory = this._dishTypes.Find(t => t.DishTypeId == this.selectedBigTypeId)) == null)//是标签大类
                    {
                        // Reached when an id of int.MaxValue or above is not a big category in
                        // _dishTypes. It is then treated as a label, and only the label's dish ids
                        // are kept.
                        isHasCategory = true;
                        var labelDishIds = Business.BaseDataCache.DishLabelMatchHelper.GetLabelDishIds(this.selectedBigTypeId);
                        tempDishes = tempDishes.Where(o => labelDishIds.Contains(o.Dish.DishId));
                    }
                }

                //小类筛选
                if (selectedSmallTypeId > 0 && !isActivityType)//非活动类型
                {
                    // In activity mode the small id refers to a promotion, not a dish type, so it
                    // is not looked up among the types.
                    smallCategory = _dishTypes.Find(t => t.DishTypeId == selectedSmallTypeId);
                }

                //有大类选中
                if (bigCategory != null)
                {
                    //有传统大类
                    if (!isHasCategory)
                    {
                        //大类不是全部 则匹配大类父级下的菜品
                        if (bigCategory.DishTypeId > 0)
                        {
                            //未选中小类 显示大类所有菜品
                            if (smallCategory == null || smallCategory.DishTypeId == 0)
                            {
                                //菜品匹配大类的所有父级
                                tempDishes = tempDishes.Where(t => t.DishType.ParentId == bigCategory.DishTypeId);
                            }
                            else
                            {
                                // Reached only for a big id of int.MaxValue or above that was
                                // found in _dishTypes. A chosen small type keeps exactly that dish
                                // type. Otherwise, if the big id is above zero, dishes whose
                                // type's ParentId equals the big id are kept.
                                tempDishes = tempDishes.Where(obj => obj.Dish.DishTypeId == smallCategory.DishTypeId);
                            }
                        }
                        //大类是全部 小类有选中
                        else if (smallCategory!=null && smallCategory.DishTypeId > 0)
                        {
                            //大类选择全部 则匹配小类的父级菜品
                            tempDishes = tempDishes.Where(obj => obj.Dish.DishTypeId == smallCategory.DishTypeId);
                        }
                    }
                }
                else
                {
                    //如果是活动类型 则8800是全部不用过滤
                    if(!isActivityType && smallCategory != null && smallCategory.DishTypeId > 0)
                    {
                        // Without a big category, a plain small type keeps only dishes of that
                        // type.
                        tempDishes = tempDishes.Where(obj => obj.Dish.DishTypeId == smallCategory.DishTypeId);
                    }

                    if(isActivityType && this.selectedSmallTypeId > 0)
                    {
                        // In activity mode, a dish stays when any of its promo activities has the
                        // selected small id. A dish with a null activity list is dropped.
                        tempDishes = tempDishes.Where(t => t.PromoActivites?.Any(p => p.Id == selectedSmallTypeId) == true);
                    }
                }
            }
            else//方案显示类型
            {
                // In the display-plan branch, package and promotion ids filter as in the other
                // branch. Larger ids take a plan show type's dish ids, or a label's dish ids when
                // no show type matches.
                var isHasCategory = false;
                if (this.selectedBigTypeId > 0)
                {
                    if (this.selectedBigTypeId < int.MaxValue)//传统大类
                    {
                        isHasCategory = true;
                        //套餐菜
                        if (this.selectedBigTypeId == LocalData.DEFAULT_PACKAGE_CATEGORY_ID)
                        {
                            tempDishes = tempDishes.Where(o => o.Dish.DishProperty >= SetDishProperty.SetDish);
                        }
                        else if (this.selectedBigTypeId == LocalData.DEFAULT_PROMO_CATEGORY_ID)
                        {
                            tempDishes = tempDishes.Where(o => o.PromoActivites?.Count > 0);
                        }
                    }
                    else
                    {
                        HashSet<long> typeDishIds;
                        var showPlanType = this.ShowPlanInfo.ShowTypes.FirstOrDefault(t => t.ShowTypeId == this.selectedBigTypeId);
                        if (showPlanType != null)
                            typeDishIds = showPlanType.DishIds;
                        else//标签
                            typeDishIds = Business.BaseDataCache.DishLabelMatchHelper.GetLabelDishIds(this.selectedBigTypeId);

                        tempDishes = tempDishes.Where(obj => typeDishIds.Contains(obj.Dish.DishId));
                    }
                }

                // The small selection applies only when the big id was not below int.MaxValue.
                // That is when no big type was chosen, or when it came from the plan or a label.
                // An unknown small id leaves the list unchanged.
                if (!isHasCategory && selectedSmallTypeId > 0)
                {
                    var showPlanType = this.ShowPlanInfo.ShowTypes.FirstOrDefault(t => t.ShowTypeId == this.selectedSmallTypeId);
                    if (showPlanType != null)
                        tempDishes = tempDishes.Where(obj => showPlanType.DishIds.Contains(obj.Dish.DishId));
                }
            }


            var displayProducts = new List<DishExtModel>();

            // Enumerating here runs all the filters. Each dish is wrapped with a click handler
            // that either toggles its batch selection or forwards the click to the parent.
            foreach (var item in tempDishes)
            {
                var dish = new DishExtModel();
                dish.Product = item;
                dish.ClickAction = async (product) =>
                {
                    if (this.isMuiltSaleoutMode)
                    {
                        // Toggling uses the same key that BuildDishItem checks, so each card's
                        // selected state follows the set.
                        var key = GetMutilSelectKey(product);

                        // shouldRender is raised only for this StateHasChanged, so the selected
                        // count and the card state redraw. It is then lowered again.
                        this.shouldRender = true;
                        if (this.mutilSelectedList.Contains(key))
                        {
                            this.mutilSelectedList.Remove(key);
                        }
                        else
                        {
                            this.mutilSelectedList.Add(key);
                        }
                        this.StateHasChanged();
                        this.shouldRender = false;
                    }
                    else
                    {
                        // In normal mode, a click forwards one unit of the dish to the parent
                        // without redrawing this component.
                        shouldRender = false;
                        if (this.OnDishClick.HasDelegate)
                        {
                            await this.OnDishClick.InvokeAsync(new DishClickEventData { Dish = product, Num = 1 });
                        }
                    }
                };
                displayProducts.Add(dish);
            }
            //沽清菜品排到最后
            if (this.ParentType == ParentContainerType.DishOrderDish || this.ParentType == ParentContainerType.SnackOrderDish)
            {
                // Sold-out dishes move to the end and all others keep their order. OrderBy
                // computes each key once, in source order, and sorts stably. So [A, B sold out, C]
                // gets keys 1, int.MaxValue, 3 and becomes A, C, B.
                if (this.onlineConfig.AutoArrangeSoldOutDishesToEnd == 1)
                {
                    var idx = 0;
                    displayProducts = displayProducts.OrderBy(dish =>
                    {
                        idx++;
                        if (this.CheckDishSaleout?.Invoke(dish.Product)?.IsSaleout ?? SaleoutCheckResult.Empty.IsSaleout)
                        {
                            return int.MaxValue;
                        }
                        return idx;
                    }).ToList();
                }
            }

            //如果选中的是常点菜，则在第一个单推荐位数据
            if (this.selectedBigTypeId == LocalData.DEFAULT_OFTEN_CATEGORY_ID)
            {
                // The placeholder has no dish, only the often-ordered type id, which BuildDishItem
                // draws as the add button. It is inserted before the empty check, so this view is
                // never empty and always gets padding.
                displayProducts.Insert(0, new DishExtModel { Product = new DishPriceModel() { DishType = new DishTypeModel { DishTypeId = LocalData.DEFAULT_OFTEN_CATEGORY_ID } } });
            }

            this._displayProducts = displayProducts;

            //容器会出现纵向滚动条，当最后一页滚动条和卡片重叠时，减少最后一行的宽度平摊在每个卡片上，这样就能避免触发scroll事件；
            //处理办法是增加两行空的卡片； 经过来回测试，第2页的最后一行仍会出现滚动条; 再增加一行也会出现在第二页的最后一行出现滚动条，再增加一行才不会出现在最后一行滚动条的情况了
            //所以第1行之前也有来回抖动了两次，因此增加2 *  colCount个空卡片
            //如果是第1页，因为debugger会出现白屏的情况，但实际仍然正常，如果把画布拉大一点或者来回操作几次就会正确显示，为了稳定正确性+0个空卡片
            if (!displayProducts.IsNullOrEmpty())
            {
                // Appends 2 × colCount blank cells, for example 10 cells for 5 columns. They have
                // no product and render as empty space. InitPageInfo subtracts these two rows when
                // it counts pages.
                for (var i = 0; i < colCount * 2; i++)
                {
                    this._displayProducts.Add(new DishExtModel());
                }
            }
            await Task.CompletedTask;
        }

        private string GetMutilSelectKey(DishPriceModel dish)
        {
            // Without specs, the key is the dish id alone, such as "1001". With ShowSpec it is the
            // id plus the default spec id, such as "1001_3", or "1001_" when there is no default
            // spec. Keys made in one mode never match the other.
            if (this.ShowSpec == false)
            {
                return dish.Dish.DishId.ToString();
            }
            else
            {
                return $"{dish.Dish.DishId}_{dish.DefaultSpecSaleInfo?.Spec?.SpecId}";
            }
        }

        private VirtualListPageInfo InitCurrentPage()
        {
            // Page 1 runs from 0 to the last measured visible height.
            return new VirtualListPageInfo() { Page = 1, Start = 0, End = this.totalHeight };
        }
        private void ListFirstLoad()
        {
            // The grid layout's OnFirstLoad calls this. It shows the current page against the
            // existing page list without recomputing it, and always reports at least one page.
            this.pageInfoComp?.Refresh(currentPage.Page, pageInfos.Count == 0 ? 1 : pageInfos.Count);
        }

        private async Task InitPageInfo()
        {
            this.currentPage = InitCurrentPage();

            // The line count includes the padding rows. For example, 23 dishes plus 10 padding
            // cells at 5 columns give Ceiling(33 / 5) = 7 lines.
            var lines = (int)Math.Ceiling(this._displayProducts.Count * 1M / this.colCount);

            pageInfos = [];

            if (lines > 0)
            {
                // Without a measured height no pages are built. The footer then shows page 1 of 1.
                if (this.totalHeight > 0)
                {
                    // A page holds only whole lines. For example, a 600px height with 117px cards
                    // and 5px gaps gives 122px per line, Floor(600 / 122) = 4 lines, and 488px per
                    // page, so page 2 starts at 488.
                    var perLineHeight = itemHeight + VerticalSpacing;

                    var pageLines = (int)Math.Floor(this.totalHeight * 1M / perLineHeight);
                    var perPageHeight = pageLines * perLineHeight;

                    // A height shorter than one line gives zero lines per page. Returning here
                    // also skips the footer update and the item refresh below, so the list keeps
                    // its previous items.
                    if (perPageHeight <= 0)
                    {
                        return;
                    }
                    // Page count is Ceiling(real lines / pageLines), so a part-filled last page is
                    // kept. The two padding rows added in BindData are left out, so they never add
                    // a page of their own: 6 real lines at 5 lines per page give 2 pages, 5 give 1.
                    var pageCount = (int)Math.Ceiling((lines - 2) * 1M / pageLines);

                    pageInfos = [];
                    for (var i = 1; i <= pageCount; i++)
                    {
                        // Pages are laid end to end with no overlap. Page i starts at (i − 1) ×
                        // perPageHeight, which is the offset the navigation handlers scroll to.
                        var pageInfo = new VirtualListPageInfo() { Page = i, Start = (i - 1) * perPageHeight };
                        pageInfo.End = pageInfo.Start + perPageHeight;
                        this.pageInfos.Add(pageInfo);
                    }
                }
            }

            // The cards are redrawn by refreshing the virtual list with the new items.
            // shouldRender is raised so that this component's own StateHasChanged also takes
            // effect.
            this.pageInfoComp?.Refresh(currentPage.Page, pageInfos.Count == 0 ? 1 : pageInfos.Count);
            if (this.virtualList != null)
            {
                await this.virtualList.RefreshItems(this._displayProducts);
                shouldRender = true;
                StateHasChanged();
            }
        }

        public void CalcCurrentPageInfo()
        {
            // Picks the last page whose range holds the scroll offset, allowing 3px of slack
            // before each start. For example, at 486 with 488px pages, page 1 (0–488) and page 2
            // (488 from 485 with slack) both match, and page 2 wins.
            var currentScrollTop = (int)scrollTop;
            var tempPageInfo = this.pageInfos.LastOrDefault(t => t.End >= currentScrollTop && t.Start - 3 <= currentScrollTop);
            // The footer is refreshed only when the page number actually changes, not on every
            // scroll report.
            if (tempPageInfo != null && tempPageInfo.Page != this.currentPage.Page)
            {
                this.currentPage = tempPageInfo;
                this.pageInfoComp?.Refresh(currentPage.Page, pageInfos.Count == 0 ? 1 : pageInfos.Count);
            }
        }

        /// <summary>
        /// 响应回车键
        /// </summary>
        /// <returns></returns>
        public async Task OnEnter()
        {
            // Completes at once without acting on the key.
            await Task.CompletedTask;
        }
        public List<DishPriceModel> Dishes
        {
            get
            {
                // Returns the current list reference. Refresh replaces that list, so a caller must
                // read the property again to see new data.
                return _dishes;
            }
        }

        public async Task ClearSelectedType()
        {
            // Measures again, then resets both selections to 0 without rebinding, so the shown
            // list stays until the next bind. BindData treats 0 as no selection.
            await this.CalcDishPageInfo();
            this.selectedBigTypeId = 0;
            selectedSmallTypeId = 0;
        }
        /// <summary>
        ///  分类点击事件
        /// </summary>
        /// <param name="dishType">选中的两级分类</param>
        public async Task OnSelectDishType(DishTypeClickArg dishType)
        {

            // Clicks that arrive before any dishes are loaded are ignored.
            if (_dishes.IsNullOrEmpty())
                return;
            //如果点击的分类和当前分类相同则不执行操作
            if (dishType.BigDishTypeId == this.selectedBigTypeId && dishType.SmallDishTypeId == this.selectedSmallTypeId)
            {
                // Clicking the current selection again only re-initializes the JavaScript side of
                // the list. Nothing is rebound and the page does not change.
                if (this.virtualList != null)
                {
                    await this.virtualList.JsInit();
                }
                return;
            }

            await this.Invoke(async () =>
            {
                // The selection and its mode flags are stored before measuring and binding,
                // because BindData reads all four.
                this.selectedBigTypeId = dishType.BigDishTypeId;
                this.selectedSmallTypeId = dishType.SmallDishTypeId;
                this.isShowPlanType = dishType.IsShowPlan;
                this.isActivityType = dishType.IsActivity;

                await this.CalcDishPageInfo();
                await this.BindData();
                await this.InitPageInfo();
            }, before: () =>
            {
                shouldRender = false;
                return Task.CompletedTask;
            }//实际上菜品列表会触发渲染导致重复渲染，所以这里不需要刷新当前界面
            );
        }

        bool hasSetDishes = false;
        public async Task Refresh()
        {
            await this.Invoke(async () =>
            {
                // The parent's data replaces both lists. All current filters are then applied
                // again to the new dishes.
                var info = this.GetOrderDishDatas!.Invoke();
                this._dishTypes = info.Item1;
                this._dishes = info.Item2;
                await this.CalcDishPageInfo();
                await this.BindData();
                // The first load builds pages. Later refreshes only swap the items, so the current
                // page and the page list stay as they were even if the item count changed.
                if (!hasSetDishes)
                {
                    await this.InitPageInfo();
                    hasSetDishes = true;
                }
                else if (this.virtualList != null)
                {
                    await this.virtualList.RefreshItems(this._displayProducts);
                    shouldRender = true;
                }
            }, before: () =>
            {
                shouldRender = false;
                return Task.CompletedTask;
            }//实际上菜品列表会触发渲染导致重复渲染，所以这里不需要刷新当前界面
            );
        }

        private async Task OnPrevPage()
        {
            await this.Invoke(async () =>
            {
                // currentPage is reset to page 1 if it is null. Stepping before page 1 finds no
                // entry and does nothing.
                if (this.currentPage == null)
                {
                    this.currentPage = this.InitCurrentPage();
                }
                var pageInfo = this.pageInfos.FirstOrDefault(t => t.Page == currentPage.Page - 1);
                if (pageInfo != null)
                {
                    this.currentPage = pageInfo;
                    this.pageInfoComp?.Refresh(currentPage.Page, pageInfos.Count == 0 ? 1 : pageInfos.Count);
                    // This assumes the virtual list has been captured. It scrolls the list to the
                    // page's pixel Start after updating the footer.
                    await this.virtualList!.ScrollToAsync(currentPage.Start);
                }
            }, before: () =>
            {
                shouldRender = false;
                return Task.CompletedTask;
            }//实际上菜品列表会触发渲染导致重复渲染，所以上下页的时候不要刷新当前界面
        );
        }

        private async Task OnNextPage()
        {
            await this.Invoke(async () =>
            {
                if (this.currentPage == null)
                {
                    this.currentPage = this.InitCurrentPage();
                }
                // Mirrors OnPrevPage one page forward. Past the last page no entry is found and
                // nothing happens.
                var pageInfo = this.pageInfos.FirstOrDefault(t => t.Page == currentPage.Page + 1);
                if (pageInfo != null)
                {
                    this.currentPage = pageInfo;

                    this.pageInfoComp?.Refresh(currentPage.Page, pageInfos.Count == 0 ? 1 : pageInfos.Count);

                    await this.virtualList!.ScrollToAsync(currentPage.Start);
                }
            }, before: () =>
            {
                shouldRender = false;
                return Task.CompletedTask;
            }//实际上菜品列表会触发渲染导致重复渲染，所以上下页的时候不要刷新当前界面
);
        }

        private async Task GotoPage(int page)
        {
            await this.Invoke(async () =>
                {
                    // A page number outside the built pages is ignored.
                    var pageInfo = this.pageInfos.FirstOrDefault(t => t.Page == page);
                    if (pageInfo != null)
                    {
                        this.currentPage = pageInfo;
                        this.pageInfoComp?.Refresh(currentPage.Page, pageInfos.Count == 0 ? 1 : pageInfos.Count);
                        await this.virtualList!.ScrollToAsync(currentPage.Start);
                    }
                }, before: () =>
                {
                    shouldRender = false;
                    return Task.CompletedTask;
                }//实际上菜品列表会触发渲染导致重复渲染，所以跳转页的时候不要刷新当前界面
);
        }

        internal async Task CategorySettingChanged()
        {
            // StateHasChanged here redraws only if shouldRender is true at that moment. The page
            // list is then rebuilt from a fresh measurement using the existing items, without
            // rebinding.
            this.StateHasChanged();
            await this.CalcDishPageInfo();
            await this.InitPageInfo();
        }

        /// <summary>
        /// 增加常点菜
        /// </summary>
        private async Task AddOftenDishes()
        {
            await this.Invoke(async () =>
            {
                // The dialog gets 1 for the snack parent and 0 otherwise. This is the same split
                // BindData uses between SnackOftenDishIds and StandardOftenDishIds.
                var dialogOption = new DialogCompOption
                {
                    Title = "添加常点菜",
                    ComponentParamters = new Dictionary<string, object?>
                    {
                        ["OrderType"] = this.ParentType == ParentContainerType.SnackOrderDish ? 1 : 0
                    }
                };
                var result = await this.AlertDialog.ShowDialog<SetOftenOrderDishDialog, DialogResult>(dialogOption);
                // Only a Yes result rebinds, which reads the often-ordered ids from config again.
                if (result == DialogResult.Yes)
                {
                    await this.DoSearchProduct();
                }
            });
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed by source position for Blazor's diffing. Each number must
            // keep pointing at the same structure, and none may be reused when the tree is edited.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dish-product");
            builder.AddAttribute(2, "data-flag", "DishDataListDishComp");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "dish-product__scroll j-mouse-y-scroll");
            // CalcDishPageInfo passes this same id to getElementSizeById, so changing it breaks
            // every measurement.
            builder.AddAttribute(5, "id", "product_list_" + this.Id);
            builder.OpenComponent<VirtualList<DishExtModel>>(6);
            builder.AddComponentParameter(7, "ScrollTop", this.scrollTop);
            // Each scroll report is stored and mapped to a page, so the footer's page number
            // follows manual scrolling as well as the buttons.
            builder.AddComponentParameter(8, "ScrollTopChanged", EventCallback.Factory.Create<float>(this, value =>
            {
                this.scrollTop = value;
                this.CalcCurrentPageInfo();
            }));
            // The grid layout gets the measured spacing and card size on every render of this
            // component. It must therefore render after CalcDishPageInfo changes them for the new
            // sizes to apply.
            builder.AddComponentParameter(9, "VLayout", (RenderFragment<IVirtualList<DishExtModel>>)(context => layoutBuilder =>
            {
                layoutBuilder.OpenComponent<VirtualGridLayout<DishExtModel>>(10);
                layoutBuilder.AddComponentParameter(11, "VirtualList", context);
                layoutBuilder.AddComponentParameter(12, "HorizontalSpacing", this.HorizontalSpacing);
                layoutBuilder.AddComponentParameter(13, "VerticalSpacing", this.VerticalSpacing);
                layoutBuilder.AddComponentParameter(14, "SpacingMode", 1);
                layoutBuilder.AddComponentParameter(15, "ItemWidth", this.itemWidth);
                layoutBuilder.AddComponentParameter(16, "ItemHeight", this.itemHeight);
                // Tells the footer the page numbers once the grid first loads, which may be after
                // InitPageInfo has already run.
                layoutBuilder.AddComponentParameter(17, "OnFirstLoad", EventCallback.Factory.Create(this, this.ListFirstLoad));
                layoutBuilder.CloseComponent();
            }));
            // Each cell is drawn by BuildDishItem. That covers real dishes, the often-ordered
            // placeholder and the blank padding cells.
            builder.AddComponentParameter(18, "ItemTemplate", (RenderFragment<DishExtModel>)(context => itemBuilder => this.BuildDishItem(itemBuilder, context)));
            builder.AddComponentParameter(19, "EmptyTemplate", (RenderFragment)this.BuildEmptyContent);
            // The captured list is used by CalcDishPageInfo, InitPageInfo, Refresh and page
            // navigation. Until the capture runs, they skip or assume it.
            builder.AddComponentReferenceCapture(20, value => this.virtualList = (VirtualList<DishExtModel>)value);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "dish-product__footer");
            if (this.ParentType == ParentContainerType.SnackOrderDish || this.ParentType == ParentContainerType.DishOrderDish)
            {
                // The electronic scale bar appears only under the order parents, when the scale is
                // enabled and its buttons are configured to display.
                if (LocalData.IsEnableElectronic(this.localConfig) && this.localConfig.IsDisplayScaleOperatingButton)
                {
                    builder.OpenComponent<EnableElectronicBarComp>(23);
                    builder.AddComponentParameter(24, "Class", "dish-product__electronic-bar");
                    builder.AddComponentParameter(25, "OnStable", this.OnElecSaleStable);
                    builder.CloseComponent();
                }
            }

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "d-flex align-items-center");
            if (this.ParentType == ParentContainerType.SnackOrderDish || this.ParentType == ParentContainerType.DishOrderDish)
            {
                var groupVerity = this.enabledGroupVerity;
                // The combined dropdown replaces the buttons only under the snack parent with page
                // style 2, a group coupon binding and verification enabled. Otherwise sale-out is
                // a plain button, and the group-coupon button is added beside it when both of
                // those conditions hold.
                var showDropdown = this.ParentType == ParentContainerType.SnackOrderDish && this.localConfig.SnackOrderPageStyle == 2 && this.existsGroupBind && groupVerity;
                if (showDropdown)
                {
                    builder.OpenElement(28, "div");
                    builder.AddAttribute(29, "class", "dish-product__action-btns");
                    builder.OpenComponent<Dropdown<string>>(30);
                    builder.AddAttribute(31, "class", "dish-product__action-bs-dropdown");
                    builder.AddComponentParameter(32, "MenuAlignment", Alignment.Right);
                    builder.AddComponentParameter(33, "Items", (IEnumerable<SelectedItem>)new List<SelectedItem>
                    {
                        new SelectedItem { Text = "沽清管理", Value = "1" },
                        new SelectedItem { Text = "团购验券", Value = "2" }
                    });
                    builder.AddComponentParameter(34, "IsFixedButtonText", true);
                    builder.AddComponentParameter(35, "FixedButtonText", "沽清/验券");
                    builder.AddComponentParameter(36, "ItemTemplate", (RenderFragment<SelectedItem>)(item => itemBuilder =>
                    {
                        // The values "1" and "2" only choose which entry is drawn. Each entry
                        // calls its own handler directly rather than going through a selection
                        // callback.
                        if (item.Value == "1")
                        {
                            itemBuilder.OpenElement(37, "div");
                            itemBuilder.AddAttribute(38, "class", "dish-product__action-bs-dropdown-item");
                            itemBuilder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.SaleoutManage));
                            itemBuilder.AddMarkupContent(40, "<i class=\"iconfont icon-sale-out i-icon i-icon--color-red\"></i>");
                            itemBuilder.AddMarkupContent(41, "<span>沽清管理</span>");
                            itemBuilder.CloseElement();
                        }
                        else
                        {
                            itemBuilder.OpenElement(42, "div");
                            itemBuilder.AddAttribute(43, "class", "dish-product__action-bs-dropdown-item");
                            itemBuilder.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.ThirdGroupPayOrderDish));
                            itemBuilder.AddMarkupContent(45, "<i class=\"iconfont icon-group-buy i-icon i-icon--color-orange\"></i>");
                            itemBuilder.AddMarkupContent(46, "<span>团购验券</span>");
                            itemBuilder.CloseElement();
                        }
                    }));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(47, "div");
                    builder.AddAttribute(48, "class", "dish-product__action-btns");
                    builder.OpenElement(49, "button");
                    builder.AddAttribute(50, "class", "m-btn m-btn--small m-btn--default dish-product__action-btn");
                    builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.SaleoutManage));
                    builder.AddMarkupContent(52, "<i class=\"iconfont icon-sale-out\"></i>");
                    builder.AddMarkupContent(53, "<span>沽清管理</span>");
                    builder.CloseElement();
                    if (this.existsGroupBind && groupVerity)
                    {
                        builder.OpenElement(54, "button");
                        builder.AddAttribute(55, "class", "m-btn m-btn--small m-btn--default dish-product__action-btn");
                        builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.ThirdGroupPayOrderDish));
                        builder.AddMarkupContent(57, "<i class=\"iconfont icon-group-buy  dish-product__action-btn-icon dish-product__action-btn-icon--color-orange\"></i>");
                        builder.AddMarkupContent(58, "<span>团购验券</span>");
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }
            else if (this.ParentType == ParentContainerType.Saleout)
            {
                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "class", "dish-product__action-btns");
                // Batch mode shows exit, cancel sale-out, set sale-out and the selected count.
                // Outside batch mode, a single button enters it.
                if (this.isMuiltSaleoutMode)
                {
                    builder.OpenElement(61, "button");
                    builder.AddAttribute(62, "class", "m-btn m-btn--small m-btn--default dish-product__action-btn");
                    builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.OnSwitchMuiltSaleoutMode));
                    builder.AddMarkupContent(64, "<i class=\"iconfont icon-sale-out\"></i>");
                    builder.AddMarkupContent(65, "<span>退出批量操作</span>");
                    builder.CloseElement();

                    builder.OpenElement(66, "button");
                    builder.AddAttribute(67, "class", "m-btn m-btn--small m-btn--default dish-product__action-btn");
                    builder.AddAttribute(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.OnMuiltCancelSaleout));
                    builder.AddMarkupContent(69, "<i class=\"iconfont icon-sale-out\"></i>");
                    builder.AddMarkupContent(70, "<span>取消沽清</span>");
                    builder.CloseElement();

                    builder.OpenElement(71, "button");
                    builder.AddAttribute(72, "class", "m-btn m-btn--small m-btn--default dish-product__action-btn");
                    builder.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.OnMuiltSaveSaleout));
                    builder.AddMarkupContent(74, "<i class=\"iconfont icon-sale-out\"></i>");
                    builder.AddMarkupContent(75, "<span>设置沽清</span>");
                    builder.CloseElement();

                    builder.OpenElement(76, "span");
                    builder.AddMarkupContent(77, "已选:");
                    builder.AddContent(78, this.mutilSelectedList.Count);
                    builder.AddMarkupContent(79, "个");
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(80, "button");
                    builder.AddAttribute(81, "class", "m-btn m-btn--small m-btn--default dish-product__action-btn");
                    builder.AddAttribute(82, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.OnSwitchMuiltSaleoutMode));
                    builder.AddMarkupContent(83, "<i class=\"iconfont icon-sale-out\"></i>");
                    builder.AddMarkupContent(84, "<span>批量沽清</span>");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            builder.OpenComponent<DishDataListDishPageInfoComp>(85);
            builder.AddComponentParameter(86, "OnNextClick", EventCallback.Factory.Create(this, this.OnNextPage));
            builder.AddComponentParameter(87, "OnPrevClick", EventCallback.Factory.Create(this, this.OnPrevPage));
            builder.AddComponentParameter(88, "OnGotoPage", EventCallback.Factory.Create<int>(this, this.GotoPage));
            // Page numbers are hidden while batch mode is on.
            builder.AddComponentParameter(89, "ShowPageInfo", !this.isMuiltSaleoutMode);
            // The captured footer is refreshed directly by InitPageInfo, ListFirstLoad,
            // CalcCurrentPageInfo and the navigation handlers.
            builder.AddComponentReferenceCapture(90, value => this.pageInfoComp = (DishDataListDishPageInfoComp)value);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private void BuildDishItem(RenderTreeBuilder builder, DishExtModel context)
        {
            // The box is enlarged by 1/scale and then scaled back, so it fits itemWidth ×
            // itemHeight while its contents draw at that scale. For example, at 8 columns with
            // scale 0.625, a 100px card is laid out at 160px and shown at 100px.
            var scale = scaleMaps[this.colCount];
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dish-product__item");
            builder.AddAttribute(2, "style", $"width:calc({this.itemWidth}px / {scale});height:calc({this.itemHeight}px / {scale});transform:scale({scale});transform-origin:left top");
            // Padding cells have no product and render as blank space of the same size, so the
            // grid keeps its full rows.
            if (context.Product == null)
            {
                builder.AddMarkupContent(3, "<div class=\"w-100 h-100\"></div>");
            }
            else if (context.Product.DishType?.DishTypeId == LocalData.DEFAULT_OFTEN_CATEGORY_ID)
            {
                // The often-ordered placeholder draws the add button only under the order parents.
                // Elsewhere the cell stays empty.
                if (this.ParentType == ParentContainerType.DishOrderDish || this.ParentType == ParentContainerType.SnackOrderDish)
                {
                    builder.OpenElement(4, "div");
                    builder.AddAttribute(5, "class", "dish-product__card-btn");
                    builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.AddOftenDishes));
                    builder.AddMarkupContent(7, "<i class=\"iconfont icon-tianjia\"></i>");
                    builder.AddMarkupContent(8, "<span>设置常点菜</span>");
                    builder.CloseElement();
                }
            }
            else
            {
                var isSelected = false;
                if (this.isMuiltSaleoutMode)
                {
                    // Selection is looked up only in batch mode, using the same key that the
                    // cell's ClickAction toggles.
                    isSelected = this.mutilSelectedList.Contains(GetMutilSelectKey(context.Product));
                }

                // The image card and the plain card get the same data. Clicks go through
                // InternalClickAction, which calls the ClickAction that BindData set on this cell.
                if (this.isShowImg)
                {
                    builder.OpenComponent<DishDataListDishItemForPicComp>(9);
                    builder.AddComponentParameter(10, "Dish", context.Product);
                    builder.AddComponentParameter(11, "HasOrderNum", this.HasOrderNum);
                    builder.AddComponentParameter(12, "ShowSpec", this.ShowSpec);
                    builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create(this, context.InternalClickAction));
                    builder.AddComponentParameter(14, "IsMutilSelectMode", this.isMuiltSaleoutMode);
                    builder.AddComponentParameter(15, "IsSelected", isSelected);
                    builder.AddComponentParameter(16, "CheckDishSaleout", this.CheckDishSaleout);
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<DishDataListDishItemComp>(17);
                    builder.AddComponentParameter(18, "Dish", context.Product);
                    builder.AddComponentParameter(19, "ShowSpec", this.ShowSpec);
                    builder.AddComponentParameter(20, "HasOrderNum", this.HasOrderNum);
                    builder.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create(this, context.InternalClickAction));
                    builder.AddComponentParameter(22, "IsMutilSelectMode", this.isMuiltSaleoutMode);
                    builder.AddComponentParameter(23, "IsSelected", isSelected);
                    builder.AddComponentParameter(24, "CheckDishSaleout", this.CheckDishSaleout);
                    builder.CloseComponent();
                }
            }
            builder.CloseElement();
        }

        private void BuildEmptyContent(RenderTreeBuilder builder)
        {
            // Nothing is shown before the first Refresh, so the empty message does not appear
            // while data is loading.
            if (!this.hasSetDishes)
            {
                return;
            }

            // An empty source list means there are no dishes at all. Otherwise the current filters
            // matched nothing.
            if (this._dishes.IsNullOrEmpty())
            {
                builder.AddMarkupContent(0, "<div class=\"m-empty dish-product__empty\"><div class=\"m-empty__text\">没有菜品数据，请在后台管理添加菜品数据</div></div>");
            }
            else
            {
                builder.AddMarkupContent(1, "<div class=\"m-empty dish-product__empty\"><div class=\"m-empty__text\">没有搜索到菜品数据</div></div>");
            }
        }

        /// <summary>
        /// Wraps one grid cell. It holds either a dish with its click handler, a placeholder whose
        /// Product carries only the often-ordered type, or a padding cell with neither.
        /// </summary>
        public class DishExtModel
        {
            public DishPriceModel Product { get; set; }

            /// <summary>
            /// BindData sets this for real dishes only. Placeholder and padding cells are built
            /// without it.
            /// </summary>
            public Func<DishPriceModel, Task> ClickAction { get; set; }

            internal async Task InternalClickAction()
            {
                // Passes this cell's Product to ClickAction and awaits the returned task.
                await ClickAction?.Invoke(Product);
            }
        }
    }
}
