/*
 * Startup page at route "/" that connects to a database before anything else, then sends the POS
 * client to its next page. OnInitializedAsync tries the saved connections first and offers their
 * servers plus a reachable localhost. If that fails it scans local subnets for MySQL on port 3306,
 * then falls back to a manual configuration dialog, and ends the process if every step fails.
 * After connecting it initializes the data layer, starts caching and timed tasks, runs pending
 * upgrade scripts and sets up snowflake IDs, then navigates to register, login or the table view.
 * BuildRenderTree reads the isDbInit and isScanDb flags to show a spinner and status text until
 * setup succeeds.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MySqlConnector;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.UpgradeSql;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Enums.System;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using static DALLALIN.RMS.POS.Cores.LocalData;
using DALLALIN.RMS.POS.Pages.DbServer;
using NetWorkUtil = DALLALIN.RMS.Common.NetWorkUtil;

#endregion

namespace DALLALIN.RMS.POS.Pages
{
    [Route("/")]
    public class IndexPage : BasePage
    {
        private static readonly object ipLocker = new();
        /// <summary>
        /// Scan limits: each host gets 350 ms to accept a TCP connection on the MySQL port, and at
        /// most 64 hosts are probed at once. So 256 unreachable targets need about four timeout
        /// rounds (256 / 64), roughly 1.4 seconds.
        /// </summary>
        private static readonly TimeSpan ScanTcpTimeout = TimeSpan.FromMilliseconds(350);
        private const int ScanDbPort = 3306;
        private const int ScanMaxConcurrency = 64;
        /// <summary>
        /// Becomes true only once a server is chosen or configured and DbConnectHelper.Init
        /// succeeds; while false, the render shows the spinner.
        /// </summary>
        private bool isDbInit;
        private bool isRegistered;

        /// <summary>
        ///     是否扫描数据库
        /// </summary>
        private bool isScanDb;

        private const string localhost = "127.0.0.1";
        /// <summary>
        /// Secondary displays skip the whole database setup below.
        /// </summary>
        [CascadingParameter]
        protected bool IsSecondary { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            try
            {
                if (IsSecondary)
                {
                    navigationManager.NavigateTo("secondary-index", false,false);
                    return;
                }

                #region 初始化数据库

                isDbInit = await this.Invoke(async () =>
                {
                    //判断数据库连接
                    var dbResult = await DbConnectHelper.CheckDBConnection(async (cons) =>
                    {
                        // Each saved entry is split on '|' and the second field is parsed as a
                        // MySQL connection string, so an entry without '|' throws here. Only the
                        // Server part is kept as a choice.
                        if (!cons.IsNullOrEmpty())
                        {
                            var conIps = new List<string>();
                            foreach(var savedConnection in cons)
                            {
                                var connectionString=savedConnection.Split('|')[1];
                                var connectionBuilder=new MySqlConnectionStringBuilder(connectionString);
                                conIps.Add(connectionBuilder.Server);
                            }

                            if (!conIps.Contains(localhost))
                            {
                                var localDbConnectionStr=DbConnectHelper.BuildTestConnectionByIp(localhost);
                                //看本机数据能否连接
                                var isConnetLocalDb= await DbConnectHelper.CheckDbIsOK(localDbConnectionStr);
                                if (isConnetLocalDb)
                                {
                                    conIps.Add(localhost);
                                }
                            }

                            //如果存在，让用户选择连接哪个，以及取消直接退出
                            var selectIp = await AlertDialog.ShowDialog<SelectDbConnectionDialog, string>(
                                new DialogCompOption()
                                {
                                    Title = "选择服务器",
                                    ComponentParamters = new() { { "Ips", conIps } }
                                });
                            // Whatever the selection dialog returns is handed back to
                            // CheckDBConnection as the chosen server.
                            return selectIp;
                        }
                        else
                        {
                            // With no saved connections the callback offers nothing and returns an
                            // empty string.
                            return string.Empty;
                        }
                    });

                    //在局域网中查找数据库
                    if (!dbResult)
                    {
                        // The flag plus StateHasChanged and the 100 ms delay let the page show the
                        // searching text before the scan blocks on network probes.
                        isScanDb = true;
                        StateHasChanged();
                        await Task.Delay(100);
                        var localIps = NetWorkUtil.GetEffectiveIps();
                        //检索数据的IP
                        var checkIpResult = await ScanLocalDbServers(localIps);
                        //看本机数据能否连接
                        var localDbConnectionStr=DbConnectHelper.BuildTestConnectionByIp(localhost);
                        var isConnetLocalDb= await DbConnectHelper.CheckDbIsOK(localDbConnectionStr);
                        if (isConnetLocalDb)
                        {
                            // Localhost is appended after the scan, which only collects other
                            // hosts, so the user can still pick the local server.
                            checkIpResult.Add(localhost);
                        }

                        if (!checkIpResult.IsNullOrEmpty())
                        {
                            //如果存在，让用户选择连接哪个，以及取消直接退出
                            var selectIp = await AlertDialog.ShowDialog<SelectDbConnectionDialog, string>(
                                new DialogCompOption()
                                {
                                    Title = "选择服务器",
                                    ComponentParamters = new() { { "Ips", checkIpResult } }
                                });
                            // Any non-empty selection counts as success; cancelling leaves
                            // dbResult false, so the manual dialog below opens.
                            if (!selectIp.IsNullOrEmpty())
                            {
                                //选中了dialog,执行连接过程   
                                dbResult = true;
                            }
                        }
                    }

                    return dbResult;
                });
                //如果失败，弹框让用户配置数据库
                if (!isDbInit)
                {
                    // Manual configuration: only DialogResult.Yes is treated as a working
                    // connection.
                    var dialogResult = await AlertDialog.ShowDialog<InputDbConnectionDialog, DialogResult>(
                        new DialogCompOption()
                        {
                            Title = "配置数据库",
                            Size = Size.Medium
                        });
                    if (dialogResult == DialogResult.Yes) isDbInit = true;
                }

                if (!isDbInit)
                {
                    await AlertDialog.ShowErrorMessage("无法连接数据库，应用将自动退出！");
                    await Task.Delay(1000);
                    Exit();
                    return;
                }

                // The second delegate runs if Init fails. It shows the error, clears isDbInit and
                // ends the process, and the check right after stops the method in that case.
                await this.Invoke(async () =>
                {
                    await DbConnectHelper.Init();
                }, async () =>
                {
                    await AlertDialog.ShowErrorMessage("无法连接数据库，应用将自动退出！");
                    await Task.Delay(1000);
                    isDbInit = false;
                    Exit();
                });
                if (!isDbInit) return;

                #endregion

                #region 继续执行业务

                LogUtil.Debug("启动POS,ClientId:" + SecurityUtil.ClientId);

                //初始化本地缓存以及同步监听
                DataCache.Instance.StartCacheMonitor();
                Tasks.Interval();

                //若有需要升级的，执行升级
                if (UpgradeSqlManager.ExistsUpgradeSql())
                    await InvokeInLoadingWithLoadingTimer(async () =>
                    {
                        // Upgrade scripts run before any configuration is read, so the reads below
                        // see the upgraded schema.
                        await UpgradeSqlManager.ExeUpgrade();
                    }, "正在执行升级脚本,请稍等...");

                #region 获取POS设备注册设置

                var posService = new PosConfigService();
                var funConfig = await posService.GetGlobalConfigFromDb();
                // Registration needs both a non-blank ApiRunFlag and the shop's registered flag; a
                // null config yields "", which makes this false.
                isRegistered = !string.IsNullOrWhiteSpace(funConfig?.ApiRunFlag ?? "") &&
                               ShopConfig.Instance.IsRegistered; //是否开启了此功能

                #endregion

                #region 处理雪花ID

                var sysService = new SystemService();
                // Snowflake IDs are seeded with the client type and this client's id, so IDs from
                // different clients are kept apart.
                sysService.InitSnowFlake(ClientType.PosClient, SecurityUtil.ClientId);

                #endregion

                //重置上下文
                ServiceContext.Current = null;
                // Both contexts are cleared so the next page starts without a previous session.
                Login.PosServiceContext = null;

                //跳转到页面
                if (isRegistered)
                {
                    if(IsSecondary)
                    {
                        NavigateToPage("secondary-index");
                        return;
                    }
                    // The local config is looked up by device serial number; waiter mode sets
                    // IsWaiterModeLogin and opens the table view instead of the login page.
                    var localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
                    if (localConfig.IsWaiterMode)
                    {
                        IsWaiterModeLogin = true;
                        NavigateToPage("table-index");
                    }
                    else
                    {
                    NavigateToPage("login");
                    }
                }
                else
                {
                    // Unregistered devices go to registration regardless of mode.
                    NavigateToPage("register");
                }

                #endregion
            }
            catch (Exception e)
            {
                // Errors are only logged, so the page stays on its loading view.
                LogUtil.Error("加载启动页错误", e);
            }
        }

        /// <summary>
        /// Expands every local IP into the addresses NetWorkUtil.GenerateIPRange yields for 1 to
        /// 255, drops this machine's own addresses and removes duplicates. Duplicates arise when
        /// two local IPs share a subnet. Every target is then probed concurrently, throttled by one
        /// semaphore, and the matches are returned sorted.
        /// </summary>
        private async Task<List<string>> ScanLocalDbServers(List<string> localIps)
        {
            // A ConcurrentBag is used because many probe tasks add to it at the same time.
            var checkIpResult = new ConcurrentBag<string>();

            var scanTargets = localIps
                .SelectMany(ip => NetWorkUtil.GenerateIPRange(ip, 1, 255))
                .Where(ip => !localIps.Contains(ip))
                .Distinct()
                .ToList();

            // The semaphore is disposed only after WhenAll, when every task has already released
            // its slot.
            using var semaphore = new SemaphoreSlim(ScanMaxConcurrency);
            var tasks = scanTargets.Select(ip => ScanLocalDbServer(ip, checkIpResult, semaphore)).ToList();
            await Task.WhenAll(tasks);

            return checkIpResult.OrderBy(t => t).ToList();
        }

        private async Task ScanLocalDbServer(string ip, ConcurrentBag<string> checkIpResult, SemaphoreSlim semaphore)
        {
            // A cheap TCP probe runs first; the full database check runs only when port 3306
            // accepts a connection.
            await semaphore.WaitAsync();
            try
            {
                if (!await CanConnectTcp(ip, ScanDbPort, ScanTcpTimeout))
                {
                    return;
                }

                var dbConn = DbConnectHelper.BuildTestConnectionByIp(ip);
                var isConnectedDb = await DbConnectHelper.CheckDbIsOK(dbConn);
                if (isConnectedDb)
                {
                    checkIpResult.Add(ip);
                }
            }
            catch
            {
                // 网段内大量端口探测，失败静默处理
            }
            finally
            {
                // Release sits in finally, so every path, including early returns and exceptions,
                // frees the slot.
                semaphore.Release();
            }
        }

        private static async Task<bool> CanConnectTcp(string ip, int port, TimeSpan timeout)
        {
            try
            {
                using var client = new TcpClient();
                var connectTask = client.ConnectAsync(ip, port);
                // ConnectAsync is raced against a delay. If the delay finishes first the result is
                // false, and disposing the client abandons the pending attempt.
                var completed = await Task.WhenAny(connectTask, Task.Delay(timeout));
                if (completed != connectTask)
                {
                    return false;
                }

                // Awaiting the finished connect surfaces a refusal as an exception, which the
                // catch turns into false.
                await connectTask;
                return client.Connected;
            }
            catch
            {
                return false;
            }
        }

        private void Exit()
        {
            // Asks WinForms to exit, then kills the current process so no startup code keeps
            // running afterwards.
            System.Windows.Forms.Application.Exit();
            var currentProcess = Process.GetCurrentProcess();
            currentProcess.Kill();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "b-loading-page");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "b-loading-page__bg");
            builder.CloseElement();
            // The spinner and status text exist only until the database is initialized. The text
            // switches to the searching message while a network scan is running.
            if (!isDbInit)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "b-loading-page__spin");
                builder.OpenElement(6, "i");
                builder.AddAttribute(7, "class", "iconfont icon-spin");
                builder.CloseElement();
                builder.OpenElement(8, "span");
                builder.AddContent(9, isScanDb ? "正在查找数据库...请稍候..." : "系统初始化中...");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
