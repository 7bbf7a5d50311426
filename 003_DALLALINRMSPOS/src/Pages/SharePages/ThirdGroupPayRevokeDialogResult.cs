/*
 * Holds the coupon details chosen for revocation and returns them to the dialog's caller.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public class ThirdGroupPayRevokeDialogResult
{
    public List<GroupCouponVerfityDetailVModel> RevokeCodes { get; set; }
}
