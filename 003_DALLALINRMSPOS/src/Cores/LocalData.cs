/*
 * Holds process-wide POS state and helpers as static members: the signed-in and authorising staff,
 * resolved through ServiceContext, the window mode kept in a settings text file, log cleanup,
 * printer discovery and fixed category ids. The nested Tasks class runs background timers that
 * keep a LocalMsgClient connected to the local service, send heartbeats, check that service and
 * upload terminal information. Inbound frames go from MessageHandle, which sorts them by prefix,
 * to LocalMessage.HandleMsg, which turns each business type into an event, a flag or a print run.
 * Outbound notices from LocalMessage leave through SendLocalMessageAsync as "MSG:" frames and are
 * only logged while disconnected. IsNetOk combines the client connection with the last
 * LOCAL_NET_STATE message.
 */
using BootstrapBlazor.Components;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.BaseDataCache;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MealPickupScreen;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Configs;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.Versioning;
using System.ServiceProcess;
using System.Threading;
using Timer = System.Threading.Timer;
using System.Threading.Tasks;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.EventsManager;

namespace DALLALIN.RMS.POS.Cores;

public partial class LocalData
{
    /// <summary>
    /// 上一次有效登录员工姓名
    /// </summary>
    public static string LastLoginName { get; set; }

    /// <summary>
    /// Staff id used for authorised operations: an explicit authoriser recorded in the service
    /// context wins over the signed-in staff member.
    /// </summary>
    public static long AuthStaffId
    {
        get
        {
            // A positive LastOperateAuthId is returned as is. For example, 0 or a negative value
            // falls through to CurrentStaffId, so setting the property to 0 reverts to the
            // signed-in staff.
            var v = ServiceContext.Current.LastOperateAuthId;
            if (v > 0)
            {
                return v;
            }

            return CurrentStaffId;
        }
        set => ServiceContext.Current.LastOperateAuthId = value;
    }

    /// <summary>
    /// Display name of whichever id AuthStaffId resolved, looked up through the data cache.
    /// </summary>
    public static string AuthStaffName => DataCache.Instance.GetStaffDisplayNameById(AuthStaffId);

    /// <summary>
    /// Yields 0 when there is no context, no user or no staff id, so callers can treat 0 as
    /// "nobody".
    /// </summary>
    public static long CurrentStaffId => ServiceContext.Current?.User?.StaffId ?? 0;
    /// <summary>
    /// 当前值班员姓名
    /// </summary>
    public static string CurrentStaffName => DataCache.Instance.GetStaffDisplayNameById(CurrentStaffId);

    /// <summary>
    /// Device id of the request terminal in the current service context, or 0 when there is no
    /// context.
    /// </summary>
    public static long TerminalId => ServiceContext.Current?.RequestTerminal.DeviceId ?? 0;

    private static LoginInfo _currentUser = null;

    /// <summary>
    /// Prefers the user already on the service context and only falls back to the locally held
    /// _currentUser when the context has none.
    /// </summary>
    public static LoginInfo CurrentUser
    {
        get => ServiceContext.Current?.User != null ? ServiceContext.Current.User : _currentUser;
        set
        {
            // The local field is written first, so IsLogin, which reads only this field, changes
            // even if the context already holds a user.
            _currentUser = value;
            ServiceContext.Current.User = CurrentUser;
        }
    }

    /// <summary>
    /// Extracts the part inside square brackets from a display name. For example, "01[Cashier]"
    /// splits into "01" and "Cashier]", and the bracket is then removed to give "Cashier".
    /// </summary>
    public static string GetStaffNameByDisplayName(string displayName)
    {
        // A name without '[' is returned unchanged.
        if (displayName.Contains('['))
        {
            return displayName.Split("[")[1].Replace("]", "");
        }
        return displayName;
    }

    /// <summary>
    /// 是否登录
    /// </summary>
    public static bool IsLogin => _currentUser != null;


    /// <summary>
    /// 获取当前Windows运行模式
    /// </summary>
    public static int GetWindowsMode()
    {
        // 运行模式：0全屏，1窗口
        string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings", "windows_mode.txt");
        // A missing file means full screen (0), so a new install starts full screen.
        if (!File.Exists(filePath))
        {
            return 0;
        }

        string fileText = File.ReadAllText(filePath);
        // Only the exact text "FULLSCREEN", ignoring case, counts as 0. Any other content,
        // including extra whitespace or a trailing newline, yields 1 (window).
        return fileText.Equals("FULLSCREEN", StringComparison.OrdinalIgnoreCase) ? 0 : 1;
    }
    /// <summary>
    /// 设置Windows运行模式
    /// </summary>
    /// <param name="mode">0全屏，1窗口</param>
    public static void SetWindowsMode(int mode)
    {
        string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings", "windows_mode.txt");
        // The settings folder may not exist yet, and WriteAllText would fail without it.
        if (!Directory.Exists(Path.GetDirectoryName(filePath)))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
        }
        // Every mode other than 0 is stored as "WINDOWS", matching how GetWindowsMode reads the
        // file back.
        File.WriteAllText(filePath, mode == 0 ? "FULLSCREEN" : "WINDOWS");

        // After saving, the mode is applied at once to the running main window.
        var mainApp = WindowsHelper.ServiceProvider.GetRequiredService<MainApp>();
        if (mainApp != null)
        {
            if (mode == 0)
            {
                mainApp.SetFullScreen();
            }
            else
            {
                mainApp.SetWindow();
            }
        }

    }


    #region 操作标志

    /// <summary>
    /// 是否从退出返回登录
    /// </summary>
    public static bool IsLoginFlag = false;

    /// <summary>
    /// Set by the login flow and read by other parts of the POS, and not touched in this class.
    /// </summary>
    public static bool IsWaiterModeLogin { get; set; }

    #endregion


    #region 系统服务

    /// <summary>
    /// Starts as Unknown until something inside the assembly records the local service state.
    /// </summary>
    public static MyServiceControllerStatus ServiceRunStatus { get; internal set; }= MyServiceControllerStatus.Unknown;

    /// <summary>
    /// Values 1 to 7 match the numeric values of System.ServiceProcess.ServiceControllerStatus, so
    /// a framework status can be cast across directly. Unknown and NoInstalled cover the cases that
    /// enum has no member for.
    /// </summary>
    public enum MyServiceControllerStatus
    {
        Unknown = -1,
        NoInstalled = 0,
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7,
    }

    #endregion

    #region 默认分类

    /// <summary>
    /// Synthetic category ids count down from int.MaxValue - 1 (2147483646) to int.MaxValue - 5, so
    /// each built-in category has its own distinct id.
    /// </summary>
    public static readonly int DEFAULT_PACKAGE_CATEGORY_ID = 2147483646;
    public static readonly int DEFAULT_SPECIAL_CATEGORY_ID = 2147483645;
    public static readonly int DEFAULT_NEWDISH_CATEGORY_ID = 2147483644;
    public static readonly int DEFAULT_PROMO_CATEGORY_ID = 2147483643;
    public static readonly int DEFAULT_OFTEN_CATEGORY_ID = 2147483642;

    #endregion

    #region 系统日志

    /// <summary>
    /// 删除日志文件
    /// </summary>
    /// <param name="days">距当前时间的天数，如15则删除15天前的日志文件</param>
    public static void DeleteLogFiles(int days = 15)
    {
        // Only *.log files directly inside the "logs" folder under the application base directory
        // are considered.
        string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
        if (Directory.Exists(logPath))
        {
            DirectoryInfo root = new DirectoryInfo(logPath);
            var files = root.GetFiles("*.log");


            List<FileInfo> fileInfos = new List<FileInfo>();
            foreach (var file in files)
            {
                // The file's date is compared against now minus the given number of days,
                // including the time of day. With days = 15, a file last written 15 days ago is
                // already due, because its midnight date lies before the current time on that day.
                if (file.LastWriteTime.Date <= RMSDateTime.Now.AddDays(-days))
                {
                    fileInfos.Add(file);

                }

                // Files whose names start with "___bak" are deleted during the scan whatever their
                // age.
                if (file.Name.StartsWith("___bak"))
                {
                    file.Delete();
                }
            }

            // Old files are collected first and deleted after the enumeration has finished.
            if (!fileInfos.IsNullOrEmpty())
            {
                foreach (var file in fileInfos)
                {
                    file.Delete();
                }
            }
        }
    }

    #endregion

    #region 打印机

    /// <summary>
    ///  获取默认打印机名称
    /// </summary>
    static PrintDocument fPrintDocument = new PrintDocument();
    /// <summary>
    /// A newly created PrintDocument points at the system default printer, so this reports the
    /// default printer name.
    /// </summary>
    public static string DefaultPrinter => fPrintDocument.PrinterSettings.PrinterName;

    public static List<string> GetLocalPrinters()
    {
        List<string> lstPrinters = new List<string>();
        try
        {
            // The default printer goes first, so it leads the list that is returned.
            lstPrinters.Add(DefaultPrinter);//添加默认打印机
            foreach (string printerName in PrinterSettings.InstalledPrinters)
            {
                //排除重复打印机
                if (!lstPrinters.Contains(printerName))
                {
                    // Installed printers are appended in the order the system reports them,
                    // skipping the default one already added.
                    lstPrinters.Add(printerName);
                }
            }
        }
        catch (Exception ex)
        {
            // On failure the list collected so far is still returned, possibly with only the
            // default printer or empty.
            LogUtil.Error($"打印机驱动读取异常：" + ex.Message, ex);
        }

        return lstPrinters;
    }
    #endregion

    #region 系统LOGO

    public static string OemLogo { get; set; }

    #endregion

    #region 网络与消息
    /// <summary>
    /// Order id selected on the table page, shared through this static property.
    /// </summary>
    public static long TablePageSelectOrderId { get; set; }
    /// <summary>
    /// Last network state reported by the local service through LOCAL_NET_STATE; it stays false
    /// until such a message arrives.
    /// </summary>
    static bool _isNetOk = false;

    public static bool IsNetOk
    {
        get
        {
            // Network state is only believed while the message client is connected, because it
            // comes from that connection.
            if (!IsServerHostConnect)
            {
                return false; //服务未连接，网络无法访问
            }
            return _isNetOk;
        }
    }

    /// <summary>
    /// Null-safe, so it reads false before MsgCheckConnect has created a client.
    /// </summary>
    public static bool IsServerHostConnect => Tasks._msgClient?.IsConnected ?? false;

    /// <summary>
    /// 发送消息到本地服务
    /// </summary>
    private static async Task SendLocalMessageAsync(InteralMessageDataVModel message)
    {
        // Messages are not queued: while the client is disconnected they are only logged and lost.
        if (IsServerHostConnect)
        {
            // The "MSG:" prefix is the same one MessageHandle strips from incoming frames.
            // ONLY_SEND_ORGINAL wraps the business payload in the outer message.
            Tasks._msgClient.SendMessage("MSG:" + JsonConvert.SerializeObject(new InteralMessageVModel()
            {
                MsgType = InteralMessageType.ONLY_SEND_ORGINAL,
                Data = message
            }));
        }
        else
        {
            LogUtil.Error("连接本地服务器失败，无法发送消息！");
        }
        await Task.CompletedTask;
    }

    #endregion

    #region 存活周期内不会改变的配置
    /// <summary>
    /// Set once inside the assembly and then only read, as the region title states.
    /// </summary>
    public static bool ForceReadScanNoFocus { get; internal set; }

    /// <summary>
    /// Source template that AddDefaultRequestTerminal clones into the service context.
    /// </summary>
    public static DefaultRequestTerminal TerminalInfo { get; internal set; }
    #endregion

    #region 本地服务启动关闭任务
    /// <summary>
    /// One-shot guard shared with Tasks.StartTask, so the startup work runs only once per process.
    /// </summary>
    private static bool _isStartTask = false;
    public partial class Tasks
    {
        #region 动态附加服务

        /// <summary>
        /// Delay in milliseconds between local service checks.
        /// </summary>
        private static readonly int intervalCheckServiceTimer = 3000;
        private static Timer checkServiceTaskTimer = null;

        #endregion

        /// <summary>
        /// Sets the guard before starting the background work, so a second call returns at once
        /// even while the first run is still going.
        /// </summary>
        internal static async Task StartTask()
        {
            if (_isStartTask)
            {
                return;
            }

            _isStartTask = true;
            // Runs in the background without being awaited. Each step has its own try, so a failed
            // scale or image setup does not stop the steps after it.
            _ = Task.Run(() =>
            {
                #region 启动称重服务

                try
                {
                    StartSteelyard();
                }
                catch (Exception e)
                {
                    LogUtil.Error("启动电子秤服务失败", e);
                }

                #endregion

                #region 初始化商品图片配置

                try
                {
                    UIHelper.InitDishImages();
                }
                catch (Exception ex)
                {
                    LogUtil.Error("初始化图片错误", ex);
                }

                #endregion

                #region 上传设备信息

                // Not inside a try: it only creates the upload timer, whose callback catches its
                // own errors.
                UploadTerminalTask();

                #endregion

            });
            await Task.CompletedTask;
        }


        /// <summary>
        /// The timer is created once. A second call finds it set and returns, so only one check
        /// loop ever runs.
        /// </summary>
        internal static void StartCheckServiceTask()
        {
            if (checkServiceTaskTimer != null)
            {
                return;
            }
            // Same timer pattern as the others: the callback disarms the timer, does its work,
            // then rearms in finally, so a slow check never overlaps the next one.
            checkServiceTaskTimer = new Timer(async (e) =>
            {
                try
                {
                    // Passing -1 for both arguments stops the timer while this check runs.
                    checkServiceTaskTimer.Change(-1, -1);
                    LocalServiceChecker.CheckService();
                }
                catch (Exception ex)
                {
                    LogUtil.Error("检查服务是否运行错误", ex);
                }
                finally
                {
                    checkServiceTaskTimer.Change(intervalCheckServiceTimer, intervalCheckServiceTimer);
                }
                await Task.CompletedTask;
            }, new AutoResetEvent(false), Timeout.Infinite, intervalCheckServiceTimer);
            // The first check fires at once, and later ones follow the 3000 ms rearm in the
            // finally block.
            checkServiceTaskTimer.Change(0, Timeout.Infinite);
        }
        #region 消息类

        /// <summary>
        /// Shared connection to the local service. It is replaced whenever a reconnect is needed
        /// and read by IsServerHostConnect and SendLocalMessageAsync.
        /// </summary>
        internal static LocalMsgClient _msgClient = null;

        private static readonly int intervalMsgClientTimer = 3000;
        private static Timer msgClientTaskTimer = null;

        /// <summary>
        /// Session id that the server sent in its last "ID:" frame. It is used to resume that
        /// session after a reconnect, and is guarded by lockClientId.
        /// </summary>
        private static string _msgClientSessionId = string.Empty;
        private static readonly object lockClientId = new object();
        /// <summary>
        /// 定时任务-连接消息队列服务
        /// </summary>
        internal static void MsgClientTask()
        {
            // Created disarmed, then fired once at once. MsgCheckConnect rearms it every 3000 ms.
            msgClientTaskTimer = new Timer(MsgCheckConnect, new AutoResetEvent(false), Timeout.Infinite, intervalMsgClientTimer);
            msgClientTaskTimer.Change(0, Timeout.Infinite);
        }
        /// <summary>
        ///定时检查消息队列 ， 执行任务
        /// </summary>
        /// <param name="sender"></param>
        private static async void MsgCheckConnect(object sender)
        {
            try
            {
                msgClientTaskTimer.Change(-1, -1);
                // A healthy connection needs to be connected, have a session id and answer a ping.
                // Only then is a heartbeat sent and the reconnect skipped, with finally still
                // rearming the timer.
                if (_msgClient != null && _msgClient.IsConnected && !_msgClientSessionId.IsNullOrWhiteSpace())
                {
                    if (_msgClient.Ping())
                    {
                        await _msgClient.SendHeartbeatAsync();
                        return;
                    }
                }
                // Connection details come from the offline config: its port and the first address
                // in ServiceIPList.
                int port = DataCache.Instance.OfflineConfig.ServerHostPort.ToInt();
                string ip = DataCache.Instance.OfflineConfig.ServiceIPList?.FirstOrDefault() ?? "";
                LogUtil.Debug($"准备连接服务，ip:{ip},port:{port}");
                // With no usable port or address nothing is torn down, and the next tick tries
                // again.
                if (port <= 0 || ip.IsNullOrWhiteSpace())
                {
                    // 本机没安装或没成功启动，会导致port为空，需要暂停运行后续逻辑
                    return;
                }

                if (_msgClient != null)
                {
                    try
                    {
                        // The old client is stopped before it is replaced. Errors are ignored
                        // because it may already be broken.
                        _msgClient.DisconnectAndStop();
                    }
                    catch
                    {
                        // 不处理异常
                    }
                }

                // The previous session id is captured before the new client is created, because
                // the server will soon send a new "ID:" frame that overwrites the shared field.
                string sid = _msgClientSessionId;
                _msgClient = new LocalMsgClient(ip, port);
                // The same handler is registered with both UseAdapter and Use on the new client.
                _msgClient.UseAdapter(MessageHandle);
                _msgClient.Use(MessageHandle);
                // Session resume is only tried when the connect succeeds and an earlier session
                // existed. A first-time connection just waits for the server's "ID:" frame.
                if (_msgClient.ConnectAsync() && !sid.IsNullOrWhiteSpace())
                {
                    // Waits two seconds before resuming, then calls OnConnect under the lock that
                    // also guards writes to the session id.
                    await Task.Delay(2000);
                    lock (lockClientId)
                    {
                        _msgClient.OnConnect(sid);
                    }
                }
                sid = null;
            }
            catch (Exception ex)
            {
                LogUtil.Error($"检查与服务端连接失败", ex);
            }
            finally
            {
                msgClientTaskTimer.Change(intervalMsgClientTimer, intervalMsgClientTimer);
            }
        }
        /// <summary>
        /// Async void handler for raw text frames. Routing depends on the prefix, and only "SYS:"
        /// and "MSG:" frames carry a payload for further handling.
        /// </summary>
        private static async void MessageHandle(string message)
        {
            try
            {
                string data = string.Empty;
                if (message.StartsWith("ID:"))
                {
                    // An "ID:" frame that also contains "SYS:" or "MSG:" does not update the
                    // session id.
                    if (!message.Contains("SYS:") && !message.Contains("MSG:"))
                    {
                        lock (lockClientId)
                        {
                            // TrimStart with a char array removes every leading 'I', 'D' and ':'
                            // character, leaving the rest as the session id.
                            _msgClientSessionId = message.TrimStart("ID:".ToArray());
                        }
                    }
                }
                else if (message.StartsWith("H:"))
                {
                    // Heartbeat replies only record the receive time on the client and carry no
                    // payload.
                    _msgClient.OnHandle(DateTime.Now);
                }
                else if (message.StartsWith("SYS:"))
                {
                    // Leading 'S', 'Y' and ':' characters are trimmed. JSON payloads start with
                    // '{', so trimming stops there.
                    data = message.TrimStart("SYS:".ToArray());
                }
                else if (message.StartsWith("MSG:"))
                {
                    data = message.TrimStart("MSG:".ToArray());
                }
                // Frames with no payload, including "ID:" and "H:" frames and unknown prefixes,
                // end here.
                if (data.IsNullOrWhiteSpace())
                {
                    return;
                }
                try
                {
                    // Only JSON object payloads are deserialized. Any other text is ignored
                    // without a log entry.
                    if (data.Trim().StartsWith('{'))
                    {
                        // Each recognised message is routed through the single
                        // LocalMessage.HandleMsg entry point.
                        await LocalData.LocalMessage.HandleMsg(JsonConvert.DeserializeObject<InteralMessageVModel>(data));
                    }
                }
                catch (Exception ex)
                {
                    // Inner catch: a bad payload is logged here, and the outer catch handles
                    // failures in prefix handling.
                    LogUtil.Error("处理消息错误", ex);
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error("处理消息错误！", ex);
            }
        }

        #endregion

        #region 上报、上传类

        /// <summary>
        /// 300000 ms, so terminal information is uploaded every five minutes.
        /// </summary>
        private static readonly int uploadTerminalInterval = 300000;

        private static Timer uploadTerminalTaskTimer = null;

        private static void UploadTerminalTask()
        {
            // Created disarmed and fired once at once. UploadTerminalTimer rearms it after each
            // run.
            uploadTerminalTaskTimer = new Timer(UploadTerminalTimer, new AutoResetEvent(false), Timeout.Infinite, uploadTerminalInterval);
            uploadTerminalTaskTimer.Change(0, Timeout.Infinite);
        }


        private static async void UploadTerminalTimer(object sender)
        {
            try
            {
                // Uploads are skipped while IsNetOk is false, and the next tick tries again.
                if (IsNetOk)
                {
                    await new SystemService().UploadWindowsTerminalInformation(SecurityUtil.ClientId, TerminalType.WindowsPosMain); // Windows收银
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error("上传设备信息失败", ex);
            }
            finally
            {
                // Rearmed in finally, so a failed or skipped upload still gets the next
                // five-minute attempt.
                uploadTerminalTaskTimer.Change(uploadTerminalInterval, uploadTerminalInterval);
            }

        }

        #endregion
    }
    #endregion
    #region 业务方法
    /// <summary>
    /// 本地POS配置
    /// </summary>
    public PosLocalConfigVModel LocalConfig =>
    CacheManager.GetCacheData<PosLocalConfigVModel>()
.FirstOrDefault();

    /// <summary>
    /// 本地POS配置
    /// </summary>
    public PosLocalConfigVModel LocalConfigClone => LocalConfig.DeepCloneByEmit();
    #endregion
    #region 工具方法
    /// <summary>
    /// 表台卡片页面展示的功能菜单是否启用
    /// </summary>
    /// <returns></returns>
    internal static Dictionary<OrderTableCardInformationFuncType, bool> GetTableCardInformationFuncGetIsShow()
    {
        // A missing menu entry defaults to shown (true). For example, if only the entry whose Id
        // equals a given type's value has IsShow false, that type maps to false and every other
        // type maps to true.
        Dictionary<OrderTableCardInformationFuncType, bool> funcGetIsHide =
            new Dictionary<OrderTableCardInformationFuncType, bool>();
        // Loaded for this device's serial number. TableCardInformation and its DragDropItems are
        // read without null checks.
        PosLocalConfigVModel localConfig =
            DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
        foreach (var type in Enum.GetValues<OrderTableCardInformationFuncType>())
        {
            // Matches a configured item to the enum member by its numeric value.
            DragDropItemVModel item = localConfig.TableCardInformation.DragDropItems.FirstOrDefault(c => c.Id == (int)type);
            if (item is null)
            {
                funcGetIsHide[type] = true;
            }
            else
            {
                funcGetIsHide[type] = item.IsShow;
            }
        }

        return funcGetIsHide;
    }

    /// <summary>
    /// 按设备标识获取本地配置信息数据
    /// </summary>
    /// <returns></returns>
    public static async Task InitLocalConfig()
    {
        //未初始化，执行一次
        var localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
        // This runs only when a config exists and is explicitly not inited; a null config skips
        // it.
        if (localConfig?.IsInited == false)
        {
            //生成初始化值
            PosLocalConfigVModel posLocalConfig =
                new PosLocalConfigVModel(DataCache.Instance.PaymentTypes);
            // Builds a default config from the cached payment types and saves it under this
            // device's serial number.
            await new PosConfigService().SavePosConfigAsync(WindowsHelper.GetDeviceSn(), posLocalConfig);
        }
    }

    /// <summary>
    /// 是否开启电子称
    /// </summary>
    public static bool IsEnableElectronic()
    {
        // Loads the config for this device's serial number and applies the same rules as the
        // overload below.
        return IsEnableElectronic(DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()));
    }

    /// <summary>
    /// 是否开启电子称
    /// </summary>
    public static bool IsEnableElectronic(PosLocalConfigVModel localConfig)
    {
        // A null config gives false. Otherwise the switch must be on and scale type, port and baud
        // rate must all be non-blank.
        return localConfig?.EnableElectronicScale == true
            && localConfig.BalanceType.IsNullOrWhiteSpace() == false
            && localConfig.BalancePort.IsNullOrWhiteSpace() == false
            && localConfig.BalanceBaudRate.IsNullOrWhiteSpace() == false;
    }

    /// <summary>
    /// 启动称重服务(必须在UI线程执行)
    /// </summary>
    /// <returns></returns>
    internal static Task StartSteelyard()
    {
        // Nothing starts unless IsEnableElectronic accepts this device's config.
        var localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
        if (LocalData.IsEnableElectronic(localConfig))
        {
            // Enum.Parse throws on an unknown BalanceType. From StartTask, that exception is
            // caught and logged as a scale start failure.
            SteelyardBrandEnum brand = (SteelyardBrandEnum)Enum.Parse(typeof(SteelyardBrandEnum), localConfig.BalanceType);
            // The None brand turns the scale off even when the other settings are filled in.
            if (brand != SteelyardBrandEnum.None)
            {
                // The configured baud rate is passed with 9600 as the fallback value given to
                // TryConvertUtil.ToInt.
                WeightUtils.Instance.StartEngine(new SteelyardParam()
                {
                    Name = brand,
                    Baud = TryConvertUtil.ToInt(localConfig.BalanceBaudRate, 9600),
                    Port = localConfig.BalancePort,
                    Rate = 150,
                });
            }
        }

        // All work is synchronous, so an already completed task is returned.
        return Task.CompletedTask;
    }

    /// <summary>
    /// Fills the service context with a user and a request terminal before requests go out. It does
    /// nothing when a user is already set.
    /// </summary>
    internal static void AddDefaultRequestTerminal()
    {
        //在POS应用连接服务前执行，添加默认的请求头
        if (ServiceContext.Current.User is not null)
        {
            return;
        }
        // With the context user empty, CurrentUser gives back the locally held _currentUser.
        ServiceContext.Current.User = LocalData.CurrentUser;
        // The context gets a copy made by DeepCloneByEmit, not the TerminalInfo instance.
        ServiceContext.Current.RequestTerminal = LocalData.TerminalInfo.DeepCloneByEmit();

        if (ServiceContext.Current.User == null)
        {
            // Falls back to the copy stored by RestLoginCache when no current user is known.
            ServiceContext.Current.User = (LoginInfo)_lastLoginUser.DeepCloneByEmit();
        }
        if (ServiceContext.Current.RequestTerminal == null)
        {
            // A default terminal is used when TerminalInfo was never set.
            ServiceContext.Current.RequestTerminal = new DefaultRequestTerminal();
        }
    }
    #endregion
    #region 本地消息
    /// <summary>
    /// Last login data kept by RestLoginCache, used by AddDefaultRequestTerminal when no current
    /// user exists.
    /// </summary>
    static LoginInfo _lastLoginUser = null;
    internal static void RestLoginCache(LoginInfo userData)
    {
        // Stored as a DeepCloneByEmit copy, not as the caller's instance.
        _lastLoginUser = userData.DeepCloneByEmit();
    }

    public static class LocalMessage
    {
        /// <summary>
        /// 发送基础数据更新的消息
        /// </summary>
        public static void SendBasicDataRefreshMsg()
        {
            // Each Send method here starts SendLocalMessageAsync without awaiting it, so callers
            // return before the frame goes out.
            _ = LocalData.SendLocalMessageAsync(new InteralMessageDataVModel()
            {
                BizType = MessageBusinessType.LOCAL_CLEAR_CACHE
            });
        }
        /// <summary>
        /// 发送下载桌台的消息（包含切换店铺向商品店铺也发的通知）
        /// </summary>
        public static void SendTableRefreshMsg()
        {
            // Asks the local service to spread a table refresh, which arrives back as
            // LOCAL_POS_TABLE_REFRESH and raises TABLE_REFRESH_EVENT.
            _ = LocalData.SendLocalMessageAsync(new InteralMessageDataVModel()
            {
                BizType = MessageBusinessType.LOCAL_POS_TABLE_REFRESH
            });
        }
        /// <summary>
        /// The caller picks the business type, and the order id travels as decimal text. Ids of 0
        /// or less are not sent.
        /// </summary>
        public static void SendOrderChangedMsg(long consumptionId, MessageBusinessType bizType)
        {
            if (consumptionId <= 0)
            {
                return;
            }
            _ = LocalData.SendLocalMessageAsync(new InteralMessageDataVModel()
            {
                BizType = bizType,
                Data = consumptionId.ToString(),
            });
        }

        /// <summary>
        /// Arrives back as LOCAL_NEW_SERVICE_NOTIFY, which raises the "HasNewNotifyMsg" event.
        /// </summary>
        public static void SendNotifyRefreshMsg()
        {
            _ = LocalData.SendLocalMessageAsync(new InteralMessageDataVModel()
            {
                BizType = MessageBusinessType.LOCAL_NEW_SERVICE_NOTIFY
            });
        }

        #region 打印

        /// <summary>
        /// Splits printers by ConnectType: type 1 triggers one customer-print notice, and the
        /// others are grouped by terminal id. Always returns true.
        /// </summary>
        public static bool SendPrintMsg(List<BiPrinterInfo> posPrinterInfos)
        {
            //1 、先判断是否有客显打印机，如果有先发消息到客显打印机
            if (posPrinterInfos.Exists(s => s.ConnectType == 1))
            {
                // One notice is sent however many type-1 printers are present.
                _ = LocalData.SendLocalMessageAsync(new InteralMessageDataVModel()
                {
                    BizType = MessageBusinessType.LOCAL_CUSTOMER_PRINT_ONLY
                });
            }

            //2 、过滤本机IP的打印机，如果没有则返回
            List<long> ids = posPrinterInfos.Where(s => s.ConnectType != 1).Select(s => s.TerminalId).ToList();
            // For example, ids [5, 7, 5] on terminal 5: printing runs locally, both 5s are
            // removed, and [7] is sent as JSON.
            if (ids.Count > 0)
            {
                // Read without null checks, so the service context must already hold a request
                // terminal, which AddDefaultRequestTerminal provides.
                long termailId = ServiceContext.Current.RequestTerminal.DeviceId;
                if (ids.Exists(d => d == termailId))
                {
                    //手动触发本机打印
                    PrintTaskService.Instance.ManualRunPrint();

                    //手动触发本机打印之外的打印机
                    ids.RemoveAll(d => d == termailId);
                }

                // No message is sent when every printer belonged to this terminal.
                if (ids.Count > 0)
                {
                    _ = LocalData.SendLocalMessageAsync(new InteralMessageDataVModel()
                    {
                        BizType = MessageBusinessType.LOCAL_MANUL_PRINT,
                        Data = JsonConvert.SerializeObject(ids)
                    });
                }
            }

            return true;
        }

        #endregion

        /// <summary>
        /// 发送PC上传消费单的消息
        /// </summary>
        public static void SendWinServerUploadConsumption()
        {
            // 发消息到服务，等会处理
            _ = LocalData.SendLocalMessageAsync(new InteralMessageDataVModel()
            {
                BizType = MessageBusinessType.LOCAL_UPLOAD_CONSUMPTION
            });
        }
        /// <summary>
        /// 发送PC上传消费单的消息
        /// </summary>
        public static void SendWinServerUploadSaleout()
        {
            // 发消息到服务，等会处理
            _ = LocalData.SendLocalMessageAsync(new InteralMessageDataVModel()
            {
                BizType = MessageBusinessType.LOCAL_UPLOAD_SALEOUT
            });
        }

        /// <summary>
        /// 发送叫号的消息通知
        /// </summary>
        public static void SendTakeNumberNotify(string takeNumber = "")
        {
            // The notify state is saved with IsNotify = No and the number before the message goes
            // out.
            var notifyVModel = new TakeNumberNotifyVModel()
            { IsNotify = (int)YesOrNoEnum.No, TakeNumber = takeNumber };
            //修改完成开关
            new SystemBusinessStateBusiness().UpdateTakeNumberNotify(JsonConvert.SerializeObject(notifyVModel));
            
            // The take number travels as plain text, and may be empty.
            _ = LocalData.SendLocalMessageAsync(new InteralMessageDataVModel()
            {
                BizType = MessageBusinessType.LOCAL_TAKE_NUMBER_NOTIFY,
                Data = takeNumber,
            });
        }

        /// <summary>
        /// 发送叫号的消息通知
        /// </summary>
        public static void SendTakeNumberNotify()
        {
            // Passes an empty take number to the overload above.
            SendTakeNumberNotify("");
        }

        /// <summary>
        /// 处理回调消息（单个入口调用）
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static async Task HandleMsg(InteralMessageVModel message)
        {
            // Message types not listed below are ignored.
            switch (message.Data.BizType)
            {
                // Several cases only turn a business type into a MsgEvent broadcast with true as
                // the payload.
                case MessageBusinessType.LOCAL_TAKEOUT_ORDER_CHANGED:
                    await MsgEvent.Send(EventNameConstant.TAKEOUT_ORDER_DATA_CHANGED_EVENT, true);
                    break;
                case MessageBusinessType.LOCAL_POS_TABLE_REFRESH:
                {
                    await MsgEvent.Send(EventNameConstant.TABLE_REFRESH_EVENT, true);
                }
                    break;
                case MessageBusinessType.LOCAL_NET_STATE:
                    // "1" means the network is up; any other text sets it down. Through IsNetOk
                    // this only counts while the client is connected.
                    LocalData._isNetOk = message.Data.Data.Equals("1");
                    break;
                case MessageBusinessType.LOCAL_CLEAR_CACHE:
                    // A cache-clear notice only calls AddClearCacheTimes here.
                    DataCache.Instance.AddClearCacheTimes();
                    break;
                case MessageBusinessType.LOCAL_MANUL_PRINT:
                    // The payload is the JSON id list built by SendPrintMsg. Local printing runs
                    // when that text contains this terminal's id as text.
                    if (!string.IsNullOrWhiteSpace(message?.Data?.Data))
                    {
                        long curTermailId = ServiceContext.Current.RequestTerminal.DeviceId;
                        if (message.Data.Data.Contains(curTermailId.ToString()))
                        {
                            //手动触发本机打印
                            PrintTaskService.Instance.ManualRunPrint();
                        }
                    }
                    break;
                case MessageBusinessType.LOCAL_NEW_SERVICE_NOTIFY:
                    {
                        await MsgEvent.Send("HasNewNotifyMsg", true);
                    }
                    break;
                case MessageBusinessType.LOCAL_NEW_WCT_ORDER:
                    {
                        await MsgEvent.Send(EventNameConstant.NEW_WCT_ORDER_EVENT, true);
                    }
                    break;
                case MessageBusinessType.LOCAL_TAKE_NUMBER_PLAY_VOICE:
                {
                    // An empty payload exits this case.
                    if (string.IsNullOrWhiteSpace(message?.Data?.Data))
                    {
                        break;
                    }
                    //主服务器播报叫号信息
                    if (await DataCache.IsHost())
                    {
                        var playVoicePayload = JsonConvert.DeserializeObject<PlayVoicePayload>(message.Data.Data);
                        if (playVoicePayload != null)
                        {
                            // The payload is queued through PendingVoiceBroadcasts.Writer instead
                            // of being played here. TryWrite's result is not checked.
                            Tasks.PendingVoiceBroadcasts.Writer.TryWrite(playVoicePayload);
                        }
                    }
                }
                    break;
                case MessageBusinessType.LOCAL_ORDER_SUBMITTED:
                    // Order-submitted and checked-out notices share the private overload, which
                    // turns the text payload into an order id.
                    await HandleMsg(message.Data.Data, "ORDER_SUBMITTED_EVENT");
                    break;
                case MessageBusinessType.LOCAL_ORDER_CHECKED_OUT:
                    await HandleMsg(message.Data.Data, "ORDER_CHECKED_OUT_EVENT");
                    break;
            }
        }

        /// <summary>
        /// Raises the event only for a positive numeric id. For example, "123" sends 123, while
        /// "0", "abc" or an empty string send nothing.
        /// </summary>
        private static async Task HandleMsg(string data, string eventType)
        {
            long orderId;
            if (data.IsNullOrWhiteSpace() == false && long.TryParse(data, out orderId) && orderId > 0)
            {
                await MsgEvent.Send(eventType, orderId);
            }
        }
    }
    #endregion



}
