/*
 * Dialog that fetches one equities-card purchase order by its number when it initializes, and maps
 * order statuses to display strings.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ResponseModel.Member;

namespace DALLALIN.RMS.POS.Pages.Member.EquitiesCard;

public partial class MemberEquitiesCardBuyDetailDialog : BaseDialog<bool>
{
    [Parameter]
    public string OrderNo { get; set; }

    /// <summary>
    /// Stays null when OrderNo is blank, because the query is then skipped.
    /// </summary>
    MemberBuyEquitiesCardResponse OrderInfo { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // A blank or missing order number skips the API call entirely, and initialization
        // continues to the base class.
        if (!OrderNo.IsNullOrWhiteSpace())
        {
            await InvokeInLoading(async () =>
            {
                OrderInfo = await new MemberApi().QueryBuyEquitiesCardDetail(OrderNo);

                return true;
            });
        }

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Each listed status maps to a string equal to its enum name; any other value yields an empty
    /// string.
    /// </summary>
    string GetOrderStatusName(MemberOrderStatus orderStatus) => orderStatus switch
    {
        MemberOrderStatus.tobepaid => "tobepaid",
        MemberOrderStatus.payfailed => "payfailed",
        MemberOrderStatus.paycencel => "paycencel",
        MemberOrderStatus.paysuccess => "paysuccess",
        MemberOrderStatus.refund => "refund",
        MemberOrderStatus.partialrefund => "partialrefund",
        MemberOrderStatus.expired => "expired",

        _ => ""
    };
}
