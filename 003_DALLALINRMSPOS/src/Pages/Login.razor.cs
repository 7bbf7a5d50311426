/*
 * Code-behind for the POS login page, which accepts a typed password, a staff card swipe or a
 * phone-scanned QR code, and sends all three into the same DoLogin. Init runs first and does
 * several jobs: it loads the per-device config, checks that the service's database setting matches
 * the POS one, picks the default login type and records or compares the host version. After the
 * first render, the cache is hot-reloaded, dataLoaded is set, and QR login starts if that is the
 * chosen type. QR login gets a ticket and then polls it on a background loop. That loop is owned
 * by _pollingCts, and ticketId makes it ignore results from an older ticket. A successful DoLogin
 * fills the shared ServiceContext, registers the terminal, starts background tasks, saves
 * remembered credentials and navigates to the home page for the run mode.
 */
using BootstrapBlazor.Components;
using JHFPay;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.CustDisplay;
using DALLALIN.RMS.POS.Pages.Components;
using QRCoder;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Size = BootstrapBlazor.Components.Size;
using DialogResult = BootstrapBlazor.Components.DialogResult;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages;

public partial class Login : BasePage
{
    protected override bool HandleScanReceive => true;

    /// <summary>
    /// 组件释放方法
    /// </summary>
    /// <returns></returns>
    public override async ValueTask DisposeAsync()
    {
        // Stops the polling loop before base disposal, so the background task cannot call
        // InvokeAsync or StateHasChanged on a disposed component.
        StopPolling();
        await base.DisposeAsync();
    }

    /// <summary>
    /// Switches to QR login (type 3). If data is not loaded yet, nothing starts here, because
    /// OnAfterRenderAsync starts QR login itself once it sees defaultLoginType == 3.
    /// </summary>
    private async Task ToScanCodeLogin()
    {
        await Invoke(async () =>
        {
            StopPolling();
            // The field drives the page and the config object is what gets saved, so both are set
            // together to keep them in step.
            defaultLoginType = _localConfig.DefaultLoginType = 3;
            PosConfigService sLocalConfigService = new PosConfigService();
            // Only the listed property name is written, so the other config fields are left
            // untouched in storage.
            await sLocalConfigService.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), _localConfig, [nameof(_localConfig.DefaultLoginType)]);
            if (dataLoaded)
            {
                await StartQrCodeLogin();
            }
        });
    }

    /// <summary>
    /// 获取扫码登录二维码并启动轮询
    /// </summary>
    private async Task StartQrCodeLogin()
    {
        // Clears the expired and failed flags and the status from any earlier attempt, so the
        // placeholder shows only the loading state.
        isQrCodeExpired = false;
        isQrCodeLoadFailed = false;
        scanStatus = 0;
        // 立即显示获取中，阻塞用户二次操作
        isQrCodeLoading = true;
        // Drops the old image so a stale QR code cannot be scanned while the new ticket is being
        // fetched.
        qrCodeBase64 = null;
        StateHasChanged();
        try
        {
            var qrResponse = await new ShopApi().GetLoginQrCode();
            // Both the content and the ticket are required. A response missing either one counts
            // as a load failure, and clicking the placeholder then goes through RefreshQrCode.
            if (qrResponse == null || qrResponse.QrCodeContent.IsNullOrWhiteSpace() || qrResponse.TicketId.IsNullOrWhiteSpace())
            {
                isQrCodeLoadFailed = true;
                isQrCodeLoading = false;
                StateHasChanged();
                return;
            }
            // Set before polling starts, because each poll result is compared with this field. A
            // newer ticket overwrites it, so loops for older tickets drop their results.
            ticketId = qrResponse.TicketId;
            qrCodeBase64 = GenerateQrCodeImage(qrResponse.QrCodeContent);
            isQrCodeLoading = false;
            StateHasChanged();
            // The ticket is passed by value, so each loop remembers which ticket it was started
            // for.
            StartPolling(qrResponse.TicketId);
        }
        catch (Exception ex)
        {
            // Same state as the empty-response path, but the exception is also logged.
            isQrCodeLoadFailed = true;
            isQrCodeLoading = false;
            StateHasChanged();
            LogUtil.Error("获取登录二维码异常", ex);
        }
    }

    /// <summary>
    /// 将二维码内容生成为 Base64 PNG
    /// </summary>
    private string GenerateQrCodeImage(string content)
    {
        // Builds the code with error-correction level Q and 20 pixels per module, then encodes the
        // PNG bytes as plain Base64 with no data-URI prefix.
        using var generator = new QRCodeGenerator();
        using var qrCodeData = generator.CreateQrCode(content, QRCodeGenerator.ECCLevel.Q);
        using var qrCode = new QRCoder.QRCode(qrCodeData);
        using var bitmap = qrCode.GetGraphic(20);
        using var ms = new System.IO.MemoryStream();
        bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
        return Convert.ToBase64String(ms.ToArray());
    }

    /// <summary>
    /// 启动扫码状态轮询（每2秒查一次）
    /// </summary>
    private void StartPolling(string pollTicketId)
    {
        // Cancels any running loop first, so at most one polling loop exists at a time.
        StopPolling();
        _pollingCts = new CancellationTokenSource();
        // The token is captured locally because StopPolling disposes _pollingCts and sets it to
        // null while this loop may still be running.
        var token = _pollingCts.Token;

        // Started without awaiting. Because the token is also passed to Task.Run, a cancellation
        // that comes before the task starts means it never runs.
        _ = Task.Run(async () =>
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // The wait comes before the query, so the first status check happens about 2
                    // seconds after the QR code is shown.
                    await Task.Delay(2000, token);
                }
                catch (TaskCanceledException)
                {
                    break;
                }

                // Also catches a cancellation that lands after the delay has finished but before
                // the query is sent.
                if (token.IsCancellationRequested) break;

                try
                {
                    var queryResult = await new ShopApi().LoginQuery(pollTicketId);
                    // A null answer is skipped, and the ticket is queried again on the next
                    // 2-second cycle.
                    if (queryResult == null) continue;
                    // Marshals onto the component's dispatcher, because the state fields and
                    // StateHasChanged must be touched there and not from the thread-pool loop.
                    await InvokeAsync(() =>
                    {
                        // 若票据ID已变化（刷新/切换），忽略本次轮询结果
                        if (ticketId != pollTicketId) return;
                        // Status values follow the scanStatus field: 1 only changes the tip text,
                        // while 2 and 3 end polling.
                        scanStatus = queryResult.ScanStatus;
                        if (queryResult.ScanStatus == 2)
                        {
                            // 授权成功，停止轮询并执行自动登录
                            StopPolling();
                            // Login is started without awaiting. StopPolling has already cancelled
                            // the token, so the loop exits at its next check.
                            _ = DoScanLogin(queryResult.ScanStaffId);
                        }
                        else if (queryResult.ScanStatus == 3)
                        {
                            // 已过期，停止轮询并展示二维码
                            StopPolling();
                            // The page is told the code has expired. GetQrCodeTip has no case for
                            // 3, so the tip text falls back to the default prompt.
                            isQrCodeExpired = true;
                        }
                        StateHasChanged();
                    });
                }
                catch (Exception ex)
                {
                    // Failures are only logged as warnings and the loop keeps going, so a network
                    // outage just means retries every 2 seconds until cancelled.
                    LogUtil.Warn($"轮询扫码状态异常：{ex.Message}");
                }
            }
        }, token);
    }

    /// <summary>
    /// 停止扫码轮询
    /// </summary>
    private void StopPolling()
    {
        // Safe to call repeatedly. Setting the field to null means a second call neither cancels
        // nor disposes the same source again.
        if (_pollingCts != null)
        {
            _pollingCts.Cancel();
            _pollingCts.Dispose();
            _pollingCts = null;
        }
    }

    /// <summary>
    /// 刷新二维码
    /// </summary>
    private async Task RefreshQrCode()
    {
        // Stops polling and clears the same flags StartQrCodeLogin resets, then requests a
        // brand-new ticket.
        StopPolling();
        isQrCodeLoadFailed = false;
        isQrCodeExpired = false;
        scanStatus = 0;

        await StartQrCodeLogin();
    }

    /// <summary>
    /// 点击二维码占位区的统一入口
    /// 加载中 → 阻塞；失败 → 刷新；其他 → 获取二维码
    /// </summary>
    private async Task OnPlaceholderClick()
    {
        // Clicks are ignored while a ticket request is in flight, so two requests cannot race to
        // overwrite ticketId.
        if (isQrCodeLoading) return;
        if (isQrCodeLoadFailed)
        {
            await RefreshQrCode();
        }
        else
        {
            await StartQrCodeLogin();
        }
    }

    /// <summary>
    /// 根据扫码状态返回提示文案
    /// </summary>
    private string GetQrCodeTip()
    {
        // Status 0 and the expired status 3 both fall to the default prompt. Expiry itself is
        // shown through isQrCodeExpired.
        return scanStatus switch
        {
            1 => "已扫码，请在手机上确认登录",
            2 => "授权成功，正在登录...",
            _ => "请使用云店助手App扫描二维码登录"
        };
    }

    /// <summary>
    /// 扫码授权成功后，根据员工Id执行自动登录
    /// </summary>
    /// <param name="staffId">员工Id</param>
    private async Task DoScanLogin(long staffId)
    {
        await Invoke(async () =>
        {
            // The staff Id from the server is resolved only against the local cache, so staff
            // missing from the cache cannot log in by QR.
            var staff = DataCache.Instance.GetStaffById(staffId);
            if (staff == null)
            {
                await AlertDialog.ShowErrorMessage("扫码员工不存在");
                return;
            }
            // 使用员工编码和登录密码MD5执行登录
            await DoLogin(staff.StaffSerial, staff.LoginPassword, isMd5Password: true, isScanLogin: true);
        });
    }

    protected override async Task OnInitializedAsync()
    {
        // Init runs before the base initialisation, so the config and login type are ready before
        // the first render.
        await Init();
        await base.OnInitializedAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            await Invoke(async () =>
            {
                // After a 300 ms delay, the cache and local config are reloaded and order push is
                // started, all before dataLoaded is set.
                await Task.Delay(300);
                await DataCache.Instance.HotReLoad();
                await LocalData.InitLocalConfig();

                // 启动订单推送
                await TableOrderDataManager.Start();
            });

            // Until this point, Enter in the password box and card scans are ignored, and
            // ToScanCodeLogin does not start QR login.
            dataLoaded = true;
            StateHasChanged();
            // Covers the case where QR login was chosen as the default but could not start during
            // Init because data was not loaded.
            if (defaultLoginType == 3)
            {
                await StartQrCodeLogin();
            }
        }
    }

    /// <summary>
    /// Switches to password login (type 1) and saves it. Nothing is started for this mode.
    /// </summary>
    private async Task ToPasswordLogin()
    {
        await Invoke(async () =>
        {
            StopPolling();
            defaultLoginType = _localConfig.DefaultLoginType = 1;
            PosConfigService sLocalConfigService = new();
            await sLocalConfigService.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), _localConfig, [nameof(_localConfig.DefaultLoginType)]);
        });
    }

    /// <summary>
    /// Saves only the remember flag when the checkbox changes. The password itself is saved only by
    /// a successful non-scan login.
    /// </summary>
    private async Task AfterRemeberPassword()
    {
        await Invoke(async () =>
        {
            _localConfig.RememberPasswordForLogin = rememberPassword;
            PosConfigService sLocalConfigService = new();
            await sLocalConfigService.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), _localConfig, [nameof(_localConfig.RememberPasswordForLogin)]);
        });
    }

    /// <summary>
    /// Switches to card login (type 2). OnScanReceive accepts swipes only while this is the current
    /// type.
    /// </summary>
    private async Task ToCardNumberLogin()
    {
        await Invoke(async () =>
        {
            StopPolling();
            defaultLoginType = _localConfig.DefaultLoginType = 2;
            PosConfigService sLocalConfigService = new();
            await sLocalConfigService.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), _localConfig, [nameof(_localConfig.DefaultLoginType)]);
        });
    }

    private async Task PasswordKeyPress(KeyboardEventArgs ev)
    {
        // Ignores Enter before the first-render load finishes, so login cannot run against a cache
        // that is not ready.
        if (!dataLoaded)
            return;
        // The null-conditional chain yields a nullable bool, and comparing it with true treats a
        // missing event or key as "not Enter".
        var isEnter = ev?.Key?.Equals("Enter", StringComparison.OrdinalIgnoreCase);
        if (isEnter == true)
        {
            await DoLogin();
        }
    }

    private async Task UserNameKeyPress(KeyboardEventArgs ev)
    {
        var isEnter = ev?.Key?.Equals("Enter", StringComparison.OrdinalIgnoreCase);
        if (isEnter == true)
        {
            // Enter in the user-name box only moves focus to the password box; it does not log in.
            await passwordInput.FocusAsync();
        }
    }

    private async Task Init()
    {
        await Invoke(async () =>
        {
            // Config is keyed by device serial number. When none exists, a default object is used,
            // so later reads never hit null.
            _localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
            if (_localConfig == null)
            { _localConfig = new PosLocalConfigVModel(); }

            // 启动时检测并同步 WinService 的数据库连接配置
            await CheckAndSyncWinServiceDbConfig();

            rememberPassword = _localConfig.RememberPasswordForLogin;
            userName = _localConfig.LastLoginUserName;
            if (rememberPassword)
            {
                // The saved password is filled in only when remembering is switched on.
                userPassword = _localConfig.LastLoginPassword;
            }
            ip = WindowsHelper.GetIPAddress();
            isHost = await DataCache.IsHost();

            // Card login is offered only if some staff card is longer than one character after
            // trimming. For example, " 7 " does not count, but "07" does.
            existsCardNoStaff = DataCache.Instance.Staffs.Any(t => !t.StaffCard.IsNullOrWhiteSpace() && t.StaffCard.Trim().Length > 1);

            {
                // Re-reads the config from the cache, falling back to the object loaded above,
                // before checking the saved login type.
                var posLocalConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()) ?? _localConfig;
                defaultLoginType = posLocalConfig.DefaultLoginType;
                // A type of zero or less, or card login when no staff has a card, falls back to
                // password login and saves that choice.
                if (defaultLoginType <= 0 || (!existsCardNoStaff && defaultLoginType == 2))
                {
                    defaultLoginType = posLocalConfig.DefaultLoginType = 1;
                    PosConfigService sLocalConfigService = new PosConfigService();
                    await sLocalConfigService.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), posLocalConfig, [nameof(_localConfig.DefaultLoginType)]);
                }
            }

            // 更新主机的最新版本
            if (isHost)
            {
                // The host stores its own version in the shared offline config, which is what
                // non-host terminals compare against.
                if (DataCache.Instance.OfflineConfig.HostVersion != UIHelper.VersionNumber)
                {
                    DataCache.Instance.OfflineConfig.HostVersion = UIHelper.VersionNumber;
                    DataCache.Instance.OfflineConfig.HostVersionName = UIHelper.VersionName;
                    PosConfigService sLocalConfigService = new PosConfigService();
                    await sLocalConfigService.SavePosConfigAsync(DataCache.Instance.OfflineConfig, [nameof(DataCache.Instance.OfflineConfig.HostVersion), nameof(DataCache.Instance.OfflineConfig.HostVersionName)]);
                }
            }
            else if (DataCache.Instance.OfflineConfig.HostVersion > 0 && DataCache.Instance.OfflineConfig.HostVersion != UIHelper.VersionNumber)
            {
                // A non-host whose version differs from a known host version gets a value here.
                // DoLogin returns early while this is not empty, so login is blocked until the
                // upgrade runs.
                updateNewVersionName = DataCache.Instance.OfflineConfig.HostVersion.ToStr();
            }

            // With no active login the form is prepared; with one, the page jumps straight to the
            // after-login page.
            if (!LocalData.IsLoginFlag || LocalData.CurrentUser == null)
            {
                if (!string.IsNullOrWhiteSpace(LocalData.LastLoginName))
                {
                    userName = LocalData.LastLoginName;
                }
                shopName = ShopConfig.Instance.ShopName;
                shopCode = ShopConfig.Instance.ShopCode;
                isInitData = ShopConfig.Instance.BaseDataInitialized == BaseDataInitializedType.Initialized;
                // If the shop's base data has not been initialised, the download dialog opens
                // after 500 ms with auto-download switched on.
                if (!isInitData)
                {
                    await Task.Delay(500);
                    await BeginDownloadData(true);
                }
            }
            else
            {
                GoToAfterLoginPage();
            }
        });
    }

    /// <summary>
    /// 检测 POS 与 WinService 数据库连接配置是否一致，不一致则提示用户同步并重启 POS。
    /// </summary>
    private async Task CheckAndSyncWinServiceDbConfig()
    {
        try
        {
            var appBase = AppDomain.CurrentDomain.BaseDirectory;
            var posDbConfigPath = Path.Combine(appBase, "settings", "database.config");
            var winServiceRootDbConfigPath = Path.Combine(appBase, "WinService", "settings", "database.config");

            // With no POS database config file there is nothing to compare, so no prompt is shown.
            if (!File.Exists(posDbConfigPath)) return;

            // 读取两份配置，比较是否一致
            var posConnStr = (await File.ReadAllTextAsync(posDbConfigPath)).Trim();
            // A missing service config file is treated as a mismatch and leads to the prompt.
            if (File.Exists(winServiceRootDbConfigPath))
            {
                var winServiceConnStr = (await File.ReadAllTextAsync(winServiceRootDbConfigPath)).Trim();
                // The two strings are compared after trimming and without regard to case.
                if (string.Equals(posConnStr, winServiceConnStr, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
            }
            DialogResult dialogResult = await AlertDialog.ShowConfirm("检测到 WinService 的数据库连接配置与当前 POS 的数据库连接配置不一致，同步配置后需要重启 POS 生效，是否立即同步并重启？",
                "数据库配置同步", true, true, Size.Small, "同步并重启", "取消");

            if (dialogResult == DialogResult.Yes)
            {
                // Copies the POS connection string to the service and restarts the service, then
                // starts a new POS process and ends this one.
                await DbConnectHelper.SaveServiceSettingConnectionString(posConnStr);
                await LocalServiceChecker.RestartService(); ;
                // 使用当前可执行文件完整路径启动（upgrade 场景 BaseDirectory 为临时目录，ExePath 可能与升级后的新位置不一致）
                Process.Start(Environment.ProcessPath!);
                Environment.Exit(0);
            }
        }
        catch (Exception ex)
        {
            // Any failure is only logged, and Init carries on with the login flow.
            LogUtil.Error("检查WinService数据库配置发生异常", ex);
        }
    }

    private void ExitApp()
    {
        // Sends an "ExitPOS" message instead of closing the window here.
        MsgEvent.Send("ExitPOS", true);
    }

    private void MinimizedApp()
    {
        // The main window form is taken from the service provider and minimised.
        var form = WindowsHelper.ServiceProvider.GetRequiredService<MainApp>();
        form.WindowState = FormWindowState.Minimized;
    }

    /// <summary>
    /// 打开数据下载对话框
    /// </summary>
    /// <param name="isAutoDownload">是否自动开始下载</param>
    private async Task BeginDownloadData(bool isAutoDownload)
    {
        await AlertDialog.ShowDialog<SyncDataDialog, DialogResult>(new DialogCompOption()
        {
            Title = "数据下载",
            Size = Size.Medium,
            ShowHeaderCloseButton = false,
            ComponentParamters = new()
            {
                { "IsAutoDownload", isAutoDownload }
            }
        });
        // The flag is read again after the dialog closes, since the download may have finished the
        // initialisation.
        isInitData = ShopConfig.Instance.BaseDataInitialized == BaseDataInitializedType.Initialized;
        StateHasChanged();
    }

    /// <summary>
    /// 登录后根据运行模式跳转到对应首页
    /// </summary>
    private void GoToAfterLoginPage()
    {
        new ShopApi().GetShop(false);
        // Run mode 2 goes to the snack ordering page; every other mode goes to the table page.
        if (DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()).RunMode == 2)
        {
            NavigateToPage("snack-orderdish-index");
            return;
        }
        NavigateToPage("table-index");
    }

    private async Task CheckAutoLogin()
    {
        await Invoke(async () =>
        {
            // Auto-login needs both a remembered user name and a remembered password.
            if (userName.IsNullOrWhiteSpace() || userPassword.IsNullOrWhiteSpace()) return;
            ///如果账号存在则自动登录
            var staffEntity = DataCache.Instance.GetStaffBySerial(userName);
            if (staffEntity == null) return;
            // The stored plain password is hashed and compared, ignoring case, with the staff's
            // stored hash before DoLogin is called in plain-password mode.
            if (!staffEntity.LoginPassword.IsNullOrWhiteSpace() && SecurityUtil.ConvertToMD5(userPassword).Equals(staffEntity.LoginPassword, StringComparison.OrdinalIgnoreCase))
            {
                await DoLogin(userName, userPassword, false, false);
            }
        });
    }

    private async Task OnUpgrade()
    {
        // Once Upgrade.exe has been launched, further clicks do nothing.
        if (isUpgrading)
            return;

        await InvokeInLoading(async () =>
        {
            // Only non-host terminals upgrade, and they fetch the download URL for the host's
            // version so they end up matching it.
            if (!isHost)
            {
                var reportDownloadUrl = await new UpgradeApi().GetVersionDownloadUrl(DataCache.Instance.OfflineConfig.HostVersion);
                var downloadUrl = reportDownloadUrl;
                if (!downloadUrl.IsNullOrWhiteSpace())
                {
                    string upgradeExePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Upgrade.exe");
                    if (File.Exists(upgradeExePath))
                    {
                        // Arguments are passed in this order: URL, host version name (or empty)
                        // and host version number.
                        System.Diagnostics.Process.Start(new ProcessStartInfo()
                        {
                            FileName = upgradeExePath,
                            ArgumentList = { downloadUrl, DataCache.Instance.OfflineConfig.HostVersionName ?? string.Empty, DataCache.Instance.OfflineConfig.HostVersion.ToString() },
                        });
                        isUpgrading = true;
                    }
                    else
                    {
                        await AlertDialog.ShowErrorMessage("未能找到升级程序！");
                    }
                }
            }
        });
    }

    /// <summary>
    /// 点击登录按钮
    /// </summary>
    private async Task DoLogin()
    {
        // Manual login checks that both fields are filled before passing the plain password to the
        // shared DoLogin.
        if (string.IsNullOrWhiteSpace(userName))
        {
            await AlertDialog.ShowErrorMessage("请填写用户名");
            return;
        }
        if (string.IsNullOrWhiteSpace(userPassword))
        {
            await AlertDialog.ShowErrorMessage("请填写登录密码");
            return;
        }
        await DoLogin(userName, userPassword, false, false);
    }

    /// <summary>
    /// 执行登录
    /// </summary>
    /// <param name="userName">用户名（或员工编码）</param>
    /// <param name="userPassword">密码（明文或MD5）</param>
    /// <param name="isMd5Password">userPassword是否已是MD5格式，true则不再二次加密</param>
    /// <param name="isScanLogin">是否扫码或刷卡登录；此时不保存登录账号和密码</param>
    private async Task DoLogin(string userName, string userPassword, bool isMd5Password, bool isScanLogin)
    {
        await InvokeInLoading(async () =>
        {
            // Blocked while the terminal's version differs from the host's, as set during Init.
            if (!string.IsNullOrWhiteSpace(updateNewVersionName))
            {
                return;
            }
            // 执行登录前，自动添加防火墙规则
            AddFirewallRules();
            JHFPayApi.SetUserAgent(BaseApi.CreateUserAgent());
            AccountService sAccountService = new();
            // Card and QR logins pass the stored hash with isMd5Password set to true. Typed logins
            // pass plain text. A null result means the login failed.
            var loginInfo = sAccountService.AccountLogin(userName, userPassword, isMd5Password);

            if (loginInfo == null)
            {
                await AlertDialog.ShowErrorMessage("用户名或密码错误");
                return;
            }
            LocalData.IsWaiterModeLogin = false;

            // PosServiceContext is static and shared by every Login instance. It is assigned
            // further down, only after the user and terminal are set.
            ServiceContext.ExternalGetter = () => PosServiceContext;
            ServiceContext.Current.User = loginInfo;
            LocalData.SetCurrentUser(loginInfo);

            // 注册当前终端并设置请求终端信息
            await new SystemService().CheckAndRegisterTerminal(SecurityUtil.ClientId, TerminalType.POS, LocalData.InitLocalConfig);
            // Looked up after registration. If no matching terminal is found, the device Id
            // becomes 0 and the name becomes empty.
            var terminal = DataCache.Instance.Terminals.FirstOrDefault(t => t.UniqueCode == SecurityUtil.ClientId && t.TerminalType == (int)TerminalType.POS);
            LocalData.TerminalInfo = new DefaultRequestTerminal()
            {
                Code = SecurityUtil.ClientId,
                DeviceId = terminal?.TerminalId ?? 0L,
                IP = string.Empty,
                Name = terminal?.TerminalName ?? string.Empty,
                TerminalType = TerminalType.POS,
            };
            // A deep copy is stored, so later changes to the cached terminal do not reach the
            // running context.
            ServiceContext.CurrentRunTerminalInfo = ObjectCopyUtil.DeepCloneByEmit(terminal);
            ServiceContext.Current.RequestTerminal = LocalData.TerminalInfo;
            PosServiceContext = ServiceContext.Current;

            await BaseService.AddSystemOperationLog(LogOperationType._1991000, "登录：" + ServiceContext.Current.User.DisplayName);

            // 启动定时任务
            await StartTask();

            // Card and QR logins leave the remembered user name and password unchanged.
            if (!isScanLogin)
            {
                _localConfig.RememberPasswordForLogin = rememberPassword;
                _localConfig.LastLoginUserName = userName;
                if (rememberPassword)
                { _localConfig.LastLoginPassword = userPassword; }
                else { _localConfig.LastLoginPassword = string.Empty; }
                PosConfigService sLocalConfigService = new();
                // The save is not awaited; login goes on whatever its outcome.
                _ = sLocalConfigService.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), _localConfig, [nameof(_localConfig.RememberPasswordForLogin), nameof(_localConfig.LastLoginUserName), nameof(_localConfig.LastLoginPassword)]);
            }

            var secondaryDisplayManager = WindowsHelper.ServiceProvider.GetRequiredService<SecondaryDisplayManager>();
            secondaryDisplayManager?.Show();
            // While ScreenInitType is 1, a nested loading overlay waits in 50 ms steps until it
            // becomes 2.
            if (SecondaryDisplayManager.ScreenInitType == 1) await InvokeInLoading(async () =>
            {
                while (SecondaryDisplayManager.ScreenInitType != 2)
                {
                    await Task.Delay(50);
                }
            }, "正在加载副屏...");
            var mainApp = WindowsHelper.ServiceProvider.GetRequiredService<MainApp>();
            mainApp.Activate();
            mainApp.BringToFront();

            GoToAfterLoginPage();
            // Set after navigation. Init reads it, together with CurrentUser, to skip the login
            // form.
            LocalData.IsLoginFlag = true;
        }, "登录中...");
    }

    /// <summary>
    /// 添加防火墙规则
    /// </summary>
    private void AddFirewallRules()
    {
        // Rules are added only on the host. Each call waits for its netsh process, so login waits
        // for every rule in turn.
        if (isHost)
        {
            // 3. 确保MySQL数据库有防火墙规则（端口 3306）
            AddFirewallRuleViaCom(
                ruleName: "mysql数据库，端口3306",
                port: 3306,
                isTcp: true);

            // 1. 确保本地内网服务有防火墙规则（端口 5100）
            AddFirewallRuleViaCom(
                ruleName: "云店餐饮SaaS对内服务，端口5100",
                port: 5100,
                isTcp: true);

            // 2. 确保本地外网服务有防火墙规则（端口 5000）
            AddFirewallRuleViaCom(
                ruleName: "云店餐饮SaaS对外服务，端口5000",
                port: 5000,
                isTcp: true);

            // The configured ports are added next to the fixed ones, using the port strings
            // converted with ToInt.
            if (!DataCache.Instance.OfflineConfig.ServerHostPort.IsNullOrWhiteSpace())
            {
                AddFirewallRuleViaCom(
                    ruleName: "云店餐饮SaaS对内服务，端口" + DataCache.Instance.OfflineConfig.ServerHostPort,
                    port: DataCache.Instance.OfflineConfig.ServerHostPort.ToInt(),
                    isTcp: true);
            }

            if (!DataCache.Instance.OfflineConfig.WebAPIPort.IsNullOrWhiteSpace())
            {
                AddFirewallRuleViaCom(
                    ruleName: "云店餐饮SaaS对外服务，端口" + DataCache.Instance.OfflineConfig.WebAPIPort,
                    port: DataCache.Instance.OfflineConfig.WebAPIPort.ToInt(),
                    isTcp: true);
            }
        }
    }

    /// <summary>
    /// 以管理员身份通过 netsh 命令添加入站 TCP 防火墙规则
    /// </summary>
    public static void AddFirewallRuleViaCom(string ruleName, int port, bool isTcp)
    {
        // 过滤会被命令行解释的字符
        var safeRuleName = System.Text.RegularExpressions.Regex.Replace(ruleName ?? string.Empty, "[\"%&|<>^]", string.Empty);
        // The characters " % & | < > ^ are removed from the name before it goes into the command
        // line. For example, "A&B" becomes "AB".
        string cmd = $"netsh advfirewall firewall add rule name=\"{safeRuleName}\" dir=in action=allow protocol=TCP localport={port}";
        try
        {
            // The "runas" verb needs UseShellExecute to be true, and it asks Windows to run the
            // command elevated.
            var startInfo = new ProcessStartInfo("cmd.exe", "/c " + cmd)
            {
                Verb = "runas",
                UseShellExecute = true,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden
            };

            var proc = Process.Start(startInfo)!;
            proc.WaitForExit();

            // An exit code of 0 is logged as success. Any other code, or an exception such as a
            // declined elevation prompt, is only logged.
            if (proc.ExitCode == 0)
            {
                LogUtil.Info("防火墙规则添加成功。");
            }
            else
            {
                LogUtil.Info("防火墙规则添加失败，请检查是否以管理员身份运行。");
            }
        }
        catch (Exception ex)
        {
            LogUtil.Error("添加防火墙规则失败", ex);
        }
    }

    protected override async Task OnScanReceive(string scanValue, bool isFromRegisterDevice)
    {
        // Scans shorter than two characters are dropped. Longer ones count only after data is
        // loaded, in card login mode, and when card staff exist.
        if (!string.IsNullOrWhiteSpace(scanValue) && scanValue.Length >= 2)
        {
            if (!dataLoaded || !existsCardNoStaff || defaultLoginType != 2)
                return;

            await OnIdCardInput(scanValue);
        }
    }

    private async Task OnIdCardInput(string value)
    {
        await Invoke(async () =>
        {
            // Checks the length again because this method is a separate entry point for card
            // input.
            if (value.IsNullOrWhiteSpace() || value.Length < 2) { return; }
            var findStaff = DataCache.Instance.GetStaffByCardId(value);
            if (findStaff == null)
            {
                await AlertDialog.ShowErrorMessage("该员工卡不存在！");
                return;
            }
            // Card login uses the staff's stored hash and does not touch the remembered
            // credentials.
            await DoLogin(findStaff.StaffSerial, findStaff.LoginPassword, isMd5Password: true, isScanLogin: true);
        });
    }

    private async Task StartTask()
    {
        // Starts the timer tasks, customer display, voice broadcast queue, print task and printer
        // test task, in that order.
        LocalBusiness.StartAllTimerTask();
        // 加载本地配置
        var _localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());

        // 启动客户显示管理器
        CustDisplayManager.Start();

        // 启动获取待语音播报消息的队列
        await LocalData.Tasks.PendingVoiceBroadcastLoopAsync();

        //启动打印任务
        PrintTaskService.Instance.StartPrintTask();

        //启动打印机测试任务
        PrinterTestService.Instance.StartPrinterTestTask();

        // Printer notices raised by PrintService are passed on through the local message channel.
        PrintService.NoticePrintAction = (List<BiPrinterInfo> printerInfos) => LocalData.LocalMessage.SendPrintMsg(printerInfos);
    }

    /// <summary>
    /// Static, so it holds the context of the most recent successful login across instances.
    /// </summary>
    internal static ServiceContext PosServiceContext;

    private string logo = LocalData.OemLogo;
    private string shopName = string.Empty;
    private string shopCode = string.Empty;
    private string userName = "";
    private string userPassword = "";
    /// <summary>
    /// Set only after the first-render reload finishes, and it gates the keyboard, card and QR
    /// entry points.
    /// </summary>
    private bool dataLoaded;
    private ElementReference passwordInput;
    private bool isHost;
    private bool isUpgrading;
    private bool rememberPassword = false;
    /// <summary>
    /// Starts as true and is set from the shop config during Init.
    /// </summary>
    private bool isInitData = true;
    private string ip = string.Empty;
    private bool existsCardNoStaff;
    private PosLocalConfigVModel _localConfig = null;
    /// <summary>
    /// Login type: 1 is password, 2 is card and 3 is QR scan.
    /// </summary>
    private int defaultLoginType = 1;
    /// <summary>
    /// A non-empty value blocks DoLogin until the terminal has been upgraded.
    /// </summary>
    private string updateNewVersionName = string.Empty;

    /// <summary>
    /// 扫码登录轮询取消令牌
    /// </summary>
    private CancellationTokenSource _pollingCts;
    /// <summary>
    /// 扫码登录二维码Base64图片
    /// </summary>
    private string qrCodeBase64;
    /// <summary>
    /// 当前扫码登录票据Id，用于取消后忽略旧轮询结果
    /// </summary>
    private string ticketId;
    /// <summary>
    /// 扫码状态：0=待扫描 1=已扫码待确认 2=已授权 3=已过期
    /// </summary>
    private int scanStatus;
    /// <summary>
    /// 二维码已过期标识
    /// </summary>
    private bool isQrCodeExpired;
    /// <summary>
    /// 二维码获取中标识
    /// </summary>
    private bool isQrCodeLoading;
    /// <summary>
    /// 二维码获取失败标识
    /// </summary>
    private bool isQrCodeLoadFailed;
}
