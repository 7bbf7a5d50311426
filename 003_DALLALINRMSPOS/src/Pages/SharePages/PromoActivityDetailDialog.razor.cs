/*
 * Dialog that receives a promotion model as a parameter and, when initialized, keeps a typed
 * activity-data reference to it before running the base dialog's initialization.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Enums.MemberActivity;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.POS.Components.Cores;
using System.Threading.Tasks;


namespace DALLALIN.RMS.POS.Pages.SharePages;
public partial class PromoActivityDetailDialog : BaseDialog<BootstrapBlazor.Components.DialogResult>
{
  [Microsoft.AspNetCore.Components.Parameter]
  public DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.PromoBaseVModel PromoActivity { get; set; }

  PromoBaseActivityDataVModel activityData = null;
  protected override Task OnInitializedAsync()
  {
    // The as cast gives null when PromoActivity is null or is not a PromoBaseActivityDataVModel,
    // so any use of activityData needs a null check.
    activityData = PromoActivity as PromoBaseActivityDataVModel;
    return base.OnInitializedAsync();
  }
}
