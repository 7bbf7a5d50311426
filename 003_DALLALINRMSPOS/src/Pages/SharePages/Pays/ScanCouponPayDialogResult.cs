using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays;

/// <summary>
/// 扫券的返回值
/// </summary>
public class ScanCouponPayDialogResult
{
    /// <summary>
    /// 卡信息
    /// </summary>
    public CardDetailVModel Card { get; internal set; }
    /// <summary>
    /// 券的使用对象
    /// </summary>
    public BaseCouponVModel Coupon { get; internal set; }
}
