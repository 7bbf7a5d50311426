/*
 * Looks up physical member cards by a search key and shows the detail of one card. The key is
 * typed and submitted with Enter, or read from the IC card reader. Either way, OnSearchMember
 * clears the current detail, queries the matching cards and auto-selects the first one, whose
 * detail is then fetched separately.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Enums.Member;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores;

namespace DALLALIN.RMS.POS.Pages.Member.PhysicalCardPage;

public partial class PhysicalCardIndexPage
{
    /// <summary>
    /// 当前标签
    /// </summary>
    [Parameter]
    public PhysicalCardTab CurrentTag { get; set; } = PhysicalCardTab.Store;

    /// <summary>
    /// Search key shared by the input box, the card reader and the query; a null or whitespace
    /// value stops the search with an error.
    /// </summary>
    private string? _searchMemberKey;

    /// <summary>
    /// 实体卡列表
    /// </summary>
    private List<PhysicalCardResponse>? _physicalCards;

    /// <summary>
    /// 实体卡详情
    /// </summary>
    private PhysicalCardDetailResponse? _cardDetail;

    /// <summary>
    /// 搜索控件
    /// </summary>
    private DallalinInput? inputComp;

    protected override async Task OnInitializedAsync()
    {
        // Searches on first load only when a key is already set; with the default null key the
        // page starts empty.
        if (!_searchMemberKey.IsNullOrWhiteSpace())
        {
            await OnSearchMember();
        }

        await base.OnInitializedAsync();
    }

    // 回车查询
    private async Task HandleKeyPress()
    {
        await OnSearchMember();
    }

    // 读卡
    private async Task OnReadCardNo()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // A non-empty card number takes priority over any error message returned through the
            // out parameter.
            var cardNo = ICCardDeviceHelper.Reader(out var errorMsg);

            if (!cardNo.IsNullOrWhiteSpace())
            {
                _searchMemberKey = cardNo;

                await OnSearchMember();
            }
            else if (!errorMsg.IsNullOrWhiteSpace())
            {
                await AlertDialog.ShowErrorMessage(errorMsg);
            }
            else
            {
                // Neither a card number nor an error message came back, so a generic read error is
                // shown.
                await AlertDialog.ShowErrorMessage("读卡错误,未读取到卡号");
            }
        }, "读卡中...", showLoadingTimer: 200);
    }

    /// <summary>
    /// 查询实体卡列表
    /// </summary>
    /// <returns></returns>
    private async Task OnSearchMember()
    {
        if (_searchMemberKey.IsNullOrWhiteSpace())
        {
            await AlertDialog.ShowErrorMessage("请输入实体卡号！");
            return;
        }

        // Cleared before querying so a previous card's detail does not stay visible when the new
        // search finds nothing.
        _cardDetail = null;

        await InvokeInLoading(async () =>
        {
            _physicalCards = await new MemberApi().QueryPhysicalCardList(new PhysicalCardListParamModel()
            {
                SearchKey = _searchMemberKey
            });

            // Only the first match is auto-selected; with no matches the detail stays null.
            if (_physicalCards.Count > 0)
            {
                await SelectPhysicalCard(_physicalCards.FirstOrDefault()!);
            }
        });
    }

    //改变Tab
    private async Task ChangeTab(PhysicalCardTab tab)
    {
        // Awaited only so the method keeps its async signature.
        await Task.CompletedTask;

        CurrentTag = tab;
    }

    //选择实体卡
    private async Task SelectPhysicalCard(PhysicalCardResponse card)
    {
        await InvokeInLoading(async () =>
        {
            // Detail is fetched by the card face number and replaces whatever detail was shown
            // before.
            _cardDetail = await new MemberApi().GetPhysicalCardByCardFaceNum(card.CardFaceNum);
        });
    }
}
