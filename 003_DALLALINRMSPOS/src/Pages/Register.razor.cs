/*
 * Drives the register page, which offers two ways to bind this POS machine to a shop. In the
 * manual path, shop code, user name and password are validated and sent for registration. In the
 * scan path, a ticket and QR content are fetched, rendered as a PNG data URI, and a status
 * endpoint is polled every two seconds until the scan is authorized or cancelled; the shop data
 * then comes from decrypting the ExtraData in the reply. Both paths end the same way: they save
 * the shop info, set ApiRunFlag to the client id, restart the local service and go to login.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Sys;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using Flurl.Http;
using Newtonsoft.Json;
using QRCoder;

namespace DALLALIN.RMS.POS.Pages
{
    [Route("/register")]
    public partial class Register
    {
        /// <summary>
        /// Filled once during initialization from WindowsHelper.GetIPAddress.
        /// </summary>
        private string ip = string.Empty;

        /// <summary>
        /// Manual-path fields bound to the inputs. shopCode must be exactly 14 characters, start
        /// with "90" and pass IsNumber.
        /// </summary>
        private string? shopCode;
        private string? userName;
        private string? userPassword;
        private bool showCreateMerchant = false;
        /// <summary>
        /// Focus targets for the Enter-key chain: shop code, then user name, then password, then
        /// submit.
        /// </summary>
        private ElementReference passwordInput;
        private ElementReference userNameInput;
        private ElementReference shopCodeInput;

        // --- 扫码注册相关属性 ---
        private string activeTab = "scan"; // "scan" | "manual"

        /// <summary>
        /// Ticket from GetRegistQrCode, appended to every RegistQuery poll URL. It is null until a
        /// QR code has been obtained.
        /// </summary>
        private string? ticketId;
        private string? qrCodeImageBase64;
        /// <summary>
        /// Stays -1 until a QR code loads, is set to 0 once it is shown, and then holds the
        /// server's ScanStatus (1 scanned, 2 authorized, 3 cancelled).
        /// </summary>
        private int scanStatus = -1; // -1表示未获取
        private bool isScanned = false;
        private string? scanStatusText;
        /// <summary>
        /// Blocks placeholder clicks while a QR request is in flight, so a second request cannot
        /// start.
        /// </summary>
        private bool isLoadingQrCode = false;
        /// <summary>
        /// Holds one token source per polling loop. StopPolling cancels it, disposes it and clears
        /// the field.
        /// </summary>
        private CancellationTokenSource? pollingCts;

        // --- 生命周期 ---
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await this.Invoke(() =>
            {
                ip = WindowsHelper.GetIPAddress();
                return Task.CompletedTask;
            });
            // 默认页面加载时获取二维码
            this.LoadQrCode();
        }

        /// <summary>
        /// Ends the process at once with exit code 0.
        /// </summary>
        private void ExitApp()
        {
            System.Environment.Exit(0);
        }

        // --- 手动注册：键盘事件 ---
        private async Task PasswordKeyPress(KeyboardEventArgs ev)
        {
            await this.Invoke(async () =>
            {
                // Compares the key ignoring case. A null event or null key gives false, so nothing
                // happens.
                if (ev?.Key?.Equals("Enter", StringComparison.OrdinalIgnoreCase) == true)
                {
                    await DoRegister();
                }
            });
        }

        private async Task UserNameKeyPress(KeyboardEventArgs ev)
        {
            await this.Invoke(async () =>
            {
                if (ev?.Key?.Equals("Enter", StringComparison.OrdinalIgnoreCase) == true)
                {
                    await passwordInput.FocusAsync();
                }
            });
        }

        private async Task ShopCodeKeyPress(KeyboardEventArgs ev)
        {
            await this.Invoke(async () =>
            {
                if (ev?.Key?.Equals("Enter", StringComparison.OrdinalIgnoreCase) == true)
                {
                    // Applies the same shop-code rules as DoRegister before moving focus. For
                    // example, "90123456789012" passes, while a 13-digit value or one starting
                    // "91" shows the error and keeps focus here.
                    if (shopCode.IsNullOrWhiteSpace() || shopCode!.Length != 14 || !shopCode.StartsWith("90") || !shopCode.IsNumber())
                    {
                        await AlertDialog.ShowErrorMessage("请填写正确的店铺编码");
                        return;
                    }
                    await userNameInput.FocusAsync();
                }
            });
        }

        // --- 手动注册：提交 ---
        private async Task DoRegister()
        {
            // Runs the checks in order, and the first failure shows its message and stops. The
            // shop-code checks are split so a wrong length gets its own message.
            if (string.IsNullOrWhiteSpace(shopCode))
            {
                await AlertDialog.ShowErrorMessage("请填写店铺编码");
                return;
            }
            if (shopCode.Length != 14)
            {
                await AlertDialog.ShowErrorMessage("店铺编码长度应为14位");
                return;
            }
            if (!shopCode.StartsWith("90") || !shopCode.IsNumber())
            {
                await AlertDialog.ShowErrorMessage("请填写正确的店铺编码");
                return;
            }
            if (string.IsNullOrWhiteSpace(userName))
            {
                await AlertDialog.ShowErrorMessage("请填写用户名");
                return;
            }
            if (string.IsNullOrWhiteSpace(userPassword))
            {
                await AlertDialog.ShowErrorMessage("请填写用户密码");
                return;
            }

            await this.InvokeInLoading(async () =>
            {
                // 当前店铺已注册提示
                if (ShopConfig.Instance.IsRegistered)
                {
                    // Choosing No leaves the existing registration and all settings untouched.
                    if (await AlertDialog.ShowConfirm("当前店铺已经注册过了，是否重新注册并设置当前机器为主机？<br />注意：设置为主机后,数据库仍在原主机", "操作提示", true, true, Size.Small, "继续注册", "取消") == DialogResult.No)
                    {
                        return;
                    }
                }

                // A null result leaves the user on this page with nothing saved.
                var shopVModel = await new ShopApi().RegisterShopForDALLALIN(shopCode, userName, userPassword, SecurityUtil.ClientId);
                if (shopVModel != null)
                {
                    var systemService = new SystemService();
                    systemService.SaveRegisterShopInfo(shopVModel);

                    // Only ApiRunFlag is written, because its property name is passed, and it is
                    // set to this machine's ClientId.
                    var posConfig = DataCache.Instance.OfflineConfigClone;
                    posConfig.ApiRunFlag = SecurityUtil.ClientId;
                    var posConfigService = new PosConfigService();
                    await posConfigService.SavePosConfigAsync(posConfig, nameof(PosGlobalConfigVModel.ApiRunFlag));

                    // Navigation happens only after saving and the service restart have both
                    // completed.
                    await LocalServiceChecker.RestartService();

                    NavigateToPage("login");
                }
            }, "正在注册中，请稍候...");
        }

        // --- 切换注册方式 ---
        private void SwitchToScanTab()
        {
            // Switching tabs only changes which panel shows. It never loads a QR code or stops
            // polling.
            if (activeTab == "scan") return;
            activeTab = "scan";
        }

        private void SwitchToManualTab()
        {
            if (activeTab == "manual") return;
            activeTab = "manual";
        }

        private async Task OnPlaceholderClick()
        {
            // Ignores clicks while a load is running, so the placeholder can safely be clicked to
            // retry after a failure or after status 3.
            if (isLoadingQrCode) return;
            await LoadQrCode();
        }

        // --- 扫码注册：获取二维码 ---
        private async Task LoadQrCode()
        {
            // Set before the loading wrapper starts. The delegate passed as the last argument
            // clears it again.
            isLoadingQrCode = true;
            await this.InvokeInLoading(async () =>
            {
                // 停止旧的轮询
                StopPolling();

                // 重置状态
                ticketId = null;
                qrCodeImageBase64 = null;
                scanStatus = -1;
                isScanned = false;
                scanStatusText = null;

                // The base URL comes from AppConfig, with a built-in fallback when AppConfig or
                // ApiUrl is null.
                var appUrl = DataCache.Instance.AppConfig?.ApiUrl ?? "https://posapi.example";
                var fullApiUrl = $"{appUrl}/PosScan/GetRegistQrCode";
                var req = new Req<string>(SecurityUtil.ClientId)
                {
                
                    };

                // Flurl's WithTimeout counts in seconds, so this request gives up after 10
                // seconds.
                var getQrCodeResponse = await fullApiUrl.WithTimeout(10).PostJsonAsync(req).ReceiveJson<GetQrCodeResponse>();

                // Without a ticket there is nothing to poll for, so polling is never started.
                if (getQrCodeResponse == null || getQrCodeResponse.TicketId.IsNullOrWhiteSpace())
                {
                    await AlertDialog.ShowErrorMessage("获取注册二维码失败，请重试");
                    return;
                }

                ticketId = getQrCodeResponse.TicketId;
                // 将获取到的二维码内容转化为png地址
                qrCodeImageBase64 = GenerateQrCodeBase64(getQrCodeResponse.QrCodeContent);

                // Status 0 marks a QR code that is on screen but not yet scanned.
                scanStatus = 0;
                isScanned = false;
                scanStatusText = "请使用商户助手App扫描二维码注册";

                // Renders the QR code right away. The polling loop waits 2 seconds before its
                // first query.
                StateHasChanged();

                // 启动轮询
                StartPolling();

            }, "正在获取注册二维码...", null, () => { isLoadingQrCode = false; return Task.CompletedTask; });
        }

        /// <summary>
        /// 把任意内容生成 PNG Base64（QRCoder）
        /// </summary>
        private string? GenerateQrCodeBase64(string? content)
        {
            // Null or blank content returns null, so no image is produced.
            if (content.IsNullOrWhiteSpace()) return null;

            using var generator = new QRCodeGenerator();
            // ECC level Q is used, and each module becomes 10 pixels with quiet zones drawn around
            // the code.
            using var qrCodeData = generator.CreateQrCode(content, QRCodeGenerator.ECCLevel.Q);
            var pngByte = new PngByteQRCode(qrCodeData);
            var pngQrCodeBytes = pngByte.GetGraphic(10, true);
            var base64 = Convert.ToBase64String(pngQrCodeBytes);
            // Prefixing the Base64 PNG with this scheme lets it be used directly as an image
            // source.
            return $"data:image/png;base64,{base64}";
        }

        // --- 扫码注册：启动轮询 ---
        private async Task StartPolling()
        {
            // The token is copied to a local, so this loop still sees the cancellation after
            // StopPolling clears and disposes the field.
            pollingCts = new CancellationTokenSource();
            var token = pollingCts.Token;

            try
            {
                while (!token.IsCancellationRequested)
                {
                    // When cancelled, this delay throws TaskCanceledException, which ends the loop
                    // through the catch below.
                    await Task.Delay(2000, token);

                    var appUrl = DataCache.Instance.AppConfig?.ApiUrl ?? "https://posapi.example";
                    // ticketId is read on each pass, so the URL always carries the current ticket.
                    var registQueryUrl = $"{appUrl}/PosScan/RegistQuery?ticketId={ticketId}";

                    RegistQueryResponse? result = null;
                    try
                    {

                        // Each query has a 5-second timeout. A failure is logged as a warning and
                        // the loop retries after the next delay.
                        result = await registQueryUrl.WithTimeout(5).GetJsonAsync<RegistQueryResponse>();

                    }
                    catch (Exception ex)
                    {
                        LogUtil.Warn($"扫码注册轮询请求失败：{ex.Message}");
                        continue;
                    }

                    if (result == null) continue;

                    // Status 0 and any unknown value fall through to the default case and keep
                    // polling.
                    scanStatus = result.ScanStatus;
                    var appEvent = result.ScanStatus;
                    switch (appEvent)
                    {
                        case 1: // AppScaned
                            isScanned = true;
                            scanStatusText = "已扫码，请在手机上确认授权注册";
                            // The loop resumes after awaits, so rendering goes through InvokeAsync
                            // to return to the component's dispatcher.
                            await InvokeAsync(() => StateHasChanged());
                            break;

                        case 2: // AppAuthorized
                            scanStatusText = "注册已授权，正在处理...";
                            // Polling stops before HandleAuthorized runs, so no further queries
                            // overlap the registration.
                            StopPolling();
                            await InvokeAsync(() => StateHasChanged());
                            await HandleAuthorized(result);
                            return;

                        // The ticket is dead after this status. Getting a new one needs
                        // LoadQrCode, for example from a placeholder click.
                        case 3: // Cancel
                            isScanned = false;
                            scanStatusText = "二维码已失效，请重新获取";
                            StopPolling();
                            await InvokeAsync(() => StateHasChanged());
                            return;

                        default:
                            break;
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // 正常取消
            }
            catch (Exception ex)
            {
                LogUtil.Error("扫码注册轮询异常", ex);
            }
        }

        // --- 扫码注册：处理授权成功 ---
        private async Task HandleAuthorized(RegistQueryResponse result)
        {
            // Performs the same confirmation and persistence sequence as DoRegister, but takes
            // ShopVModel from the scan result instead of calling the registration API.
            await this.InvokeInLoading(async () =>
            {
                // 当前店铺已注册提示
                if (ShopConfig.Instance.IsRegistered)
                {
                    if (await AlertDialog.ShowConfirm("当前店铺已经注册过了，是否重新注册并设置当前机器为主机？<br />注意：设置为主机后,数据库仍在原主机", "操作提示", true, true, Size.Small, "继续注册", "取消") == DialogResult.No)
                    {
                        StopPolling();
                        return;
                    }
                }

                ShopVModel? shopVModel = null;
                // 从扫码返回的 ExtraData 获取门店信息
                if (result.ExtraData != null && !result.ExtraData.IsNullOrWhiteSpace())
                {
                    try
                    {
                        // ExtraData 是 ExtraDataInfo JSON，包含 Data 和 Salt
                        var extraDataObj = JsonConvert.DeserializeObject<ExtraDataInfo>(result.ExtraData);
                        // ExtraData is JSON holding Data and Salt. Data is decrypted with the key
                        // Salt + ScanShopCode, and the plain text is deserialized as ShopVModel. A
                        // parse or decrypt failure is logged and aborts without saving anything.
                        shopVModel = JsonConvert.DeserializeObject<ShopVModel>(SecurityUtil.SqlDesDecrypt(extraDataObj.Salt + result.ScanShopCode, extraDataObj.Data));
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Error("扫码注册解密ShopVModel失败", ex);
                        await AlertDialog.ShowErrorMessage("注册数据解析失败，请重试");
                        return;
                    }
                }

                // The model is null when ExtraData was empty or deserialized to null.
                if (shopVModel == null)
                {
                    await AlertDialog.ShowErrorMessage("获取注册数据失败，请重试");
                    return;
                }

                var systemService = new SystemService();
                systemService.SaveRegisterShopInfo(shopVModel);

                var posConfig = DataCache.Instance.OfflineConfigClone;
                posConfig.ApiRunFlag = SecurityUtil.ClientId;
                var posConfigService = new PosConfigService();
                await posConfigService.SavePosConfigAsync(posConfig, nameof(PosGlobalConfigVModel.ApiRunFlag));

                await LocalServiceChecker.RestartService();

                NavigateToPage("login");
            }, "正在完成注册，请稍候...");
        }

        // --- 接口数据模型 ---
        public class GetQrCodeResponse
        {
            public string? TicketId { get; set; }
            public string? QrCodeContent { get; set; }
            public string? ExpiredTime { get; set; }
        }

        public class RegistQueryResponse
        {
            /// <summary>
            /// Read by the switch in StartPolling, which treats 1, 2 and 3 as scanned, authorized
            /// and cancelled.
            /// </summary>
            public int ScanStatus { get; set; }
            public string? ScanMerchantCode { get; set; }
            public string? ScanOrgId { get; set; }
            public string? ScanShopCode { get; set; }
            public string? ScanStaffId { get; set; }
            public string? ExtraData { get; set; }
        }
        /// <summary>
        /// The plain-text JSON inside ExtraData. Salt forms the first part of the decryption key.
        /// </summary>
        public class ExtraDataInfo
        {
            public string? Data { get; set; }
            public string? Salt { get; set; }
        }

        // --- 停止轮询 ---
        private void StopPolling()
        {
            try
            {
                // A second call finds the field null and does nothing. Exceptions from Cancel or
                // Dispose are swallowed.
                if (pollingCts != null)
                {
                    pollingCts.Cancel();
                    pollingCts.Dispose();
                    pollingCts = null;
                }
            }
            catch { }
        }

        /// <summary>
        /// Stops the polling loop so it does not keep querying after the page is gone, then runs
        /// the base disposal.
        /// </summary>
        public override async ValueTask DisposeAsync()
        {
            StopPolling();
            await base.DisposeAsync();
        }
    }
}
