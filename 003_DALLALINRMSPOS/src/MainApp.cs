/*
 * Main window of the point-of-sale client: it hosts a BlazorWebView that runs the UI and turns raw
 * keyboard-device input into barcode events. The constructor shows a full-window loading label
 * over a 1x1 web view at zero opacity, wires business-layer callbacks, and registers HID
 * listeners. OnLoad then builds the dependency container on a worker thread and attaches the host
 * page on the UI thread, and NotifyBlazorFirstRenderAsync finally hides the label.
 * RawInput_KeyPressed buffers keystrokes in sbInput, using gaps since lastTicket to split scans,
 * and uses isDisabledHtmlInput under uiLocker to block typing into the page while a registered
 * scanner sends. A 1.5-second timer logs the user out after the configured idle time.
 */
using Microsoft.AspNetCore.Components.WebView.WindowsForms;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Web.WebView2.Core;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Business.Services.Wct;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ResponseModel.Wct;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.Models.ViewModels.Wct;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.Print.UsbHid;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using static DALLALIN.RMS.POS.Cores.LocalData;
using EventsManager = DALLALIN.RMS.Common.EventsManager;

namespace DALLALIN.RMS.POS
{
    public partial class MainApp : Form
    {
        //自动退出登录计时器
        private System.Timers.Timer systemIdleTimer = null;
        /// <summary>
        /// Shared raw-input listener, static and reassigned on every RegisterHID call;
        /// UnRegisterHidDevice detaches whichever instance it holds at that moment.
        /// </summary>
        private static MyRawInput _rawInput = null;

        /// <summary>
        /// One-shot flag for NotifyBlazorFirstRenderAsync, so the loading label is hidden at most
        /// once.
        /// </summary>
        private bool blazorFirstRenderNotified = false;
        /// <summary>
        /// Holds only positive "pid_vid" scanner matches from IsRegisteredScanDevice, each for
        /// three seconds, so a burst of keystrokes does not reread the local config on every key.
        /// </summary>
        private static Microsoft.Extensions.Caching.Memory.MemoryCache _cache = new MemoryCache(new MemoryCacheOptions());

        /// <summary>
        /// Off-screen buffer filled with the background image in InitRawDevices and copied by both
        /// paint handlers.
        /// </summary>
        private BufferedGraphicsContext context;
        private BufferedGraphics grafx;
        /// <summary>
        /// Stays null until the OnLoad worker resolves it, so keys from unregistered devices that
        /// arrive earlier are not forwarded.
        /// </summary>
        private POS.Components.Cores.KeyService keyService;
        /// <summary>
        /// Characters of the scan in progress; cleared when a key arrives after a long gap or when
        /// a terminator key ends the scan.
        /// </summary>
        private StringBuilder sbInput = new StringBuilder();
        /// <summary>
        /// Tick of the previous raw key, set at the end of every RawInput_KeyPressed call; the gap
        /// to the next key decides whether the buffer is kept.
        /// </summary>
        private long lastTicket = Environment.TickCount64;
        /// <summary>
        /// True while page input is blocked for a registered scanner's burst;
        /// TriggerBlazorDataRefresh re-enables input and resets it.
        /// </summary>
        private bool isDisabledHtmlInput = false;
        /// <summary>
        /// Serialises the disabling and re-enabling of page input across overlapping async key
        /// handlers.
        /// </summary>
        private readonly SemaphoreSlim uiLocker = new(1, 1);

        /// <summary>
        /// Keys flagged IsFunctionKey when a keystroke from an unregistered device is forwarded to
        /// KeyService.
        /// </summary>
        private readonly HashSet<Common.KeyboardHelper.VirtualKeyCode> mFunctionKeys = new()
        {
            Common.KeyboardHelper.VirtualKeyCode.RETURN,
            Common.KeyboardHelper.VirtualKeyCode.DELETE,
            Common.KeyboardHelper.VirtualKeyCode.BACK,
            Common.KeyboardHelper.VirtualKeyCode.ESCAPE,
            Common.KeyboardHelper.VirtualKeyCode.F1,
            Common.KeyboardHelper.VirtualKeyCode.F2,
            Common.KeyboardHelper.VirtualKeyCode.F3,
            Common.KeyboardHelper.VirtualKeyCode.F4,
            Common.KeyboardHelper.VirtualKeyCode.F5,
            Common.KeyboardHelper.VirtualKeyCode.F6,
            Common.KeyboardHelper.VirtualKeyCode.F7,
            Common.KeyboardHelper.VirtualKeyCode.F8,
            Common.KeyboardHelper.VirtualKeyCode.F9,
            Common.KeyboardHelper.VirtualKeyCode.F10,
            Common.KeyboardHelper.VirtualKeyCode.F11,
            Common.KeyboardHelper.VirtualKeyCode.F12
        };
        /// <summary>
        /// The designer controls must exist before the body resizes them; any exception inside the
        /// try is only logged, so the remaining steps are skipped but the form is still created.
        /// </summary>
        public MainApp()
        {
            InitializeComponent();
            try
            {
                BackColor = Color.Black;
                BackgroundImage = POS.Properties.Resources.backgroupImage;
                this.BackgroundImageLayout = ImageLayout.Stretch;

                // Registers the code-page encodings that .NET does not include by default, making
                // them available to Encoding.GetEncoding for the whole process.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);				
                this.MinimizeBox = false;
                this.MaximizeBox = false;
                this.Text = "示例餐饮SaaS";

                //窗口模式 0全屏 1窗口
                int windowsMode = LocalData.GetWindowsMode();
                // Mode 0 gives a borderless maximised window; any other value gives a sizable
                // maximised window with minimise and maximise buttons.
                if (windowsMode == 0)
                {
                    this.FormBorderStyle = FormBorderStyle.None;
                    this.WindowState = FormWindowState.Maximized;
                }
                else
                {
                    this.WindowState = FormWindowState.Maximized;
                    this.MaximizeBox = true;
                    this.MinimizeBox = true;
                    this.FormBorderStyle = FormBorderStyle.Sizable;
                }

                // Form and label are both sized to the working area of the screen holding the
                // form, so the label covers the whole window as a loading screen.
                Screen currentScreen = Screen.FromControl(this);
                this.Width = currentScreen.WorkingArea.Width;
                this.Height = currentScreen.WorkingArea.Height;
                lblMsg.Width = this.Width;
                lblMsg.Height = this.Height;

                this.Padding = new Padding(0);
                blazorWebView1.Margin = new Padding(0);

                // The web view is shrunk to 1x1 so it stays out of sight until DisplayWebView and
                // HideMsg enlarge it.
                blazorWebView1.Visible = true;
                blazorWebView1.WebView.DefaultBackgroundColor = System.Drawing.Color.FromArgb(17, 24, 39);//显示灰色背景
                blazorWebView1.WebView.BackgroundImage = POS.Properties.Resources.backgroupImage;
                blazorWebView1.Width = 1;
                blazorWebView1.Height = 1;


                //启动界面
                lblMsg.Visible = true;
                lblMsg.BringToFront();
                lblMsg.ForeColor = System.Drawing.Color.White;
                lblMsg.Text = "系统加载中，请稍候...";
                // Centres the label; because it was just sized to match the form, both offsets
                // come out as zero here.
                lblMsg.Location = new System.Drawing.Point((this.Width - lblMsg.Width) / 2, (this.Height - lblMsg.Height) / 2);

                // Routes the shared keyboard helper's key sending through WinForms SendKeys.Send.
                Common.KeyboardHelper.WinFormSendKey = System.Windows.Forms.SendKeys.Send;
                //初始化背景绘制缓冲
                InitRawDevices();

                //初始化usbhid设备监听
                UsbHidFactory.UsbHibInit(_ => EventsManager.MsgEvent.Send("SCAN_INPUT_RECEIVE", new BarcodeReadVModel
                {
                    BarCode = _.Trim(),
                    DeviceName = "dallalin_scan_box",
                    IsFromRegisterDevice = true,
                    Source = "dallalin_scan_box"
                }), Handle);

                //BlazorWebView 资源下载路径
                InitializeBlazorWebViewEnvirnment();

                // Runs before WebView2 starts. It appends a flag to any existing browser arguments
                // and, on every platform except Windows on ARM, points WebView2 at the bundled
                // browser and user-data folders.
                blazorWebView1.BlazorWebViewInitializing += (sender, args) =>
                {
                    if (args.EnvironmentOptions is null)
                    {
                        args.EnvironmentOptions = new CoreWebView2EnvironmentOptions();
                    }

                    // The leading space keeps the flag separate when it is appended to arguments
                    // that are already present.
                    string commandLineArgs = " --disable-features=ElasticOverscroll";
                    if (!string.IsNullOrWhiteSpace(args.EnvironmentOptions.AdditionalBrowserArguments))
                    {
                        args.EnvironmentOptions.AdditionalBrowserArguments += commandLineArgs;
                    }
                    else
                    {
                        args.EnvironmentOptions.AdditionalBrowserArguments = commandLineArgs;
                    }

                    var architecture = RuntimeInformation.OSArchitecture;
                    bool isArmArchitecture = architecture == Architecture.Arm ||
                                   architecture == Architecture.Arm64;

                    if (!(RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && isArmArchitecture))
                    {
                        args.BrowserExecutableFolder = GetWebView2WinformContainerPath();
                        args.UserDataFolder = GetWebView2WinformUserDataPath();
                    }
                };

                //WebView2初始化完毕同时事件
                blazorWebView1.WebView.CoreWebView2InitializationCompleted += WebView_CoreWebView2InitializationCompleted;

                //授权过期处理
                WindowsHelper.SetAlertAction(UIHelper.Alert);
                //上传消费
                ConsumptionService.SetUploadConsumptionAction(LocalMessage.SendWinServerUploadConsumption);
                //上传传菜
                Business.Services.Saleout.SaleoutService.SetUploadSaleoutAction(LocalMessage.SendWinServerUploadSaleout);
                // These assignments give business-layer services delegates into LocalMessage and
                // ConsumptionService, which those services then invoke for uploads, refresh
                // notices and order imports.
                WctService.SetImportDiningOrderAction(ConsumptionService.ImportWctOrder);
                //当前界面通知刷新事件
                Business.ClientBusinessDelegate.NoticeRefreshMsg = LocalMessage.SendNotifyRefreshMsg;
                //一般数据，可以前台界面实现。菜品，特征等需要在此处理
                Business.ClientBusinessDelegate.SendTableRefreshMsg = LocalMessage.SendTableRefreshMsg;
                Business.ClientBusinessDelegate.SendTakeNumberNotify = LocalMessage.SendTakeNumberNotify;

                //语音播放
                ClientBusinessDelegate.PlayVoice = (str, playCount, isReadNumber) => PlayVoiceService.Play(str, playCount, isReadNumber);
                //注册扫码设备
                RegisterHID(base.Handle);

                //程序加载完成启动绘制相关内容（背景也绘制后，需要更新这里的图片）
                blazorWebView1.Paint += BlazorWebView1_Paint;
                // Zero opacity keeps the window invisible until OnShown sets it back to one.
                DoubleBuffered = true;
                this.Opacity = 0;
                // 定时器检测空闲状态
                InitSystemIdleAutoExit();
            }
            catch (Exception ex)
            {
                Common.Log.LogUtil.Error("初始化窗体失败", ex);
            }
        }

        /// <summary>
        /// Sets the creation properties that WebView2 uses when it creates its environment,
        /// pointing at the same bundled folders as the initializing handler.
        /// </summary>
        private void InitializeBlazorWebViewEnvirnment()
        {
            blazorWebView1.WebView.CreationProperties = new Microsoft.Web.WebView2.WinForms.CoreWebView2CreationProperties()
            {
                BrowserExecutableFolder = GetWebView2WinformContainerPath(),
                UserDataFolder = GetWebView2WinformUserDataPath(),
            };
        }

        /// <summary>
        /// 创建缓存目录
        /// </summary>
        /// <returns></returns>
        private static string GetWebView2WinformUserDataPath()
        {
            // 1. 获取可执行文件所在的目录
            var exePath = Environment.ProcessPath;
            //3.主要用户数据独立隔离
            var userDataFolder = Path.Combine(Path.GetDirectoryName(exePath ?? ""), "webview2_sdk", "webview_userdata");
            // The folder sits under webview2_sdk next to the executable and is created if missing,
            // so the WebView2 profile data stays with the install.
            if (!Directory.Exists(userDataFolder))
            {
                Directory.CreateDirectory(userDataFolder);
            }
            return userDataFolder;
        }
        /// <summary>
        /// 获取当前程序的内置浏览器
        /// </summary>
        /// <returns></returns>
        private static string GetWebView2WinformContainerPath()
        {
            // 1. 获取可执行文件所在的目录
            var exePath = Environment.ProcessPath;
            //1.获取内置webview2 container目录
            var browserExecutableFolder = Path.Combine(Path.GetDirectoryName(exePath ?? ""), "webview2_sdk", "webview_135");

            // Picks the webview_109 folder when the OS major version is 6 and webview_135
            // otherwise; the path is only computed here and is not checked for existence.
            if (Environment.OSVersion.Version.Major == 6) //拿内置webview2的webview_109的版本
            {
                browserExecutableFolder = Path.Combine(Path.GetDirectoryName(exePath ?? ""), "webview2_sdk", "webview_109");
            }

            return browserExecutableFolder;
        }

        private void InitRawDevices()
        {
            // The buffer spans the full screen bounds, while the image is drawn at the form's
            // width and height as they are at the moment of this call.
            context = BufferedGraphicsManager.Current;
            Screen currentScreen = Screen.FromControl(this);
            int w = currentScreen.Bounds.Width;
            int h = currentScreen.Bounds.Height;
            context.MaximumBuffer = new Size(w, h);
            grafx = context.Allocate(CreateGraphics(), new Rectangle(0, 0, w, h));
            grafx.Graphics.DrawImage(POS.Properties.Resources.backgroupImage, 0, 0, base.Width, base.Height);
        }

        /// <summary>
        /// Copies the prebuilt background buffer onto the form before normal painting runs.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.grafx != null && this.grafx.Graphics != null)
            {
                grafx.Render(e.Graphics);
            }
            base.OnPaint(e);
        }

        /// <summary>
        /// Paints the same buffered background onto the web view control's own surface.
        /// </summary>
        private void BlazorWebView1_Paint(object? sender, PaintEventArgs e)
        {
            if (this.grafx != null && this.grafx.Graphics != null)
            {
                grafx.Render(e.Graphics);
            }
        }

        /// <summary>
        /// 注册HID输入设备
        /// </summary>
        /// <param name="handle"></param>
        public void RegisterHID(nint handle)
        {
            try
            {
                _rawInput = new MyRawInput(handle, true);

                //订阅对应的扫码枪事件
                _rawInput.AddMessageFilter(); // Adding a message filter will cause keypresses to be handled
                _rawInput.KeyPressed -= RawInput_KeyPressed;
                _rawInput.KeyPressed += RawInput_KeyPressed;
                Win32.DeviceAudit();
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, leaving scanner capture off while the form
                // keeps running.
                Common.Log.LogUtil.Error("注册扫码设备错误", ex);
            }
        }

        /// <summary>
        /// 注册的原始设备接收方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void RawInput_KeyPressed(object sender, RawInputEventArg e)
        {
            // Keys are dropped entirely while DbConnectHelper.IsDbOk is false.
            if (!DbConnectHelper.IsDbOk)
            {
                return;
            }

            //已配置的扫码设备
            if (LocalData.ForceReadScanNoFocus || IsRegisteredScanDevice(e.KeyPressEvent.PId, e.KeyPressEvent.VId))
            {
                // For registered scanners, a gap of more than 150 ms since the last key starts a
                // new buffer; keys at ticks 1000 and 1100 stay together, while a key at 1300
                // clears what came before it.
                if (Environment.TickCount64 - lastTicket > 150)
                {
                    sbInput.Clear();
                }

                // Only the first key of a burst blocks page input; the flag stays set until a
                // terminator key, or a key from an unregistered device, calls
                // TriggerBlazorDataRefresh.
                if (!isDisabledHtmlInput)
                {
                    //disable html control input prevent the scan event delay the char into window
                    await uiLocker.WaitAsync();
                    try
                    {
                        WebView2InputDisabler.DisableWebView2Input(blazorWebView1.WebView);
                        isDisabledHtmlInput = true;
                    }
                    catch
                    {
                        //ignored
                    }
                    finally
                    {
                        uiLocker.Release();
                    }
                }

                //回车结束一次扫描
                if (e.KeyPressEvent.VKey == 13 || e.KeyPressEvent.VKey == 10 || (e.KeyPressEvent.VKey == 74 && e.IsCtrl))
                {
                    // A scan ends on key code 13 or 10, or on 74 with Ctrl held, and it is only
                    // published when more than three characters were buffered: "12345" plus a
                    // terminator is sent, "abc" plus a terminator is dropped.
                    if (sbInput.Length > 3)
                    {
                        var barCode = sbInput.ToString().Trim();
                        sbInput.Clear();

                        //扫码结束，抛出扫码完毕的事件
                        EventsManager.MsgEvent.Send("SCAN_INPUT_RECEIVE", new BarcodeReadVModel
                        {
                            BarCode = barCode,
                            DeviceName = e.KeyPressEvent.DeviceName,
                            IsFromRegisterDevice = true,
                            Source = e.KeyPressEvent.Name,
                            DevicePId = e.KeyPressEvent.PId,
                            DeviceVId = e.KeyPressEvent.VId
                        });

                        Common.Log.LogUtil.Debug($"current scan value {barCode},devicename:{e.KeyPressEvent.DeviceName}");
                    }

                    // The buffer is emptied even when the scan was too short, so leftover
                    // characters never prefix the next scan.
                    sbInput.Clear();

                    // Re-enabling runs under the same lock as disabling, and its exceptions are
                    // ignored so that a terminator never throws out of this async void handler.
                    await uiLocker.WaitAsync();
                    try
                    {
                        //恢复输入框可编辑状态
                        try
                        {
                            await TriggerBlazorDataRefresh();
                        }
                        catch
                        {
                            //ignored
                        }
                    }
                    finally
                    {
                        uiLocker.Release();
                    }
                }

                // Runs for every key, terminators included, and appends whatever character
                // VKeyToChar returns for the virtual key and scan code.
                var ch = Win32.VKeyToChar((ushort)e.KeyPressEvent.VKey, (ushort)e.KeyPressEvent.ScanCode);
                if (ch is not null)
                {
                    sbInput.Append(ch.ToString());
                }
            }
            else
            {
                //原始方式捕获扫码
                await TriggerBlazorDataRefresh();

                // Keys from other devices first restore page input, then use a shorter 80 ms gap
                // to decide whether the buffer is split.
                if (Environment.TickCount64 - lastTicket > 80)
                {
                    sbInput.Clear();
                }

                // Same terminator and length rule as the registered branch, but the published
                // event is marked as not coming from a registered device.
                if (e.KeyPressEvent.VKey == 13 || e.KeyPressEvent.VKey == 10 || (e.KeyPressEvent.VKey == 74 && e.IsCtrl))
                {
                    if (sbInput.Length > 3)
                    {
                        var barCode = sbInput.ToString().Trim();
                        sbInput.Clear();

                        //扫码结束，抛出扫码完毕的事件
                        EventsManager.MsgEvent.Send("SCAN_INPUT_RECEIVE", new BarcodeReadVModel
                        {
                            BarCode = barCode,
                            DeviceName = e.KeyPressEvent.DeviceName,
                            IsFromRegisterDevice = false,
                            Source = e.KeyPressEvent.Name,
                            DevicePId = e.KeyPressEvent.PId,
                            DeviceVId = e.KeyPressEvent.VId
                        });
                    }

                    sbInput.Clear();
                }

                var ch = Win32.VKeyToChar((ushort)e.KeyPressEvent.VKey, (ushort)e.KeyPressEvent.ScanCode);
                if (ch is not null)
                {
                    sbInput.Append(ch.ToString());
                }

                // Every key from an unregistered device is also passed to KeyService as a single
                // InputKey, with its modifier states and a function-key flag taken from
                // mFunctionKeys.
                if (keyService != null)
                {
                    keyService.OnKeyInputFinished(new List<InputKey>
                    {
                        new InputKey
                        {
                            Code = (Common.KeyboardHelper.VirtualKeyCode)e.KeyPressEvent.VKey,
                            IsAlt = e.IsAlt,
                            IsCapsLock = e.CapsLock,
                            IsCtrl = e.IsCtrl,
                            IsFunctionKey = mFunctionKeys.Contains((Common.KeyboardHelper.VirtualKeyCode)e.KeyPressEvent.VKey),
                            IsShift = e.IsShift,
                            Value = e.KeyPressEvent.VKeyName
                        }
                    });
                }
            }

            // Updated in both branches, so the next call measures its gap from this key.
            lastTicket = Environment.TickCount64;

            // Escape from any accepted device also requests that the on-screen full keyboard be
            // hidden.
            if (e.KeyPressEvent.VKey == (int)Common.KeyboardHelper.VirtualKeyCode.ESCAPE)
            {
                EventsManager.MsgEvent.Send("FULL_KEYBOARD_VISIBLE_CHANGED", new WindowsKeyboardManager.WindowsKeyboardVisibleParam
                {
                    Visible = false
                });
            }
        }

        /// <summary>
        /// 判断是否为已配置的扫码设备
        /// </summary>
        private static bool IsRegisteredScanDevice(uint pid, uint vid)
        {
            try
            {
                // PID 1234 and VID 5678 give the key "1234_5678".
                string key = $"{pid}_{vid}";
                // A cache hit can only be true, because negative results are never stored.
                if (_cache.TryGetValue(key, out object? value))
                {
                    return (bool)value;
                }

                // Config is read for this device's serial; a null or empty scanner list returns
                // false.
                var scanDevices = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()).ScanDevices;
                if (scanDevices.IsNullOrEmpty())
                {
                    return false;
                }

                foreach (var device in scanDevices)
                {
                    // Both IDs must match the same configured entry; the true result is then
                    // cached for three seconds from now.
                    if (pid == device.PID.ToInt(0) && vid == device.VID.ToInt(0))
                    {
                        _cache.Set(key, true, new DateTimeOffset(DateTime.Now.AddSeconds(3)));
                        return true;
                    }
                }

                return false;
            }
            catch
            {
                // Any exception during the lookup counts as not registered.
                return false;
            }
        }

        /// <summary>
        /// 恢复输入框可编辑状态
        /// </summary>
        private async Task TriggerBlazorDataRefresh()
        {
            // When input was not blocked, the only effect of this call is clearing the flag.
            if (isDisabledHtmlInput)
            {
                WebView2InputDisabler.EnableWebView2Input(blazorWebView1.WebView);
                // Focus returns to the web view control, and the script then re-focuses the page's
                // focused input or textarea, if there is one.
                blazorWebView1.WebView.Focus();
                var webView = blazorWebView1.WebView;
                if (webView != null && webView.CoreWebView2 != null)
                {
                    await webView.CoreWebView2.ExecuteScriptAsync(@"
                            // 可以尝试通过 CSS 选择器获取常见的可输入元素，如 input, textarea
                            let activeInput = document.querySelector('input:focus, textarea:focus');
                            if (activeInput) {
                                activeInput.focus();
                            }
                    ");
                }
            }

            // Cleared only after the steps above complete; if the script throws, the flag stays
            // set and the exception reaches the caller.
            isDisabledHtmlInput = false;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);

            try
            {
                // Detaches the scanner listener after the base close; errors are ignored because
                // the window is already closed.
                UnRegisterHidDevice();
            }
            catch
            {
                //ignore
            }
        }

        public void UnRegisterHidDevice()
        {
            if (_rawInput != null)
            {
                // Unregisters the device and removes the handler so that no further key events
                // reach this form.
                _rawInput.UnRegisterDevice("");
                _rawInput.KeyPressed -= RawInput_KeyPressed;
            }
        }

        /// <summary>
        /// webview2内核输入法修复
        /// </summary>
        internal void EnterKeyboardFullScene()
        {
            // Invoke runs the change on the UI thread and waits for it, so this can be called from
            // other threads.
            this.Invoke(RepaireFullScreen);
        }

        /// <summary>
        /// 切换到全屏
        /// </summary>
        private void RepaireFullScreen()
        {
            // Borderless and maximised, the same as window mode 0 in the constructor.
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.WindowState = FormWindowState.Maximized;
        }

        /// <summary>
        /// 启动页面
        /// </summary>
        private void DisplayWebView()
        {
            try
            {
                // The web view now fills the form, but the label is kept in front so the loading
                // message still covers it until HideMsg runs.
                blazorWebView1.Width = this.Width;
                blazorWebView1.Height = this.Height;
                blazorWebView1.Dock = DockStyle.Fill;
                lblMsg.BringToFront();
            }
            catch (Exception ex)
            {
                Common.Log.LogUtil.Error("加载WebView启动界面失败", ex);
            }
        }

        public Task NotifyBlazorFirstRenderAsync()
        {
            // Returns at once after the first call or once the form is disposed; the flag is set
            // before BeginInvoke, so a failed post is never retried.
            if (blazorFirstRenderNotified || this.IsDisposed)
            {
                return Task.CompletedTask;
            }

            blazorFirstRenderNotified = true;
            try
            {
                // BeginInvoke posts HideMsg to the UI thread without waiting, so the caller
                // continues immediately.
                this.BeginInvoke(new Action(HideMsg));
            }
            catch (Exception ex)
            {
                Common.Log.LogUtil.Error("通知Blazor首屏渲染失败", ex);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// 关闭启动界面
        /// </summary>
        private void HideMsg()
        {
            try
            {
                // Hiding the label uncovers the web view, which is resized to fill the form.
                lblMsg.Visible = false;
                blazorWebView1.Width = this.Width;
                blazorWebView1.Height = this.Height;
                blazorWebView1.Dock = DockStyle.Fill;
            }
            catch (Exception ex)
            {
                Common.Log.LogUtil.Error("隐藏启动界面失败", ex);
            }
        }

        /// <summary>
        /// 退出全屏，切换到窗口模式
        /// </summary>
        internal void ExitKeyboardFullScene()
        {
            // Invoke marshals the switch onto the UI thread and waits for it to finish.
            this.Invoke(RepaireWindowScreen);
        }

        /// <summary>
        /// 切换到窗口模式
        /// </summary>
        private void RepaireWindowScreen()
        {
            // Unlike the sizable window mode set in the constructor, this uses a fixed single
            // border.
            this.WindowState = FormWindowState.Maximized;
            this.MaximizeBox = true;
            this.MinimizeBox = true;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
        }

        private void WebView_CoreWebView2InitializationCompleted(object? sender, Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs e)
        {
            // These settings stop browser shortcut keys, zoom and swipe navigation from acting
            // inside the POS page; on failure only the exception is logged.
            if (e.IsSuccess)
            {
                blazorWebView1.WebView.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false; // 禁用浏览器加速快捷键
                blazorWebView1.WebView.CoreWebView2.Settings.IsZoomControlEnabled = false;// 禁用缩放控制
                blazorWebView1.WebView.CoreWebView2.Settings.IsPinchZoomEnabled = false; //双指缩放
                blazorWebView1.WebView.CoreWebView2.Settings.IsSwipeNavigationEnabled = false; // 触摸板滑动左右滑动返回或前进前行为

                blazorWebView1.WebView.CoreWebView2.ServerCertificateErrorDetected += CoreWebView2_ServerCertificateErrorDetected;
            }
            else
            {
                Common.Log.LogUtil.Error("加载webview失败", e.InitializationException);
            }
        }

        private void CoreWebView2_ServerCertificateErrorDetected(object? sender, CoreWebView2ServerCertificateErrorDetectedEventArgs e)
        {
            // Every server certificate error cancels the request instead of continuing.
            e.Action = CoreWebView2ServerCertificateErrorAction.Cancel;
        }

        //正常退出程序或窗口
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing is cancelled whenever AlertDialog resolves, and ExitPOS is broadcast
            // instead, so the handler of that event decides whether the app ends;
            // GetRequiredService throws rather than returning null when the service is not
            // registered.
            base.OnFormClosing(e);
            var exitApp = WindowsHelper.ServiceProvider.GetRequiredService<AlertDialog>();
            if (exitApp != null)
            {
                EventsManager.MsgEvent.Send("ExitPOS", true);
                e.Cancel = true;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The window becomes visible only here, after it has been shown for the first time.
            this.Opacity = 1;
        }

        /// <summary>
        /// 清空当前输入框的文字
        /// </summary>
        /// <returns></returns>
        public async Task ClearInputText()
        {
            // Only a focused input or textarea is cleared, and input, change and keyup events are
            // dispatched so page bindings see the empty value.
            string script = @"
               (function() {
                const element = document.activeElement;
                if (!element || (element.tagName !== 'INPUT' && element.tagName !== 'TEXTAREA')) {
                     return;
                };
                element.value = '';
                // 触发事件
                ['input', 'change', 'keyup'].forEach(eventType => {
                    element.dispatchEvent(new Event(eventType, { bubbles: true }));
                });
            })();
            ";
            // CoreWebView2 must already be initialised when this runs; a short delay follows the
            // script.
            await blazorWebView1.WebView.CoreWebView2.ExecuteScriptAsync(script);
            await Task.Delay(10);
        }

        /// <summary>
        /// 向当前输入框发送文字
        /// </summary>
        public async Task SendTextToInput(string text)
        {
            // Null or empty text does nothing.
            if (text.IsNullOrEmpty())
            {
                return;
            }

            // JSON serialisation produces a quoted, escaped JavaScript string literal, so quotes
            // or backslashes in the text cannot break the script; a"b becomes "a\"b".
            string jsText = System.Text.Json.JsonSerializer.Serialize(text);
            // The text replaces the selection at the caret: value "1234" with selection 1 to 3 and
            // text "9" gives "194" with the caret at 2. Content-editable elements and divs use
            // execCommand insertText instead, and text.Length counts UTF-16 units like JavaScript
            // indices.
            string script = $@"
               (function() {{
                const element = document.activeElement;
                if (!element) {{
                     return;
                }};
                
                if (element.isContentEditable || element.tagName === 'DIV') {{
                    document.execCommand('insertText', false, {jsText});
                }} else if(element.tagName === 'INPUT' || element.tagName === 'TEXTAREA') {{
                    const start = element.selectionStart;
                    const end = element.selectionEnd;
                    element.value = 
                        element.value.substring(0, start) + 
                        {jsText} + 
                        element.value.substring(end);
                    element.selectionStart = element.selectionEnd = start + {text.Length};
                }}
                
                // 触发事件
                ['input', 'change', 'keyup'].forEach(eventType => {{
                    element.dispatchEvent(new Event(eventType, {{ bubbles: true }}));
                }});
            }})();
            ";
            await blazorWebView1.WebView.CoreWebView2.ExecuteScriptAsync(script);
            await Task.Delay(10);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Cleared before base loading and before the worker below starts.
            Business.Infrastructure.ServiceContext.Current = null;
            base.OnLoad(e);
            // Container building runs on a thread-pool thread; only the final host-page setup is
            // marshalled back to the UI thread with Invoke.
            _ = Task.Run(async () =>
            {
                try
                {
                    var svcRegistrator = new ServiceCollection();
                    //注册为webview使用的服务提供程序
                    Lazy<ConfigurationManager> configuration = new Lazy<ConfigurationManager>(() => new ConfigurationManager());
                    // IConfiguration is resolved lazily, so the ConfigurationManager is only
                    // created on its first request.
                    svcRegistrator
                   .AddSingleton<IConfiguration>((sp) => { return configuration.Value; });
                    //重置组合键判断
                    WindowsKeyboardManager.WindowsKeyboardManagerInit();

                    //注入相关服务
                    svcRegistrator.AddWindowsFormsBlazorWebView();
                    // Registers this form itself as a singleton next to KeyService and
                    // AlertDialog, so Blazor components can resolve it from the container.
                    svcRegistrator
                        .AddBootstrapBlazor()
                        .Configure<BootstrapBlazor.Components.BootstrapBlazorOptions>(options =>
                        {
                            //2秒
                            options.ToastDelay = 2000;
                            //2秒
                            options.MessageDelay = 2000;

                            options.SupportedCultures = new List<string>() { "zh-CN" };
                        })
                        .AddSingleton<KeyService>()
                        .AddSingleton<AlertDialog>()
                        .AddSingleton(this)
                        .AddSingleton<SecondaryDisplayManager>()
                        .AddSingleton<Microsoft.AspNetCore.Components.Web.IErrorBoundaryLogger, ErrorBoundaryLogger>();
                    //构建
                    blazorWebView1.Services = svcRegistrator.BuildServiceProvider();
                    // Publishes the provider globally; OnFormClosing and other code reach services
                    // through WindowsHelper.ServiceProvider from this point on.
                    WindowsHelper.SetIServiceProvider(blazorWebView1.Services);
                    // From here on keyService is non-null and raw keys from unregistered devices
                    // are forwarded.
                    keyService = WindowsHelper.ServiceProvider.GetRequiredService<KeyService>();
                    // These set the culture of the worker thread running this task.
                    CultureInfo.CurrentCulture = new CultureInfo("zh-CN");
                    CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
                    // Services are assigned before the host page and root component are set, and
                    // the control is only touched on the UI thread.
                    this.Invoke(new Action(() =>
                    {
                        blazorWebView1.HostPage = @"wwwroot\index_windows.html";
                        blazorWebView1.RootComponents.Add<POS.Pages.Main>("#app");
                        this.DisplayWebView();
                    }));
                }
                catch (Exception ex)
                {
                    Common.Log.LogUtil.Error("初始化和加载webview失败", ex);
                }
            });
        }

        /// <summary>
        /// 系统消息
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            // Base processing runs first; device arrival, removal or node changes rerun the
            // printer test only when its timer is already running.
            base.WndProc(ref m);

            // 处理设备变更事件
            if (m.Msg == WM_DEVICECHANGE)
            {
                switch (m.WParam.ToInt32())
                {
                    case DBT_DEVNODES_CHANGED://设备改变
                    case DBT_DEVICEARRIVAL://新设备已插入，系统编程人员必须能够对所插入设备进行任何适用的操作
                    case DBT_DEVICEREMOVECOMPLETE://设备已被移除
                        if (PrinterTestService.Instance.PrinterTestTimerIsRun)
                        {
                            PrinterTestService.Instance.ManualRunPrinterTest();
                        }
                        break;
                }
            }
        }

        //定时检测无操作状态
        private void InitSystemIdleAutoExit()
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, not on the UI thread.
            systemIdleTimer = new System.Timers.Timer();
            systemIdleTimer.Interval = 1500; // 每 1.5 秒检测一次
            systemIdleTimer.Elapsed += SystemIdleTimer_Elapsed;
            systemIdleTimer.Start();
        }

        private async void SystemIdleTimer_Elapsed(object? sender, EventArgs e)
        {
            // Stopping on entry and restarting in finally keeps checks from overlapping; after a
            // logout the restart waits an extra five seconds.
            systemIdleTimer.Stop();
            try
            {
                // Checks only run while logged in, and an AutoExitDuration of 0 turns the feature
                // off.
                if (!LocalData.IsLoginFlag)
                    return;

                int num = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()).AutoExitDuration;
                if (num == 0)
                    return;

                // The duration is in seconds: 60 means logout once no input has been seen for
                // 60000 ms or more.
                if (GetIdleTime() >= num * 1000)
                {
                    Common.Log.LogUtil.Warn($"{num}秒空闲，系统自动退出登录");
                    await EventsManager.MsgEvent.Send("LOGIN_OUT", true);
                    await Task.Delay(5000);
                }
            }
            catch
            {

            }
            finally
            {
                systemIdleTimer.Start();
            }
        }

        /// <summary>
        /// Returns milliseconds since the last system-wide user input, or 0 when GetLastInputInfo
        /// fails, which never triggers a logout.
        /// </summary>
        private uint GetIdleTime()
        {
            LASTINPUTINFO idleData = new LASTINPUTINFO();
            // cbSize must hold the struct size before the call, as the Win32 API requires.
            idleData.cbSize = Marshal.SizeOf(idleData);
            idleData.dwTime = 0;

            if (!GetLastInputInfo(ref idleData)) return 0;

            uint lastInputTicks = idleData.dwTime;
            // Unsigned subtraction keeps the difference correct across tick-counter wraparound: a
            // current tick of 100 and last input at 4294967196 give 200.
            return ((uint)Environment.TickCount) - lastInputTicks;
        }

        /// <summary>
        /// Mirrors the Win32 LASTINPUTINFO layout: a size field followed by the tick count of the
        /// last input.
        /// </summary>
        private struct LASTINPUTINFO
        {
            [MarshalAs(UnmanagedType.U4)]
            public int cbSize;

            [MarshalAs(UnmanagedType.U4)]
            public uint dwTime;

            public static readonly int SizeOf = Marshal.SizeOf(typeof(LASTINPUTINFO));
        }

        [DllImport("user32.dll", EntryPoint = "GetLastInputInfo")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO p);
        /// <summary>
        /// Device-change message and its subtypes, checked in WndProc.
        /// </summary>
        const int WM_DEVICECHANGE = 0x0219;
        //设备改变
        private const int DBT_DEVNODES_CHANGED = 0x0007;

        //新设备已插入，系统编程人员必须能够对所插入设备进行任何适用的操作
        private const int DBT_DEVICEARRIVAL = 0x8000;

        //设备已被移除
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        const int WM_INPUT = 0x00FF;

        /// <summary>
        /// Disposes the designer's components before the base form's resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
