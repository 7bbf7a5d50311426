/*
 * Shows the point-of-sale notification center. It loads all notification messages and indexes them
 * by group and by type. Messages can be marked read one at a time or a whole group at once, and a
 * clicked message is routed to a tab of the order screen. Each read action saves the read state,
 * calls Init again to rebuild the local collections, then sends a refresh and a "HasNewNotifyMsg"
 * event so other views can update.
 */
namespace DALLALIN.RMS.POS.Pages;

using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels.NoteMsgModels;
using static DALLALIN.RMS.POS.Cores.LocalData;
using DALLALIN.RMS.POS.Pages.Order;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using HandleMsgType = DALLALIN.RMS.BusinessLogicCommon.Enums.NotifyMsg.NotifyMsgType;

public partial class NotifyCenterDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Component that opened this dialog. When it is exactly an OrderIndexDialog or OrderIndexPage,
    /// navigation switches its tab in place. When it is null or any other type, a new full-screen
    /// OrderIndexDialog is opened.
    /// </summary>
    [Parameter]
    public BaseComponent ParentContainer { get; set; }

    /// <summary>
    ///  Notify msg group
    /// </summary>
    private NotifyMsgGroup notifyMsgGroup = NotifyMsgGroup.Order;

    /// <summary>
    /// Order msg type
    /// </summary>
    private NotifyMsgType orderMsgType = NotifyMsgType.ThirdPartyOrderNew;

    /// <summary>
    /// Init replaces this map each time it runs. A group with no messages has no key at all.
    /// </summary>
    private Dictionary<NotifyMsgGroup, List<PosNotifyMessageInfo>> dicNofityMsgGroup = new();

    private Dictionary<NotifyMsgType, List<PosNotifyMessageInfo>> dicNofityMsg = new();

    /// <summary>
    /// Flat list from the service. OnClickReadAll filters it, so it must be loaded before that
    /// method runs.
    /// </summary>
    private List<PosNotifyMessageInfo> NotifyMsgList = new();

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await Init();
    }

    private async Task Init()
    {
        await Invoke(async () =>
        {
            NotifyMsgList = await NotifyMsgService.GetAllNotifyMsg();

            // Each dictionary key comes from casting the stored int. GroupBy yields each key once,
            // so ToDictionary cannot hit a duplicate key.
            dicNofityMsgGroup = NotifyMsgList.GroupBy(x => x.NotifyMsgGroup).ToDictionary(k => (NotifyMsgGroup)k.Key, v => v.ToList());
            dicNofityMsg = NotifyMsgList.GroupBy(x => x.NotifyMsgType).ToDictionary(k => (NotifyMsgType)k.Key, v => v.ToList());
        });
    }

    private async Task OnClickNotifyMsg(PosNotifyMessageInfo msg)
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // Only the clicked message is marked read here.
            await NotifyMsgService.ReadMsg(new List<PosNotifyMessageInfo> { msg });

            await Init();
            LocalMessage.SendNotifyRefreshMsg();
            //发送消息已读的广播
            await MsgEvent.Send("HasNewNotifyMsg", true);
        });

        // Navigation runs after the loading block completes, so the read state is saved before
        // this dialog may close.
        await ToHandleMsgPage(msg);
    }

    private async Task ToDefaultWctPage()
    {
        // A made-up PendingWorkOrder message with WctOrderId 0 passes the guard in
        // ToHandleMsgPage, so it opens tab "2" without any real message.
        var msg = new PosNotifyMessageInfo()
        {
            NotifyMsgType = (int)NotifyMsgType.PendingWorkOrder,
            RelationData = JsonConvert.SerializeObject(new WctDataNoteVModel()
            {
                WctOrderId = 0
            })
        };
        await ToHandleMsgPage(msg);
    }

    private async Task ToHandleMsgPage(PosNotifyMessageInfo msg)
    {
        // A case matches only when RelationData is non-blank and deserializes to a non-null model.
        // For example, RelationData "null" deserializes to null, so no case matches and this
        // dialog stays open.
        switch ((HandleMsgType)msg.NotifyMsgType)
        {
            case HandleMsgType.PendingWorkOrder when !msg.RelationData.IsNullOrWhiteSpace() && JsonConvert.DeserializeObject<WctDataNoteVModel>(msg.RelationData) is not null:
                // GetType is compared exactly, so a subclass of OrderIndexDialog or OrderIndexPage
                // does not count and leads to a new dialog.
                if (ParentContainer == null || (ParentContainer.GetType() != typeof(OrderIndexDialog) && ParentContainer.GetType() != typeof(OrderIndexPage)))
                {
                    // Any open OrderIndexDialog is closed first, so the new one replaces it rather
                    // than stacking.
                    await AlertDialog.ClosedDialog<OrderIndexDialog>();
                    DialogCompOption d = new()
                    {
                        Title = "",
                        Size = Size.ExtraExtraLarge,
                        FullScreen = true,
                        ModalClass = "m-bs-fullscreen-modal",
                        ComponentParamters = new Dictionary<string, object>()
                {
                },
                        OnShownAsync = async (currentDialog) =>
                        {
                            // The tab is set in OnShownAsync because the dialog instance only
                            // exists once it is shown.
                            if (currentDialog is OrderIndexDialog view)
                            {
                                view.SetTabIndex("2");
                            }

                            await Task.CompletedTask;
                        }
                    };
                    await AlertDialog.ShowDialog<OrderIndexDialog, DialogResult>(d);
                }
                else
                {
                    if (ParentContainer is OrderIndexDialog view)
                    {
                        view.SetTabIndex("2");
                    }
                    else if (ParentContainer is OrderIndexPage page)
                    {
                        page.SetTabIndex("2");
                    }
                }
                await Close();
                break;
            // New and cancelled third-party order messages share one branch, which targets tab
            // "3".
            case HandleMsgType.ThirdPartyOrderNew when !msg.RelationData.IsNullOrWhiteSpace() && JsonConvert.DeserializeObject<ThirdTakeoutDataNoteVModel>(msg.RelationData) is not null:
            case HandleMsgType.ThirdPartyOrderCancel when !msg.RelationData.IsNullOrWhiteSpace() && JsonConvert.DeserializeObject<ThirdTakeoutDataNoteVModel>(msg.RelationData) is not null:
                if (ParentContainer == null || (ParentContainer.GetType() != typeof(OrderIndexDialog) && ParentContainer.GetType() != typeof(OrderIndexPage)))
                {
                    await AlertDialog.ClosedDialog<OrderIndexDialog>();
                    DialogCompOption d = new()
                    {
                        Title = "",
                        Size = Size.ExtraExtraLarge,
                        FullScreen = true,
                        ModalClass = "m-bs-fullscreen-modal",
                        ComponentParamters = new Dictionary<string, object>()
                {
                },
                        OnShownAsync = async (currentDialog) =>
                        {
                            if (currentDialog is OrderIndexDialog view)
                            {
                                view.SetTabIndex("3");
                            }

                            await Task.CompletedTask;
                        }
                    };
                    await AlertDialog.ShowDialog<OrderIndexDialog, DialogResult>(d);
                }
                else
                {
                    if (ParentContainer is OrderIndexDialog view)
                    {
                        view.SetTabIndex("3");
                    }
                    else if (ParentContainer is OrderIndexPage page)
                    {
                        page.SetTabIndex("3");
                    }
                }
                await Close();
                break;
        }
    }

    private async Task OnClickReadAll(NotifyMsgGroup notifyMsgGroup)
    {
        // The group enum is compared as an int against the stored value. The list is taken before
        // loading starts, from the messages loaded last.
        List<PosNotifyMessageInfo> readMsgList = NotifyMsgList.FindAll(x => x.NotifyMsgGroup == (int)notifyMsgGroup);
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            await NotifyMsgService.ReadMsg(readMsgList);

            await Init();
            LocalMessage.SendNotifyRefreshMsg();
            //发送消息已读的广播
            await MsgEvent.Send("HasNewNotifyMsg", true);
        });
    }

    private static string GetTimeSpanDisplay(DateTime beginTime)
    {
        // For a message 30 hours old, TotalDays is 1.25 and the result is "1天前". Spans under one
        // day go to CommonUtil.GetTimeSpanDesc.
        var span = RMSDateTime.Now - beginTime;
        if (span.TotalDays >= 1)
        {
            return $"{(int)span.TotalDays}天前";
        }
        return CommonUtil.GetTimeSpanDesc(beginTime);
    }
}
