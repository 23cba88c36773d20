using System.Net;
using System.Net.Sockets;

namespace EvviRex.Utils
{
    public static class IpAddress
    {
        /// <summary>
        /// The first IPv4 address of this machine's host name, so workers on other machines can
        /// reach the broker; the loopback address when the host has none.
        /// </summary>
        public static string GetLocalIpAddress()
        {
            IPAddress address = Dns.GetHostEntry(Dns.GetHostName()).AddressList
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            return (address ?? IPAddress.Loopback).ToString();
        }
    }
}
