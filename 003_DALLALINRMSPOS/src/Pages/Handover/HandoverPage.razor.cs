/*
 * Code-behind for the shift handover page. On start it reads the current user, the handover mode
 * from the cached online config, and the open handover. If no handover is open it stops with a
 * message. Otherwise it loads the figures and sets the day label. Clicking a handover shows a
 * closed shift's details, or for the open shift runs the offline check and then either the detail
 * dialog or the covert-handover dialogs that end in logout. Opening the cash box needs a
 * permission check first.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Cores;
using static DALLALIN.RMS.POS.Cores.LocalBusiness;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Handover;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Handover
{

    /// <summary>
    /// 交班首页 <see cref="HandoverPage"/> 的逻辑分部，承载交班首页的初始化与查询加载处理（不包含 UI 展示文件）。
    /// </summary>
    public partial class HandoverPage : BasePage
    {
        private long staffId;

        private string staffName = string.Empty;
        /// <summary>
        /// The open handover. LoadData overwrites its CloseHandoverTime with the current time
        /// before computing results.
        /// </summary>
        private PosHandoverInfo currentHandoverInfo = new PosHandoverInfo();
        private HandoverResultViewModel HandoverResult = new HandoverResultViewModel();
        /// <summary>
        /// Filled only when the current handover's HandoverType is 1; otherwise it stays empty.
        /// </summary>
        private List<PosHandoverInfo> handoverInfos = new List<PosHandoverInfo>();
        /// <summary>
        /// Default label, kept when the open and close dates differ by exactly one day.
        /// </summary>
        private string yesterdayStr = "昨天";
        /// <summary>
        /// Overwritten from the online config during initialization. A value of 1 takes the
        /// detail-dialog path in GoHandoverDetail, and any other value takes the covert path.
        /// </summary>
        private int handovermode = 2;

        protected override async Task OnInitializedAsync()
        {
            await Invoke(async () =>
            {
                staffName = ServiceContext.Current.User.UserName;
                staffId = ServiceContext.Current.User.StaffId;
                handovermode = DataCache.Instance.OnlineConfig.HandoverMode;

                currentHandoverInfo = await HandoverService.GetCurrentHandoverAsync();
                // Replaces a null result so that the Id check below works; an Id of 0 means no
                // shift is open.
                currentHandoverInfo ??= new PosHandoverInfo();

                // 没有交班信息,,未开班
                if (currentHandoverInfo.Id == 0)
                {
                    //模拟关班
                    currentHandoverInfo.CloseHandoverTime = DateTime.Now;
                    // Throwing ends the lambda here, so LoadData and the day label are skipped.
                    throw new MessageException("当前未开班");
                }

                // LoadData stamps CloseHandoverTime with the current time, and the day difference
                // below uses that value.
                await LoadData();
                // 查询本次交班时段与交班开启时间差问题
                int dayTime = (currentHandoverInfo.CloseHandoverTime.Date - currentHandoverInfo.OpenHandoverTime.Date).Days;
                //小于二天时间已显示：昨天
                if (dayTime > 1)
                {
                    // Example: opened on the 3rd and viewed on the 5th gives dayTime 2 and the
                    // label "2天前".
                    yesterdayStr = $"{dayTime}天前";
                }
                if (dayTime == 0)
                {
                    // The same calendar day gives 0, so the label becomes "今天".
                    yesterdayStr = "今天";
                }
            });
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 加载交班记录数据
        /// </summary>
        private async Task LoadData()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // Only type 1 handovers list the other handovers of the same business date,
                // leaving out the current one by Id.
                if (currentHandoverInfo.HandoverType == 1)
                {
                    // 查询同一营业日的交班
                    var handoverList = await HandoverService.FindHandoverByBusinessDateAsync(currentHandoverInfo.BusinessDate);

                    // 排除掉当前这个交班
                    handoverInfos = handoverList.Where(x => x.Id != currentHandoverInfo.Id).ToList();
                }

                // 先运行一次交班信息规整下时间
                currentHandoverInfo.CloseHandoverTime = DateTime.Now;
                // Because the close time was just set to the current time, the result covers the
                // shift up to this moment. The network flag is passed so the service knows whether
                // the device is online.
                HandoverResult = await new HandoverService().GetResultViewByHandoverAsync(currentHandoverInfo, LocalData.IsNetOk, true);


                // 列表赋值
                await new HandoverService().GetHandoverOverview(handoverInfos);

            }, "加载中，请稍候...", null, null, 200);
        }
        /// <summary>
        /// 点击交班
        /// </summary>
        /// <param name="handoverId">交班ID</param>
        private async Task GoHandoverDetail(long handoverId)
        {
            await Invoke(async () =>
            {
                // The handover is reloaded by Id so its IsClose flag decides the path.
                var handoverResult = await new HandoverService().FindHandoverByIdAsync(handoverId);
                // 过去班次直接打开交班详情
                if (handoverResult.IsClose == 1)
                {
                    await ShowHandoverDetailDialog(handoverId);
                    return;
                }
                //网络状态提醒
                if (!LocalData.IsNetOk)
                {
                    // Reached only for an open shift while the network is down.
                    var dialogOption = new DialogCompOption()
                    {
                        Title = "",
                        IsKeyboard = false,
                        ComponentParamters = new Dictionary<string, object>()
                    };

                    var result = await AlertDialog.ShowDialog<HandoverOfflineDialog, BootstrapBlazor.Components.DialogResult>(dialogOption);
                    //阻止或取消
                    if (result != BootstrapBlazor.Components.DialogResult.Yes)
                    {
                        // This branch runs only when offline, so IsOffline is set to true when the
                        // user declines.
                        HandoverResult.IsOffline = !LocalData.IsNetOk;
                        return;
                    }
                }
                //看是明暗交班
                if (handovermode == 1)
                {
                    // With mode 1 the open shift's details are shown directly.
                    await ShowHandoverDetailDialog(handoverId);
                }
                else //暗交班
                {
                    //未结订单提示
                    if (HandoverResult.NotSettledOrderNum > 0)
                    {
                        var dialogOption = new DialogCompOption()
                        {
                            Title = "",
                            IsKeyboard = false,
                            ComponentParamters = new Dictionary<string, object>() { ["NotSettleOrderNum"] = HandoverResult.NotSettledOrderNum }
                        };
                        var result = await AlertDialog.ShowDialog<HandoverNotSettleRemindDialog, BootstrapBlazor.Components.DialogResult>(dialogOption);
                        if (result != BootstrapBlazor.Components.DialogResult.Yes)
                        {
                            // Any answer other than Yes cancels the handover.
                            return;
                        }
                    }
                    //暗交班弹框
                    var covertlyOption = new DialogCompOption()
                    {
                        Title = "暗交班",
                        IsKeyboard = false,
                        Size = BootstrapBlazor.Components.Size.Medium,
                        ComponentParamters = new Dictionary<string, object>() { ["HandoverId"] = handoverId }
                    };
                    // The dialog receives the handover Id. Only a Yes result logs the user out;
                    // any other result leaves the page as it is.
                    var covertlyResult = await AlertDialog.ShowDialog<CovertlyHandoverDialog, BootstrapBlazor.Components.DialogResult>(covertlyOption);
                    if (covertlyResult == BootstrapBlazor.Components.DialogResult.Yes) //注销
                    {
                        // Logout runs before the navigation to the login page.
                        await Logout();
                        NavigateToPage("/login");
                    }

                }
            });
        }


        /// <summary>
        /// 显示交班详情
        /// </summary>
        /// <param name="handoverId">交班ID</param>
        private async Task ShowHandoverDetailDialog(long handoverId)
        {
            var dialogOption = new DialogCompOption()
            {
                Title = "",
                FullScreen = true,
                ModalClass = "m-bs-fullscreen-modal",
                IsKeyboard = false,
                ComponentParamters = new Dictionary<string, object>() { ["HandoverId"] = handoverId }
            };

            // The dialog result is not used; the call only waits for the dialog to close.
            var result = await AlertDialog.ShowDialog<HandoverDetailDialog, BootstrapBlazor.Components.DialogResult>(dialogOption);
        }

        /// <summary>
        /// 开钱箱
        /// </summary>
        private async Task OnOpenCashBox()
        {
            //权限处理
            if (!await RightVerifyPower(BusinessLogicCommon.Enums.Role.PosOperateType.OpenCashBox))
            {
                // Without the cash-box permission nothing is sent.
                return;
            }
            // The drawer is opened through the print subsystem, and the message confirms only that
            // the command was sent.
            await LocalBusiness.Print.OpenCashBox();
            await AlertDialog.ShowInfoMessage("已发送打印指令！");
        }

    }
}
