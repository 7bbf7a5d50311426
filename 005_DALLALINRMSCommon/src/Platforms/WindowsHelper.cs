/*
 * Holds process-wide hooks that the UI host registers (a service provider and an alert callback)
 * and derives identity and network facts about the local machine. The device id is computed once
 * per process through a Lazy. A machine key, read from the registry or the machine-id files, is
 * joined with the machine name and hashed with MD5; GetDeviceSn takes a prefix of that hash.
 * GetIPAddress picks a preferred IPv4 address and is also the fallback used by
 * NetWorkUtil.GetSegmentIP.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace DALLALIN.RMS.Common.Platforms
{
    /// <summary>
    /// 本机信息与全局服务入口
    /// </summary>
    public static class WindowsHelper
    {
        #region 全局服务

        /// <summary>
        /// 界面宿主的服务容器（由主窗体设置）
        /// </summary>
        public static IServiceProvider ServiceProvider { get; private set; }

        /// <summary>
        /// 设置服务容器
        /// </summary>
        public static void SetIServiceProvider(IServiceProvider serviceProvider)
        {
            // ServiceProvider and AlertAction both stay null until the host calls their setters.
            // Later calls simply replace the stored value.
            ServiceProvider = serviceProvider;
        }

        /// <summary>
        /// 提示框方法（由界面设置）
        /// </summary>
        public static Action<string> AlertAction { get; private set; }

        /// <summary>
        /// 设置提示框方法
        /// </summary>
        public static void SetAlertAction(Action<string> alert)
        {
            AlertAction = alert;
        }

        #endregion

        #region 设备标识

        /// <summary>
        /// Created on first use. Lazy's default mode runs CreateDeviceId only once, even when
        /// several threads ask at the same time.
        /// </summary>
        private static readonly Lazy<string> _deviceId = new Lazy<string>(CreateDeviceId);

        /// <summary>
        /// 机器的固定标识：Windows 取注册表 MachineGuid，Linux 取 /etc/machine-id，都没有时取机器名
        /// </summary>
        private static string ReadMachineKey()
        {
            try
            {
                // On Windows the registry value is tried first; if it is missing, the machine-id
                // files below are still checked.
                if (OperatingSystem.IsWindows())
                {
                    using var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography");
                    var guid = key?.GetValue("MachineGuid") as string;
                    if (!string.IsNullOrWhiteSpace(guid)) return guid.Trim();
                }
                foreach (var path in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                {
                    if (File.Exists(path))
                    {
                        var id = File.ReadAllText(path).Trim();
                        if (!string.IsNullOrWhiteSpace(id)) return id;
                    }
                }
            }
            catch
            {
                // 读不到时退回机器名
            }
            // Also the result when reading throws, for example when the registry key cannot be
            // opened.
            return Environment.MachineName;
        }

        private static string CreateDeviceId()
        {
            // The machine name is appended to the key, so renaming the computer changes the id
            // even when the machine key stays the same. MD5 gives 16 bytes, which ToHexString
            // prints as 32 uppercase hex characters; GetDeviceSn keeps the first 16 of them, that
            // is, the first 8 bytes.
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(ReadMachineKey() + "|" + Environment.MachineName));
            return Convert.ToHexString(hash);
        }

        /// <summary>
        /// 设备 ID：机器标识的 MD5（32 位大写十六进制），同一台机器每次相同
        /// </summary>
        public static string GetDeviceId() => _deviceId.Value;

        /// <summary>
        /// 设备序列号：设备 ID 的前 16 位，用作本机配置与终端登记的键
        /// </summary>
        public static string GetDeviceSn() => _deviceId.Value.Substring(0, 16);

        /// <summary>
        /// 设备名称（计算机名）
        /// </summary>
        public static string GetDeviceName() => Environment.MachineName;

        #endregion

        #region 网络

        /// <summary>
        /// 本机 IPv4 地址：优先取已连通、有网关的网卡，其次任一非回环地址；都没有时返回空字符串
        /// </summary>
        public static string GetIPAddress()
        {
            try
            {
                string fallback = null;
                foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
                    var props = nic.GetIPProperties();
                    // An adapter counts as routed only if it has an IPv4 gateway other than
                    // 0.0.0.0.
                    var hasGateway = props.GatewayAddresses.Any(g => g.Address.AddressFamily == AddressFamily.InterNetwork && !g.Address.Equals(System.Net.IPAddress.Any));
                    foreach (var addr in props.UnicastAddresses)
                    {
                        if (addr.Address.AddressFamily != AddressFamily.InterNetwork || System.Net.IPAddress.IsLoopback(addr.Address)) continue;
                        // Returns the first IPv4 address of the first routed adapter in
                        // enumeration order.
                        if (hasGateway) return addr.Address.ToString();
                        // Remembers only the first address seen on an adapter without a gateway,
                        // for use when no routed adapter exists.
                        fallback ??= addr.Address.ToString();
                    }
                }
                return fallback ?? string.Empty;
            }
            catch
            {
                // Any failure while enumerating adapters is reported as no address.
                return string.Empty;
            }
        }

        #endregion
    }
}
