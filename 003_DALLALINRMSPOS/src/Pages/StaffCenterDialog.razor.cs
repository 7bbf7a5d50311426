/*
 * A staff-center dialog for a point-of-sale client, built by hand on a RenderTreeBuilder. It shows
 * the current staff member's name and masked phone, window controls, a grid of operation tiles
 * (cash box, handover, data sync, version update, image download), the device IP, a service status
 * component and buttons to close, log out or exit. Initialisation loads the staff data and the
 * host flag, then starts the version check, which fills lastUpgradePack and currentVersionId. The
 * render pass and OnUpgrade later read those fields. An upgrade runs an external Upgrade.exe with
 * a download address, version name and version id, and isUpgrading blocks any second launch.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Upgrade;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Enums.System;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using static DALLALIN.RMS.POS.Cores.LocalBusiness;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.Pages.SharePages.Pays;
using System.Diagnostics;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;

namespace DALLALIN.RMS.POS.Pages
{
    public class StaffCenterDialog : BaseDialog<BootstrapBlazor.Components.DialogResult>
    {
        /// <summary>
        /// A valueless attribute name added to every element and every raw markup fragment this
        /// dialog emits, so that all rendered nodes carry the same scope marker.
        /// </summary>
        private const string CssScope = "b-giabirouhq";

        private string staffName = string.Empty;
        private string staffMobile = string.Empty;

        /// <summary>
        /// Latest upgrade package from the server. It stays null when the client is not the host or
        /// the check failed, and CheckLastUpgradePack resets it to null when it is not newer than
        /// the running build.
        /// </summary>
        private DALLALIN.RMS.Models.ResponseModel.Upgrade.LastClientUpgradeResponseModel lastUpgradePack = null;

        /// <summary>
        /// Label shown under the host's version-update tile. It is the package version number plus
        /// a "new version" or "already latest" suffix, and an empty string when there is no
        /// package, which makes RenderOperationItem skip the tag.
        /// </summary>
        public string LastClientVersion
        {
            get
            {
                if (lastUpgradePack != null)
                {
                    var isNew = false;

                    // Strictly greater: for example, package id 120 against running id 118 gives
                    // the "new version" suffix, while equal ids give "already latest".
                    if (lastUpgradePack.VersionId > currentVersionId)
                    {
                        isNew = true;
                    }

                    return lastUpgradePack.VersionNo + (isNew ? "（有新版本）" : "（已最新）");
                }
                return String.Empty;
            }
        }

        private string currentVersionNo = string.Empty;
        /// <summary>
        /// Stays 0 until the host-side version check runs; OnUpgrade treats a non-positive value as
        /// a detection error.
        /// </summary>
        private long currentVersionId = 0;

        /// <summary>
        /// Read once on initialisation. It picks between the host upgrade path (query the server
        /// for the latest package) and the non-host path (follow the host version in the offline
        /// config), and it also decides which version tile is rendered.
        /// </summary>
        private bool isHost;

        //员工中心打开详情
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            await Invoke(async () =>
            {
                staffName = LocalData.CurrentStaffName;
                isHost = await DataCache.IsHost();
                // Only the masked form of the phone number is kept for display.
                staffMobile = CommonUtil.MaskPhoneNumber(LocalData.CurrentUser.Phone);

                // Not awaited, so the dialog can render before the version check finishes; the
                // check triggers its own re-render when it completes.
                CheckLastUpgradePack();

                await Task.CompletedTask;
            });
        }

        /// <summary>
        /// The dialog is closed before logging out.
        /// </summary>
        private async Task OnLogout()
        {
            //关闭窗口
            await Close();
            //退出登录
            await Logout();
        }

        /// <summary>
        /// Each shutdown step runs in order, and any exception is swallowed so that
        /// Environment.Exit is always reached and ends the process with code 0.
        /// </summary>
        private async Task OnExitApp()
        {
            try
            {
                //退出系统
                await Logout();
                //关闭称重设备
                await WeightUtils.Instance.CloseEngine();
                //清除雪花ID相关处理
                await new SystemService().UnInitSnowFlake(ClientType.Pos, SecurityUtil.ClientId);
            }
            catch
            {
                //ignore
            }

            Environment.Exit(0);
        }

        /// <summary>
        /// Does nothing while a loading overlay or a scan-pay dialog is among the open dialogs.
        /// Otherwise it closes open dialogs from the most recent backwards, then navigates to the
        /// handover page and closes this dialog.
        /// </summary>
        private async Task OnHandover()
        {
            foreach (var dialog in AlertDialog.ListShowDialog)
            {
                if (dialog is LoadingComp)
                {
                    return;
                }

                if (dialog is BeginScanPayDialog)
                {
                    return;
                }
            }

            // The loop ends only when closing empties ListShowDialog or LastOrDefault yields null,
            // so it depends on Close removing the dialog from that list.
            while (!AlertDialog.ListShowDialog.IsNullOrEmpty())
            {
                var current = AlertDialog.ListShowDialog.LastOrDefault();
                if (current is null) break;
                await current.Close();
            }
            navigationManager.NavigateTo("handover-index");

            await Close();
        }

        /// <summary>
        /// Opens the sync dialog with automatic download turned off and no header close button, so
        /// the user drives the download from inside it.
        /// </summary>
        private async Task OnDataSync()
        {
            await AlertDialog.ShowDialog<SyncDataDialog, BootstrapBlazor.Components.DialogResult>(new DALLALIN.RMS.POS.Components.DialogCompOption()
            {
                Title = "数据下载",
                Size = BootstrapBlazor.Components.Size.Medium,
                ShowHeaderCloseButton = false,
                ComponentParamters = new Dictionary<string, object>(){{ "IsAutoDownload",false}
                }
            });
        }

        /// <summary>
        /// Set once Upgrade.exe has been launched and never reset in this class, so later clicks on
        /// the update tile are ignored for the life of the dialog.
        /// </summary>
        private bool isUpgrading = false;

        /// <summary>
        /// 全屏幕与试窗口切换
        /// </summary>
        private void SetWindowsMode()
        {
            // Mode 0 is switched to 1, and any other value is switched to 0. BuildRenderTree reads
            // the same value to choose which toggle button to show.
            if (LocalData.GetWindowsMode() == 0)
            {
                LocalData.SetWindowsMode(1);
            }
            else
            {
                LocalData.SetWindowsMode(0);
            }
        }

        /// <summary>
        /// 最小化窗口
        /// </summary>
        /// <returns></returns>
        private async Task SetMinimiz()
        {
            // The WinForms main window is taken from the service provider and minimised, then this
            // dialog is closed.
            WindowsHelper.ServiceProvider.GetRequiredService<MainApp>().WindowState = System.Windows.Forms.FormWindowState.Minimized;
            await Close();
        }

        private async Task OnDownloadImg()
        {
            await AlertDialog.ShowDialog<DownLoadImageDialog, BootstrapBlazor.Components.DialogResult>(new DALLALIN.RMS.POS.Components.DialogCompOption()
            {
                Title = "下载图片",
                Size = BootstrapBlazor.Components.Size.Medium
            });
        }

        private async Task OnModifyPwd()
        {
            await AlertDialog.ShowDialog<WaiterPasswordEditDialog, BootstrapBlazor.Components.DialogResult>(new DALLALIN.RMS.POS.Components.DialogCompOption()
            {
                Title = "修改密码",
                Size = BootstrapBlazor.Components.Size.Medium,
            });
        }

        /// <summary>
        /// 打开钱箱
        /// </summary>
        /// <returns></returns>
        private async Task OnOpenCashBox()
        {
            // Without the OpenCashBox permission the method returns without opening the drawer or
            // showing the success message.
            if (!await RightVerifyPower(PosOperateType.OpenCashBox))
                return;

            await LocalBusiness.Print.OpenCashBox();
            await AlertDialog.ShowInfoMessage("操作成功！");
        }

        /// <summary>
        /// 检查最后升级包
        /// </summary>
        /// <returns></returns>
        private async Task CheckLastUpgradePack()
        {
            try
            {
                // The non-host path returns early, which leaves lastUpgradePack null and
                // currentVersionId 0.
                if (!isHost)
                {
                    return;
                }
                new UpgradeService();
                lastUpgradePack = await new UpgradeService().GetClientLastVersion(DALLALIN.RMS.Models.Enums.ClientUpgradeType.Pos);
                currentVersionNo = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
                currentVersionId = UIHelper.VersionNumber;
                // A package that is not newer is discarded: for example, a package id of 118
                // against a running build of 118 becomes null, so the tile shows no label and
                // OnUpgrade reports "already latest".
                if (lastUpgradePack != null)
                {
                    if (lastUpgradePack.VersionId <= UIHelper.VersionNumber)
                    {
                        lastUpgradePack = null;
                    }
                }
                // The check can finish after initialisation, so the re-render is marshalled
                // through InvokeAsync onto the renderer's context.
                await InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                // Failures are only logged; the dialog keeps whatever state was set before the
                // exception.
                LogUtil.Error("检查在线版本错误", ex);
            }
        }

        /// <summary>
        /// Non-host clients upgrade to the host's version. Host clients upgrade to the server's
        /// latest package after the user confirms.
        /// </summary>
        private async Task OnUpgrade()
        {
            if (isUpgrading)
            {
                return;
            }

            await Invoke(async () =>
            {
                if (!isHost)
                {
                    // The download address is requested for the host's version id from the offline
                    // config. An empty or whitespace result ends the method silently, with no
                    // message shown.
                    var versionDownUrl = await new UpgradeApi().GetVersionDownloadUrl(DataCache.Instance.OfflineConfig.HostVersion);
                    if (!versionDownUrl.IsNullOrWhiteSpace())
                    {
                        var upgradeExePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Upgrade.exe");
                        if (File.Exists(upgradeExePath))
                        {
                            var startInfo = new ProcessStartInfo { FileName = upgradeExePath };
                            // Upgrade.exe takes three arguments in this order: download address,
                            // version name, version id. A null name is passed as an empty string,
                            // so the count stays three.
                            startInfo.ArgumentList.Add(versionDownUrl);
                            startInfo.ArgumentList.Add(DataCache.Instance.OfflineConfig.HostVersionName ?? string.Empty);
                            startInfo.ArgumentList.Add(DataCache.Instance.OfflineConfig.HostVersion.ToString());
                            Process.Start(startInfo);
                            isUpgrading = true;
                        }
                        else
                        {
                            await AlertDialog.ShowErrorMessage("未能找到升级程序！");
                            return;
                        }
                    }
                }
                else
                {
                    if (lastUpgradePack != null)
                    {
                        // Both ids must be positive; a zero id, for example when the check never
                        // ran, gives the "version detection error" message.
                        if (currentVersionId > 0 && lastUpgradePack.VersionId > 0)
                        {
                            // Only a strictly newer running build stops here; equal ids go on to
                            // the confirmation.
                            if (currentVersionId > lastUpgradePack.VersionId)
                            {
                                await AlertDialog.ShowInfoMessage("已经是最新版本！");

                                return;
                            }

                            // The upgrade details are concatenated into the confirmation's HTML
                            // body as they are. Any answer other than Yes cancels the upgrade.
                            var result = await AlertDialog.ShowConfirm("<div>检查到有新的版本，是否更新？</div><div style='text-align:left;font-size:1.05rem'>" + lastUpgradePack.UpgradeDetails + "</div>", "升级提醒",
                                        size: BootstrapBlazor.Components.Size.Small, confirmText: "立即更新", cancelText: "暂不升级");

                            if (result != BootstrapBlazor.Components.DialogResult.Yes)
                            {
                                return;
                            }

                            var upgradeExePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Upgrade.exe");
                            if (File.Exists(upgradeExePath))
                            {
                                var startInfo = new ProcessStartInfo { FileName = upgradeExePath };
                                // Same argument order as the non-host path, here taken from the
                                // package: address, version number, version id.
                                startInfo.ArgumentList.Add(lastUpgradePack.UpgradeAdd ?? string.Empty);
                                startInfo.ArgumentList.Add(lastUpgradePack.VersionNo ?? string.Empty);
                                startInfo.ArgumentList.Add(lastUpgradePack.VersionId.ToString());
                                Process.Start(startInfo);
                                isUpgrading = true;
                            }
                            else
                            {
                                await AlertDialog.ShowErrorMessage("未能找到升级程序！");
                            }
                        }
                        else
                        {
                            await AlertDialog.ShowErrorMessage("版本检测异常!");
                        }
                    }
                    else
                    {
                        // A null package means there is nothing newer, and that is reported
                        // through the error message dialog.
                        await AlertDialog.ShowErrorMessage("已经是最新版本！");
                    }
                }
            });
        }

        /// <summary>
        /// Wraps a handler into a mouse EventCallback bound to this component, so the component
        /// re-renders after the handler completes. The overload below does the same for synchronous
        /// handlers.
        /// </summary>
        private EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs> Click(Func<Task> handler)
        {
            return EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, handler);
        }

        private EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs> Click(Action handler)
        {
            return EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, handler);
        }

        /// <summary>
        /// Sequence numbers are fixed literals so the renderer can diff between renders. Mutually
        /// exclusive branches use distinct numbers (12/13, 47/48), and each helper opens a region
        /// so that its own numbering can restart at 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal staff-modal");
            builder.AddAttribute(2, "data-flag", "StaffCenterDialog");
            builder.AddAttribute(3, CssScope);

            //顶部操作栏
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header staff-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "staff-modal__actions");
            builder.AddAttribute(9, CssScope);
            RenderActionButton(builder, 10, Click(SetMinimiz), "icon-menu-minimize", "最小化");
            builder.AddMarkupContent(11, "\r\n            ");
            // Read on every render: fullscreen mode 0 offers the "window mode" button, and any
            // other mode offers "fullscreen mode".
            if (LocalData.GetWindowsMode() == 0)
            {
                RenderActionButton(builder, 12, Click(SetWindowsMode), "icon-windowscreen", "窗口模式");
            }
            else
            {
                RenderActionButton(builder, 13, Click(SetWindowsMode), "icon-fullscreen", "全屏模式");
            }
            builder.CloseElement();
            builder.AddMarkupContent(14, "\r\n        ");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "m-modal__close-btn staff-modal__close-btn");
            builder.AddAttribute(17, "onclick", Click(Close));
            builder.AddAttribute(18, CssScope);
            builder.AddMarkupContent(19, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(20, "\r\n    ");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "m-modal__body staff-modal__body");
            builder.AddAttribute(23, CssScope);

            //员工信息
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "staff");
            builder.AddAttribute(26, CssScope);
            builder.AddMarkupContent(27, $"<div class=\"staff__avatar\" {CssScope}><img src=\"images/common/user_avatar.png\" {CssScope}></div>\r\n            ");
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "staff__info");
            builder.AddAttribute(30, CssScope);
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "staff__name");
            builder.AddAttribute(33, CssScope);
            builder.AddContent(34, staffName);
            builder.CloseElement();
            builder.AddMarkupContent(35, "\r\n                ");
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "staff__mobile");
            builder.AddAttribute(38, CssScope);
            builder.AddContent(39, staffMobile);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(40, "\r\n        ");

            //操作项
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "operation");
            builder.AddAttribute(43, CssScope);
            RenderOperationItem(builder, 44, OnOpenCashBox, "cashbox.png", "开钱箱");
            // The handover tile appears only when the online config flag is exactly 1.
            if (DataCache.Instance.OnlineConfig.IsOpenHandover == 1)
            {
                RenderOperationItem(builder, 45, OnHandover, "handover.png", "交班");
            }
            RenderOperationItem(builder, 46, OnDataSync, "data_sync.png", "数据同步");
            // The host always sees the update tile with its version label. A non-host sees it only
            // when the host version is known (greater than 0) and differs from the running build
            // in either direction.
            if (isHost)
            {
                RenderOperationItem(builder, 47, OnUpgrade, "versions.png", "版本更新", LastClientVersion);
            }
            else if (DataCache.Instance.OfflineConfig.HostVersion > 0 && DataCache.Instance.OfflineConfig.HostVersion != UIHelper.VersionNumber)
            {
                RenderOperationItem(builder, 48, OnUpgrade, "versions.png", "版本更新");
            }
            RenderOperationItem(builder, 49, OnDownloadImg, "download.png", "下载图片");
            builder.CloseElement();
            builder.CloseElement();

            //底部信息与按钮
            builder.AddMarkupContent(50, "\r\n    ");
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "m-modal__footer staff-modal__footer");
            builder.AddAttribute(53, CssScope);
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "ip-info");
            builder.AddAttribute(56, CssScope);
            builder.AddMarkupContent(57, "\r\n            设备IP：");
            // The IP address is looked up again each time the dialog renders.
            builder.AddContent(58, WindowsHelper.GetIPAddress());
            builder.CloseElement();
            builder.AddMarkupContent(59, "\r\n        ");
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "other-info");
            builder.AddAttribute(62, CssScope);
            builder.OpenComponent<ServiceRunStatusComp>(63);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(64, "\r\n        ");
            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(67, CssScope);
            RenderFooterButton(builder, 68, Close, "关闭");
            builder.AddMarkupContent(69, "\r\n            ");
            RenderFooterButton(builder, 70, OnLogout, "退出账号");
            builder.AddMarkupContent(71, "\r\n            ");
            RenderFooterButton(builder, 72, OnExitApp, "退出应用");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Icon and text are interpolated into raw markup without encoding, inside a region opened
        /// at the caller's sequence number.
        /// </summary>
        private void RenderActionButton(RenderTreeBuilder builder, int sequence, EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs> onClick, string icon, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "staff-modal__action-btn");
            builder.AddAttribute(2, "onclick", onClick);
            builder.AddAttribute(3, CssScope);
            builder.AddMarkupContent(4, $"<i class=\"iconfont {icon}\" {CssScope}></i>\r\n                ");
            builder.AddMarkupContent(5, $"<span {CssScope}>{text}</span>");
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The optional tag is rendered as encoded text under the label, and it is omitted when it
        /// is null or empty.
        /// </summary>
        private void RenderOperationItem(RenderTreeBuilder builder, int sequence, Func<Task> onClick, string image, string text, string tag = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "operation__item");
            builder.AddAttribute(2, "onclick", Click(onClick));
            builder.AddAttribute(3, CssScope);
            builder.AddMarkupContent(4, $"<img class=\"operation__img\" src=\"images/user/{image}\" {CssScope}>\r\n                ");
            builder.AddMarkupContent(5, $"<div class=\"operation__text\" {CssScope}>{text}</div>");
            if (!tag.IsNullOrEmpty())
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "operation__tag");
                builder.AddAttribute(8, CssScope);
                builder.AddContent(9, tag);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The button text is added as raw markup, and the handler is wrapped through Click like
        /// the tiles' handlers.
        /// </summary>
        private void RenderFooterButton(RenderTreeBuilder builder, int sequence, Func<Task> onClick, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(2, "onclick", Click(onClick));
            builder.AddAttribute(3, CssScope);
            builder.AddMarkupContent(4, text);
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
