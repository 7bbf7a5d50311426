/*
 * Shows the history of orders that have already been picked up. The full list is loaded through
 * TakeNumberService into HistoryOrders, and FilterTakeNumberList rebuilds ShowOrders from it using
 * the selected source, meal type and typed number. Changing a filter only refilters the cached
 * list, while cancelling a pickup reloads it from the service. SubmitCall calls the order if
 * exactly one is shown, and otherwise only speaks the typed number, with voice text and repeat
 * count taken from onlineConfig.
 */
namespace DALLALIN.RMS.POS.Pages.TakeNumber;

using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Models.ViewModels.TakeNumber;
using DALLALIN.RMS.Business.Services.TakeNumber;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Models.ParamModel.TakeNumber;
using DALLALIN.RMS.BusinessLogicCommon.Enums.TakeNumber;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using System.Linq;
using SqlSugar;
using DALLALIN.RMS.POS.WinForms.Controls;
using Microsoft.JSInterop;

public partial class TakeNumberHistoryPage : BasePage
{
    /// <summary>
    /// Full result of the last service load; ShowOrders is always derived from it and never loaded
    /// directly.
    /// </summary>
    private List<TakeNumberViewModel> HistoryOrders = [];
    private List<TakeNumberViewModel> ShowOrders = [];
    private List<TakeMeelTypeCountItem> TypeCountItems = [];
    private List<TakeNumberSourceCountItem> CountItems = [];

    /// <summary>
    /// Typed number used as a substring filter; while empty, it does not filter.
    /// </summary>
    private string SnackTakeNumber = string.Empty;
    /// <summary>
    /// The initialization value means "all": the filter only applies for values greater than it.
    /// </summary>
    private TakeMeelType selectedTakeMeelType = TakeMeelType.initialization;
    private TakeNumberSource selectedSource = TakeNumberSource.initialization;
    private DallalinInput inputComp = null!;
    

    private ShopSystemConfigVModel onlineConfig = null!;


    protected override async Task OnInitializedAsync()
    {
        // Read before any call or voice playback, since OnCall, SubmitCall and PlayVoice format
        // their text with it.
        onlineConfig = DataCache.Instance.OnlineConfig;
        await SearchTakeNumberList();
        await base.OnInitializedAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            await Task.Delay(100); // 初始延迟

            // 确保输入组件被初始化
            if (inputComp is not null)
            {
                await inputComp.FocusAsync();
            }
        }
    }

    private async Task OnBeforSendKey()
    {
        await this.Invoke(async () =>
        {
            // Refocuses the number input only when the script reports that no text field has
            // focus, so input already in another field is not taken away.
            if (!await JSRuntime.InvokeAsync<bool>("isTextFoucs"))
            {
                await inputComp.FocusAsync();
            }
        });
    }


    private async Task SearchTakeNumberList()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            var res = await new TakeNumberService().GetTakeNumberHistoryOrder();
            // Replaces the cached list wholesale with the new result, then reapplies the current
            // filters.
            HistoryOrders = [.. res];

            await FilterTakeNumberList();
        }, "加载中，请稍候...");
    }

    private async Task OnSourceChange(TakeNumberSource source)
    {
        selectedSource = source;
        await FilterTakeNumberList();
    }

    private async Task OnTakeMeelTypeChange(TakeMeelType type)
    {
        selectedTakeMeelType = type;
        await FilterTakeNumberList();
    }

    private async Task FilterTakeNumberList()
    {
        // Each WhereIF adds its predicate only when its condition holds. For example, with a
        // source chosen, meal type left at initialization and "12" typed, this keeps that source's
        // orders whose number contains "12", such as "112" or "120".
        ShowOrders =
            [.. HistoryOrders
                .WhereIF(selectedSource > TakeNumberSource.initialization, x => x.Source == selectedSource)
                .WhereIF(selectedTakeMeelType > TakeMeelType.initialization, x => x.TakeMeelType == selectedTakeMeelType)
                .WhereIF(!SnackTakeNumber.IsNullOrEmpty(), x => x.SnackTakeNumber.Contains(SnackTakeNumber))
            ];

        // The filtering is synchronous; the completed task only matches the async signature its
        // callers await.
        await Task.CompletedTask;
    }

    private async Task ShowDetail(TakeNumberViewModel SelectedOrder)
    {
        var option = new DialogCompOption
        {
            Title = "已取餐订单详情",
            Size = BootstrapBlazor.Components.Size.Medium,
            ComponentParamters = new Dictionary<string, object>
            {
                ["Type"] = TakeNumberCallTakeDetailDialogType.History,
                ["SelectedOrder"] = SelectedOrder,
            }
        };

        await AlertDialog.ShowDialog<TakeNumberCallTakeDetailDialog, DialogResult>(option);
    }

    private async Task SubmitCall()
    {
        // With exactly one shown order, a call is recorded and spoken for it. With none or
        // several, no service call is made and only the typed text is spoken.
        if (ShowOrders.Count == 1)
        {
            await OnCall(ShowOrders.FirstOrDefault()!);
        }
        else
        {
            var voiceContent = string.Format(onlineConfig.VoiceCallContentFormat, SnackTakeNumber);

            PlayVoice(voiceContent);
        }
    }

    /// <summary>
    /// 语音播报
    /// </summary>
    /// <param name="content"></param>
    private void PlayVoice(string content)
    {
        // A configured count of zero becomes one, so the announcement still plays; any other value
        // is passed unchanged.
        var count = onlineConfig.CallNumberBroadcastCount == 0 ? 1 : onlineConfig.CallNumberBroadcastCount;

        PlayVoiceService.Play(content, count, true);
    }


    private async Task OnCall(TakeNumberViewModel item)
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            try
            {
                var voiceContent = string.Format(onlineConfig.VoiceCallContentFormat, item.SnackTakeNumber);

                // The returned call count is written onto the item so the shown row updates
                // without a reload. If the service throws, PlayVoice is skipped and only the error
                // message appears.
                item.CallNumberTimes = await new TakeNumberService().CallNumber(new CallNumberParamModel
                {
                    Id = item.Id,
                    SnackTakeNumber = item.SnackTakeNumber,
                    CallNumberType = CallNumberType.takeMeelCancel,
                    Content = onlineConfig.VoiceCallContentFormat
                });

                PlayVoice(voiceContent);
            }
            catch (Exception)
            {
                await AlertDialog.ShowErrorMessage("叫号播报失败");
            }
        }, "加载中，请稍候...");
    }

    private async Task OnTakeCancel(TakeNumberViewModel item)
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            try
            {
                await new TakeNumberService().TakeMeelCancel(item.Id);
                // Reloads from the service so the cancelled order's new state is shown, keeping
                // the current filters.
                await SearchTakeNumberList();
            }
            catch (Exception)
            {
                await AlertDialog.ShowErrorMessage("取餐撤销失败");
            }
        }, "加载中，请稍候...");
    }

}
