/*
 * Provides IPv4 helpers: listing this machine's usable addresses, expanding an address range by
 * varying the last octet, and choosing the local address that shares the first three octets with
 * another host. GetSegmentIP builds on GetEffectiveIps, so its choice follows that method's
 * filtering and interface order. Invalid input yields an empty list or a fallback address instead
 * of an exception.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 网络工具：本机有效IP、网段IP范围
    /// </summary>
    public static class NetWorkUtil
    {
        /// <summary>
        /// 本机有效的 IPv4 地址（已启用、非回环、非隧道网卡上的单播地址，不含 169.254 自动地址）
        /// </summary>
        public static List<string> GetEffectiveIps()
        {
            var ips = new List<string>();
            foreach (var ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Interfaces that are down, loopback or tunnel are skipped as a whole.
                if (ni.OperationalStatus != OperationalStatus.Up
                    || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback
                    || ni.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                {
                    continue;
                }
                foreach (var addr in ni.GetIPProperties().UnicastAddresses)
                {
                    // Only IPv4 unicast addresses that are not loopback are kept from the
                    // remaining interfaces.
                    if (addr.Address.AddressFamily != AddressFamily.InterNetwork || IPAddress.IsLoopback(addr.Address))
                    {
                        continue;
                    }
                    var ip = addr.Address.ToString();
                    // Skips link-local 169.254 addresses and addresses already seen on another
                    // interface. The list keeps first-seen order.
                    if (ip.StartsWith("169.254.") || ips.Contains(ip))
                    {
                        continue;
                    }
                    ips.Add(ip);
                }
            }
            return ips;
        }

        /// <summary>
        /// 与 ip 同一网段（前三段相同）的地址，最后一段从 begin 到 end
        /// </summary>
        public static List<string> GenerateIPRange(string ip, int begin, int end)
        {
            var result = new List<string>();
            // Null, unparsable and IPv6 input return an empty list.
            if (!IPAddress.TryParse(ip?.Trim(), out var address) || address.AddressFamily != AddressFamily.InterNetwork)
            {
                return result;
            }
            var bytes = address.GetAddressBytes();
            // The bounds are clamped to 0..255. For example, begin -3 and end 300 yield 256
            // addresses, and begin greater than end yields none.
            var from = Math.Max(begin, 0);
            var to = Math.Min(end, 255);
            for (int i = from; i <= to; i++)
            {
                result.Add($"{bytes[0]}.{bytes[1]}.{bytes[2]}.{i}");
            }
            return result;
        }

        /// <summary>
        /// 本机与 anotherHostIp 同一网段的地址（前三段相同）；没有时取本机第一个有效地址，都没有时为 127.0.0.1
        /// </summary>
        public static string GetSegmentIP(string anotherHostIp)
        {
            var localIps = GetEffectiveIps();
            // An invalid or IPv6 peer address skips the segment match and falls through to the
            // fallback.
            if (IPAddress.TryParse(anotherHostIp?.Trim(), out var other) && other.AddressFamily == AddressFamily.InterNetwork)
            {
                var o = other.GetAddressBytes();
                var same = localIps.FirstOrDefault(ip =>
                {
                    // The strings come from IPAddress.ToString in GetEffectiveIps, so each one
                    // parses back to a four-byte IPv4 address.
                    var b = IPAddress.Parse(ip).GetAddressBytes();
                    return b[0] == o[0] && b[1] == o[1] && b[2] == o[2];
                });
                if (same != null)
                {
                    return same;
                }
            }
            return localIps.FirstOrDefault() ?? IPAddress.Loopback.ToString();
        }
    }
}
