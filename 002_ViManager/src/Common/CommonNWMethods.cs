using System.Collections.Generic;
using System.Net;

namespace VIManager.Common
{
    public class CommonNWMethods
    {
        /// <summary>
        /// Every IPv4 address from startIp to endIp, both included, in order; none when stop is set.
        /// </summary>
        public List<string> GenerateIPAddresses(string startIp, string endIp, bool stop)
        {
            List<string> ipAddresses = new List<string>();
            if (stop)
            {
                return ipAddresses;
            }
            uint start = ToUInt32(IPAddress.Parse(startIp));
            uint end = ToUInt32(IPAddress.Parse(endIp));
            for (ulong ip = start; ip <= end; ip++)
            {
                ipAddresses.Add(string.Format("{0}.{1}.{2}.{3}", (ip >> 24) & 255, (ip >> 16) & 255, (ip >> 8) & 255, ip & 255));
            }
            return ipAddresses;
        }

        private static uint ToUInt32(IPAddress address)
        {
            byte[] bytes = address.GetAddressBytes();
            return ((uint)bytes[0] << 24) | ((uint)bytes[1] << 16) | ((uint)bytes[2] << 8) | bytes[3];
        }
    }
}
