/*
 * A Blazor dialog that moves a card onto a new, unsold physical card. On start it loads the new
 * card's details by CardId. handleChooseCard opens a picker and stores the chosen old card's
 * details. OnChangeCard then checks both cards, asks for confirmation and sends the change request
 * with both cards and the terminal details.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Components;
using Microsoft.AspNetCore.Components;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Member.PhysicalCardPage;

public partial class PhysicalChangeCardDialog : DALLALIN.RMS.POS.Components.Cores.BaseDialog<DialogResult>
{
    /// <summary>
    /// Identifies the card that becomes the new card; its details are loaded once in
    /// OnInitializedAsync and its face number is sent as NewMemberCardNum.
    /// </summary>
    [Parameter] public long CardId { get; set; }

    private DallalinInput inputComp;

    #region 变量

    private PhysicalCardDetailResponse CurrentPhysicalCard { get; set; }

    /// <summary>
    /// 原先实体卡号
    /// </summary>
    private string OldCardFaceNum { get; set; }


    /// <summary>
    /// Null until a card is picked through handleChooseCard, and OnChangeCard refuses to proceed
    /// while it is null.
    /// </summary>
    private PhysicalCardDetailResponse OldPhysicalCard { get; set; }

    /// <summary>
    /// 查询会员关键字
    /// </summary>
    private string _searchMemberKey { get; set; }

    #endregion

    protected override async Task OnInitializedAsync()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            CurrentPhysicalCard = await new MemberApi().GetPhysicalCardByCardId(CardId);
            return true;
        });
        await base.OnInitializedAsync();
    }


    private async Task OnChangeCard()
    {
        if (OldPhysicalCard == null)
        {
            await AlertDialog.ShowErrorMessage("请选择旧卡");
            return;
        }

        // The old card is checked before the new one, so with both in the wrong state only the
        // old-card message appears.
        if (OldPhysicalCard.SalesStatus != CardSalesStatus.Actived)
        {
            await AlertDialog.ShowErrorMessage($"旧卡{OldPhysicalCard.SalesStatus.GetDescription()}无法执行换卡，请选择已销售/已激活的卡进行操作");
            return;
        }

        if (CurrentPhysicalCard.SalesStatus != CardSalesStatus.NotSale)
        {
            await AlertDialog.ShowErrorMessage($"新卡{CurrentPhysicalCard.SalesStatus.GetDescription()}无法执行换卡，请选择未销售的卡进行操作");
            return;
        }

        // Any answer other than Yes, including closing the prompt, leaves both cards unchanged.
        var choose = await AlertDialog.ShowConfirm("换卡后无法使用旧卡号刷卡，是否确定换卡", CurrentPhysicalCard.IsGiftCard == 1 ? "礼品卡换卡" : "会员卡换卡", true, true, Size.ExtraSmall, "确定换卡", "取消换卡");
        if (choose != DialogResult.Yes)
        {
            return;
        }

        var request = new ChangeCardParamModel()
        {
            CardId = OldPhysicalCard!.CardId,
            TradeNo = $"472{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}",
            NewMemberCardNum = CurrentPhysicalCard!.CardFaceNum,
            TerminalType = ServiceContext.Current.RequestTerminal.TerminalType,
            TerminalId = ServiceContext.Current.RequestTerminal.DeviceId,
            ReasonId = 0,
            Reason = string.Empty,
        };
        var success = await InvokeInLoadingWithLoadingTimer(async () =>
        {
            await new MemberApi().ChangeCard(request);
            StateHasChanged();
            return true;
        });
        // The success message appears only when the loading wrapper returns true.
        if (success)
        {
            await AlertDialog.ShowInfoMessage("换卡成功！");
        }
    }



    private async Task handleChooseCard()
    {
        var c = new DialogCompOption()
        {
            Title = "请选择需要更换的会员卡",
            Size = Size.Medium,
            ComponentParamters = new Dictionary<string, object>
            {
                ["SearchMemberKey"] = _searchMemberKey,
                ["OldCard"] = CurrentPhysicalCard
            }
        };
        var result = await AlertDialog.ShowDialog<PhysicalChooseChangeCardDialog, PhysicalCardResponse>(c);
        // If the picker returns nothing, OldPhysicalCard keeps whatever value it had before.
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            if (result != null)
            {
                // Fetches details by the chosen card's id, so OldPhysicalCard holds the detail
                // type whose SalesStatus OnChangeCard checks.
                var cardDetail = await new MemberApi().GetPhysicalCardByCardId(result.CardId);
                OldPhysicalCard = cardDetail;
            }
            return true;
        });
    }


}
