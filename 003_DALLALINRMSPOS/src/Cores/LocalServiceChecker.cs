/*
 * Tracks and manages a local Windows service named by the ServiceName constant, and publishes its
 * state to LocalData.ServiceRunStatus. CheckService maps the current service status into that
 * field, and may start a stopped service or resume a paused one. RestartService and InstallService
 * clear the shared static autoStart flag while they run, so a check made in the meantime does not
 * start or resume the service. InstallService unpacks WinService.Zip next to the executable,
 * stores the settings connection string for the service, and then runs the batch files that
 * uninstall and install it.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.ServiceProcess;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Common.Log;

namespace DALLALIN.RMS.POS.Cores;

public class LocalServiceChecker
{
    // 指定服务名称
    private const string ServiceName = "DallalinRmsxService";

    /// <summary>
    /// 检查指定的 Windows 服务是否已安装。
    /// </summary>
    /// <param name="serviceName">服务的名称</param>
    /// <returns>如果服务已安装，则返回 true；否则返回 false</returns>
    public static bool IsServiceInstalled(string serviceName)
    {
        // Matches the name case-insensitively against every installed service. Any exception while
        // listing services returns false, so callers cannot tell a failure apart from the service
        // being absent.
        try
        {
            // 使用 Any 方法简洁地检查所有服务中是否存在指定服务名
            return ServiceController.GetServices()
                .Any(s => s.ServiceName.Equals(serviceName, StringComparison.OrdinalIgnoreCase));
        }
        catch
        {
            // 捕获可能的异常，并返回 false
            return false;
        }
    }

    public static void CheckService()
    {
        //先检查RMS的服务是否启动
        var isInstallService = IsServiceInstalled(ServiceName);
        // Returns before opening a ServiceController when the service is absent, leaving the
        // status as NoInstalled.
        if (!isInstallService)
        {
            LocalData.ServiceRunStatus = LocalData.MyServiceControllerStatus.NoInstalled;
            return;
        }
        // "Running" - 服务正在运行。
        // "Stopped" - 服务已停止。
        // "Paused" - 服务已暂停。
        // "ContinuePending" - 服务正在继续。
        // "PausePending" - 服务正在暂停。
        // "StartPending" - 服务正在启动。
        // "StopPending" - 服务正在停止。    
        using var service = new ServiceController(ServiceName);
        // Any status not listed here, such as StartPending or ContinuePending, is recorded as
        // NoInstalled.
        switch (service.Status)
        {
            case ServiceControllerStatus.Running:
                LocalData.ServiceRunStatus = LocalData.MyServiceControllerStatus.Running;
                break;
            case ServiceControllerStatus.Stopped:
                LocalData.ServiceRunStatus = LocalData.MyServiceControllerStatus.Stopped;
                // The status is already set to Stopped here, so a failed start rethrown by
                // AutoStartService leaves that value in place.
                AutoStartService(service);
                break;
            case ServiceControllerStatus.Paused:
                LocalData.ServiceRunStatus = LocalData.MyServiceControllerStatus.Paused;
                // Skipped while RestartService or InstallService has set autoStart to false.
                if (autoStart) service.Continue();
                break;
            case ServiceControllerStatus.PausePending:
                LocalData.ServiceRunStatus = LocalData.MyServiceControllerStatus.PausePending;
                break;
            case ServiceControllerStatus.StopPending:
                LocalData.ServiceRunStatus = LocalData.MyServiceControllerStatus.StopPending;
                break;
            default:
                LocalData.ServiceRunStatus = LocalData.MyServiceControllerStatus.NoInstalled;
                break;
        }
    }

    /// <summary>
    /// Acts only when the service is Running; any other state is left unchanged. Errors are logged
    /// and not rethrown.
    /// </summary>
    public static async Task RestartService()
    {
        try
        {
            autoStart = false;
            using (var service = new ServiceController(ServiceName))
            {
                if (service.Status == ServiceControllerStatus.Running)
                {
                    service.Stop();
                    // Waits at most about 30 seconds: up to 30 checks, one second apart. Start is
                    // called when the loop ends, whether or not Stopped was reached.
                    for (var i = 0; i < 30 && service.Status != ServiceControllerStatus.Stopped; i++)
                    {
                        await Task.Delay(1000);
                        // ServiceController caches Status, so without Refresh the loop would keep
                        // seeing the value read before Stop.
                        service.Refresh();
                    }

                    service.Start();
                    await Task.Delay(1000);
                }
            }
        }
        catch (Exception ex)
        {
            LogUtil.Error($"重启服务错误", ex);
        }
        finally
        {
            autoStart = true;
        }

        // This runs after finally, so autoStart is true again and a service that is still stopped
        // is started here.
        CheckService();
    }

    /// <summary>
    /// Shared by every static method. Restart and install set it to false, and their finally blocks
    /// always set it back to true.
    /// </summary>
    static bool autoStart = true;

    private static void AutoStartService(ServiceController service)
    {
        if (!autoStart) return;
        try
        {
            service.Start();
        }
        catch (Exception ex)
        {
            LogUtil.Error("启动服务PdwRmsxService失败！", ex);
            throw;
        }
    }

    /// <summary>
    /// Any failure is logged and rethrown. The finally block restores autoStart even when an
    /// exception occurs.
    /// </summary>
    internal static async Task InstallService()
    {
        try
        {
            autoStart = false;
            var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WinService.Zip");
            using (var fileStream = new FileStream(filePath, FileMode.Open))
            {
                //初始化目录
                var winServicePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WinService");
                // When an earlier copy exists, its uninstall batch runs to completion before the
                // new files are extracted. A fresh directory is created otherwise.
                if (Directory.Exists(winServicePath))
                {
                    //先检查，服务的卸载批处理文件是否存在
                    var uninstallServicePath = Path.Combine(winServicePath, "uninstallService.bat");
                    var psi = new ProcessStartInfo
                    {
                        FileName = "cmd.exe",
                        Arguments = "/C \"" + uninstallServicePath + "\"",
                        WindowStyle = ProcessWindowStyle.Hidden,
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                    };

                    using var process = Process.Start(psi);
                    process?.WaitForExit();
                    await Task.Delay(1000);
                }
                else
                {
                    Directory.CreateDirectory(winServicePath);
                }

                // The true argument overwrites files left from an earlier extraction.
                ZipFile.ExtractToDirectory(fileStream, winServicePath, true);

                // The connection string is saved for the service before the install batch runs.
                var settingConnectionString = await DbConnectHelper.GetSettingConnectionString();
                await DbConnectHelper.SaveServiceSettingConnectionString(settingConnectionString);

                var installStartInfo = new ProcessStartInfo{
                    FileName = "cmd.exe",
                    Arguments = "/C \"" + Path.Combine(winServicePath, "installService.bat") + "\"",
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                using var installProcess = Process.Start(installStartInfo);
                installProcess?.WaitForExit();
            }

            // A fixed pause of three seconds after the install batch exits, before autoStart is
            // restored.
            await Task.Delay(3000);
        }
        catch (Exception ex)
        {
            LogUtil.Error($"安装服务PdwRmsxService失败！", ex);
            throw;
        }
        finally
        {
            autoStart = true;
        }
    }
}
