/*
 * Reports a terminal's details to the cloud through ShopApi. UploadWindowsTerminalInformation
 * gathers facts about the local machine: entry assembly version, machine name, first usable IPv4
 * address and MAC, OS version, free disk space and install folder. It then passes them to
 * UploadTerminalInformation, which other callers can also use with request-supplied data. When the
 * name is blank, UploadTerminalInformation fills it from the local terminal table or the terminal
 * type's description before uploading and logging.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Sys;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 系统服务：终端信息上报云端
    /// </summary>
    public partial class SystemService
    {
        #region 终端信息上报

        /// <summary>
        /// 上报终端信息到云端（移动端等由请求带来的终端信息）；终端名为空时取本地登记的终端名
        /// </summary>
        public async Task UploadTerminalInformation(BindTerminalRequestModel info)
        {
            // A null request or a blank device id stops here, before any database or network work.
            if (info == null || info.DeviceId.IsNullOrWhiteSpace())
            {
                throw new MessageException("设备号为空，请检查！");
            }
            // The request object is mutated, so the caller sees the filled-in name afterwards.
            if (info.TerminalName.IsNullOrWhiteSpace())
            {
                var deviceId = info.DeviceId;
                var type = (int)info.TerminalType;
                var terminal = await GetDb().Queryable<BiTerminalInfo>()
                    .Where(t => t.UniqueCode == deviceId && t.TerminalType == type)
                    .FirstAsync();
                // The name falls back to the registered name for the same device id and type, and
                // then to the type's description when no row exists.
                info.TerminalName = terminal?.TerminalName ?? info.TerminalType.GetDescription();
            }
            await new ShopApi().UploadTerminalInformation(info);
            LogUtil.Debug($"上报终端信息：{info.TerminalName}（{info.DeviceId}）{info.TerminalIp} {info.TerminalVersion}");
        }

        /// <summary>
        /// 上报本机（Windows 收银等）终端信息：版本、机器名、IP/MAC、系统、程序所在磁盘剩余空间（GB）、安装路径
        /// </summary>
        public async Task UploadWindowsTerminalInformation(string clientId, TerminalType terminalType)
        {
            if (clientId.IsNullOrWhiteSpace())
            {
                throw new MessageException("设备号为空，请检查！");
            }
            // Both values are empty strings when no active non-loopback adapter has an IPv4
            // address.
            var (ip, mac) = GetLocalIpAndMac();
            var installPath = AppContext.BaseDirectory;
            // The value stays 0 when the path has no root or the drive cannot be read, so the
            // upload still goes ahead.
            decimal diskRemaining = 0;
            try
            {
                var root = Path.GetPathRoot(installPath);
                if (!root.IsNullOrWhiteSpace())
                {
                    // Bytes are divided by 1024 three times and rounded to two places; for
                    // example, 53687091200 bytes gives 50.00.
                    diskRemaining = Math.Round(new DriveInfo(root).AvailableFreeSpace / 1024m / 1024m / 1024m, 2);
                }
            }
            catch (Exception ex)
            {
                // A disk read failure is only logged as a warning and never stops the report.
                LogUtil.Warn($"读取磁盘剩余空间失败：{ex.Message}");
            }
            // This falls back to this library's own assembly when there is no entry assembly, so a
            // version can still be read.
            var assembly = Assembly.GetEntryAssembly() ?? typeof(SystemService).Assembly;
            await UploadTerminalInformation(new BindTerminalRequestModel
            {
                DeviceId = clientId,
                TerminalType = terminalType,
                TerminalVersion = assembly.GetName().Version?.ToString(),
                TerminalName = Environment.MachineName,
                TerminalIp = ip,
                TerminalMac = mac,
                TerminaOsType = 0,
                TerminalOsName = Environment.OSVersion.VersionString,
                DiskRemainingCapacity = diskRemaining,
                InstallPath = installPath,
            });
        }

        /// <summary>
        /// 本机第一个可用网卡（非回环、已连接）的 IPv4 地址与 MAC 地址
        /// </summary>
        private static (string Ip, string Mac) GetLocalIpAndMac()
        {
            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Adapters that are down and loopback adapters are skipped.
                if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }
                // Only IPv4 addresses count; an adapter with only IPv6 addresses is passed over.
                var address = nic.GetIPProperties().UnicastAddresses
                    .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
                if (address != null)
                {
                    var bytes = nic.GetPhysicalAddress().GetAddressBytes();
                    // The MAC is each byte as two uppercase hex digits joined by hyphens, for
                    // example bytes 0, 26, 43 become "00-1A-2B".
                    return (address.Address.ToString(), string.Join("-", bytes.Select(b => b.ToString("X2"))));
                }
            }
            return ("", "");
        }

        #endregion
    }
}
