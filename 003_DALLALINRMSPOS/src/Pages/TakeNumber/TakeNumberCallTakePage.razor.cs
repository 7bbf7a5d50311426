/*
 * Blazor page logic for a pickup counter: it loads the orders still waiting to be collected,
 * narrows them by source and a typed number, and lets staff call or mark orders as taken, singly
 * or in batches. On init it loads the list and starts a timer that reloads it every 60 seconds
 * until DisposeAsync stops it. Filtering works only on the in-memory WaitingOrders, so changing
 * the source never queries the service again. Each call, take or confirmed batch goes through
 * TakeNumberService and then raises OnTakeNumberChange so the parent can refresh.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums.TakeNumber;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.TakeNumber;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ParamModel.TakeNumber;
using DALLALIN.RMS.Models.ViewModels.TakeNumber;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Components.GeneralPager;
using static DALLALIN.RMS.POS.Cores.LocalData;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.POS.Pages.TakeNumber;
using SqlSugar;
using Timer = System.Threading.Timer;
using Size = BootstrapBlazor.Components.Size;
using DialogResult = BootstrapBlazor.Components.DialogResult;
namespace DALLALIN.RMS.POS.Pages.TakeNumber;

public partial class TakeNumberCallTakePage : BasePage
{
    [Parameter]
    public EventCallback OnTakeNumberChange { get; set; }

    /// <summary>
    /// Holds the full result of the last service query; ShowOrders is the filtered subset that
    /// SubmitCall acts on.
    /// </summary>
    private List<TakeNumberViewModel> WaitingOrders = new List<TakeNumberViewModel>();
    private List<TakeNumberViewModel> ShowOrders = new List<TakeNumberViewModel>();
    private List<TakeNumberSourceCountItem> CountItems = new List<TakeNumberSourceCountItem>();
    
    /// <summary>
    /// All means no source filter, because FilterTakeNumberList only filters when the value is
    /// greater than All.
    /// </summary>
    private TakeNumberSource selectedSource = TakeNumberSource.All;
    private DallalinInput inputComp;
    /// <summary>
    /// Typed number, matched as a substring; empty means no number filter.
    /// </summary>
    private string SnackTakeNumber = string.Empty;
    private Timer timer;
    
    // 叫号通知配置
    private ShopSystemConfigVModel onlineConfig;
    protected override async Task OnInitializedAsync()
    {

        onlineConfig =DataCache.Instance.OnlineConfig;
        await SearchTakeNumberList();
        // Drops any earlier timer so at most one reload loop runs.
        timer?.Dispose();
        // With a due time of 0 the first tick runs at once, on top of the awaited load above.
        timer = new Timer(
            async (stateInfo) =>
            {
                await SearchTakeNumberList();
                // The callback runs off the render thread, so re-rendering must be marshalled
                // through InvokeAsync.
                await InvokeAsync(StateHasChanged);
            },
            new AutoResetEvent(false),
            0,
            60000 // 60 seconds
        );

        await base.OnInitializedAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            // 使用时必须进渐延时执行聚焦操作，确保DOM已完全渲染
            await Task.Delay(100);
            // Null until the reference is bound, so focus is skipped if the input has not been
            // rendered.
            if (inputComp != null)
            {
                await inputComp.FocusAsync();
            }
        }
    }

    public override ValueTask DisposeAsync()
    {
        try
        {
            // Disposal errors are swallowed so base disposal still runs.
            timer?.Dispose();
        }
        catch { }

        return base.DisposeAsync();
    }

    private async Task OnBeforSendKey()
    {
        await Invoke(async () =>
        {
            // Asks the browser whether a text field has focus; if not, focus returns to inputComp
            // so typed keys reach it.
            var isTextFocus = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
            if (!isTextFocus)
            {
                await inputComp.FocusAsync();
            }
        });
    }

    private async Task SearchTakeNumberList()
    {
        // Status 1 with IsAsc loads waiting orders oldest first.
        await base.InvokeInLoadingWithLoadingTimer(async () =>
        {
            // 当前营业日未取餐的单据，先下单的在前
            WaitingOrders = await new TakeNumberService().GetTakeNumberOrderList(new TakeNumberListParamModel { TakeMeelStatusItems = new List<int> { 1 }, IsAsc = true });
            await FilterTakeNumberList();
        });
    }

    private async Task OnSourceChange(TakeNumberSource source)
    {
        selectedSource = source;
        await FilterTakeNumberList();
    }

    private async Task FilterTakeNumberList()
    {
        // Example: waiting numbers A12, A120 and B3 with "12" typed and source All leave A12 and
        // A120, so SubmitCall sees two matches.
        ShowOrders = WaitingOrders
            .WhereIF(selectedSource > TakeNumberSource.All, x => x.Source == selectedSource)
            .WhereIF(!SnackTakeNumber.IsNullOrEmpty(), x => x.SnackTakeNumber.Contains(SnackTakeNumber))
            .ToList();
        await Task.CompletedTask;
    }

    private async Task SubmitCall()
    {
        // Exactly one match makes a real call through OnCall; zero or several matches only
        // announce the typed text, with no service call and no notification.
        if (ShowOrders.Count == 1)
        {
            //调叫号
            await OnCall(ShowOrders.FirstOrDefault());
        }
        else
        {
            // VoiceCallContentFormat is a format string whose placeholder receives the number.
            string content = string.Format(onlineConfig.VoiceCallContentFormat, SnackTakeNumber);
            PlayVoice(content);
            await OnTakeNumberChange.InvokeAsync();
        }
    }

    private void PlayVoice(string content)
    {
        // 获取叫号播报次数配置，0或未配置则播报1次
        int count = onlineConfig.CallNumberBroadcastCount == 0 ? 1 : onlineConfig.CallNumberBroadcastCount;
        //叫号队列播报
        PlayVoiceService.Play(content, count, true);
    }


    private async Task OnCall(TakeNumberViewModel item)
    {
        await base.InvokeInLoadingWithLoadingTimer(async () =>
        {
            // Order matters: the service call runs first and stores the returned call count on the
            // item, and only if it succeeds are the notification and voice sent; any exception
            // skips both and shows an error dialog.
            try
            {
                // 先获取内容
                string content = string.Format(onlineConfig.VoiceCallContentFormat, item.SnackTakeNumber);
                // 先调用叫号接口，获取叫号次数
                item.CallNumberTimes= await new TakeNumberService().CallNumber(new CallNumberParamModel
                {
                    Id = item.Id,
                    SnackTakeNumber = item.SnackTakeNumber,
                    CallNumberType = CallNumberType.Other,
                    Content = onlineConfig.VoiceCallContentFormat
                });
                 // 发送叫号通知
                LocalMessage.SendTakeNumberNotify(item.SnackTakeNumber);
                // 调用播放
                PlayVoice(content);

                await OnTakeNumberChange.InvokeAsync();
            }
            catch (Exception e)
            {
                await AlertDialog.ShowErrorMessage("叫号播报失败");
            }
        });
    }

    private async Task OnTake(TakeNumberViewModel item)
    {
        await base.InvokeInLoadingWithLoadingTimer(async () =>
        {
            try
            {
                // After a successful take the list is reloaded, since only waiting orders are
                // queried, and then the parent and other listeners are notified.
                await new TakeNumberService().TakeMeel(new TakeMeelParamModel
                {
                    Id = item.Id,
                    TakeMeelType =  TakeMeelType.Default
                });

                await SearchTakeNumberList();
                await OnTakeNumberChange.InvokeAsync();
                // 发送取餐通知
                LocalMessage.SendTakeNumberNotify();
            }
            catch (Exception e)
            {
                await AlertDialog.ShowErrorMessage("取餐失败");
            }
        });
    }

    private async Task ShowDetail(TakeNumberViewModel SelectedOrder,int type)
    {
        // Type 1 is a waiting order; any other value is treated as an already taken one.
        string title =  type == 1 ? "待叫号订单详情" : "已取餐订单详情";
        var option = new DialogCompOption()
        {
            Title = title,
            Size = Size.Medium,
            ComponentParamters = new Dictionary<string, object>()
            {
                ["Type"] = type,
                ["SelectedOrder"] = SelectedOrder
            }
        };
        await AlertDialog.ShowDialog<TakeNumberCallTakeDetailDialog, DialogResult>(option);
    }

    private async Task BatchCallTake(int type)
    {
        string title = type == 1 ? "批量叫号" : "批量取餐";
        // The batch dialog gets all WaitingOrders, not the filtered ShowOrders.
        var option = new DialogCompOption()
        {
            Title = title,
            Size = Size.Medium,
            ComponentParamters = new Dictionary<string, object>()
            {
                ["Type"] = type,
                ["Orders"] = WaitingOrders
            }
        };
        
        var result = await AlertDialog.ShowDialog<TakeNumberCallTakeBatchDialog, DialogResult>(option);
        // Only a Yes result reloads and notifies; a cancelled dialog leaves the list as it was.
        if (result == DialogResult.Yes)
        {
            await SearchTakeNumberList();
            await OnTakeNumberChange.InvokeAsync();
        }
    }
}
