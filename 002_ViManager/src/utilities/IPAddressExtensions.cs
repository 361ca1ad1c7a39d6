using System.Linq;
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

        /// <summary>
        /// An IPv4 address as one number, octet by octet, so that numbers compare in address order
        /// ("127.0.3.2" gives 2130707202); 0 when the text is no IPv4 address.
        /// </summary>
        public static long GetIpNumber(this string host)
        {
            IPAddress address;
            if (!IPAddress.TryParse(host, out address) || address.AddressFamily != AddressFamily.InterNetwork)
            {
                return 0;
            }
            return address.GetAddressBytes().Aggregate(0L, (number, octet) => number * 256 + octet);
        }
    }
}
