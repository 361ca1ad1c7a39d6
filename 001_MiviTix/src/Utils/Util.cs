using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace MiviTix.Utils
{
    public static class Util
    {
        public static string GetMACString(PhysicalAddress MACAddr)
        {
            // Each byte becomes two uppercase hex digits joined by colons, e.g.
            // "00:1A:2B:3C:4D:5E".
            return string.Join(":", (from z in MACAddr.GetAddressBytes() select z.ToString("X2")).ToArray());
        }

        public static string ChangeTimeFromSec(double sec)
        {
            string upTime = "";
            TimeSpan t = TimeSpan.FromSeconds(sec);
            // The day prefix appears from one day on, since hh drops the day part; e.g. 86400
            // seconds gives "1 Day 00:00:00".
            if (sec >= 86400)
            {
                // From two days on the plural is used; e.g. 200000 seconds gives "2 Days 07:33:20".
                if (sec >= 172800)
                {
                    upTime = t.ToString(@"%d") + " Days " + t.ToString(@"hh\:mm\:ss");
                }
                else
                {
                    upTime = t.ToString(@"%d") + " Day " + t.ToString(@"hh\:mm\:ss");
                }
            }
            else
            {
                upTime = t.ToString(@"hh\:mm\:ss");
            }
            return upTime;
        }
    }
}
