/*
 * Shows one physical card, its paged balance flow and a button that revokes the card after
 * confirmation. OnInitializedAsync fetches the card by CardId, copies its CardId into PageRequest
 * and loads page 1. OnPageClick reuses that same PageRequest for every page, changes only PageNum
 * and derives PageCount for the pager. BuildRenderTree draws nothing until the card has loaded; it
 * then draws the card summary table, the flow rows, the pager when there is more than one page,
 * and the refund button. OnRefund asks for confirmation, builds a RevokeCardParamModel with a new
 * trade number and the current terminal, and calls RevokeCard.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.POS.Pages.Member.PhysicalCardPage
{
    /// <summary>
    ///  实体卡退卡页面
    /// </summary>
    public class PhysicalCardRefundPage : POS.Components.Cores.BasePage
    {

        [Parameter]
        public long CardId { get; set; }

        /// <summary>
        /// Starts as an empty list so the flow table can render with no rows before the first page
        /// arrives.
        /// </summary>
        private List<MemberCardBalanceFlowResponse> FlowList { get; set; } = new List<MemberCardBalanceFlowResponse>();
        /// <summary>
        /// Shared query state: CardId is set once at load, PageNum changes on each page click, and
        /// PageSize is read to compute PageCount.
        /// </summary>
        private QueryAccountFlowPageListParamModel PageRequest { get; set; } = new QueryAccountFlowPageListParamModel();

        /// <summary>
        /// 实体卡信息
        /// </summary>
        private PhysicalCardDetailResponse CurrentPhysicalCard { get; set; }

        /// <summary>
        /// 总页数
        /// </summary>
        private int PageCount { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // The card is fetched first because its CardId filters the flow query that
                // follows, so this order must stay.
                this.CurrentPhysicalCard = await new MemberApi().GetPhysicalCardByCardId(this.CardId);
                this.PageRequest.CardId = this.CurrentPhysicalCard.CardId;
                await OnPageClick(1);

                return true;
            });

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Called with 1 at load and by the pager with the chosen page number; each call replaces
        /// FlowList rather than appending to it.
        /// </summary>
        private async Task OnPageClick(int pageIndex)
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                this.PageRequest.PageNum = pageIndex;
                var page = await new MemberApi().GetBalanceFlowPageList(this.PageRequest);

                this.FlowList = page.Items;

                // 计算出页数
                if (page.TotalCount % this.PageRequest.PageSize == 0)
                {
                    // Ceiling division of records by page size. For example, 45 records at size 20
                    // leave 45 % 20 = 5, so the result is 45 / 20 + 1 = 3 pages. Forty records
                    // give exactly 2 pages, and 0 records give 0, which keeps the pager hidden.
                    this.PageCount = (page.TotalCount / this.PageRequest.PageSize);
                }
                else
                {
                    this.PageCount = ((page.TotalCount / this.PageRequest.PageSize) + 1);
                }

                // Forces a re-render so the replaced rows and the new page count show once the
                // flow list has been updated.
                this.StateHasChanged();
                return true;
            });
        }

        private async Task OnRefund()
        {
            await Invoke(async () =>
            {
                // The dialog title depends on IsGiftCard being 1. Execution continues only when
                // the dialog returns DialogResult.Yes, so closing or cancelling sends no request.
                var result = await base.AlertDialog.ShowConfirm(
                    "退卡之后将会清空卡余额和其他权益，是否确定退卡",
                    CurrentPhysicalCard.IsGiftCard == 1 ? "礼品卡退卡" : "会员卡退卡",
                    true,
                    true,
                    BootstrapBlazor.Components.Size.ExtraSmall,
                    "确定退卡",
                    "取消退卡"
                    );

                if (result != BootstrapBlazor.Components.DialogResult.Yes)
                {
                    return;
                }

                // TradeNo joins the literal 200, ShopConfig's shop code and a new SnowFlakeUtil
                // id, so each confirmed refund gets its own number. Terminal type and device id
                // come from the current ServiceContext.
                var request = new RevokeCardParamModel()
                {
                    TradeNo = $"{200}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}",
                    TerminalType = ServiceContext.Current.RequestTerminal.TerminalType,
                    TerminalId = ServiceContext.Current.RequestTerminal.DeviceId,
                    CardId = this.CurrentPhysicalCard.CardId,
                    ReasonId = 0, // 固定为0
                    Reason = string.Empty,
                };

                // The lambda returns true after RevokeCard completes, and the value returned
                // through the wrapper decides whether the success message appears.
                var res = await InvokeInLoadingWithLoadingTimer(async () =>
                {
                    await new MemberApi().RevokeCard(request);
                    this.StateHasChanged();
                    return true;
                });

                if (res)
                {
                    await base.AlertDialog.ShowInfoMessage("退卡成功！");
                }
            });
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Renders nothing until OnInitializedAsync has loaded the card, because every cell
            // below reads it.
            if (this.CurrentPhysicalCard == null)
            {
                return;
            }

            // 卡信息
            builder.OpenElement(0, "table");

            builder.OpenElement(1, "tr");
            builder.OpenElement(2, "td");
            builder.AddContent(3, CurrentPhysicalCard.CardName);
            builder.AddContent(4, " ~ ");
            builder.AddContent(5, CurrentPhysicalCard.CardTypeStr);
            builder.CloseElement();
            builder.OpenElement(6, "td");
            builder.AddMarkupContent(7, "卡号：");
            builder.AddContent(8, CurrentPhysicalCard.CardFaceNum);
            builder.CloseElement();
            builder.OpenElement(9, "td");
            builder.AddMarkupContent(10, "卡余额 ");
            // The displayed balance is the sum of the principal and gift balances; for example, 80
            // + 20 shows 100.
            builder.AddContent(11, CurrentPhysicalCard.SelfBalance + CurrentPhysicalCard.GiveBalance);
            builder.CloseElement();
            builder.OpenElement(12, "td");
            builder.AddMarkupContent(13, "含本金：");
            builder.AddContent(14, CurrentPhysicalCard.SelfBalance);
            builder.AddMarkupContent(15, " /赠储 ");
            builder.AddContent(16, CurrentPhysicalCard.GiveBalance);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "tr");
            builder.OpenElement(18, "td");
            builder.AddMarkupContent(19, "状态：");
            builder.AddContent(20, CurrentPhysicalCard.SalesStatusStr);
            builder.CloseElement();
            builder.OpenElement(21, "td");
            builder.AddMarkupContent(22, "卡工本费:");
            builder.AddContent(23, CurrentPhysicalCard.NominalFee);
            builder.CloseElement();
            builder.AddMarkupContent(24, "<td>关联订单：</td>");
            builder.OpenElement(25, "td");
            builder.AddMarkupContent(26, "售卖时间：");
            builder.AddContent(27, CurrentPhysicalCard.SalesDate);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(28, "tr");
            builder.OpenElement(29, "td");
            builder.AddAttribute(30, "colspan", "4");
            builder.AddMarkupContent(31, "售卖方式：");
            builder.AddContent(32, CurrentPhysicalCard.SalesChannelStr);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            // 充值和消费明细
            builder.AddMarkupContent(33, "<div>充值和消费明细</div>");
            builder.OpenElement(34, "table");
            // The header is static markup with six columns, matching the six cells written for
            // each flow row.
            builder.AddMarkupContent(35, "<thead><tr><th>类型</th><th>余额账户</th><th>时间</th><th>变化金额(元)</th><th>金额(元)</th><th>经手人</th></tr></thead>");
            builder.OpenElement(36, "tbody");
            // Every row reuses sequence numbers 37–50 and no keys are set, so rows are diffed by
            // their position in the list.
            foreach (var flow in this.FlowList)
            {
                builder.OpenElement(37, "tr");
                builder.OpenElement(38, "td");
                builder.AddContent(39, flow.BusinessTypeStr);
                builder.CloseElement();
                builder.OpenElement(40, "td");
                builder.AddContent(41, flow.BalanceAccountTypeStr);
                builder.CloseElement();
                builder.OpenElement(42, "td");
                builder.AddContent(43, flow.CreatedOn.ToDateHHmmssString());
                builder.CloseElement();
                builder.OpenElement(44, "td");
                // Sign prefix: IsAdd of 1 shows the amount plain, and any other value adds a
                // minus, so ChangeMoney 30 with IsAdd 0 shows -30.
                builder.AddContent(45, flow.IsAdd == 1 ? "" : "-");
                builder.AddContent(46, flow.ChangeMoney);
                builder.CloseElement();
                builder.OpenElement(47, "td");
                builder.AddContent(48, flow.AfterBalance);
                builder.CloseElement();
                builder.OpenElement(49, "td");
                builder.AddContent(50, flow.CreatedName);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // The pager appears only when PageCount exceeds 1, and its page-link callback is
            // OnPageClick passed as a plain Func.
            if (this.PageCount > 1)
            {
                builder.OpenComponent<BootstrapBlazor.Components.Pagination>(51);
                builder.AddComponentParameter(52, "Class", "table-layout__bs-pagination");
                builder.AddComponentParameter(53, "PageCount", this.PageCount);
                builder.AddComponentParameter(54, "OnPageLinkClick", new Func<int, Task>(OnPageClick));
                builder.CloseComponent();
            }

            // 底部操作
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "m-modal__footer recharge-modal__footer");
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "actions");
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "actions__right");
            builder.OpenElement(61, "button");
            builder.AddAttribute(62, "class", "m-btn m-btn--primary-gradient m-btn--xl");
            // Clicking runs OnRefund, which asks for confirmation before revoking the card.
            builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRefund));
            builder.AddMarkupContent(64, "<span>退卡</span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
