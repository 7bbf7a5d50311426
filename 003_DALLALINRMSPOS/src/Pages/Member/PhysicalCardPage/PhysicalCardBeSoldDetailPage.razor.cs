/*
 * Shows a sold physical card's balance-flow history one page at a time, and lets the clerk top the
 * card up, return it or switch its lost status. CardDetail is the shared state: its CardId drives
 * every flow query and its CardFaceNum drives the refresh. Initialization loads page 1 through
 * OnSearch. A confirmed top-up dialog runs OnRefresh, which reloads page 1 and then fetches the
 * card again. The lost-status toggle replaces CardDetail with the card the API returns.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Member.PhysicalCardPage
{
    /// <summary>
    /// 明细页面
    /// </summary>
    public partial class PhysicalCardBeSoldDetailPage : BasePage
    {
        [Parameter] public PhysicalCardDetailResponse CardDetail { get; set; } = default!;

        private QueryAccountFlowPageListParamModel ParamModel { get; set; }
            = new QueryAccountFlowPageListParamModel();

        private List<MemberCardBalanceFlowResponse> FlowList { get; set; } = new List<MemberCardBalanceFlowResponse>();

        private int PageCount { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await OnSearch(1);
            await base.OnInitializedAsync();
        }

        private async Task OnSearch(int pageIndex)
        {
            // The id is copied on every search, so the query follows CardDetail after OnRefresh or
            // the status toggle replaces it.
            ParamModel.CardId = this.CardDetail.CardId;
            this.ParamModel.PageNum = pageIndex;

            // The list and page count are reset before the request, so the previous rows and count
            // don't survive if the request never assigns new ones.
            FlowList = new List<MemberCardBalanceFlowResponse>();
            this.PageCount = 0;
            await this.InvokeInLoading(async () =>
            {
                var pageData = await new MemberApi().GetBalanceFlowPageList(this.ParamModel);
                FlowList = pageData.Items;
                // This is ceiling division. For example, TotalCount 25 with PageSize 10 gives 25 %
                // 10 = 5, so 25 / 10 + 1 = 3 pages. TotalCount 20 gives 2 pages, and TotalCount 0
                // gives 0 pages.
                if (pageData.TotalCount % this.ParamModel.PageSize == 0)
                {
                    this.PageCount = pageData.TotalCount / this.ParamModel.PageSize;
                }
                else
                {
                    this.PageCount = pageData.TotalCount / this.ParamModel.PageSize + 1;
                }
                this.StateHasChanged();
            });
        }

        private async Task OnRefresh()
        {
            // The flow list restarts at page 1 first. The card is then fetched again by face
            // number, so both the balance history and the card detail show the effect of the
            // top-up.
            await OnSearch(1);
            await this.InvokeInLoading(async () =>
             {
                 CardDetail = await new MemberApi().GetPhysicalCardByCardFaceNum(CardDetail.CardFaceNum);
             });
        }

        /// <summary>
        /// 充值
        /// </summary>
        /// <returns></returns>
        private async Task ShowPhysicalCardSalesDialog()
        {
            var buildInCompOption = new DialogCompOption()
            {
                Title = "充值",
                Size = Size.Medium,
                ComponentParamters = new Dictionary<string, object>()
                    {
                        { "CardId", CardDetail.CardId }
                    }
            };
            var res = await AlertDialog.ShowDialog<PhysicalCardSalesDialog, DialogResult>(buildInCompOption);
            // Only an explicit Yes from the top-up dialog triggers a refresh.
            if (res == DialogResult.Yes)
            {
                //刷新
                await OnRefresh();
            }

        }

        /// <summary>
        /// 退卡
        /// </summary>
        /// <returns></returns>
        private async Task handleReturnBackCard()
        {
            var buildInCompOption = new DialogCompOption()
            {
                Title = "礼品卡退卡提醒",
                Size = Size.Medium,
                ComponentParamters = new Dictionary<string, object>()
                {
                    {"CardDetail",CardDetail }
                }
            };
            // The whole CardDetail object is passed to the dialog, not just the id. The dialog's
            // result isn't acted on here.
            await AlertDialog.ShowDialog<PhysicalCardReturnDialog, DialogResult>(buildInCompOption);
        }

        /// <summary>
        /// The status toggles: 挂失 becomes 正常, and any other status, not only 正常, becomes 挂失.
        /// </summary>
        private async Task OnChangeCardLostStatus()
        {
            //如果为正常，那么需要进行挂失操作
            var tagateStatus = CardDetail.CardStatus == MemCardStatus.挂失 ?
               MemCardStatus.正常 : MemCardStatus.挂失;

            var msg = tagateStatus == MemCardStatus.挂失 ? "挂失" : "解除挂失";
            var res = await AlertDialog.ShowConfirm($"是否{msg}", "操作提示", true);
            // Only an explicit No cancels. Any other dialog result goes ahead with the change.
            if (res == DialogResult.No)
            {
                return;
            }

            await this.InvokeInLoading(async () =>
            {
                var returnModel = await new MemberApi().ChangePhysicalCardLostStatusAsync(new PhysicalCardLostStatusParam
                {
                    CardId = CardDetail.CardId,
                    CardStatus = tagateStatus
                });
                // The API response replaces CardDetail, so the page shows the new status. The flow
                // list is not reloaded.
                CardDetail = returnModel;
                await AlertDialog.ShowInfoMessage($"{msg}成功");
            });

        }
    }
}
