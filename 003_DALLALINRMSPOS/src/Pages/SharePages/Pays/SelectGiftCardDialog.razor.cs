/*
 * Shows the supplied gift cards sorted by actual money, highest first, and lets the user either
 * recharge a card or pick one. Recharging opens the physical card sales dialog and, on success,
 * re-fetches that card by face number and puts it back at the same place in the list. Picking a
 * card closes the dialog with Action 1 and the card, and the search button closes it with Action 2
 * and no card.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Member.PhysicalCardPage;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ResponseModel.Member;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using BootstrapBlazor.Components;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays;

public partial class SelectGiftCardDialog : BaseDialog<SelectGiftCardDialogResult>
{
    [Parameter]
    public List<GiftCardVModel> GiftCards { get; set; }

    [Parameter]
    public CardDetailVModel MemberCard { get; set; }

    private List<GiftCardVModel> cards = new List<GiftCardVModel>();

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // When GiftCards is null or empty, cards stays the empty list created at its declaration.
        if (!GiftCards.IsNullOrEmpty())
        {
            // ToList builds a new list, so reordering and replacing entries never touches the
            // caller's GiftCards list.
            cards = GiftCards.OrderByDescending(t => t.ActualMoney).ToList();
        }
    }

    private async Task GiftCardRecharge(GiftCardVModel card)
    {
        var option = new DialogCompOption
        {
            Title = $"礼品卡充值",
            Size = BootstrapBlazor.Components.Size.Small,
            ComponentParamters = new Dictionary<string, object>
            {
                { nameof(PhysicalCardSalesDialog.CardId), card.CardId }
            }
        };
        var result = await AlertDialog.ShowDialog<PhysicalCardSalesDialog, DialogResult>(option);
        if (result == DialogResult.Yes)
        {
            await InvokeInLoading(async () =>
            {
                var memberApi = new MemberApi();
                // The refreshed data is looked up by face number, and only the first match is
                // used; if nothing comes back, the old entry stays in the list.
                var tmpCards = await memberApi.GetMemberGiftCards(card.CardFaceNo);
                var tmpCard = tmpCards.FirstOrDefault();
                if (tmpCard != null)
                {
                    // The fresh card goes back in at the old index, so the list keeps its position
                    // even when the new balance would sort it elsewhere.
                    var index = cards.IndexOf(card);
                    cards.RemoveAt(index);
                    cards.Insert(index, tmpCard);
                }
            });
        }
    }

    private Task DoConsumption(GiftCardVModel card)
    {
        // Action 1 tells the caller to consume with the card that was picked.
        return Close(new SelectGiftCardDialogResult
        {
            Action = 1,
            GiftCard = card
        });
    }

    private Task ToSearchCard()
    {
        // Action 2 carries no card and asks the caller to switch to card search.
        return Close(new SelectGiftCardDialogResult
        {
            Action = 2
        });
    }
}

public class SelectGiftCardDialogResult
{
    public int Action { get; set; }

    public GiftCardVModel GiftCard { get; set; }
}
