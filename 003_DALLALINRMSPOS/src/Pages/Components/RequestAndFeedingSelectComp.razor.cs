/*
 * Renders the selectable cooking options, add-on (feeding) options and temporary cookings for one
 * dish as a grid built by hand with the render tree. At initialisation the cached dish-request
 * maps are grouped by dish id, and must-choose default cookings are applied. On each parameter
 * set, RefreshData rebuilds cookingMaps, the option types in SortIndex order with their items.
 * BuildRenderTree draws every cooking group first, then every feeding group, then the temporary
 * group. Every user choice goes to the parent through OnCookingSelected or OnChangeFeedingNum, and
 * any non-null dish they return replaces Dish. The shouldRender flag holds back rendering while a
 * refresh is running.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.SharePages;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Components;

public class RequestAndFeedingSelectComp : BaseComponent
{
    /// <summary>
    /// Column count put into the grid's CSS class, e.g. 6 gives "cooking__grid--columns-6".
    /// </summary>
    [Parameter]
    public int Cols { get; set; } = 6;

    /// <summary>
    /// The order line being edited; its CookItems and FeedItems decide which tiles are marked
    /// selected.
    /// </summary>
    [Parameter]
    public DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.OrderItemData? Dish { get; set; }
    /// <summary>
    /// Applies one or more chosen requests, each paired with its type, to the dish and returns the
    /// updated dish. The code calls it with the null-forgiving operator, so the parent must supply
    /// it before any selection happens.
    /// </summary>
    [Parameter]
    public Func<DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.OrderItemData, List<(BiRequestInfo request, BiDishRequestTypeMapInfo type)>, Task<DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.OrderItemData>>? OnCookingSelected { get; set; }
    /// <summary>
    /// Changes the quantity of one feeding line; the int is 1 for increase and 2 for decrease, as
    /// used by IncreaseFeedingNum and DecreaseFeedingNum.
    /// </summary>
    [Parameter]
    public Func<DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.OrderItemData, (DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.OrderItemData, int), Task<DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.OrderItemData>>? OnChangeFeedingNum { get; set; }

    /// <summary>
    /// Option types mapped to their items. RefreshData fills it in SortIndex order of the types,
    /// and a type with no items maps to an empty list.
    /// </summary>
    private Dictionary<BiDishRequestTypeMapInfo, List<BiDishRequestMapInfo>> cookingMaps = new();

    /// <summary>
    /// Cleared by RefreshData while it rebuilds, so the component does not render half-built maps.
    /// </summary>
    private bool shouldRender = true;
    
    protected override bool ShouldRender()
    {
        return shouldRender;
    }

    /// <summary>
    /// 临时做法
    /// </summary>
    private List<TempCookingVModel> _sessionTempCookings = new List<TempCookingVModel>();

    /// <summary>
    /// Raw must-choice results for the current dish, replaced with empty lists when the helper
    /// returns null.
    /// </summary>
    private List<BiDishRequestMapInfo> _cookings = new List<BiDishRequestMapInfo>();
    private List<BiDishRequestTypeMapInfo> _cookingTypes = new List<BiDishRequestTypeMapInfo>();

    /// <summary>
    /// Merges this session's temporary cookings, placed first, with the configured list, dropping
    /// configured entries whose Id is already in the session list. Example: session [Id 5] and
    /// config [Id 3, Id 5] give [session 5, config 3].
    /// </summary>
    private List<TempCookingVModel> DisplayTempCookingList
    {
        get
        {
            var sourceList = DataCache.Instance.OfflineConfig.TempCookingList ?? new List<TempCookingVModel>();
            var displayList = new List<TempCookingVModel>();
            displayList.AddRange(_sessionTempCookings);
            displayList.AddRange(sourceList.Where(c => !_sessionTempCookings.Any(s => s.Id == c.Id)));
            return displayList;
        }
    }
    /// <summary>
    /// 加菜必选做法对应的菜品列表
    /// </summary>
    Dictionary<long, List<BiDishRequestMapInfo>> cookingMappingDishIdList = new();

    /// <summary>
    /// The dish-id lookup must be built before InitDefaultSelected, which reads it to find the
    /// dish's must-choice options.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
         // Groups every cached dish-request map by DishId, so several maps for one dish end up in
         // a single list.
         cookingMappingDishIdList = DataCache.Instance.DishRequestMaps.GroupBy(l => l.DishId).ToDictionary(k => k.Key, d => d.ToList());
        await base.OnInitializedAsync();
        await InitDefaultSelected();
        InitSessionTempCookings();

    }

    /// <summary>
    /// Rebuilds the session temporary list from the dish's cook items with IsTemp == 1. A null Dish
    /// or null CookItems gives an empty list.
    /// </summary>
    private void InitSessionTempCookings()
    {
        // RequestId becomes the temporary Id; IsAddPrice is set only when the original price is
        // above 0, and IsTicketOutPrint only when TicketOutId is above 0.
        _sessionTempCookings = (Dish?.CookItems ?? new List<OrderItemData>()).Where(t => t.IsTemp == 1).Select(t => new TempCookingVModel
        {
            Id = t.RequestId,
            Name = t.ItemName,
            Price = t.ItemOriginPrice,
            IsAddPrice = t.ItemOriginPrice > 0,
            PriceType = (RomRequestPriceType)t.RequestPriceType,
            TicketOutId = t.TicketOutId,
            IsTicketOutPrint = t.TicketOutId > 0
        }).ToList();
    }

    /// <summary>
    /// 默认选中必选菜品做法
    /// </summary>
    /// <returns></returns>
    private async Task InitDefaultSelected()
    {
        // Collects every qualifying default cooking and sends them to the parent in one call, so
        // the dish is updated once.
        await Invoke(async () =>
        {
            // With no dish there is nothing to preselect, and the parent callback is not invoked.
            if (Dish == null)
            {
                return;
            }
            ;
            // Yields the must-choice cookings and their types for this dish from the grouped
            // lookup; either output may be null or empty.
            OrderDishHelper.CheckDishCookingMustChoice(Dish.ItemId, cookingMappingDishIdList, out var cookings, out var cookingTypes);
            if (!cookings.IsNullOrEmpty())
            {
                var mustAddList = new List<(BiRequestInfo request, BiDishRequestTypeMapInfo type)>();
                foreach (var cooking in cookings!)
                {
                    // Only options flagged IsDefault == 1 are preselected.
                    if (cooking.IsDefault == 1)
                    {
                        var requestType = cookingTypes!.FirstOrDefault(t => t.RequestTypeId == cooking.RequestTypeId);

                        // Skips options already present as a cook or feed item, so a dish that
                        // already has them is not given them twice. Also requires the type to
                        // appear both in this dish's types and in the cached request types.
                        if (Dish.CookItems?.Any(t => t.RequestId == cooking.RequestId) != true
                            && Dish.FeedItems?.Any(t => t.RequestId == cooking.RequestId) != true
                            && requestType != null
                            && DataCache.Instance.RequestTypes.FirstOrDefault(t => t.RequestTypeId == requestType.RequestTypeId) != null
                            )
                        {
                            // Looks up the full request in the cache. A missing request or one
                            // currently sold out is left out.
                            var request = DataCache.Instance.Cookings.FirstOrDefault(t => t.RequestId == cooking.RequestId);
                            if (request != null && !IsSaleOut(request, out _))
                            {
                                mustAddList.Add((request, requestType));
                            }
                        }
                    }
                }
                // When no default qualifies, the parent is not called and no loading indicator
                // appears.
                if (!mustAddList.IsNullOrEmpty())
                {
                    // Runs the parent update inside a loading wrapper, passing a message and a
                    // showLoadingTimer value of 200.
                    await InvokeInLoadingWithLoadingTimer(async () =>
                    {
                        var dish = await OnCookingSelected!(Dish, mustAddList);
                        if (dish != null)
                        {
                            Dish = dish;
                        }
                    }, "加载中，请稍候...", showLoadingTimer: 200);
                }
            }
        });
    }

    /// <summary>
    /// 每次加载或参数有变化的时候一定会触发，配合StateHasChanged方法使用可强制呈现html（不推荐）
    /// 一般情况下使用OnInitialized做初始化操作
    /// OnParametersSetAsync混合使用会导致页面加载两次
    /// 对于参数，使用OnInitialized做一次性的初始化;使用OnParametersSetAsync对更改的参数做出反应
    /// https://learn.microsoft.com/zh-cn/aspnet/core/blazor/components/lifecycle?view=aspnetcore-8.0
    /// </summary>
    /// <returns></returns>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // Runs on every parameter change so the option maps follow the current Dish.
        await RefreshData();
    }

    /// <summary>
    /// Guard so overlapping refreshes do not run together.
    /// </summary>
    private bool isRefreshData = false;
    private async Task RefreshData()
    {
        // The check happens before Invoke, and the flag is set inside it, so a call made while a
        // refresh runs returns without rebuilding.
        if (isRefreshData)
        {
            return;
        }
        await Invoke(async () =>
        {
            isRefreshData = true;
            shouldRender = false;//设置为false，防止再次调用OnAfterRenderAsync方法，造成死循环
            // Short pause before the rebuild while rendering is held back by shouldRender.
            await Task.Delay(50);
            if (Dish != null)
            {
                // Same helper as the default preselection, but here the result drives what is
                // drawn.
                OrderDishHelper.CheckDishCookingMustChoice(Dish.ItemId, cookingMappingDishIdList, out var c, out var ct);
                _cookings = c;
                _cookingTypes = ct;
                if (_cookingTypes == null)
                {
                    _cookingTypes = new List<BiDishRequestTypeMapInfo>();
                }
                if (_cookings == null)
                {
                    _cookings = new List<BiDishRequestMapInfo>();
                }
                cookingMaps = new();
                // Types are added in ascending SortIndex order, and each type's items are filtered
                // by RequestTypeId and sorted by their own SortIndex.
                foreach (var cookingType in _cookingTypes.OrderBy(t => t.SortIndex))
                {
                    cookingMaps.Add(cookingType, _cookings.Where(t => t.RequestTypeId == cookingType.RequestTypeId).OrderBy(t => t.SortIndex).ToList());
                }
            }
            else
            {
                cookingMaps = new();
                _cookings = new List<BiDishRequestMapInfo>();
                _cookingTypes = new List<BiDishRequestTypeMapInfo>();
            }
            // Rendering is allowed again and forced once the maps are complete.
            shouldRender = true;//设置为true，呈现html
            StateHasChanged();
        }, finallyAction: () =>
        {
            isRefreshData = false;
            shouldRender = true;//设置为true，呈现html
            return Task.CompletedTask;
        });
    }

    /// <summary>
    /// OnAfterRenderAsync 方法在每次组件呈现后都会被调用，注意不要在此方法中做过多的操作，否则会影响性能
    /// 不推荐使用，除非OnInitialized和OnParametersSetAsync内部无法实现的功能，比如JS交互
    /// https://learn.microsoft.com/zh-cn/aspnet/core/blazor/components/lifecycle?view=aspnetcore-8.0
    /// </summary>
    /// <param name="firstRender"></param>
    /// <returns></returns>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Reports whether a request is sold out. leftNum is set only for feedings whose check returns
    /// a result; otherwise it stays -1, which the stepper treats as no limit.
    /// </summary>
    public bool IsSaleOut(BiRequestInfo request, out decimal leftNum)
    {
        leftNum = -1;
        // With no sold-out state manager, everything counts as available.
        if (SaleoutStateManager.Current == null)
        {
            return false;
        }

        // RequestType 0 is a cooking, checked only by id with a yes/no answer. Any other value is
        // treated as a feeding and checked by its feeding dish and spec.
        if (request.RequestType == 0)
        {
            if (SaleoutStateManager.Current.CheckCooking(request.RequestId))
            {
                return true;
            }
        }
        else
        {
            // A null result means no sold-out record, so the item is available and leftNum stays
            // -1.
            var saleoutCheck = SaleoutStateManager.Current.CheckFeeding(request.FeedingDishId, request.FeedingSpecId);
            if (saleoutCheck != null)
            {
                leftNum = saleoutCheck.LeftNum;
                return saleoutCheck.IsSaleout;
            }
        }

        return false;
    }

    /// <summary>
    /// 减少加料数量
    /// </summary>
    /// <param name="feeding"></param>
    /// <returns></returns>
    private Task DecreaseFeedingNum(OrderItemData feeding)
    {
        // Code 2 tells the parent callback to decrease; there is no lower-limit check here.
        return ChangeFeedingNum(feeding, 2);
    }

    /// <summary>
    /// 增加加料数量
    /// </summary>
    /// <param name="feeding"></param>
    /// <returns></returns>
    private Task IncreaseFeedingNum(OrderItemData feeding)
    {
        return ChangeFeedingNum(feeding, 1);
    }

    /// <summary>
    /// Sends the current dish and the feeding line to the parent and keeps the returned dish when
    /// it is non-null.
    /// </summary>
    private Task ChangeFeedingNum(OrderItemData feeding, int type)
    {
        return Invoke(async () =>
        {
            var dish = await OnChangeFeedingNum!(Dish!, (feeding, type));
            if (dish != null)
            {
                Dish = dish;
            }
        });
    }

    /// <summary>
    /// Both guards return without calling the parent when the option or its type is missing.
    /// </summary>
    private async Task CookingChanged(BiDishRequestMapInfo cooking, BiDishRequestTypeMapInfo cookingType, decimal num)
    {
        if (cookingType == null || cooking == null)
        {
            return;
        }
        await Invoke(async () =>
        {
            // A single-item list is sent; what selecting an already-chosen option does is up to
            // the parent callback.
            var dish = await OnCookingSelected!(Dish!, new List<(BiRequestInfo request, BiDishRequestTypeMapInfo type)>
            {
                (cooking.Request, cookingType)
            });
            if (dish != null)
            {
                Dish = dish;
            }
        });
    }

    /// <summary>
    /// 临时做法，放在做法里面 
    /// </summary>
    /// <param name="cooking"></param>
    /// <returns></returns>
    private async Task TempCookingChanged(TempCookingVModel cooking)
    {
        await Invoke(async () =>
        {
            // Wraps the temporary cooking in a synthetic request with RequestId and Id both set to
            // the temporary Id and RequestType set to Cooking. It is paired with an empty type
            // object, because temporary cookings belong to no configured type.
            var dish = await OnCookingSelected!(Dish!, new List<(BiRequestInfo request, BiDishRequestTypeMapInfo type)>
            {
                (
                    new BiRequestInfo()
                    {
                        RequestName = cooking.Name,
                        RequestPrice = cooking?.Price ?? 0,
                        RequestPriceType = (int)cooking.PriceType,
                        RequestId = cooking.Id,
                        Id = cooking.Id,
                        RequestType = (int)RomDishRequestType.Cooking,
                        IsModifyNumWithDish = (int)cooking.PriceType == (int)RomRequestPriceType.OnlyOnePrice ? 1 : 0,
                        TicketOutId = cooking.TicketOutId
                    },new BiDishRequestTypeMapInfo())
            });
            if (dish != null)
            {
                Dish = dish;
            }
        });
    }

    /// <summary>
    /// Adds a temporary cooking after a permission check and a limit check, then selects it on the
    /// dish straight away.
    /// </summary>
    private Task AddTempCooking()
    {
        return Invoke(async () =>
        {
            if (!await RightVerifyPower(PosOperateType.临时做法管理_添加))
            {
                return;
            }

            // Limit of 10, counted on the cloned offline config list; at 10 or more an error
            // message is shown and no dialog opens.
            int maxCount = 10;
            if ((DataCache.Instance.OfflineConfigClone.TempCookingList?.Count ?? 0) >= maxCount)
            {
                await AlertDialog.ShowErrorMessage($"临时做法最大只能添加{maxCount}个，请删除后再添加");
                return;
            }

            var option = new DialogCompOption
            {
                Title = "添加临时做法",
                Size = BootstrapBlazor.Components.Size.ExtraExtraLarge
            };

            var result = await AlertDialog.ShowDialog<AddTempCookingDialog, TempCookingVModel>(option);//弹框模式
            // Only a non-null result with a positive Id is kept. It goes to the front of the
            // session list, so it appears first in DisplayTempCookingList.
            if (result is not null && result.Id > 0)
            {
                _sessionTempCookings.Insert(0, result);
                await TempCookingChanged(result);
            }
        });
    }

    /// <summary>
    /// Opens the management dialog after the same add permission check that AddTempCooking uses.
    /// </summary>
    private Task EditTempCooking()
    {
        return Invoke(async () =>
        {
            if (!await RightVerifyPower(PosOperateType.临时做法管理_添加))
            {
                return;
            }

            var option = new DialogCompOption
            {
                Title = "编辑临时做法",
                Size = BootstrapBlazor.Components.Size.ExtraExtraLarge
            };

            var result = await AlertDialog.ShowDialog<ManageTempCookingDialog, BootstrapBlazor.Components.DialogResult>(option);//弹框模式
        });
    }

    /// <summary>
    /// Lets the owner swap the dish without a parameter change: the session temporary list is
    /// rebuilt from the new dish and the maps are refreshed.
    /// </summary>
    internal async Task SetDish(OrderItemData? selectedItem)
    {
        Dish = selectedItem;
        InitSessionTempCookings();
        await RefreshData();
        StateHasChanged();
    }

    /// <summary>
    /// Two passes over the same keys: every cooking type (RequestType 0) renders before any feeding
    /// type (RequestType 1), and other values are not drawn.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        foreach (var cookingType in cookingMaps.Keys)
        {
            if (cookingType?.RequestType?.RequestType == 0)
            {
                BuildCookingGroup(builder, cookingType, cookingMaps[cookingType]);
            }
        }
        foreach (var cookingType in cookingMaps.Keys)
        {
            if (cookingType?.RequestType?.RequestType == 1)
            {
                BuildFeedingGroup(builder, cookingType, cookingMaps[cookingType]);
            }
        }
        // The temporary group needs both the online switch set to 1 and a dish.
        if (DataCache.Instance.OnlineConfig.SupportTemporaryCookingMethods == 1 && Dish != null)
        {
            BuildTempCookingGroup(builder);
        }
    }

    /// <summary>
    /// 做法分类标题及选择数量提示
    /// </summary>
    private void BuildTypeHeader(RenderTreeBuilder builder, BiDishRequestTypeMapInfo cookingType)
    {
        // Sequence numbers are fixed per branch and do not overlap, so the diff can match each
        // hint span.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "cooking__header");
        builder.OpenElement(2, "span");
        builder.AddContent(3, cookingType.RequestType.RequestTypeName);
        builder.CloseElement();
        // Example: MinChoiceNum 2, ChoiceNumType 1 shows "必选 2 项"; MinChoiceNum 1, MaxChoiceNum 3,
        // ChoiceNumType 2 shows "必选 1到3 项". A positive minimum with any other ChoiceNumType shows
        // no hint.
        if (cookingType.MinChoiceNum > 0)
        {
            if (cookingType.ChoiceNumType == 1)
            {
                builder.OpenElement(4, "span");
                builder.AddAttribute(5, "class", "cooking__type-tips");
                builder.AddContent(6, "必选");
                builder.OpenElement(7, "span");
                builder.AddAttribute(8, "class", "cooking__type-tips--red");
                builder.AddContent(9, cookingType.MinChoiceNum);
                builder.AddContent(10, "项");
                builder.CloseElement();
                builder.CloseElement();
            }
            else if (cookingType.ChoiceNumType == 2)
            {
                builder.OpenElement(11, "span");
                builder.AddAttribute(12, "class", "cooking__type-tips");
                builder.AddContent(13, "必选");
                builder.OpenElement(14, "span");
                builder.AddAttribute(15, "class", "cooking__type-tips--red");
                builder.AddContent(16, cookingType.MinChoiceNum);
                builder.AddContent(17, "到");
                builder.AddContent(18, cookingType.MaxChoiceNum);
                builder.AddContent(19, "项");
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        else if (cookingType.MaxChoiceNum > 0 && cookingType.MaxChoiceNum < 99)
        {
            // Reached only when there is no minimum. A maximum of 99 or more counts as unlimited
            // and shows no hint; for example, MaxChoiceNum 3 shows "最多可选 3 项".
            builder.OpenElement(20, "span");
            builder.AddAttribute(21, "class", "cooking__type-tips");
            builder.AddContent(22, "最多可选");
            builder.OpenElement(23, "span");
            builder.AddAttribute(24, "class", "cooking__type-tips--red");
            builder.AddContent(25, cookingType.MaxChoiceNum);
            builder.AddContent(26, "项");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// 做法分类
    /// </summary>
    private void BuildCookingGroup(RenderTreeBuilder builder, BiDishRequestTypeMapInfo cookingType, List<BiDishRequestMapInfo> cookings)
    {
        // Sequence numbers inside the loop repeat on each iteration, since they identify source
        // positions rather than items.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "cooking");
        BuildTypeHeader(builder, cookingType);
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "cooking__grid cooking__grid--columns-" + Cols);
        if (!cookings.IsNullOrEmpty())
        {
            foreach (var cooking in cookings)
            {
                var isSaleout = IsSaleOut(cooking.Request, out _);
                // Selected only when the dish has a non-temporary cook item with the same
                // RequestId, so a temporary cooking sharing that id does not light this tile.
                var isSelected = Dish!.CookItems?.Find(t => t.RequestId == cooking.RequestId && t.IsTemp == 0) != null;
                builder.OpenElement(4, "div");
                // The "disabled" class is added when the dish is not a shopping-cart line; the
                // click handler is still attached.
                builder.AddAttribute(5, "class", "cooking__item " + (!Dish.IsShopCart ? "disabled" : "") + " " + (isSelected ? "selected" : ""));
                // isSaleout is captured at render time, so clicking a sold-out tile does nothing
                // until the next render.
                builder.AddAttribute(6, "onclick", EventCallback.Factory.Create(this, () => isSaleout ? Task.CompletedTask : CookingChanged(cooking, cookingType, 1)));
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "cooking__item-name");
                builder.AddContent(9, cooking.Request.RequestName);
                builder.CloseElement();
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "cooking__item-price");
                // A price line appears only for a positive surcharge.
                if (cooking.Request.RequestPrice > 0)
                {
                    builder.OpenElement(12, "span");
                    builder.AddContent(13, "+￥");
                    builder.AddContent(14, cooking.Request.RequestPrice);
                    builder.CloseElement();
                }
                builder.CloseElement();
                if (isSaleout)
                {
                    builder.AddMarkupContent(15, "<div class=\"cooking__item-tag\">售罄</div>");
                }
                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 加料分类
    /// </summary>
    private void BuildFeedingGroup(RenderTreeBuilder builder, BiDishRequestTypeMapInfo cookingType, List<BiDishRequestMapInfo> feedings)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "cooking");
        BuildTypeHeader(builder, cookingType);
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "cooking__grid cooking__grid--columns-" + Cols);
        if (!feedings.IsNullOrEmpty())
        {
            foreach (var cooking in feedings)
            {
                // leftNum is captured here and later gates the plus button and the remaining-count
                // tag.
                var isSaleout = IsSaleOut(cooking.Request, out var leftNum);
                // Matches a feed item by RequestId alone; the first match drives both the selected
                // state and the stepper.
                var selectedCooking = Dish!.FeedItems?.Find(t => t.RequestId == cooking.RequestId);
                var isSelected = selectedCooking != null;
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "cooking__material " + (!Dish.IsShopCart ? "disabled" : "") + " " + (isSelected ? "selected" : ""));
                // A selected feeding has no card click; its quantity changes only through the
                // stepper buttons.
                if (!isSelected)
                {
                    builder.AddAttribute(6, "onclick", EventCallback.Factory.Create(this, () => isSaleout ? Task.CompletedTask : CookingChanged(cooking, cookingType, 1)));
                }
                // The quantity badge appears only for a selected feeding.
                if (selectedCooking != null)
                {
                    builder.OpenElement(7, "div");
                    builder.AddAttribute(8, "class", "cooking__material-num");
                    builder.AddContent(9, selectedCooking.ItemNum.ToString("g0"));
                    builder.CloseElement();
                }
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "cooking__item-name");
                builder.AddContent(12, cooking.Request.RequestName);
                builder.CloseElement();
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "cooking__item-price");
                if (cooking.Request.RequestPrice > 0)
                {
                    builder.OpenElement(15, "span");
                    builder.AddAttribute(16, "class", "cooking__item-amount");
                    builder.AddContent(17, "+￥");
                    builder.AddContent(18, cooking.Request.RequestPrice);
                    builder.CloseElement();
                }
                builder.CloseElement();
                if (selectedCooking != null)
                {
                    builder.OpenElement(19, "div");
                    builder.AddAttribute(20, "class", "cooking__stepper");
                    builder.OpenElement(21, "div");
                    builder.AddAttribute(22, "class", "cooking__stepper-btn");
                    // Minus is always wired; limits are left to the parent callback.
                    builder.AddAttribute(23, "onclick", EventCallback.Factory.Create(this, () => DecreaseFeedingNum(selectedCooking)));
                    builder.AddMarkupContent(24, "<i class=\"fas fa-minus\"></i>");
                    builder.CloseElement();
                    builder.OpenElement(25, "div");
                    builder.AddAttribute(26, "class", "cooking__stepper-btn");
                    // Plus works only when stock is unknown (-1) or positive; e.g. leftNum 3
                    // increases, while leftNum 0 does nothing.
                    builder.AddAttribute(27, "onclick", EventCallback.Factory.Create(this, () => leftNum > 0 || leftNum == -1 ? IncreaseFeedingNum(selectedCooking) : Task.CompletedTask));
                    builder.AddMarkupContent(28, "<i class=\"fas fa-plus\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    // The plus icon for an unselected feeding has no handler of its own; the click
                    // bubbles up to the card's onclick, which adds the feeding.
                    builder.AddMarkupContent(29, "<div class=\"cooking__stepper\"><div class=\"cooking__stepper-btn\"><i class=\"fas fa-plus\"></i></div></div>");
                }
                // The sold-out tag takes priority; otherwise a remaining count shows when stock is
                // known and positive.
                if (isSaleout)
                {
                    builder.AddMarkupContent(30, "<div class=\"cooking__item-tag\">售罄</div>");
                }
                else if (leftNum > 0)
                {
                    builder.OpenElement(31, "div");
                    builder.AddAttribute(32, "class", "cooking__item-tag");
                    builder.AddContent(33, "剩余");
                    builder.AddContent(34, leftNum.ToString("g0"));
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 临时做法分类
    /// </summary>
    private void BuildTempCookingGroup(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "cooking");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "cooking__header");
        builder.AddMarkupContent(4, "<span>临时做法</span>");
        // The edit button appears only when the configured temporary list has entries.
        if ((DataCache.Instance.OfflineConfig.TempCookingList?.Count ?? 0) > 0)
        {
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "cooking__type-edit");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create(this, EditTempCooking));
            builder.AddMarkupContent(8, "<i class=\"iconfont icon-edit\"></i>编辑");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "cooking__grid cooking__grid--columns-" + Cols);
        // The add tile always comes first in the grid, before any existing temporary cookings.
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "cooking__item cooking__item-add");
        builder.AddAttribute(13, "onclick", EventCallback.Factory.Create(this, AddTempCooking));
        builder.AddMarkupContent(14, "<i class=\"iconfont icon-tianjia\"></i>");
        builder.AddMarkupContent(15, "<div class=\"cooking__item-name\">添加临时做法</div>");
        builder.CloseElement();
        foreach (var cooking in DisplayTempCookingList)
        {
            // Selected when the dish has a temporary cook item whose RequestId equals this
            // temporary Id.
            var isSelected = Dish!.CookItems?.Find(t => t.RequestId == cooking.Id && t.IsTemp == 1) != null;
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "cooking__item " + (!Dish.IsShopCart ? "disabled" : "") + " " + (isSelected ? "selected" : ""));
            // Temporary tiles have no sold-out check; every click goes to the parent through
            // TempCookingChanged.
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create(this, () => TempCookingChanged(cooking)));
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "cooking__item-name");
            builder.AddContent(21, cooking.Name);
            builder.CloseElement();
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "cooking__item-price");
            if (cooking.Price > 0)
            {
                builder.OpenElement(24, "span");
                builder.AddAttribute(25, "class", "cooking__item-amount");
                builder.AddContent(26, "+￥");
                builder.AddContent(27, cooking.Price);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }
}
