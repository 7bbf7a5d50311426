/*
 * Shows a member's coupons in a dialog, split into a valid tab and an invalid tab. On load the
 * coupons are fetched for MemberId and matched to cached coupon templates. They are then merged
 * into one entry per template group. Each entry is sorted into the valid or invalid list, and the
 * valid list is shown first. Switching tabs only repoints ShowCouponList, and each entry can open
 * its template detail in a nested dialog.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;

using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services.MemberCard;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;

namespace DALLALIN.RMS.POS.Pages.Member;

public partial class MemberCouponListDialog : BaseDialog<bool>
{
    #region 会员基本信息

    [Parameter]
    public long MemberId { get; set; }

    #endregion

    #region 优惠券信息

    /// <summary>
    /// One entry per template GroupId; Count holds how many of the member's coupons fell into that
    /// group.
    /// </summary>
    private List<MemberCouponListResponse> AllCouponList { get; set; } = new();
    private List<MemberCouponListResponse> VaildList { get; set; } = new();
    private List<MemberCouponListResponse> InvalidList { get; set; } = new();
    /// <summary>
    /// Stays null until InitCouponAsync assigns it, so the view has nothing to show before loading
    /// ends.
    /// </summary>
    private List<MemberCouponListResponse> ShowCouponList { get; set; } = null;
    /// <summary>
    /// Tracks which tab is selected; it starts on the valid list to match the list InitCouponAsync
    /// shows first.
    /// </summary>
    private bool IsVaildData { get; set; } = true;

    #endregion

    #region Page Load
    protected override async Task OnInitializedAsync()
    {
        await GetCouonsAsync();
        await base.OnInitializedAsync();
    }

    #endregion

    #region 操作栏操作
    /// <summary>
    /// 返回
    /// </summary>
    /// <returns></returns>
    async Task GoBack()
    {
        await Close(true);
    }
    #endregion

    #region 数据查询
    async Task GetCouonsAsync()
    {
        await InvokeInLoading(async () =>
        {
            var result = await new MemberApi().GetMemberCoupons(MemberId);
            var couponTemplateRecords = DataCache.Instance.CouponTemplateRecord;
            foreach (var item in result)
            {
                // A coupon whose template record is not in the cache is dropped and is counted in
                // no group.
                var couponTemplate = couponTemplateRecords.FirstOrDefault(m => m.CouponTemplateRecordId == item.CouponTemplateRecordId);
                if (couponTemplate != null)
                {
                    // Only the first coupon of each group is kept; its ExpireTime and template
                    // record id then stand for the whole group.
                    var existingItem = AllCouponList.FirstOrDefault(m => m.GroupId == couponTemplate.GroupId);
                    if (existingItem != null)
                    {
                        existingItem.Count += 1;
                    }
                    else
                    {
                        item.GroupId = couponTemplate.GroupId;
                        item.PreferentialRuleConfig = couponTemplate.PreferentialConfig;
                        item.Count = 1;
                        AllCouponList.Add(item);
                    }
                }
            }
            await InitCouponAsync();
            return true;
        });
    }

    /// <summary>
    /// Validity is judged per group entry, so every coupon merged into that entry goes to the same
    /// list.
    /// </summary>
    async Task InitCouponAsync()
    {
        var couponSerice = new CouponService();
        foreach(var coupon in AllCouponList)
        {
            if (await couponSerice.CouponVerify(coupon.CouponTemplateRecordId))
            {
                // The cutoff is the last second of the expiry day, so a coupon with ExpireTime at
                // 10:00 on some day stays valid until 23:59:59 that day.
                var expireTime = coupon.ExpireTime.Date.AddDays(1);
                if (expireTime.AddSeconds(-1) > DateTime.Now)
                {
                    VaildList.Add(coupon);
                    continue;
                }
            }
            // Reached both when template verification fails and when the cutoff has already
            // passed.
            InvalidList.Add(coupon);
        }

        ShowCouponList = VaildList;
    }


    /// <summary>
    /// 切换优惠券列表
    /// </summary>
    /// <param name="isVaildData"></param>
    /// <returns></returns>
    async Task OnSwitchCoupons(bool isVaildData)
    {
        IsVaildData = isVaildData;
        ShowCouponList = isVaildData ? VaildList : InvalidList;
        await Task.CompletedTask;
    }
    #endregion

    #region 详情
    /// <summary>
    /// The nested dialog's result is not read, so this dialog stays open after the detail closes.
    /// </summary>
    async Task GoDetail(MemberCouponListResponse item)
    {
        var option = new DialogCompOption()
        {
            Title = "编辑会员信息",
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object>()
            {
                {nameof(CouponTemplateDetailDialog.CouponTemplateRecordId),item.CouponTemplateRecordId }
            }
        };
        await AlertDialog.ShowDialog<CouponTemplateDetailDialog, bool>(option);
    }
    #endregion
}
