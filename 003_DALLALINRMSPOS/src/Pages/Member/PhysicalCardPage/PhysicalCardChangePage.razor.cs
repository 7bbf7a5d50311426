/*
 * Exchanges a sold card for an unsold one. The new card is loaded by CardId when the page
 * initializes. The old card is looked up by the face number the clerk types in. OnChangeCard needs
 * both cards to be loaded first, because it reads SalesStatus from each. It then asks for
 * confirmation and sends a single ChangeCard request.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Member.PhysicalCardPage
{
    public partial class PhysicalCardChangePage : BasePage
    {
        private DallalinInput inputComp;

        [Parameter] public long CardId { get; set; }

        private string OldCardFaceNum { get; set; } = default!;

        /// <summary>
        /// 当前实体卡
        /// </summary>
        private PhysicalCardDetailResponse CurrentPhysicalCard { get; set; } = default!;

        /// <summary>
        /// 旧卡
        /// </summary>
        private PhysicalCardDetailResponse OldPhysicalCard { get; set; } = default!;

        protected override async Task OnInitializedAsync()
        {

            await this.InvokeInLoadingWithLoadingTimer<bool>(async () =>
            {
                this.CurrentPhysicalCard =
                    await new MemberApi().GetPhysicalCardByCardId(CardId);
                return true;
            });
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Any key press this handler is wired to triggers a search, because no key is checked
        /// here.
        /// </summary>
        private async Task HandleKeyPress()
        {
            await OnSearchOldCard();
        }
        /// <summary>
        /// 搜索旧卡
        /// </summary>
        /// <returns></returns>
        private async Task OnSearchOldCard()
        {
            await this.InvokeInLoadingWithLoadingTimer<bool>(async () =>
            {
                // Each search overwrites OldPhysicalCard, so the exchange always uses the most
                // recently found card.
                this.OldPhysicalCard = await new MemberApi().GetPhysicalCardByCardFaceNum(this.OldCardFaceNum);
                return true;
            });
        }

        /// <summary>
        /// 换卡
        /// </summary>
        /// <returns></returns>
        private async Task OnChangeCard()
        {
            // The old card must be 已销售 and the new card must be 未销售. Either mismatch stops the
            // exchange before any confirmation, and the error message includes that card's status
            // description.
            if (OldPhysicalCard.SalesStatus != CardSalesStatus.已销售)
            {
                await AlertDialog.ShowErrorMessage(
                    $"旧卡{OldPhysicalCard.SalesStatus.GetDescription()}无法执行换卡，请选择已销售/已激活的卡进行操作");
                return;
            }

            if (CurrentPhysicalCard.SalesStatus != CardSalesStatus.未销售)
            {
                await AlertDialog.ShowErrorMessage(
                    $"新卡{CurrentPhysicalCard.SalesStatus.GetDescription()}无法执行换卡，请选择未销售的卡进行操作");
                return;
            }

            // The dialog title depends on IsGiftCard: a value of 1 selects the gift-card title,
            // and any other value selects the member-card title.
            var res = await AlertDialog.ShowConfirm("换卡后无法使用旧卡号刷卡，是否确定换卡",
                CurrentPhysicalCard.IsGiftCard == 1 ? "礼品卡换卡" : "会员卡换卡", true, true,Size.ExtraSmall,"确定换卡","取消换卡");
            //如果为取消，那么不执行
            if (res != DialogResult.Yes)
            {
                return;
            }

            //执行换卡
            ChangeCardParamModel request = new ChangeCardParamModel()
            {
                CardId = this.OldPhysicalCard.CardId,
                TradeNo = $"{472}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}",
                NewMemberCardNum = CurrentPhysicalCard.CardFaceNum,
                TerminalType = ServiceContext.Current.RequestTerminal.TerminalType,
                TerminalId = ServiceContext.Current.RequestTerminal.DeviceId!,
                ReasonId = 0,
                Reason = string.Empty
            };
            // The request carries the old card's id and the new card's face number. TradeNo joins
            // the literal 472, the shop code and a snowflake id, so each attempt sends a different
            // trade number.
            var cardChanged = await this.InvokeInLoadingWithLoadingTimer<bool>(async () =>
            {
                await new MemberApi().ChangeCard(request);
                this.StateHasChanged();
                return true;
            });
            // The success message appears only when the wrapper returns true, which the lambda
            // returns after ChangeCard completes. Neither card is fetched again afterwards.
            if (cardChanged)
            {
                await AlertDialog.ShowInfoMessage("换卡成功！");
            }
        }
    }
}
