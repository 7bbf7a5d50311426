/*
 * Inspects the local network adapters to find usable IPv4 addresses and to pick the one that
 * shares a network with a given peer. GetEffectiveAddresses is the shared source: it collects
 * address and mask pairs from adapters that are up, and both GetEffectiveIps and GetSegmentIP
 * build on it. GetSegmentIP falls back to WindowsHelper.GetIPAddress and then to loopback, so it
 * always returns an address string. GenerateIPRange works independently and only does string work
 * on the first three octets.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using DALLALIN.RMS.Common.Platforms;

namespace DALLALIN.RMS.Common
{
    /// <summary>
    /// 局域网工具：本机有效 IP、网段内的地址、与对方同网段的本机 IP
    /// </summary>
    public static class NetWorkUtil
    {
        /// <summary>
        /// 本机已连通网卡的 IPv4 地址及其子网掩码（不含回环与 169.254 自动地址）
        /// </summary>
        private static List<(IPAddress address, IPAddress mask)> GetEffectiveAddresses()
        {
            var result = new List<(IPAddress, IPAddress)>();
            try
            {
                foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Adapters that are not up, and loopback adapters, never contribute addresses.
                    if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
                    foreach (var addr in nic.GetIPProperties().UnicastAddresses)
                    {
                        if (addr.Address.AddressFamily != AddressFamily.InterNetwork || IPAddress.IsLoopback(addr.Address)) continue;
                        var bytes = addr.Address.GetAddressBytes();
                        if (bytes[0] == 169 && bytes[1] == 254) continue;
                        // The mask is kept with each address so GetSegmentIP can compare networks.
                        // The same address on two adapters gives two entries, which
                        // GetEffectiveIps removes with Distinct.
                        result.Add((addr.Address, addr.IPv4Mask));
                    }
                }
            }
            catch
            {
                // 读取网卡失败时按没有可用地址处理
            }
            return result;
        }

        /// <summary>
        /// 本机有效的 IPv4 地址（已连通网卡，不含回环与 169.254 自动地址），去重
        /// </summary>
        public static List<string> GetEffectiveIps() => GetEffectiveAddresses().Select(a => a.address.ToString()).Distinct().ToList();

        /// <summary>
        /// 同一 C 类网段（前三段相同）内第 start 到 end 个地址，例如 ("192.168.1.23", 1, 3) 得 192.168.1.1 至 192.168.1.3；
        /// 不是 IPv4 地址时得空列表；start、end 限制在 0-255
        /// </summary>
        public static List<string> GenerateIPRange(string ip, int start, int end)
        {
            var result = new List<string>();
            // Null, blank or IPv6 input returns an empty list rather than throwing.
            if (!IPAddress.TryParse(ip?.Trim() ?? string.Empty, out var address) || address.AddressFamily != AddressFamily.InterNetwork) return result;
            var b = address.GetAddressBytes();
            start = Math.Clamp(start, 0, 255);
            end = Math.Clamp(end, 0, 255);
            // If start is greater than end after clamping, the loop never runs and the list is
            // empty. Clamping (-5, 300) gives all 256 host values from 0 to 255.
            for (var i = start; i <= end; i++) result.Add($"{b[0]}.{b[1]}.{b[2]}.{i}");
            return result;
        }

        /// <summary>
        /// 与 anotherIp 处于同一网段的本机 IP（按网卡子网掩码判断，没有掩码时按前三段）：
        /// 供对方访问本机时使用；找不到同网段地址时取本机首选 IP，再没有时得 127.0.0.1
        /// </summary>
        public static string GetSegmentIP(string anotherIp)
        {
            var addresses = GetEffectiveAddresses();
            if (IPAddress.TryParse(anotherIp?.Trim() ?? string.Empty, out var other) && other.AddressFamily == AddressFamily.InterNetwork)
            {
                var o = other.GetAddressBytes();
                foreach (var (address, mask) in addresses)
                {
                    var a = address.GetAddressBytes();
                    var m = mask != null && !mask.Equals(IPAddress.Any) ? mask.GetAddressBytes() : new byte[] { 255, 255, 255, 0 };
                    var same = true;
                    for (var i = 0; i < 4; i++)
                    {
                        // The network parts must match byte by byte under the local mask. With
                        // mask byte 255, a local octet 1 against a remote octet 2 fails; with mask
                        // byte 0, any values pass.
                        if ((a[i] & m[i]) != (o[i] & m[i]))
                        {
                            same = false;
                            break;
                        }
                    }
                    // The first adapter in enumeration order whose network matches is returned.
                    if (same) return address.ToString();
                }
            }
            // Reached when the peer is not a valid IPv4 address or when no adapter shares its
            // network.
            var preferred = WindowsHelper.GetIPAddress();
            if (!string.IsNullOrEmpty(preferred)) return preferred;
            // Loopback is the last resort, so callers never receive an empty string.
            return addresses.Count > 0 ? addresses[0].address.ToString() : IPAddress.Loopback.ToString();
        }
    }
}
