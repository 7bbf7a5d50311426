/*
 * Carries the chosen deduction coupon payment data back from the coupon dialog.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays;

public class UseDeductionCouponDialogResult
{
    public CouponPayExtraVModel PayCouponResult { get; set; }
}
