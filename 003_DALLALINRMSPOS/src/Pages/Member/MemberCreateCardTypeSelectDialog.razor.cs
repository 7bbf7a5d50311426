/*
 * Lets staff pick a membership card type before opening a new card. All card types load while a
 * loading wrapper is shown. Choosing one opens the card creation dialog with that type's id and
 * name and the Mobile number passed in by the caller. The created member's response is handed back
 * to this dialog's own caller.
 */
using Microsoft.AspNetCore.Components;

using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

using BootstrapBlazor.Components;

namespace DALLALIN.RMS.POS.Pages.Member;

public partial class MemberCreateCardTypeSelectDialog : BaseDialog<MemberOpenCardResponse>
{
    #region 数据
    private List<MemberCardTypeResponse>? CardTypes { get; set; }

    /// <summary>
    /// Supplied by the caller and only forwarded to the creation dialog.
    /// </summary>
    [Parameter]
    public string Mobile{ get; set; }
    #endregion

    #region Page Load
    protected override async Task OnInitializedAsync()
    {
        await InvokeInLoading(async () =>
        {
            CardTypes = await new MemberCardTypeApi().GetAllList();
            return true;
        });
        await base.OnInitializedAsync();
    }
    #endregion

    #region 数据使用方法
    async Task GoMemberCreate(MemberCardTypeResponse item)
    {
        var option = new DialogCompOption()
        {
            Title = "新增会员",
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object>()
            {
                { nameof(MemberCardCreateDialog.CardTypeId), item.CardTypeId },
                { nameof(MemberCardCreateDialog.CardTypeName), item.CardTypeName },
                { nameof(MemberCardCreateDialog.Mobile), Mobile }
            }
        };
        var memberInfo = await AlertDialog.ShowDialog<MemberCardCreateDialog, MemberOpenCardResponse>(option);
        // A null result leaves this dialog open so another card type can be picked.
        if(memberInfo != null)
        {
            await Close(memberInfo);
        }
    }
    #endregion
}
