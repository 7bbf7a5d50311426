/*
 * Looks up gift cards by number and closes the dialog with the list found. The number comes from
 * typed text on Submit, from a barcode scan, or from an IC card reader. Each path first checks the
 * GiftCardSearch permission and then calls DoSearch, which queries the member API and closes only
 * when cards come back. While a scan is being handled, Submit does nothing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays;

public partial class SearchGiftCardDialog : BaseDialog<List<GiftCardVModel>>
{
    private string searchText = "";

    private DallalinInput? inputComp;

    protected override bool HandleScanReceive => true;

    protected override async Task OnScanReceive(string scanValue, bool isFromRegisterDevice)
    {
        if (!scanValue.IsNullOrWhiteSpace())
        {
            try
            {
                // The flag stays set for the whole scan, and the finally block clears it even when
                // the permission check fails or the search throws.
                isHandlingScanReceive = true;
                if (!await this.RightVerifyPower(BusinessLogicCommon.Enums.Role.PosOperateType.GiftCardSearch))
                {
                    return;
                }
                await DoSearch(scanValue);
            }
            finally
            {
                isHandlingScanReceive = false;
            }
        }
    }

    private bool isHandlingScanReceive = false;

    public override async Task Submit()
    {
        // Keeps a Submit that arrives during a scan from searching the typed text at the same
        // time.
        if (isHandlingScanReceive)
        {
            //正在处理扫码，忽略
            return;
        }
        if (searchText.IsNullOrWhiteSpace())
        {
            await AlertDialog.ShowErrorMessage("请输入礼品卡号");
            return;
        }

        if (!await this.RightVerifyPower(BusinessLogicCommon.Enums.Role.PosOperateType.GiftCardSearch))
        {
            return;
        }

        // The typed text is trimmed, but scanned and card-read values are passed as they are.
        await DoSearch(searchText.Trim());
    }

    private async Task ReaderICCard()
    {
        if (!await this.RightVerifyPower(BusinessLogicCommon.Enums.Role.PosOperateType.GiftCardSearch))
        {
            return;
        }

        await this.InvokeInLoadingWithLoadingTimer(async () =>
        {
            // The reader returns the card number, or leaves it empty and sets an error message;
            // when both are empty, a generic read error is shown.
            var readCard = ICCardDeviceHelper.Reader(out var readErrorMessage);
            if (!readCard.IsNullOrWhiteSpace())
            {
                await this.DoSearch(readCard);
            }
            else if (!readErrorMessage.IsNullOrWhiteSpace())
            {
                await AlertDialog.ShowErrorMessage(readErrorMessage);
            }
            else
            {
                await AlertDialog.ShowErrorMessage("读卡错误,未读取到卡号");
            }
        }, "读卡中...", null, null, 200);
    }

    private Task DoSearch(string keyword)
    {
        return this.InvokeInLoadingWithLoadingTimer(async () =>
        {
            var api = new MemberApi();
            var data = await api.GetMemberGiftCards(keyword);//查询礼品卡
            // A null or empty result leaves the dialog open so another number can be tried.
            if (data.IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage("没有满足条件的礼品卡");
                return;
            }

            // The dialog result is the full list of matching cards.
            await base.Close(data);
        }, "加载中，请稍候...", null, null, 200);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            await Task.Delay(100);
            if (this.inputComp != null)
            {
                // Selecting the existing text on first render lets new input replace it.
                await this.inputComp.SelectAllTextAsync();
            }
        }
    }

    private async Task OnBeforSendKey()
    {
        await base.Invoke(async () =>
        {
            // If no text field has focus, focus returns to the search input.
            var focusInput = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
            if (!focusInput)
            {
                await this.inputComp.FocusAsync();
            }
        });
    }
}
