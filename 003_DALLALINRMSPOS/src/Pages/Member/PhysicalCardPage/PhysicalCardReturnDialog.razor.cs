/*
 * Refunds a physical member or gift card. The operator must confirm first, then the card is
 * revoked through the member API while a loading indicator shows. On success the dialog marks the
 * card as cancelled, shows a message and closes.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Member.PhysicalCardPage;

public partial class PhysicalCardReturnDialog: BaseDialog<DialogResult>
{
    [Parameter]
    public PhysicalCardDetailResponse CardDetail { get; set; }

    private async Task OnCardRefund()
    {
        // Only a Yes result counts as confirmation. An IsGiftCard value of 1 selects the gift-card
        // title, and any other value selects the member-card title.
        bool isConfirm = await AlertDialog.ShowConfirm(
            $"退卡之后将会清空卡余额和其他权益，是否确定退卡",
            CardDetail.IsGiftCard == 1 ? $"礼品卡退卡" : $"会员卡退卡",
            true,
            true,
            Size.ExtraSmall,
            "确定退卡",
            "取消退卡") == DialogResult.Yes;

        if (!isConfirm)
        {
            return;
        }
        await InvokeInLoading(async () =>
        {
            var resp = await new MemberApi().RevokeCard(new RevokeCardParamModel()
            {
                CardId = this.CardDetail.CardId,
                Reason = string.Empty,
                ReasonId = 0,
                TerminalId = ServiceContext.Current.RequestTerminal.DeviceId,
                TerminalType = ServiceContext.Current.RequestTerminal.TerminalType,
                TradeNo = $"{(int)TradeType.CardRefund}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}"
            });
            // Success is judged only by a non-blank refund trade number. Otherwise the dialog
            // stays open and shows no message.
            if (!resp.RefundTradeNo.IsNullOrWhiteSpace())
            {
                // The status on CardDetail is set before closing, so the object now shows the card
                // as cancelled.
                this.CardDetail.SalesStatus = CardSalesStatus.已销卡;
                await AlertDialog.ShowInfoMessage($"退卡成功");
                await this.Close();
            }
        });
    }
}
