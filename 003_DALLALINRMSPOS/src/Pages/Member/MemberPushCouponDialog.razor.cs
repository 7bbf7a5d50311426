/*
 * Lets a cashier pick coupon templates and counts to give to the current member card. On init it
 * fetches all templates once and builds a type dropdown from the CouponType enum. Name and type
 * filters then narrow the shown list without fetching again. Each pick is copied onto the matching
 * entry in the full list, and submit reads that full list. Submit needs at least one checked
 * template with a positive count, asks for confirmation in a second dialog, checks the
 * coupon-management permission, then sends a single push request and closes with Yes.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Enums.Coupon;
using DALLALIN.RMS.Models.ResponseModel.Coupon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;
using DALLALIN.RMS.Business.Services.MemberCard;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.Business.Apis;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Member;

/// <summary>
/// 会员发券对话框
/// </summary>
public partial class MemberPushCouponDialog : BaseDialog<DialogResult>
{
    [Parameter] public CardDetailVModel CurrentMemberCard { get; set; } = null!;

    /// <summary>
    /// Blocks a second push while one is running; set just before the request and cleared by the
    /// callback passed as the last argument to InvokeInLoading.
    /// </summary>
    private bool isExcuting = false;

    private List<CouponTemplateResponse> CouponTemplates { get; set; } = null!;

    private List<CouponTemplateResponse> FilterCouponTemplates { get; set; } = null!;

    private string CouponTemplateName { get; set; }

    private List<SelectedItem> CouponTypes { get; set; } = [];

    private CouponType CouponType { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await SearchCouponTemplate();
        await LoadCouponTypes();

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// With isSeachApi false the cached CouponTemplates are reused and only the filters run again.
    /// Nothing loads when CurrentMemberCard is null.
    /// </summary>
    private async Task SearchCouponTemplate(bool isSeachApi = true)
    {
        if (CurrentMemberCard != null)
        {
            await InvokeInLoading(async () =>
            {
                if (isSeachApi)
                {
                    this.CouponTemplates = await new CouponApi().GetCouponTemplate();
                }
                // WhereIF applies each predicate only when its condition holds, so an empty name
                // or a CouponType of 0 (the default) leaves that filter off. For example, the name
                // "10" with type 0 keeps every template whose name contains "10", whatever its
                // type.
                FilterCouponTemplates = CouponTemplates.WhereIF(!CouponTemplateName.IsNullOrEmpty(), x => x.CouponTemplateName.Contains(CouponTemplateName))
                        .WhereIF(CouponType > 0, x => x.CouponType == CouponType).ToList();

                return await Task.FromResult(true);
            }, "加载中，请稍候...");
        }
    }

    /// <summary>
    /// Clears the criteria only; the list is not filtered again here.
    /// </summary>
    private async Task OnReset()
    {
        CouponTemplateName = string.Empty;
        CouponType = default;
        await Task.CompletedTask;
    }

    private async Task LoadCouponTypes()
    {
        foreach (CouponType type in Enum.GetValues(typeof(CouponType)))
        {
            // The value is the enum's integer as text, which OnChangeCouponType parses back.
            CouponTypes.Add(new SelectedItem()
            {
                Value = ((int)type).ToString(),
                Text = type.GetDescription()
            });
        }
        await Task.CompletedTask;
    }

    private async Task OnChangeCouponType(string type = "")
    {
        // An empty selection means all types: the default value fails the CouponType > 0 check in
        // the filter.
        if (type.IsNullOrEmpty())
        {
            CouponType = default;
        }
        else
        {
            CouponType = (CouponType)int.Parse(type);
        }
        await SearchCouponTemplate(false);
        await Task.CompletedTask;
    }

    private async Task GoCoupomTemplateDetail(CouponTemplateResponse item)
    {
        var option = new DialogCompOption()
        {
            Title = "优惠券详情",
            Size = Size.Large,

            ComponentParamters = new Dictionary<string, object>()
            {
                { "CouponTemplateId", item.CouponTemplateId }
            }
        };
        await AlertDialog.ShowDialog<CouponTemplateDetailDialog, bool>(option);
    }

    private async Task OnCouponChange(CouponTemplateResponse item, bool isChangeCount = false)
    {
        // Looks up the same template in the full list by id, because OnSubmit and OnPushCoupon
        // read CouponTemplates rather than the filtered list.
        CouponTemplateResponse itemRef = CouponTemplates.FirstOrDefault(x => x.CouponTemplateId == item.CouponTemplateId);

        if (!isChangeCount)
        {
            item.IsChecked = !item.IsChecked;
            // Checking sets the count to 1 and unchecking sets it to 0.
            item.GiveCount = item.IsChecked ? 1 : 0;
            itemRef.IsChecked = item.IsChecked;
            itemRef.GiveCount = item.GiveCount;
        }
        else
        {
            // A count edit copies only the count; the checked flag stays as it was.
            itemRef.GiveCount = item.GiveCount;
        }

        await Task.CompletedTask;
    }

    private async Task OnSubmit()
    {
        // A checked template with a count of 0 does not count as a choice.
        if (!CouponTemplates.Exists(x => x.IsChecked && x.GiveCount > 0))
        {
            await AlertDialog.ShowErrorMessage("请选择优惠券");
            return;
        }
        var option = new DialogCompOption()
        {
            Title = "优惠券详情",
            Size = Size.Large,

            ComponentParamters = new Dictionary<string, object>()
            {
                { "CouponTemplates", CouponTemplates.FindAll(x=>x.IsChecked) },
                { "CurrentMemberCard", CurrentMemberCard }
            }
        };
        if (await AlertDialog.ShowDialog<MemberPushCouponConfirmDialog, DialogResult>(option) != DialogResult.Yes)
        {
            return;
        }
        await OnPushCoupon();
    }
    private async Task OnPushCoupon()
    {
        // The permission check runs only after the user confirms in the second dialog.
        if (!await RightVerifyPower(PosOperateType.Users_CouponManagement))
        {
            return;
        }
        if (isExcuting)
        {
            return;
        }
        // Templates are chosen by count alone, not by IsChecked; unchecking sets the count to 0,
        // which drops the template.
        List<GiveCouponConfig> coupons = CouponTemplates.FindAll(m => m.GiveCount > 0).Select(m => new GiveCouponConfig()
        {
            CouponTemplateId = m.CouponTemplateId,
            CouponTemplateName = m.CouponTemplateName,
            GiveCount = m.GiveCount
        }).ToList();
        isExcuting = true;
        var BuyRequest = new PushMemberCouponParamModel()
        {
            BusinessType = BusinessType.MemberGiveCoupon,
            PaymentPatternId = 0,
            PaymentPatternName = string.Empty,
            PaymentPatternType = 0,
            PaymentAccountType = 0,
            TradeNo = $"{(int)BusinessType.MemberGiveCoupon}{ShopConfig.Instance.ShopCode}{SnowFlakeUtil.GetId()}",
            TerminalType = ServiceContext.Current.RequestTerminal.TerminalType,
            TerminalId = ServiceContext.Current.RequestTerminal.DeviceId,
            BusinessDate = DataCache.Instance.CurrentBusinessDate,
            HandoverId = await HandoverService.GetCurrentHandoverIdAsync(),
            BarCode = string.Empty,
            BusinessId = 0,
            OperationAmount = 0,
            JhfMerchantCode = string.Empty,
            Remark = string.Empty,
            GiveCoupons = coupons,
            MemberId = CurrentMemberCard.MemberId,
        };


        // The dialog closes with Yes only when InvokeInLoading returns true. Otherwise it stays
        // open, and the reset callback still clears isExcuting.
        if (await InvokeInLoading(async () =>
        {
            await new PosPushCouponService().PushAsync(BuyRequest);
            return true;
        }, "加载中，请稍候...", null, () =>
        {
            isExcuting = false;
            return Task.CompletedTask;
        }))
        {
            await Close(DialogResult.Yes);
        }

    }
}
