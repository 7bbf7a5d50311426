/*
 * Shows a member's gift cards in a read-only dialog. On initialization, GetGiftCardsAsync fetches
 * the cards for MemberId inside a loading wrapper and stores them in GiftCardList. GoBack closes
 * the dialog with true.
 */
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.Components;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;

namespace DALLALIN.RMS.POS.Pages.Member;

public partial class MemberGiftCardListDialog : BaseDialog<bool>
{
    #region 会员基本信息

    /// <summary>
    /// Set by the caller and sent as the only filter in the gift card query.
    /// </summary>
    [Parameter]
    public long MemberId { get; set; }

    #endregion

    #region 礼品卡数据列表

    /// <summary>
    /// Null until the query finishes, then holds the API result as returned, with no filtering or
    /// grouping.
    /// </summary>
    private List<GiftCardVModel> GiftCardList { get; set; }

    #endregion

    #region Page Load
    protected override async Task OnInitializedAsync()
    {
        await GetGiftCardsAsync();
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
        // Closes with true on every return path, so the value tells the caller nothing beyond the
        // dialog having closed.
        await Close(true);
    }
    #endregion    

    #region 数据查询
    async Task GetGiftCardsAsync()
    {
        await InvokeInLoading(async () =>
        {
            var result = await new MemberApi().GetMemberGiftCards(new QueryMemberGiftCardListParamModel()
            {
                MemberId = MemberId,
            });
            GiftCardList = result;
            return true;
        });

    }
    #endregion
}
