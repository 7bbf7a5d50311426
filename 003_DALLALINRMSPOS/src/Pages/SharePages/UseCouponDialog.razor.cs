/*
 * Lets the cashier pick member coupons for the current order, trying each choice on a separate
 * ConsumptionLogic before anything is handed back. On init it loads the member's coupons and
 * passes them to the SaveCoupons callback to get that working logic. It snapshots the coupons
 * already in use and their counts, then builds the grouped display data. Card clicks go to
 * SetCouponUsedNum for ordinary coupons or UseTimesCouponPromo for goods coupons with TotalNum
 * above 1; each changes the working logic, recomputes the not-usable reasons, drops zero-amount
 * coupon promos and rebuilds the in-use id set before re-rendering. Submit calls UseCoupons only
 * if the selection differs from the snapshot, after a member password check when one is required.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Member;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Enums.Coupon;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public class UseCouponDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Receives the loaded coupon list and returns the ConsumptionLogic stored as _copyOrdrLogic;
    /// every try, removal and final read in this dialog goes through that returned object.
    /// </summary>
    [Parameter]
    public Func<List<BaseCouponVModel>, Task<ConsumptionLogic>> SaveCoupons { get; set; } = null!;

    /// <summary>
    /// Invoked only from Submit, and only when the selection changed, with this dialog and one
    /// entry per coupon promo on the working logic: its coupon id and current use count.
    /// </summary>
    [Parameter]
    public Func<UseCouponDialog, List<UseCouponParamVModel>, Task> UseCoupons { get; set; } = null!;

    [Parameter]
    public ConsumptionService Service { get; set; } = null!;

    /// <summary>
    /// Read from Service on every access; used for the member card info and the password-check
    /// decision, not for trying coupons.
    /// </summary>
    private ConsumptionLogic OrderLogic => Service.OrderLogic;

    // 合并显示的券数据
    private Dictionary<BaseCouponVModel, List<BaseCouponVModel>>? _mergeDisplayCoupons;

    // 用于选券计算的订单
    private ConsumptionLogic _copyOrdrLogic = null!;
    
    // 当前的券数据
    private List<BaseCouponVModel> _currentCoupons = new();

    // 已选中（使用中）的券Id
    private HashSet<long> _usedCouponIds = [];

    // 不能使用的原因
    private Dictionary<long, string> _couponNotUseReasonMap = new();
    // 次卡最大使用数
    private Dictionary<long, int> _timesCouponMaxUseNumMap = new();

    // 打开时已使用的券及使用数量
    private Dictionary<long, int> _orginalCouponUsedInfo = new();

    /// <summary>
    /// Loads coupons, gets the working logic, snapshots usage and builds display data, in that
    /// order, because each step reads what the previous one set.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await Invoke(async () =>
        {
            // Coupon promos already on the live order seed the in-use set and are also passed to
            // QueryCouponList.
            _usedCouponIds = Service.OrderLogic.ConsumptionPromos.Where(t => t.PromoType == OrderPromoType.Coupon)
                .Select(t => t.CouponId)
                .ToHashSet();

            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // CardInfo is dereferenced with "!", so the dialog expects a member card on the
                // order.
                _currentCoupons =
                    await new CouponApi().QueryCouponList(OrderLogic.CardInfo!.MemberId, _usedCouponIds.ToList(), true);
            }, "加载中，请稍候...", showLoadingTimer: 200);
            // A null query result is treated as an empty list so SaveCoupons always sets
            // _copyOrdrLogic, which the lines below read.
            _currentCoupons ??= new();
            if (_currentCoupons != null)
            {
                _copyOrdrLogic = await SaveCoupons(_currentCoupons);
            }
            // Snapshot of coupon promos with a positive use count, keyed by coupon id;
            // IsCouponUseChanged compares the working logic against it. ToDictionary throws if two
            // such promos share a coupon id.
            _orginalCouponUsedInfo = _copyOrdrLogic.ConsumptionPromos
                .Where(t => t.PromoType == OrderPromoType.Coupon && t.CurrentUseNum > 0).ToDictionary(
                    t => t.CouponId, t => t.CurrentUseNum);
            // Seeded with the same counts so coupons already in use have an entry;
            // LoadDisplayCoupons then overwrites the entry for every goods coupon whose TotalNum
            // exceeds 1.
            _timesCouponMaxUseNumMap =
                _copyOrdrLogic.ConsumptionPromos.Where(t => t.PromoType == OrderPromoType.Coupon && t.CurrentUseNum > 0)
                    .ToDictionary(k => k.CouponId, v => v.CurrentUseNum);
            LoadDisplayCoupons();
        });
    }


    /// <summary>
    /// 加载显示的数据
    /// </summary>
    private void LoadDisplayCoupons()
    {
        // Captured for the sort at the end: coupons are ordered by GroupId, then those with a
        // promo on the order first, then usable before unusable. They are then grouped by GroupId,
        // and each group's key is its first coupon in that order, which becomes the card shown for
        // the group.
        var consumptionPromo = _copyOrdrLogic.ConsumptionPromos;
        // 获取每一张票券不能使用的原因
        var templateNotUseReasonDict = new Dictionary<long, string>();
        // First pass gives every member coupon a reason string, where empty means usable. The
        // check runs once per TemplateRecordId and its reason is reused: three coupons of one
        // template cost one CheckCanUseCouponPromo call.
        foreach (var coupon in _copyOrdrLogic.MemberCoupons)
        {
            // 已使用的优惠券，默认为空
            if (_usedCouponIds.Contains(coupon.CouponId))
            {
                // Coupons in use always get an empty reason, so they stay selectable and sort as
                // usable.
                _couponNotUseReasonMap[coupon.CouponId] = string.Empty;
                continue;
            }
            var couponVM = (BaseCouponVModel)coupon;
            // 尝试从字典中获取，如果已存在则直接使用
            if (templateNotUseReasonDict.TryGetValue(couponVM.TemplateRecordId, out var existReason))
            {
                _couponNotUseReasonMap[coupon.CouponId] = existReason;
            }
            else
            {
                // 不存在则调用方法获取，并存储到字典
                _copyOrdrLogic.CheckCanUseCouponPromo(coupon.Id, false, out var reason);
                // The check takes coupon.Id, while both maps here are keyed by CouponId.
                _couponNotUseReasonMap[coupon.CouponId] = reason;
                templateNotUseReasonDict[couponVM.TemplateRecordId] = reason; // 存入字典
            }
        }

        // 结算获取不能使用的原因并集
        foreach (var coupone in _copyOrdrLogic.MemberCoupons)
        {
            // Second pass covers only goods coupons with TotalNum above 1. It asks for the largest
            // usable count, which is always stored, and a reason that replaces the first-pass
            // reason only when the coupon is not in use.
            if (coupone is not GoodsCouponVModel goodsCoupon || goodsCoupon.TotalNum <= 1) continue;
            
            _copyOrdrLogic.CheckCanUseTimesCouponPromo(coupone.Id, out var notUseReason,out int useMaxNum);
            _timesCouponMaxUseNumMap[coupone.CouponId] = useMaxNum;
            if (!_usedCouponIds.Contains(coupone.CouponId))
            {
                _couponNotUseReasonMap[coupone.CouponId] = notUseReason;
            }
        }

        // 获取合并显示的数据
        _mergeDisplayCoupons = _copyOrdrLogic.MemberCoupons.Select(t => (BaseCouponVModel)t).OrderBy(t => t.GroupId)
            .ThenBy(t => consumptionPromo.Any(p => p.CouponId == t.CouponId) ? 0 : 1).ThenBy(t =>
                !string.IsNullOrEmpty(_couponNotUseReasonMap[t.CouponId])
                    ? 1
                    : 0)
            .GroupBy(g => g.GroupId)
            .ToDictionary(k => k.FirstOrDefault()!, v => v.ToList());
    }

    /// <summary>
    /// 设置卡券使用数量
    /// </summary>
    /// <param name="coupons">勾选的券</param>
    /// <param name="num">使用券数量</param>
    /// <param name="usedType">1:点击使用优惠券 2:改变使用数量</param>
    private async Task SetCouponUsedNum(List<BaseCouponVModel> coupons, int num, int usedType)
    {
        await Invoke(async () =>
        {
            // A card click (usedType 1) does nothing when any coupon in the group is already in
            // use; count changes (usedType 2) go on.
            if (usedType == 1 && coupons.Exists(t => _usedCouponIds.Contains(t.CouponId)))
            {
                return;
            }

            // A positive num applies coupons; zero or less removes every coupon passed in.
            if (num > 0)
            {
                // Only coupons with a blank reason are candidates. The map lookup needs an entry
                // for each coupon, which LoadDisplayCoupons provides.
                var canUseCoupons =
                    coupons.Where(t => string.IsNullOrWhiteSpace(_couponNotUseReasonMap[t.CouponId]));
                if (canUseCoupons.IsNullOrEmpty())
                {
                    return;
                }

                // Example: num 3 with 2 usable coupons gives maxNum 2; the "at most 2" message
                // shows and 2 coupons are applied.
                var maxNum = Math.Min(canUseCoupons.Count(), num);
                if (maxNum < num)
                {
                    AlertDialog.ShowErrorMessage($"最多只能使用{maxNum}张");
                }

                IEnumerable<BaseCouponVModel>? needUseCoupone = canUseCoupons;
                // Lowest Id first, so the same request always picks the same coupons.
                var selectCoupons = needUseCoupone.OrderBy(t => t.Id).Take(maxNum).ToList();
                // Any conflicting promos are shown in a dialog; any answer but Yes returns before
                // the working logic is touched.
                var conflictPromos = _copyOrdrLogic.CheckConflictTryUseCoupon(selectCoupons);
                if (!conflictPromos.IsNullOrEmpty())
                {
                    if (await AlertDialog.ShowDialog<OrderPromoConflictMsgDialog, DialogResult>(new DialogCompOption
                        {
                            Title = "提醒",
                            Size = BootstrapBlazor.Components.Size.Large,
                            ComponentParamters = new Dictionary<string, object?>
                                { ["CurrentPromoCode"] = PromotionCode.Coupon, ["ConflictPromos"] = conflictPromos }
                        }) != DialogResult.Yes)
                    {
                        return;
                    }
                }
                
                // The first chosen coupon's GroupId is used after applying to find a promo in the
                // same group carrying a NotUseReason, which means not all requested coupons took
                // effect.
                BaseCouponVModel? couponTemp = selectCoupons.FirstOrDefault()!;
                _copyOrdrLogic.TryUseCoupon(selectCoupons, false);
                var couponPromo = _copyOrdrLogic.ConsumptionPromos.FirstOrDefault(t =>
                    t.ExtraVm!.CouponGroupId == couponTemp.GroupId && !string.IsNullOrEmpty(t.ExtraVm!.PromoInfoVm!.NotUseReason));
                // The group count in the message below is taken after zero-amount coupon promos
                // are removed here. Example: three requested and one gives no discount leaves 2,
                // so the message reads "at most 2".
                _copyOrdrLogic.ConsumptionPromos.RemoveAll(t =>
                    t.PromoType == OrderPromoType.Coupon && t.TotalPromoAmount == 0);
                if (couponPromo != null)
                {
                    await AlertDialog.ShowErrorMessage($"最多只能使用{_copyOrdrLogic.ConsumptionPromos.Count(t=>t.ExtraVm!.CouponGroupId==couponTemp.GroupId)}张");
                }
            }
            else
            {
                _copyOrdrLogic.TryRemoveUsedCoupons(coupons);
            }

            // Reasons and display data are rebuilt against the changed logic. The in-use set is
            // then rebuilt from coupon promos with a positive amount, so a coupon counts as in use
            // only while it yields a discount.
            LoadDisplayCoupons();
            _copyOrdrLogic.ConsumptionPromos.RemoveAll(t =>
                t.PromoType == OrderPromoType.Coupon && t.TotalPromoAmount == 0);
            _usedCouponIds = _copyOrdrLogic.ConsumptionPromos.Where(t =>
                t.PromoType == OrderPromoType.Coupon && t.TotalPromoAmount > 0).Select(t => t.CouponId).ToHashSet();
            StateHasChanged();
        });
    }

    /// <summary>
    /// 使用次票券
    /// </summary>
    /// <param name="coupon">使用的卡券</param>
    /// <param name="num">本次使用次券数</param>
    /// <param name="usedType">1:点击使用优惠券 2:改变使用数量</param>
    private async Task UseTimesCouponPromo(BaseCouponVModel coupon, int num, int usedType)
    {
        await Invoke(async () =>
        {
            // Only goods coupons with TotalNum above 1 are handled here; any other coupon gets an
            // error message and no change.
            if (coupon is not GoodsCouponVModel ticket || ticket.TotalNum <= 1)
            {
                await AlertDialog.ShowErrorMessage($"非次卡券");
                return;
            }

            if (num > 0)
            {
                // LoadDisplayCoupons stores an entry for every coupon that passes the check above,
                // so this lookup finds one.
                var useMaxNum = _timesCouponMaxUseNumMap[ticket.CouponId];
                if (useMaxNum <= 0)
                {
                    // A max of zero or less removes any current use of this coupon and returns
                    // before the display is rebuilt.
                    _copyOrdrLogic.TryRemoveUsedCoupons([coupon]);
                    await AlertDialog.ShowErrorMessage($"没有满足使用条件");
                    return;
                }

                // Unlike SetCouponUsedNum, an over-large request is not clamped. Example: max 2
                // and a request of 3 shows "at most 2 portions" and applies nothing.
                var newNum = Math.Min(useMaxNum, num);
                if (newNum < num)
                {
                    AlertDialog.ShowErrorMessage($"本单最多只能使用{newNum}份");
                    StateHasChanged();
                    return;
                }

                // Conflicts are checked with the full requested count; any answer but Yes leaves
                // the working logic unchanged.
                var conflicts = _copyOrdrLogic.CheckConflictTryUseTimesCoupon(ticket, num);
                if (!conflicts.IsNullOrEmpty())
                {
                    var showNextOp = await AlertDialog.ShowDialog<OrderPromoConflictMsgDialog, DialogResult>(
                        new DialogCompOption
                        {
                            Title = "提醒", Size = BootstrapBlazor.Components.Size.Large,
                            ComponentParamters = new Dictionary<string, object?>
                                { ["CurrentPromoCode"] = PromotionCode.Coupon, ["ConflictPromos"] = conflicts }
                        });
                    if (showNextOp != DialogResult.Yes)
                    {
                        return;
                    }
                }

                // The id is added at once; the in-use set is rebuilt below from promo amounts
                // anyway.
                _copyOrdrLogic.TryUseTimesCoupon(coupon, num, false);
                _usedCouponIds.Add(coupon.CouponId);
            }
            else
            {
                // A count of zero or less removes this coupon's use.
                _copyOrdrLogic.TryRemoveUsedCoupons([coupon]);
            }

            LoadDisplayCoupons();
            _copyOrdrLogic.ConsumptionPromos.RemoveAll(t =>
                t.PromoType == OrderPromoType.Coupon && t.TotalPromoAmount == 0);
            _usedCouponIds = _copyOrdrLogic.ConsumptionPromos.Where(t =>
                t.PromoType == OrderPromoType.Coupon && t.TotalPromoAmount > 0).Select(t => t.CouponId).ToHashSet();
            StateHasChanged();
        });
    }

    /// <summary>
    /// Opens the template detail dialog for the clicked card and ignores its result; wired to
    /// OnDetailClick on both kinds of card.
    /// </summary>
    private async Task TicketDetail(long templateRecordId)
    {
        var option = new DialogCompOption
        {
            Title = "优惠券详情", Size = BootstrapBlazor.Components.Size.Large, ComponentParamters =
                new Dictionary<string, object?> { ["CouponTemplateRecordId"] = templateRecordId }
        };
        await AlertDialog.ShowDialog<CouponTemplateDetailDialog, bool>(option);
    }

    /// <summary>
    /// With no change in selection it just closes, skipping both the password check and UseCoupons.
    /// </summary>
    public override Task Submit() => Invoke(async () =>
    {
        if (!IsCouponUseChanged())
        {
            await Close();
            return;
        }

        // Only when the service says member coupons need a password. A failed verification leaves
        // the dialog open. A success marks the member as checked on the service before the coupons
        // are sent.
        if (ConsumptionService.MemberCouponNeedCheckPassword(OrderLogic))
        {
            if (!await UIHelper.VerifyMemberAsset(AlertDialog, OrderLogic.CardInfo!, false))
            {
                return;
            }

            await InvokeInLoadingWithLoadingTimer(async () => { await Service.SetHasMemberChecked(); });
        }

        // Sends every coupon promo on the working logic, not just the changed ones.
        await UseCoupons(this, _copyOrdrLogic.ConsumptionPromos.Where(t => t.PromoType == OrderPromoType.Coupon)
            .Select(t => new UseCouponParamVModel { CouponId = t.CouponId, UsedNum = t.CurrentUseNum }).ToList());
    });

    /// <summary>
    /// Compares both ways. Example: snapshot {A:1}, working logic A:1 and B:1; the first loop
    /// passes, but the second finds B missing from the snapshot and returns true. Because the
    /// snapshot holds only positive counts, a coupon promo with a count of 0 also counts as a
    /// change.
    /// </summary>
    private bool IsCouponUseChanged()
    {
        foreach (var oldCoupon in _orginalCouponUsedInfo)
        {
            var couponPromo = _copyOrdrLogic.ConsumptionPromos.FirstOrDefault(x => x.PromoType == OrderPromoType.Coupon && x.CouponId == oldCoupon.Key);
            if (couponPromo == null || couponPromo.CurrentUseNum != oldCoupon.Value)
            {
                return true;
            }
        }

        foreach (var coupon in _copyOrdrLogic.ConsumptionPromos.Where(t => t.PromoType == OrderPromoType.Coupon))
        {
            if (!_orginalCouponUsedInfo.TryGetValue(coupon.CouponId, out int usedNum))
            {
                return true;
            }
            if (usedNum == coupon.CurrentUseNum)
            {
                continue;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Sequence numbers are fixed per source position so the renderer can match elements between
    /// renders; the card helpers number their own component frames.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal coupon-modal");
        builder.AddAttribute(2, "data-flag", "UseCouponDialog");

        // 标题栏
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "m-modal__header");
        builder.AddMarkupContent(5, "<div class=\"m-modal__title\">优惠券</div>");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "m-modal__close-btn");
        builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddMarkupContent(9, "<i class=\"iconfont icon-modal-close\"></i>");
        builder.CloseElement();
        builder.CloseElement();

        // 券列表
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "m-modal__body coupon-modal__body");
        // Null means loading has not finished; an empty dictionary means the member has no coupons
        // to show.
        if (_mergeDisplayCoupons.IsNullOrEmpty())
        {
            if (_mergeDisplayCoupons == null)
            {
                builder.AddMarkupContent(12,
                    "<div class=\"m-modal__loading\"><i class=\"iconfont icon-spin\"></i><span>加载中...</span></div>");
            }
            else
            {
                builder.AddMarkupContent(13,
                    "<div class=\"m-modal__empty discount-empty\"><div class=\"m-modal__empty-text\">没有可用票券</div></div>");
            }
        }
        else
        {
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "coupon-list");
            foreach (var (displayCoupon, coupons) in _mergeDisplayCoupons!)
            {
                // In a goods-coupon group, single-use coupons (TotalNum 1 or less) share one card
                // and each multi-use coupon gets its own card. Any other group is one merged card,
                // and exchange coupons stay clickable when in use.
                if (displayCoupon.CouponType == CouponType.GoodsCoupon)
                {
                    // 单次券合并显示，次票券逐张显示
                    var singleCoupons = coupons.Where(t => t.TotalNum <= 1).ToList();
                    if (singleCoupons.Any())
                    {
                        // The count shown is the number of single-use coupons, not the whole
                        // group.
                        RenderMergedCouponCard(builder, singleCoupons.FirstOrDefault()!, singleCoupons, singleCoupons.Count, false);
                    }

                    var timesCoupons = coupons.Where(t => t.TotalNum > 1);
                    if (!timesCoupons.IsNullOrEmpty())
                    {
                        foreach (var timesCoupon in timesCoupons)
                        {
                            RenderTimesCouponCard(builder, timesCoupon);
                        }
                    }
                }
                else
                {
                    RenderMergedCouponCard(builder, displayCoupon, coupons, coupons.Count,
                        displayCoupon.CouponType == CouponType.ExchangeCoupon);
                }
            }
            builder.CloseElement();
        }
        builder.CloseElement();

        // 底部按钮
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "m-modal__footer");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "m-modal__btns m-modal__btns--avg");
        builder.OpenElement(20, "button");
        builder.AddAttribute(21, "class", "m-modal__btn m-modal__btn--default");
        builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddContent(23, "取消");
        builder.CloseElement();
        builder.OpenElement(24, "button");
        builder.AddAttribute(25, "class", "m-modal__btn m-modal__btn--primary");
        builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
        builder.AddContent(27, "确定");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// 显示合并的券卡片
    /// </summary>
    /// <param name="builder">渲染构建器</param>
    /// <param name="displayCoupon">显示的券</param>
    /// <param name="coupons">同组的券</param>
    /// <param name="count">显示的张数</param>
    /// <param name="alwaysClickable">已使用时是否仍可点击</param>
    private void RenderMergedCouponCard(RenderTreeBuilder builder, BaseCouponVModel displayCoupon,
        List<BaseCouponVModel> coupons, int count, bool alwaysClickable)
    {
        // The card counts as usable if any coupon in the group is usable. Example: three coupons
        // with one usable shows no reason. Otherwise it shows the display coupon's reason.
        var notUseReason = coupons.Any(t => string.IsNullOrWhiteSpace(_couponNotUseReasonMap[t.CouponId]))
            ? string.Empty
            : _couponNotUseReasonMap[displayCoupon.CouponId];
        // Number of the group's coupons in the in-use set; a positive count marks the card
        // selected.
        var usedCount = coupons.Count(t => _usedCouponIds.Contains(t.CouponId));

        builder.OpenComponent<CouponUseCardComp>(0);
        builder.AddComponentParameter(1, "Coupon", displayCoupon);
        builder.AddComponentParameter(2, "CountText", $"{count}张");
        builder.AddComponentParameter(3, "UsedCount", usedCount);
        builder.AddComponentParameter(4, "IsSelected", usedCount > 0);
        builder.AddComponentParameter(5, "NotUseReason", notUseReason);
        // Shows the earliest end time in the group.
        builder.AddComponentParameter(6, "AvailableText", "有效期至：" + coupons.Min(t => t.EndTime).ToDateString());
        // A click applies one coupon as usedType 1, unless the group is already in use and not
        // alwaysClickable. A count change passes the new count as usedType 2.
        builder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create(this,
            () => alwaysClickable || usedCount <= 0 ? SetCouponUsedNum(coupons, 1, 1) : Task.CompletedTask));
        builder.AddComponentParameter(8, "UsedCountChanged",
            EventCallback.Factory.Create<int>(this, num => SetCouponUsedNum(coupons, num, 2)));
        builder.AddComponentParameter(9, "OnDetailClick", EventCallback.Factory.Create<long>(this, TicketDetail));
        builder.CloseComponent();
    }

    /// <summary>
    /// 显示次票券卡片
    /// </summary>
    /// <param name="builder">渲染构建器</param>
    /// <param name="coupon">次票券</param>
    private void RenderTimesCouponCard(RenderTreeBuilder builder, BaseCouponVModel coupon)
    {
        // The caller only passes goods coupons with TotalNum above 1, so the cast succeeds.
        var ticket = (coupon as GoodsCouponVModel)!;
        int? timesMaxUseNum = _timesCouponMaxUseNumMap[ticket.CouponId];

        builder.OpenComponent<CouponUseCardComp>(0);
        builder.AddComponentParameter(1, "Coupon", ticket);
        builder.AddComponentParameter(2, "CountText", $"剩余{coupon.UnusedNum}份");
        // The used count comes from the coupon model itself, while IsSelected comes from the
        // in-use set.
        builder.AddComponentParameter(3, "UsedCount", ticket.CurrentUsedNum);
        builder.AddComponentParameter(4, "IsSelected", _usedCouponIds.Contains(ticket.CouponId));
        builder.AddComponentParameter(5, "NotUseReason", _couponNotUseReasonMap[ticket.CouponId]);
        builder.AddComponentParameter(6, "IsTimesCoupon", true);
        builder.AddComponentParameter(7, "TimesMaxUseNum", timesMaxUseNum);
        builder.AddComponentParameter(8, "AvailableText", "有效期至：" + ticket.EndTime.ToDateString());
        // A click applies one portion only when the coupon is not yet in use; changing the count
        // always goes to UseTimesCouponPromo.
        builder.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create(this,
            () => _usedCouponIds.Contains(ticket.CouponId) ? Task.CompletedTask : UseTimesCouponPromo(ticket, 1, 1)));
        builder.AddComponentParameter(10, "UsedCountChanged",
            EventCallback.Factory.Create<int>(this, num => UseTimesCouponPromo(ticket, num, 2)));
        builder.AddComponentParameter(11, "OnDetailClick", EventCallback.Factory.Create<long>(this, TicketDetail));
        builder.CloseComponent();
    }
}
