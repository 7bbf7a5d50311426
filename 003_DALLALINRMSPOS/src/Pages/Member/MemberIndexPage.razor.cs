/*
 * Renders the member centre as one routed page: a header with a back button and five tabs, and a
 * main area that shows exactly one child page, chosen by `CurrentActive`. Each tab click runs a
 * `Go*` handler that only changes `CurrentActive`, and the re-render that follows swaps in the
 * matching child. `MemberSearchPage` reports its search keyword and chosen card back through
 * `OnSearchMember`, which stores the keyword so that page gets it again as `SearchMemberKey` on
 * later renders. The same child can jump to the recharge tab with a prepared query through
 * `GoMemberRechargeList`, which hands that query to `MemberRechargeListPage`.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models.Enums.Member;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.Pages.Member.CouponPackage;
using DALLALIN.RMS.POS.Pages.Member.EquitiesCard;
using DALLALIN.RMS.POS.Pages.Member.PhysicalCardPage;
using DALLALIN.RMS.POS.Pages.Member.Recharge;

namespace DALLALIN.RMS.POS.Pages.Member;

/// <summary>
/// 会员
/// </summary>
[Route("/member-index")]
public class MemberIndexPage : BasePage
{
    /// <summary>
    /// Decides which of the five content branches in `BuildRenderTree` is rendered; the tab
    /// handlers overwrite it locally, and it starts on the member search view.
    /// </summary>
    [Parameter] public MemberCenterActive CurrentActive { get; set; } = MemberCenterActive.Member;

    // 会员搜索关键字
    string? MemberSearchInitData { get; set; }
    /// <summary>
    /// Set together with `MemberSearchInitData` each time the search child reports a result.
    /// </summary>
    private CardDetailVModel? CurrentMemberCard { get; set; }
    /// <summary>
    /// 充值订单查询请求
    /// </summary>
    QueryRechargePageListParamModel? RechargeInitData { get; set; }

    /// <summary>
    /// The back button leaves the member centre for the navigation menu instead of switching a tab.
    /// </summary>
    Task GoIndex()
    {
        NavigateToPage("/navigation-menu");

        return Task.CompletedTask;
    }

    /// <summary>
    /// Blazor re-renders this component after an `EventCallback` handler completes, so setting
    /// `CurrentActive` and returning a completed task is enough to swap the content.
    /// </summary>
    Task GoMemberIndex()
    {
        CurrentActive = MemberCenterActive.Member;

        return Task.CompletedTask;
    }

    Task GoMemberEquitiesCardBuyList()
    {
        CurrentActive = MemberCenterActive.MemberEquitiesCardBuyList;

        return Task.CompletedTask;
    }

    Task GoMemberCouponPackageBuyList()
    {
        CurrentActive = MemberCenterActive.MemberCouponPackageBuyList;

        return Task.CompletedTask;
    }

    async Task GoPhysicalCard()
    {
        CurrentActive = MemberCenterActive.PhysicalCard;

        await Task.CompletedTask;
    }

    /// <summary>
    /// Reached from the recharge tab with null, which opens the list with no preset query, and from
    /// `MemberSearchPage` with a prepared request. The explicit `StateHasChanged` is needed because
    /// the child invokes a plain `Func` delegate, which does not trigger a re-render of this page
    /// the way an `EventCallback` does.
    /// </summary>
    async Task GoMemberRechargeList(QueryRechargePageListParamModel? request = null)
    {
        RechargeInitData = request;
        CurrentActive = MemberCenterActive.Recharge;

        StateHasChanged();

        await Task.CompletedTask;
    }

    /// <summary>
    /// Stores the keyword so that returning to the member tab rebuilds `MemberSearchPage` with the
    /// last search; like `GoMemberRechargeList`, this is called through a `Func` parameter and so
    /// re-renders explicitly.
    /// </summary>
    async Task OnSearchMember(string SearchMemberKey, CardDetailVModel? CurrentMemberCard)
    {
        this.MemberSearchInitData = SearchMemberKey;
        this.CurrentMemberCard = CurrentMemberCard;

        await Task.CompletedTask;
        StateHasChanged();
    }

    /// <summary>
    /// Sequence numbers are fixed literals, and each content branch has its own, so the diff treats
    /// each child page as a separate component.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "m-page-layout");
        builder.AddAttribute(2, "data-flag", "MemberIndexPage");

        // 顶部导航
        builder.OpenElement(3, "header");
        builder.AddAttribute(4, "class", "m-page-layout__header");
        builder.OpenElement(5, "nav");
        builder.AddAttribute(6, "class", "m-navbar");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "m-navbar__left");

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "m-navbar__menu");
        builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoIndex));
        builder.AddMarkupContent(12, "<i class=\"iconfont icon-back\"></i>");
        builder.AddMarkupContent(13, "<span>返回</span>");
        builder.CloseElement();

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "m-navbar-tabs m-navbar__tabs");
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "m-navbar-tabs__content j-mouse-x-scroll j-wheel-x-scroll");
        // Each tab is wrapped in its own region by `RenderTab`, so only the outer numbers 18 to 22
        // need to be unique here.
        RenderTab(builder, 18, MemberCenterActive.Member, "会员", GoMemberIndex);
        // These two handlers are wrapped in lambdas to fit `Func<Task>`: `GoMemberRechargeList`
        // takes a parameter, and `GoPhysicalCard` is wrapped in the same way.
        RenderTab(builder, 19, MemberCenterActive.PhysicalCard, "实体卡", () => GoPhysicalCard());
        RenderTab(builder, 20, MemberCenterActive.Recharge, "充值订单", () => GoMemberRechargeList(null));
        RenderTab(builder, 21, MemberCenterActive.MemberEquitiesCardBuyList, "权益卡订单", GoMemberEquitiesCardBuyList);
        RenderTab(builder, 22, MemberCenterActive.MemberCouponPackageBuyList, "券包订单", GoMemberCouponPackageBuyList);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "m-navbar__right");
        builder.OpenComponent<TopBarCommonComp>(25);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        // 内容区
        builder.OpenElement(26, "main");
        builder.AddAttribute(27, "class", "m-page-layout__main");

        // `CurrentActive` holds a single value, so at most one branch matches; switching tabs
        // removes the previous child component, and its state goes with it.
        if (CurrentActive == MemberCenterActive.Member)
        {
            builder.OpenComponent<MemberSearchPage>(28);
            builder.AddComponentParameter(29, "SearchMemberKey", MemberSearchInitData);
            // `AddComponentParameter` takes an object, so each method group is cast to the
            // delegate type the child parameter expects.
            builder.AddComponentParameter(30, "OnEmitSearchMember", (Func<string, CardDetailVModel?, Task>)OnSearchMember);
            builder.AddComponentParameter(31, "OnGoRecharge", (Func<QueryRechargePageListParamModel?, Task>)GoMemberRechargeList);
            builder.CloseComponent();
        }

        if (CurrentActive == MemberCenterActive.PhysicalCard)
        {
            builder.OpenComponent<PhysicalCardIndexPage>(32);
            builder.CloseComponent();
        }

        if (CurrentActive == MemberCenterActive.Recharge)
        {
            builder.OpenComponent<MemberRechargeListPage>(33);
            builder.AddComponentParameter(34, "QueryRequest", RechargeInitData);
            builder.CloseComponent();
        }

        if (CurrentActive == MemberCenterActive.MemberEquitiesCardBuyList)
        {
            builder.OpenComponent<MemberEquitiesCardBuyListPage>(35);
            builder.CloseComponent();
        }

        if (CurrentActive == MemberCenterActive.MemberCouponPackageBuyList)
        {
            builder.OpenComponent<MemberCouponPackageBuyListPage>(36);
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Emits one tab inside its own region, so the inner sequence numbers 0 to 3 can repeat for
    /// every tab.
    /// </summary>
    void RenderTab(RenderTreeBuilder builder, int sequence, MemberCenterActive active, string title, Func<Task> onClick)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        // For example, while `Recharge` is active that tab gets "m-navbar-tabs__tab
        // m-navbar-tabs__tab--active", and every other tab gets the base class plus a trailing
        // space.
        builder.AddAttribute(1, "class", "m-navbar-tabs__tab " + (CurrentActive == active ? "m-navbar-tabs__tab--active" : ""));
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddContent(3, title);
        builder.CloseElement();
        builder.CloseRegion();
    }
}
