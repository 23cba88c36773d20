using System.Net;
using System.Net.Sockets;

namespace EvviRex.Utils
{
    public static class IpAddress
    {
        /// <summary>
        /// The first IPv4 address of this machine's host name, so workers on other machines can
        /// reach the broker; the loopback address when the host has none. The environment setting
        /// EVVIREX_HOST_ADDRESS, where set, names the address instead (e.g. 127.0.0.1 for runs on one machine).
        /// </summary>
        public static string GetLocalIpAddress()
        {
            string setting = Environment.GetEnvironmentVariable("EVVIREX_HOST_ADDRESS");
            if (!string.IsNullOrEmpty(setting)) return setting;
            IPAddress address = Dns.GetHostEntry(Dns.GetHostName()).AddressList
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            return (address ?? IPAddress.Loopback).ToString();
        }
    }
}
