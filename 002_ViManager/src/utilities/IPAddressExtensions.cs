using System.Net;
using System.Net.Sockets;

namespace ViManager.utilities
{
    public static class IPAddressExtensions
    {
        public enum IPVersion
        {
            IPv4,
            IPv6
        }

        public enum IpModEnum
        {
            Static,
            DHCP,
            Manual
        }

        /// <summary>
        /// IPv6 when the host text parses as an IPv6 address, otherwise IPv4 (host names included).
        /// </summary>
        public static IPVersion GetIpVersion(this string host)
        {
            IPAddress address;
            if (IPAddress.TryParse(host, out address) && address.AddressFamily == AddressFamily.InterNetworkV6)
            {
                return IPVersion.IPv6;
            }
            return IPVersion.IPv4;
        }
    }
}
