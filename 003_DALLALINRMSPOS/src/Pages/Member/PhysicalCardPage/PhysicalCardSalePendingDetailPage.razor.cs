/*
 * Shows a card that is waiting to be sold. It offers two actions, and each one opens a medium
 * modal dialog that receives only the card's CardId.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Member.PhysicalCardPage;

public partial class PhysicalCardSalePendingDetailPage: BasePage
{
    [Parameter]
    public PhysicalCardDetailResponse CardDetail { get; set; }

    private async Task ShowPhysicalCardSalesDialog()
    {
        var c = new DialogCompOption
        {
            Title = "实体卡(售卡)",
            Size = Size.Medium,
            ComponentParamters = new Dictionary<string, object> { ["CardId"] = this.CardDetail.CardId }
        };

        // The dialog's result is awaited but not used, so CardDetail is not refreshed here.
        await AlertDialog.ShowDialog<PhysicalCardSalesDialog, DialogResult>(c);
    }

    private async Task handleChangeCard()
    {
        var c = new DialogCompOption
        {
            Title = "换卡",
            Size = Size.Medium,
            ComponentParamters = new Dictionary<string, object> { ["CardId"] = this.CardDetail.CardId }
        };

        // The options have the same shape as the sale dialog's, but with a different title and
        // component.
        await AlertDialog.ShowDialog<PhysicalChangeCardDialog, DialogResult>(c);
    }
}
