/*
 * Runs a point-of-sale screen for looking up wine deposit orders and taking wine out of them. The
 * left side holds a keyword search and a list of order cards, and the right side shows the chosen
 * order's dishes and its history. A search fills OrderItems through WineService. Choosing an order
 * loads its detail through WineApi into SelectedOrder, and the header fields are copied from the
 * matching list entry, so the list must be loaded before a detail load can show a header.
 * SelectOrderId is the shared switch: above zero it shows the detail panel and lets searches
 * reload the detail. Taking wine out opens a dialog, posts the chosen quantities, then reloads the
 * whole list or only the detail, depending on whether the order status changed.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services.Wine;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Wine;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.ViewModels.Wine;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Wine;

/// <summary>
/// Keeps all state in private members that the event handlers change. Every callback is created
/// with this component as receiver, so Blazor re-renders it after each handler finishes.
/// </summary>
public class WineTakeoutPage : BasePage
{
    /// <summary>
    /// Keyword saved by the most recent search-button run of OrderListSearch, which passes isSearch
    /// as true. Runs with isSearch false write this value back into SearchKeyWord. It starts as
    /// null, so the first such run also sets SearchKeyWord to null.
    /// </summary>
    private string lastSearchKeyWord = null;

    #region 参数

    /// <summary>
    /// Deposit order to preselect on entry. It is copied into SelectOrderId during initialization,
    /// and a value above zero makes the page load the list and then that order's detail.
    /// </summary>
    [Parameter]
    public long SaveOrderId { get; set; }

    /// <summary>
    /// Starting search text. It is also two-way bound to the search input through its ValueChanged
    /// callback, so typing replaces it before the search button is pressed.
    /// </summary>
    [Parameter]
    public string SearchKeyWord { get; set; }

    /// <summary>
    /// 传递会员手机号跳转存酒页面
    /// 参数1 会员名称
    /// 参数2 会员手机号
    /// </summary>
    [Parameter]
    public EventCallback<(string customerName, string customerPhone)> OnSaveRedirect { get; set; }

    /// <summary>
    /// Cards shown in the left list. Each successful search replaces the whole list, and an empty
    /// search with no chosen order clears it. OrderDetailSearch also reads this list to find the
    /// chosen order's header.
    /// </summary>
    private List<WineOrderListResponseModel> OrderItems { get; set; } = new List<WineOrderListResponseModel>();

    /// <summary>
    /// Detail of the chosen order. The object itself is never replaced; OrderDetailSearch only
    /// reassigns its three parts. After an empty search it therefore still holds the last order,
    /// which the 去存酒 button reads.
    /// </summary>
    private WineOrderDetailResponseModel SelectedOrder { get; set; } = new WineOrderDetailResponseModel();

    /// <summary>
    /// 当前选项卡 tab类型
    /// </summary>
    private string ActiveTab { get; set; }

    /// <summary>
    /// Id that drives the detail panel. Above zero shows the panel and lets list searches reload
    /// the detail. Zero means nothing has been chosen yet, and -1 is set after an empty search. Any
    /// value of zero or below shows the choose-an-order prompt instead.
    /// </summary>
    private long SelectOrderId { get; set; }

    /// <summary>
    /// 选项卡tab类型
    /// </summary>
    private readonly string tabDish = "dish";

    /// <summary>
    /// Key of the second tab. ActiveTab is compared against it to decide whether the record table
    /// is drawn.
    /// </summary>
    private readonly string tabRecord = "record";

    /// <summary>
    /// 样式隔离属性
    /// </summary>
    private const string CssScope = "b-ndog6bf4gp";

    #endregion 参数

    #region 重写

    /// <summary>
    /// Sets the selection and tab from the parameters, then loads the list only if there is a
    /// keyword or a preselected order. With neither, the page opens empty and waits for a search.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        SelectOrderId = SaveOrderId;
        ActiveTab = tabDish;
        if (!string.IsNullOrWhiteSpace(SearchKeyWord))
        {
            // With isSearch false, the empty-result branches are skipped. Afterwards SearchKeyWord
            // is overwritten from lastSearchKeyWord, which is still null at this point.
            await OrderListSearch();
        }
        if (SelectOrderId > 0)
        {
            // A preselected order triggers a load even without a keyword. Because SelectOrderId is
            // above zero, OrderListSearch then calls OrderDetailSearch. The header fills only if
            // the returned list contains that id.
            await OrderListSearch();
        }

        await base.OnInitializedAsync();
    }

    #endregion 重写

    #region 事件处理

    /// <summary>
    /// 寄存单搜索
    /// </summary>
    /// <param name="isSearch">searchKey是否需要重置</param>
    /// <returns></returns>
    private async Task OrderListSearch(bool isSearch = false)
    {
        // Runs the whole fetch under the loading indicator, and the early returns below leave only
        // this lambda. Example: pressing search for "138" stores "138" in both keyword fields. A
        // run with isSearch false, such as on entry, copies lastSearchKeyWord back instead of
        // keeping the typed text.
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // Queries by the current SearchKeyWord, the shop's OrgId and the current staff id. The
            // result supplies TotalCount and List.
            var pageList = await new WineService()
                .GetOrderListByIdAsync(SearchKeyWord, Business.Infrastructure.ShopConfig.Instance.OrgId, Cores.LocalData.CurrentStaffId);
            // Worked case: searching a keyword with no matches before any order is chosen clears
            // the cards and sets SelectOrderId to -1, which hides the detail panel. A later empty
            // search also lands here, because -1 is not above zero.
            if (isSearch && pageList.TotalCount == 0 && SelectOrderId <= 0)
            {
                //如果是搜索，并且未查到任何结果，则置灰明细，清空checked状态。SelectedOrder数据保留以供存取酒按钮使用
                OrderItems.Clear();
                // Any value of zero or below hides the detail panel in BuildRenderTree and stops
                // later successful searches from reloading the detail until a card is clicked.
                SelectOrderId = -1;
                return;
            }
            else if (isSearch && pageList.TotalCount == 0)
            {
                // Once an order is chosen, an empty search leaves both the list and the detail
                // unchanged and only shows a message through LoadingManager. Since this returns
                // before the assignment below, lastSearchKeyWord keeps its old value while
                // SearchKeyWord keeps the unmatched text.
                await LoadingManager.Instance.InvokeLoading("搜索关键字无匹配数据");
                return;
            }

            //如果关键字未更改，保留上次搜索结果
            SearchKeyWord = lastSearchKeyWord = !isSearch ? lastSearchKeyWord : SearchKeyWord;
            // Casts each entry to WineOrderListResponseModel and replaces the previous list. The
            // selected-card highlight is worked out again on the next render.
            OrderItems = pageList.List.Select(x => (WineOrderListResponseModel)x).ToList();

            //如果是第一次进入列表搜索，需要查找订单详情
            if (SelectOrderId > 0)
            {
                // Reloads the detail only for an order already chosen. This covers the preselected
                // order on entry and the reload after a take-out that changed the status. It runs
                // after OrderItems is replaced, so the header lookup sees the new list.
                await OrderDetailSearch();
            }
        }, "加载中，请稍候...");
    }

    /// <summary>
    /// 跳转存酒页面
    /// </summary>
    /// <returns></returns>
    private async Task OnRedirectSave()
    {
        // Passes the chosen order's name and phone to the parent through OnSaveRedirect. With no
        // header loaded, the null-conditional chain passes two nulls instead of throwing.
        await OnSaveRedirect.InvokeAsync((SelectedOrder?.WineOrderBaseInfo?.CustomerName,
            SelectedOrder?.WineOrderBaseInfo?.CustomerPhone));
    }

    /// <summary>
    /// 订单详情搜索
    /// </summary>
    /// <returns></returns>
    private async Task OrderDetailSearch()
    {
        // Loads by SelectOrderId, so callers must set that id first, as SelectOrder does.
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // The detail comes from WineApi, and only its dish and record lists are used below.
            var orderDetail = await new WineApi().GetOrderDetailAsync(SelectOrderId);
            //由于查询明细返回QueryGetWineSaveOrderDetailMessage数据结构基本信息字段为小驼峰
            //故部分字段通过搜索框查询列表接口返回
            SelectedOrder.WineOrderBaseInfo =
                OrderItems.FirstOrDefault(x => ((WineOrderBaseInfo)x).Id == SelectOrderId);
            // By this point WineOrderBaseInfo is null if SelectOrderId is not in OrderItems. The
            // header fields and the card highlight then render blank, while the dish and record
            // lists still fill.
            SelectedOrder.DishItems = orderDetail.DishItems;
            SelectedOrder.RecordItems = orderDetail.RecordItems;
        }, "加载中，请稍候...");
    }

    /// <summary>
    /// 选择订单
    /// </summary>
    /// <param name="orderItem"></param>
    /// <returns></returns>
    private async Task SelectOrder(WineOrderListResponseModel orderItem)
    {
        // Clicking the card already chosen does nothing, so that order is not reloaded from here.
        if (SelectOrderId != orderItem.Id)
        {
            SelectOrderId = orderItem.Id;
            // A newly chosen order always opens on the dish tab.
            ActiveTab = tabDish;
            // The id is set before this call because OrderDetailSearch reads SelectOrderId.
            await OrderDetailSearch();
        }
    }

    /// <summary>
    /// 暂存出酒
    /// </summary>
    /// <returns></returns>
    private async Task TakeOut()
    {
        // 验证权限
        if (!await RightVerifyPower(PosOperateType.WINE_TAKEOUT_ENTER)) return;

        // Offers only dish lines with stock left, so a line with 0 remaining is left out of the
        // dialog. Each offered line's take-out quantity is then preset to its full remaining
        // amount; for example, a line with 3 remaining starts at 3.
        var dishItems = SelectedOrder.DishItems
            .Where(d => d.RemainQuantity > 0)
            .ToList();

        //设置取出数量为剩余数量
        dishItems.ForEach(x => { x.TakeOutQuantity = x.RemainQuantity; });

        // Passes the filtered lines to WineTakeoutDishDialog through its Items parameter. The key
        // uses nameof, so it follows a rename of that property.
        var option = new DialogCompOption
        {
            Title = "取出商品",
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object>
            {
                [nameof(WineTakeoutDishDialog.Items)] = dishItems
            }
        };
        // Waits for the dialog to close and reads back the chosen dish lines and the remark.
        var selected = await AlertDialog
            .ShowDialog<WineTakeoutDishDialog, WineTakeoutSelected>(option);

        // If no lines are chosen, no request is sent.
        if (selected.DishItems.Count == 0) return;

        // The order id and serial number come from the loaded header, so this step needs
        // WineOrderBaseInfo to be set. BusinessNo is a new snowflake id string on every call. Each
        // chosen line becomes one WineTakeOutDishItem that points back to its line through
        // WineSaveOrderDishId.
        var param = new WineTakeOutParamModel()
        {
            WineSaveOrderId = SelectedOrder.WineOrderBaseInfo.Id,
            WineSaveOrderNumber = SelectedOrder.WineOrderBaseInfo.SerialNumber,
            BusinessNo = SnowFlakeUtil.GetIdStr(),
            Remark = selected.Remark,
            WineTakeOutDishItems = selected.DishItems.Select(x => new WineTakeOutDishItem
            {
                DishId = x.DishId,
                DishName = x.DishName,
                WineSaveOrderDishId = x.Id,
                TakeOutQuantity = x.TakeOutQuantity,
                IsOpeningBottle = x.IsOpeningBottle
            }).ToList()
        };

        // The request and the reload that follows run together under one loading indicator.
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // The try covers the service call and the reload calls after it. Any exception in them
            // ends with the failure message.
            try
            {
                var result = await new WineService().WineTakeOutAsync(param);
                // A null result counts as failure, and nothing is reloaded.
                if (result == null)
                {
                    await AlertDialog.ShowErrorMessage("商品取出失败");
                    return;
                }

                // Compares result.Status with the header's status to decide how much to reload.
                await AlertDialog.ShowInfoMessage("商品取出成功");
                //如果寄存单状态改变，则刷新订单列表及订单状态。否则只刷新左侧dish明细
                if (result.Status != SelectedOrder.WineOrderBaseInfo.Status)
                {
                    // When the status changed, the list reloads as a search so the cards show the
                    // new status. Since SelectOrderId is above zero, the detail reloads as well.
                    // If the keyword now matches nothing, only the no-match message appears.
                    await OrderListSearch(true);
                }
                else
                {
                    // When the status is the same, only the dish and record lists reload, and the
                    // left list stays as it is.
                    await OrderDetailSearch();
                }
            }
            catch
            {
                await AlertDialog.ShowErrorMessage("商品取出失败");
                return;
            }
        }, "加载中，请稍候...");
    }

    #endregion 事件处理

    #region 渲染

    /// <summary>
    /// Builds the page markup directly. Each element and attribute gets a fixed sequence number,
    /// which Blazor's diff uses to match nodes between renders, so numbers must stay tied to their
    /// position. Loops reuse the same numbers for every item. Each element also gets CssScope as a
    /// valueless attribute for scoped CSS. The literal markup strings repeat the same attribute
    /// name, so changing CssScope means changing them too.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "page m-page");
        builder.AddAttribute(2, "data-flag", "WineTakeoutPage");
        builder.AddAttribute(3, CssScope);
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "page__body");
        builder.AddAttribute(6, CssScope);

        //左侧：搜索及寄存单列表
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "page__body-left");
        builder.AddAttribute(9, CssScope);
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "left-panel");
        builder.AddAttribute(12, CssScope);

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "left-panel__header");
        builder.AddAttribute(15, CssScope);
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "info-search");
        builder.AddAttribute(18, CssScope);
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "info-search__content");
        builder.AddAttribute(21, CssScope);
        builder.AddMarkupContent(22, "<i class=\"iconfont icon-order-search\" b-ndog6bf4gp></i>\r\n\r\n                            ");
        // The input shows SearchKeyWord, and ValueChanged writes every edit back to it. Nothing is
        // fetched until the search button is clicked.
        builder.OpenComponent<DallalinInput>(23);
        builder.AddComponentParameter(24, "Class", "info-search__dallalin-input");
        builder.AddComponentParameter(25, "ShowClear", true);
        builder.AddComponentParameter(26, "PlaceHolder", "请输入手机号或寄存单号");
        builder.AddComponentParameter(27, "Value", SearchKeyWord);
        builder.AddComponentParameter(28, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => { SearchKeyWord = value; }));
        builder.CloseComponent();
        builder.AddMarkupContent(29, "\r\n\r\n                            ");
        builder.OpenElement(30, "button");
        builder.AddAttribute(31, "class", "info-search__btn");
        // The search button passes isSearch true. This means an empty result takes the
        // grey-out path, and the typed keyword is saved into lastSearchKeyWord.
        builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OrderListSearch(true)));
        builder.AddAttribute(33, CssScope);
        builder.AddMarkupContent(34, "搜索");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(35, "\r\n\r\n                ");

        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "left-panel__body");
        builder.AddAttribute(38, CssScope);
        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "wine-card-list");
        builder.AddAttribute(41, CssScope);
        builder.AddMarkupContent(42, "<div class=\"wine-card-list__title\" b-ndog6bf4gp>\r\n                            搜索结果：\r\n                        </div>\r\n                        ");
        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "wine-card-list__content");
        builder.AddAttribute(45, CssScope);
        // A null or empty list shows the 数据为空 placeholder instead of cards.
        if (OrderItems?.Any() == true)
        {
            foreach (var item in OrderItems)
            {
                builder.OpenElement(46, "div");
                builder.AddAttribute(47, "class",
                    "wine-card-item " + (SelectedOrder?.WineOrderBaseInfo?.Id == item.Id ? "selected" : null));
                // Each closure captures its own item, because a C# foreach variable is new on
                // every pass.
                builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectOrder(item)));
                builder.AddAttribute(49, CssScope);

                builder.OpenElement(50, "div");
                builder.AddAttribute(51, "class", "wine-card-item__left");
                builder.AddAttribute(52, CssScope);
                builder.OpenElement(53, "div");
                builder.AddAttribute(54, "class", "wine-card-item__name-row");
                builder.AddAttribute(55, CssScope);
                builder.OpenElement(56, "span");
                builder.AddAttribute(57, "class", "wine-card-item__name");
                builder.AddAttribute(58, CssScope);
                builder.AddContent(59, item.CustomerName);
                builder.CloseElement();
                builder.AddMarkupContent(60, "\r\n                                                ");
                builder.OpenElement(61, "span");
                builder.AddAttribute(62, "class", "wine-card-item__phone");
                builder.AddAttribute(63, CssScope);
                builder.AddContent(64, item.CustomerPhone);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(65, "\r\n                                            ");

                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "class", "wine-card-item__info-row");
                builder.AddAttribute(68, CssScope);
                builder.AddMarkupContent(69, "<div class=\"wine-card-item__info-label\" b-ndog6bf4gp>寄存单号：</div>\r\n                                                ");
                builder.OpenElement(70, "div");
                builder.AddAttribute(71, "class", "wine-card-item__info-value");
                builder.AddAttribute(72, CssScope);
                builder.OpenElement(73, "span");
                builder.AddAttribute(74, CssScope);
                builder.AddContent(75, item.SerialNumber);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(76, "\r\n                                                ");
                builder.OpenElement(77, "span");
                builder.AddAttribute(78, "class",
                    "wine-dish-tag wine-card-item__dish-tag b-wine-dish-tag-type-color b-wine-dish-tag-type-color--"
                    + (item.IsCorss == 1 ? "CrossShop" : "ThisShop"));
                builder.AddAttribute(79, CssScope);
                // IsCorss equal to 1 gives the CrossShop style and 跨店. Any other value gives
                // ThisShop and 本店.
                builder.AddContent(80, item.IsCorss == 1 ? "跨店" : "本店");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(81, "\r\n                                            ");

                builder.OpenElement(82, "div");
                builder.AddAttribute(83, "class", "wine-card-item__info-row");
                builder.AddAttribute(84, CssScope);
                builder.AddMarkupContent(85, "<div class=\"wine-card-item__info-label\" b-ndog6bf4gp>寄存时间：</div>\r\n                                                ");
                builder.OpenElement(86, "div");
                builder.AddAttribute(87, "class", "wine-card-item__info-value");
                builder.AddAttribute(88, CssScope);
                // Creation time is shown to the minute, for example 2000-01-02 13:05.
                builder.AddContent(89, item.CreatedOn.ToString("yyyy-MM-dd HH:mm"));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(90, "\r\n                                        ");

                builder.OpenElement(91, "div");
                builder.AddAttribute(92, "class", "wine-card-item__right");
                builder.AddAttribute(93, CssScope);
                builder.OpenElement(94, "span");
                builder.AddAttribute(95, "class",
                    "wine-take-statu-tag b-wine-take-statu-color b-wine-take-statu-color--" + item.Status.ToString());
                builder.AddAttribute(96, CssScope);
                builder.AddContent(97, item.StatusDesc);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        else
        {
            builder.AddMarkupContent(98, "<div class=\"m-empty\" b-ndog6bf4gp><div class=\"m-empty__text\" b-ndog6bf4gp>数据为空</div></div>");
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(99, "\r\n\r\n                ");

        builder.OpenElement(100, "div");
        builder.AddAttribute(101, "class", "left-panel__footer");
        builder.AddAttribute(102, CssScope);
        builder.OpenElement(103, "button");
        builder.AddAttribute(104, "class", "m-btn m-btn--lg m-btn--primary left-panel__btn");
        // The 去存酒 button works even with no order chosen, in which case OnRedirectSave sends
        // nulls.
        builder.AddAttribute(105, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRedirectSave));
        builder.AddAttribute(106, CssScope);
        builder.AddMarkupContent(107, "去存酒");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(108, "\r\n        \r\n        \r\n        ");

        //右侧：寄存单详情
        builder.OpenElement(109, "div");
        builder.AddAttribute(110, "class", "page__body-right");
        builder.AddAttribute(111, CssScope);
        builder.OpenElement(112, "div");
        builder.AddAttribute(113, "class", "right-panel");
        builder.AddAttribute(114, CssScope);
        // The detail panel appears only when SelectOrderId is above zero. A value of 0 on entry
        // without a preselection, or -1 after an empty search, shows the prompt instead.
        if (SelectOrderId > 0)
        {
            // Worked out once and used for both the tag style and its text.
            var isCross = SelectedOrder?.WineOrderBaseInfo?.IsCorss == 1;

            builder.OpenElement(115, "div");
            builder.AddAttribute(116, "class", "right-panel__header");
            builder.AddAttribute(117, CssScope);
            builder.OpenElement(118, "div");
            builder.AddAttribute(119, "class", "customer");
            builder.AddAttribute(120, CssScope);
            builder.OpenElement(121, "span");
            builder.AddAttribute(122, "class",
                "wine-dish-tag customer__dish-tag b-wine-dish-tag-type-color b-wine-dish-tag-type-color--"
                + (isCross ? "CrossShop" : "ThisShop"));
            builder.AddAttribute(123, CssScope);
            builder.AddContent(124, isCross ? "跨店" : "本店");
            builder.CloseElement();
            builder.AddMarkupContent(125, "\r\n                            ");
            builder.AddMarkupContent(126, "<div class=\"customer__left\" b-ndog6bf4gp><img src=\"/images/member/member_avatar.png\" b-ndog6bf4gp></div>\r\n                            ");
            builder.OpenElement(127, "div");
            builder.AddAttribute(128, "class", "customer__right");
            builder.AddAttribute(129, CssScope);
            builder.OpenElement(130, "div");
            builder.AddAttribute(131, "class", "customer__name");
            builder.AddAttribute(132, CssScope);
            builder.AddContent(133, SelectedOrder?.WineOrderBaseInfo?.CustomerName);
            builder.CloseElement();
            builder.AddMarkupContent(134, "\r\n                                ");
            builder.OpenElement(135, "div");
            builder.AddAttribute(136, "class", "customer__info-list");
            builder.AddAttribute(137, CssScope);

            builder.OpenElement(138, "div");
            builder.AddAttribute(139, "class", "customer__info");
            builder.AddAttribute(140, CssScope);
            builder.AddMarkupContent(141, "<div class=\"customer__info-label\" b-ndog6bf4gp>手机号：</div>\r\n                                        ");
            builder.OpenElement(142, "div");
            builder.AddAttribute(143, "class", "customer__info-value");
            builder.AddAttribute(144, CssScope);
            builder.AddContent(145, SelectedOrder?.WineOrderBaseInfo?.CustomerPhone);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(146, "\r\n                                    ");

            builder.OpenElement(147, "div");
            builder.AddAttribute(148, "class", "customer__info");
            builder.AddAttribute(149, CssScope);
            builder.AddMarkupContent(150, "<div class=\"customer__info-label\" b-ndog6bf4gp>存酒单号: </div>\r\n                                        ");
            builder.OpenElement(151, "div");
            builder.AddAttribute(152, "class", "customer__info-value");
            builder.AddAttribute(153, CssScope);
            builder.AddContent(154, SelectedOrder?.WineOrderBaseInfo?.SerialNumber);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(155, "\r\n                                    ");

            builder.OpenElement(156, "div");
            builder.AddAttribute(157, "class", "customer__info");
            builder.AddAttribute(158, CssScope);
            builder.AddMarkupContent(159, "<div class=\"customer__info-label\" b-ndog6bf4gp>备注:</div>\r\n                                        ");
            builder.OpenElement(160, "div");
            builder.AddAttribute(161, "class", "customer__info-value");
            builder.AddAttribute(162, CssScope);
            builder.AddContent(163, SelectedOrder?.WineOrderBaseInfo?.Remark);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(164, "\r\n                                    ");

            builder.OpenElement(165, "div");
            builder.AddAttribute(166, "class", "customer__info");
            builder.AddAttribute(167, CssScope);
            builder.AddMarkupContent(168, "<div class=\"customer__info-label\" b-ndog6bf4gp>存酒时间: </div>\r\n                                        ");
            builder.OpenElement(169, "div");
            builder.AddAttribute(170, "class", "customer__info-value");
            builder.AddAttribute(171, CssScope);
            // With a null header, the null-conditional chain gives null and the cell renders
            // empty.
            builder.AddContent(172, SelectedOrder?.WineOrderBaseInfo?.CreatedOn.ToString("yyyy-MM-dd HH:mm"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(173, "\r\n\r\n                        ");

            builder.OpenElement(174, "div");
            builder.AddAttribute(175, "class", "tab");
            builder.AddAttribute(176, CssScope);
            builder.OpenElement(177, "div");
            builder.AddAttribute(178, "class", "tab__content");
            builder.AddAttribute(179, CssScope);
            builder.OpenElement(180, "div");
            builder.AddAttribute(181, "class", "tab__item " + (ActiveTab == tabDish ? "selected" : null));
            // Tab clicks only change ActiveTab. Both tables' data was already loaded by
            // OrderDetailSearch, so switching tabs fetches nothing.
            builder.AddAttribute(182, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { ActiveTab = tabDish; }));
            builder.AddAttribute(183, CssScope);
            builder.AddMarkupContent(184, "存酒商品");
            builder.CloseElement();
            builder.AddMarkupContent(185, "\r\n                                ");
            builder.OpenElement(186, "div");
            builder.AddAttribute(187, "class", "tab__item " + (ActiveTab == tabRecord ? "selected" : null));
            builder.AddAttribute(188, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { ActiveTab = tabRecord; }));
            builder.AddAttribute(189, CssScope);
            builder.AddMarkupContent(190, "存取酒明细");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (ActiveTab == tabDish)
            {
                // Row numbers restart at 1 on every render, because of the pre-increment below.
                var dishRowNo = 0;
                builder.OpenElement(191, "div");
                builder.AddAttribute(192, "class", "right-panel__body");
                builder.AddAttribute(193, CssScope);
                builder.OpenElement(194, "div");
                builder.AddAttribute(195, "class", "m-table m-table--h-100 m-table--layout-fixed dish-table j-mouse-x-scroll j-mouse-y-scroll");
                builder.AddAttribute(196, CssScope);
                builder.OpenElement(197, "table");
                builder.AddAttribute(198, CssScope);
                builder.AddMarkupContent(199, "<thead b-ndog6bf4gp><tr b-ndog6bf4gp><th class=\"m-table__sticky-left\" b-ndog6bf4gp>行号</th>\r\n                                            <th b-ndog6bf4gp>商品名称</th>\r\n                                            <th b-ndog6bf4gp>存酒数量</th>\r\n                                            <th b-ndog6bf4gp>可取数量</th>\r\n                                            <th b-ndog6bf4gp>单位</th>\r\n                                            <th b-ndog6bf4gp>存取状态</th>\r\n                                            <th b-ndog6bf4gp>有效期至</th>\r\n                                            <th b-ndog6bf4gp>存放位置</th></tr></thead>\r\n                                    ");
                builder.OpenElement(200, "tbody");
                builder.AddAttribute(201, CssScope);
                // A null DishItems falls back to an empty list, so only the table head renders.
                foreach (var dish in SelectedOrder?.DishItems ?? new List<WineOrderDishItem>())
                {
                    builder.OpenElement(202, "tr");
                    builder.AddAttribute(203, CssScope);
                    builder.OpenElement(204, "td");
                    builder.AddAttribute(205, "class", "m-table__sticky-left");
                    builder.AddAttribute(206, CssScope);
                    builder.AddContent(207, ++dishRowNo);
                    builder.CloseElement();
                    builder.AddMarkupContent(208, "\r\n                                                ");
                    builder.OpenElement(209, "td");
                    builder.AddAttribute(210, CssScope);
                    builder.AddContent(211, dish.DishNameDesc);
                    builder.CloseElement();
                    builder.AddMarkupContent(212, "\r\n                                                ");
                    builder.OpenElement(213, "td");
                    builder.AddAttribute(214, CssScope);
                    builder.AddContent(215, dish.SaveQuantityDesc);
                    builder.CloseElement();
                    builder.AddMarkupContent(216, "\r\n                                                ");
                    builder.OpenElement(217, "td");
                    builder.AddAttribute(218, CssScope);
                    builder.AddContent(219, dish.RemainQuantityDesc);
                    builder.CloseElement();
                    builder.AddMarkupContent(220, "\r\n                                                ");
                    builder.OpenElement(221, "td");
                    builder.AddAttribute(222, CssScope);
                    builder.AddContent(223, dish.UnitName);
                    builder.CloseElement();
                    builder.AddMarkupContent(224, "\r\n                                                ");
                    builder.OpenElement(225, "td");
                    builder.AddAttribute(226, CssScope);
                    builder.OpenElement(227, "span");
                    builder.AddAttribute(228, "class",
                        "wine-take-statu-tag b-wine-take-statu-color b-wine-take-statu-color--" + dish.Status.ToString());
                    builder.AddAttribute(229, CssScope);
                    builder.AddContent(230, dish.StatusDesc);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(231, "\r\n                                                ");
                    builder.OpenElement(232, "td");
                    builder.AddAttribute(233, CssScope);
                    builder.OpenElement(234, "div");
                    builder.AddAttribute(235, "class");
                    builder.AddAttribute(236, CssScope);
                    builder.AddContent(237, dish.ExpireTime.ToString("yyyy-MM-dd"));
                    builder.CloseElement();
                    // The days-until-expiry note is shown only for lines still in Saving status.
                    if (dish.Status == WineSaveOrderStatus.Saving)
                    {
                        builder.OpenElement(238, "div");
                        builder.AddAttribute(239, "class", "dish-table__desc");
                        builder.AddAttribute(240, CssScope);
                        builder.AddMarkupContent(241, "\r\n                                                            (");
                        builder.AddContent(242, dish.ExpireDay);
                        builder.AddMarkupContent(243, "天后过期)\r\n                                                        ");
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.AddMarkupContent(244, "\r\n                                                ");
                    builder.OpenElement(245, "td");
                    builder.AddAttribute(246, CssScope);
                    builder.AddContent(247, dish.Location);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(248, "\r\n                        ");
                builder.OpenElement(249, "div");
                builder.AddAttribute(250, "class", "right-panel__footer");
                builder.AddAttribute(251, CssScope);
                builder.OpenElement(252, "button");
                builder.AddAttribute(253, "class", "take-out-btn");
                // The take-out button exists only on the dish tab, and it runs TakeOut, which
                // checks permission first.
                builder.AddAttribute(254, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TakeOut));
                builder.AddAttribute(255, CssScope);
                builder.AddMarkupContent(256, "取出");
                builder.CloseElement();
                builder.CloseElement();
            }

            if (ActiveTab == tabRecord)
            {
                // Record row numbers also restart at 1 on each render.
                var recordRowNo = 0;
                builder.OpenElement(257, "div");
                builder.AddAttribute(258, "class", "right-panel__body");
                builder.AddAttribute(259, CssScope);
                builder.OpenElement(260, "div");
                builder.AddAttribute(261, "class", "m-table m-table--h-100 m-table--layout-fixed tab-record-table j-mouse-x-scroll j-mouse-y-scroll");
                builder.AddAttribute(262, CssScope);
                builder.OpenElement(263, "table");
                builder.AddAttribute(264, CssScope);
                builder.AddMarkupContent(265, "<thead b-ndog6bf4gp><tr b-ndog6bf4gp><th class=\"m-table__sticky-left\" b-ndog6bf4gp>行号</th>\r\n                                            <th b-ndog6bf4gp>商品名称</th>\r\n                                            <th b-ndog6bf4gp>存取类型</th>\r\n                                            <th b-ndog6bf4gp>数量</th>\r\n                                            <th b-ndog6bf4gp>单位</th>\r\n                                            <th b-ndog6bf4gp>操作时间</th>\r\n                                            <th b-ndog6bf4gp>操作人</th></tr></thead>\r\n                                    ");
                builder.OpenElement(266, "tbody");
                builder.AddAttribute(267, CssScope);
                foreach (var record in SelectedOrder.RecordItems)
                {
                    builder.OpenElement(268, "tr");
                    builder.AddAttribute(269, CssScope);
                    builder.OpenElement(270, "td");
                    builder.AddAttribute(271, "class", "m-table__sticky-left");
                    builder.AddAttribute(272, CssScope);
                    builder.AddContent(273, ++recordRowNo);
                    builder.CloseElement();
                    builder.AddMarkupContent(274, "\r\n                                                ");
                    builder.OpenElement(275, "td");
                    builder.AddAttribute(276, CssScope);
                    builder.AddContent(277, record.DishNameSpec);
                    builder.CloseElement();
                    builder.AddMarkupContent(278, "\r\n                                                ");
                    builder.OpenElement(279, "td");
                    builder.AddAttribute(280, CssScope);
                    builder.AddContent(281, record.OperateTypeDesc);
                    builder.CloseElement();
                    builder.AddMarkupContent(282, "\r\n                                                ");
                    builder.OpenElement(283, "td");
                    builder.AddAttribute(284, CssScope);
                    builder.AddContent(285, record.OperateQuantityDesc);
                    builder.CloseElement();
                    builder.AddMarkupContent(286, "\r\n                                                ");
                    builder.OpenElement(287, "td");
                    builder.AddAttribute(288, CssScope);
                    builder.AddContent(289, record.UnitName);
                    builder.CloseElement();
                    builder.AddMarkupContent(290, "\r\n                                                ");
                    builder.OpenElement(291, "td");
                    builder.AddAttribute(292, CssScope);
                    // The operation time is formatted by DateTimeExtend.ToDateHHmmssString.
                    builder.AddContent(293, DateTimeExtend.ToDateHHmmssString(record.CreatedOn));
                    builder.CloseElement();
                    builder.AddMarkupContent(294, "\r\n                                                ");
                    builder.OpenElement(295, "td");
                    builder.AddAttribute(296, CssScope);
                    builder.AddContent(297, record.OperUserName);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        else
        {
            // Shown on entry without a preselected order and after an empty search that set
            // SelectOrderId to -1.
            builder.AddMarkupContent(298, "<div class=\"m-empty\" b-ndog6bf4gp><div class=\"m-empty__text\" b-ndog6bf4gp>请选择左侧寄存单</div></div>");
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    #endregion 渲染
}
