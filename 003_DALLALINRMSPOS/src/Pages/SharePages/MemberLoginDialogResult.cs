/*
 * Carries the dialog's outcome: the card detail found, how the member was entered, and whether the
 * card password was checked.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public  class MemberLoginDialogResult
{
    public CardDetailVModel CardDetail { get; set; }

    public MemberLoginType MemberFrom { get; set; }

    /// <summary>
    /// 是否已经验证过卡密码
    /// </summary>
    public bool HasCheckCardPwd { get; set; }
}
